/*
 * Holds the global fight state: entities and units, hex board, initiative, timed actions and a
 * serial hit queue. Each frame Update runs due timed actions, updates live entities, purges
 * flagged ones and reports busy units to TurnActionController. Once the turn action is finished,
 * it plays a queued cinematic, ends the fight or advances the turn. Ending a turn is two-step:
 * EndTurn either finishes at once or sets endTurnPetition, which Update later turns into
 * EndTurnNow. A coroutine then runs the end-turn and start-turn hooks, waiting between steps.
 * Global ability events reach only the units that listen to them.
 */
using Elrizo.Battlechest.Common.Game.Gameboard;
using Elrizo.Battlechest.Common.Hexes;
using Elrizo.Legends.Controller.Game;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Model.Game.Units.Abilities;
using static Elrizo.Legends.Model.Game.Units.Path;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Model.Metagame.Encounters;
using Elrizo.Legends.Model.Metagame.Heroes;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Game.CinematicIds;
using Elrizo.Legends.View.Game.FX;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static UnityEngine.Debug;

namespace Elrizo.Legends.Model.Game {
    public class Stage {
        /// <summary>
        /// Created on first read of instance when null; the setter can replace or clear it, and
        /// IsInstanceValid tests for one without creating it.
        /// </summary>
        static Stage instanceInternal;
        public static Stage instance { 
            get {
                if (instanceInternal == null) {
                    instanceInternal = new Stage();
                }
                return instanceInternal;
            }
            set { instanceInternal = value; }
        }

        public static bool IsInstanceValid { get { return instanceInternal != null; } }

        // List of all the different bits and pieces placed in the stage
        List<Entity> entities = new List<Entity>();

        // Shortcut separated list of units
        public List<Unit> units = new List<Unit>();

        public NewInitiativeHandler initiative = new NewInitiativeHandler();

        public TurnActionController turnActionController = new TurnActionController();

        /// <summary>
        /// Ticked, fired and pruned by UpdateDelayedActions at the start of every Update.
        /// </summary>
        public List<DelayedActionInstance> delayedActions = new List<DelayedActionInstance>();

        public bool isFighting = false;

        /// <summary>
        /// Backing field for CanHandleInputOrAI. Update sets it true only when no end turn is
        /// pending or running and the active unit can act.
        /// </summary>
        public bool canHandleInputOrAI;

        public HexBoard board;

        /// <summary>
        /// Loaded in StartFight and cloned by UnitLeavingNode for every step.
        /// </summary>
        GameObject dustParticlesPrefab;

        /// <summary>
        /// Hits that arrive while another is resolving; they are taken from the front, first in,
        /// first out.
        /// </summary>
        List<HitExecution> hitQueue = new List<HitExecution>();

        /// <summary>
        /// True only while a target resolves a hit; DoHit throws if re-entered, and QueueHit defers
        /// while it is set.
        /// </summary>
        bool handlingHit = false;

        /// <summary>
        /// Found in the scene by StartFight; Update holds off turn handling while it reports
        /// processing logic.
        /// </summary>
        [NonSerialized]
        public UnitController unitController;

        /// <summary>
        /// Reusable scratch list, so CleanEntities never removes from the list it is scanning.
        /// </summary>
        List<Entity> entitiesToRemove = new List<Entity>();

        /// <summary>
        /// True from the start of the end-turn coroutine until initiative and the bars have moved
        /// on.
        /// </summary>
        public bool betweenTurns;

        /// <summary>
        /// Private so the stage is only obtained through instance; initiative is set up once at
        /// creation.
        /// </summary>
        private Stage() {
            initiative.Setup();
        }

        /// <summary>
        /// Creates the area where the units run around.
        /// </summary>
        /// <param name="size">Size of the tiles.</param>
        /// <param name="offset">Offset of the first tile.</param>
        /// <param name="width">Width of the board.</param>
        /// <param name="height">Height of the board.</param>
        public void CreateBoard(Vector2 size, Vector2 offset, int width, int height) {
            board = new HexBoard(size, offset, width, height);
        }

        public void AddEntity(Entity entity) {
            entities.Add(entity);
            // Raised after the add, so handlers find the entity already listed.
            Events.instance.Raise(new EntityAddedEvent(entity, this));
        }

        public void RemoveEntity(Entity entity) {
            entities.Remove(entity);
            Events.instance.Raise(new EntityRemovedEvent(entity, this));
        }

        /// <summary>
        /// When set, every unit added afterwards is made player-controlled.
        /// </summary>
        public static bool TakeOverAICheat = false;

        /// <summary>
        /// The unit joins units and entities and EntityAddedEvent is raised before its sounds load
        /// and its own UnitAdded hook runs.
        /// </summary>
        public void AddUnit(Unit unit) {

            if (TakeOverAICheat) {
                unit.isAI = false;
            }

            units.Add(unit);
            AddEntity(unit);

            LoadSoundConfig(unit);

            unit.UnitAdded();

        }

        void LoadSoundConfig(Unit unit) {
            // Only units whose sound config names an asset get a dynamic audio group loaded.
            if (unit.unitDefinition.soundConfig.assetId != null) {
                AudioController.Instance.LoadDynamicGroupAsset(unit.unitDefinition.soundConfig.assetId);
            }
        }

        public void RemoveUnit(Unit unit) {
            units.Remove(unit);
            RemoveEntity(unit);
        }

        public void Update()
        {
            // Timed actions fire before entities update in the same frame.
            UpdateDelayedActions();

            // Update the entities
            for (int i = 0; i < this.entities.Count; i++) {
                Entity entity = entities[i];
                if (!entity.remove) {
                    entity.Update();
                }
            }

            CleanEntities();

            // check if anything is moving
            CheckForUnitsDoingStuff();

            // During a mini pause, the first unit that handles its queued ability ends the frame;
            // later units wait for another frame.
            if (turnActionController.TurnMiniPauseDetected) {
                foreach (Unit unit in units) {
                    bool handled = unit.HandleQueuedAbilityDefinition();
                    if (handled) {
                        return;
                    }
                }
            }

            // if the whole action is finished, continue
            if (this.turnActionController.TurnActionFinished) {
                // A queued cinematic is consumed once: cleared whether or not it resolves, and
                // when one starts, the rest of the frame is skipped.
                var encounterLogic = MetagameManager.instance.EncounterManager.EncounterLogic;
                if (encounterLogic != null) {
                    var cin = encounterLogic.GetCinematic(encounterLogic.queueCinematic);
                    encounterLogic.queueCinematic = null;
                    if (cin != null) {
                        LevelManager.Instance.StartCoroutine(LevelManager.Instance.RunCinematicCoroutine(cin, false, false));
                        return;
                    }
                }
                // Once the fight has ended, isFighting is false, so later frames stop at the next
                // check and CheckFightEnd returns false.
                if (CheckFightEnd()) {
                    CanHandleInputOrAI = false;
                    isFighting = false;
                    return;
                }

                if (!this.isFighting)
                    return;

                if (this.processingEndTurn) {
                    CanHandleInputOrAI = false;
                    return; //check the comment bellow
                }

                if (unitController.IsProcessingLogic) {
                    return; //not necessary but in the day we find weird things happening this stays here!
                }

                if (this.turnActionController.TurnActionFinished) {
                    // A petition is carried out at most once per 0.0333 seconds from startTime,
                    // set by EndTurn. With startTime 10.00, a frame at 10.02 waits and one at
                    // 10.04 calls EndTurnNow.
                    if (this.endTurnPetition) {
                        CanHandleInputOrAI = false;
                        // every X ms process one step of execution
                        if (Time.time - startTime > 0.033333333f) {
                            startTime = Time.time;
                            endTurnPetition = false;
                            this.EndTurnNow();
                        }

                    } else {
                        // An active unit that is dead, disabled or unable to act has its turn
                        // ended automatically; otherwise input or AI may act.
                        if (initiative.ActiveUnit != null) {
                            if (initiative.ActiveUnit.states.IsOn("DEAD")
                                || initiative.ActiveUnit.IsDisabled()
                                || !initiative.ActiveUnit.CanDoStuff()) {
                                this.EndTurn();
                                return;
                            }
                        }
                        CanHandleInputOrAI = true;
                    }
                }
            }
        }

        public bool CanHandleInputOrAI {
            get { return canHandleInputOrAI; } 
            set { 
                canHandleInputOrAI = value;
            }
        }

        /// <summary>
        /// Counts the living units per group that take part: units in the initiative bar or with
        /// PREVENT_END_FIGHT, minus NO_CHECK_END_FIGHT units and summoned OwnSide units. BadSide
        /// wins when no GoodSide unit counts. GoodSide wins when neither BadSide nor OwnSide has
        /// one. GoodSide is tested first, so if every group is empty BadSide wins.
        /// </summary>
        public bool CheckFightEnd() {
            if (!isFighting) {
                return false;
            }
            var unitsPerGroup = units
                .Where(unit => 
                    (!unit.states.IsOn("DEAD"))
                    && (unit.states.IsOn("PREVENT_END_FIGHT") || !unit.states.IsOn("NOT_IN_INITIATIVE_BAR"))
                    && !unit.states.IsOn("NO_CHECK_END_FIGHT")
                    && !(unit.states.IsOn("SUMMONED") && unit.unitGroup == UnitGroup.OwnSide) //ignore own summoned units
                    && true)
                .GroupBy(unit => unit.unitGroup);
            var numUnitsPerGroup = new Dictionary<UnitGroup, int>();

            foreach(var unitGroup in unitsPerGroup) {
                numUnitsPerGroup[unitGroup.Key] = unitGroup.Count();
            }

            // Example: counts GoodSide 2, BadSide 0 and OwnSide 1 give no winner, since OwnSide
            // units keep the fight going.
            UnitGroup? groupWon = null;
            if (numUnitsPerGroup.GetValueOrDefault(UnitGroup.GoodSide, 0) == 0) {
                groupWon = UnitGroup.BadSide;
            } else if (numUnitsPerGroup.GetValueOrDefault(UnitGroup.BadSide, 0) == 0 && numUnitsPerGroup.GetValueOrDefault(UnitGroup.OwnSide, 0) == 0) {
                groupWon = UnitGroup.GoodSide;
            }
            // Once there is a winner, active modifiers are stripped from every unit on each call,
            // but FightEnded is raised and true returned only when the turn action is finished.
            if (groupWon != null) {
                foreach(var unit in units) {
                    unit.RemoveActiveModifiers();
                }
                if(turnActionController.TurnActionFinished) {
                    Events.instance.Raise(new FightEnded(this, groupWon.Value));
                    return true;
                } else {
                    return false;
                }
            } else {
                return false;
            }
        }

        void CleanEntities()
        {
            // Flagged entities are gathered first, then removed. Units go through RemoveUnit so
            // they leave both lists, and each removal raises EntityRemovedEvent.
            for (int i = 0; i < this.entities.Count; i++) {
                Entity entity = entities[i];
                if (entity.remove)
                    entitiesToRemove.Add(entity);
            }

            for (int i = 0; i < entitiesToRemove.Count; i++) {
                Entity entity = entitiesToRemove[i];

                if (entity is Unit) {
                    RemoveUnit((Unit)entity);

                } else {
                    RemoveEntity(entity);
                }
            }
            entitiesToRemove.Clear();
        }

        /// <summary>
        /// Marks the fight started and announces it, then runs the global and the active unit's
        /// turn-start hooks, then loads the dust effect and UnitController. initiative.ActiveUnit
        /// must be set by then.
        /// </summary>
        public void StartFight() {
            isFighting = true;
            Events.instance.Raise(new FightStartedEvent(this));

            TurnStarted(initiative.ActiveUnit);
            initiative.ActiveUnit.TurnStarted();

            dustParticlesPrefab = DataHelper.LoadDustRunFX();

            unitController = GameObject.FindObjectOfType<UnitController>();
        }

        public bool _endTurnPetition = false;

        public bool endTurnPetition {
            get {
                return _endTurnPetition;
            }

            set {
                _endTurnPetition = value;
            }
        }

        public void EndTurnByUser() {
            CanHandleInputOrAI = false;
            // The MANUAL_END_TURN state is set on the active unit before the normal end-turn path
            // runs.
            initiative.ActiveUnit.states.Enable("MANUAL_END_TURN");
            EndTurn();
        }
        /// <summary>
        /// Ends at once only for a human-controlled active unit that can act, with no action
        /// running. AI units and busy turns instead set a petition that Update carries out later. A
        /// call while a petition is pending logs a warning but still goes ahead, restarting the
        /// delay if it petitions again.
        /// </summary>
        public void EndTurn() {
            CanHandleInputOrAI = false;
            if (endTurnPetition) {
                Debug.LogWarningFormat("AIERROR: End turn requested when already being petitioned");
            }
            if (turnActionController.TurnActionFinished && !initiative.ActiveUnit.isAI && initiative.ActiveUnit.CanDoStuff()) {
                EndTurnNow();
            } else {
                startTime = Time.time;
                endTurnPetition = true;
            }
        }

        void EndTurnNow() {
            // processingEndTurn stops a second call from starting another coroutine while one
            // runs; StageControllerComponent hosts the coroutine.
            if (!processingEndTurn) {
                processingEndTurn = true;
                StageControllerComponent.Instance.StartCoroutine(EndTurnNowCorroutine());
            }

        }

        public float startTime = 0;

        bool processingEndTurn = false;

        /// <summary>
        /// Each yield waits one frame, and each loop waits for the turn action to finish, so
        /// effects from one hook play out before the next. The order is: the active unit's
        /// TurnEnded, global turn-end listeners, initiative and combat log, the bar and level
        /// updates, then waits for cinematics and power bars. Global turn-start listeners and the
        /// active unit's TurnStarted come last. processingEndTurn is cleared only at the very end.
        /// </summary>
        IEnumerator EndTurnNowCorroutine() {
            var initTime = Time.time;
            processingEndTurn = true;

            betweenTurns = true;

            Events.instance.Raise(new FightEndTurn(this));

            PowerBarsVisibility.Instance.HidePowerBarButtons();

            initiative.ActiveUnit.TurnEnded();

            yield return null;
            while (!turnActionController.TurnActionFinished) { yield return null; }
            TurnEnded(initiative.ActiveUnit);
            yield return null;

            while (!turnActionController.TurnActionFinished) { yield return null; }

            initiative.EndTurn();
            CombatLog.instance.TurnEnded();

            betweenTurns = false;
            InitiativeBar.initiativeInst.FightEndTurn();
            LevelManager.Instance.FightEndTurn();

            yield return null;

            while (CinematicManagerComponent.Instance.isCinematicRunning) { yield return null; }
            while (!turnActionController.TurnActionFinished) { yield return null; }

            while (PowerBarsVisibility.Instance.IsDoingStuff) { yield return null; }

            TurnStarted(initiative.ActiveUnit);

            yield return null;
            while (!turnActionController.TurnActionFinished) { yield return null; }

            initiative.ActiveUnit.TurnStarted();
            yield return null;
            while (!turnActionController.TurnActionFinished) { yield return null; }

            processingEndTurn = false;
        }

        /// <summary>
        /// Loops over a snapshot of units, so listeners may add or remove units safely for the
        /// loop. Each listening unit receives the same context object; debugKeys only feed the
        /// breadcrumb log.
        /// </summary>
        public void BroadcastEvent(String eventId, AbilityContext context, params string[] debugKeys) {

            if(AbilityActionDebugHelper.printBreadcrumbsOnExecute) {
                string breadcrums = debugKeys == null ? null : String.Join(", ", debugKeys.Select(s => String.Format("[{0}={1}]", s, context.GetObject(s))));
                Debug.LogFormat("ABILITY-EVENT-GLOBAL: {0} - {1}", eventId, breadcrums);
            }

            foreach (Unit unit in units.ToList()) {
                if (unit.ListensToEvent(eventId)) {
                    unit.OnEvent(eventId, context);
                }
            }
        }
        public void OnEvent(String eventId, Unit target, AbilityContext context) {
           
            // Delivers straight to the target without checking whether it listens to eventId.
            target.OnEvent(eventId, context);
        }

        /// <summary>
        /// Each unit with activity in progress ticks the controller with its position and view
        /// object, once per frame.
        /// </summary>
        public void CheckForUnitsDoingStuff()
        {
            for (int i = 0; i < units.Count; i++)
            {
                Unit unit = units[i];
                if (unit.IsStuffHappening)
                {
                    turnActionController.Tick(new TurnActionController.TickInfo
                    {
                        position = unit.position,
                        type = TurnActionController.TickInfoType.Unit,
                        referenceGameobject = unit.unitView.gameObject
                    });
                }
            }
        }

        /// <summary>
        /// Lowers every timer by the frame time. Only when at least one reaches zero are the due
        /// ones collected, run and set to -999 so RemoveAll drops them. Because the due list is
        /// built before running, actions added during execution wait for a later frame. Example:
        /// with timers 0.01 and 0.5 and a 0.016 frame, the first runs and is removed, and the
        /// second keeps 0.484.
        /// </summary>
        public void UpdateDelayedActions()
        {
            bool needToUpdate = false;
            foreach (DelayedActionInstance actionInstance in this.delayedActions) {
                actionInstance.timeLeft -= Time.deltaTime;
                if (actionInstance.timeLeft <= 0) {
                    needToUpdate = true;
                }
            }
            if (!needToUpdate) {
                return;
            }
            var toBeExecuted = delayedActions.Where((DelayedActionInstance actionInstance) => {
                return actionInstance.timeLeft <= 0f;
            }).ToList();

            foreach(var delayedAction in toBeExecuted) {
                delayedAction.Execute();
                delayedAction.timeLeft = -999f;
            }

            delayedActions.RemoveAll((DelayedActionInstance delayedAction) => {
                return delayedAction.timeLeft < 0;
            });
        }

        /// <summary>
        /// Spawns a one-second dust effect at the unit, mirrored on x toward the step's node;
        /// Mathf.Sign gives 1 for zero, so vertical steps keep the normal facing. Each listening
        /// unit then gets its own context with the mover, both nodes, the step and canBeInterrupted
        /// as a float.
        /// </summary>
        public void UnitLeavingNode(Unit unit, Step step, bool canBeInterrupted = true) {

            GameObject gameObject = GameObject.Instantiate(dustParticlesPrefab);
            gameObject.transform.position = unit.position + Vector2.up * 0.01f;
            GameObject.Destroy(gameObject, 1f);

            var dir = step.node.data.position - unit.position;
            var oldScale = gameObject.transform.localScale;
            gameObject.transform.localScale = new Vector3(oldScale.x * Mathf.Sign(dir.x), oldScale.y, oldScale.z);

            HexGridItem<GameHexGridItemData> to = step.node;

            if(AbilityActionDebugHelper.printBreadcrumbsOnExecute) {
                Debug.LogFormat("ABILITY-EVENT-GLOBAL: {0} - {1}", "OnUnitLeavingNode", unit);
            }
            foreach (Unit otherUnit in units.ToList()) {
                if(otherUnit.ListensToEvent("OnUnitLeavingNode")) {
                    AbilityContext context = new AbilityContext();
                    context.SetObject("UNIT", unit);
                    context.SetObject("from", unit.HexGridItem);
                    context.SetObject("to", to);
                    context.SetObject("step", step);
                    context.SetFloat("canBeInterrupted", Util.BoolToFloat(canBeInterrupted));

                    otherUnit.OnEvent("OnUnitLeavingNode", context);
                }

            }
        }

        /// <summary>
        /// Fades hiding props first. Each listener then gets a fresh context whose to is the
        /// mover's current node.
        /// </summary>
        public void UnitEnteredNode(Unit unit, HexGridItem<GameHexGridItemData> from) {
            // Fade the props that hide units
            LevelManager.Instance.FadePropsHiddingUnit();

            if(AbilityActionDebugHelper.printBreadcrumbsOnExecute) {
                Debug.LogFormat("ABILITY-EVENT-GLOBAL: {0} - {1}", "OnUnitEnteredNode", unit);
            }
            foreach (Unit otherUnit in units.ToList()) {
                if(otherUnit.ListensToEvent("OnUnitEnteredNode")) {
                    AbilityContext context = new AbilityContext();
                    context.SetObject("UNIT", unit);
                    context.SetObject("from", from);
                    context.SetObject("to", unit.HexGridItem);

                    otherUnit.OnEvent("OnUnitEnteredNode", context);
                }
                
            }

        }

        public void TurnEnded(Unit activeUnit)
        {

            if(AbilityActionDebugHelper.printBreadcrumbsOnExecute) {
                Debug.LogFormat("ABILITY-EVENT-GLOBAL: {0} - {1}", "OnTurnFinishedGlobal", activeUnit);
            }
            // Listeners receive the unit whose turn ended under UNIT, each in its own context.
            foreach (Unit unit in units.ToList()) {
                if(unit.ListensToEvent("OnTurnFinishedGlobal")) {
                    AbilityContext context = new AbilityContext();
                    context.SetObject("UNIT", activeUnit);

                    unit.OnEvent("OnTurnFinishedGlobal", context);
                }
               
            }
        }

        public void TurnStarted(Unit activeUnit)
        {
            // The start-turn sound is skipped for frozen, stunned or sleeping units; listeners
            // still receive the event.
            if (!activeUnit.states.IsOn("FROZEN") && !activeUnit.states.IsOn("STUNNED") && !activeUnit.states.IsOn("ASLEEP")) {
                activeUnit.PlaySound("startTurn");
            }

            if (AbilityActionDebugHelper.printBreadcrumbsOnExecute) {
                Debug.LogFormat("ABILITY-EVENT-GLOBAL: {0} - {1}", "OnTurnStartedGlobal", activeUnit);
            }
            foreach (Unit unit in units.ToList()) {
                if (unit.ListensToEvent("OnTurnStartedGlobal")) {
                    AbilityContext context = new AbilityContext();
                    context.SetObject("UNIT", activeUnit);

                    unit.OnEvent("OnTurnStartedGlobal", context);
                }
            }
        }

        public bool IsCloserToUnitThan(Vector2 point, float minDistance, bool usesUnitRadius) {
            throw new NotImplementedException("Removed unit radius");
        }

        /// <summary>
        /// Resolves one hit on its target, then drains hitQueue recursively, one hit at a time.
        /// Hits queued while a target resolves run afterwards in order, and calling DoHit directly
        /// during a hit throws.
        /// </summary>
        public void DoHit(HitExecution hitExecution) {
            if(handlingHit) {
                throw new Exception("Hit Reentry detected");
            }
            handlingHit = true;
            hitExecution.hitData.target.DoHit(hitExecution);
            handlingHit = false;

            if (hitQueue.Count > 0) {
                HitExecution nextHit = hitQueue[0];
                hitQueue.RemoveAt(0);
                DoHit(nextHit);
            }
        }

        /// <summary>
        /// Appends the hit and, if none is in progress, starts draining from the front. So a hit
        /// queued while hit A resolves runs right after A returns.
        /// </summary>
        public void QueueHit(HitExecution hitExecution) {
            hitQueue.Add(hitExecution);
            if (!handlingHit) {
                HitExecution nextHit = hitQueue[0];
                hitQueue.RemoveAt(0);
                DoHit(nextHit);
            }
        }

        /// <summary>
        /// Each dead hero is removed, its view destroyed, and it is rebuilt as a new unit with the
        /// same kind, class, group and definition. The new unit stands on the first active,
        /// obstacle-free, passable hex within range 3, or at its old position if none qualifies.
        /// The chosen hex is marked impassable so two revived heroes cannot take the same one.
        /// </summary>
        public void ReviveHeroes() {
            var deadHeroes = GetHeroes().Where(unit => unit.states.IsOn("DEAD")).ToList();
            foreach (var unit in deadHeroes) {
                instance.RemoveUnit(unit);
                if (unit.unitView != null)
                    GameObject.Destroy(unit.unitView.gameObject);

                Vector2 pos = unit.position;

                foreach (var item in board.HexGrid.GetHexsInRange(unit.HexGridItem, 3)) {
                    if (item.isActive && !item.data.hasObstacle && item.data.isPassable) {
                        pos = item.data.position;
                        item.data.isPassable = false;
                        break;
                    }
                }

                var newUnit = new Unit(pos, unit.isFlipped, unit.kind, unit.unitClass, unit.unitGroup, unit.unitDefinition);
                newUnit.HexGridItem = instance.board.PointToHexItem(pos);
                newUnit.stats.SetStatValue("health", 1f);
                newUnit.isHero = unit.isHero;
                newUnit.OverrideUniqueCinematicId(unit.UniqueCinematicId);
                foreach (string itemCinematicId in unit.cinematicIds) {
                    newUnit.AddCinematicId(itemCinematicId);
                }
                instance.AddUnit(newUnit);
                newUnit.unitView.gameObject.AddComponentIfMissing<CinematicIdsUnitComponent>();

                newUnit.stats.SetStatValue("health", unit.stats.GetStatValue("health_after_revive"));

                // The death count carries over plus one; a hero with 2 deaths returns with 3.
                newUnit.stats.SetStatValue("deaths_in_fights", 
                    unit.stats.GetStatValue("deaths_in_fights")+1);

                FXManager.Instance.AddFXMegaIndependentToUnit("GenericReviveFXMega", newUnit, null);
            }
            // Every hero, revived or not, then has cooldowns and action points reset and regains
            // health_regen_after_fight, with 0 and health_max passed as bounds. The resulting
            // health and death count are copied to its hero definition when it has one.
            foreach (var unit in GetHeroes()) {
                unit.ResetCooldowns();
                unit.ResetActionPoints();
                HeroDefinition hd = unit.unitDefinition.heroDefinition;

                var healthRegenAfterFight  = unit.stats.GetStatValue("health_regen_after_fight");
                var healthMax = unit.stats.GetStatValue("health_max");
                var newHealth = unit.stats.IncreseStatValue("health", healthRegenAfterFight, 0f, healthMax);

                var deaths = unit.stats.GetStatValue("deaths_in_fights");

                if(hd != null) {
                    hd.stats.SetStatValue("health", newHealth);
                    hd.stats.SetStatValue("deaths_in_fights", deaths);
                }
            }
        }

        public List<Unit> GetHeroes() {
            return units.Where(unit => unit.isHero).ToList();
        }

        /// <summary>
        /// Flags dead units and removes them at once, rather than waiting for the cleanup in the
        /// next Update.
        /// </summary>
        public void CleanDeadUnits() {
            var deadUnits = units.Where(unit => unit.states.IsOn("DEAD")).ToList();
            foreach (var unit in deadUnits) {
                unit.remove = true;
            }

            CleanEntities();
        }

        public void Reset() {
            // Only initiative is reset; the entity and unit lists, board and queues are kept.
            initiative.Reset();
        }
    }
}
