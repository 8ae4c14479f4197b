/*
 * Drives the brush tool that the player lifts from a cream bowl and drags over the scene. Init
 * records the bowl controller and the tool's local pose, and enables dragging. A press detaches
 * the tool, shrinks it, calls SlideBrushBowl(false) on the bowl and tweens the tool to a fixed
 * rotation. Drags keep the tool under the pointer with an offset. Release parents it back to the
 * bowl's knifeJoint at the recorded local position and calls SlideBrushBowl(true).
 */
using BakingCommon;
using LDFW.Tweener;
using UnityEngine;
using UnityEngine.EventSystems;

namespace KitchenScene
{
    public class BrushToolController : Singleton<BrushToolController>, IPointerDownHandler, IPointerUpHandler, IDragHandler
    {
        /// <summary>
        /// 奶油盘的Controller
        /// </summary>
        public BrushBowlController bowlController;
        /// <summary>
        /// 是否可以被拖拽
        /// </summary>
        public bool canDrag;
        /// <summary>
        /// 是否正在被拖拽
        /// </summary>
        public bool isDragging;
        protected float distanceToCamera;
        protected Vector3 localInitialPosition;
        protected Vector3 initialRotation;
        /// <summary>
        /// 勺子的旋转Tweener
        /// </summary>
        protected LDFW.Tweener.LDFWTweenWorldRotation rotationTweener;
        protected Camera mainCamera;
        /// <summary>
        /// 当拖动时离拖动点的水平偏移
        /// </summary>
        public Vector3 draggingOffset = new Vector3(-0.15f, -0.15f, 0);

        protected void Awake()
        {
            base.Awake();
            rotationTweener = gameObject.GetComponent<LDFWTweenWorldRotation>();
            // The camera reference is cached once here, so OnDrag keeps using this camera even if
            // the current camera controller changes later.
            mainCamera = BaseCameraController.currentCameraController.camera;
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="bowlScript">碗的Controller</param>
        public virtual void Init(BrushBowlController bowlScript)
        {
            bowlController = bowlScript;
            canDrag = true;
            isDragging = false;
            localInitialPosition = transform.localPosition;
            initialRotation = transform.localEulerAngles;
            // Init puts the offset back to its default, replacing any value set in the inspector.
            draggingOffset = new Vector3(-0.15f, -0.15f, 0);
        }
        /// <summary>
        /// 当要拖动勺子的时候
        /// </summary>
        /// <param name="eventData">事件信息</param>
        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (canDrag && !isDragging)
            {
                // canDrag is cleared here and nothing shown sets it again, so each Init allows a
                // single pick-up.
                canDrag = false;
                transform.localScale = Vector3.one * 0.8f;
                isDragging = true;
                transform.parent = null;
                bowlController.SlideBrushBowl(false);
                distanceToCamera = (BaseCameraController.currentCameraController.transform.position - transform.position).magnitude;
                rotationTweener.Init(transform.eulerAngles, new Vector3(218, 173, 323), 0.5f, 0, true);
            }
        }
        /// <summary>
        /// 当拖动结束时
        /// </summary>
        public virtual void OnPointerUp(PointerEventData eventData)
        {
            if (isDragging)
            {
                isDragging = false;
                // Expects the bowl controller to be a BrushCreamBowlController.
                // localInitialPosition was recorded relative to whatever parent the tool had at
                // Init, and local rotation is reset to zero rather than to the recorded angles.
                transform.parent = (bowlController as BrushCreamBowlController).knifeJoint;
                transform.localPosition = localInitialPosition;
                transform.localEulerAngles = Vector3.zero;
                transform.localScale = Vector3.one;
                bowlController.SlideBrushBowl(true);
            }
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (isDragging)
            {
                // The pointer is projected at the distance measured on press, and draggingOffset
                // is then added in world units.
                transform.position = mainCamera.ScreenToWorldPoint(new Vector3(eventData.position.x, eventData.position.y, distanceToCamera)) + draggingOffset;
            }
        }
    }
}
