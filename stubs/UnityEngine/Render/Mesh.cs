// Stand-in for Unity's Mesh and MeshFilter (UnityEngine): vertex data, sub-mesh triangles and bounds really kept (arrays copied in and out); nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Mesh : Object
    {
        Vector3[] verts = new Vector3[0];
        Vector3[] norms = new Vector3[0];
        Vector2[] uv0 = new Vector2[0];
        Vector2[] uv1 = new Vector2[0];
        List<int[]> subMeshes = new List<int[]> { new int[0] };
        Bounds box;

        public Mesh()
        {
            name = "";
        }

        protected internal override Object CloneAsset()
        {
            Mesh copy = (Mesh)base.CloneAsset();
            copy.CopyFrom(this);
            return copy;
        }

        void CopyFrom(Mesh m)
        {
            verts = (Vector3[])m.verts.Clone();
            norms = (Vector3[])m.norms.Clone();
            uv0 = (Vector2[])m.uv0.Clone();
            uv1 = (Vector2[])m.uv1.Clone();
            subMeshes = new List<int[]>();
            foreach (int[] t in m.subMeshes)
            {
                subMeshes.Add((int[])t.Clone());
            }
            box = m.box;
        }

        public Vector3[] vertices
        {
            get { return (Vector3[])verts.Clone(); }
            set { verts = (Vector3[])value.Clone(); RecalculateBounds(); }
        }
        public Vector3[] normals { get { return (Vector3[])norms.Clone(); } set { norms = (Vector3[])value.Clone(); } }
        public Vector2[] uv { get { return (Vector2[])uv0.Clone(); } set { uv0 = (Vector2[])value.Clone(); } }
        public Vector2[] uv2 { get { return (Vector2[])uv1.Clone(); } set { uv1 = (Vector2[])value.Clone(); } }
        public int vertexCount { get { return verts.Length; } }
        public Bounds bounds { get { return box; } set { box = value; } }

        public int subMeshCount
        {
            get { return subMeshes.Count; }
            set
            {
                while (subMeshes.Count < value) subMeshes.Add(new int[0]);
                if (value < subMeshes.Count) subMeshes.RemoveRange(value, subMeshes.Count - value);
            }
        }

        // All sub-meshes' triangles in order; setting makes it one sub-mesh.
        public int[] triangles
        {
            get
            {
                List<int> all = new List<int>();
                foreach (int[] t in subMeshes) all.AddRange(t);
                return all.ToArray();
            }
            set
            {
                // No index is checked against vertexCount here, while Unity rejects triangles that
                // point past the vertices with an error.
                subMeshes = new List<int[]> { (int[])value.Clone() };
                RecalculateBounds();
            }
        }

        public int[] GetTriangles(int submesh) { return (int[])subMeshes[submesh].Clone(); }

        public void SetTriangles(int[] triangles, int submesh)
        {
            // Unlike Unity, which reports an out-of-range submesh index as an error, the list here
            // grows to take it, with empty sub-meshes filling any gap.
            if (submesh >= subMeshes.Count) subMeshCount = submesh + 1;
            subMeshes[submesh] = (int[])triangles.Clone();
            RecalculateBounds();
        }

        public void RecalculateBounds()
        {
            if (verts.Length == 0)
            {
                box = new Bounds();
                return;
            }
            Vector3 mn = verts[0], mx = verts[0];
            foreach (Vector3 v in verts)
            {
                mn = Vector3.Min(mn, v);
                mx = Vector3.Max(mx, v);
            }
            box = new Bounds((mn + mx) * 0.5f, mx - mn);
        }
    }

    public class MeshFilter : Component
    {
        Mesh shared;
        [System.NonSerialized] Mesh instance;

        public Mesh sharedMesh { get { return shared; } set { shared = value; } }

        // The first read gives this filter its own copy of the shared mesh, as Unity does.
        public Mesh mesh
        {
            get
            {
                if (shared == null)
                {
                    shared = new Mesh();
                    instance = shared;
                }
                else if (instance == null || shared != instance)
                {
                    string original = shared.name;
                    instance = Object.Instantiate(shared);
                    instance.name = original + " Instance";
                    shared = instance;
                }
                return shared;
            }
            set { shared = value; instance = value; }
        }
    }
}
