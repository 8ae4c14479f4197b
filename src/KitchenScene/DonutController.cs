/*
 * Lets the player drag a donut with the pointer onto a target collider, and picks random spots on
 * the donut where extra ingredients can appear. Awake fills the ingredient position tables and
 * turns the collider off. Init must run before any drag: it stores the camera, the target and the
 * completion callback, turns the collider on and allows dragging. Pointer down records the start
 * position and the distance to the camera, pointer drag moves the donut, and pointer up tests the
 * target collider. On a hit, pointer up sets the success flag and runs the callback, and in every
 * case the donut returns to where the drag started.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

namespace KitchenScene
{
    public class DonutController : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
    {
        /// <summary>
        /// 甜甜圈序号
        /// </summary>
        public int donutIndex = 0;

        public float targetBrushProgress;

        /// <summary>
        /// 额外配料可能出现的位置
        /// </summary>
        public Vector3[][] extraIngredientLocalPosition;

        public Collider selfCollider;

        private Camera mainCamera;

        // 跟随时按下的物体到相机的初始距离
        private float distanceToCamera;

        //是否跟随鼠标运动
        private bool isDragging = false;

        private Collider targetCollider;

        private System.Action endAction;

        private Vector3 initialPosition;

        /// <summary>
        /// 是否成功拖动到目标位置
        /// </summary>
        public bool idDroppedSuccessfuly = false;

        /// <summary>
        /// Init sets this to true, and nothing in this class sets it back to false.
        /// </summary>
        public bool canDrag = false;

        private System.Action onDownHint;

        private AudioSource candySound;

        private void Awake()
        {
            // Holds one table per donut style, picked by donutIndex (0 to 2). Each table has 19
            // local offsets, all at the same height of 0.0752.
            extraIngredientLocalPosition = new Vector3[][]
            {
                //第一款
                new Vector3[]
                {
                    new Vector3(0.005999974f,0.0752f,-0.05699987f),
                    new Vector3(0.0473f,0.0752f,-0.05f),
                    new Vector3(0.0764f,0.0752f,-0.0035f),
                    new Vector3(0.049f,0.0752f,0.04000f),
                    new Vector3(0.011f,0.0752f,0.0602f),
                    new Vector3(-0.0323f,0.0752f,0.0455f),
                    new Vector3(-0.076f,0.0752f,0.005f),
                    new Vector3(-0.078f,0.0752f,-0.038f),
                    new Vector3(-0.047f,0.0752f,-0.066f),
                    new Vector3(0.05f,0.0752f,-0.071f),
                    new Vector3(0.072f,0.0752f,-0.024f),
                    new Vector3(0.074f,0.0752f,0.021f),
                    new Vector3(-0.064f,0.0752f,0.028f),
                    new Vector3(-0.082f,0.0752f,-0.017f),
                    new Vector3(-0.047f,0.0752f,-0.044f),
                    new Vector3(-0.042f,0.0752f,0.059f),
                    new Vector3(0.03f,0.0752f,0.055f),
                    new Vector3(0f,0.0752f,0.078f),
                    new Vector3(-0.01f,0.0752f,-0.04f),
                },
                //第二款
                new Vector3[]
                {
                    new Vector3(0.0009999956f,0.0752f,-0.075f),
                    new Vector3(0.04301428f,0.0752f,-0.04285714f),
                    new Vector3(0.07211421f,0.0752f,0.003642865f),
                    new Vector3(0.04471421f,0.0752f,0.04714284f),
                    new Vector3(0.006714292f,0.0752f,0.06734286f),
                    new Vector3(-0.03658576f,0.0752f,0.05264282f),
                    new Vector3(-0.08028575f,0.0752f,0.01214283f),
                    new Vector3(-0.07200002f,0.0752f,-0.02499997f),
                    new Vector3(-0.05128571f,0.0752f,-0.05885715f),
                    new Vector3(0.04571429f,0.0752f,-0.06385712f),
                    new Vector3(0.06771428f,0.0752f,-0.01685713f),
                    new Vector3(0.06971427f,0.0752f,0.02814284f),
                    new Vector3(-0.06828572f,0.0752f,0.03514285f),
                    new Vector3(-0.08628573f,0.0752f,-0.00985716f),
                    new Vector3(-0.05128571f,0.0752f,-0.03685712f),
                    new Vector3(-0.04628573f,0.0752f,0.06614284f),
                    new Vector3(0.02571429f,0.0752f,0.06214286f),
                    new Vector3(-0.004285744f,0.0752f,0.08514284f),
                    new Vector3(-0.01500002f,0.0752f,-0.056f),
                },
                //第三款
                new Vector3[]
                {
                    new Vector3(0.008f,0.0752f,-0.084f),
                    new Vector3(0.022f,0.0752f,-0.039f),
                    new Vector3(0.064f,0.0752f,0.007f),
                    new Vector3(0.05199994f,0.0752f,0.04999999f),
                    new Vector3(0.01400002f,0.0752f,0.0702f),
                    new Vector3(-0.02930002f,0.0752f,0.05549997f),
                    new Vector3(-0.058f,0.0752f,0.014f),
                    new Vector3(-0.06471429f,0.0752f,-0.02214283f),
                    new Vector3(-0.002f,0.0752f,-0.067f),
                    new Vector3(0.055f,0.0752f,-0.031f),
                    new Vector3(0.07500001f,0.0752f,-0.01399998f),
                    new Vector3(0.055f,0.0752f,0.032f),
                    new Vector3(-0.052f,0.0752f,0.038f),
                    new Vector3(-0.07899999f,0.0752f,-0.007000012f),
                    new Vector3(-0.04399998f,0.0752f,-0.03399998f),
                    new Vector3(-0.038f,0.0752f,0.083f),
                    new Vector3(0.051f,0.0752f,0.080f),
                    new Vector3(0.001f,0.0752f,0.051f),
                    new Vector3(-0.007714288f,0.0752f,-0.05314285f),
                },
            };

            // The collider stays off until Init turns it on.
            selfCollider = GetComponent<Collider>();
            selfCollider.enabled = false;

        }

        /// <summary>
        /// 获取额外配料的显示位置
        /// </summary>
        /// <returns></returns>
        public Vector3 GetExtraIngredientRandomLocalPosition()
        {
            // donutIndex must be 0, 1 or 2, or this indexing throws.
            var localPosList = extraIngredientLocalPosition[donutIndex];

            // Starts the sound only when no earlier instance is still playing, so quick repeated
            // calls do not stack copies of it.
            if (candySound == null || !candySound.isPlaying)
                candySound = SoundManager.Instance.PlaySoundSource("05018", false);

            // The integer Random.Range excludes its upper bound, so the index falls in 0 to 18.
            // Separate calls can return the same spot.
            return localPosList[Random.Range(0, localPosList.Length)];
        }

        /// <summary>
        /// 跟随谁，在什么位置完成时回调
        /// </summary>
        /// <param name="tCollider"></param>
        /// <param name="action"></param>
        public void Init(Collider tCollider, System.Action action)
        {
            // The pointer handlers all use this cached camera, so Init has to run before the first
            // press.
            mainCamera = BaseCameraController.currentCameraController.camera;
            targetCollider = tCollider;
            endAction = action;
            selfCollider = GetComponent<Collider>();
            selfCollider.enabled = true;
            // Clears the flag left by any earlier successful drop, so each new target starts
            // unsolved.
            idDroppedSuccessfuly = false;
            canDrag = true;
        }

        // 处理拖拽过程，更新物体位置
        public void OnDrag(PointerEventData eventData)
        {
            if (isDragging)
            {
                // The z value is a depth in front of the camera. A donut first 10 units from the
                // camera is held 8 units in front while dragging, which brings it slightly closer.
                transform.position = mainCamera.ScreenToWorldPoint(new Vector3(eventData.position.x, eventData.position.y, distanceToCamera * 0.8f));
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            // Ignores a second press during a drag and any press before Init has allowed dragging.
            if (!isDragging && canDrag)
            {
                isDragging = true; // 开始拖拽
                // This is the straight-line distance, not the depth along the view axis.
                distanceToCamera = (mainCamera.transform.position - transform.position).magnitude; // 记录物体到相机的初始距离
                initialPosition = transform.position; // 记录其实位置

                // Runs the hint set by ResetClickHint, if one is set, on every accepted press.
                if (onDownHint != null)
                    onDownHint();

                // Moves the donut under the pointer right away, without waiting for the first drag
                // event.
                OnDrag(eventData); // 更新物体位置                
            }
        }

        /// <summary>
        /// Replaces any earlier hint, so only one hint is kept at a time.
        /// </summary>
        public void ResetClickHint(System.Action hint)
        {
            onDownHint = hint;
        }

        public void ClearHint()
        {
            onDownHint = null;
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (isDragging)
            {
                isDragging = false;
                // ScreenPointToRay uses only the screen x and y, so the ray starts at the camera
                // and passes through the pointer.
                var ray = mainCamera.ScreenPointToRay(new Vector3(eventData.position.x, eventData.position.y, mainCamera.farClipPlane));

                // Only the target collider is tested, so other objects between the camera and the
                // target do not block a drop.
                if (targetCollider.Raycast(ray, out RaycastHit hit, mainCamera.farClipPlane))
                {
                    // The flag is set before the callback runs, so the callback already reads it
                    // as true. With no callback, a hit is not recorded.
                    if (endAction != null)
                    {
                        idDroppedSuccessfuly = true;
                        endAction();
                    }
                }

                // Runs after the callback on a hit and also on a miss, so the donut always returns
                // to its start position.
                transform.position = initialPosition;
            }
        }
    }
}
