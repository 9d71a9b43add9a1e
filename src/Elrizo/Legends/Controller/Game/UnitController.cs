/*
 * Drives turn flow and touch input for the active unit through whichever ActivityController is
 * installed. After FightStartedEvent, LateUpdate polls CheckUserInteraction, which takes the
 * Stage's CanHandleInputOrAI grant and runs the StartUserInteraction coroutine. AI units, and
 * player units when SROptions enables UseNewAIForPlayers, are played through aiExperiment;
 * otherwise the unit's default activity is selected and input is enabled. Taps and drags raycast
 * the world, resolve a unit or a point, pass it through the optional hit filters and hand it to
 * the active controller. Starting an activity clears the controller and turns LeanTouch off until
 * the activity ends, and Update keeps ticking the turn action controller with unit positions.
 */
using Elrizo.Battlechest.Common.Game.Gameboard;
using Elrizo.Battlechest.Common.Hexes;
using Elrizo.Legends.Controller.Game.Activities;
using Elrizo.Legends.Controller.Game.Units;
using Elrizo.Legends.HexaGrid.Common.InfluenceMaps;
using Elrizo.Legends.Model.Game;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Model.Game.Units.ActivityInterfaces;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Game;
using Elrizo.Legends.View.Game.Units;
using Elrizo.Legends.View.Game.Utils;
using Elrizo.Legends.View.Hud;
using Lean.Touch;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Elrizo.Legends.Controller.Game
{
    public class UnitController : MonoBehaviour
    {
        /// <summary>
        /// StartUserInteraction iterates the operations returned by Check and yields each one, so
        /// an AI turn runs across several frames.
        /// </summary>
        [NonSerialized]
        public readonly AIExperiment aiExperiment = new AIExperiment();
        /// <summary>
        /// Optional veto for unit selections, called with the unit view and the confirm flag. A
        /// false result blocks the selection, and a null filter lets everything through because of
        /// the "?? true".
        /// </summary>
        public Func<UnitViewComponent, bool, bool> unitHitFilter;
        /// <summary>
        /// The same kind of veto for point selections. SelectPoint and SelectPathTarget both use
        /// it.
        /// </summary>
        public Func<Vector2, bool, bool> pointHitFilter;

        /// <summary>
        /// DestroyTouchFeedback pops from this stack, and Stack.Pop throws
        /// InvalidOperationException when the stack is empty.
        /// </summary>
        Stack<GameObject> touchFeedback = new Stack<GameObject>();

        /// <summary>
        /// When this is null, taps and selections do nothing and CheckUserInteraction is allowed to
        /// start a new turn interaction. When it is set, CheckUserInteraction returns at once.
        /// </summary>
        ActivityController activeActivityController;

        TargetInteractionView targetView;

        TargetInteractionViewHex targetViewHex;

        public bool IsProcessingLogic => processingLogic;

        public string CurrentActivity => activeActivityController?.ActivityId;

        /// <summary>
        /// True while StartUserInteraction runs. LateUpdate does not call CheckUserInteraction
        /// during that time, so the coroutine never overlaps itself.
        /// </summary>
        bool processingLogic = false;

        LeanTouch leanTouch;

        public bool CanAcceptInput
        {
            // Input also counts as refused while Time.timeScale is 0, whatever the stored flag
            // says.
            get => canAcceptInput && Time.timeScale > 0;
            private set => canAcceptInput = value;
        }

        bool canAcceptInput = false;

        Unit currentUnit;
        Camera mainCamera;
        private Vector3 lastMouseWorldPos;

        /// <summary>
        /// Set by OnSoloDrag on the first drag frame and read and cleared by OnFingerUp, which then
        /// runs the end-of-drag snapping.
        /// </summary>
        private bool dragging = false;

        /// <summary>
        /// The hex under the finger at the last drag step. A tap is replayed only when the finger
        /// reaches a different hex.
        /// </summary>
        private HexGridItem<GameHexGridItemData> lastFingerHex;

        private HexGridItem<GameHexGridItemData> currFingerHex;

        CinematicManagerComponent cinematicManager;

		private EndTurn endTurn;

        public void Awake()
        {

            // Camera.main is looked up once here and reused for every world-to-screen and
            // screen-to-world conversion.
            mainCamera = Camera.main;

            CanAcceptInput = false;
        }

		public void OnEnable()
		{
			// OnDisable removes these same handlers. Any handler added here must also be removed
			// there, or re-enabling the component would subscribe it twice.
			LeanTouch.OnFingerTap += OnFingerTap;
            LeanTouch.OnFingerUp += OnFingerUp;
            

            Events.instance.AddListener<FightStartedEvent>(FightStartedEventHandler);

            Events.instance.AddListener<UnitStartedActivity>(UnitStartedSkillHandler);
            Events.instance.AddListener<UnitEndedActivity>(UnitEndedSkillHandler);

        }

        public void OnDisable()
		{
            LeanTouch.OnFingerTap -= OnFingerTap;
            LeanTouch.OnFingerUp -= OnFingerUp;

            Events.instance.RemoveListener<FightStartedEvent>(FightStartedEventHandler);

            Events.instance.RemoveListener<UnitStartedActivity>(UnitStartedSkillHandler);
            Events.instance.RemoveListener<UnitEndedActivity>(UnitEndedSkillHandler);
        }

        public void SetActivityController(Activity activity)
        {

            // Resets the drag and selection flags shared with the HUD so the new activity starts
            // from a clean state, and hides the out-of-range indicator.
            InterfaceDataRepository.instance.goConfirmButtonBeingDragged = null;
            InterfaceDataRepository.instance.skillJustSelected = true;

            currentUnit = activity.owner;

            Events.instance.Raise(new OutOfRangeIndicator(false, 0));

            if (activeActivityController != null)
            {
                // Replacing a controller goes through DisableUserInteraction so
                // UnitTargettingDisabled is raised. That call also sets CanAcceptInput to false,
                // so input is switched back on straight after.
                DisableUserInteraction();
                CanAcceptInput = true;
            }

            ActivityInterface activityInterface = activity.GetInterfaceInstance();
            ActivityController controller = activity.GetControllerInstance();
            controller.ActivityId = activity.activityId;
            controller.SetInterface(activityInterface);

            activeActivityController = controller;

            // When the only target candidate is the active unit itself and the player AI option is
            // off, the unit is selected automatically with no tap.
            if (!SROptions.Current.DefaultContainer.UseNewAIForPlayers && 
                InterfaceDataRepository.instance.unitCandidates.Count == 1 && 
                InterfaceDataRepository.instance.unitCandidates.Contains(Stage.instance.initiative.ActiveUnit))
            {
                SelectUnit(Stage.instance.initiative.ActiveUnit.unitView);
            }
    
        }
        public void SelectUnit(UnitViewComponent unitView, bool confirmButtonPressed = false)
        {
            if (activeActivityController != null)
            {
                // The filter result is a nullable bool: null when no filter is set, and then
                // treated as passing. The bool returned by OnSelectUnit is not used.
                var hitFilterResult = unitHitFilter?.Invoke(unitView, confirmButtonPressed);

                if (hitFilterResult ?? true)
                {
                    activeActivityController.OnSelectUnit(unitView, confirmButtonPressed);
                }

            }
        }

        public void SelectPoint(Vector2 point, bool confirmButtonPressed = false)
        {
            if (activeActivityController != null)
            {
                var hitFilterResult = pointHitFilter?.Invoke(point, confirmButtonPressed);
                if (hitFilterResult ?? true)
                {
                    activeActivityController.OnSelectPoint(point, confirmButtonPressed);
                }

            }   
        }

        public void SelectPathTarget(Vector2 position, bool confirmButtonPressed = false)
        {
            if (activeActivityController != null)
            {
                // Goes the same way as SelectPoint: the point is checked by pointHitFilter and
                // then passed to OnSelectPoint.
                var hitFilterResult = pointHitFilter?.Invoke(position, confirmButtonPressed);
                if (hitFilterResult ?? true)
                {
                    activeActivityController.OnSelectPoint(position, confirmButtonPressed);
                }

            }
        }


        public void OnFingerUp(LeanFinger finger)
		{
            // Clears the confirm-button drag flags on both target views on every finger release,
            // including taps with no drag.
            targetView.draggingConfirmButton = false;
            targetViewHex.draggingConfirmButton = false;



            InterfaceDataRepository.instance.draggingWhenButtonPressed = false;

            if (dragging)
            {
                dragging = false;


                if (PathViewUtil.Inst.pathTargets.Count > 0)
                {
                    // Moves the LeanTouch finger's screen position onto the last path target, or
                    // onto the dragged ring if there is none. Later reads of that finger,
                    // including the replayed tap below, then see the snapped spot instead of the
                    // raw release point.
                    LeanTouch.Fingers[0].ScreenPosition = mainCamera.WorldToScreenPoint(PathViewUtil.Inst.pathTargets[PathViewUtil.Inst.pathTargets.Count - 1].transform.position);
                }
                else if(targetView.ringRendererBeingDragged != null)
                {
                    LeanTouch.Fingers[0].ScreenPosition = mainCamera.WorldToScreenPoint(targetView.ringRendererBeingDragged.transform.position);
                }

                var foundPath = InterfaceDataRepository.instance.foundPath;

                // With a found path, the confirm button slides over 0.13 to the world position of
                // the path's final hex.
                if (foundPath.Count > 0)
                {
                    targetView.SnapConfirmButtonPosition(foundPath[foundPath.Count - 1].data.position, 0.13f);
                    targetViewHex.AnimateSparkOnPath();
                }
                else if (!InterfaceDataRepository.instance.targetsUnits) { 

                    // For activities that target points, the finger moves onto the dragged confirm
                    // button. draggingConfirmButton is set before OnFingerTap is replayed so the
                    // GuiInUse check there does not drop the tap.
                    LeanTouch.Fingers[0].ScreenPosition = mainCamera.WorldToScreenPoint(InterfaceDataRepository.instance.goConfirmButtonBeingDragged.transform.position);



                    targetView.draggingConfirmButton = true;
                    OnFingerTap(LeanTouch.Fingers[0]);
                }
                else {


                    // For unit-targeting activities with no path, the button snaps to the nearest
                    // point node found with a default PathConstraint.
                    var constraint = new PathfindingUtil.PathConstraint();
                    targetView.SnapConfirmButtonPosition(PathfindingUtil.Inst.GetNearestPointNodePosition(InterfaceDataRepository.instance.goConfirmButtonBeingDragged.transform.position, constraint), 0.13f);
                }

                targetViewHex.justDraggedButtonOverUnit = true;

                targetViewHex.HighlightStuff();
            }

		}

        // Dragging to the button
        public void OnSoloDrag()
        {
            // Runs every LateUpdate, but does nothing unless the confirm button is draggable and
            // the finger has moved past the IsDragging threshold. The button then follows the
            // finger, and a tap is replayed only when the finger crosses into a new hex, so
            // targeting previews update once per hex rather than once per frame.
            if (InterfaceDataRepository.instance.isButtonPressedDraggable && IsDragging())
            {
                InterfaceDataRepository.instance.draggingWhenButtonPressed = true;
                targetView.draggingConfirmButton = true;
                targetViewHex.draggingConfirmButton = true;

                // GetWorldPosition(1f) projects the finger to the world point 1 unit in front of
                // the camera.
                var worldPosition = LeanTouch.Fingers[0].GetWorldPosition(1f);

                currFingerHex = Stage.instance.board.PointToHexItem(worldPosition);

                if (currFingerHex != lastFingerHex)
                {
					OnFingerTap(LeanTouch.Fingers[0]);

                    lastFingerHex = currFingerHex;
                }

				targetView.UpdateConfirmButtonPosition(worldPosition);

                if (!dragging)
                {

                    dragging = true;
                }
            }

        }

        public bool IsDragging()
        {
            // Compares squared magnitude against 20, so a drag means a scaled swipe delta longer
            // than about 4.47 (the square root of 20).
            return LeanTouch.Fingers[0].SwipeScaledDelta.sqrMagnitude > 20;
        }


        // Clicks
        void OnFingerTap(LeanFinger finger)
        {
            // The hex under the finger is stored before the early returns, so currFingerHex
            // changes even when the tap is then ignored.
            var worldPosition = LeanTouch.Fingers[0].GetWorldPosition(1f);

            currFingerHex = Stage.instance.board.PointToHexItem(worldPosition);


            // A tap over GUI is dropped unless it comes from dragging the confirm button, because
            // in that case the finger is over the button on purpose.
            if (LeanTouch.GuiInUse && !targetView.draggingConfirmButton)
            {
                return;
            }
            if (InCinematicMode())
            {
                return;
            }

            if (InterfaceDataRepository.instance.buttonPressed)
            {
                InterfaceDataRepository.instance.buttonPressed = false; 
            }


            if (activeActivityController != null)
            {
                var activeUnit = Stage.instance.initiative.ActiveUnit;

                // Taps are ignored when there is no active unit, and touches made during an AI
                // unit's turn are ignored as well.
                if (activeUnit == null || (activeUnit.isAI && finger != null)) // touchmanager finger == null
                {
                    return;
                }


				// Any handled tap resets the EndTurn control.
				endTurn.Reset();

                if (activeActivityController is MoveAndSkillController)   
                {
 
                        if (activeActivityController.CheckIfTouchedOnUI() && !targetView.draggingConfirmButton)
                        {
                            return;
                        }

                        var ray = finger.GetRay();
                        var dragOffset = new Vector3(); 

                        // While the confirm button is draggable, the ray starts at the button's
                        // offset rather than under the finger, so the hit matches where the button
                        // sits.
                        if (InterfaceDataRepository.instance.isButtonPressedDraggable) {
                            dragOffset = targetView.offset;

                        }


                        // The ray goes on without a distance limit and collects every collider
                        // along it, not just the first.
                        var array = Physics2D.RaycastAll(ray.origin + dragOffset, ray.direction, float.PositiveInfinity); 

                        // Activities without a positive effect prefer units outside the active
                        // unit's group. Positive ones prefer units in the same group.
                        var reverseTarget = activeActivityController.GetBaseActivityInterface().IsPositiveEffect ? false : true;

                        
                        RaycastHit2D raycastHit2D = new RaycastHit2D();
                        // If no collider overwrites it, the selection point falls back to the
                        // offset ray origin.
                        raycastHit2D.point = ray.origin + dragOffset;

                        UnitViewComponent UnitHit = null;

                        bool validicon = false;

                        // Every targetable, living unit hit while not dragging becomes the
                        // candidate, but the loop stops at the first one in the preferred group.
                        // For example, if a harmful skill's ray hits an ally and then an enemy,
                        // the enemy is chosen. If it hits only allies, the last ally in the result
                        // order is chosen. Hits that are not units update raycastHit2D, so the
                        // fallback point is the last one of those.
                        foreach (var t in array)
                        {
                            if (t.collider != null)
                            {
                                if (activeActivityController.TargetsUnits)
                                {
                                    UnitViewComponent unitViewComponent = t.collider.GetComponentInParent<UnitViewComponent>();

                                    if (unitViewComponent != null && !unitViewComponent.GetUnit().states.IsOn("NON_TARGETABLE") && !unitViewComponent.GetUnit().states.IsOn("DEAD") && !IsDragging())
                                    {

                                        UnitHit = unitViewComponent;

                                        validicon = true;


                                        if (reverseTarget && activeUnit.unitGroup != unitViewComponent.GetUnit().unitGroup)
                                        {
                                            break;
                                        }
                                        else if (!reverseTarget && activeUnit.unitGroup == unitViewComponent.GetUnit().unitGroup)
                                        {
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        raycastHit2D = t;
                                    }

                                }
                                else
                                {
                                    raycastHit2D = t;
                                }

                            }
                        }

                        if (validicon)
                        {
                            SelectUnit(UnitHit);
                        }
                        else if (activeActivityController.TargetsUnits)
                        {

     
                            // With no unit collider hit, the unit standing on the clicked hex is
                            // chosen instead. Units that are DEAD or NO_COLLISION are skipped, and
                            // if several match, the last one in Stage.instance.units wins. With no
                            // match, the raw point is selected.
                            HexGridItem<GameHexGridItemData> clickedHex = PathfindingUtil.Inst.GetHexaItemFromPosition(raycastHit2D.point);

                            Unit someUnit = null;

                            for (int i=0, count = Stage.instance.units.Count; i<count; ++i)
                            {
                                var unit = Stage.instance.units[i];

                                if (unit.states.IsOn("DEAD") || unit.states.IsOn("NO_COLLISION"))
                                {

                                    continue;
                                }


                                if (unit.HexGridItem == clickedHex)
                                {
                                    someUnit = unit;
                                }

                            }

                            if (someUnit != null)
                            {
                                SelectUnit(someUnit.unitView);
                            }
                            else
                            {
                                
                                SelectPoint(raycastHit2D.point);
                            }
                            
                        }
                        else
                        {
                            SelectPoint(raycastHit2D.point);
                        }


                }
                else
                {
                    // Only MoveAndSkillController and its subclasses are handled. Any other
                    // controller type throws here.
                    throw new Exception("Broke everything should not have removed basetargetcontroller");
                }
            }
        }



        void DestroyTouchFeedback()
        {
            Destroy(touchFeedback.Pop());
        }

        bool InCinematicMode()
        {
            // Counts as not in a cinematic when no CinematicManagerComponent instance was found.
            return cinematicManager != null && cinematicManager.isCinematicRunning;
        }



        public void Update()
        {
            
            // Once the fight has started, the active unit's position is ticked as info-only every
            // frame. This is skipped while the unit is NOT_IN_INITIATIVE_BAR or CONSTROLSCAMERA.
            var activeUnit = Stage.instance.initiative.ActiveUnit;
            if (startCheckingUserInteraction && activeUnit != null && !activeUnit.states.IsOn("NOT_IN_INITIATIVE_BAR") && !activeUnit.states.IsOn("CONSTROLSCAMERA"))
            {
                PopulateTickInfo(activeUnit.position, true);
            }

            // In this focus mode, mouse motion is passed to the controller, but only on frames
            // where the world-space pointer actually moved by more than Mathf.Epsilon.
            if (AppleTVFocusModeUtils.ForceFocusModeOnOver())
            {
                if (activeActivityController != null)
                {
                    Vector3 currWorldPos = mainCamera.ScreenToWorldPoint(Input.mousePosition);
                    if ((currWorldPos - lastMouseWorldPos).magnitude > Mathf.Epsilon)
                    {
                        activeActivityController.OnMouseMove(currWorldPos);
                        lastMouseWorldPos = currWorldPos;
                    }
                }
            }

        }

        void Start()
        {
            // targetView, targetViewHex, leanTouch and endTurn come from scene searches. If any of
            // those objects is missing, the field stays null and the input handlers that use it
            // will fail.
            cinematicManager = MonoSingleton < CinematicManagerComponent>.Instance;

            targetView = FindObjectOfType<TargetInteractionView>();

            targetViewHex = FindObjectOfType<TargetInteractionViewHex>();

            leanTouch = FindObjectOfType<LeanTouch>();

            endTurn = FindObjectOfType<EndTurn>();
        }


        public void LateUpdate()
        {
            // During a cinematic, neither the turn start check nor drag handling runs.
            if(InCinematicMode())
            {
				return;
            }
            if (startCheckingUserInteraction && !processingLogic)
            {
                CheckUserInteraction();
            }

            OnSoloDrag();
        }

        /// <summary>
        /// CheckUserInteraction starts a turn interaction only when no activity is active and the
        /// Stage has granted input or AI handling.
        /// </summary>
        public void CheckUserInteraction()
        {
            if (activeActivityController != null)
            {
                return;
            }

            if (!Stage.instance.CanHandleInputOrAI)
            {
                return;
            }

            // The grant is used up even when the checks below reject the unit, so nothing starts
            // again until the Stage grants it once more.
            Stage.instance.CanHandleInputOrAI = false;

            var activeUnit = Stage.instance.initiative.ActiveUnit;

            if (activeUnit != null && Stage.instance.turnActionController.TurnActionFinished &&
                activeUnit.CanDoStuff() && !activeUnit.IsDisabled() && !activeUnit.states.IsOn("DEAD"))
            {
                processingLogic = true;
                StartCoroutine(StartUserInteraction());
            }
        }


        public IEnumerator StartUserInteraction()
        {
            var activeUnit = Stage.instance.initiative.ActiveUnit;
            var unitView = activeUnit.unitView;

            SkillsBar.InstSkill.SetSelectedUnit(activeUnit);
            ActionPointsBar.Inst.SetSelectedUnit(activeUnit);
            activeUnit.moveController.Calculate();
            MonoSingleton<InfluenceMapManager>.Instance.Regenerate();

            // Yields one frame after the bars, move data and influence map are refreshed, before
            // deciding who drives the turn.
            yield return null;

            if (activeUnit.isAI)
            {
                DisableUserInteraction();
                foreach (var operation in aiExperiment.Check(activeUnit))
                {
                    yield return operation;
                }
            }
            else if (SROptions.Current.DefaultContainer.UseNewAIForPlayers)
            {
                DisableUserInteraction();
                foreach (var operation in aiExperiment.Check(activeUnit))
                {
                    yield return operation;
                }
            }
            else
            {
                CanAcceptInput = true;
                Activity defaultActivity = activeUnit.GetDefaultActivity();
                SkillsBar.InstSkill.SetSelectedSkill(unitView, defaultActivity, false);
				//Refresh power bars interactability and update button sprites.  
				MonoSingleton<PowerBarsVisibility>.Instance.ShowPowerBarButtons();
            }

            MonoSingleton<InfluenceMapManager>.Instance.RefreshDraw();

            // processingLogic is cleared only here, at the end of every branch. LateUpdate can
            // then poll again, but the poll does nothing while a controller is active or while the
            // Stage has not renewed its grant.
            processingLogic = false;

            Events.instance.Raise(new FightStartTurn(Stage.instance));
        }

        public void DisableUserInteraction()
        {
            // UnitTargettingDisabled is raised only when a controller was actually removed.
            // CanAcceptInput is switched off either way.
            if (activeActivityController != null)
            {
                activeActivityController = null;

                Events.instance.Raise(new UnitTargettingDisabled());
            }

            CanAcceptInput = false;
        }


        public void FightEndTurn()
        {
            // Dropping skillToResume means no earlier skill selection carries into the next turn.
            InterfaceDataRepository.instance.skillToResume = null;
            DisableUserInteraction();
        }

        void FightStartedEventHandler(FightStartedEvent theEvent)
        {
            startCheckingUserInteraction = true;
        }

        /// <summary>
        /// Set only by FightStartedEventHandler. Nothing in this class sets it back to false.
        /// </summary>
        bool startCheckingUserInteraction = false;

        void PopulateTickInfo(Vector2 currPosition, bool infoOnly = false)
        {
            
            // PopulateTickInfo reads the active unit without a null check. Update checks for null
            // before calling it, but UnitStartedSkillHandler does not.
            if (Stage.instance.initiative.ActiveUnit.states.IsOn("CONSTROLSCAMERA"))
            {
                return;
            }

            if (Stage.instance.betweenTurns)
            {
                return;
            }
            if (!Stage.instance.initiative.ActiveUnit.states.IsOn("DISABLED"))
            {
                // Up to four kinds of ticks go out: the active unit at the given position, the
                // selected target, each affected unit and each candidate. Any unit marked DISABLED
                // is left out.
                Stage.instance.turnActionController.Tick(new TurnActionController.TickInfo
                {
                    position = currPosition,
                    type = TurnActionController.TickInfoType.ActiveUnit,
                    infoOnly = infoOnly,
                    referenceGameobject = gameObject
                });
            }

            if (InterfaceDataRepository.instance.selectedUnit != null && !InterfaceDataRepository.instance.selectedUnit.states.IsOn("DISABLED"))
            {
                Stage.instance.turnActionController.Tick(new TurnActionController.TickInfo
                {
                    position = InterfaceDataRepository.instance.selectedUnit.position,
                    type = TurnActionController.TickInfoType.Target,
                    infoOnly = infoOnly,
                    referenceGameobject = gameObject
                });
            }

            foreach (var unit in InterfaceDataRepository.instance.affectedUnits)
            {
                if (!unit.states.IsOn("DISABLED"))
                {
                    Stage.instance.turnActionController.Tick(new TurnActionController.TickInfo
                    {
                        position = unit.position,
                        type = TurnActionController.TickInfoType.Affected,
                        infoOnly = infoOnly,
                        referenceGameobject = gameObject
                    });
                }
            }

            foreach (var unit in InterfaceDataRepository.instance.unitCandidates)
            {
                if (!unit.states.IsOn("DISABLED"))
                {
                    Stage.instance.turnActionController.Tick(new TurnActionController.TickInfo
                    {
                        position = unit.position,
                        type = TurnActionController.TickInfoType.Candidate,
                        infoOnly = infoOnly,
                        referenceGameobject = gameObject
                    });
                }
            }
        }

        public void UnitStartedSkillHandler(UnitStartedActivity theEvent)
        {
            // LeanTouch stays off while an activity plays out, and UnitEndedSkillHandler turns it
            // back on.
            leanTouch.enabled = false;

            // Unlike the per-frame ticks from Update, this one is not info-only.
            PopulateTickInfo(theEvent.unit.position);

            DisableUserInteraction();
        }

        void UnitEndedSkillHandler(UnitEndedActivity theEvent)
        {
            leanTouch.enabled = true;
        }
    }
}
