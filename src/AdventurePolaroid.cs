/*
 * Drives one adventure card on the atlas table. On Start it reads the active run and the unlock
 * state from the metagame, picks the card's animator pose, and wires controller select and submit
 * events to camera framing and selection. A card is selected through SelectAdventure, either from
 * submit or from a press and release on the table with no drag between them. Selecting may ask to
 * delete another active run before the adventure brief opens. The Set*State methods drive animator
 * states and button interactivity, and IsUnlocking stays true from SetUnlockingState until
 * FinishedUnlocking.
 */
using DarkTonic.MasterAudio;
using DG.Tweening.Plugins.Options;
using Elrizo.Legends.Builds;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Utils;
using Elrizo.Localization;
using System;
using UnityEngine;
using UnityEngine.UI;

public class AdventurePolaroid : MonoBehaviour
{
    public string adventureId;

    public Image lockedImage;

    public bool isInARun = false;
    public Image inARunImage;
    public Image enabledAdventureImage;
    public Material grayScale;

	public bool isTutorialAdventure = false;
    
	[SerializeField]
	private Animator animator;

    public FullMetagameSessionData fullMetagameSessionData;

    public bool IsUnlocking { get; set; }

    bool focusModeActive;
    /// <summary>
    /// Scale of inARunImage as read at the end of Start; Update puts both images back to it when
    /// focus mode turns off.
    /// </summary>
    float originalScale = 1f;

    void Start()
    {
        fullMetagameSessionData = FindObjectOfType<FullMetagameSessionData>();

        var currentAdventure = fullMetagameSessionData.ActiveRunId;

        // A null ActiveRunId never equals a non-null adventureId, so with no active run no card
        // counts as in a run.
        isInARun = currentAdventure == adventureId;

        enabledAdventureImage.enabled = !IsLocked;

        cameraAtlas = FindObjectOfType<CameraAtlasController>();

        if (isInARun)
            cameraAtlas.CenterOnPolaroid(transform.position); // Easy but nasty way to keep the camera over the current adventure polaroid

        if (animator != null)
        {
            // This reduces to IsLocked || IsUnseenUnlocked. An unlocked adventure the player has
            // not yet seen starts in the Locked pose with its button disabled, like a locked one,
            // and this check wins over the InARun pose.
            if (IsLocked || (!IsLocked && IsUnseenUnlocked))
            {
                SetLockedState();
            }
            else if (isInARun)
            {
                animator.Play("InARun", -1, 0f);
            }
            else
            {
                SetUnlockedState();
            }
        }

        var eventsHandler = GetComponent<UIElementEventsHandler>();

        if (eventsHandler != null)
        {
            eventsHandler.onSelect = () => {

                cameraAtlas.FramePointOnCamera(transform.position);
            };

            eventsHandler.onSubmit = () => {

                SelectAdventure();
            };

            foreach (var item in eventsHandler.selectedVisualsGraphic)
            {
                var itemImage = item.GetComponent<Image>();

                if (itemImage != null)
                    AppleTVFocusModeUtils.HeartbeatImage(itemImage);
            }
        }
        
        // Read after the setup above; only the X component is kept, and it is later written to all
        // three axes of both images.
        originalScale = inARunImage.gameObject.GetComponent<RectTransform>().localScale.x;
    }

    void Update()
    {
        // Runs only when the focus-mode flag changes, so the scale is written once per toggle
        // rather than every frame.
        if (BuildFlavors.config.store == "apple" && focusModeActive != AppleTVFocusModeUtils.useFocusModeNavigation)
        {
            focusModeActive = AppleTVFocusModeUtils.useFocusModeNavigation;

            if (focusModeActive)
            {
                var scale = 1.1f;

                inARunImage.gameObject.GetComponent<RectTransform>().localScale = new Vector3(scale, scale, scale);
                enabledAdventureImage.gameObject.GetComponent<RectTransform>().localScale = new Vector3(scale, scale, scale);
            }
            else
            {
                var scale = originalScale;

                inARunImage.gameObject.GetComponent<RectTransform>().localScale = new Vector3(scale, scale, scale);
                enabledAdventureImage.gameObject.GetComponent<RectTransform>().localScale = new Vector3(scale, scale, scale);
            }
        }
    }

    public float timeToCenterCameraOnThisAdventureIcon = 0.78f;

    public void CenterCameraOnAdventureJustUnlocked()
    {
        cameraAtlas.CenterOnPolaroidWithTween(transform.position, 0.78f);
    }

    public bool IsLocked
    {
		get {
			return !MetagameManager.instance.Player.AdventureManager.IsUnlocked(adventureId);
		}
    }

    public bool IsUnseenUnlocked
    {
        get
        {
            return MetagameManager.instance.Player.AdventureManager.GetUnlockedUnseenAdventures().Contains(adventureId);
        }
    }

    DG.Tweening.Core.TweenerCore<Color, Color, ColorOptions> colorTintTweener;

    CameraAtlasController cameraAtlas;

    private void SelectAdventure()
    {
        if (IsLocked)
        {
            return;
        }
        
        cameraAtlas.FramePointOnCamera(transform.position);

        MasterAudio.PlaySound("krl_sfx_mapGeneric_eventOptionButtonFalse");

        var currentAdventure = fullMetagameSessionData.ActiveRunId;

        // Another run is in progress, so the player must confirm losing it before a new brief
        // opens; reselecting the card of the current run skips the dialog.
        if (currentAdventure != null && currentAdventure != adventureId)
        {
            // Show ConfirmationDialog (Are you sure you want to delete the current adventure and start a new one?
            var messageText = LocalizationManager.instance.LocalizeString("START_NEW_ADVENTURE_WHEN_OTHER_WITH_PROGRESS");
            var yes = LocalizationManager.instance.LocalizeString("BUTTON_YES");
            var no = LocalizationManager.instance.LocalizeString("BUTTON_NO");

            MonoSingleton<UISimpleModalDialog>.Instance.ShowSimpleModalDialog(messageText,
                new[] { yes, no },
                (i) => {
                    // Index 0 is the first button, the yes label, and choosing no does nothing.
                    // currentAdventure was captured before DeleteRun, so the lambda still knows
                    // which card held the old run.
                    if (i == 0)
                    {
                        MetagameManager.instance.SaveGameManager.DeleteRun(true);

                        // Refreshes every card in the scene, not just this one, since the deleted
                        // run's badge may be on any of them.
                        FindObjectsOfType<AdventurePolaroid>().ForEach(polaroid => {

                            polaroid.inARunImage.enabled = false;
                            polaroid.enabledAdventureImage.enabled = !polaroid.IsLocked;

                            if (polaroid.adventureId == currentAdventure)
                            {
                                polaroid.SetUnlockedState();
                            }
                        });

                        FindObjectOfType<UIAdventureBrief>().Show(adventureId, null, isTutorialAdventure);
                    }
                },
                new[] { false, false },
                -1);
        }
        else
        {
            FindObjectOfType<UIAdventureBrief>().Show(adventureId, null, isTutorialAdventure);
        }
    }

    bool canSelectPolaroid = true;

    public void OnPressOnTable()
    {
        canSelectPolaroid = true;
    }

    /// <summary>
    /// A drag between press and release cancels the pending selection, so panning the table does
    /// not open an adventure.
    /// </summary>
    public void OnDragOnTable()
    {
        canSelectPolaroid = false;
    }

    public void OnReleaseOnTable()
    {
        if (canSelectPolaroid)
        {
            SelectAdventure();
        }        
    }
    
    public void SetLockedState()
    {
        animator.Play("Locked", -1, 0f);
        
        this.GetComponent<Button>().interactable = false;
    }

    public void SetUnlockingState()
    {
        // Turning the Animator off and on restarts it before the Unlocking state is played from
        // its first frame.
        animator.enabled = false;
        animator.enabled = true;

        animator.Play("Unlocking", -1, 0f);

        // Turns the button back on, undoing what SetLockedState did.
        this.GetComponent<Button>().interactable = true;

        IsUnlocking = true;
    }

    public void SetUnlockedState()
    {
        animator.Play("Unlocked", -1, 0f);
    }

    public void PlayUnlockSound()
    {
        MasterAudio.PlaySound("krl_sfx_mapGeneric_padUnlock_v1");
    }

    public void FinishedUnlocking()
    {
        IsUnlocking = false;
    }
}
