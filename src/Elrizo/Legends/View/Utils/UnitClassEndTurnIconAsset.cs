/*
 * Maps unit class tags to an end-turn icon and a localization key in an asset. GetConfigByKey
 * returns the first config with an exactly matching tag, or null when none matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Elrizo.Legends.View.Utils
{
	[Serializable]
	public class UnitClassEndTurnIconConfig
	{
		public string classTag;
		public Sprite classIcon;
		public string localizationKey;
	}

	[CreateAssetMenu( fileName = "UnitClassEndTurnIconAsset", menuName = "Elrizo/Legends/UnitClassEndTurnIconAsset" )]
	public class UnitClassEndTurnIconAsset : ScriptableObject
	{
		public UnitClassEndTurnIconConfig GetConfigByKey ( string classTag ) =>
				endTurnIconsConfig.FirstOrDefault( config => config.classTag == classTag );

		public List<UnitClassEndTurnIconConfig> endTurnIconsConfig = new List<UnitClassEndTurnIconConfig>();
	}
}
