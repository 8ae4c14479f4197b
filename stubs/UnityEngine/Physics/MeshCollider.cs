// Stand-in for Unity's MeshCollider (UnityEngine): the front faces of a mesh's triangles in world space.
namespace UnityEngine
{
    public class MeshCollider : Collider
    {
        Mesh m_Mesh;
        bool m_MeshSet;

        // Unset, it uses the mesh of the object's MeshFilter, as Unity assigns on AddComponent.
        public Mesh sharedMesh
        {
            get { return m_MeshSet ? m_Mesh : FilterMesh(); }
            set { m_Mesh = value; m_MeshSet = true; }
        }

        // Kept only: a convex collider is still tested against the mesh's own triangles.
        public bool convex;

        // Without triangles the shape is the mesh's bounds, and without a mesh (or with an empty one, as
        // missing art gives) a unit box at the pivot.
        static readonly Vector3 NoMeshSize = Vector3.one;

        Mesh ShapeMesh() { return Solid(sharedMesh); }

        protected override bool Intersect(Vector3 o, Vector3 d, float maxDistance, ref RaycastHit hit)
        {
            Mesh mesh = ShapeMesh();
            int[] tris = mesh != null ? mesh.triangles : null;
            Vector3[] v = mesh != null ? mesh.vertices : null;
            if (tris == null || v == null || tris.Length < 3)
            {
                return mesh != null ? LocalBoxHit(o, d, maxDistance, mesh.bounds.center, mesh.bounds.size, ref hit)
                                    : LocalBoxHit(o, d, maxDistance, Vector3.zero, NoMeshSize, ref hit);
            }
            Vector3 lo, ld;
            LocalRay(o, d, out lo, out ld);
            float best = maxDistance, bu = 0f, bv = 0f;
            int bi = -1;
            for (int i = 0; i + 2 < tris.Length; i += 3)
            {
                Vector3 v0 = v[tris[i]], e1 = v[tris[i + 1]] - v0, e2 = v[tris[i + 2]] - v0;
                Vector3 p = Vector3.Cross(ld, e2);
                float det = Vector3.Dot(e1, p);
                // Front faces only (normal Cross(e1, e2) facing the ray), as Unity's mesh colliders.
                if (det <= 0f) continue;
                Vector3 s = lo - v0;
                float u = Vector3.Dot(s, p) / det;
                if (u < 0f || u > 1f) continue;
                Vector3 q = Vector3.Cross(s, e1);
                float w = Vector3.Dot(ld, q) / det;
                if (w < 0f || u + w > 1f) continue;
                float t = Vector3.Dot(e2, q) / det;
                if (t < 0f || t > best) continue;
                best = t;
                bi = i;
                bu = u;
                bv = w;
            }
            if (bi < 0) return false;
            Vector3 a = transform.TransformPoint(v[tris[bi]]);
            Vector3 n = Vector3.Cross(transform.TransformPoint(v[tris[bi + 1]]) - a, transform.TransformPoint(v[tris[bi + 2]]) - a).normalized;
            if (Vector3.Dot(n, d) > 0f) n = -n;
            hit.distance = best;
            hit.normal = n;
            hit.textureCoord = Interpolate(mesh.uv, tris, bi, bu, bv);
            hit.textureCoord2 = Interpolate(mesh.uv2, tris, bi, bu, bv);
            return true;
        }

        static Vector2 Interpolate(Vector2[] uv, int[] tris, int i, float u, float w)
        {
            if (uv == null) return Vector2.zero;
            int a = tris[i], b = tris[i + 1], c = tris[i + 2];
            if (a >= uv.Length || b >= uv.Length || c >= uv.Length) return Vector2.zero;
            return uv[a] * (1f - u - w) + uv[b] * u + uv[c] * w;
        }

        protected override Bounds WorldBounds()
        {
            Mesh mesh = ShapeMesh();
            return mesh != null ? WorldBox(mesh.bounds.center, mesh.bounds.size) : WorldBox(Vector3.zero, NoMeshSize);
        }
    }
}
