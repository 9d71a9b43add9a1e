/*
 * Expression node that evaluates its one parameter as a modifier instance and returns the
 * sourceTargetContext stored on that instance. Only the object form is available; integer and
 * float forms throw.
 */
using System;
using Elrizo.Battlechest.Common.Hexes;
using Elrizo.Battlechest.Common.Game.Gameboard;
using UnityEngine;
using Elrizo.Legends.Model.Game.Units.Projectiles;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
	public class FunctionModifierContext : IExpression
	{
		IExpression[] expressions;

		public FunctionModifierContext (IExpression[] parameters)
		{
			if (parameters.Length != 1){
				throw new Exception("ModifierContext needs the modifierInstance as a paremeter");
			}
			this.expressions = parameters;
		}
		public int GetInt(IAbilityContext context){
			throw new Exception("Cant return modifier context as int");	
		}
		public float GetFloat(IAbilityContext context){
			throw new Exception("Cant return modifier context as int");	
		}
		public object GetObject(IAbilityContext context){
			// The parameter must produce a ModifierInstance; any other type fails this cast with
			// InvalidCastException.
			var modifierInstance = (ModifierInstance)expressions[0].GetObject(context);

			return modifierInstance.sourceTargetContext;	
		}
		public override string ToString ()
		{
			return "ProjectileContext";
		}
		public string DebugAsFloat(IAbilityContext context){
			return "ProjectileContext";
		}

	}
}
