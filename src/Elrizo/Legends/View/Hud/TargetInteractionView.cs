/*
 * Places the confirm buttons and target rings that appear on the hex board while the player aims a
 * move, attack or buff. Awake builds four copies of one button prefab. Each targeting-changed
 * event reads the shared InterfaceDataRepository singleton to decide where a button goes: on a
 * selected unit's socket, on the last hex of the found path, or at the selected point. Showing and
 * hiding run through DOTween scale and bounce animations, and both keep the camera's
 * confirmButtonPosition target in step. While a button is dragged, UpdateConfirmButtonPosition
 * keeps it on reachable hexes or within cast range.
 */
using System.Collections.Generic;
using System.Linq;
using Elrizo.AssetBundles;
using Elrizo.Battlechest.Common.Game.Gameboard;
using Elrizo.Battlechest.Common.Hexes;
using Elrizo.Legends.Controller.Game;
using Elrizo.Legends.Controller.Game.Activities;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Game.Order;
using Elrizo.Legends.View.Game.Units;
using DarkTonic.MasterAudio;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Rendering;
using UnityEngine.UI;

namespace Elrizo.Legends.View.Hud {
	/// <summary>
	/// Acts only on events received while enabled, and takes every decision from the repository
	/// state at the moment of the event.
	/// </summary>
	public class TargetInteractionView : MonoBehaviour {

		/// <summary>
		/// A button counts as hidden when its localPosition equals confirmButtonInactivePosition,
		/// which is how HideConfirmButton picks what to animate out.
		/// </summary>
		private GameObject goConfirmButtonMove;
		private GameObject goConfirmButtonAttack;
		private GameObject goConfirmButtonBuff;
		/// <summary>
		/// Greyed copy shown on a unit the selected skill cannot be applied to; its buttonType is
		/// overwritten each time it is shown.
		/// </summary>
		private GameObject goConfirmButtonDis;


		/// <summary>
		/// When true, show and ring animations jump straight to full scale instead of popping, and
		/// most hides leave the button where it is at zero scale.
		/// </summary>
		public bool draggingConfirmButton = false;


		/// <summary>
		/// Far-off parking spot for idle buttons, also used as the "hidden" marker.
		/// </summary>
		public Vector3 confirmButtonInactivePosition = new Vector3(-1000f, -1000f, -1000f);


		public bool highlightStuff = true;

		public Vector2 offset = Vector2.zero;


		private CinematicManagerComponent cinematicManager;

		[SoundGroup]
		public string onAnimateButtonOn;

		private Vector3 lastConfirmButtonPosition;

		public SpriteRenderer ringRendererBeingDragged;

		private Tweener moveTween;

		/// <summary>
		/// While true, showing skips killing tweens and repositioning, and drag updates are
		/// ignored.
		/// </summary>
		private bool tweeningToTarget = false;


		public void Start() {
			cinematicManager = MonoSingleton<CinematicManagerComponent>.Instance;
		}

		/// <summary>
		/// Awake runs before OnEnable registers the listeners, so the buttons exist before any
		/// targeting event arrives.
		/// </summary>
		public void Awake() {

			GameObject confirmButtonPrefab = AssetBundleManager.LoadAsset<GameObject>("scenario", "ConfirmButtonMove");
			goConfirmButtonMove = Instantiate(confirmButtonPrefab, confirmButtonInactivePosition, Quaternion.identity);
			Camera cam = Camera.main;
			goConfirmButtonMove.GetComponent<Canvas>().worldCamera = cam;
			goConfirmButtonMove.GetComponentInChildren<ConfirmButton>().buttonType = ConfirmButtonType.Move;

			goConfirmButtonAttack = Instantiate(confirmButtonPrefab, confirmButtonInactivePosition, Quaternion.identity);
			goConfirmButtonAttack.GetComponent<Canvas>().worldCamera = cam;
			goConfirmButtonAttack.GetComponentInChildren<ConfirmButton>().buttonType = ConfirmButtonType.Attack;

			goConfirmButtonBuff = Instantiate(confirmButtonPrefab, confirmButtonInactivePosition, Quaternion.identity);
			goConfirmButtonBuff.GetComponent<Canvas>().worldCamera = cam;
			goConfirmButtonBuff.GetComponentInChildren<ConfirmButton>().buttonType = ConfirmButtonType.Buff;

			goConfirmButtonDis = Instantiate(confirmButtonPrefab, confirmButtonInactivePosition, Quaternion.identity);
			goConfirmButtonDis.GetComponent<Canvas>().worldCamera = cam;
			// Starts as Move, but ShowConfirmButtons copies the attack or buff type onto it before
			// it is shown.
			goConfirmButtonDis.GetComponentInChildren<ConfirmButton>().buttonType = ConfirmButtonType.Move;

		}

		/// <summary>
		/// Removes the stuff. Hides the confirm buttons
		/// </summary>
		public void RemoveStuff(bool immediate = false, HexGridItem<GameHexGridItemData> forceHex = null) {
			HideConfirmButton(immediate, forceHex);
		}

		/// <summary>
		/// Highlights the stuff. Hides the previous confirm buttons, and shows new ones
		/// </summary>
		public void HighlightStuff() {

			// Hiding first means each show starts from the hidden state, whichever buttons were
			// visible before.
			RemoveStuff();
			ShowConfirmButtons();
		}
		/// <summary>
		/// Shows the confirm button
		/// </summary>
		private void ShowConfirmButtons() {
			InterfaceDataRepository currentData = Elrizo.Legends.Controller.Game.Activities.InterfaceDataRepository.instance;

			// With walking on, no path and no selected unit, there is nothing to confirm.
			if(currentData.foundPath.Count == 0 && currentData.selectedUnit == null && currentData.isWalking) {
				return;
			}

			GameObject goConfirmButton = null;
			GameObject goConfirmButtonDisabled = null;
			Vector3 confirmButtonPosition = confirmButtonInactivePosition;

			if(currentData.selectedUnit != null && !currentData.skillPositiveEffect) {
				UnitViewComponent a = currentData.selectedUnit.unitView;

				//mostra o attack button, pois selectedunit é diferente de null
				goConfirmButton = goConfirmButtonAttack;
				goConfirmButton.transform.SetParent(a.confirmButtonSocket, false);
				goConfirmButton.transform.localPosition = Vector3.zero;
				// Zero scale keeps it invisible until DoAnimateButtonShow rescales it; if the code
				// below swaps in another button, this one stays parented but unseen.
				goConfirmButton.transform.localScale = Vector3.zero;
				confirmButtonPosition = goConfirmButton.transform.position;

				// When the skill can't be applied, the disabled copy takes the unit's socket and
				// the enabled slot falls back to the move button at the path end, or to nothing.
				if(!currentData.canApplySkillOnSelectedUnit) {
					//mostra o botão desabilitado
					goConfirmButtonDisabled = goConfirmButtonDis;
					goConfirmButtonDisabled.transform.SetParent(a.confirmButtonSocket, false);
					goConfirmButtonDisabled.transform.localPosition = Vector3.zero;
					goConfirmButtonDisabled.transform.localScale = Vector3.zero;
					Vector3 disabledConfirmButtonPosition = goConfirmButtonDisabled.transform.position;
					// Copying the type makes SetSkillIconOnButton treat it as a skill button, so a
					// skill icon can still replace the copied sprite.
					goConfirmButtonDisabled.GetComponentInChildren<ConfirmButton>().buttonType = goConfirmButtonAttack.GetComponentInChildren<ConfirmButton>().buttonType;

					SetDisabledButtonImages(goConfirmButtonAttack, goConfirmButtonDisabled);

					if(currentData.foundPath.Count > 0) {
						//mostra o move button de novo na posição original
						goConfirmButton = goConfirmButtonMove;
						confirmButtonPosition = currentData.foundPath.Last().data.position;
					} else {
						//não mostra o move button
						goConfirmButton = null;
						confirmButtonPosition = confirmButtonInactivePosition;
					}
				}


			} else if(currentData.selectedUnit != null && currentData.skillPositiveEffect || (currentData.selectedUnit != null && currentData.skillPositiveEffect && !currentData.isWalking)) {
				UnitViewComponent a = currentData.selectedUnit.unitView;
				//mostra o buff button
				goConfirmButton = goConfirmButtonBuff;
				goConfirmButton.transform.SetParent(a.confirmButtonSocket, false);
				goConfirmButton.transform.localPosition = Vector3.zero;
				goConfirmButton.transform.localScale = Vector3.zero;
				// After zeroing the local position this equals the button's world position, as in
				// the attack branch.
				confirmButtonPosition = a.confirmButtonSocket.position;

				if(!currentData.canApplySkillOnSelectedUnit) {
					//mostra o botão desabilitado do buff
					goConfirmButtonDisabled = goConfirmButtonDis;
					goConfirmButtonDisabled.transform.SetParent(a.confirmButtonSocket, false);
					goConfirmButtonDisabled.transform.localPosition = Vector3.zero;
					goConfirmButtonDisabled.transform.localScale = Vector3.zero;
					Vector3 disabledConfirmButtonPosition = goConfirmButtonDisabled.transform.position;
					goConfirmButtonDisabled.GetComponentInChildren<Icon>().description.text = "0";
					goConfirmButtonDisabled.GetComponentInChildren<ConfirmButton>().buttonType = goConfirmButtonBuff.GetComponentInChildren<ConfirmButton>().buttonType;

					SetDisabledButtonImages(goConfirmButtonBuff, goConfirmButtonDisabled);

					if(currentData.foundPath.Count > 0) {
						//mostra o move button de novo na posição original
						goConfirmButton = goConfirmButtonMove;
						confirmButtonPosition = currentData.foundPath.Last().data.position;
					} else {
						goConfirmButton = null;
						confirmButtonPosition = confirmButtonInactivePosition;
					}
				}
			} else {
				// No unit is selected: while walking with a path the move button goes to the path
				// end, otherwise the attack button goes to the picked point.
				if(currentData.isWalking && currentData.foundPath.Count > 0) {
					goConfirmButton = goConfirmButtonMove;
					confirmButtonPosition = currentData.foundPath.Last().data.position;
				} else {
					goConfirmButton = goConfirmButtonAttack;
					confirmButtonPosition = currentData.PointSelected;
				}
				// Only a button placed on a picked point can be dragged.
				goConfirmButton.transform.GetComponentInChildren<ConfirmButton>().isDraggable = currentData.hasPointSelected;
			}



			// Nothing is shown without a unit or a picked point; for example, walking with a path
			// but no picked point leaves the move button hidden.
			if(currentData.selectedUnit != null || currentData.hasPointSelected) {
				if(goConfirmButtonDisabled != null) {
					DoAnimateButtonShow(goConfirmButtonDisabled);
				}
				if(goConfirmButton != null) {
					if(!tweeningToTarget) {
						goConfirmButton.transform.position = confirmButtonPosition;
					}
					// Only the enabled button passes true, so the camera target follows it and not
					// the disabled copy.
					DoAnimateButtonShow(goConfirmButton, true);
				}
			}
		}

		private void SetDisabledButtonImages(GameObject fromButton, GameObject toButton) {
			toButton.GetComponentInChildren<ConfirmButton>().image.overrideSprite = fromButton.GetComponentInChildren<ConfirmButton>().image.sprite;
			// Zero duration applies the grey at once, ignoring time scale and leaving alpha
			// unchanged.
			toButton.GetComponentInChildren<ConfirmButton>().image.CrossFadeColor(Color.gray, 0f, true, false);
		}

		/// <summary>
		/// Hides the confirm button
		/// </summary>
		private void HideConfirmButton(bool immediate = false, HexGridItem<GameHexGridItemData> forceHex = null) {

			// A button that finished the bounce hide is unparented at the parking spot, so it
			// matches here and is skipped; buttons hidden immediately or during a drag keep their
			// place and are processed again.
			if(goConfirmButtonMove.transform.localPosition != confirmButtonInactivePosition) {
				DoAnimateButtonHide(goConfirmButtonMove, immediate, forceHex);
			}

			if(goConfirmButtonAttack.transform.localPosition != confirmButtonInactivePosition) {
				DoAnimateButtonHide(goConfirmButtonAttack, immediate, forceHex);
			}

			if(goConfirmButtonBuff.transform.localPosition != confirmButtonInactivePosition) {
				DoAnimateButtonHide(goConfirmButtonBuff, immediate, forceHex);
			}

			if(goConfirmButtonDis.transform.localPosition != confirmButtonInactivePosition) {
				DoAnimateButtonHide(goConfirmButtonDis, immediate, forceHex);
			}
		}

		private static void SetSkillIconOnButton(ConfirmButton button) {
			// The move button never gets the skill icon; this runs after SetDisabledButtonImages,
			// so a non-null icon replaces the copied sprite while the grey tint remains.
			Sprite skillIcon = SkillsBar.InstSkill.GetSelectedSkillIcon(Legends.Model.Game.Stage.instance.initiative.ActiveUnit.unitView);
			if(skillIcon != null && button.buttonType != ConfirmButtonType.Move) {
				button.image.overrideSprite = skillIcon;
			}
		}

		private void DoAnimateButtonShow(GameObject button, bool tickButtonPosition = false) {
			SetSkillIconOnButton(button.GetComponentInChildren<ConfirmButton>());
			if(!tweeningToTarget) {
				// Killing tweens cancels a hide bounce still in flight from RemoveStuff, whose
				// completion would otherwise park and unparent the button just shown.
				button.transform.DOKill();
			}
			// Pops from 0.7 to full size over 0.25 s unless a point is being dragged with no unit
			// selected, in which case it snaps to full size.
			if(!draggingConfirmButton || ((InterfaceDataRepository)InterfaceDataRepository.instance).selectedUnit != null) {

				button.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
				button.transform.DOScale(Vector3.one, 0.25f).SetEase(Ease.OutBack);
				if(onAnimateButtonOn != null) {

					MasterAudio.PlaySound(onAnimateButtonOn);
				}
			} else {
				button.transform.localScale = new Vector3(1f, 1f, 1f);
			}

			// Drops the old camera target; only a caller passing tickButtonPosition sets the new
			// one.
			MonoSingleton<CameraBase>.Instance.targets.Remove(MonoSingleton<CameraBase>.Instance.confirmButtonPosition);
			if(tickButtonPosition) {
				MonoSingleton<CameraBase>.Instance.confirmButtonPosition = button.transform.position;
			}
		}

		private void DoAnimateButtonHide(GameObject button, bool immediate = false, HexGridItem<GameHexGridItemData> forceHex = null) {

			// forceHex moves the button onto that hex before it hides.
			if(forceHex != null) {
				button.transform.position = forceHex.data.position;
			}
			if(immediate) {
				button.transform.DOKill();
			}

			//no caso do dragging, nao queremos q o botao role pra longe
			if(MonoSingleton<CameraBase>.Instance.isDragging) {
				// During a camera drag the button collapses at once rather than drifting with a
				// running tween.
				button.transform.DOKill();
				button.transform.localScale = Vector3.zero;
			}

			if(!immediate) {
				// Bounces out unless the confirm button is being dragged; even then, a non-move
				// button on a selected unit still bounces.
				if(!draggingConfirmButton || (((InterfaceDataRepository)InterfaceDataRepository.instance).selectedUnit != null && button != goConfirmButtonMove)) {
					// Up 0.1 over 0.1 s, back down over 0.1 s, then shrink over 0.1 s, about 0.3 s
					// in all. The position is parked before unparenting, so SetParent keeps that
					// world position and localPosition ends equal to the marker.
					button.transform.DOMoveY(button.transform.position.y + 0.1f, 0.1f).OnComplete(
						() => {
							button.transform.DOMoveY(button.transform.position.y - 0.1f, 0.1f).SetEase(Ease.InExpo).OnComplete(
								() => {
									button.transform.DOScale(Vector3.zero, 0.1f).OnComplete(() => {
										button.transform.position = confirmButtonInactivePosition;
										button.transform.SetParent(null);
									});
								});
						});

				} else {
					button.transform.localScale = Vector3.zero;
					// Stays in place at zero scale, and its position is remembered.
					lastConfirmButtonPosition = button.transform.position;
				}
			} else {
				button.transform.localScale = Vector3.zero;
				lastConfirmButtonPosition = button.transform.position;
			}

			// Every hide clears the camera's confirm-button target, including hides of buttons
			// that were never the target.
			MonoSingleton<CameraBase>.Instance.targets.Remove(MonoSingleton<CameraBase>.Instance.confirmButtonPosition);
			MonoSingleton<CameraBase>.Instance.confirmButtonPosition = Vector3.zero;
		}

		public void HighlightUnit(Unit unit, SpriteRenderer ringRenderer, List<Unit> alreadyHighlighted) {
			// The caller's list prevents highlighting a unit twice, and units without a view are
			// not added.
			if(unit != null && !alreadyHighlighted.Contains(unit)) {
				UnitViewComponent uvc = unit.unitView;
				if(uvc != null) {
					HighlightPosition(uvc.GetComponent<Transform>().position, ringRenderer);
					alreadyHighlighted.Add(unit);
				}
			}
		}

		public void HighlightPosition(Vector3 position, SpriteRenderer ringRenderer) {

			ringRenderer.transform.position = position;
			ringRenderer.gameObject.SetActive(true);
			// Passing true completes any running ring tween, jumping it to its end, before the new
			// scale is set.
			ringRenderer.transform.DOKill(true);
			if(!draggingConfirmButton) {
				ringRenderer.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
				// Elastic pop from 0.7 to 1 over one second.
				ringRenderer.transform.DOScale(1f, 1f).SetEase(Ease.OutElastic);
			} else {
				ringRenderer.transform.localScale = new Vector3(1f, 1f, 1f);
			}

			// Refreshes the ring's layering after it moves.
			ringRenderer.transform.GetComponent<LayerBehaviour>().ForceUpdate();
		}

		#region Observer Events

		/// <summary>
		/// The unit targetting just changed.
		/// </summary>
		/// <param name="theEvent">The event.</param>
		public void StuffChanged(UnitTargettingChanged theEvent) {
			// Rendering disabled or a running cinematic suppresses all highlighting.
			if(InterfaceDataRepository.instance.disableRender) return;
			if(cinematicManager != null && cinematicManager.isCinematicRunning) return;
			if(highlightStuff) {
				// Highlights only on turns of a non-AI unit during a fight, on the good side or
				// under the AI takeover cheat.
				if(Model.Game.Stage.instance.initiative.ActiveUnit.unitGroup == UnitGroup.GoodSide || Model.Game.Stage.TakeOverAICheat) {
					if(!Model.Game.Stage.instance.initiative.ActiveUnit.isAI && Model.Game.Stage.instance.isFighting)
						HighlightStuff();
				}

			}
		}

		/// <summary>
		/// The unit targetting is disabled.
		/// </summary>
		/// <param name="theEvent">The event.</param>
		public void DisableInteraction(UnitTargettingDisabled theEvent) {
			if(highlightStuff) {
				RemoveStuff();
			}

			// The repository is reset even when highlightStuff is off.
			InterfaceDataRepository.instance.Reset();
		}

		/**
		 * Register events.
		 */
		public void OnEnable() {
			// Mirrored by OnDisable, so a disabled component receives no targeting events.
			Events.instance.AddListener<UnitTargettingChanged>(StuffChanged);
			Events.instance.AddListener<UnitTargettingDisabled>(DisableInteraction);
		}

		/**
		 * Remove events.
		 */
		public void OnDisable() {
			Events.instance.RemoveListener<UnitTargettingChanged>(StuffChanged);
			Events.instance.RemoveListener<UnitTargettingDisabled>(DisableInteraction);
		}
		#endregion

		public void UpdateConfirmButtonPosition(Vector2 fingerPosition) {

			if(tweeningToTarget)
				return;

			InterfaceDataRepository ctx = InterfaceDataRepository.instance;
			GameObject goConfirmButton = ctx.goConfirmButtonBeingDragged;

			Vector3 prevPosition = goConfirmButton.transform.position;

			// Hex under the finger, used for both the range check and the reachability check.
			HexGridItem<GameHexGridItemData> currHexItem = PathfindingUtil.Inst.GetHexaItemFromPosition(fingerPosition);

			//se nao está target nao significa q o q estará sendo movido é uma unidade, é o marcador de mover. la tem limitações de alcance. nao pode targetar uma posição fora do alcance
			if(!ctx.targetsUnits) {
				Model.Game.Stage stageModel = Model.Game.Stage.instance;
				if(stageModel.board.HexGrid.Distance(stageModel.initiative.ActiveUnit.HexGridItem, currHexItem) > ctx.castRange) {
					// Out of range, the button snaps to the candidate hex nearest the finger; e.g.
					// with castRange 3 and the finger five hexes away, it lands on the closest hex
					// in hexCandidates.
					fingerPosition = ctx.hexCandidates.MinBy(item => stageModel.board.HexGrid.Distance(item, currHexItem)).data.view.transform.position;
					SnapConfirmButtonPosition(fingerPosition, 0.04f);
				} else {
					// A Vector2 assigned to a Vector3 gets z = 0.
					goConfirmButton.transform.position = fingerPosition;
				}

			} else {
				// && binds before ||: the button snaps back when a path exists and the hex is
				// impassable, or when the hex lies on nonReachablePath.
				if(ctx.foundPath.Count > 0 && !currHexItem.data.isPassable ||
					ctx.nonReachablePath.Count > 0 && ctx.nonReachablePath.Contains(currHexItem)) {
					if(ctx.foundPath.Count > 0) {
						// Snaps to the last path hex; with no path the button stays where it was.
						SnapConfirmButtonPosition(ctx.foundPath[ctx.foundPath.Count - 1].data.position);
					}
				} else {
					goConfirmButton.transform.position = fingerPosition;
				}
			}



		}

		public void SnapConfirmButtonPosition(Vector2 position, float time = 0.13f) {

			// Center of the board node under the given position.
			Vector3 pathCenter = PathfindingUtil.Inst.GetCenterOfNode(position);

			if(InterfaceDataRepository.instance.goConfirmButtonBeingDragged != null) {
				Transform currentVista = InterfaceDataRepository.instance.goConfirmButtonBeingDragged.transform;
				// Only x and y move to the node center; the button keeps its own z.
				currentVista.transform.position = new Vector3(pathCenter.x, pathCenter.y, currentVista.position.z);
			}
		}
	}
}
