using UnityEngine;

/// <summary>
/// Marks a field that the inspector shows but does not let the user edit; code may still change
/// it.
/// </summary>
public class ReadOnlyAttribute : PropertyAttribute
{
}
