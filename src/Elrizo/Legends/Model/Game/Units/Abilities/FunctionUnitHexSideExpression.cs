/*
 * Expression node that returns the board hex next to a unit on the side chosen by its facing. The
 * single parameter must evaluate to a Unit, and only GetObject is supported.
 */
using System;
using Elrizo.Battlechest.Common.Hexes;
using Elrizo.Battlechest.Common.Game.Gameboard;
using UnityEngine;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
	public class FunctionUnitHexSideExpression : IExpression
	{
		IExpression[] expressions;

		public FunctionUnitHexSideExpression (IExpression[] parameters)
		{
			if (parameters.Length != 1){
				throw new Exception("FunctionUnitHexSide needs 1 parameter (unit))");
			}
			this.expressions = parameters;
		}
		public int GetInt(IAbilityContext context){
			throw new Exception("Can't return UnitHexSide as int");	
		}
		public float GetFloat(IAbilityContext context){
			throw new Exception("Can't return UnitHexSide as float");	
		}
		public object GetObject(IAbilityContext context){
			var unit = (Unit)expressions[0].GetObject(context);

			// Direction 3 is used when the unit is flipped and direction 0 otherwise, so flipping
			// switches which neighbour of the unit's hex is returned.
			var referenceCoord = HexCoord.Neighbor(unit.HexGridItem.coord, unit.isFlipped ? 3 : 0);
			return Stage.instance.board.GetHexItem(referenceCoord);
		}

		public string DebugAsFloat(IAbilityContext context){
			return string.Format("MAKES NO SENSE");
		}

	}
}
