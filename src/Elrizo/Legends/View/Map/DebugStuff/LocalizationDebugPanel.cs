/*
 * Adds a "LOCA" tab to the debug panel and watches the keyboard for language shortcuts. Start
 * builds the tab once: an optional language picker, buttons that flip static debug flags on
 * LocalizationManager and LocalizationComponent, and buttons that add or remove translucent
 * overlays showing each text's rect. Update runs only while
 * CheatDebugController.DEBUG_PANEL_ENABLED is set. On every such frame it calls ShowLocaBounds,
 * which draws overlays only after "Show Bounds" has set debugShowBounds. Language changes either
 * reload the active scene or broadcast "RefreshLocalization" so that live components re-read their
 * text.
 */
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Services.Persistence;
using Elrizo.Legends.Utils;
using Elrizo.Localization;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static Elrizo.Localization.LocalizationManager;

namespace Elrizo.Legends.View.Map.DebugStuff
{
    public class LocalizationDebugPanel : MonoBehaviour
    {
        /// <summary>
        /// Name given to every generated overlay object. ShowLocaBounds checks for it to skip text
        /// it already marked, and "Clear Bounds" looks it up to find overlays to destroy.
        /// </summary>
        private const string BoundsGOName = "LOCA-BOUNDS-GENERATED";

        public bool showLanguageChange = true;

        /// <summary>
        /// Set by "Show Bounds" and cleared by "Clear Bounds". While it is true, ShowLocaBounds
        /// runs every frame, so text that appears later also gets an overlay.
        /// </summary>
        private bool debugShowBounds = false;

        // Start is called before the first frame update
        void Start()
        {
            var panel = DebugPanelController.GetDebugPanel();
            // Without a debug panel no tab is built, but Update still handles the Shift shortcuts.
            if (panel == null) return;

            // Setup
            var localizationTab = panel.AddTab("LOCA", false);
            if (showLanguageChange)
                localizationTab.AddToggableCustomView("LANG", () => {
                    var container = DebugPanelHelper.Container();
                    container.title.text = "LANG";
                    var dropDown = DebugPanelHelper.Dropdown();
                    container.AddItem(dropDown);
                    // The dropdown options are the enum names in declaration order, so a dropdown
                    // index maps straight back into this array.
                    var languages = Enum.GetNames(typeof(LanguageCode));
                    dropDown.dropdown.options = languages.ToList();
                    dropDown.title.text = "languages";
                    LanguageCode currLangCode = LocalizationManager.instance.currLanguageCode;
                    int index = Array.IndexOf(languages, currLangCode.ToString());
                    dropDown.dropdown.SelectItem(index);

                    var reloadButton = DebugPanelHelper.Button("CHANGE");
                    reloadButton.title.text = "";
                    container.AddItem(reloadButton);
                    reloadButton.button.onClick.AddListener(() => {
                        LanguageCode lang = LanguageCode.EN;
                        // The option strings came from Enum.GetNames, so the selected text parses
                        // back to the same enum value.
                        var value = Enum.TryParse(languages[dropDown.dropdown.value], out lang);
                        LocalizationManager.instance.Load(lang);
                        // CHANGE applies the language by reloading the active scene through the
                        // asset bundle manager, after clearing the static
                        // MetagameManager.instance. DYNAMIC CHANGE below keeps the scene and only
                        // broadcasts a refresh.
                        MetagameManager.instance = null;
                        AssetBundles.AssetBundleManager.LoadScene("scenes", SceneManager.GetActiveScene().name, false);
                    });

                    var refreshButton = DebugPanelHelper.Button("DYNAMIC\nCHANGE");
                    refreshButton.title.text = "";
                    container.AddItem(refreshButton);
                    refreshButton.button.onClick.AddListener(() => {
                        LanguageCode lang = LanguageCode.EN;
                        var value = Enum.TryParse(languages[dropDown.dropdown.value], out lang);
                        LocalizationManager.instance.Load(lang);
                        // Components that handle "RefreshLocalization" re-read their text in the
                        // newly loaded language without a scene reload.
                        Util.MegaBroadcastMessage("RefreshLocalization");
                    });

                    return container.gameObject;
                });
            // Customize
            localizationTab.genericPanel.AddButton(
                $"FULL\nDEBUG\n{LocalizationManager.DEBUG_FULL}",
                (DebugPanelButton button) =>
                {
                    // Each of these buttons flips a static flag, reachable unqualified through the
                    // using static, and rewrites its own label. A label shows the flag's value as
                    // it was when Start ran, until the button is clicked.
                    DEBUG_FULL = !DEBUG_FULL;
                    button.Text.text = $"FULL\nDEBUG\n{DEBUG_FULL}";
                });
            localizationTab.genericPanel.AddButton(
                $"HIGHLIGHT\nMISSING\n{LocalizationManager.DEBUG_HIGHLIGHT_MISSING}",
                (DebugPanelButton button) =>
                {
                    DEBUG_HIGHLIGHT_MISSING = !DEBUG_HIGHLIGHT_MISSING;
                    button.Text.text = $"HIGHLIGHT\nMISSING\n{DEBUG_HIGHLIGHT_MISSING}";
                });
            localizationTab.genericPanel.AddButton(
                $"REAL\nLOCA\nDEBUG{LocalizationComponent.DEBUG}",
                (DebugPanelButton button) =>
                {
                    LocalizationComponent.DEBUG = !LocalizationComponent.DEBUG;
                    button.Text.text = $"REAL\nLOCA\nDEBUG{LocalizationComponent.DEBUG}";
                });
            localizationTab.genericPanel.AddButton(
                $"AUTO\n{LocalizationManager.USE_AUTO_LOCALIZATION}",
                (DebugPanelButton button) =>
                {
                    USE_AUTO_LOCALIZATION = !USE_AUTO_LOCALIZATION;
                    button.Text.text = $"AUTO\n{USE_AUTO_LOCALIZATION}";
                });
            localizationTab.genericPanel.AddButton(
                $"SKILL\nDEBUG\n{LocalizationManager.DEBUG_SKILL_TOOLTIP_SHOW_PARTS}",
                (DebugPanelButton button) =>
                {
                    DEBUG_SKILL_TOOLTIP_SHOW_PARTS = !DEBUG_SKILL_TOOLTIP_SHOW_PARTS;
                    button.Text.text = $"SKILL\nDEBUG\n{DEBUG_SKILL_TOOLTIP_SHOW_PARTS}";
                });
            localizationTab.genericPanel.AddButton(
                $"Show\nBounds",
                (DebugPanelButton button) =>
                {
                    // Only raises the flag; the overlays are created by ShowLocaBounds on the
                    // following Update frames.
                    this.debugShowBounds = true;
                });
            localizationTab.genericPanel.AddButton(
                $"Clear\nBounds",
                (DebugPanelButton button) =>
                {
                    // Walks every TextMeshProUGUI returned by FindObjectsOfType and destroys the
                    // direct child named BoundsGOName that Find returns.
                    foreach (var textMesh in GameObject.FindObjectsOfType<TextMeshProUGUI>())
                    {
                        var boundsGO = textMesh.rectTransform.Find(BoundsGOName);
                        if (boundsGO != null)
                            GameObject.Destroy(boundsGO.gameObject);
                    }
                    // Lowering the flag stops ShowLocaBounds from adding overlays again on the
                    // next frame.
                    this.debugShowBounds = false;
                });
            localizationTab.genericPanel.AddButton(
                $"Clear\nSaved\nLanguage",
                (DebugPanelButton button) =>
                {
                    UserSettings.DebugClearLanguage();
                });
        }

        /// <summary>
        /// Gives each TextMeshProUGUI without an overlay child a half-transparent white Image that
        /// covers its rect. Text with a non-zero margin also gets a red copy inset by that margin.
        /// </summary>
        private void ShowLocaBounds()
        {
            if (!debugShowBounds) return;

            foreach (var textMesh in GameObject.FindObjectsOfType<TextMeshProUGUI>())
            {
                // This check makes the per-frame call idempotent: text that already carries an
                // overlay is skipped.
                if (textMesh.rectTransform.Find(BoundsGOName) != null)
                    continue;

                var marginGO = new GameObject(BoundsGOName);
                var img = marginGO.AddComponent<Image>();
                var rt = img.rectTransform;
                rt.transform.SetParent(textMesh.rectTransform);
                // With anchors at 0..1 and a zero sizeDelta, the image stretches to exactly the
                // parent's rect.
                rt.anchorMin = new Vector2(0f, 0f);
                rt.anchorMax = new Vector2(1f, 1f);
                rt.pivot = new Vector2(.5f, .5f);
                rt.sizeDelta = Vector2.zero;
                rt.localPosition = Vector3.zero;
                // SetParent keeps the world transform by default, so the local scale, rotation and
                // position are reset to sit flush in the text's space.
                rt.localScale = Vector3.one;
                rt.localRotation = Quaternion.identity;
                rt.anchoredPosition = Vector2.zero;
                img.color = Colors.WithA(Color.white, .5f);

                // check we have a margin
                if (textMesh.margin.magnitude > 0)
                {
                    // draw bounds from the margin instead
                    var inner = GameObject.Instantiate(rt.gameObject, textMesh.rectTransform);
                    // Instantiate appends "(Clone)" to the name. Renaming the copy lets the
                    // existence check and "Clear Bounds" recognise it.
                    inner.name = BoundsGOName;
                    var irt = inner.GetComponent<RectTransform>();
                    // TMP margins are ordered left, top, right, bottom, and each component is
                    // passed to the matching edge setter.
                    irt.SetLeft(textMesh.margin[0]);
                    irt.SetTop(textMesh.margin[1]);
                    irt.SetRight(textMesh.margin[2]);
                    irt.SetBottom(textMesh.margin[3]);
                    inner.GetComponent<Image>().color = Colors.WithA(Color.red, .3f);
                }
            }
        }

        /// <summary>
        /// Cycles through every available language, refreshes the text and saves one screenshot per
        /// language. The files are named from the scene name, the Unix time in seconds and the
        /// language code.
        /// </summary>
        public IEnumerator LocalizedSCreenshotsCoroutine()
        {
            yield return null;
            var filename = $"LocalizedScreenshot-{SceneManager.GetActiveScene().name}-{Util.UnixEpochNowSeconds()}";
            // ToList makes a copy, so reordering here leaves the manager's own collection
            // untouched.
            var languages = LocalizationManager.instance.availableLanguages.ToList();
            // Moves AR to the end. For example, [EN, AR, FR] becomes [EN, FR, AR]. If AR is not
            // available, Remove does nothing and Add still appends it.
            languages.Remove(LanguageCode.AR);
            languages.Add(LanguageCode.AR);
            foreach (var lang in languages)
            {
                LocalizationManager.instance.Load(lang);
                Util.MegaBroadcastMessage("RefreshLocalization");
                // Three frames pass between the refresh broadcast and the capture, giving
                // refreshed components frames to update.
                yield return null;
                yield return null;
                yield return null;
                Debug.Log($"Taking screenshot for lang: {lang}");

                // Taking Screenshot
                ScreenshotHelper.TakeScreenshot($"{filename}-{lang}");
                yield return null;
                yield return null;
            }
            yield return null;
            Debug.Log($"DONE");
        }

        public void Update()
        {
            // Every shortcut and the overlay drawing are gated on this cheat flag.
            if (CheatDebugController.DEBUG_PANEL_ENABLED)
            {
                ShowLocaBounds();

                // GetKeyUp fires only on the frame a key is released, and Shift must still be held
                // on that frame.
                bool shiftPressed = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);

                int dir = 0;
                if (Input.GetKeyUp(KeyCode.M) && shiftPressed)
                {
                    dir = 1;
                }
                // If M and N are released on the same frame, N wins because it is checked second.
                if (Input.GetKeyUp(KeyCode.N) && shiftPressed)
                {
                    dir = -1;
                }

                if (dir != 0)
                {
                    var languages = Enum.GetNames(typeof(LanguageCode));
                    LanguageCode currLangCode = LocalizationManager.instance.currLanguageCode;
                    // Steps through all enum names, not only the available languages, and wraps at
                    // both ends. With 3 names and the current language at index 2, dir +1 gives 3,
                    // which wraps to 0. At index 0, dir -1 gives -1, which wraps to 2.
                    int index = Array.IndexOf(languages, currLangCode.ToString()) + dir;

                    int count = languages.Length;
                    if (index >= count)
                        index = 0;
                    if (index < 0)
                        index = count - 1;

                    string chosenLang = languages[index];
                    currLangCode = (LanguageCode)Enum.Parse(typeof(LanguageCode), chosenLang);
                    LocalizationManager.instance.Load(currLangCode);
                    Util.MegaBroadcastMessage("RefreshLocalization");
                    Debug.Log($"Localization: {currLangCode} - Debug:{LocalizationComponent.DEBUG}");
                }

                if (Input.GetKeyUp(KeyCode.B) && shiftPressed)
                {
                    // Shift+B toggles the component debug flag and broadcasts a refresh so visible
                    // text redraws in the new mode.
                    LocalizationComponent.DEBUG = !LocalizationComponent.DEBUG;
                    Util.MegaBroadcastMessage("RefreshLocalization");
                    Debug.Log($"Localization-Debug:{LocalizationComponent.DEBUG}");
                }
            }
        }
    }
}
