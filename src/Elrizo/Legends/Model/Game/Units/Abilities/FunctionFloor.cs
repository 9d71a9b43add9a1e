/*
 * Expression node that rounds its single numeric parameter down; integer and object forms are
 * derived from GetFloat.
 */
using System;
using Elrizo.Battlechest.Common.Hexes;
using Elrizo.Battlechest.Common.Game.Gameboard;
using UnityEngine;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
	public class FunctionFloor : IExpression
	{
		IExpression[] expressions;

		public FunctionFloor (IExpression[] parameters)
		{
			if (parameters.Length != 1){
				throw new Exception("Floor needs one parameter)");
			}
			this.expressions = parameters;
		}
		public int GetInt(IAbilityContext context){
			// The floored float is already whole, so the cast loses nothing: -1.5 floors to -2.0
			// and casts to -2, whereas a bare cast of -1.5 would give -1.
			return (int)GetFloat(context);
		}
		public float GetFloat(IAbilityContext context){
			return Mathf.Floor(expressions[0].GetFloat(context));
		}
		public object GetObject(IAbilityContext context){
			return GetFloat(context);
		}
		public string DebugAsFloat(IAbilityContext context){
			return string.Format("([floor({0})] = {1})", expressions[0].DebugAsFloat(context), GetFloat(context));
		}

	}
}
