/*
 * Expression node that steps away from a source hex along a direction derived from a target hex
 * and returns the board hex reached. Parameters are source hex, target hex and a step count; only
 * the object form is supported.
 */
using System;
using Elrizo.Battlechest.Common.Hexes;
using Elrizo.Battlechest.Common.Game.Gameboard;
using UnityEngine;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
	public class FunctionHexNeighbour : IExpression
	{
		IExpression[] expressions;

		public FunctionHexNeighbour (IExpression[] parameters)
		{
			if (parameters.Length != 3){
				throw new Exception("FunctionHexNeighbour needs 3 parameter (source, target, offset))");
			}
			this.expressions = parameters;
		}
		public int GetInt(IAbilityContext context){
			throw new Exception("Can't return HexNeighbour as int");	
		}
		public float GetFloat(IAbilityContext context){
			throw new Exception("Can't return HexNeighbour as float");	
		}
		public object GetObject(IAbilityContext context){
			var sourceHex = (HexGridItem<GameHexGridItemData>)expressions[0].GetObject(context);
			var targetHex = (HexGridItem<GameHexGridItemData>)expressions[1].GetObject(context);
			var n = Mathf.RoundToInt(expressions[2].GetFloat(context));

			// The offset here is fixed at 1, so this coordinate only serves to derive a direction;
			// the rounded step count n is applied afterwards.
			var referenceCoord = HexCoord.GetInLine(sourceHex.coord, targetHex.coord, 1);
			// WhichNeighbour converts that reference into a direction index around the source,
			// which Neighbor then uses together with n.
			var directNeighbour = HexCoord.WhichNeighbour(sourceHex.coord, referenceCoord);

			var targetCoord = HexCoord.Neighbor(sourceHex.coord, directNeighbour, n);

			return Stage.instance.board.GetHexItem(targetCoord);
		}
		public string DebugAsFloat(IAbilityContext context){
			return string.Format("([HexNeighbour({0}, {1}, {2})] = {3})", expressions[0].DebugAsFloat(context), expressions[1].DebugAsFloat(context), expressions[2].DebugAsFloat(context), GetObject(context));
		}
	}
}
