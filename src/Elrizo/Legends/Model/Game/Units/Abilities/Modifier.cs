/*
 * Holds a modifier's configuration and sends named events to registered IAbilityEventExecution
 * handlers, keyed by event id string.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
	public class Modifier
	{
		Ability ability;
		AbilityContext executionContext;

		public bool isPassive;
		public string mapMapping;
		public IDictionary<string, IExpression> propertiesAdditive;
		public IDictionary<string, IExpression> propertiesMultiplicative;
		public IDictionary<string, int> states;
		public string modifierId;
		public string ModifierFXName;
		public string AnimationOverride;
		public int AnimationOverridePriority;
		public List<string> tags;
		public List<string> autoRemoveTags;
		public List<string> autoRemoveModifierIds;
		public List<string> incompatibleStates;
		public string incompatibleIcon;
		public string Icon;
		public float IconPriority;
		public bool stayOnDeath;
		public string LocalizationId;


		/// <summary>
		/// OnEvent and ListensToEvent both use this dictionary, so a key registered here makes
		/// ListensToEvent true and gives OnEvent a handler to run.
		/// </summary>
		public IDictionary<string, IAbilityEventExecution> eventExecutions = new Dictionary<string, IAbilityEventExecution>();

		/// <summary>
		/// Returns the handler's Execute result for the given context. An id with no registered
		/// handler returns 0, the same number a handler may return.
		/// </summary>
		public int OnEvent(string eventId, AbilityContext context)
		{
			if(eventExecutions.TryGetValue(eventId, out IAbilityEventExecution execution))
			{
				return execution.Execute(context);
			}
			return 0;
		}

		/// <summary>
		/// Plain read and write access to the private ability field.
		/// </summary>
		public Ability Ability
		{
			get => ability;
			set => ability = value;
		}

		public bool ListensToEvent(string eventKey)
		{
			return this.eventExecutions.ContainsKey(eventKey);
		}
	}
}
