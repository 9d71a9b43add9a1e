using System;
using UnityEngine;

namespace Elrizo.ExoSkeleton {
    /// <summary>
    /// One piece of a skeleton: a quad (four vertices, two triangles) cut from the parts texture.
    /// Vertices run top-left, top-right, bottom-left, bottom-right.
    /// </summary>
    [Serializable]
    public class Part {
        public string name;
        public Color32 color;
        public Vector2[] vertices;
        public Vector2[] uvs;
        public int[] triangles;

        /// <summary>
        /// The arrays are copied, so editing the clone leaves this part unchanged.
        /// </summary>
        public Part Clone() {
            var clone = new Part();
            clone.name = name;
            clone.color = color;
            clone.vertices = (Vector2[]) vertices.Clone();
            clone.uvs = (Vector2[]) uvs.Clone();
            clone.triangles = (int[]) triangles.Clone();
            return clone;
        }
    }
}
