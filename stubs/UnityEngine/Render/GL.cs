// Stand-in for Unity's GL (UnityEngine): immediate-mode drawing calls accepted and dropped, since nothing is drawn.
namespace UnityEngine
{
    public static class GL
    {
        public static void PushMatrix() { }
        public static void PopMatrix() { }
        public static void MultMatrix(Matrix4x4 m) { }
        public static void Begin(int mode) { }
        public static void End() { }
        public static void Color(Color c) { }
        public static void Vertex3(float x, float y, float z) { }
    }
}
