/*
 * Expression node that hands back the ability context it is evaluated with, unchanged, so other
 * expressions can receive the current context as an object parameter. It takes no parameters;
 * integer and float forms throw.
 */
using System;
using Elrizo.Battlechest.Common.Hexes;
using Elrizo.Battlechest.Common.Game.Gameboard;
using UnityEngine;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
	public class FunctionCurrentContext : IExpression
	{
		IExpression[] expressions;

		public FunctionCurrentContext (IExpression[] parameters)
		{
			if (parameters.Length != 0){
				throw new Exception("CurrentContext Needs No Parameters");
			}
			this.expressions = parameters;
		}
		public int GetInt(IAbilityContext context){
			throw new Exception("Cant return current context as int");	
		}
		public float GetFloat(IAbilityContext context){
			throw new Exception("Cant return current context as int");	
		}
		public object GetObject(IAbilityContext context){
			// No copy is made; callers get the same reference that was passed in.
			return context;	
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
