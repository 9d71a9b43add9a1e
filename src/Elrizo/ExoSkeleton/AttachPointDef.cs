/*
 * Serializable named attach point carrying a matrix and an index. Clone builds a new instance
 * holding the same three values, and ByteSize estimates its memory footprint.
 */
using System;
using UnityEngine;

namespace Elrizo.ExoSkeleton {
    [Serializable]
    public class AttachPointDef {
        public string name;
        public MatrixFlash matrix;
        public int index;

        public AttachPointDef Clone() {
            var clone = new AttachPointDef();
            clone.name = name;
            clone.matrix = matrix;
            clone.index = index;
            return clone;
        }

        /// <summary>
        /// Adds a fixed 20-byte object cost, the name string's size, 24 bytes for the matrix and 4
        /// for the index.
        /// </summary>
        public int ByteSize() {
            return (
                20 + ExoSkeletonUtils.StringSizeInMemoryInBytes(name)
                + 24                                                  // second field is pure struct so size is calculated
                + 4 // int is 4 bytes
            );
        }
    }
}
