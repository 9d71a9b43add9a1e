    /*
     * Declares the encounter manager. It starts encounters and loads encounter logic by id. It
     * exposes the party units, a room ability context, quest state, an encounter script runner,
     * the encounter id and room list, a random source, and whether combat can be abandoned.
     * Adventure summary counters are raised by id with an increment.
     */
    using Elrizo.Battlechest.Client;
    using Elrizo.Battlechest.Client.Utils;
    using Elrizo.Battlechest.Client.View;
    using UnityEngine;
    using Elrizo.Legends.Model.Game.Units;
    using Elrizo.Legends.Model.Metagame.Heroes;
    using Elrizo.Legends.Model.Metagame.Map;
    using System;
    using Elrizo.Legends.Model.Game.Units.Abilities;
    using System.Collections.Generic;
    using Elrizo.Legends.Model.Metagame.Game;
    using Elrizo.Legends.Model.Metagame.Adventures;
    using Elrizo.Legends.Model.Metagame.Map.Quests;
    using Elrizo.Legends.View.Map;
    using Elrizo.Legends.View.Hud.VictoryWindow.HeroProgress;
    using Elrizo.Legends.View.Utils.Random;
    using Elrizo.Legends.Model.Metagame.Arena;
    using Elrizo.Legends.Model.Metagame.Achievements;
    using System.Diagnostics;
    using Elrizo.Legends.Model.Metagame.Dialogs;
    using Elrizo.Legends.Model.Metagame.Scripts;

    namespace Elrizo.Legends.Model.Metagame.Encounters
    {
        public interface
        IEncounterManager
        {
            public void StartEncounters();

            public List<Unit> GetPartyUnits();

            public EncounterLogic EncounterLogic { get; }

            /// <summary>
            /// EncounterLogic is read-only, so loading by encounter id is the only way this
            /// interface offers to change it.
            /// </summary>
            public void LoadEncounterLogic(string encounter);

            public AbilityContext RoomContext { get; }

            public bool IsInQuest { get; }
            public MapQuestStatus QuestStatus { get; }

            ScriptRunner GetEncounterScriptRunner();

            List<string> GetEncounterRooms();
            string GetEncounterId();

            bool CanAbandonCombat { get; }

            Elrizo.Legends.View.Utils.Random.RandomProvider Random { get; }

            void AdventureSummaryIncrement(string id, int increment);

            void FinishedStartEncounter();
        }
    }
