// Stand-in for Unity's physics queries: sphere and axis-aligned box colliders, OverlapSphere, Raycast, SphereCast(All), triggers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask) { return mask.value; }

        public static implicit operator LayerMask(int value)
        {
            LayerMask m;
            m.value = value;
            return m;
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
        public Collider collider;
        public Vector3 point;
        public float distance;

        public Transform transform { get { return collider == null ? null : collider.transform; } }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        public virtual Bounds bounds { get { return new Bounds(Vector3.zero); } }

        internal bool Counts { get { return enabled && !destroyed && gameObject.activeInHierarchy; } }

        // Distance from p to the shape (0 inside).
        internal virtual float DistanceTo(Vector3 p) { return (p - transform.position).magnitude; }

        // Distance along a unit ray to the shape inflated by r; -1 when missed or when the ray starts inside.
        internal virtual float RayHit(Vector3 o, Vector3 d, float r) { return -1f; }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;

        internal Vector3 WorldCenter { get { return transform.TransformPoint(center); } }

        internal float WorldRadius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            }
        }

        public override Bounds bounds
        {
            get { return new Bounds(Vector3.one * (2f * WorldRadius)); }
        }

        internal override float DistanceTo(Vector3 p)
        {
            return Math.Max(0f, (p - WorldCenter).magnitude - WorldRadius);
        }

        internal override float RayHit(Vector3 o, Vector3 d, float r)
        {
            float rad = WorldRadius + r;
            Vector3 m = o - WorldCenter;
            float c = Vector3.Dot(m, m) - rad * rad;
            if (c <= 0f)
            {
                return -1f;
            }
            float b = Vector3.Dot(m, d);
            float disc = b * b - c;
            if (b > 0f || disc < 0f)
            {
                return -1f;
            }
            return -b - (float)Math.Sqrt(disc);
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        /// <summary>
        /// Distances, casts and box-to-box overlaps all treat the box as aligned to the world axes
        /// and ignore the transform's rotation, while a Unity BoxCollider turns with its transform.
        /// </summary>
        internal Vector3 HalfExtents
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), Math.Abs(size.z * s.z)) * 0.5f;
            }
        }

        public override Bounds bounds
        {
            get { return new Bounds(HalfExtents * 2f); }
        }

        internal override float DistanceTo(Vector3 p)
        {
            Vector3 c = transform.TransformPoint(center);
            Vector3 h = HalfExtents;
            float dx = Math.Max(0f, Math.Abs(p.x - c.x) - h.x);
            float dy = Math.Max(0f, Math.Abs(p.y - c.y) - h.y);
            float dz = Math.Max(0f, Math.Abs(p.z - c.z) - h.z);
            return (float)Math.Sqrt(dx * dx + dy * dy + dz * dz);
        }

        internal override float RayHit(Vector3 o, Vector3 d, float r)
        {
            Vector3 c = transform.TransformPoint(center);
            Vector3 h = HalfExtents + Vector3.one * r;
            float[] oo = { o.x - c.x, o.y - c.y, o.z - c.z };
            float[] dd = { d.x, d.y, d.z };
            float[] hh = { h.x, h.y, h.z };
            float tmin = float.NegativeInfinity;
            float tmax = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(dd[i]) < 1e-8f)
                {
                    if (Math.Abs(oo[i]) > hh[i])
                    {
                        return -1f;
                    }
                    continue;
                }
                float t1 = (-hh[i] - oo[i]) / dd[i];
                float t2 = (hh[i] - oo[i]) / dd[i];
                tmin = Math.Max(tmin, Math.Min(t1, t2));
                tmax = Math.Min(tmax, Math.Max(t1, t2));
            }
            if (tmax < tmin || tmin <= 0f)
            {
                return -1f;
            }
            return tmin;
        }
    }

    public static class Physics
    {
        internal static HashSet<(Collider, Collider)> previousPairs = new HashSet<(Collider, Collider)>();

        static List<Collider> Colliders(int mask)
        {
            List<Collider> list = new List<Collider>();
            foreach (GameObject go in World.objects)
            {
                if (((1 << go.layer) & mask) == 0 || !go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component c in go.components)
                {
                    Collider col = c as Collider;
                    if (col != null && col.enabled)
                    {
                        list.Add(col);
                    }
                }
            }
            return list;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius)
        {
            return OverlapSphere(position, radius, -1);
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            List<Collider> found = new List<Collider>();
            foreach (Collider c in Colliders(layerMask))
            {
                if (c.DistanceTo(position) <= radius)
                {
                    found.Add(c);
                }
            }
            return found.ToArray();
        }

        static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, float radius, float maxDistance, int layerMask)
        {
            Vector3 d = direction.normalized;
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (Collider c in Colliders(layerMask))
            {
                float t = c.RayHit(origin, d, radius);
                if (t >= 0f && t <= maxDistance)
                {
                    RaycastHit hit = new RaycastHit();
                    hit.collider = c;
                    hit.distance = t;
                    // For a sphere cast, this point is the sphere's centre where it stops, not the
                    // contact point on the collider's surface that Unity gives.
                    hit.point = origin + d * t;
                    hits.Add(hit);
                }
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits;
        }

        static bool First(List<RaycastHit> hits, out RaycastHit hit)
        {
            hit = hits.Count > 0 ? hits[0] : new RaycastHit();
            return hits.Count > 0;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            return Cast(origin, direction, 0f, maxDistance, layerMask).Count > 0;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return First(Cast(origin, direction, 0f, maxDistance, layerMask), out hitInfo);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return First(Cast(ray.origin, ray.direction, 0f, maxDistance, layerMask), out hitInfo);
        }

        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return First(Cast(ray.origin, ray.direction, radius, maxDistance, layerMask), out hitInfo);
        }

        /// <summary>
        /// Colliders that the sphere already overlaps at the origin are left out here, while
        /// Unity's SphereCastAll returns them with distance zero.
        /// </summary>
        public static RaycastHit[] SphereCastAll(Ray ray, float radius, float maxDistance)
        {
            return Cast(ray.origin, ray.direction, radius, maxDistance, -1).ToArray();
        }

        static bool Overlap(Collider a, Collider b)
        {
            SphereCollider sa = a as SphereCollider;
            SphereCollider sb = b as SphereCollider;
            if (sa != null)
            {
                return b.DistanceTo(sa.WorldCenter) <= sa.WorldRadius;
            }
            if (sb != null)
            {
                return a.DistanceTo(sb.WorldCenter) <= sb.WorldRadius;
            }
            BoxCollider ba = a as BoxCollider;
            BoxCollider bb = b as BoxCollider;
            if (ba == null || bb == null)
            {
                return false;
            }
            Vector3 ca = ba.transform.TransformPoint(ba.center);
            Vector3 cb = bb.transform.TransformPoint(bb.center);
            Vector3 h = ba.HalfExtents + bb.HalfExtents;
            return Math.Abs(ca.x - cb.x) <= h.x && Math.Abs(ca.y - cb.y) <= h.y && Math.Abs(ca.z - cb.z) <= h.z;
        }

        // At the end of a frame: OnTriggerEnter to both sides of every pair with a trigger that started to overlap.
        internal static void CheckTriggers()
        {
            // These events need no Rigidbody, and no OnTriggerStay or OnTriggerExit is sent. Unity
            // requires a Rigidbody on one of the two colliders and sends those two messages as
            // well.
            List<Collider> all = Colliders(-1);
            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            List<(Collider, Collider)> entered = new List<(Collider, Collider)>();
            for (int i = 0; i < all.Count; i++)
            {
                for (int j = i + 1; j < all.Count; j++)
                {
                    Collider a = all[i];
                    Collider b = all[j];
                    if ((!a.isTrigger && !b.isTrigger) || a.gameObject == b.gameObject || !Overlap(a, b))
                    {
                        continue;
                    }
                    now.Add((a, b));
                    if (!previousPairs.Contains((a, b)) && !previousPairs.Contains((b, a)))
                    {
                        entered.Add((a, b));
                    }
                }
            }
            previousPairs = now;
            foreach ((Collider a, Collider b) in entered)
            {
                if (a.Counts && b.Counts)
                {
                    a.gameObject.SendMessage("OnTriggerEnter", b, SendMessageOptions.DontRequireReceiver);
                }
                if (a.Counts && b.Counts)
                {
                    b.gameObject.SendMessage("OnTriggerEnter", a, SendMessageOptions.DontRequireReceiver);
                }
            }
        }
    }
}
