using System;
using System.Collections.Generic;

namespace Elrizo.Legends
{
    /// <summary>
    /// The game names its scenes by key ("map", "fight", ...) and loads them by the name this
    /// table gives, so a scene file can be renamed in one place. A scene's own name (the active
    /// scene's, to reload it) comes back as itself; an unknown key is an error in the caller and
    /// throws.
    /// </summary>
    public static class SceneDB
    {
        private static readonly Dictionary<string, string> scenes = new Dictionary<string, string>
        {
            { "splashScreen", "KRLegendsSplashScreen" },
            { "mainScreen", "KRLegendsMainScreen" },
            { "transition", "KRLegendsTransition" },
            { "atlasGame", "KRLegendsAtlasGame" },
            { "fullMetagame", "KRLegendsFullMetagame" },
            { "adventureMetagame", "KRLegendsAdventureMetagame" },
            { "map", "KRLegendsMap" },
            { "fight", "KRLegendsFight" },
            { "victory", "KRLegendsVictory" },
            { "victoryArena", "KRLegendsVictoryArena" },
            { "defeat", "KRLegendsDefeat" },
            { "questAssigners", "KRLegendsQuestAssigners" },
            { "characters", "KRLegendsCharacters" },
            { "savegameExplorer", "KRLegendsSavegameExplorer" },
            { "projectileTestScene", "ProjectileTestScene" },
        };

        public static string GetScene(string key)
        {
            string scene;
            if (key != null && scenes.ContainsValue(key))
            {
                return key;
            }
            if (key == null || !scenes.TryGetValue(key, out scene))
            {
                throw new ArgumentException("SceneDB: no scene for key '" + key + "'");
            }
            return scene;
        }
    }
}
