/*
 * Drives a guided fight tutorial overlay that puts a hand, a message and a mask over a board
 * position or the end-turn button. It also filters which board points and units the unit
 * controller accepts. Each public Show method picks a step prefab for the current input style.
 * Movement steps wait for the next UnitTargettingChanged event before appearing, while the attack
 * step appears at once. End-turn guidance is polled in Update, from the button icons for mouse and
 * touch or through a phase counter for TVOS and gamepad. Show, Hide and Hidden share canvasTween
 * and hidingContent to fade the canvas, and a unit activity or a turn end fades the overlay out.
 */
using System;
using DG.Tweening;
using Elrizo.Battlechest.Common.Hexes;
using Elrizo.Legends.Controller.Game;
using Elrizo.Legends.Model.Game;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Game.Units;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Elrizo.Legends.Tutorial {
	/// <summary>
	/// Very complicated event Tutorial screen.
	/// It shows that your units can to the following
	///  - Move. The units will move in a certain path through the board.
	///  - Melee range. Can move and get in melee range of the enemy.
	///  - Melee ranged attacks. Can attack the enemy within melee.
	///  - End turn.
	///
	/// The tutorial won't exit by itself, rather it hides when a unit starts an activity or the turn ends.
	/// </summary>
	public class TutorialGuidedCover2 : MonoSingleton<TutorialGuidedCover2> {
		/// <summary>
		/// Selects which set of serialized steps is used. GetTutorialStyle only yields GAMEPAD or
		/// MOUSE.
		/// </summary>
		enum TutorialStyle {
			TOUCH, //mobile no controller
			MOUSE, //for Mac & PC
			TVOS, //when using the appleTv remote
			GAMEPAD, // for Android TV and other controllers (PS4, XboxOne)
		}

		private Camera worldCamera;
		[SerializeField]
		private CanvasGroup canvasGroup;
		[SerializeField]
		private Canvas canvas;
		/// <summary>
		/// Canvas units per world unit that give the root a scale of 1. If one world unit spans 250
		/// canvas units, InitScale sets the scale to 250 / 125 = 2.
		/// </summary>
		private float sizeReference = 125;
		private EndTurn endTurnButton;
		private UnitController unitController;
		[SerializeField]
		private RectTransform root;
		[SerializeField]
		private RectTransform mask;

		[SerializeField]
		private TutorialGuidedCoverStep firstMoveStep;
		[SerializeField]
		private TutorialGuidedCoverStep endTurnStep;
		[SerializeField]
		private TutorialGuidedCoverStep meleeRangeStep;
		[SerializeField]
		private TutorialGuidedCoverStep attackStep;

		[SerializeField]
		private TutorialGuidedCoverStep firstMoveTVOSStep;
		[SerializeField]
		private TutorialGuidedCoverStep hudModeTVOSStep;
		[SerializeField]
		private TutorialGuidedCoverStep endTurnTVOSStep;
		[SerializeField]
		private TutorialGuidedCoverStep meleeRangeTVOSStep;
		[SerializeField]
		private TutorialGuidedCoverStep attackTVOSStep;

		[SerializeField]
		private TutorialGuidedCoverStep firstMoveMACOSStep;
		[SerializeField]
		private TutorialGuidedCoverStep hudModeMACOSStep;
		[SerializeField]
		private TutorialGuidedCoverStep endTurnMACOSStep;
		[SerializeField]
		private TutorialGuidedCoverStep meleeRangeMACOSStep;
		[SerializeField]
		private TutorialGuidedCoverStep attackMACOSStep;

		[SerializeField]
		private TutorialGuidedCoverStep firstMoveMouseStep;
		[SerializeField]
		private TutorialGuidedCoverStep endTurnMouseStep;
		[SerializeField]
		private TutorialGuidedCoverStep meleeRangeMouseStep;
		[SerializeField]
		private TutorialGuidedCoverStep attackMouseStep;

		/// <summary>
		/// The step currently shown or being set up. Hidden sets it to null only if it is still the
		/// step that was faded out.
		/// </summary>
		private TutorialGuidedCoverStep activeContent;
		/// <summary>
		/// One-shot action run on the next UnitTargettingChanged event. Each queued lambda clears
		/// this field after it runs.
		/// </summary>
		private Action queuedUnitTargettingChangedAction;
		/// <summary>
		/// True while the mouse or touch end-turn step shows its confirm state. Update uses it to
		/// tell which icon to watch.
		/// </summary>
		private bool confirmingEndTurn;
		TutorialStyle currentStyle;

		private UIFightNavController navController;
		#region MonoBehaviour

		/// <summary>
		/// Cameras are looked up by scene object name, so these objects must exist when the
		/// singleton wakes. Every step and all its optional parts are deactivated, so nothing shows
		/// until a Show method runs.
		/// </summary>
		protected override void OnAwake() {
			currentStyle = GetTutorialStyle();
			worldCamera = GameObject.Find("WorldCamera").GetComponent<Camera>();
			canvas.worldCamera = GameObject.Find("UITooltipsCamera").GetComponent<Camera>();
			endTurnButton = FindObjectOfType<EndTurn>();
			unitController = FindObjectOfType<UnitController>();
			navController = FindObjectOfType<UIFightNavController>();

			// Passing true also returns steps on inactive children, which covers the prefabs that
			// start disabled.
			var steps = GetComponentsInChildren<TutorialGuidedCoverStep>(true);
			foreach (var step in steps) {
				step.gameObject.SetActive(false);

				if (step.hand != null)
					step.hand.SetActive(false);
				if (step.messageContainer != null)
					step.messageContainer.SetActive(false);
				if (step.extra != null)
					step.extra.SetActive(false);
				if (step.handConfirm != null)
					step.handConfirm.SetActive(false);
				if (step.messageConfirmContainer != null)
					step.messageConfirmContainer.SetActive(false);

				if (step.extraConfirm != null)
					step.extraConfirm.SetActive(false);
			}
		}
		
		/// <summary>
		/// Each frame, the end-turn button accepts input only while the mask is hidden. During an
		/// end-turn step this is overridden to true so the player can press the guided button.
		/// </summary>
		void Update() {
			var maskVisible = mask.gameObject.activeSelf;
			endTurnButton.Interactable = !maskVisible;

			// Mouse and touch end turn: when firstIcon disappears the button has entered its
			// confirm state, so the confirm visuals follow. When secondIcon disappears afterwards,
			// the step returns to its first state.
			if (activeContent == endTurnStep || activeContent == endTurnMouseStep) {
				//This is the situation where the controllers pressed on End Turn befor we do.
				endTurnButton.Interactable = true;
				if (confirmingEndTurn) {
					if (!endTurnButton.secondIcon.gameObject.activeInHierarchy) {
						confirmingEndTurn = false;
						initEndTurnStep();
					}
				} else {
					if (!endTurnButton.firstIcon.gameObject.activeInHierarchy) {
						confirmingEndTurn = true;
						confirmEndTurnStep();
					}
				}
			} else if (endTurnTVOSPhase >= 0 && endTurnTVOSPhase < endTurnTVOSGateEnd) {
				endTurnButton.Interactable = true;
				var before = endTurnTVOSPhase;
				switch (endTurnTVOSPhase) {
					case endTurnTVOSGateStart:
						endTurnTVOSPhase = endTurnTVOSGateStart + 1;
						activeContent = currentStyle == TutorialStyle.TVOS ? hudModeTVOSStep : hudModeMACOSStep;
						initEndTurnStep();
						break;
					case endTurnTVOSGateStart + 1: {
						if (navController.State == UIFightNavController.NavState.HUD) {
							endTurnTVOSPhase = endTurnTVOSGateStart + 2;
							confirmEndTurnStep();
						}
						break;
					}
					case endTurnTVOSGateStart + 2: {
						if (navController.State != UIFightNavController.NavState.HUD) {
							endTurnTVOSPhase = endTurnTVOSGateStart + 1;
							initEndTurnStep();
						} else if (EventSystem.current.currentSelectedGameObject == endTurnButton.gameObject) {
							// Show only activates the new step, so the outgoing HUD step must be
							// deactivated here by hand or both would stay visible.
							activeContent.gameObject.SetActive(false);
							endTurnTVOSPhase = endTurnTVOSGateStart + 3;
							activeContent = currentStyle == TutorialStyle.TVOS ? endTurnTVOSStep : endTurnMACOSStep;
							initEndTurnStep();
						}
						break;
					}
					case endTurnTVOSGateStart + 3: {
						if (EventSystem.current.currentSelectedGameObject != endTurnButton.gameObject) {
							activeContent.gameObject.SetActive(false);
							endTurnTVOSPhase = endTurnTVOSGateStart + 2;
							activeContent = currentStyle == TutorialStyle.TVOS ? hudModeTVOSStep : hudModeMACOSStep;
							initEndTurnStep();
							// Phase 2 means HUD mode is already reached, so the HUD step is shown
							// directly in its confirm state.
							confirmEndTurnStep();
						} else if (!endTurnButton.firstIcon.gameObject.activeInHierarchy) {
							endTurnTVOSPhase = endTurnTVOSGateStart + 4;
							confirmEndTurnStep();
						}
						break;
					}
					case endTurnTVOSGateStart + 4: {
						if (!endTurnButton.secondIcon.gameObject.activeInHierarchy) {
							endTurnTVOSPhase = endTurnTVOSGateStart + 3;
							initEndTurnStep();
						}
						break;
					}
				}
				// Logs only on transitions, not on every frame.
				if (before != endTurnTVOSPhase)
					Debug.Log($"*** endTurnTVOSPhase changed {before}->{endTurnTVOSPhase}");
			}
		}
		#endregion

		/// <summary>
		/// Returns GAMEPAD when any game controller is reported, otherwise MOUSE.
		/// </summary>
		private TutorialStyle GetTutorialStyle() {
			if (AppleTVFocusModeUtils.HasGameControllers(true)) {
				return TutorialStyle.GAMEPAD;
			}
			return TutorialStyle.MOUSE;
		}

		/// <summary>
		/// Measures how many canvas units one world unit to the right of the camera covers, then
		/// scales the root so the hand matches the board zoom.
		/// </summary>
		private void InitScale() {
			//Recalculate scale of the tutorial hand based on the reference resolution.
			root.localScale = Vector3.one;
			LayoutRebuilder.ForceRebuildLayoutImmediate(root);
			Vector3 pos1 = worldCamera.transform.position;
			Vector2 vector1 = Util.ConvertPositionFromWorldToCanvas(worldCamera, pos1, root, canvas.worldCamera); //Converts world coordinates to canvas coordinates
			Vector3 pos12 = pos1 + Vector3.right;
			Vector2 vector2 = Util.ConvertPositionFromWorldToCanvas(worldCamera, pos12, root, canvas.worldCamera); //Converts world coordinates to canvas coordinates
			Vector2 vector3 = vector2 - vector1;
			Debug.Log("Tutorial: " + vector3.ToStringDetailed());

			float scale = vector3.x / sizeReference;
			root.localScale = new Vector3(scale, scale, 1);
			LayoutRebuilder.ForceRebuildLayoutImmediate(root);
		}

		private void Show() {
			// A pending fade-out is killed without completing, so its Hidden callback cannot later
			// deactivate the step being shown now.
			if (canvasTween != null) {
				canvasTween.Kill(false);
				canvasTween = null;
			}

			activeContent.gameObject.SetActive(true);
			canvas.enabled = true;
			canvasGroup.DOFade(1f, 0.2f);
			MonoSingleton<CameraBase>.Instance.gameplayCamera.TakenOver = true;

			mask.gameObject.SetActive(true);
		}

		/// <summary>
		/// Clearing both filters gives board input back to the unit controller once the overlay
		/// starts fading.
		/// </summary>
		private void Hide() {
			// Hide runs only while a step is active and no fade-out is pending, so repeated
			// events do not fade twice.
			if (activeContent != null && canvasTween == null) {
				unitController.unitHitFilter = null;
				unitController.pointHitFilter = null;
				// Remembers which step is fading, because activeContent may change before the fade
				// ends.
				hidingContent = activeContent;
				canvasTween = canvasGroup.DOFade(0f, 0.2f).OnComplete(Hidden);
				MonoSingleton<CameraBase>.Instance.gameplayCamera.TakenOver = false;
			}
		}

		private void Hidden() {
			canvas.enabled = false;
			hidingContent.gameObject.SetActive(false);
			if (activeContent == hidingContent)
				activeContent = null;
			mask.gameObject.SetActive(false);
			canvasTween = null;
		}
		#region Event

		/// <summary>
		/// Also disarms the TVOS and gamepad end-turn gate so Update stops re-showing it.
		/// </summary>
		private void FightEndTurn(FightEndTurn e) {
			Hide();
			endTurnTVOSPhase = -1;
		}

		private void UnitStartedActivity(UnitStartedActivity e) {
			Hide();
		}

		private void UnitTargettingChanged(UnitTargettingChanged e) {
			queuedUnitTargettingChangedAction?.Invoke();
		}
		#endregion

		/// <summary>
		/// The target is a cinematic position looked up by id and snapped to its hex. Both filters
		/// compare input against that hex and update the step visuals while the step is live.
		/// </summary>
		private void ShowStep(string cinematicId) {
			InitScale();

			var target = new CinematicHelper().FindCinematicPos(cinematicId);
			HexGridItem<Battlechest.Common.Game.Gameboard.GameHexGridItemData> spot = Stage.instance.board.PointToHexItem((Point)target);

			// With confirm false this is a hover. Hovering the target hex swaps to the confirm
			// visuals. Mouse and touch accept a hover only on the target hex but accept any
			// confirm. Gamepad and TVOS accept any hover but confirm only on the target hex.
			unitController.pointHitFilter = (Vector2 pos, bool confirm) => {

				var newSpot = Stage.instance.board.PointToHexItem((Point)pos);
				var shouldConfirm = newSpot == spot;
				if (confirm) {
					if (currentStyle == TutorialStyle.TVOS
					    || currentStyle == TutorialStyle.GAMEPAD) {
						return shouldConfirm;
					}
					return true;
				}

				if (shouldConfirm) {
					activeContent.hand.SetActive(false);
					activeContent.handConfirm.SetActive(true);
					activeContent.messageContainer.gameObject.SetActive(false);
					activeContent.messageConfirmContainer.gameObject.SetActive(true);

					activeContent.textConfirm.SetLocalizableText(activeContent.confirmTextKey);
					if (activeContent.extra != null)
						activeContent.extra.SetActive(false);
					if (activeContent.extraConfirm != null)
						activeContent.extraConfirm.SetActive(true);
				}
				if (currentStyle == TutorialStyle.TVOS
				    || currentStyle == TutorialStyle.GAMEPAD) {
					return true;
				}
				return shouldConfirm;
			};

			// Hovering a hero shows the action hand and text, and any other unit shows the confirm
			// ones. Every unit hit is accepted.
			unitController.unitHitFilter = (component, b) => {
				var isHero = component.GetUnit().isHero;
				activeContent.hand.SetActive(isHero);
				activeContent.handConfirm.SetActive(!isHero);
				activeContent.messageContainer.gameObject.SetActive(isHero);
				activeContent.messageConfirmContainer.gameObject.SetActive(!isHero);
				(isHero ? activeContent.text : activeContent.textConfirm).SetLocalizableText(isHero ? activeContent.actionTextKey : activeContent.confirmTextKey);
				if (activeContent.extra != null)
					activeContent.extra.SetActive(isHero);
				if (activeContent.extraConfirm != null)
					activeContent.extraConfirm.SetActive(!isHero);
				return true;
			};

			// The target is converted into the coordinates of the step's parent, so the anchored
			// position lines up with the mask.
			Vector2 anchoredPosition = Util.ConvertPositionFromWorldToCanvas(worldCamera, target,
				activeContent.rectTransform.parent.GetComponent<RectTransform>(), canvas.worldCamera);
			activeContent.rectTransform.anchoredPosition = anchoredPosition;
			mask.anchoredPosition = anchoredPosition;
			activeContent.hand.SetActive(true);
			if (activeContent.extra != null) {
				activeContent.extra.SetActive(true);
				if (activeContent.extraPositionIsAbsolute) {
					// An absolute extra gets the negated step offset. For example, a step at (120,
					// -40) puts extra at (-120, 40).
					activeContent.extra.GetComponent<RectTransform>().anchoredPosition =
						-1 * anchoredPosition;
				}
			}

			if (activeContent.extraConfirm != null) {
				if (activeContent.extraPositionIsAbsolute) {
					activeContent.extraConfirm.GetComponent<RectTransform>().anchoredPosition =
						-1 * anchoredPosition;
				}
			}
			// The message is enabled after Show, once the step object itself is active.
			Show();
			activeContent.messageContainer.SetActive(true);
		}

		/// <summary>
		/// Both filters reject everything, so the board cannot be used while the player is led to
		/// the end-turn button. The callers set activeContent before this runs.
		/// </summary>
		private void initEndTurnStep() {
			InitScale();

			unitController.pointHitFilter = (vector2, b) => false;
			unitController.unitHitFilter = (component, b) => false;
			Show();
			// World position of firstIcon is used, so both the mask and the step follow the button
			// wherever the layout puts it.
			Vector3 pos = endTurnButton.firstIcon.GetComponent<RectTransform>().position;

			mask.position = pos;
			activeContent.rectTransform.position = pos;
			activeContent.hand.SetActive(true);
			activeContent.handConfirm.SetActive(false);

			activeContent.messageContainer.SetActive(true);
			activeContent.messageConfirmContainer.SetActive(false);

			activeContent.text.SetLocalizableText(activeContent.actionTextKey);
			if (activeContent.extra != null) {
				activeContent.extra.SetActive(true);
				if (activeContent.extraPositionIsAbsolute) {
					activeContent.extra.GetComponent<RectTransform>().anchoredPosition =
						-1 *
						activeContent.rectTransform
							.anchoredPosition;
				}
			}

			if (activeContent.extraConfirm != null) {
				activeContent.extraConfirm.SetActive(false);
				if (activeContent.extraPositionIsAbsolute) {
					activeContent.extraConfirm.GetComponent<RectTransform>().anchoredPosition =
						-1 *
						activeContent.rectTransform
							.anchoredPosition;
				}
			}
		}

		/// <summary>
		/// Switches the active step to its confirm visuals without moving it or changing the
		/// filters.
		/// </summary>
		private void confirmEndTurnStep() {
			activeContent.textConfirm.SetLocalizableText(activeContent.confirmTextKey);
			activeContent.hand.SetActive(false);
			activeContent.handConfirm.SetActive(true);
			activeContent.messageContainer.SetActive(false);
			activeContent.messageConfirmContainer.SetActive(true);
			if (activeContent.extra != null)
				activeContent.extra.SetActive(false);
			if (activeContent.extraConfirm != null)
				activeContent.extraConfirm.SetActive(true);
		}
		//Basic Tutorial calls
		public void ShowMovementSingle(string cinematicId) {
			// GAMEPAD reuses the MACOS step set. TOUCH falls through to the plain steps.
			if (currentStyle == TutorialStyle.TVOS) {
				activeContent = firstMoveTVOSStep;
			} else if (currentStyle == TutorialStyle.GAMEPAD) {
				activeContent = firstMoveMACOSStep;
			} else if (currentStyle == TutorialStyle.MOUSE) {
				activeContent = firstMoveMouseStep;
			} else {
				activeContent = firstMoveStep;
			}

			// Sets the action text now, though the step only appears once ShowStep runs later.
			activeContent.text.SetLocalizableText(activeContent.actionTextKey);

			// Showing waits for the next targeting change. The lambda clears itself so it runs
			// only once.
			queuedUnitTargettingChangedAction = () => {
				ShowStep(cinematicId);
				queuedUnitTargettingChangedAction = null;
			};
		}

		/// <summary>
		/// TVOS and gamepad only arm phase 0. Update shows the HUD step on the next frame.
		/// </summary>
		public void ShowEndTurn() {
			if (currentStyle == TutorialStyle.TVOS
			    || currentStyle == TutorialStyle.GAMEPAD) {
				endTurnTVOSPhase = endTurnTVOSGateStart;
				return;
			}
			activeContent = currentStyle == TutorialStyle.MOUSE ? endTurnMouseStep : endTurnStep;

			initEndTurnStep();
			// Reset after the first step is shown, so Update starts by watching firstIcon.
			confirmingEndTurn = false;
		}

		/// <summary>
		/// Uses the same selection and deferral as ShowMovementSingle, but with the melee-range
		/// steps.
		/// </summary>
		public void ShowMovementMeleeRangeSimple(string cinematicId) {
			if (currentStyle == TutorialStyle.TVOS) {
				activeContent = meleeRangeTVOSStep;
			} else if (currentStyle == TutorialStyle.GAMEPAD) {
				activeContent = meleeRangeMACOSStep;
			} else if (currentStyle == TutorialStyle.MOUSE) {
				activeContent = meleeRangeMouseStep;
			} else {
				activeContent = meleeRangeStep;
			}

			activeContent.text.SetLocalizableText(activeContent.actionTextKey);

			queuedUnitTargettingChangedAction = () => {
				ShowStep(cinematicId);
				queuedUnitTargettingChangedAction = null;
			};
		}

		/// <summary>
		/// Bounds of the TVOS end-turn phase counter. Update acts only while the phase lies in [0,
		/// 5), and -1 means the gate is off.
		/// </summary>
		const int endTurnTVOSGateStart = 0;
		const int endTurnTVOSGateEnd = 5;
		int endTurnTVOSPhase = -1;
		private Tween canvasTween;
		private TutorialGuidedCoverStep hidingContent;

		/// <summary>
		/// Unlike the movement steps, this shows at once without waiting for a targeting change.
		/// </summary>
		public void ShowMeleeAttackSimple(string cinematicId) {
			if (currentStyle == TutorialStyle.TVOS) {
				activeContent = attackTVOSStep;
			} else if (currentStyle == TutorialStyle.GAMEPAD) {
				activeContent = attackMACOSStep;
			} else if (currentStyle == TutorialStyle.MOUSE) {
				activeContent = attackMouseStep;
			} else {
				activeContent = attackStep;
			}

			activeContent.text.SetLocalizableText(activeContent.actionTextKey);

			ShowStep(cinematicId);

			SkillsBar skillsBar = SkillsBar.InstSkill;
			if (skillsBar != null && skillsBar.skillsList != null && skillsBar.skillsList.Count > 0) {
				Selectable button = skillsBar.skillsList[0].GetComponent<Selectable>();
				if (button != null) {
					// Replaces the explicit link to the end-turn button set in Start with
					// automatic navigation for the first skill button.
					Navigation nav = new Navigation();
					nav.mode = Navigation.Mode.Automatic;
					nav.selectOnLeft = null;
					nav.selectOnRight = null;
					nav.selectOnUp = null;
					nav.selectOnDown = null;
					button.navigation = nav;
				}
			}
		}

		#region MonoBehaviour

		/// <summary>
		/// Listeners are added here and removed in OnDisable with the same handlers, so disabling
		/// the object stops all reactions.
		/// </summary>
		public void OnEnable() {
			Events.instance.AddListener<UnitStartedActivity>(UnitStartedActivity);
			Events.instance.AddListener<FightEndTurn>(FightEndTurn);
			Events.instance.AddListener<UnitTargettingChanged>(UnitTargettingChanged);
		}

		public void OnDisable() {
			Events.instance.RemoveListener<UnitStartedActivity>(UnitStartedActivity);
			Events.instance.RemoveListener<FightEndTurn>(FightEndTurn);
			Events.instance.RemoveListener<UnitTargettingChanged>(UnitTargettingChanged);
		}

		/// <summary>
		/// Links the first skill button rightward to the end-turn button with explicit navigation,
		/// when both exist.
		/// </summary>
		private void Start() {
			SkillsBar skillsBar = SkillsBar.InstSkill;
			if (skillsBar != null && skillsBar.skillsList != null && skillsBar.skillsList.Count > 0) {
				EndTurn endTurn = FindObjectOfType<EndTurn>();
				if (endTurn != null) {
					Selectable button = skillsBar.skillsList[0].GetComponent<Selectable>();
					if (button != null) {
						Navigation nav = new Navigation();
						nav.mode = Navigation.Mode.Explicit;
						nav.selectOnLeft = null;
						nav.selectOnRight = endTurn.GetComponent<Selectable>();
						nav.selectOnUp = null;
						nav.selectOnDown = null;
						button.navigation = nav;
					}
				}
			}
		}
		#endregion

	}


	/// <summary>
	/// Holds one step's UI: the hand, message, text and extra for the action state, and matching
	/// confirm parts for the confirm state. The text keys are applied with SetLocalizableText.
	/// </summary>
	public class TutorialGuidedCoverStep : MonoBehaviour {
		public GameObject messageContainer;
		public GameObject messageConfirmContainer;

		public TextMeshProUGUI text;
		public TextMeshProUGUI textConfirm;
		public GameObject hand;
		public GameObject handConfirm;

		public RectTransform rectTransform; //move this to the positioning where you want the UI to display

		public string actionTextKey;
		public string confirmTextKey;

		public GameObject extra;
		public GameObject extraConfirm;

		/// <summary>
		/// When true, extra and extraConfirm get the negated step position each time the step is
		/// placed.
		/// </summary>
		public bool extraPositionIsAbsolute = true;
	}
}
