/*
 * Expression node that reads the duration counter of a modifier instance supplied by its single
 * parameter. Here the integer form does the work, and the float and object forms widen or box that
 * integer.
 */
using System;
using Elrizo.Battlechest.Common.Hexes;
using Elrizo.Battlechest.Common.Game.Gameboard;
using UnityEngine;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
	public class FunctionModifierTurnsRemaining : IExpression
	{
		IExpression[] expressions;

		public FunctionModifierTurnsRemaining (IExpression[] parameters)
		{
			if (parameters.Length != 1){
				throw new Exception("ModifierTurnsRemaining needs 1 parameter (modifierinstance))");
			}
			this.expressions = parameters;
		}
		public int GetInt(IAbilityContext context){
			var modifierInstance = (ModifierInstance)expressions[0].GetObject(context);
			// The counter is returned as stored, with no rounding or clamping applied.
			return modifierInstance.DurationCounter;
		}
		public float GetFloat(IAbilityContext context){
			return GetInt(context);
		}
		public object GetObject(IAbilityContext context){
			return GetInt(context);
		}
		public string DebugAsFloat(IAbilityContext context){
			return string.Format("([ModifierTurnsRemaining({0})] = {1})", expressions[0].DebugAsFloat(context), GetInt(context));
		}
	}
}
