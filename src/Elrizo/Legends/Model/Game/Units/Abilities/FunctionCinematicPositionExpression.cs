/*
 * Expression node that resolves a named cinematic position in the current encounter and returns
 * its world position. The single parameter must evaluate to a string id, which is looked up in the
 * selected encounter definition fetched from the LevelManager singleton at call time.
 */
using Elrizo.Battlechest.Common.Hexes;
using Elrizo.Battlechest.Common.Game.Gameboard;
using UnityEngine;
using System;
using Elrizo.Legends.Utils;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
	public class FunctionCinematicPositionExpression : IExpression
	{
		IExpression[] expressions;

		public FunctionCinematicPositionExpression (IExpression[] parameters)
		{
			if (parameters.Length != 1){
				throw new Exception("CinematicPosition Function needs cinematicPositionId");
			}
			this.expressions = parameters;
		}
		public int GetInt(IAbilityContext context){
			throw new Exception("Can't return CinematicPosition as int");	
		}
		public float GetFloat(IAbilityContext context){
			throw new Exception("Can't return CinematicPosition as int");	
		}
		public object GetObject(IAbilityContext context){
			var cinematicPositionId = (string)expressions[0].GetObject(context);
			// The whole chain is resolved on every call, so the result follows whatever encounter
			// is current when the expression is evaluated.
			return MonoSingleton<LevelManager>.Instance.GetCurrEncounter().selectedEncounterDef.transformWithData.Find(cinematicPositionId).position;
		}
		public override string ToString(){
			return string.Format("cinematicPosition({0})", expressions[0].ToString());
		}
		public string DebugAsFloat(IAbilityContext context){
			return string.Format("MAKESNOSENSE");
		}

	}
}
