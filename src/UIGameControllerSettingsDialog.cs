/*
 * Shows a modal dialog for tuning pointer and joystick sensitivity, backed by a
 * GameControllerBaseInput found in the scene. ShowGameControllerSettingsDialog loads slider ranges
 * and values from that input, builds a table of help lines per page and context, shows the first
 * page and fades the dialog in. Slider edits flow back into the input live through OnValueChanged,
 * while SaveSettings persists them only from OnSave and OnReset; the disableOnValueChanged flag
 * keeps slider writes made in code from echoing back. Closing fades out, restores the earlier
 * selection when allowed, then runs the callback stored by SetOnCloseCallback.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Elrizo.Legends.Model.Metagame.Adventures;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.TV;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// As an ICancelHandler, a cancel press while this object is selected closes the dialog the same
/// way as the block panel click.
/// </summary>
public class UIGameControllerSettingsDialog : MonoBehaviour, ICancelHandler
{
    public Slider sMouseSpeed = default;
    public Slider sMousePower = default;
    public Slider sJoystickSpeed = default;
    public Slider sJoystickPower = default;
    public Slider sJoystickDeadZone = default;
    public GameObject content = default;
    public GameObject blockPanel = default;
    public GameObject pages = default;
    public GameObject firstSelected = default;
    public GameObject prevPageButton = default;
    public GameObject nextPageButton = default;
    /// <summary>
    /// Joined with the page name to form a helpMappings key such as "Generic-fight"; when no entry
    /// has that key, the page's "-global" entry is used instead.
    /// </summary>
    public string context = default;

    /// <summary>
    /// Starts true so that any slider event arriving before LoadSettings has filled the sliders is
    /// ignored rather than applied.
    /// </summary>
    private bool disableOnValueChanged = true;
    private CanvasGroup canvasGroup = default;
    private GameObject currentSelectedGameObject = default;
    private GameControllerBaseInput gcInput = default;
    /// <summary>
    /// Keys are "&lt;page&gt;-&lt;context&gt;"; each entry pairs a child object name found under
    /// both Help/HelpLines and Help/HelpTexts with the localization key for that help text.
    /// </summary>
    private Dictionary<string, List<string[]>> helpMappings = default;
    /// <summary>
    /// Ordered page names; currentPageIdx indexes into this list, and the name also selects the
    /// matching child of pages.
    /// </summary>
    private List<string> validPages = default;
    private int currentPageIdx = 0;
    private System.Action onCloseCallback = default;

    void Start()
    {
    }

    public void ShowGameControllerSettingsDialog()
    {
        // An active block panel means the dialog is already open; returning here avoids reloading
        // and overwriting the remembered selection with one of the dialog's own buttons.
        if (blockPanel.activeInHierarchy)
        {
            return;
        }

        // The true argument lets the search include inactive objects; every later method relies on
        // gcInput having been found here.
        gcInput = FindObjectOfType<GameControllerBaseInput>(true);

        canvasGroup = GetComponent<CanvasGroup>();

        // connect BlockPanelOnClick
        GetComponentInChildren<BlockPanelOnClick>(true).onClick = OnClose;

        // Remember currently selected
        currentSelectedGameObject = EventSystem.current.currentSelectedGameObject;

        // LoadSettings must run before ShowPage, because ShowPage reads validPages and
        // helpMappings, which LoadSettings builds.
        LoadSettings();
        ShowPage(0);
        Open();
    }

    public void SetOnCloseCallback(System.Action callback)
    {
        onCloseCallback = callback;
    }

    void LoadSettings()
    {
        // Refreshes gcInput's own values before they are copied into the sliders below.
        gcInput.LoadSettings();

        // load the ranges
        disableOnValueChanged = true;
        // Ranges are set before values because a Unity Slider clamps its value into [minValue,
        // maxValue]; the flag set just above keeps any clamping events from writing back into
        // gcInput.
        sMouseSpeed.minValue = gcInput.GetMinSetting(GameControllerBaseInput.MOUSE_SPEED);
        sMousePower.minValue = gcInput.GetMinSetting(GameControllerBaseInput.MOUSE_POWER);
        sJoystickSpeed.minValue = gcInput.GetMinSetting(GameControllerBaseInput.JOY_SPEED);
        sJoystickPower.minValue = gcInput.GetMinSetting(GameControllerBaseInput.JOY_POWER);
        sJoystickDeadZone.minValue = gcInput.GetMinSetting(GameControllerBaseInput.JOY_DEAD);

        sMouseSpeed.maxValue = gcInput.GetMaxSetting(GameControllerBaseInput.MOUSE_SPEED);
        sMousePower.maxValue = gcInput.GetMaxSetting(GameControllerBaseInput.MOUSE_POWER);
        sJoystickSpeed.maxValue = gcInput.GetMaxSetting(GameControllerBaseInput.JOY_SPEED);
        sJoystickPower.maxValue = gcInput.GetMaxSetting(GameControllerBaseInput.JOY_POWER);
        sJoystickDeadZone.maxValue = gcInput.GetMaxSetting(GameControllerBaseInput.JOY_DEAD);

        // load the values
        sMouseSpeed.value = gcInput.MouseSpeed;
        sMousePower.value = gcInput.MousePower;
        sJoystickSpeed.value = gcInput.JoystickSpeed;
        sJoystickPower.value = gcInput.JoystickPower;
        sJoystickDeadZone.value = gcInput.JoystickDeadZone;
        // From here on, user slider moves reach ApplySettings.
        disableOnValueChanged = false;

        // prepare extra data structures
        helpMappings = new Dictionary<string, List<string[]>>()
        {
            // this will be shown for all devices
            { "Generic-global", new List<string[]>()
            {
                { new string[] { "A", "LABEL_GAME_CONTROLLER_HELP_SELECT" } },
                { new string[] { "B", "LABEL_GAME_CONTROLLER_HELP_CANCEL" } },
                { new string[] { "LT", "LABEL_GAME_CONTROLLER_HELP_MOVE" } },
            } },
            { "Generic-map", new List<string[]>()
            {
                { new string[] { "A", "LABEL_GAME_CONTROLLER_HELP_SELECT" } },
                { new string[] { "B", "LABEL_GAME_CONTROLLER_HELP_CANCEL" } },
                { new string[] { "LT", "LABEL_GAME_CONTROLLER_HELP_MOVE" } },
                { new string[] { "Y", "LABEL_GAME_CONTROLLER_HELP_TOGGLE_POINTER" } },
                { new string[] { "RT", "LABEL_GAME_CONTROLLER_HELP_ZOOM" } },
            } },
            { "Generic-fight", new List<string[]>()
            {
                { new string[] { "A", "LABEL_GAME_CONTROLLER_HELP_SELECT" } },
                { new string[] { "B", "LABEL_GAME_CONTROLLER_HELP_CANCEL" } },
                { new string[] { "LT", "LABEL_GAME_CONTROLLER_HELP_MOVE" } },
                { new string[] { "Y", "LABEL_GAME_CONTROLLER_HELP_TOGGLE_BATTLEFIELD" } },
            } },
            { "SiriRemote-global", new List<string[]>()
            {
                { new string[] { "TOUCHPAD1", "LABEL_GAME_CONTROLLER_HELP_TOUCHPAD_MOVE" } },
                { new string[] { "TOUCHPAD2", "LABEL_GAME_CONTROLLER_HELP_TOUCHPAD_SELECT" } },
                { new string[] { "MENU", "LABEL_GAME_CONTROLLER_HELP_CANCEL" } },
            } },
            { "SiriRemote-map", new List<string[]>()
            {
                { new string[] { "TOUCHPAD1", "LABEL_GAME_CONTROLLER_HELP_TOUCHPAD_MOVE" } },
                { new string[] { "TOUCHPAD2", "LABEL_GAME_CONTROLLER_HELP_TOUCHPAD_SELECT" } },
                { new string[] { "TOUCHPAD3", "LABEL_GAME_CONTROLLER_HELP_TOUCHPAD_ZOOM" } },
                { new string[] { "MENU", "LABEL_GAME_CONTROLLER_HELP_CANCEL" } },
                { new string[] { "PLAYPAUSE", "LABEL_GAME_CONTROLLER_HELP_TOGGLE_POINTER" } },
            } },
            { "SiriRemote-fight", new List<string[]>()
            {
                { new string[] { "TOUCHPAD1", "LABEL_GAME_CONTROLLER_HELP_TOUCHPAD_MOVE" } },
                { new string[] { "TOUCHPAD2", "LABEL_GAME_CONTROLLER_HELP_TOUCHPAD_SELECT" } },
                { new string[] { "MENU", "LABEL_GAME_CONTROLLER_HELP_CANCEL" } },
                { new string[] { "PLAYPAUSE", "LABEL_GAME_CONTROLLER_HELP_TOGGLE_BATTLEFIELD" } },
            } },
        };

        // prepare valid pages
        validPages = new List<string>();
        // On tvOS the SiriRemote page comes first at index 0 and Generic second; elsewhere Generic
        // is the only page, so both page arrows stay hidden.
        if (Application.platform == RuntimePlatform.tvOS)
        {
            validPages.Add("SiriRemote");
        }
        validPages.Add("Generic");
    }

    void SaveSettings()
    {
        gcInput.SaveSettings();
    }

    void ResetSettings()
    {
        // currentPageIdx is always within range because ShowPage clamps it; the SiriRemote page
        // resets the mouse group and the Generic page resets the joystick group.
        string pageName = validPages[currentPageIdx];
        if (pageName == "SiriRemote")
        {
            gcInput.ResetMouseSettings();
        }
        else if (pageName == "Generic")
        {
            gcInput.ResetJoystickSettings();
        }
        else
        {
            Debug.LogError("ResetSettings: could not find current page");
            return;
        }

        // load new values
        disableOnValueChanged = true;
        // All five sliders are refreshed even though only one group was reset; the flag keeps
        // these writes from calling ApplySettings.
        sMouseSpeed.value = gcInput.MouseSpeed;
        sMousePower.value = gcInput.MousePower;
        sJoystickSpeed.value = gcInput.JoystickSpeed;
        sJoystickPower.value = gcInput.JoystickPower;
        sJoystickDeadZone.value = gcInput.JoystickDeadZone;
        disableOnValueChanged = false;
    }

    void ApplySettings()
    {
        // Guards against slider events firing before ShowGameControllerSettingsDialog has looked
        // up gcInput.
        if (gcInput == null)
        {
            return;
        }
        gcInput.MouseSpeed = sMouseSpeed.value;
        gcInput.MousePower = sMousePower.value;
        gcInput.JoystickDeadZone = sJoystickDeadZone.value;
        gcInput.JoystickSpeed = sJoystickSpeed.value;
        gcInput.JoystickPower = sJoystickPower.value;
    }

    void ShowPage(int idx)
    {
        // restrict step to valid steps
        int maxPageIdx = validPages.Count - 1;
        // Clamps idx into [0, Count - 1]; with two pages, OnPageNext from index 1 asks for 2 and
        // gets 1, and OnPagePrev from index 0 asks for -1 and gets 0.
        idx = System.Math.Min(maxPageIdx, idx);
        idx = System.Math.Max(0, idx);
        currentPageIdx = idx;

        // show/hide next and prev buttons
        prevPageButton.SetActive(idx > 0);
        // The arrows are toggled before the focus check below, so that check sees their new
        // visibility.
        nextPageButton.SetActive(idx < maxPageIdx);

        // update selected button
        var selectedButton = EventSystem.current.currentSelectedGameObject;
        var buttonToSelect = selectedButton;
        // If focus was on an arrow that just got hidden, it moves to the opposite arrow; for
        // example, stepping back to page 0 hides prev and focus jumps to next.
        if (selectedButton == prevPageButton && !prevPageButton.activeInHierarchy)
        {
            buttonToSelect = nextPageButton;
        }
        if (selectedButton == nextPageButton && !nextPageButton.activeInHierarchy)
        {
            buttonToSelect = prevPageButton;
        }
        // Covers nothing being selected or the fallback arrow also being hidden, as when there is
        // a single page.
        if (buttonToSelect == null || !buttonToSelect.activeInHierarchy)
        {
            buttonToSelect = firstSelected;
        }
        EventSystem.current.SetSelectedGameObject(buttonToSelect);

        // disable all child game objects
        for (int i = 0; i < this.pages.transform.childCount; i++)
        {
            // Every page is hidden first, so only the page activated below stays visible.
            this.pages.transform.GetChild(i).gameObject.SetActive(false);
        }

        // activate the child game object that matches the to-show page name
        string pageName = this.validPages[idx];
        var pageToActivate = default(GameObject);
        foreach (var childTransform in this.pages.transform.GetChildren())
        {
            // Takes the first child whose name equals the page name exactly.
            if (childTransform.gameObject.name == pageName)
            {
                pageToActivate = childTransform.gameObject;
                break;
            }
        }

        // sanity check
        if (pageToActivate == null)
        {
            Debug.LogError($"Could not find page idx {idx}");
            return;
        }

        // activate
        pageToActivate.SetActive(true);

        // select correct helpMappings
        string tmp = $"{pageName}-{context}";
        string def = $"{pageName}-global";
        // For example, page "Generic" with context "map" uses "Generic-map", while a context with
        // no entry falls back to "Generic-global".
        List<string[]> helpMapping = helpMappings.ContainsKey(tmp) ? helpMappings[tmp] : helpMappings[def];

        // deactivate components
        foreach (var childTransform in pageToActivate.transform.Find("Help/HelpLines").GetChildren())
        {
            // All help lines and texts are hidden first, so only those listed in the chosen
            // mapping end up visible.
            childTransform.gameObject.SetActive(false);
        }
        foreach (var childTransform in pageToActivate.transform.Find("Help/HelpTexts").GetChildren())
        {
            childTransform.gameObject.SetActive(false);
        }

        // activate right components
        foreach (var entry in helpMapping)
        {
            string buttonIconText = entry[0];
            string buttonHelpText = entry[1];
            // The icon key, such as "LT" or "TOUCHPAD1", must match a child name under both
            // HelpLines and HelpTexts.
            pageToActivate.transform.Find($"Help/HelpLines/{buttonIconText}").gameObject.SetActive(true);
            var buttonHelpTextObj = pageToActivate.transform.Find($"Help/HelpTexts/{buttonIconText}").gameObject;
            buttonHelpTextObj.SetActive(true);
            LocalizationComponent.SetLocalizableText(buttonHelpTextObj.GetComponent<TextMeshProUGUI>(), buttonHelpText);
        }
    }

    /// <summary>
    /// The value argument is ignored; ApplySettings reads all five sliders each time any one of
    /// them moves.
    /// </summary>
    public void OnValueChanged(float value)
    {
        if (disableOnValueChanged)
        {
            return;
        }

        // simply apply new settings, don't save
        ApplySettings();
    }

    /// <summary>
    /// The reset is saved at once, so it persists without OnSave.
    /// </summary>
    public void OnReset()
    {
        ResetSettings();
        SaveSettings();
    }

    public void OnSave()
    {
        // Saves before closing, so the stored values match the sliders when the close callback
        // runs.
        SaveSettings();
        OnClose();
    }

    public void OnClose()
    {
        // Passes whatever callback SetOnCloseCallback stored last; a null callback just closes the
        // dialog.
        StartCoroutine(CloseAndAction(onCloseCallback));
    }

    public void OnCancel(BaseEventData eventData)
    {
        // fade out, then close
        OnClose();
    }

    public void OnPageNext()
    {
        ShowPage(currentPageIdx + 1);
    }

    public void OnPagePrev()
    {
        ShowPage(currentPageIdx - 1);
    }

    void Open()
    {
        // activate
        content.gameObject.SetActive(true);
        blockPanel.SetActive(true);

        // fade in
        canvasGroup.alpha = 0f;
        // SetUpdate(true) runs the fade independently of Time.timeScale, so the dialog still
        // animates while the game is paused.
        canvasGroup.DOFade(1f, 0.3f).SetUpdate(true);

        // move from top to final position
        var rectTransform = content.GetComponent<RectTransform>();
        // Starts 50 units above its resting spot and slides down to 0 over the same 0.3 s as the
        // fade.
        rectTransform.anchoredPosition = new Vector2(0, 50);
        rectTransform.DOAnchorPosY(0, 0.3f).SetUpdate(UpdateType.Normal, true);

        // select first button
        if (firstSelected != null)
        {
            EventSystem.current.SetSelectedGameObject(firstSelected);
        }
    }

    private IEnumerator DelaySelect(GameObject select)
    {
        // Selection is deferred to the end of the frame, after the dialog has been deactivated.
        yield return new WaitForEndOfFrame();
        EventSystem.current.SetSelectedGameObject(select);
    }

    private IEnumerator CloseAndAction(System.Action action = null)
    {
        // fade out and move up
        canvasGroup.DOFade(0f, .2f).SetUpdate(true);
        content.GetComponent<RectTransform>().DOAnchorPosY(50, .2f);
        // The realtime wait matches the 0.2 s fade and is not affected by Time.timeScale.
        yield return new WaitForSecondsRealtime(.2f);

        // close
        content.gameObject.SetActive(false);
        blockPanel.SetActive(false);

        // select game object we pressed the settings button from
        if (AppleTVFocusModeUtils.ShouldRestoreSelection(currentSelectedGameObject))
        {
            StartCoroutine(DelaySelect(currentSelectedGameObject));
        }

        // action after dialog closed
        if (action != null)
        {
            // The callback runs only after the dialog is hidden and focus has been handled.
            action();
        }
    }
}
