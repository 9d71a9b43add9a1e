using System;
using System.Collections.Generic;
using UnityEngine;

namespace Elrizo.ExoSkeleton {
    [Serializable]
    public class AnimationFrame {
        public float time;
        public List<string> events;
        public MatrixFlash[] matrices;
        public int[] renderOrder;

        public List<AttachPointDef> attachPoints;
        public List<float> alphas;

        /// <summary>
        /// matrices, renderOrder, events and attachPoints must all be non-null, or this throws.
        /// Each attach point is cloned, not shared.
        /// </summary>
        public AnimationFrame Clone() {
            var frame = new AnimationFrame();
            frame.time = time;
            frame.matrices = new MatrixFlash[matrices.Length];
            matrices.CopyTo(frame.matrices, 0);

            frame.renderOrder = new int[renderOrder.Length];
            renderOrder.CopyTo(frame.renderOrder, 0);

            frame.events = new List<string>(events);
            frame.alphas = alphas == null ? null : new List<float>(alphas);

            frame.attachPoints = new List<AttachPointDef>(attachPoints.Count);
            foreach (var attachPoint in attachPoints) {
                frame.attachPoints.Add(attachPoint.Clone());
            }

            return frame;
        }

        /// <summary>
        /// Rough estimate in bytes. With 10 matrices, 10 render slots and null events and attach
        /// points: 20+4+240+40+20+20 = 344. events and attachPoints may be null here, but matrices
        /// and renderOrder may not.
        /// </summary>
        public int ByteSize() {
            var size = 20; // references takes 2 words and int takes 1 word, we're using 5 words a pad to 20
            size += 4; // size of float

            // matrix references
            size += 24 * matrices.Length;

            // render order
            size += 4 * renderOrder.Length;

            size += 20; // list header one string ref, two ints
            if (events != null) {
                foreach (var e in events) {
                    size += ExoSkeletonUtils.StringSizeInMemoryInBytes(e);
                }
            }

            size += 20; // list header one string ref, two ints
            if (attachPoints != null) {
                foreach (var attachPoint in attachPoints) {
                    size += attachPoint.ByteSize();
                }
            }

            return size;
        }
    }

    [Serializable]
    public class Animation {
        public string name;

        [NonReorderable]
        public AnimationFrame[] frames;

        public bool loopsByDefault;
        public float duration;
        public AnimationCurve moveCurve;

        /// <summary>
        /// Fixed overhead plus name plus every frame's estimate. frames must be non-null.
        /// </summary>
        public int ByteSize() {
            var size = 20; // 3 references = 2 words + padding for int = should be 24 but Unity would say it is 20 for some reason

            // memory in each string member
            size += ExoSkeletonUtils.StringSizeInMemoryInBytes(name);

            size += 4; // the bools are likely packed by C# as ints
            size += 4; // duration is float

            size += 20; // reference to the frames array and the curve

            foreach (var frame in frames) {
                size += frame.ByteSize();
            }

            return size;
        }

        /// <summary>
        /// Frames are deep-cloned. moveCurve is rebuilt from its keys, so the copy does not share
        /// the curve object, but moveCurve must be non-null.
        /// </summary>
        public Animation Clone() {
            var a = new Animation();
            a.name = name;
            a.frames = new AnimationFrame[frames.Length];
            for (int i = 0; i < frames.Length; i++) {
                var frame = frames[i];
                a.frames[i] = frame.Clone();
            }

            a.loopsByDefault = loopsByDefault;
            a.duration = duration;
            a.moveCurve = new AnimationCurve(moveCurve.keys);
            return a;
        }
    }
}
