/*
 * Exposes modifier creation and application to Lua scripts run by MoonSharp. Init must run before
 * scripts use these types, because it registers the model classes for reflection-based interop and
 * makes the ScriptHelper registration for AbilityContext. RegisterModifier builds a Modifier whose
 * event handlers are Lua functions, attaches the shared container ability, and stores the modifier
 * in the global modifier table under its id. The Apply methods later look modifiers up there by id
 * and add a new ModifierInstance to a unit.
 */
using System;
using System.Collections.Generic;
using Elrizo.Legends.Model.Common;
using MoonSharp.Interpreter;
using UnityEngine;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Game.Units;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Model.Game.Units.Abilities;

namespace Elrizo.Legends.Model.Game.Units.Abilities.LuaParser
{
    public class AbilitiesLuaHelper
    {
        /// <summary>
        /// Wraps a script-provided delegate as an ability event execution; Execute runs it and
        /// always returns 0.
        /// </summary>
        public class AbilityEventExecutionLua : IAbilityEventExecution
        {
            private Action<AbilityContext> action;

            public AbilityEventExecutionLua(Action<AbilityContext> action)
            {
                this.action = action;
            }

            public int Execute(AbilityContext context)
            {
                action(context);
                return 0;
            }
        }

        /// <summary>
        /// MoonSharpHidden keeps this member out of the helper's script-visible surface.
        /// </summary>
        [MoonSharpHidden]
        public static void Init()
        {
            UserData.RegisterType<Modifier>(InteropAccessMode.Reflection);
            UserData.RegisterType<AbilityContext>(InteropAccessMode.Reflection);
            UserData.RegisterType<Unit>(InteropAccessMode.Reflection);
            UserData.RegisterType<Stats>(InteropAccessMode.Reflection);
            UserData.RegisterType<States>(InteropAccessMode.Reflection);
            UserData.RegisterType<List<UnitViewComponent>>(InteropAccessMode.Reflection);

            Elrizo.Legends.Model.Metagame.Scripts.ScriptHelper.RegisterSimpleAction<AbilityContext>();
        }

        public void RegisterModifier(string id, Table table)
        {
            Modifier modifier = CreateModifier(id, table);
            // Indexing throws KeyNotFoundException if the container ability is not defined;
            // registering an id that already exists replaces the stored modifier.
            Ability ability = AbilitiesDefinitions.instance.abilities["generic_modifier_container_ability"];
            modifier.Ability = ability;
            AbilitiesDefinitions.instance.ability_modifiers[id] = modifier;
        }       

        [MoonSharpHidden]
        public Modifier CreateModifier(string id, Table table)
        {
            Modifier modifier = new Modifier();
            // Every collection starts empty, so the modifier has no properties, states or tags,
            // and only its event handlers come from the table.
            modifier.propertiesAdditive = new Dictionary<string, IExpression>();
            modifier.propertiesMultiplicative = new Dictionary<string, IExpression>();
            modifier.modifierId = id;
            modifier.states = new Dictionary<string, int>();
            modifier.tags = new List<string>();
            modifier.eventExecutions = new Dictionary<string, IAbilityEventExecution>();
            modifier.autoRemoveTags = new List<string>();
            modifier.autoRemoveModifierIds = new List<string>();
            modifier.incompatibleStates = new List<string>();

            // The table needs an "events" table that maps event ids to Lua functions, and each
            // function is converted to an Action<AbilityContext>. Add cannot hit a duplicate here
            // because Lua table keys are unique.
            foreach (TablePair pair in table.Get("events").Table.Pairs)
            {
                string eventId = pair.Key.String;
                Action<AbilityContext> action = pair.Value.ToObject<Action<AbilityContext>>();

                modifier.eventExecutions.Add(eventId, new AbilityEventExecutionLua(action));
            }

            return modifier;
        }

        public void ApplyModifier(Unit unit, string modifierId)
        {
            // Uses a new empty context, no source and a duration of -1, the same values
            // ApplyModifierFromTable falls back to.
            ApplyModifierWithContext(unit, modifierId, new AbilityContext());
        }

        public void RemoveModifier(Unit unit, string modifierId)
        {
            unit.RemoveAllModifierWithId(modifierId);
        }

        public void ApplyModifierWithContext(Unit unit, string modifierId, AbilityContext context)
        {
            Modifier modifier = AbilitiesDefinitions.instance.ability_modifiers[modifierId];
            unit.AddModifier(new ModifierInstance(modifier, context), null, -1, "Cinematic");
        }

        public void ApplyModifierFromTable(Table table)
        {
            // unit, modifierId and context are read without defaults, while source falls back to
            // null and duration to -1.
            Unit target = table.TableValue<Unit>("unit");
            string modifierId = table.TableValue<string>("modifierId");
            AbilityContext context = table.TableValue<AbilityContext>("context");
            Unit source = table.TableValue<Unit>("source", null);
            int duration = table.TableValue<int>("duration", -1);

            // Throws KeyNotFoundException for an id that was never registered.
            Modifier modifier = AbilitiesDefinitions.instance.ability_modifiers[modifierId];
            target.AddModifier(new ModifierInstance(modifier, context), source, duration, "Cinematic");
        }

        public AbilityContext NewContext()
        {
            return new AbilityContext();
        }

        public void EndTurn()
        {
            Stage.instance.EndTurn();
        }       
    }
}
