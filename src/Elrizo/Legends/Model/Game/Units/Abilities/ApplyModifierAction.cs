/*
 * Applies a named modifier from AbilitiesDefinitions to a target unit, or refreshes a copy the
 * target already has. Execute evaluates the name, target, source, parameters and refresh flag,
 * then looks the name up in ability_modifiers. If the refresh flag is on and the target already
 * holds an instance with that id, it refreshes that instance's duration. In every other case it
 * adds a new ModifierInstance built from the modifier and a parameter context. An unknown modifier
 * name throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elrizo.Legends.Common;
using Elrizo.Legends.Model.Common.Parsers;
using Elrizo.Legends.Utils;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
    public class ApplyModifierAction : AbilityAction
    {
        private readonly IDictionary<string, IExpression> attributes;

        public ApplyModifierAction(IDictionary<string, IExpression> attributes)
        {
            this.attributes = attributes;
        }

        public override void Execute(AbilityContext context)
        {
            // The name is converted with ToString, so any object the expression returns is used as
            // its string form.
            var modifierName = attributes[ModifierKeyWords.ModifierName].GetObject(context).ToString();
            var target = (Unit)attributes[AbilityFunctionsParams.Target].GetObject(context);
            var source = (Unit)attributes[ModifierKeyWords.Source].GetObject(context);
            var modifierParams = (ParamTypesDefinitions)attributes[ModifierKeyWords.Params].GetObject(context);
            // The parameter context is built from the caller's context and the modifier's Params
            // before the lookup, and is only used when a new instance is created.
            var paramsContext = ParamsToCurrentAbilityContext.Instantiate(context, modifierParams);
            var refresh = attributes[ModifierKeyWords.Refresh].GetFloat(context).FloatToBool();

            if (AbilitiesDefinitions.instance.ability_modifiers.TryGetValue(modifierName, out var modifier))
            {
                // Duration is only evaluated once the modifier exists; when omitted it is "-1",
                // from GetParseConfig.
                var duration = attributes[ModifierKeyWords.Duration].GetInt(context);
                // Only the first instance with a matching ModifierId is considered for a refresh.
                var existingModifierInstance = target.modifiers.FirstOrDefault(instance => instance.ModifierId == modifierName);

                if (existingModifierInstance != null && refresh)
                {
                    existingModifierInstance.Refresh(duration, ActionContextId);
                }
                else
                {
                    // This branch also runs when the target already has the modifier but Refresh
                    // is 0, so the target then holds a second instance.
                    target.AddModifier(new ModifierInstance(modifier, paramsContext), source, duration, ActionContextId);
                }
            }
            else
            {
                // A name with no entry in ability_modifiers stops the action with an exception
                // instead of doing nothing.
                throw new Exception("Could not find modifier " + modifierName);
            }
        }

        public static ParseConfig GetParseConfig()
        {
            return new ParseConfig
            {
                type = typeof(ApplyModifierAction),
                returnExpression = false,
                parameters = new Dictionary<string, ParseConfig>
                {
                    {ModifierKeyWords.Source, new ParseConfig {kind = ExpressionKinds.generic_expression, defaultValue = "%SOURCE"}},
                    {AbilityFunctionsParams.Target, new ParseConfig {kind = ExpressionKinds.generic_expression}},
                    {ModifierKeyWords.ModifierName, new ParseConfig {kind = ExpressionKinds.string_expression}},
                    {ModifierKeyWords.Duration, new ParseConfig {kind = ExpressionKinds.generic_expression, defaultValue = "-1"}},
                    {ModifierKeyWords.Params, new ParseConfig {kind = ExpressionKinds.custom_params_expression, defaultValue = ""}},
                    {ModifierKeyWords.Refresh, new ParseConfig {kind = ExpressionKinds.generic_expression, defaultValue = "0"}}
                }
            };
        }
    }
}
