/*
 * Sets a projectile's finishTravel flag to false, reading the projectile from an expression whose
 * parse config default is %projectile.
 */
using System.Collections.Generic;
using Elrizo.Legends.Model.Common.Parsers;
using Elrizo.Legends.Model.Game.Units.Projectiles;
using Elrizo.Legends.Utils;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
	public class KeepProjectileGoing : AbilityAction
	{
		private IDictionary<string, IExpression> attributes;

		public KeepProjectileGoing(IDictionary<string, IExpression> attributes)
		{
			this.attributes = attributes;
		}

		public override void Execute(AbilityContext context )
		{
			// Uses the GetObject extension on the attribute map rather than the indexer; a
			// non-Projectile result throws on the cast.
			var projectile = (Projectile) attributes.GetObject("Projectile", context);

			projectile.finishTravel = false;
		}

		public static ParseConfig GetParseConfig()
		{
			return new ParseConfig
			{
				type = typeof(KeepProjectileGoing),
				returnExpression = false,
				parameters = new Dictionary<string, ParseConfig>()
				{
					{"Projectile", new ParseConfig {kind = "GENERIC_EXPRESSION", defaultValue = "%projectile"}}
				}
			};
		}
	}
}
