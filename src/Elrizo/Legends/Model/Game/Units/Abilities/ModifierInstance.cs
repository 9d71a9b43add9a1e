/*
 * Holds one live application of a modifier definition to a target unit: built with a parameter
 * context, switched on by ModifierAdded and switched off by ModifierRemoved. Adding gives the
 * instance an id and links the contexts (event context, then source/target context, then params
 * context, then the ability's configuration context). It then applies stat changes and state
 * flags, fires "OnAdded", and attaches FX and an animation override. Removal undoes the stats and
 * states, fires "OnRemoved", and drops the FX and override. Each "OnTurnFinished" event counts the
 * duration down, and at zero the instance asks its target to remove it.
 */
using System;
using System.Collections.Generic;
using Elrizo.Legends.View.Game.FX;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
    public class ModifierInstance
    {
        /// <summary>
        /// Static counter shared by every instance and bumped once per ModifierAdded, so the ids
        /// "modifierId-N" differ between instances of the same modifier.
        /// </summary>
        private static int instanceNumber;

        /// <summary>
        /// Key under which this instance's stat modifier and animation override are registered, so
        /// undo can find exactly these entries.
        /// </summary>
        private string instanceId;
        private Modifier modifier;
        private Unit source;
        public Unit target;
        public AbilityContext sourceTargetContext = new AbilityContext();
        /// <summary>
        /// Decremented on each "OnTurnFinished" and tested for exactly 0. A start of 2 removes on
        /// the second turn end, while a start of 0 or below never reaches 0.
        /// </summary>
        private int durationCounter;
        private AbilityContext paramsContext;
        
        public FXMegaController fx;
        /// <summary>
        /// Only stores its arguments; nothing is linked to a unit until ModifierAdded runs
        /// SetupContexts.
        /// </summary>
        public ModifierInstance(Modifier modifier, AbilityContext paramsContext)
        {
            this.modifier = modifier;
            this.paramsContext = paramsContext;
        }
        
        public void ModifierAdded(Unit source, Unit target, int duration)
        {
            // The id must exist before the stat modifier and the animation override are
            // registered, because both are keyed by it.
            instanceId = CreateInstanceId();
            durationCounter = duration;
            this.target = target;
            this.source = source;
            // Contexts are linked before properties are applied because the property expressions
            // are evaluated against sourceTargetContext.
            SetupContexts(source, target);
            ApplyModifierProperties();
            ApplyModifierState();
            OnEvent("OnAdded",new AbilityContext());
            AddFX();
            AddAnimationOverride();
        }

        public void SetupContexts(Unit source, Unit target)
        {
            sourceTargetContext.SetObject("SOURCE", source);
            sourceTargetContext.SetObject("TARGET", target);
            sourceTargetContext.SetObject("MODIFIERINSTANCE", this);
            sourceTargetContext.ReadOnly = true;
            //It's more costy to set the parent every time OnEvent is called, but we need to have the parent openened in runtime
            //and in DistanceEffect creates a separate context for this
            sourceTargetContext.Parent = paramsContext;
            // Completes the chain so that params lookups can reach the ability's configuration
            // context.
            paramsContext.Parent = modifier.Ability.GetConfigurationContext();
        }

        public int OnEvent(string eventId, AbilityContext context)
        {
            // Overwrites any parent the caller's context already had on every call.
            context.Parent =  sourceTargetContext;
            int value = modifier.OnEvent(eventId, context);
            // The countdown runs after the modifier has handled the event, so the last turn's
            // handler still sees the instance attached.
            if (eventId == "OnTurnFinished")
            {
                durationCounter--;
                if (durationCounter == 0)
                {
                    target.RemoveModifier(this);
                }
            }

            return value;
        }
        
        public void ModifierRemoved()
        {
            UndoModifierProperties();
            UndoModifierState();
            OnEvent("OnRemoved", new AbilityContext());
            RemoveFX();
            RemoveAnimationOverride();
        }

        private void ApplyModifierProperties()
        {
            // With no additive and no multiplicative entries, no StatModifier is registered at
            // all.
            if (modifier.propertiesAdditive.Count == 0 && modifier.propertiesMultiplicative.Count == 0)
            {
                return;
            }
            
            StatModifier stat = new StatModifier(instanceId);
            foreach (KeyValuePair<string,IExpression> pair in modifier.propertiesAdditive)
            {
                string key = pair.Key;
                // Each expression is evaluated once, at add time; later changes to the values it
                // reads do not update the applied stat.
                float value = pair.Value.GetFloat(sourceTargetContext); 
                stat.AddAdditive(key, value);
            }
            
            foreach (KeyValuePair<string,IExpression> pair in modifier.propertiesMultiplicative)
            {
                string key = pair.Key;
                float value = pair.Value.GetFloat(sourceTargetContext); 
                stat.AddMultiplicative(key, value);
            }
            
            target.stats.ApplyModifier(stat);
        }

        private void UndoModifierProperties()
        {
            target.stats.UndoModifier(instanceId);
        }

        private void ApplyModifierState()
        {
            if (modifier.states == null)
            {
                return;
            }

            ApplyModifierStateHelper(+1);
        }

        private void UndoModifierState()
        {
            if (modifier.states == null)
            {
                return;
            }

            ApplyModifierStateHelper(-1);
        }

        /// <summary>
        /// multiplier is +1 to apply and -1 to undo. A configured 1 enables the state on add and
        /// disables it on undo, while -1 does the reverse. Any other value, such as 2 (giving 2 or
        /// -2), throws, and the message reports the configured value.
        /// </summary>
        private void ApplyModifierStateHelper(int multiplier)
        {
            foreach (KeyValuePair<string, int> pair in modifier.states)
            {
                string key = pair.Key;
                int value = pair.Value * multiplier;
                if (value == 1)
                {
                    target.states.Enable(key);
                }
                else if (value == -1)
                {
                    target.states.Disable(key);
                }
                else
                {
                    throw new Exception(string.Format("Modifier State not valid: {0} = {1}", key, pair.Value));
                }
            }
        }
        
        private string CreateInstanceId()
        {
            // Post-increment, so the first instance gets suffix 0, as in "X-0".
            int value = instanceNumber++;
            return modifier.modifierId + "-" + value;
        }

        public string ModifierId => modifier.modifierId;
        public void AddFX()
        {
            if (modifier.ModifierFXName == null)
            {
                return;
            }
            // Without a valid manager the error is logged and fx stays null, so RemoveFX later
            // does nothing.
            if (!FXManager.IsInstanceValid)
            {
                UnityEngine.Debug.LogErrorFormat("FXMANAGER NOT INITIALIZED WHEN INSTANTIATING: {0}", modifier.ModifierFXName);
                return;
            }
            fx = FXManager.Instance.AddFXMegaIndependentToUnit(modifier.ModifierFXName, target, null);
        }

        public void RemoveFX()
        {
            if (fx != null)
            {
                fx.StopFX();
                fx = null;
            }
        }

        public void AddAnimationOverride()
        {
            if (modifier.AnimationOverride == null)
            {
                return;
            }
            // instanceId lets the view remove this exact override even when several modifiers
            // override animations.
            target.unitView.OverrideAnimation(modifier.AnimationOverride, instanceId, modifier.AnimationOverridePriority);
        }
        
        public void RemoveAnimationOverride()
        {
            if (modifier.AnimationOverride == null)
            {
                return;
            }
            target.unitView.RemoveOverrideAnimation(instanceId);
        }

        public bool ListensToEvent(string eventKey)
        {
            return modifier.ListensToEvent(eventKey);
        }

        public List<string> Tags => modifier.tags;
        public bool IsPassive => modifier.isPassive;

        /// <summary>
        /// Resets only the countdown; applied stats and states are left untouched, and the refresh
        /// is reported to the combat log.
        /// </summary>
        public void Refresh(int duration, string instigator)
        {
            durationCounter = duration;
            CombatLog.instance.ReportModifierRefreshed(target, ModifierId, instigator);
        }

        public int DurationCounter => durationCounter;

        /// <summary>
        /// Swaps the definition and re-parents the params context to the new ability's
        /// configuration; stats and states already applied are not reapplied.
        /// </summary>
        public void Reload(Modifier newModifier)
        {
            modifier = newModifier;
            paramsContext.Parent =  modifier.Ability.GetConfigurationContext();    
        }
        public string InstanceId => instanceId;

        public Modifier Modifier => modifier;

        public string Icon => modifier.Icon;
        
        public float IconPriority => modifier.IconPriority;
        
        public bool StayOnDeath => modifier.stayOnDeath;

        public float ResolveFloatVariable(string variableName)
        {
            // Looked up through sourceTargetContext, so variables can come from anywhere along its
            // context chain.
            object variable = sourceTargetContext.GetObject(variableName);
            if (variable is IExpression expression)
            {
                return expression.GetFloat(sourceTargetContext);
            }
            
            if (variable == null)
            {
                UnityEngine.Debug.LogError("SkillTooltip: Error while solving variable " + variableName + " in modifier $" + modifier.modifierId);
                // A missing variable is logged and returns 999.
                return 999;
            }
            return (float)Convert.ToDouble(variable);
        }

        public string ResolveStringVariable(string variableName)
        {
            // Gives null when the variable is absent or is not a string.
            return sourceTargetContext.GetObject(variableName) as string;
        }
    }
}
