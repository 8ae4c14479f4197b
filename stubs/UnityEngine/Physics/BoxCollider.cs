// Stand-in for Unity's BoxCollider (UnityEngine): a box in the object's local space.
namespace UnityEngine
{
    public class BoxCollider : Collider
    {
        Vector3 m_Center, m_Size = Vector3.one;

        /// <summary>
        /// Fits to the mesh on the first property access, not at AddComponent as in Unity.
        /// </summary>
        void Fit()
        {
            Mesh mesh = MeshToFit();
            if (mesh == null) return;
            m_Center = mesh.bounds.center;
            m_Size = mesh.bounds.size;
        }

        public Vector3 center { get { Fit(); return m_Center; } set { Fit(); m_Center = value; } }
        public Vector3 size { get { Fit(); return m_Size; } set { Fit(); m_Size = value; } }

        protected override bool Intersect(Vector3 o, Vector3 d, float maxDistance, ref RaycastHit hit)
        {
            return LocalBoxHit(o, d, maxDistance, center, size, ref hit);
        }

        protected override Bounds WorldBounds() { return WorldBox(center, size); }
    }
}
