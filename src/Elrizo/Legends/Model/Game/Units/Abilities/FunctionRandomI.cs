/*
 * Expression node that draws a random whole number between two numeric bounds, both included,
 * using Unity's random generator; each bound is rounded to the nearest integer first.
 */
using System;
using Elrizo.Battlechest.Common.Hexes;
using Elrizo.Battlechest.Common.Game.Gameboard;
using UnityEngine;
using Elrizo.Legends.Utils;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
	public class FunctionRandomI : IExpression
	{
		IExpression[] expressions;

		public FunctionRandomI (IExpression[] parameters)
		{
			if (parameters.Length != 2){
				throw new Exception("randomI needs two parameter (value1, value2)");
			}
			this.expressions = parameters;
		}
		public int GetInt(IAbilityContext context){
			return (int)GetFloat(context);
		}
		public float GetFloat(IAbilityContext context){
			var v1 = Mathf.RoundToInt(expressions[0].GetFloat(context));
			// Unity's integer Random.Range excludes its maximum, so adding 1 makes the upper bound
			// reachable: randomI(1, 3) calls Range(1, 4) and returns 1, 2 or 3.
			var v2 = Mathf.RoundToInt(expressions[1].GetFloat(context)) + 1;

			return UnityEngine.Random.Range(v1, v2);
		}
		public object GetObject(IAbilityContext context){
			return GetFloat(context);
		}
		public string DebugAsFloat(IAbilityContext context){
			return string.Format("randomI({0}), {1}) = {2} )", expressions[0].DebugAsFloat(context), expressions[1].DebugAsFloat(context), GetFloat(context));
		}
	}
}
