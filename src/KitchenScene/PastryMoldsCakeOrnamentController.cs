/*
 * Lets the player drag a cake ornament with the pointer. If the pointer is released over a target
 * collider, the ornament snaps under a target parent and plays a short drop animation before
 * calling back. Init must run first, because it stores the target transform values, the callback
 * and the camera that every pointer handler uses. Pointer down records the camera distance, drag
 * moves the object at 80% of that distance, and pointer up raycasts the release point against the
 * target collider.
 */
using System;
using LDFW.Tweener;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace KitchenScene
{
    public class PastryMoldsCakeOrnamentController : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
    {
        /// <summary>
        /// Called once the drop tween finishes. It may be null, in which case the drop ends
        /// silently.
        /// </summary>
        private Action endAction;

        private Vector3 initialPosition;

        private Camera mainCamera;

        /// <summary>
        /// Straight-line camera-to-object distance captured on pointer down and reused as the
        /// screen depth for every drag event.
        /// </summary>
        private float distanceToCamera;

        private bool isDragging;

        private Collider targetCollider;
        private Vector3 targetPosition;
        private Vector3 targetRotation;
        private Vector3 targetScale;
        private Transform targetParent;

        public void Init(Action action, Collider targetC, Vector3 targetP, Vector3 targetR, Vector3 targetS, Transform parent)
        {
            this.endAction = action;
            this.targetCollider = targetC;
            this.targetPosition = targetP;
            this.targetRotation = targetR;
            this.targetScale = targetS;
            this.targetParent = parent;
            mainCamera = BaseCameraController.currentCameraController.camera;
        }

        public void OnPointerDown ( PointerEventData eventData )
        {
            if ( !isDragging )
            {
                isDragging = true;
                initialPosition = this.transform.position;
                distanceToCamera = (mainCamera.transform.position - initialPosition).magnitude;
            }
        }

        public void OnPointerUp ( PointerEventData eventData )
        {
            if ( isDragging )
            {
                isDragging = false;
                // ScreenPointToRay uses only the x and y of the release point, so the far clip
                // value in z does not change the ray.
                Ray ray = mainCamera.ScreenPointToRay(new Vector3(eventData.position.x, eventData.position.y, mainCamera.farClipPlane));

                // Only the target collider is tested, so other colliders in front of it do not
                // block the drop. On a miss the ornament simply stays where it was released.
                if ( targetCollider.Raycast(ray, out _, mainCamera.farClipPlane) )
                {
                    OnDroppedToCollider();
                }
            }
        }

        public void OnDrag ( PointerEventData eventData )
        {
            if ( isDragging )
            {
                // Depth is 80% of the press distance, which pulls the ornament toward the camera
                // while held. For example, a distance of 5 gives a depth of 4.
                this.transform.position = mainCamera.ScreenToWorldPoint(new Vector3(eventData.position.x, eventData.position.y, distanceToCamera * 0.8f));
            }
        }

        public void OnDroppedToCollider()
        {
            // The final parent, rotation and scale are applied before the tween, so the tween
            // animates only the local position. It runs from 0.3 above the target down to the
            // target over 0.5, then invokes endAction.
            this.transform.SetParent(targetParent);
            this.transform.localPosition = targetPosition;
            this.transform.localEulerAngles = targetRotation;
            this.transform.localScale = targetScale;


            this.transform.gameObject.AddComponent<LDFWTweenPosition>()
                .InitWithEndEvent(targetPosition + new Vector3(0, 0.3f, 0), targetPosition, 0.5f, 0,
                    delegate { if (endAction != null) endAction(); }, true);
        }
    }
}
