/*
 * Keeps one shared table of abilities and one of ability modifiers, both keyed by string id. The
 * instance getter builds the object on first read, and its constructor runs Load to fill the
 * tables. The setter can swap in another object, and setting null makes the next read build and
 * load a new one. AddModAbilities reads every .txt file in the mod folder's NewAbilities subfolder
 * as text and appends it to the list it is given.
 */
using Elrizo.Legends.Utils;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
    public partial class AbilitiesDefinitions
    {
        static AbilitiesDefinitions instanceInternal;

        private string abilitiesFolder = "Balance/AbilitiesScript";

        public Dictionary<string, Ability> abilities = new Dictionary<string, Ability>();
        public Dictionary<string, Modifier> ability_modifiers = new Dictionary<string, Modifier>();

        public static AbilitiesDefinitions instance
        {
            get
            {
                if (instanceInternal == null)
                {
                    instanceInternal = new AbilitiesDefinitions();
                }
                return instanceInternal;
            }
            set
            {
                instanceInternal = value;
            }
        }

        private AbilitiesDefinitions()
        {
            Load();
        }

        /// <summary>
        /// Empties both tables without reloading them.
        /// </summary>
        public void Reset()
        {
            abilities.Clear();
            ability_modifiers.Clear();
        }

        //Loads new, non-core abilities from the current MOD (if any)
        private void AddModAbilities(List<TextAsset> abilitiesList)
        {
            string modAbilitiesFolder = System.IO.Path.Combine(ModManager.GetModFolderPath(), "NewAbilities");
            if (Directory.Exists(modAbilitiesFolder))
            {
                string[] abilityFiles = Directory.GetFiles(modAbilitiesFolder, "*.txt");
                foreach (string filePath in abilityFiles)
                {
                    string fileContent = File.ReadAllText(filePath);
                    abilitiesList.Add(new TextAsset(fileContent));
                }
            }
        }

    }
}
