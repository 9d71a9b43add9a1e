/*
 * Expression node that asks whether a unit's state set has a named state switched on and returns
 * the answer as a number. The first parameter must evaluate to a Unit, the second to a string
 * state name.
 */
using System;
using Elrizo.Battlechest.Common.Hexes;
using Elrizo.Battlechest.Common.Game.Gameboard;
using Elrizo.Legends.Utils;
using UnityEngine;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
	public class FunctionIsOnState : IExpression
	{
		IExpression[] expressions;

		public FunctionIsOnState (IExpression[] parameters)
		{
			if (parameters.Length != 2){
				throw new Exception("IsOnState Function needs 2 parameter (unit,  state)");
			}
			this.expressions = parameters;
		}
		public int GetInt(IAbilityContext context){
			return (int) GetFloat(context);
		}
		public float GetFloat(IAbilityContext context){
			var sourceUnit = (Unit)expressions[0].GetObject(context);
			var state = (string)expressions[1].GetObject(context);

			return Legends.Utils.Util.BoolToFloat(sourceUnit.states.IsOn(state));
		}
		public object GetObject(IAbilityContext context){
			return GetFloat(context);
		}
		public string DebugAsFloat(IAbilityContext context){
			// The state parameter is printed through its evaluated value rather than its own debug
			// string, and GetFloat evaluates both parameters once more.
			return string.Format("([isOnState({0}, {1})] = {2})", expressions[0].DebugAsFloat(context), 
				expressions[1].GetObject(context).ToString(), GetFloat(context));
		}
	}
}
