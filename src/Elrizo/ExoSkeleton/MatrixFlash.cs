using System;
using UnityEngine;

namespace Elrizo.ExoSkeleton {
    /// <summary>
    /// 2D affine matrix as exported from Flash: x' = a*x + c*y + tx, y' = b*x + d*y + ty. Six floats,
    /// 24 bytes.
    /// </summary>
    [Serializable]
    public struct MatrixFlash {
        public float a;
        public float b;
        public float c;
        public float d;
        public float tx;
        public float ty;

        public Vector2 Transform(Vector2 point) {
            return new Vector2(a * point.x + c * point.y + tx, b * point.x + d * point.y + ty);
        }
    }
}
