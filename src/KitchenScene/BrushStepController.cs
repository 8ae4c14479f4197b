/*
 * Runs the icing ("brush") stage of the kitchen scene for bread or donuts as a chain of
 * coroutines. StartStepProcedure picks a main procedure by the current dessert type, and the base
 * class runs it. The main procedure brushes chocolate onto the pastry until polled progress passes
 * a threshold, then hands over to its extra-ingredient coroutine. resultParent, shadow and the
 * bowl are shared state that each coroutine repositions, and the bread path replaces resultParent
 * with a new object. Each extra-ingredient coroutine ends by setting cachedTransform to the
 * finished pastry, and Reset undoes the scene changes.
 */
using BakingCommon;
using LDFW.Tweener;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace KitchenScene
{
    /// <summary>
    /// 裱花环节的控制脚本
    /// </summary>
    public class BrushStepController : CookingStepController
    {
        public Transform breadMaterial;
        protected Transform generalParent;
        protected Transform resultParent;
        protected Transform resultPlate;
        protected Transform shadow;
        protected BrushBowlController chocolateBowl;
        protected BrushStepBrushController brushController;

        /// <summary>
        /// Per-donut brush thresholds, indexed by the integer parsed from each donut's name in
        /// DonutMainProcedure. Only indices 0, 1 and 2 exist, so any other name index throws when
        /// it is looked up.
        /// </summary>
        private float[] donutTargetBrushProgress = new float[] { 0.28f, 0.33f, 0.22f };

        /// <summary>
        /// Finds the step's hierarchy by fixed child names, so a renamed or missing child gives a
        /// null reference here or on first use.
        /// </summary>
        protected void Awake()
        {
            // The base Awake runs first so that the inherited hiddenObjects list is ready before
            // the scene objects are added to it.
            base.Awake();

            generalParent = transform.Find("GeneralParent");
            resultParent = generalParent.Find("ResultParent");
            resultPlate = generalParent.Find("ResultPlate");
            shadow = generalParent.Find("Shadow");
            chocolateBowl = generalParent.Find("ChocolateBowl").GetComponent<BrushBowlController>();
            brushController = chocolateBowl.transform.Find("Brush").GetComponent<BrushStepBrushController>();

            // GameObject.Find returns null when no active object has this path, and that null is
            // then added to the list.
            hiddenObjects.Add(GameObject.Find("SceneObjects/ganmianzhang"));
            hiddenObjects.Add(GameObject.Find("SceneObjects/mianfen"));
            hiddenObjects.Add(GameObject.Find("SceneObjects/ganmianzhang"));
        }

        /// <summary>
        /// The list is rebuilt on each call so that only one main procedure for the current dessert
        /// runs. An unsupported type is logged and leaves the list empty before the base procedure
        /// is started.
        /// </summary>
        public override IEnumerator StartStepProcedure(Action start, Action end, Action callBack)
        {
            stepActionList = new List<StepActionDelegate>();
            switch (GlobalGameState.currentDessertType)
            {
                case DessertType.Bread:
                    stepActionList.Add(BreadMainProcedure);
                    break;
                case DessertType.Donut:
                    stepActionList.Add(DonutMainProcedure);
                    break;
                default:
                    DebugLogger.LogError("Current dessert doesn't require a brush step: " + GlobalGameState.currentDessertType);
                    break;
            }
            yield return StartCoroutine(base.StartStepProcedure(start, end, callBack));
        }

        /// <summary>
        /// Only bread and donut have brush cameras; any other dessert type leaves the camera where
        /// it is.
        /// </summary>
        public override void SwitchCamera()
        {
            switch (GlobalGameState.currentDessertType)
            {
                case DessertType.Bread:
                    mainCameraController.MoveToBreadBrushCamera(0.5f);
                    break;
                case DessertType.Donut:
                    mainCameraController.MoveToDonutBrushCamera(0.5f);
                    break;
            }
        }

        /// <summary>
        /// Puts the step back to its idle layout. After the bread path, resultParent refers to the
        /// bread result object, so that object's children are the ones destroyed here.
        /// </summary>
        protected override void Reset()
        {
            base.Reset();
            resultParent.DestroyAllChildren();
            chocolateBowl.transform.localPosition = new Vector3(-0.707f, 0.048f, 0.248f);
            resultPlate.gameObject.SetActive(false);
            shadow.gameObject.SetActive(false);
        }

        private IEnumerator BreadMainProcedure()
        {
            // Slides the bowl in over 0.5 s. The wait below matches that duration so the brush is
            // set up only after the bowl arrives.
            chocolateBowl.GetComponent<LDFWTweenPosition>().Init(new Vector3(-0.276f, 0.048f, 0.150f), new Vector3(-0.204f, 0.048f, 0.114f), 0.5f);
            resultParent.localPosition = new Vector3(-0.018f, 0.035f, -0.062f);
            resultParent.localEulerAngles = new Vector3(-22f, 0f, 0f);
            resultParent.localScale = Vector3.one;

            yield return new WaitForSeconds(0.5f);

            brushController.Init(chocolateBowl);

            // The local breadMaterial here is the loaded prefab root, not the public field of the
            // same name.
            var breadMaterial = CommonFunctions.InstantiateResourceAtDefaultPosition("KitchenScene/BrushStep/BreadBakingResult1");
            breadMaterial.SetParent(resultParent);
            breadMaterial.localPosition = Vector3.zero;
            breadMaterial.localScale = Vector3.one * 1.3f;
            breadMaterial.localEulerAngles = new Vector3(0f, 0f, 0f);

            shadow.gameObject.SetActive(true);
            shadow.localPosition = new Vector3(-0.011f, 0.024f, -0.094f);
            shadow.localEulerAngles = Vector3.zero;
            // Each pass sets up and then reparents child 0, so the next piece becomes child 0 and
            // the loop ends when the root is empty. Every child must carry
            // BreadBrushIngredientController.
            while (breadMaterial.childCount > 0)
            {
                breadMaterial.GetChild(0).GetComponent<BreadBrushIngredientController>().Init(new Vector2(0f, 0f), new Vector2(1f, 1f));
                breadMaterial.GetChild(0).SetParent(resultParent);
            }
            // Moving the now-empty root out leaves resultParent holding only the brushable pieces,
            // which the progress loops below index.
            breadMaterial.SetParent(transform);

            // The piece count is fixed here. Both progress loops read children 0 to childCount-1
            // of resultParent.
            int childCount = resultParent.childCount;

            //enter child procedure: add icing
            mainCameraController.SwitchPhysicsRaycaster(true);
            // Polls the summed progress of all pieces once per second. For example, four pieces at
            // 0.05 each sum to 0.2, which passes 0.196 and ends this side.
            while (true)
            {
                float totalProgress = 0f;
                for (int i = 0; i < childCount; ++i)
                {
                    var controller = resultParent.GetChild(i).GetComponent<BreadBrushIngredientController>();
                    totalProgress += controller.GetProgress();
                }
                if (totalProgress > 0.196f)
                    break;
                yield return new WaitForSeconds(1f);
            }

            //turn the bread over
            while (brushController.isDragging)
                yield return new WaitForSeconds(0.5f);
            mainCameraController.SwitchPhysicsRaycaster(false);
            // This rotation component is added without auto-destroy, because
            // BreadExtraIngredientStep later fetches it again to rotate the bread back.
            resultParent.gameObject.AddComponent<LDFWTweenRotation>().Init(new Vector3(-22f, 0f, 0f), new Vector3(22f, 180f, 0f), 0.5f);
            BakingCommon.Singleton<SoundManager>.Instance.PlaySound("07004", 0f, true, false, false);
            shadow.gameObject.AddComponent<LDFWTweenRotation>().InitAutoDestroyComponent(shadow.localEulerAngles, new Vector3(0f, 180f, 0f), 0.5f);

            yield return new WaitForSeconds(0.5f);

            //enter child procedure: add icing
            mainCameraController.SwitchPhysicsRaycaster(true);
            // The same controllers are summed again, so 0.3825 is a total over both sides. After
            // 0.2 on the first side, the flipped side must add about 0.18.
            while (true)
            {
                float totalProgress = 0f;
                for (int i = 0; i < childCount; ++i)
                {
                    var controller = resultParent.GetChild(i).GetComponent<BreadBrushIngredientController>();
                    totalProgress += controller.GetProgress();
                }
                DebugLogger.Log($"TotalProgress = {totalProgress}");
                if (totalProgress > 0.3825f)
                    break;
                yield return new WaitForSeconds(0.5f);
            }

            //finish brushing
            while (brushController.isDragging)
                yield return new WaitForSeconds(0.5f);
            mainCameraController.SwitchPhysicsRaycaster(false);
            // canDrag is cleared only after dragging has stopped and raycasts are off, so the
            // brush cannot start a new stroke as the bowl leaves.
            brushController.canDrag = false;
            chocolateBowl.GetComponent<LDFWTweenPosition>().InitAutoDestroyComponent(chocolateBowl.transform.localPosition, new Vector3(-1.094f, 0.048f, 0.150f), 0.5f);
            BakingCommon.Singleton<SoundManager>.Instance.PlaySound("03006", 0f, true, false, false);

            yield return StartCoroutine(BreadExtraIngredientStep());
        }

        private IEnumerator BreadExtraIngredientStep()
        {
            // MoveToBreadExtraIngredientCamera returns a duration, and the coroutine waits that
            // long before it moves the bread.
            yield return new WaitForSeconds(mainCameraController.MoveToBreadExtraIngredientCamera(0.5f));

            // Reuses the LDFWTweenRotation added before the flip, which was not auto-destroyed;
            // with no such component this throws a NullReferenceException.
            resultParent.GetComponent<LDFWTweenRotation>().Init(resultParent.localEulerAngles, Vector3.zero, 0.5f);
            shadow.gameObject.AddComponent<LDFWTweenRotation>().InitAutoDestroyComponent(shadow.localEulerAngles, Vector3.zero, 0.5f);
            shadow.gameObject.AddComponent<LDFWTweenPosition>().InitAutoDestroyComponent(shadow.localPosition, new Vector3(-0.011f, 0.024f, -0.050f), 0.5f);

            yield return new WaitForSeconds(0.5f);

            // A separate result prefab replaces the brushed bread for topping. It is placed at
            // nearly the same position and scale (1.3) so the swap is not noticed.
            var trans = CommonFunctions.InstantiateResourceAtDefaultPosition("KitchenScene/BrushStep/BreadBakingResult");
            trans.SetParent(generalParent);
            trans.localPosition = new Vector3(-0.018f, 0.035f, -0.059f);
            trans.localEulerAngles = new Vector3(0.095f, 0.765f, 0f);
            trans.localScale = Vector3.one * 1.3f;

            var breadExtraIngredientController = trans.gameObject.AddComponent<ExtraIngredientBreadController>();

            resultParent.gameObject.SetActive(false);
            // resultParent now refers to the new bread, and the original ResultParent stays
            // hidden. Later code and Reset act on this new object.
            resultParent = trans;

            var panelController = (BaseUICanvasController.CurrentCanvasController as KitchenSceneUICanvasController).extraIngredientPanelController;

            int ingredientCount = 7;
            var ingredientLocation = "KitchenScene/ExtraIngredientStep/Nuts/";
            Transform currentExtraIngredientResult = null;

            // Each nut name gets the resource folder prefix so the panel can load it from
            // Resources.
            var ingredientNameList = CommonFunctions.GetBreadNutList();
            for (int i = 0; i < ingredientNameList.Length; ++i)
                ingredientNameList[i] = ingredientLocation + ingredientNameList[i];

            // A 0.6-unit box trigger above the plate is the single drop target passed to the
            // panel.
            var targetTransform = new GameObject("TargetCollider").transform;
            targetTransform.SetParent(generalParent);
            targetTransform.localPosition = new Vector3(0f, 0.0236f, -0.086f);
            targetTransform.localScale = Vector3.one;
            targetTransform.localEulerAngles = Vector3.zero;

            var targetCollider = targetTransform.gameObject.AddComponent<BoxCollider>();
            targetCollider.size = new Vector3(0.6f, 0.6f, 0.6f);


            // On each drop the dragged model is parked far above the scene, and the earlier drop
            // result is destroyed, so only the latest nut set is kept. Its children become the
            // bread controller's ingredient list before RandomDrop is called.
            panelController.LoadIngredients(ingredientNameList, ingredientCount, new Collider[] { targetCollider }, isDragUI: false, ingredientInstantiateCallBack: null, ingredientDragCallBack: null, ingredientDropCallBack: (extraIngredientTransform, colliderCount, elementIndex, targetTrans) =>
            {
                extraIngredientTransform.SetParent(generalParent);
                extraIngredientTransform.position = new Vector3(0f, 100f, 0f);
                if (currentExtraIngredientResult != null)
                    GameObject.Destroy(currentExtraIngredientResult.gameObject);

                currentExtraIngredientResult = extraIngredientTransform;
                List<Transform> list = new List<Transform>();
                for (int i = 0; i < extraIngredientTransform.childCount; ++i)
                    list.Add(extraIngredientTransform.GetChild(i));
                breadExtraIngredientController.extraIngredientList = list.ToArray();
                breadExtraIngredientController.RandomDrop();

                BakingCommon.Singleton<SoundManager>.Instance.PlaySound("07005", 0f, true, false, false);
            });

            // The panel opens after a short pause, and raycasts are enabled only after it has had
            // time to appear.
            yield return new WaitForSeconds(0.5f);

            panelController.OpenPanel(0.2f);

            yield return new WaitForSeconds(0.5f);

            mainCameraController.SwitchPhysicsRaycaster(true);
            // Waits each frame until at least one nut set has been dropped, which sets
            // currentExtraIngredientResult.
            while (currentExtraIngredientResult == null)
                yield return null;
            mainCameraController.SwitchPhysicsRaycaster(false);

            panelController.ClosePanel(0.2f);

            yield return new WaitForSeconds(1f);

            // The parked source model is destroyed once the panel has closed. The controller is
            // removed so the toppings stay where they landed.
            Destroy(currentExtraIngredientResult.gameObject);
            Destroy(resultParent.GetComponent<ExtraIngredientBreadController>());
            // Strips colliders and brush controllers from each child and yields a frame between
            // children, leaving the bread as a static result.
            for (int i = 0; i < resultParent.childCount; ++i)
            {
                Destroy(resultParent.GetChild(i).GetComponent<MeshCollider>());
                Destroy(resultParent.GetChild(i).GetComponent<BrushIngredientController>());
                yield return null;
            }

            yield return new WaitForSeconds(0.5f);

            // Hands the finished bread to the base class as this step's result.
            cachedTransform = resultParent;
        }

        private IEnumerator DonutMainProcedure()
        {

            // Donuts use a smaller bowl (0.7 scale) that slides in from further left. resultParent
            // is left unrotated because donuts are not flipped.
            chocolateBowl.GetComponent<LDFWTweenPosition>().Init(new Vector3(-0.880f, 0.048f, 0.075f), new Vector3(-0.245f, 0.048f, 0.094f), 0.5f);
            chocolateBowl.transform.localScale = Vector3.one * 0.7f;
            resultParent.localPosition = new Vector3(-0.018f, 0.035f, -0.062f);
            resultParent.localEulerAngles = Vector3.zero;
            resultParent.localScale = Vector3.one;

            yield return new WaitForSeconds(0.5f);

            brushController.Init(chocolateBowl);

            // Takes the donuts produced by the previous cooking step. The loop below needs at
            // least five children under it, one for each position.
            Transform trans = (BaseGameManager.CurrentGameManager as KitchenSceneGameManager).cookingProcessController.GetComponent<CookingController>().GetStepResultTransform();

            var positionList = new Vector3[] {
                new Vector3(0.181f, 0f, -0.086f),
                new Vector3(0.007f, 0f, -0.141f),
                new Vector3(-0.170f, 0f, -0.091f),
                new Vector3(0.109f, 0f, 0.072f),
                new Vector3(-0.085f, 0f, 0.071f)

            };

            // progressArray and controllerArray are filled in the order of positionList, so slot j
            // pairs a donut with its own threshold.
            var progressArray = new float[positionList.Length];
            var controllerArray = new DonutBrushIngredientController[positionList.Length];


            var nameString = "donut";

            //enable collider
            mainCameraController.SwitchPhysicsRaycaster(true);

            //init sound
            var successfulSound = brushController.gameObject.AddComponent<AudioSource>();
            // One AudioSource is shared by all five donut controllers, so disabling it later
            // silences every donut at once.
            successfulSound.clip = SoundManager.Instance.LoadSound("05017_1");

            // Each pass reparents child 0 away from trans, so GetChild(0) returns the next donut
            // every time.
            for (int i = positionList.Length, j = 0; j < i; ++j)
            {
                //init result donuts
                var trans1 = trans.GetChild(0);
                Destroy(trans1.GetComponent<Rigidbody>());
                Destroy(trans1.GetComponent<Collider>());

                // Destroy takes effect at the end of the frame. Waiting one frame removes the old
                // collider before the MeshCollider is added, so GetComponent<Collider> below finds
                // the new one.
                yield return null;

                trans1.gameObject.AddComponent<MeshCollider>();

                // The donut's name must be an integer string: int.Parse throws on anything else.
                // The value selects both the material resource and the brush threshold.
                var index = int.Parse(trans1.name);
                DebugLogger.Log($"Donut index = {index}");
                trans1.parent = resultParent;
                trans1.localPosition = positionList[j];
                trans1.localScale = Vector3.one * 0.7f;
                trans1.localEulerAngles = Vector3.zero;

                trans1.GetComponent<MeshRenderer>().material = Instantiate(Resources.Load("KitchenScene/BrushStep/DonutMat" + index)) as Material;

                // Renamed once the index has been read, so the donut cannot be parsed a second
                // time.
                trans1.name = nameString;

                trans1.gameObject.AddComponent<DonutController>().donutIndex = index;
                trans1.GetComponent<Collider>().enabled = true;


                var tempBrushController = trans1.gameObject.AddComponent<DonutBrushIngredientController>();
                // Brush settings for donuts: single-ray hits, a 128-pixel blend texture, a line
                // width of 60, and painting on the second UV channel.
                tempBrushController.useNineRays = false;
                tempBrushController.blendTextureSize = 128;
                tempBrushController.lineWidth = 60;
                tempBrushController.uvIndex = 1;
                tempBrushController.Init(new Vector2(0f, 0f), new Vector2(1f, 1f));
                tempBrushController.brushSound = successfulSound;

                // For example, a donut named "1" must reach progress 0.33 before it counts as
                // done.
                progressArray[j] = donutTargetBrushProgress[index];
                controllerArray[j] = tempBrushController;
            }
            trans.SetParent(transform);

            mainCameraController.SwitchPhysicsRaycaster(true);

            // Every 0.5 s, counts the donuts still below their own threshold and stops once none
            // remain.
            while (true)
            {
                int count = 0;
                for (int i = 0; i < positionList.Length; ++i)
                {
                    if (controllerArray[i].GetProgress() < progressArray[i])
                        count++;
                }

                if (count == 0)
                    break;

                yield return new WaitForSeconds(0.5f);
            }

            DebugLogger.Log("Finished");

            while (brushController.isDragging)
                yield return null;

            mainCameraController.SwitchPhysicsRaycaster(false);
            // Each donut is marked finished only after the brush is released and raycasts are off.
            foreach (var c in controllerArray)
                c.SetToFinished();

            successfulSound.enabled = false;
            brushController.GetComponent<Collider>().enabled = false;

            // Plays the bowl's entry tween in reverse so it slides back out the way it came.
            chocolateBowl.GetComponent<LDFWTweenPosition>().PlayReverse();

            yield return StartCoroutine(DonutExtraIngredientStep());
        }

        private IEnumerator DonutExtraIngredientStep()
        {
            DebugLogger.Log("DonutExtraIngredientStep");

            yield return new WaitForSeconds(mainCameraController.MoveToDonutExtraIngredientCamera(0.5f));

            var extraIngredientPanelController = (BaseUICanvasController.CurrentCanvasController as KitchenSceneUICanvasController).extraIngredientPanelController;

            var ingredientCount = 7;
            // Candy resources are named by appending 0 to 6 to this path.
            var ingredientLocation = "KitchenScene/ExtraIngredientStep/Candy/Candy";

            //clean up the chocolate
            for (int i = 0; i < resultParent.childCount; ++i)
                Destroy(resultParent.GetChild(i).GetComponent<BrushIngredientController>());

            //load extra ingredient ui
            var ingredientNameList = new string[ingredientCount];
            for (int i = 0; i < ingredientCount; ++i)
            {
                ingredientNameList[i] = ingredientLocation + i.ToString();
            }

            var targetTransform = new GameObject("TargetCollider").transform;
            targetTransform.SetParent(generalParent);
            targetTransform.localPosition = new Vector3(0f, 0.0236f, -0.086f);
            targetTransform.localScale = Vector3.one;
            targetTransform.localEulerAngles = Vector3.zero;

            var targetCollider = targetTransform.gameObject.AddComponent<BoxCollider>();
            targetCollider.size = new Vector3(0.6f, 0.6f, 0.6f);

            // colliderList follows the order of resultParent's children. The drag callback's
            // colliderIndex looks up the donut that was hit in this array.
            var colliderList = new Collider[resultParent.childCount];
            var brushStepPastryControllerList = new BrushStepPastryController[resultParent.childCount];

            // Swaps each MeshCollider for a BoxCollider and yields a frame in between, because the
            // deferred Destroy would otherwise leave two colliders on the donut.
            for (int i = 0; i < resultParent.childCount; ++i)
            {
                Destroy(resultParent.GetChild(i).GetComponent<MeshCollider>());
                yield return null;
                colliderList[i] = resultParent.GetChild(i).gameObject.AddComponent<BoxCollider>();
                brushStepPastryControllerList[i] = resultParent.GetChild(i).gameObject.AddComponent<BrushStepPastryController>();
                brushStepPastryControllerList[i].Init(targetCollider, null);
            }
            var candyTransformList = new List<List<Transform>>();
            var isDragEnd = false;

            extraIngredientPanelController.LoadIngredients(ingredientNameList, ingredientCount, colliderList, isDragUI: false, ingredientInstantiateCallBack: (uiElementController) =>
            {
                var list = new List<Transform>();
                // Starts at child 1 because child 0 of each model is the jar, which the drag
                // callback reads. Only the remaining children are candy templates.
                for (int i = 1; i < uiElementController.modelTransform.childCount; ++i)
                {
                    list.Add(uiElementController.modelTransform.GetChild(i));
                }
                // The panel calls this once per element as it loads them, in element order, so
                // candyTransformList is indexed by the element index the drag callback reads.
                candyTransformList.Add(list);
            }, ingredientDropCallBack: (trans, int1, int2, trans2) =>
            {
                GameObject.Destroy(trans.gameObject);
                extraIngredientPanelController.OpenPanel(0.2f);
            }, ingredientDragCallBack: (ingredientParentTransform, colliderIndex, elementIndex) =>
            {
                var controller = ingredientParentTransform.modelTransform.GetChild(0).GetComponent<ExtraIngredientCandyJarController>();
                // Set on the first drag even when no candy is poured. The finishing wait below
                // does not start counting until this is true.
                isDragEnd = true;
                if (controller.CanGenerateCandy())
                {
                    controller.PourDown();

                    var parentTrans = colliderList[colliderIndex].transform;
                    var parentIndex = parentTrans.childCount;

                    var transList = candyTransformList[elementIndex];
                    for (int i = 0; i < transList.Count; ++i)
                    {
                        var target = GameObject.Instantiate(transList[i].gameObject).transform;
                        target.SetParent(parentTrans);
                        target.SetAsLastSibling();
                        // Caps each donut at 30 children by removing the oldest. It is detached
                        // first so childCount drops at once, because Destroy is deferred.
                        if (parentTrans.childCount > 30)
                        {
                            var childTrans = parentTrans.GetChild(0);
                            childTrans.SetParent(null);
                            GameObject.Destroy(childTrans.gameObject);
                        }
                        target.localScale = Vector3.one;

                        target.localEulerAngles = new Vector3(UnityEngine.Random.Range(-10, 10), UnityEngine.Random.Range(0, 180), UnityEngine.Random.Range(-10, 10));

                        var donutController = parentTrans.GetComponent<DonutController>();

                        var pos = donutController.GetExtraIngredientRandomLocalPosition();

                        // Candy spawns 0.1 units above its random resting point and falls down to
                        // it.
                        target.localPosition = pos + new Vector3(0f, 0.1f, 0f);
                        target.gameObject.AddComponent<ExtraIngredientCandyController>().StartFalling(target.localPosition, pos);
                    }
                }
            });

            yield return new WaitForSeconds(0.5f);

            extraIngredientPanelController.OpenPanel(0.2f);
            extraIngredientPanelController.SwitchUserOperationFlagExcept(-1, true);

            yield return new WaitForSeconds(1f);

            while (extraIngredientPanelController.isPlayingUnlockAnimation)
                yield return new WaitForSeconds(0.5f);

            var progressPanelController = (BaseUICanvasController.CurrentCanvasController as KitchenSceneUICanvasController).progressPanelController;
            var progressBar = progressPanelController.InitProgressBar(new Vector2(-451f, -418f));

            progressBar.Display(0.5f);

            progressBar.SetPercentage(0f);
            int amount = resultParent.childCount;
            float progress = 0;
            // Each donut adds min(1, children/10) to progress. For example, with five donuts where
            // one holds 30 candies and the rest hold none, progress is 1 and the bar shows 20%.
            // The loop ends only when every donut has at least 10 children.
            int maxSpawnCount = 10;
            while (true)
            {
                progress = 0f;
                for (int i = 0; i < resultParent.childCount; ++i)
                {
                    progress += Mathf.Min(1f, resultParent.GetChild(i).childCount / (float)maxSpawnCount);
                }
                progressBar.SetPercentage(progress / resultParent.childCount);

                if (progress >= resultParent.childCount)
                    break;

                yield return null;
            }

            mainCameraController.SwitchPhysicsRaycaster(false);
            progressBar.Hide(0.5f);

            // Waits for all touches to lift, then requires 0.5 s in a row with no mouse button
            // held and a drag already done. Any press resets the timer.
            while (Input.touchCount > 0)
                yield return null;
            var timeCount = 0f;
            while (timeCount < 0.5f)
            {
                if (Input.GetMouseButton(0) || !isDragEnd)
                    timeCount = 0f;
                else
                    timeCount += Time.deltaTime;

                yield return null;
            }

            extraIngredientPanelController.ClosePanel(0.2f);


            // The donuts are moved to a new unparented CacheParent at the same world position, so
            // the result is no longer under this step's hierarchy.
            var cacheTrans = new GameObject("CacheParent").transform;
            cacheTrans.position = this.resultParent.position;

            while (resultParent.childCount > 0)
                resultParent.GetChild(0).SetParent(cacheTrans);

            cachedTransform = cacheTrans;

            // Strips all interaction and physics components from each finished donut, one child
            // per frame, leaving only what is shown on screen.
            for (int i = 0; i < cachedTransform.childCount; ++i)
            {
                var child = cachedTransform.GetChild(i);
                Destroy(child.GetComponent<DonutController>());
                Destroy(child.GetComponent<BrushIngredientController>());
                Destroy(child.GetComponent<Collider>());
                Destroy(child.GetComponent<Rigidbody>());
                Destroy(child.GetComponent<BrushStepPastryController>());
                yield return null;
            }

        }

    }
}
