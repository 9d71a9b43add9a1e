/*
 * Spawns a visual effect on a unit or at a world position through FXManager, and then reports an
 * FX tick to the turn action controller. Whether the effect name contains "Mega" selects the FX
 * manager call; for units, the Dependant flag does too. Independent mega effects on units can have
 * their attach points remapped. The resulting controller can also be stored on a modifier
 * instance. An empty effect name returns early, before any FX or tick.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elrizo.Legends.Common;
using Elrizo.Legends.Model.Common.Parsers;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Game.FX;
using UnityEngine;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
    public class AttachEffectAction : AbilityAction
    {
        private readonly IDictionary<string, IExpression> attributes;
        
        public AttachEffectAction(IDictionary<string, IExpression> attributes)
        {
            this.attributes = attributes;
        }
        
        public override void Execute(AbilityContext context)
        {
            var effectName = this.attributes[AbilityFunctionsParams.EffectName].GetObject(context).ToString();
            var target = this.attributes[AbilityFunctionsParams.Target].GetObject(context);
            // Dependant and Flipped default to false when their attributes are absent, because
            // they are optional and have no parse default.
            var attachDependant = attributes.GetValueOrDefault(AbilityFunctionsParams.Dependant)?.GetFloat(context).FloatToBool() ?? false;
            var flipped = attributes.GetValueOrDefault(AbilityFunctionsParams.Flipped)?.GetFloat(context).FloatToBool() ?? false;
            // ReplaceAttach is read as a flat list of old and new attach-point pairs.
            var replaceAttach = (List<string>)attributes.GetObject(AbilityFunctionsParams.ReplaceAttach, context);
            var modifierInstance = (ModifierInstance)attributes.GetObject(AbilityFunctionsParams.Modifier, context);

            // Returning here also skips the FX tick at the end.
            if (string.IsNullOrEmpty(effectName))
            {
                return;
            }
            
            // Any target that is not a Unit is unboxed as a Vector3, so another type there makes
            // the cast throw.
            if (target is Unit)
            {
                if (effectName.Contains("Mega"))
                {
                    // The dependant path ignores ReplaceAttach and does not store a controller on
                    // the modifier.
                    if (attachDependant)
                    {
                        MonoSingleton<FXManager>.Instance.AddFXMegaToUnit(effectName, (Unit)target);
                    }
                    else
                    {
                        Action<FXMegaComponent> fxModifierAction = null;
                        if (replaceAttach != null)
                        {
                            fxModifierAction = component =>
                            {
                                // Pairs are read as [old0, new0, old1, new1, ...], and an odd
                                // trailing entry is ignored: ["Hand", "Head", "Feet"] gives one
                                // pair. Pairs are applied in order, so ["A", "B", "B", "C"] moves
                                // an "A" point to "B" and then on to "C".
                                for (int i = 0; i < replaceAttach.Count/2; i++)
                                {
                                    var attachPointOld = replaceAttach[i*2];
                                    var attachPointNew = replaceAttach[i*2+1];
                                    foreach (var action in component.actions)
                                    {
                                        if (attachPointOld.Equals(action.attachPoint))
                                        {
                                            action.attachPoint = attachPointNew;
                                        }
                                    }
                                }
                            };
                        }
                        var controller =
                            MonoSingleton<FXManager>.Instance.AddFXMegaIndependentToUnit(effectName, (Unit)target, fxModifierAction);
                        // Storing the controller lets the modifier instance reach the effect it
                        // spawned.
                        if (modifierInstance != null)
                        {
                            modifierInstance.fx = controller;
                        }
                    }
                }
                else
                {
                    MonoSingleton<FXManager>.Instance.AddFXToUnit(effectName, (Unit)target);
                }
            }
            else
            {
                if (effectName.Contains("Mega"))
                {
                    // Flipped only affects mega effects placed at a position.
                    MonoSingleton<FXManager>.Instance.AddFXMegaIndependentToPosition(effectName, (Vector3)target, flipped);
                }
                else
                {
                    MonoSingleton<FXManager>.Instance.AddFXToPoint(effectName, (Vector3)target);
                }   
            }
            
            // The tick fires for every effect that gets this far, whatever path spawned it.
            Stage.instance.turnActionController.Tick(new TurnActionController.TickInfo
            {
                type = TurnActionController.TickInfoType.FX,
                position = Vector3.zero,
                referenceGameobject = null,
                infoOnly = false
            });
        }

        /**
         * GetParseConfig defines the current action type and every parameter used by it
         **/
        public static ParseConfig GetParseConfig()
        {
            return new ParseConfig
            {
                type = typeof(AttachEffectAction),
                returnExpression = false,
                parameters = new Dictionary<string, ParseConfig>
                {
                    {AbilityFunctionsParams.Target, new ParseConfig {kind = ExpressionKinds.generic_expression}},
                    {AbilityFunctionsParams.EffectName, new ParseConfig {kind = ExpressionKinds.string_expression}},
                    {AbilityFunctionsParams.Dependant, new ParseConfig {kind = ExpressionKinds.generic_expression, optional = true}},
                    {AbilityFunctionsParams.ReplaceAttach, new ParseConfig {kind = ExpressionKinds.generic_expression, optional = true}},
                    {AbilityFunctionsParams.Modifier, new ParseConfig {kind = ExpressionKinds.generic_expression, optional = true}},
                    {AbilityFunctionsParams.Flipped, new ParseConfig {kind = ExpressionKinds.generic_expression, optional = true}},
                }
            };
        }
    }
}
