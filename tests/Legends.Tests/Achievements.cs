using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Elrizo.Legends.Builds;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Model.Metagame.Achievements;
using Elrizo.Legends.Services.Platform;
using Elrizo.Legends.View.Achievements;
using TMPro;
using Xunit;

namespace Legends.Tests
{
    // The metagame, the build flavour and the platform services are process-wide.
    [Collection("Engine resources")]
    public class Achievements
    {
        // A second variant of the config, for the rules the shipped achievements (one part each, no
        // parameters) don't hold: an achievement in parts, each with its own total, and a parameter.
        // Scope 0 is Slot; notification location 0 is OnCompleted.
        private static readonly Dictionary<string, string> inParts = new Dictionary<string, string>
        {
            ["Balance/Achievements/AchievementsConfig.json"] = @"{
    ""achievements"": [
        { ""id"": ""slayer"", ""totals"": [2, 1], ""scope"": 0, ""notificationLocation"": 0, ""worksInArena"": false,
          ""parameters"": [ { ""id"": ""kills"", ""value"": 3 } ] }
    ]
}",
        };

        // The game's platform manager in the dummy services mode that LEGENDSKR_DEV_SERVICES_MODE selects, beside the
        // metagame; the platform singleton, build flavour and variable are put back after.
        private static void WithDummyPlatform(Dictionary<string, string> files, Action<IAchievementManager, List<string>> use)
        {
            var platformField = typeof(PlatformManager).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static);
            var flavorField = typeof(BuildFlavors).GetField("_config", BindingFlags.NonPublic | BindingFlags.Static);
            var previousPlatform = platformField.GetValue(null);
            var previousFlavor = flavorField.GetValue(null);
            var previousMode = Environment.GetEnvironmentVariable("LEGENDSKR_DEV_SERVICES_MODE");
            var logs = new List<string>();
            UnityEngine.Application.LogCallback log = (text, stack, type) => logs.Add(text);
            Metagame.Run(files, metagame =>
            {
                Environment.SetEnvironmentVariable("LEGENDSKR_DEV_SERVICES_MODE", "dummy");
                platformField.SetValue(null, null);
                flavorField.SetValue(null, null);
                UnityEngine.Application.logMessageReceived += log;
                try
                {
                    // Not started with Init: the dummy cloud save would keep writing to the first save folder it saw.
                    Assert.IsType<DummyAchievements>(PlatformManager.Instance.GetService(ServiceType.ACHIEVEMENTS));
                    use(MetagameManager.instance.Player.AchievementManager, logs);
                }
                finally
                {
                    UnityEngine.Application.logMessageReceived -= log;
                    platformField.SetValue(null, previousPlatform);
                    flavorField.SetValue(null, previousFlavor);
                    Environment.SetEnvironmentVariable("LEGENDSKR_DEV_SERVICES_MODE", previousMode);
                }
            });
        }

        // The shipped achievements: first_victory is notified when completed, after_tutorial is hidden.
        [Fact]
        public void UnlockedAchievementReachesThePlatformOnceAndHiddenOnesStayUnseen()
        {
            WithDummyPlatform(new Dictionary<string, string>(), (achievements, logs) =>
            {
                Assert.True(achievements.IncrementProgress("first_victory", 1));
                Assert.True(achievements.IsCompleted("first_victory"));
                Assert.Contains("UnlockAchievement(first_victory", logs);
                var pending = new List<string>();
                achievements.CheckPendingNotification(AchievementNotificationLocation.OnCompleted, pending);
                Assert.Equal(new[] { "first_victory" }, pending);
                Assert.Equal(new[] { "first_victory" }, achievements.GetUnseen());
                Assert.False(achievements.IncrementProgress("unknown", 1));

                achievements.Notify("first_victory");
                achievements.MarkSeen("first_victory");
                Assert.False(achievements.IncrementProgress("first_victory", 1));
                achievements.MarkComplete("first_victory");
                Assert.True(achievements.IsNotified("first_victory"));
                pending.Clear();
                achievements.CheckPendingNotification(AchievementNotificationLocation.OnCompleted, pending, false);
                Assert.Empty(pending);

                // A completion kept in the slot save is not completed again after loading it.
                MetagameManager.instance.SaveGameManager.Save();
                MetagameManager.instance = null;
                achievements = MetagameManager.instance.Player.AchievementManager;
                Assert.True(achievements.IsNotified("first_victory"));
                Assert.False(achievements.HasUnseen());
                Assert.False(achievements.IncrementProgress("first_victory", 1));

                achievements.IncrementProgress("after_tutorial", 1);
                Assert.True(achievements.IsCompleted("after_tutorial"));
                Assert.False(achievements.HasUnseen());
                achievements.CheckPendingNotification(AchievementNotificationLocation.OnCompleted, pending, false);
                Assert.Empty(pending);
                achievements.CheckPendingNotification(AchievementNotificationLocation.Hidden, pending, false);
                Assert.Equal(new[] { "after_tutorial" }, pending);
            });
        }

        // Loading another slot's achievements replaces the progress of the slot loaded before.
        [Fact]
        public void LoadingAnotherSlotDropsThePreviousSlotsProgress()
        {
            WithDummyPlatform(new Dictionary<string, string>(), (achievements, logs) =>
            {
                Assert.True(achievements.IncrementProgress("first_victory", 1));
                ((AchievementManager)achievements).Load(new AchievementManager.AchievementsSave { states = new List<AchievementState>() });
                Assert.False(achievements.IsCompleted("first_victory"));
                Assert.Equal(0, achievements.GetCurrent("first_victory"));
            });
        }

        [Fact]
        public void AchievementInPartsCountsEachPartToItsTotal()
        {
            WithDummyPlatform(inParts, (achievements, logs) =>
            {
                Assert.Equal(3, achievements.GetDefinition("slayer").GetParameter("kills"));

                // Each part is capped at its own total; a full part takes no more.
                Assert.True(achievements.IncrementProgress("slayer", 0, 5));
                Assert.False(achievements.IncrementProgress("slayer", 0, 1));
                Assert.Equal(2, achievements.GetCurrent("slayer"));
                Assert.False(achievements.IsCompleted("slayer"));
                Assert.DoesNotContain("UnlockAchievement(slayer", logs);

                // An index past the parts counts for the last one.
                Assert.True(achievements.IncrementProgress("slayer", 7, 1));
                Assert.True(achievements.IsCompleted("slayer"));
                Assert.Contains("UnlockAchievement(slayer", logs);
            });
        }

        // The hub's start counts the unlocked heroes into their achievement; the hub's ticker then shows it in the
        // notification manager's toast, with its name, and marks it notified.
        [Fact]
        public void AchievementGrantedAtTheHubsStartIsShownByItsTicker()
        {
            Metagame.Run(metagame =>
            {
                try
                {
                    MapHud.Build<FadeScreen>();
                    var notices = MapHud.Build<AchievementNotificationManager>();
                    MapHud.Build<AchievementNotificationTicker>();
                    foreach (var hero in metagame.Player.HeroRosterManager.Party)
                    {
                        metagame.Player.HeroRosterManager.SetSeenHeroUnlocked(hero);
                    }
                    MapHud.Build<FullMetagameSessionData>();
                    UnityEngine.Engine.RunFrames(3);

                    Assert.True(metagame.Player.AchievementManager.IsNotified("many_heroes_unlocked"));
                    Assert.Contains("Full Roster", notices.GetComponentsInChildren<TextMeshProUGUI>(true).Select(text => text.text));
                }
                finally
                {
                    MapHud.Clear();
                }
            });
        }
    }
}
