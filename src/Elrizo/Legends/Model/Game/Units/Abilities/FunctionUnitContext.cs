/*
 * Expression node that evaluates its one parameter as a Unit and returns the context object stored
 * on that unit. Integer and float forms throw.
 */
using System;
using Elrizo.Battlechest.Common.Hexes;
using Elrizo.Battlechest.Common.Game.Gameboard;
using UnityEngine;
using Elrizo.Legends.Model.Game.Units.Projectiles;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
	public class FunctionUnitContext : IExpression
	{
		IExpression[] expressions;

		public FunctionUnitContext (IExpression[] parameters)
		{
			if (parameters.Length != 1){
				throw new Exception("UnitContext needs the unit as a paremeter");
			}
			this.expressions = parameters;
		}
		public int GetInt(IAbilityContext context){
			throw new Exception("Cant return unit context as int");	
		}
		public float GetFloat(IAbilityContext context){
			throw new Exception("Cant return unit context as int");	
		}
		public object GetObject(IAbilityContext context){
			// Any other result type fails this cast with InvalidCastException; the unit's context
			// is then read at evaluation time, so it reflects the unit's current state.
			var unit = (Unit)expressions[0].GetObject(context);

			return unit.context;	
		}
		public override string ToString ()
		{
			return "UnitContext";
		}
		public string DebugAsFloat(IAbilityContext context){
			return "ProjectileContext";
		}

	}
}
