/*
 * Expression node that returns the smallest of one or more numeric parameters; integer and object
 * forms derive from the float result.
 */
using System;
using Elrizo.Battlechest.Common.Hexes;
using Elrizo.Battlechest.Common.Game.Gameboard;
using System.Linq;
using UnityEngine;
using Elrizo.Legends.Utils;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
	public class FunctionMin : IExpression
	{
		IExpression[] expressions;

		public FunctionMin (IExpression[] parameters)
		{
			// An empty list is refused at construction, since LINQ Min on an empty sequence would
			// throw during evaluation.
			if (parameters.Length == 0){
				throw new Exception("min needs at least one parameter");
			}
			this.expressions = parameters;
		}
		public int GetInt(IAbilityContext context){
			return (int)GetFloat(context);
		}
		public float GetFloat(IAbilityContext context){
			// For min(-0.5, 2) this yields -0.5, and GetInt truncates it to 0, not -1.
			return expressions.Select((expression)=> expression.GetFloat(context)).Min();
		}
		public object GetObject(IAbilityContext context){
			return GetFloat(context);
		}
		public string DebugAsFloat(IAbilityContext context){
			return string.Format("min({0}) = {1} )", expressions.Select((expression)=> expression.DebugAsFloat(context)).ToStringArray(", "), GetFloat(context));
		}
	}
}
