using UnityEngine;

/// <summary>
///	Extensions to set or remove the icon of a GameObject.
/// </summary>
public static class IconManagerExtension
{
	#region LabelIcon
	/// <summary>
	/// Passing None removes the icon, so clearing goes through the same call as setting.
	/// </summary>
	public static void SetIcon(this GameObject gObj, IconManager.LabelIcon icon)
	{
		if (icon == IconManager.LabelIcon.None)
			IconManager.RemoveIcon(gObj);
		else
			IconManager.SetIcon(gObj, icon);
	}
	#endregion LabelIcon
	#region Icon
	/// <summary>
	/// Same rule as the LabelIcon overload: None removes the icon.
	/// </summary>
	public static void SetIcon(this GameObject gObj, IconManager.Icon icon)
	{
        if (icon == IconManager.Icon.None)
        {
            IconManager.RemoveIcon(gObj);
        }
        else
        {
            IconManager.SetIcon(gObj, icon);
        }
    }
	#endregion Icon
	#region Texture
	/// <summary>
	/// There is no None case here, so this always sets an icon.
	/// </summary>
	public static void SetIcon(this GameObject gObj, Texture2D texture)
	{
		IconManager.SetIcon(gObj, texture);
	}
	#endregion Texture
	#region RemoveIcon
	/// <summary>
	/// Opposite of SetIcon, it removes the specified icon.
	/// </summary>
	public static void RemoveIcon(this GameObject gObj)
	{
		IconManager.RemoveIcon(gObj);
	}
	#endregion RemoveIcon
}
