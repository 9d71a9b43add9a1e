/*
 * Expression node that returns the unit currently active in the stage's initiative. It reads that
 * global state on each GetObject call and ignores the ability context it receives. It accepts no
 * parameters, and its integer and float forms always throw.
 */
using System;
using Elrizo.Battlechest.Common.Hexes;
using Elrizo.Battlechest.Common.Game.Gameboard;
using UnityEngine;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
	public class FunctionActiveUnit : IExpression
	{
		IExpression[] expressions;

		public FunctionActiveUnit (IExpression[] parameters)
		{
			if (parameters.Length != 0){
				throw new Exception("ActiveUnit needs no parameter");
			}
			this.expressions = parameters;
		}
		public int GetInt(IAbilityContext context){
			throw new Exception("Cant return activeunit context as int");	
		}
		public float GetFloat(IAbilityContext context){
			throw new Exception("Cant return activeunit context as int");	
		}
		public object GetObject(IAbilityContext context){
			// Not cached, so a later call can return a different unit.
			return Stage.instance.initiative.ActiveUnit;
		}
		public override string ToString ()
		{
			return "ActiveUnit";
		}
		public string DebugAsFloat(IAbilityContext context){
			return "ActiveUnit";
		}
	}
}
