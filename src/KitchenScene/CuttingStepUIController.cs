/*
 * Drives the on-screen input layer for the kitchen cutting steps. Each setup method shows one
 * child of uiList (cut strip 0, drag 2, free cut 3, shred 4; -1 hides all) and registers this
 * class's pointer handlers on that child's BaseInputDetector. Each mode has its own press flag,
 * set on press and cleared on release, so repeated presses are ignored until the matching release.
 * Guided cuts lay a rotated strip along a line and call back when a swipe leaves it in the right
 * direction. Free cuts report start and end screen positions, while drag and shred pass pointer
 * positions on to callbacks or to a ShredIngredientController. One shared cutLineEffect object is
 * shown while a cut gesture is held.
 */
using BakingCommon;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace KitchenScene
{
    public class CuttingStepUIController : Singleton<CuttingStepUIController>
    {
        /// <summary>
        /// Strip thickness in canvas units. Awake raises it to at least a tenth of the screen
        /// width, e.g. 108 on a 1080-pixel-wide screen.
        /// </summary>
        private float cutlineWidth = 50f;
        private Camera uiCamera;

        public List<RectTransform> uiList;
        public Transform cutLineEffect;

        private bool isCutlinePointerDown;
        private Vector2 cutlinePointerDownPosition;
        /// <summary>
        /// Direction the guided swipe must follow, in the angle convention of
        /// CalculateAngleBasedOnTwoPoints. UpdateCutline sets it.
        /// </summary>
        private float targetSlideAngle;
        

        private System.Action cutlineSuccessCallBack;

        private bool isDraggingPointerDown;

        private System.Action<Vector2> DragAction;
        private System.Action<Vector2> DropAction;

        private bool isFreeCutDragging;
        private System.Action<Vector2, Vector2> cutAction;
        private Vector2 startPosition;

        private float freeCutDraggingFrameCount;

        private bool isDraggingShredder;
        private Vector2 pointerDownPosition;
        private ShredIngredientController shredController;
       

        protected override void Awake()
        {
            base.Awake();

            cutlineWidth = Mathf.Max(cutlineWidth, Screen.width * 0.1f);

            // Passing -1 matches no index, so every panel starts hidden.
            SwitchUIList(-1);

            // The UI camera singleton must be ready when this Awake runs. The camera is used only
            // to place the cut effect.
            uiCamera = Singleton<KitchenSceneUICameraController>.Instance.uiCamera;

            cutLineEffect.gameObject.SetActive(false);
        }

        public void SwitchUIList(int targetIndex)
        {
            for (int i = 0; i < uiList.Count; i++)
            {
                if (i == targetIndex)
                {
                    uiList[i].gameObject.SetActive(true);
                }
                else
                {
                    uiList[i].gameObject.SetActive(false);
                }
            }
        }

        public void UpdateCutline(Vector2 tipViewportPositionOnScreen, Vector2 endViewportPositionOnScreen, Vector3 cutImageScale, Action successCallback)
        {
            SwitchUIList(0);

            cutlineSuccessCallBack = successCallback;
            // The current canvas controller is cast to the kitchen type. If another canvas type is
            // current, the cast yields null and this line throws a NullReferenceException.
            Vector2 canvasSize = (BaseUICanvasController.CurrentCanvasController as KitchenSceneUICanvasController).canvasSize;

            // Viewport coordinates run from 0 to 1 starting at the lower-left corner, so
            // subtracting 0.5 centres them. For example, x 0.75 on a 1080-wide canvas gives
            // (0.75-0.5)*1080 = 270.
            Vector2 tipPosition = new Vector2((tipViewportPositionOnScreen.x - 0.5f) * canvasSize.x, (tipViewportPositionOnScreen.y - 0.5f) * canvasSize.y);
            Vector2 endPosition = new Vector2((endViewportPositionOnScreen.x - 0.5f) * canvasSize.x, (endViewportPositionOnScreen.y - 0.5f) * canvasSize.y);

            // This is the angle of tip minus end, so the swipe is expected to travel from the tip
            // toward the end point (see OnCutlinePointerExit).
            targetSlideAngle = CalculateAngleBasedOnTwoPoints(tipPosition, endPosition);

            Transform cutPlaneRectTransform = transform.Find("CutUI/InputDetector");
            // Subtracting 90 turns the rect so its height axis lies along the line. That is why
            // sizeDelta puts the line length in y and the strip width in x.
            cutPlaneRectTransform.localEulerAngles = new Vector3(0, 0, targetSlideAngle - 90f);

            (cutPlaneRectTransform as RectTransform).anchoredPosition = (tipPosition + endPosition) / 2f;
            cutPlaneRectTransform.localScale = Vector3.one;
            (cutPlaneRectTransform as RectTransform).sizeDelta = new Vector2(cutlineWidth, (tipPosition - endPosition).magnitude);

            cutPlaneRectTransform.Find("Img").localScale = cutImageScale;
            // Dividing by the image scale cancels the parent's scale, so the arrow ends up at half
            // size on each axis whatever cutImageScale is. For example, an Img scale of 2 gives
            // the arrow a local scale of 0.25.
            cutPlaneRectTransform.Find("Img/Arrow").localScale = new Vector3(0.5f / cutImageScale.x, 0.5f / cutImageScale.y, 0.5f / cutImageScale.z);

            // The enter and exit handlers are also passed in the slots the other modes use for
            // pointer down and up, so either kind of event starts and ends a swipe.
            cutPlaneRectTransform.GetComponent<BaseInputDetector>().InitActions(OnCutlinePointerEnter, OnCutlinePointerExit,
                OnCutlinePointerEnter, OnCutlinePointerExit, OnCutlineDrag,null);
            // Clears any press left over from an earlier cutline, so the first exit on the new
            // strip is not judged against a stale start point.
            isCutlinePointerDown = false;
        }

        public void RestartCutlineAnimation()
        {
            transform.Find("CutUI").GetChild(0).GetChild(0).GetComponent<CutlineController>().RestartCutlineAnimation();
        }

       

        public void OnCutlinePointerEnter(PointerEventData eventData)
        {
            // The guard keeps the first entry point as the swipe start when enter and down both
            // fire for the same touch.
            if (!isCutlinePointerDown)
            {
                isCutlinePointerDown = true;
                cutlinePointerDownPosition = eventData.position;
                
                cutLineEffect.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// A swipe counts only when it leaves the strip within 30 degrees of the target direction,
        /// measured across the 0/360 wrap (e.g. 269 and -89 are 2 degrees apart).
        /// </summary>
        public void OnCutlinePointerExit(PointerEventData eventData)
        {
            if (isCutlinePointerDown)
            {
                isCutlinePointerDown = false;

                // Entry point minus exit point follows the same convention as targetSlideAngle.
                // Entering at (0,100) and leaving at (0,0) gives 90, the same value as a tip lying
                // above its end.
                float thisAngle = CalculateAngleBasedOnTwoPoints(cutlinePointerDownPosition, eventData.position);

                if (Mathf.Abs(Mathf.DeltaAngle(targetSlideAngle, thisAngle)) < 30f)
                {
                    // The strip is hidden before the callback runs, so a callback that sets up a
                    // new cutline does not get hidden afterwards.
                    SwitchUIList(-1); 
                    if (cutlineSuccessCallBack != null)
                        cutlineSuccessCallBack();
                }

                // The effect is hidden on every exit, whether the swipe succeeded or not. After a
                // failed swipe the strip stays up for another try.
                cutLineEffect.gameObject.SetActive(false);
            }
        }

        public void OnCutlineDrag(PointerEventData eventData)
        {
            
        }

        /// <summary>
        /// Fits the ChopCutUI strip to a line given in screen pixels. Unlike UpdateCutline, it does
        /// not switch panels, register handlers or store a callback. It also measures from the
        /// lower-left corner rather than the centre: pixel (540, 960) on a 1080x1920 screen with an
        /// equal canvas stays (540, 960).
        /// </summary>
        public void UpdateChopCutline(Vector2 tipScreenPositionOnScreen, Vector2 endScreenPositionOnScreen, Vector3 cutImageScale)
        {
            Vector2 canvasSize = (BaseUICanvasController.CurrentCanvasController as KitchenSceneUICanvasController).canvasSize;

            Vector2 tipPosition = new Vector2(tipScreenPositionOnScreen.x / Screen.width * canvasSize.x, tipScreenPositionOnScreen.y / Screen.height * canvasSize.y);
            Vector2 endPosition = new Vector2(endScreenPositionOnScreen.x / Screen.width * canvasSize.x, endScreenPositionOnScreen.y / Screen.height * canvasSize.y);
            float angle = CalculateAngleBasedOnTwoPoints(tipPosition, endPosition);

            Transform cutPlaneRectTransform = transform.Find("ChopCutUI/InputDetector");
            cutPlaneRectTransform.localEulerAngles = new Vector3(0, 0, angle - 90f);

            (cutPlaneRectTransform as RectTransform).anchoredPosition = (tipPosition + endPosition) / 2f;
            cutPlaneRectTransform.localScale = Vector3.one;
            (cutPlaneRectTransform as RectTransform).sizeDelta = new Vector2(cutlineWidth, (tipPosition - endPosition).magnitude);

            cutPlaneRectTransform.Find("Img").localScale = cutImageScale;
            cutPlaneRectTransform.Find("Img/Arrow").localScale = new Vector3(0.5f / cutImageScale.x, 0.5f / cutImageScale.y, 0.5f / cutImageScale.z);
        }

        /// <summary>
        /// 碎
        /// </summary>
        public void TurnOnDragUI(Action<Vector2> drag, Action<Vector2> drop)
        {
            SwitchUIList(2);

            // Only the down, up and slide handlers are registered; the first two slots stay null.
            uiList[2].GetComponent<BaseInputDetector>().InitActions(null, null,OnDragPointerDown, OnDragPointerUp, OnDragSlide, null);
            isDraggingPointerDown = false;

            // Both callbacks are invoked without a null check, so TurnOnDragUI needs non-null drag
            // and drop actions.
            DragAction = drag;
            DropAction = drop;
        }

        public void OnDragPointerDown(PointerEventData eventData)
        {
            if (!isDraggingPointerDown)
            {
                isDraggingPointerDown = true;
                
            }
        }

        public void OnDragPointerUp(PointerEventData eventData)
        {
            if (isDraggingPointerDown)
            {
                
                isDraggingPointerDown = false;
                DropAction(eventData.position);
            }          
        }

        public void OnDragSlide(PointerEventData eventData)
        {
            if (isDraggingPointerDown)
            {
                DragAction(eventData.position);
            }
        }

        /// <summary>
        /// 切
        /// </summary>
        public void InitFreeCutUI(Action<Vector2, Vector2> action)
        {
            SwitchUIList(3);

            uiList[3].GetComponent<BaseInputDetector>().InitActions(null, null, OnFreeCutPointerDown, OnFreeCutPointerUp, OnFreeCutDrag,null);

            // cutAction may be null. The pointer-up handler then skips the call but still hides
            // the effect.
            cutAction = action;
        }

        public void OnFreeCutPointerDown(PointerEventData eventData)
        {
            if (!isFreeCutDragging)
            {
                isFreeCutDragging = true;
                freeCutDraggingFrameCount = 0;
                // Start point in screen pixels, later passed together with the release point to
                // cutAction.
                startPosition = eventData.position;

                // Places the effect at the press point before showing it, so it does not appear
                // where it was last left.
                UpdateCuttingEffect(eventData.position);

                cutLineEffect.gameObject.SetActive(true);
            }
        }

        public void OnFreeCutPointerUp(PointerEventData eventData)
        {
            if (isFreeCutDragging)
            {
                isFreeCutDragging = false;
              
                if (cutAction != null)
                {
                    DebugLogger.Log("OnFreeCutPointUp");
                    // Both arguments are raw screen positions of press and release, not canvas
                    // units.
                    cutAction(startPosition, eventData.position);
                }

                cutLineEffect.gameObject.SetActive(false);
            }
        }

        public void OnFreeCutDrag(PointerEventData eventData)
        {
            if (isFreeCutDragging)
            {
                freeCutDraggingFrameCount += 1;

                UpdateCuttingEffect(eventData.position);
            }
        }

        public void ShredInit(ShredIngredientController script)
        {
            // Must be set before any slide event arrives, because the slide handler calls into it
            // without checking.
            shredController = script;

            SwitchUIList(4);
            uiList[4].GetComponent<BaseInputDetector>().InitActions(null, null, OnShredPointerDownInputReceived, OnShredPointerUpInputReceived, OnShredSlideInputReceived,null);
        }

        public void OnShredPointerDownInputReceived(PointerEventData eventData)
        {
            if (!isDraggingShredder)
            {
                isDraggingShredder = true;
                pointerDownPosition = eventData.position;
            }
        }

        public void OnShredPointerUpInputReceived(PointerEventData eventData)
        {
            if (isDraggingShredder)
            {
                isDraggingShredder = false;
            }
        }

        public void OnShredSlideInputReceived(PointerEventData eventData)
        {
            if (isDraggingShredder)
            {
                // Sends the offset as a fraction of screen height. For example, dragging 480 px up
                // on a 1920-px screen sends 0.25, and downward drags send negative values.
                shredController.UpdateShredderPosition((eventData.position.y - pointerDownPosition.y) / Screen.height);
            }
        }

        /// <summary>
        /// Returns the direction of start minus end in degrees, with 0 along +x and 90 along +y, so
        /// results lie in (-90, 270]. Equal points fall into the first branch and return 270.
        /// </summary>
        public float CalculateAngleBasedOnTwoPoints(Vector2 start, Vector2 end)
        {
            if (start.x == end.x)
            {
                if(start.y > end.y)
                {
                    return 90;
                }

                return 270;
            }

            if (start.y == end.y)
            {
                if(start.x > end.x)
                {
                    return 0;
                }

                return 180;
            }

            // Atan alone only covers -90 to 90. For example, start minus end of (1,1) gives 45.
            float thisAngle = Mathf.Atan((start.y - end.y) / (start.x - end.x))* Mathf.Rad2Deg;

            // When start minus end points left (negative x), 180 is added. For example, (-1,1)
            // gives -45+180 = 135, and (-1,-1) gives 45+180 = 225.
            if (((start.y - end.y) > 0 && (start.x - end.x) < 0) || ((start.y - end.y) < 0 && (start.x - end.x) < 0))
            {
                thisAngle = thisAngle + 180f;
            }

            return thisAngle;
        }

        private void UpdateCuttingEffect(Vector3 screenPosition)
        {
            // The Vector2 is widened with z = 0, which ScreenToWorldPoint reads as the distance in
            // front of the camera.
            cutLineEffect.transform.position = uiCamera.ScreenToWorldPoint(screenPosition);
        }
    }
}
