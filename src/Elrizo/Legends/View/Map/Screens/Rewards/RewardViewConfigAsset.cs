/*
 * Editor-created asset holding the sprites, localization keys and text materials that reward tiles
 * read for each reward kind. Three nested entry shapes cover targeted effects, signed party-wide
 * amounts and keyed attributes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Elrizo.Legends.View.Map.Screens.Rewards {

	[CreateAssetMenu(fileName = "RewardViewConfig", menuName = "Elrizo/Legends/RewardViewConfig")]
	public class RewardViewConfigAsset
		: ScriptableObject {

		/// <summary>
		/// Shape for targeted effects; teamIcon replaces the portrait when the target is null.
		/// </summary>
		[Serializable]
		public class TargetOneIconNumber {
			public Sprite icon;
			public Sprite teamIcon;
			public string localizationMainKey;
			public string localizationMainKeyParty;

			public Material materialTextPlus;
			public Material materialTextMinus;
		}
		/// <summary>
		/// Shape for signed amounts; the value's sign picks icon or iconNegative and the plus or
		/// minus material.
		/// </summary>
		[Serializable]
		public class PartyOneIconWithNumber {
			public Sprite icon;
			public Sprite iconNegative;
			public string localizationPositive;
			public string localizationNegative;

			public Material materialTextPlus;
			public Material materialTextMinus;
		}
		/// <summary>
		/// Attribute entry; key is matched against the reward's attribute name, and the Party keys
		/// apply when there is no target.
		/// </summary>
		[Serializable]
		public class TargetOneIconNumberWithKey {
			public Sprite icon;
			public Sprite iconNegative;
			public Sprite teamIcon;
			public string localizationPositive;
			public string localizationNegative;
			public string localizationPositiveParty;
			public string localizationNegativeParty;
			public string key;

			public Material materialTextPlus;
			public Material materialTextMinus;
		}

		public TargetOneIconNumber damageConfig;
		public TargetOneIconNumber healConfig;
		public PartyOneIconWithNumber lootConfig;
		public PartyOneIconWithNumber itemConfig;
		public List<TargetOneIconNumberWithKey> attributesConfig;
		public PartyOneIconWithNumber xpConfig;
		public PartyOneIconWithNumber starConfig;
		public PartyOneIconWithNumber darknessConfig;
		public PartyOneIconWithNumber textConfig;
		public TargetOneIconNumber applyModifierConfig;
		public TargetOneIconNumber changeModifierConfig;
	}
}
