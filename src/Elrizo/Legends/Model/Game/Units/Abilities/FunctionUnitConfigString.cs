/*
 * Looks up a string entry in the configs of a unit's definition, taking the unit from the first
 * parameter and the key from the second. It throws when no value is found, and the numeric views
 * throw.
 */
using System;
using Elrizo.Legends.Utils;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
	public class FunctionUnitConfigString : IExpression
	{
		IExpression[] expressions;
		public FunctionUnitConfigString(IExpression[] parameters)
		{
			if (parameters.Length !=2)
			{
				throw new Exception("UnitConfigString needs 2 parameter (Unit, configId))");
			}
			expressions = parameters;
		}

		public int GetInt(IAbilityContext context)
		{
			throw new Exception("Can't return unitconfig as int");
		}

		public float GetFloat(IAbilityContext context)
		{
			throw new Exception("Can't return unitconfig as int");
		}

		public object GetObject(IAbilityContext context)
		{
			// Both parameters are cast directly, so wrong types throw InvalidCastException, and a
			// null unit throws on the field read.
			Unit unit = (Unit)expressions[0].GetObject(context);
			string configId = (string)expressions[1].GetObject(context);
			
			// Null is the fallback, so a missing key and a key stored with a null value both lead
			// to the exception below.
			string config = unit.unitDefinition.configs.GetValueOrDefault(configId, null);
			if(config==null)
			{
				// The message names both the key and the unit, so a failed lookup can be traced to
				// its definition.
				throw new Exception($"Can't return unitconfig ({configId}) of {unit} because the key was not found");
			}
			return config;
		}

		public string DebugAsFloat(IAbilityContext context)
		{
			return "MAKESNOSENSE";
		}
	}
}
