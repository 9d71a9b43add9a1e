/*
 * Runs the options window, whose behaviour depends on a context that it works out by searching the
 * scene for known screen controllers: main screen, atlas, map or fight. That context decides which
 * buttons appear, how the leave and forfeit buttons are labelled and how gamepad navigation links
 * the buttons together. Opening the window pauses the skill sound bus, hides map windows, stops
 * camera dragging and, on the map, freezes game time; closing it undoes these steps and reopens
 * whichever menu or main screen it finds. The audio toggles and sliders write to
 * SROptions.Current.DefaultContainer and pass each change to AudioController, which keeps the mute
 * flags and slider values in step. Update polls a gameCenterAllowed flag every frame to show or
 * hide the achievements access point, while leaving, forfeiting and changing language go through
 * confirmation dialogs and then scene transitions.
 */
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using DG.Tweening;
using Elrizo.Legends;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Services.Persistence;
using Elrizo.Legends.Services.Platform;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View;
using Elrizo.Legends.View.Map;
using Elrizo.Legends.View.Map.Screens;
using Elrizo.Legends.View.Screens.Transition;
using Elrizo.Legends.View.TV;
using Elrizo.Localization;
using Lean.Touch;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Serialization;

/// <summary>
/// Registers itself with UIManager as "metagame_options" and implements IUIWindow, so UIManager can
/// open it, close it and ask whether it is open.
/// </summary>
public class UIOptions : MonoBehaviour, IUIWindow
{

    private FullMetagameSessionData fullMetagameSessionData;
    /// <summary>
    /// Holds one of "global", "mainmenu", "atlas", "map" or "fight", as set by RefreshContext.
    /// Nearly every branch in the class tests this value.
    /// </summary>
    private string context = "global";
    /// <summary>
    /// Snapshot of AppleTVFocusModeUtils.useFocusModeNavigation taken in RefreshButtons. Update
    /// compares it with the live flag and rebuilds the buttons when the flag changes.
    /// </summary>
    private bool focusModeActive = false;

    /// <summary>
    /// Disabled while the window is open and enabled again on close. If the scene has no
    /// LeanCameraMoveSmooth, this is null and both steps are skipped.
    /// </summary>
    private LeanCameraMoveSmooth cameraDragging;
    private Animator animator;
    private float openingWindowStarTime = 0.0f;
    /// <summary>
    /// The UI selection at the moment the window opened. OnCancel restores it one frame later when
    /// AppleTVFocusModeUtils.ShouldRestoreSelection allows.
    /// </summary>
    private GameObject currentSelectedGameObject;
    /// <summary>
    /// Looked up including inactive objects. Update turns its GameObject off while the native
    /// achievements view is showing and back on once that view is gone.
    /// </summary>
    private GameControllerBaseInput gameControllerInput;
    
    public GameObject content;
    public GameObject container;
    /// <summary>
    /// While shown, it replaces container. A Cancel press closes this panel before it closes the
    /// window.
    /// </summary>
    [FormerlySerializedAs("localization")] public GameObject localizationPanel;
    public Button musicButton;
    public Button soundFxButton;
    public Button localizationButton;
    public Button videoSettingsButton;
    public Button exitToDesktopButton;
    public Button gamepadHelpButton;
    public Button resumeButton;
    public Button leaveButton;
    public Button forfeitButton;
    public GameObject gameCenter;
    /// <summary>
    /// Gate read by Update. The gameCenter object is shown only while this is true and the service
    /// is ready and supports it, and it is hidden soon after this turns false. OpenPanel sets it;
    /// sub-panels, dialogs and exits clear it; their close or "No" paths set it again.
    /// </summary>
    private bool gameCenterAllowed = false;
            

    public Slider sfxSlider;
    public Slider musicSlider;
    
    /// <summary>
    /// Language code string handed over by the language panel. StartGameCoroutine parses it into a
    /// LocalizationManager.LanguageCode with Enum.TryParse.
    /// </summary>
    private string selectedLanguage = "EN";

    private NewMapManagerComponent mapManager;
    /// <summary>
    /// Mirrors the state written to the CanvasGroup through IsInteractable.
    /// </summary>
    private bool _isInteractable = true;
    public GameObject firstSelected;
    /// <summary>
    /// Local position that ShowGameCenter saves before moving gameCenter off to x = 3000.
    /// HideGameCenter moves it back to this position.
    /// </summary>
    private Vector2 _gameCenterPos;

    private void Awake()
    {
        UIManager manager = MonoSingleton<UIManager>.Instance;

        if (manager != null)
	    {
            UIManager.WindowsVisibilityMatrix visibilityMatrix = new UIManager.WindowsVisibilityMatrix();

	        // One entry, for "metagame_main_menu", with WindowsVisibilityMatrixDef(false, false);
	        // UIManager applies it when this window is shown.
	        visibilityMatrix.onShowWindow = new List<KeyValuePair<string, UIManager.WindowsVisibilityMatrixDef>>
            {
                new KeyValuePair<string, UIManager.WindowsVisibilityMatrixDef>(
                    "metagame_main_menu", new UIManager.WindowsVisibilityMatrixDef(false, false))
            };


            manager.RegisterWindow("metagame_options", this, false, visibilityMatrix: visibilityMatrix);
        }

        RefreshContext();
        // Runs before Start, so button visibility and navigation already match the context before
        // the first frame.
        RefreshButtons();
        
        // The stored volume is set before the listener is attached, so it does not call
        // OnSoundFXVolumeChange, which would play a click and could flip the mute flag. Removing
        // the listener before adding it leaves at most one runtime copy.
        sfxSlider.value = SROptions.Current.DefaultContainer.SoundFXVolume;
        sfxSlider.onValueChanged.RemoveListener(OnSoundFXVolumeChange);
        sfxSlider.onValueChanged.AddListener(OnSoundFXVolumeChange);
        
        // Same order as above for music. If the listener were attached first, loading a volume of
        // 0 while music is on would switch music off.
        musicSlider.value = SROptions.Current.DefaultContainer.MusicVolume;
        musicSlider.onValueChanged.RemoveListener(OnMusicVolumeChange);
        musicSlider.onValueChanged.AddListener(OnMusicVolumeChange);
    }

    private void Start()
    {
        mapManager = MonoSingleton<NewMapManagerComponent>.Instance;
        gameControllerInput = FindObjectOfType<GameControllerBaseInput>(true);

        //needs to be quite early
        gameCenter.SetActive(false);

        cameraDragging = FindObjectOfType<LeanCameraMoveSmooth>();
        fullMetagameSessionData = FindObjectOfType<FullMetagameSessionData>();

        if (localizationPanel != null)
        {
            // The first callback stores the chosen code and reloads the scene through
            // SetLocalizationLanguage. The second callback returns to the main button container.
            localizationPanel.GetComponent<UILocalizationLanguages>().Init((s) =>
            {
                selectedLanguage = s;
                SetLocalizationLanguage();
            }, () =>
            {
                OnPressCloseLocalization();
            });
        }

        animator = GetComponent<Animator>();

        // Sets the leave label by context. "atlas" gets BUTTON_MENU. "map" gets BUTTON_LEAVE
        // during a tutorial run that still needs playing, and BUTTON_ATLAS otherwise. Fight or
        // global gives both leave and forfeit BUTTON_LEAVE or BUTTON_FORFEIT by the same tutorial
        // test. The calls that pass true also search inactive children, while the others only find
        // a label on an active child.
        if (context == "atlas")
        {
            LocalizationComponent.SetLocalizableText(leaveButton.GetComponentInChildren<TextMeshProUGUI>(), "BUTTON_MENU");
        }
        else if (context == "map")
        {
            bool isTutorialRun = MetagameManager.instance.Player.AdventureManager.IsCurrentRunTutorial();
            bool needsToPlayTutorial = MetagameManager.instance.Player.AdventureManager.NeedsToPlayTutorial();

            if (isTutorialRun && needsToPlayTutorial)
            {
                LocalizationComponent.SetLocalizableText(leaveButton.GetComponentInChildren<TextMeshProUGUI>(true), "BUTTON_LEAVE");
            }
            else
            {
                LocalizationComponent.SetLocalizableText(leaveButton.GetComponentInChildren<TextMeshProUGUI>(), "BUTTON_ATLAS");
            }
        }
        else if (context != "mainmenu")
        {
            bool isTutorialRun = MetagameManager.instance.Player.AdventureManager.IsCurrentRunTutorial();
            bool needsToPlayTutorial = MetagameManager.instance.Player.AdventureManager.NeedsToPlayTutorial();

            if (isTutorialRun && needsToPlayTutorial)
            {
                LocalizationComponent.SetLocalizableText(leaveButton.GetComponentInChildren<TextMeshProUGUI>(true), "BUTTON_LEAVE");
                LocalizationComponent.SetLocalizableText(forfeitButton.GetComponentInChildren<TextMeshProUGUI>(true), "BUTTON_LEAVE");
            }
            else
            {
                LocalizationComponent.SetLocalizableText(leaveButton.GetComponentInChildren<TextMeshProUGUI>(true), "BUTTON_FORFEIT");
                LocalizationComponent.SetLocalizableText(forfeitButton.GetComponentInChildren<TextMeshProUGUI>(true), "BUTTON_FORFEIT");
            }
        }
    }

    private void Update()
    {
        // RefreshButtons also runs RefreshContext again, so a change in focus mode re-reads the
        // scene context as well.
        if (focusModeActive != AppleTVFocusModeUtils.useFocusModeNavigation)
        {
            RefreshButtons();
        }

        // Fetched every frame and may be null. Each block below checks it before use.
        IServiceAchievements achievements = (IServiceAchievements) PlatformManager.Instance.GetService(ServiceType.ACHIEVEMENTS);

        if (gameCenter != null && achievements != null && context != "mainmenu")
        {
            // Shows the access point only when it is hidden, the service is ready, the service
            // supports Game Center and gameCenterAllowed is set. It hides it when it is shown but
            // the service is not ready or the flag is cleared. For example, OnPressLocalization
            // clears the flag, and the next frame hides it.
            if (!gameCenter.activeSelf && achievements.IsReady() && achievements.SupportsGameCenter() && gameCenterAllowed)
            {
                this.ShowGameCenter();
            }
            else if (gameCenter.activeSelf && (!achievements.IsReady() || !gameCenterAllowed))
            {
                this.HideGameCenter();
            }
        }

        if(context != "mainmenu" && achievements != null && gameControllerInput != null)
        {
            //Enable/disable UI elements based on Access Point visibility
            if (Application.platform == RuntimePlatform.WindowsEditor ||
                   Application.platform == RuntimePlatform.IPhonePlayer ||
                   Application.platform == RuntimePlatform.OSXPlayer ||
                   Application.platform == RuntimePlatform.OSXEditor)
            {
                // Each branch fires only on a change, because it checks the controller's current
                // active state. Clearing the selection stops gamepad input from driving buttons
                // behind the native view.
                if (achievements.IsShowingAchievementsNative() && gameControllerInput.gameObject.activeSelf)
                {
                        Debug.Log("GameCenter showing: Disabling gameControllerInput and deselecting buttons");
                        gameControllerInput.gameObject.SetActive(false);
                        EventSystem.current.SetSelectedGameObject(null);
                }
                else if (!achievements.IsShowingAchievementsNative() && !gameControllerInput.gameObject.activeSelf)
                {
                        Debug.Log("GameCenter hiding: Enabling gameControllerInput");
                        gameControllerInput.gameObject.SetActive(true); 
                }
            }
        }

        //If focus lost to access point on tvOS, force focus back to gamecenter
        if(context != "mainmenu" && achievements != null && Application.platform == RuntimePlatform.tvOS && gameCenter != null && EventSystem.current.currentSelectedGameObject == gameCenter.gameObject && !achievements.IsShowingAchievementsNative() && !achievements.IsFocusedAccessPointNative())
        {
            // Gives native focus back to the access point when the Unity selection is still on
            // gameCenter, nothing native is being shown and the access point is not focused.
            achievements.FocusAccessPointNative(true);
        }

        // The Cancel handling is deferred one frame through CancelNextFrame and only happens while
        // content is active.
        if (IsWindowOpen() && Input.GetButtonDown("Cancel"))
        {
            StartCoroutine(CancelNextFrame());
        }
    }
    
    /// <summary>
    /// The first match wins, checked in this order: main screen, main menu ("atlas"), map
    /// navigation, fight navigation. Only the fight lookup includes inactive objects. If none is
    /// found, the context stays "global", which takes the same else branches as "fight" in Start
    /// and RefreshButtons.
    /// </summary>
    private void RefreshContext()
    {
        context = "global";
        
        if (FindObjectOfType<UIMainScreen>() != null)
        {
            context = "mainmenu";
            return;
        }
        
        if (FindObjectOfType<UIMainMenu>() != null)
        {
            context = "atlas";
            return;
        }

        if (FindObjectOfType<UIMapNavController>() != null)
        {
            context = "map";
            return;
        }
        
        if (FindObjectOfType<UIFightNavController>(true) != null)
        {
            context = "fight";
        }
    }

    private void RefreshButtons()
    {
        RefreshContext();
        focusModeActive = AppleTVFocusModeUtils.useFocusModeNavigation;
        
        // Resets the optional buttons to hidden first, so each call starts from the same baseline
        // whatever the earlier context was. Desktop devices then get the exit button back.
        localizationButton.gameObject.SetActive(false);
        exitToDesktopButton.gameObject.SetActive(false);
        videoSettingsButton.gameObject.SetActive(false);
        
        if (SystemInfo.deviceType == DeviceType.Desktop)
        {
            exitToDesktopButton.gameObject.SetActive(true);
        }

        // Every call hides the gamepad help button.
        gamepadHelpButton.gameObject.SetActive(false);
        
        // Main screen hides leave and forfeit and shows language, exit and video. Atlas hides
        // forfeit and shows language and exit. Map hides only forfeit. Fight and global hide only
        // leave. Leave and forfeit are never switched on here, so each keeps whatever state the
        // scene gave it unless this hides it.
        if (context == "mainmenu")
        {
            forfeitButton.gameObject.SetActive(false);            
            leaveButton.gameObject.SetActive(false);
            localizationButton.gameObject.SetActive(true);
            exitToDesktopButton.gameObject.SetActive(true);
            videoSettingsButton.gameObject.SetActive(true);
        }
        else if (context == "atlas")
        {
            forfeitButton.gameObject.SetActive(false);
            localizationButton.gameObject.SetActive(true);
            exitToDesktopButton.gameObject.SetActive(true);
        }
        else if (context == "map")
        {
            forfeitButton.gameObject.SetActive(false);
        }
        else
        {
            leaveButton.gameObject.SetActive(false);
        }

        List<Button> activeButtons = new List<Button>();
        // Collects the active direct children of container's "ButtonsOnOff" in hierarchy order.
        // Because the hiding above has already run, only the buttons meant for this context are
        // picked up.
        foreach (var child in container.transform.Find("ButtonsOnOff").GetChildren())
        {
            if (child.gameObject.activeSelf)
            {
                activeButtons.Add(child.gameObject.GetComponent<Button>());
            }
        }

        // Chains the buttons left to right. For example, with A, B and C active: A goes right to
        // B; B goes left to A and right to C; C goes left to B. The ends get null on their open
        // side. Down always goes to musicSlider and Up goes nowhere.
        for (int i = 0; i < activeButtons.Count; ++i)
        {
            Button current = activeButtons[i];
            Button prev = i > 0 ? activeButtons[i-1] : null;
            Button next = i < activeButtons.Count-1 ? activeButtons[i+1] : null;

            current.navigation = new Navigation()
            {
                mode = Navigation.Mode.Explicit,
                selectOnLeft = prev,
                selectOnRight = next,
                selectOnUp = null,
                selectOnDown = musicSlider
            };
        }

        // Keeps the resume button's other links by reading its current navigation and rewrites
        // only Right. Right goes to forfeit when forfeit is active after the hiding above, and to
        // leave otherwise.
        resumeButton.navigation = new Navigation()
        {
            mode = Navigation.Mode.Explicit,
            selectOnLeft = resumeButton.navigation.selectOnLeft,
            selectOnRight = (forfeitButton.gameObject.activeSelf ? forfeitButton : leaveButton),
            selectOnUp = resumeButton.navigation.selectOnUp,
            selectOnDown = resumeButton.navigation.selectOnDown
        };

        // Sets the first selection only when nothing is selected and the window is shown, so an
        // existing selection is not replaced.
        if (firstSelected != null && content.activeSelf && EventSystem.current.currentSelectedGameObject == null)
        {
            EventSystem.current.SetSelectedGameObject(firstSelected);
        }
    }

    private void ChangeSprites()
    {
        var isSoundFXOn = SROptions.Current.DefaultContainer.IsSoundFXOn;
        var isMusicOn = SROptions.Current.DefaultContainer.IsMusicOn;

        StartCoroutine(SetOnButtonStatusImages());
    }

    /// <summary>
    /// Reads both flags at once but swaps the images at end of frame. The images therefore show the
    /// state at the moment of the call.
    /// </summary>
    private IEnumerator SetOnButtonStatusImages()
    {
        var isSoundFXOn = SROptions.Current.DefaultContainer.IsSoundFXOn;
        var isMusicOn = SROptions.Current.DefaultContainer.IsMusicOn;

        yield return new WaitForEndOfFrame();
        soundFxButton.GetComponent<UIToggleButtonStatusImages>().SetButtonImages(isSoundFXOn);
        musicButton.GetComponent<UIToggleButtonStatusImages>().SetButtonImages(isMusicOn);
    }

    private IEnumerator DelaySelect(GameObject select)
    {
        // Runs at end of frame, after that frame's other UI changes. In OnCancel, this means after
        // CloseWindow has cleared the selection.
        yield return new WaitForEndOfFrame();
        EventSystem.current.SetSelectedGameObject(select);
    }

    private void OpenPanel()
    {
        ChangeSprites();
        
        if(animator != null) {
            animator?.Play("Opening", -1, 0);
        }

        // Map windows stay hidden while the options window is open, and CloseWindow shows them
        // again.
        UIMapWindowsVisualController mapWindowsVisualController = FindObjectOfType<UIMapWindowsVisualController>();
        
        if(mapWindowsVisualController != null) {
            mapWindowsVisualController.HideMapWindows();
        }

        // Opening outside the main screen allows the access point and starts sign-in if the
        // service is not ready yet. Update shows the access point once the service reports ready.
        if (context != "mainmenu" && PlatformManager.IsInstanceValid)
        {
            IServiceAchievements achievements = (IServiceAchievements) PlatformManager.Instance.GetService(ServiceType.ACHIEVEMENTS);

            if (achievements != null)
            {
                gameCenterAllowed = true;
                if (!achievements.IsReady())
                {
                    achievements.DoSignin();
                }
            }
        }

        // Only the map context freezes time, and ClosePanel sets it back to 1 only in that
        // context.
        if(context == "map")
        {
            Time.timeScale = 0; 
        }

        // Remember the volumes that are on when the window opens, so a mute toggle on this screen can
        // return to the level the player had; a muted volume keeps its earlier remembered level.
        if (SROptions.Current.DefaultContainer.IsMusicOn)
        {
            SROptions.Current.DefaultContainer.LastKnownMusicVolume =
                SROptions.Current.DefaultContainer.MusicVolume;
        }
        if (SROptions.Current.DefaultContainer.IsSoundFXOn)
        {
            SROptions.Current.DefaultContainer.LastKnownSoundFxVolume =
                SROptions.Current.DefaultContainer.SoundFXVolume;
        }
    }

    private void ClosePanel()
    {
        // Returns early when content is not active in the hierarchy, so a repeated close does not
        // touch the time scale, the selection or the access point again.
        if (!content.activeInHierarchy)
        {
            return;
        }

        if(context == "map") {
            Time.timeScale = 1;
        }
        
        // Clears the selection and hides the access point before content is deactivated.
        EventSystem.current.SetSelectedGameObject(null);
        DisallowGameCenter();
        content.SetActive(false);
    }
    
    public bool IsBusy()
    {
        // Busy only in the fight context while PowerBarsVisibility reports IsDoingStuff.
        // OpenWindow and OnCancel do nothing while this is true.
        return context == "fight" && MonoSingleton<PowerBarsVisibility>.Instance.IsDoingStuff;
    }

    public void OpenWindow(bool justOpenThisWindow = false)
    {
        if (IsBusy())
        {
            return;
        }
        
        // The current selection is remembered so OnCancel can restore it. Content is activated
        // before OpenPanel so that the panel's work sees an open window.
        openingWindowStarTime = Time.unscaledTime;
        currentSelectedGameObject = EventSystem.current.currentSelectedGameObject;

        content.SetActive(true);
        
        // Passing true skips UIManager.OnShowWindow, so the visibility matrix registered in Awake
        // is not applied.
        if (!justOpenThisWindow)
        {
            UIManager.Instance.OnShowWindow(this);
        }
        OpenPanel();
        // The "SkillsSoundsFX" bus stays paused until CloseWindow unpauses it.
        MasterAudio.PauseBus("SkillsSoundsFX");

        if(cameraDragging != null)
        {
            cameraDragging.enabled = false;
        }
    }

    public void CloseWindow(bool justCloseThisWindow = false)
    {
        // Passing true skips UIManager.OnHideWindow; OnCancel closes this way.
        if (!justCloseThisWindow)
        {
            UIManager.Instance.OnHideWindow(this);
        }
        
        ClosePanel();
        MasterAudio.UnpauseBus("SkillsSoundsFX");

        // Reopens whichever UIMainMenu and UIMainScreen exist in the scene and shows the map
        // windows again, so closing options returns to the screen underneath.
        UIMainMenu mainmenu = FindObjectOfType<UIMainMenu>();

        if(mainmenu != null)
        {
            mainmenu.OpenWindow(false);
        }

        UIMapWindowsVisualController mapWindowsVisualController = FindObjectOfType<UIMapWindowsVisualController>();

        if (mapWindowsVisualController != null)
        {
            mapWindowsVisualController.ShowMapWindows();
        }

        UIMainScreen mainScreen = FindObjectOfType<UIMainScreen>();

        if (mainScreen != null)
        {
            mainScreen.OpenWindow(false);
        }

        if (cameraDragging != null)
        {
            cameraDragging.enabled = true;
        }
    }
    
    public bool IsWindowOpen()
    {
        // Reads content's own active flag. ClosePanel instead tests activeInHierarchy, which is
        // also false when a parent is inactive.
        return content.gameObject.activeSelf;
    }

    public bool IsInteractable
    {
        get
        {
            return _isInteractable;
        }
        set
        {
            // Needs a CanvasGroup on this GameObject. The setter changes raycast blocking and
            // interactability together.
            CanvasGroup canvasGroup = GetComponent<CanvasGroup>();
            canvasGroup.blocksRaycasts = value;
            canvasGroup.interactable = value;
            _isInteractable = value;
        }
    }


    public GameObject FirstSelected
    {
        get
        {
            // Also the target when HideGameCenter moves the selection off gameCenter.
            return firstSelected;
        }
        set
        {
            firstSelected = value;
        }
    }

    private IEnumerator CancelNextFrame()
    {
        // Waits one frame. Then, if the language panel is open, only that panel closes; otherwise
        // the full cancel runs. Each Cancel press therefore backs out by one level.
        yield return null;

        if (localizationPanel != null && localizationPanel.activeSelf)
        {
            OnPressCloseLocalization();
        }
        else
        {
            OnCancel();
        }
    }

    public void OnCancel()
    {
        if (IsBusy())
        {
            return;
        }

        // Gives precedence to an open simple modal, then to the video settings dialog. Either one
        // is closed instead of the options window.
        if (MonoSingleton<UISimpleModalDialog>.IsInstanceValid && MonoSingleton<UISimpleModalDialog>.Instance.IsVisible)
        {
            MonoSingleton<UISimpleModalDialog>.Instance.CancelAndCloseModalDialog();
            return;
        }
        
        if (MonoSingleton<UIVideoSettingsDialog>.IsInstanceValid && MonoSingleton<UIVideoSettingsDialog>.Instance.IsVisible)
        {
            MonoSingleton<UIVideoSettingsDialog>.Instance.OnClose();
            return;
        }

        openingWindowStarTime = Time.unscaledTime;
        
        // Acts on the UIOptions found in the scene. With a single instance, that is this one.
        UIOptions options = FindObjectOfType<UIOptions>();
        options.CloseWindow(true);

        // Puts the main container back and hides the language panel, so the next opening starts on
        // the button view.
        if(options.container != null) {
            options.container.SetActive(true);
        }

        if (options.localizationPanel != null) {
            options.localizationPanel.SetActive(false);
        }

        // The HUD is restored only in scenes that contain PowerBarsVisibility.
        if (FindObjectOfType<PowerBarsVisibility>() != null)
        {
            MonoSingleton<PowerBarsVisibility>.Instance.ShowHudInGame();
        }

        UISimpleModalDialog simpleDialog = FindObjectOfType<UISimpleModalDialog>();
        // A second check on the simple dialog, this time through its content's activeInHierarchy
        // rather than IsVisible.
        if (simpleDialog != null && simpleDialog.content != null && simpleDialog.content.gameObject.activeInHierarchy)
        {
            simpleDialog.CancelAndCloseModalDialog();
        }

        if (AppleTVFocusModeUtils.ShouldRestoreSelection(currentSelectedGameObject))
        {
            StartCoroutine(DelaySelect(currentSelectedGameObject));
        }
    }

    public void OnPressMusic()
    {
        // The current volume is remembered only while music is on. Example: on at 0.5, pressing
        // stores 0.5, toggles to off and sets the slider to 0. The listener then sees 0 with music
        // already off and does not toggle. Pressing again turns music on and UpdateSlider sets the
        // slider back to 0.5.
        if (SROptions.Current.DefaultContainer.IsMusicOn)
        {
            SROptions.Current.DefaultContainer.LastKnownMusicVolume =
                SROptions.Current.DefaultContainer.MusicVolume;
        }
        
        ToggleMusic();
        UpdateSlider(musicSlider, SROptions.Current.DefaultContainer.IsMusicOn,
            SROptions.Current.DefaultContainer.LastKnownMusicVolume);
    }

    private void ToggleMusic()
    {
        // Flips the flag, refreshes the icons and applies the new state to AudioController.
        SROptions.Current.DefaultContainer.IsMusicOn = !SROptions.Current.DefaultContainer.IsMusicOn;
        ChangeSprites();
        MonoSingleton<AudioController>.Instance.SetMusicStatus(SROptions.Current.DefaultContainer.IsMusicOn);
    }

    public void OnPressSoundFX()
    {
        if (SROptions.Current.DefaultContainer.IsSoundFXOn)
        {
            SROptions.Current.DefaultContainer.LastKnownSoundFxVolume =
                SROptions.Current.DefaultContainer.SoundFXVolume;
        }
        
        ToggleSoundFX();
        UpdateSlider(sfxSlider, SROptions.Current.DefaultContainer.IsSoundFXOn,
            SROptions.Current.DefaultContainer.LastKnownSoundFxVolume);
    }

    /// <summary>
    /// Moves the slider only when it contradicts the flag: on at 0 goes to the remembered volume,
    /// off above 0 goes to 0. Setting the value fires the volume listener, which finds the flag
    /// already matching. If the remembered volume is 0, the slider stays at 0 while the flag reads
    /// on.
    /// </summary>
    private void UpdateSlider(Slider slider, bool on, float defaultVolume)
    {
        if (on)
        {
            if (slider.value == 0)
            {
                slider.value = defaultVolume;
            }
        }
        else
        {
            if (slider.value > 0)
            {
                slider.value = 0;
            }
        }
    }

    private void ToggleSoundFX()
    {
        SROptions.Current.DefaultContainer.IsSoundFXOn = !SROptions.Current.DefaultContainer.IsSoundFXOn;
        ChangeSprites();
        MonoSingleton<AudioController>.Instance.SetSoundFXStatus(SROptions.Current.DefaultContainer.IsSoundFXOn);
    }

    public void OnSoundFXVolumeChange(float value)
    {
        // Stores the volume and applies it to AudioController before checking the mute flag.
        SROptions.Current.DefaultContainer.SoundFXVolume = value;
        MonoSingleton<AudioController>.Instance.SetSoundFXVolume(SROptions.Current.DefaultContainer.SoundFXVolume);

        //If not playing the button sound already
        if (!MasterAudio.IsSoundGroupPlaying("button_select"))
        {
            MasterAudio.PlaySound("button_select");
        }

        bool isSoundOn = SROptions.Current.DefaultContainer.IsSoundFXOn;

        // Keeps mute in step with the slider. Dragging from 0.3 down to 0 turns sound effects off,
        // and dragging from 0 up to 0.1 turns them on. LastKnownSoundFxVolume is not touched here.
        if ((value == 0f && isSoundOn) || (value > 0f && !isSoundOn))
        {
            ToggleSoundFX();
        }
    }

    public void OnMusicVolumeChange(float value)
    {
        // Same as the sound effect handler above, but without the click sound.
        SROptions.Current.DefaultContainer.MusicVolume = value;
        MonoSingleton<AudioController>.Instance.SetMusicVolume(SROptions.Current.DefaultContainer.MusicVolume);


        bool isSoundOn = SROptions.Current.DefaultContainer.IsMusicOn;

        if ((value == 0f && isSoundOn) || (value > 0f && !isSoundOn))
        {
            ToggleMusic();
        }
    }

    public void OnPressQuitGame()
    {
        // The access point is hidden before the dialog opens. Index 0 (yes) quits the application
        // and index 1 (no) allows the access point again.
        DisallowGameCenter();

        string quitMessage = LocalizationManager.instance.LocalizeString("QUIT_TO_DESKTOP_TEXT");
        string buttonYes = LocalizationManager.instance.LocalizeString("BUTTON_YES");
        string buttonNo = LocalizationManager.instance.LocalizeString("BUTTON_NO");

        MonoSingleton<UISimpleModalDialog>.Instance.ShowSimpleModalDialog(quitMessage, new string[] { buttonYes, buttonNo }, (i) =>
        {
            switch (i)
            {
                case 0:
                    Application.Quit();
                    break;
                case 1:
                    gameCenterAllowed = true;
                    break;
            }            
        }, new bool[] { true, false });
    }

    public void OnPressLocalization()
    {
        if (localizationPanel != null) {
            // Does nothing if no panel is assigned. Otherwise it swaps container for the language
            // panel, selects that panel's default button and blocks the access point.
            localizationPanel.SetActive(true);

            localizationPanel.GetComponent<UILocalizationLanguages>().SelectDefaultButton();

            if (container != null) {
                container.SetActive(false);
            }

            gameCenterAllowed = false;
        }
    }

    public void OnPressCloseLocalization()
    {
        if (localizationPanel != null) {
            localizationPanel.SetActive(false);

            // Returns the selection to the button that opened the panel.
            EventSystem.current.SetSelectedGameObject(localizationButton.gameObject);

            if (container != null) {
                container.SetActive(true);
            }

            gameCenterAllowed = true;
        }
    }

    public void OnPressVideoSettings()
    {
        gameCenterAllowed = false;
        CanvasGroup canvasGroup = GetComponent<CanvasGroup>();
        // Only interactable is turned off, so raycasts are still blocked. The close callback
        // restores interactability and the access point flag.
        canvasGroup.interactable = false;

        MonoSingleton<UIVideoSettingsDialog>.Instance.ShowVideoSettingsDialog();
        MonoSingleton<UIVideoSettingsDialog>.Instance.SetOnCloseCallback(() => {
            gameCenterAllowed = true;
            canvasGroup.interactable = true;
        });
    }

    public void OnPressGameControllerSettings()
    {
        gameCenterAllowed = false;
        CanvasGroup canvasGroup = GetComponent<CanvasGroup>();
        canvasGroup.interactable = false;

        // Same pattern as video settings, for a controller settings dialog built for the current
        // context.
        MessageDialogFactory.ShowGameControllerSettingsDialog(context) .SetOnCloseCallback(() => {
            gameCenterAllowed = true; 
            canvasGroup.interactable = true;
        });
    }

    public void OnPressLeave()
    {
        DisallowGameCenter();
        
        UIOptions ui_options = FindObjectOfType<UIOptions>();

        // Three paths. A tutorial that still needs playing offers Menu or Skip. A scene with
        // MapHeroBarComponent asks whether to return to the atlas, and "no" runs OnCancel, which
        // closes the options window. Anything else goes to OnPressGoToMenu.
        bool isTutorialRun = MetagameManager.instance.Player.AdventureManager.IsCurrentRunTutorial();
        bool needsToPlayTutorial = MetagameManager.instance.Player.AdventureManager.NeedsToPlayTutorial();

        if (isTutorialRun && needsToPlayTutorial)
        {
            string confirmationMessage = LocalizationManager.instance.LocalizeString("EXIT_OR_SKIP_TUTORIAL_TEXT");
            string buttonYes = LocalizationManager.instance.LocalizeString("BUTTON_MENU");
            string buttonNo = LocalizationManager.instance.LocalizeString("BUTTON_SKIP");

            MonoSingleton<UISimpleModalDialog>.Instance.ShowSimpleModalDialog(confirmationMessage, new string[] { buttonYes, buttonNo }, (i) =>
            {
                switch (i)
                {
                    case 0:
                        OnPressGoToMenuWithoutConfirm();
                        break;
                    case 1:
                        // Clears the selection before the skip sequence starts.
                        EventSystem.current.SetSelectedGameObject(null);
                        OnPressSkipAndGoToAtlas();
                        break;
                }
            }, new bool[] { true, true });
        }
        else if (FindObjectOfType<MapHeroBarComponent>() != null)
        {
            string confirmationMessage = LocalizationManager.instance.LocalizeString("EXIT_TO_ATLAS_TEXT");
            string buttonYes = LocalizationManager.instance.LocalizeString("BUTTON_YES");
            string buttonNo = LocalizationManager.instance.LocalizeString("BUTTON_NO");

            MonoSingleton<UISimpleModalDialog>.Instance.ShowSimpleModalDialog(confirmationMessage, new string[] { buttonYes, buttonNo }, (i) =>
            {
                switch (i)
                {
                    case 0:
                        // Time is set back to 1 before loading, because the map context froze it
                        // when the window opened.
                        Time.timeScale = 1;
                        FindObjectOfType<NewMapManagerComponent>().LoadMetagameScene();
                        break;
                    case 1:
                        OnCancel();
                        break;
                }
            }, new bool[] { true, false });
        }
        else
        {
            OnPressGoToMenu();
        }

        // Runs as soon as a dialog is shown, before any choice is made.
        if (ui_options.localizationPanel != null) {
            ui_options.localizationPanel.SetActive(false);
        }
    }


    public void OnPressGoToMenu()
    {
        // Index 0 leaves without a further prompt and index 1 allows the access point again, which
        // the caller had blocked.
        string confirmationMessage = LocalizationManager.instance.LocalizeString("LEAVE_TEXT");
        string buttonYes = LocalizationManager.instance.LocalizeString("BUTTON_YES");
        string buttonNo = LocalizationManager.instance.LocalizeString("BUTTON_NO");

        MonoSingleton<UISimpleModalDialog>.Instance.ShowSimpleModalDialog(confirmationMessage, new string[] { buttonYes, buttonNo }, (i) =>
        {
            switch (i)
            {
                case 0:
                    OnPressGoToMenuWithoutConfirm();
                    break;
                case 1:
                    gameCenterAllowed = true;
                    break;
            }
        }, new bool[] { true, false });
    }

    void OnPressGoToMenuWithoutConfirm()
    {
        DisallowGameCenter();
        
        NewMapManagerComponent mapManager = MonoSingleton<NewMapManagerComponent>.Instance;

        // When NewMapManagerComponent exists, it restores time and loads the metagame scene
        // straight away. Otherwise it fades out; when the fade completes it restores time, clears
        // MetagameManager.instance and moves to the "mainScreen" scene.
        if (mapManager != null)
        {
            Time.timeScale = 1;

            mapManager.LoadMetagameScene();
        }
        else
        {
            MonoSingleton<FadeScreen>.Instance.ShowFadeOut(true)
                .OnComplete(() =>
                {
                    Time.timeScale = 1;
                    MetagameManager.instance = null;
                    TransitionSceneComponent.TransitionToNextScene("scenes", SceneDB.GetScene("mainScreen"));
                });
        }
    }

    public void OnPressSkipAndGoToAtlas()
    {
        DisallowGameCenter();
        
        // The curtain starts as fully transparent black and is then activated. It fades to opaque
        // over 0.357 s.
        MonoSingleton<NewMapManagerComponent>.Instance.curtain.GetComponent<Image>().color = Color.black.WithA(0);
        MonoSingleton<NewMapManagerComponent>.Instance.curtain.SetActive(true);

        // SetUpdate with true makes the tween independent of Time.timeScale, so the fade still
        // runs while the map context has time frozen at 0.
        MonoSingleton<NewMapManagerComponent>.Instance.curtain.GetComponent<Image>().DOFade(1.0f, 0.357f).SetUpdate(UpdateType.Normal, true).OnComplete(() =>
        {
            Time.timeScale = 1;

            // Input blocking canvas and map dragging are switched off while the outro comic plays.
            // The comic's completion callback turns both back on, then skips the tutorial, deletes
            // the run, loads the metagame scene and stops the playlist.
            MonoSingleton<NewMapManagerComponent>.Instance.blockAllInputCanvas.SetActive(false);

            NewMapCamera mapCamera = FindObjectOfType<NewMapCamera>();
            if (mapCamera != null)
            {
                mapCamera.draggingAllowed = false;
            }

            Instantiate(DataHelper.LoadComicPrefab("ComicTutorialOutro")).GetComponentInChildren<ComicController>().SetOnComicCompletedCallback(() => {

                MonoSingleton<NewMapManagerComponent>.Instance.blockAllInputCanvas.SetActive(true);

                if (mapCamera != null)
	            {
                    mapCamera.draggingAllowed = true;
	            }

                MetagameManager.instance.Player.AdventureManager.SkipTutorial();
                MetagameManager.instance.SaveGameManager.DeleteRun(true);

                MonoSingleton<NewMapManagerComponent>.Instance.LoadMetagameScene();

                MasterAudio.StopPlaylist();
            });
        });
    }

    public void OnPressForfeit()
    {
        DisallowGameCenter();

        // In the arena, the run is abandoned right away with no confirmation.
        if(MetagameManager.instance.Player.AdventureManager.IsPlayingArena) 
        {
            Time.timeScale = 1;
            MonoSingleton<LevelManager>.Instance.AbandonArena();
            return;
        }

        UIOptions ui_options = FindObjectOfType<UIOptions>();

        bool isTutorialRun = MetagameManager.instance.Player.AdventureManager.IsCurrentRunTutorial();
        bool needsToPlayTutorial = MetagameManager.instance.Player.AdventureManager.NeedsToPlayTutorial();

        if (isTutorialRun && needsToPlayTutorial)
        {
            string confirmationMessage = LocalizationManager.instance.LocalizeString("EXIT_OR_SKIP_TUTORIAL_TEXT");
            string buttonYes = LocalizationManager.instance.LocalizeString("BUTTON_MENU");
            string buttonNo = LocalizationManager.instance.LocalizeString("BUTTON_SKIP");

            // Menu abandons the run. Skip plays the outro comic first and, when it completes,
            // marks the tutorial as skipped, abandons the run and stops the playlist.
            MonoSingleton<UISimpleModalDialog>.Instance.ShowSimpleModalDialog(confirmationMessage, new string[] { buttonYes, buttonNo }, (i) =>
            {
                switch (i)
                {
                    case 0:
                        Time.timeScale = 1;
                        MonoSingleton<LevelManager>.Instance.AbandonCurrentRun();
                        break;
                    case 1:
                        Time.timeScale = 1;
                        Instantiate(DataHelper.LoadComicPrefab("ComicTutorialOutro")).GetComponentInChildren<ComicController>().SetOnComicCompletedCallback(() =>
                        {
                            MetagameManager.instance.Player.AdventureManager.SkipTutorial();
                            MonoSingleton<LevelManager>.Instance.AbandonCurrentRun();
                            MasterAudio.StopPlaylist();

                        });
                        break;
                }
            }, new bool[] { true, false });
        }
        else
        {
            string confirmationMessage = LocalizationManager.instance.LocalizeString("LEAVE_ADVENTURE_TEXT");
            string secondConfirmationMessage = LocalizationManager.instance.LocalizeString("LEAVE_CONFIRMATION_WITH_PROGRESS");
            string buttonYes = LocalizationManager.instance.LocalizeString("BUTTON_YES");
            string buttonNo = LocalizationManager.instance.LocalizeString("BUTTON_NO");


            // The two messages are joined with a newline. "No" closes the dialog explicitly and
            // allows the access point again.
            MonoSingleton<UISimpleModalDialog>.Instance.ShowSimpleModalDialog(confirmationMessage + "\n" + secondConfirmationMessage, new string[] { buttonYes, buttonNo }, (i) =>
            {
                switch (i)
                {
                    case 0:
                        Time.timeScale = 1;
                        MonoSingleton<LevelManager>.Instance.AbandonCurrentRun();
                        break;
                    case 1:
                        UISimpleModalDialog simpleDialog = FindObjectOfType<UISimpleModalDialog>();

                        if (simpleDialog != null)
                        {
                            simpleDialog.CancelAndCloseModalDialog();
                        }

                        gameCenterAllowed = true;
                        break;
                }
            }, new bool[] { true, false });
        }
    }

    public void SetLocalizationLanguage()
    {
        StartCoroutine(StartGameCoroutine());
    }

    IEnumerator StartGameCoroutine()
    {
        DisallowGameCenter();

        // EN is only the value before TryParse, which sets the out value whether or not parsing
        // succeeds.
        LocalizationManager.LanguageCode languageCode = LocalizationManager.LanguageCode.EN;

        System.Enum.TryParse(selectedLanguage, out languageCode);

        // Saved, so the next start loads the language chosen.
        UserSettings.Language = languageCode;
        LocalizationManager.instance.Load(languageCode);

        // Fades out and waits one second when a FadeScreen exists; otherwise it waits one frame.
        if (MonoSingleton<FadeScreen>.Instance != null)
        {
            MonoSingleton<FadeScreen>.Instance.ShowFadeOut(true);
            yield return new WaitForSeconds(1f);
        }
        else
        {
            yield return null;
        }

        // Packed assets are off on the Windows player, the macOS player and the Windows editor,
        // and on everywhere else. The active scene is then reloaded through
        // TransitionSceneComponent so the new language is applied.
        MetaGameScene.usingPackedAssets = !(Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.WindowsEditor);

        TransitionSceneComponent.TransitionToNextScene("scenes", SceneManager.GetActiveScene().name);

        yield return null;
    }

    public void ShowGameCenter()
    {
        gameCenter.SetActive(true);

        IServiceAchievements achievements = (IServiceAchievements)PlatformManager.Instance.GetService(ServiceType.ACHIEVEMENTS);
        // When the native access point is supported, it is shown at the bottom trailing corner.
        // The Unity object stays active but moves to x = 3000 after its position is saved, so it
        // remains selectable while the native point is drawn.
        if (achievements != null && achievements.SupportsAccessPoint())
        {
            achievements.ShowAccessPointNative(AccessPointLocation.BottomTrailing);

            _gameCenterPos = new Vector2(gameCenter.transform.localPosition.x, gameCenter.transform.localPosition.y);
            gameCenter.transform.localPosition = new Vector3(3000, gameCenter.transform.localPosition.y, 0);
        }
    }

    public void DisallowGameCenter()
    {
        // Clears the flag and hides at once, without waiting for Update.
        gameCenterAllowed = false; 
        this.HideGameCenter();
    }

    public void HideGameCenter()
    {
        gameCenter.SetActive(false);
        
        // If gameCenter was selected, the selection moves to FirstSelected so focus is not left on
        // an inactive object.
        if(EventSystem.current.currentSelectedGameObject == gameCenter)
        {
            EventSystem.current.SetSelectedGameObject(FirstSelected);
        }

        IServiceAchievements achievements = (IServiceAchievements)PlatformManager.Instance.GetService(ServiceType.ACHIEVEMENTS);
        if (achievements != null && achievements.SupportsAccessPoint())
        {
            // Hides the native access point and puts gameCenter back at the position saved by
            // ShowGameCenter.
            achievements.HideAccessPointNative();

            Vector2 pos = _gameCenterPos;
            gameCenter.transform.localPosition = new Vector3(pos.x, pos.y, 0);
        }
    }

    public void OpenGameCenter()
    {
        if (PlatformManager.IsInstanceValid)
        {
            IServiceAchievements achievements = (IServiceAchievements)PlatformManager.Instance.GetService(ServiceType.ACHIEVEMENTS);
            if (achievements != null)
            {
                // Opens the native achievements view and drops native focus from the access point.
                // Update then switches off gameControllerInput while that view is showing.
                achievements.ShowAchievementsNative();
                Debug.Log("GameCenter: defocusing access point native");
                achievements.FocusAccessPointNative(false);
            }
        }

    }

    //When selecting the OpenGameCenter button
    public void GameCenterSelected()
    {
        Debug.Log("Selecting GameCenter Access Point");
        
        if (PlatformManager.IsInstanceValid)
        {
            IServiceAchievements achievements = (IServiceAchievements)PlatformManager.Instance.GetService(ServiceType.ACHIEVEMENTS);
            if (achievements != null && achievements.SupportsAccessPoint())
            {
                // Mirrors the Unity selection onto native focus when the access point is
                // supported. On tvOS, Update also focuses it again if focus is lost while
                // gameCenter is selected.
                achievements.FocusAccessPointNative(true);
            }
        }
    }

    //When deselecting the OpenGameCenter button
    public void GameCenterDeselected()
    {
        Debug.Log("Deselecting GameCenter Access Point");
        
        if (PlatformManager.IsInstanceValid)
        {
            IServiceAchievements achievements = (IServiceAchievements)PlatformManager.Instance.GetService(ServiceType.ACHIEVEMENTS);
            if (achievements != null && achievements.SupportsAccessPoint())
            {
                // Drops native focus from the access point when the button loses the Unity
                // selection.
                achievements.FocusAccessPointNative(false);
            }
        }
    }
}
