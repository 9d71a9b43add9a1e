/*
 * Drives the adventure briefing window: Show fills in the title, description and map preview for
 * an adventure id, builds the party portraits, and opens the panel through UIManager. Whether a
 * saved run is in progress decides which buttons appear, where focus starts, which difficulty is
 * shown and whether party slots may be changed. Cancel, from the button or from input while no
 * popup is up, resets the session and returns to the main menu. Start, continue and abandon hand
 * off to the session data and the save manager. The open popups are kept in fields so that the
 * cancel check can ignore input while they are showing.
 */
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Model.Metagame.Adventures;
using Elrizo.Legends.Model.Metagame.Heroes;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Map.Screens;
using Elrizo.Legends.View.Metagame.Screens.DifficultySelection;
using Elrizo.Legends.View.Metagame.Screens.HeroRoom;
using Elrizo.Legends.View.Metagame.Screens.ProgressionHelp;
using Elrizo.Localization;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIAdventureBrief : MonoBehaviour, IUIWindow
{
	/// <summary>
	/// Found in Start, so it is null until Start has run.
	/// </summary>
	private FullMetagameSessionData fullMetagameSessionData;
	[SerializeField]
	private Button cancelButton;
	[SerializeField]
	private Button resumeAdventureButton;
	[SerializeField]
	private Button startAdventureButton;
	[SerializeField]
	private Button leaveAdventureButton;
	[SerializeField]
	private Button chooseDifficultyButton;
	[SerializeField]
	private TextMeshProUGUI difficultyTMP;
	[SerializeField]
	private GameObject content;
	[SerializeField]
	private UIHeroRoomCurrentAdventurers currentAdventurers;
	public TextMeshProUGUI title;
	public TextMeshProUGUI description;
	public Image polaroidImage;
	/// <summary>
	/// Its alpha doubles as the window's open state: IsWindowOpen needs exactly 1, and ClosePanel
	/// treats 0 as already closed.
	/// </summary>
	private CanvasGroup rootCanvasGroup;
	private Animator animator;
	private bool isTutorialAdventure;
	/// <summary>
	/// Non-null while the difficulty popup is up; OnDifficultySelected clears it.
	/// </summary>
	private UIDifficultySelectionPopup difficultyPopup;
	/// <summary>
	/// Polaroid that had focus when the window opened; OnCancel gives focus back to it.
	/// </summary>
	private GameObject currentSelectedGameObject;
	private bool _isInteractable;
	private string adventureId;
	public GameObject firstSelected;
	/// <summary>
	/// Non-null while the progression help popup is up; its close callback clears it.
	/// </summary>
	private UIProgressionHelpPopup helpPopup;

	/// <summary>
	/// Starts hidden and registers under "metagame_select_party" with a visibility matrix covering
	/// the main menu and hero room windows; registration is skipped when no UIManager exists.
	/// </summary>
	void Awake()
	{
		rootCanvasGroup = GetComponent<CanvasGroup>();
		rootCanvasGroup.CanvasGroupActive(false, false);
		UIManager uiManager = UIManager.Instance;
		UIManager.WindowsVisibilityMatrix onShowWindow = new UIManager.WindowsVisibilityMatrix();
		onShowWindow.onShowWindow = new List<KeyValuePair<string, UIManager.WindowsVisibilityMatrixDef>>{
			new KeyValuePair<string, UIManager.WindowsVisibilityMatrixDef>("metagame_main_menu", new UIManager.WindowsVisibilityMatrixDef(false, false)),
			new KeyValuePair<string, UIManager.WindowsVisibilityMatrixDef>("metagame_hero_room", new UIManager.WindowsVisibilityMatrixDef(false, false))
		};
		if (uiManager != null)
			uiManager.RegisterWindow("metagame_select_party", this, false, true, onShowWindow, 0);
	}

	void Start()
	{
		fullMetagameSessionData = FindObjectOfType<FullMetagameSessionData>();
		currentAdventurers.adventurerSelected = AdventurerSelected;
		// The animator lookup is deferred through Invoke, and OpenPanel calls animator.Play, so it
		// relies on Init having run first.
		Invoke(nameof(Init), 0f);
	}
	
	private void Init()
	{
		animator = GetComponent<Animator>();
	}

	/// <summary>
	/// The adventure id and tutorial flag are stored before SetupParty and OpenWindow because
	/// OpenPanel reads isTutorialAdventure. The party is set up with no shake, punch or flash.
	/// </summary>
	public void Show(string adventureId, Sprite icon, bool isTutorialAdventure = false)
	{
		this.isTutorialAdventure = isTutorialAdventure;
		this.adventureId = adventureId;
		title.SetLocalizableText(LocalizationHelper.AdventureBriefTitle(adventureId));
		description.SetLocalizableText(LocalizationHelper.AdventureBriefDescription(adventureId));
		polaroidImage.sprite = DataHelper.LoadMapPreview(adventureId);

		SetupParty(false, false, false, isTutorialAdventure);
		
		OpenWindow();
	}
	
	/// <summary>
	/// True while the help popup, the difficulty popup or a visible modal dialog is up.
	/// </summary>
	bool IsShowingAPopup
	{
		get
		{
			return helpPopup != null || 
			       difficultyPopup != null || 
			       (MonoSingleton<UISimpleModalDialog>.IsInstanceValid && MonoSingleton<UISimpleModalDialog>.Instance.IsVisible);
		}
	}
	
	/// <summary>
	/// Cancel input counts only while the window is open and no popup is showing, so a Cancel meant
	/// to close a popup does not also leave the brief.
	/// </summary>
	void LateUpdate()
	{
		if (IsWindowOpen())
		{
			if (Input.GetButtonDown("Cancel") && !IsShowingAPopup)
				OnCancel();
		}
	}

	/// <summary>
	/// Example: with a run in progress, resume and leave are shown and start and difficulty are
	/// hidden. With no run outside the tutorial, start and difficulty are shown.
	/// </summary>
	void OpenPanel()
	{
		rootCanvasGroup.CanvasGroupActive(true, true);
		
		var cameraAtlasController = FindObjectOfType<CameraAtlasController>();
		
		if (cameraAtlasController != null)
		{
			cameraAtlasController.DisableInteraction();
		}

		var hasRunInProgress = MetagameManager.instance.SaveGameManager.HasRunInProgress();
		resumeAdventureButton.gameObject.SetActive(hasRunInProgress);
		startAdventureButton.gameObject.SetActive(!hasRunInProgress);
		leaveAdventureButton.gameObject.SetActive(hasRunInProgress);
		chooseDifficultyButton.gameObject.SetActive(!hasRunInProgress && !isTutorialAdventure);

		// Must come after the SetActive calls, because only active buttons take part in the size
		// consolidation.
		AdjustButtonSizes();

		difficultyTMP.transform.parent.gameObject.SetActive(!isTutorialAdventure);

		animator.Play("Opening", -1, 0);

        // Selection waits for the end of the frame through DelaySelect, after the buttons have
        // been toggled.
        if (!hasRunInProgress)
        {
            StartCoroutine(DelaySelect(startAdventureButton.gameObject));
        }
        else
        {
            StartCoroutine(DelaySelect(resumeAdventureButton.gameObject));
        }
        
        // If exactly one portrait holds a hero, only the legend slot is wired, straight down to
        // the start or resume button.
        UpdatePartyHeroBarNavigation(currentAdventurers.portraits.Count(portrait => portrait.HeroId != null) == 1);

        RefreshDifficulty();
	}

	/// <summary>
	/// Collects the LocalizationComponent of each active button and consolidates their font sizes.
	/// </summary>
	void AdjustButtonSizes()
	{
		var buttons = new List<Button> { resumeAdventureButton, startAdventureButton, leaveAdventureButton, chooseDifficultyButton };
		
		LocalizationComponent.ConsolidateFontSizes(
			buttons
				.Where(button => button.gameObject.activeSelf)
				.Select(button => button.GetComponentInChildren<LocalizationComponent>())
				.ToList()
		);
	}

	public void RefreshLocalization()
	{
		StartCoroutine(DelayedAdjustButtonSizes()); // Run next frame
	}
	
	/// <summary>
	/// A run in progress shows the guild's difficulty. Otherwise the player's selected difficulty
	/// is shown.
	/// </summary>
	public void RefreshDifficulty() 
	{
		var difficulty = MetagameManager.instance.SaveGameManager.HasRunInProgress() 
			? MetagameManager.instance.GuildManager.Difficulty 
			: MetagameManager.instance.Player.AdventureManager.SelectedAdventureDifficulty;

		difficultyTMP.SetLocalizableText(LocalizationHelper.DifficultyTitle(difficulty));
	}
	
	/// <summary>
	/// Keeps a reference to the popup so IsShowingAPopup suppresses cancel. It passes in the
	/// current selection and a callback.
	/// </summary>
	public void ChangeDifficulty()
	{
		var popupGameObject = Instantiate(DataHelper.LoadDifficultySelectionPopup());
		difficultyPopup = popupGameObject.GetComponentInChildren<UIDifficultySelectionPopup>();
		difficultyPopup.Show(MetagameManager.instance.Player.AdventureManager.SelectedAdventureDifficulty, OnDifficultySelected);
	}

	/// <summary>
	/// Saves the choice, updates the label and clears the popup reference.
	/// </summary>
	void OnDifficultySelected(AdventureDifficulty difficulty)
	{
		MetagameManager.instance.Player.AdventureManager.SelectedAdventureDifficulty = difficulty;
		RefreshDifficulty();
		difficultyPopup = null;
	}

	/// <summary>
	/// Portraits get explicit up/down navigation with left and right cleared.
	/// </summary>
	void UpdatePartyHeroBarNavigation(bool justLegendEnabled)
	{
		// modify navigation to skip the parts when not having a companion hero

		if (justLegendEnabled)
		{
			// jump: [legend] -> startAdventureButton
			var legendButton = currentAdventurers.portraits[0].GetComponent<Button>();
            // The existing up target is kept and only down is redirected.
            legendButton.navigation = new Navigation
            {
                mode = Navigation.Mode.Explicit,
                selectOnLeft = null,
                selectOnRight = null,
                selectOnUp = legendButton.navigation.selectOnUp,
                selectOnDown = startAdventureButton.IsActive()
                    ? startAdventureButton
                    : resumeAdventureButton
            };
		}
		else
		{
			// Only filled portraits are chained, so empty slots are skipped. Example: with slots 0
			// and 2 filled, slot 0 moves down to slot 2, and slot 2 moves down to start or resume.
			var adventurers = currentAdventurers.portraits.Where(portrait => portrait.HeroId != null).ToList();
			
			for (var i = 0; i < adventurers.Count; i++)
			{
				var obj = adventurers[i].GetComponent<Button>();
                obj.navigation = new Navigation
                {
                    mode = Navigation.Mode.Explicit,
                    selectOnLeft = null,
                    selectOnRight = null,
                    selectOnUp = i == 0 ? cancelButton : adventurers[i - 1].GetComponent<Button>(),
                    selectOnDown = i == adventurers.Count - 1
                        ? startAdventureButton.IsActive() ? startAdventureButton : resumeAdventureButton
                        : adventurers[i + 1].GetComponent<Button>()
                };
			}
		}
	}

	/// <summary>
	/// The early return stops camera interaction being re-enabled when the window is already
	/// hidden.
	/// </summary>
	void ClosePanel()
	{
		if(rootCanvasGroup.alpha == 0)
			return;
		
		rootCanvasGroup.CanvasGroupActive(false);
		
		var cameraAtlasController = FindObjectOfType<CameraAtlasController>();
		
		if (cameraAtlasController != null)
		{
			cameraAtlasController.EnableInteraction();
		}
	}

	/// <summary>
	/// Only a focused polaroid is remembered. Passing true skips the UIManager notification and
	/// only shows the panel.
	/// </summary>
	public void OpenWindow(bool justOpenThisWindow = false)
	{
		if (EventSystem.current.currentSelectedGameObject != null && EventSystem.current.currentSelectedGameObject.GetComponent<AdventurePolaroid>() != null) 
			currentSelectedGameObject = EventSystem.current.currentSelectedGameObject;
		if(!justOpenThisWindow)
			UIManager.Instance.OnShowWindow(this);
		OpenPanel();
	}

	/// <summary>
	/// Passing true skips the UIManager notification and only hides the panel.
	/// </summary>
	public void CloseWindow(bool justCloseThisWindow = false)
	{
		if(!justCloseThisWindow)
			UIManager.Instance.OnHideWindow(this);
		ClosePanel();
	}

	public bool IsWindowOpen()
	{
		return rootCanvasGroup.alpha == 1;
	}

	/// <summary>
	/// Setting this flips both raycast blocking and interactability on the CanvasGroup.
	/// </summary>
	public bool IsInteractable
	{
		get { return _isInteractable; }
		set
		{
			var canvasGroup = GetComponent<CanvasGroup>();
			canvasGroup.blocksRaycasts = value;
			canvasGroup.interactable = value;
			_isInteractable = value;
		}
	}

	public GameObject FirstSelected
	{
		get
		{
			return firstSelected;
		}
		set
		{
			firstSelected = value;
		}
	}

	/// <summary>
	/// Focus goes back to the remembered polaroid one frame later, and only when the focus-mode
	/// helper allows it.
	/// </summary>
	public void OnCancel()
	{
		fullMetagameSessionData.ResetSession();
		FindObjectOfType<UIMainMenu>().OpenWindow();
		
        if (AppleTVFocusModeUtils.ShouldRestoreSelection(currentSelectedGameObject))
        {
            StartCoroutine(DelaySelect(currentSelectedGameObject));
        }
	}

	public void OnStartAdventure()
	{
		StartCoroutine(StartAdventureCoroutine());
	}

	/// <summary>
	/// The help popup appears once. The coroutine waits until it is closed, marks it as seen, and
	/// then starts the adventure. The DataHolder gives the close callback a shared flag that the
	/// WaitUntil can read.
	/// </summary>
	IEnumerator StartAdventureCoroutine()
	{
		if (!MetagameManager.instance.Player.AchievementManager.IsCompleted("seen_progression_popup"))
		{
			var isDone = new DataHolder<bool>();
			isDone.data = false;
			
			var popupGameObject = Instantiate(DataHelper.LoadProgressionHelpPopup());
			helpPopup = popupGameObject.GetComponentInChildren<UIProgressionHelpPopup>();
			helpPopup.Show(() => {
				isDone.data = true;
				helpPopup = null;
			});
			
			yield return new WaitUntil(() => isDone.data);

			MetagameManager.instance.Player.AchievementManager.IncrementProgress("seen_progression_popup", 1);
		}
		
		fullMetagameSessionData.AdventureStartNew(adventureId);
	}

	public void OnAbandonAdventure()
	{
		var msg = LocalizationManager.instance.LocalizeString("ABANDON_ADVENTURE_WITH_PROGRESS");
		var okTxt = LocalizationManager.instance.LocalizeString("BUTTON_YES");
		var cancelTxt = LocalizationManager.instance.LocalizeString("BUTTON_NO");

		// Button index 0 is the yes answer.
		MonoSingleton<UISimpleModalDialog>.Instance.ShowSimpleModalDialog(
			msg,
			new[] { okTxt, cancelTxt },
			(i) =>
			{
				if (i == 0)
				{
					MetagameManager.instance.SaveGameManager.DeleteRun();

					// Clears the in-run marker on every polaroid, enables each image according to
					// its lock state, and puts this adventure's polaroid back to its unlocked
					// state before returning to the menu.
					var polaroids = FindObjectsOfType<AdventurePolaroid>();
					polaroids.ForEach((polaroid) =>
					{
						polaroid.inARunImage.enabled = false;
						polaroid.enabledAdventureImage.enabled = !polaroid.IsLocked;
						if (polaroid.adventureId == adventureId)
						{
							polaroid.SetUnlockedState();
						}
					});
					
					OnCancel();
				}
			},
			new[] { false, false },
			-1
		);
	}

	/// <summary>
	/// Picks the party source. Outside the tutorial it uses the roster party when there is no run
	/// and every current hero when there is one, with flash. In the tutorial it uses only "Gerald"
	/// when there is no run, otherwise every hero. The tutorial always flashes.
	/// </summary>
	public void SetupParty(bool withShake = false, bool withPunch = false, bool withFlash = false, bool isTutorialAdventure = false)
	{
		List<string> adventurers;
		
		var _withFlash = isTutorialAdventure;

		if (isTutorialAdventure == false)
		{
			if (MetagameManager.instance.SaveGameManager.HasRunInProgress() == false)
			{
				adventurers = MetagameManager.instance.Player.HeroRosterManager.Party;
			}
			else
			{
				adventurers = MetagameManager.instance.HeroManager.GetAllHeroes().Select(hero => hero.unitDefinition.uniqueId).ToList();
				_withFlash = true;
			}
		}
		else
		{
			if (MetagameManager.instance.SaveGameManager.HasRunInProgress() == false)
			{
				adventurers = new List<string> { "Gerald" };
			}
			else
			{
				adventurers = MetagameManager.instance.HeroManager.GetAllHeroes().Select(hero => hero.unitDefinition.uniqueId).ToList();			
			}
		}

		for (var i = 0; i < adventurers.Count; i++)
		{
			var heroId = adventurers[i];
			currentAdventurers.SetHero(i, heroId, DataHelper.LoadMiniPortrait(heroId), withFlash, _withFlash);

			if (withShake)
			{
				currentAdventurers.ShakePortrait(i);
			}
			else if (withPunch)
			{
				// Slot 0 punches at once and the others after 0.13f.
				currentAdventurers.PunchPortrait(i, i == 0 ? 0f : 0.13f);
			}
		}
		
		// Clears the unused slots downward from 3. Example: with two heroes, slots 3 and 2 are
		// emptied. With four or more, nothing is cleared.
		for (var i = 3; i > adventurers.Count - 1; i--)
		{
			currentAdventurers.SetHero(i, null, null, false);
		}

		startAdventureButton.interactable = true;
	}

	/// <summary>
	/// Selecting a slot opens the hero room for that slot unless replacement is blocked.
	/// </summary>
	void AdventurerSelected(int index, string heroId)
	{
		// Do not allow hero replacement when there's a run in progress 
		if(MetagameManager.instance.SaveGameManager.HasRunInProgress() || isTutorialAdventure)
		{
			// If there's only Gerald, that's exceptionally allowed.
			if (MetagameManager.instance.HeroManager.GetAllHeroes().Select(hero => hero.unitDefinition.uniqueId).ToList().Count >= index + 1 || isTutorialAdventure)
			{
				var tutorialMsg = LocalizationManager.instance.LocalizeString("CHANGING_GERALD_ON_TUTORIAL");
				var normalMsg = LocalizationManager.instance.LocalizeString("PARTY_ADVENTURE_IN_PROGRESS");

				// The tutorial message is used only for slot 0 in the tutorial when no run exists.
				var msg = isTutorialAdventure && index == 0 && MetagameManager.instance.SaveGameManager.HasRunInProgress() == false ? tutorialMsg : normalMsg;
				currentAdventurers.ShowMessageTooltip(index, msg);
			}
			return;
		}

		// Indexes 0 to 2 map to the legend and the two companions. Any other index maps to None.
		fullMetagameSessionData.unitSelecting = index switch
		{
			0 => FullMetagameSessionData.PartyUnitSelecting.Legend,
			1 => FullMetagameSessionData.PartyUnitSelecting.LeftCompanion,
			2 => FullMetagameSessionData.PartyUnitSelecting.RightCompanion,
			_ => FullMetagameSessionData.PartyUnitSelecting.None
		};
		
		FindObjectOfType<UIHeroRoom>().OpenWindow();
	}

	public void OnContinueAdventure()
	{
		fullMetagameSessionData.AdventureContinue();
	}
	
    /// <summary>
    /// Waiting for the end of the frame lets the layout and button activation settle before focus
    /// is set.
    /// </summary>
    IEnumerator DelaySelect(GameObject select)
	{
		yield return new WaitForEndOfFrame();
		EventSystem.current.SetSelectedGameObject(select);
	}

	private IEnumerator DelayedAdjustButtonSizes()
	{
		yield return null;
		AdjustButtonSizes();
	}
}
