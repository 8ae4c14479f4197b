// Stand-in for Unity's Plane (UnityEngine): points p with Dot(normal, p) + distance == 0.
namespace UnityEngine
{
    public struct Plane
    {
        Vector3 _normal;
        float _distance;

        public Plane(Vector3 inNormal, Vector3 inPoint)
        {
            _normal = inNormal.normalized;
            _distance = -Vector3.Dot(_normal, inPoint);
        }

        public Vector3 normal { get { return _normal; } set { _normal = value; } }
        public float distance { get { return _distance; } set { _distance = value; } }

        public float GetDistanceToPoint(Vector3 p) { return Vector3.Dot(_normal, p) + _distance; }

        // Distance along the ray to the plane; false when parallel or behind (then enter is the negative distance, or 0).
        public bool Raycast(Ray ray, out float enter)
        {
            float vd = Vector3.Dot(ray.direction, _normal);
            float dist = -GetDistanceToPoint(ray.origin);
            if (Mathf.Approximately(vd, 0f))
            {
                enter = 0f;
                return false;
            }
            enter = dist / vd;
            return enter > 0f;
        }

        public override string ToString() { return "(normal:" + _normal + ", distance:" + _distance.ToString("F1", System.Globalization.CultureInfo.InvariantCulture) + ")"; }
    }
}
