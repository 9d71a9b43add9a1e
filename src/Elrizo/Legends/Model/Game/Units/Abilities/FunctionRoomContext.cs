/*
 * Expression node that returns the room context object held by the encounter logic of the global
 * metagame manager, ignoring the ability context it is evaluated with. It takes no parameters, and
 * its integer and float forms throw.
 */
using System;
using Elrizo.Battlechest.Common.Hexes;
using Elrizo.Battlechest.Common.Game.Gameboard;
using UnityEngine;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
	public class FunctionRoomContext : IExpression
	{
		IExpression[] expressions;

		public FunctionRoomContext (IExpression[] parameters)
		{
			if (parameters.Length != 0){
				throw new Exception("RoomContext Needs No Parameters");
			}
			this.expressions = parameters;
		}
		public int GetInt(IAbilityContext context){
			throw new Exception("Cant return room context as int");	
		}
		public float GetFloat(IAbilityContext context){
			throw new Exception("Cant return room context as int");	
		}
		public object GetObject(IAbilityContext context){
			// Read through the singleton on each call, so it reflects whatever value the encounter
			// logic holds at that moment.
			return Metagame.MetagameManager.instance.EncounterManager.EncounterLogic.roomContext;	
		}
		public override string ToString ()
		{
			return "RoomContext";
		}
		public string DebugAsFloat(IAbilityContext context){
			return "RoomContext";
		}

	}
}
