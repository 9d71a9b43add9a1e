    /*
     * Pairs a part name with a 2D offset as a serializable Unity value.
     */
    using System;
    using UnityEngine;

    namespace Elrizo.ExoSkeleton
    {
        [Serializable]
        public struct
            ExoSkeletonPartDebuggerOffset
        {
            public string partName;
            public Vector2 offset;
        }
    }
