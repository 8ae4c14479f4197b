/*
 * Drives the donut step as one long coroutine of stages, each waiting on the player: an intro
 * animation on a dough ball, four drags of a cut line that fan five dough pieces apart, dragging
 * those pieces onto a result plate, then five rounds of dropping a shaping model onto a dough
 * clone and dragging the donut it makes onto the plate. Each stage enables the main camera's
 * physics raycaster, polls a flag that a child controller or a callback sets, then disables the
 * raycaster again. Reset is the only place that assigns the slot arrays that MainProcedure and the
 * drop callback index into, so it has to run before the procedure. The hint helpers put the plate
 * or the current dough clone under HintBox so that HintBox's tweens move them, then hand them
 * back. At the end the plated donuts lose their interaction components and go under a new root
 * that is stored in cachedTransform.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using XLua;
using BakingCommon;

namespace KitchenScene
{
    /// <summary>
    /// Step controller for the donut stage; StartStepProcedure queues MainProcedure and hands the
    /// queue to the base coroutine.
    /// </summary>
    public class DonutStepController : CookingStepController
    {
        #region Properties
        #region 引用
        public Transform resultPlate;
        /// <summary>
        /// Plays the opening animation; MainProcedure waits on its isAnimationFinished flag, then
        /// hides it and swaps in the five pieces at its position.
        /// </summary>
        public DoughBallController doughBallController;
        /// <summary>
        /// Moved to one of four positions per cut; MainProcedure sets canDrag and polls
        /// isLastDragSuccessful, clearing the flag before and after each cut.
        /// </summary>
        public DonutStepCutLineController cutLineController;
        public DonutStepDoughPieceController doughPiece0;	//圆圈
        public DonutStepDoughPieceController doughPiece1;	//圆圈
        /// <summary>
        /// The middle piece: the cut loop never moves it, and each shaping round clones the child
        /// named DoughPiece2.
        /// </summary>
        public DonutStepDoughPieceController doughPiece2;
        public DonutStepDoughPieceController doughPiece3;   //三角
        public DonutStepDoughPieceController doughPiece4;   //三角



        /// <summary>
        /// The three shaping models; each round initialises all three against the same dough clone,
        /// and the one dropped picks the donut through its modelTypeIndex.
        /// </summary>
        public DonutStepShapingModelController donutModel0;     //圆环
        public DonutStepShapingModelController donutModel1;     //扎着的面团
        public DonutStepShapingModelController donutModel2;     //麻团

        /// <summary>
        /// donut模型的初始化位置：面点室左下角
        /// </summary>
        private Vector3 donutModelInitialPosition = new Vector3( -0.746f, 0.442f, 0.634f );

        /// <summary>
        /// Holder donuts indexed by a shaping model's modelTypeIndex, so there must be an entry for
        /// every index the three models carry. Reset shrinks them to zero scale; a drop grows one
        /// and copies it onto the plate.
        /// </summary>
        public DonutController[] donutResultControllerList;
        /// <summary>
        /// Five slot positions under resultPlate for donut copies, chosen by the plate's child
        /// count; assigned only in Reset.
        /// </summary>
        private Vector3[] donutLocalPositionListOnResultPlate;
        /// <summary>
        /// Five target positions under resultPlate, one per dough piece by index; assigned only in
        /// Reset.
        /// </summary>
        private Vector3[] doughLocalPositionListOnResultPlate;

        /// <summary>
        /// Shared tweener, retargeted to whichever shaping model was dropped before each Play.
        /// </summary>
        public LDFW.Tweener.LDFWTweenPosition shapingModelPositionTweener;
        public LDFW.Tweener.LDFWTweenPosition doughFlyingToPlateTweener;

        /// <summary>
        /// Found as the GeneralParent child in Awake; the dough pieces are looked up under it by
        /// the names DoughPiece0 to DoughPiece4.
        /// </summary>
        protected Transform generalParent;

        //hint
        public Transform HintBox;
        /// <summary>
        /// The dough clone that is waiting for a shaping model in the current round. It is set just
        /// before that wait and cleared one second after the drop, so the hint helpers do nothing
        /// outside that window.
        /// </summary>
        Transform hintObjTemp;
        Vector3 hintObjTempScale = Vector3.one;

        #endregion
        #endregion
        #region  生命周期 & unity消息   
        /// <summary>
        /// Runs the base Awake first, then adds the object at SceneObjects/ganmianzhang to
        /// hiddenObjects and caches GeneralParent, which every piece lookup in MainProcedure needs.
        /// </summary>
        protected void Awake()
        {
            base.Awake();
            hiddenObjects.Add(GameObject.Find("SceneObjects/ganmianzhang"));

            generalParent = transform.Find("GeneralParent");
        }
        /// <summary>
        /// 开始流程，这里开始了主流程
        /// </summary>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <param name="callBack"></param>
        /// <returns></returns>
        public override IEnumerator StartStepProcedure(System.Action start, System.Action end, System.Action callBack)
        {
            // Rebuilt on each start; for any dessert other than Donut it stays empty after the
            // error log, so this step hands no actions to the base procedure.
            stepActionList = new List<StepActionDelegate>();

            switch ( GlobalGameState.currentDessertType )
            {
                case DessertType.Donut:
                    stepActionList.Add( MainProcedure );
                    break;
                default:
                    DebugLogger.LogError( "Current dessert doesn't require a donut step: " + GlobalGameState.currentDessertType );
                    break;
            }
            // Waits for the base coroutine, so this coroutine ends only when the whole step does.
            yield return StartCoroutine(base.StartStepProcedure(start, end, callBack));
        }

        public override void SwitchCamera()
        {
                // The duration the camera move returns is ignored here, whereas MainProcedure
                // waits on it.
                mainCameraController.MoveToDonutDoughShapingCamera(0.5f);
        }

        /// <summary>
        /// 步骤脚本重置函数
        /// </summary>
        protected override void Reset()
        {
            // Everything below restores the layout MainProcedure expects at its start, including
            // the two slot arrays it indexes.
            base.Reset();

            doughPiece0.gameObject.SetActive(false);
            doughPiece1.gameObject.SetActive(false);
            doughPiece2.gameObject.SetActive(false);
            doughPiece3.gameObject.SetActive(false);
            doughPiece4.gameObject.SetActive(false);

            // Both points are local to each object's parent; all five pieces start stacked on one
            // point, hidden until the ball is split.
            Vector3 doughPieceIndet = new Vector3(-0.105f, 0.461f, 0.397f);
            Vector3 doughBallIntet = new Vector3(-0.062f, 0.443f, 0.397f);

            doughPiece0.transform.localPosition = doughPieceIndet;
            doughPiece1.transform.localPosition = doughPieceIndet;
            doughPiece2.transform.localPosition = doughPieceIndet;
            doughPiece3.transform.localPosition = doughPieceIndet;
            doughPiece4.transform.localPosition = doughPieceIndet;

            doughBallController.transform.localPosition = doughBallIntet;

            cutLineController.gameObject.SetActive(false);

            donutModel0.transform.localPosition = donutModelInitialPosition;
            donutModel1.transform.localPosition = donutModelInitialPosition;
            donutModel2.transform.localPosition = donutModelInitialPosition;

            // Zero scale hides every holder donut until a shaping drop tweens its scale up to
            // 0.69.
            foreach (var rc in donutResultControllerList)
            {
                rc.transform.localScale = Vector3.zero;
            }

            // Slot i goes to the donut copy that brings the plate's child count to i+1; the fifth
            // slot sits on top of the other four (y 0.141 against 0.05).
            donutLocalPositionListOnResultPlate = new Vector3[] {
                new Vector3(0.097f, 0.05f, -0.096f),
                new Vector3(0.091f,0.05f,0.076f),
                new Vector3(-0.077f,0.05f,0.079f),
                new Vector3(-0.076f, 0.05f, -0.083f),
                new Vector3(0.01f, 0.141f, 0.031f)
            };

            // Indexed by dough piece number; each piece's Init in MainProcedure receives its entry
            // as its place on the plate.
            doughLocalPositionListOnResultPlate = new Vector3[] {
                new Vector3(-0.179f, 0.04f, -0.014f),
                new Vector3(-0.105f,0.04f,-0.128f),
                new Vector3(-0.096f,0.04f,-0.106f),
                new Vector3(0.02f, 0.04f, 0.055f),
                new Vector3(0.289f, 0.04f, 0.07f)
            };
        }
        #endregion
        #region 功能
        /// <summary>
        /// 程序主体之一
        /// </summary>
        /// <returns></returns>
        IEnumerator MainProcedure()
        {
            //动画延时
            yield return new WaitForSeconds(1f);

            //往面团上放麻糍
            doughBallController.Init();
            // Input raycasts are on only for the length of each interactive wait; every later
            // stage brackets its wait the same way.
            mainCameraController.SwitchPhysicsRaycaster(true);
            // Polls every 0.5 s, so the procedure can resume up to half a second after the
            // animation ends.
            while (!doughBallController.isAnimationFinished)
            {
                yield return new WaitForSeconds(0.5f);
            }
            mainCameraController.SwitchPhysicsRaycaster(false);

            //把球形的面团放到基础位置，以便后面进行分割
            doughBallController.gameObject.AddComponent<LDFW.Tweener.LDFWTweenPosition>().InitAutoDestroyComponent(
                doughBallController.transform.localPosition, 
                new Vector3(-0.062f, 0.464f, 0.354f),      //these are sorta arbitrary settings
                0.5f, 0f, true, true);
            // Waits the same 0.5 s as the tween's duration before swapping the ball out.
            yield return new WaitForSeconds(0.5f);
            //把球型的面团隐藏，用5个碎片替代，用作分割
            doughBallController.gameObject.SetActive(false);
            doughPiece0.gameObject.SetActive(true);
            doughPiece1.gameObject.SetActive(true);
            doughPiece2.gameObject.SetActive(true);
            doughPiece3.gameObject.SetActive(true);
            doughPiece4.gameObject.SetActive(true);
            // All five pieces are placed at the ball's current local position so the swap shows no
            // jump; the cut loop then spreads them apart.
            Transform doughPieceTransform = doughPiece0.transform;
            Vector3 tempPosition = doughBallController.transform.localPosition;
            doughPiece4.transform.localPosition = tempPosition;
            tempPosition = tempPosition;
            doughPiece3.transform.localPosition = tempPosition;
            tempPosition = tempPosition;
            doughPiece2.transform.localPosition = tempPosition;
            tempPosition = tempPosition;
            doughPiece1.transform.localPosition = tempPosition;
            doughPieceTransform.localPosition = tempPosition;

            //分割面点
            Vector3[] doughPieceEndPositionList = new Vector3[]
            {
                new Vector3(-0.029f, 0.464f, 0.354f),
                new Vector3(-0.046f, 0.464f, 0.354f),
                new Vector3(-0.062f, 0.464f, 0.354f),
                new Vector3(-0.080f, 0.464f, 0.354f),
                new Vector3(-0.101f, 0.464f, 0.354f)

            };

            // Four cuts move four of the five pieces; the piece left in place stays in the middle.
            for (int cutlineIndex = 0; cutlineIndex < 4; cutlineIndex++)
            {
                cutLineController.SetPosition(cutlineIndex);
                cutLineController.gameObject.SetActive(true);
                cutLineController.canDrag = true;
                // Cleared before the raycaster is enabled so that a success left from the previous
                // cut cannot end this wait at once.
                cutLineController.isLastDragSuccessful = false;
                mainCameraController.SwitchPhysicsRaycaster(true);      //接收指向本步骤控制器的穿越信号

                while (true)
                {
                    if (cutLineController.isLastDragSuccessful)
                    {
                        mainCameraController.SwitchPhysicsRaycaster(false);
                        break;
                    }
                    else
                    {
                        yield return new WaitForSeconds(0.5f);
                    }
                }
                if ( cutlineIndex == 4 ) break;
                // Maps cut to piece as 0→0, 1→1, 2→4, 3→3, so piece 2 never moves. It keeps the
                // ball's spot, which entry 2 of the end list (x -0.062) matches. Pieces 0 and 1 go
                // to x -0.029 and -0.046, and pieces 4 and 3 to -0.101 and -0.080.
                int pieceIndex = cutlineIndex;
                if (cutlineIndex == 2)
                    pieceIndex = 4;
                else if (cutlineIndex == 3)
                    pieceIndex = 3;

                cutLineController.isLastDragSuccessful = false;
                cutLineController.gameObject.SetActive(false);

                // Looked up by name under generalParent, so the pieces must sit there named
                // DoughPiece0 to DoughPiece4; a missing one makes Find return null and the next
                // line throw.
                Transform targetDoughPiece = generalParent.Find("DoughPiece" + pieceIndex.ToString());
                targetDoughPiece.gameObject.AddComponent<LDFW.Tweener.LDFWTweenPosition>().Init(targetDoughPiece.localPosition, doughPieceEndPositionList[pieceIndex], 0.5f);
                SoundManager.Instance.PlaySound("05008");

                yield return new WaitForSeconds(0.5f);
            }

            //re-parent 5 dough pieces to result plate, and initialize them for dragging
            yield return new WaitForSeconds(mainCameraController.MoveToDonutDoughShaping2Camera(0.5f));

            // The plate's own position tween slides it in here; the same tween is played in
            // reverse once all pieces are placed.
            resultPlate.GetComponent<LDFW.Tweener.LDFWTweenPosition>().Play();

            // One flag per piece, each set by that piece's Init callback; the loop below waits for
            // all five, in any order.
            bool[] doughPieceStatusList = new bool[5];

            // Each piece gets the plate as its destination, its slot from
            // doughLocalPositionListOnResultPlate and 1.2 times its current scale.
            doughPiece0.Init(() => { doughPieceStatusList[0] = true; }, resultPlate, doughLocalPositionListOnResultPlate[0], doughPiece0.transform.localScale * 1.2f, Vector3.zero);
            doughPiece1.Init(() => { doughPieceStatusList[1] = true; }, resultPlate, doughLocalPositionListOnResultPlate[1], doughPiece1.transform.localScale * 1.2f, Vector3.zero);
            doughPiece2.Init(() => { doughPieceStatusList[2] = true; }, resultPlate, doughLocalPositionListOnResultPlate[2], doughPiece2.transform.localScale * 1.2f, Vector3.zero);
            doughPiece3.Init(() => { doughPieceStatusList[3] = true; }, resultPlate, doughLocalPositionListOnResultPlate[3], doughPiece3.transform.localScale * 1.2f, Vector3.zero);
            doughPiece4.Init(() => { doughPieceStatusList[4] = true; }, resultPlate, doughLocalPositionListOnResultPlate[4], doughPiece4.transform.localScale * 1.2f, Vector3.zero);

            mainCameraController.SwitchPhysicsRaycaster(true);      //接收指向本步骤控制器的穿越信号

            while (true)
            {
                if (doughPieceStatusList[0] && doughPieceStatusList[1] && doughPieceStatusList[2]
                    && doughPieceStatusList[3] && doughPieceStatusList[4])
                {
                    mainCameraController.SwitchPhysicsRaycaster(false);     //停止接收指向本步骤控制器的穿越信号

                    // Calling SetAsLastSibling in index order leaves the five pieces as the last
                    // children of their parent, ordered 0 to 4, whatever order they were placed
                    // in.
                    doughPiece0.transform.SetAsLastSibling();
                    doughPiece1.transform.SetAsLastSibling();
                    doughPiece2.transform.SetAsLastSibling();
                    doughPiece3.transform.SetAsLastSibling();
                    doughPiece4.transform.SetAsLastSibling();
                    break;
                }
                else
                {
                    // Polls every frame here, unlike the 0.5 s polls of the earlier stages.
                    yield return null;
                }
            }

            //定型阶段1: clip the dought

            yield return new WaitForSeconds(0.5f);
            resultPlate.GetComponent<LDFW.Tweener.LDFWTweenPosition>().PlayReverse();
            yield return new WaitForSeconds(0.5f);
            yield return new WaitForSeconds(mainCameraController.MoveToDonutShapingCamera(0.5f));
            // Slides the three shaping models in one after another.
            DisplayShappingModels();
            yield return new WaitForSeconds(1f);

            Vector3[] shappingModelEndPositionList = new Vector3[] {
                new Vector3(-0.304f, 0.464f, 0.395f),
                new Vector3(-0.19f,0.464f,0.395f),
                new Vector3(-0.066f,0.464f,0.395f),
                new Vector3(0.041f, 0.464f, 0.395f),
                new Vector3(0.152f, 0.464f, 0.395f)
            };

            // Moves all five pieces off the plate, so from here on the plate's child count counts
            // only donut copies, which the slot lookup in OnDonutShappingModelDroppedToDouph
            // relies on.
            for (int i = 0; i < 5; i++)
            {
                Transform plateDoughPiece = resultPlate.Find("DoughPiece" + i);
                plateDoughPiece.SetParent(generalParent);
                plateDoughPiece.localPosition = new Vector3(-0.304f, 1.022f, 0.308f);
            }
            // From here on, each time the HintBox position tween ends, the plate returns to
            // HintBox's parent, which undoes RockResultPlate. The listener is added once, before
            // the rounds.
            HintBox.GetComponent<LDFW.Tweener.LDFWTweenPosition>().tweenEndEvent.AddListener(ClearHintResultPlate);
            //DonutShappingModel drag-drop to douphPiece pairs
            for (int modelIndexA = 0; modelIndexA < 5; modelIndexA++)
            {
                DonutStepShapingModelController oldModelController = null;

                // Each round clones the piece named DoughPiece2 and leaves the original in place,
                // so the same piece serves all five rounds.
                var doughA = generalParent.Find("DoughPiece2");
                var doughTransform = Object.Instantiate(doughA.gameObject).transform;

                //disable drag & drop
                Object.Destroy(doughTransform.GetComponent<DonutStepDoughPieceController>());
                // The clone keeps its collider enabled because the shaping models use it as their
                // drop target; its drag controller is destroyed so the clone itself cannot be
                // dragged.
                var doughCollider = doughTransform.GetComponent<Collider>();
                doughCollider.enabled = true;
                doughTransform.localScale = Vector3.one * 0.63f;
                // Only entry 2 of shappingModelEndPositionList is read, so every round's clone
                // heads to x -0.066.
                var doughTransformTweener = doughTransform.gameObject.AddComponent<LDFW.Tweener.LDFWTweenPosition>().Init(
                    doughTransform.localPosition, shappingModelEndPositionList[2], 0.5f) as LDFW.Tweener.LDFWTweenPosition;
                yield return new WaitForSeconds(0.5f);

                // Only the first round waits longer and moves the plate to (-0.277, 0.489, 0.277).
                if (modelIndexA == 0)
                {
                    yield return new WaitForSeconds(0.5f);
                    resultPlate.gameObject.AddComponent<LDFW.Tweener.LDFWTweenPosition>().InitAutoDestroyComponent(
                        resultPlate.localPosition, new Vector3(-0.277f, 0.489f, 0.277f), 0.5f, 0f, true, true
                        );
                }

                // Shared by the three callbacks below; the drop handler then disables all three
                // model colliders, so one model sets it and records itself in oldModelController.
                bool isShappingModelDraggedToDough = false;

                // All three models get the clone's collider as target and the same callback body.
                donutModel0.Init(doughTransform.GetComponent<Collider>(), (modelController) =>
                {
                    oldModelController = modelController;
                    OnDonutShappingModelDroppedToDouph(doughTransform, oldModelController);
                    isShappingModelDraggedToDough = true;
                }, null); 

                donutModel1.Init(doughTransform.GetComponent<Collider>(), (modelController) =>
                {
                    oldModelController = modelController;
                    OnDonutShappingModelDroppedToDouph(doughTransform, oldModelController);
                    isShappingModelDraggedToDough = true;
                }, null);
                donutModel2.Init(doughTransform.GetComponent<Collider>(), (modelController) =>
                {
                    oldModelController = modelController;
                    OnDonutShappingModelDroppedToDouph(doughTransform, oldModelController);
                    isShappingModelDraggedToDough = true;
                }, null);

                // Exposes the clone to the hint helpers for the length of this wait.
                hintObjTemp = doughTransform;
                hintObjTempScale = doughTransform.localScale;
                mainCameraController.SwitchPhysicsRaycaster(true);      //接收指向本步骤控制器的穿越信号
                while (true)
                {
                    if (isShappingModelDraggedToDough)
                    {
                        mainCameraController.SwitchPhysicsRaycaster(false);     //停止接收指向本步骤控制器的穿越信号

                        SoundManager.Instance.PlaySound("05009");
                        break;
                    }
                    else
                    {
                        yield return null;
                    }
                }

                yield return new WaitForSeconds(1f);
                hintObjTemp = null;
                // oldModelController is non-null here because the loop above exits only after a
                // callback has assigned it.
                oldModelController.OpenModel();
                yield return new WaitForSeconds(0.5f);
                oldModelController.BackToInitialPosition();
                // The round's donut is chosen by the dropped model's modelTypeIndex, so dropping
                // the same model in two rounds reuses the same holder donut.
                var donutController = donutResultControllerList[oldModelController.modelTypeIndex];

                // The click hint on the holder donut is wired to RockResultPlate only in the first
                // round.
                if (modelIndexA == 0)
                {
                    yield return new WaitForSeconds(0.4f);

                    donutController.ResetClickHint(() => 
                        RockResultPlate()
                    );
                }

                mainCameraController.SwitchPhysicsRaycaster(true);      //接收指向本步骤控制器的穿越信号
                while (true)
                {
                    // The round ends on the holder donut's idDroppedSuccessfuly flag, polled every
                    // frame.
                    if (donutController.idDroppedSuccessfuly)
                    {
                        mainCameraController.SwitchPhysicsRaycaster(false);     //停止接收指向本步骤控制器的穿越信号

                        yield return new WaitForSeconds(0.5f);
                        break;
                    }
                    else
                    {
                        yield return null;
                    }
                }
            }
            //hide donutModels
            HideShappingModels();

            // Moves the filled plate to (-0.068, 0.469, 0.398).
            resultPlate.gameObject.AddComponent<LDFW.Tweener.LDFWTweenPosition>().InitAutoDestroyComponent(
                resultPlate.localPosition, new Vector3(-0.068f, 0.469f, 0.398f), 0.5f, 0f, true, true);
            SoundManager.Instance.PlaySound("03006");

            yield return new WaitForSeconds(1f);

            // A new root at the plate's world position; SetParent below keeps each donut's world
            // position, so the layout on the plate is preserved.
            Transform donutResultParent = new GameObject("DonutResult").transform;
            donutResultParent.position = resultPlate.position;

            // Takes child 0 each time because reparenting removes it from the plate; the loop
            // moves one donut per frame until the plate is empty.
            while (resultPlate.childCount > 0)
            {
                var donutResult = resultPlate.GetChild(0);
                donutResult.SetParent(donutResultParent);

                Object.Destroy(donutResult.GetComponent<Collider>());
                // The name comes from DonutController before that component is destroyed; a child
                // without one would make this line throw.
                donutResult.name = donutResult.GetComponent<DonutController>().donutIndex.ToString();
                Object.Destroy(donutResult.GetComponent<DonutController>());
                // Removes every tween component, including those added to the holder donut before
                // it was copied.
                var tweeners = donutResult.GetComponents<LDFW.Tweener.LDFWTweenBase>();
                foreach (var tweener in tweeners)
                {
                    Object.Destroy(tweener);
                }
                yield return null;
            }

            // cachedTransform is inherited; the stripped donuts are left in it under the new root.
            cachedTransform = donutResultParent;
        }
        #endregion
        #region 回调

        /// <summary>
        /// Plays a sound and slides the three models to x 0.104, -0.082 and -0.270 with 0, 0.2 and
        /// 0.4 s delays, so they arrive one after another.
        /// </summary>
        void DisplayShappingModels()
        {
            SoundManager.Instance.PlaySound("03006");
            donutModel0.gameObject.AddComponent<LDFW.Tweener.LDFWTweenPosition>().InitAutoDestroyComponent(
                donutModel0.transform.localPosition, new Vector3(0.104f, 0.465f, 0.634f),       //arbitrary setting
                0.5f, 0f, true, true);
            donutModel1.gameObject.AddComponent<LDFW.Tweener.LDFWTweenPosition>().InitAutoDestroyComponent(
                donutModel1.transform.localPosition, new Vector3(-0.082f, 0.465f, 0.634f),
                0.5f, 0.2f, true, true);
            donutModel2.gameObject.AddComponent<LDFW.Tweener.LDFWTweenPosition>().InitAutoDestroyComponent(
                donutModel2.transform.localPosition, new Vector3(-0.270f, 0.465f, 0.634f),
                0.5f, 0.4f, true, true);
        }

        /// <summary>
        /// Reverses DisplayShappingModels: the same stagger in the opposite order, model 2 first,
        /// back to donutModelInitialPosition.
        /// </summary>
        void HideShappingModels()
        {
            SoundManager.Instance.PlaySound("03006");

            donutModel2.gameObject.AddComponent<LDFW.Tweener.LDFWTweenPosition>().InitAutoDestroyComponent(
                donutModel2.transform.localPosition, donutModelInitialPosition,
                0.5f, 0f, true, true);
            donutModel1.gameObject.AddComponent<LDFW.Tweener.LDFWTweenPosition>().InitAutoDestroyComponent(
                donutModel1.transform.localPosition, donutModelInitialPosition,
                0.5f, 0.2f, true, true);
            donutModel0.gameObject.AddComponent<LDFW.Tweener.LDFWTweenPosition>().InitAutoDestroyComponent(
                donutModel0.transform.localPosition, donutModelInitialPosition,
                0.5f, 0.4f, true, true);
        }

        /// <summary>
        /// Runs once per round from a model's drop callback. It plays the shared tweener on the
        /// dropped model, sinks the dough clone 0.1 after 0.3 s and disables all three model
        /// colliders. It then grows that model's holder donut from zero to 0.69 scale, and when the
        /// growth ends the donut is readied for a drop onto the plate's collider.
        /// </summary>
        void OnDonutShappingModelDroppedToDouph(Transform douphPiece, DonutStepShapingModelController modelController)
        {
            shapingModelPositionTweener.targetTransform = modelController.transform;
            shapingModelPositionTweener.Play();
            douphPiece.gameObject.AddComponent<LDFW.Tweener.LDFWTweenPosition>().InitAutoDestroyGO(
                     douphPiece.localPosition, douphPiece.localPosition - new Vector3(0f, 0.1f, 0f), 0.2f, 0.3f, true, true);
            SoundManager.Instance.PlaySound("03016");
            // With every model collider off, a second model cannot be dropped on the same clone.
            donutModel0.selfCollider.enabled = false;
            donutModel1.selfCollider.enabled = false;
            donutModel2.selfCollider.enabled = false;
            var donut = donutResultControllerList[modelController.modelTypeIndex];
            donut.gameObject.AddComponent<LDFW.Tweener.LDFWTweenScale>().InitWithEndEvent(Vector3.zero, Vector3.one * 0.69f, 0.2f, 0.3f, () =>
            {
                // The drop callback hides the holder and places a 0.8-scale copy on the plate
                // instead, so the same holder can serve a later round.
                donut.Init(resultPlate.GetComponent<Collider>(), () =>
                {
                    donut.transform.localScale = Vector3.zero;      //hide result on holder
                    donut.selfCollider.enabled = false;

                    // The copy keeps its DonutController, which the final cleanup reads for
                    // donutIndex.
                    var tempDonut = Object.Instantiate(donut.gameObject).transform;
                    tempDonut.SetParent(resultPlate);
                    tempDonut.localScale = Vector3.one * 0.8f;

                    // The slot is the plate's child count minus one after the copy joins. With the
                    // dough pieces already moved off, the first copy makes the count 1 and takes
                    // slot 0 at (0.097, 0.05, -0.096), and the fifth takes slot 4 on top. Each
                    // copy starts 0.4 higher and drops in over 0.2 s; any extra child shifts the
                    // slot, and a sixth runs past the array.
                    tempDonut.localPosition = new Vector3(0f, 0.4f, 0f) + donutLocalPositionListOnResultPlate[resultPlate.childCount - 1];
                    //"local"
                    tempDonut.gameObject.AddComponent<LDFW.Tweener.LDFWTweenPosition>().InitAutoDestroyComponent(
                        tempDonut.localPosition,
                        donutLocalPositionListOnResultPlate[resultPlate.childCount - 1], 0.2f, 0f, true, true
                        );
                    SoundManager.Instance.PlaySound("05016");
                });
            }, true);
        }

        /// <summary>
        /// Returns if the plate is already under HintBox, so repeated clicks do not restart the
        /// tween. Otherwise it parents the plate under HintBox and plays the position tween, and
        /// the listener added in MainProcedure hands the plate back when that tween ends.
        /// </summary>
        void RockResultPlate()
        {
            if (resultPlate.parent == HintBox)
                return;
            resultPlate.parent = HintBox;
            HintBox.GetComponent<LDFW.Tweener.LDFWTweenPosition>().Play();
            SoundManager.Instance.PlaySound("02007");
        }

        /// <summary>
        /// Parents the current dough clone under HintBox and plays HintBox's scale tween, so the
        /// clone scales with it; the end listener, replaced on each call, returns the clone to
        /// HintBox's parent. Does nothing when no clone is waiting or it is already under HintBox.
        /// </summary>
        void ScaleHintTemptObj()
        {
            if (hintObjTemp == null)
                return;
            if (hintObjTemp.parent == HintBox)
                return;
            hintObjTemp.parent = HintBox;
            var tweenerBase = HintBox.GetComponent<LDFW.Tweener.LDFWTweenScale>();
            tweenerBase.tweenEndEvent.RemoveAllListeners();
            tweenerBase.tweenEndEvent.AddListener(() => {
                if (hintObjTemp != null)
                    hintObjTemp.parent = HintBox.parent;
            });
            tweenerBase.Play();
        }

        /// <summary>
        /// Pauses the scale tween, moves the clone back under generalParent and restores the 0.63
        /// scale MainProcedure gave it.
        /// </summary>
        void StopHintTemptObj()
        {
            if (hintObjTemp == null)
                return;

            var tweener = HintBox.GetComponent<LDFW.Tweener.LDFWTweenScale>();

            tweener.PauseTweener();

            hintObjTemp.SetParent(generalParent);
            hintObjTemp.localScale = Vector3.one * 0.63f;
        }

        /// <summary>
        /// End listener of the HintBox position tween; undoes RockResultPlate.
        /// </summary>
        void ClearHintResultPlate()
        {
            resultPlate.parent = HintBox.parent;
        }

        /// <summary>
        /// Plays the plate's position tween forward for true and in reverse for false, with a sound
        /// either way.
        /// </summary>
        void SwitchResultPlate(bool state)
        {
            var source = SoundManager.Instance.PlaySoundSource("03006");
            if (state)
            {
                resultPlate.GetComponent<LDFW.Tweener.LDFWTweenPosition>().Play();
            }
            else
            {
                resultPlate.GetComponent<LDFW.Tweener.LDFWTweenPosition>().PlayReverse();
            }
        }
        #endregion
    }
}
