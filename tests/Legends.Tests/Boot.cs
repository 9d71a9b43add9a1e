using System;
using System.Collections.Generic;
using System.IO;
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

        // A player who never made a mod folder (Metagame.Run's home has none): the unit definitions
        // that the metagame loaded wrote the heroes' template into a new RLHeroes folder, and the
        // splash's mod start finds no properties.
        [Fact]
        public void PlayerWithoutModFolderStartsAndGetsTheHeroesTemplate()
        {
            Metagame.Run(new Dictionary<string, string>
            {
                {"Balance/UnitsDefinitions/units.txt", @"""Units"" { ""hero"" { ""UniqueId"" ""Hero"" ""Name"" ""Hero"" } }"},
            }, metagame =>
            {
                ModManager.OnGameStart();
                Assert.False(ModManager.isDebugMode);

                Assert.Equal("hero", UnityDefinitionsParser.instance.DefinitionsByUnique["Hero"].id);
                var template = Path.Combine(ModManager.GetModFolderPath(), "RLHeroes", "heroes_definitions.txt");
                Assert.Contains("UniqueId", File.ReadAllText(template));
            });
        }
    }
}
