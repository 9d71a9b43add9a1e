/*
 * Adds no members, so it behaves exactly as SelectedRingView under its own component type.
 */
using UnityEngine;
using UnityEngine.Serialization;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Game.Units;

    public class PathTargetRing : SelectedRingView
    {
    }
