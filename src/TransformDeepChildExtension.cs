using UnityEngine;

/// <summary>
/// A utility class to allow deep Transform traversals.
/// </summary>
public static class TransformDeepChildExtension
{
	/// <summary>
	/// Checks direct children first, then searches depth-first and returns the first match, or null
	/// if nothing matches.
	/// </summary>
	public static Transform FindDeepChild(this Transform aParent, string aName)
	{
		var result = aParent.Find(aName);
		if (result != null)
			return result;
		foreach(Transform child in aParent)
		{
			result = child.FindDeepChild(aName);
			if (result != null)
				return result;
		}
		return null;
	}
}
