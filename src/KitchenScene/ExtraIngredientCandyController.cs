/*
 * Drives one candy piece in one of two ways. Either it falls under physics and sticks to a target,
 * or it is tweened between two points. The physics overload makes sure there is a non-kinematic
 * Rigidbody and a convex MeshCollider. It also schedules SelfDestroy after three seconds. Touching
 * the target cancels that timer. SelfDestroy starts a 0.5 s color tween from white to zero.
 */
using LDFW.Tweener;
using UnityEngine;

namespace KitchenScene
{
    public class ExtraIngredientCandyController : MonoBehaviour
    {
        Rigidbody rig;
        MeshCollider meshCollider;
        Transform targetTransform;

        public void StartFalling(Transform target)
        {
            this.targetTransform = target;

            this.rig = this.GetComponent<Rigidbody>();
            if (this.rig == null)
            {
                this.rig = this.gameObject.AddComponent<Rigidbody>();
            }
            this.rig.isKinematic = false;

            this.meshCollider = this.GetComponent<MeshCollider>();
            if (this.meshCollider == null)
            {
                this.meshCollider = this.gameObject.AddComponent<MeshCollider>();
            }
            // Unity only lets a MeshCollider collide under a non-kinematic Rigidbody when it is
            // convex.
            this.meshCollider.convex = true;

            this.Invoke("SelfDestroy", 3);
        }

        public void StartFalling(Vector3 startPosition, Vector3 endPosition)
        {
            this.gameObject.AddComponent<LDFWTweenPosition>().InitAutoDestroyComponent(startPosition, endPosition, 0.5f, 0, true, true);
        }

        public void OnCollisionEnter(Collision collision)
        {
            // Only a collision with the target given to StartFalling sticks; other contacts leave
            // the timer running.
            if (collision.transform == this.targetTransform)
            {
                this.CancelInvoke("SelfDestroy");
                // Kinematic and parented, the candy follows the target from then on.
                this.rig.isKinematic = true;
                this.transform.SetParent(this.targetTransform);
            }
        }

        void SelfDestroy()
        {
            this.gameObject.AddComponent<LDFWTweenColor>().InitAutoDestroyGO(Color.white, Vector4.zero, 0.5f, 0, true);
        }
    }
}
