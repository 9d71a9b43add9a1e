    /*
     * Names the kinds of map quest, from battles and boss fights to towns, events and loot.
     */
    using Elrizo.Legends.Model.Metagame.Encounters;
    using Elrizo.Legends.Model.Metagame.Heroes;
    using Elrizo.Legends.Model.Metagame.Inventory;
    using Elrizo.Legends.Model.Metagame.Map.Loot;
    using Elrizo.Legends.Model.Metagame.Scripts;
    using UnityEngine;
    using UnityEngine.Events;
    using Elrizo.Battlechest.Client;
    using Elrizo.Battlechest.Client.Utils;
    using Elrizo.Legends.Services.Platform;
    using Elrizo.Legends.View.Utils;
    using Elrizo.Legends.Model.Metagame.Game;
    using Elrizo.Legends.Model.Metagame.Adventures;
    using Elrizo.Legends.Model.Metagame.Arena;
    using Elrizo.Legends.View.Utils.Random;
    using Elrizo.Legends.View.Metagame.Screens.Logic;
    using Elrizo.Legends.Model.Metagame.Achievements;

    namespace Elrizo.Legends.Model.Metagame.Map.Quests
    {
        /// <summary>
        /// Represents the different types of quests.
        /// Added to make the logic clearer.
        /// </summary>
        public enum
        MapQuestType
        {
            /// <summary>
            /// Default is 0, so a quest type that is never set reads as Default.
            /// </summary>
            Default,
            Battle,
            BossFight,
            City,
            Event,
            PointOfInterest,
            Quest,
            StoryQuest,
            Town,
            Unit,
            /// <summary>
            /// No member sets a number, so each takes the next integer and Loot is 10; inserting a
            /// member shifts every later value.
            /// </summary>
            Loot
        }
    }
