/*
 * Serializable saved state of one hero: identity, archetype, skills, ability context, stats and
 * persisted modifier data. Hero rewrites the stats, skills, archetype, default attack and modifier
 * list as the hero changes.
 */
using System.Collections.Generic;
using System.Linq;
using Elrizo.Legends.Model.Game.Units;
using UnityEngine;

namespace Elrizo.Legends.Model.Metagame.Heroes
{
	[System.Serializable]
	public class HeroDefinition
	{
		public string guid;

		public string archetype;

		public string name;

		public List<string> skills;

		public SerializableAbilityContext context = new SerializableAbilityContext();

		[SerializeField] public Stats stats = new Stats();

		[SerializeField] public List<ModifierData> modifiers = new List<ModifierData>();

		public string defaultAttack;

		/// <summary>
		/// Copies the skill list and clones the context, stats and every modifier entry; skills
		/// must not be null, since the List constructor throws on null.
		/// </summary>
		public HeroDefinition Clone()
		{
			return new HeroDefinition
			{
				guid = guid,
				archetype = archetype,
				name = name,
				skills = new List<string>(skills),
				defaultAttack = defaultAttack,
				context = context.Clone(),
				stats = stats.SimpleClone(),
				modifiers = modifiers.Select(data => data.Clone()).ToList()
			};
		}
	}
}
