/*
 * Expression node that tests whether a unit carries a modifier with a given id and reports the
 * answer as a number. The first parameter must evaluate to a Unit, the second to a string id.
 */
using System;
using Elrizo.Battlechest.Common.Hexes;
using Elrizo.Battlechest.Common.Game.Gameboard;
using Elrizo.Legends.Utils;
using UnityEngine;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
	public class FunctionHasModifier : IExpression
	{
		IExpression[] expressions;

		public FunctionHasModifier (IExpression[] parameters)
		{
			if (parameters.Length != 2){
				throw new Exception("FunctionHasModifier Function needs 2 parameter (unit,  modifierId)");
			}
			this.expressions = parameters;
		}
		public int GetInt(IAbilityContext context){
			return (int) GetFloat(context);
		}
		public float GetFloat(IAbilityContext context){
			var sourceUnit = (Unit)expressions[0].GetObject(context);
			var modifierId = (string)expressions[1].GetObject(context);

			// The boolean is turned into a float by Util.BoolToFloat; GetInt truncates that float
			// and GetObject boxes it, so all three forms agree.
			return Legends.Utils.Util.BoolToFloat(sourceUnit.HasModifier(modifierId));
		}
		public object GetObject(IAbilityContext context){
			return GetFloat(context);
		}
		public string DebugAsFloat(IAbilityContext context){
			return string.Format("hasModifier({0}), {1}) = {2} )", expressions[0].DebugAsFloat(context), expressions[1].DebugAsFloat(context), GetFloat(context));
		}
	}
}
