/*
 * Draws the targeting feedback on the hex board while the player's active unit aims a skill. This
 * covers hex states, the walk path drawn as connected tube pieces, a looping spark along that
 * path, unit outlines, health bars, skill-bar and initiative highlights, and a line around the
 * cast range. OnEnable hooks StuffChanged and DisableInteraction to the event bus, and these call
 * HighlightStuff or RemoveStuff. HighlightStuff always starts from RemoveStuff, then repaints
 * everything from the flags and lists in the shared InterfaceDataRepository. Start caches the
 * scene references that the drawing methods use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DarkTonic.MasterAudio;
using DG.Tweening;
using Elrizo.Battlechest.Client.View;
using Elrizo.Battlechest.Common.Game.Gameboard;
using Elrizo.Battlechest.Common.Hexes;
using Elrizo.Legends.Controller.Game;
using Elrizo.Legends.Controller.Game.Activities;
using Elrizo.Legends.Model.Game;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Model.Game.Units.Specs;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Game.Units;
using UnityEngine;

namespace Elrizo.Legends.View.Hud
{
    public class TargetInteractionViewHex : MonoBehaviour
    {
        private CinematicManagerComponent cinematicManager;
        public bool draggingConfirmButton;

        /// <summary>
        /// Spark sprite that loops along the walk path. Start looks it up by name, so the scene
        /// needs an object called PathLight.
        /// </summary>
        private GameObject pathLightGO;
        private SpriteRenderer pathLightSprite;
        private TargetInteractionView targetInteractionView;

        /// <summary>
        /// Health bars that RemoveStuff found visible and hid. ShowHealthBarOverUnits reads this
        /// list to choose a short pulse instead of a pop-in, then clears it.
        /// </summary>
        List<NewHealthBarOverUnit> healthBarsRemoved = new List<NewHealthBarOverUnit>();

        public static readonly Color helpfullColor = Util.Color(63, 255, 254, 255);
        public static readonly Color harmfullColor = Util.Color(255, 50, 0, 255);
        public static readonly Color unableColor = new Color(45, 45, 45, 0.4f);
        public static readonly Color activeColor = new Color(255, 255, 255, 0.6f);

        public static readonly Color helpfullOutlineColor = Util.Color(185, 239, 255, 255);
        public static readonly Color harmfullOutlineColor = harmfullColor;
        /// <summary>
        /// True from a HighlightStuff call until the next RemoveStuff.
        /// </summary>
        [NonSerialized] public bool rendering;

        public int lastPathInformationVersion = -1;
        /// <summary>
        /// When false, StuffChanged draws nothing and DisableInteraction skips RemoveStuff, but the
        /// repository is still reset.
        /// </summary>
        public bool highlightStuff = true;
        /// <summary>
        /// The looping DOTween path tween of the spark. DrawPath pauses it when no spark should
        /// show.
        /// </summary>
        private Tweener tweenOnPath;

        private LineRenderer lineRenderer;

        /// <summary>
        /// Scratch list shared by PaintRingEdges and FindEdges. FindEdges fills it with edge
        /// corners, and PaintRingEdges drains it while ordering the points.
        /// </summary>
        List<Vector3> positions = new List<Vector3>();
        /// <summary>
        /// Read as a flag that makes AOE hexes use a zero first argument in SetState.
        /// HighlightStuff resets it after painting them.
        /// </summary>
        public bool justDraggedButtonOverUnit;

        public Color c1 = Color.yellow;
        public Color c2 = Color.red;
        private LineRendererUVAnimation lineRendererUvAnimation;

        /// <summary>
        /// Caches the singleton, the spark sprite, the sibling TargetInteractionView and this
        /// object's LineRenderer and UV animation. RemoveStuff and HighlightStuff dereference these
        /// without null checks.
        /// </summary>
        public void Start()
        {
            cinematicManager = MonoSingleton<CinematicManagerComponent>.Instance;
            pathLightGO = GameObject.Find("PathLight");
            pathLightSprite = pathLightGO.transform.GetComponent<SpriteRenderer>();
            targetInteractionView = FindObjectOfType<TargetInteractionView>();
            lineRenderer = GetComponent<LineRenderer>();
            lineRendererUvAnimation = GetComponent<LineRendererUVAnimation>();
        }

        /// <summary>
        /// Returns the board and HUD to their untargeted look. HighlightStuff calls this first, so
        /// every redraw starts from a blank state.
        /// </summary>
        public void RemoveStuff()
        {
            rendering = false;
            
            // Applies MakeItemsStatus with true to every hex view on the board, then hides each
            // one. Later state changes in HighlightStuff then apply to a uniformly hidden grid.
            MonoSingleton<HexBoardViewComponent>.Instance.MakeItemsStatus(Stage.instance.board.HexGrid.mapData.Select(item => item.data.view), true);
            foreach (var hexView in Stage.instance.board.HexGrid.mapData.Select(item => item.data.view))
            {
                hexView.SetState(HexGridItemComponentState.HIDDEN);
            }
            foreach (Unit unit in Stage.instance.units)
            {
                UnitViewComponent uview = unit.unitView;
                if (uview != null)
                {
                    uview.HideOutline();
                    // Bars are recorded before the final SetVisiblityHealthBarOverUnit(false)
                    // hides all bars, so the list holds only those that were visible before this
                    // call.
                    if (uview.IsHealthBarOverUnitVisible())
                    {
                        uview.SetHealthBarOverUnit(false);
                        healthBarsRemoved.Add(uview.healthBar);
                    }
                }
            }

            // Guards the index 0 access. The default skill highlight is turned off unless the
            // first portrait still has showHighliting set.
            if (SkillsBar.InstSkill.skillsList.Count > 0)
            {
                if (!SkillsBar.InstSkill.skillsList[0].GetComponent<PortraitSkill>().showHighliting)
                {
                    SkillsBar.InstSkill.SetHighlightDefaulSkill(false);
                }
            }


            // There may be no active unit, in which case the action points bar is left as is.
            Unit activeUnit = Stage.instance.initiative.ActiveUnit;
            if (activeUnit != null)
            {
                ActionPointsBar.Inst.RefreshBar(activeUnit.unitView);
            }
            
            pathLightSprite.enabled = false;
            var lineRenderer = this.lineRenderer;
            // Unity's object truth test skips this when no LineRenderer component was found in
            // Start.
            if (lineRenderer)
            {
                lineRenderer.enabled = false;
                lineRendererUvAnimation.update = false;
            }
            // With false, every unit's health bar is turned off.
            SetVisiblityHealthBarOverUnit(false);
        }

        /// <summary>
        /// Repaints all targeting feedback from InterfaceDataRepository. Later steps overwrite
        /// earlier hex states, so the order of the blocks decides what a hex finally shows.
        /// </summary>
        public void HighlightStuff()
        {
            RemoveStuff();
            this.rendering = true;
            var dataRepository = InterfaceDataRepository.instance;
           

            // Outline colour for affected units: helpful when the skill has a positive effect,
            // harmful otherwise.
            Color outlineColor = unableColor;
            if (dataRepository.skillPositiveEffect)
            {
                
                outlineColor = helpfullOutlineColor;
            }
            else
            {
                outlineColor = harmfullOutlineColor;
            }

            

            // Unit-targeting skills show walkable hexes around the active unit and the movement
            // path. Hex-targeting skills instead show the range of candidate hexes.
            if (dataRepository.targetsUnits)
            {
                MonoSingleton<HexBoardViewComponent>.Instance.ChangeItemsState(HexGridItemComponentState.SHORT_WALK, Stage.instance.initiative.ActiveUnit.HexGridItem, dataRepository.reachableHexes.walkables);
                DrawPath(dataRepository);


                // A sound plays only once a point or unit is selected. It is the error sound when
                // a bare point is out of reach, or when the selected unit cannot take the skill.
                if (dataRepository.hasPointSelected || dataRepository.selectedUnit != null)
                {
                    if ((dataRepository.selectedUnit == null && !dataRepository.canReachEndOfPath) || 
                        (dataRepository.selectedUnit != null && !dataRepository.canApplySkillOnSelectedUnit))
                    {
                        MasterAudio.PlaySound("krl_sfx_combatGeneric_hexSelectError");
                    }
                    else
                    {
                        MasterAudio.PlaySound("krl_sfx_combatGeneric_hexSelect");
                    }
                }



                // Candidate units' hexes get ENEMY for a positive skill and TARGET_CANDIDATE for a
                // harmful one. Passing null as the origin leaves ChangeItemsState without a centre
                // hex here.
                if (dataRepository.canApplySkillOnSelectedUnit)
                {
                    HexGridItemComponentState state =
                        (HexGridItemComponentState) (dataRepository.skillPositiveEffect
                            ? HexGridItemComponentState.ENEMY
                            : HexGridItemComponentState.TARGET_CANDIDATE);

                    MonoSingleton<HexBoardViewComponent>.Instance.ChangeItemsState(
                        state, null,
                        dataRepository.unitCandidates.Select(unit => unit.HexGridItem));
                }
            }
            else if (dataRepository.canApplySkillOnSelectedUnit)
            {
                MasterAudio.PlaySound("krl_sfx_combatGeneric_hexSelect");

                var coords = dataRepository.hexCandidates;

                MonoSingleton<HexBoardViewComponent>.Instance.ChangeItemsState(
                    HexGridItemComponentState.HEX_RANGE,
                    Stage.instance.initiative.ActiveUnit.HexGridItem, coords);
                
                if (dataRepository.mustAnimateCandidatesHexas)
                {
                    dataRepository.mustAnimateCandidatesHexas = false;
                    
                }
            }

            // Runs after the range and path painting, so the active unit's own hex always ends up
            // in ACTIVE_UNIT state before the AOE and target overrides.
            Stage.instance.initiative.ActiveUnit.HexGridItem.data.view.SetState(
                HexGridItemComponentState.ACTIVE_UNIT);
            
            //Highlight AOE
            if (dataRepository.aoeAffectedHexs.Count > 0)
            {
                // AOE hexes use ANIMATION for positive skills and ANIMATION_RED otherwise. Their
                // second SetState argument is 0 when the button was just dragged over a unit or no
                // unit is selected, and 0.01 otherwise.
                HexGridItemComponentState state =
                    (HexGridItemComponentState) (dataRepository.skillPositiveEffect
                        ? HexGridItemComponentState.ANIMATION
                        : HexGridItemComponentState.ANIMATION_RED);

                foreach (HexGridItem<GameHexGridItemData> hex in dataRepository.aoeAffectedHexs)
                {
                    hex.data.view.SetState(state, justDraggedButtonOverUnit ||  dataRepository.selectedUnit == null ? 0f : 0.01f);
                }
                justDraggedButtonOverUnit = false;
            }
            if (dataRepository.targetsUnits)
            {
                
                // The chosen target hex shows TARGET when the skill applies and VERMELHO when it
                // does not. It is painted after the AOE states so it overrides them.
                if (dataRepository.selectedUnit != null && dataRepository.targetHex != null)
                {
                    dataRepository.targetHex.data.view.SetState(
                        (HexGridItemComponentState) (dataRepository.canApplySkillOnSelectedUnit
                            ? HexGridItemComponentState.TARGET
                            : HexGridItemComponentState.VERMELHO));
                }
            }
            
            if (dataRepository.canApplySkillOnSelectedUnit)
            {
                Color outlineColor1 = !dataRepository.canApplySkillOnSelectedUnit ? unableColor : outlineColor;
                // Each affected unit gets an outline and a forced hex state. skillJustSelected is
                // passed to ForceState, so it must still be true here.
                foreach (Unit unit in dataRepository.affectedUnits)
                {
                    unit.unitView.ShowOutline(outlineColor1);
                    HexGridItemComponentState state =
                        (HexGridItemComponentState) (dataRepository.skillPositiveEffect
                            ? HexGridItemComponentState.ENEMY
                            : HexGridItemComponentState.TARGET);
                    unit.HexGridItem.data.view.ForceState(state, InterfaceDataRepository.instance.skillJustSelected);
                }
            }

            // Health bars pop up over every candidate and every affected unit. A unit present in
            // both lists is handled once.
            List<Unit> units = dataRepository.unitCandidates.Union(dataRepository.affectedUnits).Distinct().ToList();
            ShowHealthBarOverUnits(units);

            HighlightInitiativePortraits(dataRepository);
            HightlightSkillsBar(dataRepository);
            // Cleared only after ShowHealthBarOverUnits and ForceState have read it, so the pop-in
            // animation plays on the first redraw after a skill is chosen, not on later ones.
            dataRepository.skillJustSelected = false;

            if (dataRepository.targetsUnits)
            {
                // Cast range is rounded to whole hexes. For example, 2.6 draws a ring at distance
                // 3, while anything under 0.5 rounds to 0 and draws no ring.
                if(Mathf.RoundToInt(dataRepository.castRange) > 0)
                {
                    PaintRingEdges(Stage.instance.initiative.ActiveUnit.HexGridItem.coord, Mathf.RoundToInt(dataRepository.castRange));
                    lineRenderer.enabled = true;
                    lineRendererUvAnimation.update = true;
                }
            }
            // Runs last, so its per-unit rule decides which health bars finally stay visible.
            SetVisiblityHealthBarOverUnit(true);
        }

        /// <summary>
        /// Paints the path as tube pieces: first the unreachable tail as invalid walk states, then
        /// the reachable part. Both lists are borrowed temporarily and restored to their original
        /// contents before returning.
        /// </summary>
        private void DrawPath(InterfaceDataRepository dataRepository)
        {
            // Prepends the last reachable hex so the first unreachable hex's tube connects back to
            // the reachable path. It is removed again after painting.
            if (dataRepository.nonReachablePath.Count > 0 &&
                dataRepository.foundPath.Count > 0)
            {
                dataRepository.nonReachablePath.Insert(0,
                    dataRepository.foundPath.Last());
            }

            int[] connections = GetTubeConnections(dataRepository.nonReachablePath);
            for (int i = 0; i < dataRepository.nonReachablePath.Count; i++)
            {
                HexGridItem<GameHexGridItemData> hex = dataRepository.nonReachablePath[i];
                
                // The 6-bit connection mask becomes a fixed-width binary string for SetWalkState.
                // For example, left (32) plus right (4) gives 36, which becomes "100100".
                string str = Convert.ToString(connections[i], 2)
                    .PadLeft(6, '0');

                // The last argument is 0 while the left mouse button is held and 1 otherwise.
                SetWalkState(hex, str, true, Input.GetMouseButton(0) ? 0f : 1f);
            }

            if (dataRepository.nonReachablePath.Count > 0 &&
                dataRepository.foundPath.Count > 0)
            {
                dataRepository.nonReachablePath.RemoveAt(0);
            }


            dataRepository.foundPath.Insert(0,
                Stage.instance.initiative.ActiveUnit.HexGridItem);
            connections = GetTubeConnections(dataRepository.foundPath);
            for (int i = 0; i < dataRepository.foundPath.Count; i++)
            {
                HexGridItem<GameHexGridItemData> hex = dataRepository.foundPath[i];
                
                string str = Convert.ToString(connections[i], 2)
                    .PadLeft(6, '0');

                SetWalkState(hex, str);
            }

            dataRepository.foundPath.RemoveAt(0);
            

            // The spark runs only for paths of two or more steps, and not while the
            // TargetInteractionView's confirm button is being dragged. Otherwise a running spark
            // tween is paused.
            if (dataRepository.foundPath.Count > 1 && !targetInteractionView.draggingConfirmButton)
            {
                pathLightSprite.enabled = true;
                AnimateSparkOnPath(dataRepository.foundPath);
            }
            else if(tweenOnPath != null)
            {
				tweenOnPath.Pause();
            }
        }

        /// <summary>
        /// For each unit, the bar shows only when isVisible is true, the unit allows a lifebar, and
        /// health is strictly between 0 and its maximum. A dead unit or one at full health is
        /// hidden.
        /// </summary>
        private static void SetVisiblityHealthBarOverUnit(bool isVisible)
        {
            foreach (Unit unit in Stage.instance.units)
            {
                float health = unit.stats.GetStatValue(StatType.health.ToLowerString());
                if (unit.CanShowLifebar() && isVisible && health > 0 && health < unit.stats.GetStatValue(StatType.health_max.ToLowerString()))
                {
                    unit.unitView.SetHealthBarOverUnit(true);
                }
                else
                {
                    unit.unitView.SetHealthBarOverUnit(false);
                }
            }
        }

        //SET DOT ANIMATION ON PATH
        private void AnimateSparkOnPath(List<HexGridItem<GameHexGridItemData>> path)
        {
            Vector3[] positions = path.Select(h => (Vector3) h.data.position).ToArray();
            if (positions.Count() >= 2)
            {
                // Kills any previous path tween on the spark without completing it before a new
                // one is built.
                pathLightGO.transform.DOKill(false);

                // The spark starts halfway between the active unit and the first path hex, not on
                // the unit itself.
                pathLightGO.transform.position = Vector2.MoveTowards(
                    Stage.instance.initiative.ActiveUnit.position,
                    positions[0], Vector2.Distance(Stage.instance.initiative.ActiveUnit.position, positions[0]) /2);

                // The final point is pulled halfway back toward the previous hex, so the spark
                // stops at the midpoint of the last step.
                positions[positions.Count() - 1] = Vector2.MoveTowards(
                    positions[positions.Count() - 1],
                    positions[positions.Count() - 2], Vector2.Distance(positions[positions.Count() - 1], positions[positions.Count() - 2]) /2);

                // Takes 0.3 seconds per point with linear easing and loops forever (-1). For
                // example, 4 points give a 1.2-second loop.
                tweenOnPath = pathLightGO.transform
                    .DOPath(positions, 0.3f * positions.Count(), PathType.Linear, PathMode.Full3D, 10)
                    .SetEase(Ease.Linear)
                    .SetLoops(-1);
            }
        }

        /// <summary>
        /// Chooses a tube piece state from a connection string built by GetTubeConnections. Each
        /// digit from left to right stands for bits 32, 16, 8, 4, 2 and 1. Strings that match none
        /// of the nine pairs, such as a path end with a single bit, fall to the final branch. When
        /// isInvalid is true, the INVALID_WALK state for the same shape is used. The state always
        /// goes to SetState with a first argument of 0 and hideWithDelay as the second.
        /// </summary>
        private static void SetWalkState(HexGridItem<GameHexGridItemData> hex, string str,
            bool isInvalid = false, float hideWithDelay = 0.0f)
        {
            bool isInteractable = false;
            HexGridItemComponentState state = HexGridItemComponentState.INVALID_TARGET;
            if (str == "001001") // lr
            {
                state = (HexGridItemComponentState) (isInteractable ? 24 : 15);
                state = isInvalid ? HexGridItemComponentState.INVALID_WALK_001001 : state;
                
                hex.data.view.SetState(state, 0.0f, hideWithDelay);
            }
            else if (str == "010010") // tb
            {
                state = (HexGridItemComponentState) (isInteractable ? 25 : 16);
                state = isInvalid ? HexGridItemComponentState.INVALID_WALK_010010 : state;
                hex.data.view.SetState(state, 0.0f, hideWithDelay);
            }
            else if (str == "100100") // tr_bl
            {
                state = (HexGridItemComponentState) (isInteractable ? 26 : 17);
                state = isInvalid ? HexGridItemComponentState.INVALID_WALK_100100 : state;
                hex.data.view.SetState(state, 0.0f, hideWithDelay);
            }
            else if (str == "000101") // t_rb
            {
                state = (HexGridItemComponentState) (isInteractable ? 27 : 18);
                state = isInvalid ? HexGridItemComponentState.INVALID_WALK_000101 : state;
                hex.data.view.SetState(state, 0.0f, hideWithDelay);
            }
            else if (str == "100010") // tl_br
            {
                state = (HexGridItemComponentState) (isInteractable ? 28 : 19);
                state = isInvalid ? HexGridItemComponentState.INVALID_WALK_100010 : state;
                hex.data.view.SetState(state, 0.0f, hideWithDelay);
            }
            else if (str == "101000") // l_tr
            {
                state = (HexGridItemComponentState) (isInteractable ? 29 : 20);
                state = isInvalid ? HexGridItemComponentState.INVALID_WALK_101000 : state;
                hex.data.view.SetState(state, 0.0f, hideWithDelay);
            }
            else if (str == "010100") // b_tl
            {
                state = (HexGridItemComponentState) (isInteractable ? 30 : 21);
                state = isInvalid ? HexGridItemComponentState.INVALID_WALK_010100 : state;
                hex.data.view.SetState(state, 0.0f, hideWithDelay);
            }
            else if (str == "010001") // b_rb
            {
                state = (HexGridItemComponentState) (isInteractable ? 31 : 22);
                state = isInvalid ? HexGridItemComponentState.INVALID_WALK_010001 : state;
                hex.data.view.SetState(state, 0.0f, hideWithDelay);
            }
            else if (str == "001010") // r_bl
            {
                state = (HexGridItemComponentState) (isInteractable ? 32 : 23);
                state = isInvalid ? HexGridItemComponentState.INVALID_WALK_001010 : state;
                hex.data.view.SetState(state, 0.0f, hideWithDelay);
            }
            else
            {
                state = (HexGridItemComponentState) (isInteractable ? 9 : 8);
                state = isInvalid ? HexGridItemComponentState.INVALID_WALK_TARGET : state;
                hex.data.view.SetState(state, 0.0f, hideWithDelay);
            }
        }

        //CREATE TUBE PATH
        int[] GetTubeConnections(List<HexGridItem<GameHexGridItemData>> foundPath)
        {
            // The array starts zeroed, so a hex whose path neighbours match no direction keeps
            // mask 0.
            int[] connections = new int[foundPath.Count];

            for (int i = 0; i < foundPath.Count; i++)
            {
                HexGridItem<GameHexGridItemData> hex = foundPath[i];
                for (int j = 0; j < hex.neighbours.Count; j++)
                {
                    HexGridItem<GameHexGridItemData> neighbour = hex.neighbours[j];
                    // && binds tighter than ||, so this matches a neighbour that is either the
                    // next or the previous entry, with each side checking its index bound.
                    if (i < foundPath.Count - 1 && foundPath[i + 1] == neighbour ||
                        i > 0 && foundPath[i - 1] == neighbour)
                    {
                        int row1 = neighbour.offsetCoord.row;
                        int col1 = neighbour.offsetCoord.col;

                        int sum = 0;
                        // Offset rows alternate their shift. On an odd row, the upper neighbour in
                        // the same column is upper-left and column+1 is upper-right. On an even
                        // row, the same column is upper-right and column-1 is upper-left. The rows
                        // below follow the same pattern.
                        if (row1 < hex.offsetCoord.row && hex.offsetCoord.row % 2 != 0)
                        {
                            if (col1 == hex.offsetCoord.col)
                            {
                                sum = 1; // front upper-left
                            }
                            else if (col1 > hex.offsetCoord.col)
                            {
                                sum = 2; // front upper-right
                            }
                        }
                        else if (row1 < hex.offsetCoord.row && hex.offsetCoord.row % 2 == 0)
                        {
                            if (col1 == hex.offsetCoord.col)
                            {
                                sum = 2; // front upper-right
                            }
                            else if (col1 < hex.offsetCoord.col)
                            {
                                sum = 1; // front upper-left
                            }
                        }
                        else if (row1 == hex.offsetCoord.row)
                        {
                            if (col1 > hex.offsetCoord.col)
                            {
                                sum = 4; // side-right
                            }
                            else if (col1 < hex.offsetCoord.col)
                            {
                                sum = 32; // side-left
                            }
                        }
                        else if (row1 > hex.offsetCoord.row && hex.offsetCoord.row % 2 != 0)
                        {
                            if (col1 > hex.offsetCoord.col)
                            {
                                sum = 8; // back lower-right
                            }
                            else if (col1 == hex.offsetCoord.col)
                            {
                                sum = 16; // back lower-left
                            }
                        }
                        else if (row1 > hex.offsetCoord.row && hex.offsetCoord.row % 2 == 0)
                        {
                            if (col1 < hex.offsetCoord.col)
                            {
                                sum = 16; // back lower-left
                            }
                            else if (col1 == hex.offsetCoord.col)
                            {
                                sum = 8; // back lower-right
                            }
                        }

                        // ORs the bit in, so the previous and next neighbours both contribute. For
                        // example, a hex entered from the left (32) and left through the
                        // lower-right (8) gets 40, "101000".
                        connections[i] |= sum;
                    }
                }
            }

            return connections;
        }

        /// <summary>
        /// Restarts the spark on the repository's current foundPath, which after DrawPath no longer
        /// holds the active unit's hex.
        /// </summary>
        public void AnimateSparkOnPath()
        {
            pathLightSprite.enabled = true;

            AnimateSparkOnPath(InterfaceDataRepository.instance.foundPath);
        }

        /// <summary>
        /// Always highlights the selected skill. The default skill's highlight and its
        /// first-portrait showHighliting flag are cleared when another skill is chosen, or when a
        /// unit or point is selected. It is switched on only if the default skill is still active
        /// and the flag survived. This assumes skillsList has at least one portrait.
        /// </summary>
        private static void HightlightSkillsBar(InterfaceDataRepository dataRepository)
        {
            SkillsBar.InstSkill.SetHighlightOnSelectedSkill();
            
            if (SkillsBar.InstSkill.NotDefaultSkillSelected(Stage.instance.initiative.ActiveUnit))
            {
                SkillsBar.InstSkill.skillsList[0].GetComponent<PortraitSkill>().showHighliting = false;
                SkillsBar.InstSkill.SetHighlightDefaulSkill(false);
            }
            else if (dataRepository.selectedUnit != null || dataRepository.hasPointSelected)
            {
                if (dataRepository.hasPointSelected)
                {
                     SkillsBar.InstSkill.SetHighlightDefaulSkill(false);
                }
                   
                SkillsBar.InstSkill.skillsList[0].GetComponent<PortraitSkill>().showHighliting= false;
            }

            if (!SkillsBar.InstSkill.NotDefaultSkillSelected(Stage.instance.initiative.ActiveUnit)  && SkillsBar.InstSkill.skillsList[0].GetComponent<PortraitSkill>().showHighliting)
            {
                SkillsBar.InstSkill.SetHighlightDefaulSkill(true);
            }
        }

        private static void HighlightInitiativePortraits(InterfaceDataRepository dataRepository)
        {
            InitiativeBar.initiativeInst.Highlight(dataRepository.affectedUnits, dataRepository.skillPositiveEffect);
        }

        /// <summary>
        /// Shows health bars for the given units and animates their scale. DOKill(true) completes
        /// any running scale tween first, so a new tween never starts from a half-finished size.
        /// </summary>
        public void ShowHealthBarOverUnits(List<Unit> units)
        {
            for (int i = 0; i < units.Count; i++)
            {
                Unit unit = units[i];
                if (unit.CanShowLifebar())
                {
                    unit.unitView.SetHealthBarOverUnit(true);
                }

                if(unit.unitView.healthBar != null)
                {
                    GameObject healthBarGO = unit.unitView.healthBar.gameObject;
                    healthBarGO.transform.DOKill(true);
                    // Animates only on the redraw right after a skill is chosen and not while the
                    // button is being dragged. In every other case the bar snaps to full scale.
                    if (!InterfaceDataRepository.instance.isButtonPressedDraggable && InterfaceDataRepository.instance.skillJustSelected)
                    {
                        // A bar hidden by the preceding RemoveStuff was already on screen, so it
                        // gets a 0.2-second shrink to 0.9 and back. A new bar pops in from 0.3
                        // scale over 0.3 seconds.
                        if (!healthBarsRemoved.Contains(unit.unitView.healthBar))
                        {
                            healthBarGO.transform.localScale = new Vector3(0.3f, 0.3f, 1.0f);
                            healthBarGO.transform.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutBack);
                        }
                        else
                        {
                            healthBarGO.transform.DOKill(true);
                            healthBarGO.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                            healthBarGO.transform.DOScale(new Vector3(0.9f, 0.9f, 1f), 0.2f).OnComplete(() => {
                                healthBarGO.transform.DOScale(Vector3.one, 0.2f);
                            }).SetEase(Ease.OutBack);
                        }
                    }
                    else
                    {
                        healthBarGO.transform.localScale = Vector3.one;
                    }
                }
            }
            // Cleared so a later call does not treat these bars as previously visible.
            healthBarsRemoved.Clear();
        }

        /// <summary>
        /// Redraws targeting on the change event. It does nothing when rendering is disabled,
        /// during a cinematic, when highlighting is off, or unless the active unit is a non-AI
        /// good-side unit (or the takeover cheat is on) during a fight.
        /// </summary>
        public void StuffChanged(UnitTargettingChanged theEvent)
        {
            if (InterfaceDataRepository.instance.disableRender)
            {
                return;
            }
            if (cinematicManager != null && cinematicManager.isCinematicRunning) return;
            if (highlightStuff)
            {
                if (Stage.instance.initiative.ActiveUnit.unitGroup == UnitGroup.GoodSide || Stage.TakeOverAICheat)
                {
                    if (!Stage.instance.initiative.ActiveUnit.isAI && Stage.instance.isFighting)
                    {
                        HighlightStuff();
                    }
                }
            }
        }

        /// <summary>
        /// The repository reset runs even when highlighting is off, so the next targeting starts
        /// from fresh data.
        /// </summary>
        public void DisableInteraction(UnitTargettingDisabled theEvent)
        {
            if (highlightStuff)
            {
                RemoveStuff();
            }

            InterfaceDataRepository.instance.Reset();
        }

        /// <summary>
        /// Pairs with OnDisable, so a disabled component stops receiving targeting events and no
        /// longer redraws.
        /// </summary>
        public void OnEnable()
        {
            Events.instance.AddListener<UnitTargettingChanged>(StuffChanged);
            Events.instance.AddListener<UnitTargettingDisabled>(DisableInteraction);
        }

        public void OnDisable()
        {
            Events.instance.RemoveListener<UnitTargettingChanged>(StuffChanged);
            Events.instance.RemoveListener<UnitTargettingDisabled>(DisableInteraction);
        }

        /// <summary>
        /// Outlines the ring at hexaDist around the centre with the line renderer. Outer edge
        /// corners are collected, then chained greedily by nearest distance into one polyline.
        /// </summary>
        public void PaintRingEdges(HexCoord centerItem, int hexaDist)
        {
            int distCoord = hexaDist;
            List<HexCoord> hexs = HexCoord.GetHexsInRing(centerItem,  distCoord).ToList();

            for (int i = 0; i < hexs.Count; i++)
            {
                HexCoord hex = hexs[i];
                FindEdges(centerItem, hex, positions);
            }

            List<Vector2> newPositions = new List<Vector2>();

            Vector2 pos;
            // The chain starts from the first collected corner. A ring of distance 1 or more has
            // hexes, so the list is not empty here.
            pos = positions.RemoveAsBagWithIndex(0);
            newPositions.Add(pos);

            // Each pass takes the nearest remaining point. Points within 0.03 of the current one
            // are shared corners of adjacent hexes and are dropped as duplicates, so the loop ends
            // with the field list empty for the next call.
            while (positions.Count > 0)
            {
                int index1 = -1;
                float dist = float.MaxValue;
                for (int i = 0; i < positions.Count; i++)
                {
                    Vector3 p = positions[i];
                    float d = Vector2.Distance(pos, p);
                    if (d < dist)
                    {
                        dist = d;
                        index1 = i;
                    }
                }
                Vector3 position1 = positions.RemoveAsBagWithIndex(index1);
                if (dist > 0.03f)
                {
                    pos = position1;
                    newPositions.Add(pos);
                }
            }

            PaintEdges(newPositions);
        }

        /// <summary>
        /// Copies the ordered points into the line renderer. The Vector2 to Vector3 conversion sets
        /// z to 0.
        /// </summary>
        private void PaintEdges(List<Vector2> positions)
        {
            lineRenderer.positionCount = positions.Count;
            for (int i = 0; i < positions.Count; i++)
            {
                Vector2 item = positions[i];
                lineRenderer.SetPosition(i, item);
            }
        }

        /// <summary>
        /// Adds the corners of the edges between coord and each neighbour farther from the centre.
        /// Only edges on the outer side of the ring are collected.
        /// </summary>
        private void FindEdges(HexCoord center, HexCoord coord, List<Vector3> positions)
        {
            int neighbourDist = HexCoord.Distance(center, coord);
            
            List<HexCoord> neighbors = HexCoord.GetAllNeighbors(coord);
            for (int i = 0; i < neighbors.Count(); i++)
            {
                HexCoord hexNeighbor = neighbors[i];
                bool validPoint = HexCoord.Distance(center, hexNeighbor) > neighbourDist;
                if (validPoint)
                {
                    float dist = Vector2.Distance(Stage.instance.board.HexToCenter(coord),
                        Stage.instance.board.HexToCenter(hexNeighbor));

                    List<Point> corners = Layout.PolygonCorners(Stage.instance.board.Layout, hexNeighbor);
                    for (int j = 0; j < corners.Count; j++)
                    {
                        Point point = corners[j];
                        float d = Vector2.Distance(Stage.instance.board.HexToCenter(coord), point);
                        // Keeps only corners on the shared edge. With corner radius s on a regular
                        // hex layout, the centres are about 1.73·s apart, so the cutoff is about
                        // 1.44·s. The two shared corners lie s from coord's centre and the next
                        // nearest lie 2·s away.
                        if (d < dist / 1.2f)
                        {
                            positions.Add(point);
                        }
                    }
                }
            }
        }
    }
}
