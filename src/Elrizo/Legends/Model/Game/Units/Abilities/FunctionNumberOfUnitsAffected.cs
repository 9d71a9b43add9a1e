/*
 * Counts the units in the shared InterfaceDataRepository.instance.affectedUnits collection whose
 * unitGroup matches the owner's under a TeamFilter. The owner comes from the first parameter and
 * the filter from the integer value of the second.
 */
using System;
using Elrizo.Legends.Controller.Game.Activities;
using Elrizo.Legends.Utils;
using UnityEngine;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
	public class FunctionNumberOfUnitsAffected : IExpression
	{
		IExpression[] expressions;
		public FunctionNumberOfUnitsAffected(IExpression[] parameters)
		{
			expressions = parameters;
			if(parameters.Length != 2)
			{
				throw new Exception("NumberOfUnitsAffected requires an Owner and a TeamFilter");
			}
			expressions = parameters;
		}

		public int GetInt(IAbilityContext context)
		{
			return Mathf.RoundToInt(GetFloat(context));
		}

		public float GetFloat(IAbilityContext context)
		{
			Unit owner = (Unit)expressions[0].GetObject(context);
			// The filter arrives as an int and is cast to the TeamFilter enum.
			TeamFilter filter = (TeamFilter)expressions[1].GetInt(context);
			float num = 0;
			// Reads global state, so the result depends on what affectedUnits holds at evaluation
			// time. Example: four affected units, two of which pass Util.MatchesTeam, give 2.
			foreach(Unit unit in InterfaceDataRepository.instance.affectedUnits)
			{
				if(Util.MatchesTeam(owner.unitGroup, unit.unitGroup, filter))
				{
					num++;
				}
			}
			return num;
		}

		public object GetObject(IAbilityContext context)
		{
			return GetFloat(context);
		}
		public string DebugAsFloat(IAbilityContext context)
		{
			return $"([NumberOfUnitsAffected()] = {GetFloat(context)})";
		}
	}
}
