/*
 * Lets the player drag the children of this transform onto a target collider, one at a time. Reset
 * stores the target, the drop point and the callbacks, then starts InitFoodEvent, which on the
 * next frame hooks pointer handlers to every child and counts them. Pointer down starts a drag at
 * a fixed depth, and pointer up raycasts the target: a hit places the piece at the drop point and
 * lowers the count, and a miss puts it back. The single isDragging flag allows only one drag at a
 * time, and onStepDone runs once the count reaches zero.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

namespace KitchenScene
{
    public class DishIngredientControllerV3 : MonoBehaviour
    {
        public Transform droppingPosition;
        public bool isDragging = false;
        public bool isDraggingSuccessful = false;
        public Collider targetCollider;
        public Transform targetIngredientParent;

        /// <summary>
        /// Half-width of the random x and z spread around the drop point, used only when random
        /// dropping is on.
        /// </summary>
        public float range = 0.03f;
        private float distanceToMainCamera;
        private bool isRandDroppingPosition;
        private Vector3 originalPosition;
        private Action onStepDone;
        private Action onStartedOne;

        /// <summary>
        /// Pieces still to place: set to the child count at init and lowered on each successful
        /// drop, never on a miss.
        /// </summary>
        private int foodCurrentNum;
        private bool isStarted = false; //判断打蛋器按钮是否已开启，只启动一次

        private Vector3[] foodPosition;

        private Camera mainCamera;

        public void OnDragFood(PointerEventData eventData, GameObject obj)
        {
            if (isDragging)
            {
                obj.transform.position = mainCamera.ScreenToWorldPoint(new Vector3(eventData.position.x, eventData.position.y, distanceToMainCamera));
            }
        }

        public void OnPointerFoodDown(PointerEventData eventData, GameObject obj)
        {
            if (isDragging == false)
            {
                isDragging = true;

                mainCamera = KitchenSceneMainCameraController.Instance.camera;

                originalPosition = obj.transform.position;

                // Dragging happens at 70% of the camera-to-piece distance, which pulls the piece
                // toward the camera: a piece 10 units away is dragged at 7.
                this.distanceToMainCamera = (originalPosition - mainCamera.transform.position).magnitude * 0.7f;

                Rigidbody body = obj.GetComponent<Rigidbody>();
                if (body != null)
                {
                    // Kinematic while held, so physics does not pull the piece away from the
                    // pointer.
                    body.isKinematic = true;
                }

                // Moves the piece to the pointer at once instead of waiting for the first drag
                // event.
                OnDragFood(eventData, obj);
            }
        }

        public void OnPointerFoodUp(PointerEventData eventData, GameObject obj)
        {
            if (isDragging)
            {
                Ray ray = mainCamera.ScreenPointToRay(new Vector3(eventData.position.x, eventData.position.y, mainCamera.farClipPlane));

                RaycastHit hitInfo;

                // Collider.Raycast tests only the target collider, so other objects in the way do
                // not block a drop.
                if (targetCollider.Raycast(ray, out hitInfo, mainCamera.farClipPlane))
                {
                    isDragging = false;
                    isDraggingSuccessful = true;

                    foodCurrentNum--;
                    obj.transform.position = droppingPosition.position + GetRandomPos();

                    if (obj.GetComponent<Rigidbody>() != null)
                    {
                        // Physics is turned back on, so the piece falls from the drop point.
                        obj.GetComponent<Rigidbody>().isKinematic = false;
                        // Removing the listener stops the dropped piece from being picked up and
                        // counted again.
                        Destroy(obj.GetComponent<EventTriggerListenerObj>());
                        // onStartedOne is scheduled only for the first landed piece that has a
                        // Rigidbody, and only when a callback was given.
                        if (isStarted == false && onStartedOne != null)
                        {
                            isStarted = true;
                            StartCoroutine(DelayPlayPutFoodEffect());
                        }
                    }
                    else
                    {
                        // Pieces without a Rigidbody are parked far off and unparented instead of
                        // being dropped.
                        obj.transform.position = new Vector3(100, 100, 100);
                        obj.transform.parent = null;
                    }
                }
                else
                {
                    eventData.pointerPress.transform.position = originalPosition; //放回原处
                }

                isDragging = false;

                // Checked on every release, so the step completes on the release that lands the
                // last piece.
                if (foodCurrentNum <= 0)
                {
                    if (onStepDone != null) onStepDone();
                }
            }
        }

        private IEnumerator DelayPlayPutFoodEffect()
        {
            yield return new WaitForSeconds(0.5f);
            if (onStartedOne != null) onStartedOne();
        }

        public Vector3[] GetFoodStartPos()
        {
            // Positions are local and captured at init; null means there were no children.
            if (foodPosition.Length > 0)
            {
                return foodPosition;
            }
            return null;
        }

        #region 食材生成及处理

        /// <summary>
        /// 可取食材事件处理初始化
        /// </summary>
        private IEnumerator InitFoodEvent()
        {
            // Waits one frame before reading the children, so foodPosition and the handlers exist
            // only from the frame after Reset.
            yield return null;
            Transform[] FoodChildrenList = new Transform[transform.childCount];
            foodPosition = new Vector3[transform.childCount];

            for (int i = 0; i < transform.childCount; i++)
            {
                FoodChildrenList[i] = transform.GetChild(i);
                foodPosition[i] = FoodChildrenList[i].localPosition; //防止改变父节点时数组发生改变

                EventTriggerListenerObj obj = EventTriggerListenerObj.Get(FoodChildrenList[i].gameObject);
                obj.onDrag = OnDragFood;
                obj.onDown = OnPointerFoodDown;
                obj.onUp = OnPointerFoodUp;
            }

            foodCurrentNum = FoodChildrenList.Length;
        }

        #endregion 食材生成及处理

        #region 随机生成掉落食材所能够范围

        private Vector3 GetRandomPos()
        {
            if (isRandDroppingPosition == false) { return Vector3.zero; }

            // With range 0.03, x and z each fall between -0.03 and 0.03, and y stays 0, so the
            // drop height is unchanged.
            var x = UnityEngine.Random.Range(-range, range);
            var z = UnityEngine.Random.Range(-range, range);

            return new Vector3(x, 0, z);
        }

        #endregion 随机生成掉落食材所能够范围

        /// <summary>
        /// 重置脚本事件
        /// </summary>
        public void Reset(Collider target, Transform targetIngredientP, Transform dropPoint, bool isRandDropping, Action onStepDone, Action onStartedOne = null)
        {
            this.targetCollider = target;
            this.targetIngredientParent = targetIngredientP;
            this.droppingPosition = dropPoint;
            this.isRandDroppingPosition = isRandDropping;
            this.onStepDone = onStepDone;
            this.onStartedOne = onStartedOne;

            this.isDragging = false;
            this.isDraggingSuccessful = false;

            // Each call starts a new InitFoodEvent, which recounts the children present at that
            // time.
            StartCoroutine(InitFoodEvent());
        }
    }
}
