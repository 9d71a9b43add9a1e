/*
 * Expression node that evaluates its one parameter as an ability instance and returns that
 * instance's cinematic context object. Only the object form is available; integer and float
 * requests throw.
 */
using System;
using Elrizo.Battlechest.Common.Hexes;
using Elrizo.Battlechest.Common.Game.Gameboard;
using UnityEngine;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
	public class FunctionCinematicContext : IExpression
	{
		IExpression[] expressions;

		public FunctionCinematicContext (IExpression[] parameters)
		{
			if (parameters.Length != 1){
				throw new Exception("Encountercontext Needs one Parameter (Ability)");
			}
			this.expressions = parameters;
		}
		public int GetInt(IAbilityContext context){
			throw new Exception("Cant return encounter context as int");	
		}
		public float GetFloat(IAbilityContext context){
			throw new Exception("Cant return encounter context as int");	
		}
		public object GetObject(IAbilityContext context){
			// The cast requires the parameter to produce an AbilityInstance; any other object type
			// raises InvalidCastException here.
			var ability = (AbilityInstance)expressions[0].GetObject(context);
			return ability.CinematicContext;	
		}
		public override string ToString ()
		{
			return "AbilityCinematicContext";
		}
		public string DebugAsFloat(IAbilityContext context){
			return "AbilityCinematicContext";
		}

	}
}
