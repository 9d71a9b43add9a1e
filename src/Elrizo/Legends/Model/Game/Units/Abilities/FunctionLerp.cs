/*
 * Expression node that maps a value between two ranges through Util.GeneralLerp. It takes five
 * numeric parameters in the order x0, x1, y0, y1, alpha, and the integer and object forms both
 * derive from GetFloat, with GetInt truncating.
 */
using System;
using Elrizo.Battlechest.Common.Hexes;
using Elrizo.Battlechest.Common.Game.Gameboard;
using UnityEngine;
using Elrizo.Legends.Utils;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
	public class FunctionLerp : IExpression
	{
		IExpression[] expressions;

		public FunctionLerp (IExpression[] parameters)
		{
			if (parameters.Length != 5){
				throw new Exception("lerp needs 5 parameter (x0, x1, y0, y1, alpha)");
			}
			this.expressions = parameters;
		}
		public int GetInt(IAbilityContext context){
			return (int)GetFloat(context);
		}
		public float GetFloat(IAbilityContext context){
			// Each parameter is evaluated once per call in this fixed order, which matters when a
			// parameter such as randomI gives a different result each time.
			var x0 = expressions[0].GetFloat(context);
			var x1 = expressions[1].GetFloat(context);
			var y0 = expressions[2].GetFloat(context);
			var y1 = expressions[3].GetFloat(context);
			var a = expressions[4].GetFloat(context);

			return Util.GeneralLerp(x0, x1, y0, y1, a);
		}
		public object GetObject(IAbilityContext context){
			return GetFloat(context);
		}
		public string DebugAsFloat(IAbilityContext context){
			return string.Format("([lerp({0}, {1}, {2}, {3}, {4})] = {5})",
				expressions[0].DebugAsFloat(context),
				expressions[1].DebugAsFloat(context),
				expressions[2].DebugAsFloat(context),
				expressions[3].DebugAsFloat(context),
				expressions[4].DebugAsFloat(context),
				GetFloat(context));
		}
	}
}
