/*
 * Runs one dessert's cooking session as a chain of coroutines. A subclass fills
 * cookingStepCoroutineList in AddCookingStepsCoroutines. StartCookingProcess then runs each entry
 * to completion in order, and each entry loads a step controller prefab from Resources and runs
 * its procedure. Steps pass the food object along through stepResultTransform, using
 * SetStepResultTransform and GetStepResultTransform. After the last step the result is detached
 * and kept across scene loads. Donut and egg tart pieces are then regrouped, a pushed dessert is
 * recorded, and the dessert is served before the garden scene loads.
 */
using Talmenix.baking;
using Talmenix.Product;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using BakingCommon;

namespace KitchenScene
{
    public abstract class CookingController : MonoBehaviour
    {
        public bool isCookingProcessFinished;
        public KitchenSceneGameManager gameManager;

        /// <summary>
        /// Holds the process iterator; StartCookingProcess refuses to start another while this is
        /// non-null.
        /// </summary>
        protected IEnumerator currentCookingProcess;
        public CookingStepController currentCookingStepController;
        protected KitchenSceneUICanvasController uiCanvasController;
        /// <summary>
        /// Iterators that do not start until the loop reaches them. An iterator can run only once,
        /// so AddCookingStepsCoroutines rebuilds the list on each start.
        /// </summary>
        protected List<IEnumerator> cookingStepCoroutineList;
        protected int currentStepIndex;

        /// <summary>
        /// Prefix of every Resources path below, trailing slash included, so
        /// "StirStep/[StirStepController]" becomes "KitchenScene/StirStep/[StirStepController]".
        /// </summary>
        private static string kitchenSceneResourceDir = "KitchenScene/";

        /// <summary>
        /// Resources paths of the step controller prefabs, set by the constructor; subclasses pick
        /// their steps by passing these to LoadCookingStepControllerAndStartCookingStep.
        /// </summary>
        protected string cuttingBoardControllerLocation;
        protected string stirControllerLocation;
        protected string pastryMoldsControllerLocation;
        protected string eggTartShapingControllerLocaltion;
        protected string bakingStepControllerLocaltion;
        protected string mixerStepControllerLocaltion;
        protected string fryStepControllerLocaltion;
        protected string freezerStepControllerLocaltion;
        protected string doughAirHoleStepControllerLocaltion;
        protected string pourOutStepControllerLocaltion;
        protected string extraIngredientStepControllerLocation;
        protected string rollDoughStepStepControllerLocation;
        protected string boilStepControllerLocation;
        protected string pizzaStepControllerLocaltion;
        protected string brushStepControllerLocation;
        protected string dounutStepControllerLocation;
        protected string puddingStepControllerLocation;
        protected string fanStepControllerLocation;

        public Transform stepResultTransform;

        protected CookingController()
        {
            cuttingBoardControllerLocation = kitchenSceneResourceDir + "CuttingStep/[CuttingStepController]";
            stirControllerLocation = kitchenSceneResourceDir + "StirStep/[StirStepController]";
            pastryMoldsControllerLocation = kitchenSceneResourceDir + "PastryMoldsStep/[PastryMoldsStepController]";
            eggTartShapingControllerLocaltion = kitchenSceneResourceDir + "EggTartStep/[EggTartStepController]";
            bakingStepControllerLocaltion = kitchenSceneResourceDir + "BakingStep/[BakingStepController]";
            mixerStepControllerLocaltion = kitchenSceneResourceDir + "MixerStep/[MixerStepController]";
            fryStepControllerLocaltion = kitchenSceneResourceDir + "FryStep/[FryStepController]";
            freezerStepControllerLocaltion = kitchenSceneResourceDir + "FreezerStep/[FreezerStepController]";
            doughAirHoleStepControllerLocaltion = kitchenSceneResourceDir + "DoughAirHoleStep/[DoughAirHoleStepController]";
            pourOutStepControllerLocaltion = kitchenSceneResourceDir + "PourOutStep/[PourOutStepController]";
            extraIngredientStepControllerLocation = kitchenSceneResourceDir + "ExtraIngredientStep/[ExtraIngredientStepController]";
            rollDoughStepStepControllerLocation = kitchenSceneResourceDir + "RollDoughStep/[RollDoughStepController]";
            boilStepControllerLocation = kitchenSceneResourceDir + "BoilStep/[BoilStepController]";
            pizzaStepControllerLocaltion = kitchenSceneResourceDir + "PizzaStep/[PizzaStepController]";
            brushStepControllerLocation = kitchenSceneResourceDir + "BrushStep/[BrushStepController]";
            dounutStepControllerLocation = kitchenSceneResourceDir + "DonutStep/[DonutStepController]";
            puddingStepControllerLocation = kitchenSceneResourceDir + "PuddingStep/[PuddingStepController]";
            fanStepControllerLocation = kitchenSceneResourceDir + "FanStep/[FanStepController]";
        }

        /// <summary>
        /// Both lookups use as casts, so a field stays null if the current manager or canvas is of
        /// another type.
        /// </summary>
        void Awake()
        {
            gameManager = BaseGameManager.CurrentGameManager as KitchenSceneGameManager;
            uiCanvasController = BaseUICanvasController.CurrentCanvasController as KitchenSceneUICanvasController;
        }

        public void StartCookingProcess()
        {
            // Returns early with a log whenever an iterator is already stored, so two step chains
            // are never started together on this controller.
            if (currentCookingProcess != null)
            {
                DebugLogger.Log("Last cooking process was not finished", gameObject);
                return;
            }

            isCookingProcessFinished = false;
            AddCookingStepsCoroutines();

            var ienum = StartCookingProcessCoroutine();
            currentCookingProcess = ienum;
            StartCoroutine(ienum);
        }

        protected abstract void AddCookingStepsCoroutines();

        void Update()
        {
        }

        /// <summary>
        /// Runs the list from startingIndex, with 0 meaning every step. Each step is nested, so the
        /// next one begins only after the previous one yields its last value. The banner ad is
        /// shown for the whole session and hidden at the end.
        /// </summary>
        protected IEnumerator StartCookingProcessCoroutine(int startingIndex = 0)
        {
            currentStepIndex = startingIndex;

            GlobalGameState.shouldShowAd = true;

            BannerAD.Show(ADPosition.top);

            Singleton<MiaoMiaoController>.Instance.gameObject.SetActive(false);

            while (currentStepIndex < cookingStepCoroutineList.Count)
            {
                // The mask plays before each step and once more after the last, so four steps play
                // it five times.
                Singleton<QiQiMaskController>.Instance.PlayQiQiMask();

                yield return StartCoroutine(cookingStepCoroutineList[currentStepIndex]);

                // Clears indications left by the finished step before the next one starts.
                uiCanvasController.indicationPanelController.StopAllIndications();

                currentStepIndex++;
            }

            Singleton<QiQiMaskController>.Instance.PlayQiQiMask();
            yield return new WaitForSeconds(1f);

            // Unity keeps only root objects across scene loads, so the result is detached from
            // this controller before DontDestroyOnLoad.
            stepResultTransform.SetParent(null);
            stepResultTransform.name = GlobalGameState.dessertResultName;
            DontDestroyOnLoad(stepResultTransform.gameObject);

            // Wraps each donut piece in a new parent that copies the piece's local position,
            // rotation and scale; the piece then sits 0.035 below that parent's origin. Wrappers
            // are inserted as first sibling, so on pass i the first i children are wrappers and
            // the next piece is at index i. With pieces A and B the children go [A,B], [W0,B],
            // [W1,W0].
            if (GlobalGameState.currentDessertType == DessertType.Donut)
            {
                for (int i = 0; i < stepResultTransform.childCount; i++)
                {
                    var newparent = new GameObject("DessertPieceParent" + i);

                    var tp = newparent.transform;
                    var currentParent = stepResultTransform.GetChild(i);

                    tp.SetParent(stepResultTransform);
                    tp.SetAsFirstSibling();

                    tp.localPosition = currentParent.localPosition;
                    tp.localEulerAngles = currentParent.localEulerAngles;
                    tp.localScale = currentParent.localScale;

                    currentParent.SetParent(tp);
                    currentParent.localPosition = new Vector3(0f, -0.035f, 0f);
                }
            }
            else if (GlobalGameState.currentDessertType == DessertType.EggTart)
            {

                // Inverts each pair: the first grandchild becomes top level and its former parent
                // hangs under it, with world poses kept. Every top-level child needs a child of
                // its own, or GetChild(0) fails. With A holding a and B holding b, [A,B] becomes
                // [a,B], then [b,a].
                for (int i = 0; i < stepResultTransform.childCount; i++)
                {
                    var currentParent = stepResultTransform.GetChild(i);
                    var subChildTrans = currentParent.GetChild(0);

                    subChildTrans.SetParent(stepResultTransform);
                    subChildTrans.SetAsFirstSibling();

                    currentParent.SetParent(subChildTrans);
                }

            }

            if (GlobalGameState.isCookingPushedDessert)
            {
                PlayerPrefsManager.SetLastPushDessert(GlobalGameState.currentDessertType);
                PlayerPrefsManager.SetUnlockDessert((int)GlobalGameState.currentDessertType);
            }

            GlobalGameState.isCurrentlyCooking = false;
            GlobalGameState.isCookingPushedDessert = false;
            gameManager.OnCurrentDessertCookingProcessFinished();
            Singleton<MiaoMiaoController>.Instance.gameObject.SetActive(true);
            // The garden scene loads only from this callback, so it waits until ServeDessert
            // invokes it.
            Singleton<MiaoMiaoController>.Instance.ServeDessert(stepResultTransform, () =>
            {
                SceneManager.Ins.LoadScene(SceneType.Garden, 0.5f);
            });

            GlobalGameState.shouldShowAd = false;

            BannerAD.Hide();
        }

        /// <summary>
        /// Waits one second, then instantiates the prefab at controllerLocation under this
        /// controller with zero world position, zero local rotation and unit scale. It then
        /// switches to that step's camera and runs its StartStepProcedure to completion. The prefab
        /// must carry a CookingStepController.
        /// </summary>
        protected IEnumerator LoadCookingStepControllerAndStartCookingStep(string controllerLocation, System.Action startAction, System.Action endAction, System.Action callBackAction)
        {
            yield return new WaitForSeconds(1.0f);
            DebugLogger.Log("-----------------------------------------------------Starting step controller: " + controllerLocation, gameObject);
            var tempGameObject = CommonFunctions.InstantiateResourceAtDefaultPosition(controllerLocation).gameObject;
            tempGameObject.SetActive(true);
            // Setting parent keeps the world pose, which is why position and rotation are reset
            // right after.
            tempGameObject.transform.parent = transform;
            tempGameObject.transform.position = Vector3.zero;
            tempGameObject.transform.localScale = Vector3.one;
            tempGameObject.transform.localEulerAngles = Vector3.zero;

            currentCookingStepController = tempGameObject.GetComponent<CookingStepController>();
            currentCookingStepController.SwitchCamera();

            yield return StartCoroutine(currentCookingStepController.StartStepProcedure(startAction, endAction, callBackAction));
        }

        /// <summary>
        /// Ignores null. A different previous result is destroyed first, while passing the current
        /// one again only re-parents it. The result is then parented here and moved to world (0,
        /// 100, 0).
        /// </summary>
        public void SetStepResultTransform(Transform trans)
        {
            if (trans == null)
                return;

            if (stepResultTransform != null && stepResultTransform != trans)
                Destroy(stepResultTransform.gameObject);

            stepResultTransform = trans;
            stepResultTransform.SetParent(transform);
            stepResultTransform.position = new Vector3(0, 100f, 0);
        }

        /// <summary>
        /// Returns the stored result. When none is set, it instantiates a fresh Test prefab for
        /// Pudding, Donut, EggTart, Cookie or Bread without storing it, so each such call makes a
        /// new object. Other types log an error and return null.
        /// </summary>
        public Transform GetStepResultTransform()
        {
            if (stepResultTransform == null)
            {
                DebugLogger.Log("*********上个步骤 food 空********");

                switch (GlobalGameState.currentDessertType)
                {
                    case DessertType.Pudding:
                        return CommonFunctions.InstantiateResourceAtDefaultPosition(kitchenSceneResourceDir + "Test/PuddingTest");
                    case DessertType.Donut:
                        return CommonFunctions.InstantiateResourceAtDefaultPosition(kitchenSceneResourceDir + "Test/Dounts");
                    case DessertType.EggTart:
                        return CommonFunctions.InstantiateResourceAtDefaultPosition(kitchenSceneResourceDir + "Test/EggTartBaking");
                    case DessertType.Cookie:
                        return CommonFunctions.InstantiateResourceAtDefaultPosition(kitchenSceneResourceDir + "Test/Cookie");
                    case DessertType.Bread:
                        return CommonFunctions.InstantiateResourceAtDefaultPosition(kitchenSceneResourceDir + "Test/DoughResult");
                    default:
                        Debug.LogError("上个步骤未添加");
                        return null;
                }
            }

            return stepResultTransform;
        }
    }
}
