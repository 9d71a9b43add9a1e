/*
 * Builds randomized arena content with a caller-supplied seeded RandomProvider. GenerateParty
 * picks heroes and reserves one empty skill slot per level above 1. AssignRandomSkills then fills
 * those slots, so it must run after GenerateParty on the same list. Both diversifier pickers
 * choose ids from the arena diversifier config and skip anything blocked by earlier picks.
 */
using System.Collections.Generic;
using System.Linq;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Model.Metagame.Cheats;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Metagame.Screens.Logic;
using Elrizo.Legends.View.Utils.Random;


namespace Elrizo.Legends.Model.Metagame.Arena
{
	public class ArenaDefinitionGenerator
	{
		public static List<SaveGameOverrideNew.HeroOverrideInfo> GenerateParty(ArenaDefinitionInfo.ArenaDefinitionInfoParty partyDefinition, RandomProvider seededRandom)
		{
			HeroRosterConfig rosterConfig = MetagameManager.instanceNoLoad.Player.HeroRosterManager.HeroRosterConfig;
			var result = new List<SaveGameOverrideNew.HeroOverrideInfo>();

			// These are copies, so a chosen hero can be removed without touching the config, and
			// no hero repeats within one party.
			var legendsLeft = rosterConfig.legends.ToList();
			var companionsLeft = rosterConfig.companions.ToList();

			foreach (var member in partyDefinition.party)
			{
				var rosterFilter = member.legend ? legendsLeft : companionsLeft;
				var chosen = rosterFilter.Random(seededRandom);
				rosterFilter.Remove(chosen);
				var skillVariantsValue = new List<string>();
				// Level 3 gives two empty strings and level 1 or less gives none; each slot stands
				// for one level-up.
				for (int i = 1; i < member.level; i++)
				{
					skillVariantsValue.Add("");
				}


				result.Add(new SaveGameOverrideNew.HeroOverrideInfo
				{
					archetype = chosen.id,
					skillVariants = skillVariantsValue
				});
			}


			return result;
		}

		public static void AssignRandomSkills(List<SaveGameOverrideNew.HeroOverrideInfo> heroesInfo, RandomProvider seededRandom)
		{
			foreach (var heroInfo in heroesInfo)
			{
				var definition = UnityDefinitionsParser.instance.DefinitionsByUnique[heroInfo.archetype];

				for (int i = 0; i < heroInfo.skillVariants.Count; i++)
				{
					// Slot 0 maps to level 2 and slot 1 to level 3, matching the slots
					// GenerateParty reserved from level 2 upward.
					var level = i + 2;

					var skillVariant = definition.skillProgression[level];

					heroInfo.skillVariants[i] = skillVariant.Random(seededRandom);
				}
			}
		}
		
		public static List<string> AssignDiversifiersOld(RandomProvider randomProvider)
		{
			ArenaDiversifiersConfig config = MetagameManager.instanceNoLoad.ArenaManager.ArenaDiversifiersConfig;

			int diversifiers = randomProvider.Next(1, 4);
			var buffs = config.diversifiers.Where(diversifier => diversifier.impact > 0).ToList();
			var debuffs = config.diversifiers.Where(diversifier => diversifier.impact < 0).ToList();
			var neutral = config.diversifiers.Where(diversifier => diversifier.impact != 0).ToList();

			var byCount = new List<List<List<ArenaDiversifier>>>
			{
				// 1 diversifiers
				new List<List<ArenaDiversifier>>
				{
					neutral
				},
				
				// 2 diversifiers
				new List<List<ArenaDiversifier>>
				{
					buffs, debuffs
				},
				
				// 3 diversifiers
				new List<List<ArenaDiversifier>>
				{
					buffs, debuffs, neutral
				},
			};

			var result = new List<string>();
			var blocked = new List<string>();
			for (int i = 0; i < diversifiers; i++)
			{
				// The draw list is byCount[diversifiers - 1][i], so with two diversifiers the
				// first comes from buffs and the second from debuffs.
				var selected = byCount[diversifiers - 1][i].Where(s => !blocked.Contains(s.id)).Random(randomProvider);
				result.Add(selected.id);
				blocked.Add(selected.id);
				// The chosen id and every id it lists in blocks are excluded from all later picks
				// in this call.
				blocked.AddRange(selected.blocks);
			}
			
			return result;
		}
		
		public static List<string> AssignDiversifiers(RandomProvider randomProvider)
		{
			ArenaDiversifiersConfig config = MetagameManager.instanceNoLoad.ArenaManager.ArenaDiversifiersConfig;

			int diversifiers = randomProvider.Next(1, 4);
			// Zero-impact diversifiers are never eligible.
			var validDiversifiers = config.diversifiers.Where(diversifier => diversifier.impact != 0).ToList();

			var byDiversifiersImpact = new List<int>();

			foreach (var validDiversifier in validDiversifiers)
			{
				if (!byDiversifiersImpact.Contains(validDiversifier.impact))
				{
					byDiversifiersImpact.Add(validDiversifier.impact);
				}
			}
			
			// Groups follow each distinct impact value in first-seen order, so impacts 2, -1, 2,
			// -3 give the groups [2, 2], [-1] and [-3].
			var byDiversifiersKindList = byDiversifiersImpact.Select(i => validDiversifiers.Where(diversifier => diversifier.impact == i).ToList()).ToList();


			var result = new List<string>();
			var blocked = new List<string>();
			for (int i = 0; i < diversifiers; i++)
			{
				var diversifiersKind = byDiversifiersKindList.Random(randomProvider);
				var selected = diversifiersKind.Where(s => !blocked.Contains(s.id)).Random(randomProvider);
				result.Add(selected.id);
				blocked.Add(selected.id);
				blocked.AddRange(selected.blocks);
				// Removing the used group means each impact value supplies at most one diversifier
				// per call.
				byDiversifiersKindList.Remove(diversifiersKind);
			}
			
			return result;
		}
	}
}
