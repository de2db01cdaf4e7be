// Stand-in for UnityEngine.Collider, SphereCollider and BoxCollider (Unity engine): shapes placed by their transform
// (position, rotation, lossyScale) that Physics tests against.
using System;

namespace UnityEngine
{
    public abstract class Collider : Component
    {
        public bool enabled = true;

        // Entry distance of the ray (direction normalized); false when missed or when the origin is inside.
        internal abstract bool Raycast(Vector3 origin, Vector3 direction, out float distance);

        // The point of the solid nearest to p (p itself when inside).
        internal abstract Vector3 ClosestPoint(Vector3 p);

        internal abstract bool OverlapsBox(Vector3 center, Quaternion rotation, Vector3 halfExtents);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        Vector3 WorldCenter { get { return transform.TransformPoint(center); } }

        float WorldRadius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            }
        }

        internal override bool Raycast(Vector3 origin, Vector3 direction, out float distance)
        {
            distance = 0f;
            Vector3 oc = origin - WorldCenter;
            float r = WorldRadius;
            float b = Vector3.Dot(oc, direction);
            float c = Vector3.Dot(oc, oc) - r * r;
            float disc = b * b - c;
            if (c <= 0f || disc < 0f)
                return false;
            distance = -b - Mathf.Sqrt(disc);
            return distance >= 0f;
        }

        internal override Vector3 ClosestPoint(Vector3 p)
        {
            Vector3 c = WorldCenter;
            Vector3 d = p - c;
            float r = WorldRadius;
            return d.magnitude <= r ? p : c + d.normalized * r;
        }

        internal override bool OverlapsBox(Vector3 center, Quaternion rotation, Vector3 halfExtents)
        {
            Vector3 c = WorldCenter;
            return Vector3.Distance(Physics.BoxClosestPoint(c, center, rotation, halfExtents), c) <= WorldRadius;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        Vector3 WorldHalf
        {
            get
            {
                Vector3 s = Vector3.Scale(size, transform.lossyScale);
                return new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)) * 0.5f;
            }
        }

        internal override bool Raycast(Vector3 origin, Vector3 direction, out float distance)
        {
            distance = 0f;
            Quaternion inv = Quaternion.Inverse(transform.rotation);
            Vector3 o = inv * (origin - transform.TransformPoint(center));
            Vector3 d = inv * direction;
            Vector3 h = WorldHalf;
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            for (int axis = 0; axis < 3; axis++)
            {
                float oa = axis == 0 ? o.x : axis == 1 ? o.y : o.z;
                float da = axis == 0 ? d.x : axis == 1 ? d.y : d.z;
                float ha = axis == 0 ? h.x : axis == 1 ? h.y : h.z;
                if (Math.Abs(da) < 1e-9f)
                {
                    if (Math.Abs(oa) > ha)
                        return false;
                    continue;
                }
                float t1 = (-ha - oa) / da, t2 = (ha - oa) / da;
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            if (near > far || near < 0f)
                return false;
            distance = near;
            return true;
        }

        internal override Vector3 ClosestPoint(Vector3 p)
        {
            return Physics.BoxClosestPoint(p, transform.TransformPoint(center), transform.rotation, WorldHalf);
        }

        internal override bool OverlapsBox(Vector3 center, Quaternion rotation, Vector3 halfExtents)
        {
            return Physics.BoxesOverlap(transform.TransformPoint(this.center), transform.rotation, WorldHalf, center, rotation, halfExtents);
        }
    }
}
