using System.Runtime.Serialization.Json;
using UnityEngine;
using Elrizo.Communication.Objects;
using Elrizo.TileMap.UI.Tools;
using Elrizo.Legends.Model.Metagame.Map;
using Elrizo.Legends.Model.Map;
using Elrizo.Legends.Model.Metagame.GuildTransition;
using Elrizo.Legends.Model.Metagame.Map.MapParameters;
using Elrizo.Legends.Model.Metagame.Quests;
using Elrizo.Legends.Model.Metagame.Heroes;
using Elrizo.Legends.Model.Metagame.Heroes.Party;
using Elrizo.Legends.Model.Objects;
using Elrizo.Legends.Plugins.Neighborhoods;
using Elrizo.Legends.View.Metagame;
using Elrizo.Legends.View.Metagame.Progression;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Model.Metagame.Map.Node;
using Elrizo.Legends.Plugins.AssetManagement;
using Elrizo.Legends.Plugins.Services.FileStorageService;
using Elrizo.Legends.View.Map;
using Elrizo.Legends.View.Map.NodeUI;
using Elrizo.Legends.View.Map.NodeUI.Visuals;
using Elrizo.Legends.View.Map.Touch;
using Elrizo.Legends.View.Quests;
using Elrizo.Legends.View.UI;
using Elrizo.Legends.View.UI.Fading;
using Elrizo.Legends.View.UI.SwooshPanel;


namespace Elrizo.Legends.View.Map
{
	/// <summary>
	/// Places configured quests onto a map for a chosen adventure.
	/// </summary>
	public interface MapQuestAssigner
	{
		/// <summary>
		/// The resolved config, untyped so callers need not depend on the implementation's config
		/// types.
		/// </summary>
		object LoadedConfig { get; }
		
		/// <summary>
		/// Expected to register quest statuses for the given adventure on the map manager.
		/// </summary>
		void AssignQuests(MapContentData mapContent, string adventureId);
	}
}
