/*
 * Checks that the string list from the first parameter contains every tag given by the remaining
 * parameters. The answer is returned as a number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elrizo.Legends.Utils;
using UnityEngine;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
	public class FunctionsHasTags : IExpression
	{
		IExpression[] expressions;
		public FunctionsHasTags(IExpression[] parameters)
		{
			expressions = parameters;
			if(parameters.Length < 2)
			{
				throw new Exception("HasTags needs at least 2 parameters (list<string>, tags...)");
			}

		}

		public int GetInt(IAbilityContext context)
		{
			return Mathf.RoundToInt(GetFloat(context));
		}

		public float GetFloat(IAbilityContext context)
		{
			// The direct cast requires an actual List<string>, such as the results of
			// FunctionCreateStringList or FunctionHitTags. A null list throws at the first
			// Contains.
			List<string> list = (List<string>)expressions[0].GetObject(context);
			// Stops at the first missing tag: with list [A, B] and tags A, C, it finds A, fails on
			// C and returns false. Contains uses ordinal, case-sensitive string equality.
			for(int i = 1;i<expressions.Length;i++)
			{
				string s = (string)expressions[i].GetObject(context);
				if(!list.Contains(s))
				{
					return Util.BoolToFloat(false);
				}
			}
			return Util.BoolToFloat(true);
		}

		public object GetObject(IAbilityContext context)
		{
			return GetFloat(context);
		}
		public string DebugAsFloat(IAbilityContext context)
		{
			return $"MAKESNOSENSE";
		}
	}
}
