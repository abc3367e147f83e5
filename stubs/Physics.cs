// Stand-in for Unity's physics (UnityEngine): rigidbody motion without collision response,
// box and sphere colliders with trigger enter and exit, and ray, sphere-cast and overlap queries.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    public class Rigidbody : Component
    {
        /// <summary>
        /// Gravity is fixed here, whereas Unity reads it from the settable Physics.gravity.
        /// </summary>
        internal static readonly Vector3 gravity = new Vector3(0, -9.81f, 0);
        Vector3 acceleration;

        public float mass { get; set; } = 1f;
        public Vector3 linearVelocity { get; set; }
        public float linearDamping { get; set; }
        public float angularDamping { get; set; } = 0.05f;
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        public bool freezeRotation { get; set; }
        public Vector3 position => transform.position;
        public Quaternion rotation => transform.rotation;

        /// <summary>
        /// Sets the rotation at once, whereas Unity's MoveRotation applies it during the next
        /// physics step.
        /// </summary>
        public void MoveRotation(Quaternion rot) => transform.rotation = rot;

        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (isKinematic) return;
            switch (mode)
            {
                case ForceMode.Force: acceleration += force / mass; break;
                case ForceMode.Acceleration: acceleration += force; break;
                case ForceMode.Impulse: linearVelocity += force / mass; break;
                case ForceMode.VelocityChange: linearVelocity += force; break;
            }
        }

        internal void Step(float dt)
        {
            if (isKinematic) { acceleration = Vector3.zero; return; }
            var v = linearVelocity + (acceleration + (useGravity ? gravity : Vector3.zero)) * dt;
            linearVelocity = v * (1f / (1f + linearDamping * dt));
            acceleration = Vector3.zero;
            transform.position += linearVelocity * dt;
        }
    }

    public class Collider : Component
    {
        bool _enabled = true;
        public bool isTrigger;

        /// <summary>A disabled collider's contacts are forgotten.</summary>
        public bool enabled
        {
            get => _enabled;
            set { _enabled = value; if (!value) Physics.Forget(this); }
        }

        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();

        internal bool Live => _enabled && !destroyed && gameObject.activeInHierarchy;
        internal Vector3 WorldCenter(Vector3 center) => transform.position + transform.rotation * Vector3.Scale(transform.lossyScale, center);
        internal virtual bool IsSphere => false;
        internal virtual (Vector3 center, Vector3 half) Box() => default;
        internal virtual float Radius => 0f;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        /// <summary>World bounds: the box turned and scaled by its transform.</summary>
        internal override (Vector3 center, Vector3 half) Box()
        {
            // Queries and overlaps use the axis-aligned box that encloses the turned box, so a
            // rotated BoxCollider reaches further than in Unity, which tests the oriented box
            // itself. For example, a unit cube turned 45° about y spans about 0.71 each way on x
            // and z instead of 0.5 at its faces.
            var h = Vector3.Scale(transform.lossyScale, size) * 0.5f;
            var q = transform.rotation;
            Vector3 ax = q * new Vector3(h.x, 0, 0), ay = q * new Vector3(0, h.y, 0), az = q * new Vector3(0, 0, h.z);
            var half = new Vector3(Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x),
                Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y), Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
            return (WorldCenter(center), half);
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        internal override bool IsSphere => true;
        internal override (Vector3 center, Vector3 half) Box() => (WorldCenter(center), Vector3.zero);
        internal override float Radius
        {
            get
            {
                var s = transform.lossyScale;
                return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            }
        }
    }

    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Rigidbody rigidbody => collider == null ? null : collider.attachedRigidbody;
        public float distance { get; internal set; }
        public Vector3 point { get; internal set; }
    }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int intVal) => new LayerMask { value = intVal };
    }

    public static class Physics
    {
        static readonly HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();

        static IEnumerable<Collider> Colliders(int layerMask)
            => Object.FindObjectsByType<Collider>(FindObjectsSortMode.None)
                .Where(c => c.Live && (layerMask & (1 << c.gameObject.layer)) != 0);

        /// <summary>The nearest hit along the ray; a collider the ray starts inside is not hit.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            float best = float.PositiveInfinity;
            foreach (var c in Colliders(layerMask))
                if (Cast(c, ray, 0f, out float t) && t >= 0f && t <= maxDistance && t < best)
                {
                    best = t;
                    hitInfo = new RaycastHit { collider = c, distance = t, point = ray.origin + ray.direction * t };
                }
            return hitInfo.collider != null;
        }

        /// <summary>Every collider the moving sphere touches, those it starts in at distance 0.</summary>
        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance, int layerMask)
        {
            var ray = new Ray(origin, direction);
            var hits = new List<RaycastHit>();
            foreach (var c in Colliders(layerMask))
                if (Cast(c, ray, radius, out float t) && t <= maxDistance)
                    hits.Add(new RaycastHit { collider = c, distance = Math.Max(t, 0f), point = origin + ray.direction * Math.Max(t, 0f) });
            return hits.ToArray();
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
            => Colliders(layerMask).Where(c => Distance(c, position) < radius).ToArray();

        /// <summary>Where a ray first meets the shape grown by margin; negative when it starts inside.</summary>
        static bool Cast(Collider c, Ray ray, float margin, out float t)
        {
            var (center, half) = c.Box();
            t = 0f;
            if (c.IsSphere)
            {
                var oc = ray.origin - center;
                float r = c.Radius + margin, b = Vector3.Dot(oc, ray.direction), disc = b * b - (oc.sqrMagnitude - r * r);
                if (disc < 0f) return false;
                float s = (float)Math.Sqrt(disc);
                if (-b + s < 0f) return false;
                t = -b - s;
                return true;
            }
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            float[] o = { ray.origin.x, ray.origin.y, ray.origin.z }, d = { ray.direction.x, ray.direction.y, ray.direction.z };
            // A sphere cast against a box grows the box by the full margin on every axis. Near
            // corners it therefore hits where Unity's swept sphere, with its rounded reach, would
            // miss.
            float[] lo = { center.x - half.x - margin, center.y - half.y - margin, center.z - half.z - margin };
            float[] hi = { center.x + half.x + margin, center.y + half.y + margin, center.z + half.z + margin };
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-8f) { if (o[i] < lo[i] || o[i] > hi[i]) return false; continue; }
                float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                tmin = Math.Max(tmin, Math.Min(t1, t2));
                tmax = Math.Min(tmax, Math.Max(t1, t2));
            }
            if (tmax < tmin || tmax < 0f) return false;
            t = tmin;
            return true;
        }

        /// <summary>From a point to a collider's surface (0 inside).</summary>
        static float Distance(Collider c, Vector3 p)
        {
            var (center, half) = c.Box();
            if (c.IsSphere) return Math.Max(0f, Vector3.Distance(p, center) - c.Radius);
            var d = p - center;
            var outside = new Vector3(Math.Max(Math.Abs(d.x) - half.x, 0), Math.Max(Math.Abs(d.y) - half.y, 0), Math.Max(Math.Abs(d.z) - half.z, 0));
            return outside.magnitude;
        }

        static bool Overlap(Collider a, Collider b)
        {
            if (b.IsSphere) return Distance(a, b.Box().center) < b.Radius;
            if (a.IsSphere) return Distance(b, a.Box().center) < a.Radius;
            var (ca, ha) = a.Box();
            var (cb, hb) = b.Box();
            return Math.Abs(ca.x - cb.x) < ha.x + hb.x && Math.Abs(ca.y - cb.y) < ha.y + hb.y && Math.Abs(ca.z - cb.z) < ha.z + hb.z;
        }

        /// <summary>One physics step: bodies move, then triggers that began or ended to overlap are told.</summary>
        internal static void Step(float dt)
        {
            foreach (var rb in Object.FindObjectsByType<Rigidbody>(FindObjectsSortMode.None)) rb.Step(dt);
            var live = Object.FindObjectsByType<Collider>(FindObjectsSortMode.None).Where(c => c.Live).ToList();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < live.Count; i++)
                for (int j = i + 1; j < live.Count; j++)
                {
                    Collider a = live[i], b = live[j];
                    // Trigger pairs need no Rigidbody here, and only enter and exit are sent.
                    // Unity requires a Rigidbody on one of the two colliders and also sends
                    // OnTriggerStay every step while they overlap.
                    if ((a.isTrigger || b.isTrigger) && a.gameObject != b.gameObject && Overlap(a, b)) now.Add((a, b));
                }
            contacts.RemoveWhere(p => !p.Item1.Live || !p.Item2.Live);
            foreach (var (a, b) in now.Where(p => !contacts.Contains(p)).ToList()) Tell(a, b, "OnTriggerEnter");
            foreach (var (a, b) in contacts.Where(p => !now.Contains(p)).ToList()) Tell(a, b, "OnTriggerExit");
            contacts.Clear();
            contacts.UnionWith(now.Where(p => p.Item1.Live && p.Item2.Live));
        }

        static void Tell(Collider a, Collider b, string message)
        {
            foreach (var c in a.gameObject.components.OfType<MonoBehaviour>().ToList()) if (c.awoken && !c.destroyed) c.Send(message, b);
            foreach (var c in b.gameObject.components.OfType<MonoBehaviour>().ToList()) if (c.awoken && !c.destroyed) c.Send(message, a);
        }

        internal static void Forget(Collider c) => contacts.RemoveWhere(p => p.Item1 == c || p.Item2 == c);
        internal static void Clear() => contacts.Clear();
    }
}
