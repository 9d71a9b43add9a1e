/*
 * Serializable data shapes for arena definitions, as read by JsonUtility from the ArenaDefinitions
 * resource and as built by the extractor.
 */
using System.Collections.Generic;

namespace Elrizo.Legends.Model.Metagame.Arena
{
	[System.Serializable]
	public class ArenaDefinitionInfo
	{
		public string combatId;
		public string category;

		//Party based
		public List<ArenaDefinitionInfoParty> partyVariants;

		//Generic Combats
		public List<string> variants;		

		[System.Serializable]
		public class ArenaDefinitionInfoHero
		{
			public int level;
			public bool legend;
		}

		[System.Serializable]
		public class ArenaDefinitionInfoParty
		{
			public string variantId;
			public List<ArenaDefinitionInfoHero> party;
		}
	}

	/// <summary>
	/// Wraps the list in an object because JsonUtility cannot parse a top-level JSON array.
	/// </summary>
	[System.Serializable]
	public class ArenaDefinitionInfos
	{
		public List<ArenaDefinitionInfo> infos;
	}
}
