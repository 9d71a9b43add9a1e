/*
 * Empty MonoBehaviour with no members, so it has no effect.
 */
using System;
using UnityEngine;
using Action = System.Action;

namespace Elrizo.Legends.View.Map.Visuals
{
    public class MapPartyCheat : MonoBehaviour
    {
    }
}
