/*
 * Customizes the spawned units matched by cinematicId, which FightTesterCase sets to the spawn
 * marker's GUID. Execute runs, in order: stat values, extra skills, modifiers, then states.
 */
using System.Collections.Generic;
using System.Linq;
using Elrizo.Battlechest.Common.Game;
using Elrizo.Legends.Model.Game;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Model.Game.Units.Abilities;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Game.CinematicIds;
using Elrizo.Legends.View.Game.Units;
using UnityEngine;

namespace Scenes.TestScenes.FightTester.Scripts
{
    public class FightTesterUnitExtender : MonoBehaviour
    {
        [System.Serializable]
        public class FightTesterStatModifier
        {
            public string stat;
            public float value;
        }

        public string cinematicId;
        public List<FightTesterStatModifier> statModifiers;
        public List<string> extraSkills;
        public List<string> extraModifiers;
        public List<string> extraStates;

        public void Execute()
        {
            // Distinct prevents one object matched more than once from being modified twice. Null
            // entries are skipped below.
            foreach (var gameObject in CinematicIdsManagerComponent.Instance.FindAll(cinematicId).Distinct())
            {
                if (gameObject != null)
                {
                    Unit unit = gameObject.GetComponentInChildren<UnitViewComponent>().GetUnit();

                    foreach (var val in this.statModifiers)
                    {
                        // Sets the stat to this value rather than adding to it.
                        unit.stats.SetStatValue(val.stat, val.value);
                    }

                    foreach (var skill in extraSkills)
                    {
                        unit.AddSkill(skill);
                    }

                    foreach (var modifier in extraModifiers)
                    {
                        // A leading "-" removes instead of adds: "-Stunned" removes the modifier
                        // Stunned.
                        if (modifier.StartsWith("-"))
                        {
                            unit.RemoveModifier(modifier.Substring(1), false);
                        }
                        else
                        {
                            var modifierToAdd = AbilitiesDefinitions.instance.ability_modifiers.GetValueOrDefault(modifier);
                            if (modifierToAdd == null)
                            {
                                Debug.LogError($"Could not add {modifier} modifier to {unit} because it is not defined");
		                    }

                            // Added with a null source, a duration of 0, an empty context and the
                            // "FIGHTEXTENDER" tag.
                            unit.AddModifier(new ModifierInstance(modifierToAdd, new AbilityContext()), null, 0, "FIGHTEXTENDER");
                        }
                    }

                    foreach (var state in extraStates)
                    {
                        if (state.StartsWith("-"))
                        {
                            // Equivalent to dropping the first character: "-Burning" disables
                            // Burning.
                            unit.states.Disable(state.Substring(1, state.Length-1));
                        }
                        else
                        {
                            unit.states.Enable(state);
                        }
                    }
                }
            }
        }
    }
}
