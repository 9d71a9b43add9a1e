/*
 * Appends a rounded number to a string. The string comes from the first parameter and the number
 * from the float value of the second. The numeric views throw.
 */
using System;
using UnityEngine;
using Elrizo.Legends.Utils;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
	public class FunctionStringWithIndex : IExpression
	{
		IExpression[] expressions;
		public FunctionStringWithIndex(IExpression[] parameters)
		{
			if(parameters.Length != 2)
			{
				throw new Exception("string with index needs 2 parameter");
			}
			expressions = parameters;
		}

		public int GetInt(IAbilityContext context)
		{
			throw new Exception("Can't return stringwithindex as int");
		}

		public float GetFloat(IAbilityContext context)
		{
			throw new Exception("Can't return stringwithindex as int");
		}

		public object GetObject(IAbilityContext context)
		{
			// Mathf.RoundToInt rounds to the nearest integer, with halves going to the even
			// neighbour: "slot" with 2.6 gives "slot3" and with 2.5 gives "slot2". A null string
			// yields only the digits.
			return ((string)expressions[0].GetObject(context))+Mathf.RoundToInt(expressions[1].GetFloat(context));
		}

		public string DebugAsFloat(IAbilityContext context)
		{
			return $"([stringWithIndex({expressions[0].DebugAsFloat(context)}, {expressions[1].GetFloat(context)})] = {GetObject(context)})";
		}
	}
}
