namespace Elrizo.Legends.Model.Game.Units
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;

    public partial class UnityDefinitionsParser
    {
        private string definitionsFolder = "Balance/UnitsDefinitions";

        /// <summary>
        /// Reads every unit definition file in the folder (the heroes' file can be replaced by the
        /// mod's RLHeroes/heroes_definitions.txt), resolves the inheritance and indexes the units
        /// that have a UniqueId. A unit id defined in two files keeps the later file's definition.
        /// </summary>
        private void LoadData()
        {
            parseDebugContext.Clear();
            try
            {
                List<TextAsset> assets = ResourcesWrapper.LoadAll<TextAsset>(definitionsFolder).ToList();
                ReplaceTextAssetWithModFile(assets, "UniqueId", "RLHeroes", "heroes_definitions.txt");

                definitions = new Dictionary<string, UnitDefinition>();
                foreach (var asset in assets)
                {
                    foreach (var parsed in ParseText(asset.text))
                    {
                        definitions[parsed.Key] = parsed.Value;
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogErrorFormat("ERROR PARSING UNIT DEFINITIONS: {0}\n{1}", parseDebugContext.ToString(), e.ToString());
                throw;
            }

            SolveInheritance();

            definitionsByUnique = new Dictionary<string, UnitDefinition>();
            foreach (var unitDefinition in definitions.Values)
            {
                if (unitDefinition.uniqueId != null)
                {
                    definitionsByUnique[unitDefinition.uniqueId] = unitDefinition;
                }
            }
        }
    }
}
