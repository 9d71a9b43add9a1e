using UnityEngine;

namespace Elrizo.Legends.View.Map.Screens.Store
{
	/// <summary>
	/// This ScriptableObject class groups a shared number of optional values with no dependencies in common
	/// to populate list and item panels.
	/// </summary>
	[CreateAssetMenu (fileName = nameof (BuffStoreAsset), menuName = "Elrizo/Legends/BuffStoreAsset")]
	public class BuffStoreAsset : ScriptableObject
	{
		/// <summary>
		/// Icon for the stat this store entry changes.
		/// </summary>
		public Sprite buffIcon;
		public string attribute;
		public string attributeSurrogate = null;
		/// <summary>
		/// Indexed by the integer value of AttributeActionType, so it needs one entry per non-maxed
		/// action type.
		/// </summary>
		public Sprite[] buffActionIcon = new Sprite[2];
	}
	
}
