/*
 * Expression node that evaluates its one parameter as a Projectile and returns the data context
 * attached to it. Integer and float forms throw.
 */
using System;
using Elrizo.Battlechest.Common.Hexes;
using Elrizo.Battlechest.Common.Game.Gameboard;
using UnityEngine;
using Elrizo.Legends.Model.Game.Units.Projectiles;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
	public class FunctionProjectileContext : IExpression
	{
		IExpression[] expressions;

		public FunctionProjectileContext (IExpression[] parameters)
		{
			if (parameters.Length != 1){
				throw new Exception("ProjectileContext needs the projectile as a paremeter");
			}
			this.expressions = parameters;
		}
		public int GetInt(IAbilityContext context){
			throw new Exception("Cant return projectile context as int");	
		}
		public float GetFloat(IAbilityContext context){
			throw new Exception("Cant return projectile context as int");	
		}
		public object GetObject(IAbilityContext context){
			// A parameter that yields anything other than a Projectile fails this cast with
			// InvalidCastException.
			var projecile = (Projectile)expressions[0].GetObject(context);

			// The context is read at evaluation time, not when the node is built.
			return projecile.dataContext;	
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
