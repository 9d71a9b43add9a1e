// Stand-in for the engine's physics: bodies and colliders hold their values and bounds; no simulation runs and casts hit what their bounds contain.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class PhysicMaterial : Object
    {
        public float dynamicFriction { get; set; } = 0.6f;
        public float staticFriction { get; set; } = 0.6f;
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
        /// <summary>
        /// AddForce does nothing here, while Unity changes the body's velocity on the next physics
        /// step.
        /// </summary>
        public void AddForce(Vector3 force) { }
        /// <summary>
        /// Sleep is judged from the stored velocities alone. Unity keeps a sleep state that physics
        /// sets once a body has rested.
        /// </summary>
        public bool IsSleeping() => velocity.sqrMagnitude < 1e-6f && angularVelocity.sqrMagnitude < 1e-6f;
        public void WakeUp() { }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public PhysicMaterial material { get; set; }
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }
    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        /// <summary>
        /// The box is scaled but not rotated, so a rotated collider gets a smaller box than Unity's
        /// world-space bounds, which enclose the turned box.
        /// </summary>
        public override Bounds bounds => new Bounds(transform.TransformPoint(center), Vector3.Scale(size, Abs(transform.lossyScale)));
        static Vector3 Abs(Vector3 v) => new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z));
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }
        public virtual Bounds bounds => new Bounds(transform.TransformPoint(offset), Vector3.zero);
    }
    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
        public override Bounds bounds { get { var s = transform.lossyScale; return new Bounds(transform.TransformPoint(offset), new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), 0f)); } }
    }
    public struct RaycastHit2D
    {
        public Collider2D collider { get; set; }
        public Vector2 point { get; set; }
        public float distance { get; set; }
        public float fraction { get; set; }
    }

    public class Collision
    {
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = -5;
        public static bool queriesHitTriggers { get; set; } = true;
        static IEnumerable<Collider2D> Live(int layerMask) => Object.FindObjectsOfType<Collider2D>().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0 && (queriesHitTriggers || !c.isTrigger));
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask) => RaycastAll(origin, direction, distance, layerMask).FirstOrDefault();
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance) => RaycastAll(origin, direction, distance, DefaultRaycastLayers);
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            var hits = new List<RaycastHit2D>();
            var ray = new Ray(new Vector3(origin.x, origin.y, 0f), new Vector3(direction.x, direction.y, 0f));
            foreach (var c in Live(layerMask))
            {
                var b = c.bounds; b.Expand(new Vector3(0f, 0f, 1f));
                if (b.IntersectRay(ray, out float d) && d <= distance) hits.Add(new RaycastHit2D { collider = c, distance = d, point = ray.GetPoint(d), fraction = float.IsInfinity(distance) ? 0f : d / distance });
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }
    }
}
