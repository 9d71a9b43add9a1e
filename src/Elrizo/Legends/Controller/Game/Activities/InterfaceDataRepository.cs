/*
 * Process-wide targeting state shared by the activity controllers and the move controllers:
 * candidate units and hexes, the current pick, paths, AOE hexes and UI flags. Controllers write
 * into it while a skill is being aimed and read it back when they execute. Reset clears everything
 * for a newly chosen activity. ResetSelected clears only the current pick and keeps the unit
 * candidates and the cast range.
 */
using System.Collections.Generic;
using Elrizo.Battlechest.Common.Game.Gameboard;
using Elrizo.Battlechest.Common.Hexes;
using Elrizo.Battlechest.Common.PathFinderUtil;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Model.Game.Units.Abilities;
using Elrizo.Legends.View.Game.Projectiles;
using Elrizo.Legends.View.Game.Units;
using UnityEngine;
using HexGridItem = Elrizo.Battlechest.Common.Hexes.HexGridItem<Elrizo.Battlechest.Common.Game.Gameboard.GameHexGridItemData>;
using ActivityPath = Elrizo.Legends.Model.Game.Units.Path;

namespace Elrizo.Legends.Controller.Game.Activities
{
	public class InterfaceDataRepository
	{
		private static InterfaceDataRepository instanceInternal;

		/// <summary>
		/// Lazily creates the instance on first read. The setter can replace it; for example,
		/// setting null makes the next read build a fresh one.
		/// </summary>
		public static InterfaceDataRepository instance
		{
			get
			{
				if (instanceInternal == null)
				{
					instanceInternal = new InterfaceDataRepository();
				}
				return instanceInternal;
			}
			set => instanceInternal = value;
		}
		
		public bool disableRender;
		public ProjectileViewComponent projectileToFollow;
		public string skillToResume;
		public bool skillPositiveEffect;
		public bool canApplySkillOnSelectedUnit;
		
		// Valid targets
		public List<Unit> unitCandidates = new List<Unit>();
		public Unit selectedUnit;
		
		public List<Unit> affectedUnits = new List<Unit>();
		
		public List<HexGridItem> foundPath = new List<HexGridItem>();
		public List<HexGridItem> nonReachablePath = new List<HexGridItem>();
		/// <summary>
		/// A single Dijkstra solver reused by move controllers. Calculate fills it from a start hex
		/// and GetPath reads from that last run, so a path is only meaningful after Calculate for
		/// the same unit.
		/// </summary>
		public Dijkstra<GameHexGridItemData> dijkstra = new Dijkstra<GameHexGridItemData>(100, PathfindingUtil.Inst.Distance);
		public List<HexGridItem> hexCandidates = new List<HexGridItem>();
		public List<HexGridItem> aoeAffectedHexs = new List<HexGridItem>();
		
		public PathfindingReachablesHexes reachableHexes = new PathfindingReachablesHexes();
		public bool drawHexItemComponentWithTween = true;
		
		public Vector2 PointSelected
		{
			get => pointSelected;

			// Setting a point also sets hasPointSelected, which CalculateAOE checks to choose the
			// point's hex over the selected unit's hex.
			set
			{
				pointSelected = value;
				hasPointSelected = true;
			}
		}
		
		// User path selection
		public ActivityPath path = new ActivityPath();
		public float castRange;
		public bool hasPointSelected;
		private Vector2 pointSelected;

		public bool buttonPressed;
		public bool mustAnimatePathfindingZone = true;
		public bool mustAnimateAffectedHexas = true;
		public bool mustAnimateCandidatesHexas = true;
		public bool isWalking;
		public bool validUnitToTarget = true;
		public float chanceToHit;
		public AOEInfo aoeInfo;

		public bool draggingWhenButtonPressed;
		public bool isButtonPressedDraggable;
		public GameObject goConfirmButtonBeingDragged;
		public bool targetsUnits;
		public HexGridItem targetHex;
		public HexGridItem prevTargetHex;

		public bool skillJustSelected;
		public int currActivityCost { get; set; }
		public bool canReachEndOfPath { get; set; }

		/// <summary>
		/// Full clear for a new activity: it drops the unit candidates, cast range and target hex,
		/// plus everything ResetSelected clears.
		/// </summary>
		public void Reset()
		{
			unitCandidates.Clear();
			castRange = 0;
			ResetSelected();
			drawHexItemComponentWithTween = true;
			targetHex = null;
		}

		/// <summary>
		/// Clears only the current choice and keeps unitCandidates, so another target can be picked
		/// from the same list. path is replaced, not cleared, so an options object already built
		/// from the old Path keeps its steps.
		/// </summary>
		public void ResetSelected()
		{
			path = new ActivityPath();
			affectedUnits.Clear();
			selectedUnit = null;
			ResetPointSelected();
			isWalking = false;
			foundPath.Clear();
			nonReachablePath.Clear();
			aoeInfo = new AOEInfo {isAOE = false};
			draggingWhenButtonPressed = false;
			hexCandidates.Clear();
			aoeAffectedHexs.Clear();
			// Stays at -1 until ChanceToHit is stored for a chosen target.
			chanceToHit = -1;
		}

		private void ResetPointSelected()
		{
			// Parks the point far off the board at (-10000, -10000) and lowers the flag, so
			// readers must test hasPointSelected rather than the value.
			pointSelected = new Vector3(-10000, -10000);
			hasPointSelected = false;
		}
	}
}
