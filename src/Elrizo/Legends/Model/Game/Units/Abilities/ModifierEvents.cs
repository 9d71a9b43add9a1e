/*
 * Defines named string ids for game events and collects all of them into allEvents through
 * reflection when the class is initialized.
 */
using System.Collections.Generic;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
	public static class ModifierEvents
	{
		public const string ON_ABILITY_START = "OnAbilityStart";
		public const string ON_ABILITY_ACTION = "OnAbilityAction";
		public const string ON_ABILITY_END = "OnAbilityEnd";
		public const string ON_ATTACK_START = "OnAttackStart";
		public const string ON_ATTACK_ACTION = "OnAttackAction";
		public const string ON_ATTACK_END = "OnAttackEnd";
		public const string ON_MODIFIER_ADDED = "OnAdded";
		public const string ON_MODIFIER_REMOVED = "OnRemoved";
		public const string ON_ATTACKED = "OnAttacked";
		public const string ON_DAMAGED = "OnDamaged";
		public const string ON_UNIT_DAMAGED = "OnUnitDamaged";
		public const string ON_TURN_STARTED = "OnTurnStarted";
		public const string ON_TURN_FINISHED = "OnTurnFinished";
		public const string ON_TURN_STARTED_GLOBAL = "OnTurnStartedGlobal";
		public const string ON_TURN_FINISHED_GLOBAL = "OnTurnFinishedGlobal";
		public const string ON_END_TURN_SKILL_CHECK = "OnEndTurnSkillCheck";
		public const string ON_PRE_ATTACK = "OnPreAttack";
		public const string ON_POST_ATTACK = "OnPostAttack";
		public const string ON_ATTACK = "OnAttack";
		public const string ON_UNIT_MOVED = "OnUnitMoved";
		public const string ON_UNIT_LEAVING_NODE = "OnUnitLeavingNode";
		public const string ON_UNIT_ENTERED_NODE = "OnUnitEnteredNode";
		public const string ON_PRE_HIT_GLOBAL = "OnPreHitGlobal";
		public const string ON_PRE_HIT = "OnPreHit";
		public const string ON_HIT_START = "OnHitStart";
		public const string ON_HIT_PRE_PROCESS_DAMAGES = "OnHitPreProcessDamages";
		public const string ON_HIT_PRE_PROCESS_DAMAGES_GLOBAL = "OnHitPreProcessDamagesGlobal";
		public const string ON_HIT_PRE_RESULT = "OnHitPreResult";
		public const string ON_HIT_PRE_RESULT_GLOBAL = "OnHitPreResultGlobal";
		public const string ON_HIT_END = "OnHitEnd";
		public const string ON_POST_HIT = "OnPostHit";
		public const string ON_POST_HIT_GLOBAL = "OnPostHitGlobal";
		public const string ON_UNIT_DIED_GLOBAL = "OnUnitDiedGlobal";
		public const string ON_UNIT_HEALED_GLOBAL = "OnUnitHealedGlobal";
		public const string ON_PROJECTILE_HIT_UNIT = "OnProjectileHitUnit";
		public const string ON_PROJECTILE_MISSED_UNIT = "OnProjectileMissedUnit";
		public const string ON_PROJECTILE_DESTINATION_REACHED = "OnProjectileDestinationReached";
		public const string ON_VICTORY = "OnVictory";
		public const string ON_DEFEAT = "OnDefeat";
		public const string ON_FIGHT_FINISHED = "OnFightFinished";
		public const string ON_START_FIGHT = "OnStartFight";
		public const string ON_UNIT_SPAWNED_GLOBAL = "OnUnitSpawnedGlobal";

		/// <summary>
		/// Filled once by the static constructor with the values of the 42 string constants above.
		/// </summary>
		public static List<string> allEvents;
		/// <summary>
		/// Runs before the first access to allEvents. Reading a const on its own does not trigger
		/// it, because const values are compiled into the code that reads them.
		/// </summary>
		static ModifierEvents()
		{
			List<string> ids = new List<string>();
		   	// GetFields with no binding flags returns the public static and instance fields,
		   	// consts included. Reflection does not guarantee declaration order, so allEvents
		   	// should not be treated as ordered.
		   	foreach(System.Reflection.FieldInfo field in typeof(ModifierEvents).GetFields())
			{
		        // The type test keeps only string fields, which excludes allEvents itself, a
		        // List<string>. Any new public string field added to this class joins the list
		        // automatically.
		        if (field.FieldType == typeof(string))
				{
		        	// A null instance works here because consts are static.
		        	ids.Add((string)field.GetValue(null));
				}
			}
			allEvents = ids;
		}
	}
}
