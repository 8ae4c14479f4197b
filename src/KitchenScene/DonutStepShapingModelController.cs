/*
 * A draggable shaping model that the player drops onto a target collider. Init enables it and
 * stores the target, the completion callback and optional hint callbacks. Pointer down turns off
 * the camera's physics raycaster and records the distance and start position. Dragging keeps the
 * model under the pointer. Pointer up turns the raycaster back on, then either reports success
 * through the callback or snaps the model back. OpenModel, CloseModel and BackToInitialPosition
 * drive tweens afterwards.
 */
using System;
using BakingCommon;
using LDFW.Tweener;
using UnityEngine;
using UnityEngine.EventSystems;

namespace KitchenScene
{
    public class DonutStepShapingModelController : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
    {
        public int modelTypeIndex;

        private LDFWTweenRotation rotationTweener;

        private LDFWTweenPosition positionTweener;

        public Collider selfCollider;

        private Camera mainCamera;

        private float distanceToCamera;

        private bool isDragging;

        private Collider targetCollider;

        private Action<DonutStepShapingModelController> endAction;

        private Vector3 initialPosition;

        private Action onDownHint;

        private Action onUpHint;

        private void Awake()
        {
            selfCollider = GetComponent<Collider>();
            selfCollider.enabled = false;
            rotationTweener = GetComponent<LDFWTweenRotation>();
            positionTweener = GetComponent<LDFWTweenPosition>();
        }

        public void Init(Collider tCollider, Action<DonutStepShapingModelController> action, Action onDown = null, Action onUp = null)
        {
            mainCamera = BaseCameraController.currentCameraController.camera;
            targetCollider = tCollider;
            endAction = action;
            selfCollider.enabled = true;
            onDownHint = onDown;
            onUpHint = onUp;
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (isDragging)
            {
                // A depth of 0.8 times the press-time distance places the model along the pointer
                // ray, nearer the camera than where it started.
                transform.position = mainCamera.ScreenToWorldPoint(new Vector3(eventData.position.x, eventData.position.y, distanceToCamera * 0.8f));
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (!isDragging)
            {
                isDragging = true;
                // Physics raycasting stays off for the whole drag and is turned back on in
                // OnPointerUp.
                BaseCameraController.currentCameraController.SwitchPhysicsRaycaster(false);
                // The distance is measured once per press, so a model 5 units away is dragged at
                // depth 4.
                distanceToCamera = (mainCamera.transform.position - transform.position).magnitude;
                initialPosition = transform.position;
                if (onDownHint != null)
                {
                    onDownHint();
                }
                // Calling OnDrag here moves the model under the pointer on the press itself.
                OnDrag(eventData);
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (isDragging)
            {
                isDragging = false;
                BaseCameraController.currentCameraController.SwitchPhysicsRaycaster(true);
                // The ray is tested only against targetCollider, so other objects in its path do
                // not block a drop.
                Ray ray = mainCamera.ScreenPointToRay(new Vector3(eventData.position.x, eventData.position.y, mainCamera.farClipPlane));
                RaycastHit hitInfo;
                // The hint runs only on a hit and after the end callback.
                if (targetCollider.Raycast(ray, out hitInfo, mainCamera.farClipPlane))
                {
                    if (endAction != null)
                    {
                        endAction(this);
                    }
                    if (onUpHint != null)
                    {
                        onUpHint();
                    }
                }
                else
                {
                    // A miss snaps back instantly. BackToInitialPosition is the tweened return.
                    transform.position = initialPosition;
                }
            }
        }

        public void OpenModel()
        {
            selfCollider.enabled = false;
            // The collider is turned off so the model cannot be picked again. The model rises 0.15
            // over 0.5 s.
            positionTweener.Init(transform.localPosition, transform.localPosition + new Vector3(0f, 0.15f, 0f), 0.5f, 0f, true);
        }

        public void CloseModel()
        {
            rotationTweener.PlayReverse();
        }

        public void BackToInitialPosition()
        {
            // The target is the position recorded at the last pointer down, reached over 0.5 s by
            // a newly added tween component.
            gameObject.AddComponent<LDFWTweenPosition>().InitAutoDestroyComponent(transform.position, initialPosition, 0.5f, 0f, true, true);
        }
    }
}
