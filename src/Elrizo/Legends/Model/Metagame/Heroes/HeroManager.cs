/*
 * Keeps the party of heroes, the heroes dropped from it and the starting hero ids, and acts as the
 * registry that turns map modifier ids and category/level pairs into definitions. Heroes are built
 * from archetype unit definitions cloned from UnityDefinitionsParser, and turned back into combat
 * unit definitions that carry their own skills. Every modifier definition must be registered
 * before ModifiersDefinitionsPerCategory is first read, since that table is cached. The hero lists
 * are set only by Load and cleared by Unload, so the party methods need a Load first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Model.Metagame.Heroes;
using Elrizo.Legends.Utils;
using Elrizo.Localization;
using UnityEngine;

namespace Elrizo.Legends.Model.Metagame.Heroes
{
    public class HeroManager : IHeroManager, IMapModifierProvider
    {
        public List<MapHeroModifierDefinition> GetModifierDefinitions()
        {
            return mapModifierDefinitions.Values.ToList();
        }

        [Serializable]
        public class HeroesSave
        {
            public List<HeroDefinition> heroes;
            public List<HeroDefinition> oldHeroes;
            public List<string> startingHeroes;
        }

        private List<string> startingHeroes;

        private List<Hero> heroes;

        private List<Hero> oldHeroes;

        private Dictionary<string, MapHeroModifierDefinition> mapModifierDefinitions = new Dictionary<string, MapHeroModifierDefinition>();

        /// <summary>
        /// The two categories that get a per-level lookup table; GetModifierCategories hands out
        /// this same list.
        /// </summary>
        private List<string> modifierCategories = new List<string>() { "energyMod", "luckMod" };
        /// <summary>
        /// Lazily filled cache behind ModifiersDefinitionsPerCategory.
        /// </summary>
        private Dictionary<string, string[]> modifiersDefinitionsPerCategory;

        /// <summary>
        /// Passed into every Hero this manager creates or loads.
        /// </summary>
        public IUpgradeManagerRead upgradeManager;

        /// <summary>
        /// Maps each category to a three-slot array indexed by level plus one: slot 0 holds the id
        /// of the level -1 definition, slot 1 the "NONE" marker and slot 2 the level 1 definition.
        /// The table is built on first read and never rebuilt, so modifiers registered later are
        /// missing from it. When it is built, each category needs a registered definition at both
        /// level -1 and level 1, because the id is read from the match.
        /// </summary>
        public Dictionary<string, string[]> ModifiersDefinitionsPerCategory
        {
            get
            {
                if (modifiersDefinitionsPerCategory == null)
                {
                    modifiersDefinitionsPerCategory = new Dictionary<string, string[]>();

                    foreach (var category in modifierCategories)
                    {
                        var list = new List<string>();

                        for (var level = -1; level <= 1; level++)
                        {
                            if (level == 0)
                            {
                                list.Add("NONE");
                                continue;
                            }

                            // If several definitions share a category and level, FirstOrDefault
                            // takes the first in the dictionary's enumeration order.
                            var mod = mapModifierDefinitions.Values.FirstOrDefault(mod => mod.category == category && mod.level == level);

                            list.Add(mod.id);
                        }
                        
                        modifiersDefinitionsPerCategory.Add(category, list.ToArray());
                    }
                }

                return modifiersDefinitionsPerCategory;
            }
        }

        /// <summary>
        /// Ids must be unique; a repeated id throws before anything is stored. The definition is
        /// linked back to this manager so that its Challenge can resolve levels through it.
        /// </summary>
        public void RegisterMapModifier(MapHeroModifierDefinition definition)
        {
            if (mapModifierDefinitions.ContainsKey(definition.id))
                throw new Exception($"MapModifier: Can't add modifier with duplicate id {definition.id}");

            mapModifierDefinitions.Add(definition.id, definition);
            definition.mapModifierProvider = this;
        }

        public void Init()
        {
        }

        public UnitDefinition GetUnitDefinition(string heroGuid)
        {
            // First throws if no hero in the party has this guid; with duplicate guids the
            // earliest one wins.
            var hero = heroes.First(h => h.heroDefinition.guid == heroGuid);

            return UnitDefinitionForHero(hero);
        }
    
        /// <summary>
        /// Starts from a fresh clone of the archetype's unit definition, so the shared definition
        /// is untouched. It then replaces the clone's default skill and whole skill list with the
        /// hero's and links the hero definition.
        /// </summary>
        public UnitDefinition UnitDefinitionForHero(Hero hero)
        {
            var heroDefinition = hero.heroDefinition;

            var newUnit = UnityDefinitionsParser.instance.GetDefinition(heroDefinition.archetype).Clone();
            newUnit.defaultSkill = heroDefinition.defaultAttack;
            newUnit.skills.Clear();
            newUnit.skills.AddRange(heroDefinition.skills);
            newUnit.isHero = true;
            newUnit.heroDefinition = heroDefinition;

            return newUnit;
        }

        public List<UnitDefinition> GetPartyUnits()
        {
            // Each hero is looked up again by guid, so the result follows party order.
            return heroes.Select(hero => GetUnitDefinition(hero.heroDefinition.guid)).ToList();
        }

        public List<Hero> GetAllHeroes()
        {
            return heroes;
        }

        public List<Hero> GetOldHeroes()
        {
            return oldHeroes;
        }

        /// <summary>
        /// Creates and appends with no duplicate check; each call yields a hero with a new guid.
        /// </summary>
        public Hero AddHero(string archetype)
        {
            var hero = CreateHero(archetype);
            heroes.Add(hero);
            return hero;
        }
        /// <summary>
        /// Adding a hero already in the party leaves the list unchanged and returns that same hero.
        /// </summary>
        public Hero AddHero(Hero hero)
        {
            if (heroes.Contains(hero))
                return hero;

            heroes.Add(hero);
            return hero;
        }

        public bool RemoveHero(Hero hero)
        {
            return heroes.Remove(hero);
        }

        /// <summary>
        /// The replacement keeps the replaced hero's party position; if the original is not found,
        /// the replacement is appended instead.
        /// </summary>
        public void ReplaceHero(Hero original, Hero replacement)
        {
            var idx = heroes.IndexOf(original);

            if (idx >= 0)
            {
                heroes[idx] = replacement;
            }
            else
            {
                heroes.Add(replacement);
            }
        }

        /// <summary>
        /// Builds a hero without adding it to the party. The name is the localized unit name of the
        /// archetype, and the default attack is copied from the archetype.
        /// </summary>
        public Hero CreateHero(string archetype)
        {
            var heroDefinition = new HeroDefinition();
            heroDefinition.archetype = archetype;
            heroDefinition.guid = Guid.NewGuid().ToString();

            var newUnit = UnityDefinitionsParser.instance.GetDefinition(heroDefinition.archetype).Clone();
            var heroName = LocalizationManager.instance.LocalizeString(LocalizationHelper.UnitNameKey(newUnit.name));
            heroDefinition.name = heroName;
            heroDefinition.defaultAttack = newUnit.defaultSkill;
            var hero = new Hero(heroDefinition, this, upgradeManager);

            hero.UpdateSkills();

            // A new hero starts at full health, taken from its health_max stat, with zero wounds.
            hero.stats.AddStat("health", hero.stats.GetStatValue("health_max"));
            hero.stats.AddStat("wounds", 0);

            return hero;
        }

        /// <summary>
        /// Gives the instance a fresh guid and uses the definition id as its archetype. Remaining
        /// stays 0 and target stays unset until the caller fills them, as Challenge does.
        /// </summary>
        public MapHeroModifierInstance GetModifierInstance(MapHeroModifierDefinition definition)
        {
            var mapHeroModifierInstance = new MapHeroModifierInstance();
            
            var modifierData = new ModifierData();
            modifierData.modifierArchetype = definition.id;
            modifierData.modifierId = Guid.NewGuid().ToString();
            
            mapHeroModifierInstance.modifierData = modifierData;
            mapHeroModifierInstance.modifier = definition;

            return mapHeroModifierInstance;
        }

        /// <summary>
        /// Ids found in the level table are resolved by slot: slot 0 maps to level -1, slot 2 to
        /// level 1, and the "NONE" slot to level 0, which returns null. Ids outside the table fall
        /// back to a direct lookup, which returns null if the id is unregistered.
        /// </summary>
        public MapHeroModifierDefinition GetModifier(string id)
        {
            foreach (var keyPair in ModifiersDefinitionsPerCategory)
            {
                var index = Array.IndexOf(keyPair.Value, id);
                if (index != -1)
                {
                    var level = (index - 1);
                    return GetModifier(keyPair.Key, level);
                }
            }

            return mapModifierDefinitions.GetValueOrDefault(id);
        }

        /// <summary>
        /// Level 0 means no modifier and returns null. Other levels are clamped to -1..1, so level
        /// 3 uses slot 2 and level -2 uses slot 0; an unknown category also returns null.
        /// </summary>
        public MapHeroModifierDefinition GetModifier(string category, int level)
        {
            if (level == 0)
                return null;

            level = Mathf.Min(1, Mathf.Max(-1, level));

            var levelIndex = (level + 1);

            var modifiersPerCategory = ModifiersDefinitionsPerCategory.GetValueOrDefault(category);

            if (modifiersPerCategory == null)
                return null;

            var identifier = modifiersPerCategory[levelIndex];
            
            return mapModifierDefinitions.GetValueOrDefault(identifier);
        }

        public List<string> GetModifierCategories()
        {
            return modifierCategories;
        }

        /// <summary>
        /// Heroes present before recruiting but absent after are appended to oldHeroes, without
        /// checking what oldHeroes already holds.
        /// </summary>
        public void AfterRecruit(List<Hero> origHeroes, List<Hero> finalHeroes)
        {
            var lost = origHeroes.Where(hero => !finalHeroes.Contains(hero)).ToList();
            oldHeroes.AddRange(lost);
        }

        /// <summary>
        /// Sums the rounded level stat of heroes tagged ct_minion; other heroes add nothing.
        /// </summary>
        public int PartyLevel
        {
            get
            {
                int lvl = 0;
                foreach (var hero in heroes)
                {
                    if (hero.MatchesTag("ct_minion"))
                        lvl += Mathf.RoundToInt(hero.stats.GetStatValue("level"));
                }
                return lvl;
            }
        }

        /// <summary>
        /// Stars per ct_minion hero by rounded level: level 2 gives 1, level 3 gives 3, level 4
        /// gives 6, and any other level gives 0. A party at levels 2, 3 and 4 has 10 stars.
        /// </summary>
        public int PartyStars
        {
            get
            {
                int stars = 0;
                foreach (var hero in heroes)
                {
                    if (hero.MatchesTag("ct_minion"))
                        switch (Mathf.RoundToInt(hero.stats.GetStatValue("level")))
                        {
                            case 2:
                                stars += 1;
                                break;
                            case 3:
                                stars += 3;
                                break;
                            case 4:
                                stars += 6;
                                break;
                        }
                }
                return stars;
            }
        }

        public int PartySize => heroes.Count;

        /// <summary>
        /// Adds the signed level of each hero's modifier in the category, so one hero at +1 and one
        /// at -1 total 0; heroes without one add nothing.
        /// </summary>
        public int CategoryTotal(string category)
        {
            int size = 0;
            foreach (var hero in heroes)
            {
                var mapHeroModifierInstance = hero.GetModifierInCategory(category);
                if (mapHeroModifierInstance != null)
                    size += mapHeroModifierInstance.modifier.level;
            }
            return size;
        }

        public List<string> StartingHeroes
        {
            get => startingHeroes;
            set => startingHeroes = value;
        }

        #region Save and Load

        /// <summary>
        /// Stores clones of the hero definitions and a copy of the starting list, so later changes
        /// to live heroes leave the save as it was.
        /// </summary>
        public HeroesSave Save()
        {
            return new HeroesSave()
            {
                heroes = heroes.Select(hero => hero.heroDefinition.Clone()).ToList(),
                oldHeroes = oldHeroes.Select(hero => hero.heroDefinition.Clone()).ToList(),
                startingHeroes = startingHeroes.ToList(),
            };
        }
        
        /// <summary>
        /// Builds new Hero objects from clones, so heroes held from before the load are no longer
        /// in the party lists. A missing oldHeroes list loads as empty, but heroes and
        /// startingHeroes must be present.
        /// </summary>
        public void Load(HeroesSave save)
        {
            this.heroes = save.heroes.Select(definition => new Hero(definition.Clone(), this, upgradeManager)).ToList();
            this.oldHeroes = save.oldHeroes?.Select(definition => new Hero(definition.Clone(), this, upgradeManager)).ToList() ?? new List<Hero>();
            this.startingHeroes = save.startingHeroes.ToList();
        }

        /// <summary>
        /// Afterwards the party methods need another Load before use.
        /// </summary>
        public void Unload()
        {
            heroes = null;
            oldHeroes = null;
            startingHeroes = null;
        }

        #endregion
    }
}
