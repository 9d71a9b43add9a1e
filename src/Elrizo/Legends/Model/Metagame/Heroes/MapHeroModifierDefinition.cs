/*
 * Describes one kind of map modifier on a hero: its id, category, signed level, icon and
 * visibility, plus handlers keyed by event id. Challenge merges an existing instance with a new
 * one in the same category by comparing levels. It resolves the resulting definition through the
 * provider that RegisterMapModifier sets, so a definition must be registered before Challenge runs
 * on it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elrizo.Legends.Model.Game.Units.Abilities;
using UnityEngine;

namespace Elrizo.Legends.Model.Metagame.Heroes
{
    public class MapHeroModifierDefinition
    {
        public static class MapModifierEvents
        {
            public const string ON_TURN_FINISHED = "OnTurnFinished";

            public static List<string> allEvents;

            /// <summary>
            /// Collects the value of each public string field of this class, constants included, so
            /// a new event constant is picked up with no further change.
            /// </summary>
            static MapModifierEvents()
            {
                var allEvents = new List<string>();
                foreach (var info in typeof(MapModifierEvents).GetFields())
                {
                    if (info.FieldType == typeof(string))
                        allEvents.Add((string) info.GetValue(null));
                }
                MapModifierEvents.allEvents = allEvents;
            }
        }
        
        public interface IMapModifierEventExecution
        {
            void Execute(AbilityContext context, MapHeroModifierInstance instance);
        }

        public string id;
        public string category;

        public int level;
        
        public string icon;

        public bool visible;

        public IMapModifierProvider mapModifierProvider;

        /// <summary>
        /// Events without a registered handler are ignored.
        /// </summary>
        public void OnEvent(string eventId, AbilityContext context, MapHeroModifierInstance mapHeroModifierInstance)
        {
            if (eventExecutions.TryGetValue(eventId, out var mapEventExecution))
            {
                mapEventExecution(context, mapHeroModifierInstance);
            }
        }

        /// <summary>
        /// Both keys are built from the id and are not localized here.
        /// </summary>
        public string Name => $"MAPBUFF_{id}_NAME";

        public string Description => $"MAPBUFF_{id}_DESCRIPTION";

        public IDictionary<string, Action<AbilityContext, MapHeroModifierInstance>> eventExecutions = new Dictionary<string, Action<AbilityContext, MapHeroModifierInstance>>();

        /// <summary>
        /// Same-sign levels keep the stronger one: existing -1 and new -1 stay -1. Opposite signs
        /// add up: existing 1 and new -1 give 0, which resolves to no modifier and returns null. If
        /// the result is the existing definition, the existing instance comes back with its own
        /// remaining count; otherwise a new instance takes the new modifier's target and remaining
        /// count.
        /// </summary>
        public MapHeroModifierInstance Challenge(MapHeroModifierInstance existing, MapHeroModifierInstance newModifier)
        {
            var existingLevel = existing.modifier.level;
            var newLevel = newModifier.modifier.level;

            MapHeroModifierDefinition resultDefinition = null;

            if (Math.Sign(newLevel) == Math.Sign(existingLevel))
            {
                var finalLevel = Math.Max(Math.Abs(newLevel), Math.Abs(existingLevel));
                var finalSign = Math.Sign(newLevel);

                var finalLevelWithSign = finalLevel * finalSign;

                resultDefinition = mapModifierProvider.GetModifier(
                    newModifier.modifier.category,
                    finalLevelWithSign
                );
            }
            else
            {
                var levelSum = newLevel + existingLevel;

                resultDefinition = mapModifierProvider.GetModifier(
                    category: newModifier.modifier.category,
                    level: levelSum
                );
            }

            if (resultDefinition == null)
            {
                Debug.LogFormat($"Modifier: Solved as NONE");
                return null;
            }

            if (resultDefinition.id == existing.modifier.id)
                return existing;

            var challengeResult = mapModifierProvider.GetModifierInstance(resultDefinition);
            challengeResult.target = newModifier.target;
            challengeResult.modifierData.remaining = newModifier.modifierData.remaining;

            return challengeResult;
        }
    }
}
