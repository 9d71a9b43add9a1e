using System;
using System.Collections.Generic;
using System.IO;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Model.Metagame.Adventures;
using Elrizo.Legends.Services.Persistence;
using Path = System.IO.Path;
using Xunit;
using Elrizo.Legends.Model.Metagame.Achievements;

namespace Legends.Tests
{
    // Slots live under persistentDataPath and in Storage's static cache; the metagame and unit definitions are singletons.
    [Collection("Engine resources")]
    public class Saves
    {
        // Runs the body on the game with the shipped data and a fresh save folder (Metagame.Run); afterwards the
        // active slot is put back.
        private static void WithGame(Action<string> body)
        {
            var previousSlot = SaveGameManager.GetActiveSlot();
            try
            {
                Metagame.Run(metagame => body(UnityEngine.Engine.PersistentDataPath));
            }
            finally
            {
                SaveGameManager.SetActiveSlot(previousSlot);
            }
        }

        // A new start of the program on the given slot: nothing cached, the metagame loads the slot as StartGame does.
        private static ISaveGameManager Restart(int slot)
        {
            Storage.InvalidateCache();
            MetagameManager.instance = null;
            SaveGameManager.SetActiveSlot(slot);
            return MetagameManager.instance.SaveGameManager;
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
        public void SlotSavedByTheGameIsLoadedAgainAfterARestartAndDeleted()
        {
            WithGame(data =>
            {
                var game = Restart(2);
                Assert.False(SaveGameManager.HasSaveGameFile());
                var guid = game.SaveGuid;
                Assert.True(Guid.TryParse(guid, out _));
                game.MarkRunAsActive();
                game.Save();
                Assert.True(File.Exists(Path.Combine(data, "slot_2_steam.json")));

                game = Restart(2);
                Assert.Equal(guid, game.SaveGuid);
                Assert.True(game.HasRunInProgress());
                Assert.True(SaveGameManager.HasSaveGameFile());
                Assert.False(SaveGameManager.HasSlot(1));

                // The slots screen reads the same slot in full: a run to continue, with no cloud copy to weigh.
                var local = new SaveGameMetadata(SaveGameManager.GetSlotData(2), true);
                Assert.Equal(SaveGameStatus.VALID, local.status);
                Assert.True(local.HasRun);
                Assert.Equal(guid, SaveGameManager.GetSlot(2).saveGuid);
                Assert.Equal(SaveGameSyncStatus.LOCAL_NEWER, SaveGameMetadata.GetSyncStatus(local, new SaveGameMetadata("")));

                SaveGameManager.DeleteSlot(2, true);
                Assert.False(File.Exists(Path.Combine(data, "slot_2_steam.json")));
                Assert.False(SaveGameManager.HasSaveGameFile());
                Assert.NotEqual(guid, Restart(2).SaveGuid);
            });
        }

        [Fact]
        public void MalformedDeletedOrNewerSlotsAreNotLoaded()
        {
            WithGame(folder =>
            {
                var noGuids = "{ \"saveVersion\": -990, \"minVersion\": -990, \"saveGuid\": \"x\" }";
                var tombstone = "{ \"deleted\": true, \"timestamp\": 1700000500 }";
                var newer = NewSave(1700000000);
                newer.saveVersion = -980;
                newer.minVersion = -985;

                var corrupt = "{ \"saveGuid\": ";
                foreach (var text in new[] { tombstone, "[1, 2]", noGuids, corrupt })
                {
                    File.WriteAllText(Path.Combine(folder, "slot_3_steam.json"), text);
                    Storage.InvalidateCache();
                    Assert.False(SaveGameManager.HasSlot(3), text);
                    Assert.Null(SaveGameManager.GetSlot(3));
                }
                Assert.Equal(SaveGameStatus.INVALID, new SaveGameMetadata(noGuids).status);

                // The game started on a broken slot plays a fresh save and leaves the file alone until it saves.
                var game = Restart(3);
                Assert.True(Guid.TryParse(game.SaveGuid, out _));
                Assert.False(game.HasRunInProgress());
                Assert.Equal(corrupt, File.ReadAllText(Path.Combine(folder, "slot_3_steam.json")));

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

        // A copy whose achievement has more steps than the other's keeps the other's progress on the steps they share.
        [Fact]
        public void MergeKeepsTheProgressOfTheCopyWithFewerAchievementSteps()
        {
            var local = NewSave(1700000100);
            local.achievementData.states.Add(new AchievementState { id = "x", status = AchievementStateStatus.Completed, currents = new[] { 1, 3 } });
            var cloud = NewSave(1700000200);
            cloud.achievementData.states.Add(new AchievementState { id = "x", status = AchievementStateStatus.Completed, currents = new[] { 2, 0, 5 } });
            Assert.Equal(new[] { 2, 3, 5 }, SaveGameMetadata.MergeMetagame(local, cloud).achievementData.states[0].currents);
        }
    }
}
