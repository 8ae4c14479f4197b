/*
 * Runs the cutting-board stage of a cooking step. It reads the CutStageSetting XML and turns each
 * ingredient's numbered Action nodes into an ordered list of coroutine entries, then hands that
 * list to the base step procedure. The entries share state through currentIngredient, the tip,
 * middle and end reference points, cutCount, and the child lists of the component parent, the
 * cacher and the result cache, so each entry expects the scene that earlier entries left behind.
 * Pieces are split along planes built from player swipes, from evenly spaced guide lines or from
 * the shredder's pose. Finished bowls are copied into a hidden cache and laid out together at the
 * very end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using BakingCommon;
using LDFW.Tweener;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace KitchenScene
{
    /// <summary>
    /// Each cutting action is a private coroutine here. LoadStepData decides the order in which
    /// they run, and each action reads its settings from the Action node in ingredientData whose
    /// number matches currentActionIndex.
    /// </summary>
    public class CuttingStepController : CookingStepController
    {
        /// <summary>
        /// This is the piece that the chop, duplicate and cache actions work on.
        /// LoadIngredientAction replaces it with a freshly loaded prefab, ChopIngredient swaps it
        /// for the remaining part after each chop, and the cache steps can point it at a cached
        /// piece when setAsCurrentIngredient is present.
        /// </summary>
        public Transform currentIngredient;
        /// <summary>
        /// ChopIngredient uses this splitter on the current piece. It is read again from the new
        /// current piece after each chop and after a cache step that sets a new current ingredient.
        /// </summary>
        public ShatterTool currentShatterTool;

        /// <summary>
        /// This is the base slide for each chopped slice, scaled down as the chop count rises. With
        /// targetCutCount 10 and cutCount 4, a slice moves by -0.1 × 0.6 = -0.06 on local x.
        /// </summary>
        private Vector3 cuttedIngredientMovingVector = new Vector3(-0.1f, 0f, 0f);

        // parents of the componennts involved in the step
        protected Transform generalParent;                   // general parent
        /// <summary>
        /// Its children are the live cut pieces. FreeCutStep and ResultPlateStep wait on its child
        /// count, and the cache and shred steps take their first and last children from it.
        /// </summary>
        protected Transform ingredientComponentParent;       // the parent to contain chopped ingredient components
        /// <summary>
        /// Parked pieces sit here in the order they arrived. RetrieveCachedIngredient picks one by
        /// its child index, so taking a piece out shifts every later index down by one.
        /// </summary>
        protected Transform ingredientCacher;                // the parent to contain prefab ingredient components
        protected Transform ingredientContainer;             // the container for ingredient prefab
        protected Transform ingredientContainerPlate;        // the plate inside of the container
        protected Transform ingredientGrabPoint;             // the grabbing point of the ingredient

        /// <summary>
        /// The tip and end points are shared scratch points. CutLineAction, ChopCutStep,
        /// FreeCutBasedOnPosition and ShredStep each move them before use, and CutIngredients,
        /// ChopIngredient and CutIngredientsBasedOnPlane read them afterwards.
        /// </summary>
        protected Transform ingredientTipTransform;          // the transform representing the start point of chopping

        protected Transform ingredientEndTransform;          // the transform representing the end point of chopping

        /// <summary>
        /// Only ShredStep moves and reads this point; it serves as the third point that fixes the
        /// shredder's cut plane.
        /// </summary>
        protected Transform ingredientMiddleTransform;       // the transform representing the mid point of chopping

        protected Transform ingredientResultDishParent;      // the original parent of result dishes

        /// <summary>
        /// CacheResultPlateStep fills this with inactive bowl copies, and DisplayResultPlates
        /// activates the parent and lays out its first four children.
        /// </summary>
        protected Transform ingredientResultCacheParent;     // the parent of cached start points

        /// <summary>
        /// Awake sets its scale to zero, which keeps it out of sight until DisplayShredder scales
        /// it back to one.
        /// </summary>
        protected Transform shredderModel;                   // the model of the shredder, which we need to show while shredder step starts

        protected Transform cuttingEffect;                   // the effect of cutting

        float cuttingEffectDisableCountDown = 10000;

        bool canCuttingEffectMove;
        
        /// <summary>
        /// These are one-shot flags read from the XML by ChopCutStep. ChopIngredient clears each
        /// one after the chop it causes, so the next call falls through to the evenly spaced
        /// branch.
        /// </summary>
        protected bool chopOffTip;

        protected bool chopOffEnd;

        protected ObjectSeperator objectSeperatorController;

        /// <summary>
        /// This counter is shared. ChopCutStep loops until it reaches targetCutCount,
        /// ChopIngredient advances it per chop, and CutIngredientsBasedOnPlane adds one per created
        /// part and uses it to name the parts C0, C1 and so on.
        /// </summary>
        protected int cutCount;

        // the current step action's target count
        protected int targetCutCount = 10;


        /// <summary>
        /// This prefix under a Resources folder is used for every prefab, setting file and effect
        /// this step loads, so all of those assets must sit under this path.
        /// </summary>
        private string resourcesParentDirPath = "KitchenScene/CuttingStep/";

        #region Xml Data
        /// <summary>
        /// The root CuttingBoard node holds the DishProcedure and Ingredients sections that the
        /// other two nodes are taken from.
        /// </summary>
        private XmlNode cuttingBoardData;

        /// <summary>
        /// This is the DishProcedure child named after the current dessert type. Its Ingredient0,
        /// Ingredient1 and following children give the order in which ingredients are processed.
        /// </summary>
        private XmlNode dishProcedureData;

        /// <summary>
        /// This is the Ingredients entry for the ingredient now being processed, set by
        /// LoadIngredientData. Every action entry reads its own Action node from here.
        /// </summary>
        private XmlNode ingredientData;
        #endregion

        #region Step Property
        // the current target ingredient index we are handling currently
        private int currentIngredientIndex = 0;

        // the current dish name in this step
        private string currentDishName = string.Empty;

        // the current ingredient name in this step
        private string currentIngredientName = string.Empty;
        #endregion

        IEnumerator cookingProcedureIEnumerator;

        private Vector3 ingreidentComponentParentInitialLocation = Vector3.zero;
        /// <summary>
        /// CalculateCurrentIngredientWorldPosition writes the average world position of the cut
        /// pieces here.
        /// </summary>
        private Vector3 currentIngredientWorldPosition;
        private float ingredientGrabDistance;

        // A temporary Vector3 to keep track of the current Chop reference point
        private Vector3 tempCurrentCutReferencePoint;

        /// <summary>
        /// This holds the hidden result dish loaded by the latest ResultPlateStep. On a successful
        /// drop, its first child's children become the bowl contents.
        /// </summary>
        private Transform currentIngredientResultPlate;

        // the collider on our cutting board
        public Collider cutboardCollider;

        /// <summary>
        /// This is the shredder's resting local position under generalParent. DisplayShredder drops
        /// it here from one unit above, and HideShredder lifts it one unit up again.
        /// </summary>
        private Vector3 shredderInitialPosition = new Vector3(0.044f, 0.158f, -0.138f);

        /// <summary>
        /// base.Awake runs first, then the named children of GeneralParent are cached into fields.
        /// The names must match the prefab hierarchy exactly, because Transform.Find returns null
        /// for a missing child and the later steps use these fields without checks.
        /// </summary>
        protected void Awake()
        {
            base.Awake();

            generalParent = transform.Find("GeneralParent");
            ingredientComponentParent = generalParent.Find("IngredientComponentsParent");
            ingredientCacher = generalParent.Find("IngredientCacher");
            ingredientContainer = generalParent.Find("IngredientContainer");
            ingredientContainerPlate = ingredientContainer.Find("IngredientParent");
            ingredientGrabPoint = generalParent.Find("IngredientGrabPoint");

            ingredientTipTransform = generalParent.Find("IngredientTipPosition");
            ingredientEndTransform = generalParent.Find("IngredientEndPosition");
            ingredientMiddleTransform = generalParent.Find("IngredientMiddlePosition");

            ingredientResultDishParent = generalParent.Find("IngredientResultDishParent");
            ingredientResultCacheParent = generalParent.Find("IngredientResultCacheParent");

            objectSeperatorController = GetComponent<ObjectSeperator>();

            shredderModel = generalParent.Find("Shredder");
            // Zero scale hides the shredder while it stays active; DisplayShredder restores scale
            // one when a Shred sequence needs it.
            shredderModel.localScale = Vector3.zero;

            // Three scene objects are added to the base class's hiddenObjects list, and the list
            // is switched with false at once.
            hiddenObjects.Add(GameObject.Find("SceneObjects/ganmianzhang"));
            hiddenObjects.Add(GameObject.Find("SceneObjects/jiaodian"));
            hiddenObjects.Add(GameObject.Find("Tools/jiaodian"));
            SwitchHiddenObjects(false);
        }

        /// <summary>
        /// The step UI and the action list are built before the base procedure starts, because the
        /// base run receives the filled stepActionList. The start, end and callBack delegates are
        /// only passed through.
        /// </summary>
        public override IEnumerator StartStepProcedure(Action start, Action end, Action callBack)
        {
            if (mainCameraController == null)
                DebugLogger.Log("MainCameraController is null");

            // The panel prefab is loaded under the current UI canvas. Zero anchoredPosition and
            // zero sizeDelta make it match its anchor rectangle, and its scale is reset to one
            // after parenting.
            RectTransform panel = (Instantiate(Resources.Load(resourcesParentDirPath + "CuttingStepPanel"), BaseUICanvasController.CurrentCanvasController.transform) as GameObject).transform as RectTransform;
            panel.anchoredPosition = Vector2.zero;
            panel.sizeDelta = Vector2.zero;
            panel.localScale = Vector3.one;

            // Each run gets a fresh list, so entries from an earlier run are not queued again.
            stepActionList = new List<StepActionDelegate>();

            // Parsing takes one frame per Action node. This waits for all of it to finish before
            // the base procedure sees the list.
            yield return StartCoroutine(LoadStepData());

            yield return StartCoroutine(base.StartStepProcedure(start, end, callBack));
        }

        /// <summary>
        /// After the base cleanup, this also destroys the GameObject holding the
        /// CuttingStepUIController singleton.
        /// </summary>
        protected override void CleanUp()
        {
            base.CleanUp();

            Destroy(BakingCommon.Singleton<CuttingStepUIController>.Instance.gameObject);
        }

        #region Coroutines
        /// <summary>
        /// Builds the ordered action list from CutStageSetting. For each IngredientN under the
        /// dessert's procedure node it appends LoadIngredientData, then one entry per ActionM of
        /// that ingredient, then IncrementIngredientIndex and ResetActionIndex. DisplayResultPlates
        /// closes the list. Both numbered sequences stop at the first missing index, so
        /// Ingredient0, Ingredient1, Ingredient3 yields two ingredients. For example, two
        /// ingredients with three and two actions give 1+3+2 + 1+2+2 + 1 = 12 entries.
        /// </summary>
        IEnumerator LoadStepData()
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml((Resources.Load(resourcesParentDirPath + "CutStageSetting") as TextAsset).text);

            cuttingBoardData = doc.SelectSingleNode("CuttingBoard");
            if (cuttingBoardData == null)
            {
                DebugLogger.LogError("CuttingBoard data cannot be null");
            }

            // The ToString result of the current dessert type must equal a child element name
            // under DishProcedure.
            dishProcedureData = cuttingBoardData.SelectSingleNode("DishProcedure").SelectSingleNode(GlobalGameState.currentDessertType.ToString());
            if (dishProcedureData == null)
            {
                DebugLogger.LogError("DishProcedureData cannot be null");
            }

            int ingredientIndex = 0;
            // Only the presence of IngredientN is tested here. The named ingredient definition is
            // looked up separately under the Ingredients section.
            while (dishProcedureData.SelectSingleNode("Ingredient" + ingredientIndex) != null)
            {
                // LoadIngredientData is queued rather than run now. ingredientData is therefore
                // set at play time, in the same order the ingredients are counted here.
                stepActionList.Add(LoadIngredientData);

                // The name attribute of IngredientN is used as an element name under Ingredients,
                // so it must be a valid XML element name.
                XmlNode tempIngredientData = cuttingBoardData.SelectSingleNode("Ingredients").SelectSingleNode(dishProcedureData.SelectSingleNode("Ingredient" + ingredientIndex).Attributes["name"].Value);
                if (tempIngredientData == null)
                {
                    Debug.LogError("Could not load ingredient data: " + dishProcedureData.SelectSingleNode("Ingredient" + ingredientIndex).Attributes["name"].Value);
                }

                int actionIndex = 0;
                while (tempIngredientData.SelectSingleNode("Action" + actionIndex) != null)
                {
                    // Each action entry reads its own node as "Action" + currentActionIndex when
                    // it runs, so the entries added here have to line up with the XML action
                    // numbers, so every supported type adds exactly one entry.
                    switch (tempIngredientData.SelectSingleNode("Action" + actionIndex).Attributes["type"].Value)
                    {
                        case "LoadIngredient":
                            stepActionList.Add(LoadIngredientAction);
                            break;

                        case "Cutline":
                            stepActionList.Add(CutLineAction);
                            break;

                        case "CacheFirst":
                            stepActionList.Add(CacheFirstStep);
                            break;

                        case "CacheLast":
                            stepActionList.Add(CacheLastStep);
                            break;

                        case "CalculateCurrentIngredientWorldPosition":
                            stepActionList.Add(CalculateCurrentIngredientWorldPosition);
                            break;

                        case "ResultPlate":
                            stepActionList.Add(ResultPlateStep);
                            break;

                        case "RetrieveCacher":
                            stepActionList.Add(RetrieveCachedIngredient);
                            break;

                        case "ChopCut":
                            stepActionList.Add(ChopCutStep);
                            break;

                        case "FreeCut":
                            stepActionList.Add(FreeCutStep);
                            break;

                        case "Shred":
                            stepActionList.Add(ShredStep);
                            break;

                        case "DisplayShredder":
                            stepActionList.Add(DisplayShredder);
                            break;

                        case "FalseCut":
                            // No false-cut step is here; this no-op entry only takes the turn.
                            stepActionList.Add(IncrementIngredientIndex);
                            break;

                        case "Wait":
                            stepActionList.Add(WaitAction);
                            break;

                        case "DuplicateCurrentIngredientToCache":
                            stepActionList.Add(DuplicateCurrentIngredientToCacheStep);
                            break;

                        case "CacheResultPlate":
                            stepActionList.Add(CacheResultPlateStep);
                            break;

                        default:
                            Debug.LogError("Type is not supported: " + tempIngredientData.SelectSingleNode("Action" + actionIndex).Attributes["type"].Value);
                            break;
                    }

                    // Yielding once per parsed action spreads the parsing over several frames
                    // instead of doing it all in one.
                    yield return null;

                    actionIndex++;
                }
                // These two entries close each ingredient block. The first yields nothing, and the
                // second sets currentActionIndex back to -1 before the next block starts.
                stepActionList.Add(IncrementIngredientIndex);
                stepActionList.Add(ResetActionIndex);

                ingredientIndex++;
            }

            // This is appended once after all ingredients, so the cached bowls are shown only at
            // the very end of the step.
            stepActionList.Add(DisplayResultPlates);
        }

        /// <summary>
        /// Fetch the ingredient data based on the currentIngredientIndex
        /// </summary>
        IEnumerator LoadIngredientData()
        {
            // Reads IngredientN, where N is currentIngredientIndex, and switches ingredientData to
            // that ingredient's definition. The index then moves on so the next block reads the
            // next ingredient.
            ingredientData = cuttingBoardData.SelectSingleNode("Ingredients").SelectSingleNode(dishProcedureData.SelectSingleNode("Ingredient" + currentIngredientIndex).Attributes["name"].Value);
            currentIngredientIndex++;

            // This entry has no Action node of its own. Stepping currentActionIndex back by one
            // keeps each entry that follows reading the Action node whose number matches its
            // position in the block.
            currentActionIndex--;

            yield break;
        }

        /// <summary>
        /// Load the current game ingredient as well as all of its components
        /// </summary>
        IEnumerator LoadIngredientAction()
        {
            // Every setting comes from this Action node: the prefab, localScale and localRotation
            // attributes, plus optional LDFWTweenPosition and Components children.
            XmlNode ingredientActionData = ingredientData.SelectSingleNode("Action" + currentActionIndex);

            // Destroy the current game ingredient
            if (currentIngredient != null)
            {
                // Only one freshly loaded ingredient is kept at a time; the previous one is
                // destroyed before the new one is made.
                Destroy(currentIngredient.gameObject);
            }

            // Instantiate the current game ingredient model
            currentIngredient = CommonFunctions.InstantiateResourceAtDefaultPosition(resourcesParentDirPath + ingredientActionData.Attributes["prefab"].Value);
            // If the load fails, the action ends here without adding components or parenting the
            // piece.
            if (currentIngredient == null)
            {
                Debug.LogError("Target ingredient cannot be loaded");
                yield break;
            }

            if (currentIngredient.GetComponent<MeshRenderer>() != null)
            {
                // A MeshRenderer on the loaded root gets the Unlit/Texture shader. A root without
                // one keeps its material unchanged.
                currentIngredient.GetComponent<MeshRenderer>().material.shader = Shader.Find("Unlit/Texture");
            }

            // Parent the current game ingredient
            currentIngredient.parent = generalParent;
            currentIngredient.name = "CurrentIngredient";
            // Setting scale and angles
            currentIngredient.localScale = ingredientActionData.Attributes["localScale"].Value.ParseToVector3();
            // Scale and rotation are set while the piece is under generalParent, so the XML values
            // are relative to generalParent. The later move under ingredientComponentParent keeps
            // that world pose, because assigning Transform.parent preserves world position,
            // rotation and scale.
            currentIngredient.localEulerAngles = ingredientActionData.Attributes["localRotation"].Value.ParseToVector3();

            if (ingredientActionData.SelectSingleNode("LDFWTweenPosition") != null)
            {
                // The entry tween comes with a sound effect and the ingredient's voice clip, which
                // is named by the voice attribute on the ingredient node rather than on the
                // action.
                BakingCommon.Singleton<SoundManager>.Instance.PlaySound("03006", 0f, true, false, false);

                BakingCommon.Singleton<SoundManager>.Instance.PlayVoice(ingredientData.Attributes["voice"].Value, 0, false, false);
                // Slides the piece from the from position to the to position over time seconds,
                // starting after delay seconds.
                currentIngredient.gameObject.AddComponent<LDFWTweenPosition>().InitAutoDestroyComponent(
                    ingredientActionData.SelectSingleNode("LDFWTweenPosition").Attributes["from"].Value.ParseToVector3(),
                    ingredientActionData.SelectSingleNode("LDFWTweenPosition").Attributes["to"].Value.ParseToVector3(),
                    float.Parse(ingredientActionData.SelectSingleNode("LDFWTweenPosition").Attributes["time"].Value),
                    float.Parse(ingredientActionData.SelectSingleNode("LDFWTweenPosition").Attributes["delay"].Value),
                    true, true);

                // The wait runs 10% past the tween time, so a time of 1.0 gives a 1.1 s wait. The
                // delay attribute is not part of this wait.
                yield return new WaitForSeconds(
                    float.Parse(ingredientActionData.SelectSingleNode("LDFWTweenPosition").Attributes["time"].Value) * 1.1f // Make sure this is higher than the time of Tweener, in case of mistakes
                );
            }

            if (ingredientActionData.SelectSingleNode("Components") != null)
            {
                // TargetUVMapper gets its start and size as two-component vectors parsed from
                // attributes on the TargetUVMapper node.
                if (ingredientActionData.SelectSingleNode("Components").SelectSingleNode("TargetUVMapper") != null)
                {
                    currentIngredient.gameObject.AddComponent<TargetUvMapper>();

                    currentIngredient.GetComponent<TargetUvMapper>().targetStart = ingredientActionData.SelectSingleNode("Components").SelectSingleNode("TargetUVMapper").Attributes["start"].Value.ParseToVector2();
                    currentIngredient.GetComponent<TargetUvMapper>().targetSize = ingredientActionData.SelectSingleNode("Components").SelectSingleNode("TargetUVMapper").Attributes["size"].Value.ParseToVector2();
                }

                // A ShatterTool child node adds the splitter. CutIngredients splits only hits that
                // carry this component, and ChopCutStep reads it from the current ingredient.
                if (ingredientActionData.SelectSingleNode("Components").SelectSingleNode("ShatterTool") != null)
                {
                    currentIngredient.gameObject.AddComponent<ShatterTool>();
                }
            }

            // Parent it to the ingredientComponent parent
            currentIngredient.parent = ingredientComponentParent;
        }

        /// <summary>
        /// Start the cutting procedure based on the incoming start and end points.
        /// </summary>
        IEnumerator CutLineAction()
        {
            // Reads from and to as local positions for the tip and end points and shows a cutline
            // between them. After the player finishes the line, every ShatterTool piece under it
            // is split, and an optional splash effect is spawned.
            XmlNode actionData = ingredientData.SelectSingleNode("Action" + currentActionIndex);

            // Initialize the cutline's start and end position based on the ingredient's new state
            ingredientTipTransform.localPosition = actionData.Attributes["from"].Value.ParseToVector3();
            ingredientEndTransform.localPosition = actionData.Attributes["to"].Value.ParseToVector3();

            BakingCommon.Singleton<CuttingStepUIController>.Instance.SwitchUIList(0);

            // WorldToViewportPoint gives coordinates from 0 to 1 across the camera view, which is
            // the space UpdateCutline receives here. The depth component is dropped in the Vector2
            // assignment.
            Vector2 screenStartPosition = mainCameraController.camera.WorldToViewportPoint(ingredientTipTransform.position);
            Vector2 screenEndPosition = mainCameraController.camera.WorldToViewportPoint(ingredientEndTransform.position);

            // Update current cutline
            bool isCutlineFinished = false;
            // The callback only raises a local flag, and the loop below polls it every half
            // second. The cut can therefore start up to 0.5 s after the line is finished.
            BakingCommon.Singleton<CuttingStepUIController>.Instance.UpdateCutline(screenStartPosition, screenEndPosition, Vector3.one, () =>
            {
                BakingCommon.Singleton<SoundManager>.Instance.PlaySound("08006", 0f, true, false, false);
                isCutlineFinished = true;
            });

            while (!isCutlineFinished)
            {
                yield return new WaitForSeconds(0.5f);
            }

            // kinetic defaults to true when the attribute is missing. It is passed on as each
            // part's Rigidbody isKinematic value, so true keeps the parts out of physics.
            bool kinetic = true;
            if (actionData.Attributes["kinetic"] != null)
            {
                kinetic = bool.Parse(actionData.Attributes["kinetic"].Value);
            }
            // Screen points from the two transforms are passed, but useScreenPotins stays false
            // here. They only set the cut direction, and the rays come straight down along the
            // tip-to-end line. Movement is applied unless a noMovement attribute exists, whatever
            // its value.
            CutIngredients(RectTransformUtility.WorldToScreenPoint(mainCameraController.camera, ingredientTipTransform.position), RectTransformUtility.WorldToScreenPoint(mainCameraController.camera, ingredientEndTransform.position), kinetic, actionData.Attributes["noMovement"] == null);

            if (actionData.SelectSingleNode("Effect") != null)
            {
                // Random.Range with integer bounds excludes the upper bound, so one of the prefabs
                // numbered 1 to 8 is picked.
                GameObject effect = CommonFunctions.InstantiateResourceAtDefaultPosition(resourcesParentDirPath + "Effect/zhiye0" + UnityEngine.Random.Range(1, 9)).gameObject;
                // The effect is centred between the tip and end points, then its local height is
                // fixed at -0.063 while keeping its local x and z.
                effect.transform.position = (ingredientTipTransform.position + ingredientEndTransform.position) / 2f;
                effect.transform.localPosition = new Vector3(effect.transform.localPosition.x, -0.063f, effect.transform.localPosition.z);
                // The color attribute is given per channel from 0 to 255 and divided into the 0 to
                // 1 range. For example, 255,128,0,255 becomes 1, about 0.5, 0, 1.
                effect.GetComponent<LDFWTweenMaterialColorAlpha>().materialColor = (actionData.SelectSingleNode("Effect").Attributes["color"].Value.ParseToVector4() / 255f).ParseToColor();
                effect.transform.localScale = actionData.SelectSingleNode("Effect").Attributes["localScale"].Value.ParseToVector3();
                effect.GetComponent<LDFWTweenMaterialColorAlpha>().Play();
            }
        }

        /// <summary>
        /// Cutting the ingredient freely
        /// </summary>
        IEnumerator FreeCutStep()
        {
            // Lets the player swipe freely until the number of cut pieces under
            // ingredientComponentParent reaches the targetCount attribute.
            XmlNode actionData = ingredientData.SelectSingleNode("Action" + currentActionIndex);

            float currentTargetCount = actionData.Attributes["targetCount"].Value.ToFloat();

            // Show the Free Cut Model
            BakingCommon.Singleton<CuttingStepUIController>.Instance.InitFreeCutUI(FreeCutBasedOnPosition);

            // Each split replaces a piece with its parts, so the count grows by the number of
            // extra parts. Starting from one piece with two-part splits, a targetCount of 6 needs
            // five splits. The count is checked every half second.
            while(ingredientComponentParent.childCount < currentTargetCount)
            {
                yield return new WaitForSeconds(0.5f);
            }
        }

        /// <summary>
        /// This swipe handler is passed to the free-cut UI and receives screen positions in pixels.
        /// The swipe is ignored unless both of its ends, cast as camera rays, hit the cutting board
        /// collider within the far clip distance.
        /// </summary>
        public void FreeCutBasedOnPosition(Vector2 startPosition, Vector2 endPosition)
        {
            DebugLogger.Log("FreeCut: " + startPosition.ToPreciseString() + ", " + endPosition.ToPreciseString());

            Ray tempRay = mainCameraController.camera.ScreenPointToRay(startPosition);
            RaycastHit tempHitInfo;
            // The end point is tested only after the start point has hit the board, and only then
            // is the tip moved to the start hit.
            if(cutboardCollider.Raycast(tempRay, out tempHitInfo, mainCameraController.camera.farClipPlane))
            {
                // Hit Cutting board
                ingredientTipTransform.position = tempHitInfo.point;

                tempRay = mainCameraController.camera.ScreenPointToRay(endPosition);
                if(cutboardCollider.Raycast(tempRay, out tempHitInfo, mainCameraController.camera.farClipPlane))
                {
                    // The board hit points become the tip and end, but with applyMovement false
                    // and screen-point rays, CutIngredients does not read them for this cut.
                    ingredientEndTransform.position = tempHitInfo.point;

                    // Cutting!
                    BakingCommon.Singleton<SoundManager>.Instance.PlaySound("08004", 0f, true, false, false);
                    // Screen-point mode casts the rays through the swipe itself. Passing false for
                    // turnOnKinetic makes the parts non-kinematic, so physics moves them.
                    CutIngredients(startPosition, endPosition, false, false, true);
                }
            }
        }

        /// <summary>
        /// Runs the chop sequence: an optional chop at the tip, an optional chop at the end, then
        /// evenly spaced chops from tip toward end until cutCount reaches targetChopCount. Each
        /// chop shows a short vertical guide line, waits for the player to finish it, then calls
        /// ChopIngredient.
        /// </summary>
        IEnumerator ChopCutStep()
        {
            // Half of this viewport length goes above the chop point and half below, so each guide
            // line spans 20% of the view height.
            float cutLineLength = 0.2f;

            XmlNode actionData = ingredientData.SelectSingleNode("Action" + currentActionIndex);
            // The targetChopCount, chopTip, chopEnd, tipPosition and endPosition attributes must
            // all be present on the Action node, because each is read without a presence check.
            targetCutCount = int.Parse(actionData.Attributes["targetChopCount"].Value);
            // The splitter is taken from the current ingredient once here. ChopIngredient
            // refreshes it after each chop.
            currentShatterTool = currentIngredient.GetComponent<ShatterTool>();
            chopOffTip = bool.Parse(actionData.Attributes["chopTip"].Value);
            chopOffEnd = bool.Parse(actionData.Attributes["chopEnd"].Value);
            ingredientTipTransform.localPosition = actionData.Attributes["tipPosition"].Value.ParseToVector3();
            ingredientEndTransform.localPosition = actionData.Attributes["endPosition"].Value.ParseToVector3();

            // cutCount restarts at zero. The tip and end chops leave it unchanged, because
            // ChopIngredient takes their count back.
            cutCount = 0;
            Vector3 tempWorldPos = Vector3.zero;
            Vector2 screenStartPosition = Vector2.zero;
            Vector2 screenEndPosition = Vector2.zero;
            if (chopOffTip)
            {
                screenStartPosition = mainCameraController.camera.WorldToViewportPoint(ingredientTipTransform.position) + new Vector3(0, cutLineLength / 2f, 0);
                screenEndPosition = mainCameraController.camera.WorldToViewportPoint(ingredientTipTransform.position) - new Vector3(0, cutLineLength / 2f, 0);
                tempWorldPos = ingredientTipTransform.position;
                DebugLogger.Log("Start: " + screenStartPosition.ToString());
                DebugLogger.Log("End: " + screenEndPosition.ToString());

                bool isCutlineFinished = false;
                BakingCommon.Singleton<CuttingStepUIController>.Instance.UpdateCutline(screenStartPosition, screenEndPosition, Vector3.one, () =>
                {
                    isCutlineFinished = true;
                });
                while (!isCutlineFinished)
                {
                    yield return new WaitForSeconds(0.5f);
                }

                // ChopIngredient clears this flag, so the end chop and the spaced chops that
                // follow take their own branches.
                ChopIngredient();
            }
            if (chopOffEnd)
            {
                screenStartPosition = mainCameraController.camera.WorldToViewportPoint(ingredientEndTransform.position) + new Vector3(0, cutLineLength / 2f, 0);
                screenEndPosition = mainCameraController.camera.WorldToViewportPoint(ingredientEndTransform.position) - new Vector3(0, cutLineLength / 2f, 0);
                tempWorldPos = ingredientEndTransform.position;
                bool isCutlineFinished = false;
                BakingCommon.Singleton<CuttingStepUIController>.Instance.UpdateCutline(screenStartPosition, screenEndPosition, Vector3.one, () =>
                {
                    isCutlineFinished = true;
                });
                // Update current cutline
                while (!isCutlineFinished)
                {
                    yield return new WaitForSeconds(0.5f);
                }

                ChopIngredient();
            }

            // Each pass shows a line at fraction (cutCount+1)/targetCutCount of the way from tip
            // to end. ChopIngredient then raises cutCount first and cuts at
            // cutCount/targetCutCount, which is the same spot. With a target of 10 and cutCount 2,
            // both the guide line and the plane sit 30% of the way along.
            while (cutCount < targetCutCount)
            {
                tempWorldPos = new Vector3(
                    Mathf.Lerp(ingredientTipTransform.position.x, ingredientEndTransform.position.x, ((float)(cutCount + 1)) / ((float)targetCutCount)),
                    Mathf.Lerp(ingredientTipTransform.position.y, ingredientEndTransform.position.y, ((float)(cutCount + 1)) / ((float)targetCutCount)),
                    Mathf.Lerp(ingredientTipTransform.position.z, ingredientEndTransform.position.z, ((float)(cutCount + 1)) / ((float)targetCutCount))
                );
                screenStartPosition = mainCameraController.camera.WorldToViewportPoint(tempWorldPos) + new Vector3(0, cutLineLength / 2f, 0);
                screenEndPosition = mainCameraController.camera.WorldToViewportPoint(tempWorldPos) - new Vector3(0, cutLineLength / 2f, 0);
                bool isCutlineFinished = false;
                BakingCommon.Singleton<CuttingStepUIController>.Instance.UpdateCutline(screenStartPosition, screenEndPosition, Vector3.one, () =>
                {
                    isCutlineFinished = true;
                });
                while (!isCutlineFinished)
                {
                    yield return new WaitForSeconds(0.5f);
                }

                // Update current cutline
                ChopIngredient();
            }
        }

        /// <summary>
        /// Makes one chop on currentIngredient through ObjectSeperator, then updates cutCount, the
        /// current piece and its splitter. The return value is always true.
        /// </summary>
        public bool ChopIngredient()
        {
            // cutCount is raised before the reference point is computed, so a spaced chop lands at
            // cutCount/targetCutCount.
            cutCount++;

            // To allow for displaying current chop as a horizontal line
            if(chopOffTip)
            {
                tempCurrentCutReferencePoint = ingredientTipTransform.position;
            }
            else if(chopOffEnd)
            {
                tempCurrentCutReferencePoint = ingredientEndTransform.position;
            }
            else
            {
                // For an evenly spaced chop with a target of 5 and cutCount 2, the point sits 40%
                // of the way from the tip to the end point.
                tempCurrentCutReferencePoint.x = Mathf.Lerp(ingredientTipTransform.position.x, ingredientEndTransform.position.x, (float)(cutCount) / (float)(targetCutCount));
                tempCurrentCutReferencePoint.y = Mathf.Lerp(ingredientTipTransform.position.y, ingredientEndTransform.position.y, (float)(cutCount) / (float)(targetCutCount));
                tempCurrentCutReferencePoint.z = Mathf.Lerp(ingredientTipTransform.position.z, ingredientEndTransform.position.z, (float)(cutCount) / (float)(targetCutCount));
            }

            // The cut plane is built to appear as a vertical line on screen through the reference
            // point. Two points a tenth of the screen height above and below it are taken back to
            // world space on the near clip plane.
            Vector3 previousMainCameraScreenPosition = mainCameraController.camera.WorldToScreenPoint(tempCurrentCutReferencePoint);

            // Screen.height is an int, so Screen.height / 10 uses integer division; a height of
            // 1080 gives 108 pixels.
            Vector3 previousMainCameraScreenUpPosition = previousMainCameraScreenPosition + new Vector3(0, Screen.height / 10, 0);
            Vector3 previousMainCameraScreenDownPosition = previousMainCameraScreenPosition - new Vector3(0, Screen.height / 10, 0);

            Vector3 previousMainCameraScreenUpWorldPosition = mainCameraController.camera.ScreenToWorldPoint(new Vector3(previousMainCameraScreenUpPosition.x, previousMainCameraScreenUpPosition.y, mainCameraController.camera.nearClipPlane));
            Vector3 previousMainCameraScreenDownWorldPosition = mainCameraController.camera.ScreenToWorldPoint(new Vector3(previousMainCameraScreenDownPosition.x, previousMainCameraScreenDownPosition.y, mainCameraController.camera.nearClipPlane));

            Vector3 cutLineDirection = previousMainCameraScreenDownWorldPosition - previousMainCameraScreenUpWorldPosition;

            Ray mainCameraRay = mainCameraController.camera.ScreenPointToRay(previousMainCameraScreenPosition);

            // The normal is perpendicular to both the on-screen vertical direction and the camera
            // ray. The plane therefore contains the view ray, projects to that vertical line, and
            // passes through the reference point.
            Plane cutPlane = new Plane(Vector3.Normalize(Vector3.Cross(cutLineDirection, mainCameraRay.direction)), tempCurrentCutReferencePoint);

            ObjectSeperatorResult chopResult = null;
            // A tip chop keeps the last part as current and destroys the first; an end chop does
            // the reverse. Both give back the count they took, so neither counts toward
            // targetCutCount, and each clears its flag.
            if (chopOffTip)
            {
                chopResult = objectSeperatorController.ChopIngredientBasedOnCutPlane(currentIngredient.gameObject, currentShatterTool, new Plane[]{cutPlane}, cutCount, ObjectSeperator.ObjectSeperatorKeepAsCurrentType.LastPartAsCurrent, ObjectSeperator.ObjectSeperatorDestroyType.DestroyFirst);
                cutCount--;
                chopOffTip = false;
            } else if (chopOffEnd)
            {
                chopResult = objectSeperatorController.ChopIngredientBasedOnCutPlane(currentIngredient.gameObject, currentShatterTool, new Plane[] { cutPlane }, cutCount, ObjectSeperator.ObjectSeperatorKeepAsCurrentType.FirstPartAsCurrent, ObjectSeperator.ObjectSeperatorDestroyType.Destroylast);
                cutCount--;
                chopOffEnd = false;
            }
            else
            {
                // For a spaced chop, the last part stays current and neither part is destroyed.
                chopResult = objectSeperatorController.ChopIngredientBasedOnCutPlane(currentIngredient.gameObject, currentShatterTool, new Plane[] { cutPlane }, cutCount, ObjectSeperator.ObjectSeperatorKeepAsCurrentType.LastPartAsCurrent, ObjectSeperator.ObjectSeperatorDestroyType.Neither);
            }

            // Each separated slice is moved under ingredientComponentParent, slid by
            // cuttedIngredientMovingVector scaled by 1 - cutCount/targetCutCount, and released to
            // physics when its tween ends. Each non-null slice after index 0 adds one more to
            // cutCount, so a chop that yields several slices advances the count by more than one.
            for(int i = 0; i < chopResult.components.Length; i++)
            {
                if(chopResult.components[i] != null)
                {
                    chopResult.components[i].transform.parent = ingredientComponentParent;
                    // i is copied because a lambda captures the for-loop variable itself. The copy
                    // makes each end callback refer to its own slice.
                    int temp = i;
                    chopResult.components[i].AddComponent<LDFWTweenPosition>().InitWithEndEvent(
                        chopResult.components[i].transform.localPosition,
                        chopResult.components[i].transform.localPosition + cuttedIngredientMovingVector * (1 - (float)cutCount / (float)targetCutCount),
                        0.5f, 
                        0,
                        () => 
                        {
                            chopResult.components[temp].GetComponent<Rigidbody>().isKinematic = false;
                        },
                        true
                    );
                    if(i > 0)
                    {
                        cutCount++;
                    }
                }
            }

            // When one chop is left, the remaining piece is already the final slice. It is
            // released to physics under ingredientComponentParent and dropped from the result, and
            // cutCount is raised to targetCutCount, which ends ChopCutStep's loop. With a target
            // of 10, cutCount is 9 after the ninth chop, so no tenth chop at the very end point is
            // asked for.
            if (cutCount == targetCutCount - 1 && chopResult.resultIngredient != null)
            {
                chopResult.resultIngredient.transform.SetParent(ingredientComponentParent);
                chopResult.resultIngredient.GetComponent<Rigidbody>().isKinematic = false;
                chopResult.resultIngredient = null;
                cutCount++;
            }
            // Parts returned as firstPart or lastPart slide one unit along world z in opposite
            // directions over one second.
            if(chopResult.firstPart != null)
            {
                chopResult.firstPart.AddComponent<LDFWTweenPosition>().InitAutoDestroyGO(chopResult.firstPart.transform.position, chopResult.firstPart.transform.position + new Vector3(0, 0, 1), 1f, 0, true, true);
            }
            if(chopResult.lastPart != null)
            {
                chopResult.lastPart.AddComponent<LDFWTweenPosition>().InitAutoDestroyGO(chopResult.lastPart.transform.position, chopResult.lastPart.transform.position - new Vector3(0, 0, 1), 1f, 0, true, true);
            }
            // The remaining piece becomes the new currentIngredient. It is parented to this
            // controller rather than to ingredientComponentParent, so child counts there do not
            // include it.
            if (chopResult.resultIngredient != null)
            {
                currentIngredient = chopResult.resultIngredient.transform;
                currentIngredient.parent = transform;
                currentShatterTool = currentIngredient.GetComponent<ShatterTool>();
            }

            return true;
        }

        /// <summary>
        /// Makes the shredder visible one unit above its rest point and tweens it down over 0.5 s,
        /// then waits that same half second before the next action.
        /// </summary>
        IEnumerator DisplayShredder()
        {
            BakingCommon.Singleton<SoundManager>.Instance.PlaySound("03006", 0f, true, false, false);
            shredderModel.localPosition = shredderInitialPosition + new Vector3(0, 1, 0);
            shredderModel.localScale = Vector3.one;
            shredderModel.GetComponent<LDFWTweenPosition>().Init(shredderModel.localPosition, shredderInitialPosition, 0.5f, 0, true);

            yield return new WaitForSeconds(0.5f);
        }

        /// <summary>
        /// Lifts the shredder one unit up over 0.5 s and sets its scale back to zero in the end
        /// callback, leaving it hidden as it was after Awake.
        /// </summary>
        IEnumerator HideShredder()
        {
            shredderModel.GetComponent<LDFWTweenPosition>().InitWithEndEvent(shredderModel.localPosition, shredderModel.localPosition + new Vector3(0, 1, 0), 0.5f, 0, () => 
            {
                shredderModel.localScale = Vector3.zero;
            }, true);
            BakingCommon.Singleton<SoundManager>.Instance.PlaySound("03006", 0f, true, false, false);

            yield return new WaitForSeconds(0.5f);
        }

        /// <summary>
        /// Runs actionCount shredding passes on the first piece under ingredientComponentParent.
        /// Each pass waits for the player to drag the piece down the shredder, cuts a slice off it
        /// with a plane fixed to the shredder, and discards every part but one. It also drops two
        /// random intermediate models into the shredder as shreds. Afterwards the leftover piece is
        /// lifted away, the shreds move under ingredientComponentParent, and the shredder hides.
        /// </summary>
        IEnumerator ShredStep()
        {
            XmlNode actionData = ingredientData.SelectSingleNode("Action" + currentActionIndex);

            float actionCount = Extensions.ToFloat(actionData.Attributes["actionCount"].Value);

            // targetIntermediatePrefab is a comma-separated list of prefab names under the step's
            // resource path. Spaces around the commas are kept as part of each name.
            string[] ingredientModelString = actionData.Attributes["targetIntermediatePrefab"].Value.Split(',');
            DebugLogger.Log("IngredientModelCount = " + ingredientModelString.Length);
            List<GameObject> ingredientModelList = new List<GameObject>();

            for(int i = 0; i < ingredientModelString.Length; i++)
            {
                ingredientModelList.Add(CommonFunctions.InstantiateResourceAtDefaultPosition(resourcesParentDirPath + ingredientModelString[i]).gameObject);
            }
            // These instances serve as templates for cloning. They are kinematic, parented to this
            // controller, and destroyed once the shreds have been moved out.
            foreach(GameObject tempModel in ingredientModelList)
            {
                tempModel.GetComponent<Rigidbody>().isKinematic = true;
                tempModel.transform.parent = transform;
            }

            DebugLogger.Log("ModelList count = " + ingredientModelList.Count);

            yield return new WaitForSeconds(.5f);

            // This local Transform hides the field of the same name inside this coroutine, so the
            // field currentIngredient is left as it was.
            Transform currentIngredient = ingredientComponentParent.GetChild(0);
            // The controller is added once, to the first piece. Each pass fetches it again from
            // whatever is child 0 at that moment.
            ShredIngredientController tempShredIngredientController = currentIngredient.gameObject.AddComponent<ShredIngredientController>();

            for (int i = 0; i < actionCount; i++)
            {
                currentIngredient = ingredientComponentParent.GetChild(0);
                tempShredIngredientController = currentIngredient.gameObject.GetComponent<ShredIngredientController>();

                // Position current ingredient inside of the shredder
                Vector3 oldLocalPosition = currentIngredient.localPosition;
                currentIngredient.parent = shredderModel;
                // The piece is placed on the shredder's local z axis, nearer zero on later passes.
                // With actionCount 4, pass 1 gives Lerp(0.08, 0, 0.25) = 0.06. Reset runs while
                // the piece sits there, then its earlier local position under
                // ingredientComponentParent is restored.
                currentIngredient.localPosition = new Vector3(0, 0, Mathf.Lerp(0.08f, 0, ((float)i / actionCount)));
                currentIngredient.parent = ingredientComponentParent;
                tempShredIngredientController.Reset();
                currentIngredient.localPosition = oldLocalPosition;

                // Display shred tool
                // The following method includes the corrct shredTool's position 
                // and the shred slider's position
                BakingCommon.Singleton<CuttingStepUIController>.Instance.ShredInit(tempShredIngredientController);

                // This is polled every frame until the controller reports that the bottom was
                // reached.
                while (tempShredIngredientController.isBottomReached == false)
                {
                    yield return null;
                }

                // Sound
                BakingCommon.Singleton<SoundManager>.Instance.PlaySound("08001", 0f, true, false, false);

                // Cut ingredient
                ingredientTipTransform.parent = shredderModel;
                // The three reference points are set in shredder space, then put back under
                // generalParent keeping their world positions, so the cut plane follows the
                // shredder's current pose.
                ingredientMiddleTransform.parent = shredderModel;
                ingredientEndTransform.parent = shredderModel;

                ingredientTipTransform.localPosition = new Vector3(0, 0.05f, 0.01f);
                ingredientMiddleTransform.localPosition = new Vector3(0.05f, 0, 0.01f);
                ingredientEndTransform.localPosition = new Vector3(0, -0.05f, 0.01f);

                ingredientTipTransform.parent = generalParent;
                ingredientMiddleTransform.parent = generalParent;
                ingredientEndTransform.parent = generalParent;
                // The normal is the cross product of middle-minus-tip and end-minus-middle, and
                // the plane passes through the tip point.
                Plane cutPlane = new Plane(Vector3.Normalize(Vector3.Cross(ingredientMiddleTransform.position - ingredientTipTransform.position, ingredientEndTransform.position - ingredientMiddleTransform.position)), ingredientTipTransform.position);
                // An empty processed string means no piece is skipped. Movement is off and the
                // parts are made non-kinematic.
                CutIngredientsBasedOnPlane(ingredientComponentParent.GetChild(0), cutPlane, string.Empty, false, false);

                Transform tempTrans = null;
                // Every part except the last child is detached before Destroy, because Destroy
                // only takes effect at the end of the frame. Without detaching, childCount would
                // not drop and this loop would not end.
                while(ingredientComponentParent.childCount > 1)
                {
                    tempTrans = ingredientComponentParent.GetChild(0);
                    tempTrans.parent = transform;
                    Destroy(tempTrans.gameObject);
                }

                // Add effects
                Transform newEffectModel = GameObject.Instantiate(ingredientModelList[UnityEngine.Random.Range(0, ingredientModelList.Count)]).transform;
                newEffectModel.parent = shredderModel;
                newEffectModel.localPosition = new Vector3(-0.003f, -0.045f, -0.058f);
                newEffectModel.localScale = Vector3.one * 0.5f;
                newEffectModel.localEulerAngles = new Vector3(48f, -19f, -95f);
                newEffectModel.GetComponent<Rigidbody>().isKinematic = false;

                newEffectModel = GameObject.Instantiate(ingredientModelList[UnityEngine.Random.Range(0, ingredientModelList.Count)]).transform;
                newEffectModel.parent = shredderModel;
                newEffectModel.localPosition = new Vector3(0.005f, -0.018f, -0.078f);
                newEffectModel.localScale = Vector3.one * 0.5f;
                newEffectModel.localEulerAngles = new Vector3(48f, -19f, -114f);
                newEffectModel.GetComponent<Rigidbody>().isKinematic = false;
            }

            // Position ingredient outside of the bowl
            BakingCommon.Singleton<CuttingStepUIController>.Instance.OnShredPointerUpInputReceived(null);
            BakingCommon.Singleton<CuttingStepUIController>.Instance.SwitchUIList(-1);

            Transform currentIngredientModel = ingredientComponentParent.GetChild(0);

            // The leftover piece rises one unit over 0.5 s and is parented to this controller when
            // the tween ends, which takes it out of ingredientComponentParent.
            currentIngredientModel.gameObject.AddComponent<LDFWTweenPosition>().InitWithEndEvent(
                currentIngredientModel.localPosition,
                currentIngredientModel.localPosition + new Vector3(0, 1, 0),
                0.5f,
                0,
                () => currentIngredientModel.parent = transform,
                true
            );

            yield return null;

            // Move the shredded pieces out of the shredder and remove the intermediate models
            while (shredderModel.childCount > 0)
            {
                // Moving a child out lowers childCount, so this loop empties the shredder, shreds
                // included, into ingredientComponentParent.
                shredderModel.GetChild(0).parent = ingredientComponentParent;
            }
            foreach (GameObject tempModel in ingredientModelList)
            {
                Destroy(tempModel);
            }

            yield return StartCoroutine(HideShredder());
        }

        /// <summary>
        /// Lets the player drag the cut pieces into the bowl. A drop on the container replaces them
        /// with the contents of the loaded result prefab. The step waits until
        /// ingredientComponentParent is empty, nudging the bowl every 3 s, then slides the
        /// container back.
        /// </summary>
        IEnumerator ResultPlateStep()
        {
            // The bowl is emptied first, and the result dish is loaded half a second later.
            Extensions.DestroyAllChildren(ingredientContainerPlate);

            yield return new WaitForSeconds(0.5f);

            XmlNode actionData = ingredientData.SelectSingleNode("Action" + currentActionIndex);

            LoadResultingIngredientDish(actionData.Attributes["resultPrefab"].Value);

            // The sound attribute is read before the drag starts, because the drop callback plays
            // it.
            string soundID = actionData.Attributes["sound"].Value;

            BakingCommon.Singleton<SoundManager>.Instance.PlaySound("03006", 0f, true, false, false);
            ingredientContainer.GetComponent<LDFWTweenPosition>().Play();

            GameObject newEffect = null;

            // Setting ingredient's rigidbody's state
            for (int i = 0; i < ingredientComponentParent.childCount; i++)
            {
                // Pieces are made kinematic so they follow the dragged parent instead of falling.
                ingredientComponentParent.GetChild(i).GetComponent<Rigidbody>().isKinematic = true;
            }
            // Setting ingredient's position with user's finger
            float distancToCamera = (mainCameraController.transform.position - cutboardCollider.transform.position).magnitude * 0.8f;
            // The first callback moves the whole ingredientComponentParent under the finger. The
            // second runs on release and swaps the pieces for the result only when the release ray
            // hits the container's collider. In either case, the parent then returns to zero local
            // position and scale one.
            BakingCommon.Singleton<CuttingStepUIController>.Instance.TurnOnDragUI(position =>
            {
                ingredientComponentParent.position = mainCameraController.camera.ScreenToWorldPoint(new Vector3(position.x, position.y, distancToCamera));
            }, position =>
            {
                Ray ray = mainCameraController.camera.ScreenPointToRay(new Vector3(position.x, position.y, mainCameraController.camera.farClipPlane));
                RaycastHit tempRaycastHitInfo;
                if (ingredientContainer.GetComponent<Collider>().Raycast(ray, out tempRaycastHitInfo, mainCameraController.camera.farClipPlane))
                {
                    Extensions.DestroyAllChildren(ingredientComponentParent);

                    // The result dish's first child is moved 0.5 above the container. Its children
                    // are then moved into the bowl plate one by one with physics on; each move
                    // lowers childCount, so the loop empties it.
                    currentIngredientResultPlate.GetChild(0).position = ingredientContainer.position + new Vector3(0, 0.5f, 0);

                    Transform resultIngredient = currentIngredientResultPlate.GetChild(0);
                    BakingCommon.Singleton<SoundManager>.Instance.PlaySound(soundID, 0f, true, false, false);
                    while (resultIngredient.childCount > 0)
                    {
                        resultIngredient.GetChild(0).GetComponent<Rigidbody>().isKinematic = false;
                        resultIngredient.GetChild(0).parent = ingredientContainerPlate;
                    }
                }

                ingredientComponentParent.localScale = Vector3.one;
                ingredientComponentParent.localPosition = Vector3.zero;
            });

            ingredientComponentParent.localPosition = Vector3.zero;
            ingredientComponentParent.localScale = Vector3.one;

            // Fire plates when no result is there
            float timer = 0;
            // This loop ends only when ingredientComponentParent has no children, which the drop
            // handler's DestroyAllChildren call brings about. A release outside the bowl leaves
            // the pieces in place, and the loop keeps waiting.
            while (ingredientComponentParent.childCount > 0)
            {
                yield return null;

                timer += Time.deltaTime;
                // Every 3 s without a drop, the plate's position and rotation tweens and a sound
                // play, and the timer restarts.
                if (timer >= 3)
                {
                    ingredientContainerPlate.GetComponent<LDFWTweenPosition>().Play();
                    ingredientContainerPlate.GetComponent<LDFWTweenRotation>().Play();

                    BakingCommon.Singleton<SoundManager>.Instance.PlaySound("02007", 0f, true, false, false);
                    timer = 0;
                }
            }
            BakingCommon.Singleton<CuttingStepUIController>.Instance.SwitchUIList(-1);
            Destroy(newEffect);

            // When result appeared, reset the container
            yield return new WaitForSeconds(0.5f);

            BakingCommon.Singleton<SoundManager>.Instance.PlaySound("03006", 0f, true, false, false);
            // Half a second after the drop, the container's position tween is played in reverse.
            // Half a second later the parent's transform is reset.
            ingredientContainer.GetComponent<LDFWTweenPosition>().PlayReverse();

            yield return new WaitForSeconds(0.5f);

            ingredientComponentParent.localPosition = Vector3.zero;
            ingredientComponentParent.localScale = Vector3.one;
            ingredientComponentParent.localEulerAngles = Vector3.zero;
        }

        /// <summary>
        /// Copies the filled container, contents included, into ingredientResultCacheParent as an
        /// inactive snapshot for DisplayResultPlates. The copy's Colliders child and tween
        /// components are removed and its contents made kinematic, so it neither collides nor moves
        /// when shown later.
        /// </summary>
        IEnumerator CacheResultPlateStep()
        {
            yield return null;

            BakingCommon.Singleton<SoundManager>.Instance.PlaySound("03006", 0f, true, false, false);

            // Copy the filled container and keep it hidden in the result cache
            GameObject cachedContainer = Instantiate(ingredientContainer.gameObject, ingredientContainer.position, Quaternion.identity);
            Destroy(cachedContainer.transform.Find("Colliders").gameObject);
            Destroy(cachedContainer.GetComponent<LDFWTweenBase>());
            for (int i = 0; i < cachedContainer.transform.Find("IngredientParent").childCount; i++)
            {
                cachedContainer.transform.Find("IngredientParent").GetChild(i).GetComponent<Rigidbody>().isKinematic = true;
            }

            cachedContainer.transform.parent = ingredientResultCacheParent;
            // Appending it as the last sibling keeps the caching order, which DisplayResultPlates
            // uses to pick each bowl's slot.
            cachedContainer.transform.SetAsLastSibling();
            cachedContainer.SetActive(false);

            Destroy(cachedContainer.GetComponent<LDFWTweenPosition>());
            Destroy(cachedContainer.transform.Find("IngredientParent").GetComponent<LDFWTweenPosition>());
            Destroy(cachedContainer.transform.Find("IngredientParent").GetComponent<LDFWTweenRotation>());
        }

        /// <summary>
        /// Lays out up to four cached bowls at fixed local positions chosen by their count. One,
        /// two and three bowls each have their own layout, and any other count uses the four-slot
        /// grid. Only the first four children are moved, and an empty cache moves nothing.
        /// </summary>
        IEnumerator DisplayResultPlates()
        {
            yield return new WaitForSeconds(0.5f);

            List<Vector3> localPositionList = new List<Vector3>();

            // Position Plates based on the count of cached plate.
            if (ingredientResultCacheParent.childCount == 1)
            {
                localPositionList.Add(new Vector3(0.056f, -0.066f, -0.143f));
            }
            else if (ingredientResultCacheParent.childCount == 2)
            {
                localPositionList.Add(new Vector3(-0.059f, -0.066f, -0.143f));
                localPositionList.Add(new Vector3(0.188f, -0.066f, -0.143f));
            }
            else if (ingredientResultCacheParent.childCount == 3)
            {
                localPositionList.Add(new Vector3(-0.075f, -0.066f, -0.203f));
                localPositionList.Add(new Vector3(0.056f, -0.066f, 0.05f));
                localPositionList.Add(new Vector3(0.209f, -0.066f, -0.203f));
            }
            else
            {
                localPositionList.Add(new Vector3(-0.136f, -0.066f, -0.15f));
                localPositionList.Add(new Vector3(-0.136f, -0.066f, 0.08f));
                localPositionList.Add(new Vector3(0.111f, -0.066f, -0.15f));
                localPositionList.Add(new Vector3(0.111f, -0.066f, 0.08f));
            }

            float movingIntervalTime = 0.2f;
            float movingTime = 0.7f;

            ingredientResultCacheParent.gameObject.SetActive(true);

            // Every bowl starts at the same local spot at 0.8 scale and tweens to its slot over
            // 0.7 s. The i-th bowl starts 0.2 × i seconds later.
            for (int i = 0; i < Mathf.Min(ingredientResultCacheParent.childCount, 4); i++)
            {
                ingredientResultCacheParent.GetChild(i).localPosition = new Vector3(0.691f, -0.017f, 0.136f);
                ingredientResultCacheParent.GetChild(i).localScale = Vector3.one * 0.8f;

                ingredientResultCacheParent.GetChild(i).gameObject.SetActive(true);

                ingredientResultCacheParent.GetChild(i).gameObject.AddComponent<LDFWTweenPosition>().InitAutoDestroyComponent(ingredientResultCacheParent.GetChild(i).localPosition, localPositionList[i], movingTime, i * movingIntervalTime, true, true);
            }

            // The cache parent is handed to the base class through cachedTransform.
            cachedTransform = ingredientResultCacheParent;

            // Waits 0.7 s plus 0.2 s per cached bowl. Three bowls wait 1.3 s, while the last tween
            // ends at 0.4 + 0.7 = 1.1 s.
            yield return new WaitForSeconds(movingTime + ingredientResultCacheParent.childCount * movingIntervalTime);
        }

        /// <summary>
        /// Cut ingredient based on two screen positions
        /// </summary>
        public void CutIngredients(Vector2 start, Vector2 end, bool turnOnKinetic = false, bool applyMovement = true, bool useScreenPotins = false)
        {
            // Samples 20 rays along the cut and splits each ShatterTool piece they hit with a
            // plane through the hit point. The vector from start to end at near clip depth gives
            // the cut direction. The samples run at fractions 0, 0.05, up to 0.95, so the end
            // point itself is not sampled.
            float nearPlaneHeightWorldHeight = mainCameraController.camera.nearClipPlane;
            Vector3 cutLineSpaceRightVector = mainCameraController.camera.ScreenToWorldPoint(new Vector3(end.x, end.y, nearPlaneHeightWorldHeight)) - mainCameraController.camera.ScreenToWorldPoint(new Vector3(start.x, start.y, nearPlaneHeightWorldHeight));

            float stepCount = 20f;
            string processedComponentString = string.Empty;

            for (int i = 0; i < stepCount; i++)
            {
                Ray ray;
                if(useScreenPotins)
                {
                    ray = mainCameraController.camera.ScreenPointToRay(Vector3.Lerp(start, end, i / stepCount));
                }
                else
                {
                    // Without screen points, each ray starts one unit above a point on the
                    // tip-to-end line and points straight down.
                    ray = new Ray(Vector3.Lerp(ingredientTipTransform.position, ingredientEndTransform.position, i / stepCount) + Vector3.up, Vector3.down);
                }

                RaycastHit raycastHitInfo;
                if (Physics.Raycast(ray, out raycastHitInfo))
                {
                    Plane plane;
                    if(useScreenPotins)
                    {
                        // The plane contains the cut direction and the ray direction and passes
                        // through the hit point, so it cuts along the swipe as seen along the ray.
                        plane = new Plane(Vector3.Normalize(Vector3.Cross(cutLineSpaceRightVector, ray.direction)), raycastHitInfo.point);
                    }
                    else
                    {
                        plane = new Plane(Vector3.Normalize(Vector3.Cross(cutLineSpaceRightVector, Vector3.down)), raycastHitInfo.point);
                    }

                    if (raycastHitInfo.transform.GetComponent<ShatterTool>() != null)
                    {
                        // Names are stored padded with spaces, so a check for " C1 " does not
                        // match " C12 ". A piece already split in this call, or a part it
                        // produced, is skipped for the remaining samples.
                        if (processedComponentString.Contains(" " + raycastHitInfo.transform.name + " ") == false)
                            processedComponentString = CutIngredientsBasedOnPlane(raycastHitInfo.transform, plane, processedComponentString, turnOnKinetic, applyMovement);
                    }
                }
            }
        }

        /// <summary>
        /// Splits one piece with its ShatterTool along the plane and puts the parts under the
        /// piece's former parent. Each part is named C plus a rising cutCount, the names are added
        /// to the processed string that is returned, and the original is destroyed. With
        /// applyMovement, each part is pushed away horizontally from the tip-end midpoint by 10% of
        /// its offset; a centre 0.2 units right of that midpoint moves 0.02 further right.
        /// </summary>
        private string CutIngredientsBasedOnPlane(Transform trans, Plane plane, string processedComponentString, bool turnOnKinetic, bool applyMovement)
        {

            Transform tempParent = trans.parent;
            // The piece is detached before splitting, and the parts are parented back to the saved
            // parent afterwards.
            trans.parent = null;

            GameObject[] splittedObjectGroup = trans.GetComponent<ShatterTool>().SplitIngredient(new Plane[1] { plane });
            if (splittedObjectGroup == null)
            {
                DebugLogger.Log("list is null");
            }
            foreach (GameObject tempObj in splittedObjectGroup)
            {
                tempObj.transform.parent = tempParent;
                tempObj.name = "C" + cutCount;
                cutCount++;
                processedComponentString += " " + tempObj.transform.name + " ";
                if (tempObj.GetComponent<Rigidbody>() != null)
                {
                    // turnOnKinetic is written directly into isKinematic: true keeps the part out
                    // of physics, and false lets it fall.
                    tempObj.GetComponent<Rigidbody>().isKinematic = turnOnKinetic;
                }
                if (applyMovement)
                {
                    Bounds tempBounds = tempObj.GetComponent<MeshCollider>().bounds;

                    Vector3 cuttingDirection = tempBounds.center - ((ingredientTipTransform.position + ingredientEndTransform.position) / 2f);
                    // The vertical offset is dropped, so the push stays on the horizontal plane.
                    cuttingDirection.y = 0;
                    tempObj.transform.position += cuttingDirection * 0.1f;
                }
            }

            Destroy(trans.gameObject);
            return processedComponentString;
        }

        /// <summary>
        /// Duplicate the current hitted ingredient component
        /// Set it as the current hitted ingredient to be manipulated next
        /// </summary>
        IEnumerator DuplicateCurrentIngredientToCacheStep()
        {
            // Parks a copy of the current ingredient in the cacher at a fixed local spot, named by
            // this Action's name attribute. Nothing happens when there is no current ingredient.
            if (currentIngredient != null)
            {
                // The copy is spawned at height 100 and then reparented. Its local scale, rotation
                // and position are all set after parenting.
                Transform duplicatedCachedIngredient = Instantiate(currentIngredient.gameObject, new Vector3(0, 100, 0), Quaternion.identity).transform;

                duplicatedCachedIngredient.parent = ingredientCacher;
                duplicatedCachedIngredient.localScale = currentIngredient.localScale;
                duplicatedCachedIngredient.localEulerAngles = currentIngredient.localEulerAngles;
                duplicatedCachedIngredient.name = ingredientData.SelectSingleNode("Action" + currentActionIndex).Attributes["name"].Value;

                duplicatedCachedIngredient.localPosition = new Vector3(0.906f, 0.021f, 0.052f);

                // Need to set the UVMap back to its original one
                // We need to clone a new mesh, otherwise it will be pointing to the same mesh
                Mesh newMesh = new Mesh();

                // Only vertices, triangles and UVs are copied into the new mesh; other channels
                // such as normals are not carried over.
                Mesh oldMesh = currentIngredient.GetComponent<MeshFilter>().mesh;

                Vector3[] vertices = new Vector3[oldMesh.vertices.Length];
                for (int i = 0; i < vertices.Length; i++)
                {
                    vertices[i] = new Vector3(oldMesh.vertices[i].x, oldMesh.vertices[i].y, oldMesh.vertices[i].z);
                }
                newMesh.vertices = vertices;

                int[] triangles = new int[oldMesh.triangles.Length];
                for (int i = 0; i < triangles.Length; i++)
                {
                    triangles[i] = oldMesh.triangles[i];
                }
                newMesh.triangles = triangles;

                Vector2[] uv = new Vector2[oldMesh.uv.Length];
                for (int i = 0; i < uv.Length; i++)
                {
                    uv[i] = new Vector2(oldMesh.uv[i].x, oldMesh.uv[i].y);
                }
                newMesh.uv = uv;

                duplicatedCachedIngredient.GetComponent<MeshFilter>().mesh = newMesh;

                yield return null;
            }
        }

        /// <summary>
        /// Moves the first cut piece into the cacher and plays the tweens listed under the First
        /// node on it. When a Last node exists, the last remaining piece under
        /// ingredientComponentParent gets that node's tweens while staying in place. The wait is
        /// the longest tween time found, without delays; position 0.5 and rotation 0.8 wait 0.8 s.
        /// </summary>
        IEnumerator CacheFirstStep()
        {
            XmlNode actionData = ingredientData.SelectSingleNode("Action" + currentActionIndex);
            float longestActionTime = 0;
            Transform tempChild = ingredientComponentParent.GetChild(0);
            tempChild.parent = ingredientCacher;
            tempChild.GetComponent<Rigidbody>().isKinematic = true;

            if (actionData.SelectSingleNode("First").SelectSingleNode("LDFWTweenPosition") != null)
            {
                tempChild.gameObject.AddComponent<LDFWTweenPosition>().Init(
                  tempChild.localPosition,
                  actionData.SelectSingleNode("First").SelectSingleNode("LDFWTweenPosition").Attributes["to"].Value.ParseToVector3(),
                  float.Parse(actionData.SelectSingleNode("First").SelectSingleNode("LDFWTweenPosition").Attributes["time"].Value),
                  float.Parse(actionData.SelectSingleNode("First").SelectSingleNode("LDFWTweenPosition").Attributes["delay"].Value),
                  true
                  );
                longestActionTime = float.Parse(actionData.SelectSingleNode("First").SelectSingleNode("LDFWTweenPosition").Attributes["time"].Value);
            }
            if (actionData.SelectSingleNode("First").SelectSingleNode("LDFWTweenRotation") != null)
            {
                tempChild.gameObject.AddComponent<LDFWTweenRotation>().Init(
                  tempChild.localEulerAngles,
                  actionData.SelectSingleNode("First").SelectSingleNode("LDFWTweenRotation").Attributes["to"].Value.ParseToVector3(),
                  float.Parse(actionData.SelectSingleNode("First").SelectSingleNode("LDFWTweenRotation").Attributes["time"].Value),
                  float.Parse(actionData.SelectSingleNode("First").SelectSingleNode("LDFWTweenRotation").Attributes["delay"].Value),
                  true
                  );
                longestActionTime = Mathf.Max(longestActionTime, float.Parse(actionData.SelectSingleNode("First").SelectSingleNode("LDFWTweenRotation").Attributes["time"].Value));
            }
            if (actionData.SelectSingleNode("First").SelectSingleNode("LDFWTweenScale") != null)
            {
                tempChild.gameObject.AddComponent<LDFWTweenScale>().Init(
                  tempChild.localScale,
                  actionData.SelectSingleNode("First").SelectSingleNode("LDFWTweenScale").Attributes["to"].Value.ParseToVector3(),
                  float.Parse(actionData.SelectSingleNode("First").SelectSingleNode("LDFWTweenScale").Attributes["time"].Value),
                  float.Parse(actionData.SelectSingleNode("First").SelectSingleNode("LDFWTweenScale").Attributes["delay"].Value),
                  true
                  );
                longestActionTime = Mathf.Max(longestActionTime, float.Parse(actionData.SelectSingleNode("First").SelectSingleNode("LDFWTweenScale").Attributes["time"].Value));
            }

            float currentActionTime = 0;
            Transform last = null;
            if (actionData.SelectSingleNode("Last") != null)
            {
                last = ingredientComponentParent.GetChild(ingredientComponentParent.childCount - 1);
                last.GetComponent<Rigidbody>().isKinematic = true;

                if (actionData.SelectSingleNode("Last").SelectSingleNode("LDFWTweenPosition") != null)
                {
                    last.gameObject.AddComponent<LDFWTweenPosition>().Init(
                      tempChild.localPosition,
                      actionData.SelectSingleNode("Last").SelectSingleNode("LDFWTweenPosition").Attributes["to"].Value.ParseToVector3(),
                      float.Parse(actionData.SelectSingleNode("Last").SelectSingleNode("LDFWTweenPosition").Attributes["time"].Value),
                      float.Parse(actionData.SelectSingleNode("Last").SelectSingleNode("LDFWTweenPosition").Attributes["delay"].Value),
                      true
                      );
                    currentActionTime = float.Parse(actionData.SelectSingleNode("Last").SelectSingleNode("LDFWTweenPosition").Attributes["time"].Value);
                }
                if (actionData.SelectSingleNode("Last").SelectSingleNode("LDFWTweenRotation") != null)
                {
                    last.gameObject.AddComponent<LDFWTweenRotation>().Init(
                      tempChild.localEulerAngles,
                      actionData.SelectSingleNode("Last").SelectSingleNode("LDFWTweenRotation").Attributes["to"].Value.ParseToVector3(),
                      float.Parse(actionData.SelectSingleNode("Last").SelectSingleNode("LDFWTweenRotation").Attributes["time"].Value),
                      float.Parse(actionData.SelectSingleNode("Last").SelectSingleNode("LDFWTweenRotation").Attributes["delay"].Value),
                      true
                      );
                    currentActionTime = Mathf.Max(currentActionTime, float.Parse(actionData.SelectSingleNode("Last").SelectSingleNode("LDFWTweenRotation").Attributes["time"].Value));
                }
                if (actionData.SelectSingleNode("Last").SelectSingleNode("LDFWTweenScale") != null)
                {
                    last.gameObject.AddComponent<LDFWTweenScale>().Init(
                      tempChild.localScale,
                      actionData.SelectSingleNode("Last").SelectSingleNode("LDFWTweenScale").Attributes["to"].Value.ParseToVector3(),
                      float.Parse(actionData.SelectSingleNode("Last").SelectSingleNode("LDFWTweenScale").Attributes["time"].Value),
                      float.Parse(actionData.SelectSingleNode("Last").SelectSingleNode("LDFWTweenScale").Attributes["delay"].Value),
                      true
                      );
                    currentActionTime = Mathf.Max(currentActionTime, float.Parse(actionData.SelectSingleNode("Last").SelectSingleNode("LDFWTweenScale").Attributes["time"].Value));
                }
            }

            // After the wait, the tween components are stripped from the current ingredient and
            // from the cached piece.
            yield return new WaitForSeconds(Mathf.Max(longestActionTime, currentActionTime));

            if (currentIngredient != null)
            {
                Destroy(currentIngredient.GetComponent<LDFWTweenPosition>());
                Destroy(currentIngredient.GetComponent<LDFWTweenRotation>());
                Destroy(currentIngredient.GetComponent<LDFWTweenScale>());
            }

            if (tempChild != null)
            {
                Destroy(tempChild.GetComponent<LDFWTweenPosition>());
                Destroy(tempChild.GetComponent<LDFWTweenRotation>());
                Destroy(tempChild.GetComponent<LDFWTweenScale>());
            }

            // setAsCurrentIngredient only needs to exist; its value is never read.
            if(actionData.SelectSingleNode("Last") != null && actionData.SelectSingleNode("Last").Attributes["setAsCurrentIngredient"] != null)
            {
                currentIngredient = tempChild;
                currentShatterTool = last.GetComponent<ShatterTool>();
            }

            yield return null;

            // destroyFirst also only needs to exist. The cached piece is destroyed one frame after
            // its tweens were stripped.
            if (actionData.Attributes["destroyFirst"] != null)
            {
                Destroy(tempChild.gameObject);
            }
        }

        /// <summary>
        /// Mirrors CacheFirstStep. The last cut piece moves into the cacher with the tweens of the
        /// Last node, which this step requires. The optional First node tweens the first piece in
        /// place.
        /// </summary>
        IEnumerator CacheLastStep()
        {
            XmlNode actionData = ingredientData.SelectSingleNode("Action" + currentActionIndex);

            float longestActionTime = 0;
            Transform first = null;
            if (actionData.SelectSingleNode("First") != null)
            {
                first = ingredientComponentParent.GetChild(0);
                first.GetComponent<Rigidbody>().isKinematic = true;

                if(actionData.SelectSingleNode("First").SelectSingleNode("LDFWTweenPosition") != null)
                {
                    first.gameObject.AddComponent<LDFWTweenPosition>().Init(
                        first.localPosition,
                        actionData.SelectSingleNode("First").SelectSingleNode("LDFWTweenPosition").Attributes["to"].Value.ParseToVector3(),
                        float.Parse(actionData.SelectSingleNode("First").SelectSingleNode("LDFWTweenPosition").Attributes["time"].Value),
                        float.Parse(actionData.SelectSingleNode("First").SelectSingleNode("LDFWTweenPosition").Attributes["delay"].Value),
                        true
                    );
                    longestActionTime = float.Parse(actionData.SelectSingleNode("First").SelectSingleNode("LDFWTweenPosition").Attributes["time"].Value);
                }
                if (actionData.SelectSingleNode("First").SelectSingleNode("LDFWTweenRotation") != null)
                {
                    first.gameObject.AddComponent<LDFWTweenRotation>().Init(
                      first.localEulerAngles,
                      actionData.SelectSingleNode("First").SelectSingleNode("LDFWTweenRotation").Attributes["to"].Value.ParseToVector3(),
                      float.Parse(actionData.SelectSingleNode("First").SelectSingleNode("LDFWTweenRotation").Attributes["time"].Value),
                      float.Parse(actionData.SelectSingleNode("First").SelectSingleNode("LDFWTweenRotation").Attributes["delay"].Value),
                      true
                      );
                    longestActionTime = Mathf.Max(longestActionTime, float.Parse(actionData.SelectSingleNode("First").SelectSingleNode("LDFWTweenRotation").Attributes["time"].Value));
                }
                if (actionData.SelectSingleNode("First").SelectSingleNode("LDFWTweenScale") != null)
                {
                    first.gameObject.AddComponent<LDFWTweenScale>().Init(
                      first.localScale,
                      actionData.SelectSingleNode("First").SelectSingleNode("LDFWTweenScale").Attributes["to"].Value.ParseToVector3(),
                      float.Parse(actionData.SelectSingleNode("First").SelectSingleNode("LDFWTweenScale").Attributes["time"].Value),
                      float.Parse(actionData.SelectSingleNode("First").SelectSingleNode("LDFWTweenScale").Attributes["delay"].Value),
                      true
                      );
                    longestActionTime = Mathf.Max(longestActionTime, float.Parse(actionData.SelectSingleNode("First").SelectSingleNode("LDFWTweenScale").Attributes["time"].Value));
                }
            }

            float currentActionTime = 0;

            Transform last = ingredientComponentParent.GetChild(ingredientComponentParent.childCount - 1);
            last.parent = ingredientCacher;
            last.GetComponent<Rigidbody>().isKinematic = true;

            if (actionData.SelectSingleNode("Last").SelectSingleNode("LDFWTweenPosition") != null)
            {
                last.gameObject.AddComponent<LDFWTweenPosition>().Init(
                    last.localPosition,
                    actionData.SelectSingleNode("Last").SelectSingleNode("LDFWTweenPosition").Attributes["to"].Value.ParseToVector3(),
                    float.Parse(actionData.SelectSingleNode("Last").SelectSingleNode("LDFWTweenPosition").Attributes["time"].Value),
                    float.Parse(actionData.SelectSingleNode("Last").SelectSingleNode("LDFWTweenPosition").Attributes["delay"].Value),
                    true
                );
                currentActionTime = float.Parse(actionData.SelectSingleNode("Last").SelectSingleNode("LDFWTweenPosition").Attributes["time"].Value);

            }
            if (actionData.SelectSingleNode("Last").SelectSingleNode("LDFWTweenRotation") != null)
            {
                last.gameObject.AddComponent<LDFWTweenRotation>().Init(
                  last.localEulerAngles,
                  actionData.SelectSingleNode("Last").SelectSingleNode("LDFWTweenRotation").Attributes["to"].Value.ParseToVector3(),
                  float.Parse(actionData.SelectSingleNode("Last").SelectSingleNode("LDFWTweenRotation").Attributes["time"].Value),
                  float.Parse(actionData.SelectSingleNode("Last").SelectSingleNode("LDFWTweenRotation").Attributes["delay"].Value),
                  true
                  );
                currentActionTime = Mathf.Max(currentActionTime, float.Parse(actionData.SelectSingleNode("Last").SelectSingleNode("LDFWTweenRotation").Attributes["time"].Value));
            }
            if (actionData.SelectSingleNode("Last").SelectSingleNode("LDFWTweenScale") != null)
            {
                last.gameObject.AddComponent<LDFWTweenScale>().Init(
                  last.localScale,
                  actionData.SelectSingleNode("Last").SelectSingleNode("LDFWTweenScale").Attributes["to"].Value.ParseToVector3(),
                  float.Parse(actionData.SelectSingleNode("Last").SelectSingleNode("LDFWTweenScale").Attributes["time"].Value),
                  float.Parse(actionData.SelectSingleNode("Last").SelectSingleNode("LDFWTweenScale").Attributes["delay"].Value),
                  true
                  );
                currentActionTime = Mathf.Max(currentActionTime, float.Parse(actionData.SelectSingleNode("Last").SelectSingleNode("LDFWTweenScale").Attributes["time"].Value));
            }

            yield return new WaitForSeconds(Mathf.Max(longestActionTime, currentActionTime));

            yield return new WaitForSeconds(0.5f);

            // After the longest tween time plus another 0.5 s, every target listed under First and
            // Last is written directly. Each piece therefore ends exactly on its XML value,
            // whatever state its tween reached.
            if (actionData.SelectSingleNode("First") != null)
            {
                if (actionData.SelectSingleNode("First").SelectSingleNode("LDFWTweenPosition") != null)
                {
                    first.localPosition = actionData.SelectSingleNode("First").SelectSingleNode("LDFWTweenPosition").Attributes["to"].Value.ParseToVector3();
                }
                if (actionData.SelectSingleNode("First").SelectSingleNode("LDFWTweenRotation") != null)
                {
                    first.localEulerAngles = actionData.SelectSingleNode("First").SelectSingleNode("LDFWTweenRotation").Attributes["to"].Value.ParseToVector3();
                }
                if (actionData.SelectSingleNode("First").SelectSingleNode("LDFWTweenScale") != null)
                {
                    first.localScale = actionData.SelectSingleNode("First").SelectSingleNode("LDFWTweenScale").Attributes["to"].Value.ParseToVector3();
                }
            }
            if (actionData.SelectSingleNode("Last").SelectSingleNode("LDFWTweenPosition") != null)
            {
                last.localPosition = actionData.SelectSingleNode("Last").SelectSingleNode("LDFWTweenPosition").Attributes["to"].Value.ParseToVector3();
            }
            if (actionData.SelectSingleNode("Last").SelectSingleNode("LDFWTweenRotation") != null)
            {
                last.localEulerAngles = actionData.SelectSingleNode("Last").SelectSingleNode("LDFWTweenRotation").Attributes["to"].Value.ParseToVector3();
            }
            if (actionData.SelectSingleNode("Last").SelectSingleNode("LDFWTweenScale") != null)
            {
                last.localScale = actionData.SelectSingleNode("Last").SelectSingleNode("LDFWTweenScale").Attributes["to"].Value.ParseToVector3();
            }

            if (currentIngredient != null)
            {
                Destroy(currentIngredient.GetComponent<LDFWTweenPosition>());
                Destroy(currentIngredient.GetComponent<LDFWTweenRotation>());
                Destroy(currentIngredient.GetComponent<LDFWTweenScale>());
            }

            if (last != null)
            {
                Destroy(last.GetComponent<LDFWTweenPosition>());
                Destroy(last.GetComponent<LDFWTweenRotation>());
                Destroy(last.GetComponent<LDFWTweenScale>());
            }

            // With setAsCurrentIngredient on the First node, the first piece and its ShatterTool
            // become current.
            if (actionData.SelectSingleNode("First") != null && actionData.SelectSingleNode("First").Attributes["setAsCurrentIngredient"] != null)
            {
                currentIngredient = first;
                currentShatterTool = first.GetComponent<ShatterTool>();
            }

            yield return null;

            // A destroyLast attribute removes the cached last piece one frame later.
            if (actionData.Attributes["destroyLast"] != null)
            {
                Destroy(last.gameObject);
            }
        }

        /// <summary>
        /// Moves the cacher child at cachedIndex back under ingredientComponentParent and tweens
        /// it. The index counts the cacher's current children in arrival order: after caching A
        /// then B and retrieving index 0, B becomes index 0.
        /// </summary>
        IEnumerator RetrieveCachedIngredient()
        {
            XmlNode actionData = ingredientData.SelectSingleNode("Action" + currentActionIndex);
            Transform cached = ingredientCacher.GetChild(int.Parse(actionData.Attributes["cachedIndex"].Value));
            cached.SetParent(ingredientComponentParent);
            // The parent's local position and scale are reset before the local tween targets below
            // are applied.
            ingredientComponentParent.localPosition = Vector3.zero;
            ingredientComponentParent.localScale = Vector3.one;

            float longestActionTime = 0;

            if (actionData.SelectSingleNode("LDFWTweenPosition") != null)
            {
                cached.gameObject.AddComponent<LDFWTweenPosition>().Init(
                    cached.localPosition,
                    actionData.SelectSingleNode("LDFWTweenPosition").Attributes["to"].Value.ParseToVector3(),
                     float.Parse(actionData.SelectSingleNode("LDFWTweenPosition").Attributes["time"].Value),
                     float.Parse(actionData.SelectSingleNode("LDFWTweenPosition").Attributes["delay"].Value),
                     true
                );
                // Unlike the cache steps, this wait counts time plus delay, so a time of 0.5 with
                // a delay of 0.2 waits 0.7 s.
                longestActionTime = Mathf.Max(longestActionTime, float.Parse(actionData.SelectSingleNode("LDFWTweenPosition").Attributes["time"]
                .Value) + float.Parse(actionData.SelectSingleNode("LDFWTweenPosition").Attributes["delay"].Value));
            }

            if (actionData.SelectSingleNode("LDFWTweenRotation") != null)
            {
                cached.gameObject.AddComponent<LDFWTweenRotation>().Init(
                  cached.localEulerAngles,
                  actionData.SelectSingleNode("LDFWTweenRotation").Attributes["to"].Value.ParseToVector3(),
                  float.Parse(actionData.SelectSingleNode("LDFWTweenRotation").Attributes["time"].Value),
                  float.Parse(actionData.SelectSingleNode("LDFWTweenRotation").Attributes["delay"].Value),
                  true
                );
                longestActionTime = Mathf.Max(longestActionTime, float.Parse(actionData.SelectSingleNode("LDFWTweenRotation").Attributes["time"].Value) + float.Parse(actionData.SelectSingleNode("LDFWTweenRotation").Attributes["delay"].Value));
            }

            yield return new WaitForSeconds(longestActionTime);
        }

        /// <summary>
        /// Start a cooling procedure of time
        /// While waiting, we cannot perform any actions
        /// </summary>
        IEnumerator WaitAction()
        {
            XmlNode actionData = ingredientData.SelectSingleNode("Action" + currentActionIndex);
            // The time attribute is in seconds and is parsed with float.Parse, which follows the
            // current culture's number format.
            float waitingTime = float.Parse(actionData.Attributes["time"].Value);

            yield return new WaitForSeconds(waitingTime);
        }

        IEnumerator CalculateCurrentIngredientWorldPosition()
        {
            Vector3 resultPosition = Vector3.zero;

            for (int i = 0; i < ingredientComponentParent.childCount; i++)
            {
                resultPosition += ingredientComponentParent.GetChild(i).position;
            }
            // This is a plain average of the children's world positions; pieces at x 0 and 0.2
            // give 0.1. With no children, the division by zero yields NaN components.
            currentIngredientWorldPosition = resultPosition / ingredientComponentParent.childCount;
            yield return null;
        }

        /// <summary>
        /// Instantiates the named prefab from the Results folder, inactive, under
        /// ingredientResultDishParent, and stores it as currentIngredientResultPlate. If the load
        /// fails, only an error is logged and the previous plate reference stays.
        /// </summary>
        private void LoadResultingIngredientDish(string ingredientName)
        {
            string filePath = resourcesParentDirPath + "Results/" + ingredientName;

            UnityEngine.Object toLoadedPrefab = Resources.Load(filePath);
            if (toLoadedPrefab != null)
            {
                currentIngredientResultPlate = (Instantiate (toLoadedPrefab) as GameObject).transform;
                currentIngredientResultPlate.gameObject.SetActive(false);

                currentIngredientResultPlate.parent = ingredientResultDishParent;
                currentIngredientResultPlate.name = currentDishName + "_CuttingBoardResult_" + ingredientName;
            }
            else
            {
                Debug.LogError("Resulting resource cannot be loaded: " + filePath);
            }
        }
        #endregion

        #region Actions
        /// <summary>
        /// Yields nothing and changes no state; it only fills a slot in the action list.
        /// </summary>
        IEnumerator IncrementIngredientIndex()
        {
            yield break;
        }

        /// <summary>
        /// Set the current action index back to its initial value
        /// </summary>
        /// <returns>The action index.</returns>
        IEnumerator ResetActionIndex()
        {
            // -1 sits one below Action0, ready for the next ingredient block that follows.
            currentActionIndex = -1;
            yield break;
        }
        #endregion

        /// <summary>
        /// Moves the main camera to its cutting view, passing 0.5 as the time argument.
        /// </summary>
        public override void SwitchCamera()
        {
            mainCameraController.MoveToCuttingCamera(0.5f);
        }
    }
}
