using UnityEngine;

/// <summary>
/// The shared base settings a level is built from in the level editor, referenced by every
/// LevelEditorSave. The game itself reads nothing from it.
/// </summary>
[CreateAssetMenu(fileName = "LevelBaseConfig", menuName = "LevelBaseConfig")]
public class LevelBaseConfig : ScriptableObject
{
}
