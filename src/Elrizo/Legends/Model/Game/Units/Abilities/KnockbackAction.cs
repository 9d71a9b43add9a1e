/*
 * Knocks a target unit back relative to a board hex derived from a world-space center, with a
 * strength and an animation name, then plays a fixed knockback sound.
 */
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using Elrizo.Battlechest.Common.Game.Gameboard;
using Elrizo.Battlechest.Common.Hexes;
using Elrizo.Legends.Model.Common.Parsers;
using Elrizo.Legends.Utils;
using UnityEngine;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
	public class KnockbackAction : AbilityAction
	{
		private IDictionary<string, IExpression> attributes;
		
		public KnockbackAction(IDictionary<string, IExpression> attributes)
		{
			this.attributes = attributes;
		}

		public override void Execute( AbilityContext context )
		{
			var target = (Unit)attributes["Target"].GetObject(context);

			// Center must be a boxed Vector3; unboxing any other type throws, and the Vector2
			// conversion drops z before the point is mapped to a hex.
			var highlightPosition = (Vector2)((Vector3)attributes["Center"].GetObject(context));

			var center = Stage.instance.board.PointToHexItem((Point) highlightPosition);
			var strength = attributes["Strength"].GetInt(context);
			// Animation is optional in the parse config and defaults to #TakeDamage.
			var animation = (string)attributes["Animation"].GetObject(context);

			target.KnockBack(center, strength, animation);
			// The sound plays after KnockBack returns, on every run, regardless of strength.
			MasterAudio.PlaySound("krl_sfx_combatGeneric_knockback");
		}

		public static ParseConfig GetParseConfig()
		{
			return new ParseConfig
			{
				type = typeof(KnockbackAction),
				returnExpression = false,
				parameters = new Dictionary<string, ParseConfig>()
				{
					{ "Target", new ParseConfig {kind = "GENERIC_EXPRESSION"} },
					{ "Center", new ParseConfig {kind = "GENERIC_EXPRESSION"} },
					{ "Strength", new ParseConfig {kind = "GENERIC_EXPRESSION"} },
					{ "Animation", new ParseConfig {kind = "GENERIC_EXPRESSION", optional = true, defaultValue = "#TakeDamage"} }
				}
			};
		}
	}
}
