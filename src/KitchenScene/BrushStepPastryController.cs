/*
 * Lets the player drag this pastry piece onto a target cake and drop it there. Init must run
 * before any pointer event. It stores the target collider, this object's own collider, the current
 * camera and the end callback. A press records the start position and the distance to the camera.
 * Each drag moves the piece along the pointer's screen ray. On release, the piece goes to the end
 * callback if the release point lies over the target collider; otherwise it goes back to where the
 * drag began.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

namespace KitchenScene
{
    /// <summary>
    /// 施加奶油步骤最后一步制作半成品蛋糕的过程
    /// </summary>
    public class BrushStepPastryController : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
    {
        Collider selfCollider;
        Collider targetCollider;
        Camera mainCamera;
        float distanceToCamera;
        bool isDragging;
        Vector3 initialPosition;
        Action<BrushStepPastryController> endAction;

        /// <summary>
        /// 各个组件的初始化
        /// </summary>
        /// <param name="target">刷奶油的目标蛋糕</param>
        /// <param name="end">结束的回调</param>
        public void Init(Collider target, Action<BrushStepPastryController> end)
        {
            targetCollider = target;
            selfCollider = GetComponent<Collider>();
            mainCamera = BaseCameraController.currentCameraController.camera;
            isDragging = false;
            endAction = end;
        }

        /// <summary>
        /// 拖拽过程
        /// </summary>
        public void OnDrag(PointerEventData eventData)
        {
            if (isDragging)
            {
                // Keeps the piece at 80% of the distance measured on press, so it rides closer to
                // the camera than where it started. For example, a piece picked up 10 units away
                // is drawn at depth 8.
                transform.position = mainCamera.ScreenToWorldPoint(new Vector3(eventData.position.x, eventData.position.y, distanceToCamera * 0.8f));
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            // A missing own collider, as happens before Init runs, blocks the drag. The immediate
            // OnDrag call snaps the piece to the pointer on the press itself.
            if (!isDragging && selfCollider != null)
            {
                isDragging = true;
                distanceToCamera = (mainCamera.transform.position - transform.position).magnitude;
                initialPosition = transform.position;
                OnDrag(eventData);
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (isDragging)
            {
                isDragging = false;
                Ray _Ray = mainCamera.ScreenPointToRay(new Vector3(eventData.position.x, eventData.position.y, mainCamera.farClipPlane));
                RaycastHit _RaycastHit;
                // Only the target collider is tested, so other objects between the camera and the
                // cake do not block the drop.
                if (targetCollider.Raycast(_Ray, out _RaycastHit, mainCamera.farClipPlane))
                {
                    if (endAction != null)
                    {
                        endAction(this);
                    }
                }
                else
                {
                    transform.position = initialPosition;
                }
            }
        }

        /// <summary>
        /// 施加完成后将刚体设为运动学状态
        /// </summary>
        void DestroyRig()
        {
            GetComponent<Rigidbody>().isKinematic = true;
        }

    }
}
