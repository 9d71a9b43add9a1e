/*
 * Looks up a sprite by name, falling back to the one named GenericQuest. It returns null when
 * neither exists.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[CreateAssetMenu(fileName = "MapEventsIcon", menuName = "Elrizo/Legends/MapEventsIcon")]
public class MapEventsIcon : ScriptableObject
{
	public List<Sprite> icons = new List<Sprite>();
	
	public Sprite GetSpriteByName(string name)
	{
		var currentSprite = icons.FirstOrDefault(i => i.name == name);
		if (currentSprite == null)
		{
			return icons.FirstOrDefault(i => i.name == "GenericQuest");
		}
		return currentSprite;
	}
}
