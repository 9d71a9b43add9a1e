/*
 * Expression node that measures the hex-grid distance between two board hexes, each supplied by a
 * parameter that must evaluate to a grid hex item. The numeric forms derive from GetFloat.
 */
using System;
using Elrizo.Battlechest.Common.Hexes;
using Elrizo.Battlechest.Common.Game.Gameboard;
using UnityEngine;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
	public class FunctionHexDistance : IExpression
	{
		IExpression[] expressions;

		public FunctionHexDistance (IExpression[] parameters)
		{
			if (parameters.Length != 2){
				throw new Exception("HexDistance needs two parameter)");
			}
			this.expressions = parameters;
		}
		public int GetInt(IAbilityContext context){
			return (int)GetFloat(context);
		}
		public float GetFloat(IAbilityContext context){
			var sourceHex = (HexGridItem<GameHexGridItemData>)expressions[0].GetObject(context);
			var targetHex = (HexGridItem<GameHexGridItemData>)expressions[1].GetObject(context);

			// Only the coordinates are compared; HexCoord.Distance yields the value, which GetInt
			// then truncates.
			return HexCoord.Distance(sourceHex.coord, targetHex.coord);
		}
		public object GetObject(IAbilityContext context){
			return GetFloat(context);
		}
		public string DebugAsFloat(IAbilityContext context){
			// Both parameters are evaluated again here and printed as coordinates rather than as
			// their own debug strings.
			return string.Format("([hexDistance({0}, {1})] = {2})", 
				((HexGridItem<GameHexGridItemData>)expressions[0].GetObject(context)).coord, 
				((HexGridItem<GameHexGridItemData>)expressions[1].GetObject(context)).coord,
				GetFloat(context));
		}
	}
}
