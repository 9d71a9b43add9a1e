/*
 * Expression node that picks a board hex relative to a source and a target hex. Its three
 * parameters are the source hex, the target hex and a numeric offset, and the result is a board
 * hex item, so only GetObject is supported.
 */
using System;
using Elrizo.Battlechest.Common.Hexes;
using Elrizo.Battlechest.Common.Game.Gameboard;
using UnityEngine;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
	public class FunctionHexInLineExpression : IExpression
	{
		IExpression[] expressions;

		public FunctionHexInLineExpression (IExpression[] parameters)
		{
			if (parameters.Length != 3){
				throw new Exception("FunctionHexInLineExpression needs 3 parameter (source, target, offset))");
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
			// The offset is rounded to the nearest integer before use, so 1.6 becomes 2.
			var n = Mathf.RoundToInt(expressions[2].GetFloat(context));

			var referenceCoord = HexCoord.GetInLine(sourceHex.coord, targetHex.coord, n);
			// The computed coordinate is turned back into a hex item through the stage board;
			// DebugAsFloat also calls GetObject, so it repeats this lookup.
			return Stage.instance.board.GetHexItem(referenceCoord);
		}
		public string DebugAsFloat(IAbilityContext context){
			return string.Format("([HexNeighbour({0}, {1}, {2})] = {3})", expressions[0].DebugAsFloat(context), expressions[1].DebugAsFloat(context), expressions[2].DebugAsFloat(context), GetObject(context));
		}
	}
}
