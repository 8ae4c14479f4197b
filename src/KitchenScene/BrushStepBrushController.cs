/*
 * Drags a brush object under the pointer and plays its stroke animation. Pointer down starts the
 * drag, turns off the object's collider and plays a sound; OnDrag keeps the brush at 80% of its
 * grab distance from the camera. Pointer up restores pose, collider and animation. While dragging,
 * Update samples horizontal pointer motion and every 0.1 seconds sends the Animator trigger
 * "left", "right" or "stop".
 */
using UnityEngine;
using UnityEngine.EventSystems;

//新版刷子 20200414
namespace KitchenScene
{
    public class BrushStepBrushController : BrushToolController
    {
        public Animator animationController;
        /// <summary>
        /// Seconds between animation decisions.
        /// </summary>
        private float draggingIntervalLength = 0.1f;
        private float draggingIntervalCountDown;
        private bool hasDraggedLeft;
        private bool hasDraggedRight;
        private bool isPlayingLeft;
        private bool isPlayingRight;
        private bool isPlayingLoop;
        /// <summary>
        /// Pointer position from the previous frame, used to get per-frame motion.
        /// </summary>
        private Vector3 lastMousePosition = Vector2.zero;
        private Collider selfCollider;

        private void Update()
        {
            if (isDragging)
            {
                draggingIntervalCountDown -= Time.deltaTime;
                Vector2 deltaVector = Input.mousePosition - lastMousePosition;
                lastMousePosition = Input.mousePosition;
                // Motion under 0.5% of screen width per frame is ignored, for example under 9.6
                // pixels on a 1920-wide screen.
                if (Mathf.Abs(deltaVector.x) > Screen.width * 0.005f)
                {
                    if (deltaVector.x < 0)
                    {
                        hasDraggedLeft = true;
                    }
                    else if (deltaVector.x > 0)
                    {
                        hasDraggedRight = true;
                    }
                }
                // Left is checked before right, and a direction fires only while its playing flag
                // is clear. An interval that fires neither clears every flag and sends "stop", so
                // a later interval can fire again.
                if (draggingIntervalCountDown < 0)
                {
                    draggingIntervalCountDown = draggingIntervalLength;
                    if (hasDraggedLeft && !isPlayingLeft)
                    {
                        isPlayingLeft = true;
                        animationController.SetTrigger("left");
                    }
                    else if (hasDraggedRight && !isPlayingRight)
                    {
                        isPlayingRight = true;
                        animationController.SetTrigger("right");
                    }
                    else
                    {
                        isPlayingLeft = isPlayingRight = isPlayingLoop = hasDraggedLeft = hasDraggedRight = false;
                        animationController.SetTrigger("stop");
                    }
                }
            }
        }


        public override void OnPointerDown(PointerEventData eventData)
        {
            if (canDrag && !isDragging)
            {
                // With the collider off, physics raycasts from the pointer cannot hit the brush
                // while it sits under the pointer.
                selfCollider = GetComponent<Collider>();
                if (selfCollider != null)
                {
                    selfCollider.enabled = false;
                }
                isDragging = true;
                lastMousePosition = Input.mousePosition;
                // Straight-line distance from camera to brush at grab time, reused as depth by
                // OnDrag.
                distanceToCamera = (BaseCameraController.currentCameraController.transform.position - transform.position).magnitude;
                // Moves the brush to the pointer at once instead of waiting for the first drag
                // event.
                OnDrag(eventData);
                BakingCommon.Singleton<SoundManager>.Instance.PlaySound("08011", 0f, true, false, false);
            }
        }

        public override void OnPointerUp(PointerEventData eventData)
        {
            if (isDragging)
            {
                if (selfCollider != null)
                {
                    selfCollider.enabled = true;
                }
                isDragging = false; //作OnClick方法的时候不要改成OnPointerUp
                // Returns the brush to the pose it had before the drag.
                transform.localPosition = localInitialPosition;
                transform.eulerAngles = initialRotation;
                BakingCommon.Singleton<SoundManager>.Instance.PlaySound("08012", 0f, true, false, false);
                // Clears the direction state so the next drag starts without leftover triggers.
                isPlayingLeft = isPlayingRight = isPlayingLoop = hasDraggedLeft = hasDraggedRight = false;
                animationController.SetTrigger("stop");
            }
        }

        public override void OnDrag(PointerEventData eventData)
        {
            if (isDragging)
            {
                // ScreenToWorldPoint takes z as the distance from the camera, so the 0.8 factor
                // places the brush nearer the camera than where it was grabbed.
                transform.position = mainCamera.ScreenToWorldPoint(
                    new Vector3(eventData.position.x, eventData.position.y, distanceToCamera * 0.8f));
            }
        }
    }
}
