/*
 * Lets the player drag an object and drop it on a target collider. Pointer down records the start
 * position and the camera distance, dragging follows the pointer at 80% of that distance, and
 * pointer up raycasts against the target alone. A hit disables the object's own collider and
 * invokes the end action, while a miss snaps it back. InitPourOutModel must run first, because it
 * stores the target and adds the collider.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace KitchenScene
{
    public class PuddingPourOutController : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
    {
        private Vector3 initialPosition;
        private Camera mainCamera;
        private bool isDragging = false;
        private float distanceToCamera;
        private Collider targetCollider;
        private Collider selfCollider;
        private Action endAction;
        private Vector3 dropPoint;
        private Transform ingredientParent;

        public void InitPourOutModel(Action OnDragEnd, Collider target, Vector3 dropPoint,
            Transform targetIngredientP)
        {
            endAction = OnDragEnd;
            targetCollider = target;
            this.dropPoint = dropPoint;
            ingredientParent = targetIngredientP;
            selfCollider = gameObject.AddComponent<MeshCollider>();
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (isDragging)
            {
                //把屏幕坐标信息转换为世界坐标信息，改变物体位置信息
                transform.position = mainCamera.ScreenToWorldPoint(new Vector3(eventData.position.x,
                    eventData.position.y, distanceToCamera * 0.8f));
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            // The guard ignores a second press while a drag is in progress, so the first start
            // position is kept.
            if (!isDragging)
            {
                isDragging = true;
                initialPosition = transform.position;
                // This is the straight-line distance, so an object 10 units away is dragged at a
                // depth of 8 units.
                distanceToCamera = (mainCamera.transform.position - transform.position).magnitude;
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (isDragging)
            {
                isDragging = false;

                Ray ray = mainCamera.ScreenPointToRay(new Vector3(eventData.position.x, eventData.position.y,
                    mainCamera.farClipPlane));

                // The ray is tested only against targetCollider, up to the far clip distance, so
                // other colliders in between cannot block the drop.
                if (targetCollider.Raycast(ray, out var hitInfo, mainCamera.farClipPlane))
                {
                    selfCollider.enabled = false;
                    endAction?.Invoke();
                }
                else
                {
                    transform.position = initialPosition;
                }
            }
        }
    }
}
