// Stand-in for Unity's Renderer, MeshRenderer, SkinnedMeshRenderer and SpriteRenderer (UnityEngine): materials (with per-renderer instances), enabled state, bounds, blend-shape weights and colour kept; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] slots = new Material[0];
        [System.NonSerialized] HashSet<Material> instances = new HashSet<Material>();

        public bool enabled = true;

        // Gives slot i this renderer's own copy of its material, made on the first read.
        Material Instance(int i)
        {
            Material m = slots[i];
            if (m == null || instances.Contains(m))
            {
                return m;
            }
            Material copy = new Material(m);
            copy.name = m.name + " (Instance)";
            instances.Add(copy);
            slots[i] = copy;
            return copy;
        }

        public Material sharedMaterial
        {
            get { return slots.Length > 0 ? slots[0] : null; }
            set { SetSlot0(value); }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])slots.Clone(); }
            set { slots = (Material[])value.Clone(); }
        }

        // A renderer with no material is given a blank one (missing art), then its own copy as usual.
        public Material material
        {
            get
            {
                if (slots.Length == 0 || slots[0] == null)
                {
                    SetSlot0(new Material());
                }
                return Instance(0);
            }
            set { SetSlot0(value); }
        }

        public Material[] materials
        {
            get
            {
                for (int i = 0; i < slots.Length; i++)
                {
                    Instance(i);
                }
                return (Material[])slots.Clone();
            }
            set { slots = (Material[])value.Clone(); }
        }

        void SetSlot0(Material m)
        {
            if (slots.Length == 0)
            {
                slots = new Material[1];
            }
            slots[0] = m;
        }

        protected virtual Mesh BoundsMesh { get { return null; } }

        // World-space box around the mesh's local bounds as placed by the transform.
        public Bounds bounds
        {
            get
            {
                Mesh mesh = BoundsMesh;
                if (mesh == null)
                {
                    return new Bounds(transform.position, Vector3.zero);
                }
                Bounds local = mesh.bounds;
                Vector3 c = local.center, e = local.extents;
                Bounds world = new Bounds(transform.TransformPoint(c), Vector3.zero);
                for (int i = 0; i < 8; i++)
                {
                    Vector3 corner = c + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z);
                    world.Encapsulate(transform.TransformPoint(corner));
                }
                return world;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
        protected override Mesh BoundsMesh
        {
            get
            {
                MeshFilter filter = GetComponent<MeshFilter>();
                return filter != null ? filter.sharedMesh : null;
            }
        }
    }

    public class SkinnedMeshRenderer : Renderer
    {
        Dictionary<int, float> blendShapeWeights = new Dictionary<int, float>();

        public Mesh sharedMesh;

        protected override Mesh BoundsMesh { get { return sharedMesh; } }

        public void SetBlendShapeWeight(int index, float value) { blendShapeWeights[index] = value; }
        public float GetBlendShapeWeight(int index) { float v; return blendShapeWeights.TryGetValue(index, out v) ? v : 0f; }
    }

    /// <summary>
    /// Its bounds here are an empty box at the transform's position, since no sprite is kept and
    /// the base BoundsMesh gives null, whereas Unity sizes them by the sprite.
    /// </summary>
    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
    }
}
