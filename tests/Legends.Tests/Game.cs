using System;
using System.Collections.Generic;
using System.IO;
using Elrizo.Legends.Model.Game;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Model.Game.Units.Abilities;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Services.Persistence;
using Elrizo.Localization;
using UnityEngine;
using Xunit;
using Path = System.IO.Path;

namespace Legends.Tests
{
    // The metagame as the game builds it on first use, on the shipped data (src/Resources, copied beside
    // the tests), with a temp save folder; the data singletons are dropped before and after. The home
    // folder is a temp one too, so the mod folder that the loaders read and write is never the user's;
    // it holds a Documents folder and no mod folder, as for a player without mods.
    internal static class Metagame
    {
        public static readonly string Shipped = UnityEngine.Engine.ResourcesRoot;

        public static void Run(Action<MetagameManager> test)
        {
            Run(new Dictionary<string, string>(), test);
        }

        // files: data that a test writes to check a rule the shipped data doesn't hold (a malformed or
        // missing file, an error path, a second variant of a config), laid over a copy of the shipped
        // folder; the caller says which in a comment.
        public static void Run(IDictionary<string, string> files, Action<MetagameManager> test)
        {
            var previousRoot = UnityEngine.Engine.ResourcesRoot;
            var previousData = UnityEngine.Engine.PersistentDataPath;
            var previousHome = Environment.GetEnvironmentVariable("HOME");
            var root = Path.Combine(Path.GetTempPath(), "legends-metagame-" + Guid.NewGuid().ToString("N"));
            var resources = Shipped;
            if (files.Count > 0)
            {
                resources = Path.Combine(root, "Resources");
                foreach (var file in Directory.GetFiles(Shipped, "*", SearchOption.AllDirectories))
                {
                    var copy = Path.Combine(resources, Path.GetRelativePath(Shipped, file));
                    Directory.CreateDirectory(Path.GetDirectoryName(copy));
                    File.Copy(file, copy);
                }
                foreach (var file in files)
                {
                    var path = Path.Combine(resources, file.Key);
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    if (file.Value == null)
                        File.Delete(path);
                    else
                        File.WriteAllText(path, file.Value);
                }
            }
            Directory.CreateDirectory(Path.Combine(root, "Data"));
            Directory.CreateDirectory(Path.Combine(root, "Home", "Documents"));
            Environment.SetEnvironmentVariable("HOME", Path.Combine(root, "Home"));
            UnityEngine.Engine.ResourcesRoot = resources;
            UnityEngine.Engine.PersistentDataPath = Path.Combine(root, "Data");
            Reset();
            try
            {
                Assert.StartsWith(root, ModManager.GetModFolderPath());
                Assert.StartsWith(root, Application.persistentDataPath);
                test(MetagameManager.instance);
            }
            finally
            {
                Reset();
                UnityEngine.Engine.ResourcesRoot = previousRoot;
                UnityEngine.Engine.PersistentDataPath = previousData;
                Environment.SetEnvironmentVariable("HOME", previousHome);
                Directory.Delete(root, true);
            }
        }

        private static void Reset()
        {
            if (Stage.IsInstanceValid)
            {
                Stage.instance.Reset();
                Stage.instance = null;
            }
            MetagameManager.instance = null;
            UnityDefinitionsParser.instance = null;
            AbilitiesDefinitions.instance = null;
            StatsParser.instance = null;
            LocalizationManager.instance = null;
            // The slots and settings are cached in memory apart from the data folder they came from.
            Storage.InvalidateCache();
        }
    }
}
