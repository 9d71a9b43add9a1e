using UnityEngine;

/// <summary>
/// A layer of a level in the level editor; its sublayers are its children. A locked layer locks
/// every sublayer and piece under it.
/// </summary>
public class LevelLayer : MonoBehaviour
{
    [ReadOnly] public bool locked = false;
}
