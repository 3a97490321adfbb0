// Stand-in for the Unity engine's physics, written from the game's own calls: box colliders along the
// world axes, bodies under gravity and forces, triggers, collisions and a raycast. Rotation and scale
// are ignored.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool isTrigger;
        public bool enabled = true;

        /// <summary>Its own Rigidbody or a parent's.</summary>
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
        internal bool Live => enabled && gameObject.activeInHierarchy;
        internal virtual Bounds WorldBox(Vector3 offset) => new Bounds(transform.position + offset, Vector3.zero);
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override Bounds WorldBox(Vector3 offset) => new Bounds(transform.position + center + offset, size);
    }

    public class Rigidbody : Component
    {
        const float forceStep = 0.02f;
        bool kinematic;
        public bool useGravity = true;
        public Vector3 velocity;
        [NonSerialized] internal List<Collider> touching = new List<Collider>();

        /// <summary>Setting it clears the velocity.</summary>
        public bool isKinematic
        {
            get => kinematic;
            set
            {
                kinematic = value;
                if (value)
                    velocity = Vector3.zero;
            }
        }

        /// <summary>A force over one 0.02 s step on a mass of 1.</summary>
        public void AddForce(Vector3 force)
        {
            if (!kinematic)
                velocity += force * forceStep;
        }

        /// <summary>Pushes away from the point, fading to nothing at the radius.</summary>
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius)
        {
            var away = transform.position - explosionPosition;
            // A radius of 0 gives no force here; Unity then applies the full force at any
            // distance.
            if (away.magnitude < explosionRadius)
                AddForce(away.normalized * explosionForce * (1 - away.magnitude / explosionRadius));
        }
    }

    public class Collision
    {
        public Vector3 relativeVelocity { get; internal set; }
    }

    public struct RaycastHit
    {
        public Vector3 point;
    }

    public static class Physics
    {
        static readonly Vector3 gravity = new Vector3(0, -9.81f, 0);
        internal static readonly HashSet<(Collider, Collider)> meetings = new HashSet<(Collider, Collider)>();

        static List<Collider> LiveColliders() => Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<Collider>()).Where(c => c.enabled).ToList();

        static bool Overlap(Bounds a, Bounds b)
        {
            return a.min.x < b.max.x && a.max.x > b.min.x && a.min.y < b.max.y && a.max.y > b.min.y && a.min.z < b.max.z && a.max.z > b.min.z;
        }

        /// <summary>Hits the nearest enabled, non-trigger collider of the live scene.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            direction = direction.normalized;
            float nearest = float.MaxValue;
            // Triggers are always skipped here; in Unity a raycast hits them by default.
            foreach (var collider in LiveColliders().Where(c => !c.isTrigger))
            {
                Bounds box = collider.WorldBox(Vector3.zero);
                float near = float.MinValue, far = float.MaxValue;
                bool miss = false;
                for (int axis = 0; axis < 3; axis++)
                {
                    float o = Axis(origin, axis), d = Axis(direction, axis), min = Axis(box.min, axis), max = Axis(box.max, axis);
                    if (d == 0)
                    {
                        miss |= o < min || o > max;
                        continue;
                    }
                    float t1 = (min - o) / d, t2 = (max - o) / d;
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                }
                if (!miss && near >= 0 && near <= far && near <= maxDistance && near < nearest)
                {
                    nearest = near;
                    // Only the point is filled in; Unity also reports the collider, normal and
                    // distance.
                    hitInfo.point = origin + direction * near;
                }
            }
            return nearest != float.MaxValue;
        }

        static float Axis(Vector3 v, int axis) => axis == 0 ? v.x : axis == 1 ? v.y : v.z;

        /// <summary>
        /// Moves the bodies that are not kinematic, stopping a move into a solid collider and sending
        /// OnCollisionEnter; then sends OnTriggerEnter for each pair that starts to overlap.
        /// </summary>
        internal static void Step()
        {
            var colliders = LiveColliders();
            foreach (var body in Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<Rigidbody>()).ToList())
            {
                if (body.isKinematic || Time.deltaTime == 0)
                    continue;
                if (body.useGravity)
                    body.velocity += gravity * Time.deltaTime;
                var move = body.velocity * Time.deltaTime;
                var own = colliders.Where(c => c.gameObject == body.gameObject && !c.isTrigger).ToList();
                var hits = colliders.Where(other => !other.isTrigger && other.attachedRigidbody != body && own.Any(c =>
                    Overlap(c.WorldBox(move), other.WorldBox(Vector3.zero)) && !Overlap(c.WorldBox(Vector3.zero), other.WorldBox(Vector3.zero)))).ToList();
                if (hits.Count == 0)
                    body.transform.position += move;
                var collision = new Collision { relativeVelocity = body.velocity };
                if (hits.Count > 0)
                    body.velocity = Vector3.zero;
                // Only the moving body's behaviours get OnCollisionEnter; Unity tells both
                // objects.
                foreach (var hit in hits.Except(body.touching).ToList())
                    foreach (var behaviour in body.gameObject.components.OfType<MonoBehaviour>().ToList())
                        Engine.Send(behaviour, "OnCollisionEnter", collision);
                body.touching = hits;
            }

            colliders = LiveColliders();
            var overlapping = new HashSet<(Collider, Collider)>();
            foreach (var a in colliders.Where(c => !(c.attachedRigidbody is null)))
                foreach (var b in colliders)
                {
                    var pair = a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a);
                    if (a != b && (a.isTrigger || b.isTrigger) && Overlap(a.WorldBox(Vector3.zero), b.WorldBox(Vector3.zero))
                        && overlapping.Add(pair) && !meetings.Contains(pair))
                    {
                        SendTrigger(a, b);
                        SendTrigger(b, a);
                    }
                }
            meetings.Clear();
            meetings.UnionWith(overlapping);
        }

        static void SendTrigger(Collider to, Collider other)
        {
            if (to.Live && other.Live)
                foreach (var behaviour in to.gameObject.components.OfType<MonoBehaviour>().ToList())
                    Engine.Send(behaviour, "OnTriggerEnter", other);
        }
    }
}
