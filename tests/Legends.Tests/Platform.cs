using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Model.Metagame.Arena;
using Elrizo.Legends.Services.Persistence;
using Elrizo.Legends.Services.Platform;
using Elrizo.Legends.Utils;
using Xunit;

namespace Legends.Tests
{
    // The platform manager is a process-wide singleton that reads Resources and writes under persistentDataPath.
    [Collection("Engine resources")]
    public class Platform
    {
        private const string ModeVariable = "LEGENDSKR_DEV_SERVICES_MODE";

        // Starts the platform services as the engine does before the splash screen, in the given dev mode, on the
        // shipped flavour and a temp save folder; afterwards the previous manager, mode, folders and slot cache are put back.
        private static void WithPlatformStarted(string mode, Action<PlatformManager, string> body)
        {
            var instanceField = typeof(PlatformManager).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static);
            var previousInstance = instanceField.GetValue(null);
            var previousMode = Environment.GetEnvironmentVariable(ModeVariable);
            var previousData = UnityEngine.Engine.PersistentDataPath;
            var root = Path.Combine(Path.GetTempPath(), "legends-platform-" + Guid.NewGuid().ToString("N"));
            var data = Path.Combine(root, "data");
            Directory.CreateDirectory(data);
            UnityEngine.Engine.PersistentDataPath = data;
            Environment.SetEnvironmentVariable(ModeVariable, mode);
            instanceField.SetValue(null, null);
            Storage.InvalidateCache();
            try
            {
                PlatformManagerBehaviour.OnInitialize();
                body(PlatformManager.Instance, data);
            }
            finally
            {
                instanceField.SetValue(null, previousInstance);
                Environment.SetEnvironmentVariable(ModeVariable, previousMode);
                UnityEngine.Engine.PersistentDataPath = previousData;
                Storage.InvalidateCache();
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void DesktopWithoutSteamClientRunsOnLocalSlotsAndTheLocalClock()
        {
            WithPlatformStarted(null, (platform, data) =>
            {
                Assert.False(SteamManager.Initialized);
                Assert.False(UnityEngine.Engine.IsQuitting);
                Assert.IsType<SteamPlatformUtils>(platform.Utils);
                var cloud = platform.GetService<IServiceCloudSave>();
                Assert.IsType<SteamCloudSave>(cloud);
                Assert.False(cloud.IsReady());
                Assert.False(platform.GetService(ServiceType.ACHIEVEMENTS).IsReady());
                Assert.IsType<UnityCrashReport>(platform.GetService<IServiceCrashReport>());
                Assert.Null(platform.GetService(ServiceType.DRM));

                // Without the client's server time, the save timestamps come from the local UTC clock.
                var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                Assert.InRange(Util.UnixEpochNowSeconds(), now - 5, now + 5);
                platform.Update();
                Assert.False(SteamPlatformUtils.IsSteamRunningOnSteamDeck());
            });

            WithPlatformStarted("none", (platform, data) =>
            {
                Assert.Null(platform.GetService<IServiceCloudSave>());
                Assert.Null(platform.Utils);
                // Deleting a slot from the slots screen still deletes the local copy.
                SaveGameManager.PutSlotData(1, "{ \"saveId\": \"1\" }");
                SaveGameManager.DeleteSlot(1, true);
                Assert.False(File.Exists(Path.Combine(data, "slot_1_steam.json")));
            });
        }

        [Fact]
        public void DummyCloudKeepsSlotsUnderPersistentDataAndMarksDeletedSlots()
        {
            WithPlatformStarted("dummy", (platform, data) =>
            {
                var cloud = platform.GetService<IServiceCloudSave>();
                Assert.IsType<DummyCloudSave>(cloud);
                Assert.IsType<DummyAchievements>(platform.GetService<IServiceAchievements>());
                Assert.True(cloud.IsReady());
                var folder = Path.Combine(data, "_dummy_cloud_save");
                Assert.True(Directory.Exists(folder));

                // Deleting from the slots screen removes the local slot and leaves a deletion mark in the cloud.
                SaveGameManager.PutSlotData(2, "{ \"saveId\": \"2\" }");
                SaveGameManager.DeleteSlot(2, true);
                Assert.False(SaveGameManager.HasSlot(2));
                Assert.False(File.Exists(Path.Combine(data, "slot_2_steam.json")));

                var request = cloud.CacheSlots();
                Assert.Equal(RequestStatus.PENDING, request.GetStatus());
                Assert.Equal(SaveGameStatus.DELETED, new SaveGameMetadata(cloud.GetCachedSlot(2)).status);
                Assert.Equal(SaveGameStatus.EMPTY, new SaveGameMetadata(cloud.GetCachedSlot(3)).status);
                Assert.NotEqual("", cloud.GetCachedETag(2));
            });
        }

        // The arena screen's daily slot on the dummy services, polled as the platform's behaviour polls them: the
        // leaderboard info and the daily config arrive once the dummy's two-second delay has passed, the daily
        // challenge is played on today's seed, and its score goes to the daily and weekly boards as the arena's
        // victory window submits it.
        [Fact]
        public void DummyServicesAnswerTheArenasDailyLeaderboard()
        {
            WithPlatformStarted("dummy", (platform, data) => Metagame.Run(metagame =>
            {
                var arena = metagame.ArenaManager;
                arena.RefreshLeaderboardInfo();
                for (var i = 0; i < 50 && arena.DailyPlayableStatus == DailyPlayableStatus.PENDING; i++)
                {
                    Thread.Sleep(100);
                    platform.Update();
                }
                Assert.Equal(DailyPlayableStatus.PLAYABLE, arena.DailyPlayableStatus);
                arena.SetupArenaDaily();
                Assert.True(arena.IsDailyChallenge());
                var today = Util.UnixEpochTodaySeconds();
                Assert.Equal(today, arena.GetSeed());

                var logs = new List<string>();
                UnityEngine.Application.LogCallback log = (text, stack, type) => logs.Add(text);
                UnityEngine.Application.logMessageReceived += log;
                arena.SubmitScore(1234);
                UnityEngine.Application.logMessageReceived -= log;
                Assert.Equal(2, logs.FindAll(text => text.EndsWith($" - score:1234 - context:{today} - startDate:{today}")).Count);
            }));
        }
    }
}
