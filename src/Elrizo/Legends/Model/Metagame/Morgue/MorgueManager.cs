/*
 * Records timings for a play session as named timers, each accumulating only the time passed to
 * PassTime while it is active. Load restores the list and starts a reference timer named "Time",
 * whose elapsed value stamps the start of every timer created later. The Report methods open and
 * close timers keyed by quest, fight or item, and SaveMorgueDump writes the list as indented JSON
 * to a per-save file. Load must run before any timer call, because the list is null until then and
 * again after Unload.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Elrizo.Legends.Model.Metagame.Inventory;
using Elrizo.Legends.Model.Metagame.Map.Quests;
using Elrizo.Legends.Utils;
using UnityEngine;

namespace Elrizo.Legends.Model.Metagame.Morgue {
    public class MorgueManager : IMorgueManager {
        /// <summary>
        /// Set only by Init, which is skipped when file access or file history is disabled.
        /// SaveMorgueDump checks the same flags before using it.
        /// </summary>
        private string MORGUE_FOLDER;

        public ISaveGameManager savegameManager;

        [Serializable]
        public class MorgueTime {
            public string key;
            public float  time;
            public float  startTime;
            /// <summary>
            /// Not serialized, so after Load every restored timer is inactive except "Time", which
            /// Load reactivates.
            /// </summary>
            [NonSerialized]
            public bool   active;
        }

        [Serializable]
        public class MorgueSave {
            public List<MorgueTime> times;
        }

        private List<MorgueTime> morgueTimes;

        private MorgueTime referenceTime;

        public void Init() {
            if (SaveGameManager.disableFileAccess || SaveGameManager.disableFileHistory) {
                return;
            }
            MORGUE_FOLDER = Path.Combine(savegameManager.GetHistoryParentFolder, "MORGUE");
            Directory.CreateDirectory(MORGUE_FOLDER);
        }

        public void StartTimer(String timerKey) {
            MorgueTime time = GetTimer(timerKey);
            time.active = true;
        }

        /// <summary>
        /// With markUnique, the stopped timer is renamed with the list size; for example, "Quest-A"
        /// among 4 timers becomes "Quest-A-4". The next StartTimer for that key then creates a
        /// fresh entry instead of resuming this one. Unknown keys are ignored.
        /// </summary>
        public void StopTimer(String timerKey, bool markUnique = false) {
            MorgueTime time = GetTimer(timerKey, true);
            if (time != null) {
                time.active = false;
                if (markUnique) {
                    time.key = time.key + "-" + morgueTimes.Count;
                }
            }
        }

        /// <summary>
        /// New timers take the reference timer's elapsed time as their startTime, or 0 while the
        /// reference timer itself is being created.
        /// </summary>
        private MorgueTime GetTimer(String key, bool onlyIfExisting = false) {
            MorgueTime time = morgueTimes.FirstOrDefault(findTime => findTime.key == key);
            if (time == null && !onlyIfExisting) {
                float startTime = referenceTime?.time ?? 0;
                time = new MorgueTime {key = key, startTime = startTime};
                morgueTimes.Add(time);
            }

            return time;
        }

        public void PassTime(float time) {
            foreach (MorgueManager.MorgueTime morgueTime in morgueTimes) {
                if (morgueTime.active) {
                    morgueTime.time += time;
                }
            }
        }

        public List<MorgueTime> Times => morgueTimes;

        public void ReportStartedQuest(MapQuestStatus runtimeQuestStatus) {
            String key = "Quest-" + runtimeQuestStatus.questName;
            StartTimer(key);
        }

        public void ReportEndedQuest(MapQuestStatus runtimeQuestStatus) {
            String key = "Quest-" + runtimeQuestStatus.questName;
            StopTimer(key, true);
        }

        public void ReportStartedFight(MapQuestStatus runtimeQuestStatus) {
            String key = "Fight-" + runtimeQuestStatus.questName;
            StartTimer(key);
        }

        public void ReportEndedFight(MapQuestStatus runtimeQuestStatus) {
            String key = "Fight-" + runtimeQuestStatus.questName;
            StopTimer(key, true);
        }

        /// <summary>
        /// Starting and immediately stopping leaves a zero-length entry whose startTime marks the
        /// moment of use. ReportItemBought does the same.
        /// </summary>
        public void ReportItemUsed(ItemDefinition itemDefinition) {
            String key = "ItemUsed-" + itemDefinition.id;
            StartTimer(key);
            StopTimer(key, true);
        }

        public void ReportItemBought(ItemDefinition itemDefinition) {
            string key = "ItemBought-" + itemDefinition.id;
            StartTimer(key);
            StopTimer(key, true);
        }

        public void SaveMorgueDump() {
            if (SaveGameManager.disableFileAccess || SaveGameManager.disableFileHistory) {
                return;
            }
            string json         = JsonUtility.ToJson(Save(), true);
            // Overwrites any earlier dump for the same save id.
            string fileLocation = Path.Combine(MORGUE_FOLDER, "morgue-" + savegameManager.SaveId + ".txt");
            File.WriteAllText(fileLocation, json);
            Debug.Log("Morgue: Saving to file:" + fileLocation);
        }

        public void Load(MorgueSave savegameMorgueData) {
            morgueTimes = savegameMorgueData.times != null ? savegameMorgueData.times.ToList() : new List<MorgueTime>();
            referenceTime = GetTimer("Time");
            referenceTime.active = true;
        }

        public MorgueSave Save() {
            MorgueSave save = new MorgueSave {times = morgueTimes.ToList()};
            return save;
        }

        public void Unload() {
            morgueTimes = null;
            referenceTime = null;
        }
    }
}
