// Stand-in for Unity's Rigidbody and Collision (UnityEngine): kept values only; nothing is simulated.
namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public bool isKinematic;
        public Vector3 velocity;

        // Recorded as the velocity one 0.02 s physics step of this force would give a unit mass.
        public void AddForce(Vector3 force) { velocity += force * 0.02f; }
    }

    // Passed to OnCollisionEnter handlers; with no simulation none is ever raised.
    public class Collision
    {
        public Collider collider;
        public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
        public Transform transform { get { Rigidbody r = rigidbody; return r != null ? r.transform : collider != null ? collider.transform : null; } }
    }
}
