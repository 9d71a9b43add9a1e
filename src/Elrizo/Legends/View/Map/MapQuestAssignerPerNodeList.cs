/*
 * Builds one merged adventure configuration from JSON and uses it to place quests on a map. The
 * constructor parses the root JSON. LoadConfig then walks the parent and included configs fetched
 * through the supplied callback, merging adventures by id and nodes and quest groups by name.
 * Several list fields are edited by action strings: CLEAR empties the list, a leading minus
 * removes the rest of the string, and anything else is appended. AssignQuests looks up one
 * adventure in the merged result, runs the road helper and assigner against a shared data tool,
 * and registers the resulting quest statuses with the map manager.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization.Json;
using UnityEngine;
using Elrizo.Legends.Model.Metagame.Map;
using Elrizo.Legends.Model.Metagame.Map.Assigners;
using Elrizo.Legends.Model.Metagame.Map.Quests;
using Elrizo.Legends.Model.Metagame.Heroes;
using Elrizo.Legends.View.Metagame;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.View.Map;


namespace Elrizo.Legends.View.Map
{
	public class MapQuestAssignerPerNodeList : MapQuestAssigner
	{
		[Serializable]
		public class ConfigQuest
		{
			public string name;
		}

		[Serializable]
		public class ConfigNode
		{
			public string name;
			public string questGroup;
			public string emergentQuestGroup;
			public List<ConfigQuest> quests;
			public string forcedQuest;
			public List<string> tags = new List<string>();
		}

		[Serializable]
		public class ConfigQuestGroup
		{
			public string name;
			public List<string> quests;
		}

		[Serializable]
		public class ConfigGuild
		{
			public int food;
			public int loot;

			/// <summary>
			/// Counts as data only when both food and loot are nonzero; food 5 with loot 0 gives
			/// false, so the parent guild is kept.
			/// </summary>
			public bool HasData()
			{
				return food != 0 && loot != 0;
			}
		}

		[Serializable]
		public class NewMapGeneration
		{
			[Serializable]
			public class Road
			{
				public string roadId;
				public List<string> nodes;
			}

			[Serializable]
			public class Rule
			{
				[Serializable]
				public class RuleResult
				{
					public string token;
					public int chance;
				}

				public List<string> key;
				public List<RuleResult> results;
			}

			public List<Road> roads;
			public List<Rule> rules;
			public List<Rule> refineRules;
			/// <summary>
			/// When true, an override replaces the parent's whole generation config; when false,
			/// the parent's stays.
			/// </summary>
			public bool enabled;
		}

		[Serializable]
		public class Limit
		{
			public string limitId;
			public int max;
		}

		[Serializable]
		public class AdventureConfig
		{
			public string id;
			public int level;
			public string defaultQuest;
			public string defaultQuestGroup;
			public string defaultEmergentQuestGroup;
			public List<ConfigQuestGroup> questGroups;
			public List<ConfigNode> nodes;
			public List<string> globalQuests;
			public List<Limit> limits = new List<Limit>();
			public string mapPrefab;
			public NewMapGeneration newMapGenerationConfig;
			/// <summary>
			/// Zero means no override, so a child cannot set an inherited nonzero chance back to
			/// zero.
			/// </summary>
			public float emergentInterruptChance;
			public string mapOrientation;
			public ConfigGuild guild;
			public List<string> inventory;
		}

		[Serializable]
		public class Config
		{
			/// <summary>
			/// Id handed to the JSON callback to fetch the config this one inherits from; null
			/// marks a root.
			/// </summary>
			public string parent;
			public List<string> party;
			public List<AdventureConfig> adventures;

			/// <summary>
			/// Ids of further configs whose fully loaded adventures are merged into this one.
			/// </summary>
			public List<string> includedAdventures;
		}

		/// <summary>
		/// The resolved result of the parent and include chain, or null if the root JSON parsed to
		/// null.
		/// </summary>
		private Config config;

		public object LoadedConfig => config;

		/// <summary>
		/// getJson maps a config id to its JSON text and is called for each parent or included id
		/// met while loading.
		/// </summary>
		public MapQuestAssignerPerNodeList(string json, Func<string, string> getJson)
		{
			Config loadedConfig = JsonUtility.FromJson<Config>(json);
			config = LoadConfig(loadedConfig, (s) => JsonUtility.FromJson<Config>(getJson(s)));
		}

		private Config LoadConfig(Config loadedConfig, Func<string, Config> configProvider)
		{
			// An included config that parses to null ends here, and LoadIncludedAdventures logs it
			// and skips it.
			if (loadedConfig == null)
				return null;

			if (loadedConfig.parent == null)
			{
				// Included adventures come first; the root's own adventures then merge into
				// matching ids or are appended after them.
				List<AdventureConfig> loadedAdventures = LoadIncludedAdventures(loadedConfig, configProvider);
				
				ApplyOverrides(loadedConfig.adventures, loadedAdventures);
				loadedConfig.adventures = loadedAdventures; //we want to have adventures from root and included at the end + have override ones in place of originals

				return loadedConfig;
			}

			// Parents resolve recursively, so the deepest ancestor is built first and each child
			// edits that object on the way back.
			Config parentConfig = configProvider(loadedConfig.parent);

			Config config = LoadConfig(parentConfig, configProvider);

			// Party edits apply to the inherited list in order; parent [a, b] with actions [-a, c]
			// gives [b, c], and CLEAR drops everything inherited so far.
			foreach (string action in loadedConfig.party)
			{
				if (action == "CLEAR")
					config.party.Clear();
				else if (action.StartsWith("-"))
					config.party.Remove(action.Substring(1));
				else
					config.party.Add(action);
			}

			// Included adventures override the parent's first and this config's own adventures
			// second, so its own settings win on any field both set.
			List<AdventureConfig> includedAdventures = LoadIncludedAdventures(loadedConfig, configProvider);
			ApplyOverrides(includedAdventures, config.adventures);
			
			ApplyOverrides(loadedConfig.adventures, config.adventures);
			
			return config;
		}

		private List<AdventureConfig> LoadIncludedAdventures(Config loadedConfig, Func<string, Config> configProvider)
		{
			List<AdventureConfig> listIncluded = new List<AdventureConfig>();
			// Each include is loaded with its own parents and includes before its adventures are
			// taken.
			foreach (string includedId in loadedConfig.includedAdventures)
			{
				Config originalConfig = configProvider(includedId);
				Config includedConfig = LoadConfig(originalConfig, configProvider);
				if (includedConfig != null)
				{
					listIncluded.AddRange(includedConfig.adventures);
				}
				else
				{
					Debug.Log("Can't load "+includedId+" config");
				}
			}
			return listIncluded;
		}

		private void ApplyOverrides(List<AdventureConfig> overrides, List<AdventureConfig> parentAdventures)
		{
			if (overrides.Count > 0)
			{
				foreach (AdventureConfig adventure in overrides)
				{
					// Matching is by id and takes the first match only.
					AdventureConfig parentAdventure = parentAdventures.FirstOrDefault((adventureConfig => adventureConfig.id == adventure.id));
					// An unmatched override is appended as the same object, not a copy.
					if (parentAdventure != null)
						ApplyOverrides(adventure, parentAdventure);
					else
						parentAdventures.Add(adventure);
				}
			}
		}

		/// <summary>
		/// Strings are copied only when set, action lists are edited in place, and nodes and quest
		/// groups are matched by name.
		/// </summary>
		private void ApplyOverrides(AdventureConfig adventure, AdventureConfig parentAdventure)
		{
			//copy strings
			if (adventure.mapPrefab != null)
				parentAdventure.mapPrefab = adventure.mapPrefab;

			if (adventure.mapOrientation != null)
				parentAdventure.mapOrientation = adventure.mapOrientation;

			if (adventure.defaultQuest != null)
				parentAdventure.defaultQuest = adventure.defaultQuest;

			if (adventure.defaultQuestGroup != null)
				parentAdventure.defaultQuestGroup = adventure.defaultQuestGroup;

			if (adventure.defaultEmergentQuestGroup != null)
				parentAdventure.defaultEmergentQuestGroup = adventure.defaultEmergentQuestGroup;

			foreach (string action in adventure.inventory)
			{
				if (action == "CLEAR")
					parentAdventure.inventory.Clear();
				else if (action.StartsWith("-"))
					parentAdventure.inventory.Remove(action.Substring(1));
				else
					parentAdventure.inventory.Add(action);
			}

			// The guild is replaced only when both values are nonzero.
			if(adventure.guild.HasData())
				parentAdventure.guild = adventure.guild;

			foreach (ConfigNode node in adventure.nodes)
			{
				//is overriding, not adding new node
				int index = parentAdventure.nodes.FindIndex((configNode) => configNode.name == node.name);
				// An index of -1 means the parent has no node with that name, so the node is
				// appended whole.
				if (index != -1)
				{
					ConfigNode parentNode = parentAdventure.nodes[index];
					ApplyOverrides(node, parentNode);
				}
				else
					parentAdventure.nodes.Add(node);
			}

			foreach (ConfigQuestGroup questGroup in adventure.questGroups)
			{
				//is overriding, not adding new group
				int index = parentAdventure.questGroups.FindIndex((group) => group.name == questGroup.name);
				if (index != -1)
				{
					ConfigQuestGroup parentGroup = parentAdventure.questGroups[index];

					// Existing groups are edited by actions rather than replaced; parent [q1, q2]
					// with [-q1] leaves [q2].
					foreach (string action in questGroup.quests)
					{
						if (action == "CLEAR")
							parentGroup.quests.Clear();
						else if (action.StartsWith("-"))
							parentGroup.quests.Remove(action.Substring(1));
						else
							parentGroup.quests.Add(action);
					}
				}
				else
					parentAdventure.questGroups.Add(questGroup);
			}

			foreach (string action in adventure.globalQuests)
			{
				if (action == "CLEAR")
					parentAdventure.globalQuests.Clear();
				else if (action.StartsWith("-"))
					parentAdventure.globalQuests.Remove(action.Substring(1));
				else
					parentAdventure.globalQuests.Add(action);
			}

			if (adventure.newMapGenerationConfig.enabled)
				parentAdventure.newMapGenerationConfig = adventure.newMapGenerationConfig;
			
			if (adventure.emergentInterruptChance != 0)
				parentAdventure.emergentInterruptChance = adventure.emergentInterruptChance;

			// A non-empty limits list replaces the parent's with a new list, while an empty one
			// keeps the parent's.
			if (adventure.limits.Count > 0)
				parentAdventure.limits = adventure.limits.ToList();
		}

		private void ApplyOverrides(ConfigNode node, ConfigNode parentNode)
		{
			// Copied unconditionally, so an override that leaves forcedQuest unset clears the
			// parent's.
			parentNode.forcedQuest = node.forcedQuest;

			if (!string.IsNullOrEmpty(node.questGroup))
				parentNode.questGroup = node.questGroup;

			if (!string.IsNullOrEmpty(node.emergentQuestGroup))
				parentNode.emergentQuestGroup = node.emergentQuestGroup;

			// A non-null quests list replaces the parent's whole list instead of going through
			// actions.
			if (node.quests != null)
				parentNode.quests = node.quests;

			foreach (string action in node.tags)
			{
				if (action == "CLEAR")
					parentNode.tags.Clear();
				else if (action.StartsWith("-"))
					parentNode.tags.Remove(action.Substring(1));
				else
					parentNode.tags.Add(action);
			}
		}

		public void AssignQuests(MapContentData mapContent, string adventureId)
		{
			// The helper and the assigner share one data tool and logger, and the tool's
			// questAssigned map is read back afterwards.
			RoadAssignerHelperDataTool roadAssignerHelperDataTool = new RoadAssignerHelperDataTool();
			RoadAssignerLogger logger = new RoadAssignerLogger();

			RoadAssignerHelper helper = new RoadAssignerHelper
			{
				dataTool = roadAssignerHelperDataTool,
				logger = logger
			};

			RoadQuestAssigner assigner = new RoadQuestAssigner
			{
				dataTool = roadAssignerHelperDataTool,
				logger = logger,
				map = mapContent
			};

			// adventureId must match an id in the merged config; otherwise adventure is null and
			// the next line throws.
			AdventureConfig adventure = config.adventures.FirstOrDefault(adventureConfig => adventureConfig.id == adventureId);

			helper.Assign(adventure.newMapGenerationConfig);
			assigner.Assign(adventure);

			foreach (KeyValuePair<string, string> assigned in roadAssignerHelperDataTool.questAssigned)
			{
				// Each entry's value goes in the first argument and its key in the second, the
				// slot that global quests fill with null.
				MapQuestStatus status = MapQuestStatus.Create(assigned.Value, assigned.Key);
				MetagameManager.instance.MapManager.AddQuestStatus(status);
			}

			if (adventure.globalQuests != null)
			{
				foreach (string globalQuest in adventure.globalQuests)
				{
					MapQuestStatus globalStatus = MapQuestStatus.Create(globalQuest, null);
					MetagameManager.instance.MapManager.AddQuestStatus(globalStatus);
				}
			}

			// Statuses whose quest did not resolve are only logged, not removed.
			foreach (MapQuestStatus questStatus in MetagameManager.instance.MapManager.GetAllQuestStatuses())
			{
				if (questStatus.quest == null)
					Debug.LogErrorFormat("Quest Missing: {0} in node {1}", questStatus.questName, questStatus.nodeId);
			}

			// Called after every assigned and global status has been added.
			MetagameManager.instance.MapManager.QuestsAssigned();
		}
	}
}
