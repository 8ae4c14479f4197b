/*
 * Lets the player drag food out of a dish and drop it onto a target collider. Reset stores the
 * target, the drop point and the callbacks, then starts a coroutine that attaches pointer handlers
 * to each food and counts them. Pointer down freezes the food's physics and records where it
 * started. Drag keeps the food under the pointer at a fixed depth. Pointer up raycasts against the
 * target: on a hit the food is released onto it, on a miss it goes back, and onStepDone fires once
 * the count reaches zero.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace KitchenScene
{
    public class FryDishController : MonoBehaviour
    {
        public Transform droppingPosition;

        /// <summary>
        /// isDragging gates all three handlers, so one press starts exactly one drag;
        /// isDraggingSuccessful is set on a hit and cleared only by Reset.
        /// </summary>
        public bool isDragging;
        public bool isDraggingSuccessful;

        public Collider targetCollider;
        public Transform targetParent;

        /// <summary>
        /// Depth handed to ScreenToWorldPoint while dragging; it is fixed once at pointer down.
        /// </summary>
        private float distanceToMainCamera;
        private bool isRandDroppingPosition;
        /// <summary>
        /// Half-width of the random XZ drop offset in world units; with 0.03, each axis falls in
        /// [-0.03, 0.03].
        /// </summary>
        public float range = 0.03f;
        private Vector3 originalPosition;

        /// <summary>
        /// onStepDone fires when the counted foods are used up; onStartedOne, when set, fires 0.5 s
        /// after a food with a Rigidbody lands.
        /// </summary>
        private Action onStepDone;
        private Action onStartedOne;

        private int foodCurrentNum;
        private bool isStarted;

        /// <summary>
        /// Local positions of foodPositionPoint, captured in Awake; InitFoodEvent puts re-added
        /// foods into these slots by index. With no points the array stays null.
        /// </summary>
        private Vector3[] foodPosition;
        public Transform[] foodPositionPoint;
        
        private void Awake()
        {
            if (foodPositionPoint.Length > 0)
            {
                foodPosition = new Vector3[foodPositionPoint.Length];
                for (int i = 0; i < foodPositionPoint.Length; i++)
                {
                    foodPosition[i] = foodPositionPoint[i].localPosition;
                }
            }
        }

        #region 拖拽投放食物

        public void OnDragFood(PointerEventData eventData, GameObject obj)
        {
            if (isDragging)
            {
                // The pointer's screen position becomes a world point at the press-time depth in
                // front of the camera, so the food follows the pointer on that plane.
                obj.transform.position = KitchenSceneMainCameraController.Instance.camera
                    .ScreenToWorldPoint(new Vector3(eventData.position.x, eventData.position.y,
                        distanceToMainCamera));
            }
        }

        public void OnPointerFoodDown(PointerEventData eventData, GameObject obj)
        {
            if (!isDragging)
            {
                isDragging = true;
                originalPosition = obj.transform.position;

                // The depth is 70% of the food's distance from the camera; e.g. a food 10 units
                // away is dragged at depth 7.
                distanceToMainCamera = (originalPosition - KitchenSceneMainCameraController.Instance.camera.transform
                    .position).magnitude * 0.7f;
                // Kinematic, so gravity and collisions don't fight the direct position writes
                // during the drag.
                obj.GetComponent<Rigidbody>().isKinematic = true;
                OnDragFood(eventData, obj);
            }
        }

        public void OnPointerFoodUp(PointerEventData eventData, GameObject obj)
        {
            if (isDragging)
            {
                Ray touchRay = KitchenSceneMainCameraController.Instance.camera.ScreenPointToRay(new Vector3(
                    eventData.position.x, eventData.position.y,
                    KitchenSceneMainCameraController.Instance.camera.farClipPlane));

                RaycastHit hitInfo;


                // Only the target collider is tested, so other geometry between the camera and the
                // target doesn't block a drop.
                if (targetCollider.Raycast(touchRay, out hitInfo,
                    KitchenSceneMainCameraController.Instance.camera.farClipPlane))
                {
                    isDragging = false;
                    isDraggingSuccessful = true;
                    // Counted down on every hit, whether or not the item has a Rigidbody.
                    foodCurrentNum--;
                    //已接触到物体,投放成功
                    // 随机放一点,防止碰撞
                    obj.transform.position = droppingPosition.position + GetRandomPos();

                    // With a Rigidbody, the food is parented to the target and its physics is
                    // switched back on so it settles there. Without one, it is sent to
                    // (100,100,100) and unparented.
                    if (obj.GetComponent<Rigidbody>() != null)
                    {
                        obj.transform.SetParent(targetParent);
                        obj.GetComponent<Rigidbody>().isKinematic = false;
                        SoundManager.Instance.PlaySound("05012", 0f, true, false, false);

                        // Removing the listener means a dropped food can't be picked up again.
                        Destroy(obj.GetComponent<EventTriggerListenerObj>());
                        if (onStartedOne != null)
                        {
                            isStarted = true;
                            StartCoroutine(DelayPlayPutFoodEffect());
                        }
                    }
                    else
                    {
                        obj.transform.position = new Vector3(100, 100, 100);
                        obj.transform.parent = null;
                    }
                }
                else
                {
                    // 投放未成功
                    eventData.pointerPress.transform.position = originalPosition;
                }

                isDragging = false;
                // Checked on every release; e.g. with three foods, the third hit takes the count
                // from 1 to 0 and fires the callback.
                if (foodCurrentNum <= 0 && onStepDone != null)
                {
                    onStepDone();
                }
            }
        }

        IEnumerator DelayPlayPutFoodEffect()
        {
            // Runs onStartedOne half a second after the drop; the null check repeats because Reset
            // can replace the callback during the wait.
            yield return new WaitForSeconds(0.5f);
            if (onStartedOne != null)
            {
                onStartedOne();
            }
        }

        #endregion

        /// <summary>
        /// Returns world positions of the point transforms. A single item takes the last point;
        /// otherwise the first min(number, point count) points are used in order. E.g. number 5
        /// with 3 points fills indices 0–2 and leaves 3–4 at Vector3.zero. Zero or a negative
        /// number gives null.
        /// </summary>
        public Vector3[] GetFoodBackPosition(int number)
        {
            if (number <= 0)
            {
                return null;
            }

            Vector3[] foods = new Vector3[number];
            if (number == 1)
            {
                foods[0] = foodPositionPoint[foodPositionPoint.Length - 1].position;
            }
            else
            {
                int minNumber = number < foodPositionPoint.Length ? number : foodPositionPoint.Length;
                for (int i = 0; i < minNumber; i++)
                {
                    foods[i] = foodPositionPoint[i].position;
                }
            }

            return foods;
        }

        /// <summary>
        /// Binds the drag handlers to each food and sets foodCurrentNum to the food count, which is
        /// the number onStepDone counts down from.
        /// </summary>
        private IEnumerator InitFoodEvent(List<Transform> foodList)
        {
            // 让Awake先走
            yield return null;

            Transform[] foods;
            if (foodList != null)
            {
                // 重开食物
                foods = foodList.ToArray();
                for (int i = 0; i < foods.Length; i++)
                {
                    // A food without a Rigidbody gets a convex MeshCollider (Unity requires convex
                    // mesh colliders on non-kinematic Rigidbodies) and a kinematic Rigidbody, so
                    // that a later drop can turn on physics.
                    if (foods[i].GetComponent<Rigidbody>() == null)
                    {
                        foods[i].gameObject.AddComponent<MeshCollider>().convex = true;
                        foods[i].gameObject.AddComponent<Rigidbody>().isKinematic = true;
                    }
                    else
                    {
                        foods[i].GetComponent<Rigidbody>().isKinematic = true;
                    }

                    // Each re-added food is shrunk to 0.4 scale and parented under the dish. It is
                    // then placed in the slot with the same index, with its rotation cleared. The
                    // list must not be longer than foodPositionPoint.
                    foods[i].localScale = Vector3.one * 0.4f;
                    foods[i].SetParent(transform);
                    foods[i].localPosition = foodPosition[i];
                    foods[i].localEulerAngles = Vector3.zero;
                }
            }
            else
            {
                // 初始化
                foods = new Transform[transform.childCount];
                for (int i = 0; i < transform.childCount; i++)
                {
                    foods[i] = transform.GetChild(i);
                }
            }

            for (int i = 0; i < foods.Length; i++)
            {
                var trigger = EventTriggerListenerObj.Get(foods[i].gameObject);
                // Plain assignment replaces any earlier handlers instead of adding to them.
                trigger.onDrag = OnDragFood;
                trigger.onDown = OnPointerFoodDown;
                trigger.onUp = OnPointerFoodUp;
            }

            foodCurrentNum = foods.Length;
        }
        
        private Vector3 GetRandomPos()
        {
            if (!isRandDroppingPosition)
            {
                return Vector3.zero;
            }
            else
            {
                // x and z are drawn independently, and y stays 0, so the drop height is unchanged.
                float x = UnityEngine.Random.Range(-1 * range, range);
                float z = UnityEngine.Random.Range(-1 * range, range);
                return new Vector3(x, 0, z);
            }
        }

        /// <summary>
        /// Must be called to arm the dish. Foods get their handlers only on the next frame, when
        /// InitFoodEvent resumes.
        /// </summary>
        public void Reset(Collider target, Transform targetParent, Transform dropPoint, bool isRandDrop,
            Action onStepDone, Action onStartedOne = null, List<Transform> foodParent = null)
        {
            this.targetCollider = target;
            this.targetParent = targetParent;
            this.droppingPosition = dropPoint;
            this.isRandDroppingPosition = isRandDrop;
            this.onStepDone = onStepDone;
            this.onStartedOne = onStartedOne;

            isDragging = false;
            isDraggingSuccessful = false;
            StartCoroutine(InitFoodEvent(foodParent));
        }
    }
}
