/*
 * Checks that settings written through UserSettings land in a JSON file under the persistent data
 * path, survive a dropped cache as they would a restart, and drive the screen, frame rate, vsync
 * and language. WithSettingsFolder gives each test an empty folder and restores every global it
 * touches afterwards, so the tests can run one after another in the shared collection. The tests
 * simulate a new start by calling Storage.InvalidateCache before reading, so the values must come
 * back from disk rather than from memory. The language test builds the options window and confirm
 * dialog by hand, then clicks through them as a player would.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Elrizo.Legends.Services.Persistence;
using Elrizo.Legends.View.Screens.Transition;
using Elrizo.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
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
            // The screen, frame rate and vsync are captured before the body runs, because the body
            // changes them and the finally block has to put them back.
            var previous = Engine.PersistentDataPath;
            var resolution = Screen.currentResolution;
            var fullScreen = Screen.fullScreen;
            var frameRate = Application.targetFrameRate;
            var vSync = QualitySettings.vSyncCount;
            // The "N" format gives 32 hex digits with no dashes, so every call gets its own
            // folder, and no leftover file from an earlier run can be read as settings.
            var folder = Path.Combine(Path.GetTempPath(), "legends-settings-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Engine.PersistentDataPath = folder;
            // Without this, values cached from the previous folder would be served instead of
            // reading the empty one.
            Storage.InvalidateCache();
            try
            {
                // The body gets the full path of the file it expects the settings to be written
                // to, so it can check for the file or overwrite it.
                body(Path.Combine(folder, "settings_steam.json"));
            }
            finally
            {
                // The path is restored before the cache is dropped, so the next read goes to the
                // original folder and not to the one about to be deleted.
                Engine.PersistentDataPath = previous;
                Storage.InvalidateCache();
                Screen.SetResolution(resolution.width, resolution.height, fullScreen, resolution.refreshRate);
                Application.targetFrameRate = frameRate;
                QualitySettings.vSyncCount = vSync;
                // The recursive delete also removes the settings file. It runs last, after every
                // global has been restored.
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void VideoSettingsAndLanguageSavedAreAppliedAtTheNextStart()
        {
            WithSettingsFolder(file =>
            {
                // The keys UIVideoSettingsDialog.SaveSettings writes.
                UserSettings.Set("fullscreen", 0);
                UserSettings.Set("vsync", 0);
                UserSettings.Set("screenWidth", 1440);
                UserSettings.Set("screenHeight", 1080);
                UserSettings.Set("screenRefresh", 60);
                UserSettings.Set("fps", 30);
                // The file exists right after a Set, with no separate save call, so each Set
                // writes through to disk.
                Assert.True(File.Exists(file));

                // With the cache dropped, ApplyCurrentSettings has to read the six keys back from
                // the file, as a new start would.
                Storage.InvalidateCache();
                UIVideoSettingsDialog.ApplyCurrentSettings();
                Assert.Equal(1440, Screen.width);
                Assert.Equal(1080, Screen.height);
                Assert.False(Screen.fullScreen);
                Assert.Equal(30, Application.targetFrameRate);
                Assert.Equal(0, QualitySettings.vSyncCount);

                // Fullscreen only takes a mode the display lists; 1440 x 1080 is not one of them.
                UserSettings.Set("fullscreen", 1);
                // The resolution stays 1440 x 1080, so the stored fullscreen flag is not honoured
                // and the window stays windowed.
                UIVideoSettingsDialog.ApplyCurrentSettings();
                Assert.False(Screen.fullScreen);
                UserSettings.Set("screenWidth", 1280);
                UserSettings.Set("screenHeight", 720);
                // At 1280 x 720, a mode the display lists, the same fullscreen flag takes effect
                // and the height follows the stored value.
                UIVideoSettingsDialog.ApplyCurrentSettings();
                Assert.True(Screen.fullScreen);
                Assert.Equal(720, Screen.height);
            });
        }

        // The options window as a scene holds it, with its language list and the scene's confirm dialog:
        // the language picked there and confirmed is the one that the next start loads.
        [Fact]
        public void LanguageChosenInTheOptionsIsTheOneTheNextStartLoads()
        {
            // This static is saved here and restored in the finally block so later tests see its
            // old value.
            var usingPackedAssets = MetaGameScene.usingPackedAssets;
            // Everything is parented under this root, so the one DestroyImmediate in the finally
            // block removes the whole built scene.
            var root = new GameObject("Scene");
            Metagame.Run(metagame =>
            {
                try
                {
                    // Adds a named child under the parent, keeping local coordinates, and returns
                    // the component it attaches.
                    T Child<T>(GameObject parent, string name) where T : Component
                    {
                        var go = new GameObject(name);
                        go.transform.SetParent(parent.transform, false);
                        return go.AddComponent<T>();
                    }

                    Child<EventSystem>(root, "EventSystem");
                    // The dialog's fields are filled as a scene would fill them. The buttons it
                    // shows go under buttonsNode, where the test later clicks the first one.
                    var dialog = Child<UISimpleModalDialog>(root, "Dialog");
                    dialog.content = dialog.transform;
                    dialog.buttonsNode = Child<RectTransform>(dialog.gameObject, "Buttons");
                    dialog.buttonTemplate = Child<Button>(dialog.gameObject, "Template");
                    Child<TextMeshProUGUI>(dialog.buttonTemplate.gameObject, "Text");
                    dialog.buttonCancel = Child<Button>(dialog.gameObject, "Cancel");
                    dialog.blockPanel = Child<BlockPanelOnClick>(dialog.gameObject, "Block").gameObject;
                    dialog.description = Child<TextMeshProUGUI>(dialog.gameObject, "Description");

                    var window = new GameObject("Options");
                    window.transform.SetParent(root.transform, false);
                    // The window stays inactive while its fields are set, so Unity defers the
                    // Awake of components added to it until SetActive(true), when every reference
                    // is in place.
                    window.SetActive(false);
                    var options = window.AddComponent<UIOptions>();
                    options.content = Child<RectTransform>(window, "Content").gameObject;
                    options.container = Child<RectTransform>(window, "Container").gameObject;
                    var onOff = Child<RectTransform>(options.container, "ButtonsOnOff").gameObject;
                    options.localizationButton = Child<Button>(onOff, "Language");
                    options.videoSettingsButton = Child<Button>(window, "Video");
                    options.exitToDesktopButton = Child<Button>(window, "Exit");
                    options.gamepadHelpButton = Child<Button>(window, "GamepadHelp");
                    options.resumeButton = Child<Button>(window, "Resume");
                    options.leaveButton = Child<Button>(window, "Leave");
                    Child<TextMeshProUGUI>(options.leaveButton.gameObject, "Text");
                    options.forfeitButton = Child<Button>(window, "Forfeit");
                    Child<TextMeshProUGUI>(options.forfeitButton.gameObject, "Text");
                    options.gameCenter = new GameObject("GameCenter");
                    options.gameCenter.transform.SetParent(window.transform, false);
                    options.sfxSlider = Child<Slider>(window, "SfxVolume");
                    options.musicSlider = Child<Slider>(window, "MusicVolume");
                    var languages = Child<UILocalizationLanguages>(window, "Languages");
                    options.localizationPanel = languages.gameObject;
                    languages.container = Child<RectTransform>(languages.gameObject, "List");
                    languages.langButtonTemplate = Child<Button>(languages.container.gameObject, "Template");
                    // Each language button clones this template, and its name text carries a
                    // LocalizationComponent whose font asset needs a config and an overrides list.
                    var name = Child<TextMeshProUGUI>(languages.langButtonTemplate.gameObject, "Name").gameObject.AddComponent<LocalizationComponent>();
                    name.localizationFontAsset = ScriptableObject.CreateInstance<LocalizationFontAsset>();
                    name.localizationFontAsset.localizationFontConfig = new LocalizationFontConfig { font = ScriptableObject.CreateInstance<TMP_FontAsset>(), fontMaterialPreset = new Material((Shader)null) };
                    name.localizationFontAsset.overrides = new List<LocalizationFontConfigOverride>();
                    window.SetActive(true);
                    // The frames let the window and the language list build their buttons before
                    // the test clicks them.
                    UnityEngine.Engine.RunFrames(2);

                    // The list's buttons follow availableLanguages, after the hidden template.
                    var spanish = LocalizationManager.instance.availableLanguages.IndexOf(LocalizationManager.LanguageCode.ES);
                    // Child 0 is the template, so the offset is one: if ES were third in
                    // availableLanguages (index 2), its button would be child 3.
                    languages.container.GetChild(spanish + 1).GetComponent<Button>().onClick.Invoke();
                    // The first button under buttonsNode is clicked as the confirm; the language
                    // is asserted only after it and two more frames.
                    dialog.buttonsNode.GetChild(0).GetComponent<Button>().onClick.Invoke();
                    UnityEngine.Engine.RunFrames(2);
                    Assert.Equal(LocalizationManager.LanguageCode.ES, LocalizationManager.instance.currLanguageCode);

                    // The next start: a new process builds the texts again from the settings.
                    Storage.InvalidateCache();
                    // Clearing the instance makes the next read of LocalizationManager.instance
                    // build a fresh manager from the stored settings, as a new process would.
                    LocalizationManager.instance = null;
                    Assert.Equal(LocalizationManager.LanguageCode.ES, LocalizationManager.instance.currLanguageCode);
                    // A Spanish text proves the strings were loaded for the language, not only the
                    // code.
                    Assert.Equal("Golpe", LocalizationManager.instance.LocalizeString("SKILL_strike_NAME"));
                }
                finally
                {
                    // The transition statics are cleared so the scene this test queued does not
                    // carry into other tests in the collection.
                    UnityEngine.Object.DestroyImmediate(root);
                    TransitionSceneComponent.nextScene = null;
                    TransitionSceneComponent.bundleId = null;
                    MetaGameScene.usingPackedAssets = usingPackedAssets;
                }
            });
        }

        [Fact]
        public void MissingOrMalformedSettingsFileGivesTheDefaults()
        {
            WithSettingsFolder(file =>
            {
                // The device default is read once and is the language expected for every bad file.
                var device = LocalizationManager.GetDefaultLanguageForDevice();
                // The order matters: null comes first, while the fresh folder has no file yet. The
                // other four cover a cut-off object, an array, text after a valid object, and an
                // unknown language value.
                foreach (var text in new[] { null, "{ \"fps\": 30, ", "[30]", "{ \"fps\": 30 } trailing", "{ \"SAVE_LANGUAGE_CODE\": \"Klingon\" }" })
                {
                    if (text != null)
                        File.WriteAllText(file, text);
                    Storage.InvalidateCache();
                    // Non-default values are set first, so the asserted 60 and 1 show that
                    // ApplyCurrentSettings wrote the defaults and did not just leave the values
                    // alone.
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
                // A write over an array file replaces it with an object holding only the new key.
                UserSettings.SplashScreenFirstWatch = false;
                Storage.InvalidateCache();
                Assert.False(UserSettings.SplashScreenFirstWatch);
                // After the reload, fps is absent, so the 30 in the array was not taken as a
                // setting.
                Assert.False(UserSettings.Has("fps"));
            });
        }
    }
}
