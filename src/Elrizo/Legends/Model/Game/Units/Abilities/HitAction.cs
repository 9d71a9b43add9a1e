/*
 * Builds a hit from one unit to another and hands it to the stage, either queued or performed at
 * once. Execute evaluates every parameter, fills a new HitExecution's HitData with the source,
 * target and tags, and wraps the optional action lists and effect name in the execution's
 * logicInit, logicAfterConnect and logicAlways delegates. Those delegates run their actions in an
 * inner read-only context that exposes the hit under fixed names and has the caller's context as
 * its parent. GetParseConfig declares the parameters and attaches two validators: one checks tag
 * names and one requires at least one action list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elrizo.Legends.Model.Common.Parsers;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Game.FX;
using UnityEngine;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
    [GenerateParserHelper()]
    public class HitAction : AbilityAction
    {
        /// <summary>
        /// The public expression fields match the parse parameters one to one. Optional fields stay
        /// null when their parameter is absent, and both Execute and GlobalValidate rely on that.
        /// </summary>
        public IExpression sourceExpression;
        public IExpression targetExpression;
        public IExpression tagsExpression;
        public IExpression initActionsExpression;
        public IExpression actionsExpression;
        public IExpression alwaysActionsExpression;
        public IExpression effectNameExpression;
        public IExpression enqueueExpression;
        public IExpression backstabExpression;

        #region [Constructor]
        public HitAction(IDictionary<string, IExpression> attributes)
        {
            sourceExpression = attributes.GetValueOrDefault("Source", null);
            targetExpression = attributes.GetValueOrDefault("Target", null);
            tagsExpression = attributes.GetValueOrDefault("Tags", null);
            initActionsExpression = attributes.GetValueOrDefault("InitActions", null);
            actionsExpression = attributes.GetValueOrDefault("Actions", null);
            alwaysActionsExpression = attributes.GetValueOrDefault("AlwaysActions", null);
            effectNameExpression = attributes.GetValueOrDefault("EffectName", null);
            enqueueExpression = attributes.GetValueOrDefault("Enqueue", null);
            backstabExpression = attributes.GetValueOrDefault("Backstab", null);
        }
        #endregion

        #region [Execute]
        public override void Execute(AbilityContext context)
        {
            // A new execution and HitData are built on every call, so each hit carries its own
            // tags, units and callbacks.
            HitExecution execution = new HitExecution
            {
                hitData = new HitData()
            };
            Unit target = (Unit)targetExpression.GetObject(context);
            Unit source = (Unit)sourceExpression.GetObject(context);
            // Tags are optional: a missing Tags list becomes an empty one so BACKSTAB can still be
            // added below.
            var tags = (List<string>)tagsExpression?.GetObject(context) ?? new List<string>();
            // The action lists and effect name are optional, hence the null-conditional reads;
            // Source, Target, Enqueue and Backstab always have an expression because of defaults
            // or required parsing.
            var initActions = (List<AbilityAction>)initActionsExpression?.GetObject(context);
            var actions = (List<AbilityAction>)actionsExpression?.GetObject(context);
            var alwaysActions = (List<AbilityAction>)alwaysActionsExpression?.GetObject(context);
            var effectName = (string)effectNameExpression?.GetObject(context);
            bool enqueue = Util.FloatToBool(enqueueExpression.GetFloat(context));
            bool backstab = Util.FloatToBool(backstabExpression.GetFloat(context));

            // BACKSTAB is not in the list that ValidateTags accepts, so an authored Tags list
            // cannot contain it; it reaches HitData only through the Backstab parameter.
            if (backstab)
            {
                tags.Add("BACKSTAB");
            }
            
            execution.hitData.tags = tags;
            execution.hitData.target = target;
            execution.hitData.source = source;
            
            // The inner context binds HITTARGET, HITSOURCE, HITEXECUTION and HIT for the nested
            // actions. HITEXECUTION and HIT refer to the same execution and HitData objects that
            // are passed to the stage below.
            var innerContext = new AbilityContext();
            innerContext.SetObject("HITTARGET", execution.hitData.target);
            innerContext.SetObject("HITSOURCE", execution.hitData.source);
            innerContext.SetObject("HITEXECUTION", execution);
            innerContext.SetObject("HIT", execution.hitData);
            innerContext.ReadOnly = true;
            innerContext.Parent = context;
            
            // The action lists are evaluated once, above; each delegate only captures its list and
            // innerContext and runs those actions when the stage invokes it.
            if (initActions != null)
            {
                execution.logicInit = delegate(HitExecution hitExecution)
                {
                    foreach (var action in initActions)
                    {
                        action.Execute(innerContext);
                    }
                };
            }

            if (actions != null)
            {
                execution.logicAfterConnect = delegate(HitExecution hitExecution)
                {
                    foreach (var action in actions)
                    {
                        action.Execute(innerContext);
                    }
                };
            }
            
            // logicAlways is installed when there is an AlwaysActions list, an effect name, or
            // both. Inside it the effect is attached first and the actions run after it.
            if (alwaysActions != null || !string.IsNullOrEmpty(effectName))
            {
                execution.logicAlways = delegate (HitExecution hitExecution)
                {
                    if (!string.IsNullOrEmpty(effectName))
                    {
                        // The effect is attached to hitExecution.hitData.target as read when the
                        // delegate runs, taken from the execution passed in rather than from the
                        // local target variable.
                        FXManager.Instance.AddFXMegaIndependentToUnit(effectName, hitExecution.hitData.target);
                    }
                    
                    if (alwaysActions != null)
                    {
                        foreach (var action in alwaysActions)
                        {
                            action.Execute(innerContext);
                        }
                    }
                };
            }
            
            // Enqueue defaults to 1 in the queued parse config and to 0 otherwise. QueueHit and
            // DoHit both receive the same fully wired execution.
            if (enqueue)
            {
                Stage.instance.QueueHit(execution);
            }
            else
            {
                Stage.instance.DoHit(execution);
            }
        }
        #endregion
        
        #region [GetParseConfig]
        /// <summary>
        /// The parameterless form gives the non-queued configuration; the queued flag changes only
        /// the default of Enqueue.
        /// </summary>
        public static ParseConfig GetParseConfig()
        {
            return GetParseConfig(false);
        }

        public static ParseConfig GetParseConfig(bool queued)
        {
            return new ParseConfig
            {
                type = typeof(HitAction),
                returnExpression = false,
                parameters = new Dictionary<string, ParseConfig>()
                {
                    {"Source", new ParseConfig
                        {
                            kind = "GENERIC_EXPRESSION",
                            defaultValue = "%SOURCE"
                        }
                    },
                    {"Target", new ParseConfig
                        {
                            kind = "GENERIC_EXPRESSION"
                        }
                    },
                    {"Tags", new ParseConfig
                        {
                            kind = "GENERIC_EXPRESSION",
                            optional = true,
                            validate = ValidateTags
                        }
                    },
                    {"InitActions", new ParseConfig
                        {
                            kind = "ACTION_LIST_EXPRESSION",
                            optional = true
                        }
                    },
                    {"Actions", new ParseConfig
                        {
                            kind = "ACTION_LIST_EXPRESSION",
                            optional = true
                        }
                    },
                    {"AlwaysActions", new ParseConfig
                        {
                            kind = "ACTION_LIST_EXPRESSION",
                            optional = true
                        }
                    },
                    {"EffectName", new ParseConfig
                        {
                            kind = "STRING_EXPRESSION",
                            optional = true
                        }
                    },
                    {
                        "Enqueue", new ParseConfig
                        {
                            kind = "GENERIC_EXPRESSION",
                            defaultValue = queued ? "1" : "0"
                        }
                    },
                    {
                        "Backstab", new ParseConfig
                        {
                            kind = "GENERIC_EXPRESSION",
                            defaultValue = "%BACKSTAB"
                        }
                    }
                },
                validate = GlobalValidate
            };
        }

        /// <summary>
        /// It casts arg4 to HitAction and reads its fields, so it needs the constructed instance.
        /// It rejects a hit with no InitActions, Actions or AlwaysActions, and an EffectName alone
        /// still fails even though it would install logicAlways.
        /// </summary>
        private static void GlobalValidate(ParseConfig arg1, string arg2, Dictionary<string, IExpression> arg3, object arg4)
        {
            var instance = (HitAction) arg4;
            if (instance.actionsExpression == null && instance.alwaysActionsExpression == null && instance.initActionsExpression == null)
            {
                throw new Exception("HitAction needs at least one action list defined");
            }
        }

        /// <summary>
        /// Checks an authored Tags list against a fixed set at parse time. The expression is
        /// evaluated with a null context, so Tags must be computable without one, and it must yield
        /// a List&lt;string&gt;. Matching is exact and case-sensitive: Tags MELEE and melee throw
        /// with a message ending in melee, and several bad tags are joined with a pipe.
        /// </summary>
        private static void ValidateTags(ParseConfig parseConfig, string parameter, Dictionary<string, IExpression> expressions, object instance)
        {
            IExpression expression = ((IDictionary<string, IExpression>) expressions).GetValueOrDefault(parameter, null);
            // With no Tags parameter there is nothing to check, which fits the parameter's
            // optional flag.
            if (expression == null) return;
            
            var actualTags = (List<string>) expression.GetObject(null);
            var validTags = new[] {
                "MELEE",
                "TARGETED",
                "PROJECTILE",
                "MAGICAL",
                "AOE",
                "MODIFIER",
                "ENVIRONMENTAL",
                "RAY",
                "REFLECTED",
                "INTERNAL",
                "FREEZEDAMAGE",
                "BURNDAMAGE",
                "CANTBEBLOCKED",
                "CANTBEDODGED",
                "CANTBESHIELDED",
                "GLARE_SUPER_RAY",
                "GLARE_TOWER_OR_CRYSTAL",
                "HEX_BLAST_FIRST_TIME"
            };

            var actualInvalidTags = actualTags.Where(s => !validTags.Contains(s)).ToArray();
            if (actualInvalidTags.Length > 0)
            {
                throw new Exception("HitAction is using invalid Tags: " + String.Join("|", actualInvalidTags));
            }
        }
        #endregion

    }
}
