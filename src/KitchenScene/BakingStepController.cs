/*
 * Runs the oven step as a chain of coroutines. StartStepProcedure gets the oven's model
 * controller, fills stepActionList with a two-second wait, AddFood and OventAnimation, and then
 * hands control to the base procedure. AddFood chooses the food and its scale by dessert type,
 * shows it in the open oven, and waits for a touch before putting the dish in. OventAnimation
 * waits until the model controller reports isBaking, plays the bake tweens for bakingTime, and
 * opens the door when isBakingOver is set. It then waits for a second touch before taking the dish
 * out. Both touch waits share isTouchDirect, which OnTouchDerect sets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LDFW.Tweener;
using UnityEngine;
using UnityEngine.UI;
using Random = System.Random;

namespace KitchenScene
{
    public class BakingStepController : CookingStepController
    {
        public Transform OvenModel;
        public Transform pushInIndicationPosition;
        public Transform pullOutIndicationPosition;

        /// <summary>
        /// 烤箱专属预置路径文件夹
        /// </summary>
        private string resourcesParentDirPath = "KitchenScene/BakingStep/";

        private OvenModelController modelController;
        /// <summary>
        /// Seconds of baking; the same value goes to ResetAndDisplayFood, ResetBaking and the wait
        /// in OventAnimation.
        /// </summary>
        [SerializeField] private float bakingTime;
        private bool isTouchDirect;
        /// <summary>
        /// Adds the oven object found by scene path to hiddenObjects, then clears any arrow
        /// indications still on screen.
        /// </summary>
        protected new void Awake()
        {
            base.Awake();
            hiddenObjects.Add(GameObject.Find("SceneObjects/kaoxiang"));
            uiCanvasController.indicationPanelController.StopAllIndications();
        }

        public override void SwitchCamera()
        {
            mainCameraController.MoveToOvenCamera(0.5f);
        }

        /// <summary>
        /// The model controller is fetched on each run. The list is replaced rather than appended
        /// to, so a repeated run does not add the actions twice. LoadStepData is awaited so the
        /// list is full before the base procedure starts.
        /// </summary>
        public override IEnumerator StartStepProcedure(Action start, Action end, Action callBack)
        {
            modelController = OvenModel.GetComponent<OvenModelController>();
            stepActionList = new List<StepActionDelegate>();
            yield return StartCoroutine(LoadStepData());
            yield return StartCoroutine(base.StartStepProcedure(start, end, callBack));
        }

        protected override void Reset()
        {
            base.Reset();
        }

        /// <summary>
        /// 载入本步骤需要的动态数据
        /// </summary>
        private IEnumerator LoadStepData()
        {
            stepActionList.Add(WaitSomeTimes);
            stepActionList.Add(AddFood);
            stepActionList.Add(OventAnimation);

            yield break;
        }

        private IEnumerator OventAnimation()
        {
            //烘焙效果
            List<LDFWTweenBase> list = modelController.ResetBaking(bakingTime);
            // Raycasting is on only while waiting for isBaking and is switched off again once
            // baking starts.
            mainCameraController.SwitchPhysicsRaycaster(true);
            modelController.SwitchEffect.Play();
            while (!modelController.isBaking)
            {
                yield return null;
            }

            modelController.SwitchEffect.Stop();

            mainCameraController.SwitchPhysicsRaycaster(false);

            // Looping sound kept in bakingTimeSound so it can be stopped when baking ends.
            bakingTimeSound = SoundManager.Instance.PlaySoundSource("03031", true);

            //烘焙动画
            foreach (LDFWTweenBase tweenBase in list)
            {
                tweenBase.Play();
            }
            // After the bakingTime delay, isBakingOver is still polled, so the door does not open
            // before the model controller reports the end.
            yield return new WaitForSeconds(bakingTime);

            //烤箱效果
            while (!modelController.isBakingOver)
            {
                yield return null;
            }

            bakingTimeSound.Stop();
            //烤箱铃声
            SoundManager.Instance.PlaySound("03028", 0f, true);
            yield return new WaitForSeconds(0.5f);

            modelController.OpenDoor();
            SoundManager.Instance.PlaySound("03029", 0f, true);
            SoundManager.Instance.PlaySound("03030", 0f, true);
            //显示完成菜品
            if (GlobalGameState.currentDessertType == DessertType.EggTart)
            {
                SoundManager.Instance.PlaySound("04012", 0f, true);
                //"请双手点击接住蛋塔 放到蛋糕模具里"
            }

            yield return new WaitForSeconds(1f);
            mainCameraController.SwitchPhysicsRaycaster(true);
            StartPullOutIndication();
            // Reset before the handler is registered; otherwise the true value left over from
            // AddFood would end the wait loop at once.
            isTouchDirect = false;

            var touchScript = OvenModel.GetComponent<TouchScript>();
            if (touchScript == null)
                touchScript = OvenModel.gameObject.AddComponent<TouchScript>();
            // OnTouchDerect is passed as the second argument here, whereas AddFood passes it as
            // the first.
            touchScript.Init(null, OnTouchDerect);

            //交互
            mainCameraController.SwitchPhysicsRaycaster(false);
            mainCameraController.SwitchPhysicsRaycaster(true);
            while (!isTouchDirect)
            {              
                yield return null;
            }
            mainCameraController.SwitchPhysicsRaycaster(false);

            // PutOutDish and MoveToOvenDisplayCamera return durations that are used as wait
            // lengths, so each animation runs for its own returned time before the next begins.
            yield return new WaitForSeconds(modelController.PutOutDish());
            yield return  new WaitForSeconds(mainCameraController.MoveToOvenDisplayCamera(0.5f));
            cachedTransform = modelController.GetFoodResultParent();

            // Every child of the result parent that carries an IBakingEnd gets BakingCleanup;
            // children without one are skipped.
            for (int i = 0; i < cachedTransform.childCount; i++)
            {
                IBakingEnd bakingEndController = cachedTransform.GetChild(i).GetComponent<IBakingEnd>();
                if (bakingEndController != null)
                    bakingEndController.BakingCleanup();
            }
        }

        /// <summary>
        /// 延迟处理
        /// </summary>
        private IEnumerator WaitSomeTimes()
        {
            yield return new WaitForSeconds(2f);
        }

        /// <summary>
        /// 把食物放到烤箱中的逻辑
        /// </summary>

        private IEnumerator AddFood()
        {
            Transform foodTransform = null;
            Vector3 foodRatioSize = new Vector3();
            // A cake gets a fresh mould from Resources, and every other dessert reuses the
            // previous step's result. The scales are 0.5 × 0.25 × 0.5 for cake, 0.8 for pudding,
            // 0.45 for cookie and 0.5 for others.
            switch (GlobalGameState.currentDessertType)
            {
                case DessertType.Cake:
                    foodTransform = CommonFunctions.InstantiateResourceAtDefaultPosition(
                        "KitchenScene/Ingredients/CakeMoldParent");
                    foodRatioSize = new Vector3(0.5f, 0.25f, 0.5f);
                    break;
                case DessertType.Pudding:
                    foodTransform = (BaseGameManager.CurrentGameManager as KitchenSceneGameManager)
                        .cookingProcessController.GetComponent<CookingController>()
                        .GetStepResultTransform();
                    foodRatioSize = Vector3.one * 0.8f;
                    break;
                case DessertType.Cookie:
                    foodTransform = (BaseGameManager.CurrentGameManager as KitchenSceneGameManager)
                        .cookingProcessController.GetComponent<CookingController>()
                        .GetStepResultTransform();
                    foreach (PastryMoldsCookieController controller in
                        foodTransform.GetComponentsInChildren<PastryMoldsCookieController>())
                    {
                        // Setting .material gives each renderer its own material instance, so only
                        // these cookie ingredients get the new shader.
                        controller.ingredient.GetComponent<MeshRenderer>().material.shader =
                            Shader.Find("Talmenix/Unlit/Color Texture");
                    }

                    foodRatioSize = Vector3.one * 0.45f;
                    break;
                default:
                    foodTransform = (BaseGameManager.CurrentGameManager as KitchenSceneGameManager)
                        .cookingProcessController.GetComponent<CookingController>()
                        .GetStepResultTransform();
                    foodRatioSize = Vector3.one * 0.5f;
                    break;
            }

            modelController.OpenDoor();
            SoundManager.Instance.PlaySound("03024", 0f, true);
            yield return new WaitForSeconds(1.2f);
            modelController.ResetAndDisplayFood(foodTransform, foodRatioSize, bakingTime);
            yield return new WaitForSeconds(1.5f);

            mainCameraController.SwitchPhysicsRaycaster(true);
            // Cleared before the push-in arrow and touch handler are set up, so the loop waits for
            // a new touch.
            isTouchDirect = false;
            StartPushInIndication();
            // One TouchScript is kept on the oven and re-initialised on every run; the take-out
            // step reuses it.
            var touchScript = OvenModel.GetComponent<TouchScript>();
            if (touchScript == null)
                touchScript = OvenModel.gameObject.AddComponent<TouchScript>();
            // A single TouchScript is kept on the oven and re-initialised on each run.
            touchScript.Init(OnTouchDerect);
            //交互
            while (!isTouchDirect)
            {
                yield return null;
            }
            modelController.PutInDish();
            mainCameraController.SwitchPhysicsRaycaster(false);
            yield return new WaitForSeconds(1f);
            modelController.CloseDoor();
            SoundManager.Instance.PlaySound("03026", 0.4f, true);
        }

        /// <summary>
        /// The only setter of isTouchDirect, shared by both touch waits; it also removes the arrow
        /// prompt as soon as the touch lands.
        /// </summary>
        private void OnTouchDerect()
        {
            isTouchDirect = true;
            uiCanvasController.indicationPanelController.StopAllIndications();
        }

        public void StartPushInIndication()
        {
            // The arrow sits at the screen projection of the world marker and is offset upward by
            // a tenth of the canvas height; for example, a canvas height of 1080 gives 108.
            uiCanvasController.indicationPanelController.StartArrowIndication(
                mainCameraController.camera.WorldToScreenPoint(pushInIndicationPosition.position), Vector3.zero,
                Vector3.one, new Vector2(0, uiCanvasController.canvasSize.y * 0.1f), true, true);
        }

        public void StartPullOutIndication()
        {
            // Turned 180 degrees so the arrow points the other way.
            uiCanvasController.indicationPanelController.StartArrowIndication(
                mainCameraController.camera.WorldToScreenPoint(pullOutIndicationPosition.position),
                new Vector3(0, 0, 180), Vector3.one,
                new Vector2(0, uiCanvasController.canvasSize.y * 0.1f), true, true);
        }

        /// <summary>
        /// Set only in OventAnimation, where it is stopped once isBakingOver is true.
        /// </summary>
        private AudioSource bakingTimeSound;
    }
}
