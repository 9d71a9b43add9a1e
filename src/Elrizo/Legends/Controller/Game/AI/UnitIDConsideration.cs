/*
 * Scores 1-or-0 through BoolToFloat on whether the target unit's unitId equals the configured ID.
 * The id and result are logged as floats.
 */
using System.Collections.Generic;
using System.Reflection;
using Elrizo.Legends.Model.Common.Parsers;
using Elrizo.Legends.Model.Game.Units.Abilities;
using Elrizo.Legends.Utils;

namespace Elrizo.Legends.Controller.Game.AI
{
	public class UnitIDConsideration : AIConsiderationDataSource
	{
		IDictionary<string, IExpression> attributes;

		public UnitIDConsideration(IDictionary<string, IExpression> attributes)
		{
			this.attributes = attributes;
		}

		public override float GetData(ref AIActionCandidate actionCandidate, AbilityContext context, ref AIUtilityDebugConsideration considerationDebug)
		{
			// ID has no default and is read without a null check, so it must be configured.
			var id = attributes.GetValueOrDefault("ID").GetInt(context);
			// target is dereferenced directly, so candidates without a unit target cannot be
			// scored here.
			var result = actionCandidate.target.unitId == id;

			considerationDebug.extraDebug = new UnitIDDebugConsideration
			{
				id = id,
				result = result.BoolToFloat()
			};
			
			return result.BoolToFloat();
		}
		
		public class UnitIDDebugConsideration
		{
			public float id;
			public float result;
		}
		
		/// <summary>
		/// ID is the only parameter and is required.
		/// </summary>
		public static ParseConfig GetParseConfig()
		{
			return new ParseConfig
			{
				type = MethodInfo.GetCurrentMethod().DeclaringType,
				returnExpression = false,
				parameters = new Dictionary<string, ParseConfig>()
				{
					{"ID", new ParseConfig{kind = "GENERIC_EXPRESSION"}}
				}
			};
		}
	}
}
