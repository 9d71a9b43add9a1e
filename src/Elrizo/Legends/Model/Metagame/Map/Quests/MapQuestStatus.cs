/*
 * Holds the progress of one quest instance on one map node, in a form that can be serialized. The
 * quest definition and the temporal dictionary are excluded, so after loading the definition is
 * reattached by questName, and temporal data is lost across saves. Create gives each new instance
 * a unique Guid id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elrizo.Legends.Model.Game.Units.Abilities;
using Elrizo.Legends.View.Map;

namespace Elrizo.Legends.Model.Metagame.Map.Quests
{
	using System;
	using System.Collections.Generic;

	[Serializable]
	public class MapQuestStatus
	{
		public string questInstanceId; // quest instance id: must be unique
    
		public string nodeId;
		public string questName; // generic quest identifier, to find the visual and the outcomes

		public List<string> encounters = new List<string>();

		public bool visited;
		public bool resolved;

		public SerializableAbilityContext context = new SerializableAbilityContext();
		[NonSerialized]
		public Dictionary<string, object> temporal = new Dictionary<string, object>();

		[NonSerialized] 
		public MapQuestDefinition quest; //no serialization, this will be setup by the quest manager

		public const string QUEST_VISUAL_STATUS = "visualState";
		public const string QUEST_REVEALED = "visualRevealed";

		/// <summary>
		/// temporal is not copied, so the clone starts with an empty one, while quest is shared by
		/// reference.
		/// </summary>
		public MapQuestStatus Clone()
		{
			return new MapQuestStatus
			{
				questInstanceId = questInstanceId,
				nodeId = nodeId,
				questName = questName,
				visited = visited,
				resolved = resolved,
				encounters = encounters.ToList(),
				context = context.Clone(),
				quest = quest
			};
		}

		public static MapQuestStatus Create(string questName, string nodeId)
		{
			return new MapQuestStatus
			{
				questInstanceId = Guid.NewGuid().ToString(),
				questName = questName,
				nodeId = nodeId,
			};
		}

		/// <summary>
		/// Clears progress but keeps questInstanceId, nodeId, questName and quest, so the instance
		/// stays in place on its node.
		/// </summary>
		public void Reset()
		{
			visited = false;
			resolved = false;
			context = new SerializableAbilityContext();
			temporal.Clear();
			encounters.Clear();
		}
	}
}
