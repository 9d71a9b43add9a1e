using System.Collections.Generic;
using UnityEngine;

namespace Elrizo.Legends.View.Game.FX {
    /// <summary>
    /// Something that knows named attach points (for FX, projectiles, balloons) in the local space
    /// of its ReferenceTransform.
    /// </summary>
    public interface AttachPointContainer {
        /// <summary>
        /// Appends the points named name to resultList; none found leaves it unchanged.
        /// </summary>
        void GetAttachPoints(string name, List<Vector2> resultList);

        Transform ReferenceTransform { get; }
    }
}
