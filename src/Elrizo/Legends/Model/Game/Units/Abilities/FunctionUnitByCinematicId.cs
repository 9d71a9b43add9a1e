/*
 * Expression node that finds a unit through its scene object. The single parameter must evaluate
 * to a cinematic id string, which the CinematicIdsManagerComponent singleton resolves to a game
 * object whose UnitViewComponent supplies the model unit. Only GetObject works; numeric forms
 * throw.
 */
using System;
using Elrizo.Battlechest.Common.Hexes;
using Elrizo.Battlechest.Common.Game.Gameboard;
using UnityEngine;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Game.CinematicIds;
using Elrizo.Legends.View.Game.Units;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
	public class FunctionUnitByCinematicId : IExpression
	{
		IExpression[] expressions;

		public FunctionUnitByCinematicId (IExpression[] parameters)
		{
			if (parameters.Length != 1){
				throw new Exception("UnitByCinematicId needs one parameter");
			}
			this.expressions = parameters;
		}
		public int GetInt(IAbilityContext context){
			throw new Exception("Cant return UnitByCinematicId context as int");	
		}
		public float GetFloat(IAbilityContext context){
			throw new Exception("Cant return UnitByCinematicId context as int");	
		}
		public object GetObject(IAbilityContext context){
			var id = (string)expressions[0].GetObject(context);
			var go = CinematicIdsManagerComponent.Instance.Find(id);
			// A missing id fails here with an exception message naming that id.
			if (go == null){
				throw new Exception("Could not find unit with cinematicId: " + id);
			}
			var unitViewComponent = go.GetComponent<UnitViewComponent>();

			// GetComponent gives null when the object has no UnitViewComponent, which is reported
			// with both the object name and the id.
			if (unitViewComponent == null){
				throw new Exception("go " +  go.name +" with cinematicId: " + id + " is not a unitView");
			}
			return unitViewComponent.GetUnit();
		}
		public override string ToString ()
		{
			return "UnitByCinematicId";
		}
		public string DebugAsFloat(IAbilityContext context){
			return "UnitByCinematicId";
		}
	}
}
