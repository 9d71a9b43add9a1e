/*
 * Expression node that counts usable hexes around a center hex: the first parameter must evaluate
 * to a grid hex, the second to a radius. Float and object forms both return the integer count.
 */
using System;
using Elrizo.Battlechest.Common.Hexes;
using Elrizo.Battlechest.Common.Game.Gameboard;
using System.Linq;
using UnityEngine;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
	public class FunctionCountFreeHexes : IExpression
	{
		IExpression[] expressions;

		public FunctionCountFreeHexes (IExpression[] parameters)
		{
			if (parameters.Length != 2){
				throw new Exception("FunctionCountFreeHexes needs 2 parameter (center, range))");
			}
			this.expressions = parameters;
		}
		public int GetInt(IAbilityContext context){
			var center = (HexGridItem<GameHexGridItemData>)expressions[0].GetObject(context);
			// The radius is rounded to the nearest integer, so 2.4 gives 2 and 2.6 gives 3.
			var range = Mathf.RoundToInt(expressions[1].GetFloat(context));
			var hexesInRange = Stage.instance.board.HexGrid.GetHexsInRange(center, range);

			// A hex counts only if it is active, holds no obstacle and is passable.
			return hexesInRange.Count(hex=> hex.isActive && !hex.data.hasObstacle && hex.data.isPassable);
		}

		public float GetFloat(IAbilityContext context){
			return GetInt(context);
		}
		public object GetObject(IAbilityContext context){
			return GetInt(context);
		}
		public string DebugAsFloat(IAbilityContext context){
			return string.Format("([FunctionCountFreeHexes({0}, {1})] = {2})", expressions[0].DebugAsFloat(context), expressions[1].DebugAsFloat(context), GetInt(context));
		}

	}
}
