/*
 * Marks the root of one testbed case. It holds a start event and nested named variants, each
 * pairing a name with a setup event.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace Scenes.TestScenes.FXTester
{
    public class FXTestbedCaseRoot : MonoBehaviour
    {
        [System.Serializable]
        public class CaseVariant
        {
            public string name;
            public UnityEvent setupAction;
        }

        public UnityEvent startAction;

        /// <summary>
        /// These runtime-only fields are not serialized, so they return to their defaults when
        /// loaded: false, 0 and -1.
        /// </summary>
        [NonSerialized] public bool cloned;
        [NonSerialized] public int caseKind = 0;
        [NonSerialized] public int variantIndex = -1;
    }
}
