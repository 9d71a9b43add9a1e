/*
 * Holds the data describing one unit type. Clone produces a copy whose collections can be changed
 * without touching the source's.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elrizo.Legends.Model.Metagame.Heroes;
using Elrizo.Legends.Utils;
using UnityEngine;

namespace Elrizo.Legends.Model.Game.Units
{
    [Serializable]
    public class UnitDefinition
    {
        public string inheritsFrom;
        public string id;
        public string name;
        public string kind;
        public string unitClass;
        public string icon;
        public string background;
        public bool isHero;
        public string attackType;
        public string metaExo;
        public Dictionary<string, float> stats;
        public List<string> skills;
        public string defaultSkill;
        public List<string> cinematicTags;
        public Dictionary<string, int> states;
        public string nextLevelArchetype;
        public List<string> skillPool;
        public HeroDefinition heroDefinition;
        public SoundConfig soundConfig;
        public string unitOnMap;
        public Dictionary<string, string> configs;
        public string portraitBackgroundColor;
        public string uniqueId;
        public Dictionary<int, List<string>> skillProgression;

        public UnitDefinition Clone()
        {
            // Strings and plain values are copied as they are, and collections get new containers.
            // stats, skillPool, configs and soundConfig are copied without null checks and must be
            // set. skills, states, cinematicTags and skillProgression may be null and then stay
            // null in the clone.
            UnitDefinition clone = new UnitDefinition();

            clone.id = id;
            clone.uniqueId = uniqueId;
            clone.inheritsFrom = inheritsFrom;
            clone.name = name;
            clone.kind = kind;
            clone.unitClass = unitClass;
            clone.icon = icon;
            clone.background = background;
            clone.attackType = attackType;
            clone.metaExo = metaExo;
            // clone stats
            clone.stats = new Dictionary<string, float>(stats);
            // clone skills
            if (skills != null)
                clone.skills = new List<string>(skills);

            if (states != null)
                clone.states = new Dictionary<string, int>(states);

            clone.defaultSkill = defaultSkill;
            clone.isHero = isHero;

            if (cinematicTags != null)
                clone.cinematicTags = new List<string>(cinematicTags);

            clone.skillPool = new List<string>(skillPool);
            clone.nextLevelArchetype = nextLevelArchetype;
            // The HeroDefinition object is shared with the source rather than copied, so changes
            // to it show in both.
            clone.heroDefinition = heroDefinition;
            // A new SoundConfig with its own clip dictionary; only assetId and soundClips are
            // carried over.
            clone.soundConfig = new SoundConfig()
            {
                assetId = soundConfig.assetId,
                soundClips = new Dictionary<string, string>(soundConfig.soundClips)
            };
            clone.unitOnMap = unitOnMap;
            clone.portraitBackgroundColor = portraitBackgroundColor;
            // clone configs
            clone.configs = new Dictionary<string, string>(configs);

            // clone skill progression
            if (skillProgression != default)
            {
                // Each value list is copied as well, so the clone's progression lists are separate
                // from the source's.
                clone.skillProgression = skillProgression.ToDictionary(
                        pair => pair.Key,
                        pair => pair.Value.ToList());
            }

            return clone;
        }
    }
}
