/*
 * Looks up sprites by their asset name, with layered fallbacks.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Elrizo.Legends.View.Utils
{
	[CreateAssetMenu( fileName = "SpriteListAsset", menuName = "Elrizo/Legends/SpriteList" )]
	public class SpriteListAsset : ScriptableObject
	{
		public List<Sprite> sprites = new List<Sprite>();
		public Sprite       defaultSprite;

		public Sprite GetSpriteByName ( string name ) => GetSpriteByName( name, defaultSprite );

		/// <summary>
		/// This tries name with no fallback, then defaultOverride with defaultSprite; if neither
		/// "A" nor "B" exists, defaultSprite is returned. The cast selects the Sprite overload,
		/// since a bare null would match both.
		/// </summary>
		public Sprite GetSpriteByName ( string name, string defaultOverride ) =>
				GetSpriteByName( name, (Sprite) null ) ?? GetSpriteByName( defaultOverride );

		public Sprite GetSpriteByName ( string name, Sprite defaultOverride )
		{
			var item = sprites.FirstOrDefault( i => i.name == name );

			if ( item == null )
			{
				return defaultOverride;
			}


			return item;
		}
	}
}
