/*
 * Lets Lua scripts run through MoonSharp define map hero modifiers and roll escalating chances.
 * Init registers the interop types and delegate shapes, and must run before scripts use these
 * objects. Scripts call RegisterMapModifier with an id and a table, which ParseModifier turns into
 * a definition for registerAction. CheckChance stores a per-id attempt count in the ability
 * context, so each failure raises the odds.
 */
using System;
using Elrizo.Legends.Model.Game.Units.Abilities;
using Elrizo.Legends.Model.Metagame.Heroes;
using Elrizo.Legends.Model.Metagame.Scripts;
using Elrizo.Legends.Utils;
using MoonSharp.Interpreter;
using UnityEngine;

namespace Elrizo.Legends.Model.Metagame.Common
{
	public class MapModifierLuaParser
	{
		[MoonSharpHidden]
		public Action<MapHeroModifierDefinition> registerAction;
		
		[MoonSharpHidden]
		public static void Init()
		{
			UserData.RegisterType<MapModifierLuaParser>(InteropAccessMode.LazyOptimized);
			UserData.RegisterType<MapHeroModifierInstance>(InteropAccessMode.LazyOptimized);
			UserData.RegisterType<MapHeroModifierDefinition>(InteropAccessMode.LazyOptimized);
			UserData.RegisterType<ModifierData>(InteropAccessMode.LazyOptimized);
			UserData.RegisterType<IAbilityContext>(InteropAccessMode.LazyOptimized);
			
			ScriptHelper.RegisterSimpleAction<AbilityContext>();
			ScriptHelper.RegisterSimpleAction<AbilityContext, MapHeroModifierInstance>();
			ScriptHelper.RegisterSimpleFunc<Hero, bool>();
		}

		public void RegisterMapModifier(string id, Table table)
		{
			MapHeroModifierDefinition definition = ParseModifier(id, table);
			
			// registerAction must be assigned before any script registers a modifier.
			registerAction(definition);
		}

		[MoonSharpHidden]
		public MapHeroModifierDefinition ParseModifier(string id, Table table)
		{
			MapHeroModifierDefinition definition = new MapHeroModifierDefinition();
			definition.id = id;
			// Missing fields default to a null category and icon, level 0 and visible true.
			definition.category = table.TableValue("category", (string)null);
			definition.level = table.TableValue("level", 0);
			definition.icon = table.TableValue("icon", (string)null);
			definition.visible = table.TableValue("visible", true);

			var events = table.Get("events");
			if (!events.IsNil())
			{
				foreach (TablePair pair in events.Table.Pairs)
				{
					var key = pair.Key.String;
					// Each events entry maps an event name to a Lua function, converted into a
					// delegate taking the ability context and the modifier instance.
					Action<AbilityContext, MapHeroModifierInstance> value = pair.Value.ToObject<Action<AbilityContext, MapHeroModifierInstance>>();

					definition.eventExecutions.Add(key, value);
				}
			}
			
			return definition;
		}
		
		public bool CheckChance(IAbilityContext context, string id, float baseChance, float increment, float max)
		{
			var attemptsKey = id + "-attempts";
			var disabledKey = id + "-disabled";
			var attempts = context.GetInt(attemptsKey);
			// With base 0.1, increment 0.05 and max 0.3, two earlier failures give 0.2, and the
			// chance stays capped at 0.3 from four failures on.
			var percent = Mathf.Min(baseChance + (attempts * increment), max);
			var randomRoll = UnityEngine.Random.Range(0f, 1f);
			var disabled = context.GetFloat(disabledKey).FloatToBool();
			// Success leaves the attempt count unchanged; a disabled id always fails but still
			// increments its count.
			if (randomRoll < percent && !disabled)
			{
				Debug.LogFormat("CheckChance: SUCCESS -  {0} - attempts: {1} - chance:{2} - random: {3} - disabled: {4}",id, attempts, percent, randomRoll, disabled);
				return true;
			}
			
			attempts++;
			Debug.LogFormat("CheckChance: FAIL -  {0} - attempts: {1} - chance:{2} - random: {3} - disabled: {4}", id, attempts, percent, randomRoll, disabled);
			context.SetInt(attemptsKey, attempts);
			return false;
		}
	}
}
