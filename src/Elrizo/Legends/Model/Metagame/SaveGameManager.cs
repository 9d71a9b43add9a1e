/*
 * Coordinates the metagame save. It fills a set of per-area managers from a SaveGame, then
 * collects their Save output back into a SaveGame, which is written as JSON to the active numbered
 * slot through Storage. Persistent progress (hero roster, achievements, adventures) is kept apart
 * from the run data, and LoadRun can replace the run data alone when a run is deleted or
 * restarted. The shown code never assigns the manager fields, so they must be set before Load or
 * Save is called, and Init should run first so that sessionGuid and the history folder exist. When
 * history is enabled, every parameterless Save also copies the stored slot text into
 * ExtraSaves/History/<saveId>/, and named extra saves sit beside it as separate files.
 */
using Elrizo.Legends.Model.Metagame.Achievements;
using Elrizo.Legends.Model.Metagame.Adventures;
using Elrizo.Legends.Model.Metagame.Game;
using Elrizo.Legends.Model.Metagame.Heroes;
using Elrizo.Legends.Model.Metagame.Inventory;
using Elrizo.Legends.Model.Metagame.Map;
using Elrizo.Legends.Model.Metagame.Morgue;
using Elrizo.Legends.Services.Persistence;
using Elrizo.Legends.Services.Platform;
using Elrizo.Legends.Utils;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;

namespace Elrizo.Legends.Model.Metagame
{
    // Handler for all the metagame (non-level related) savegame
    public class SaveGameManager : ISaveGameManager
    {
        /// <summary>
        /// CreateSaveGame writes both values into every SaveGame, as saveVersion and minVersion.
        /// </summary>
        public const int SAVE_FORMAT_VERSION = -990; // starting point
        public const int MIN_FORMAT_VERSION = -990;

        public const string SESSION_GUID_KEY = "sessionGuid";

        /// <summary>
        /// Static, so it applies to every instance. Only the parameterless Save checks it: it
        /// returns before the slot write, the history copy and the cloud hook. The slot helpers
        /// further down write no matter how it is set.
        /// </summary>
        public static bool disableFileAccess = false; // to disable all file-saving access for automated testing
        /// <summary>
        /// Guards every history, screenshot and extra-save method. It defaults to true, so those
        /// methods do nothing: ListHistory and LoadHistory return null, and ListExtraSaves returns
        /// an empty list.
        /// </summary>
        public static bool disableFileHistory = true; // to disable history but keeping saves

        /// <summary>
        /// Computed when the manager is constructed, so the persistent data path is read once and
        /// then reused by all history paths.
        /// </summary>
        private readonly string fullExtraSavesFolder = Path.Combine(Application.persistentDataPath, ExtraSavesFolder);

        public HeroManager heroManager;
        public MapManager mapManager;
        public GuildManager guildManager;
        public InventoryManager inventoryManager;
        public GameManager gameManager;
        public MorgueManager morgueManager;
        public PlayerManager playerManager;
        public HeroRosterManager heroRosterManager; // information about unlocked heroes (unrelated to a specific run)
        public UpgradeManager upgradeManager;
        public AchievementManager achievementManager;
        public AdventureManager adventureManager;

        /// <summary>
        /// Names the history folder. DeleteRun, RestartRun and LoadDefaultSaveGame replace it with
        /// the current Unix seconds, so each fresh or cleared run writes its history into a new
        /// folder.
        /// </summary>
        private string saveId; // timestamp of the current state of the save
        private string saveGuid; // each save is unique by this field

        private string sessionGuid; // unique per device (does not depend on save), stored in settings not in save
        public string SessionGuid => sessionGuid;
        private long saveTimestamp; // timestamp at the moment the savegame is serialized for storage

        /// <summary>
        /// Static and public, so changing it redirects every later load, save, history copy and
        /// cloud hook of every instance.
        /// </summary>
        public static int SLOTIDX = 1; // current active slot
        public const string ExtraSavesFolder = "ExtraSaves";
        private const string ExtraSavesSuffix = "-ExtraSave.txt";

        /// <summary>
        /// Set from the loaded run's activeRun flag, written back by CreateSaveGameRun, and forced
        /// to true by MarkRunAsActive.
        /// </summary>
        private bool hasRunInProgress = false;


        /// <summary>
        /// The instances are thrown away. Only the constructor calls matter, because they give each
        /// calendar type a reference from code that Init runs.
        /// </summary>
        private void PreventLinkerFromStrippingCommonLocalizationReferences()
        {
            // Calendars are rarely used and cause crash on load
            var gregorian = new GregorianCalendar();
            var HebrewCalendar = new HebrewCalendar();
            var HijriCalendar = new HijriCalendar();
            var jap = new JapaneseCalendar();
            var jul = new JulianCalendar();
            var kor = new KoreanCalendar();
            var persian = new PersianCalendar();
            var tw = new TaiwanCalendar();
            var thai = new ThaiBuddhistCalendar();
            var alqura = new UmAlQuraCalendar();

        }

        public void Init()
        {
            Debug.Log($"Initializing savegame manager: disable save:{disableFileAccess} disable history:{disableFileHistory}");
            PreventLinkerFromStrippingCommonLocalizationReferences();

            // A missing key yields the empty default, which fails TryParse just as a malformed
            // value does. In both cases a new GUID is generated and stored, so later Init calls
            // reuse the same value.
            sessionGuid = UserSettings.Get(SESSION_GUID_KEY, "");
            if (!Guid.TryParse(sessionGuid, out _))
            {
                sessionGuid = Guid.NewGuid().ToString();
                UserSettings.Set(SESSION_GUID_KEY, sessionGuid);
                Debug.Log("SaveGameManager.Init: created new sessionGuid:" + sessionGuid);
            }

            // avoid checking with Directory.Exists every save

            if (!disableFileHistory)
            {
                // CreateDirectory does nothing when the folder already exists, so calling Init
                // more than once causes no error.
                Directory.CreateDirectory(fullExtraSavesFolder);
            }
        }

        public string SaveId => saveId;
        public string SaveGuid => saveGuid;
        public long SaveTimestamp => saveTimestamp;


        // Loads a new or existing save file with no run in progress
        public void Load(SaveGame savegame)
        {
            // Identity is taken from the savegame so the next Save writes the same saveGuid and
            // saveId back.
            saveId = savegame.saveId;
            saveGuid = savegame.saveGuid;

            // Prepare the savegame for a run but do not start a run
            playerManager.Load(new PlayerManager.PlayerSave { level = 1, xp = 0 });
            upgradeManager.Load(new UpgradeManager.UpgradesSave { upgradeLevels = new List<int> { 0, 0, 0, 0, 0, 0 } });

            achievementManager.Load(savegame.achievementData);
            heroRosterManager.Load(savegame.heroRosterData);
            // Persistent parts load before the run so that LoadRun works on top of them. The
            // achievement manager receives both halves: Load here and LoadRun later.
            adventureManager.Load(savegame.adventureData);

            LoadRun(savegame.run);
        }

        public void LoadRun(SaveGameRun savegameRun)
        {
            // Reset upgrades between runs
            upgradeManager.LoadRun(new UpgradeManager.UpgradesRunSave { upgradeLevels = new List<int> { 0, 0, 0, 0, 0, 0 } });

            // Manually check if the run is active by looking at the saveGame's activeRun value.
            // The other properties under SaveGameRun will be default
            hasRunInProgress = savegameRun.activeRun;

            // Each run-scoped manager receives its own slice of the run save, and
            // CreateSaveGameRun collects the same slices back in the same way.
            heroManager.Load(savegameRun.heroesData);
            mapManager.Load(savegameRun.mapSave);
            guildManager.Load(savegameRun.guildData);
            inventoryManager.Load(savegameRun.inventoryData);
            gameManager.Load(savegameRun.gameData);
            morgueManager.Load(savegameRun.morgueData);
            achievementManager.LoadRun(savegameRun.achievementData);
        }

        // When the save game completes or fails and the player is back to the menus
        public void Unload()
        {
            // Clears identity and the run and upgrade managers. The player, hero roster and
            // adventure managers, and hasRunInProgress, are left as they are.
            saveId = null;
            saveGuid = null;
            heroManager.Unload();
            mapManager.Unload();
            guildManager.Unload();
            inventoryManager.Unload();
            gameManager.Unload();
            morgueManager.Unload();
            upgradeManager.Unload();
            achievementManager.Unload();
        }

        public void Load()
        {
            // Only a VALID status uses the stored data. Any other status loads a fresh default
            // save with a new saveGuid, and the stored slot stays unchanged until the next Save
            // overwrites it.
            var metadata = new SaveGameMetadata(GetSlotData(SLOTIDX), true);
            Debug.Log($"Loading slot {SLOTIDX} status:{metadata.status}");
            var save = metadata.status == SaveGameStatus.VALID
                ? metadata.parsedSaveGame
                : LoadDefaultSaveGame();
            Load(save);
        }

        public static bool HasSaveGameFile()
        {
            // Checks whichever slot SLOTIDX currently points to, using the status rules in
            // HasSlot.
            return HasSlot(SLOTIDX);
        }

        public bool HasRunInProgress()
        {
            return hasRunInProgress;
        }

        public void MarkRunAsActive()
        {
            hasRunInProgress = true;
        }

        public SaveGame CreateSaveGame()
        {
            // Each call produces a new revGuid and a timestamp in Unix seconds, so two saves of an
            // identical state still differ in those fields.
            return new SaveGame
            {
                heroRosterData = heroRosterManager.Save(),
                achievementData = achievementManager.Save(),
                adventureData = adventureManager.Save(),
                run = CreateSaveGameRun(),
                saveId = saveId,
                saveGuid = saveGuid,
                sessionGuid = sessionGuid,
                saveVersion = SAVE_FORMAT_VERSION,
                minVersion = MIN_FORMAT_VERSION,
                revGuid = Guid.NewGuid().ToString(),
                timestamp = Util.UnixEpochNowSeconds()
            };
        }

        private SaveGameRun CreateSaveGameRun()
        {
            return new SaveGameRun
            {
                activeRun = hasRunInProgress,
                heroesData = heroManager.Save(),
                mapSave = mapManager.Save(),
                guildData = guildManager.Save(),
                inventoryData = inventoryManager.Save(),
                gameData = gameManager.Save(),
                morgueData = morgueManager.Save(),
                achievementData = achievementManager.SaveRun()
            };
        }

        public void Save()
        {
            if (disableFileAccess)
            {
                return;
            }

            // The order matters. The slot is written first, SaveHistory then reads the stored text
            // back, so the history copy matches the slot exactly, and the cloud hook finally
            // receives the same SaveGame object.
            SaveGame saveGame = CreateSaveGame();
            Save(saveGame);
            SaveHistory(saveId);

            // hook for cloudsave
            if (PlatformManager.IsInstanceValid)
            {
                ((IServiceCloudSave)PlatformManager.Instance.GetService(ServiceType.CLOUD_SAVE))?.OnSlotSaved(SLOTIDX, saveGame);
            }
        }

        public void Save(SaveGame savegame)
        {
            // Does not check disableFileAccess, so this writes even when the parameterless Save
            // would not.
            PutSlot(SLOTIDX, savegame);
        }

        public void DeleteRun(bool triggerSave = true)
        {
            // Replaces every run manager with an empty run and starts a new saveId. With
            // triggerSave false, the slot keeps the old run until some later Save.
            SaveGameRun saveGameRun = SaveGameRun.CreateEmpty();
            LoadRun(saveGameRun);
            saveId = Util.UnixEpochNowSeconds().ToString();
            if (triggerSave)
            {
                Save();
            }
        }

        // Restart a run, resets player attributes but keeps everything else
        public void RestartRun()
        {
            // Snapshots the current run from the managers, lets SaveGameRun.RestartRun transform
            // it, reloads the result and always saves it under a new saveId.
            SaveGameRun saveGameRun = CreateSaveGameRun().RestartRun();
            LoadRun(saveGameRun);
            saveId = Util.UnixEpochNowSeconds().ToString();
            Save();
        }

        private void CleanRun(SaveGame saveGame)
        {
            Debug.LogWarning("SAVE: Cleaning RUN save");
            // Changes only the SaveGame passed in. The managers and the saveId field are not
            // touched.
            saveGame.saveId = Util.UnixEpochNowSeconds().ToString();
            saveGame.run = SaveGameRun.CreateEmpty();
        }

        public void LoadEmpty()
        {
            Load(LoadDefaultSaveGame());
        }

        private SaveGame LoadDefaultSaveGame()
        {
            // A fresh default gets both a new saveId and a new saveGuid, so it never shares a
            // history folder or identity with an earlier save.
            SaveGame saveGame = SaveGame.CreateEmpty();
            saveGame.saveId = Util.UnixEpochNowSeconds().ToString();
            saveGame.saveGuid = Guid.NewGuid().ToString();
            return saveGame;
        }


        public static void ClearSave()
        {
            DeleteSlot(SLOTIDX);
        }

        public void SaveHistory(string saveId)
        {
            if (disableFileHistory)
            {
                return;
            }

            // History path is ExtraSaves/History/<saveId>/<seconds×1000>.json. Two calls within
            // the same second get the same name, and WriteAllText replaces the earlier file.
            var dirHs = Path.Combine(Path.Combine(fullExtraSavesFolder, "History"), saveId);

            // use millis to ensure the order in the directory
            string fileName = $"{Util.UnixEpochNowSeconds() * 1000}.json";
            string fullFileName = Path.Combine(dirHs, fileName);
            Directory.CreateDirectory(dirHs);
            var dataToSave = GetSlotData(SLOTIDX);
            File.WriteAllText(fullFileName, dataToSave);
        }

        public void SaveHistoryScreenshot(bool force = false)
        {
            if (disableFileHistory)
            {
                return;
            }

            // Unless forced, a capture happens only while the AutoRecordScreenshots option is on.
            if (!force && !SROptions.Current.DefaultContainer.AutoRecordScreenshots)
                return;

            var dirHs = Path.Combine(Path.Combine(fullExtraSavesFolder, "History"), saveId);

            // use millis to ensure the order in the directory
            string fileName = $"{Util.UnixEpochNowSeconds() * 1000}";

            // Uses the same name stem as SaveHistory, so a screenshot and a json written in the
            // same second line up in the folder.
            ScreenCapture.CaptureScreenshot(Path.Combine(dirHs, fileName + ".png"));
        }

        public List<string> ListHistory()
        {
            if (disableFileHistory)
            {
                return null;
            }

            string historyFolder = Path.Combine(fullExtraSavesFolder, "History");

            // Returns full paths of the json files in every saveId subfolder. metadata.txt does
            // not match the pattern and is excluded.
            return Directory.GetFiles(historyFolder, "*.json", SearchOption.AllDirectories).ToList();
        }

        public void RestoreHistory(string saveId, string historyStep)
        {
            if (disableFileHistory)
            {
                return;
            }

            string historyFolder = Path.Combine(fullExtraSavesFolder, "History");

            var fullFileName = Path.Combine(Path.Combine(historyFolder, saveId), historyStep);
            string data = File.ReadAllText(fullFileName);
            // Only the stored slot text is replaced. The managers keep their current state until
            // Load() is called.
            PutSlotData(SLOTIDX, data);
        }

        public SaveGame LoadHistory(string saveId, string historyStep)
        {
            if (disableFileHistory)
            {
                return null;
            }

            string historyFolder = Path.Combine(fullExtraSavesFolder, "History");
            string fullFileName = Path.Combine(Path.Combine(historyFolder, saveId), historyStep);
            if (!File.Exists(fullFileName))
                return null;
            var data = File.ReadAllText(fullFileName);
            // Parses into a detached SaveGame. Neither the slot nor the managers change, and a
            // missing file returns null.
            SaveGame savegame = (SaveGame)JsonUtility.FromJson(data, typeof(SaveGame));
            return savegame;
        }

        public void SaveHistoryMetadata(string description)
        {
            // Tags the current saveId's history folder with the platform name and the given
            // description.
            SaveHistoryMetadata metadata = new SaveHistoryMetadata
            {
                description = description,
                saveId = saveId,
                device = Application.platform.ToString()
            };

            SaveHistoryMetadata(metadata);
        }

        public string GetCurrentHistoryFolder => Path.Combine(Path.Combine(fullExtraSavesFolder, "History"), saveId);
        public string GetHistoryParentFolder => fullExtraSavesFolder;


        /// <summary>
        /// WriteAllText does not create folders, so SaveHistory must already have created the
        /// folder for this saveId.
        /// </summary>
        void SaveHistoryMetadata(SaveHistoryMetadata metadata)
        {
            if (disableFileHistory)
            {
                return;
            }

            string historyFolder = Path.Combine(fullExtraSavesFolder, "History");
            string savedFolder = Path.Combine(historyFolder, metadata.saveId);
            var dataToSave = JsonUtility.ToJson(metadata, true);
            var fullFileName = Path.Combine(savedFolder, "metadata.txt");
            File.WriteAllText(fullFileName, dataToSave);
        }

        SaveHistoryMetadata ISaveGameManager.LoadHistoryMetadata(string saveId)
        {
            if (disableFileHistory)
            {
                return null;
            }

            string historyFolder = Path.Combine(fullExtraSavesFolder, "History");
            string savedFolder = Path.Combine(historyFolder, saveId);
            var fullFileName = Path.Combine(savedFolder, "metadata.txt");
            // Without a file, the result carries only saveId. FromJsonOverwrite lays the file's
            // fields over this object, so any field absent from the file keeps its default.
            var metadata = new SaveHistoryMetadata();
            metadata.saveId = saveId; // by default create a generic metadata file
            if (File.Exists(fullFileName))
            {
                var dataHs = File.ReadAllText(fullFileName);
                JsonUtility.FromJsonOverwrite(dataHs, metadata);
            }

            return metadata;
        }

        // takes a list of serialized savegames and adds them as a new save thread
        // use it to splice together a tutorial test for example

        public void SplitSavegameHistory(List<SaveGame> savegames, String description)
        {
            // Each spliced save is written to the active slot and copied to history from there, so
            // the active slot ends up holding the last savegame in the list.
            if (disableFileHistory)
            {
                return;
            }

            // we just need a new directory to save this info to
            string newSaveId = Util.UnixEpochNowSeconds().ToString();

            foreach (var saveGame in savegames)
            {
                string sid = saveGame.saveId;
                // The saveId is swapped only for the write and then restored, so the caller's
                // objects keep their own saveId.
                saveGame.saveId = newSaveId;
                Save(saveGame);
                SaveHistory(saveGame.saveId);
                saveGame.saveId = sid;
                // History file names come from the clock. The name is whole seconds times 1000,
                // for example 1700000000 becomes 1700000000000.json, so the one second pause
                // keeps the spliced steps from sharing a name.
                Thread.Sleep(1000);
            }

            SaveHistoryMetadata metadata = new SaveHistoryMetadata
            {
                description = description,
                device = "SPLIT"
            };

            // The metadata goes into the folder created by the loop's SaveHistory calls for
            // newSaveId.
            metadata.saveId = newSaveId;
            SaveHistoryMetadata(metadata);
        }

        public void AddExtraSave(string name)
        {
            if (disableFileHistory)
            {
                return;
            }

            // Serializes the managers' current state, not the stored slot text. Reusing an
            // existing name overwrites that file.
            var saveGame = CreateSaveGame();
            var data = JsonUtility.ToJson(saveGame, true);
            File.WriteAllText(Path.Combine(fullExtraSavesFolder, name + ExtraSavesSuffix), data);
        }

        public void LoadExtraSave(string name)
        {
            if (disableFileHistory)
            {
                return;
            }

            string fullFileName = Path.Combine(fullExtraSavesFolder, name + ExtraSavesSuffix);

            Debug.Log($"SAVE: Replacing slot: {SLOTIDX} with save from: {fullFileName}");

            var data = File.ReadAllText(fullFileName);
            // Overwrites the active slot and then reloads through Load(), which falls back to a
            // default save if the file does not parse as VALID.
            PutSlotData(SLOTIDX, data);
            Load();
        }

        public void DeleteExtraSave(string name)
        {
            if (disableFileHistory)
            {
                return;
            }

            // File.Delete raises no error when the named file does not exist.
            File.Delete(Path.Combine(fullExtraSavesFolder, name + ExtraSavesSuffix));
        }

        public List<string> ListExtraSaves()
        {
            if (disableFileHistory)
            {
                return new List<string>();
            }

            string[] r = Directory.GetFiles(fullExtraSavesFolder, "*" + ExtraSavesSuffix);
            // Strips the suffix to recover the names AddExtraSave was given, for example
            // "boss-ExtraSave.txt" becomes "boss".
            List<string> names = r.Select(s => Path.GetFileName(s).Replace(ExtraSavesSuffix, "")).ToList();
            return names;
        }


        // ----- MULTIPLE SLOT SUPPORT ------

        public static void SetActiveSlot(int i)
        {
            // No range check is made, and every later slot operation uses the new index.
            SLOTIDX = i;
        }

        public static int GetActiveSlot()
        {
            return SLOTIDX;
        }

        public static void DeleteSlot(int i, bool syncCloud = false)
        {
            // The local slot is deleted first. The cloud copy is deleted only when syncCloud is
            // true and a platform instance exists.
            Storage.DeleteSlot(i);
            if (syncCloud && PlatformManager.IsInstanceValid)
            {
                ((IServiceCloudSave)PlatformManager.Instance.GetService(ServiceType.CLOUD_SAVE))?.DeleteSlot(i, true, null);
            }
        }

        public static string GetSlotData(int i)
        {
            return Storage.LoadSlot(i);
        }

        public static bool PutSlotData(int i, string json)
        {
            return Storage.SaveSlot(i, json);
        }

        public static bool HasSlot(int i)
        {
            if (!Storage.HasSlot(i))
                return false;

            // Any status other than UNINITIALIZED, INVALID or DELETED counts as present, not only
            // VALID.
            var metadata = new SaveGameMetadata(Storage.LoadSlot(i), false);
            return metadata.status != SaveGameStatus.UNINITIALIZED &&
                metadata.status != SaveGameStatus.INVALID &&
                metadata.status != SaveGameStatus.DELETED;

        }

        public static SaveGame GetSlot(int i)
        {
            var metadata = new SaveGameMetadata(Storage.LoadSlot(i), true);
            // The same three statuses give null, and every other status returns the parsed
            // SaveGame.
            return metadata.status == SaveGameStatus.UNINITIALIZED ||
                    metadata.status == SaveGameStatus.INVALID ||
                    metadata.status == SaveGameStatus.DELETED
                ? null
                : metadata.parsedSaveGame;
        }

        public static bool PutSlot(int i, SaveGame sg)
        {
            // Writes pretty-printed JSON and returns the Storage result. Save(SaveGame) ignores
            // that return value.
            var json = JsonUtility.ToJson(sg, true);
            return PutSlotData(i, json);
        }

    }
}
