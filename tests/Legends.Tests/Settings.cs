using System;
using System.IO;
using Elrizo.Legends.Services.Persistence;
using Elrizo.Localization;
using UnityEngine;
using Xunit;

namespace Legends.Tests
{
    // Settings live in one file under persistentDataPath, behind Storage's static cache; the screen state is global too.
    [Collection("Engine resources")]
    public class Settings
    {
        // Runs the body with persistentDataPath on a fresh temp folder, then puts the folder, the cache and the screen back.
        private static void WithSettingsFolder(Action<string> body)
        {
            var previous = Engine.PersistentDataPath;
            var resolution = Screen.currentResolution;
            var fullScreen = Screen.fullScreen;
            var frameRate = Application.targetFrameRate;
            var vSync = QualitySettings.vSyncCount;
            var folder = Path.Combine(Path.GetTempPath(), "legends-settings-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Engine.PersistentDataPath = folder;
            Storage.InvalidateCache();
            try
            {
                body(Path.Combine(folder, "settings_steam.json"));
            }
            finally
            {
                Engine.PersistentDataPath = previous;
                Storage.InvalidateCache();
                Screen.SetResolution(resolution.width, resolution.height, fullScreen, resolution.refreshRate);
                Application.targetFrameRate = frameRate;
                QualitySettings.vSyncCount = vSync;
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void VideoSettingsAndLanguageSavedAreAppliedAtTheNextStart()
        {
            WithSettingsFolder(file =>
            {
                // The keys UIVideoSettingsDialog.SaveSettings writes, and the language UIOptions stores.
                UserSettings.Set("fullscreen", 0);
                UserSettings.Set("vsync", 0);
                UserSettings.Set("screenWidth", 1440);
                UserSettings.Set("screenHeight", 1080);
                UserSettings.Set("screenRefresh", 60);
                UserSettings.Set("fps", 30);
                UserSettings.Language = LocalizationManager.LanguageCode.DE;
                Assert.True(File.Exists(file));

                Storage.InvalidateCache();
                UIVideoSettingsDialog.ApplyCurrentSettings();
                Assert.Equal(1440, Screen.width);
                Assert.Equal(1080, Screen.height);
                Assert.False(Screen.fullScreen);
                Assert.Equal(30, Application.targetFrameRate);
                Assert.Equal(0, QualitySettings.vSyncCount);
                Assert.Equal(LocalizationManager.LanguageCode.DE, UserSettings.Language);

                // Fullscreen only takes a mode the display lists; 1440 x 1080 is not one of them.
                UserSettings.Set("fullscreen", 1);
                UIVideoSettingsDialog.ApplyCurrentSettings();
                Assert.False(Screen.fullScreen);
                UserSettings.Set("screenWidth", 1280);
                UserSettings.Set("screenHeight", 720);
                UIVideoSettingsDialog.ApplyCurrentSettings();
                Assert.True(Screen.fullScreen);
                Assert.Equal(720, Screen.height);
            });
        }

        [Fact]
        public void MissingOrMalformedSettingsFileGivesTheDefaults()
        {
            WithSettingsFolder(file =>
            {
                var device = LocalizationManager.GetDefaultLanguageForDevice();
                foreach (var text in new[] { null, "{ \"fps\": 30, ", "[30]", "{ \"fps\": 30 } trailing", "{ \"SAVE_LANGUAGE_CODE\": \"Klingon\" }" })
                {
                    if (text != null)
                        File.WriteAllText(file, text);
                    Storage.InvalidateCache();
                    Application.targetFrameRate = 30;
                    QualitySettings.vSyncCount = 0;

                    UIVideoSettingsDialog.ApplyCurrentSettings();
                    Assert.Equal(60, Application.targetFrameRate);
                    Assert.Equal(1, QualitySettings.vSyncCount);
                    Assert.True(UserSettings.SplashScreenFirstWatch);
                    Assert.Equal(device, UserSettings.Language);
                }

                // The next write replaces a file that holds no settings object with one.
                File.WriteAllText(file, "[30]");
                Storage.InvalidateCache();
                UserSettings.SplashScreenFirstWatch = false;
                Storage.InvalidateCache();
                Assert.False(UserSettings.SplashScreenFirstWatch);
                Assert.False(UserSettings.Has("fps"));
            });
        }
    }
}
