/*
 * Represents one combatant on the hex battle board. It keeps its numbers in a Stats table and its
 * on/off flags in a States set, both keyed by the string constants declared here. It owns the
 * skill and item activities built from its definition, and it tracks one selected activity, which
 * Update and view events drive until it stops executing. Hits and direct damage pass through armor
 * into health, and a unit that reaches zero health enters the dead state. It also keeps a list of
 * modifier instances and forwards every Stage event to them. The constructor builds the unit from
 * its definition, UnitAdded later applies passive, hero, upgrade and darkness modifiers, and
 * TurnStarted/TurnEnded refresh or clear action points and walk speed around each turn.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DarkTonic.MasterAudio;
using Elrizo.Battlechest.Common.Game.Gameboard;
using Elrizo.Battlechest.Common.Hexes;
using Elrizo.Legends.Controller.Game;
using Elrizo.Legends.Controller.Game.Activities;
using Elrizo.Legends.Model.Game.Units.Abilities;
using Elrizo.Legends.Model.Game.Units.Activities;
using Elrizo.Legends.Model.Game.Units.QueuedAbilities;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Game.FX;
using Elrizo.Legends.View.Game.Units;
using Elrizo.Legends.View.Utils.Random;
using Elrizo.Localization;
using UnityEngine;

namespace Elrizo.Legends.Model.Game.Units
{
    public class Unit : Entity
    {
        /// <summary>
        /// Shared by every Unit instance. Each constructed unit takes the current value and
        /// increments it, so ids start at 1 and rise for the life of the process.
        /// </summary>
        public static int nextUnitId = 1;
        /// <summary>
        /// Static pool consumed by the constructor: each new unit takes the first remaining entry
        /// and removes it. Once the list is empty, later units get a random suffix name instead,
        /// which can repeat.
        /// </summary>
        public static List<String> codeNames = new List<String> {"Cloud", "Tooth", "Vain", "Snake", "X", "Dusk", "Nightshade", "Shadow", "Haunt", "Edge"};

        //meta stats (use with Stats)
        public const String HEALTH = "health";
        /// <summary>
        /// Keys in this group are passed to Stats; some of them may resolve through expressions
        /// loaded by StatsParser in the constructor.
        /// </summary>
        public const String HEALTH_MAX = "health_max";
        public const String HEALTH_MAX_AVAILABLE_PERCENT = "health_max_available_percent";
        public const String HEALTH_MAX_AVAILABLE_PERCENT_MIN = "health_max_available_percent_min";
        public const String HEALTH_MAX_AVAILABLE_PERCENT_STEP = "health_max_available_percent_step";
        /// <summary>
        /// Written from the current HEALTH when the unit is added or leaves cinematic mode.
        /// </summary>
        public const String STARTING_HEALTH = "starting_health";
        public const String HEALTH_AFTER_REVIVE = "health_after_revive";
        public const String HEALTH_REGEN_AFTER_FIGHT = "health_regen_after_fight";
        public const String HEALTH_MAX_AVAILABLE = "health_max_available";
        public const String HEALING_AUGMENTATION = "healing_augmentation";
        public const String DAMAGE = "damage";

        /// <summary>
        /// Action point bookkeeping: ResetActionPoints copies the max into available and zeroes
        /// taken, and DepleteActionPoints and TurnEnded zero available.
        /// </summary>
        public const String ACTIONSAVAILABLE = "actionsAvailable";
        public const String ACTIONSAVAILABLE_MAX =  "actionsAvailableMax";
        public const String ACTIONSTAKEN = "actionsTaken";
        public const String COOLDOWN_OFFSET = "cooldownOffset";
        public const String SPEED = "speed";
        
        /// <summary>
        /// CalculateInitiative writes INITIATIVE as a random roll plus these two modifiers; the
        /// random size key is read with a default of 10 when absent.
        /// </summary>
        public const String INITIATIVE = "initiative";
        public const String INITIATIVE_MODIFIER = "initiativeModifier";
        public const String INITIATIVE_MODIFIER_CIRCUMSTANCE = "initiativeModifierCircumstance";
        public const String INITIATIVE_RANDOM_SIZE_PSEUDO_STAT = "initiativeRandomSize";

        public const String ADD_TO_INITIATIVE_ORDER = "addToInitiativeOrder";
        public const String ADD_TO_INITIATIVE_FORCED_AFTER_UNIT = "addToInitiativeForcedAfterUnit";
        
        //non meta
        
        public const String ATTACKCOSTAP = "attackCostAP";
        /// <summary>
        /// Keys from here on are used with the same Stats table as the group above.
        /// </summary>
        public const String DAMAGEMIN = "damageMin";
        public const String DAMAGEMAX = "damageMax";
        
        public const String BASE_DAMAGE = "baseDamage";
        public const String ATTACKDAMAGE = "attackDamage";
        /// <summary>
        /// ARMOR absorbs physical damage before health in ProcessHitDamages and DoDamage, and is
        /// refilled or regenerated up to ARMOR_MAX.
        /// </summary>
        public const String ARMOR = "armor";
        public const String ARMOR_MAX = "armor_max";
        public const String ARMOR_REGEN_PER_TURN = "armor_regen_per_turn";
        public const String CRITPERCENT = "critPercent";
        /// <summary>
        /// Percentage reduction applied only in DoDamage. The constructor adds it with a 0..100
        /// MinMaxFilter.
        /// </summary>
        public const String DAMAGE_REDUCTION = "damageReduction";
        public const String RANGED_ATTACK_RANGE = "rangedAttackRange";
        public const String RANGED_ATTACK_COSTAP = "rangedAttackCostAP";

        /// <summary>
        /// Incremented by one on each TurnStarted, whether or not the unit is disabled.
        /// </summary>
        public const String TURNS_PLAYED = "turnsPlayed";


        public const String VISUAL_MOVE_SPEED = "visualMoveSpeed";
        public const String VISUAL_RUN_SPEED = "visualRunSpeed";

        public const String HEALTH_MISSING = "health_missing";
        public const String HEALTH_MISSING_AVAILABLE = "health_missing_available";
        public const String DEATHS_IN_FIGHT = "deaths_in_fights";
        public const String TOTAL_DEATHS = "total_deaths";

        /// <summary>
        /// TurnStarted copies WALK_SPEED into WALK_SPEED_AVAILABLE; ChargeStepCost then moves one
        /// point per step from available to used.
        /// </summary>
        public const String WALK_SPEED = "walkSpeed";
        public const String RUN_SPEED = "runSpeed";

        public const String WALK_SPEED_AVAILABLE = "walkSpeedAvailable";
        public const String WALK_SPEED_USED = "walkSpeedUsed";
        
            
        /// <summary>
        /// Single-element arrays holding the available and used walk speed keys, for code that
        /// works on a list of stat keys.
        /// </summary>
        public static readonly String[] SPEED_AVAILABLE = {WALK_SPEED_AVAILABLE};
        public static readonly String[] SPEED_USED = {WALK_SPEED_USED};
        //states (use with States)
        
        public const String STATE_DEAD  = "DEAD";
        /// <summary>
        /// Flags in this group are toggled with States.Enable/Disable and read with States.IsOn.
        /// </summary>
        public const String STATE_NO_DEATH = "NO_DEATH";
        public const String STATE_STUNNED = "STUNNED";
        public const String STATE_ROOTED = "ROOTED";
        public const String STATE_SUMMONED = "SUMMONED";
        public const String STATE_NON_TARGETABLE = "NON_TARGETABLE";
        public const String STATE_NOT_IN_INITIATIVE_BAR = "NOT_IN_INITIATIVE_BAR";
        public const String STATE_NOT_IN_INITIATIVE_BAR_VISUAL_ONLY = "NOT_IN_INITIATIVE_BAR_VISUAL_ONLY";
        public const String STATE_NO_COLLISION = "NO_COLLISION";
        public const String STATE_WOUNDED = "WOUNDED";
        public const String STATE_INHERITS_INITIATIVE = "INHERITS_INITIATIVE";
        public const String STATE_IS_CINEMATIC = "IS_CINEMATIC";
        public const String STATE_CANT_BE_KNOCKED_BACK = "CANT_BE_KNOCKED_BACK";
        public const String STATE_DISABLED = "DISABLED";
        public const String STATE_NO_PROP_TRANSPARENCY = "NO_PROP_TRANSPARENCY";
        public const String STATE_MANUAL_END_TURN = "MANUAL_END_TURN";
        public const String STATE_REPEAT_TURN = "REPEAT_TURN";
        public const String STATE_FORCE_SIMPLE_ACTIONS = "FORCE_SIMPLE_ACTIONS";
        public const String STATE_WALKING_ENDS_TURN = "WALKING_ENDS_TURN";
        public const String STATE_HIDE_DAMAGE = "HIDE_DAMAGE";
        public const String STATE_ACTION_DOESNT_CONSUME_MOVE = "ACTION_DOESNT_CONSUME_MOVE";
        public const String STATE_HAS_EXTRA_STEP = "HAS_EXTRA_STEP";
        public const String STATE_CONSTROLSCAMERA = "CONSTROLSCAMERA";
        public const String STATE_HERO = "HERO";
        public const String STATE_LEGEND = "LEGEND";
        public const String STATE_NO_CHECK_END_FIGHT = "NO_CHECK_END_FIGHT";
        public const String STATE_PREVENT_END_FIGHT = "PREVENT_END_FIGHT";
        public const String STATE_NO_FLIP_ON_HIT = "NO_FLIP_ON_HIT";
        public const String STATE_NO_FLIP_ON_SKILL = "NO_FLIP_ON_SKILL";
        public const String STATE_NO_LIFEBAR = "NO_LIFEBAR";
        public const String STATE_FORCE_SHOW_LIFEBAR = "FORCE_SHOW_LIFEBAR";
        public const String STATE_LEAVE_CORPSE_VISIBLE = "LEAVE_CORPSE_VISIBLE";

        /// <summary>
        /// These keys are plain strings like the stat keys above; nothing in this class reads them.
        /// </summary>
        public const String MAP_DICE_EXTRA_REGULAR = "mapDiceExtraRegular";
        public const String MAP_DICE_EXTRA_SIDE_REGULAR = "mapDiceExtraSideRegular";
        public const String MAP_DICE_GLORIOUS_DICE = "mapDiceGloriousDice";
        public const String MAP_DICE_DOOM_DICE = "mapDiceDoomDice";
        
        public const String STATE_SKIP_TURN = "SKIP_TURN";
        
        public const String STATE_CANT_SELECT_IN_INITIATIVE_BAR = "CANT_SELECT_IN_INITIATIVE_BAR";
        
        //unity fx tags (use with Elrizo.Legends.View.Game.FX.AttachPointContainer)
        public const String FX_MEGA_CAST_TAG = "CAST";
        
        //fields
        public int unitId;
        /// <summary>
        /// Copied from the definition's id and combined with unitId in UnitIdentifier.
        /// </summary>
        public String DefinitionId;
        public UnitDefinition unitDefinition;
        public string kind;
        public UnitClass unitClass;
        public UnitGroup unitGroup;
        /// <summary>
        /// The hexes adjacent to the unit's current cell, so the list follows the unit as Move
        /// reassigns HexGridItem.
        /// </summary>
        public List<HexGridItem<GameHexGridItemData>> FightSockets { get { return HexGridItem.neighbours; } }
        public Vector2 position;
        public Activity death;
        /// <summary>
        /// Each unit gets its own Stats, States and AbilityContext instances at construction.
        /// </summary>
        public Stats stats = new Stats();
        public States states = new States();
        public AbilityContext context = new AbilityContext();
        /// <summary>
        /// Every skill and item activity registered through AddSkill/AddItem, kept alongside the
        /// two lookup dictionaries.
        /// </summary>
        List<Activity> activities = new List<Activity>();
        public Dictionary<string, SkillActivityPointer> skills = new Dictionary<String, SkillActivityPointer>();
        public Dictionary<string, ItemActivityPointer> items = new Dictionary<String, ItemActivityPointer>();

        /// <summary>
        /// Order matters: RemoveModifier by id without the last flag takes the first match, with it
        /// the last match.
        /// </summary>
        public List<ModifierInstance> modifiers = new List<ModifierInstance>();
        
        /// <summary>
        /// FIFO queue drained one entry per HandleQueuedAbilityDefinition call.
        /// </summary>
        public List<QueuedAbilityDefinition> queuedAbilityDefinitions = new List<QueuedAbilityDefinition>();
        /// <summary>
        /// Keyed by the exact runtime type of a queued definition, as GetType() returns it; a
        /// subclass does not match its base type's processor.
        /// </summary>
        public Dictionary<Type, QueuedAbilityProcessor> queuedAbilityProcessors = new Dictionary<Type, QueuedAbilityProcessor>();
        // knockback
        private Activity knockbackActivity;
        /// <summary>
        /// Knockback and simple animation activities are created once per unit and reused on every
        /// call.
        /// </summary>
        private SimpleAnimationActivity simpleAnimationActivity;
        
        /// <summary>
        /// The activity of the definition's default skill, assigned in the constructor.
        /// </summary>
        private Activity defaultActivity;

        public bool isAI = false;

        /// <summary>
        /// The activity currently being driven. It is set by the Use* methods and cleared once it
        /// is no longer executing, or when it is interrupted.
        /// </summary>
        private Activity selectedActivity = null;

        public bool isHero = false;
        public bool isCinematic = false;

        public MoveController moveController;

        public List<String> cinematicIds = new List<string>();
        /// <summary>
        /// Defaults to "UNIQ-UNIT-" followed by unitId; OverrideUniqueCinematicId can replace it.
        /// </summary>
        private string cinematicIdUnique;

        public String Name { get; set; }
        public String NameKey { get; set; }
        public String CodeName { get; set; }
        public HexGridItem<GameHexGridItemData> HexGridItem {get; set;}
        public AttachPointContainer attachPointProvider { get; set; }

        /// <summary>
        /// True means the unit faces toward smaller x; LookAt sets it to whether the target lies to
        /// the left.
        /// </summary>
        public bool isFlipped
        {
            get;
            set;
        }
        /// <summary>
        /// Bumped on each add and on each individual removal, so two differing readings mean the
        /// modifier list changed in between.
        /// </summary>
        public int ModifiersVersion { get; private set; }

        /// <summary>
        /// Idle when nothing is selected or the selected activity has finished executing.
        /// </summary>
        public bool isIdle { get { return selectedActivity == null || ! selectedActivity.isExecuting; } }
        /// <summary>
        /// Busy units count as interruptible only if their current activity allows it;
        /// InterruptActivity checks the same flag.
        /// </summary>
        public bool isInterruptible { get { return isIdle || selectedActivity.isInterruptible; } }
        public Activity DebugSelectedActivity { get { return selectedActivity; } }
        /// <summary>
        /// Stays false while the unit is DISABLED even if an activity is running; KnockBack refuses
        /// to start while this is true.
        /// </summary>
        public bool IsStuffHappening { get { return !isIdle && !states.IsOn(STATE_DISABLED); } }

        public Activity GetDefaultActivity()
        {
            return defaultActivity;
        }
        public UnitViewComponent unitView { get; set; }

        /// <summary>
        /// Dictionary.Add throws if a processor for the same type is already registered. The
        /// constructor already registers one for attack-target definitions.
        /// </summary>
        public void RegisterQueuedAbilityProcessor(QueuedAbilityProcessor processor)
        {
            queuedAbilityProcessors.Add(processor.TypeToProcess, processor);
        }
        
        public Unit()
        {
        }

        /// <summary>
        /// The Vector3 position is stored into the Vector2 field, so its z is dropped. The unit's
        /// kind comes from the definition.
        /// </summary>
        public Unit(Vector3 position, bool isFlipped, string kind, UnitClass unitClass, UnitGroup unitGroup, UnitDefinition definition) : this()
        {
            // Localizes the display name right away, so LocalizationManager.instance must be ready
            // before any unit is built.
            unitId = nextUnitId++;
            NameKey = LocalizationHelper.UnitNameKey(definition.name);
            Name = LocalizationManager.instance.LocalizeString(NameKey);
            
            DefinitionId = definition.id;
            unitDefinition = definition;
            this.position = position;
            this.isFlipped = isFlipped;
            this.unitClass = unitClass;
            this.unitGroup = unitGroup;
            isHero = definition.isHero;
            cinematicIds.AddRange(definition.cinematicTags);
            cinematicIdUnique = "UNIQ-UNIT-" + unitId;
            // Names from the static pool run out after ten units; Random.Range with ints excludes
            // 100, so the fallback suffix is 0 to 99.
            if (codeNames.Count > 0)
            {
                CodeName = codeNames[0];
                codeNames.RemoveAt(0);
            }
            else
            {
                CodeName = "RandomName-" + UnityEngine.Random.Range(0, 100);
            }
            // Shared stat expressions are added first. The definition's plain values are added
            // next, and the hero overrides near the end replace base values last.
            stats.AddStats(StatsParser.instance.GetStatsExpressions());
            this.kind = definition.kind;

            foreach (KeyValuePair<String, float> entry in definition.stats)
            {
                stats.AddStat(entry.Key, entry.Value);
            }
            
            // The default skill is registered as interactive. If it cannot be found, the error is
            // only logged, but the skills lookup below will then throw KeyNotFoundException.
            Ability defaultSkillAbility = AbilitiesDefinitions.instance.abilities.GetValueOrDefault(definition.defaultSkill);
            if (defaultSkillAbility != null)
                AddSkill(definition.defaultSkill, defaultSkillAbility, true);
            else
                Debug.LogErrorFormat("Unit({0}): Could not load default skill {1}", DefinitionId, definition.defaultSkill);
            
            // A hero definition's skill list replaces the unit definition's list entirely. Listing
            // the default skill id again makes skills.Add throw.
            List<String> skillList = (definition.heroDefinition == null ? definition.skills : definition.heroDefinition.skills);
            if (skillList != null)
            {
                foreach (String skillKey in skillList)
                {
                    AddSkill(skillKey);
                }
            }
            else
            {
                Debug.LogErrorFormat("Problem while creating unit with id:{0} - Definition skills not defined", unitId);
            }

            // Action points are filled before HEALTH is seeded, so a unit starts its first turn
            // with a full ACTIONSAVAILABLE_MAX.
            ResetActionPoints();
            
            // Health starts at HEALTH_MAX_AVAILABLE and armor at ARMOR_MAX. Both values may
            // already come from the stat expressions added above.
            stats.AddStat(HEALTH, stats.GetStatValue(HEALTH_MAX_AVAILABLE));
            stats.SetStatValue(ARMOR, stats.GetStatValue(ARMOR_MAX));
            stats.AddStat(DAMAGE_REDUCTION, 0, new List<StatFilter>{new MinMaxFilter(0, 100)});
            stats.AddStat(TURNS_PLAYED, 0);
            stats.AddStat(ACTIONSTAKEN, 0);

            // Must come after the default skill was added above.
            defaultActivity = skills[definition.defaultSkill].activity;
            
            // Move and the two potion items are registered with this exact id spelling; UseSkill
            // and UseItem look them up by the same strings.
            AddSkill("Move", new MoveActivity());
            AddItem("HealthPotion", new DummyActivity());
            AddItem("ActionPotion", new DummyActivity());

            selectedActivity = null;
            
            // Adding shortcut to known necessary activities
            
            death = SimpleDataAccess.instance.GetActivityModel(SimpleDataAccess.ActivityModelClassPrefix + "Death");
            death.owner = this;
            
            knockbackActivity = new KnockbackActivity();
            knockbackActivity.owner = this;

            simpleAnimationActivity = new SimpleAnimationActivity();
            simpleAnimationActivity.owner = this;
            
            RegisterQueuedAbilityProcessor(new QueuedAttackTargetUnitProcessor());
            
            // Only definition states with a value above zero are enabled; zero or negative entries
            // are ignored.
            if (definition.states != null)
            {
                foreach (var entry in definition.states)
                {
                    if (entry.Value > 0)
                        states.Enable(entry.Key);
                }
            }

            moveController = new SimplePathMoveController(this);

            // Hero stats that are plain numbers replace the base values. Expression-valued hero
            // stats are skipped and the existing stat is kept.
            var heroDefinition = unitDefinition.heroDefinition;
            if (heroDefinition != null)
            {
                heroDefinition.stats.stats.Where(pair => !pair.Value.IsExpression)
                    .ForEach(pair => { stats.OverrideStatValue(pair.Key, pair.Value.GetBaseValue()); });

                states.Enable(STATE_HERO);
            }

            // Applied last, so the stat controls see the fully assembled table, hero overrides
            // included.
            StatHelper.ApplyStatControls(stats);
        }

        /// <summary>
        /// Called every frame by the entity loop. It advances the selected activity only while it
        /// executes, and drops the reference once it has finished.
        /// </summary>
        public override void Update()
        {
            if (selectedActivity != null && selectedActivity.isExecuting)
            {
                selectedActivity.Update();
                // selectedActivity is checked again because it may be null once the activity's own
                // Update has run.
                if (selectedActivity != null && !selectedActivity.isExecuting)
                    selectedActivity = null;
            }
        }
        
        /// <summary>
        /// Looks up a shared ability by id and registers it as interactive unless it carries the
        /// PASSIVE behavior flag. An unknown id is only logged.
        /// </summary>
        public void AddSkill(String skillName)
        {
            Ability skillAbility = AbilitiesDefinitions.instance.abilities.GetValueOrDefault(skillName);
            if (skillAbility != null)
                AddSkill(skillName, skillAbility, !skillAbility.AbilityBehavior.HasFlag(AbilityBehavior.PASSIVE) && !skillAbility.AbilityBehavior.HasFlag(AbilityBehavior.PASSIVE));
            else
                Debug.LogErrorFormat("Unit({0}): Could not load skill {1}", DefinitionId, skillName);
        }

        public bool HasSkill(String skillId)
        {
            return skills.ContainsKey(skillId);
        }
        
        /// <summary>
        /// Registers a raw activity with no ability instance and isInteractive false; a duplicate
        /// id throws from Dictionary.Add.
        /// </summary>
        public void AddSkill(String skillId, Activity activity)
        {
            activity.activityId = skillId;
            var pointer = new SkillActivityPointer(skillId, activity, null, false);
            skills.Add(skillId, pointer);
            activities.Add(activity);
            activity.owner = this;
        }
        
        /// <summary>
        /// Wraps the ability in a fresh AbilityInstance owned by this unit and drives it through an
        /// AbilityMeleeActivity. The pointer keeps both, so UnitAdded can reset the instance's
        /// cooldown and context later.
        /// </summary>
        public void AddSkill(String skillId, Ability ability, bool isInteractive)
        {
            var abilityInstance = new AbilityInstance(ability, this);
            var activity = new AbilityMeleeActivity(abilityInstance)
            {
                activityId = skillId
            };
            var pointer = new SkillActivityPointer(skillId, activity, abilityInstance, isInteractive);

            skills.Add(skillId, pointer);
            activities.Add(activity);
            activity.owner = this;
        }
        
        /// <summary>
        /// Replaces the selection without interrupting whatever was selected before; an unknown id
        /// throws KeyNotFoundException.
        /// </summary>
        public void UseSkill(String skillId, ActivityOptions options)
        {
            selectedActivity = skills[skillId].activity;
            selectedActivity.Execute(options);
        }

        /// <summary>
        /// Only the id "Death" changes the selection. Any other id re-executes whatever activity is
        /// already selected.
        /// </summary>
        public void UseActivity(String activityId, ActivityOptions options)
        {
            if (activityId == "Death")
                selectedActivity = death;
            
            selectedActivity.Execute(options);
        }

        public void UseActivity(Activity activity, ActivityOptions options)
        {
            selectedActivity = activity;
            selectedActivity.Execute(options);
        }

        /// <summary>
        /// Items share the activities list with skills but live in their own dictionary, so an item
        /// and a skill may use the same id.
        /// </summary>
        public void AddItem(String itemId, Activity item)
        {
            item.activityId = itemId;
            var pointer = new ItemActivityPointer(itemId, item);
            items.Add(itemId, pointer);
            activities.Add(item);
            item.owner = this;
        }
        
        public void UseItem(String itemId, ActivityOptions options)
        {
            selectedActivity = items[itemId].activity;
            selectedActivity.Execute(options);
        }

        /// <summary>
        /// Forwards animation or view events to the selected activity and clears it if the event
        /// finished it.
        /// </summary>
        public void HandleViewEvent(String stringParam)
        {
            if (selectedActivity != null)
            {
                selectedActivity.HandleViewEvent(stringParam);
                if (! selectedActivity.isExecuting) 
                    selectedActivity = null;
            }
        }

        /// <summary>
        /// Turns a cinematic prop into a normal fighting unit. Darkness is checked after the group
        /// is set, so a unit moved to BadSide picks up the darkness modifier and refilled health.
        /// STARTING_HEALTH is then taken from the resulting HEALTH.
        /// </summary>
        public void FromCinematicToUnit(UnitGroup unitGroup)
        {
            this.unitGroup = unitGroup;
            states.Disable(STATE_NON_TARGETABLE);
            states.Disable(STATE_NOT_IN_INITIATIVE_BAR);
            states.Disable(STATE_IS_CINEMATIC);
            isCinematic = false;
            CheckDarknessModifiers();
            stats.SetStatValue(Unit.STARTING_HEALTH, stats.GetStatValue(Unit.HEALTH));
        }

        /// <summary>
        /// Order matters: DEAD is enabled before the running activity is interrupted and Death
        /// starts, so death handlers already see the unit as dead. Modifiers are removed after the
        /// global death broadcast, so listeners still run during it.
        /// </summary>
        public void SetDeadState(Unit source, string instigator, bool removeBody = false, bool instaKill = false)
        {
            // Suppresses the corpse for body removal or insta-kill; unitView must exist in these
            // cases.
            if (removeBody || instaKill)
            {
                unitView.shouldLeaveCorpse = false;
            }
            CombatLog.instance.ReportUnitDeath(this, source, instigator);
            states.Enable(STATE_DEAD);
            InterruptActivity();
            UseActivity("Death", new DeathActivity.DeathActivityOptions()
            {
                instaKill = instaKill
            });
            
            // Re-evaluates this unit's cell in the obstacle grid now that it is dead
            // (IsBlockingTerrain becomes false).
            MonoSingleton<DynamicGridObstacle2D>.Instance.UpdateUnitObstacleStatus(this, true);
            
            AbilityContext deadUnitContext = new AbilityContext();
            deadUnitContext.SetObject(STATE_DEAD, this);
            deadUnitContext.SetObject("INSTIGATOR", source);
            Stage.instance.BroadcastEvent("OnUnitDiedGlobal", deadUnitContext,  STATE_DEAD, "INSTIGATOR");
            // Death removes passive modifiers too, but keeps those marked StayOnDeath.
            RemoveModifiersByDeath();
            Events.instance.Raise(new UnitDiedEvent(this));
        }

        /// <summary>
        /// Does nothing when the current activity is finished or not interruptible, and leaves the
        /// selection in place in that case.
        /// </summary>
        public void InterruptActivity()
        {
            if (selectedActivity != null && selectedActivity.isExecuting && selectedActivity.isInterruptible)
            {
                selectedActivity.Interrupt();
                selectedActivity = null;
            }
        }
        
        /// <summary>
        /// Sums damage by category, flooring each sum at zero, so negative entries can only cancel
        /// within their own category. ARMOR damage only strips armor. PHYSICAL damage is absorbed
        /// by the remaining armor first and the rest reaches health. MAGICAL and TRUE damage skip
        /// armor. Example: armor 5 with hits ARMOR 3, PHYSICAL 10, MAGICAL 4 leaves armor 0,
        /// brokenArmor 5, effectiveDamage 8+4=12.
        /// </summary>
        private void ProcessHitDamages(HitExecution hitExecution)
        {
            int brokenArmor = Mathf.Max(0, hitExecution.hitData.damages
                .Where(damage => damage.damageType == DamageType.DAMAGE_ARMOR)
                .Sum(damage => damage.damage));
            
            int damageToHealth = Mathf.Max(0, hitExecution.hitData.damages
                .Where(damage => damage.damageType == DamageType.DAMAGE_PHYSICAL)
                .Sum(damage => damage.damage));
            
            int damageToHealthAfterArmor = Mathf.Max(0, hitExecution.hitData.damages
                .Where(damage => damage.damageType == DamageType.DAMAGE_MAGICAL || damage.damageType == DamageType.DAMAGE_TRUE)
                .Sum(damage => damage.damage));

            // DAMAGE_REDUCTION is not read on this path, unlike DoDamage.
            int currentHealth = Mathf.RoundToInt(stats.GetStatValue(HEALTH));
            int effectiveArmor = 0;
            int effectiveDamage;
            // Pure armor damage can strip at most the armor the unit has; the remainder is lost
            // and never reaches health.
            if (brokenArmor > 0)
            {
                int armorLeft = Mathf.RoundToInt(stats.GetStatValue(ARMOR));
                if (armorLeft >= brokenArmor)
                {
                    effectiveArmor += brokenArmor;
                    armorLeft -= effectiveArmor;
                }
                else
                {
                    effectiveArmor += armorLeft;
                    armorLeft = 0;
                }
                
                stats.SetStatValue(ARMOR, armorLeft);
            }
            // Armor is read again here, so physical damage only meets what the armor-breaking step
            // left.
            if (damageToHealth > 0)
            {
                int armorLeft = Mathf.RoundToInt(stats.GetStatValue(ARMOR));
                if (armorLeft >= damageToHealth)
                {
                    effectiveArmor += damageToHealth;
                    armorLeft -= damageToHealth;
                    damageToHealth = 0;
                }
                else
                {
                    effectiveArmor += armorLeft;
                    damageToHealth -= armorLeft;
                    armorLeft = 0;
                }
                
                stats.SetStatValue(ARMOR, armorLeft);
            }

            // Health loss is the physical remainder after armor plus all magical and true damage.
            effectiveDamage = damageToHealth + damageToHealthAfterArmor;
            
            // brokenArmor on the hit data holds the total armor removed by both armor and physical
            // damage, not just the ARMOR category.
            hitExecution.hitData.brokenArmor = effectiveArmor;
            hitExecution.hitData.effectiveDamage = effectiveDamage;
            
            
            // Health is clamped at zero, so overkill is not stored; hitData.effectiveDamage still
            // holds the full amount.
            currentHealth -= effectiveDamage;
            if (currentHealth <= 0)
                currentHealth = 0;
            stats.SetStatValue(HEALTH, currentHealth);
        }

        /// <summary>
        /// Runs after ProcessHitDamages. Death is decided from HEALTH, and separate post-damage
        /// events are raised for armor (kind 1) and health (kind 0).
        /// </summary>
        private void ProcessHitDamageResult(HitExecution hitExecution)
        {
            bool dead = stats.GetStatValue(HEALTH) <= 0.0f;
            if (dead)
                SetDeadState(hitExecution.hitData.source, "Hit", false, false);
            Events.instance.Raise(new UnitStatsChangedEvent(this));
            if (hitExecution.hitData.brokenArmor > 0)
                Events.instance.Raise(new UnitAttackPostDamage(hitExecution.hitData.source, this, hitExecution.hitData.brokenArmor, 1, false, false));
            if (hitExecution.hitData.effectiveDamage > 0)
                Events.instance.Raise(new UnitAttackPostDamage(hitExecution.hitData.source, this, hitExecution.hitData.effectiveDamage, 0, false, true));
            // The armor sound plays only when armor broke and health was untouched. The damage
            // sound is skipped if the hit killed the unit.
            if (hitExecution.hitData.brokenArmor > 0 && hitExecution.hitData.effectiveDamage == 0)
                PlaySound("receiveArmorDamage");
            else if (hitExecution.hitData.effectiveDamage > 0 && !dead)
            {
                PlaySound("receiveDamage");
            }
        }

        /// <summary>
        /// Resolves one hit against this unit as a fixed chain of Stage events around damage
        /// processing. Dead, non-targetable and disabled units ignore the hit before any hook runs.
        /// A missed hit (hitData.hit false) skips damage but still runs ExecuteAlways and the
        /// end/post events.
        /// </summary>
        public void DoHit(HitExecution hitExecution)
        {
            if (states.IsOn(STATE_DEAD))
                return;
            if (states.IsOn(STATE_NON_TARGETABLE))
                return;
            if (states.IsOn(STATE_DISABLED))
                return;

            if (hitExecution.hitData.source != null)
            {
                // The comparison parses as ((source left of us) == isFlipped) == false. Example: a
                // source to the left of a unit facing right (not flipped) gives true == false,
                // then false == false, so the hit is tagged as coming from behind.
                if (hitExecution.hitData.source.position.x < position.x == isFlipped == false)
                {
                    // take damage from back
                    hitExecution.hitData.tags.Add("SOURCE_IS_BACK");
                }
            }

            // ExecuteInit runs before any event, so handlers see the initialized hit data.
            hitExecution.ExecuteInit();
            
            AbilityContext context = new AbilityContext();
            context.SetObject("ATTACKER", hitExecution.hitData.source);
            context.SetObject("ATTACKED", this);
            context.SetObject("HITEXECUTION", hitExecution);
            context.SetObject("HIT", hitExecution.hitData);
            
            // Global broadcasts get their own cloned context, separate from the one passed to this
            // unit's local handlers.
            AbilityContext preHitGlobalContext = context.Clone();
            Stage.instance.BroadcastEvent("OnPreHitGlobal", preHitGlobalContext, "ATTACKER", "ATTACKED");
            Stage.instance.OnEvent("OnPreHit", this, context);
            
            AbilityContext hitStartContext = new AbilityContext();
            hitStartContext.SetObject("ATTACKER", hitExecution.hitData.source);
            hitStartContext.SetObject("ATTACKED", this);
            hitStartContext.SetObject("HITEXECUTION", hitExecution);
            hitStartContext.SetObject("HIT", hitExecution.hitData);
            hitStartContext.SetFloat("HITCONNECTED", Util.BoolToFloat(hitExecution.hitData.hit));
            Stage.instance.OnEvent("OnHitStart", this, hitStartContext);

            // Pre-damage handlers run before ProcessHitDamages, so they can still change the
            // damages list that will be summed.
            if (hitExecution.hitData.hit)
            {
                AbilityContext hitPreDamageContext = new AbilityContext();
                hitPreDamageContext.SetObject("ATTACKER", hitExecution.hitData.source);
                hitPreDamageContext.SetObject("ATTACKED", this);
                hitPreDamageContext.SetObject("HITEXECUTION", hitExecution);
                hitPreDamageContext.SetObject("HIT", hitExecution.hitData);
                hitPreDamageContext.SetFloat("HITCONNECTED", Util.BoolToFloat(hitExecution.hitData.hit));

                AbilityContext hitPreDamageGlobalContext = hitPreDamageContext.Clone();
                
                Stage.instance.OnEvent("OnHitPreProcessDamages", this, hitPreDamageContext);
                Stage.instance.BroadcastEvent("OnHitPreProcessDamagesGlobal", hitPreDamageGlobalContext, "ATTACKER", "ATTACKED", "HITCONNECTED");
                
                // Damage is applied between the pre-damage and pre-result events, and death is
                // only decided in ProcessHitDamageResult after OnHitPreResult handlers have run.
                ProcessHitDamages(hitExecution);
                
                AbilityContext hitPreResultContext = new AbilityContext();
                hitPreResultContext.SetObject("ATTACKER", hitExecution.hitData.source);
                hitPreResultContext.SetObject("ATTACKED", this);
                hitPreResultContext.SetObject("HITEXECUTION", hitExecution);
                hitPreResultContext.SetObject("HIT", hitExecution.hitData);
                hitPreResultContext.SetFloat("HITCONNECTED", Util.BoolToFloat(hitExecution.hitData.hit));
                
                Stage.instance.OnEvent("OnHitPreResult", this, hitPreResultContext);
                
                ProcessHitDamageResult(hitExecution);
                
                // Post-connect effects run only on a connected hit; the legendary popup also needs
                // a view.
                hitExecution.ExecuteAfterConnect();
                if (hitExecution.hitData.legendary && unitView != null)
                {
                    MonoSingleton<PopupManager>.Instance.RaiseEpicPopup(this);
                }
            }
            // Runs for connected and missed hits alike.
            hitExecution.ExecuteAlways();
            
            // A unit hit outside its own turn turns to face the active unit, unless NO_FLIP_ON_HIT
            // is on.
            if (Stage.instance.initiative.ActiveUnit != this)
            {
                if(!states.IsOn(STATE_NO_FLIP_ON_HIT))
                    LookAt(Stage.instance.initiative.ActiveUnit.position);
            }

            AbilityContext hitEndContext = new AbilityContext();
            hitEndContext.SetObject("ATTACKER", hitExecution.hitData.source);
            hitEndContext.SetObject("ATTACKED", this);
            hitEndContext.SetObject("HITEXECUTION", hitExecution);
            hitEndContext.SetObject("HIT", hitExecution.hitData);
            hitEndContext.SetFloat("HITCONNECTED", Util.BoolToFloat(hitExecution.hitData.hit));
            Stage.instance.OnEvent("OnHitEnd", this, hitEndContext);

            AbilityContext postHitContext = new AbilityContext();
            postHitContext.SetObject("ATTACKER", hitExecution.hitData.source);
            postHitContext.SetObject("ATTACKED", this);
            postHitContext.SetObject("HITEXECUTION", hitExecution);
            postHitContext.SetObject("HIT", hitExecution.hitData);
            postHitContext.SetFloat("HITCONNECTED", Util.BoolToFloat(hitExecution.hitData.hit));
            
                
            AbilityContext postHitGlobalContext = postHitContext.Clone();
            Stage.instance.OnEvent("OnPostHit", this, postHitContext);
            Stage.instance.BroadcastEvent("OnPostHitGlobal", postHitGlobalContext, "ATTACKER", "ATTACKED", "HITCONNECTED");
        }

        /// <summary>
        /// Direct damage outside the hit pipeline. DAMAGE_REDUCTION is applied first and the result
        /// rounded, and only PHYSICAL damage is absorbed by armor. Example: 20 damage with
        /// reduction 25 gives 15; against armor 6 physical damage breaks 6 armor and removes 9
        /// health.
        /// </summary>
        public void DoDamage(Entity source, DamageType damageType, float damage, string instigator)
        {
            if (states.IsOn(STATE_DEAD))
                return;

            float currentHealth = stats.GetStatValue(HEALTH);
            float hp = currentHealth;
            float damageReduction = stats.GetStatValue(DAMAGE_REDUCTION);
            // Reduction is a percentage; the constructor's MinMaxFilter keeps the stat within
            // 0..100.
            float damageToHealth = damage * (1 - damageReduction/100.0f);
            damageToHealth = Mathf.Round(damageToHealth);
            float brokenArmor = 0.0f;

            // Armor is rounded before comparing, matching the rounded damage value.
            if (damageType == DamageType.DAMAGE_PHYSICAL)
            {
                float armor = Mathf.Round(stats.GetStatValue(ARMOR));
                if (armor >= damageToHealth)
                {
                    brokenArmor = damageToHealth;
                    armor -= brokenArmor;
                    damageToHealth = 0;
                }
                else
                {
                    brokenArmor = armor;
                    damageToHealth -= armor;
                    armor = 0;
                }
                stats.SetStatValue(ARMOR, armor);
            }

            // Health is floored at zero, and death is triggered from hp after the damage events.
            hp -= damageToHealth;
            
            if (hp <= 0)
                hp = 0;
            
            stats.SetStatValue(HEALTH, hp);

            // The source is cast to Unit here and in the death and post-damage calls, so a
            // non-Unit source throws InvalidCastException.
            CombatLog.instance.ReportDamage((Unit)source, this, damage, damageType, currentHealth, hp, brokenArmor, instigator);
            
            // ATTACKDAMAGE carries the health loss after reduction and armor, and originalDamage
            // the raw input.
            AbilityContext damagedContext = new AbilityContext();
            damagedContext.SetObject("ATTACKER", source);
            damagedContext.SetObject("ATTACKED", this);
            damagedContext.SetFloat(ATTACKDAMAGE, damageToHealth);
            damagedContext.SetFloat("originalDamage", damage);
            damagedContext.SetFloat("brokenArmor", brokenArmor);
            
            // The global broadcast gets a clone made before local handlers run on the original.
            AbilityContext globalDamagedContext = damagedContext.Clone();
            Stage.instance.OnEvent("OnDamaged", this, damagedContext);
            Stage.instance.BroadcastEvent("OnUnitDamaged", globalDamagedContext, null); 
            if ( hp <= 0)
            {
                SetDeadState((Unit)source, instigator);
            }
            Events.instance.Raise(new UnitStatsChangedEvent(this));

            if (brokenArmor > 0)
                Events.instance.Raise(new UnitAttackPostDamage((Unit)source, this, brokenArmor, 1, false, false));
            // The health post-damage event is raised even when no health was lost; its last
            // argument tells whether any was.
            Events.instance.Raise(new UnitAttackPostDamage((Unit)source, this, damageToHealth, 0, false, damageToHealth > 0));
        }
        
        /// <summary>
        /// Removes health directly, bypassing armor, reduction and damage events; dead units are
        /// left untouched.
        /// </summary>
        public void RemoveHealth(Entity source, int healthToRemove, String instigator)
        {
            if (states.IsOn(STATE_DEAD))
                return;
            
            // Health is rounded before subtracting and floored at zero; zero triggers death.
            int currentHealth = Mathf.RoundToInt(stats.GetStatValue(HEALTH)) - healthToRemove;
            if (currentHealth <= 0)
                currentHealth = 0;
            stats.SetStatValue(HEALTH, currentHealth);
            
            if (! (currentHealth > 0))
            {
                SetDeadState((Unit) source, instigator);
            }
            Events.instance.Raise(new UnitStatsChangedEvent(this));
        }

        /// <summary>
        /// Adds HEALING_AUGMENTATION (0 when missing) to the amount, rounds it, floors it at zero
        /// and caps the result at HEALTH_MAX_AVAILABLE. Example: health 40, max 50, heal 15,
        /// augmentation 2 gives 17 to apply, health 50, healedActually 10.
        /// </summary>
        public void Heal(float healAmount)
        {
            float currentHealth = stats.GetStatValue(HEALTH);
            var originalHealth = currentHealth;
            float maximum = stats.GetStatValue(HEALTH_MAX_AVAILABLE);
            
            healAmount = Mathf.RoundToInt(stats.GetStatValue(HEALING_AUGMENTATION, 0.0f) + healAmount);
            healAmount = Mathf.Max(0, healAmount);
            
            currentHealth = currentHealth + healAmount;
            currentHealth = Mathf.Min(currentHealth,  maximum);
            stats.SetStatValue(HEALTH, currentHealth);

            // The events report what was actually gained after the cap, truncated to int, while
            // HEAL_AMOUNT keeps the requested amount.
            int healedActually = (int)(currentHealth - originalHealth);
            
            Events.instance.Raise(new UnitHealedEvent(null,this, healedActually));
            Events.instance.Raise(new UnitStatsChangedEvent(this));

            // This broadcast has no local OnEvent counterpart, unlike the damage paths.
            AbilityContext healedContext = new AbilityContext();
            healedContext.SetFloat("HEALED_ACTUALLY", healedActually);
            healedContext.SetFloat("HEAL_AMOUNT", healAmount);
            healedContext.SetObject("UNIT_HEALED", this);
            Stage.instance.BroadcastEvent("OnUnitHealedGlobal", healedContext, "UNIT_HEALED", "HEALED_ACTUALLY", "HEAL_AMOUNT"); 
        }

        /// <summary>
        /// Adds armor clamped between 0 and ARMOR_MAX and reports only the gain actually applied.
        /// Example: armor 4, max 6, give 5 gives armor 6 and a gain of 2.
        /// </summary>
        public void GiveArmor(float armorAmount)
        {
            float oldArmor = stats.GetStatValue(ARMOR);
            float maxArmor = stats.GetStatValue(ARMOR_MAX);

            // The gain is the value IncreseStatValue returns minus the old armor, truncated to
            // int.
            int newArmorAmount = (int)(stats.IncreseStatValue(ARMOR, armorAmount, 0, maxArmor) - oldArmor);
                
            // Returns with no events when the unit is already at max armor or the amount rounds
            // away.
            if (Mathf.Approximately(newArmorAmount, 0))
                return;

            Events.instance.Raise(new UnitAttackPostDamage(this, this, newArmorAmount, 1, false, false));
            Events.instance.Raise(new UnitStatsChangedEvent(this));
        }

        /// <summary>
        /// Adds a modifier instance unless the unit has any of the modifier's incompatible states,
        /// in which case nothing is logged or added. Modifiers listed for auto-removal, by tag or
        /// by id, are removed first, so a modifier can replace earlier ones.
        /// </summary>
        public void AddModifier(ModifierInstance modifierInstance, Unit source, int duration, String instigator)
        {
            // An incompatible-state rejection shows the configured icon through unitView, so the
            // view must exist whenever an icon is configured.
            if (modifierInstance.Modifier.incompatibleStates.Any(state => states.IsOn(state)))
            {
                if (modifierInstance.Modifier.incompatibleIcon != null)
                {
                    var icon = DataHelper.LoadSkillIcon(modifierInstance.Modifier.incompatibleIcon);
                    unitView.RaiseIconMessage(icon);
                }
                
                // it has incompatible state, return
                return;
            }
                
            // Auto-remove by id takes only the first matching instance per listed id, while
            // auto-remove by tag takes every match.
            foreach (var removeTag in modifierInstance.Modifier.autoRemoveTags)
            {
                RemoveModifierByTag(removeTag);
            }
            foreach (var removeModifierid in modifierInstance.Modifier.autoRemoveModifierIds)
            {
                RemoveModifier(removeModifierid);
            }
            
            // The instance is appended before ModifierAdded runs, so it is already in the list
            // during its own setup.
            CombatLog.instance.ReportModifierAdded(this, modifierInstance.ModifierId, instigator);
            ModifiersVersion++;
            modifiers.Add(modifierInstance);
            modifierInstance.ModifierAdded(source, this, duration);
        }

        /// <summary>
        /// Removes one instance with the given id: the first match by default, the last match when
        /// last is true. A missing id is ignored.
        /// </summary>
        public void RemoveModifier(String modifierId, bool last = false)
        {
            var index = -1;
            for (var i = 0; i < modifiers.Count; i++)
            {
                if (modifiers[i].ModifierId == modifierId)
                {
                    index = i;
                    if (!last)
                        break;
                }
            }
            if (index < 0)
                return;
            ModifierInstance modifierInstance = modifiers[index];
            RemoveModifier(modifierInstance);
        }

        /// <summary>
        /// Collects matches first and removes them afterwards, because RemoveModifier changes the
        /// list that is being scanned.
        /// </summary>
        public void RemoveAllModifierWithId(string modifierId)
        {
            
            List<ModifierInstance> modifiersToRemove = null;

            foreach (var modifier in modifiers)
            {
                if (modifier.ModifierId == modifierId)
                {
                    if (modifiersToRemove == null)
                        modifiersToRemove = new List<ModifierInstance>();
                    modifiersToRemove.Add(modifier);
                }
            }

            if (modifiersToRemove != null)
            {
                foreach (var modifier in modifiersToRemove)
                    RemoveModifier(modifier);
            }
        }
        
        /// <summary>
        /// Same two-pass removal as RemoveAllModifierWithId, matching on tags instead of id.
        /// </summary>
        public void RemoveModifierByTag(String tag)
        {
            
            List<ModifierInstance> modifiersToRemove = null;

            foreach (var modifier in modifiers)
            {
                if (modifier.Tags.Contains(tag))
                {
                    if (modifiersToRemove == null)
                        modifiersToRemove = new List<ModifierInstance>();
                    modifiersToRemove.Add(modifier);
                }
            }

            if (modifiersToRemove != null)
            {
                foreach (var modifier in modifiersToRemove)
                    RemoveModifier(modifier);
            }
        }
        /// <summary>
        /// Ignores instances not in the list, so removing twice does not run ModifierRemoved twice.
        /// </summary>
        public void RemoveModifier(ModifierInstance modifierInstance)
        {
            if (!modifiers.Contains(modifierInstance))
                return;
            
            CombatLog.instance.ReportModifierRemoved(this, modifierInstance.ModifierId);
            modifierInstance.ModifierRemoved();
            modifiers.Remove(modifierInstance);
            ModifiersVersion++;
        }

        /// <summary>
        /// Iterates over a snapshot, so modifiers added or removed by a handler do not disturb this
        /// dispatch. A modifier removed mid-dispatch still receives the current event.
        /// </summary>
        private void SendEventToModifiers(String eventId, AbilityContext context)
        {
            if (AbilityActionDebugHelper.printBreadcrumbsOnExecute)
            {
                Debug.LogFormat("ABILITY-EVENT: {0} - {1}", ToString(), eventId);
            }
            var modLocal = new List<ModifierInstance>(modifiers);
            for (var i = 0; i < modLocal.Count; i++)
            {
                modLocal[i].OnEvent(eventId, context);
            }
        }

        // Cleans up on death
        public void RemoveModifiersByDeath()
        {
            // Keeps StayOnDeath modifiers and removes everything else, passives included.
            RemoveAllModifiers(true, false);
        }
        
        // Cleans up on combat over
        public void RemoveAllModifiers()
        {
            // Removes every modifier regardless of flags.
            RemoveAllModifiers(true, true);
        }
        
        // Cleans up on turn end
        public void RemoveActiveModifiers()
        {
            // Keeps both passive and StayOnDeath modifiers.
            RemoveAllModifiers(false, false);
        }

        /// <summary>
        /// This works on a copy because ModifierRemoved runs while modifiers is being changed. This
        /// path bumps ModifiersVersion for each removal.
        /// </summary>
        private void RemoveAllModifiers(bool includePassive, bool includeStayOnDeath)
        {
            if (modifiers.Count == 0) return;
            var toRemove = new List<ModifierInstance>(modifiers);
            foreach (var modifierInstance in toRemove)
            {
                // Passive is checked first, so a modifier is kept if either of its flags is set
                // and the matching include flag is false.
                if (modifierInstance.IsPassive && !includePassive)
                    continue;
                if (modifierInstance.StayOnDeath && !includeStayOnDeath)
                    continue;
                CombatLog.instance.ReportModifierRemoved(this, modifierInstance.ModifierId);
                modifierInstance.ModifierRemoved();
                modifiers.Remove(modifierInstance);
                ModifiersVersion++;
            }
        }

        /// <summary>
        /// Matches by exact id; HasModifierWithTag below matches against each modifier's tag
        /// collection.
        /// </summary>
        public bool HasModifier(String modifierName)
        {
            foreach (var modifierInstance in modifiers)
            {
                if (modifierInstance.ModifierId == modifierName)
                    return true;
            }
            return false;
        }
        
        public bool HasModifierWithTag(String modifierTag)
        {
            foreach (var modifierInstance in modifiers)
            {
                if (modifierInstance.Tags.Contains(modifierTag))
                    return true;
            }
            return false;
        }


        // Global Calls
        
        public void OnEvent(String eventId, AbilityContext context)
        {
            // Events raised by the Stage for this unit reach its modifiers through this method.
            SendEventToModifiers(eventId, context);
        }

        /// <summary>
        /// A target within 0.01 on x leaves the facing unchanged, so targets almost straight above
        /// or below do not flip the unit.
        /// </summary>
        public void LookAt(Vector2 position)
        {
            if (Mathf.Abs(this.position.x - position.x) > 0.01)
                isFlipped = this.position.x > position.x;
        }

        /// <summary>
        /// Uses the code name rather than the localized name.
        /// </summary>
        public override string ToString()
        {
            return String.Format("[Unit: Name={0}, kind={1}]", CodeName, kind);
        }

        /// <summary>
        /// Modifiers get OnTurnFinished before the remaining action points and walk speed are
        /// zeroed, so they still see what was left.
        /// </summary>
        public void TurnEnded()
        {
            AbilityContext context = new AbilityContext();
            OnEvent("OnTurnFinished", context);
            
            // A good-side, living unit that ended a manual-end turn with actions left gets the
            // flag cleared. It then receives an end-turn skill check, but only if a modifier
            // listens for it.
            if (states.IsOn(STATE_MANUAL_END_TURN) && unitGroup == UnitGroup.GoodSide && !states.IsOn(STATE_DEAD) && stats.GetStatValue(Unit.ACTIONSAVAILABLE) > 0)
            {
                states.Disable(STATE_MANUAL_END_TURN);
                if(ListensToEvent("OnEndTurnSkillCheck"))
                    OnEvent("OnEndTurnSkillCheck", new AbilityContext());
            }
            
            // Zeroed unconditionally, so leftover movement and actions never carry over to the
            // next turn.
            stats.SetStatValue(WALK_SPEED_AVAILABLE, 0);
            stats.SetStatValue(Unit.ACTIONSAVAILABLE, 0);
        }

        /// <summary>
        /// Disabled units (dead, stunned, outside the initiative bar, or cinematic) get zero action
        /// points; others are refilled. Walk speed is restored in both cases.
        /// </summary>
        public void TurnStarted()
        {
            if (IsDisabled())
            {
                DepleteActionPoints();
            }
            else
            {
                ResetActionPoints();
            }
            // The turn count rises even for disabled units.
            IncreaseTurnCount();
            
            stats.SetStatValue(WALK_SPEED_AVAILABLE, stats.GetStatValue(WALK_SPEED));
            stats.SetStatValue(WALK_SPEED_USED, 0);
            
            // Armor regenerates only for living units and is capped by GiveArmor at ARMOR_MAX.
            if (!states.IsOn(STATE_DEAD))
            {
                var armorRegenPerTurn = stats.GetStatValue(ARMOR_REGEN_PER_TURN);
                GiveArmor(armorRegenPerTurn);
            }

            //TURN_STARTED
            foreach (var pair in skills)
            {
                // Each skill pointer gets its turn-start update before modifiers receive
                // OnTurnStarted.
                pair.Value.TurnStarted();
            }
            OnEvent("OnTurnStarted", new AbilityContext());
        }

        /// <summary>
        /// Note that STUNNED counts here but not in KnockBack's checks.
        /// </summary>
        public bool IsDisabled()
        {
            return states.IsOn(STATE_DEAD) || states.IsOn(STATE_STUNNED) || states.IsOn(STATE_NOT_IN_INITIATIVE_BAR) || isCinematic;
        }

        /// <summary>
        /// Refills available actions to the max and clears the count taken this turn.
        /// </summary>
        public void ResetActionPoints()
        {
            stats.SetStatValue(Unit.ACTIONSAVAILABLE, stats.GetStatValue(Unit.ACTIONSAVAILABLE_MAX));
            stats.SetStatValue(Unit.ACTIONSTAKEN, 0);
        }
        
        public void DepleteActionPoints()
        {
            stats.SetStatValue(Unit.ACTIONSAVAILABLE, 0);
        }

        public void IncreaseTurnCount()
        {
            stats.IncreseStatValue(TURNS_PLAYED, 1);
        }

        /// <summary>
        /// Returns the first attach point with the given tag, or the origin if there is none, with
        /// x mirrored when the unit is flipped. attachPointProvider must be set.
        /// </summary>
        public Vector2 GetAttachPoint(String attachPoint)
        {
            var attachPoints = new List<Vector2>();
            attachPointProvider.GetAttachPoints(attachPoint, attachPoints);
            
            var res = new Vector2(0,0);
            if (attachPoints.Count > 0)
            {
                res = attachPoints[0];
            }
            
            if (isFlipped)
            {
                res.x = -res.x;
            }
            return res;
        }

        /// <summary>
        /// Resets every skill pointer, raw activities included.
        /// </summary>
        public void ResetCooldowns()
        {
            foreach(var pair in skills)
                pair.Value.ResetCooldown();
        }

        /// <summary>
        /// Refills health to HEALTH_MAX_AVAILABLE through AddStat, as the constructor does.
        /// </summary>
        public void RestartHealth()
        {
            stats.AddStat(Unit.HEALTH, stats.GetStatValue(Unit.HEALTH_MAX_AVAILABLE));
        }
        
        /// <summary>
        /// Queues the chosen definition in the current character.
        /// When HandleQueuedAbilityDefinition is called,
        /// any QueuedAbilityProcessor respective to the QueuedAbilityDefinition type will be
        /// executed on the current unit;
        /// </summary>
        public void QueueAbilityDefinition(QueuedAbilityDefinition definition)
        {
            // Definitions are handled later, in the order they were queued.
            queuedAbilityDefinitions.Add(definition);
        }

        /// <summary>
        /// Takes the oldest queued definition and runs the processor registered for its exact type.
        /// Returns false only when the queue was empty, so callers can loop until false. A
        /// definition with no processor is logged and dropped, yet still counts as handled.
        /// </summary>
        public bool HandleQueuedAbilityDefinition()
        {
            if (queuedAbilityDefinitions.Count == 0)
                return false;
            var definitionEntry = queuedAbilityDefinitions[0];
            queuedAbilityDefinitions.RemoveAt(0);
            var definitionEntryType = definitionEntry.GetType();
            QueuedAbilityProcessor queuedAbilityProcessor;
            if (queuedAbilityProcessors.TryGetValue(definitionEntryType, out queuedAbilityProcessor))
            {
                queuedAbilityProcessor.Process(this, definitionEntry);
            }
            else
            {
                Debug.LogErrorFormat("QueuedAbility: Could not find processor for {0}", definitionEntryType);
            }
            return true;
        }
        
        /// <summary>
        /// Knocks the unit one hex directly away from center. It does nothing if the unit is dead,
        /// rooted, immune, busy with a non-disabled activity, or standing on the center cell
        /// itself.
        /// </summary>
        public void KnockBack(HexGridItem<GameHexGridItemData> center, int strength, String animation)
        {
            if (states.IsOn(STATE_DEAD) || states.IsOn(STATE_ROOTED))
                return;
            
            if (states.IsOn(STATE_CANT_BE_KNOCKED_BACK))
                return;
            
            if (IsStuffHappening)
                return;
            
            if(center == HexGridItem)
                return;
            
            // Dividing the offset by the hex distance scales it to a single step, so a unit two
            // hexes away still moves one hex.
            var moveVector = (HexGridItem.data.position - center.data.position)*1.0f/HexCoord.Distance(HexGridItem.coord, center.coord);
            var knockbackCoord = HexGridItem.data.position + moveVector; // simple test

            // Rounds the target point to a board cell; it must map to an existing cell.
            var knockbackItem = Stage.instance.board.PointToHexItem((Point)knockbackCoord);
            
            // Picks the neighbour direction whose offset lands on that cell. If none matches,
            // direction stays 0.
            int direction = 0;
            for (var i = 0; i < 6; i++)
            {
                if (HexCoord.Add(HexGridItem.coord, HexCoord.Direction(i)) == knockbackItem.coord)
                {
                    direction = i;
                }
            }
            
            var knockbackParams = new KnockbackActivityOptions(direction, strength, animation);
            UseActivity(knockbackActivity, knockbackParams);
        }

        /// <summary>
        /// Plays a one-off animation through the reused simple animation activity, replacing the
        /// current selection without interrupting it.
        /// </summary>
        public void PlaySimpleAnimationActivity(string animation, Action<Unit, string> eventHandler = null, bool interruptible = false)
        {
            SimpleAnimationActivityOptions simpleAnimationActivityOptions = new SimpleAnimationActivityOptions();
            simpleAnimationActivityOptions.animation = animation;
            simpleAnimationActivityOptions.eventHandler = eventHandler;
            simpleAnimationActivityOptions.interruptible = interruptible;
            
            UseActivity(simpleAnimationActivity, simpleAnimationActivityOptions);

        }

        /// <summary>
        /// True if any current modifier listens for the event key; TurnEnded uses it to skip events
        /// nobody handles.
        /// </summary>
        public bool ListensToEvent(String eventKey)
        {
            foreach (var modifier in modifiers)
            {
                if (modifier.ListensToEvent(eventKey))
                    return true;
            }

            return false;
        }
        
        /// <summary>
        /// Called when the death animation completes; unitView must still exist.
        /// </summary>
        public void DeathFinished()
        {
            MonoSingleton<StageControllerComponent>.Instance.RemoveUnitFromHud(unitView);
            unitView.SetDead();
        }

        public string UnitIdentifier => this.DefinitionId + "[" + this.unitId + "]";

        /// <summary>
        /// Dead units and NO_COLLISION units do not block movement.
        /// </summary>
        public bool IsBlockingTerrain => !states.IsOn(STATE_DEAD) && !states.IsOn(STATE_NO_COLLISION);

        /// <summary>
        /// Runs when the unit joins a fight. For every ability-backed skill it resets context and
        /// cooldown and adds the skill's passive modifiers. It then adds hero map modifiers,
        /// upgrade modifiers and darkness, and finally records starting health and refills armor.
        /// </summary>
        public void UnitAdded()
        {
            CombatLog.instance.ReportUnitSpawned(this, null);
            foreach (var entry in skills)
            {
                var skillInstance = entry.Value.abilityInstance;
                if (skillInstance != null)
                {
                    skillInstance.ResetContext();
                    skillInstance.ResetCooldown();
                    foreach (var mod in skillInstance.Modifiers)
                    {
                        // Passive modifiers get duration 0 and the ability id as instigator.
                        if (mod.isPassive)
                        {
                            var modInstance = new ModifierInstance(mod, skillInstance.ExecutionContext);
                            AddModifier(modInstance, this, 0, skillInstance.AbilityId);
                        }
                    }
                }
            }

            if (unitDefinition.heroDefinition != null)
            {
                // Each hero modifier archetype is matched to the first ability modifier whose
                // mapMapping equals it; unmatched archetypes are skipped.
                foreach (var mapModifierId in unitDefinition.heroDefinition.modifiers.Select(data => data.modifierArchetype))
                {
                    var mapModifier = AbilitiesDefinitions.instance.ability_modifiers.Values.FirstOrDefault(
                        modifier => modifier.mapMapping == mapModifierId);

                    if (mapModifier != null)
                    {
                        var modifierInstance = new ModifierInstance(mapModifier, new AbilityContext());
                        AddModifier(modifierInstance, this, 0, "fromMap");
                    }
                }
            }

            // Darkness runs after the other modifiers, so its health refill uses the max after all
            // of them.
            AddUpgradesModifiers();
            CheckDarknessModifiers();

            // default status to be restored after every combat session
            stats.SetStatValue(STARTING_HEALTH, stats.GetStatValue(HEALTH));
            // Armor is refilled to ARMOR_MAX once all modifiers are in place.
            stats.SetStatValue(ARMOR, stats.GetStatValue(ARMOR_MAX));
        }

        /// <summary>
        /// Without an argument the current player's upgrade manager is used. Each upgrade's
        /// modifier ids are looked up and instanced, and unknown ids are skipped.
        /// </summary>
        public void AddUpgradesModifiers(IUpgradeManagerRead upgradeManager = null)
        {
            var upgradeManagerRead = upgradeManager ?? MetagameManager.instance.Player.UpgradeManager;
            var upgradesAffectingUnit =
                upgradeManagerRead.UpgradesAffecting(unitDefinition);
            
            if (upgradesAffectingUnit == null)
                return;
            foreach (var upgradeDefinition in upgradesAffectingUnit)
            {
                foreach (var modifierId in upgradeDefinition.modifiers)
                {
                    var ability_modifier = AbilitiesDefinitions.instance.ability_modifiers.GetValueOrDefault(modifierId);
                    if (ability_modifier != null)
                    {
                        var modifierInstance = new ModifierInstance(ability_modifier, new AbilityContext());
                        AddModifier(modifierInstance, this, 0, "fromUpgrade");
                    }
                }
            }
        }

        private void CheckDarknessModifiers()
        {
            // Only BadSide units are affected. The modifier id is built from the map's darkness
            // level. Health and armor are refilled to their max even when no modifier with that id
            // exists.
            if (unitGroup == UnitGroup.BadSide)
            {
                var darknessMapModifierId = String.Format("darkness_{0}_from_map_modifier", MetagameManager.instance.MapManager.DarknessLevel);
                var darknessMapModifier = AbilitiesDefinitions.instance.ability_modifiers.GetValueOrDefault(darknessMapModifierId);
                if (darknessMapModifier != null)
                {
                    var modifierInstance = new ModifierInstance(darknessMapModifier, new AbilityContext());
                    AddModifier(modifierInstance, this, 0, "byDarkness");
                }

                stats.AddStat(HEALTH, stats.GetStatValue(Unit.HEALTH_MAX_AVAILABLE));
                stats.SetStatValue(ARMOR, stats.GetStatValue(ARMOR_MAX));
            }
        }


        /// <summary>
        /// INITIATIVE is a random roll from 0 up to the random size, default 10, plus both
        /// modifiers. Example: modifier 2, circumstance -1 and a roll of 6.3 give 7.3.
        /// </summary>
        public void CalculateInitiative(RandomProvider randomProvider)
        {
            var initiativeModifier = stats.GetStatValue(INITIATIVE_MODIFIER, 0);
            var initiativeModifierCircumstance = stats.GetStatValue(INITIATIVE_MODIFIER_CIRCUMSTANCE, 0);
    
            var initiativeRandomSize = stats.GetStatValue(INITIATIVE_RANDOM_SIZE_PSEUDO_STAT, 10);
            var diceRoll = randomProvider.Next(0f, initiativeRandomSize) + initiativeModifier + initiativeModifierCircumstance;
            stats.AddStat(INITIATIVE, diceRoll);
        }

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so the unit can act if it has an action, or if it has
        /// walk speed and a free neighbouring hex. The 0.5 thresholds treat the float stats as
        /// whole counts.
        /// </summary>
        public bool CanDoStuff()
        {
            return stats.GetStatValue(Unit.ACTIONSAVAILABLE) > 0.5f || stats.GetStatValue(WALK_SPEED_AVAILABLE) > 0.5f && IsOneStepEmpty();
        }

        public bool IsOneStepEmpty()
        {
            foreach (var item in HexGridItem.neighbours)
            {
                // A neighbour counts as free only if it is active, passable and free of obstacles;
                // occupied cells are impassable because Move clears isPassable.
                if (item.isActive && item.data.isPassable && !item.data.hasObstacle)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Each step costs one walk point, moved from available to used. A refund reverses it. The
        /// step itself is not inspected.
        /// </summary>
        public void ChargeStepCost(Path.Step step, bool refund = false)
        {
            var stepCost = refund ? -1 : 1;
            stats.IncreseStatValue(Unit.WALK_SPEED_USED, stepCost);
            stats.IncreseStatValue(Unit.WALK_SPEED_AVAILABLE, stepCost * -1);
        }

        /// <summary>
        /// Lookup order: a sound file shipped for the unit's unique id, then the definition's sound
        /// config, then the default sound through MasterAudio.
        /// </summary>
        public PlaySoundResult PlaySound(String name, string defaultSound = null)
        {
            if (unitDefinition.uniqueId != null)
            {
                if (File.Exists(ModManager.GetSoundPath(name, unitDefinition.uniqueId)))
                {
                    ModManager.instance.PlaySound(name, unitDefinition.uniqueId);

                    return new PlaySoundResult
                    {
                        SoundPlayed = true
                    };
                }
            }

            if (unitDefinition.soundConfig != null)
            {
                return unitDefinition.soundConfig.PlaySound(name, defaultSound);
            }

            return MasterAudio.PlaySound(defaultSound);
        }

        /// <summary>
        /// The old cell is released first; it becomes passable again unless it holds an obstacle.
        /// The new cell is then marked impassable, and the order matters because HexGridItem is
        /// reassigned in between.
        /// </summary>
        public void Move(Vector2 newPosition)
        {
            HexGridItem.data.isPassable = !HexGridItem.data.hasObstacle;
            position = newPosition;
            HexGridItem = Stage.instance.board.PointToHexItem((Point)position);
            HexGridItem.data.isPassable = false;
            if (unitView != null)
            {
                unitView.UpdatePositionAndFlip();
            }
        }

        /// <summary>
        /// The lifebar shows for units in the initiative bar or forced to show, as long as they are
        /// alive and not marked NO_LIFEBAR.
        /// </summary>
        public bool CanShowLifebar()
        {
            if (!states.IsOn(STATE_NOT_IN_INITIATIVE_BAR) || states.IsOn(STATE_FORCE_SHOW_LIFEBAR))
            {
                if (!states.IsOn(STATE_DEAD))
                {
                    return !states.IsOn(STATE_NO_LIFEBAR);
                }
            }

            return false;
        }
        
        /// <summary>
        /// Duplicate ids are ignored.
        /// </summary>
        public void AddCinematicId(string id)
        {
            if(!cinematicIds.Contains(id))
                cinematicIds.Add(id);
        }

        /// <summary>
        /// Matches either the unit's unique cinematic id or any of its cinematic tags.
        /// </summary>
        public bool MatchesCinematic(string id)
        {
            return cinematicIdUnique == id || cinematicIds.Contains(id);
        }

        public string UniqueCinematicId => cinematicIdUnique;

        /// <summary>
        /// Replaces the unique id used by MatchesCinematic and UniqueCinematicId.
        /// </summary>
        public void OverrideUniqueCinematicId(string uniqueCinematicId)
        {
            cinematicIdUnique = uniqueCinematicId;
        }
    }
}
