/*
 * Expression node that rounds its single numeric parameter up to the next whole number; every
 * output form derives from GetFloat.
 */
using System;
using Elrizo.Battlechest.Common.Hexes;
using Elrizo.Battlechest.Common.Game.Gameboard;
using UnityEngine;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
	public class FunctionCeil : IExpression
	{
		IExpression[] expressions;

		public FunctionCeil (IExpression[] parameters)
		{
			if (parameters.Length != 1){
				throw new Exception("Ceil needs one parameter)");
			}
			this.expressions = parameters;
		}
		public int GetInt(IAbilityContext context){
			// Casting after Mathf.Ceil loses nothing for in-range values: 2.1 becomes 3.0 and then
			// 3, and -2.7 becomes -2.0 and then -2.
			return (int)GetFloat(context);
		}
		public float GetFloat(IAbilityContext context){
			return Mathf.Ceil(expressions[0].GetFloat(context));
		}
		public object GetObject(IAbilityContext context){
			return GetFloat(context);
		}
		public string DebugAsFloat(IAbilityContext context){
			return string.Format("([ceil({0})] = {1})", expressions[0].DebugAsFloat(context), GetFloat(context));
		}

	}
}
