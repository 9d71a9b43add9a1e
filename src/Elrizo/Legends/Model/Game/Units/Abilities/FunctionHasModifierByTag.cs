/*
 * Expression node that tests, through Unit.HasModifierWithTag, whether a unit carries a modifier
 * with the given tag and reports the answer as a number. Parameters are evaluated in order: a
 * Unit, then a string tag.
 */
using System;
using Elrizo.Battlechest.Common.Hexes;
using Elrizo.Battlechest.Common.Game.Gameboard;
using Elrizo.Legends.Utils;
using UnityEngine;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
	public class FunctionHasModifierByTag : IExpression
	{
		IExpression[] expressions;

		public FunctionHasModifierByTag (IExpression[] parameters)
		{
			if (parameters.Length != 2){
				throw new Exception("FunctionHasModifierByTag Function needs 2 parameter (unit,  tag)");
			}
			this.expressions = parameters;
		}
		public int GetInt(IAbilityContext context){
			return (int) GetFloat(context);
		}
		public float GetFloat(IAbilityContext context){
			var sourceUnit = (Unit)expressions[0].GetObject(context);
			var tag = (string)expressions[1].GetObject(context);

			// Util.BoolToFloat converts the result; the integer form truncates this float and the
			// object form boxes it, so all three stay consistent.
			return Legends.Utils.Util.BoolToFloat(sourceUnit.HasModifierWithTag(tag));
		}
		public object GetObject(IAbilityContext context){
			return GetFloat(context);
		}
		public string DebugAsFloat(IAbilityContext context){
			return string.Format("hasModifierByTag({0}), {1}) = {2} )", expressions[0].DebugAsFloat(context), expressions[1].DebugAsFloat(context), GetFloat(context));
		}
	}
}
