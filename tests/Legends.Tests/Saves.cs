using System;
using System.Collections.Generic;
using System.IO;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Model.Metagame.Adventures;
using Elrizo.Legends.Services.Persistence;
using Xunit;
using Elrizo.Legends.Model.Metagame.Achievements;

namespace Legends.Tests
{
    // Slots live under persistentDataPath and in Storage's static cache; both are global.
    [Collection("Engine resources")]
    public class Saves
    {
        // Runs the body with persistentDataPath on a fresh temp folder, then puts the folder, the cache and the slot back.
        private static void WithPersistentData(Action<string> body)
        {
            var previous = UnityEngine.Engine.PersistentDataPath;
            var previousSlot = SaveGameManager.GetActiveSlot();
            var folder = Path.Combine(Path.GetTempPath(), "legends-saves-" + Guid.NewGuid().ToString("N"));
            UnityEngine.Engine.PersistentDataPath = folder;
            Directory.CreateDirectory(folder);
            Storage.InvalidateCache();
            try
            {
                body(folder);
            }
            finally
            {
                UnityEngine.Engine.PersistentDataPath = previous;
                Storage.InvalidateCache();
                SaveGameManager.SetActiveSlot(previousSlot);
                if (Directory.Exists(folder))
                    Directory.Delete(folder, true);
            }
        }

        private static SaveGame NewSave(long timestamp)
        {
            var save = SaveGame.CreateEmpty();
            save.saveId = timestamp.ToString();
            save.saveGuid = Guid.NewGuid().ToString();
            save.revGuid = Guid.NewGuid().ToString();
            save.sessionGuid = Guid.NewGuid().ToString();
            save.saveVersion = SaveGameManager.SAVE_FORMAT_VERSION;
            save.minVersion = SaveGameManager.MIN_FORMAT_VERSION;
            save.timestamp = timestamp;
            return save;
        }

        [Fact]
        public void SlotWrittenThroughTheManagerIsFoundAfterARestartAndDeleted()
        {
            WithPersistentData(folder =>
            {
                SaveGameManager.SetActiveSlot(2);
                var save = NewSave(1700000000);
                save.heroRosterData.data.Add(new HeroRosterManager.HeroRosterItemSave { id = "Ranger", unlocked = true, xp = 40 });
                Assert.True(SaveGameManager.PutSlot(2, save));
                Assert.True(File.Exists(Path.Combine(folder, "slot_2_steam.json")));

                // A new start of the game: nothing cached, the slot comes from the file.
                Storage.InvalidateCache();
                Assert.True(SaveGameManager.HasSaveGameFile());
                Assert.False(SaveGameManager.HasSlot(1));
                var header = new SaveGameMetadata(SaveGameManager.GetSlotData(2), false);
                Assert.Equal(SaveGameStatus.HEADER, header.status);
                Assert.Equal(save.saveGuid, header.saveGuid);
                Assert.Equal(1700000000, header.timestamp);
                var stored = UnityEngine.JsonUtility.FromJson<SaveGame>(SaveGameManager.GetSlotData(2));
                Assert.Equal(40, stored.heroRosterData.data.Find(h => h.id == "Ranger").xp);

                SaveGameManager.ClearSave();
                Assert.False(File.Exists(Path.Combine(folder, "slot_2_steam.json")));
                Assert.False(SaveGameManager.HasSaveGameFile());
                Assert.Null(SaveGameManager.GetSlot(2));
            });
        }

        [Fact]
        public void MalformedDeletedOrNewerSlotsAreNotLoaded()
        {
            WithPersistentData(folder =>
            {
                var noGuids = "{ \"saveVersion\": -990, \"minVersion\": -990, \"saveGuid\": \"x\" }";
                var tombstone = "{ \"deleted\": true, \"timestamp\": 1700000500 }";
                var newer = NewSave(1700000000);
                newer.saveVersion = -980;
                newer.minVersion = -985;

                foreach (var text in new[] { "{ \"saveGuid\": ", "[1, 2]", noGuids, tombstone })
                {
                    File.WriteAllText(Path.Combine(folder, "slot_3_steam.json"), text);
                    Storage.InvalidateCache();
                    Assert.False(SaveGameManager.HasSlot(3), text);
                    Assert.Null(SaveGameManager.GetSlot(3));
                }
                Assert.Equal(SaveGameStatus.INVALID, new SaveGameMetadata(noGuids).status);

                // A save from a newer build is there but cannot be loaded by this one.
                SaveGameManager.PutSlot(3, newer);
                Assert.True(SaveGameManager.HasSlot(3));
                var local = new SaveGameMetadata(SaveGameManager.GetSlotData(3), true);
                Assert.Equal(SaveGameStatus.FORCE_UPDATE, local.status);
                Assert.Null(local.parsedSaveGame);

                // Against the cloud copy, as UISlotsScreen compares them: missing, then deleted later, then deleted earlier.
                Assert.Equal(SaveGameSyncStatus.LOCAL_NEWER, SaveGameMetadata.GetSyncStatus(local, new SaveGameMetadata("")));
                Assert.Equal(SaveGameSyncStatus.DELETED, SaveGameMetadata.GetSyncStatus(local, new SaveGameMetadata(tombstone)));
                Assert.Equal(SaveGameSyncStatus.LOCAL_NEWER,
                    SaveGameMetadata.GetSyncStatus(local, new SaveGameMetadata("{ \"deleted\": true, \"timestamp\": 1690000000 }")));
                Assert.Equal(SaveGameSyncStatus.UNKNOWN,
                    SaveGameMetadata.GetSyncStatus(new SaveGameMetadata("garbage"), new SaveGameMetadata(tombstone)));
            });
        }

        // Metadata of a fully read slot, as the game holds it after parsing and sanitizing.
        private static SaveGameMetadata Valid(SaveGame save)
        {
            return new SaveGameMetadata((SaveGame)null)
            {
                status = SaveGameStatus.VALID,
                parsedSaveGame = save,
                saveGuid = save.saveGuid,
                revGuid = save.revGuid,
                sessionGuid = save.sessionGuid,
                timestamp = save.timestamp,
            };
        }

        [Fact]
        public void DivergedCopiesAreMergedAndTheMergeSupersedesBoth()
        {
            var local = NewSave(1700000100);
            local.heroRosterData.data.Add(new HeroRosterManager.HeroRosterItemSave { id = "Ranger", unlocked = true, xp = 40 });
            local.achievementData.states.Add(new AchievementState { id = "firstWin", status = AchievementStateStatus.Completed, currents = new[] { 1, 3 } });
            var cloud = NewSave(1700000200);
            cloud.heroRosterData.data.Add(new HeroRosterManager.HeroRosterItemSave { id = "Ranger", unlocked = false, xp = 90, seenUnlocked = true });
            cloud.heroRosterData.data.Add(new HeroRosterManager.HeroRosterItemSave { id = "Gerald", unlocked = true });
            cloud.achievementData.states.Add(new AchievementState { id = "firstWin", status = AchievementStateStatus.CompletedAndNotified, currents = new[] { 2, 0 } });
            cloud.adventureData.adventures.Add(new AdventureManager.AdventureSaveItem { id = "forest", seenUnlock = true });

            // Each copy is ahead somewhere: merged without asking when no run is in the way, else the run's side is kept.
            Assert.Equal(SaveGameSyncStatus.MERGE, SaveGameMetadata.GetSyncStatus(Valid(local), Valid(cloud)));
            local.run.activeRun = true;
            Assert.Equal(SaveGameSyncStatus.MERGE_LOCAL, SaveGameMetadata.GetSyncStatus(Valid(local), Valid(cloud)));
            cloud.run.activeRun = true;
            Assert.Equal(SaveGameSyncStatus.MERGE_RECONCILE, SaveGameMetadata.GetSyncStatus(Valid(local), Valid(cloud)));

            var merged = SaveGameMetadata.MergeMetagame(local, cloud);
            var ranger = merged.heroRosterData.data.Find(h => h.id == "Ranger");
            Assert.True(ranger.unlocked && ranger.seenUnlocked);
            Assert.Equal(90, ranger.xp);
            Assert.Equal(2, merged.heroRosterData.data.Count);
            var firstWin = Assert.Single(merged.achievementData.states);
            Assert.Equal(AchievementStateStatus.CompletedAndNotified, firstWin.status);
            Assert.Equal(new[] { 2, 3 }, firstWin.currents);
            Assert.Equal(new[] { 1, 3 }, local.achievementData.states[0].currents);
            Assert.Equal("forest", Assert.Single(merged.adventureData.adventures).id);
            Assert.Equal(local.saveGuid, merged.saveGuid);
            Assert.False(merged.run.activeRun);

            // The merge replaces the local slot; the cloud copy it took in is now older, though ahead in its content.
            merged.run = local.run.Clone();
            Assert.Equal(SaveGameSyncStatus.LOCAL_NEWER, SaveGameMetadata.GetSyncStatus(Valid(merged), Valid(cloud)));
        }
    }
}
