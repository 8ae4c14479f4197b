/*
 * Runs the frying step of the kitchen scene. Fry takes the children of the previous step's result
 * and processes them in batches of up to three. For each batch, AddFood lets the player drop the
 * food into the fryer and waits for the dish's OnStepDone callback. StirCover then runs a
 * drag-timed fry with a progress bar, moves each fried item along a path onto the dish and saves
 * it as a result. StartStepProcedure must fill stepActionList before the base procedure runs, and
 * the looping sounds started in Reset are stopped in OnDestroy.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using LDFW.Tweener;
using UnityEngine;

namespace KitchenScene
{
    public class FryStepController : CookingStepController
    {
        public Transform DroppingPosition;

        public Collider TargetCollider;

        public Collider DragCollider;

        public Transform FryContainer;

        /// <summary>
        /// Only the last point is rewritten for each item in StirCover; the earlier points come
        /// from the inspector and are shared by every item.
        /// </summary>
        public Vector3[] FoodPath;

        /// <summary>
        /// Seconds the cover must be dragged before frying ends; progress is elapsed drag time
        /// divided by this.
        /// </summary>
        public float FryTime = 5f;

        public IndicationController indicationController;

        [SerializeField]
        private FryEffect fryEffect;

        [SerializeField]
        private FryPropsController fryPropsController;

        private readonly string path = "KitchenScene/FryStep/";

        /// <summary>
        /// Set by OnStepDone, which the dish controller calls, and polled each frame by AddFood.
        /// </summary>
        private bool isStepDone;

        public Transform boilerCoverObj;

        private Vector3[] foodTargetPosition;

        /// <summary>
        /// Holds the current batch, which never exceeds three items.
        /// </summary>
        private List<Transform> foodList;

        private AudioSource oilSound;

        private AudioSource fireSound;

        /// <summary>
        /// Hides the base Awake, calls it first, then adds two scene objects to hiddenObjects;
        /// GameObject.Find returns null when no object matches, so a null entry can be added.
        /// </summary>
        protected new void Awake()
        {
            base.Awake();

            hiddenObjects.Add(GameObject.Find("Tools/naiguo"));
            hiddenObjects.Add(GameObject.Find("SceneObjects/zhaguo_zhuanpan"));
        }

        public override void SwitchCamera()
        {
            mainCameraController.MoveToFryerCamera(0.5f);
        }

        public override IEnumerator StartStepProcedure(System.Action start, System.Action end, System.Action callBack)
        {
            fryEffect.PlayHotEffect();
            // Recreated on each start so actions from a previous run do not pile up; LoadStepData
            // is awaited so the list is filled before the base procedure starts.
            stepActionList = new List<CookingStepController.StepActionDelegate>();
            yield return StartCoroutine(LoadStepData());
            yield return StartCoroutine(base.StartStepProcedure(start, end, callBack));
        }

        private IEnumerator LoadStepData()
        {
            // Order matters: a two-second pause, then the frying sequence.
            stepActionList.Add(WaitSomeTimes);
            stepActionList.Add(Fry);
            yield return null;
        }

        protected override void Reset()
        {
            base.Reset();
            // The looping sources are kept so OnDestroy can stop them.
            oilSound = SoundManager.Instance.PlaySoundSource("05010", true);
            fireSound = SoundManager.Instance.PlaySoundSource("03003", true);
        }

        private IEnumerator WaitSomeTimes()
        {
            yield return new WaitForSeconds(2f);
        }

        private IEnumerator Fry()
        {
            fryPropsController.HideResultChilds();
            yield return null;
            Transform cookingResult = (BaseGameManager.CurrentGameManager as KitchenSceneGameManager).cookingProcessController.GetComponent<CookingController>().GetStepResultTransform();
            // The result is reparented to this transform before its children are taken out.
            cookingResult.SetParent(transform);
            foodList = new List<Transform>();
            // SaveToList reparents child 0 out of cookingResult, so childCount drops on each pass;
            // seven children give batches of 3 and 3, and the remaining 1 is handled below.
            while (cookingResult.childCount > 0)
            {
                SaveToList(cookingResult.GetChild(0));
                if (foodList.Count == 3)
                {
                    yield return StartCoroutine(AddFood());
                    yield return StartCoroutine(StirCover());
                    foodList.Clear();
                }
            }
            if (foodList.Count > 0)
            {
                yield return StartCoroutine(AddFood());
                yield return StartCoroutine(StirCover());
                foodList.Clear();
            }
            boilerCoverObj.GetComponent<BoilerCoverController>().CloseCover();
            yield return new WaitForSeconds(.5f);
            // Set only after every batch has been fried and the cover is closed.
            cachedTransform = fryPropsController.GetResltParent();
        }

        private void SaveToList(Transform trans)
        {
            trans.SetParent(transform);
            foodList.Add(trans);
        }

        private IEnumerator StirCover()
        {
            // Waits for exactly as long as the camera move reports it takes.
            yield return new WaitForSeconds(mainCameraController.MoveToFryerZoomInCamera(0.5f));
            // Parenting the container to the cover makes the food move with it while it is
            // dragged.
            FryContainer.SetParent(boilerCoverObj);
            BoilerCoverController coverController = boilerCoverObj.GetComponent<BoilerCoverController>();
            coverController.Reset(-300f, null);
            coverController.CloseCover();
            List<LDFWTweenBase> tweenList = new List<LDFWTweenBase>();
            for (int i = 0; i < FryContainer.childCount; i++)
            {
                // One color tween per item, driven manually below by percentage rather than by
                // time.
                LDFWTweenColor colorTween = FryContainer.GetChild(i).gameObject.AddComponent<LDFWTweenColor>();
                colorTween.Init(new Vector3(255,255,255), new Vector3(236,188,31), 5);
                colorTween.useShader = true;
                colorTween.shaderColorKey = "_Color";
                tweenList.Add(colorTween);
            }

            ProgressBarController progressBarController = (BaseUICanvasController.CurrentCanvasController as KitchenSceneUICanvasController).progressPanelController.InitProgressBar(new Vector2(-458, -382));
            float elapseTime = 0f;
            mainCameraController.SwitchPhysicsRaycaster(true);
            
            indicationController.gameObject.SetActive(true);
            indicationController.indicationCountDown = 0.5f;
            indicationController.isIndicationCountingDown = true;
            
            // The timer and tints advance only while the cover is dragged, but the bar is
            // refreshed every frame; with FryTime 5, 2.5 s of dragging shows 50%.
            while(elapseTime < FryTime)
            {
                if (coverController.IsDrag)
                {
                    foreach (LDFWTweenBase value in tweenList)
                    {
                        if (value != null)
                        {
                            value.SetToPercentagePoint(elapseTime / FryTime);
                        }
                    }
                    elapseTime += Time.deltaTime;
                    if(elapseTime >= FryTime)
                    {
                        // Flags the cover on the frame the timer reaches FryTime, before the loop
                        // exits.
                        coverController.stepOver = true;
                    }
                }
                
                progressBarController.SetPercentage(elapseTime / FryTime);
                yield return null;
            }
            
            indicationController.gameObject.SetActive(false);
            mainCameraController.SwitchPhysicsRaycaster(false);
            

            progressBarController.Hide(0.5f);
            coverController.ProcessOver();

            // Retries every 0.3 s until OpenCover reports success.
            while (!coverController.OpenCover())
            {
                yield return new WaitForSeconds(.3f);
            }
            SwitchCamera();
            coverController.SetStepOver(true);
            yield return new WaitForSeconds(fryPropsController.MoveInView(true));
            float delay = 2f;
            // One target position is requested for each item in the container.
            foodTargetPosition = fryPropsController.GetFoodTargetPosition(FryContainer.childCount);
            var donutsEffectPrefab = CommonFunctions.InstantiateResourceAtDefaultPosition(path + "DonutsEffect").gameObject;
            for (var j = 0; j < FryContainer.childCount; j++)
            {
                // Each item's path ends 0.04 above its own target, so this shared array is changed
                // per item.
                FoodPath[FoodPath.Length - 1] = foodTargetPosition[j] + new Vector3(0, 0.04f, 0);
                var toolObj = FryContainer.GetChild(j).transform;
                var donutsEffect = Object.Instantiate(donutsEffectPrefab).transform;
                donutsEffect.SetParent(toolObj);
                donutsEffect.localPosition = new Vector3(0, 0.032f, 0);
                donutsEffect.localEulerAngles = new Vector3(-90, 0, 0);
                donutsEffect.localScale = new Vector3(1,1,0.56172f);
                
                // Kinematic during the path tween so physics does not fight the tween; with delay
                // 2 the path takes 1 s, then physics is restored and the item gets 1 s to settle.
                toolObj.GetComponent<Rigidbody>().isKinematic = true;
                var mySequence = DOTween.Sequence();
                mySequence.Append(toolObj.DOPath(FoodPath, delay/2, PathType.CatmullRom,PathMode.Full3D,10));
                mySequence.Insert(0f,toolObj.DOLocalRotate(fryPropsController.Dish.localEulerAngles, delay/2));
                SoundManager.Instance.PlaySound("05012");
                yield return new WaitForSeconds(delay/2);
                SoundManager.Instance.PlaySound("05016");
                toolObj.GetComponent<Rigidbody>().isKinematic = false;
                yield return new WaitForSeconds(delay/2);
                Destroy(donutsEffect.gameObject);
            }
            // The template instance is removed only after every item's effect copy has been made.
            Destroy(donutsEffectPrefab);
            
            fryEffect.StopPutFoodEffect();

            yield return new WaitForSeconds(.5f);

            // Ends only because SaveResult takes child 0 out of FryContainer on each call.
            while (FryContainer.childCount > 0)
            {
                fryPropsController.SaveResult(FryContainer.GetChild(0));
            }
            fryPropsController.MoveInView(false);
            yield return new WaitForSeconds(1f);
        }

        private IEnumerator AddFood()
        {
            yield return new WaitForSeconds(.5f);
            fryPropsController.HideResultChilds();
            fryPropsController.ResetBoxPosition();
            // Cleared before the callback is handed to the dish, so an earlier batch's completion
            // cannot end this wait.
            isStepDone = false;
            FryDishController dishController = fryPropsController.Dish.GetComponent<FryDishController>();
            dishController.Reset(DragCollider, FryContainer, DroppingPosition, true, OnStepDone, fryEffect.PlayPutFoodEffect, foodList);
            // Opens the cover only if it is not already open.
            if (!boilerCoverObj.GetComponent<BoilerCoverController>().isOpen)
            {
                boilerCoverObj.GetComponent<BoilerCoverController>().OpenCover();
            }
            fryPropsController.MoveInView(true);
            yield return new WaitForSeconds(.5f);
            // Raycasting is switched on only while the player can interact, and is switched off
            // again once the dish reports done.
            mainCameraController.SwitchPhysicsRaycaster(true);
            while (!isStepDone)
            {
                yield return null;
            }
            mainCameraController.SwitchPhysicsRaycaster(false);
            fryPropsController.MoveInView(false);
            yield return null;
        }

        private void OnStepDone()
        {
            isStepDone = true;
        }

        public void OnDestroy()
        {
            // The sources are null if Reset never ran, hence the checks.
            if (oilSound != null)
            {
                oilSound.Stop();
            }
            if (fireSound != null)
            {
                fireSound.Stop();
            }
        }
    }
}
