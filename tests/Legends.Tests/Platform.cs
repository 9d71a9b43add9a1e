using System;
using System.IO;
using System.Reflection;
using Elrizo.Legends.Model.Metagame;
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
    }
}
