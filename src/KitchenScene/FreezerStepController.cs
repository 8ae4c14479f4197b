/*
 * Runs the freezer cooking step as a sequence of coroutines: a short wait, loading the food and
 * pushing it in with an upward swipe, then a timed drag that chills it. StartStepProcedure fills
 * stepActionList before passing control, along with the start, end and callback actions, to the
 * inherited procedure. Refrigeration advances a tween from ModelController by accumulated drag
 * time and swaps the red and blue effects halfway. It then plays the closing sequence and stores
 * the food's result parent in the inherited cachedTransform. Physics raycasting and on-screen
 * indications are switched on only around the parts that take user input.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LDFW.Tweener;
namespace KitchenScene
{
    public class FreezerStepController : CookingStepController
    {
        public Transform Foodbox;
        public FreezerModelController ModelController;
        public Transform DragCollider;
        /// <summary>
        /// Seconds of active dragging needed to finish chilling; both phases in Refrigeration are
        /// measured against it.
        /// </summary>
        public float DragTime = 5;
        public float RotateSpeed = 300;
        private string resourcesParentDirPath = "KitchenScene/FreezerStep/";

        public Transform pushInIndicationPosition;
        public Transform pullOutIndicationPosition;
        public Transform userInputIndicationPosition;

        // Use this for initialization
        protected void Awake()
        {
            base.Awake();

            // A scene object found by path is added to the inherited hiddenObjects list;
            // GameObject.Find yields null if no active object matches.
            hiddenObjects.Add(GameObject.Find("Tools/QMHBW@9DJ_bingxiang"));

            uiCanvasController.indicationPanelController.StopAllIndications();
        }

        public override void SwitchCamera()
        {
            mainCameraController.MoveToFreezerCamera();
        }

        public override IEnumerator StartStepProcedure(System.Action start, System.Action end, System.Action callBack)
        {
           
            // A fresh list on each run, so repeating the step does not append its actions twice;
            // it must be filled before the base procedure starts.
            stepActionList = new List<StepActionDelegate>();
            yield return StartCoroutine(LoadStepData());

            yield return StartCoroutine(base.StartStepProcedure(start, end, callBack));
        }

        IEnumerator LoadStepData()
        {
            stepActionList.Add(WaitSomeTimes);
            stepActionList.Add(AddFood);
            stepActionList.Add(Refrigeration);
            yield return null;
        }

        IEnumerator WaitSomeTimes()
        {
            yield return new WaitForSeconds(2f);
        }

        IEnumerator Refrigeration()
        {
            // The returned tween is the one whose progress tracks the drag time below.
            LDFWTweenBase tweener = ModelController.ResetRefrigeration(DragCollider, RotateSpeed, DragTime);

            // The camera move returns its duration, which is waited out before input is enabled.
            yield return new WaitForSeconds(mainCameraController.MoveToFreezer2Camera());

            List<IFreezerModel> freezerModels = ModelController.GetFreezerModelControllers();

            // effectTime grows only on frames where the model reports a drag, so idle time never
            // advances progress. effectCD starts at 0.5, so the first cold-air puff comes after
            // half a second of dragging and then once every second.
            float effectTime = 0;
            float effectCD = 0.5f;
            bool stepSoundPlayed = false;

            mainCameraController.SwitchPhysicsRaycaster(true);

            // A circle indication is placed at the screen projection of
            // userInputIndicationPosition.
            uiCanvasController.indicationPanelController.StartCircleIndication((Vector2)mainCameraController.camera.WorldToScreenPoint(userInputIndicationPosition.position), Vector3.zero, new Vector3(1, -1, 1), true, true);

            //冷气显示
            while (effectTime < DragTime * 0.5f)
            {            
                //滑动句柄
                if (effectTime > DragTime * 0.1f && !stepSoundPlayed)
                {
                    // With DragTime 5, this cue plays once effectTime passes 0.5 s; the check runs
                    // every frame, but effectTime only grows while dragging.
                    BakingCommon.Singleton<SoundManager>.Instance.PlaySound("03036");
                    stepSoundPlayed = true;
                }

                if (ModelController.isDrag) // 左键按下
                {
                    // Progress uses the value before this frame's increment; for example, DragTime
                    // 5 and 1.25 s dragged puts the tween at 25%.
                    tweener.SetToPercentagePoint(effectTime / DragTime);
                    effectTime += Time.deltaTime;
                    effectCD -= Time.deltaTime;
                    if (effectCD < 0)
                    {
                        ModelController.PlayColdAirEffect();
                        effectCD = 1f;
                    }
                }

                yield return null;
            }

            // Reached after half of DragTime (2.5 s with the default 5): the red effect is turned
            // off and the blue one on for the second phase.
            ModelController.PlayRedEffct(false);
            ModelController.PlayBlueEffct(true);

            //滑动句柄
            while (effectTime < DragTime)
            {
                // The second phase uses the same drag-gated progress and puff timing, continuing
                // until effectTime reaches DragTime.
                if (ModelController.isDrag) // 左键按下
                {
                    tweener.SetToPercentagePoint(effectTime / DragTime);
                    effectTime += Time.deltaTime;
                    effectCD -= Time.deltaTime;
                    if (effectCD < 0)
                    {
                        ModelController.PlayColdAirEffect();
                        effectCD = 1f;
                    }
                }

                yield return null;
            }

            // Once input ends, indications are cleared, raycasting is switched off and further
            // drags are forbidden before the finishing animations.
            uiCanvasController.indicationPanelController.StopAllIndications();

            mainCameraController.SwitchPhysicsRaycaster(false);

            ModelController.ForbidDrag();

            yield return new WaitForSeconds(1f);

            // SetOverAnim returns its length, which is waited out before the ice effect stops.
            yield return new WaitForSeconds(ModelController.SetOverAnim());

            ModelController.StopIceEffect();

            yield return new WaitForSeconds(0.5f);
            // Each model is told that chilling ended, OpenDoor(false) runs, and 1.2 s later each
            // model shows its finished display.
            foreach (IFreezerModel model in freezerModels)
            {
                model.OnRefrigerationEnd();
            }

            ModelController.OpenDoor(false);

            yield return new WaitForSeconds(1.2f);

            foreach (IFreezerModel model in freezerModels)
            {
                model.OnRefrigerationEndDisplay();
            }
            BakingCommon.Singleton<SoundManager>.Instance.PlaySound("03040");

            yield return new WaitForSeconds(0.8f);

            yield return new WaitForSeconds(ModelController.PutOutFood());

            // The food's result parent is kept in the inherited cachedTransform before the camera
            // moves to the display view.
            cachedTransform = ModelController.GetFoodResultParent();
            yield return new WaitForSeconds(mainCameraController.MoveToFreezerDisplayCamera());

            yield return new WaitForSeconds(1f);
        }

        private void FoodBoxReset()
        {
            // Puts the box back at the start value of its position tween; it throws if the box has
            // no LDFWTweenPosition.
            Foodbox.localPosition = Foodbox.GetComponent<LDFWTweenPosition>().fromValue;
        }

        IEnumerator AddFood()
        {
            ModelController.OpenDoor(true);
            yield return new WaitForSeconds(1.5f);

            //生成食材
            Transform foodPrefab = (BaseGameManager.CurrentGameManager as KitchenSceneGameManager).cookingProcessController.GetComponent<CookingController>().GetStepResultTransform().transform;
            ModelController.DisPlayFood(foodPrefab);

            yield return new WaitForSeconds(1f);

            Vector3 mousePositionStart = Vector3.zero;
            Vector3 mousePositionEnd = Vector3.zero;
            bool putInFinish = false;
            bool dragStart = false;
           

            mainCameraController.SwitchPhysicsRaycaster(true);

            StartPushInIndication();

            // Polls the mouse globally each frame rather than through a collider. A press records
            // the start, and a release counts only after a press has been seen.
            while(!putInFinish)
            {
                if (Input.GetMouseButtonDown(0))
                {
                    mousePositionStart = Input.mousePosition;
                    dragStart = true;
                }

                if(dragStart && Input.GetMouseButtonUp(0))
                {
                    mousePositionEnd = Input.mousePosition;
                    //y是否发生大于0的偏移
                    if (mousePositionEnd.y - mousePositionStart.y > Mathf.Abs(mousePositionEnd.x - mousePositionStart.x))
                    {
                        putInFinish = true;
                    }
                }

                yield return null;
            }

            uiCanvasController.indicationPanelController.StopAllIndications();

            mainCameraController.SwitchPhysicsRaycaster(false);

            //通知松手放入
            ModelController.PutInFood();

            // CloseDoor runs 0.8 s after the food goes in, and the extra 1.5 s lets the close
            // finish before this action ends.
            yield return new WaitForSeconds(0.8f);
            ModelController.CloseDoor();

            yield return new WaitForSeconds(1.5f);
        }

        public void StartPushInIndication()
        {
            // The arrow sits at the projected push-in point, unrotated, with an offset of 10% of
            // the canvas height along y.
            uiCanvasController.indicationPanelController.StartArrowIndication((Vector2)mainCameraController.camera.WorldToScreenPoint(pushInIndicationPosition.position), Vector3.zero, Vector3.one, new Vector2(0, uiCanvasController.canvasSize.y * 0.1f), true, true);
        }

        public void StartPullOutIndication()
        {
            // Rotated 180 degrees so the arrow points the other way.
            uiCanvasController.indicationPanelController.StartArrowIndication((Vector2)mainCameraController.camera.WorldToScreenPoint(pullOutIndicationPosition.position), new Vector3(0, 0, 180), Vector3.one, new Vector2(0, uiCanvasController.canvasSize.y * 0.1f), true, true);
        }
    }
}
