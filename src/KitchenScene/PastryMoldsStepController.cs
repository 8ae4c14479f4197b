/*
 * Runs one cooking step in which pastries are laid out on a shared parent, filled with a mold gun,
 * creamed and decorated, with the camera work and several branches chosen by the current dessert
 * type. StartStepProcedure first rebuilds stepActionList from freshly generated step data, mapping
 * each action's method name to one of the coroutines below, then hands over to the base procedure.
 * Each action reads its own parameters from cookingStepData.actionListData at the inherited
 * currentActionIndex. The actions share pastryParent, whose children are the pastries;
 * OperatePastryMoldGun moves them into pastryMoldsResultParent, which later cake actions and
 * CleanUp then use. CreamingAction, SpinPastryParent and SwitchSpinArrowIndication coordinate
 * through isSpinArrowOn and spinPastryParentIEnumerator.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using LDFW.Tweener;
using UnityEngine.UI;
using UnityEngine.Events;

namespace KitchenScene
{
    /// <summary>
    /// Inherited members such as currentActionIndex, stepActionList, hiddenObjects and the camera
    /// controllers are used here; of them, this class assigns only stepActionList and
    /// cachedTransform.
    /// </summary>
    public class PastryMoldsStepController : CookingStepController
    {
        /// <summary>
        /// Replaced on every run by LoadActionData; the action coroutines index its actionListData
        /// with currentActionIndex, so it must be loaded before any action starts.
        /// </summary>
        public CookingStepData cookingStepData;

        protected Transform generalParent;
        /// <summary>
        /// Holds the pastries being worked on; its child order is the order in which loading lays
        /// them out, the gun molds them and creaming checks their progress.
        /// </summary>
        protected Transform pastryParent;
        protected Transform resultPastryParent;
        /// <summary>
        /// Null until OperatePastryMoldGun creates it and moves every pastry into it;
        /// CakeExtraIngredientStep places the fruit relative to it, so that action needs the
        /// molding action to have run first.
        /// </summary>
        protected Transform pastryMoldsResultParent;
        protected Transform cakeOrnamentParent;
        protected Transform pastryGunMask;

        protected PastryMoldGunController pastryMoldGunController;
        protected PastryMoldsIngredientParentController ingredientParentController;
        /// <summary>
        /// Drop target passed to the extra ingredient panel; OperatePastryMoldGun disables it and
        /// CakeExtraIngredientStep enables it again.
        /// </summary>
        protected BoxCollider pastryParentCollider;
        protected PastryMoldsSpinArrowController creamingSpinArrowController;

        string resourcesParentDir = "Kitchen/PastryMoldsStep";
        #region 动作数据
        Vector3 pastryMoldGunMoldingPosition = new Vector3(-0.085f, 0.512f, 0.415f);
        Vector3 pastryMoldGunMoldingRotation = new Vector3(7.6f, 2.7f, -70);
        /// <summary>
        /// Handle of the running spin coroutine, kept so a new spin can stop the previous one and
        /// CreamingAction can stop it when creaming ends.
        /// </summary>
        IEnumerator spinPastryParentIEnumerator;
        /// <summary>
        /// Null until CreamingAction fetches it, which is why SwitchSpinArrowIndication checks it
        /// before touching its collider.
        /// </summary>
        PastryMoldsCreamingToolController creamingToolController;
        /// <summary>
        /// Mirrors the spin arrow's visibility; CreamingAction waits while it is true, and the
        /// start of each spin clears it.
        /// </summary>
        bool isSpinArrowOn = false;

        /// <summary>
        /// Created lazily on pastryParent by the first spin and reused by later spins;
        /// CreamingAction stops it when creaming ends.
        /// </summary>
        AudioSource pastryParentRotateSound;
        #endregion

        /// <summary>
        /// Resolves the child transforms by fixed names under GeneralParent; every chained Find and
        /// GetComponent assumes the named child exists, otherwise the next member access throws.
        /// </summary>
        protected void Awake()
        {
            base.Awake();
            // GameObject.Find returns null for a path not present in the scene, which would put a
            // null entry into the inherited hiddenObjects list.
            hiddenObjects.Add(GameObject.Find("SceneObjects/zhuanpan"));
            hiddenObjects.Add(GameObject.Find("SceneObjects/QMHBW@9DJ_dianfegnshan"));
            generalParent = transform.Find("GeneralParent");
            pastryParent = generalParent.Find("PastryParent");
            resultPastryParent = generalParent.Find("ResultPastryParent");
            cakeOrnamentParent = generalParent.Find("CakeOrnamentParent");
            pastryGunMask = generalParent.Find("PastryGunMask");
            pastryParentCollider = pastryParent.GetComponent<BoxCollider>();
            pastryMoldGunController = generalParent.Find("PastryMoldGun").GetComponent<PastryMoldGunController>();
            ingredientParentController = generalParent.Find("IngredientParent").GetComponent<PastryMoldsIngredientParentController>();
            creamingSpinArrowController = generalParent.Find("CakeCreamSpinArrow").GetComponent<PastryMoldsSpinArrowController>();

            // Gun, spin arrow and ornaments start hidden. SwitchSpinArrowIndication also clears
            // isSpinArrowOn and moves the camera, so mainCameraController must already be usable
            // here.
            pastryMoldGunController.gameObject.SetActive(false);
            SwitchSpinArrowIndication(false);
            cakeOrnamentParent.gameObject.SetActive(false);
        }

        /// <summary>
        /// After the base reset, hides the gun, the ingredient pourer and the gun mask so the next
        /// run starts without them; PourIngredientIntoGun and DisplayPastryMoldGun show them again.
        /// </summary>
        protected override void Reset()
        {
            base.Reset();
            pastryMoldGunController.gameObject.SetActive(false);
            ingredientParentController.gameObject.SetActive(false);
            pastryGunMask.gameObject.SetActive(false);
        }

        /// <summary>
        /// Picks the opening camera from the dessert type; any type other than the four listed uses
        /// the gun's add-ingredient view.
        /// </summary>
        public override void SwitchCamera()
        {
            switch (GlobalGameState.currentDessertType)
            {
                case DessertType.Cake:
                    mainCameraController.MoveToCakeBrushOperation1Camera();
                    break;
                case DessertType.EggTart:
                    mainCameraController.MoveToEggTartMoldingCamera();
                    break;
                case DessertType.Cookie:
                    mainCameraController.MoveToCookieExtraIngredient();
                    break;
                case DessertType.Pudding:
                    mainCameraController.MoveToPuddingExtraIngredientCamera();
                    break;
                default:
                    mainCameraController.MoveToPastryMoldGunAddIngredientCamera();
                    break;
            }
        }

        /// <summary>
        /// stepActionList is rebuilt before the base procedure starts, so the base procedure sees
        /// this run's actions and the data they read.
        /// </summary>
        public override IEnumerator StartStepProcedure(Action start, Action end, Action callBack)
        {
            yield return StartCoroutine(LoadActionData());
            yield return StartCoroutine(base.StartStepProcedure(start, end, callBack));
        }

        /// <summary>
        /// Removes the shadow objects that LoadPastry attaches to panel-dropped pastries; it looks
        /// only one level below each direct child of cachedTransform, and Find returns just the
        /// first child named "shadow".
        /// </summary>
        protected override void CleanUp()
        {
            //销毁影子
            if (cachedTransform != null)
            {
                for (int i = 0; i < cachedTransform.childCount; i++)
                {
                    // Destroy is deferred to the end of the frame and the shadow is a grandchild,
                    // so childCount of cachedTransform does not change during the loop.
                    Transform shadowObj = cachedTransform.GetChild(i).Find("shadow");
                    if (shadowObj != null)
                    {
                        Destroy(shadowObj.gameObject);
                    }
                }
            }
            base.CleanUp();
        }

        /// <summary>
        /// Translates each action's methodName into a coroutine delegate in data order; it does no
        /// waiting and ends at its first step.
        /// </summary>
        IEnumerator LoadActionData()
        {
            cookingStepData = PastryMoldsDataGenerator.GeneratePastryMoldsData();
            cookingStepData.Init();
            // A new list each time, so actions from a previous run are never kept.
            stepActionList = new List<CookingStepController.StepActionDelegate>();

            foreach (CookingStepActionData actionData in cookingStepData.actionListData)
            {
                switch (actionData.methodName)
                {
                    case "LoadPastry":
                        stepActionList.Add(LoadPastry);
                        break;
                    case "PourIngredientIntoGun":
                        stepActionList.Add(PourIngredientIntoGun);
                        break;
                    case "PastryMolds":
                        // The data name "PastryMolds" runs OperatePastryMoldGun; the other names
                        // map to methods of matching meaning.
                        stepActionList.Add(OperatePastryMoldGun);
                        break;
                    case "CookiePastryMolds":
                        stepActionList.Add(CookiePastryMolds);
                        break;
                    case "Creaming":
                        stepActionList.Add(CreamingAction);
                        break;
                    case "CakeExtraIngredient":
                        stepActionList.Add(CakeExtraIngredientStep);
                        break;
                    case "AddOrnament":
                        stepActionList.Add(CakeOrnamentStep);
                        break;
                    default:
                        // An unknown name is logged and adds no delegate, so stepActionList is
                        // then shorter than actionListData.
                        DebugLogger.LogError("Unrecognized method: " + actionData.methodName);
                        break;
                }
            }
            yield break;
        }
        #region 步骤内方法

        /// <summary>
        /// Fills pastryParent from one of three sources chosen by flags: player drops from the
        /// extra ingredient panel, the previous step's result objects, or resources instantiated
        /// here. Only the last two sources get the shared layout pass; panel drops are tweened to
        /// their slots one by one. A cake then gets a fixed eight-place ring layout on top.
        /// </summary>
        IEnumerator LoadPastry()
        {
            CookingStepActionData actionData = cookingStepData.actionListData[currentActionIndex];
            string ingredientResourceLocation = actionData.GetValue("ingredientResourceLocation");
            // Each flag is true only when its value is exactly "1"; any other or empty value
            // counts as false.
            bool sameName = actionData.GetValue("sameName") == "1" ? true : false;
            bool loadFromExtraIngredientPanel = actionData.GetValue("loadFromExtraIngredientPanel") == "1" ? true : false;
            bool loadFromPreviousStep = actionData.GetValue("loadFromPreviousStep") == "1" ? true : false;
            // Shadow pose tables indexed by the panel elementIndex of a dropped ingredient, so
            // they cover elements 0 through 6 only.
            Vector3[] shadowLocalRotation = new Vector3[]
            {
                Vector3.zero,
                new Vector3(0, 180, 0),
                Vector3.zero,
                Vector3.zero,
                new Vector3(0, 45, 0),
                Vector3.zero,
                Vector3.zero
            };
            Vector3[] shadowLocalScale = new Vector3[]
            {
                Vector3.one * 0.55f,
                Vector3.one * 0.55f,
                new Vector3(0.5f, 0.6f, 0.6f),
                Vector3.one * 0.52f,
                Vector3.one * 0.45f,
                Vector3.one * 0.5f,
                Vector3.one * 0.5f,
            };
            // Panel branch: the player drags ingredients onto pastryParentCollider until enough
            // pastries have arrived.
            if (loadFromExtraIngredientPanel)
            {
                ExtraIngredientPanelController extraIngredientPanelController = ((BaseUICanvasController.CurrentCanvasController as KitchenSceneUICanvasController).extraIngredientPanelController);
                int ingredientCount = int.Parse(actionData.GetValue("ingredientCount"));
                int targetIngredientCount = int.Parse(actionData.GetValue("targetIngredientCount"));
                // Resource names are the location plus an index; for example, location "Foo" with
                // a count of 3 gives "Foo0", "Foo1" and "Foo2".
                string[] ingredientNameList = new string[ingredientCount];
                for (int i = 0; i < ingredientCount; i++)
                {
                    ingredientNameList[i] = ingredientResourceLocation + i;
                }
                // The first callback lowers the preview model's level to 0.001 so panel pieces
                // show at the start level; the second runs for each ingredient dropped on the
                // collider.
                extraIngredientPanelController.LoadIngredients(ingredientNameList, ingredientCount, new Collider[] { pastryParentCollider }, false, (ingredientController) =>
                {
                    IPastryMoldsPastry ingredient = ingredientController.modelTransform.GetChild(0).GetComponent<IPastryMoldsPastry>();
                    if (ingredient != null)
                    {
                        ingredient.SetPastryMoldsLevel(0.001f);
                    }
                }, (ingredientTransform, colliderIndex, elementIndex, effectJoint) =>
                {
                    // A drop that arrives when six pastries are already present is discarded, so
                    // the panel branch never holds more than six.
                    if (pastryParent.childCount == 6)
                    {
                        Destroy(ingredientTransform.gameObject);
                    }
                    else
                    {
                        // Only the wrapper is destroyed; its first child is reparented in the same
                        // callback, before the deferred Destroy runs, so it survives as the new
                        // pastry.
                        Transform ingredient = ingredientTransform;
                        Transform newPastry = ingredientTransform.GetChild(0);
                        Destroy(ingredient.gameObject);
                        IPastryMoldsPastry ingredientController = newPastry.GetComponent<IPastryMoldsPastry>();
                        // Copies the pastry level from the matching panel element's model so the
                        // dropped piece keeps the look of what was dragged.
                        ingredientController.InitPastryModlesLevel(extraIngredientPanelController.GetIngredientUIElement(elementIndex).modelTransform.GetChild(0));
                        // Maps the UI camera screen position into the main camera's world at 0.8
                        // of the camera-to-generalParent distance, so the pastry appears under the
                        // drop point; for example, a distance of 1.0 gives a depth of 0.8.
                        Vector3 screenPos = uiCameraController.uiCamera.WorldToScreenPoint(newPastry.position);
                        screenPos.z = (generalParent.position - mainCameraController.transform.position).magnitude * 0.8f;
                        newPastry.SetParent(pastryParent);
                        newPastry.position = mainCameraController.camera.ScreenToWorldPoint(screenPos);
                        newPastry.localEulerAngles = new Vector3(15, 0, 0);
                        newPastry.localScale = Vector3.one * 0.6f;

                        GameObject go = newPastry.gameObject;
                        // childCount already includes the new pastry, so the first drop tweens to
                        // "pos0", the second to "pos1", and so on; the shadow is attached only
                        // when that 0.5 s tween ends.
                        go.AddComponent<LDFWTweenPosition>().InitWithEndEvent(
                            newPastry.localPosition,
                            actionData.GetValue("pos" + (pastryParent.childCount - 1)).ParseToVector3()
                            , 0.5f, 0, () =>
                            {
                                // A missing shadow resource is skipped because of the null check
                                // below.
                                Transform shadow = CommonFunctions.InstantiateResourceAtDefaultPosition("KitchenScene/ExtraIngredientStep/Cookie/shadow" + elementIndex);
                                if (shadow != null)
                                {
                                    shadow.name = "shadow";
                                    shadow.SetParent(newPastry);
                                    shadow.localPosition = Vector3.zero;
                                    shadow.localEulerAngles = shadowLocalRotation[elementIndex];
                                    shadow.localScale = shadowLocalScale[elementIndex];
                                }
                            });
                        go.AddComponent<LDFWTweenRotation>().
                            Init(newPastry.localEulerAngles, actionData.GetValue("localRotation").ParseToVector3(), 0.5f);
                        SoundManager.Instance.PlaySound("06002");
                        // Reopens the panel after each accepted drop so the player can keep
                        // dragging.
                        extraIngredientPanelController.OpenPanel();
                    }
                }, null);
                yield return new WaitForSeconds(0.5f);
                mainCameraController.SwitchPhysicsRaycaster(true);
                extraIngredientPanelController.OpenPanel();
                // targetIngredientCount must not exceed six; otherwise this wait never ends,
                // because extra drops are discarded.
                while (pastryParent.childCount < targetIngredientCount)
                {
                    yield return null;
                }
                extraIngredientPanelController.ClosePanel();
                mainCameraController.SwitchPhysicsRaycaster(false);
                yield return new WaitForSeconds(0.5f);
            }
            else
            {
                if (loadFromPreviousStep)
                {
                    // Moving a child out of the result parent shifts the next one to index 0, so
                    // the loop drains every child. Each is first placed far above the scene and
                    // then gets its real slot in the layout pass below.
                    Transform cookingStepResultParent = ((BaseGameManager.CurrentGameManager as KitchenSceneGameManager).cookingProcessController.GetComponent<CookingController>().GetStepResultTransform());
                    while (cookingStepResultParent.childCount > 0)
                    {
                        cookingStepResultParent.GetChild(0).position = new Vector3(0, 100, 0);
                        cookingStepResultParent.GetChild(0).parent = pastryParent;
                    }
                }
                else
                {
                    // Instantiates one pastry per consecutive "pos" key, stopping at the first
                    // empty one; for example, keys pos0 to pos5 give six pastries, each named by
                    // index unless sameName is set.
                    for (int i = 0; !string.IsNullOrEmpty(actionData.GetValue("pos" + i)); i++)
                    {
                        Transform pastry = null;
                        string pastryResourcesLocation = ingredientResourceLocation;
                        if (!sameName)
                        {
                            pastry = CommonFunctions.InstantiateResourceAtDefaultPosition(ingredientResourceLocation + i);
                        }
                        else
                        {
                            pastry = CommonFunctions.InstantiateResourceAtDefaultPosition(ingredientResourceLocation);
                        }
                        pastry.SetParent(pastryParent);
                        // Yields once per pastry, so a batch of N pastries takes N frames.
                        yield return null;
                    }
                }

                string pastryResult = actionData.GetValue("ingredientPastryMoldsIngredientResult");
                // Shared layout: child i goes to "pos"+i with zero rotation and the common
                // "localScale", and any pastry controller is reset to level 0.001.
                for (int i = 0; i < pastryParent.childCount; i++)
                {
                    Transform child = pastryParent.GetChild(i);
                    child.localPosition = actionData.GetValue("pos" + i).ParseToVector3();
                    child.localEulerAngles = Vector3.zero;
                    child.localScale = actionData.GetValue("localScale").ParseToVector3();
                    IPastryMoldsPastry pastrytController = child.GetComponent<IPastryMoldsPastry>();
                    if (pastrytController != null)
                    {
                        // When a result resource is named, every pastry gets its own instance of
                        // it.
                        if (!string.IsNullOrEmpty(pastryResult))
                        {
                            Transform pastryResultTransform = CommonFunctions.InstantiateResourceAtDefaultPosition(pastryResult);
                            pastrytController.InitPastryMoldsReset(pastryResultTransform);
                        }
                        pastrytController.SetPastryMoldsLevel(0.001f);
                    }
                    yield return null;
                }
            }
            // Cakes override the layout with eight slots on a ring about 0.11 units in radius,
            // each turned a further 45 degrees about local z; this needs at least eight children,
            // or GetChild throws.
            if(GlobalGameState.currentDessertType == DessertType.Cake)
            {
                pastryParent.GetChild(0).localPosition = new Vector3(-0.0055f, 0.29f, -0.117f);
                pastryParent.GetChild(0).localEulerAngles = new Vector3(-90f, 0f, 0f);
                pastryParent.GetChild(1).localPosition = new Vector3(0.0729f, 0.29f, -0.0845f);
                pastryParent.GetChild(1).localEulerAngles = new Vector3(-90f, 0f, -45f);
                pastryParent.GetChild(2).localPosition = new Vector3(0.1047f, 0.29f, -0.007f);
                pastryParent.GetChild(2).localEulerAngles = new Vector3(-90f, 0f, -90f);
                pastryParent.GetChild(3).localPosition = new Vector3(0.073f, 0.29f, 0.07f);
                pastryParent.GetChild(3).localEulerAngles = new Vector3(-90f, 0f, -135f);
                pastryParent.GetChild(4).localPosition = new Vector3(-0.0058f, 0.29f, 0.1032f);
                pastryParent.GetChild(4).localEulerAngles = new Vector3(-90f, 0f, -180f);
                pastryParent.GetChild(5).localPosition = new Vector3(-0.0839f, 0.29f, 0.0713f);
                pastryParent.GetChild(5).localEulerAngles = new Vector3(-90f, 0f, -225f);
                pastryParent.GetChild(6).localPosition = new Vector3(-0.116f, 0.29f, -0.0064f);
                pastryParent.GetChild(6).localEulerAngles = new Vector3(-90f, 0f, -270f);
                pastryParent.GetChild(7).localPosition = new Vector3(-0.0836f, 0.29f, -0.0846f);
                pastryParent.GetChild(7).localEulerAngles = new Vector3(-90f, 0f, -315f);
                // Turns the whole ring to a fixed starting angle about y.
                pastryParent.localEulerAngles = new Vector3(0f, -130f, 0f);
            }
        }

        /// <summary>
        /// Shows the mask and the gun, lets the player pour the liquid from the sliding ingredient
        /// pourer into the gun until the gun reports a full level, then hides the gun body, the
        /// pourer and the mask.
        /// </summary>
        IEnumerator PourIngredientIntoGun()
        {
            pastryGunMask.gameObject.SetActive(true);
            // The camera move call returns its duration, which is awaited before the gun appears.
            yield return new WaitForSeconds(mainCameraController.MoveToPastryMoldGunAddIngredientCamera());
            yield return StartCoroutine(DisplayPastryMoldGun());
            CookingStepActionData actionData = cookingStepData.actionListData[currentActionIndex];
            string ingredientColor = actionData.GetValue("ingredientColor");
            // Color components in the 0 to 255 range are scaled to 0 to 1; for example, (255, 128,
            // 0, 255) becomes (1, 0.502, 0, 1). The pourer and the gun share the same color.
            ingredientParentController.SetIngredientColor(ingredientColor.ParseToVector4() / 255);
            pastryMoldGunController.SetIngredientColor(ingredientColor.ParseToVector4() / 255);
            ingredientParentController.gameObject.SetActive(true);
            // The target collider is cleared while the pourer slides 0.55 units into view and is
            // set to the gun's collider only after that 0.5 s slide.
            ingredientParentController.targetCollider = null;
            ingredientParentController.droppingLocation = new Vector3(-0.16f, 0.554f, 0.457f);
            ingredientParentController.transform.localPosition = new Vector3(-0.778f, 0.454f, 0.459f);
            ingredientParentController.transform.localEulerAngles = Vector3.zero;
            ingredientParentController.transform.localScale = Vector3.one;
            ingredientParentController.MoveIngredientIntoView(new Vector3(0.55f, 0, 0), 0.5f);
            yield return new WaitForSeconds(0.5f);
            ingredientParentController.targetCollider = pastryMoldGunController.GetComponent<Collider>();
            mainCameraController.SwitchPhysicsRaycaster(true);
            // Polls every frame until the gun's liquid level reaches 1.
            while (pastryMoldGunController.GetLiquidIngredientLevel() < 1)
            {
                yield return null;
            }
            mainCameraController.SwitchPhysicsRaycaster(false);
            // Turns on the gun indicator's countdown flag after the body is hidden, then waits 0.5
            // s before removing the pourer and the mask.
            pastryMoldGunController.SwitchGunBody(false);
            pastryMoldGunController.gameObject.GetComponent<IndicationController>().isIndicationCountingDown = true;
            yield return new WaitForSeconds(0.5f);
            ingredientParentController.gameObject.SetActive(false);
            pastryGunMask.gameObject.SetActive(false);
        }

        /// <summary>
        /// Moves the gun into place and lets the player mold each pastry in child order, bringing
        /// the next pastry under the gun by rotating pastryParent or by sliding the gun. It then
        /// moves all pastries into a new result parent that later steps use.
        /// </summary>
        IEnumerator OperatePastryMoldGun()
        {
            // Stays disabled from here on; among these actions, only CakeExtraIngredientStep turns
            // it back on.
            pastryParentCollider.enabled = false;
            switch (GlobalGameState.currentDessertType)
            {
                case DessertType.Cake:
                    mainCameraController.MoveToCakePastryMoldCamera();
                    // The cake ring is turned to its molding angle about y at once, with no tween.
                    pastryParent.localEulerAngles = new Vector3(0, -180, 0);
                    break;
                case DessertType.EggTart:
                    mainCameraController.MoveToPastryMoldGunOperationEggTartCamera();
                    break;
                default:
                    mainCameraController.MoveToPastryMoldGunOperationCamera();
                    break;
            }
            // Shrinks the gun from full to half size over 0.5 s and then removes the tween
            // component.
            pastryMoldGunController.gameObject.AddComponent<LDFWTweenScale>().InitAutoDestroyComponent(Vector3.one, Vector3.one * 0.5f, 0.5f, 0, true, true);
            yield return new WaitForSeconds(0.5f);
            CookingStepActionData actionData = cookingStepData.actionListData[currentActionIndex];
            int pastryMoldCountPerPasty = int.Parse(actionData.GetValue("pastryMoldCountPerPasty"));
            // Moves the gun to the data position and tilts it to 317 degrees about z, both over
            // 0.5 s; the one-second wait covers both tweens.
            pastryMoldGunController.gameObject.AddComponent<LDFWTweenPosition>().InitAutoDestroyComponent(
                pastryMoldGunController.transform.localPosition,
                actionData.GetValue("pastryMoldGunPosition").ParseToVector3(), 0.5f, 0, true, true);
            pastryMoldGunController.gameObject.AddComponent<LDFWTweenRotation>().InitAutoDestroyComponent(
                pastryMoldGunController.transform.localEulerAngles,
                new Vector3(0, 0, 317), 0.5f, 0, true, true);
            yield return new WaitForSeconds(1);
            int pastryCount = int.Parse(actionData.GetValue("pastryCount"));
            int ingredientCount = pastryParent.childCount;
            // The gun is set up for the total number of moldings; for example, 8 pastries with 1
            // mold each gives 8.
            pastryMoldGunController.Init(pastryCount * pastryMoldCountPerPasty);
            int i;
            for (i = 0; i < ingredientCount; i++)
            {
                pastryMoldGunController.SetTargetPastry(pastryParent.GetChild(i).GetComponent<IPastryMoldsPastry>());
                mainCameraController.SwitchPhysicsRaycaster(true);
                while (!pastryMoldGunController.isPastryMoldingFinished)
                {
                    yield return null;
                }
                mainCameraController.SwitchPhysicsRaycaster(false);
                // Every pastry except the last is followed by a 0.5 s move. The first
                // pastryCount-1 moves rotate the parent; later ones slide the gun. For example,
                // with pastryCount 4 and 8 children, moves after pastries 0 to 2 rotate and moves
                // after 3 to 6 slide.
                if (i < ingredientCount - 1)
                {
                    // The slide uses only the horizontal offset between the current and the next
                    // pastry, and it needs a position tweener already on the gun, such as the one
                    // DisplayPastryMoldGun adds.
                    if (i >= pastryCount - 1)
                    {
                        Vector3 distanceVector = pastryParent.GetChild(i + 1).position - pastryParent.GetChild(i).position;
                        distanceVector.y = 0;
                         pastryMoldGunController.GetComponent<LDFWTweenPosition>().Init(
                            pastryMoldGunController.transform.localPosition,
                            pastryMoldGunController.transform.localPosition + distanceVector, 0.5f);
                    }
                    else
                    {
                        float angle = 0;
                        if(pastryParent.GetChild(i).position != pastryParent.GetChild(i+1>=ingredientCount? 0: i+1).position)
                        {
                            // Unsigned angle in the xz plane between the directions from the
                            // parent's centre to the current and the next pastry, so the rotation
                            // always increases y; eight pastries 45 degrees apart give 45.
                            angle = Vector2.Angle(new Vector2(pastryParent.position.x, pastryParent.position.z) - new Vector2(pastryParent.GetChild(i).position.x, pastryParent.GetChild(i).position.z),
                                new Vector2(pastryParent.position.x, pastryParent.position.z) - new Vector2(pastryParent.GetChild(i+1>=ingredientCount? 0: i+1).position.x, pastryParent.GetChild(i+1>=ingredientCount? 0: i+1).position.z));
                        }
                        else
                        {
                            // When two pastries share one position the angle is undefined, so an
                            // even share is used instead: 360 divided by 8 pastries is 45.
                            angle = 360f / ingredientCount;
                        }
                        // Needs an LDFWTweenRotation already on pastryParent; the turn takes 0.5
                        // s, which the wait below covers.
                        pastryParent.GetComponent<LDFWTweenRotation>().Init(pastryParent.localEulerAngles,
                            new Vector3(0, pastryParent.localEulerAngles.y + angle, 0), 0.5f);
                        SoundManager.Instance.PlaySound("03017");
                    }
                    yield return new WaitForSeconds(0.5f);
                }
            }
            // Starts lifting the gun one unit; the call returns at once.
            HidePastryMoldsGun();
            // The new root copies pastryParent's world position, rotation and scale, so the
            // pastries keep their world layout when they are reparented.
            pastryMoldsResultParent = new GameObject("PastryMoldsResult").transform;
            pastryMoldsResultParent.position = pastryParent.position;
            pastryMoldsResultParent.localScale = pastryParent.lossyScale;
            pastryMoldsResultParent.eulerAngles = pastryParent.eulerAngles;
            mainCameraController.SwitchPhysicsRaycaster(true);
            // Setting parent keeps each world pose, and each move empties index 0, so the loop
            // drains all pastries.
            while (pastryParent.childCount > 0)
            {
                pastryParent.GetChild(0).parent = pastryMoldsResultParent;
            }
            mainCameraController.SwitchPhysicsRaycaster(false);
            // Attached under the cooking process controller, and cachedTransform is pointed at it
            // so CleanUp removes the shadows from these pastries.
            pastryMoldsResultParent.parent = (BaseGameManager.CurrentGameManager as KitchenSceneGameManager).cookingProcessController.transform;
            cachedTransform = pastryMoldsResultParent;
            yield return new WaitForSeconds(1);
        }

        /// <summary>
        /// Only starts moving the gun to the data location; it yields a single frame and does not
        /// wait for the 0.5 s tween.
        /// </summary>
        IEnumerator CookiePastryMolds()
        {
            CookingStepActionData actionData = cookingStepData.actionListData[currentActionIndex];
            pastryMoldGunController.gameObject.AddComponent<LDFWTweenPosition>().InitAutoDestroyComponent(
                pastryMoldGunController.transform.localPosition,
                actionData.GetValue("pastryMoldGunLocation").ParseToVector3(), 0.5f, 0, true, true);
            yield return null;
        }

        /// <summary>
        /// Two creaming phases over every pastry. First the player spins the parent via the arrow.
        /// Then the knife is dragged until each pastry's painted progress reaches targetProgress0
        /// inside the first bounds. The same is then done for the second bounds and
        /// targetProgress1, after which the tools are removed and the pastries are marked finished.
        /// </summary>
        IEnumerator CreamingAction()
        {
            CookingStepActionData actionData = cookingStepData.actionListData[currentActionIndex];
            float targetProgress = float.Parse(actionData.GetValue("targetProgress0"));
            int targetStatCount = pastryParent.childCount;
            // Stats are four space-separated numbers in the order minX maxX minY maxY; for
            // example, "0.1 0.9 0.2 0.8" gives min (0.1, 0.2) and max (0.9, 0.8). An extra space
            // yields an empty token that float.Parse rejects.
            string[] targetStats = actionData.GetValue("targetStats0").Split(' ');
            Vector2 targetBrushVectorMin = new Vector2(float.Parse(targetStats[0]), float.Parse(targetStats[2]));
            Vector2 targetBrushVectorMax = new Vector2(float.Parse(targetStats[1]), float.Parse(targetStats[3]));
            // Initialize brush elements
            CakeBrushIngredientController[] brushIngredientControllerArray = new CakeBrushIngredientController[targetStatCount];
            int i;
            for (i = 0; i < targetStatCount; i++)
            {
                // Every child of pastryParent must carry a CakeBrushIngredientController; painting
                // stays off until the knife is ready.
                brushIngredientControllerArray[i] = pastryParent.GetChild(i).GetComponent<CakeBrushIngredientController>();
                brushIngredientControllerArray[i].blendTextureSize = 128;
                brushIngredientControllerArray[i].lineWidth = 40;
                brushIngredientControllerArray[i].Init(targetBrushVectorMin, targetBrushVectorMax);
                brushIngredientControllerArray[i].useNineRays = false;
                brushIngredientControllerArray[i].isPainting = false;
                brushIngredientControllerArray[i].targetAlphaValue = 1;
            }
            yield return new WaitForSeconds(1);
            yield return new WaitForSeconds(mainCameraController.MoveToCakeSlideCamera());
            // Shows the arrow and blocks here until the player starts a spin through
            // SpinPastryParent, whose first step clears isSpinArrowOn.
            SwitchSpinArrowIndication(true);
            mainCameraController.SwitchPhysicsRaycaster(true);
            pastryParent.GetComponent<Collider>().enabled = false;
            isSpinArrowOn = true;
            mainCameraController.SwitchPhysicsRaycaster(true);
            
            while (isSpinArrowOn)
            {
                yield return null;
            }
            mainCameraController.SwitchPhysicsRaycaster(false);
            LDFWTweenRotation rotator = pastryParent.gameObject.AddComponent<LDFWTweenRotation>();
            pastryParent.localEulerAngles = actionData.GetValue("pastryParentRotation").ParseToVector3();
            // The cream bowl is instantiated here, slides in along x from -0.98 to -0.117 over 0.5
            // s, and stores that tweener for the reverse slide at the end.
            BrushCreamBowlController brushBowlController = CommonFunctions.InstantiateResourceAtDefaultPosition("KitchenScene/BrushStep/CreamBowl").GetComponent<BrushCreamBowlController>();
            brushBowlController.transform.SetParent(generalParent);
            brushBowlController.positionTweener = brushBowlController.gameObject.AddComponent<LDFWTweenPosition>()
                .Init(new Vector3(-0.98f, 0.097f, 0.255f), new Vector3(-0.117f, 0.043f, 0.321f), 0.5f, 0, false) as LDFWTweenPosition;
            brushBowlController.transform.localScale = Vector3.one * 0.8f;
            brushBowlController.transform.localEulerAngles = new Vector3(8, 88, 22);
            // The shared brush tool must be a PastryMoldsCreamingToolController, since the as cast
            // gives null otherwise and Init would throw.
            brushBowlController.brushToolController = BakingCommon.Singleton<BrushToolController>.Instance;
            creamingToolController = brushBowlController.brushToolController as PastryMoldsCreamingToolController;
            creamingToolController.Init(brushBowlController, brushIngredientControllerArray);
            creamingToolController.lineWidth = 80;
            // The tool collider stays off until the knife is in its pose, so no stroke can start
            // early.
            creamingToolController.GetComponent<Collider>().enabled = false;
            creamingToolController.shouldDrag = true;
            // Creaming action
            brushBowlController.SlideBrushBowl(true);
            yield return new WaitForSeconds(0.5f);
            brushBowlController.PrepareKnifeController();
            yield return new WaitForSeconds(1.5f);
            // The knife joint is reparented out of the bowl so it stays when the bowl slides away,
            // and then gets its own position and rotation tweens.
            Transform knifeJoint = brushBowlController.knifeJoint;
            knifeJoint.SetParent(generalParent);
            brushBowlController.SlideBrushBowl(false);
            knifeJoint.gameObject.AddComponent<LDFWTweenPosition>().Init(knifeJoint.localPosition, new Vector3(-0.128f, 0.304f, 0.282f), 0.5f, 0, true);
            knifeJoint.gameObject.AddComponent<LDFWTweenRotation>().Init(
                new Vector3(290.5f, 17.5f, 158.1f), new Vector3(388,174,-5), 0.5f);
            yield return new WaitForSeconds(1);
            creamingToolController.GetComponent<Collider>().enabled = true;
            creamingToolController.canDrag = true;
            creamingToolController.draggingOffset = new Vector3(0, 111, 0);
            mainCameraController.SwitchPhysicsRaycaster(true);
            // Checks every 0.5 s how many pastries have reached targetProgress and exits only when
            // all have; for example, with 8 pastries and a target of 0.9, one pastry at 0.85 keeps
            // the loop waiting.
            while (true)
            {
                i = 0;
                foreach (CakeBrushIngredientController brushIngredientController in brushIngredientControllerArray)
                {
                    if (brushIngredientController.GetProgress() >= targetProgress)
                    {
                        i++;
                    }
                }
                if (i != targetStatCount)
                {
                    yield return new WaitForSeconds(0.5f);
                            }
                else
                {
                    break;
                }
            }
            // Waits for the current drag to end, so the phase does not switch in the middle of a
            // stroke.
            while (BakingCommon.Singleton<BrushToolController>.Instance.isDragging)
            {
                yield return null;
            }
            mainCameraController.SwitchPhysicsRaycaster(false);
            DebugLogger.Log("TopSlide");
            // Phase 2 uses a thinner line and a different drag offset.
            creamingToolController.shouldDrag = true;
            creamingToolController.lineWidth = 40;
            creamingToolController.draggingOffset = new Vector3(40, -60, 0);
            yield return new WaitForSeconds(mainCameraController.MoveToCakeBrushOperation2Camera());
            // Phase 2
            knifeJoint.gameObject.GetComponent<LDFWTweenPosition>().Init(knifeJoint.localPosition, new Vector3(-0.144f, 0.175f, 0.321f), 0.5f, 0, true);
            knifeJoint.gameObject.GetComponent<LDFWTweenRotation>().Init(
                new Vector3(.0f, -1f, 154.7f), new Vector3(-83,-9,165), 0.5f, 0.3f);
            yield return new WaitForSeconds(0.5f);
            targetStats = actionData.GetValue("targetStats1").Split(' ');
            targetBrushVectorMin = new Vector2(float.Parse(targetStats[0]), float.Parse(targetStats[2]));
            targetBrushVectorMax = new Vector2(float.Parse(targetStats[1]), float.Parse(targetStats[3]));
            // New paint bounds from "targetStats1" and nine-ray sampling for the second phase.
            foreach (CakeBrushIngredientController brushIngredientController in brushIngredientControllerArray)
            {
                brushIngredientController.SetPaintBounds(targetBrushVectorMin, targetBrushVectorMax);
                brushIngredientController.useNineRays = true;
            }
            targetProgress = float.Parse(actionData.GetValue("targetProgress1"));
            mainCameraController.SwitchPhysicsRaycaster(true);
            mainCameraController.SwitchPhysicsRaycaster(true);
            while (true)
            {
                i = 0;
                foreach (CakeBrushIngredientController brushIngredientController in brushIngredientControllerArray)
                {
                    if (brushIngredientController.GetProgress() >= targetProgress)
                    {
                        i++;
                    }
                }
                if (i != targetStatCount)
                {
                    yield return new WaitForSeconds(0.5f);
                }
                else
                {
                    break;
                }
            }
            while (BakingCommon.Singleton<BrushToolController>.Instance.isDragging)
            {
                yield return null;
            }
            // Hides the bowl and the shared tool, then stops any running spin and its sound.
            brushBowlController.gameObject.SetActive(false);
            BakingCommon.Singleton<BrushToolController>.Instance.gameObject.SetActive(false);
            mainCameraController.SwitchPhysicsRaycaster(false);
            if (spinPastryParentIEnumerator != null)
            {
                StopCoroutine(spinPastryParentIEnumerator);
            }
            if (pastryParentRotateSound != null)
            {
                pastryParentRotateSound.Stop();
            }
            // Each pastry is marked finished, and one frame later its painting is turned off.
            foreach (CakeBrushIngredientController brushIngredientController in brushIngredientControllerArray)
            {
                brushIngredientController.SetToFinished();
                yield return null;
                brushIngredientController.isPainting = false;
            }
            yield return null;
            // Reverses the bowl singleton's stored position tweener so it slides back from its
            // current spot to where it came from, replacing its end listeners with one that
            // destroys the bowl object.
            LDFWTweenPosition positionTweener = (BakingCommon.Singleton<BrushBowlController>.Instance as BrushCreamBowlController).positionTweener;
            positionTweener.toValue = positionTweener.fromValue;
            positionTweener.fromValue = positionTweener.transform.localPosition;
            positionTweener.tweenEndEvent.RemoveAllListeners();
            positionTweener.tweenEndEvent.AddListener(() =>
            {
                Destroy(positionTweener.gameObject);
            });
            positionTweener.gameObject.SetActive(true);
            positionTweener.Play();
            // Restores the collider that the spin phase disabled.
            pastryParent.GetComponent<Collider>().enabled = true;
            if (spinPastryParentIEnumerator != null)
            {
                StopCoroutine(spinPastryParentIEnumerator);
            }
        }

        /// <summary>
        /// Lets the player drop one fruit from the panel onto the molded cake; each new drop
        /// replaces the previous fruit result. After the display camera move, the fruit result's
        /// children are handed out to the pastries and the result object is removed.
        /// </summary>
        IEnumerator CakeExtraIngredientStep()
        {
            pastryParentCollider.enabled = true;
            mainCameraController.MoveToCakeExtraIngredientCamera();
            ExtraIngredientPanelController extraIngredientPanelController = (BaseUICanvasController.CurrentCanvasController as KitchenSceneUICanvasController).extraIngredientPanelController;
            // Fixed count given to the panel, independent of the fruit list's length.
            int ingredientCount = 7;
            string pastryLocationName = "KitchenScene/ExtraIngredientStep/Fruit/";
            Transform currentExtraIngredientResult = null;
            string[] fruitList = CommonFunctions.GetCakeFruitList();
            // Turns each fruit name into a full resource path; the same paths plus "_Result" name
            // the result objects.
            for (int i = 0; i < fruitList.Length; i++)
            {
                fruitList[i] = pastryLocationName + fruitList[i];
            }
            extraIngredientPanelController.LoadIngredients(fruitList, ingredientCount,
                new Collider[] { pastryParentCollider }, false, null, (ingredientTransform, colliderIndex, elementIndex, effectJoint) =>
                {
                    // The captured local lets a new drop destroy the previous result, and it lets
                    // the wait loop below see the result assigned inside the tween callback.
                    if (currentExtraIngredientResult != null)
                    {
                        Destroy(currentExtraIngredientResult.gameObject);
                    }
                    ingredientTransform.localScale = Vector3.one;
                    SoundManager.Instance.PlaySound("09003");
                    // The dropped fruit falls from 0.606 to 0.37 above the result root over 0.5 s,
                    // then shrinks away over one second while its result object grows from zero to
                    // full size at a fixed local pose.
                    ingredientTransform.gameObject.AddComponent<LDFWTweenWorldPosition>().InitWithEndEvent(
                        pastryMoldsResultParent.position + new Vector3(0, 0.606f, 0),
                        pastryMoldsResultParent.position + new Vector3(0, 0.37f, 0), 0.5f, 0,
                        () =>
                        {
                            ingredientTransform.gameObject.AddComponent<LDFWTweenScale>().InitAutoDestroyGO(ingredientTransform.localScale, Vector3.zero, 1, 0, true, true);
                            currentExtraIngredientResult = CommonFunctions.InstantiateResourceAtDefaultPosition(fruitList[elementIndex] + "_Result").transform;
                            currentExtraIngredientResult.SetParent(pastryMoldsResultParent);
                            currentExtraIngredientResult.localPosition = new Vector3(-0.0036f, 0.2121f, -0.0087f);
                            currentExtraIngredientResult.localScale = Vector3.zero;
                            currentExtraIngredientResult.localEulerAngles = new Vector3(0, 113.4f, 0);
                            currentExtraIngredientResult.gameObject.AddComponent<LDFWTweenScale>().
                            InitAutoDestroyComponent(Vector3.zero, Vector3.one, 0.5f, 0, true, true);
                    });
                }, null);
            yield return new WaitForSeconds(0.5f);
            extraIngredientPanelController.OpenPanel(0.2f);
            // Ends only after a drop's fall has finished and its result exists.
            while (currentExtraIngredientResult == null)
            {
                yield return null;
            }
            extraIngredientPanelController.ClosePanel(0.2f);
            yield return new WaitForSeconds(1);
            yield return new WaitForSeconds(mainCameraController.MoveToCakeDisplayCamera());
            // The k-th child of the result goes to the k-th child of pastryMoldsResultParent. The
            // result itself was added last there, so the pastries come first, and setting parent
            // keeps each piece's world pose.
            int childIndex = 0;
            while (currentExtraIngredientResult.childCount > 0)
            {
                currentExtraIngredientResult.GetChild(0).parent = pastryMoldsResultParent.GetChild(childIndex);
                childIndex++;
            }
            // The empty result container is destroyed, and cachedTransform again points at the
            // pastry root.
            Destroy(currentExtraIngredientResult.gameObject);
            cachedTransform = pastryMoldsResultParent;
        }

        /// <summary>
        /// Lets the player drop one of five ornaments; the dropped one gets an ornament controller
        /// and a BoxCollider, and is initialised with a target pose relative to pastryParent and a
        /// callback that ends the wait.
        /// </summary>
        IEnumerator CakeOrnamentStep()
        {
            ExtraIngredientPanelController extraIngredientPanelController = (BaseUICanvasController.CurrentCanvasController as KitchenSceneUICanvasController).extraIngredientPanelController;
            string ornamentLocationName = "KitchenScene/PastryMoldsStep/CakeOrnament/";
            Transform currentExtraIngredientResult = null;
            string[] ornamentList = new string[] {
                ornamentLocationName + "CakeOrnament0",
                ornamentLocationName + "CakeOrnament1",
                ornamentLocationName + "CakeOrnament2",
                ornamentLocationName + "CakeOrnament3",
                ornamentLocationName + "CakeOrnament4"};
            Vector3 targetLocation = new Vector3(0.022f, 0.426f, -0.058f);
            Vector3 targetRotation = new Vector3(28, 100, 0);
            Vector3 targetScale = Vector3.one * 0.8f;
            // Set only by the ornament's callback; the wait below polls it every frame.
            bool isOrnamentDropped = false;

            extraIngredientPanelController.LoadIngredients(ornamentList, ornamentList.Length,
                new Collider[] { pastryParentCollider }, false, null, (ingredientTransform, colliderIndex, elementIndex, effectJoint) =>
                {
                    if (currentExtraIngredientResult != null)
                    {
                        Destroy(currentExtraIngredientResult.gameObject);
                    }
                    // OnDroppedToCollider is called right after Init, so the ornament starts its
                    // placement as soon as it is dropped.
                    PastryMoldsCakeOrnamentController ornament = ingredientTransform.gameObject.AddComponent<PastryMoldsCakeOrnamentController>();
                    ingredientTransform.gameObject.AddComponent<BoxCollider>();
                    ornament.Init(() =>
                    {
                        isOrnamentDropped = true;
                        SoundManager.Instance.PlaySound("09005");
                    }, pastryParent.GetComponent<Collider>(), targetLocation, targetRotation, targetScale, pastryParent);
                    ornament.OnDroppedToCollider();
                }, null, false);
            yield return new WaitForSeconds(0.5f);
            extraIngredientPanelController.OpenPanel(0.2f);
            while (!isOrnamentDropped)
            {
                yield return null;
            }
            extraIngredientPanelController.ClosePanel(0.2f);
            mainCameraController.MoveToCakeDisplayCamera();
            yield return new WaitForSeconds(1);

        }

        /// <summary>
        /// Places the gun off to the side, shows it, slides it into place over 0.5 s, and reveals
        /// its body after 0.6 s, after that slide has finished.
        /// </summary>
        IEnumerator DisplayPastryMoldGun()
        {
            pastryMoldGunController.transform.localPosition = new Vector3(0.787f, 0.487f, 0.457f);
            pastryMoldGunController.transform.localEulerAngles = new Vector3(0.176f, 6.324f, -71.205f);
            pastryMoldGunController.gameObject.SetActive(true);
            pastryMoldGunController.gameObject.AddComponent<LDFWTweenPosition>().Init(pastryMoldGunController.transform.localPosition, new Vector3(-0.027f, 0.461f, 0.467f), 0.5f, 0);
            yield return new WaitForSeconds(0.6f);
            pastryMoldGunController.SwitchGunBody(true);
        }

        /// <summary>
        /// Plays the gun's existing position tween in reverse and waits its duration.
        /// </summary>
        IEnumerator HidePastryMoldGun()
        {
            LDFWTweenPosition tweener = pastryMoldGunController.GetComponent<LDFWTweenPosition>();
            tweener.SwitchFromAndTo();
            tweener.Play();
            yield return new WaitForSeconds(tweener.duration);
        }

        /// <summary>
        /// Reuses the gun's position tweener to lift it one unit over 0.5 s from wherever it is
        /// now, without waiting.
        /// </summary>
        void HidePastryMoldsGun()
        {
            pastryMoldGunController.GetComponent<LDFWTweenPosition>().Init(
                            pastryMoldGunController.transform.localPosition,
                            pastryMoldGunController.transform.localPosition + new Vector3(0f, 1f, 0f), 0.5f, 0, true);
        }

        /// <summary>
        /// Stops any spin still running before starting a new one, so two coroutines never drive
        /// the rotation at once.
        /// </summary>
        public void SpinPastryParent()
        {
            if(spinPastryParentIEnumerator != null)
            {
                StopCoroutine(spinPastryParentIEnumerator);
            }
            spinPastryParentIEnumerator = SpinPastryParentCoroutine();
            StartCoroutine(spinPastryParentIEnumerator);
        }

        /// <summary>
        /// Hides the arrow, which releases CreamingAction's wait and enables the tool collider,
        /// then spins pastryParent relative to its starting angle. It turns at 0.3 turns per second
        /// for about one second (about 108 degrees), then slows for 0.3 s (roughly 16 degrees
        /// more). After a one-second pause it shows the arrow again.
        /// </summary>
        IEnumerator SpinPastryParentCoroutine()
        {
            SwitchSpinArrowIndication(false);
            float speed = 0.3f;
            Vector3 originalPastryParentRotation = pastryParent.localEulerAngles;
            Vector3 addedPastryParentRotation = Vector3.zero;
            yield return null;
            for(float elapsedTime = 0; elapsedTime <= 1; elapsedTime+= Time.deltaTime)
            {
                addedPastryParentRotation.y += 360 * speed * Time.deltaTime;
                pastryParent.localEulerAngles = originalPastryParentRotation + addedPastryParentRotation;
                // The AudioSource is created on the first spin and replayed on later frames
                // whenever it has stopped.
                if(pastryParentRotateSound != null)
                {
                    if(!pastryParentRotateSound.isPlaying)
                    {
                        pastryParentRotateSound.Play();
                    }
                }
                else
                {
                    pastryParentRotateSound = pastryParent.gameObject.AddComponent<AudioSource>();
                    pastryParentRotateSound.clip = SoundManager.Instance.LoadSound("09004");
                    pastryParentRotateSound.Play();
                }
                yield return null;
            }
            // Speed drops by one turn per second each second, so 0.3 reaches about zero by the end
            // of this 0.3 s loop.
            for (float elapsedTime = 0; elapsedTime <= 0.3f; elapsedTime += Time.deltaTime)
            {
                speed -= Time.deltaTime;
                addedPastryParentRotation.y += 360 * speed * Time.deltaTime;
                pastryParent.localEulerAngles = originalPastryParentRotation + addedPastryParentRotation;
                yield return null;
            }
            // Showing the arrow again disables the tool collider, so the player must spin once
            // more before brushing can continue.
            yield return new WaitForSeconds(1);
            SwitchSpinArrowIndication(true);
        }

        /// <summary>
        /// Keeps the arrow, isSpinArrowOn, the camera and the tool collider in step: with the arrow
        /// on, the camera shows the slide view and the tool collider is off; with it off, the
        /// camera shows the first brush view and the collider is on.
        /// </summary>
        public void SwitchSpinArrowIndication(bool state)
        {
            creamingSpinArrowController.SwitchArrow(state);
            isSpinArrowOn = state;
            if (state)
            {
                mainCameraController.MoveToCakeSlideCamera();
            }
            else
            {
                mainCameraController.MoveToCakeBrushOperation1Camera();
            }
            // The tool exists only after CreamingAction has fetched it, so earlier calls, such as
            // the one from Awake, skip the collider.
            if (creamingToolController != null)
            {
                creamingToolController.GetComponent<Collider>().enabled = !state;
            }
        }
        #endregion
    }
}
