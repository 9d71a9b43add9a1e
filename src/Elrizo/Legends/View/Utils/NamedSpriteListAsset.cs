/*
 * Looks up sprites by string key in an asset. The first item with a matching key wins. If no key
 * matches, the given fallback is returned, which defaults to defaultSprite. A matching item with
 * no sprite yields null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Elrizo.Legends.View.Utils
{
	[CreateAssetMenu( fileName = "NamedSpriteListAsset", menuName = "Elrizo/Legends/NamedSpriteList" )]
	public class NamedSpriteListAsset : ScriptableObject
	{
		public List<SpriteItem> sprites;
		public Sprite           defaultSprite;

		public Sprite GetSpriteByName ( string name ) => GetSpriteByName( name, defaultSprite );

		public Sprite GetSpriteByName ( string key, Sprite defaultOverride )
		{
			var item = sprites.FirstOrDefault( i => i.key == key );

			if ( item == null )
			{
				return defaultOverride;
			}


			return item.sprite;
		}

		[Serializable]
		public class SpriteItem
		{
			public string key;
			public Sprite sprite;
		}
	}
}
