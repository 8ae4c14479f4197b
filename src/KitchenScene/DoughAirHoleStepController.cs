/*
 * Runs a kitchen cooking step in which the player first rolls dough with a rolling pin and then
 * pokes air holes in it with a fork. StartStepProcedure fills stepActionList with three coroutines
 * in order: a one-second wait, the rolling stage and the docking stage. It then hands control to
 * the base class's StartStepProcedure. The rolling stage advances the dough's tweens only on
 * frames where the pin is being dragged. The docking stage passes callbacks to
 * DockHoleForkController and waits until OnStepEnd sets isStepEnd. Both stages share PropsBox,
 * first snapping it back to its position tween's start value and then moving it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using LDFW.Tweener;
using UnityEngine;

namespace KitchenScene
{
    public class DoughAirHoleStepController : CookingStepController
    {
        public Transform FoodBox;
        public Transform DoughObj;
        public Transform PropsBox;

        /// <summary>
        /// Cleared at the start of docking and set only by OnStepEnd, which the fork controller
        /// calls back; the docking loop checks it once per frame.
        /// </summary>
        private bool isStepEnd;
        /// <summary>
        /// Passed to the fork controller's Reset as the number of docks the step requires.
        /// </summary>
        public int NeedDockTimes;
        public float RotateValue;

        private LDFWTweenBase pullTweener;
        private float pullTweenerTime = 0.5f;
        private int pullTimes = 4;
        /// <summary>
        /// Kept as a field so OnDockedMoveFock can chain CheckIsDock after each move; that method
        /// checks it for null before using it.
        /// </summary>
        private DockHoleForkController dockHoleForkController;

        private readonly string path = "KitchenScene/DoughAirHoleStep/";

        protected void Awake()
        {
            base.Awake();
        }

        public override void SwitchCamera()
        {
            mainCameraController.MoveToBreadShapingCamera(0.5f);
        }

        public override IEnumerator StartStepProcedure(Action start, Action end, Action callBack)
        {
            // A new list is created on each run so the actions added by LoadStepData do not pile
            // up on top of earlier ones; it must exist before LoadStepData is called.
            stepActionList = new List<StepActionDelegate>();
            yield return StartCoroutine(LoadStepData());

            yield return StartCoroutine(base.StartStepProcedure(start, end, callBack));
        }

        private IEnumerator LoadStepData()
        {
            // The order added here is the order of the three stages.
            stepActionList.Add(WaitSomeTimes);
            stepActionList.Add(PullDoughNewV2);
            stepActionList.Add(DockHoleStepNew);

            yield return null;
        }

        private IEnumerator WaitSomeTimes()
        {
            yield return new WaitForSeconds(1);
        }


        /// <summary>
        ///     3. 擀面杖擀 转一下，拉一下，再转一下，再拉一下
        /// </summary>
        private IEnumerator PullDoughNewV2()
        {
            // Puts PropsBox back at its tween's fromValue before the tween plays, so each stage
            // starts from the same place.
            PropsBoxReset();
            var rollingPin = CommonFunctions.InstantiateResourceAtDefaultPosition(path + "RollingPin");
            rollingPin.SetParent(PropsBox);
            rollingPin.localPosition = new Vector3(-0.4f, 0, 0);
            rollingPin.localEulerAngles = Vector3.zero;
            var rollingPinController = rollingPin.GetComponent<RollingPinController>();
            PropsBox.GetComponent<LDFWTweenPosition>().Play();
            SoundManager.Instance.PlaySound("03006", 0);

            rollingPin.DOLocalMove(new Vector3(0.283f, -0.074f, -0.132f), 0.5f);
            yield return new WaitForSeconds(0.5f);

            rollingPinController.Reset();

            var doughModel = FoodBox.GetComponent<DoughModel>();

            // Seconds of active dragging required, also handed to ResetPullDoughV2 to size the
            // dough tweens.
            var tempTime = 2f;

            var arrDoTween = doughModel.ResetPullDoughV2(tempTime);
            mainCameraController.SwitchPhysicsRaycaster(true);
            // Points the child "Tween" from the current box position to 0.05 further along local
            // z; the second pass below uses x instead.
            PropsBox.Find("Tween").GetComponent<LDFWTweenPosition>().fromValue = PropsBox.localPosition;
            PropsBox.Find("Tween").GetComponent<LDFWTweenPosition>().toValue =
                new Vector3(PropsBox.localPosition.x, PropsBox.localPosition.y, PropsBox.localPosition.z + 0.05f);
            PropsBox.GetComponent<IndicationController>().isIndicationCountingDown = true;
            // The timer drops only while the pin is dragged, so at 60 fps, dragging on every other
            // frame stretches the 2 required seconds to about 4 seconds of real time. Each dragged
            // frame also advances every dough tween by one frame step.
            while (tempTime > 0)
            {
                if (rollingPinController.IsDrag)
                {
                    tempTime -= Time.deltaTime;
                    foreach (LDFWTweenBase t in arrDoTween)
                        t.BurstTweenBasedOnFrames();
                }
                yield return null;
            }

            PropsBox.GetComponent<IndicationController>().isIndicationCountingDown = false;
            mainCameraController.SwitchPhysicsRaycaster(false);
            rollingPinController.EndRoll();
            // Waits for however many seconds ResetAbeam returns before the second pass begins.
            yield return new WaitForSeconds(rollingPinController.ResetAbeam());

            // The second pass needs 3 seconds of dragging, and its tweens are built with the true
            // flag.
            tempTime = 3;

            arrDoTween = doughModel.ResetPullDoughV2(tempTime, true);
            yield return new WaitForSeconds(0.5f);

            mainCameraController.SwitchPhysicsRaycaster(true);
            PropsBox.Find("Tween").GetComponent<LDFWTweenPosition>().fromValue = PropsBox.localPosition;
            PropsBox.Find("Tween").GetComponent<LDFWTweenPosition>().toValue =
                new Vector3(PropsBox.localPosition.x + 0.05f, PropsBox.localPosition.y, PropsBox.localPosition.z);
            PropsBox.GetComponent<IndicationController>().isIndicationCountingDown = true;
            while (tempTime > 0)
            {
                if (rollingPinController.IsDrag)
                {
                    tempTime -= Time.deltaTime;
                    foreach (LDFWTweenBase t in arrDoTween)
                        t.BurstTweenBasedOnFrames();
                }
                yield return null;
            }

            PropsBox.GetComponent<IndicationController>().isIndicationCountingDown = false;
            mainCameraController.SwitchPhysicsRaycaster(false);
            rollingPinController.EndRoll();
            // The pin is moved out and given one second before it is destroyed.
            CommonFunctions.MoveOutProps(rollingPin);
            yield return new WaitForSeconds(1);

            Destroy(rollingPin.gameObject);
        }


        /// <summary>
        /// Starts the older pull animation, waits until its isOver flag is set, then waits another
        /// half second.
        /// </summary>
        private IEnumerator PullDoughNew()
        {
            var pullDough = FoodBox.GetComponent<DoughModel>().ResetPullDough();
            yield return null;
            while (!pullDough.isOver)
                yield return null;

            yield return new WaitForSeconds(0.5f);
        }

        private IEnumerator DockHoleStepNew()
        {
            mainCameraController.MoveToBreadHoleCamera(0.5f);
            PropsBoxReset();

            isStepEnd = false;
            var doughModel = FoodBox.GetComponent<DoughModel>();

            var tongsPrefab = CommonFunctions.InstantiateResourceAtDefaultPosition(path + "DockHoleFork");
            tongsPrefab.SetParent(PropsBox);
            tongsPrefab.localPosition = Vector3.zero;
            tongsPrefab.localEulerAngles = new Vector3(-0.89f, 67, 22);
            tongsPrefab.localScale = Vector3.one * 0.85f;

            var tweenBase = PropsBox.GetComponent<LDFWTweenPosition>();
            dockHoleForkController = tongsPrefab.gameObject.AddComponent<DockHoleForkController>();

            var airHole = CommonFunctions.InstantiateResourceAtDefaultPosition(path + "AirHole").gameObject;
            // The hole object is parented to this controller, scaled up by 1.5 and kept inactive;
            // it is handed to the fork controller in Reset below.
            airHole.transform.SetParent(transform);
            airHole.transform.localScale = airHole.transform.localScale * 1.5f;
            airHole.SetActive(false);
            yield return null;

            dockHoleForkController.Reset(DoughObj.GetComponent<Collider>(), airHole, Vector3.zero,
                FoodBox.GetComponent<DoughModel>().HoleParent, NeedDockTimes, OnDockedMoveFock, OnStepEnd, DoughObj);
            // Moves PropsBox to the docking position over 1 second and calls CheckIsDock when the
            // move ends.
            tweenBase.InitWithEndEvent(tweenBase.transform.localPosition, new Vector3(0.108f, 0.42f, 0.134f), 1, 0,
                dockHoleForkController.CheckIsDock);

            SoundManager.Instance.PlaySound("03006", 0);

            yield return new WaitForSeconds(1);

            mainCameraController.SwitchPhysicsRaycaster(true);
            uiCanvasController.indicationPanelController.StartArrowIndication(mainCameraController.camera.WorldToScreenPoint(dockHoleForkController.transform.position), Vector3.zero,
                new Vector3(1, -1, 1), new Vector2(0, uiCanvasController.canvasSize.y * 0.1f), true, true);



            while (!isStepEnd) yield return null;

            // Once docking finishes, indications and raycasting are turned off and the box is
            // tweened back to its start position.
            uiCanvasController.indicationPanelController.StopAllIndications();
            mainCameraController.SwitchPhysicsRaycaster(false);
            tweenBase.Init(PropsBox.localPosition, tweenBase.fromValue);
            SoundManager.Instance.PlaySound("03006", 0);

            var tempPos = new GameObject("DoughResult").transform;
            // The finished dough is prepared for baking around a new "DoughResult" transform, and
            // the result is stored in cachedTransform.
            cachedTransform = doughModel.GetResultToBaking(tempPos);

            Destroy(airHole);

            yield return new WaitForSeconds(1);

            
            if (tongsPrefab != null) Destroy(tongsPrefab.gameObject);
        }

        private void PropsBoxReset()
        {
            PropsBox.transform.localPosition = PropsBox.GetComponent<LDFWTweenPosition>().fromValue;
        }

        private void OnDockedMoveFock()
        {
            // Next(10, 18) returns 10 to 17, so the box shifts 1/10 to 1/17 of a unit in world -x
            // and 0.01 down along this object's up. For example, 12 gives about 0.083 left. The
            // move waits 0.8 s, takes 0.5 s, and re-runs CheckIsDock when the controller exists.
            var movePos = Vector3.left / (new System.Random().Next(10, 18)) - transform.up / 100;
            if (dockHoleForkController != null)
                PropsBox.DOMove(PropsBox.position + movePos, 0.5f).OnComplete(dockHoleForkController.CheckIsDock).SetDelay(0.8f);
            else PropsBox.DOMove(PropsBox.position + movePos, 0.5f).SetDelay(0.8f);
        }

        /// <summary>
        /// Called by the fork controller; it releases the waiting loop in DockHoleStepNew.
        /// </summary>
        private void OnStepEnd()
        {
            DebugLogger.Log("Setting to step end");
            isStepEnd = true;
        }
    }
}
