/*
 * Holds icon settings per hero modifier name in an asset. GetConfigByKey returns the first config
 * whose name matches exactly, or null when none does, so a duplicated name is shadowed by its
 * earlier entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Elrizo.Legends.View.Utils
{
	[Serializable]
	public class HeroModifiersConfig
	{
		public string modifierName;
		public Sprite modifierIcon;
		public Sprite overheadIcon;
		public Sprite overheadSelected;
		public bool   isLeft;
	}

	[CreateAssetMenu( fileName = "HeroModifiersAsset", menuName = "Elrizo/Legends/HeroModifiersAsset" )]
	public class HeroModifiersAsset : ScriptableObject
	{
		public HeroModifiersConfig GetConfigByKey ( string modifierName ) =>
				modifierConfigs.FirstOrDefault( config => config.modifierName == modifierName );

		public List<HeroModifiersConfig> modifierConfigs = new List<HeroModifiersConfig>();
	}
}
