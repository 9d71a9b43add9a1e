    using System.Collections.Generic;
    using Elrizo.Legends.Model.Game.Units;
    using Elrizo.Legends.View.Map;
    using UnityEngine;

    namespace Elrizo.Legends.Model.Metagame.Heroes
    {
        /// <summary>
        /// Looks up map hero modifiers, either by id or by category and level.
        /// </summary>
        public interface
            IMapModifierProvider
        {
            public MapHeroModifierInstance GetModifierInstance(MapHeroModifierDefinition definition);

            public MapHeroModifierDefinition GetModifier(string id);

            /// <summary>
            /// Gets the appropriate modifier for a given max level
            /// </summary>
            /// <param name="category">category</param>
            /// <param name="level">max level</param>
            /// <returns>the modifier to use</returns>
            public MapHeroModifierDefinition GetModifier(string category, int level);
            /// <summary>
            /// Category names usable with GetModifier(category, level).
            /// </summary>
            public List<string> GetModifierCategories();
        }

        /// <summary>
        /// Hero roster for the current run. It also provides modifiers through
        /// IMapModifierProvider.
        /// </summary>
        public interface
            IHeroManager : IMapModifierProvider
        {
            public UnitDefinition GetUnitDefinition(string heroGuid);

            /// <summary>
            /// Save and Load round-trip the hero state through HeroesSave.
            /// </summary>
            public HeroManager.HeroesSave Save();
            public void Load(HeroManager.HeroesSave save);

            public List<UnitDefinition> GetPartyUnits();

            public List<Hero> GetAllHeroes();

            /// <summary>
            /// Creates a hero from the archetype and adds it. CreateHero only builds one without
            /// adding it.
            /// </summary>
            public Hero AddHero(string archetype);

            /// <summary>
            /// Add instancied hero on runtime
            /// </summary>
            /// <param name="hero">hero to add</param>
            /// <returns>the same hero as param</returns>
            public Hero AddHero(Hero hero);

            /// <summary>
            /// Removes a hero from the party
            /// </summary>
            /// <param name="hero">hero to remove</param>
            /// <returns>whether the hero was sucessfully removed</returns>
            public bool RemoveHero(Hero hero);

            /// <summary>
            /// Replaces one hero with another, in the same spot in the party order.
            /// </summary>
            /// <param name="original">Original hero</param>
            /// <param name="replacement">Hero to replace with</param>
            public void ReplaceHero(Hero original, Hero replacement);

            /// <summary>
            /// Unlike AddHero(string), the hero returned here is not part of the party until it is
            /// added.
            /// </summary>
            public Hero CreateHero(string archetype);

            public int PartyLevel { get; }
            public int PartyStars { get; }

            public void RegisterMapModifier(MapHeroModifierDefinition definition);

            public List<MapHeroModifierDefinition> GetModifierDefinitions();

            /// <summary>
            /// PartySize counts heroes, while PartyLevel and PartyStars are aggregates over them.
            /// </summary>
            public int PartySize { get; }

            /// <summary>
            /// Sums a modifier category across the party, matching the categories from
            /// GetModifierCategories.
            /// </summary>
            public int CategoryTotal(string category);

            public List<string> StartingHeroes { get; set; }

            /// <summary>
            /// Runs after a second hero recruit to calculate how to apply universal upgrades this run.
            /// Should only be the archetypes of the added hero, and only run once per recruit screen.
            /// Only acts when there are multiple heroes of one archetype in the party.
            ///
            /// If one hero gets a new variant, the other will also now have one, since this mods the actual unit.
            /// If one hero had a variant, the second hero gets a level requirement waiver universally.
            ///
            /// These global upgrades should ONLY apply to heroes of the same archetype.
            /// </summary>
            /// <param name="origHeroes">Heroes that hero manager snapshots so we can diff what changes on the first recruit</param>
            /// <param name="finalHeroes">Heroes after recruit</param>
            public void AfterRecruit(List<Hero> origHeroes, List<Hero> finalHeroes);

            /// <summary>
            /// Snapshot the heroes so we can diff later
            /// </summary>
            /// <returns>snapshot of all hero's right now</returns>
            public List<Hero> GetOldHeroes();

            /// <summary>
            /// Gives the unit definition used in combat for this hero.
            /// </summary>
            public UnitDefinition UnitDefinitionForHero(Hero hero);
        }
    }
