/*
 * Builds the game's abilities, modifiers, action lists, AI brains and Lua actions from key-value
 * configuration trees. The constructor fills the lookup tables that the rest of the parser uses.
 * These map AI consideration names to their parse configs, directive names to handler methods,
 * action and AI class names to parse configs, and expression function names to their implementing
 * types. ParseAbility reads a fixed set of keys and then hands the node to ParseEvents and
 * ParseModifiers, which reach ParseActionList and ParseAction. Those resolve each action by its
 * key in the class-config table. Two pieces of instance state are shared across calls:
 * actionContextId, which is stamped onto each action as it is built, and the debug path kept by
 * DebugEnter and DebugExit, which is reported when parsing fails.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using DG.Tweening;
using Elrizo.Legends.Controller.Game;
using Elrizo.Legends.Controller.Game.AI;
using Elrizo.Legends.Model.Common;
using Elrizo.Legends.Model.Common.Parsers;
using Elrizo.Legends.Model.Game.Units.Abilities.LuaParser;
using Elrizo.Legends.Model.Metagame;
using static Elrizo.Legends.Model.Metagame.Encounters.EncounterHelper;
using Elrizo.Legends.Model.Metagame.Scripts;
using Elrizo.Legends.Utils;
using KVLib;
using MoonSharp.Interpreter;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
    public partial class AbilityParser : BaseLogicParser
    {
        /// <summary>
        /// Id of the ability or modifier being parsed. ParseAbility sets it first and ParseModifier
        /// overwrites it for each modifier. Events are parsed before modifiers, so an ability's own
        /// event actions carry the ability id and each modifier's event actions carry that
        /// modifier's id. It is not reset afterwards, so it keeps the last modifier id while the
        /// brains are parsed.
        /// </summary>
        public string actionContextId;
        /// <summary>
        /// Maps the "Consideration" string found in a brain's consideration block to the
        /// ParseConfig that builds its data source. ParseBrain throws for any name that is not in
        /// this map.
        /// </summary>
        public Dictionary<string, ParseConfig> aiConsiderationSources;

        /// <summary>
        /// Only registers lookup tables; no configuration is read here. Each table must be filled
        /// before any Parse method runs, because actions, expressions and considerations are all
        /// resolved by name against them.
        /// </summary>
        public AbilityParser()
        {
            // The keys are the exact strings that configs write in a consideration's
            // "Consideration" field. The values come from each consideration class's static
            // GetParseConfig.
            aiConsiderationSources = new Dictionary<string, ParseConfig>
            {
                {"DistanceToTarget", DistanceToTargetConsideration.GetParseConfig()},
                {"HealthMissingRelativeToValue", HealthMissingRelativeToValueConsideration.GetParseConfig()},
                {"UnitsAffected", UnitsAffectedConsideration.GetParseConfig()},
                {"NumberOfFreeHexesAroundHex", NumberOfFreeHexesAroundHexConsideration.GetParseConfig()},
                {"UnitsSurrounding", UnitsSurroundingTargetConsideration.GetParseConfig()},
                {"TargetHasModifier", TargetHasModifierConsideration.GetParseConfig()},
                {"CurrentHealth", CurrentHealthConsideration.GetParseConfig()},
                {"PathDistance", PathDistanceConsideration.GetParseConfig()},
                {"InfluenceMap", InfluenceMapConsideration.GetParseConfig()},
                {"UnitStat", UnitStatValueConsideration.GetParseConfig()},
                {"UnitStateOn", UnitStateOnConsideration.GetParseConfig()},
                {"Random", RandomConsideration.GetParseConfig()},
                {"DistanceToCamera", DistanceToCameraConsideration.GetParseConfig()},
                {"UnitID",UnitIDConsideration.GetParseConfig()}
            };

            // Registers directive handlers by name. Each handler receives the configuration node
            // plus a ParseConfig and extra parameters, and returns the built object. The three
            // Parse*Expression handlers and the Lua handler wrap their result in a
            // ConstantObjectExpression.
            parseFunctions.Add("ACTION", ParseAction);
            parseFunctions.Add("ACTION_LIST", ParseActionList);
            parseFunctions.Add("ACTION_LIST_EXPRESSION", ParseActionListExpression);
            parseFunctions.Add("REFLECTION_ACTION_EXPRESSION", ParseReflectionActionExpression);
            parseFunctions.Add("CUSTOM_PARAMS_EXPRESSION", ParseParamTypesDefinitions);
            parseFunctions.Add("LUA_ACTION", ParseLuaAction);
            parseFunctions.Add("EVENT_HANDLERS_EXPRESSION", ParseEventListExpression);
            
            // Keys are the action names as configs write them. ParseAction looks up a node's key
            // here, and ParseAIConfig looks up a node's "Type" value here, so actions and AI
            // evaluators share one namespace. "Hit" and "QueueHit" both use HitAction, and
            // QueueHit passes true to GetParseConfig to get a different config. A config must use
            // the key exactly as written here, even where it differs from the class name.
            this.genericClassConfigs.MergeWith(new Dictionary<string, ParseConfig>()
            {
                {"Damage", DamageAbilityAction.GetParseConfig()},
                {"ApplyModifier", ApplyModifierAction.GetParseConfig()},
                {"RemoveModifier", RemoveModifierAction.GetParseConfig()},
                {"Debug", DebugContextAction.GetParseConfig()},
                {"TrackingProjectile", TrackingProjectileAction.GetParseConfig()},
                {"ActOnTargets", ActOnTargetsAction.GetParseConfig()},
                {"ActOnHexas", ActOnHexasAction.GetParseConfig()},
                {"CreateObjectList", CreateEmptyObjectListAction.GetParseConfig()},
                {"AddObjectToList", AddObjectToListAction.GetParseConfig()},
                {"Conditional", ConditionalAction.GetParseConfig()},
                {"Heal", HealAction.GetParseConfig()},
                {"AttachEffect", AttachEffectAction.GetParseConfig()},
                {"QueueAttackUnit", QueueAttackTargetUnit.GetParseConfig()},
                {"TriggerSkill", TriggerSkillAction.GetParseConfig()},
                {"Knockback", KnockbackAction.GetParseConfig()},
                {"KeepProjectileGoing", KeepProjectileGoing.GetParseConfig()},
                {"Delay", DelayedAction.GetParseConfig()},
                {"Times", TimesAction.GetParseConfig()},
                {"AreaControl", AreaControlAction.GetParseConfig()},
                {"InterruptUnit", InterruptAction.GetParseConfig()},
                {"SpawnUnit", SpawnUnitAction.GetParseConfig()},
                {"CallFunction", CallFunction.GetParseConfig()},
                {"PlayAnimation", PlayAnimationAction.GetParseConfig()},
                {"PlaySound", PlaySoundAction.GetParseConfig()},
                {"StopSound", StopSoundAction.GetParseConfig()},
                {"PlayActivityAnimation", PlayActivityAnimationAction.GetParseConfig()},
                {"OverrideAnimation", OverrideAnimationAction.GetParseConfig()},
                {"RemoveOverrideAnimation", RemoveOverrideAnimationAction.GetParseConfig()},
                {"KillUnit", KillUnitAction.GetParseConfig()},
                {"EachInList", EachInListAction.GetParseConfig()},
                {"MoveUnit", MoveUnitAction.GetParseConfig()},
                {"SetToContext", SetToContextAction.GetParseConfig()},
                {"InvokeCallback", InvokeCallbackAction.GetParseConfig()},
                {"Hit", HitAction.GetParseConfig()},
                {"QueueHit", HitAction.GetParseConfig(true)},
                {"CancelHit", CancelHitAction.GetParseConfig()},
                {"MarkHitLegendary", MarkHitLegendary.GetParseConfig()},
                {"HitLegendaryTriggered", HitLegendaryTriggeredAction.GetParseConfig()},
                {"AddDamage", AddDamageAction.GetParseConfig()},
                {"AddHitTag", AddHitTagAction.GetParseConfig()},
                {"ReturnStep", ReturnStepAction.GetParseConfig()},
                {"DebugRange", DebugRangeAction.GetParseConfig()},
                {"DebugGolemize", GolemizeAction.GetParseConfig()},
                {"GiveArmor", GiveArmorAction.GetParseConfig()},
                {"UnitRaiseMessage", UnitRaiseMessageAction.GetParseConfig()},
                {"StartLogicTick", StartLogicTickAction.GetParseConfig()},
                {"DestroyGO", DestroyGOAction.GetParseConfig()},
                {"ResetCooldown", ResetCooldownAction.GetParseConfig()},
                {"OffsetCooldown", OffsetCooldownAction.GetParseConfig()},
                {"RemoveHealth", RemoveHealthAction.GetParseConfig()},
                {"SetStat", SetStatAction.GetParseConfig()},
                {"SetState", SetStateAction.GetParseConfig()},
                {"LookAt", LookAtAction.GetParseConfig()},
                {"ModifyHexPassable", ModifyHexPassable.GetParseConfig()},
                {"HideInitiativeBar", HideInitiativeBarAction.GetParseConfig()},
                {"ForceFXMegaWithTagToFinish", ForceFXMegaWithTagToFinishAction.GetParseConfig()},
                {"AddAsAffected", AddAsAffectedAction.GetParseConfig()},
                {"UnitTargetHelper", UnitTargetHelper.GetParseConfig()},
                {"Lua", LuaAction.GetParseConfig()},
                {"QueueCinematic", QueueCinematicAction.GetParseConfig()},
                {"CameraControl", CameraControlAction.GetParseConfig()},
                {"AchievementIncrement", AchievementIncrementAction.GetParseConfig()},
                {"AchievementClearProgress", AchievementClearProgressAction.GetParseConfig()},
                {"AdventureSummaryIncrement", AdventureSummaryIncrementAction.GetParseConfig()},
                {"PerAffectedAI", PerAffectedAIEvaluator.GetParseConfig()},
                {"GetCloseToUnitAI", GetCloseToUnitAI.GetParseConfig()},
                {"GetInRangeAI", GetInRangeAI.GetParseConfig()},
                {"KeepDistanceAI", KeepDistanceAI.GetParseConfig()},
                {"KeepDistanceAI2", KeepDistanceAI2.GetParseConfig()},
                {"RunThisSkillAI", RunThisSkillAI.GetParseConfig()},
                {"RetreatIfWeekAI", RetreatIfWeakAI.GetParseConfig()},
                {"PauseUnity", PauseUnityAction.GetParseConfig()}
            });

            // Maps each function name that can appear inside expression values to the expression
            // type that implements it. Adding a function means adding an entry here with its type.
            this.expressionFunctions.MergeWith(new Dictionary<string, Type>()
            {
                {"stat", typeof(FunctionStatExpression)},
                {"unitPosition", typeof(FunctionUnitPositionExpression)},
                {"unitHex", typeof(FunctionUnitHexExpression)},
                {"unitHexSide", typeof(FunctionUnitHexSideExpression)},
                {"hexPosition", typeof(FunctionHexPositionExpression)},
                {"positionHex", typeof(FunctionPositionHexExpression)},
                {"hexDistance", typeof(FunctionHexDistance)},
                {"hexNeighbour", typeof(FunctionHexNeighbour)},
                {"hexNeighbourOrNextFree", typeof(FunctionHexNeighbourOrNextFree)},
                {"countFreeHexes", typeof(FunctionCountFreeHexes)},
                {"unitFacing", typeof(FunctionUnitFacingExpression)},
                {"unitGroup", typeof(FunctionUnitGroupFromUnit)},
                {"isGridClear", typeof(FunctionIsGridClearExpression)},
                {"matchesTeam", typeof(FunctionMatchesTeamFilter)},
                {"matchesGroup", typeof(FunctionMatchesGroupFilter)},
                {"projectilePosition", typeof(FunctionProjectilePosition)},
                {"currentContext", typeof(FunctionCurrentContext)},
                {"wrapContext", typeof(FunctionWrapContext)},
                {"roomContext", typeof(FunctionRoomContext)},
                {"encounterContext", typeof(FunctionEncounterContext)},
                {"abilityCinematicContext", typeof(FunctionCinematicContext)},
                {"projectileContext", typeof(FunctionProjectileContext)},
                {"modifierContext", typeof(FunctionModifierContext)},
                {"unitContext", typeof(FunctionUnitContext)},
                {"hitChanceCalc", typeof(FunctionHitChanceCalc)},
                {"activeUnit", typeof(FunctionActiveUnit)},
                {"unitByCinematicId", typeof(FunctionUnitByCinematicId)},
                {"cinematicPosition", typeof(FunctionCinematicPositionExpression)},
                {"hasModifier", typeof(FunctionHasModifier)},
                {"hasModifierByTag", typeof(FunctionHasModifierByTag)},
                {"isOnState", typeof(FunctionIsOnState)},
                {"unitIsFlipped", typeof(FunctionUnitIsFlippedExpression)},
                {"modifierTurnsRemaining", typeof(FunctionModifierTurnsRemaining)},
                {"abilityCooldown", typeof(FunctionAbilityCooldown)},
                {"unitConfigString", typeof(FunctionUnitConfigString)},
                {"stringList", typeof(FunctionCreateStringList)},
                {"hitTags", typeof(FunctionHitTags)},
                {"hasTags", typeof(FunctionsHasTags)},
                {"hitConnected", typeof(FunctionHitConnected)},
                {"hitIsLegendary", typeof(FunctionHitIsLegendary)},
                {"hitDamageOfType", typeof(FunctionHitDamageOfType)},
                {"hitBrokenArmor", typeof(FunctionHitBrokenArmor)},
                {"hitEffectiveDamage", typeof(FunctionHitEffectiveDamage)},
                {"hitContext", typeof(FunctionHitContext)},
                {"hexInLine", typeof(FunctionHexInLineExpression)},
                {"customUnitFilter", typeof(FunctionCustomUnitFilter)},

                {"numberOfUnitsAffected", typeof(FunctionNumberOfUnitsAffected)},

                {"isAI", typeof(FunctionIsAI)},
                {"getUnitId", typeof(FunctionGetUnitId)},
                {"getUnitCinematicId", typeof(FunctionGetUnitCinematicId)},
                {"stringWithIndex", typeof(FunctionStringWithIndex)},
                {"stringConcat", typeof(FunctionStringConcat)},
                {"listCount", typeof(FunctionListCount)},
                {"matchesCinematicId", typeof(FunctionMatchesCinematicId)},
                {"playingTutorial", typeof(FunctionPlayingTutorial)},
                {"isNull", typeof(FunctionIsNull)},
                {"isDiversifierActive", typeof(FunctionIsDiversifierActive)},
            });
        }

        /// <summary>
        /// Returns a fully populated Ability, or null if anything throws. In that case the error is
        /// logged with the current debug path. AbilityBehavior is always required. Non-passive
        /// abilities also need AbilityTeamFilter (unless POINT_TARGET), AbilityCastRange (unless
        /// SELF_TARGET), AbilityCooldown, AbilityAPCost and AnimationID. AOE abilities additionally
        /// need AbilityAOERange, AbilityAOEKind, AbilityAOEWidth (unless LINE),
        /// AbilityAOECenterOnCaster and AbilityAOEAffectsCaster. A missing required key makes the
        /// indexer yield null, and the following GetString or GetFloat call throws, which lands in
        /// the catch.
        /// </summary>
        public Ability ParseAbility(KeyValue kv)
        {
            try {
                // Resets the debug path so that an error report lists only this ability's nesting
                // and not leftovers from an earlier failed parse.
                this.debugContext.Clear();
                var ability = new Ability();
                ability.abilityId = kv.Key;
                // Must be set before any action list is parsed, because ParseActionList copies
                // this value onto every action it builds.
                this.actionContextId = ability.abilityId;

                this.DebugEnter(ability.abilityId);
                // Assigned before the passive check, so passive abilities also end up with a
                // prewarm cooldown of zero. The non-passive branch below may replace it.
                ability.AbilityPrewarmCooldown = new ConstantFloatExpression(0f);

                this.DebugEnter("AbilityBehavior");
                // The behavior flags are parsed first because the passive, POINT_TARGET,
                // SELF_TARGET and AOE flags decide which of the later keys are read at all.
                var abilityBehavior =
                    (AbilityBehavior) ParseLongFlagEnum<AbilityBehavior>(kv["AbilityBehavior"].GetString());
                ability.AbilityBehavior = abilityBehavior;
                bool isPassive = abilityBehavior.HasFlag(AbilityBehavior.PASSIVE);
                this.DebugExit();
                this.DebugEnter("AbilityShowDetailFilter");
                var showDetailFilterKV = kv["AbilityShowDetailFilter"];
                // Optional. An expression given here replaces the constant default in the else
                // branch.
                if (showDetailFilterKV != null) {
                    ability.AbilityShowDetailFilter =
                        (IExpression) ParseGenericExpression(showDetailFilterKV);
                }
                else {
                    ability.AbilityShowDetailFilter = new ConstantFloatExpression(1); // always show details
                }
                this.DebugExit();

                this.DebugEnter("AbilityTargetFilterFlags");
                var filterFlagsKV = kv["AbilityTargetFilterFlags"];
                if (filterFlagsKV != null) {
                    // Optional. The string is parsed as a combination of UnitFilterFlag values,
                    // and NONE is used when the key is absent.
                    var filterFlags =
                        (UnitFilter.UnitFilterFlag) ParseLongFlagEnum<UnitFilter.UnitFilterFlag>(
                            filterFlagsKV.GetString());
                    ability.AbilityTargetFilterFlags = filterFlags;
                }
                else {
                    ability.AbilityTargetFilterFlags = UnitFilter.UnitFilterFlag.NONE;
                }

                this.DebugExit();
                this.DebugEnter("AbilityCustomTargetFilter");
                var targetFilterKV = kv["AbilityCustomTargetFilter"];
                // Optional and with no else branch, so an ability without this key leaves
                // AbilityCustomTargetFilter at whatever the Ability object starts with.
                if (targetFilterKV != null) {
                    ability.AbilityCustomTargetFilter = (IExpression) ParseGenericExpression(targetFilterKV);
                }

                this.DebugExit();

                this.DebugEnter("AbilityAOECustomTargetFilter");
                var AOETargetFilterKV = kv["AbilityAOECustomTargetFilter"];
                // Same pattern as the custom target filter, but for the units picked by the area
                // of effect.
                if (AOETargetFilterKV != null) {
                    ability.AbilityAOECustomTargetFilter = (IExpression) ParseGenericExpression(AOETargetFilterKV);
                }

                this.DebugExit();

                this.DebugEnter("Icon");
                // The node is looked up twice; the value is copied only when the key exists.
                if (kv["Icon"] != null) {
                    ability.Icon = kv["Icon"].GetString();
                }

                this.DebugExit();

                this.DebugEnter("LocalizationId");
                var localizationIdKV = kv["LocalizationId"];
                // Falls back to the ability id. For example, an ability keyed "Fireball" with no
                // LocalizationId gets "Fireball" as its localization id.
                if (localizationIdKV != null) {
                    ability.LocalizationId = localizationIdKV.GetString();
                }
                else {
                    ability.LocalizationId = ability.abilityId;
                }

                this.DebugExit();

                this.DebugEnter("AbilityTeamFilter");
                // Passive abilities get no team filter at all. POINT_TARGET abilities ignore any
                // configured value and use TEAM_ALL. Every other ability must supply the key.
                if (!isPassive) {
                    if (!ability.AbilityBehavior.HasFlag(AbilityBehavior.POINT_TARGET))
                    {
                        ability.AbilityTeamFilter = (TeamFilter)ParseLongFlagEnum<TeamFilter>(kv["AbilityTeamFilter"].GetString());
                    }
                    else
                    {
                        ability.AbilityTeamFilter = TeamFilter.TEAM_ALL;
                    }
                }
                this.DebugExit();

                this.DebugEnter("AbilityCastRange");
                if (!isPassive) {
                    // Self-targeted abilities get a constant range of zero and never read
                    // AbilityCastRange. The key is required for all other non-passive abilities.
                    if (!ability.AbilityBehavior.HasFlag(AbilityBehavior.SELF_TARGET)) {
                        ability.AbilityCastRange =
                            (IExpression) ParseGenericExpression(kv["AbilityCastRange"]);
                    }
                    else {
                        ability.AbilityCastRange = new ConstantFloatExpression(0f);
                    }
                }

                this.DebugExit();

                this.DebugEnter("AbilityCastMinRange");
                if (!isPassive) {
                    // The minimum range is optional and defaults to zero. Self-targeted abilities
                    // always get zero regardless of the config.
                    if (!ability.AbilityBehavior.HasFlag(AbilityBehavior.SELF_TARGET)) {
                        var castMinRangeKV = kv["AbilityCastMinRange"];
                        if (castMinRangeKV != null)
                        {
                            ability.AbilityCastMinRange = (IExpression)ParseGenericExpression(castMinRangeKV);
                        }
                        else
                        {
                            ability.AbilityCastMinRange = new ConstantFloatExpression(0);
                        }
                    }
                    else {
                        ability.AbilityCastMinRange = new ConstantFloatExpression(0f);
                    }
                }
                this.DebugExit();

                if (!isPassive) {
                    // Everything in this block is read only when the AOE flag is set. Non-AOE
                    // abilities get zero ranges in the else branch, and their AOE team filter,
                    // kind and width are left unassigned.
                    if (ability.AbilityBehavior.HasFlag(AbilityBehavior.AOE)) {
                        this.DebugEnter("AbilityAOETeamFilter");
                        // Defaults to the ability's own team filter, which is why this step must
                        // come after AbilityTeamFilter is parsed. For a POINT_TARGET ability that
                        // default is TEAM_ALL.
                        if (kv["AbilityAOETeamFilter"] != null) {
                            ability.AbilityAOETeamFilter =
                                (TeamFilter) ParseLongFlagEnum<TeamFilter>(kv["AbilityAOETeamFilter"].GetString());
                        }
                        else {
                            ability.AbilityAOETeamFilter = ability.AbilityTeamFilter;
                        }

                        this.DebugExit();
                        this.DebugEnter("AbilityAOERange");
                        // Required for AOE abilities; a missing key throws through the catch.
                        ability.AbilityAOERange =
                            (IExpression) ParseGenericExpression(kv["AbilityAOERange"]);
                        this.DebugExit();
                        this.DebugEnter("AbilityAOEMinRange");
                        var aoeMinRangeKV = kv["AbilityAOEMinRange"];
                        if (aoeMinRangeKV != null)
                        {
                            ability.AbilityAOEMinRange = (IExpression)ParseGenericExpression(aoeMinRangeKV);
                        }
                        else
                        {
                            ability.AbilityAOEMinRange = new ConstantFloatExpression(0f);
                        }
                        this.DebugExit();

                        this.DebugEnter("AbilityAOEKind");
                        // AOEKind is parsed through the same flag-enum helper as the other enums.
                        ability.AbilityAOEKind =
                            (AOEKind) ParseLongFlagEnum<AOEKind>(kv["AbilityAOEKind"].GetString());
                        this.DebugExit();
                        // A width is read only for non-LINE shapes. LINE areas get a constant zero
                        // width, and any configured AbilityAOEWidth is ignored.
                        if (ability.AbilityAOEKind != AOEKind.LINE) {
                            this.DebugEnter("AbilityAOEWidth");
                            ability.AbilityAOEWidth =
                                (IExpression) ParseGenericExpression(kv["AbilityAOEWidth"]);
                            this.DebugExit();
                        }
                        else {
                            ability.AbilityAOEWidth = new ConstantFloatExpression(0f);
                        }


                        this.DebugEnter("AbilityAOECenterOnCaster");
                        var aoeCenterOnCasterKV = kv["AbilityAOECenterOnCaster"];
                        // Required key, read as a number: any non-zero value means true. For
                        // example, "1" gives true and "0" gives false. A missing key throws.
                        ability.AbilityAOECenterOnCaster = aoeCenterOnCasterKV.GetFloat() != 0;
                        this.DebugExit();

                        this.DebugEnter("AbilityAOEAffectsCaster");
                        var aoeAffectsCasterKV = kv["AbilityAOEAffectsCaster"];
                        // Same numeric-to-bool rule as AbilityAOECenterOnCaster, and likewise
                        // required.
                        ability.AbilityAOEAffectsCaster = aoeAffectsCasterKV.GetFloat() != 0;
                        this.DebugExit();
                    }
                    else {
                        ability.AbilityAOERange = new ConstantFloatExpression(0);
                        ability.AbilityAOEMinRange = new ConstantFloatExpression(0);
                    }
                }


                // Passive abilities skip cooldown, cost, animation and execution checks entirely,
                // so those members keep their initial values.
                if (!isPassive) {
                    this.DebugEnter("AbilityCooldown");
                    ability.AbilityCooldown =
                        (IExpression) ParseGenericExpression(kv["AbilityCooldown"]);
                    this.DebugExit();

                    this.DebugEnter("AbilityPrewarmCooldown");
                    var abilityPrewarmCooldown = kv["AbilityPrewarmCooldown"];
                    // Replaces the zero default set at the start only when the key exists.
                    if (abilityPrewarmCooldown != null) {
                        ability.AbilityPrewarmCooldown =
                            (IExpression) ParseGenericExpression(abilityPrewarmCooldown);
                    }

                    this.DebugExit();

                    this.DebugEnter("AbilityAPCost");
                    ability.AbilityAPCost =
                        (IExpression) ParseGenericExpression(kv["AbilityAPCost"]);
                    this.DebugExit();

                    this.DebugEnter("AnimationID");
                    // Required for every non-passive ability, even though it is stored as a plain
                    // string rather than parsed.
                    ability.animationId = kv["AnimationID"].GetString();
                    this.DebugExit();

                    this.DebugEnter("CastFXId");
                    var castFXIdKV = kv["CastFXId"];
                    // Optional cast effect id; it is left unset when the key is absent.
                    if (castFXIdKV != null) { ability.castFXId = castFXIdKV.GetString(); }

                    this.DebugExit();

                    this.DebugEnter("AbilityCanExecute");
                    var canExecuteExpression = kv["AbilityCanExecute"];
                    // Optional. When the key is absent, AbilityCanExecute is not assigned.
                    if (canExecuteExpression != null) {
                        ability.AbilityCanExecute = (IExpression) ParseGenericExpression(canExecuteExpression);
                    }

                    this.DebugExit();

                }

                // The debug label says HitChanceSkillModifier, but the config key read is
                // "HitChanceModifier". The value defaults to 0 and is read for passive abilities
                // too.
                this.DebugEnter("HitChanceSkillModifier");
                var hitChanceModifierKV = kv["HitChanceModifier"];
                if (hitChanceModifierKV != null) {
                    ability.HitChanceSkillModifier = hitChanceModifierKV.GetFloat();
                }
                else {
                    ability.HitChanceSkillModifier = 0;
                }

                this.DebugExit();

                // Reads event handlers from the ability's own top-level children. An unrecognized
                // name that looks like an event throws, which makes the whole ability parse return
                // null.
                ability.eventExecutions = ParseEvents(kv, AbilityEvents.allEvents);


                this.DebugEnter("AbilitySpecial");
                var abilitySpecialKV = kv["AbilitySpecial"];
                // The AbilitySpecial node produces the configuration context. The cooldown, AP
                // cost and cast ranges parsed above are then stored in it under fixed names, so
                // these lines must stay after those values are parsed. For passive abilities, the
                // values stored are whatever was left unassigned.
                var context = ParseAbilitySpecial(abilitySpecialKV);

                context.SetObject("AbilityCooldown", ability.AbilityCooldown);
                context.SetObject("AbilityAPCost", ability.AbilityAPCost);
                context.SetObject("AbilityCastRange", ability.AbilityCastRange);
                context.SetObject("AbilityCastMinRange", ability.AbilityCastMinRange);
                
                ability.SetConfigurationContext(context);
                this.DebugExit();

                this.DebugEnter("Modifiers");
                // Parsed after events so that the ability's own actions were already stamped with
                // the ability id. From here on, actionContextId holds modifier ids. A null node
                // yields an empty list.
                var modifiers = ParseModifiers(kv["Modifiers"], ability);
                ability.Modifiers = modifiers;
                this.DebugExit();

                // Closes the scope opened with the ability id, so the AI sections below are
                // reported outside that path entry.
                this.DebugExit();

                this.DebugEnter("AIConfigB");
                // Optional single brain stored directly on the ability, separate from the indexed
                // brains gathered below.
                var aiConfigB = kv["AIConfigB"];
                if (aiConfigB != null) {
                    var brain = (AIBrain) this.ParseBrain(aiConfigB);
                    ability.Brain = brain;
                }

                this.DebugExit();

                this.DebugEnter("ParsingBrains");
                // Scans all children for keys beginning with "AIBrain" and uses the remaining text
                // as the dictionary key. For example, "AIBrain2" is stored under "2" and a bare
                // "AIBrain" under the empty string. If two children share a suffix, the later one
                // wins.
                foreach (var kvBrain in kv.Children) {
                    const string brainPrefix = "AIBrain";
                    if (kvBrain.Key.StartsWith(brainPrefix)) {
                        var brainIndex = kvBrain.Key.Substring(brainPrefix.Length);
                        var brain = (AIBrain) this.ParseBrain(kvBrain);
                        ability.brains[brainIndex] = brain;
                    }
                }

                this.DebugExit();

                return ability;
            } catch (Exception e) {
                // Any exception, including a missing required key, ends up here. The log shows the
                // debug path at the point of failure, because the failing step never reached its
                // DebugExit.
                Debug.LogErrorFormat("ERROR PARSING: {0}\n{1}", debugContext.ToString(), e.ToString());
                return null;
            }
        }

        /// <summary>
        /// Builds one execution per event child of kvParent. Only keys that pass
        /// IsPossibleEventName are considered, so ordinary property keys such as "Icon" are skipped
        /// without error. A key shaped like an event but missing from validEvents throws. Each
        /// event's action list is wrapped to run with PARALLEL logic. Repeated event keys overwrite
        /// earlier ones.
        /// </summary>
        public Dictionary<string, IAbilityEventExecution> ParseEvents(KeyValue kvParent, List<string> validEvents)
        {
            var result = new Dictionary<String, IAbilityEventExecution>();
            foreach (var kvEvent in kvParent.Children) {
                if (!IsPossibleEventName(kvEvent.Key)) {
                    continue;
                }
                if (!validEvents.Contains(kvEvent.Key)) {
                    Console.WriteLine("Unrecogniced AbilityEvent");
                    throw new Exception($"Unrecogniced AbilityEventName: {kvEvent.Key}");
                }
                var kvEventNN = kvEvent;
                DebugEnter(kvEventNN.Key);
                var eventHandlers = (List<AbilityAction>) ParseActionList(kvEventNN, null);
                IAbilityEventExecution eventExecution =
                    new AbilityEventExecution((int) AbilityEventExecution.EventLogicType.PARALLEL, eventHandlers);
                result[kvEventNN.Key] = eventExecution;
                DebugExit();
            }

            return result;
        }

        /// <summary>
        /// A null node gives an empty list. Every child is parsed as a modifier and linked back to
        /// the owning ability. Exceptions are not caught here, so they reach ParseAbility's
        /// handler.
        /// </summary>
        public List<Modifier> ParseModifiers(KeyValue kv, Ability ability)
        {
            var modifiers = new List<Modifier>();
            if (kv != null) {
                foreach (var kvModifier in kv.Children) {
                    var modifier = ParseModifier(kvModifier);
                    modifier.Ability = ability;
                    modifiers.Add(modifier);
                }
            }

            return modifiers;
        }

        /// <summary>
        /// Reads one modifier node. Most keys are optional with a default; the exceptions are its
        /// events and the rule that an Icon needs an IconPriority. The modifier id becomes the
        /// actionContextId for all actions in its events, and the DebugEnter here is balanced by
        /// the final DebugExit before the return.
        /// </summary>
        public Modifier ParseModifier(KeyValue kv)
        {
            var modifier = new Modifier();
            modifier.modifierId = kv.Key;
            this.actionContextId = modifier.modifierId;
            DebugEnter(modifier.modifierId);

            this.DebugEnter("mapMapping");
            // Stored as a raw string when present; otherwise left unassigned.
            KeyValue mapMapping = kv["MapMapping"];
            if (mapMapping != null) {
                modifier.mapMapping = mapMapping.GetString();
            }

            this.DebugExit();

            this.DebugEnter("Events");
            // Validated against the modifier event list rather than the ability event list, so an
            // event name that is valid for abilities can still throw here.
            modifier.eventExecutions = ParseEvents(kv, ModifierEvents.allEvents);
            this.DebugExit();

            this.DebugEnter("Passive");
            // Defaults to false. Any non-zero integer value makes the modifier passive.
            modifier.isPassive = false;
            var kvPassive = kv["Passive"];
            if (kvPassive != null) {
                var passive = kvPassive.GetInt();
                if (passive != 0) {
                    modifier.isPassive = true;
                }
            }

            this.DebugExit();

            this.DebugEnter("Tags");
            // Comma-separated values that are trimmed and lowercased. For example, " Stun, Fire "
            // becomes ["stun", "fire"]. An empty string yields one empty tag, because Split
            // returns a single empty element.
            modifier.tags = new List<String>();
            var tagsKV = kv["Tags"];
            if (tagsKV != null) {
                var tags = tagsKV.GetString().Split(',');
                foreach (var tag in tags) {
                    modifier.tags.Add(tag.Trim().ToLower());
                }
            }

            this.DebugExit();

            this.DebugEnter("AutoRemoveTags");
            // Normalized the same way as Tags (trimmed and lowercased), so values listed here are
            // stored in the same form as tags.
            modifier.autoRemoveTags = new List<string>();
            var autoRemoveTagsKV = kv["AutoRemoveTags"];
            if (autoRemoveTagsKV != null) {
                var tags = autoRemoveTagsKV.GetString().Split(',');
                foreach (var tag in tags) {
                    modifier.autoRemoveTags.Add(tag.Trim().ToLower());
                }
            }

            this.DebugExit();

            this.DebugEnter("AutoRemoveModifierIds");
            // Ids are trimmed but keep their case, unlike the tag lists above.
            modifier.autoRemoveModifierIds = new List<string>();
            var autoRemoveModifierKV = kv["AutoRemoveModifierIds"];
            if (autoRemoveModifierKV != null) {
                var modifierIds = autoRemoveModifierKV.GetString().Split(',');
                foreach (var modifierId in modifierIds) {
                    modifier.autoRemoveModifierIds.Add(modifierId.Trim());
                }
            }


            this.DebugExit();

            this.DebugEnter("IncompatibleStates");
            // Trimmed and kept in their original case, like the modifier ids.
            modifier.incompatibleStates = new List<String>();
            var incompatibleStatesKV = kv["IncompatibleStates"];
            if (incompatibleStatesKV != null) {
                var states = incompatibleStatesKV.GetString().Split(',');
                foreach (var state in states) {
                    modifier.incompatibleStates.Add(state.Trim());
                }
            }

            this.DebugExit();



            this.DebugEnter("IncompatibleIcon");
            // Reset to null explicitly, so the result does not depend on the object's initial
            // value.
            modifier.incompatibleIcon = null;
            var incompatibleIconKV = kv["IncompatibleIcon"];
            if (incompatibleIconKV != null) {
                modifier.incompatibleIcon = incompatibleIconKV.GetString();
            }

            this.DebugExit();



            this.DebugEnter("propertiesAdditive");
            var propertiesAdditiveKV = kv["PropertiesAdd"];
            // Each child key names a property and its value is parsed as an expression. A repeated
            // key makes Dictionary.Add throw, which fails the whole ability.
            IDictionary<string, IExpression> propertiesAdditive = new Dictionary<string, IExpression>();
            if (propertiesAdditiveKV != null) {
                foreach (var p in propertiesAdditiveKV.Children) {
                    IExpression property = (IExpression) ParseGenericExpression(p);
                    propertiesAdditive.Add(p.Key, property);
                }
            }

            modifier.propertiesAdditive = propertiesAdditive;
            this.DebugExit();

            this.DebugEnter("propertiesMult");
            var propertiesMultKV = kv["PropertiesMult"];
            // Same structure and duplicate-key rule as PropertiesAdd, but stored as multiplicative
            // properties.
            IDictionary<string, IExpression> propertiesMulti = new Dictionary<string, IExpression>();
            if (propertiesMultKV != null) {
                foreach (var p in propertiesMultKV.Children) {
                    IExpression property = (IExpression) ParseGenericExpression(p);
                    propertiesMulti.Add(p.Key, property);
                }
            }

            modifier.propertiesMultiplicative = propertiesMulti;
            this.DebugExit();

            this.DebugEnter("states");
            var statesKV = kv["States"];
            // Each child maps a state name to an integer, and a repeated name keeps the last
            // value. The dictionary is assigned only if it has at least one entry, so an empty
            // States block leaves modifier.states unchanged.
            if (statesKV != null) {
                IDictionary<string, int> states = new Dictionary<string, int>();
                foreach (KeyValue currentKV in statesKV.Children) {
                        this.DebugEnter(currentKV.Key);
                        var state = currentKV.GetInt();
                        states[currentKV.Key] = state;
                        this.DebugExit();
                }
                    if (states.Count > 0) {
                        modifier.states = states;
                    }
            }

            this.DebugExit();

            this.DebugEnter("EffectName");
            var modifierFXNameKV = kv["EffectName"];
            // The config key is "EffectName", but it is stored as ModifierFXName.
            if (modifierFXNameKV != null) {
                modifier.ModifierFXName = modifierFXNameKV.GetString();
            }

            this.DebugExit();
            
            this.DebugEnter("AnimationOverride");
            KeyValue animationOverride = kv["AnimationOverride"];
            if (animationOverride != null) {
                modifier.AnimationOverride = animationOverride.GetString();
            }

            this.DebugExit();
            
            this.DebugEnter("AnimationOverridePriority");
            KeyValue animationOverridePriority = kv["AnimationOverridePriority"];
            // Defaults to 1 when the key is absent.
            if (animationOverridePriority != null) {
                modifier.AnimationOverridePriority = animationOverridePriority.GetInt();
            }
            else
            {
                modifier.AnimationOverridePriority = 1;
            }

            this.DebugExit();
            
            this.DebugEnter("LocalizationId");
            var localizationIdKV = kv["LocalizationId"];
            // Falls back to the modifier id, the same rule abilities use.
            if (localizationIdKV != null) {
                modifier.LocalizationId = localizationIdKV.GetString();
            }
            else {
                modifier.LocalizationId = modifier.modifierId;
            }

            this.DebugExit();

            this.DebugEnter("Icon");
            var iconKV = kv["Icon"];
            if (iconKV != null) {
                modifier.Icon = iconKV.GetString();
            }

            this.DebugExit();

            this.DebugEnter("IconPriority");
            // The priority may be omitted only when there is no Icon. Icon is read just above, so
            // these two steps must stay in this order.
            var iconPriorityKV = kv["IconPriority"];
            if (iconPriorityKV != null) {
                modifier.IconPriority = iconPriorityKV.GetFloat();
            }
            else {
                if (modifier.Icon != null) {
                    throw new Exception("If the icon is defined the priority is mandatory");
                }
            }

            this.DebugExit();

            this.DebugEnter("StayOnDeath");
            var stayOnDeathKV = kv["StayOnDeath"];
            // An absent key means false. When present, the float value is converted to a bool.
            modifier.stayOnDeath = stayOnDeathKV != null && stayOnDeathKV.GetFloat().FloatToBool();
            this.DebugExit();
          
            this.DebugExit();
            return modifier;
        }

        /// <summary>
        /// Parses every child of kv as an action, in order. Children whose key starts with "#" are
        /// logged and skipped, which lets a config disable an action without deleting it. Every
        /// action is stamped with the current actionContextId. The ParseConfig and extra parameters
        /// exist only to match the directive handler signature.
        /// </summary>
        public object ParseActionList(KeyValue kv, ParseConfig dummyParseConfig, List<object> extraParams = null)
        {
            var actionList = new List<AbilityAction>();
            foreach (var kvAction in kv.Children) {
                if (kvAction.Key.StartsWith("#")) {
                    Debug.LogFormat("{0} - Skipped Action: {1}", this.debugContext, kvAction.Key);
                    continue;
                }

                var action = (AbilityAction) ParseAction(kvAction, null);
                action.ActionContextId = actionContextId;
                actionList.Add(action);
            }

            return actionList;
        }

        /// <summary>
        /// Wraps the list in a constant expression so that an action list can appear wherever an
        /// expression value is expected.
        /// </summary>
        public object ParseActionListExpression(KeyValue kv, ParseConfig dummyParseConfig, List<object> extraParams = null)
        {
            return new ConstantObjectExpression(ParseActionList(kv, dummyParseConfig, extraParams));
        }

        /// <summary>
        /// Each child defines one named parameter and needs both a "type" (parsed as a
        /// ParamTypeEnum flag string) and a "value" expression. A repeated name throws on Add. A
        /// null node gives empty definitions.
        /// </summary>
        public object ParseParamTypesDefinitions(KeyValue kv, ParseConfig dummyParseConfig, List<object> extraParams = null)
        {
            var paramTypesDefinitions = new Dictionary<string, ParamTypesDefinitions.ParamType>();
            if (kv != null) {
                foreach (var kvParam in kv.Children) {
                    var key = kvParam.Key;
                    var varTypeKey = "type";
                    var type = (ParamTypesDefinitions.ParamTypeEnum)ParseLongFlagEnum<ParamTypesDefinitions.ParamTypeEnum>(kvParam[varTypeKey].GetString());
                    var value = (IExpression) ParseGenericExpression(kvParam["value"]);
                    paramTypesDefinitions.Add(key, new ParamTypesDefinitions.ParamType() {type = type, value = value});
                }
            }

            return new ConstantObjectExpression(new ParamTypesDefinitions(paramTypesDefinitions));
        }

        /// <summary>
        /// Maps each child key to its action list. Unlike ParseEvents, keys are not checked against
        /// any event list, but a repeated key still throws on Add.
        /// </summary>
        public object ParseEventListExpression(KeyValue kv, ParseConfig dummyParseConfig, List<object> extraParams = null)
        {
            var actionListByEvents = new Dictionary<string, List<AbilityAction>>();
            if (kv != null) {
                foreach (var kvParam in kv.Children) {
                    var key = kvParam.Key;
                    var actionList = (List<AbilityAction>) ParseActionList(kvParam, null);
                    actionListByEvents.Add(key, actionList);
                }
            }

            return new ConstantObjectExpression(actionListByEvents);
        }

        /// <summary>
        /// Looks up the node's key in the class-config table and builds the action from the node's
        /// children. It is wrapped in a debug helper that stores the debug path captured at this
        /// moment. An unknown key throws before DebugExit, so the failing key stays in the path
        /// that ParseAbility logs.
        /// </summary>
        public object ParseAction(KeyValue kv, ParseConfig dummyParseConfig, List<object> extraParams = null)
        {
            DebugEnter(kv.Key);
            ParseConfig config = null;
            if (this.genericClassConfigs.TryGetValue(kv.Key, out config)) {
                var action =
                    new AbilityActionDebugHelper((AbilityAction) ParseGenericClassWithDictionaryParams(kv, config), debugContext.ToString());
                DebugExit();
                return action;
            }

            throw new Exception("Could not parse action: " + kv.Key);
        }

        public object ParseReflectionActionExpression(KeyValue kv, ParseConfig dummyParseConfig, List<object> extraParams = null)
        {
            DebugEnter(kv.Key);
            // The node's value is an assembly-qualified or namespace-qualified type name.
            // Type.GetType returns null if the name cannot be resolved, and the next call then
            // fails.
            var type = Type.GetType(kv.GetString());
            // FlattenHierarchy lets a static GetParseConfig declared on a base class also be
            // found.
            var getParseConfigF = type.GetMethod("GetParseConfig",
                BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy);
            var parseConfig = (ParseConfig) getParseConfigF.Invoke(null, new object[0]);
            // Overwrites the config's type, so the actual type named in the config is built even
            // when GetParseConfig was inherited from a base class.
            parseConfig.type = type;

            // Builds from the parent node, not this one. The directive's sibling keys therefore
            // supply the action's parameters. Unlike ParseAction, the result is not wrapped in the
            // debug helper.
            var action = (AbilityAction) ParseGenericClassWithDictionaryParams(kv.Parent, parseConfig);
            action.ActionContextId = actionContextId;
            DebugExit();
            return new ConstantObjectExpression(action);
        }

        /// <summary>
        /// The "Type" child selects the class config from the shared table, and the whole node then
        /// supplies the parameters. An unknown type throws.
        /// </summary>
        public object ParseAIConfig(KeyValue kv)
        {
            string type = kv["Type"].GetString();
            ParseConfig config = null;
            if (this.genericClassConfigs.TryGetValue(type, out config)) {
                return ParseGenericClassWithDictionaryParams(kv, config);
            }

            throw new Exception("Could not parse AIConfig of type: " + type);
        }

        /// <summary>
        /// Expects exactly five '|'-separated parts: a curve type name followed by four numbers.
        /// For example, "&lt;type&gt;|1|0.5|0|0" gives parameters [1, 0.5, 0, 0]. Numbers are read
        /// with the invariant culture, so decimals must use '.'. Enum.Parse is case-sensitive and
        /// throws on an unknown name.
        /// </summary>
        public ResponseCurve ParseResponseCurve(string responseCurveDefinition)
        {
            var parts = responseCurveDefinition.Split('|');
            if (parts.Length != 5) {
                throw new Exception("Could not parse ResponseCurvo from " + responseCurveDefinition);
            }

            ResponseCurveType curveType = (ResponseCurveType) Enum.Parse(typeof(ResponseCurveType), parts[0]);
            var parameters = new float[4];
            for (var i = 0; i < parameters.Length; i++) {
                parameters[i] = float.Parse(parts[i + 1], CultureInfo.InvariantCulture);
            }

            return new ResponseCurve(curveType, parameters);
        }

        /// <summary>
        /// Requires a "Selection" node containing "Weight" and "Considerations". Each consideration
        /// child must provide "Curve" and "Consideration" strings. The child's own key becomes the
        /// consideration's name, while the Consideration string selects the data source type.
        /// </summary>
        public object ParseBrain(KeyValue kv)
        {
            var selectionKV = kv["Selection"];

            var brain = new AIBrain();
            var dse = new AIDecisionScoreEvaluator();
            DebugEnter("Selection");
            DebugEnter("Weight");
            // The weight is a plain float, not an expression, so it is fixed once parsed.
            var weight = selectionKV["Weight"].GetFloat();
            dse.weight = weight;
            DebugExit();

            DebugEnter("Considerations");
            var considerationsKV = selectionKV["Considerations"];
            var considerations = new List<AIConsideration>();
            foreach (var kvConsideration in considerationsKV.Children) {
                var key = kvConsideration.Key;
                // Commented-out considerations are skipped silently, before any DebugEnter, so the
                // debug path stays balanced for them.
                if (key.StartsWith("#")) {
                    continue;
                }

                DebugEnter(key);

                DebugEnter("Curve");
                var curveString = kvConsideration["Curve"].GetString();
                var responseCurve = ParseResponseCurve(curveString);
                DebugExit();

                var consideration = kvConsideration["Consideration"].GetString();
                DebugEnter("ConsiderationDataSource");

                var paramsKV = kvConsideration["Params"];
                if (paramsKV == null) {
                    paramsKV = new KeyValue("Params");
                }

                ParseConfig parseSourceConfig;
                if (!aiConsiderationSources.TryGetValue(consideration, out parseSourceConfig)) {
                    throw new Exception("Could not parse ConsiderationDataSource of type: " + consideration);
                }

                // The data source is built from the Params node using the config registered under
                // its name. The name is then stored on the source.
                var source = (AIConsiderationDataSource) ParseGenericClassWithDictionaryParams(paramsKV, parseSourceConfig);
                source.name = consideration;
                DebugExit();

                // Closes the scope opened with the consideration key.
                DebugExit();

                considerations.Add(new AIConsideration() {name = key, responseCurve = responseCurve, dataSource = source});
            }

            dse.considerations = considerations;


            brain.dse = dse;
            return brain;
        }


        /// <summary>
        /// A key counts as an event when it starts with "On" followed by an uppercase letter.
        /// "OnHit" passes; "Once", "Other" and "On" do not. The length check comes before value[2]
        /// is read, so a bare "On" does not index past the end.
        /// </summary>
        public bool IsPossibleEventName(string value)
        {
            return value.StartsWith("On") && value.Length >= 3 && Char.IsUpper(value[2]);
        }
        
        /// <summary>
        /// The node's value is Lua source that must evaluate to a function taking an
        /// AbilityContext, for example a chunk that returns such a function. Each action gets its
        /// own script and helper instances. The globals are set before DoString, so both the chunk
        /// and the returned function can use them. The script runs at parse time, so Lua errors
        /// surface during parsing.
        /// </summary>
        private object ParseLuaAction(KeyValue kv, ParseConfig arg2, List<object> arg3)
        {
            DebugEnter(kv.Key);
            var lua = kv.GetString();
            var script = ScriptManager.CreateScript();
            var encounterHelper = new EncounterHelperLua();
            script.Globals["encounterHelper"] = encounterHelper;
            var cinematicHelper = new CinematicHelper();
            script.Globals["cinematicHelper"] = cinematicHelper;
            script.Globals["UnitGroup"] = UserData.CreateStatic<UnitGroup>();
            script.Globals["Ease"] = UserData.CreateStatic<Ease>(); 
            
            var abilitiesHelper = new AbilitiesLuaHelper();
            script.Globals["abilitiesHelper"] = abilitiesHelper;
            
            script.Globals["Color"] = UserData.CreateStatic<Color>();
            
            // DoString runs the chunk, and its return value is converted to a delegate. That
            // delegate is what runs when the action executes.
            var luaFunction = script.DoString(lua).ToObject<Action<AbilityContext>>();
            DebugExit();
            return new ConstantObjectExpression(luaFunction);
        }

    }
}
