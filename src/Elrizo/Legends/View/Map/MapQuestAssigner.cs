/*
 * Defines the contract for objects that expose a loaded configuration and place quests onto a
 * map's content for one adventure.
 */
using System.Runtime.Serialization.Json;
using UnityEngine;
using Elrizo.Legends.Model.Metagame.Map;
using Elrizo.Legends.Model.Metagame.Heroes;
using Elrizo.Legends.View.Metagame;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.View.Map;


namespace Elrizo.Legends.View.Map
{
	public interface MapQuestAssigner
	{
		object LoadedConfig { get; }
		
		void AssignQuests(MapContentData mapContent, string adventureId);
	}
}
