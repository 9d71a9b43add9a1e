    using Elrizo.Battlechest.Client;
    using Elrizo.Battlechest.Client.Utils;
    using Elrizo.Battlechest.Client.View;
    using UnityEngine;
    using Elrizo.Legends.Model.Game.Units;
    using Elrizo.Legends.Model.Metagame.Encounters;
    using System.Collections.Generic;
    using Elrizo.Legends.Model.Metagame.Adventures;
    using Elrizo.Legends.Model.Metagame.Arena;
    using Elrizo.Legends.Model.Metagame.Achievements;
    using Elrizo.Legends.Model.Metagame.Scripts;
    using Elrizo.Legends.View.Utils;
    using Elrizo.Legends.View.Utils.Random;

    namespace Elrizo.Legends.Model.Metagame
    {
        /// <summary>
        /// Outcome of reading a save slot. HEADER means only the header was read, and FORCE_UPDATE
        /// asks for an app update before the save can load.
        /// </summary>
        public enum
        SaveGameStatus
        {
            EMPTY,
            INVALID,
            DELETED,
            HEADER,
            VALID,
            FORCE_UPDATE,
            // The status of a slot that no read has set.
            UNINITIALIZED = EMPTY
        };

        /// <summary>
        /// Result of comparing two metagames. MIXED means each side is better in some respect.
        /// </summary>
        public enum
        MetagameComparison
        {
            EQUAL,
            BETTER_LEFT,
            BETTER_RIGHT,
            MIXED
        }

        /// <summary>
        /// Cloud sync decision between the local and remote save. The MERGE values name which side
        /// wins or whether both are merged.
        /// </summary>
        public enum
        SaveGameSyncStatus
        {
            /// <summary>
            /// UNKNOWN is 0 and the default, so a status never set reads as UNKNOWN.
            /// </summary>
            UNKNOWN,
            EQUAL,
            DELETED,
            LOCAL_NEWER,
            REMOTE_NEWER,
            RECONCILE,
            MERGE_RECONCILE,

            MERGE_LOCAL,
            MERGE_REMOTE,

            MERGE
        }

        /// <summary>
        /// Represents what the metagame needs to be able to manage
        /// both the save games and to give context about other parts of the system.
        /// </summary>
        public interface
        ISaveGameManager
        {
            /// <summary>
            /// Load with no argument reads the current slot from storage. The overload takes a save
            /// already in memory.
            /// </summary>
            void Load();

            /// <summary>
            /// Load a savegame from memory. To be explicitelly used by the cloud system when loading from remote.
            /// </summary>
            /// <param name="savegame">To load</param>
            void Load(SaveGame savegame);

            /// <summary>
            /// Builds a SaveGame from the current state without writing it. Save(SaveGame) writes
            /// it.
            /// </summary>
            SaveGame CreateSaveGame();
            void Save();
            void Save(SaveGame savegame);

            /// <summary>
            /// force writes the history screenshot even when it would normally be skipped.
            /// </summary>
            void SaveHistoryScreenshot(bool force = false);

            void AddExtraSave(string name);

            void LoadExtraSave(string name);

            /// <summary>
            /// Deletes the existing extra save
            /// </summary>
            /// <param name="name">name of save to delete</param>
            void DeleteExtraSave(string name);

            /// <summary>
            /// save all of the relevant save games
            /// </summary>
            /// <returns>names of the savegames</returns>
            List<string> ListExtraSaves();

            List<string> ListHistory();
            /// <summary>
            /// History steps are addressed by save id plus step. RestoreHistory makes that step
            /// current, while LoadHistory only returns it.
            /// </summary>
            void RestoreHistory(string saveId, string historyStep);
            SaveGame LoadHistory(string saveId, string historyStep);

            void SaveHistoryMetadata(string description);
            SaveHistoryMetadata LoadHistoryMetadata(string saveId);

            /// <summary>
            /// Writes the given savegames as a separate history under the description.
            /// </summary>
            void SplitSavegameHistory(List<SaveGame> savegames, string description);

            string GetCurrentHistoryFolder { get; }
            string GetHistoryParentFolder { get; }

            string SaveId { get; }
            string SaveGuid { get; }
            string SessionGuid { get; }

            /// <summary>
            /// Stored as a long tick or epoch value, so compare it numerically, not as text.
            /// </summary>
            long SaveTimestamp { get; }

            void Unload();

            /// <summary>
            /// MarkRunAsActive sets the flag this reports, and DeleteRun clears the run.
            /// </summary>
            bool HasRunInProgress();

            void MarkRunAsActive();

            /// <summary>
            /// triggerSave false defers persisting the deletion to the caller.
            /// </summary>
            void DeleteRun(bool triggerSave = true);

            void RestartRun();
        }
    }
