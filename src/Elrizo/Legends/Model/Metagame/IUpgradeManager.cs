    /*
     * Splits upgrade access in two. IUpgradeManagerRead only reads the config, enabled upgrades,
     * category levels and stars, and IUpgradeManager adds snapshotting and setting category
     * levels.
     */
    using UnityEngine;
    using System.Collections.Generic;
    using Elrizo.Legends.Model.Game.Units.Abilities;
    using Elrizo.Legends.View.Utils;
    using Elrizo.Legends.Model.Game.Units;
    using Elrizo.Legends.View.Utils.Random;
    using Elrizo.Legends.Model.Metagame.Encounters;
    using Elrizo.Legends.Model.Metagame.Arena;
    using Elrizo.Battlechest.Client.Utils;

    namespace Elrizo.Legends.Model.Metagame
    {
        public interface
        IUpgradeManagerRead
        {
            UpgradeDefinitionConfig UpgradeDefinitionConfig { get; }

            /// <summary>
            /// inRun selects which state is read, for both IsEnabled and CategoryLevel;
            /// SetCategoryLevel takes the same flag.
            /// </summary>
            bool IsEnabled(string id, bool inRun);
            int CategoryLevel(int category, bool inRun);

            List<UpgradeDefinition> UpgradesAffecting(UnitDefinition unitDefinition);
            int StarsAvailable { get; }
            int StarsGained { get; }
        }

        public interface
        IUpgradeManager : IUpgradeManagerRead
        {
            void SnapshotUpgrades();
            void SetCategoryLevel(int category, int value, bool inRun);
        }
    }
