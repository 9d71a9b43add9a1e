/*
 * Fronts encounter setup and queries, sending each to the arena manager when an arena is being
 * played and to the hero, map or guild managers otherwise. StartEncounters creates the non-arena
 * random provider and a fresh room context. It must run before Random is used outside the arena
 * and before LoadEncounterLogic, which passes that context to the loaded logic. In the arena, the
 * score HUD is refreshed after combat starts and after each summary increment.
 */
using System.Collections.Generic;
using System.Linq;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Model.Game.Units.Abilities;
using Elrizo.Legends.Model.Metagame.Adventures;
using Elrizo.Legends.Model.Metagame.Arena;
using Elrizo.Legends.Model.Metagame.Dialogs;
using Elrizo.Legends.Model.Metagame.Heroes;
using Elrizo.Legends.Model.Metagame.Map;
using Elrizo.Legends.Model.Metagame.Map.Quests;
using Elrizo.Legends.Model.Metagame.Scripts;
using Elrizo.Legends.Services.Platform;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View;
using Elrizo.Legends.View.Utils.Random;
using UnityEngine;

namespace Elrizo.Legends.Model.Metagame.Encounters
{
	public class EncounterManager : IEncounterManager
	{
		public HeroManager heroManager;
		public IMapManager mapManager;
		public IAdventureManager adventureManager;
		public IArenaManager arenaManager;
		
		public EncounterLogic encounterLogic;
		public EncounterHelper encounterHelper;
		public DialogManager dialogManager;
		public AbilityContext roomContext;
		public IGuildManager guildManager;
		private RandomProvider customRandomProvider;

		public void Init()
		{
			
		}

		public void StartEncounters()
		{
			// Until this runs, Random returns null outside the arena.
			customRandomProvider = PlatformManager.Instance.RandomProviderFactory.CreateRandomProvider();

			// A new context for each StartEncounters call, so state from an earlier set of
			// encounters is not carried over.
			roomContext = new AbilityContext();

			if (adventureManager.IsPlayingArena)
			{
				arenaManager.StartedCombat();
				UpdateScore();
			}
		}

		public void FinishedStartEncounter()
		{
			if (adventureManager.IsPlayingArena)
			{
				arenaManager.FinishedStartedCombat();
			}
		}

		public List<Unit> GetPartyUnits()
		{
			if (adventureManager.IsPlayingArena)
			{
				// Each party definition becomes a new player-controlled unit at the origin on the
				// good side; the arena and hero paths build units the same way.
				return arenaManager.GetPartyUnits().Select((UnitDefinition definition) => new Unit(Vector3.zero, true, "", UnitClass.Generic, UnitGroup.GoodSide, definition){ isAI = false}).ToList();
			}
			return heroManager.GetPartyUnits().Select((UnitDefinition definition) => new Unit(Vector3.zero, true, "", UnitClass.Generic, UnitGroup.GoodSide, definition){ isAI = false}).ToList();
		}

		public void LoadEncounterLogic(string encounter)
		{
			const string defaultEncounter = "MissingEncounter";
			
			if (adventureManager.IsPlayingArena)
			{
				// Arena encounters use renamed assets, so combat_7 loads as combatArena_7, and its
				// dialogs are then loaded from combatArena_7_Dialogs.
				encounter = encounter.Replace("combat_", "combatArena_");
				encounterLogic = encounterHelper.LoadEncounterLogic(encounter, "ArenaDefaultEncounter");
			}
			else
			{
				encounterLogic = encounterHelper.LoadEncounterLogic(encounter, defaultEncounter);
			}
			
			var dialogs = dialogManager.LoadDialogs(encounter + "_Dialogs");
			foreach (var dialog in dialogs)
			{
				// Dialogs are keyed by their own id, and a repeated id makes AddDialog throw.
				encounterLogic.AddDialog(dialog.id, dialog);
			}
            
			// The same instance is shared, so changes made through the logic's roomContext are
			// seen through RoomContext.
			encounterLogic.roomContext = this.roomContext;
		}
		
		public ScriptRunner GetEncounterScriptRunner()
		{
			return new ScriptRunner(encounterHelper.CreateScript());
		}
		
		public EncounterLogic EncounterLogic => encounterLogic;
		public AbilityContext RoomContext => roomContext;

		/// <summary>
		/// Outside the arena, only the quest named LevelEditorQuest counts as not being in a quest.
		/// </summary>
		public bool IsInQuest => adventureManager.IsPlayingArena || mapManager.LastQuestStatus.questName != "LevelEditorQuest";

		public List<string> GetEncounterRooms()
		{
			if (adventureManager.IsPlayingArena)
			{
				List<string> l = new List<string>();
				l.Add(arenaManager.Combat);
				return l;
			}
			else
			{
				// ToList returns a new list, so callers can change it without touching the quest
				// status.
				return mapManager.LastQuestStatus.encounters.ToList();
			}
		}

		public string GetEncounterId()
		{
			if (adventureManager.IsPlayingArena)
			{
				return "ARENA";
			}
			else
			{
				return mapManager.LastQuestStatus.quest.id;
			}
		}

		public bool CanAbandonCombat
		{
			get
			{
				if (adventureManager.IsPlayingArena)
				{
					return false;
				}

				// The quest decides through its own predicate, given the current status; arena
				// combat can never be abandoned.
				return mapManager.LastQuestStatus.quest.canAbandonCombat(mapManager.LastQuestStatus);
			}
		}

		public void AdventureSummaryIncrement(string id, int increment)
		{
			if (adventureManager.IsPlayingArena)
			{
				arenaManager.AdventureSummaryIncrement(id, increment);
				UpdateScore();
				return;
			}
            
			guildManager.AdventureSummaryIncrement(id, increment);
		}

		private void UpdateScore()
		{
			// The HUD may not exist, in which case the score is not recalculated.
			if (MonoSingleton<ScoreHudComponent>.IsInstanceValid)
			{
				MonoSingleton<ScoreHudComponent>.Instance.UpdateSummary(arenaManager.CalculateScore());
			}
		}

		public MapQuestStatus QuestStatus
		{
			get
			{
				return (adventureManager.IsPlayingArena ? (MapQuestStatus) arenaManager.QuestStatus : mapManager.LastQuestStatus);
			}
		}

		public RandomProvider Random
		{
			get
			{
				return adventureManager.IsPlayingArena ? arenaManager.CombatRandom : customRandomProvider;
			}
		}
	}
}
