/*
 * Brush tool that creams cake pieces. While held, it passes its brush tip's screen position, line
 * width and painting flag to every piece controller. Awake and Init leave dragging disabled and
 * Awake disables the collider, so both must be switched on elsewhere before a press does anything.
 * With shouldDrag set, the tool's parent follows the pointer and snaps back on release. Otherwise
 * a press tilts, nudges and enlarges the parent, and release reverses that.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using BakingCommon;

namespace KitchenScene
{
    public class PastryMoldsCreamingToolController : BrushToolController
    {
        public CakeBrushIngredientController[] cakePieceControllerList;

        public Transform brushPoint;
        public int lineWidth = 40;

        private Vector3 initialScale;
        private Camera mainCamera;
        private Vector3 initialPosition;
        private float distanceToCamera;

        public bool shouldDrag = false;

        private AudioSource operationSound;

        protected void Awake()
        {
            base.Awake();
            this.canDrag = false;
            // OnPointerDown ignores presses while the collider is disabled.
            base.GetComponent<Collider>().enabled = false;
        }

        public void Init(BrushBowlController bowlScript, CakeBrushIngredientController[] cakePieces)
        {
            base.Init(bowlScript);
            this.canDrag = false;
            this.cakePieceControllerList = cakePieces;

            mainCamera = KitchenSceneMainCameraController.Instance.camera;

            operationSound = gameObject.AddComponent<AudioSource>();
            // One AudioSource is created here and handed to every piece, so all pieces share the
            // same brushing sound.
            operationSound.clip = Singleton<SoundManager>.Instance.LoadSound("09002_1");

            foreach ( var piece in cakePieceControllerList )
            {
                piece.brushSound = operationSound;
            }
        }

        public override void OnPointerDown(PointerEventData eventData)
        {
            if (base.GetComponent<Collider>().enabled && this.canDrag && this.isDragging == false)
            {
                this.isDragging = true;

                // The collider stays disabled while held, so a second press cannot restart the
                // stroke. It is re-enabled on release.
                base.GetComponent<Collider>().enabled = false;

                if ( shouldDrag )
                {
                    // The parent is moved rather than the tool itself. Its start position is saved
                    // so release can put it back.
                    this.initialPosition = this.transform.parent.position;
                    this.distanceToCamera = (mainCamera.transform.position - this.transform.parent.position).magnitude;

                    // Calling OnDrag right away moves the parent under the pointer without waiting
                    // for the first drag event.
                    OnDrag(eventData);
                }
                else
                {
                    // Press pose: -0.07 world z, -13 degrees local x and 1.1 times the scale. The
                    // non-drag branch of OnPointerUp applies the exact inverse steps.
                    this.transform.parent.position -= new Vector3(0, 0, 0.07f);
                    this.transform.parent.localEulerAngles -= new Vector3(13f, 0, 0f);
                    this.transform.parent.localScale *= 1.1f;
                }

                foreach (var piece in cakePieceControllerList)
                {
                    // The brush tip's screen position is taken at press time, before any movement,
                    // and each piece starts painting at that point.
                    Vector2 brushScreenPosition = this.mainCamera.WorldToScreenPoint(this.brushPoint.position);
                    piece.targetBrushPosition = brushScreenPosition;
                    piece.isPainting = true;
                    piece.lineWidth = lineWidth;
                }
            }
        }
        public override void OnPointerUp(PointerEventData eventData)
        {
            if (this.isDragging)
            {
                this.isDragging = false;

                base.GetComponent<Collider>().enabled = true;

                if ( shouldDrag )
                {
                    this.transform.parent.position = this.initialPosition;
                }
                else
                {
                this.transform.parent.position += new Vector3(0, 0, 0.07f);
                this.transform.parent.localEulerAngles += new Vector3(13f, 0, 0f);
                this.transform.parent.localScale /= 1.1f;
                
                foreach (var piece in cakePieceControllerList)
                {
                    piece.isPainting = false;
                }
                }
            }
        }

        public override void OnDrag(PointerEventData eventData)
        {
            if (this.isDragging && shouldDrag)
            {
                foreach( var piece in cakePieceControllerList)
                {
                    // The tip is read before the parent moves in this event, so the pieces get the
                    // position from the previous pointer step.
                    Vector2 handlePos = this.mainCamera.WorldToScreenPoint(this.brushPoint.position);
                    piece.targetBrushPosition = handlePos;
                    piece.isPainting = true;
                    piece.lineWidth = lineWidth;
                }
                // draggingOffset from the base class is added in screen space, and the depth is
                // 95% of the press distance. For example, with a distance of 2 the parent sits 1.9
                // deep.
                this.transform.parent.position = mainCamera.ScreenToWorldPoint(
                    new Vector3(eventData.position.x, eventData.position.y, distanceToCamera * 0.95f) + this.draggingOffset);
            }
        }
    }
}
