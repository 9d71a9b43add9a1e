using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Elrizo.Legends;
using Elrizo.Legends.Builds;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Services.Platform;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Path = System.IO.Path;

namespace Legends.Tests
{
    [Collection("Engine resources")]
    public class Boot
    {
        // The program's start, as `dotnet run --project player` plays it, on the shipped flavour and a
        // temp save folder. The splash scene would come from the "scenes" bundle; here it is an empty
        // scene in the build list, so that the boot's request for it can be seen.
        [Fact]
        public void FirstSceneBootsOnTheShippedFlavourToTheSplashScene()
        {
            var flavor = typeof(BuildFlavors).GetField("_config", BindingFlags.NonPublic | BindingFlags.Static);
            var platform = typeof(PlatformManager).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static);
            var previousFlavor = flavor.GetValue(null);
            var previousPlatform = platform.GetValue(null);
            var previousData = UnityEngine.Engine.PersistentDataPath;
            var data = Path.Combine(Path.GetTempPath(), "legends-boot-" + Guid.NewGuid().ToString("N"));
            flavor.SetValue(null, null);
            platform.SetValue(null, null);
            UnityEngine.Engine.PersistentDataPath = data;
            var splash = SceneDB.GetScene("splashScreen");
            if (!UnityEngine.Engine.Scenes.Exists(s => s.Key == Program.FirstScene))
            {
                UnityEngine.Engine.Scenes.Add(new KeyValuePair<string, Action>(Program.FirstScene, Program.BuildFirstScene));
                UnityEngine.Engine.Scenes.Add(new KeyValuePair<string, Action>(splash, null));
            }
            try
            {
                UnityEngine.Engine.Run(Program.FirstScene, 5, typeof(MetaGameScene).Assembly);

                Assert.Equal("steam", BuildFlavors.config.store);
                Assert.False(BuildFlavors.config.IsDemo());
                Assert.IsType<SteamCloudSave>(PlatformManager.Instance.GetService<IServiceCloudSave>());
                Assert.False(UnityEngine.Engine.IsQuitting);
                Assert.Equal(splash, SceneManager.GetActiveScene().name);
            }
            finally
            {
                flavor.SetValue(null, previousFlavor);
                platform.SetValue(null, previousPlatform);
                UnityEngine.Engine.PersistentDataPath = previousData;
                Directory.Delete(data, true);
            }
        }

        // The metagame that the slots screen starts reads every shipped data file: balance, units,
        // abilities, Lua quests, items, loot, encounters, arena and localization, without an error.
        [Fact]
        public void MetagameLoadsTheShippedDataWithoutAnError()
        {
            var errors = new List<string>();
            Application.LogCallback record = (text, stack, type) =>
            {
                if (type == LogType.Error || type == LogType.Exception) errors.Add(text);
            };
            Application.logMessageReceived += record;
            try
            {
                Metagame.Run(metagame =>
                {
                    Assert.Equal(new[] {"devLoseQuest", "goblins", "merchant", "shrine", "start"},
                        metagame.MapManager.GetAllQuestDefinitionIds().OrderBy(id => id, StringComparer.Ordinal));
                    Assert.Equal(20, metagame.InventoryManager.GetItemDefinition("potion").baseCost);
                    Assert.Equal("Strike", Elrizo.Localization.LocalizationManager.instance.LocalizeString("SKILL_strike_NAME"));
                });
            }
            finally
            {
                Application.logMessageReceived -= record;
            }
            Assert.Empty(errors);
        }

        // A player who never made a mod folder (Metagame.Run's home has none): the unit definitions
        // that the metagame loaded wrote the heroes' template into a new RLHeroes folder, and the
        // splash's mod start finds no properties.
        [Fact]
        public void PlayerWithoutModFolderStartsAndGetsTheHeroesTemplate()
        {
            Metagame.Run(metagame =>
            {
                ModManager.OnGameStart();
                Assert.False(ModManager.isDebugMode);

                Assert.Equal("gerald1", UnityDefinitionsParser.instance.DefinitionsByUnique["Gerald"].id);
                var template = Path.Combine(ModManager.GetModFolderPath(), "RLHeroes", "heroes_definitions.txt");
                Assert.Contains("UniqueId", File.ReadAllText(template));
            });
        }
    }
}
