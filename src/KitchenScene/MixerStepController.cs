/*
 * Runs the mixer stage of the kitchen scene as a chain of coroutine steps. Awake links the mix
 * button's pointer down and up events to the mix model controller. StartStepProcedure first
 * rebuilds stepActionList from the step names given by MixerStepDataGenerator, then hands control
 * to the base procedure. Ingredient steps spawn a prefab, slide it in on the ingredient box, turn
 * on physics raycasting and wait for the player to drag or break it into the bowl. Mixing steps
 * move their tweens and the progress bar forward only on frames where the mix model reports
 * IsMixing.
 */
using System.Collections;
using System.Collections.Generic;
using LDFW.Tweener;
using UnityEngine;
using UnityEngine.EventSystems;

namespace KitchenScene
{
    public class MixerStepController : CookingStepController
    {
        /// <summary>
        /// Drop target for the butter, and the new parent of the dropped butter pieces in
        /// PutSolidContainer.
        /// </summary>
        public Collider SolidDroppingCollider;
        /// <summary>
        /// The only drop target given to condiments. It is enabled just for the drag in
        /// AddCondiment and turned off again in Reset and at the end of that step.
        /// </summary>
        public Collider PowderDroppingCollider;
        public Transform DrappingPoint;
        /// <summary>
        /// Spun while mixing to liquid, and hidden once the dough step finishes.
        /// </summary>
        public Transform IngredientContainer;
        /// <summary>
        /// Parent of the dough prefab. The dough step flattens, spins, moves and rescales it.
        /// </summary>
        public Transform FoodContainer;
        public Transform FlourDragPoint;
        /// <summary>
        /// Slides in and out through its LDFWTweenPosition component; IngredientBoxReset sets that
        /// tween's endpoints.
        /// </summary>
        public Transform IngredientBox;
        [SerializeField] private MixModelController mixModelController;
        [SerializeField] private MixerIngredientContainer mixIngredientContainer;
        public GameObject MixBtnObj;
        /// <summary>
        /// Seconds the button must be held. MixingToDough splits this into three equal phases, so
        /// the default 8 gives about 2.67 s each.
        /// </summary>
        public float MixingTime = 8f;
        EventTriggerListener eventTrigger;

        public float mixingSpeed = 20f;
        Vector3 zoomInCameraOffset = Vector3.zero;

        protected void Awake()
        {
            base.Awake();
            InitEvent();
            hiddenObjects.Add(GameObject.Find("Tools/MMCT@1JBJ_yunxing"));
        }

        public override void SwitchCamera()
        {
            mainCameraController.MoveToMixerZoomOutCamera(0.5f);
        }

        public override IEnumerator StartStepProcedure(System.Action start, System.Action end, System.Action callBack)
        {
            // LoadStepData replaces stepActionList, so it has to finish before the base procedure
            // starts.
            yield return StartCoroutine(LoadStepData());
            yield return StartCoroutine(base.StartStepProcedure(start, end, callBack));
        }


        protected override void Reset()
        {
            base.Reset();
            // Keeps condiments from landing until AddCondiment enables this collider for its own
            // drag.
            PowderDroppingCollider.enabled = false;
        }

        IEnumerator LoadStepData()
        {
            // Each known name adds its coroutine in list order. Unknown names are skipped, and a
            // repeated name adds the same step again.
            var dataList = MixerStepDataGenerator.GetMixerStepName();
            stepActionList = new List<StepActionDelegate>();
            foreach (var item in dataList)
            {
                switch (item)
                {
                    case "Wait":
                        stepActionList.Add(WaitSomeTimes);
                        break;
                    case "BreakEgg":
                        stepActionList.Add(BreakEggIngredient);
                        break;
                    case "AddButter":
                        stepActionList.Add(AddButter);
                        break;
                    case "AddSugar":
                        stepActionList.Add(AddSugar);
                        break;
                    case "AddMilk":
                        stepActionList.Add(AddMilk);
                        break;
                    case "AddFlour":
                        stepActionList.Add(AddFlour);
                        break;
                    case "MixingToDough":
                        stepActionList.Add(MixingToDough);
                        break;
                    case "MixingToLiquid":
                        stepActionList.Add(MixingToLiquid);
                        break;
                    default:
                        break;
                }

            }

            yield return null;
        }

        /// <summary>
        /// Pauses the switch effect, waits 2 s, then waits as many seconds as the zoom-in camera
        /// move reports.
        /// </summary>
        IEnumerator WaitSomeTimes()
        {
            mixModelController.PauseSwitchEffect();
            yield return new WaitForSeconds(2f);
            yield return new WaitForSeconds(mainCameraController.MoveToMixerZoomInCamera(0.5f));
        }


        IEnumerator MixingToLiquid()
        {
            // Mixes the bowl to liquid. Time counts only while the button is held, and the
            // container spin starts after the first 0.3 s of mixing.
            List<LDFWTweenBase> tweenerList = null;
            mainCameraController.SwitchPhysicsRaycaster(true);
            yield return new WaitForSeconds(mainCameraController.MoveToMixerOperationCamera(0.5f));
            tweenerList = new List<LDFWTweenBase>();
            // A rotation tween on the ingredient container, stepped one frame at a time below
            // rather than played freely.
            tweenerList.Add(IngredientContainer.gameObject.AddComponent<LDFWTweenRotation>().Init(Vector3.zero, new Vector3(0, 36000f, 0), 50f, 0f, false));
            yield return null;
            // The current canvas must be a KitchenSceneUICanvasController; otherwise the cast
            // yields null and this access throws.
            ProgressBarController progressController = (BaseUICanvasController.CurrentCanvasController as KitchenSceneUICanvasController).progressPanelController.
                InitProgressBar(new Vector2(-454, -396));
            mixModelController.PreMixing();
            // i grows only on mixing frames and the loop runs to MixingTime + 0.3. With 8 s, the
            // bar reaches 1 at i = 8 while the loop goes on to 8.3.
            for (float i = 0f; i < MixingTime + 0.3f;)
            {
                if (mixModelController.IsMixing)
                {
                    mixModelController.PlayStirEffect();
                    if (i > 0.3f)
                    {
                        foreach (var item in tweenerList)
                        {
                            if (item != null)
                                item.BurstTweenBasedOnFrames(1);
                        }

                    }
                    i += Time.deltaTime;
                    progressController.SetPercentage(i / MixingTime);
                }
                yield return null;
            }
            yield return null;

            progressController.Hide(0.5f);

            // After the bar hides, stirring and spinning continue for as long as the button stays
            // held; EndMixing runs only on release.
            while (mixModelController.IsMixing)
            {
                mixModelController.PlayStirEffect();

                foreach (var item in tweenerList)
                {
                    if (item != null)
                        item.BurstTweenBasedOnFrames(1);
                }

                yield return null;

            }
            mixModelController.EndMixing();
            yield return new WaitForSeconds(mainCameraController.MoveToMixerDisplayCamera(0.5f));
        }

        // 变成面团
        IEnumerator MixingToDough()
        {
            Transform doughTran;
            //生成dough预制体
            LDFWTweenBase tweenDough;
            // Length of each of the three dough phases, and the duration given to every tween the
            // phases create.
            float tweenBeginTime = MixingTime / 3f;
            mainCameraController.SwitchPhysicsRaycaster(true);
            yield return new WaitForSeconds(mainCameraController.MoveToMixerOperationCamera(0.5f));

            // Spawns the dough under FoodContainer at its origin with zero rotation. The container
            // starts flattened to 1.35 × 0.2 × 1.35.
            doughTran = (GameObject.Instantiate(Resources.Load("KitchenScene/MixerStep/dough")) as GameObject).transform;
            doughTran.SetParent(FoodContainer);

            doughTran.localPosition = Vector3.zero;
            doughTran.localEulerAngles = Vector3.zero;

            FoodContainer.localScale = new Vector3(1.35f, 0.2f, 1.35f);
            // The dough spin is set by percentage in every phase, so each phase sweeps it over its
            // full 0–3600° range.
            tweenDough = FoodContainer.gameObject.AddComponent<LDFWTweenRotation>().Init(Vector3.zero, new Vector3(0f, 3600f, 0), 50f, 0f, false);

            // 获得第一个过渡动画Tweener列表
            List<LDFWTweenBase> tweenerList = mixIngredientContainer.GetToDoughTweenersPre(tweenBeginTime);
            yield return null;
            mixModelController.PreMixing();
            ProgressBarController progressController = (BaseUICanvasController.CurrentCanvasController as KitchenSceneUICanvasController).progressPanelController.
                InitProgressBar(new Vector2(-454, -396));

            float currentTime = 0f;

            float percentPoint = 0;
            for (int i = 0; currentTime < tweenBeginTime; i++)
            {
                if (mixModelController.IsMixing)
                {
                    // Phase one maps 0..tweenBeginTime to 0..1. The tweens and stir effect wait
                    // for the first 0.3 s, but time still counts from 0.
                    percentPoint = currentTime / tweenBeginTime;

                    if (currentTime > 0.3f)
                    {
                        mixModelController.PlayStirEffect();

                        foreach (var item in tweenerList)
                        {
                            if (item != null)
                                item.SetToPercentagePoint(percentPoint);
                        }
                        tweenDough.SetToPercentagePoint(percentPoint);
                    }
                    currentTime = currentTime + Time.deltaTime;
                    // Phase one fills the bar from 0 to 1/3.
                    progressController.SetPercentage(currentTime / MixingTime);
                }
                yield return null;
            }

            float percent = 0;

            // 获取过渡动画列表时间
            tweenerList = mixIngredientContainer.GetToDoughTweeners(tweenBeginTime);

            // 更新Dough的颜色
            LDFWTweenColor color = doughTran.gameObject.AddComponent<LDFWTweenColor>();
            // Colour stays white while alpha goes from 0 to 255 through the shader's _Color, so
            // the dough fades in during phase two.
            color.Init((Vector3.one * 255), (Vector3.one * 255), tweenBeginTime);
            color.alphaFromValue = 0;
            color.alphaToValue = 255;
            color.useShader = true;
            color.shaderColorKey = "_Color";
            tweenerList.Add(color);

            // 更新Dough的位置信息
            tweenerList.Add(FoodContainer.gameObject.AddComponent<LDFWTweenPosition>().
                            Init(new Vector3(0.496f, 0.3047f, 0.484f), new Vector3(0.496f, 0.2819f, 0.484f), tweenBeginTime));


            currentTime = 0;

            while (currentTime < tweenBeginTime)
            {

                if (mixModelController.IsMixing)
                {
                    percent = currentTime / tweenBeginTime;

                    mixModelController.PlayStirEffect();

                    foreach (var item in tweenerList)
                    {
                        if (item != null)
                            item.SetToPercentagePoint(percent);
                    }

                    tweenDough.SetToPercentagePoint(percent);
                    currentTime = currentTime + Time.deltaTime;

                    // Offsetting by one phase makes the bar run from 1/3 to 2/3.
                    progressController.SetPercentage((currentTime + tweenBeginTime) / MixingTime);
                }

                yield return null;
            }

            // 获取第三个动画列表
            tweenerList = mixIngredientContainer.GetToDoughTweenersLater(tweenBeginTime);
            // Phase three grows the container from its flattened scale back to one and lowers it
            // to y 0.227.
            tweenerList.Add(FoodContainer.gameObject.AddComponent<LDFWTweenScale>().Init(FoodContainer.localScale, Vector3.one, tweenBeginTime));
            yield return null;

            tweenerList.Add(FoodContainer.gameObject.AddComponent<LDFWTweenPosition>().
                            Init(FoodContainer.localPosition, new Vector3(0.496f, 0.227f, 0.484f), tweenBeginTime));

            currentTime = 0;

            while (currentTime < tweenBeginTime)
            {
                if (mixModelController.IsMixing)
                {
                    percent = currentTime / tweenBeginTime;

                    mixModelController.PlayStirEffect();

                    foreach (var item in tweenerList)
                    {
                        item.SetToPercentagePoint(percent);
                    }

                    tweenDough.SetToPercentagePoint(percent);
                    currentTime = currentTime + Time.deltaTime;

                    // Offsetting by two phases makes the bar run from 2/3 to 1.
                    progressController.SetPercentage((currentTime + tweenBeginTime * 2) / MixingTime);
                }

                yield return null;
            }

            // The spin is re-initialised over the same range with a true final flag, so it no
            // longer depends on the per-frame percentage calls. It is paused once the button is
            // released.
            tweenDough.Init(Vector3.zero, new Vector3(0, 3600f, 0), 50f, 0f, true);

            progressController.Hide(0.5f);
            while (mixModelController.IsMixing)
            {
                yield return null;
            }
            tweenDough.PauseTweener();
            // Hides the raw ingredients now that the dough stands in for them.
            IngredientContainer.gameObject.SetActive(false);
            mixModelController.EndMixing();
            yield return new WaitForSeconds(mainCameraController.MoveToMixerDisplayCamera(0.5f));
        }

        // 打鸡蛋
        IEnumerator BreakEggIngredient()
        {
            // Spawns the breakable egg under this object and slides it over 0.7 s toward the bowl.
            Transform eggIngredient = (Instantiate(Resources.Load("KitchenScene/MixerStep/eggBreak"), new Vector3(0, 0, 0), Quaternion.identity) as GameObject).transform;
            eggIngredient.SetParent(transform);
            eggIngredient.localPosition = new Vector3(-1.722f, 0.668f, -2);
            eggIngredient.gameObject.AddComponent<LDFWTweenPosition>().
                            InitAutoDestroyComponent(eggIngredient.localPosition, new Vector3(-0.978f, 0.668f, -1.9995f), 0.7f, 0f, true, true);
            eggIngredient.gameObject.SetActive(true);
            EggIngredientController controller = eggIngredient.gameObject.GetComponent<EggIngredientController>();
            controller.ResetEffectMixerStep();
            controller.Reset(false, true);

            // 播放动画后，再播放对话
            yield return new WaitForSeconds(0.7f);
            SoundManager.Instance.PlayVoice("v02011");
            yield return null;

            // Raycasting stays on only while the player breaks the egg.
            mainCameraController.SwitchPhysicsRaycaster(true);
            while (!controller.IsBreakEnd)
            {
                yield return null;
            }

            mainCameraController.SwitchPhysicsRaycaster(false);
            // The egg controller receives the container's SpecialObj to finish the break; the 1 s
            // wait lets that play out.
            controller.BreakEggEnd(mixIngredientContainer.SpecialObj);
            yield return new WaitForSeconds(1f);

        }

        // 加黄油
        IEnumerator AddButter()
        {
            Transform DraggingIngredient;
            DishIngredientController DraggingIngredientController;
            // Resets the box first. This step then overrides the target to y 0.386, lower than the
            // 0.45 the reset sets.
            IngredientBoxReset();
            DraggingIngredient = CommonFunctions.InstantiateResourceAtDefaultPosition("KitchenScene/MixerStep/butter");
            DraggingIngredientController = DraggingIngredient.gameObject.AddComponent<DishIngredientController>();
            // The butter is dragged onto SolidDroppingCollider, using DrappingPoint and the
            // container's SpecialObj.
            DraggingIngredientController.Reset(SolidDroppingCollider,
                mixIngredientContainer.SpecialObj, DrappingPoint, "05001");
            DraggingIngredient.SetParent(IngredientBox);
            DraggingIngredient.localPosition = Vector3.zero;
            IngredientBox.GetComponent<LDFWTweenPosition>().fromValue = new Vector3(-0.243f, 0.228f, 0.5335f);
            IngredientBox.GetComponent<LDFWTweenPosition>().toValue = new Vector3(0.288f, 0.386f, 0.5335f);
            IngredientBox.GetComponent<LDFWTweenPosition>().Play();
            SoundManager.Instance.PlaySound("03006");
            // Matches the 0.5 s box slide before the voice prompt.
            yield return new WaitForSeconds(0.5f);
            SoundManager.Instance.PlayVoice("v02015");
            mainCameraController.SwitchPhysicsRaycaster(true);
            // Polls each frame until the butter controller reports a successful drop.
            while (!DraggingIngredientController.isDraggingSuccessful)
            {
                yield return null;
            }
            mainCameraController.SwitchPhysicsRaycaster(false);
            yield return new WaitForSeconds(1f);

            // 清空
            PutSolidContainer(DraggingIngredientController.selfIngredientParent);
            IngredientBox.GetComponent<LDFWTweenPosition>().PlayReverse();
            SoundManager.Instance.PlaySound("03006");
            yield return new WaitForSeconds(0.5f);
            GameObject.Destroy(DraggingIngredient.gameObject);
            yield return null;
        }

        // 加牛奶
        IEnumerator AddMilk()
        {
            // Milk and flour pass tween lists that follow pour progress; sugar passes null and
            // uses its own effect instead.
            yield return StartCoroutine(AddCondiment("KitchenScene/Condiments/NiuNaiCondiment",
             mixIngredientContainer.ResetMilkTweeners(2f, 0.5f), "v02012"));
        }

        // 加面粉
        IEnumerator AddFlour()
        {
            yield return StartCoroutine(AddCondiment("KitchenScene/Condiments/MianFenCondiment",
              mixIngredientContainer.GetFlourTweeners(2, 1), "v02013"));
        }

        // 加白糖
        IEnumerator AddSugar()
        {
            yield return StartCoroutine(AddCondiment("KitchenScene/Condiments/SugarCondiment", null, "v02014"));
        }

        /// <summary>
        /// Shared flow for poured ingredients. It spawns the condiment at 0.9 scale in the box,
        /// slides the box in and plays the voice if one is given. It then enables dragging onto the
        /// powder collider and waits until the condiment is gone. With autoDestroy set, each wait
        /// loop ends when Unity's null check on the destroyed controller turns true.
        /// </summary>
        IEnumerator AddCondiment(string condimentResourceLocation, List<LDFWTweenBase> tweenerList, string voiceID)
        {
            Transform DraggingIngredient;
            CondimentIngredientBaseV2 DraggingIngredientController;

            IngredientBoxReset();
            DraggingIngredient = CommonFunctions.InstantiateResourceAtDefaultPosition(condimentResourceLocation);
            DraggingIngredient.SetParent(IngredientBox);
            DraggingIngredient.localPosition = Vector3.zero;
            DraggingIngredient.localScale = Vector3.one * 0.9f;
            DraggingIngredientController = DraggingIngredient.GetComponent<CondimentIngredientBaseV2>();
            DraggingIngredientController.targetColliderList = new Collider[1] { PowderDroppingCollider };
            IngredientBox.GetComponent<LDFWTweenPosition>().Play();
            SoundManager.Instance.PlaySound("03006");
            yield return new WaitForSeconds(0.5f);
            if (!string.IsNullOrEmpty(voiceID))
            {
                SoundManager.Instance.PlayVoice(voiceID);
            }
            yield return null;
            mainCameraController.SwitchPhysicsRaycaster(true);
            PowderDroppingCollider.enabled = true;
            DraggingIngredientController.distanceToCameraMultiplier = 1f;
            DraggingIngredientController.canDrag = true;
            DraggingIngredientController.autoDestroy = true;
            // Sugar is matched by its resource path. Each frame it toggles the sugar effect to
            // follow isPouring, and the tween list is ignored.
            if (condimentResourceLocation == "KitchenScene/Condiments/SugarCondiment")
            {
                while (DraggingIngredientController != null)
                {
                    if (DraggingIngredientController.isPouring)
                    {
                        mixModelController.PlaySugarEffect();
                    }
                    else
                    {
                        mixModelController.StopSugarEffect();
                    }
                    yield return null;
                }
            }
            else
            {
                if (condimentResourceLocation == "KitchenScene/Condiments/NiuNaiCondiment")
                {
                    // Milk alone gets a smaller drag circle radius of 0.08.
                    DraggingIngredientController.draggingCircleRadius = 0.08f;
                }
                if (tweenerList != null)
                {
                    while (DraggingIngredientController != null)
                    {
                        foreach (var item in tweenerList)
                        {
                            // Every tween is set to the condiment's current pour progress, so the
                            // bowl contents grow in step with the pouring.
                            item.SetToPercentagePoint(DraggingIngredientController.GetCurrentProgress());
                        }
                        yield return null;
                    }
                }
                else
                {
                    while (DraggingIngredientController != null)
                        yield return new WaitForSeconds(0.5f);
                }
            }
            PowderDroppingCollider.enabled = false;
            mainCameraController.SwitchPhysicsRaycaster(false);
        }

        void InitEvent()
        {
            // Pressing and releasing the mix button is the only input here that drives the mixing
            // state through Pressed and Up.
            eventTrigger = EventTriggerListener.Get(MixBtnObj);
            eventTrigger.onDown = OnUserDown;
            eventTrigger.onUp = OnUserUp;
        }

        void OnUserDown(PointerEventData eventData)
        {
            mixModelController.Pressed();
        }

        void OnUserUp(PointerEventData eventData)
        {
            mixModelController.Up();
        }

        /// <summary>
        /// Moves a dropped solid's holder under the solid collider while its pieces keep their
        /// world positions. The pieces are detached first, because assigning Transform.parent keeps
        /// world position. The holder then snaps to the collider origin with an identity local
        /// transform, and the pieces are reattached.
        /// </summary>
        void PutSolidContainer(Transform selfIngredientParent)
        {
            List<Transform> transformList = new List<Transform>();
            // Each pass reparents child 0, so childCount drops by one until the loop ends.
            while (selfIngredientParent.childCount > 0)
            {
                transformList.Add(selfIngredientParent.GetChild(0));
                selfIngredientParent.GetChild(0).parent = SolidDroppingCollider.transform;
            }
            selfIngredientParent.parent = SolidDroppingCollider.transform;
            selfIngredientParent.localPosition = Vector3.zero;
            selfIngredientParent.localScale = Vector3.one;
            selfIngredientParent.localEulerAngles = Vector3.zero;
            foreach (Transform item in transformList)
            {
                item.parent = selfIngredientParent;
                // Each piece must carry a Rigidbody. Making it kinematic stops physics from moving
                // the pieces once they are placed.
                item.GetComponent<Rigidbody>().isKinematic = true;
            }
        }

        /// <summary>
        /// Sets the box tween's endpoints and snaps the box to the start point, so every step's
        /// slide-in starts from the same spot.
        /// </summary>
        void IngredientBoxReset()
        {
            var LDFWTweenPosition = IngredientBox.GetComponent<LDFWTweenPosition>();
            LDFWTweenPosition.fromValue = new Vector3(-0.243f, 0.228f, 0.5335f);
            LDFWTweenPosition.toValue = new Vector3(0.288f, 0.45f, 0.5335f);
            IngredientBox.transform.localPosition = LDFWTweenPosition.fromValue;
        }
    }
}
