/*
 * Marker attribute with no members, placed on the animator's animationToUse field.
 */
using UnityEngine;

namespace Elrizo.ExoSkeleton {
    public class AnimationSelectorPropertyAttribute : PropertyAttribute { }
}
