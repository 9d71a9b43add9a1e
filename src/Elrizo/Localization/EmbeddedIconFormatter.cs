/*
 * A SmartFormat source that turns selectors of the form icon#name into a TextMeshPro sprite tag.
 * The name is used directly when the default sprite asset has it. Otherwise it is resolved as a
 * string variable of the current skill pointer or modifier. The result is then swapped for a
 * language-suffixed sprite when one exists.
 */
using System.Collections.Generic;
using System.Linq;
using Elrizo.Localization;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Model.Game.Units.Abilities;
using Sirenix.Utilities;
using SmartFormat.Core.Extensions;
using TMPro;
using UnityEngine;

namespace Elrizo.Localization
{
	public class EmbeddedIconFormatter : ISource
	{
		private HashSet<string> validSprites = new HashSet<string>();

		public LocalizationManager.LanguageCode? forcedLanguageCode;

		/// <summary>
		/// Caches the sprite names once, so TMP_Settings must have a default sprite asset at this
		/// point, and sprites added later are not known.
		/// </summary>
		public EmbeddedIconFormatter()
		{

			TMP_SpriteAsset defaultSpriteAsset = TMP_Settings.defaultSpriteAsset;
			validSprites.AddRange(defaultSpriteAsset.spriteCharacterTable.Select(character => character.name));
		}

		public bool TryEvaluateSelector(ISelectorInfo selectorInfo)
		{
			object currentValue = selectorInfo.CurrentValue;
			string text = selectorInfo.SelectorText;

			if (!selectorInfo.SelectorText.StartsWith("icon#"))
			{
				return false;
			}

			string selectorText = selectorInfo.SelectorText.Substring("icon#".Length);
			string originalReferenceString = selectorText;

			if (!validSprites.Contains(selectorText))
			{
				var linkedPointer = currentValue as SkillActivityPointer;
				if (linkedPointer is { })
				{
					selectorText = linkedPointer.ResolveStringVariable(selectorText);
				}

				if (currentValue is ModifierInstance linkedModifier)
				{
					selectorText = linkedModifier.ResolveStringVariable(selectorText);
				}
			}

			if (selectorText == null)
			{
				selectorInfo.Result = "ICONMISSING(" + originalReferenceString +")";
				return true;
			}

			// icon per language
			selectorText = MapIconPerLanguage(selectorText);
			
			selectorInfo.Result = "<sprite name=" + selectorText + ">";
			return true;
		}

		public string MapIconPerLanguage(string icon) {
			// forcedLanguageCode overrides the current language. For example, icon coin with code
			// X becomes coinX only if that sprite exists, and stays coin otherwise.
			string langKey = forcedLanguageCode.GetValueOrDefault(LocalizationManager.instance.currLanguageCode).ToString();
			string withLangKey = icon + langKey;
			if (validSprites.Contains(withLangKey)) {
				return withLangKey;
			}
      return icon;
		}
	}
}
