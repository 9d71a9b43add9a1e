/*
 * Drives targeting for one skill of the active unit, whether melee, ranged on units, or aimed at a
 * hex. It turns clicks and pointer moves into selections stored in InterfaceDataRepository, and
 * finally calls UseSkill on the active unit. SetInterface must come first: it binds the
 * MoveAndSkillInterface and runs InternalReset, which loads candidate units or hexes. A first
 * click on a target selects and previews it (path, affected units, AOE hexes, hit chance), and a
 * confirming click on the same selection executes. A melee pick walks toward the target, so
 * execution can be a Move with the skill chained after it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DarkTonic.MasterAudio;
using Elrizo.Battlechest.Common.Game.Gameboard;
using Elrizo.Battlechest.Common.Hexes;
using Elrizo.Legends.Controller.Game.Units;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Model.Game.Units.Abilities;
using Elrizo.Legends.Model.Game.Units.Activities;
using Elrizo.Legends.Model.Game.Units.ActivityInterfaces;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Game.Projectiles;
using Elrizo.Legends.View.Game.Units;
using Elrizo.Legends.View.Utils.Debug;
using UnityEngine;
using UnityEngine.EventSystems;
using HexGridItem = Elrizo.Battlechest.Common.Hexes.HexGridItem<Elrizo.Battlechest.Common.Game.Gameboard.GameHexGridItemData>;

namespace Elrizo.Legends.Controller.Game.Activities
{
	public class MoveAndSkillController : ActivityController
	{
		/// <summary>
		/// Hex last under the pointer, kept so OnMouseMove can send it OnMouseExit when the pointer
		/// moves to another hex.
		/// </summary>
		private HexGridItem lastHexMouseOver;
		private MoveAndSkillInterface activityInterface;
		public MoveAndSkillController()
		{
		}

		public override void SetInterface(ActivityInterface activityInterface)
		{
			// The cast throws for any other interface type, and most members below depend on this
			// field.
			this.activityInterface = (MoveAndSkillInterface) activityInterface;
			InternalReset();
		}

		public override BaseActivityInterface GetBaseActivityInterface()
		{
			return activityInterface;
		}

		/// <summary>
		/// Clears the ability context and the repository, then refills them. A ranged skill gets
		/// its cast range and either valid target units or valid hexes; a melee skill gets adjacent
		/// candidates from LoadMeleeCandidates.
		/// </summary>
		public void InternalReset()
		{
			activityInterface.AbilityInstance.ResetContext();
			InterfaceDataRepository.instance.Reset();
			InterfaceDataRepository.instance.skillPositiveEffect = activityInterface.IsPositiveEffect;
			InterfaceDataRepository.instance.targetsUnits = activityInterface.TargetsUnits;
			
			if (!activityInterface.IsMelee) {
				InterfaceDataRepository.instance.castRange = activityInterface.CastRange;
				InterfaceDataRepository.instance.canApplySkillOnSelectedUnit = activityInterface.CanExecute();
				
				if (activityInterface.TargetsUnits)
				{
					var units = activityInterface.GetValidTargets(Model.Game.Stage.instance.units);
					InterfaceDataRepository.instance.unitCandidates.AddRange(units);
				}
				else
				{
					var hexa = activityInterface.GetValidHexes();
					// Assigned, not appended: hexCandidates becomes the returned list object
					// itself.
					InterfaceDataRepository.instance.hexCandidates = hexa;
				}
				
				Events.instance.Raise(new UnitTargettingChanged());
			}
			else
			{
				InterfaceDataRepository.instance.canApplySkillOnSelectedUnit = activityInterface.CanExecute();
				LoadMeleeCandidates();
				
				Events.instance.Raise(new UnitTargettingChanged());
			}
		}
		
		/// <summary>
		/// A candidate is a unit that passes IsPossibleTargetIgnoringPosition and has the owner's
		/// hex among its neighbours, since encircledHexes holds only that hex; in effect, units
		/// adjacent to the owner. Results are appended, so a second call without Reset would list
		/// units twice.
		/// </summary>
		public void LoadMeleeCandidates()
		{
			var units = Model.Game.Stage.instance.units;
			var unitCandidates = new List<Unit>();
			var encircledHexes = new List<HexGridItem>();

			encircledHexes.Add(activityInterface.Owner.HexGridItem);
			
			var instanceDataRepository = InterfaceDataRepository.instance;
			foreach (var unit in units)
			{
				if (activityInterface.IsPossibleTargetIgnoringPosition(unit))
				{
					foreach (var neighbour in unit.HexGridItem.neighbours)
					{
						if (encircledHexes.Contains(neighbour))
						{
							unitCandidates.Add(unit);
							break;
						}
					}
				}
			}

			instanceDataRepository.unitCandidates.AddRange(unitCandidates);
			// Clears any leftover selection but keeps the candidates just added.
			ResetAction();
		}

		public bool OnSelectedUnit(UnitViewComponent selectedUnitView, bool confirmButtonPressed)
		{
			if (activityInterface.IsMelee)
			{
				return OnSelectedUnitMelee(selectedUnitView, confirmButtonPressed);
			}

			return OnSelectedUnitRanged(selectedUnitView, confirmButtonPressed);
		}

		private bool OnSelectedUnitMelee(UnitViewComponent selectedUnitView, bool confirmButtonPressed)
		{
			if (!activityInterface.IsPossibleTargetIgnoringPosition(selectedUnitView.GetUnit()))
			{
				CancelAction();

				return false;
			}
			
			// The preview branch is taken on any click without confirm. It is also taken on a
			// confirm aimed at a new unit while not dragging, or on a confirm at the selected unit
			// when the skill cannot execute. A confirm while dragging matches neither branch,
			// unless it is on the selected unit and the skill cannot execute; otherwise it just
			// returns true.
			if (!confirmButtonPressed ||
				
			(	(!InterfaceDataRepository.instance.draggingWhenButtonPressed &&
			     (InterfaceDataRepository.instance.selectedUnit == null || (InterfaceDataRepository.instance.selectedUnit != null && InterfaceDataRepository.instance.selectedUnit != selectedUnitView.GetUnit())))
			    || 
			    (InterfaceDataRepository.instance.selectedUnit != null && InterfaceDataRepository.instance.selectedUnit == selectedUnitView.GetUnit() && !activityInterface.CanExecute())
			)

			) {

				ResetAction();
				// isWalking tells AddCustomData to use the end of the walk path as the owner's
				// destination hex.
				InterfaceDataRepository.instance.isWalking = true;
				InterfaceDataRepository.instance.selectedUnit = selectedUnitView.GetUnit();
				InterfaceDataRepository.instance.chanceToHit = activityInterface.ChanceToHit(selectedUnitView.GetUnit());
				SelectUnitAsTarget(selectedUnitView.GetUnit());
				LoadAffectedUnitsUnitTarget();
				
				if (!activityInterface.Owner.isAI)
				{
					// A human player gets error feedback and false when the skill cannot run; the
					// preview state set above stays in place.
					if (!activityInterface.CanExecute())
					{
						MonoSingleton<TargetInteractionDebug>.Instance.SpawnErrorFeedback(selectedUnitView.GetUnit().position);
						return false;
					}
				}
			} else if (InterfaceDataRepository.instance.selectedUnit == selectedUnitView.GetUnit() && !InterfaceDataRepository.instance.draggingWhenButtonPressed) {
				
				// Confirming on the same unit: for a human whose path does not reach the target,
				// the path is recomputed instead. In every other case the skill, and any walk
				// before it, is executed.
				if (!activityInterface.Owner.isAI && !activityInterface.willReachTarget)
				{
					ResetAction();
					InterfaceDataRepository.instance.isWalking = true;
					InterfaceDataRepository.instance.selectedUnit = selectedUnitView.GetUnit();
					InterfaceDataRepository.instance.chanceToHit = activityInterface.ChanceToHit(selectedUnitView.GetUnit());
					SelectUnitAsTarget(selectedUnitView.GetUnit());
				}
				else
				{
					ExecuteSkill();
				}
			}

			return true;
		}

		/// <summary>
		/// A unit that is not a possible target gives error feedback and cancels. A possible target
		/// missing from unitCandidates shows the out-of-range indicator. A confirm on the already
		/// selected unit that can execute fires the skill. Anything else selects and previews the
		/// unit, or fails with feedback when CanExecute is false.
		/// </summary>
		private bool OnSelectedUnitRanged(UnitViewComponent unitView, bool confirmButtonPressed)
		{
			var selectedUnit = unitView.GetUnit();

			if (activityInterface.IsPossibleTarget(selectedUnit))
			{
				var canApplySkillOnSelectedUnit = activityInterface.CanExecute();
				
				// unitCandidates was filled from GetValidTargets in InternalReset, so a possible
				// target that is absent here is reported as out of range.
				if (!InterfaceDataRepository.instance.unitCandidates.Contains(selectedUnit))
				{
					CancelAction();
					
					Events.instance.Raise(new OutOfRangeIndicator(true, 0.45f, true));
					
					return false;
				}

				if (confirmButtonPressed && 
					InterfaceDataRepository.instance.selectedUnit == selectedUnit && canApplySkillOnSelectedUnit && !InterfaceDataRepository.instance.draggingWhenButtonPressed
				) {
					ExecuteActionUnit();
				}
				else
				{
					ResetAction();
					InterfaceDataRepository.instance.selectedUnit = selectedUnit;
					
					// Stored before the branch, so a failed pick still leaves selectedUnit set
					// with the flag false for the views.
					InterfaceDataRepository.instance.canApplySkillOnSelectedUnit = canApplySkillOnSelectedUnit; 
					if (canApplySkillOnSelectedUnit)
					{
						LoadAffectedUnitsUnitTarget();
					}
					else
					{
						MonoSingleton<TargetInteractionDebug>.Instance.SpawnErrorFeedback(selectedUnit.position);
						MasterAudio.PlaySound("krl_sfx_combatGeneric_hexSelectError");
						return false;
					}
					InterfaceDataRepository.instance.chanceToHit = activityInterface.ChanceToHit(selectedUnit);
					Events.instance.Raise(new UnitTargettingChanged());
				}

				return true;
			}
			
			MonoSingleton<TargetInteractionDebug>.Instance.SpawnErrorFeedback(selectedUnit.position);
			MasterAudio.PlaySound("krl_sfx_combatGeneric_hexSelectError");
			CancelAction();

			return false;
		}

		/// <summary>
		/// Clears and refills affectedUnits around selectedUnit, which must be set. It then stores
		/// the AOE info, computes the AOE hexes and runs the custom targeting hook.
		/// </summary>
		public void LoadAffectedUnitsUnitTarget()
		{
			InterfaceDataRepository.instance.affectedUnits.Clear();
			
			InterfaceDataRepository.instance.affectedUnits.AddRange(
				activityInterface.GetAffectedTargets(InterfaceDataRepository.instance.selectedUnit, Model.Game.Stage.instance.units)
			);
			
			InterfaceDataRepository.instance.aoeInfo = activityInterface.GetAOEInfo();
			
			CalculateAOE();
			AddCustomData();
		}

		/// <summary>
		/// Same sequence as the unit version, centred on PointSelected cast to a Vector3.
		/// </summary>
		public void LoadAffectedUnitsPointTarget()
		{
			InterfaceDataRepository.instance.affectedUnits.Clear();
			
			InterfaceDataRepository.instance.affectedUnits.AddRange(
				activityInterface.GetAffectedTargets((Vector3) InterfaceDataRepository.instance.PointSelected, Model.Game.Stage.instance.units)
			);
			
			InterfaceDataRepository.instance.aoeInfo = activityInterface.GetAOEInfo();
			
			CalculateAOE();
			AddCustomData();
		}

		/// <summary>
		/// Does nothing for a non-AOE skill, leaving targetHex and aoeAffectedHexs as they were.
		/// </summary>
		public void CalculateAOE()
		{
			var aoeInfo = activityInterface.GetAOEInfo();
			if (!aoeInfo.isAOE)
			{
				return;
			}

			var instanceDataRepository = InterfaceDataRepository.instance;

			// Uses the point's hex when a point was set; otherwise selectedUnit must not be null.
			instanceDataRepository.targetHex = instanceDataRepository.hasPointSelected ?
				Model.Game.Stage.instance.board.PointToHexItem(
					instanceDataRepository.PointSelected
				) :
				instanceDataRepository.selectedUnit.HexGridItem;

			// With centerOnCaster the area is centred on the owner; otherwise it is centred on the
			// target.
			var hexItemSelected = 
				aoeInfo.centerOnCaster ?
					activityInterface.Owner.HexGridItem : 
					instanceDataRepository.targetHex;

			switch (aoeInfo.kind)
			{
				case AOEKind.CIRCLE:
					// The radius is the range rounded to an int; for example, a range of 2.4 gives
					// every hex within 2 of the center.
					var hexsInRange = Model.Game.Stage.instance.board.HexGrid.GetHexsInRange(hexItemSelected, Mathf.RoundToInt(aoeInfo.range));
					instanceDataRepository.aoeAffectedHexs = hexsInRange;
					break;
				case AOEKind.LINE:
					HexGridItem castHexItem = instanceDataRepository.targetHex;

					// With range 0 the line runs from the center to the target hex. Otherwise its
					// end hex comes from HexCoord.GetInLine, given the center, the target and the
					// rounded range.
					if (aoeInfo.range != 0)
					{
						castHexItem = Model.Game.Stage.instance.board
							.GetHexItem(HexCoord.GetInLine(hexItemSelected.coord, castHexItem.coord, Mathf.RoundToInt(aoeInfo.range)));
					}

					instanceDataRepository.aoeAffectedHexs = Model.Game.Stage.instance.board.HexGrid.Line(hexItemSelected, castHexItem).ToList();
					break;
			}
		}

		/// <summary>
		/// Runs only for abilities listening to OnCustomTargeting. It passes TARGET (the selected
		/// unit, or the point as a Vector3) and DESTINATIONHEXA (the hex the owner would stand on)
		/// to the ability.
		/// </summary>
		public void AddCustomData()
		{
			if (activityInterface.AbilityInstance.ListensToEvent("OnCustomTargeting"))
			{
				var context = new AbilityContext();
				var instanceDataRepository = InterfaceDataRepository.instance;

				if (instanceDataRepository.targetsUnits)
				{
					context.SetObject("TARGET", instanceDataRepository.selectedUnit);
				}
				else
				{
					context.SetObject("TARGET", (Vector3) instanceDataRepository.PointSelected);
				}

				HexGridItem previousHex = null;
				// While walking, the destination is the last hex of nonReachablePath if it has
				// any, else the last hex of foundPath, else the owner's own hex.
				if (instanceDataRepository.isWalking)
				{
					if (instanceDataRepository.nonReachablePath.Count > 0)
					{
						previousHex = instanceDataRepository.nonReachablePath[instanceDataRepository.nonReachablePath.Count - 1];
					}
					else if (instanceDataRepository.foundPath.Count > 0)
					{
						previousHex = instanceDataRepository.foundPath[instanceDataRepository.foundPath.Count - 1];
					}
					else
					{
						previousHex = activityInterface.Owner.HexGridItem;
					}
				}
				else
				{
					previousHex = activityInterface.Owner.HexGridItem;
				}
				
				context.SetObject("DESTINATIONHEXA", previousHex);

				if (instanceDataRepository.targetsUnits)
				{
					var targetHexItem = instanceDataRepository.selectedUnit.HexGridItem;
					var ownerHexItem = activityInterface.Owner.HexGridItem;
					// Log output only: it prints the destination's distance to the target and to
					// the owner, and nothing reads these values.
					Debug.LogFormat("HEXA - TARGET: {0}, HEXA - UNIT: {1}", 
						HexCoord.Distance(previousHex.coord, targetHexItem.coord), 
						HexCoord.Distance(previousHex.coord, ownerHexItem.coord));
				}

				activityInterface.AbilityInstance.OnEvent("OnCustomTargeting", context);
			}
		}
		
		/// <summary>
		/// Clears the selection without notifying views; CancelAction below also raises
		/// UnitTargettingChanged so views drop the preview.
		/// </summary>
		public void ResetAction()
		{
			InterfaceDataRepository.instance.ResetSelected();
		}

		public void CancelAction()
		{
			ResetAction();
			Events.instance.Raise(new UnitTargettingChanged());
		}

		public void PrintDebug(string prefix)
		{
			Debug.LogFormat("Activity: {0} - {1}: activeUnit: {2}, selectedUnit: {3}, candidates: {4}, affected: {5}", 
				ActivityId, prefix, 
				Model.Game.Stage.instance.initiative.ActiveUnit, 
				InterfaceDataRepository.instance.selectedUnit, 
				string.Join(", ", InterfaceDataRepository.instance.unitCandidates.Select(x => x.ToString()).ToArray()),
				string.Join(", ", InterfaceDataRepository.instance.affectedUnits.Select(x => x.ToString ()).ToArray())
			);
		}

		/// <summary>
		/// A view that has no unit is ignored and reported as not handled.
		/// </summary>
		public override bool OnSelectUnit(UnitViewComponent selectedUnitView, bool confirmButtonPressed = false) 
		{
			if (selectedUnitView.GetUnit() != null)
			{
				return OnSelectedUnit(selectedUnitView, confirmButtonPressed);
			}

			return false;
		}

		/// <summary>
		/// True only when the skill can execute and IsCloseToEnemy holds between the owner and the
		/// target.
		/// </summary>
		public bool CanApplySkill(Unit target)
		{
			return activityInterface.CanExecute() && activityInterface.IsCloseToEnemy(activityInterface.Owner, target);
		}

		/// <summary>
		/// Sets targetHex and asks the interface for a path to the unit. With no path, the skill is
		/// flagged unusable and the out-of-range indicator is raised. With a path, a human may
		/// attack when CanExecute and willReachTarget both hold, while an AI unit needs CanExecute
		/// and IsCloseToEnemy. Affected units are loaded only when the attack is allowed.
		/// </summary>
		private void SelectUnitAsTarget(Unit target)
		{
			InterfaceDataRepository.instance.targetHex = target.HexGridItem;
			if (activityInterface.FindPathToUnit(target))
			{
				bool canAttack = false;
				if (!activityInterface.Owner.isAI)
				{
					canAttack = activityInterface.CanExecute() && activityInterface.willReachTarget;
				}
				else
				{
					canAttack = activityInterface.CanExecute() && activityInterface.IsCloseToEnemy(activityInterface.Owner, target);
				}
				
				if (canAttack)
				{
					LoadAffectedUnitsUnitTarget();
					InterfaceDataRepository.instance.canApplySkillOnSelectedUnit = true;
				}
				else
				{
					InterfaceDataRepository.instance.canApplySkillOnSelectedUnit = false;
				}
			}
			else
			{
				InterfaceDataRepository.instance.canApplySkillOnSelectedUnit = false;
				Events.instance.Raise(new OutOfRangeIndicator(true, 0.45f, true));
			}
			
			Events.instance.Raise(new UnitTargettingChanged());
		}

		public bool NeedsClearTerrain()
		{
			return activityInterface.AbilityInstance.AbilityBehavior.HasFlag(AbilityBehavior.NEEDS_CLEAR_TERRAIN);
		}

		/// <summary>
		/// For a unit-targeting skill a point is a walk destination: a click previews a path to its
		/// hex, and a confirm moves along the stored path and records this activity in
		/// skillToResume. For a hex-targeting skill the point snaps to the nearest candidate hex; a
		/// click stores it and previews any AOE.
		/// </summary>
		public override void OnSelectPoint(Vector2 point, bool confirmButtonPressed = false)
		{
			HexGridItem targetHex = Model.Game.Stage.instance.board.PointToHexItem(point);

			if (activityInterface.TargetsUnits)
			{
				if (confirmButtonPressed)
				{
					ExecuteMovement();
					InterfaceDataRepository.instance.skillToResume = ActivityId;
				}
				else
				{
					ResetAction();
					InterfaceDataRepository.instance.isWalking = true;
					InterfaceDataRepository.instance.PointSelected = targetHex.data.position;
					
					var activeUnit = Model.Game.Stage.instance.initiative.ActiveUnit;
				
					activityInterface.FindPathToPoint(activeUnit, targetHex);

					Events.instance.Raise(new UnitTargettingChanged());
				}
			}
			else
			{
				// Picks the candidate with the smallest grid distance to the clicked hex.
				var candidate = InterfaceDataRepository.instance.hexCandidates.MinBy(item => Model.Game.Stage.instance.board.HexGrid.Distance(item, targetHex));
				point = candidate.data.position;
				
				if (confirmButtonPressed)
				{
					// Casts at the PointSelected stored by the earlier preview click, not at the
					// snapped point computed just above.
					ExecuteSkillOnPoint();
				}
				else
				{
					InterfaceDataRepository.instance.PointSelected = point;

					if (activityInterface.IsAOE)
					{
						LoadAffectedUnitsPointTarget();
					}

					Events.instance.Raise(new UnitTargettingChanged());
				}
			}
		}

		/// <summary>
		/// With a found path, one Move is issued, carrying the attack as a chained skill when it is
		/// allowed, so the unit walks and then acts. With no path, the attack is used directly, but
		/// only when it is allowed. currActivityCost is recorded either way, even when nothing was
		/// issued.
		/// </summary>
		public void ExecuteSkill()
		{
			var options = new ActivityOptionsAttack(InterfaceDataRepository.instance.selectedUnit);

			if (InterfaceDataRepository.instance.foundPath.Count > 0)
			{
				var optionsMove = new ActivityOptionsMove(InterfaceDataRepository.instance.path);
				if (InterfaceDataRepository.instance.canApplySkillOnSelectedUnit)
				{
					optionsMove.concatSkillId = ActivityId;
					optionsMove.concatSkillOptions = options;
				}
				else
				{
					optionsMove.concatSkillId = null;
					optionsMove.concatSkillOptions = null;	
				}

				Model.Game.Stage.instance.initiative.ActiveUnit.UseSkill("Move", optionsMove);
			}
			else
			{
				if (InterfaceDataRepository.instance.canApplySkillOnSelectedUnit)
				{
					Model.Game.Stage.instance.initiative.ActiveUnit.UseSkill(ActivityId, options);
					MonoSingleton<PowerBarsVisibility>.Instance.HidePowerBarButtons();
				}
			}
			
			InterfaceDataRepository.instance.currActivityCost = activityInterface.APCost;
			InterfaceDataRepository.instance.skillToResume = null;
		}

		/// <summary>
		/// Uses the skill on selectedUnit directly, with no movement step.
		/// </summary>
		public void ExecuteActionUnit()
		{
			var options = new ActivityOptionsAttack(InterfaceDataRepository.instance.selectedUnit);
			Model.Game.Stage.instance.initiative.ActiveUnit.UseSkill(ActivityId, options);
			InterfaceDataRepository.instance.skillToResume = null;
			MonoSingleton<PowerBarsVisibility>.Instance.HidePowerBarButtons();
		}

		private void ExecuteSkillOnPoint()
		{
			var options = new ActivityOptionsAttack((Vector3) InterfaceDataRepository.instance.PointSelected);
			Model.Game.Stage.instance.initiative.ActiveUnit.UseSkill(ActivityId, options);
			MonoSingleton<PowerBarsVisibility>.Instance.HidePowerBarButtons();
		}

		/// <summary>
		/// Issues a Move only when the path has steps, but returns true in every case.
		/// </summary>
		public bool ExecuteMovement()
		{
			var optionsMove = new ActivityOptionsMove(InterfaceDataRepository.instance.path);
			optionsMove.concatSkillId = null;
			optionsMove.concatSkillOptions = null;

			if (InterfaceDataRepository.instance.path.steps.Count() > 0)
			{
				Model.Game.Stage.instance.initiative.ActiveUnit.UseSkill("Move", optionsMove);
			}

			return true;
		}

		public override bool TargetsUnits
		{
			get { return activityInterface.TargetsUnits; }
		}

		/// <summary>
		/// When the pointer enters a new hex, the old hex gets OnMouseExit. The current hex then
		/// gets OnMouseOver on every call unless the pointer is over a UI element.
		/// </summary>
		public override void OnMouseMove(Vector3 worldPos)
		{
			var hexMouseOver = Model.Game.Stage.instance.board.PointToHexItem(worldPos);
			
			if (hexMouseOver != lastHexMouseOver)
			{
				if (lastHexMouseOver != null)
				{
					lastHexMouseOver.data.view.OnMouseExit();
				}
				lastHexMouseOver = hexMouseOver;
			}
			if (!EventSystem.current.IsPointerOverGameObject()) {
				hexMouseOver.data.view.OnMouseOver ();
			}
		}
	}
}
