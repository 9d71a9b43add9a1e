using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

using Elrizo.Legends;
using Elrizo.Legends.Controller.Game;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Utils;

using DG.Tweening;
using Elrizo.Legends.Builds;
using Elrizo.Legends.Services.Analytics;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Drives cinematic playback: HUD and camera handover, cinematic bars, hold-to-skip with a fade,
/// and a continue button callback.
/// </summary>
public class CinematicManagerComponent : MonoSingleton<CinematicManagerComponent>
{
    public GameObject curtain;
    public bool autoShowHud = true;
    public bool isCinematicRunning;
    public bool exitToMap;

    /// <summary>
    /// Every change is logged with the frame number so the skip sequence can be traced.
    /// </summary>
    bool waitingForSkipping
    {
        get => innerWaitingForSkipping;
        set
        {
            Debug.Log($"SKIP{Time.frameCount}: Setting WaitingForSkipping to {value}");
            innerWaitingForSkipping = value;
        }
    }

    public bool WaitingForSkipping => waitingForSkipping;

    public string ChainNextQuest { get; set; }

    public GameObject canvasHUDBars;
    public GameObject cinematicBarTop;
    public GameObject cinematicBarBottom;

    public GameObject blackScreen;
    public GameObject fightImage;
    public Transform mainCamera;

    public GameObject continueButton; 
    public GameObject skipCinematicButton;

    public Image fadeScreen;

    bool skipped;
    bool innerWaitingForSkipping;

    Coroutine showSkipButtonCoroutine;

    // Skip with press/release
    public float pressAndHoldTime = 1f;
    public Image circleImage;
    public CanvasGroup skipCanvasGroup;

    [NonSerialized]
    public bool userUsedSkip;
    [NonSerialized]
    public bool userUsedSkipLast;
    [NonSerialized]
    public string lastCinematicName;

    private Tweener fillAmountTween = null;

    private Action continueButtonClicked;
    
    public GameObject curtainOverWorld;
    
    public GameObject firstSelected;

    // Use this for initialization
    void Start()
    {
        skipCinematicButton.SetActive(false);
        circleImage.fillAmount = 0f;
        skipCanvasGroup.alpha = 0f;

        if (LevelManager.Instance.runCinematics)
        {
            cinematicBarTop.GetComponent<RectTransform>().anchoredPosition.Set(0, 70);
            cinematicBarBottom.GetComponent<RectTransform>().anchoredPosition.Set(0, 0);

            cinematicBarTop.SetActive(true);
            cinematicBarBottom.SetActive(true);

            return;
        }
        else
        {
            // With cinematics off the component disables itself; its public methods can still be
            // called.
            enabled = false;
            return;
        }
    }

    #region Cinematic Bars
    public float ShowFadeScreen(bool fadeIn)
    {
        // Fixed at 1 second in both directions, so callers can wait on the returned value.
        var duration = 1f;
        if (fadeIn)
        {
            FadeScreen.Instance.ShowFadeIn();
        }
        else
        {
            FadeScreen.Instance.ShowFadeOut(true);
        }
        return duration;
    }
    public Tweener ShowCinematicBars()
    {
        // Both bars tween for 0.5 s, so waiting on the returned bottom tween also covers the top
        // one.
        var tweener1 = cinematicBarTop.GetComponent<RectTransform>().DOAnchorPosY(0.61f, 0.5f).SetDelay(0).SetEase(Ease.InOutSine);
        return cinematicBarBottom.GetComponent<RectTransform>().DOAnchorPosY(70f, 0.5f).SetDelay(0).SetEase(Ease.InOutSine);
    }
    public void StartCinematicHud(bool hideCinematicBars)
    {
        Camera mainCamera = Camera.main;
        // Clamp before the cinematic camera takes over adjustment, so it starts inside the allowed
        // bounds.
        mainCamera.transform.position = CameraBase.Instance.ClampTargetCameraPosition(mainCamera.transform.position);
        Events.instance.Raise(new UnitTargettingDisabled());
        if (hideCinematicBars)
        {
            PowerBarsVisibility.Instance.HideHud(false).OnComplete(() =>
            {

            });
        }
        // Camera adjustment moves from the gameplay camera to the cinematic camera;
        // EndCinematicHud hands it back.
        CameraBase.Instance.gameplayCamera.CameraAdjust = false;
        CameraBase.Instance.cinematicCamera.CameraAdjust = true;
        CameraBase.Instance.checkEncounterLimits = true;
    }
    public Tweener HideCinematicBars() 
    {
        var tweener1 = cinematicBarTop.GetComponent<RectTransform>().DOAnchorPosY(70f, 0.5f).SetDelay(0).SetEase(Ease.InOutSine);
        return cinematicBarBottom.GetComponent<RectTransform>().DOAnchorPosY(0f, 0.5f).SetDelay(0).SetEase(Ease.InOutSine);
            
    }

    public void EndCinematicHud(bool hideBars = false)
    {
        if (hideBars)
        {
            isCinematicRunning = false;
            if (!exitToMap && autoShowHud)
            {
                PowerBarsVisibility.Instance.ShowHud();
            }
        }
        else
        {
            isCinematicRunning = false;
        }

        // A taken-over gameplay camera stays without adjustment; its owner decides when it
        // resumes.
        if (!CameraBase.Instance.gameplayCamera.TakenOver)
        {
            CameraBase.Instance.gameplayCamera.CameraAdjust = true;
        }
        CameraBase.Instance.cinematicCamera.CameraAdjust = false;
    }
    #endregion Cinematic Bars

    #region Runs
    IEnumerator RunCinematicCoroutine(Cinematic cinematic, bool hideCinematicBars)
    {
        userUsedSkipLast = false;
        // A null name is recorded as "UNKNOWN".
        lastCinematicName = cinematic.name ?? "UNKNOWN";
        
        // Start only after the initiative bar has stopped tweening.
        while (InitiativeBar.initiativeInst.tweening)
        {
            yield return new WaitForEndOfFrame();
        }
        
        StartCinematicHud(hideCinematicBars);

        isCinematicRunning = true;

        IEnumerator enumerator = cinematic.run(null);

        if (BuildFlavors.config.game.skipEnabled)
        {
            showSkipButtonCoroutine = StartCoroutine(ShowSkipButton());
        }

        Debug.Log($"SKIP{Time.frameCount}: RunCinematic - PRE");

        // Values the cinematic yields are not forwarded; it advances one step per frame. MoveNext
        // runs before the flag check, so one more step executes after isCinematicRunning turns
        // false.
        while (enumerator.MoveNext() && isCinematicRunning)
        {
            yield return null;
        }

        Debug.Log($"SKIP{Time.frameCount}: RunCinematic - POST");

        // Runs before the wait below: if a skip happened, its fade-back is what clears
        // waitingForSkipping.
        FinishSkip();
        Debug.Log($"SKIP{Time.frameCount}: RunCinematic - POST FINISH");

        // After a skip, the HUD is restored only once the fade-back has finished.
        while (waitingForSkipping)
        {
            Debug.Log($"SKIP{Time.frameCount}: RunCinematic - WWAITING");
            yield return null;
        }

        Debug.Log($"SKIP{Time.frameCount}: RunCinematic - POST WAITING");

        EndCinematicHud(hideCinematicBars);
    }

    public void SkipCinematic()
    {
        // Blocks repeated skips until FinishSkip clears the flag.
        if (skipped)
        {
            Debug.Log($"SKIP{Time.frameCount}: SkipCinematic - AlreadySkipped");
            return;
        }

        Debug.Log($"SKIP{Time.frameCount}: SkipCinematic");

        userUsedSkip = true;
        userUsedSkipLast = true;

        skipped = true;
        waitingForSkipping = true;
        skipCinematicButton.SetActive(false);
        skipCanvasGroup.alpha = 0;
        AudioController.Instance.FadeOutSounds(0.5f);
        fadeScreen.DOFade(1f, 0.5f).OnComplete(() =>
        {
            Debug.Log($"SKIP{Time.frameCount}: SkipCinematic-DoFade");
            // Time scale changes only once the screen is fully covered.
            Time.timeScale = Cinematic.timeScaleMultiplier;
        });
    }

    public void PressSkipCinematic()
    {
        if (skipped)
            return;
        SkipCinematic();
    }

    void SkipWithPressAndHold()
    {
        if (circleImage != null)
        {
            circleImage.color = circleImage.color.WithA(0);
            // Circle fades in from 0.3 s to 1 s; fill runs for pressAndHoldTime after the same 0.3
            // s delay, e.g. 1 s hold skips at 1.3 s.
            circleImage.DOFade(1f, 1f - 0.3f).SetDelay(0.3f);
            fillAmountTween = DOTween.To((x) => { circleImage.fillAmount = x; }, circleImage.fillAmount, 1f, this.pressAndHoldTime).OnComplete(() =>
                {
                    circleImage.fillAmount = 1f;
                    SkipCinematic();
                }).SetDelay(0.3f);
        }

    }

    public void ReleaseSkipCinematic()
    {
        if (skipped)
            return;

        if (fillAmountTween != null)
            fillAmountTween.Kill();
        circleImage.DOFade(0f, 0.7f);
        // Releasing drains from the current fill in a third of the hold time, e.g. 1 s hold gives
        // about 0.33 s.
        fillAmountTween = DOTween.To((x) => { circleImage.fillAmount = x; },
            circleImage.fillAmount, 0, this.pressAndHoldTime / 3f).OnComplete(() =>
            { circleImage.fillAmount = 0f; });
    }

    IEnumerator ShowSkipButton()
    {
        skipCinematicButton.SetActive(true);
        firstSelected = skipCinematicButton.transform.Find("BkgImage").gameObject;
        // The button is active but transparent for 1.5 s, then fades in over 0.7 s.
        yield return new WaitForSeconds(1.5f);
        skipCanvasGroup.DOFade(1f, 0.7f);
        showSkipButtonCoroutine = null;
    }

    public void FinishSkip()
    {
        Debug.Log($"SKIP{Time.frameCount}: FinishSkip");
        if (fillAmountTween != null)
            fillAmountTween.Kill();

        if (showSkipButtonCoroutine != null)
        {
            Debug.Log($"SKIP{Time.frameCount}: FinishSkip - StopCoroutine");
            StopCoroutine(showSkipButtonCoroutine);
        }

        
        skipCinematicButton.SetActive(false);
        skipCanvasGroup.alpha = 0f;
        circleImage.fillAmount = 0f;

        if (skipped)
        {
            Debug.Log($"SKIP{Time.frameCount}: FinishSkip - Skipped");
            skipped = false;
            // Time scale is reset first, and the fade ignores time scale via SetUpdate(true).
            Time.timeScale = 1f;
            // Kills a pending skip fade so its OnComplete cannot reapply the multiplier after the
            // reset.
            fadeScreen.DOKill();
            fadeScreen.DOFade(0f, 0.5f).OnComplete(() =>
            {
                Debug.Log($"SKIP{Time.frameCount}: FinishSkip - Skipped - DoFade");
                waitingForSkipping = false;
                AudioController.Instance.FadeInSounds(0.5f);
            }).SetUpdate(true);
        }
    }

    public void RunCinematic(Cinematic cinematic, bool hideCinematicBars = true)
    {
        StartCoroutine(RunCinematicCoroutine(cinematic, hideCinematicBars));
    }

    /// <summary>
    /// Runs without HUD changes, skip button or running flag, and always plays to completion.
    /// </summary>
    IEnumerator RunLightWeightCinematicCoroutine(Cinematic cinematic)
    {
        while (InitiativeBar.initiativeInst.tweening)
        {
            yield return new WaitForEndOfFrame();
        }

        IEnumerator cinematicEnumerator = cinematic.run(null);

        while (cinematicEnumerator.MoveNext())
        {
            yield return null;
        }
    }

    public void RunLightWeightCinematic(Cinematic cinematic)
    {
        StartCoroutine(RunLightWeightCinematicCoroutine(cinematic));
    }

    #endregion Runs

    #region Continue
    public void ShowContinueButton(Action onComplete)
    {
        continueButton.SetActive(true);
        continueButtonClicked = onComplete;
        firstSelected = continueButton;
        // Gives the button focus for controller or keyboard input.
        EventSystem.current.SetSelectedGameObject(continueButton);
    }

    public void ContinueButtonClick()
    {
        // Needs ShowContinueButton to have set the callback; a null callback throws here.
        continueButtonClicked();
        continueButton.SetActive(false);
        if (fightImage != null)
        {
            fightImage.GetComponent<FightSignsComponent>().HideImage();
        }
    }
    #endregion

    public GameObject FirstSelected
    {
        get => firstSelected;
        set => firstSelected = value;
    }
}
