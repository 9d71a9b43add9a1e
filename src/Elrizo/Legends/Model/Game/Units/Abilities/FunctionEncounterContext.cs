/*
 * Expression node that returns the encounter context object held by the encounter logic of the
 * global metagame manager, ignoring the context argument. It accepts no parameters and offers no
 * numeric form; GetInt and GetFloat throw.
 */
using System;
using Elrizo.Battlechest.Common.Hexes;
using Elrizo.Battlechest.Common.Game.Gameboard;
using UnityEngine;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
	public class FunctionEncounterContext : IExpression
	{
		IExpression[] expressions;

		public FunctionEncounterContext (IExpression[] parameters)
		{
			if (parameters.Length != 0){
				throw new Exception("Encountercontext Needs No Parameters");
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
			// Fetched through the singleton on every call, so it reflects the encounter logic's
			// value at evaluation time.
			return Metagame.MetagameManager.instance.EncounterManager.EncounterLogic.encounterContext;	
		}
		public override string ToString ()
		{
			return "EncounterContext";
		}
		public string DebugAsFloat(IAbilityContext context){
			return "EncounterContext";
		}

	}
}
