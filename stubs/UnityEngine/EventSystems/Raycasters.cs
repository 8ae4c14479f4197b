// Stand-in for Unity's UIBehaviour, BaseRaycaster and PhysicsRaycaster (UnityEngine.EventSystems).
using System;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        public virtual bool IsActive() { return enabled && gameObject.activeInHierarchy; }
    }

    public abstract class BaseRaycaster : UIBehaviour
    {
        public abstract Camera eventCamera { get; }

        // The nearest hit of this raycaster at a screen position, if any.
        internal abstract bool Raycast(Vector2 screenPosition, out RaycastResult result);
    }

    // Casts from the Camera on its object against the colliders whose layer is in eventMask.
    public class PhysicsRaycaster : BaseRaycaster
    {
        public LayerMask eventMask = Physics.AllLayers;

        public override Camera eventCamera { get { return GetComponent<Camera>(); } }

        /// <summary>
        /// Unity's public Raycast instead takes PointerEventData and appends every hit to a list.
        /// </summary>
        internal override bool Raycast(Vector2 screenPosition, out RaycastResult result)
        {
            result = default(RaycastResult);
            Camera cam = eventCamera;
            if (cam == null) return false;
            Ray ray = cam.ScreenPointToRay(screenPosition);
            float reach = (cam.farClipPlane - cam.nearClipPlane) / Math.Max(Vector3.Dot(ray.direction, cam.transform.forward), 1e-6f);
            RaycastHit hit;
            // Unity ANDs eventMask with the camera's culling mask; here eventMask alone filters
            // hits.
            if (!Physics.Raycast(ray, out hit, reach, eventMask)) return false;
            result.gameObject = hit.collider.gameObject;
            result.module = this;
            result.distance = hit.distance;
            result.worldPosition = hit.point;
            result.worldNormal = hit.normal;
            result.screenPosition = screenPosition;
            return true;
        }
    }
}
