// Stand-in for Unity's SphereCollider (UnityEngine): a sphere scaled by the largest axis of the object's scale.
namespace UnityEngine
{
    public class SphereCollider : Collider
    {
        Vector3 m_Center;
        float m_Radius = 0.5f;

        void Fit()
        {
            Mesh mesh = MeshToFit();
            if (mesh == null) return;
            m_Center = mesh.bounds.center;
            m_Radius = MaxAbs(mesh.bounds.extents);
        }

        public Vector3 center { get { Fit(); return m_Center; } set { Fit(); m_Center = value; } }
        public float radius { get { Fit(); return m_Radius; } set { Fit(); m_Radius = value; } }

        Vector3 WorldCenter { get { return transform.TransformPoint(center); } }
        float WorldRadius { get { return System.Math.Abs(radius) * MaxAbs(transform.lossyScale); } }

        protected override bool Intersect(Vector3 o, Vector3 d, float maxDistance, ref RaycastHit hit)
        {
            Vector3 c = WorldCenter;
            float t;
            if (!SphereHit(o, d, c, WorldRadius, out t) || t > maxDistance) return false;
            hit.distance = t;
            hit.normal = (o + d * t - c).normalized;
            return true;
        }

        protected override Bounds WorldBounds() { return new Bounds(WorldCenter, Vector3.one * (2f * WorldRadius)); }
    }
}
