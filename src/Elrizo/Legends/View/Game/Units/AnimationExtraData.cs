using UnityEngine;

namespace Elrizo.Legends.View.Game.Units
{
    /// <summary>
    /// Extra input for starting an animation, such as the point an angled attack aims at.
    /// </summary>
    public struct AnimationExtraData
    {
        public Vector2? targetPosition;
    }
}
