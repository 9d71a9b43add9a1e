/*
 * Expression node that rounds its single numeric parameter to the nearest whole number; all output
 * forms derive from GetFloat.
 */
using System;
using Elrizo.Battlechest.Common.Hexes;
using Elrizo.Battlechest.Common.Game.Gameboard;
using UnityEngine;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
	public class FunctionRound : IExpression
	{
		IExpression[] expressions;

		public FunctionRound (IExpression[] parameters)
		{
			if (parameters.Length != 1){
				throw new Exception("Round needs one parameter)");
			}
			this.expressions = parameters;
		}
		public int GetInt(IAbilityContext context){
			return Mathf.RoundToInt(GetFloat(context));
		}
		public float GetFloat(IAbilityContext context){
			// Mathf.Round sends halves to the even neighbour: 2.5 gives 2.0 and 3.5 gives 4.0, and
			// GetInt matches this through RoundToInt.
			return Mathf.Round(expressions[0].GetFloat(context));
		}
		public object GetObject(IAbilityContext context){
			return GetFloat(context);
		}
		public string DebugAsFloat(IAbilityContext context){
			return string.Format("([round({0})] = {1})", expressions[0].DebugAsFloat(context), GetFloat(context));
		}
	}
}
