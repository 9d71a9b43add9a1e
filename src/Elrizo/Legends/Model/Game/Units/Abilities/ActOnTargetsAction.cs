/*
 * Runs nested ability actions against the units that a target helper selects from the stage.
 * Execute evaluates the "Target" attribute, filters Stage.instance.units through it, and then runs
 * up to three optional action lists: one per matched unit, one when at least one unit matched, and
 * one when none did. Each list runs in a fresh read-only child context whose Parent is the
 * caller's context. GetParseConfig declares the same attribute keys that Execute reads, so a key
 * renamed in one place must be renamed in the other.
 */
using System.Collections.Generic;
using Elrizo.Legends.Common;
using Elrizo.Legends.Model.Common.Parsers;
using Elrizo.Legends.Utils;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
    public class ActOnTargetsAction : AbilityAction
    {
        /// <summary>
        /// Parsed attribute expressions keyed by the names in GetParseConfig; they are evaluated on
        /// every Execute, not once at construction.
        /// </summary>
        private readonly IDictionary<string, IExpression> attributes;
        
        public ActOnTargetsAction(IDictionary<string, IExpression> attributes)
        {
            this.attributes = attributes;
        }
        
        public override void Execute(AbilityContext context)
        {
            // "Target" is read through the indexer because it is the only attribute that is
            // neither optional nor defaulted; its value must be a UnitTargetHelper.
            var target = ((UnitTargetHelper)this.attributes["Target"].GetObject(context)).Execute(context);
            var iteratorName = (string)this.attributes.GetObject("IteratorName", context);
            // The three action lists are optional and may come back null; the null checks below
            // treat null as not configured.
            var actions = (List<AbilityAction>)this.attributes.GetObject("Actions", context);
            var actionsIfFound = (List<AbilityAction>)this.attributes.GetObject("ActionsIfFound", context);
            var actionsIfNotFound = (List<AbilityAction>)this.attributes.GetObject("ActionsIfNotFound", context);
            var iteratorIndexName = (string)this.attributes.GetObject("IteratorIndexName", context);
            // For example, if the filter keeps three units, Actions runs three times with indexes
            // 0, 1 and 2, ActionsIfFound runs once, and ActionsIfNotFound is skipped.
            List<Unit> units = target.Filter(Stage.instance.units);
            if (actions != null)
            {
                for(var i = 0;i < units.Count;i++)
                {
                    var unit = units[i];
                    // A new context per unit keeps one unit's iterator binding out of the next
                    // unit's pass and out of the caller's context.
                    var targetContext = new AbilityContext();
                    targetContext.SetObject(iteratorName, unit);
                    targetContext.ReadOnly = true;
                    targetContext.Parent = context;
                    // The index is only bound when the script names a variable for it.
                    if (iteratorIndexName != null)
                    {
                        targetContext.SetInt(iteratorIndexName, i);
                    }
                    
                    foreach (var action in actions)
                    {
                        action.Execute(targetContext);
                    }
                }
            }
            
            // ActionsIfFound runs once for the whole match set, after every per-unit pass has
            // finished.
            if (actionsIfFound != null && units.Count > 0)
            {
                var targetContext = new AbilityContext();
                // The matched list is always bound under the fixed name "foundUnits", independent
                // of IteratorName.
                targetContext.SetObject("foundUnits", units);
                targetContext.ReadOnly = true;
                targetContext.Parent = context;

                foreach (var action in actionsIfFound)
                {
                    action.Execute(targetContext);
                }
            }
            
            // With zero matches, the Actions loop does nothing, ActionsIfFound is skipped, and
            // only this list runs.
            if (actionsIfNotFound != null && units.Count == 0)
            {
                var targetContext = new AbilityContext();
                targetContext.ReadOnly = true;
                targetContext.Parent = context;

                foreach (var action in actionsIfNotFound)
                {
                    action.Execute(targetContext);
                }
            }
        }

        /// <summary>
        /// When IteratorName is omitted, each unit is bound as "#TARGET".
        /// </summary>
        public static ParseConfig GetParseConfig()
        {
            return new ParseConfig
            {
                type = typeof(ActOnTargetsAction),
                returnExpression = false,
                parameters = new Dictionary<string, ParseConfig>
                {
                    {"Target", new ParseConfig {kind = ExpressionKinds.generic_object_expression, extraParams = new() {nameof(UnitTargetHelper)}}},
                    {"Actions", new ParseConfig {kind = ExpressionKinds.action_list_expression, optional = true}},
                    {"ActionsIfFound", new ParseConfig {kind = ExpressionKinds.action_list_expression, optional = true}},
                    {"ActionsIfNotFound", new ParseConfig {kind = ExpressionKinds.action_list_expression, optional = true}},
                    {"IteratorName", new ParseConfig {kind = ExpressionKinds.generic_expression, defaultValue = "#TARGET"}},
                    {"IteratorIndexName", new ParseConfig {kind = ExpressionKinds.generic_expression, optional = true}},
                }
            };
        }
    }
}
