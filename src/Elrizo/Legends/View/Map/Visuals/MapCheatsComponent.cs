/*
 * Empty MonoBehaviour with no fields or methods, so it does nothing.
 */
using Elrizo.ExoSkeleton;
using UnityEngine;

namespace Elrizo.Legends.View.Map.Visuals
{
    public class MapCheatsComponent : MonoBehaviour
    {
    }
}
