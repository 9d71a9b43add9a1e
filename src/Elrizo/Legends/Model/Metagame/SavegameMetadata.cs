/*
 * Builds savegame metadata from either a parsed SaveGame or raw JSON, validates it, and decides
 * how a local and a remote save relate for syncing. Each constructor first checks the three GUID
 * fields. It then picks a pipeline by saveVersion and minVersion: Deserialize fills parsedSaveGame
 * from json, MigrateJson and MigrateParsed handle lower versions, DiscardRun replaces the run,
 * Sanitize repairs data that no longer matches the loaded definitions, and ExtractInfo fills the
 * summary fields. The first step that returns false marks the save INVALID. GetSyncStatus reads
 * the resulting status values, uses CompareMetagame to score the two metagames, and MergeMetagame
 * builds a new SaveGame that combines both sides.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elrizo.IronJSON;
using Elrizo.Legends.Model.Metagame.Achievements;
using Elrizo.Legends.Model.Metagame.Adventures;
using Elrizo.Legends.Model.Metagame.Heroes;
using Elrizo.Legends.Model.Metagame.Inventory;
using Elrizo.Legends.Model.Metagame.Map;
using Elrizo.Legends.Model.Metagame.Map.Quests;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Utils;
using UnityEngine;
using static Elrizo.Legends.Model.Metagame.Inventory.InventoryManager;
using static Elrizo.Legends.Utils.CollectionExtensions;

namespace Elrizo.Legends.Model.Metagame
{
    public class SaveGameMetadata
    {
        /// <summary>
        /// Outcome of the constructor pipeline, which GetSyncStatus branches on; constructors that
        /// return early on null or empty input leave it at the enum default.
        /// </summary>
        public SaveGameStatus status;
        /// <summary>
        /// The constructors compare this with -990: equal runs the plain pipeline, lower runs the
        /// migration steps, and higher moves on to the minVersion check.
        /// </summary>
        public int saveVersion;
        /// <summary>
        /// Only read when saveVersion is above -990; if this is also above -990, the save is marked
        /// FORCE_UPDATE without sanitizing or extracting anything.
        /// </summary>
        public int minVersion;

        public string saveId = null;
        public string saveGuid = null;
        /// <summary>
        /// GetSyncStatus treats two saves with equal revGuids as EQUAL, and it looks for the remote
        /// revGuid in the local mergeRevGuids.
        /// </summary>
        public string revGuid = null;
        /// <summary>
        /// When two VALID saves have different revGuids but the same sessionGuid, GetSyncStatus
        /// decides by timestamp alone.
        /// </summary>
        public string sessionGuid = null;
        public long timestamp;
        public long displayTimestamp = -1;

        public bool deleted = false;
        public bool migrated = false;
        // If the savegame run was discarded while loading
        public bool flushedRun = false;

        // we define adventure as the adventure where the player will continue from
        // if its active run then it is equal to run.currentAdventure
        public string runAdventure = null;
        /// <summary>
        /// Set by ExtractInfo from the run's lastNodeVisited, or to an empty string, and only when
        /// an active run is found.
        /// </summary>
        public string runNode = null;
        // if its not active run then its the last known adventure with "seenUnlock"
        public string lastAdventure = null;
        // list of hero definition uniqueId
        public List<string> heroParty = null;

        /// <summary>
        /// Filled by ExtractInfo from the run's quest statuses: the total counts every entry, and
        /// done counts those with visited set.
        /// </summary>
        public int runQuestsTotal = 0;
        public int runQuestsDone = 0;
        /// <summary>
        /// The total counts achievement definitions that are not Hidden; done counts saved states
        /// with such a definition whose status lies strictly between Locked and Hidden.
        /// </summary>
        public int achievementsTotal = 0;
        public int achievementsDone = 0;

        /// <summary>
        /// Kept only by the string constructor, and only after the text has parsed as a JSON
        /// object; Deserialize reads it from here.
        /// </summary>
        public string json = null;
        public SaveGame parsedSaveGame = null;

        // property
        public string Adventure => runAdventure ?? lastAdventure;
        /// <summary>
        /// False when nothing was deserialized, as with HEADER saves or with the EMPTY placeholders
        /// built by GetSyncStatus.
        /// </summary>
        public bool HasRun => parsedSaveGame != null && parsedSaveGame.run.activeRun;

        /// <summary>
        /// Runs the same version pipeline as the JSON constructor but skips Deserialize and
        /// MigrateJson, because the object is already parsed. The passed object is stored by
        /// reference, so DiscardRun, Sanitize and MigrateParsed change the caller's SaveGame. A
        /// null argument leaves every field at its default.
        /// </summary>
        public SaveGameMetadata(SaveGame sg)
        {
            if (sg == null)
                return;

            saveId = sg.saveId;
            saveGuid = sg.saveGuid;
            revGuid = sg.revGuid;
            sessionGuid = sg.sessionGuid;
            timestamp = sg.timestamp;

            saveVersion = sg.saveVersion;
            minVersion = sg.minVersion;

            parsedSaveGame = sg;

            // All three GUIDs must be non-empty and must parse as GUIDs. Any failure ends here
            // with INVALID, before any data is changed.
            if (saveGuid == null || saveGuid == "" || !Guid.TryParse(saveGuid, out _) ||
                revGuid == null || revGuid == "" || !Guid.TryParse(revGuid, out _) ||
                sessionGuid == null || sessionGuid == "" || !Guid.TryParse(sessionGuid, out _))
            {
                status = SaveGameStatus.INVALID;
                return;
            }

            // Exactly -990: no migration takes place, only sanitizing and summary extraction.
            if (saveVersion == -990)
            {
                if (!Sanitize() || !ExtractInfo())
                {
                    status = SaveGameStatus.INVALID;
                    return;
                }
        
                status = SaveGameStatus.VALID;
                return;
            }

            // Below -990: MigrateParsed runs first so that Sanitize sees the upgraded data.
            if (saveVersion < -990)
            {
                if (!MigrateParsed() || !Sanitize() || !ExtractInfo())
                {
                    status = SaveGameStatus.INVALID;
                    return;
                }
        
                status = SaveGameStatus.VALID;
                return;
            }

            // Above -990 and minVersion above -990 as well: the save is left untouched and flagged
            // FORCE_UPDATE.
            if (minVersion > -990)
            {
                status = SaveGameStatus.FORCE_UPDATE;
                return;
            }

            // Above -990 but minVersion not above it: the run is dropped before sanitizing, so
            // only metagame data is kept and flushedRun ends up true.
            if (!DiscardRun() || !Sanitize() || !ExtractInfo())
            {
                status = SaveGameStatus.INVALID;
                return;
            }

            status = SaveGameStatus.VALID;
        }

        /// <summary>
        /// Reads the header fields straight from the JSON tree. When deserialize is false it stops
        /// at HEADER; otherwise it runs the same version pipeline as the other constructor, with
        /// Deserialize added in front. Null or empty text returns with every field at its default.
        /// </summary>
        public SaveGameMetadata(string json, bool deserialize = true)
        {
            if (json == null || json == "")
                return;

            // A null parse result or a root that is not an object gives INVALID, and json is not
            // stored.
            JSONNode node = Elrizo.IronJSON.JSON.Parse(json);
            if (node == null || !node.IsObject)
            {
                status = SaveGameStatus.INVALID;
                return;
            }

            this.json = json;

            // A missing key leaves the field at its default, so a missing GUID fails the
            // validation below.
            if (node["saveId"] != null)
                saveId = node["saveId"].Value;

            if (node["saveGuid"] != null)
                saveGuid = node["saveGuid"].Value;

            if (node["revGuid"] != null)
                revGuid = node["revGuid"].Value;

            if (node["sessionGuid"] != null)
                sessionGuid = node["sessionGuid"].Value;

            if (node["deleted"] != null)
                deleted = node["deleted"].AsBool;

            if (node["timestamp"] != null)
                timestamp = node["timestamp"].AsLong;

            if (node["saveVersion"] != null)
                saveVersion = node["saveVersion"].AsInt;

            if (node["minVersion"] != null)
                minVersion = node["minVersion"].AsInt;

            // yep not interested:
            if (deleted)
            {
                status = SaveGameStatus.DELETED;
                return;
            }

            // validate fields
            if (saveGuid == null || saveGuid == "" || !Guid.TryParse(saveGuid, out _) ||
                revGuid == null || revGuid == "" || !Guid.TryParse(revGuid, out _) ||
                sessionGuid == null || sessionGuid == "" || !Guid.TryParse(sessionGuid, out _))
            {
                status = SaveGameStatus.INVALID;
                return;
            }

            // Header-only mode: parsedSaveGame stays null, so HasRun is false and GetSyncStatus
            // later refuses this status.
            if (!deserialize)
            {
                status = SaveGameStatus.HEADER;
                return;
            }

            // Same version split as the SaveGame constructor, but Deserialize has to come first
            // because only the text is held.
            if (saveVersion == -990)
            {
                if (!Deserialize() || !Sanitize() || !ExtractInfo())
                {
                    status = SaveGameStatus.INVALID;
                    return;
                }

                status = SaveGameStatus.VALID;
                return;
            }

            if (saveVersion < -990)
            {
                // MigrateJson runs on the text stage before Deserialize, and MigrateParsed then
                // upgrades the parsed object.
                if (!MigrateJson() || !Deserialize() || !MigrateParsed() || !Sanitize() || !ExtractInfo())
                {
                    status = SaveGameStatus.INVALID;
                    return;
                }

                status = SaveGameStatus.VALID;
                return;
            }

            if (minVersion > -990)
            {
                status = SaveGameStatus.FORCE_UPDATE;
                return;
            }

            // Deserialize must come before DiscardRun, because DiscardRun fails when
            // parsedSaveGame is null.
            if (!Deserialize() || !DiscardRun() || !Sanitize() || !ExtractInfo())
            {
                status = SaveGameStatus.INVALID;
                return;
            }

            status = SaveGameStatus.VALID;
        }

        /// <summary>
        /// Uses Unity's JsonUtility to build a SaveGame from json. An exception is logged and
        /// returned as false, which the constructors turn into INVALID.
        /// </summary>
        public bool Deserialize()
        {
            if (json == null || json == "")
                return false;

            try
            {
                SaveGame sg = (SaveGame)JsonUtility.FromJson(json, typeof(SaveGame));
                parsedSaveGame = sg;
            }
            catch (Exception)
            {
                Debug.Log($"Deseralize: savegame could not be parsed. id:{saveGuid} version:{saveVersion}");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Replaces the run with SaveGameRun.CreateEmpty() directly on parsedSaveGame and sets
        /// flushedRun. It fails only when nothing has been parsed yet.
        /// </summary>
        public bool DiscardRun()
        {
            if (parsedSaveGame == null)
                return false;

            parsedSaveGame.run = SaveGameRun.CreateEmpty();
            flushedRun = true;

            return true;
        }

        /// <summary>
        /// Returns false only when there is no parsed save or no run. Every other problem is
        /// repaired in place, either by resetting the hero party or by discarding the run, and the
        /// method still returns true. The achievement pass runs first. The run checks then run in
        /// order, and the first one that fails discards the run and returns at once, so the checks
        /// after it are skipped.
        /// </summary>
        public bool Sanitize()
        {
            SaveGame sg = parsedSaveGame;

            if (sg == null)
            {
                Debug.LogError("Sanitize: parsedSaveGame is null");
                return false;
            }

            if (sg.run == null)
            {
                Debug.LogError("Sanitize: run is null");
                return false;
            }

            // A single party id unknown to DefinitionsByUnique resets the whole party to the
            // starting ids, rather than removing only that id.
            if (sg.heroRosterData.party.Any(id => !UnityDefinitionsParser.instance.DefinitionsByUnique.ContainsKey(id)))
            {
                sg.heroRosterData.party = SaveGame.CreateStartingPartyIds();
            }

            // Achievement states are serialized at SaveGame the same with in running the adventure and outside of it. 
            // If a user earns a running achievement in the middle the adventure that object won't be returned to the SaveGame overwriting the updated one.
            // That provokes, in the best case, an informative achievement unsynced from the server.
            // To avoid the above we force achievements to reflect the right value.
            IAchievementManager am = MetagameManager.instanceNoLoad.Player.AchievementManager;
            // Slot-scoped states are clamped against themselves. Run-scoped states take their
            // progress from the run's copy and their status from the slot state. States with no
            // definition, or with no copy in the run, are left as they are.
            foreach (var achievementDataState in parsedSaveGame.achievementData.states)
            {
                AchievementDefinition achievementDefinition = am.GetDefinition(achievementDataState.id);
                if (achievementDefinition != null)
                {
                    if (achievementDefinition.scope == AchievementScope.Slot)
                    {
                        UpdateState(achievementDataState, achievementDataState, achievementDefinition);
                    }
                    else if (achievementDefinition.scope == AchievementScope.Run)
                    {
                        AchievementState parsedSaveState = parsedSaveGame.run.achievementData.states.FirstOrDefault(state => state.id == achievementDataState.id);
                        if (parsedSaveState != null)
                            UpdateState(achievementDataState, parsedSaveState, achievementDefinition);
                    }
                }
            }

            // An active adventure id that the adventure config does not know causes the run to be
            // dropped.
            if (!string.IsNullOrEmpty(sg.run.gameData.currentAdventure))
            {
                if (!MetagameManager.instanceNoLoad.Player.AdventureManager.AdventuresConfig.adventuresById.ContainsKey(
                    sg.run.gameData.currentAdventure))
                {
                    DiscardRun();
                    return true;
                }
            }

            // Heroes are checked by archetype against Definitions, while startingHeroes below are
            // checked by unique id against DefinitionsByUnique.
            if (!sg.run.heroesData.heroes.All(hd => UnityDefinitionsParser.instance.Definitions.ContainsKey(hd.archetype))) {
                Debug.LogError($"Sanitize: Error while loading heroes. Discarding run.");
                DiscardRun();
                return true;
            }

            if (!sg.run.heroesData.startingHeroes.All(uniqueId => UnityDefinitionsParser.instance.DefinitionsByUnique.ContainsKey(uniqueId)))
            {
                Debug.LogError($"Sanitize: Error while loading starting heroes. Discarding run.");
                DiscardRun();
                return true;
            }

            // Quest ids from all four map lists are pooled with Union, and every one of them must
            // resolve to a map quest definition; a single unknown id discards the run.
            bool mapQuestFound = sg.run.mapSave.questsInAdventure.Union(sg.run.mapSave.questsInGame).Union(sg.run.mapSave.ephemeralQuests
                ).Union(sg.run.mapSave.questStatuses.Select(qs => qs.questName)).All(questId => MetagameManager.instanceNoLoad.MapManager.GetMapQuestDefinition(questId) != null);
            if (!mapQuestFound)
            {
                Debug.LogError($"Sanitize: Error while loading mapquests. Discarding run.");
                DiscardRun();
                return true;
            }

            // All item definition ids are gathered into a list once, and each inventory entry's
            // itemArchetype must appear in that list.
            List<string> allItems = MetagameManager.instanceNoLoad.InventoryManager.GetAllItemDefinitions().Select(itemDef => itemDef.id).ToList();
            bool inventoryStatesFound = sg.run.inventoryData.inventory.All(item => allItems.Contains(item.itemArchetype));
            if (!inventoryStatesFound)
            {
                Debug.LogError($"Sanitize: Error while loading inventory. Discarding run.");
                DiscardRun();
                return true;
            }

            // Resizes currents to the definition's step count, padding with zeros or cutting extra
            // steps, then caps each step at its total. Example: totals [5, 10] and currents [7]
            // become [7, 0] and then [5, 0]; the sums 5 and 15 leave a Locked state Locked. When
            // mainState is not Locked, the progress is instead overwritten with a copy of totals.
            void UpdateState(AchievementState mainState, AchievementState secondaryState, AchievementDefinition definition)
            {
                int[] currents = secondaryState.currents;
                int[] totals = definition.totals;
                Array.Resize(ref currents, totals.Length);

                for (int i = 0; i < currents.Length; i++)
                {
                    int totalForThisStep = totals[i];
                    int currentForThisStep = currents[i];
                    currents[i] = Math.Min(currentForThisStep, totalForThisStep);
                }

                //Resize has created new entries with 0 value so we assign it to the model again.
                secondaryState.currents = currents;

                // A Locked state whose capped progress adds up to at least the sum of totals is
                // promoted to CompletedAndNotified.
                if (mainState.status == AchievementStateStatus.Locked)
                {
                    int maxTotal = totals.Sum();
                    int currentTotal = currents.Sum();

                    if (currentTotal >= maxTotal)
                        mainState.status = AchievementStateStatus.CompletedAndNotified;
                }
                else
                {
                    secondaryState.currents = totals.ToArray();
                }
            }

            return true;
        }

        /// <summary>
        /// Fills the summary fields from parsedSaveGame without changing it. Any exception thrown
        /// while reading is logged and reported as false, which makes the constructor mark the save
        /// INVALID.
        /// </summary>
        public bool ExtractInfo()
        {
            try
            {
                SaveGame sg = parsedSaveGame;
                if (sg == null)
                    return false;

                // run info
                if (sg.run != null && sg.run.activeRun && sg.saveVersion == -990)
                {
                    // Only reached for an active run on a save at saveVersion -990. A null
                    // adventure or node becomes an empty string, so Adventure still returns
                    // runAdventure.
                    runAdventure = sg.run.gameData.currentAdventure ?? "";
                    runNode = sg.run.mapSave.lastNodeVisited ?? "";

                    // we use unique and not archetypes because this is store in the db, so all need to be translated back to a db item
                    heroParty = sg.run.heroesData.heroes.Select(def => { return UnityDefinitionsParser.instance.GetDefinition(def.archetype).uniqueId; }).ToList();
                    runQuestsTotal = sg.run.mapSave.questStatuses.Count;
                    foreach(MapQuestStatus status in sg.run.mapSave.questStatuses)
                    {
                        if (status.visited)
                            runQuestsDone++;
                    }
                }
                else
                {
                    // Without an active run, the adventure list is scanned in order. The last
                    // entry that has a known definition and seenUnlock set wins, and "tutorial"
                    // stays when no entry qualifies.
                    lastAdventure = "tutorial";

                    foreach (var advItem in sg.adventureData.adventures)
                    {
                        var adventureDefinition = MetagameManager.instanceNoLoad.Player.AdventureManager.AdventuresConfig.adventuresById.GetValueOrDefault(advItem.id);
                        if (adventureDefinition != null && advItem.seenUnlock)
                            lastAdventure = advItem.id;
                    }
                }

                // progression info
                IAchievementManager achMan = MetagameManager.instanceNoLoad.Player.AchievementManager;
                // The total counts definitions rather than saved states, so achievements that were
                // never started still count toward it.
                achievementsTotal = achMan.GetAllDefinitions().FindAll(ach => ach.notificationLocation != AchievementNotificationLocation.Hidden).Count;

                // A state counts as done when its definition exists and is not Hidden, and its
                // status lies strictly between Locked and Hidden in enum order.
                achievementsDone = sg.achievementData.states.FindAll(
                    ach =>
                    {
                        AchievementDefinition achDef = achMan.GetDefinition(ach.id);
                        if (achDef == null)
                            return false;

                        bool isReal = achDef.notificationLocation != AchievementNotificationLocation.Hidden;
                        bool isCompleted =
                            ach.status > AchievementStateStatus.Locked
                            && ach.status < AchievementStateStatus.Hidden;
                        return isReal && isCompleted;
                    }
                ).Count;

                return true;
            }
            catch (Exception)
            {
                Debug.Log($"ExtractInfo: extracting savegame information. guid:{saveGuid} version:{saveVersion}");
                return false;
            }
        }

        /// <summary>
        /// Only flags the instance as migrated; the text itself is not transformed, and the method
        /// always returns true.
        /// </summary>
        public bool MigrateJson()
        {
            migrated = true;
            flushedRun = false;
            return true;
        }

        /// <summary>
        /// Upgrades a -991 save through SaveGameMigrations and stamps it -990. Other versions below
        /// -990 pass through unchanged but are still flagged migrated. flushedRun is cleared
        /// because the run is kept.
        /// </summary>
        public bool MigrateParsed()
        {
            SaveGame sg = parsedSaveGame;
            if (sg.saveVersion == -991)
            {
                SaveGameMigrations.MigrateParsedFromMinus991(sg);
                sg.saveVersion = -990;
            }

            migrated = true;
            flushedRun = false;
            return true;
        }

        /// <summary>
        /// Scores two saves category by category, adding a point to whichever side is ahead in each
        /// one. The result is MIXED when both sides scored, BETTER_LEFT or BETTER_RIGHT when only
        /// one did, and EQUAL when neither did. Example: a has more roster entries (a +1) and b has
        /// more xp on one shared hero (b +1), which gives MIXED. Runs are not compared.
        /// </summary>
        public static MetagameComparison CompareMetagame(SaveGame a, SaveGame b)
        {
            int aResult = 0;
            int bResult = 0;

            // whoever have unlocked more heroes is better
            if (a.heroRosterData.data.Count > b.heroRosterData.data.Count)
                aResult++;
            else if (a.heroRosterData.data.Count < b.heroRosterData.data.Count)
                bResult++;

            // Shared heroes, matched by id, are scored on xp and on unlocked versus locked
            // separately, so one hero can give a point to each side.
            foreach (var item in a.heroRosterData.data)
            {
                foreach (var otherItem in b.heroRosterData.data)
                {
                    if (item.id == otherItem.id)
                    {
                        if (item.xp > otherItem.xp)
                            aResult++;
                        if (item.xp < otherItem.xp)
                            bResult++;

                        if (item.unlocked && !otherItem.unlocked)
                            aResult++;
                        if (!item.unlocked && otherItem.unlocked)
                            bResult++;
                    }
                }
            }

            // Only states with a status strictly between Locked and Hidden take part in the
            // achievement comparison.
            var aValidAch = a.achievementData.states.FindAll(
            ach =>
            {
                return ach.status > AchievementStateStatus.Locked
                        && ach.status < AchievementStateStatus.Hidden;
            }
            );
            var bValidAch = b.achievementData.states.FindAll(
            ach =>
            {
                return ach.status > AchievementStateStatus.Locked
                        && ach.status < AchievementStateStatus.Hidden;
            }
            );

            if (aValidAch.Count > bValidAch.Count)
                aResult++;
            else if (aValidAch.Count < bValidAch.Count)
                bResult++;

            int commonCount = 0;
            foreach (var item in aValidAch)
            {
                foreach (var otherItem in bValidAch)
                {
                    if (item.id == otherItem.id)
                    {
                        commonCount++;

                        // status is an enum
                        if (item.status > otherItem.status)
                            aResult++;
                        else if (item.status < otherItem.status)
                            bResult++;

                        // Each value in item.currents is compared with each value in
                        // otherItem.currents. For example, [3, 5] against [4] gives one point to
                        // each side (3 < 4 and 5 > 4).
                        foreach (int i1 in item.currents)
                        {
                            foreach (int i2 in otherItem.currents)
                            {
                                if (i1 > i2)
                                    aResult++;
                                else if (i1 < i2)
                                    bResult++;
                            }
                        }
                    }
                }
            }
            // Equal counts whose id matches differ from that count give both sides a point, which
            // forces MIXED.
            if (aValidAch.Count == bValidAch.Count && commonCount != aValidAch.Count)
            {
                aResult++;
                bResult++;
            }

            var aAdv = a.adventureData.adventures;
            var bAdv = b.adventureData.adventures;
            if (aAdv.Count > bAdv.Count)
                aResult++;
            else if (bAdv.Count > aAdv.Count)
                bResult++;

            int commonAdvCount = 0;
            foreach (var item in aAdv)
            {
                foreach (var otherItem in bAdv)
                {
                    if (item.id == otherItem.id)
                    {
                        commonAdvCount++;
                    }
                }
            }
            // The same rule as for achievements: equal adventure counts with a differing number of
            // id matches give both sides a point.
            if (aAdv.Count == bAdv.Count && commonAdvCount != aAdv.Count)
            {
                aResult++;
                bResult++;
            }

            if (aResult > 0 && bResult > 0)
                return MetagameComparison.MIXED;
            if (aResult > 0 && bResult == 0)
                return MetagameComparison.BETTER_LEFT;
            if (aResult == 0 && bResult > 0)
                return MetagameComparison.BETTER_RIGHT;

            return MetagameComparison.EQUAL;
        }

        /// <summary>
        /// Builds a new SaveGame from SaveGame.CreateEmpty(), takes the identity and version fields
        /// from a, and merges the hero roster, achievements and adventures of both sides by id.
        /// Entries are cloned, so a and b are only read. No run data from either side is copied.
        /// Returns null when either argument is null.
        /// </summary>
        public static SaveGame MergeMetagame(SaveGame a, SaveGame b)
        {
            if (a == null || b == null)
            {
                Debug.LogError("MergeMetagame: one of the savegames to merge is null");
                return null;
            }

            // we can start with this and it'll preserve previously unknown (to this version) metagame stuff
            SaveGame sg = SaveGame.CreateEmpty();

            sg.saveId = a.saveId;
            sg.saveGuid = a.saveGuid;
            // The fresh revGuid, together with both source revGuids stored in mergeRevGuids, lets
            // GetSyncStatus later rank either source as older than this merge.
            sg.revGuid = Guid.NewGuid().ToString();
            sg.sessionGuid = a.sessionGuid;
            sg.saveVersion = a.saveVersion;
            sg.minVersion = a.minVersion;

            sg.timestamp = Util.UnixEpochNowSeconds();

            sg.mergeRevGuids = new List<string>
            {
                a.revGuid,
                b.revGuid
            };

            // a's heroes are cloned first, and each of b's heroes is then folded into the clone
            // with the same id. Unlock and seen flags are kept if either side has them, and the
            // larger xp and lastRankSeen win.
            foreach (HeroRosterManager.HeroRosterItemSave item in a.heroRosterData.data)
            {
                sg.heroRosterData.data.Add(item.Clone());
            }
            foreach (HeroRosterManager.HeroRosterItemSave otherItem in b.heroRosterData.data)
            {
                HeroRosterManager.HeroRosterItemSave found = sg.heroRosterData.data.Find(i => i.id == otherItem.id);
                if (found != null)
                {
                    found.unlocked = found.unlocked || otherItem.unlocked;
                    found.xp = Math.Max(found.xp, otherItem.xp);
                    found.lastRankSeen = Math.Max(found.lastRankSeen, otherItem.lastRankSeen);
                    found.seenUnlocked = found.seenUnlocked || otherItem.seenUnlocked;
                }
                else
                {
                    sg.heroRosterData.data.Add(otherItem.Clone());
                }
            }

            foreach (AchievementState item in a.achievementData.states)
            {
                sg.achievementData.states.Add(item.Clone());
            }
            foreach (AchievementState otherItem in b.achievementData.states)
            {
                AchievementState found = sg.achievementData.states.Find(i => i.id == otherItem.id);
                if (found != null)
                {
                    // CompletedAndNotified from b always wins, and Completed from b replaces any
                    // status except CompletedAndNotified. Example: a Locked with b Completed gives
                    // Completed; a CompletedAndNotified with b Completed stays
                    // CompletedAndNotified. No other status in b changes a's.
                    AchievementStateStatus oldStatus = AchievementStateStatus.Completed;
                    AchievementStateStatus newStatus = AchievementStateStatus.CompletedAndNotified;
                    if (otherItem.status == newStatus)
                    {
                        found.status = newStatus;
                    }
                    else if (found.status != newStatus && otherItem.status == oldStatus)
                    {
                        found.status = oldStatus;
                    }

                    found.seen = found.seen || otherItem.seen;

                    // When b has more steps the array is padded with zeros, keeping a's
                    // progress, and the loop then takes the higher value per step. When a has
                    // more steps, its extra entries are kept.
                    if (otherItem.currents.Length > found.currents.Length)
                    {
                        found.currents = found.currents.Concat(new int[otherItem.currents.Length - found.currents.Length]).ToArray();
                    }

                    for (int index = 0; index < found.currents.Length; index++)
                    {
                        if (index < otherItem.currents.Length)
                        {
                            found.currents[index] = Math.Max(found.currents[index], otherItem.currents[index]);
                        }
                    }
                }
                else
                {
                    sg.achievementData.states.Add(otherItem.Clone());
                }
            }

            // Adventures are combined as a union by id, and seenUnlock is kept if either side has
            // it.
            foreach (AdventureManager.AdventureSaveItem item in a.adventureData.adventures)
            {
                sg.adventureData.adventures.Add(item.Clone());
            }
            foreach (AdventureManager.AdventureSaveItem otherItem in b.adventureData.adventures)
            {
                AdventureManager.AdventureSaveItem found = sg.adventureData.adventures.Find(i => i.id == otherItem.id);
                if (found != null)
                {
                    found.seenUnlock = found.seenUnlock || otherItem.seenUnlock;
                }
                else
                {
                    sg.adventureData.adventures.Add(otherItem.Clone());
                }
            }

            return sg;
        }

        /// <summary>
        /// Decides the sync direction from the two statuses first, and compares content only when
        /// both sides are VALID. A HEADER status on either side falls out of the switch, which logs
        /// an error and returns UNKNOWN.
        /// </summary>
        public static SaveGameSyncStatus GetSyncStatus(SaveGameMetadata loc, SaveGameMetadata rem)
        {
            // When both are null the status is unknown. When one side alone is null it is treated
            // as an empty save.
            if (loc == null && rem == null)
                return SaveGameSyncStatus.UNKNOWN;
            // The placeholder comes from the null-SaveGame constructor, so only its status is set
            // and its parsedSaveGame stays null.
            if (loc == null)
                loc = new SaveGameMetadata((SaveGame)null) { status = SaveGameStatus.EMPTY };
            if (rem == null)
                rem = new SaveGameMetadata((SaveGame)null) { status = SaveGameStatus.EMPTY };

            // deal with any empty, invalid or deleted
            switch (loc.status)
            {
                case SaveGameStatus.EMPTY:
                case SaveGameStatus.INVALID:
                case SaveGameStatus.DELETED:
                    switch (rem.status)
                    {
                        case SaveGameStatus.EMPTY:
                        case SaveGameStatus.INVALID:
                        case SaveGameStatus.DELETED:
                            return SaveGameSyncStatus.UNKNOWN;
                        case SaveGameStatus.VALID:
                        case SaveGameStatus.FORCE_UPDATE:
                            return SaveGameSyncStatus.REMOTE_NEWER;
                    }
                    break;
                // A local FORCE_UPDATE save wins over an empty or invalid remote and gives way to
                // a VALID one. Against another FORCE_UPDATE or a DELETED remote, the later
                // timestamp decides, and a tie favours local.
                case SaveGameStatus.FORCE_UPDATE:
                    switch (rem.status)
                    {
                        case SaveGameStatus.EMPTY:
                        case SaveGameStatus.INVALID:
                            return SaveGameSyncStatus.LOCAL_NEWER;
                        case SaveGameStatus.VALID:
                            return SaveGameSyncStatus.REMOTE_NEWER;
                        case SaveGameStatus.FORCE_UPDATE:
                            // in case we have multiple saveguids (for whatever reason) we just say the later one is better
                            if (rem.timestamp > loc.timestamp)
                                return SaveGameSyncStatus.REMOTE_NEWER;
                            return SaveGameSyncStatus.LOCAL_NEWER;
                        case SaveGameStatus.DELETED:
                            if (rem.timestamp > loc.timestamp)
                                return SaveGameSyncStatus.DELETED;
                            return SaveGameSyncStatus.LOCAL_NEWER;
                    }
                    break;
                // A VALID local against a FORCE_UPDATE remote needs RECONCILE. Against a DELETED
                // remote, the later timestamp decides, and a tie keeps local.
                case SaveGameStatus.VALID:
                    switch (rem.status)
                    {
                        case SaveGameStatus.VALID:
                            goto valid;
                        case SaveGameStatus.EMPTY:
                        case SaveGameStatus.INVALID:
                            return SaveGameSyncStatus.LOCAL_NEWER;
                        case SaveGameStatus.FORCE_UPDATE:
                            return SaveGameSyncStatus.RECONCILE;
                        case SaveGameStatus.DELETED:
                            if (rem.timestamp > loc.timestamp)
                                return SaveGameSyncStatus.DELETED;
                            return SaveGameSyncStatus.LOCAL_NEWER;
                    }
                    break;
            }

            Debug.LogError("GetSyncStatus cannot be called with a parameter in HEADER status");
            return SaveGameSyncStatus.UNKNOWN;

// Both sides are VALID here. The metagame comparison is computed first but is used only after the
// GUID shortcuts below.
valid:
            MetagameComparison comp = CompareMetagame(loc.parsedSaveGame, rem.parsedSaveGame);

            // same devices, should be perfectly in syncX
            if (loc.revGuid == rem.revGuid)
            {
                return SaveGameSyncStatus.EQUAL;
            }
            // Same session but a different revision: the later timestamp wins, and a tie goes to
            // local.
            if (loc.sessionGuid == rem.sessionGuid)
            {
                if (loc.timestamp >= rem.timestamp)
                    return SaveGameSyncStatus.LOCAL_NEWER;
                return SaveGameSyncStatus.REMOTE_NEWER;
            }
            // if the remote revGuid is in the mergeRevGuids means that its just older
            if (loc.parsedSaveGame.mergeRevGuids != null && loc.parsedSaveGame.mergeRevGuids.Contains(rem.revGuid))
                return SaveGameSyncStatus.LOCAL_NEWER;

            // When one side's metagame is strictly better, that side wins, unless the other side
            // has an active run, in which case the result is MERGE_RECONCILE.
            if (comp == MetagameComparison.BETTER_LEFT)
            {
                // we could only have achievements saved here... but for now we treat it as there without a run
                if (rem.HasRun)
                    return SaveGameSyncStatus.MERGE_RECONCILE;
                else
                    return SaveGameSyncStatus.LOCAL_NEWER;
            }

            if (comp == MetagameComparison.BETTER_RIGHT)
            {
                // we could only have achievements saved here... but for now we treat it as there without a run
                if (loc.HasRun)
                    return SaveGameSyncStatus.MERGE_RECONCILE;
                else
                    return SaveGameSyncStatus.REMOTE_NEWER;
            }

            // For equal or mixed metagames, active runs decide the kind of merge first. Only when
            // neither side has a run does MIXED give MERGE, while EQUAL gives EQUAL.
            if (loc.HasRun && rem.HasRun)
                return SaveGameSyncStatus.MERGE_RECONCILE;
            if (loc.HasRun)
                return SaveGameSyncStatus.MERGE_LOCAL;
            if (rem.HasRun)
                return SaveGameSyncStatus.MERGE_REMOTE;
            if (comp == MetagameComparison.MIXED)
                return SaveGameSyncStatus.MERGE;

            return SaveGameSyncStatus.EQUAL;
        }
    }
}
