// Stand-in for the Unity engine's physics, plain: box and sphere colliders seen from above (the play field is the
// XZ plane, so shapes are rectangles and circles there), rigidbodies that move by their velocity (no gravity),
// trigger and collision messages for pairs that begin or end to overlap, tested along the segment each collider
// moved in the step, and the queries Linecast, SphereCast, SphereCastAll and OverlapSphere. Collisions are
// reported; the one resolved is a moving body against a static collider, which stops it at the surface.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    public abstract class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        public abstract Bounds bounds { get; }

        public Rigidbody attachedRigidbody { get { return gameObjectRef.GetComponentInParent<Rigidbody>(); } }

        /// <summary>The shape on the XZ plane: a circle (radius > 0) or a rectangle (half sizes).</summary>
        internal abstract void Shape(out Vector2 center, out float radius, out Vector2 half);
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        public override Bounds bounds
        {
            get
            {
                Vector3 e = Vector3.Scale(size, transform.lossyScale) * 0.5f;
                Quaternion r = transform.rotation;
                Vector3 ax = r * new Vector3(e.x, 0f, 0f), ay = r * new Vector3(0f, e.y, 0f), az = r * new Vector3(0f, 0f, e.z);
                Vector3 ext = new Vector3(Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x),
                    Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y), Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
                return new Bounds(transform.TransformPoint(center), ext * 2f);
            }
        }

        /// <summary>
        /// The rectangle is the world axis-aligned bounds, so a box turned about Y collides as its
        /// larger bounding rectangle, unlike Unity, which collides with the turned box itself.
        /// </summary>
        internal override void Shape(out Vector2 c, out float radius, out Vector2 half)
        {
            Bounds b = bounds;
            c = new Vector2(b.center.x, b.center.z);
            radius = 0f;
            half = new Vector2(b.extents.x, b.extents.z);
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;

        private float WorldRadius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            }
        }

        public override Bounds bounds
        {
            get
            {
                float r = WorldRadius;
                return new Bounds(transform.TransformPoint(center), new Vector3(r, r, r) * 2f);
            }
        }

        internal override void Shape(out Vector2 c, out float r, out Vector2 half)
        {
            Vector3 p = transform.TransformPoint(center);
            c = new Vector2(p.x, p.z);
            r = Math.Max(WorldRadius, 1E-04f);
            half = Vector2.zero;
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float mass = 1f;
        public float drag;
        public bool isKinematic;
        /// <summary>
        /// useGravity is never read in this stub, so no body falls, unlike Unity, which pulls every
        /// body with useGravity set downwards each physics step.
        /// </summary>
        public bool useGravity = true;
        public bool detectCollisions = true;

        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (isKinematic) return;
            switch (mode)
            {
                case ForceMode.Force: velocity += force / mass * Time.fixedDeltaTime; break;
                case ForceMode.Acceleration: velocity += force * Time.fixedDeltaTime; break;
                case ForceMode.Impulse: velocity += force / mass; break;
                default: velocity += force; break;
            }
        }

        /// <summary>
        /// upwardsModifier is ignored and the push comes from the transform position straight away
        /// from the blast, unlike Unity, which raises the apparent explosion point by
        /// upwardsModifier to lift bodies.
        /// </summary>
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier)
        {
            Vector3 d = transform.position - explosionPosition;
            float dist = d.magnitude;
            if (explosionRadius > 0f && dist > explosionRadius) return;
            float falloff = explosionRadius > 0f ? 1f - dist / explosionRadius : 1f;
            AddForce(d.normalized * explosionForce * falloff, ForceMode.Force);
        }
    }

    public struct ContactPoint
    {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
    }

    public class Collision
    {
        public Collider collider { get; internal set; }
        public ContactPoint[] contacts { get; internal set; }
        public GameObject gameObject { get { return collider.gameObject; } }
        public Transform transform { get { return collider.transform; } }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public float distance { get; internal set; }
        public Collider collider { get; internal set; }
        public Transform transform { get { return null != collider ? collider.transform : null; } }
    }

    public static class Physics
    {
        private struct Pair : IEquatable<Pair>
        {
            public Collider a;
            public Collider b;

            public Pair(Collider x, Collider y)
            {
                bool swap = x.GetInstanceID() > y.GetInstanceID();
                a = swap ? y : x;
                b = swap ? x : y;
            }
            public bool Equals(Pair o) { return ReferenceEquals(a, o.a) && ReferenceEquals(b, o.b); }
            public override int GetHashCode() { return a.GetInstanceID() * 31 + b.GetInstanceID(); }
        }


        private static readonly HashSet<Pair> ignored = new HashSet<Pair>();
        private static HashSet<Pair> touching = new HashSet<Pair>();
        private static readonly Dictionary<Collider, Vector2> lastCenter = new Dictionary<Collider, Vector2>(ReferenceEqualityComparer.Instance);

        public static void IgnoreCollision(Collider collider1, Collider collider2) { IgnoreCollision(collider1, collider2, true); }
        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore)
        {
            if (null == collider1 || null == collider2) return;
            if (ignore) ignored.Add(new Pair(collider1, collider2));
            else ignored.Remove(new Pair(collider1, collider2));
        }

        internal static void ResetState()
        {
            ignored.Clear();
            touching.Clear();
            lastCenter.Clear();
        }

        internal static List<Collider> ActiveColliders()
        {
            List<Collider> list = new List<Collider>();
            foreach (Object o in Engine.FindLive(typeof(Collider)))
            {
                Collider c = (Collider)o;
                if (c.enabled) list.Add(c);
            }
            return list;
        }

        #region Simulation
        internal static void Simulate(float dt)
        {
            List<Collider> all = ActiveColliders();
            List<Collider> statics = new List<Collider>();
            Dictionary<Rigidbody, List<Collider>> solids = new Dictionary<Rigidbody, List<Collider>>(ReferenceEqualityComparer.Instance);
            foreach (Collider c in all)
            {
                if (c.isTrigger) continue;
                Rigidbody body = c.attachedRigidbody;
                List<Collider> own;
                if (null == body) statics.Add(c);
                else if (solids.TryGetValue(body, out own)) own.Add(c);
                else solids[body] = new List<Collider> { c };
            }
            foreach (Object o in Engine.FindLive(typeof(Rigidbody)))
            {
                Rigidbody rb = (Rigidbody)o;
                if (rb.isKinematic) continue;
                List<Collider> own;
                Vector3 delta = rb.velocity * dt;
                // Bodies are stopped only by colliders that have no Rigidbody; two moving bodies
                // pass through each other and only get the messages, where Unity pushes them
                // apart.
                rb.transform.position += solids.TryGetValue(rb, out own) ? Slide(rb, own, statics, delta) : delta;
                rb.velocity *= Math.Max(0f, 1f - rb.drag * dt);
            }
            Dictionary<Collider, Vector2> start = new Dictionary<Collider, Vector2>(ReferenceEqualityComparer.Instance);
            Dictionary<Collider, Rigidbody> bodies = new Dictionary<Collider, Rigidbody>(ReferenceEqualityComparer.Instance);
            foreach (Collider c in all)
            {
                Vector2 center, half;
                float r;
                c.Shape(out center, out r, out half);
                Vector2 before;
                start[c] = lastCenter.TryGetValue(c, out before) ? before : center;
                lastCenter[c] = center;
                Rigidbody rb = c.attachedRigidbody;
                // A body with detectCollisions off makes its colliders count as having no body, so
                // they still meet other bodies like static ones, where Unity keeps that body's
                // colliders out of all contacts.
                bodies[c] = null != rb && rb.detectCollisions ? rb : null;
            }
            HashSet<Pair> now = new HashSet<Pair>();
            List<KeyValuePair<Pair, Vector3[]>> began = new List<KeyValuePair<Pair, Vector3[]>>();
            for (int i = 0; i < all.Count; i++)
            {
                for (int j = i + 1; j < all.Count; j++)
                {
                    Collider a = all[i], b = all[j];
                    Rigidbody ra = bodies[a], rbb = bodies[b];
                    if (null == ra && null == rbb) continue;
                    if (null != ra && ReferenceEquals(ra, rbb)) continue;
                    Pair p = new Pair(a, b);
                    if (ignored.Contains(p)) continue;
                    Vector2 ca, ha, cb, hb;
                    float rA, rB;
                    a.Shape(out ca, out rA, out ha);
                    b.Shape(out cb, out rB, out hb);
                    Vector2 rel = (ca - start[a]) - (cb - start[b]);
                    float t;
                    Vector2 normal;
                    if (!Sweep(ca - rel, ca, rA, ha, cb, rB, hb, out t, out normal)) continue;
                    bool overlapEnd = Sweep(ca, ca, rA, ha, cb, rB, hb, out float t2, out Vector2 n2);
                    if (overlapEnd) now.Add(p);
                    if (touching.Contains(p)) continue;
                    // The contact point lies where the surfaces touch: the edge of a's circle at that
                    // moment, or the edge of b's circle facing a when a is a box.
                    Vector2 at = rA > 0f ? ca - (ca - start[a]) * (1f - t) - normal * rA : cb - (cb - start[b]) * (1f - t) + normal * rB;
                    Vector3 point = new Vector3(at.x, a.transform.position.y, at.y);
                    Vector3 n = new Vector3(normal.x, 0f, normal.y);
                    if (!ReferenceEquals(p.a, a)) n = -n;
                    began.Add(new KeyValuePair<Pair, Vector3[]>(p, new Vector3[] { point, n, overlapEnd ? Vector3.one : Vector3.zero }));
                }
            }
            HashSet<Pair> before2 = touching;
            touching = now;
            // Only OnTriggerEnter, OnTriggerExit and OnCollisionEnter are sent; OnTriggerStay,
            // OnCollisionStay and OnCollisionExit never are, unlike Unity, which sends all six.
            foreach (KeyValuePair<Pair, Vector3[]> e in began)
            {
                Pair p = e.Key;
                if (p.a.isTrigger || p.b.isTrigger)
                {
                    Tell(p.a, "OnTriggerEnter", p.b);
                    Tell(p.b, "OnTriggerEnter", p.a);
                    if (e.Value[2] == Vector3.zero)
                    {
                        Tell(p.a, "OnTriggerExit", p.b);
                        Tell(p.b, "OnTriggerExit", p.a);
                    }
                }
                else
                {
                    // The normal points from b's surface towards a.
                    Tell(p.a, "OnCollisionEnter", new Collision { collider = p.b, contacts = new ContactPoint[] { new ContactPoint { point = e.Value[0], normal = e.Value[1] } } });
                    Tell(p.b, "OnCollisionEnter", new Collision { collider = p.a, contacts = new ContactPoint[] { new ContactPoint { point = e.Value[0], normal = -e.Value[1] } } });
                }
            }
            foreach (Pair p in before2)
            {
                if (now.Contains(p) || !(p.a.isTrigger || p.b.isTrigger)) continue;
                if (p.a.isDestroyed || p.b.isDestroyed) continue;
                Tell(p.a, "OnTriggerExit", p.b);
                Tell(p.b, "OnTriggerExit", p.a);
            }
            foreach (Collider c in new List<Collider>(lastCenter.Keys))
            {
                // A collider switched off (a pooled object put away) starts afresh where it is
                // switched on again, instead of being swept from where it was switched off.
                if (c.isDestroyed || !start.ContainsKey(c)) lastCenter.Remove(c);
            }
        }

        /// <summary>
        /// The part of a body's move that its solid colliders can make without passing into a static
        /// collider: it stops just short of the surface and goes on along it, and the body's velocity
        /// loses the part that points into the surface.
        /// </summary>
        private static Vector3 Slide(Rigidbody rb, List<Collider> own, List<Collider> statics, Vector3 delta)
        {
            const float skin = 1E-03f;
            Vector2 moved = Vector2.zero, left = new Vector2(delta.x, delta.z);
            for (int pass = 0; pass < 3 && left.sqrMagnitude > 1E-12f; pass++)
            {
                float first = 1f;
                Vector2 hit = Vector2.zero;
                foreach (Collider c in own)
                {
                    Vector2 ca, ha, cb, hb;
                    float rA, rB, t;
                    Vector2 n;
                    c.Shape(out ca, out rA, out ha);
                    ca += moved;
                    foreach (Collider s in statics)
                    {
                        s.Shape(out cb, out rB, out hb);
                        if (Sweep(ca, ca + left, rA, ha, cb, rB, hb, out t, out n) && t <= first && Vector2.Dot(n, left) < 0f)
                        {
                            first = t;
                            hit = n;
                        }
                    }
                }
                if (hit == Vector2.zero)
                {
                    moved += left;
                    break;
                }
                moved += left * Math.Max(0f, first - skin / left.magnitude);
                left *= 1f - first;
                left -= hit * Vector2.Dot(left, hit);
                float into = rb.velocity.x * hit.x + rb.velocity.z * hit.y;
                if (into < 0f) rb.velocity -= new Vector3(hit.x, 0f, hit.y) * into;
            }
            return new Vector3(moved.x, delta.y, moved.y);
        }

        private static void Tell(Collider self, string message, object arg)
        {
            if (self.isDestroyed || !self.gameObject.activeInHierarchy) return;
            Engine.SendToObject(self.gameObject, message, arg);
            Rigidbody rb = self.attachedRigidbody;
            if (null != rb && !ReferenceEquals(rb.gameObject, self.gameObject)) Engine.SendToObject(rb.gameObject, message, arg);
        }
        #endregion

        #region Geometry on the XZ plane
        /// <summary>Moves shape A from p0 to p1 against shape B; t is the first touching fraction of the way.</summary>
        private static bool Sweep(Vector2 p0, Vector2 p1, float rA, Vector2 hA, Vector2 cB, float rB, Vector2 hB, out float t, out Vector2 normal)
        {
            bool point = rA <= 0f && hA == Vector2.zero;
            if (rB > 0f && (rA > 0f || point)) return SegmentCircle(p0, p1, cB, rA + rB, out t, out normal);
            Vector2 half = rB > 0f ? new Vector2(hA.x + rB, hA.y + rB) : (rA > 0f ? new Vector2(hB.x + rA, hB.y + rA) : hA + hB);
            return SegmentBox(p0, p1, cB, half, out t, out normal);
        }

        private static bool SegmentCircle(Vector2 p0, Vector2 p1, Vector2 c, float r, out float t, out Vector2 normal)
        {
            Vector2 d = p1 - p0, f = p0 - c;
            normal = Vector2.zero;
            t = 0f;
            if (f.sqrMagnitude <= r * r)
            {
                normal = f.sqrMagnitude > 1E-10f ? f.normalized : -d.normalized;
                return true;
            }
            float a = Vector2.Dot(d, d);
            if (a < 1E-12f) return false;
            float b = 2f * Vector2.Dot(f, d), cc = Vector2.Dot(f, f) - r * r;
            float disc = b * b - 4f * a * cc;
            if (disc < 0f) return false;
            t = (-b - (float)Math.Sqrt(disc)) / (2f * a);
            if (t < 0f || t > 1f) return false;
            normal = (p0 + d * t - c).normalized;
            return true;
        }

        internal static bool SegmentBox(Vector2 p0, Vector2 p1, Vector2 c, Vector2 half, out float t, out Vector2 normal)
        {
            Vector2 lo = c - half, hi = c + half, d = p1 - p0;
            float tmin = 0f, tmax = 1f;
            normal = Vector2.zero;
            t = 0f;
            for (int axis = 0; axis < 2; axis++)
            {
                float p = axis == 0 ? p0.x : p0.y, dir = axis == 0 ? d.x : d.y;
                float l = axis == 0 ? lo.x : lo.y, h = axis == 0 ? hi.x : hi.y;
                if (Math.Abs(dir) < 1E-9f)
                {
                    if (p < l || p > h) return false;
                    continue;
                }
                float t1 = (l - p) / dir, t2 = (h - p) / dir;
                Vector2 n = axis == 0 ? new Vector2(dir > 0f ? -1f : 1f, 0f) : new Vector2(0f, dir > 0f ? -1f : 1f);
                if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
                if (t1 > tmin) { tmin = t1; normal = n; }
                tmax = Math.Min(tmax, t2);
                if (tmin > tmax) return false;
            }
            if (normal == Vector2.zero)
            {
                Vector2 off = p0 - c;
                normal = Math.Abs(off.x) / Math.Max(half.x, 1E-06f) > Math.Abs(off.y) / Math.Max(half.y, 1E-06f)
                    ? new Vector2(Math.Sign(off.x), 0f) : new Vector2(0f, Math.Sign(off.y));
            }
            t = tmin;
            return true;
        }

        private static bool InMask(Collider c, int layerMask) { return 0 != (layerMask & (1 << c.gameObject.layer)); }
        #endregion

        #region Queries
        private static List<RaycastHit> Cast(Vector3 origin, float radius, Vector3 direction, float maxDistance, int layerMask, bool skipStartOverlaps)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            Vector3 dir = direction.normalized;
            Vector2 p0 = new Vector2(origin.x, origin.z);
            Vector3 end3 = origin + dir * maxDistance;
            Vector2 p1 = new Vector2(end3.x, end3.z);
            float flat = (p1 - p0).magnitude;
            foreach (Collider c in ActiveColliders())
            {
                if (!InMask(c, layerMask)) continue;
                Vector2 cc, h;
                float r;
                c.Shape(out cc, out r, out h);
                float t;
                Vector2 n;
                if (!Sweep(p0, p1, radius, Vector2.zero, cc, r, h, out t, out n)) continue;
                if (t <= 0f && skipStartOverlaps) continue;
                Vector2 at = p0 + (p1 - p0) * t;
                Vector2 surface = at - n * radius;
                hits.Add(new RaycastHit
                {
                    point = new Vector3(surface.x, origin.y + dir.y * maxDistance * t, surface.y),
                    normal = new Vector3(n.x, 0f, n.y),
                    distance = flat > 0f ? maxDistance * t : 0f,
                    collider = c
                });
            }
            hits.Sort((x, y) => x.distance.CompareTo(y.distance));
            return hits;
        }

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask)
        {
            Vector3 d = end - start;
            // A collider that already holds the start point is reported at distance 0, unlike a
            // Unity Linecast, which does not detect colliders its origin lies inside.
            List<RaycastHit> hits = Cast(start, 0f, d, d.magnitude, layerMask, false);
            hitInfo = hits.Count > 0 ? hits[0] : default(RaycastHit);
            return hits.Count > 0;
        }

        /// <summary>Colliders that the sphere overlaps where it starts are not reported, as in Unity.</summary>
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            List<RaycastHit> hits = Cast(origin, radius, direction, maxDistance, layerMask, true);
            hitInfo = hits.Count > 0 ? hits[0] : default(RaycastHit);
            return hits.Count > 0;
        }

        /// <summary>Every collider along the way, nearest first.</summary>
        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance, int layerMask)
        {
            return Cast(origin, radius, direction, maxDistance, layerMask, false).ToArray();
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            List<Collider> list = new List<Collider>();
            Vector2 p = new Vector2(position.x, position.z);
            foreach (Collider c in ActiveColliders())
            {
                if (!InMask(c, layerMask)) continue;
                Vector2 cc, h;
                float r;
                c.Shape(out cc, out r, out h);
                float t;
                Vector2 n;
                if (Sweep(p, p, Math.Max(radius, 1E-04f), Vector2.zero, cc, r, h, out t, out n)) list.Add(c);
            }
            return list.ToArray();
        }
        #endregion
    }
}
