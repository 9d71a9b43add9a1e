/*
 * Runs the hero room window: the player browses the hero roster in a bar, inspects one hero in a
 * detail view, and assigns heroes to party slots, with legends going to slot 0 and companions to
 * the later slots. Awake registers the window with UIManager. Start wires the hero bar, party
 * panel and detail view callbacks back into this class and defers Init. OpenWindow then calls
 * OpenPanel, which calls LoadData to apply lock states and the saved party. Choosing a companion
 * sets selectingTargetSlot until a slot is clicked or LateUpdate cancels the choice. OnDone copies
 * the displayed party into the saved one and leaves to the main menu or the adventure brief.
 */
using DarkTonic.MasterAudio;
using DG.Tweening;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Map.Screens;
using Elrizo.Legends.View.Metagame.Screens.ProgressionHelp;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Elrizo.Legends.View.Metagame.Screens.HeroRoom
{
	public class UIHeroRoom : MonoBehaviour, IUIWindow
	{
		/// <summary>
		/// Found in Start; its unitSelecting value decides in OnDone which window the room returns
		/// to.
		/// </summary>
		private FullMetagameSessionData fullMetagameSessionData;

		public GameObject content;
		public UIHeroRoomHeroBar heroBar;
		public UIHeroRoomCurrentAdventurers currentAdventurers;
		public UIHeroRoomHeroData heroData;

		/// <summary>
		/// Filled in Init from the roster config; membership in legends decides whether a chosen
		/// hero goes straight to slot 0 or needs a target slot.
		/// </summary>
		private List<string> legends;
		private List<string> companions;

		private bool _isInteractable;
		public bool newVersion;
		/// <summary>
		/// True from the moment a companion is chosen until it is placed or the choice is
		/// cancelled; while true, clicking a party portrait places the hero instead of opening its
		/// details.
		/// </summary>
		private bool selectingTargetSlot;
		private CanvasGroup rootCanvasGroup;
		private Animator animator;
		public GraphicRaycaster grPortraitCompanion1, grPortraitCompanion2;
		/// <summary>
		/// Selection captured when the window opens or the detail view opens, and reselected
		/// through DelaySelect when that view or window closes.
		/// </summary>
		private GameObject currentSelectedGameObject;
		public Button heroDetailBackButton, heroRosterBackButton;

		/// <summary>
		/// Overlay faded in only while a companion's target slot is being chosen; every exit path
		/// kills its tween and zeroes alpha, interactable and blocksRaycasts.
		/// </summary>
		public CanvasGroup highlightingTargetPortraits;

		public GameObject firstSelected;

		/// <summary>
		/// Non-null only while the progression help popup is up, so LateUpdate does not treat that
		/// popup's Cancel as cancelling slot selection.
		/// </summary>
		private UIProgressionHelpPopup helpPopup;

		/// <summary>
		/// Created once by AddDebugPanel and reused on later opens; it is enabled only while the
		/// detail view shows.
		/// </summary>
		private DebugPanelTab heroDebugTab;

		private void Awake()
		{
			// The companion portraits stay unclickable until OpenPanel enables these raycasters,
			// and ClosePanel turns them off again.
			this.grPortraitCompanion1.enabled = false;
			this.grPortraitCompanion2.enabled = false;

			this.rootCanvasGroup = GetComponent<CanvasGroup> ();
			this.rootCanvasGroup.CanvasGroupActive(false);
			// Lists three window keys, each marked not visible and not interactable under
			// onShowWindow, and passes them to UIManager when this window registers.
			UIManager.WindowsVisibilityMatrix visibilityMatrix = new UIManager.WindowsVisibilityMatrix () {
				onShowWindow = new List<KeyValuePair<string, UIManager.WindowsVisibilityMatrixDef>> () {
					new KeyValuePair<string, UIManager.WindowsVisibilityMatrixDef> ("metagame_select_party",
						new UIManager.WindowsVisibilityMatrixDef () {
							isVisible = false,
							isInteractable = false
						}),
					new KeyValuePair<string, UIManager.WindowsVisibilityMatrixDef> ("metagame_main_menu",
						new UIManager.WindowsVisibilityMatrixDef () {
							isVisible = false,
							isInteractable = false
						}),
					new KeyValuePair<string, UIManager.WindowsVisibilityMatrixDef> ("metagame_arena", new UIManager.WindowsVisibilityMatrixDef () {
						isVisible = false,
						isInteractable = false
					})
				}
			};
			MonoSingleton<UIManager>.Instance.RegisterWindow (
				"metagame_hero_room",
				(IUIWindow)this,
				visibilityMatrix: visibilityMatrix);
		}

		private void Start()
		{
			this.fullMetagameSessionData = FindObjectOfType<FullMetagameSessionData> ();

			this.heroBar.heroClicked = HeroSelectedInHeroBar;
			this.heroBar.doneAction = () => OnDone ();
			this.currentAdventurers.adventurerSelected = HeroSelectedInCurrentAdventurers;
			this.heroData.heroSelected = HeroSelectedForParty;
			this.heroData.doneAction = () => this.ShowHeroDetail (false);
			// Invoke with zero delay runs Init on a later update instead of inside Start.
			Invoke ("Init", 0f);
		}

		public void Init()
		{
			this.animator = GetComponent<Animator> ();
			this.heroData.gameObject.SetActive (true);
			this.heroBar.gameObject.SetActive (true);
			// Clears the bar before repopulating it, so calling Init again does not add the heroes
			// twice.
			this.heroBar.Reset ();

			this.legends = MetagameManager.instance.Player.HeroRosterManager.HeroRosterConfig.legends.Select (config => config.id).ToList();
			this.companions = MetagameManager.instance.Player.HeroRosterManager.HeroRosterConfig.companions.Select (config => config.id).ToList();
			// Union drops duplicate ids, so an id listed as both legend and companion gets one bar
			// entry and the legend border.
			foreach (string heroId in this.legends.Union(companions))
			{
				Sprite avatar = DataHelper.LoadBigPortrait (heroId);
				// Ids found in the legends list get the legend border, the others the companion one.
				this.heroBar.AdHero (heroId, avatar, isLegend: this.legends.Contains(heroId));
			}
			this.heroData.Init ();

			this.UpdatePartyHeroBarNavigation (false);

			// Flipping the flag twice leaves it at its original value; only the two property
			// assignments themselves take effect.
			this.rootCanvasGroup.interactable = !this.rootCanvasGroup.interactable;
			this.rootCanvasGroup.interactable = !this.rootCanvasGroup.interactable;
		}

		private void LoadData()
		{
			// Lock state is refreshed for every hero in allOrdered on each open, because heroes
			// can be unlocked or locked between visits.
			foreach (string heroId in MetagameManager.instance.Player.HeroRosterManager.HeroRosterConfig.allOrdered.Select (config => config.id))
			{
				bool isLocked = !MetagameManager.instance.Player.HeroRosterManager.IsUnlocked (heroId);
				this.heroBar.SetLocked (heroId, isLocked);
			}
			this.heroBar.Recenter ();

			List<string> party = MetagameManager.instance.Player.HeroRosterManager.Party;

			// Party index i fills slot i; slots beyond the party's count keep whatever they showed
			// before.
			for (int i = 0; i < party.Count; i++)
			{
				string heroId = party [i];
				currentAdventurers.SetHero (i, heroId, DataHelper.LoadMiniPortrait (heroId), false);
			}

			this.ShowHeroDetail (false);
		}

		/// <summary>
		/// Switches between the detail view and the hero bar by swapping their canvas groups.
		/// Opening the detail view records the current selection and enables the debug tab. Closing
		/// it reselects that object after the frame ends, disables the tab and refreshes the bar.
		/// </summary>
		private void ShowHeroDetail(bool showingHeroDetail)
		{
			heroData.canvasGroup.CanvasGroupActive(showingHeroDetail);
			heroBar.canvasGroup.CanvasGroupActive(!showingHeroDetail);
			this.heroBar.SetCancelButtonCheck (showingHeroDetail);
			UpdatePartyHeroBarNavigation (showingHeroDetail);
			if (showingHeroDetail)
			{
				currentSelectedGameObject = EventSystem.current.currentSelectedGameObject;

				// render new debug
				this.EnableDebugPanel();
			}
			else
			{
				if (currentSelectedGameObject != null)
				{
					StartCoroutine(DelaySelect(currentSelectedGameObject));
				}

				// remove debug
				this.RemoveDebugPanel();
			}

			if (!showingHeroDetail)
				heroBar.Refresh ();
			else
				heroData.SelectDefaultUIElement ();
		}

		/// <summary>
		/// Links the hero bar to the first party portrait and puts every party portrait back on
		/// automatic navigation, undoing the explicit links set while equipping.
		/// </summary>
		private void UpdatePartyHeroBarNavigation(bool showingHeroDetail)
		{
			Button portrait1 = currentAdventurers.portraits [0].GetComponent<Button> ();
			heroBar.SetupPortraitNavigation (portrait1);

			for (int i = 0; i < currentAdventurers.portraits.Count; i++)
			{
				currentAdventurers.portraits [i].GetComponent<Button> ().navigation = new Navigation () {
					mode = Navigation.Mode.Automatic
				};
			}
		}

		private void UpdatePartyHeroBarNavigationWhenEquipping()
		{
			List<UIHeroRoomHeroBarPortrait> portraits = currentAdventurers.portraits;
			// Starts at 1 so the legend slot is never a navigation target while a companion is
			// being placed. With three portraits, slot 1 gets only down to slot 2 and slot 2 gets
			// only up to slot 1; any later slot would get only up.
			for (int i = 1; i < portraits.Count; i++)
			{
				Button up = (i > 0) ? portraits [i - 1].GetComponent<Button> () : null;
				Button down = (i < portraits.Count - 1) ? portraits [i + 1].GetComponent<Button> () : null;

				portraits [i].GetComponent<Button> ().navigation = new Navigation () {
					mode = Navigation.Mode.Explicit,
					selectOnLeft = null,
					selectOnRight = null,
					selectOnUp = (i == 1) ? null : up,
					selectOnDown = (i == 1) ? down : null
				};
			}
		}

		/// <summary>
		/// Checks run in order: a hero already in the displayed party shows as equipped even if
		/// locked, then locked heroes, then all others as equippable.
		/// </summary>
		private void SetEquippable()
		{
			if (this.currentAdventurers.GetParty ().Contains (heroData.HeroId))
			{
				heroData.SetAsEquipped ();
			}
			else if (!MetagameManager.instance.Player.HeroRosterManager.IsUnlocked (heroData.HeroId))
			{
				heroData.SetAsLocked ();
			}
			else
			{
				heroData.SetAsEquippable ();
			}
		}

		/// <summary>
		/// Opening a hero from the bar also clears any candidate highlight left on slots 0 to 2.
		/// </summary>
		private void HeroSelectedInHeroBar(string heroId)
		{
			this.ShowHeroDetail (true);
			heroData.SetHero (heroId);
			this.SetEquippable ();

			currentAdventurers.SetCandidateState (0, false);
			currentAdventurers.SetCandidateState (1, false);
			currentAdventurers.SetCandidateState (2, false);
			currentAdventurers.RefreshRankedUp ();
		}

		/// <summary>
		/// Outside slot selection, a portrait click opens that hero's details. During slot
		/// selection, it tries to place the hero from the detail view into the clicked slot.
		/// </summary>
		private void HeroSelectedInCurrentAdventurers(int index, string heroId)
		{
			if (!this.selectingTargetSlot)
			{
				this.ShowHeroDetail (true);
				heroData.SetHero (heroId, showFlashOverPortraitImage: true);
				this.SetEquippable ();

				highlightingTargetPortraits.DOKill (false);
				highlightingTargetPortraits.alpha = 0;
				highlightingTargetPortraits.interactable = false;
				highlightingTargetPortraits.blocksRaycasts = false;

				currentAdventurers.SetCandidateState (0, false);
				currentAdventurers.SetCandidateState (1, false);
				currentAdventurers.SetCandidateState (2, false);
				currentAdventurers.RefreshRankedUp ();
			}
			else
			{
				UIHeroRoomHeroBarPortrait targetHero = currentAdventurers.portraits [index];
				// Only a portrait reporting IsSelected accepts the hero; any other click just
				// shakes that portrait.
				if (targetHero.IsSelected())
				{
					// swap
					int heroMovingToIndex = currentAdventurers.GetParty ().FindIndex (s => s == heroData.HeroId);
					if (heroMovingToIndex > 0)
					{
						string heroMovedOut = targetHero.HeroId;
						currentAdventurers.SetHero (heroMovingToIndex, heroMovedOut, DataHelper.LoadMiniPortrait (heroMovedOut), play: true);
					}

					currentAdventurers.SetHero (index, heroData.HeroId, DataHelper.LoadMiniPortrait (heroData.HeroId), play: true);
					this.SetEquippable ();

					highlightingTargetPortraits.DOKill (false);
					highlightingTargetPortraits.alpha = 0;
					highlightingTargetPortraits.interactable = false;
					highlightingTargetPortraits.blocksRaycasts = false;

					currentAdventurers.SetCandidateState (0, false);
					currentAdventurers.SetCandidateState (1, false);
					currentAdventurers.SetCandidateState (2, false);

					this.selectingTargetSlot = false;
					heroData.isSelectingPortraitTarget = false;
					this.UpdatePartyHeroBarNavigation (true);

					this.PlayHeroSelectedSound (heroData.HeroId);
					// Focus moves to the done button only after the frame ends, once the slot's
					// own selection handling is over.
					StartCoroutine(DelaySelect(heroData.doneButton.gameObject));
				}
				else
				{
					currentAdventurers.ShakePortrait (index);
				}
			}
		}

		private void PlayHeroSelectedSound(string heroId)
		{
			// A mod sound file for this hero takes precedence; otherwise the hero definition's
			// selectHero clip plays if its sound config has one.
			if (File.Exists (ModManager.GetSoundPath ("selectHero", heroId))) {
				ModManager.instance.PlaySound ("selectHero", heroId);
			}
			else {
				SoundConfig soundConfig = UnityDefinitionsParser.instance.DefinitionsByUnique.GetValueOrDefault(heroId, null).soundConfig;
				string selectedSound = soundConfig?.soundClips.GetValueOrDefault("selectHero");
				if (selectedSound != null)
					MasterAudio.PlaySound (selectedSound);
			}
		}

		/// <summary>
		/// A legend replaces whatever is in slot 0 at once. A companion instead turns on the target
		/// highlights for slots 1 and 2, marks the detail view as equipping and waits for a
		/// portrait click.
		/// </summary>
		private void HeroSelectedForParty(string heroId)
		{
			bool isLegend = this.legends.Contains (heroId);

			if (isLegend)
			{
				this.currentAdventurers.SetHero (0, heroId, DataHelper.LoadMiniPortrait (heroData.HeroId), play: true);
				this.SetEquippable ();

				this.PlayHeroSelectedSound (heroId);
				StartCoroutine(DelaySelect (heroData.doneButton.gameObject));
			}
			else
			{
				highlightingTargetPortraits?.DOFade (1f, 0.3f);
				highlightingTargetPortraits.interactable = true;
				highlightingTargetPortraits.blocksRaycasts = true;

				// In this branch isLegend is false, so slot 0 is switched off and slots 1 and 2
				// are switched on.
				currentAdventurers.SetCandidateState (0, isLegend);
				currentAdventurers.SetCandidateState (1, !isLegend, true);
				currentAdventurers.SetCandidateState (2, !isLegend);

				heroData.SetAsEquipping ();

				this.selectingTargetSlot = true;
				heroData.isSelectingPortraitTarget = true;
				this.UpdatePartyHeroBarNavigationWhenEquipping ();
			}
		}

		/// <summary>
		/// Handles cancelling a pending companion placement from either a mouse press or the Cancel
		/// button.
		/// </summary>
		private void LateUpdate()
		{
			// if click, we want to cancel hero equip
			BaseInput inputModule = EventSystem.current.currentInputModule.input;
			// Continues when the mouse is pressed while the window is visible, or when Cancel is
			// pressed; anything else returns.
			if (!inputModule.GetMouseButtonDown (0) || this.rootCanvasGroup.alpha == 0)
				if (!Input.GetButtonDown ("Cancel"))
					return;

			// Nothing to cancel unless the detail view is showing.
			if (heroData.canvasGroup.alpha == 0)
				return;

			if (this.selectingTargetSlot)
			{
				RectTransform currentAdventurersRT = this.currentAdventurers.GetComponent<RectTransform> ();
				Canvas currentAdventurersRootCanvas = this.GetComponentInParent<Canvas> ().rootCanvas;
				// Because && binds tighter than ||, this cancels on any press whose pointer lies
				// outside the party panel, or on Cancel while the window is fully open and no help
				// popup is up.
				if (!RectTransformUtility.RectangleContainsScreenPoint (currentAdventurersRT, inputModule.mousePosition, currentAdventurersRootCanvas.worldCamera) ||
					IsWindowOpen () && Input.GetButtonDown ("Cancel") && helpPopup == null)
				{
					MasterAudio.StopAllOfSound ("krl_sfx_mapGeneric_skillPulsePH");
					this.selectingTargetSlot = false;
					heroData.isSelectingPortraitTarget = false;
					this.UpdatePartyHeroBarNavigation (true);

					highlightingTargetPortraits.DOKill (false);
					highlightingTargetPortraits.alpha = 0;
					highlightingTargetPortraits.interactable = false;
					highlightingTargetPortraits.blocksRaycasts = false;

					currentAdventurers.SetCandidateState (0, false);
					currentAdventurers.SetCandidateState (1, false);
					currentAdventurers.SetCandidateState (2, false);
					this.SetEquippable ();
					StartCoroutine(DelaySelect (heroData.doneButton.gameObject));
				}
			}
		}

		/// <summary>
		/// The saved party is rewritten and saved only when its order or content differs from the
		/// displayed one, so an unchanged party causes no save.
		/// </summary>
		public void OnDone()
		{
			List<string> savedParty = MetagameManager.instance.Player.HeroRosterManager.Party;
			List<string> displayedParty = currentAdventurers.GetParty();
			if (! savedParty.SequenceEqual(displayedParty))
			{
				savedParty.Clear();
				savedParty.AddRange (displayedParty);
				MetagameManager.instance.SaveGameManager.Save ();
			}

			// None (opened from the main menu) returns to the main menu; any other value is reset to
			// None and goes to the adventure briefing, whose party view is rebuilt first.
			if (this.fullMetagameSessionData.unitSelecting == FullMetagameSessionData.PartyUnitSelecting.None)
			{
				FindObjectOfType<UIMainMenu> ().OpenWindow ();
			}
			else
			{
				this.fullMetagameSessionData.unitSelecting = FullMetagameSessionData.PartyUnitSelecting.None;

				UIAdventureBrief uiAdventureBrief = FindObjectOfType<UIAdventureBrief> ();
				uiAdventureBrief.SetupParty ();
				uiAdventureBrief.OpenWindow ();
			}
		}

		/// <summary>
		/// LoadData must run before SetDefaultPortraitAsSelected so the bar's lock states are
		/// current when the default portrait is picked. The opening animation always restarts from
		/// time 0.
		/// </summary>
		private void OpenPanel()
		{
			MonoSingleton<AudioController>.Instance.SetDetailPanel (true);
			this.rootCanvasGroup.CanvasGroupActive (true, true);

			this.LoadData ();

			// Disable face camera control
			CameraAtlasController cameraAtlasController =  FindObjectOfType<CameraAtlasController>();
			if (cameraAtlasController != null)
			{
				cameraAtlasController.DisableInteraction();
			}

			this.AddDebugPanel();
			animator.Play ("Opening", -1, 0f);
			this.grPortraitCompanion1.enabled = true;
			this.grPortraitCompanion2.enabled = true;
			this.heroBar.SetDefaultPortraitAsSelected ();
		}

		/// <summary>
		/// Returns early when already hidden, so a repeated close does not re-enable camera
		/// interaction or reset the audio detail flag again.
		/// </summary>
		private void ClosePanel()
		{
			if(this.rootCanvasGroup.alpha == 0)
				return;

			MonoSingleton<AudioController>.Instance.SetDetailPanel (false);
			this.rootCanvasGroup.CanvasGroupActive (false, true);

			// add face camera control
			CameraAtlasController cameraAtlasController =  FindObjectOfType<CameraAtlasController>();
			if (cameraAtlasController != null)
			{
				cameraAtlasController.EnableInteraction();
			}

			this.RemoveDebugPanel();

			this.grPortraitCompanion1.enabled = false;
			this.grPortraitCompanion2.enabled = false;
		}

		/// <summary>
		/// Passing true skips notifying UIManager, so the visibility matrix is not applied to the
		/// other windows.
		/// </summary>
		public void OpenWindow(bool justOpenThisWindow = false)
		{
			if ( !justOpenThisWindow)
				MonoSingleton<UIManager>.Instance.OnShowWindow ( (IUIWindow)this);
			this.currentSelectedGameObject = EventSystem.current.currentSelectedGameObject;

			this.OpenPanel ();
		}

		public void CloseWindow(bool justCloseThisWindow = false)
		{
			if ( !justCloseThisWindow)
				MonoSingleton<UIManager>.Instance.OnHideWindow ( (IUIWindow)this);

			this.ClosePanel ();
			if (currentSelectedGameObject != null &&
				AppleTVFocusModeUtils.ShouldRestoreSelection(currentSelectedGameObject))
			{
				StartCoroutine (DelaySelect (currentSelectedGameObject));
			}
		}

		/// <summary>
		/// Waits for the end of the frame so the selection is set after the frame's other UI
		/// updates have run.
		/// </summary>
		private IEnumerator DelaySelect(GameObject select)
		{
			yield return new WaitForEndOfFrame ();
			EventSystem.current.SetSelectedGameObject (select);
		}

		public bool IsWindowOpen()
		{
			// Alpha must be exactly 1, so the window does not count as open while the panel is
			// still partly visible.
			return content.gameObject.activeSelf && rootCanvasGroup.alpha == 1;
		}

		public bool IsInteractable
		{
			get
			{
				return this._isInteractable;
			}
			set
			{
				// Writes to the root CanvasGroup, the same one Awake hides and Open/ClosePanel
				// toggle.
				CanvasGroup canvasGroupActive = this.GetComponent<CanvasGroup> ();
				canvasGroupActive.blocksRaycasts = value;
				canvasGroupActive.interactable = value;
				this._isInteractable = value;
			}
		}

		public GameObject FirstSelected
		{
			get
			{
				return this.firstSelected;
			}
			set
			{
				this.firstSelected = value;
			}
		}

		/// <summary>
		/// heroData.showingPopup stays true until the popup's close callback clears it along with
		/// helpPopup. The achievement counter goes up by 1 on every call.
		/// </summary>
		public void ShowHelp()
		{
			GameObject windowObject = Instantiate (DataHelper.LoadProgressionHelpPopup ());
			helpPopup = windowObject.GetComponentInChildren<UIProgressionHelpPopup> ();
			heroData.showingPopup = true;
			helpPopup.Show (() => {
				helpPopup = null;
				heroData.showingPopup = false;
			});
			MetagameManager.instance.Player.AchievementManager.IncrementProgress("seen_progression_popup", 1);
		}

		/// <summary>
		/// Builds the HERO tab only on the first call; every open leaves it disabled until the
		/// detail view enables it.
		/// </summary>
		public void AddDebugPanel()
		{
			DebugPanelController debugPanel = DebugPanelController.GetDebugPanel();

			if (heroDebugTab == null)
			{
				DebugPanelTab tab = debugPanel.AddTab("HERO", open: false);
				tab.genericPanel.AddButton("GainXP",
					(button) =>
					{
						string heroId = this.heroData.HeroId;
						MetagameManager.instance.Player.HeroRosterManager.GainXP(heroId, 500);
						this.heroData.Refresh();
					});
				tab.genericPanel.AddButton("ClearXP",
					(button) =>
					{
						string heroId = this.heroData.HeroId;
						int currentXP = MetagameManager.instance.Player.HeroRosterManager.GetXP(heroId);
						// Adding the negated current XP brings the hero's XP back to zero.
						MetagameManager.instance.Player.HeroRosterManager.GainXP(heroId, -currentXP);
						this.heroData.Refresh();
					});
				tab.genericPanel.AddButton("MaxXP",
					(button) =>
					{
						string heroId = this.heroData.HeroId;
						// int.MaxValue / 2 is 1073741823.
						MetagameManager.instance.Player.HeroRosterManager.GainXP(heroId, int.MaxValue / 2);
						this.heroData.Refresh();
					});
				tab.genericPanel.AddButton("Lock\nHero",
					(button) =>
					{
						string heroId = this.heroData.HeroId;
						if (MetagameManager.instance.Player.HeroRosterManager.IsUnlocked(heroId))
						{
							MetagameManager.instance.Player.HeroRosterManager.Lock(heroId);
							// OnDone saves any party change and leaves the room, so the roster is
							// rebuilt on the next open.
							this.OnDone();
						}
					});
				tab.genericPanel.AddButton("Unlock\nHero",
					(button) =>
					{
						string heroId = this.heroData.HeroId;
						if (!MetagameManager.instance.Player.HeroRosterManager.IsUnlocked(heroId))
						{
							MetagameManager.instance.Player.HeroRosterManager.Unlock(heroId);
							this.OnDone();
						}
					});
				tab.genericPanel.AddButton("Unlock\nALL",
					(button) =>
					{
						foreach (string heroId in MetagameManager.instance.Player.HeroRosterManager.HeroIds())
						{
							MetagameManager.instance.Player.HeroRosterManager.Unlock(heroId);
							this.OnDone();
						}
					});
				tab.genericPanel.AddButton("Lock\nALL",
					(button) =>
					{
						foreach (string heroId in MetagameManager.instance.Player.HeroRosterManager.HeroIds())
						{
							MetagameManager.instance.Player.HeroRosterManager.Lock(heroId);
							this.OnDone();
						}
					});
				tab.genericPanel.AddButton("Skills\nLocked",
					(button) =>
					{
						foreach (Animator animator in this.heroData.GetComponentsInChildren<UIHeroManageSkill>().Where(skill => skill.gameObject.activeInHierarchy).Select(skill => skill.GetComponent<Animator>()))
						{
							animator.Play("Locked");
						}
					});
				tab.genericPanel.AddButton("Skills\nUnlock",
					(button) =>
					{
						foreach (Animator animator in this.heroData.GetComponentsInChildren<UIHeroManageSkill>().Where(skill => skill.gameObject.activeInHierarchy).Select(skill => skill.GetComponent<Animator>()))
						{
							// Forces the Locked state first, so the Unlock trigger always starts
							// from Locked.
							if(!animator.GetCurrentAnimatorStateInfo(0).IsName("Locked"))
								animator.Play("Locked");
							animator.SetTrigger("Unlock");
						}
					});
				tab.genericPanel.AddButton("RankUp\nAnim",
					(button) =>
					{
						this.heroData.UnlockByRankUp();
					});
				tab.genericPanel.AddButton("Log\nUnlocks",
					(button) =>
					{
						string heroId = this.heroData.HeroId;
						int heroMaxLevel = MetagameManager.instance.Player.HeroRosterManager.GetHeroMaxLevel(heroId);
						// Logs levels 0 through the max level inclusive, one line per level.
						for(int lvl = 0; lvl <= heroMaxLevel; ++lvl)
						{
							string skillID = MetagameManager.instance.Player.HeroRosterManager.GetSkillUnlockedAtLevel(heroId, lvl);
							Debug.Log($"HERO: {heroId} - Level: {lvl} - Unlocks: {skillID}");
						}
					});
				heroDebugTab = tab;
			}
			// Disabled here; only ShowHeroDetail(true) enables it through EnableDebugPanel.
			debugPanel.DisableTab(heroDebugTab);
		}

		public void EnableDebugPanel()
		{
			DebugPanelController debugPanel = DebugPanelController.GetDebugPanel();
			debugPanel.EnableTab(heroDebugTab);
		}

		public void RemoveDebugPanel()
		{
			DebugPanelController debugPanel = DebugPanelController.GetDebugPanel();
			debugPanel.DisableTab(heroDebugTab);
		}
	}
}
