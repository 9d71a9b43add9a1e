/*
 * Expression node that finds the hex reached by stepping from a source along a direction derived
 * from a target, like the neighbour lookup. When that hex is not passable, it tries other
 * directions at the same step count. Parameters are source hex, target hex and a rounded step
 * count; only GetObject is supported.
 */
using Elrizo.Battlechest.Common.Hexes;
using Elrizo.Battlechest.Common.Game.Gameboard;
using System.Collections.Generic;
using UnityEngine;
using System;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
	public class FunctionHexNeighbourOrNextFree : IExpression
	{
		IExpression[] expressions;

		public FunctionHexNeighbourOrNextFree (IExpression[] parameters)
		{
			if (parameters.Length != 3){
				throw new Exception("FunctionHexNeighbourOrNextFree needs 3 parameter (source, target, offset))");
			}
			this.expressions = parameters;
		}
		public int GetInt(IAbilityContext context){
			throw new Exception("Can't return HexNeighbourOrNextFree as int");	
		}
		public float GetFloat(IAbilityContext context){
			throw new Exception("Can't return HexNeighbourOrNextFree as float");	
		}
		public object GetObject(IAbilityContext context){
			var sourceHex = (HexGridItem<GameHexGridItemData>)expressions[0].GetObject(context);
			var targetHex = (HexGridItem<GameHexGridItemData>)expressions[1].GetObject(context);
			var n = Mathf.RoundToInt(expressions[2].GetFloat(context));

			var referenceCoord = HexCoord.GetInLine(sourceHex.coord, targetHex.coord, 1);
			var directNeighbour = HexCoord.WhichNeighbour(sourceHex.coord, referenceCoord);

			var targetCoord = HexCoord.Neighbor(sourceHex.coord, directNeighbour, n);

			var targetHexItem = Stage.instance.board.GetHexItem(targetCoord);

			if (!targetHexItem.data.isPassable){
				//Search closest Neighbour
				var directions = new List<int>(){1, -1, 2, -2, 3};

				foreach (var direction in directions){
					// The double modulo keeps the index in 0..5 for negative sums: direction 0
					// with offset -1 gives -1 % 6 = -1, then (-1 + 6) % 6 = 5.
					var directNeighbourToCheck = ((directNeighbour + direction) % 6 + 6) % 6; 

					// Passability is checked before each replacement, so the loop stops at the
					// first passable candidate; the offset-3 candidate is assigned last and
					// returned without being checked.
					if (targetHexItem.data.isPassable){
						break;
					}
					targetCoord = HexCoord.Neighbor(sourceHex.coord, directNeighbourToCheck, n);
					targetHexItem = Stage.instance.board.GetHexItem(targetCoord);
				}
			}

			return targetHexItem;
		}
		public string DebugAsFloat(IAbilityContext context){
			return string.Format("([HexNeighbourOrNextFree({0}, {1}, {2})] = {3})", expressions[0].DebugAsFloat(context), expressions[1].DebugAsFloat(context), expressions[2].DebugAsFloat(context), GetObject(context));
		}
	}
}
