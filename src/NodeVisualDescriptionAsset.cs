/*
 * Editor-created asset that lists, for each node type string, the sprite and color used to draw
 * it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[CreateAssetMenu(fileName = "VisualDescription", menuName = "Elrizo/Legends/Assigners/RoadVisualAssigner")]
public class NodeVisualDescriptionAsset : ScriptableObject
{
	public List<Data> config;

	public Data Get(string type)
	{
		// Returns the first entry whose type matches, or null when none does.
		return config.FirstOrDefault(data => data.type == type);
	}

	[System.Serializable]
	public class Data
	{
		public string type;
		public Sprite image;
		public Color color;
	}
}
