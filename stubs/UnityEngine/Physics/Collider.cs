// Stand-in for Unity's Collider (UnityEngine): base of the ray-testable shapes (no simulation).
using System;

namespace UnityEngine
{
    public abstract class Collider : Component
    {
        public bool enabled = true;

        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }

        public Bounds bounds { get { return WorldBounds(); } }

        // A disabled collider or one on an inactive object is out of the physics scene: no hit.
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default(RaycastHit);
            return IsLive && Hit(ray, maxDistance, out hitInfo);
        }

        internal bool IsLive { get { return this != null && enabled && gameObject.activeInHierarchy; } }

        internal bool Hit(Ray ray, float maxDistance, out RaycastHit hit)
        {
            hit = default(RaycastHit);
            Vector3 d = ray.direction.normalized;
            if (d.sqrMagnitude == 0f || !Intersect(ray.origin, d, maxDistance, ref hit)) return false;
            hit.point = ray.origin + d * hit.distance;
            hit.m_Collider = this;
            return true;
        }

        // Fills distance, normal (and texture coordinates) of the nearest entry point within maxDistance.
        // A ray that starts inside a solid shape does not hit it, as in Unity.
        protected abstract bool Intersect(Vector3 o, Vector3 d, float maxDistance, ref RaycastHit hit);

        protected abstract Bounds WorldBounds();

        // The mesh a collider fits itself to when it has no explicit shape: the MeshFilter's.
        internal Mesh FilterMesh()
        {
            MeshFilter f = GetComponent<MeshFilter>();
            return f != null ? f.sharedMesh : null;
        }

        bool m_Fitted;

        // Like Unity on AddComponent, an unset shape fits the object's mesh: the first call gives the
        // mesh to fit (null when there is none), later calls null.
        internal Mesh MeshToFit()
        {
            if (m_Fitted) return null;
            m_Fitted = true;
            return Solid(FilterMesh());
        }

        // The mesh, unless it is empty (no vertices and no bounds, as a blank placeholder for missing art).
        internal static Mesh Solid(Mesh m)
        {
            return m != null && (m.vertexCount > 0 || m.bounds.size != Vector3.zero) ? m : null;
        }

        // Local ray whose parameter t gives the same point as the world ray's t (the affine map keeps it).
        protected void LocalRay(Vector3 o, Vector3 d, out Vector3 lo, out Vector3 ld)
        {
            lo = transform.InverseTransformPoint(o);
            ld = transform.InverseTransformPoint(o + d) - lo;
        }

        // World normal of a local surface normal at a local point (correct under non-uniform scale).
        protected Vector3 WorldNormal(Vector3 lp, Vector3 ln)
        {
            Vector3 a = Vector3.Cross(ln, Math.Abs(ln.x) < 0.9f ? Vector3.right : Vector3.up).normalized;
            Vector3 b = Vector3.Cross(ln, a);
            Vector3 p = transform.TransformPoint(lp);
            Vector3 n = Vector3.Cross(transform.TransformPoint(lp + a) - p, transform.TransformPoint(lp + b) - p).normalized;
            if (Vector3.Dot(n, transform.TransformPoint(lp + ln) - p) < 0f) n = -n;
            return n;
        }

        // World axis-aligned box around a local box.
        protected Bounds WorldBox(Vector3 c, Vector3 size)
        {
            Vector3 e = Abs(size) * 0.5f;
            Bounds b = new Bounds(transform.TransformPoint(c - e), Vector3.zero);
            for (int i = 1; i < 8; i++)
            {
                b.Encapsulate(transform.TransformPoint(c + new Vector3((i & 1) != 0 ? e.x : -e.x, (i & 2) != 0 ? e.y : -e.y, (i & 4) != 0 ? e.z : -e.z)));
            }
            return b;
        }

        // Ray against a local box (slab test), from outside only.
        protected bool LocalBoxHit(Vector3 o, Vector3 d, float maxDistance, Vector3 c, Vector3 size, ref RaycastHit hit)
        {
            Vector3 lo, ld;
            LocalRay(o, d, out lo, out ld);
            Vector3 e = Abs(size) * 0.5f, mn = c - e, mx = c + e;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            int axis = -1;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(ld[i]) < 1e-12f)
                {
                    if (lo[i] < mn[i] || lo[i] > mx[i]) return false;
                    continue;
                }
                float t1 = (mn[i] - lo[i]) / ld[i], t2 = (mx[i] - lo[i]) / ld[i];
                if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
                if (t1 > tmin) { tmin = t1; axis = i; }
                if (t2 < tmax) tmax = t2;
            }
            if (axis < 0 || tmin > tmax || tmin < 0f || tmin > maxDistance) return false;
            Vector3 ln = Vector3.zero;
            ln[axis] = ld[axis] > 0f ? -1f : 1f;
            hit.distance = tmin;
            hit.normal = WorldNormal(lo + ld * tmin, ln);
            return true;
        }

        // Entry distance of a ray into a world sphere; false if missed or starting inside.
        internal static bool SphereHit(Vector3 o, Vector3 d, Vector3 c, float r, out float t)
        {
            t = 0f;
            Vector3 m = o - c;
            float b = Vector3.Dot(m, d), cc = Vector3.Dot(m, m) - r * r;
            if (cc <= 0f) return false;
            float disc = b * b - cc;
            if (b > 0f || disc < 0f) return false;
            t = -b - (float)Math.Sqrt(disc);
            return true;
        }

        internal static Vector3 Abs(Vector3 v) { return new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z)); }

        internal static float MaxAbs(Vector3 v) { return Math.Max(Math.Abs(v.x), Math.Max(Math.Abs(v.y), Math.Abs(v.z))); }
    }
}
