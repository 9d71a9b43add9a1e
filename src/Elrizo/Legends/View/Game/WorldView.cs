/*
 * A singleton component that caches its own Transform in a public field and records its starting
 * position on Awake.
 */
using System;
using UnityEngine;
using Elrizo.Legends.Utils;

namespace Elrizo.Legends.View.Game
{
    public class WorldView : MonoSingleton<WorldView>
    {
        [NonSerialized] public Transform theTransform;
        Vector3 position;

        void Awake()
        {
            theTransform = GetComponent<Transform>();
            position = theTransform.position;
        }
    }
}
