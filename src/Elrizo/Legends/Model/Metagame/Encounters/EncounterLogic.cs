/*
 * Holds one encounter's named cinematics and dialogs along with its ability contexts and init
 * callback. Lookups return null for unknown names, and additions throw on duplicate names.
 */
using System;
using System.Collections.Generic;
using Elrizo.Legends.Model.Game;
using Elrizo.Legends.Model.Game.Units.Abilities;
using Elrizo.Legends.Model.Metagame.Dialogs;
using Elrizo.Legends.Model.Metagame.Scripts;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Utils;
using Elrizo.Legends.View.Utils.Random;
using UnityEngine;

namespace Elrizo.Legends.Model.Metagame.Encounters
{
	public class EncounterLogic
	{
		public Dictionary<string, Cinematic> events = new Dictionary<string, Cinematic>();
		public Dictionary<string, Dialog> dialogs = new Dictionary<string, Dialog>();
		public AbilityContext encounterContext = new AbilityContext();
		public AbilityContext roomContext;
		public Action init;
		
		public const string ON_START  = "OnStart";
		public const string ON_END    = "OnEnd";
		public const string ON_LOSE   = "OnLose";
		public const string ON_END_TURN   = "OnEndTurn";

		public Cinematic GetCinematic(string name)
		{
			// A null key would make the dictionary lookup throw, so a null name returns null
			// instead.
			if (name == null)
			{
				return null;
			}
			return events.GetValueOrDefault(name, null);
		}
		
		public void AddCinematic(string name, Cinematic cinematic)
		{
			// The cinematic takes its key as its name before it is stored, and Add throws if the
			// name is already used.
			cinematic.name = name;
			events.Add(name, cinematic);
		}
		
		public Dialog GetDialog(string name)
		{
			return dialogs.GetValueOrDefault(name, null);
		}
		
		public void AddDialog(string name, Dialog dialog)
		{
			dialogs.Add(name, dialog);
		}

		public string queueCinematic;

		public void ReplaceCinematic(string cinematicIdOld, string cinematicIdNew)
		{
			// Both ids then refer to the same Cinematic instance, which keeps the new id as its
			// name; the new id must already exist, or the indexer throws.
			events[cinematicIdOld] = events[cinematicIdNew];
		}
	}
}
