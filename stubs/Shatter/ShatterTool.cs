// Stand-in for the shatter toolkit's ShatterTool (mesh slicing): SplitIngredient cuts the object's mesh along
// world-space planes, closes each cut with a face, and gives one new GameObject per piece.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Cuts the mesh of its object. Each piece is a copy of the object (its components and children) whose
/// MeshFilter and MeshCollider hold the piece's part of the triangles plus the faces closing the cuts. For
/// each plane, the piece on the side its normal points to comes before the piece on the other side; a plane
/// that misses the mesh leaves one whole copy. The cut object itself is left to the caller, taken out of the
/// physics scene (its colliders off) once it has been cut in two or more.
/// </summary>
public class ShatterTool : MonoBehaviour
{
    // Points closer to a plane than this (in the mesh's local units) lie on it.
    const float OnPlane = 1e-5f;

    public GameObject[] SplitIngredient(Plane[] planes)
    {
        MeshFilter filter = GetComponent<MeshFilter>();
        if (filter == null || filter.sharedMesh == null || filter.sharedMesh.vertexCount == 0)
        {
            return new GameObject[0];
        }

        UvMapper mapper = GetComponent<UvMapper>();
        List<MeshPart> parts = new List<MeshPart> { new MeshPart(filter.sharedMesh) };
        foreach (Plane plane in planes)
        {
            Vector3 localPoint, localNormal;
            ToLocal(plane, out localPoint, out localNormal);

            List<MeshPart> next = new List<MeshPart>();
            foreach (MeshPart part in parts)
            {
                MeshPart front, back;
                part.Split(localPoint, localNormal, mapper, out front, out back);
                if (!front.IsEmpty) next.Add(front);
                if (!back.IsEmpty) next.Add(back);
            }
            parts = next;
        }

        GameObject[] pieces = new GameObject[parts.Count];
        for (int i = 0; i < parts.Count; i++)
        {
            pieces[i] = CreatePiece(parts[i].ToMesh(filter.sharedMesh.name));
        }

        if (pieces.Length > 1)
        {
            foreach (Collider c in GetComponents<Collider>())
            {
                c.enabled = false;
            }
        }
        return pieces;
    }

    // A copy of this object at its world pose, holding the piece's mesh; its only collider fits the piece.
    GameObject CreatePiece(Mesh mesh)
    {
        GameObject piece = Instantiate(gameObject, transform.position, transform.rotation);
        piece.name = gameObject.name;
        piece.transform.localScale = transform.lossyScale;
        piece.GetComponent<MeshFilter>().mesh = mesh;

        foreach (Collider c in piece.GetComponents<Collider>())
        {
            if (!(c is MeshCollider))
            {
                DestroyImmediate(c);
            }
        }
        MeshCollider meshCollider = piece.GetComponent<MeshCollider>();
        if (meshCollider == null)
        {
            meshCollider = piece.AddComponent<MeshCollider>();
        }
        meshCollider.sharedMesh = mesh;
        meshCollider.enabled = true;
        return piece;
    }

    // The plane in this object's local space (right under any scale).
    void ToLocal(Plane plane, out Vector3 localPoint, out Vector3 localNormal)
    {
        Vector3 n = plane.normal.normalized;
        Vector3 p = -n * plane.distance;
        Vector3 a = Vector3.Cross(n, Mathf.Abs(n.x) < 0.9f ? Vector3.right : Vector3.up).normalized;
        Vector3 b = Vector3.Cross(n, a);

        localPoint = transform.InverseTransformPoint(p);
        Vector3 la = transform.InverseTransformPoint(p + a) - localPoint;
        Vector3 lb = transform.InverseTransformPoint(p + b) - localPoint;
        localNormal = Vector3.Cross(la, lb).normalized;
        if (Vector3.Dot(localNormal, transform.InverseTransformPoint(p + n) - localPoint) < 0f)
        {
            localNormal = -localNormal;
        }
    }

    /// <summary>
    /// Vertex data and sub-mesh triangles of one piece, in the mesh's local space.
    /// </summary>
    class MeshPart
    {
        public List<Vector3> vertices = new List<Vector3>();
        public List<Vector3> normals;
        public List<Vector2> uvs;
        public List<List<int>> subMeshes = new List<List<int>>();

        public bool IsEmpty
        {
            get
            {
                foreach (List<int> t in subMeshes)
                {
                    if (t.Count > 0) return false;
                }
                return true;
            }
        }

        MeshPart(bool hasNormals, bool hasUvs, int subMeshCount)
        {
            normals = hasNormals ? new List<Vector3>() : null;
            uvs = hasUvs ? new List<Vector2>() : null;
            for (int i = 0; i < subMeshCount; i++)
            {
                subMeshes.Add(new List<int>());
            }
        }

        public MeshPart(Mesh mesh) : this(mesh.normals.Length == mesh.vertexCount, mesh.uv.Length == mesh.vertexCount, mesh.subMeshCount)
        {
            vertices.AddRange(mesh.vertices);
            if (normals != null) normals.AddRange(mesh.normals);
            if (uvs != null) uvs.AddRange(mesh.uv);
            for (int s = 0; s < mesh.subMeshCount; s++)
            {
                subMeshes[s].AddRange(mesh.GetTriangles(s));
            }
        }

        public Mesh ToMesh(string sourceName)
        {
            Mesh mesh = new Mesh();
            mesh.name = sourceName + " piece";
            mesh.vertices = vertices.ToArray();
            if (normals != null) mesh.normals = normals.ToArray();
            if (uvs != null) mesh.uv = uvs.ToArray();
            mesh.subMeshCount = subMeshes.Count;
            for (int s = 0; s < subMeshes.Count; s++)
            {
                mesh.SetTriangles(subMeshes[s].ToArray(), s);
            }
            return mesh;
        }

        /// <summary>
        /// Clips every triangle against the plane: front keeps what lies on the normal's side, back the
        /// rest. Both are closed with faces over the cut outline.
        /// </summary>
        public void Split(Vector3 point, Vector3 normal, UvMapper mapper, out MeshPart front, out MeshPart back)
        {
            front = new MeshPart(normals != null, uvs != null, subMeshes.Count);
            back = new MeshPart(normals != null, uvs != null, subMeshes.Count);
            PartBuilder frontBuilder = new PartBuilder(this, front);
            PartBuilder backBuilder = new PartBuilder(this, back);

            float[] d = new float[vertices.Count];
            for (int i = 0; i < d.Length; i++)
            {
                d[i] = Vector3.Dot(vertices[i] - point, normal);
                if (Mathf.Abs(d[i]) < OnPlane) d[i] = 0f;
            }

            List<Edge> cut = new List<Edge>();
            for (int s = 0; s < subMeshes.Count; s++)
            {
                List<int> tris = subMeshes[s];
                for (int t = 0; t + 2 < tris.Count; t += 3)
                {
                    int[] corner = { tris[t], tris[t + 1], tris[t + 2] };
                    float d0 = d[corner[0]], d1 = d[corner[1]], d2 = d[corner[2]];
                    if (d0 == 0f && d1 == 0f && d2 == 0f)
                    {
                        // A face lying in the plane bounds the piece it faces away from.
                        Vector3 faceNormal = Vector3.Cross(vertices[corner[1]] - vertices[corner[0]], vertices[corner[2]] - vertices[corner[0]]);
                        (Vector3.Dot(faceNormal, normal) > 0f ? backBuilder : frontBuilder).AddTriangle(s, corner);
                        continue;
                    }
                    if (d0 >= 0f && d1 >= 0f && d2 >= 0f)
                    {
                        frontBuilder.AddTriangle(s, corner);
                        AddEdgeOnPlane(corner, d, cut);
                        continue;
                    }
                    if (d0 <= 0f && d1 <= 0f && d2 <= 0f)
                    {
                        backBuilder.AddTriangle(s, corner);
                        continue;
                    }
                    frontBuilder.AddClipped(s, corner, d, 1f);
                    backBuilder.AddClipped(s, corner, d, -1f);

                    // The two points where this triangle meets the plane.
                    List<Vector3> onPlane = new List<Vector3>();
                    for (int k = 0; k < 3; k++)
                    {
                        int a = corner[k], b = corner[(k + 1) % 3];
                        if (d[a] == 0f) onPlane.Add(vertices[a]);
                        else if (d[a] * d[b] < 0f) onPlane.Add(Vector3.Lerp(vertices[a], vertices[b], d[a] / (d[a] - d[b])));
                    }
                    if (onPlane.Count == 2) cut.Add(new Edge(onPlane[0], onPlane[1]));
                }
            }

            if (!front.IsEmpty && !back.IsEmpty)
            {
                CutFace face = new CutFace(cut, normal);
                face.AddTo(front, -normal, mapper);
                face.AddTo(back, normal, mapper);
            }
        }

        // A front-side face with an edge lying in the plane gives that edge to the cut outline (its
        // neighbour on the back side gives the same one, which the outline keeps once).
        void AddEdgeOnPlane(int[] corner, float[] d, List<Edge> cut)
        {
            for (int k = 0; k < 3; k++)
            {
                int a = corner[k], b = corner[(k + 1) % 3];
                if (d[a] == 0f && d[b] == 0f) cut.Add(new Edge(vertices[a], vertices[b]));
            }
        }
    }

    /// <summary>
    /// Copies vertices of a source part into a target part once each, and makes the vertices where
    /// edges cross the plane (shared by the triangles on both sides of the edge).
    /// </summary>
    class PartBuilder
    {
        readonly MeshPart source;
        readonly MeshPart target;
        readonly Dictionary<int, int> copied = new Dictionary<int, int>();
        readonly Dictionary<long, int> crossings = new Dictionary<long, int>();

        public PartBuilder(MeshPart source, MeshPart target)
        {
            this.source = source;
            this.target = target;
        }

        public void AddTriangle(int subMesh, int[] corner)
        {
            target.subMeshes[subMesh].Add(Copy(corner[0]));
            target.subMeshes[subMesh].Add(Copy(corner[1]));
            target.subMeshes[subMesh].Add(Copy(corner[2]));
        }

        // The part of the triangle on the side given by sign (1 front, -1 back), as a fan of triangles
        // in the triangle's own winding.
        public void AddClipped(int subMesh, int[] corner, float[] d, float sign)
        {
            List<int> polygon = new List<int>();
            for (int k = 0; k < 3; k++)
            {
                int a = corner[k], b = corner[(k + 1) % 3];
                if (d[a] * sign >= 0f) polygon.Add(Copy(a));
                if (d[a] * d[b] < 0f) polygon.Add(Crossing(a, b, d));
            }
            for (int k = 1; k + 1 < polygon.Count; k++)
            {
                target.subMeshes[subMesh].Add(polygon[0]);
                target.subMeshes[subMesh].Add(polygon[k]);
                target.subMeshes[subMesh].Add(polygon[k + 1]);
            }
        }

        int Copy(int i)
        {
            int j;
            if (copied.TryGetValue(i, out j)) return j;
            j = target.vertices.Count;
            target.vertices.Add(source.vertices[i]);
            if (target.normals != null) target.normals.Add(source.normals[i]);
            if (target.uvs != null) target.uvs.Add(source.uvs[i]);
            copied[i] = j;
            return j;
        }

        int Crossing(int a, int b, float[] d)
        {
            long key = a < b ? ((long)a << 32) | (uint)b : ((long)b << 32) | (uint)a;
            int j;
            if (crossings.TryGetValue(key, out j)) return j;
            float t = d[a] / (d[a] - d[b]);
            j = target.vertices.Count;
            target.vertices.Add(Vector3.Lerp(source.vertices[a], source.vertices[b], t));
            if (target.normals != null) target.normals.Add(Vector3.Lerp(source.normals[a], source.normals[b], t).normalized);
            if (target.uvs != null) target.uvs.Add(Vector2.Lerp(source.uvs[a], source.uvs[b], t));
            crossings[key] = j;
            return j;
        }
    }

    /// <summary>
    /// The face closing a cut: the cut segments joined into outlines, each outline triangulated by ear
    /// clipping in the plane.
    /// </summary>
    class CutFace
    {
        const float Weld = 1e-4f;

        readonly List<Vector3> points = new List<Vector3>();
        readonly List<int[]> triangles = new List<int[]>();
        readonly Vector3 axisU;
        readonly Vector3 axisV;

        public CutFace(List<Edge> cut, Vector3 normal)
        {
            axisU = Vector3.Cross(normal, Mathf.Abs(normal.x) < 0.9f ? Vector3.right : Vector3.up).normalized;
            axisV = Vector3.Cross(normal, axisU);

            // Welded outline points and their links.
            Dictionary<int, List<int>> links = new Dictionary<int, List<int>>();
            HashSet<long> seen = new HashSet<long>();
            foreach (Edge e in cut)
            {
                int a = PointIndex(e.point0), b = PointIndex(e.point1);
                long key = a < b ? ((long)a << 32) | (uint)b : ((long)b << 32) | (uint)a;
                if (a == b || !seen.Add(key)) continue;
                Link(links, a, b);
                Link(links, b, a);
            }

            // Walk each closed outline once.
            HashSet<int> used = new HashSet<int>();
            foreach (int start in links.Keys)
            {
                if (used.Contains(start)) continue;
                List<int> loop = new List<int> { start };
                used.Add(start);
                int previous = -1, current = start;
                while (true)
                {
                    int next = -1;
                    foreach (int candidate in links[current])
                    {
                        if (candidate != previous && (candidate == start || !used.Contains(candidate)))
                        {
                            next = candidate;
                            break;
                        }
                    }
                    if (next < 0 || next == start) break;
                    loop.Add(next);
                    used.Add(next);
                    previous = current;
                    current = next;
                }
                if (loop.Count >= 3) Triangulate(loop);
            }
        }

        int PointIndex(Vector3 p)
        {
            for (int i = 0; i < points.Count; i++)
            {
                if ((points[i] - p).sqrMagnitude < Weld * Weld) return i;
            }
            points.Add(p);
            return points.Count - 1;
        }

        static void Link(Dictionary<int, List<int>> links, int from, int to)
        {
            List<int> list;
            if (!links.TryGetValue(from, out list))
            {
                list = new List<int>();
                links[from] = list;
            }
            list.Add(to);
        }

        Vector2 Flat(int i)
        {
            return new Vector2(Vector3.Dot(points[i], axisU), Vector3.Dot(points[i], axisV));
        }

        static float Cross2(Vector2 o, Vector2 a, Vector2 b)
        {
            return (a.x - o.x) * (b.y - o.y) - (a.y - o.y) * (b.x - o.x);
        }

        // Ear clipping; the triangles come out counter-clockwise in (axisU, axisV), that is with their
        // normal along the plane normal.
        void Triangulate(List<int> loop)
        {
            float area = 0f;
            for (int i = 0; i < loop.Count; i++)
            {
                Vector2 a = Flat(loop[i]), b = Flat(loop[(i + 1) % loop.Count]);
                area += a.x * b.y - b.x * a.y;
            }
            List<int> ring = new List<int>(loop);
            if (area < 0f) ring.Reverse();

            int guard = ring.Count * ring.Count;
            int k = 0;
            while (ring.Count > 3 && guard-- > 0)
            {
                int n = ring.Count;
                int ia = ring[(k + n - 1) % n], ib = ring[k % n], ic = ring[(k + 1) % n];
                Vector2 a = Flat(ia), b = Flat(ib), c = Flat(ic);
                bool ear = Cross2(a, b, c) > 0f;
                for (int j = 0; ear && j < n; j++)
                {
                    int ip = ring[j];
                    if (ip == ia || ip == ib || ip == ic) continue;
                    Vector2 p = Flat(ip);
                    if (Cross2(a, b, p) >= 0f && Cross2(b, c, p) >= 0f && Cross2(c, a, p) >= 0f) ear = false;
                }
                if (ear)
                {
                    triangles.Add(new[] { ia, ib, ic });
                    ring.RemoveAt(k % n);
                }
                else
                {
                    k++;
                }
            }
            if (ring.Count == 3)
            {
                triangles.Add(new[] { ring[0], ring[1], ring[2] });
            }
        }

        /// <summary>
        /// Adds the face to a piece, facing outward, in its first sub-mesh, with texture coordinates from
        /// the mapper (or the 0..1 face coordinates without one).
        /// </summary>
        public void AddTo(MeshPart part, Vector3 outward, UvMapper mapper)
        {
            if (triangles.Count == 0) return;

            Vector2 min = Flat(0), max = Flat(0);
            for (int i = 1; i < points.Count; i++)
            {
                min = Vector2.Min(min, Flat(i));
                max = Vector2.Max(max, Flat(i));
            }
            Vector2 size = max - min;

            int first = part.vertices.Count;
            for (int i = 0; i < points.Count; i++)
            {
                part.vertices.Add(points[i]);
                if (part.normals != null) part.normals.Add(outward);
                if (part.uvs != null)
                {
                    Vector2 f = Flat(i) - min;
                    Vector2 facePoint = new Vector2(size.x > 0f ? f.x / size.x : 0f, size.y > 0f ? f.y / size.y : 0f);
                    part.uvs.Add(mapper != null ? mapper.Map(facePoint) : facePoint);
                }
            }

            // The triangles face along the plane normal; a piece whose outside is the other way gets them
            // turned over.
            bool along = Vector3.Dot(outward, Vector3.Cross(axisU, axisV)) > 0f;
            foreach (int[] t in triangles)
            {
                part.subMeshes[0].Add(first + t[0]);
                part.subMeshes[0].Add(first + (along ? t[1] : t[2]));
                part.subMeshes[0].Add(first + (along ? t[2] : t[1]));
            }
        }
    }
}
