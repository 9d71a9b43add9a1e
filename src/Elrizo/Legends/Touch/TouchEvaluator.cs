using UnityEngine;

namespace Elrizo.Legends.Touch
{
    /// <summary>
    /// Hit test of a touchable object: whether a world position falls on it.
    /// </summary>
    public abstract class TouchEvaluator : MonoBehaviour
    {
        public abstract bool EvaluateTouch(Vector2 touchPosition);
    }
}
