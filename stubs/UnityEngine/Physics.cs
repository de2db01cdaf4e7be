// Stand-in for UnityEngine.Physics, Ray, RaycastHit and LayerMask (Unity engine): ray casts, sphere casts and
// overlap tests computed exactly over the enabled colliders of active objects whose layer is in the mask.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics
    {
        const int DefaultRaycastLayers = ~(1 << 2);

        public static bool autoSimulation { get; set; } = true;
        public static bool autoSyncTransforms { get; set; } = true;

        // Sorted by distance; colliders that contain the ray's origin are not hit, as in Unity.
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = new List<RaycastHit>();
            foreach (Collider c in Colliders(layerMask))
            {
                if (c.Raycast(ray.origin, ray.direction, out float t) && t <= maxDistance)
                    hits.Add(new RaycastHit { point = ray.origin + ray.direction * t, distance = t, collider = c });
            }
            // Unity leaves the order of RaycastAll results undefined; this stub sorts them nearest
            // first.
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }

        // Sweeps a sphere along the ray; colliders it overlaps at the start get distance 0 and point zero, as in Unity.
        public static int SphereCastNonAlloc(Ray ray, float radius, RaycastHit[] results, float maxDistance, int layerMask)
        {
            var hits = new List<RaycastHit>();
            foreach (Collider c in Colliders(layerMask))
            {
                if (SphereSweep(c, ray.origin, ray.direction, radius, maxDistance, out float t, out Vector3 point))
                    hits.Add(new RaycastHit { point = point, distance = t, collider = c });
            }
            // Unity does not sort SphereCastNonAlloc results; this stub fills the buffer nearest
            // first, so the farthest hits are the ones dropped when results is too short.
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            int n = Math.Min(hits.Count, results.Length);
            for (int i = 0; i < n; i++)
                results[i] = hits[i];
            return n;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            var found = new List<Collider>();
            foreach (Collider c in Colliders(layerMask))
            {
                if (Vector3.Distance(c.ClosestPoint(position), position) <= radius)
                    found.Add(c);
            }
            return found.ToArray();
        }

        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask)
        {
            var found = new List<Collider>();
            foreach (Collider c in Colliders(layerMask))
            {
                if (c.OverlapsBox(center, orientation, halfExtents))
                    found.Add(c);
            }
            return found.ToArray();
        }

        static List<Collider> Colliders(int layerMask)
        {
            var list = new List<Collider>();
            foreach (GameObject go in EngineLoop.AllObjects())
            {
                if ((layerMask & (1 << go.layer)) == 0 || !go.activeInHierarchy)
                    continue;
                foreach (Component c in go.m_Components)
                {
                    if (c is Collider col && col.enabled && !col.m_Destroyed)
                        list.Add(col);
                }
            }
            return list;
        }

        // Sphere tracing: the exact distance to the collider bounds each step, so the sweep cannot pass through it.
        static bool SphereSweep(Collider c, Vector3 origin, Vector3 dir, float radius, float maxDistance, out float t, out Vector3 point)
        {
            t = 0f;
            point = Vector3.zero;
            if (Vector3.Distance(c.ClosestPoint(origin), origin) <= radius)
                return true;
            for (int i = 0; i < 200 && t <= maxDistance; i++)
            {
                Vector3 p = origin + dir * t;
                Vector3 closest = c.ClosestPoint(p);
                float gap = Vector3.Distance(closest, p) - radius;
                if (gap < 1e-4f)
                {
                    point = closest;
                    return true;
                }
                t += gap;
            }
            return false;
        }

        internal static Vector3 BoxClosestPoint(Vector3 p, Vector3 center, Quaternion rotation, Vector3 half)
        {
            Vector3 local = Quaternion.Inverse(rotation) * (p - center);
            local = new Vector3(Mathf.Clamp(local.x, -half.x, half.x), Mathf.Clamp(local.y, -half.y, half.y), Mathf.Clamp(local.z, -half.z, half.z));
            return center + rotation * local;
        }

        // Separating-axis test of two oriented boxes.
        internal static bool BoxesOverlap(Vector3 ca, Quaternion ra, Vector3 ha, Vector3 cb, Quaternion rb, Vector3 hb)
        {
            Vector3[] a = { ra * Vector3.right, ra * Vector3.up, ra * Vector3.forward };
            Vector3[] b = { rb * Vector3.right, rb * Vector3.up, rb * Vector3.forward };
            var axes = new List<Vector3>(a);
            axes.AddRange(b);
            foreach (Vector3 u in a)
            {
                foreach (Vector3 v in b)
                {
                    Vector3 cross = Vector3.Cross(u, v);
                    if (cross.magnitude > 1e-6f)
                        axes.Add(cross.normalized);
                }
            }
            Vector3 d = cb - ca;
            foreach (Vector3 axis in axes)
            {
                float pa = ha.x * Mathf.Abs(Vector3.Dot(a[0], axis)) + ha.y * Mathf.Abs(Vector3.Dot(a[1], axis)) + ha.z * Mathf.Abs(Vector3.Dot(a[2], axis));
                float pb = hb.x * Mathf.Abs(Vector3.Dot(b[0], axis)) + hb.y * Mathf.Abs(Vector3.Dot(b[1], axis)) + hb.z * Mathf.Abs(Vector3.Dot(b[2], axis));
                if (Mathf.Abs(Vector3.Dot(d, axis)) > pa + pb)
                    return false;
            }
            return true;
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
        public Vector3 point;
        public float distance;
        public Collider collider;
    }

    // Layers by number: Unity's built-in ones and the game's "hitbox" (8, the first user layer).
    public struct LayerMask
    {
        static readonly string[] s_Names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null, "hitbox" };

        public int value;

        public static implicit operator int(LayerMask mask)
        {
            return mask.value;
        }

        public static implicit operator LayerMask(int value)
        {
            return new LayerMask { value = value };
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string name in layerNames)
            {
                int layer = Array.IndexOf(s_Names, name);
                if (layer >= 0)
                    mask |= 1 << layer;
            }
            return mask;
        }
    }
}
