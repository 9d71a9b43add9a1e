/*
 * Shows a video settings dialog and applies the stored video settings. Start looks up the child
 * controls by path, so ShowVideoSettingsDialog only works after Start has run. Opening fills the
 * controls from the live screen state, and Apply writes the selected values to UserSettings. The
 * static ApplyCurrentSettings then reads those keys back, and it can also be called without the
 * dialog. Resolution options use the text form "W x H @ RHz", which the Get* helpers parse back
 * into numbers. A changed window size reloads the active scene, while a changed monitor is stored
 * in PlayerPrefs and quits the app on desktop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Elrizo.AssetBundles;
using Elrizo.Localization;
using Elrizo.Legends;
using Elrizo.Legends.Services.Persistence;
using Elrizo.Legends.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// ICancelHandler sends a UI cancel event to the same OnClose path as a click on the block panel.
/// </summary>
public class UIVideoSettingsDialog : MonoSingleton<UIVideoSettingsDialog>, ICancelHandler
{
    private Toggle cFullscreen;
    private Toggle cVsync;
    private TMP_Dropdown dMonitor;
    private TMP_Dropdown dResolution;
    private TMP_Dropdown dFps;

    private GameObject content;
    private GameObject blockPanel;
    private CanvasGroup canvasGroup;
    private GameObject currentSelectedGameObject;

    /// <summary>
    /// Remembers the currently selected object so that CloseAndAction can restore it, then moves
    /// focus to the resolution dropdown.
    /// </summary>
    public void ShowVideoSettingsDialog()
    {
        FillOptions();
        content.gameObject.SetActive(true);
        blockPanel.SetActive(true);
        // Alpha is reset so the fade starts from transparent, and the content slides from y=50 to
        // 0 over the same 0.3s.
        canvasGroup.alpha = 0;
        // Fade In
        canvasGroup.DOFade(1, 0.3f);
        var rt = content.GetComponent<RectTransform>();
        rt.anchoredPosition = new Vector2(0, 50);
        rt.DOAnchorPosY(0, 0.3f);

        currentSelectedGameObject = EventSystem.current.currentSelectedGameObject;
        EventSystem.current.SetSelectedGameObject(dResolution.gameObject);
    }

    private void Start()
    {
        var trans = gameObject.transform;
        // Each Find path must exist in this object's hierarchy, or the lookup or GetComponent call
        // throws.
        blockPanel = trans.Find("BlockPanel").gameObject;
        content = trans.Find("Content").gameObject;
        cFullscreen = trans.Find("Content/Settings/Fullscreen/Toggle").GetComponent<Toggle>();
        cVsync = trans.Find("Content/Settings/Vsync/Toggle").GetComponent<Toggle>();
        dResolution = trans.Find("Content/Settings/Resolution/Dropdown").GetComponent<TMP_Dropdown>();
        dMonitor = trans.Find("Content/Settings/Monitor/Dropdown").GetComponent<TMP_Dropdown>();
        dFps = trans.Find("Content/Settings/Fps/Dropdown").GetComponent<TMP_Dropdown>();
        var blockPanelOnClick = GetComponentInChildren<BlockPanelOnClick>(true);
        blockPanelOnClick.onClick = OnClose;

        canvasGroup = GetComponent<CanvasGroup>();
        canvasGroup.alpha = 0;
    }

    /// <summary>
    /// Runs once the close fade has finished, and each SetOnCloseCallback call replaces the
    /// previous callback.
    /// </summary>
    private Action onCloseCallback;

    public void SetOnCloseCallback(Action callback)
    {
        onCloseCallback = callback;
    }

    private static int GetMonitorIndex(string value)
    {
        return int.Parse(value.Split(new[] { '.', 'x' })[0].Trim());
    }

    /// <summary>
    /// Splits on 'x', '@' and 'H'. For example, "1920 x 1080 @ 60Hz" gives ["1920 ", " 1080 ", "
    /// 60", "z"], so the first trimmed piece is 1920.
    /// </summary>
    private static int GetResWidth(string value)
    {
        return int.Parse(value.Split(new[] { 'x', '@', 'H' })[0].Trim());
    }

    private static int GetResHeight(string value)
    {
        // Takes the second piece, so the same example gives 1080.
        return int.Parse(value.Split(new[] { 'x', '@', 'H' })[1].Trim());
    }

    /// <summary>
    /// Takes the third piece, so the example gives 60. Text with no '@' or 'H' has fewer than three
    /// pieces and falls back to 60.
    /// </summary>
    private static int GetResRefresh(string value)
    {
        var s = value.Split(new[] { 'x', '@', 'H' });
        if (s.Length < 3) return 60;
        return int.Parse(s[2].Trim());
    }

    private static int GetFps(string value)
    {
        return int.Parse(value);
    }

    /// <summary>
    /// Parses each supported mode's ToString with the same helpers and returns true only when
    /// width, height and refresh all match exactly.
    /// </summary>
    private static bool HasRes(int w, int h, int r)
    {
        for (var i = 0; i < Screen.resolutions.Length; i++)
        {
            var res = Screen.resolutions[i];
            if (w == GetResWidth(res.ToString()))
                if (h == GetResHeight(res.ToString()))
                    if (r == GetResRefresh(res.ToString()))
                        return true;
        }

        return false;
    }

    /// <summary>
    /// A value of -1 means the key was never stored. The resolution is applied only when all four
    /// keys exist. Windowed sizes are applied without a check, but a fullscreen size must be a
    /// listed mode, so a stored 1920x1080@144 on a display without 144Hz is skipped.
    /// </summary>
    public static void ApplyCurrentSettings()
    {
        // Video Resolution
        var f = UserSettings.Get("fullscreen", -1);
        var w = UserSettings.Get("screenWidth", -1);
        var h = UserSettings.Get("screenHeight", -1);
        var r = UserSettings.Get("screenRefresh", -1);
        if (f > -1 && w > -1 && h > -1 && r > -1)
        {
            if (f == 0 || HasRes(w, h, r))
                Screen.SetResolution(w, h, f == 1, r);
        }

        // FPS
        var fps = UserSettings.Get("fps", -1);
        // Any value other than 30, including the unset value -1, gives 60.
        if (fps == 30)
            Application.targetFrameRate = 30;
        else
            Application.targetFrameRate = 60;

        // Vsync
        var vsync = UserSettings.Get("vsync", -1);
        // Vsync is turned off only when 0 is stored explicitly, so an unset value leaves it on.
        if (vsync == 0)
            QualitySettings.vSyncCount = 0;
        else
            QualitySettings.vSyncCount = 1;

        Debug.Log($"Applied video configuration from settings: {w}x{h}@{r} fullscr:{f} fps:{fps} vsync:{vsync}");
    }

    /// <summary>
    /// Saves the values from the selected dropdown texts. The monitor is not saved here, because
    /// OnMonitorsChanged keeps it in PlayerPrefs.
    /// </summary>
    private void SaveSettings()
    {
        UserSettings.Set("fullscreen", cFullscreen.isOn ? 1 : 0);
        UserSettings.Set("vsync", cVsync.isOn ? 1 : 0);
        UserSettings.Set("screenWidth", GetResWidth(dResolution.options[dResolution.value].text));
        UserSettings.Set("screenHeight", GetResHeight(dResolution.options[dResolution.value].text));
        UserSettings.Set("screenRefresh", GetResRefresh(dResolution.options[dResolution.value].text));
        UserSettings.Set("fps", GetFps(dFps.options[dFps.value].text));
    }

    /// <summary>
    /// The fullscreen toggle is set before FillResolutions because that method picks its option
    /// list from the toggle.
    /// </summary>
    private void FillOptions()
    {
        cFullscreen.isOn = Screen.fullScreen;
        cVsync.isOn = QualitySettings.vSyncCount != 0;
        FillMonitors();
        FillResolutions();
        FillFps();
    }

    private void FillMonitors()
    {
        dMonitor.ClearOptions();
        for (var i = 0; i < Display.displays.Length; i++)
        {
            var display = Display.displays[i];
            dMonitor.options.Add(new TMP_Dropdown.OptionData($"{i} - {display.systemWidth} x {display.systemHeight}"));
        }

        var monitor = PlayerPrefs.GetInt("UnitySelectMonitor", 0);
        dMonitor.SetValueWithoutNotify(monitor);

        dMonitor.RefreshShownValue();
    }

    private void FillResolutions()
    {
        // Produces the text format that GetResWidth, GetResHeight and GetResRefresh parse back.
        Action<int, int, int> addRes = (w, h, r) => { dResolution.options.Add(new TMP_Dropdown.OptionData($"{w} x {h} @ {r}Hz")); };

        dResolution.ClearOptions();

        // In fullscreen, option i matches Screen.resolutions[i], so the index can be used directly
        // as the value. Refresh rates within 1Hz count as a match, for example 59 against 60, and
        // when several modes match, the last one stays selected.
        if (cFullscreen.isOn)
        {
            for (var i = 0; i < Screen.resolutions.Length; i++)
            {
                var res = Screen.resolutions[i];
                var w = res.width;
                var h = res.height;
                var r = res.refreshRate;
                Debug.Log($"   + Screen.resolutions[{i}]: w:{w} h:{h} r:{r}");
                addRes(w, h, r);
                if (Screen.currentResolution.width == w)
                    if (Screen.currentResolution.height == h)
                        if (Mathf.Abs(Screen.currentResolution.refreshRate - r) <= 1)
                        {
                            Debug.Log($"   > MATCHED: Screen.resolutions[{i}]: w:{w} h:{h} r:{r}");
                            dResolution.value = i;
                        }
            }
        }
        else
        {
            // Windowed options pair each fixed height, up to the height of the last
            // Screen.resolutions entry, with 4:3 and 16:9 widths. For h=1080 this gives 1440 and
            // 1920. All options carry the current refresh rate, and opt tracks each option's index
            // for selection.
            var h_resolutions = new List<int> { 600, 720, 768, 800, 900, 1080, 1152, 1440, 1620, 1800, 2160, 2880, 3240, 4320, 5400 };
            var h_max = Screen.resolutions[Screen.resolutions.Length - 1].height;

            var rate = Screen.currentResolution.refreshRate;

            int opt = 0;
            foreach (var h in h_resolutions)
            {
                if (h > h_max) break;
                List<float> aspectRatios = new List<float> { 4f / 3f, 16f / 9f };
                foreach (var ratio in aspectRatios)
                {
                    var w = (int)(h * ratio);
                    addRes(w, h, rate);
                    if (Screen.width == w && Screen.height == h)
                        dResolution.value = opt;

                    opt++;
                }
            }
        }

        dResolution.RefreshShownValue();


        Debug.Log($"Screen.currentResolution: w:{Screen.currentResolution.width} h:{Screen.currentResolution.height} r:{Screen.currentResolution.refreshRate}");
    }

    /// <summary>
    /// Index 0 is "60" and index 1 is "30", which matches ApplyCurrentSettings, where only 30
    /// differs from the default.
    /// </summary>
    private void FillFps()
    {
        dFps.ClearOptions();
        dFps.AddOptions(new List<string> { "60", "30" });

        if (Application.targetFrameRate == 30)
            dFps.value = 1;
        else
            dFps.value = 0;

        dFps.RefreshShownValue();
    }

    /// <summary>
    /// Switching between fullscreen and windowed rebuilds the resolution list, because the two
    /// modes offer different options.
    /// </summary>
    public void OnFullscreenChanged(bool value)
    {
        FillResolutions();
    }

    public void OnResolutionChanged(int value)
    {
    }

    public void OnFpsChanged(int value)
    {
    }

    /// <summary>
    /// Yes is button index 0 and stores the monitor, then quits on desktop. No puts the dropdown
    /// back to the stored value. That change raises this handler again, but the value now equals
    /// the stored one, so no second prompt appears.
    /// </summary>
    public void OnMonitorsChanged(int value)
    {
        if (value != PlayerPrefs.GetInt("UnitySelectMonitor", 0))
        {
            var strMessage = LocalizationManager.instance.LocalizeString("MONITOR_CHANGED_MESSAGE");
            var strYes = LocalizationManager.instance.LocalizeString("BUTTON_YES");
            var strNo = LocalizationManager.instance.LocalizeString("BUTTON_NO");
            MonoSingleton<UISimpleModalDialog>.Instance.ShowSimpleModalDialog(strMessage, new[] { strYes, strNo }, i =>
            {
                if (i == 0)
                {
                    Debug.Log("Monitor changed. Quitting...");
                    PlayerPrefs.SetInt("UnitySelectMonitor", value);
                    if (SystemInfo.deviceType == DeviceType.Desktop) Application.Quit();
                }
                else
                {
                    dMonitor.value = PlayerPrefs.GetInt("UnitySelectMonitor", 0);
                }
            }, new bool[2], 1);
        }
    }

    /// <summary>
    /// The selected size and the stored size are both read before SaveSettings overwrites the
    /// stored keys. If the size changed, the settings are applied without closing and the active
    /// scene is reloaded through AssetBundleManager. Otherwise the dialog applies the settings and
    /// then closes.
    /// </summary>
    public void OnApply()
    {
        //checking to see if resolution changed
        var ww = GetResWidth(dResolution.options[dResolution.value].text);
        var wh = GetResHeight(dResolution.options[dResolution.value].text);
        var cw = UserSettings.Get("screenWidth", -1);
        var ch = UserSettings.Get("screenHeight", -1);
        SaveSettings();
        if (ww != cw || wh != ch)
        {
            IEnumerator a = SaveApplyAndWaitCoroutine(false);
            StartCoroutine(a);
            while (a.MoveNext())
            {
            }

            // if it did, the view will not adjust automatically
            // so reloading the scene as a workaround for this
            Scene currScene = SceneManager.GetActiveScene();
            var currSceneName = SceneDB.GetScene(currScene.name);
            AssetBundleManager.LoadScene("scenes", currSceneName);
        }
        else StartCoroutine(SaveApplyAndWaitCoroutine(true));
    }

    public void OnClose()
    {
        StartCoroutine(CloseAndAction(onCloseCallback));
    }

    public void OnCancel(BaseEventData eventData)
    {
        OnClose();
    }

    /// <summary>
    /// Content is made active by ShowVideoSettingsDialog and hidden only at the end of the close
    /// fade, so this stays true during the fade-out.
    /// </summary>
    public bool IsVisible => content.gameObject.activeSelf;

    /// <summary>
    /// Applies the stored settings, waits for two frame ends, and closes the dialog only when close
    /// is true.
    /// </summary>
    private IEnumerator SaveApplyAndWaitCoroutine(bool close)
    {
        ApplyCurrentSettings();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        if (close) yield return StartCoroutine(CloseAndAction(onCloseCallback));
    }

    /// <summary>
    /// Waits until the end of the frame before selecting the object.
    /// </summary>
    private IEnumerator DelaySelect(GameObject select)
    {
        yield return new WaitForEndOfFrame();
        EventSystem.current.SetSelectedGameObject(select);
    }

    /// <summary>
    /// Fades out and slides back to y=50 over 0.2s, then hides the dialog. Focus goes back to the
    /// earlier selection only when AppleTVFocusModeUtils allows it, and the callback runs after the
    /// dialog is hidden.
    /// </summary>
    private IEnumerator CloseAndAction(Action action = null)
    {
        // Fade Out
        canvasGroup.DOFade(0, 0.2f);
        var rt = content.GetComponent<RectTransform>();
        rt.DOAnchorPosY(50, 0.2f);
        yield return new WaitForSeconds(0.2f);
        content.gameObject.SetActive(false);
        blockPanel.SetActive(false);

        if (AppleTVFocusModeUtils.ShouldRestoreSelection(currentSelectedGameObject))
            StartCoroutine(DelaySelect(currentSelectedGameObject));

        if (action != null)
            action();
    }
}
