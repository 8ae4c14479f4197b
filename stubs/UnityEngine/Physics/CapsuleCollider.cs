// Stand-in for Unity's CapsuleCollider (UnityEngine): a capsule along the local X, Y or Z axis (direction 0, 1, 2).
using System;

namespace UnityEngine
{
    public class CapsuleCollider : Collider
    {
        Vector3 m_Center;
        float m_Radius = 0.5f, m_Height = 2f;
        int m_Direction = 1;

        /// <summary>
        /// Fits lazily on the first property access, so a MeshFilter added after the collider still
        /// sizes it. Unity fits only when the component is added.
        /// </summary>
        void Fit()
        {
            Mesh mesh = MeshToFit();
            if (mesh == null) return;
            Vector3 e = mesh.bounds.extents;
            m_Center = mesh.bounds.center;
            m_Radius = Math.Max(Math.Abs(e.x), Math.Abs(e.z));
            m_Height = 2f * Math.Abs(e.y);
        }

        public Vector3 center { get { Fit(); return m_Center; } set { Fit(); m_Center = value; } }
        public float radius { get { Fit(); return m_Radius; } set { Fit(); m_Radius = value; } }
        public float height { get { Fit(); return m_Height; } set { Fit(); m_Height = value; } }
        public int direction { get { Fit(); return m_Direction; } set { Fit(); m_Direction = value; } }

        // World end points of the inner segment and the world radius.
        void Segment(out Vector3 a, out Vector3 b, out float r)
        {
            int ax = Math.Min(Math.Max(direction, 0), 2);
            Vector3 s = Abs(transform.lossyScale), axis = Vector3.zero;
            axis[ax] = 1f;
            r = Math.Abs(radius) * Math.Max(s[(ax + 1) % 3], s[(ax + 2) % 3]);
            Vector3 c = transform.TransformPoint(center);
            Vector3 dir = (transform.TransformPoint(center + axis) - c).normalized;
            float half = Math.Max(Math.Abs(height) * s[ax] * 0.5f - r, 0f);
            a = c - dir * half;
            b = c + dir * half;
        }

        protected override bool Intersect(Vector3 o, Vector3 d, float maxDistance, ref RaycastHit hit)
        {
            Vector3 a, b;
            float r;
            Segment(out a, out b, out r);
            Vector3 ba = b - a, oa = o - a;
            float baba = Vector3.Dot(ba, ba);
            // Starting inside: no hit.
            float s0 = baba > 0f ? Mathf.Clamp01(Vector3.Dot(oa, ba) / baba) : 0f;
            if ((o - (a + ba * s0)).sqrMagnitude <= r * r) return false;
            float best = float.PositiveInfinity;
            Vector3 axisPoint = a;
            if (baba > 0f)
            {
                float bard = Vector3.Dot(ba, d), baoa = Vector3.Dot(ba, oa);
                float k2 = baba - bard * bard, k1 = baba * Vector3.Dot(oa, d) - baoa * bard;
                float k0 = baba * Vector3.Dot(oa, oa) - baoa * baoa - r * r * baba;
                float h = k1 * k1 - k2 * k0;
                if (k2 > 1e-12f && h >= 0f)
                {
                    float t = (-k1 - (float)Math.Sqrt(h)) / k2, y = baoa + t * bard;
                    if (t >= 0f && y > 0f && y < baba)
                    {
                        best = t;
                        axisPoint = a + ba * (y / baba);
                    }
                }
            }
            float ts;
            if (SphereHit(o, d, a, r, out ts) && ts < best) { best = ts; axisPoint = a; }
            if (SphereHit(o, d, b, r, out ts) && ts < best) { best = ts; axisPoint = b; }
            if (best > maxDistance) return false;
            hit.distance = best;
            hit.normal = (o + d * best - axisPoint).normalized;
            return true;
        }

        protected override Bounds WorldBounds()
        {
            Vector3 a, b;
            float r;
            Segment(out a, out b, out r);
            Bounds box = new Bounds(a, Vector3.one * (2f * r));
            box.Encapsulate(new Bounds(b, Vector3.one * (2f * r)));
            return box;
        }
    }
}
