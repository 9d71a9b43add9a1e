using System.Collections.Generic;
using System.Linq;
using KVLib;
using UnityEngine;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
    public partial class AbilitiesDefinitions
    {
        /// <summary>
        /// Empties both tables and parses every ability file again: the game's files first, then
        /// the mod's NewAbilities files, so a mod ability replaces a game ability with the same id.
        /// Each file holds one or more root blocks whose children are abilities keyed by id; an
        /// ability that fails to parse is logged by the parser and left out. Every modifier of a
        /// loaded ability is also listed by its id.
        /// </summary>
        public void Load()
        {
            Reset();

            List<TextAsset> abilitiesList = ResourcesWrapper.LoadAll<TextAsset>(abilitiesFolder).ToList();
            AddModAbilities(abilitiesList);

            var parser = new AbilityParser();
            foreach (var textAsset in abilitiesList)
            {
                foreach (KeyValue root in KVParser.KV1.ParseAll(textAsset.text))
                {
                    foreach (KeyValue kvAbility in root.Children)
                    {
                        var ability = parser.ParseAbility(kvAbility);
                        if (ability == null)
                        {
                            continue;
                        }

                        abilities[ability.abilityId] = ability;
                        foreach (var modifier in ability.Modifiers)
                        {
                            ability_modifiers[modifier.modifierId] = modifier;
                        }
                    }
                }
            }
        }
    }
}
