/*
 * Runs the boiling step of the kitchen cooking sequence. Each start rebuilds a fixed list of
 * coroutine actions (wait, model init, egg breaking, milk, sugar, stirring) and passes it to the
 * base class's step procedure. BreakEgg and AddMilk register tweeners in the shared stirTweeners
 * list: yolk scale, yolk and white colors, and milk surface color and alpha. Stir then moves all
 * of them by the stir detector's progress, so Stir has to come after those two actions. Condiments
 * are dragged from PropsBox onto powderCollider, and the physics raycaster is on only while the
 * player has to interact.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LDFW.Tweener;
using System;




namespace KitchenScene
{


    /// <summary>
    /// 煮制步骤控制器类
    /// </summary>
    public class BoilStepController : CookingStepController
    {
        /// <summary>
        /// Pot model helper used by InitModel, BreakEgg, AddMilk and Stir for heating, egg reset,
        /// hot effect, stir reset and the scoop parent.
        /// </summary>
        [SerializeField]
        private BoilStepModelController modelController;
        /// <summary>
        /// 配料盒transform
        /// </summary>
        public Transform PropsBox;
        /// <summary>
        /// Parent of the broken egg and the milk surface; during stirring it turns through five
        /// full rotations.
        /// </summary>
        public Transform FoodBox;
        /// <summary>
        /// 牛奶和砂糖顶部碰撞器
        /// </summary>
        public Collider powderCollider;
        public Transform Scoop;
        public Collider StirCollider;
        public Transform DropPoint, DropPointDish;
        /// <summary>
        /// Used both as the stir detector's duration and as the length of every stir tweener, which
        /// are driven by progress rather than by time.
        /// </summary>
        public float StirDuration = 7f;
        /// <summary>
        /// Tweeners configured in the scene; BreakEgg points them at the newly created yolk and
        /// white before adding them to stirTweeners.
        /// </summary>
        public LDFWTweenColor eggYorkTweenColor;
        public LDFWTweenColor eggWhiteTweenColor;
        /// <summary>
        /// Created on first use by whichever of BreakEgg, AddMilk or Stir runs first, and read each
        /// frame by Stir.
        /// </summary>
        private List<LDFWTweenBase> stirTweeners;
        private AudioSource fireSound;

        /// <summary>
        /// After base.Awake runs, three scene objects found by path are appended to the base
        /// class's hiddenObjects list.
        /// </summary>
        protected void Awake()
        {
            base.Awake();
            hiddenObjects.Add(GameObject.Find("Tools/naiguo"));
            hiddenObjects.Add(GameObject.Find("SceneObjects/zhaguo"));
            hiddenObjects.Add(GameObject.Find("SceneObjects/zhaguo_zhuanpan"));
        }

        /// <summary>
        /// 切换镜头
        /// </summary>
        public override void SwitchCamera()
        {
            mainCameraController.MoveToMilkPanCamera();
        }

        /// <summary>
        /// 启动步骤流程
        /// </summary>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <param name="callBack"></param>
        /// <returns></returns>
        public override IEnumerator StartStepProcedure(Action start, Action end, Action callBack)
        {
            // A half-second pause comes before the action list is built.
            yield return new WaitForSeconds(.5f);
            // The list is recreated on every start, so running the step again does not append a
            // second copy of each action.
            stepActionList = new List<StepActionDelegate>();
            #region 加载步骤数据
            yield return StartCoroutine(LoadStepData());
            #endregion
            #region
            // The base procedure receives the filled stepActionList along with the start, end and
            // callBack delegates.
            yield return StartCoroutine(base.StartStepProcedure(start, end, callBack));
            #endregion
        }

        /// <summary>
        /// 重置步骤数据
        /// </summary>
        protected override void Reset()
        {
            base.Reset();
            // After the base reset, input raycasting is switched back on.
            mainCameraController.SwitchPhysicsRaycaster(true);
        }

        /// <summary>
        /// 加载步骤数据
        /// </summary>
        /// <returns></returns>
        IEnumerator LoadStepData()
        {
            #region 加载步骤数据
            // The order matters because Stir plays the tweeners that BreakEgg and AddMilk
            // register.
            stepActionList.Add(WaitSomeTimes);//开始之前等待一会儿
            stepActionList.Add(InitModel);//制作步骤模型的初始化
            stepActionList.Add(BreakEgg);//打蛋
            stepActionList.Add(AddMilk);//加入牛奶
            stepActionList.Add(AddSugar);//加入砂糖
            stepActionList.Add(Stir);//搅拌
              #endregion
            yield return null;
        }

        /// <summary>
        /// 等待一会儿
        /// </summary>
        /// <returns></returns>
        IEnumerator WaitSomeTimes()
        {
            yield return new WaitForSeconds(1f);
        }

        /// <summary>
        /// 初始化模型
        /// </summary>
        /// <returns></returns>
        IEnumerator InitModel()
        {
            // The model's init time and the wait below are both 1.5 seconds, so the fire sound
            // starts once heating has finished.
            modelController.InitModel(1.5f);
            //等待锅热起来
            yield return new WaitForSeconds(1.5f);
            //添加火焰声音
            fireSound = modelController.transform.GetChild(0).gameObject.AddComponent<AudioSource>();
            // A looping fire sound is attached to the model's first child and keeps playing after
            // this action returns.
            fireSound.clip = BakingCommon.Singleton<SoundManager>.Instance.LoadSound("03003");
            fireSound.loop = true;
            fireSound.Play();

        }

        /// <summary>
        /// 搅拌加热
        /// </summary>
        /// <returns></returns>
        IEnumerator Stir()
        {
            #region 切换摄影机
            // The camera moves to a fixed stirring pose over half a second, using tween components
            // that destroy themselves when finished.
            Camera currentCamera = mainCameraController.camera;

            currentCamera.gameObject.AddComponent<LDFWTweenPosition>().
                InitAutoDestroyComponent(currentCamera.transform.position,
                                     new Vector3(1.03f, 1.85f, -1.3f), .5f, 0, true, true);
            currentCamera.gameObject.AddComponent<LDFWTweenRotation>().
                InitAutoDestroyComponent(currentCamera.transform.localEulerAngles,
                                     new Vector3(60, 110.513f, 0), .5f, 0, true, true);
            yield return new WaitForSeconds(.5f);
            #endregion

            #region 搅拌
            if (stirTweeners == null)
                stirTweeners = new List<LDFWTweenBase>();
            StirCollider.enabled = true;
            modelController.ResetStir();
            // FoodBox rotates from its current angles to 1800 degrees on Y. This tweener is added
            // to stirTweeners, so the player's stirring advances it instead of the clock.
            stirTweeners.Add(FoodBox.gameObject.AddComponent<LDFWTweenRotation>().
                       Init(FoodBox.localEulerAngles, new Vector3(0, 360 * 5, 0), StirDuration));
            yield return new WaitForSeconds(1);//等待摄像机旋转完成
            // The detector on StirCollider measures stirring progress from 0 to 1 over
            // StirDuration, with a radius of 0.1.
            StirStepInputDetector stirStepDetector = StirCollider.gameObject.AddComponent<StirStepInputDetector>();
            stirStepDetector.Init(StirDuration);
            stirStepDetector.SetRadiu(.1f);
            stirStepDetector.SetModelController(modelController);
            stirStepDetector.SetTargetResult(modelController.ScoopParent.GetChild(0));
            // The progress bar sits at a fixed canvas position.
            ProgressBarController progress = (BaseUICanvasController.CurrentCanvasController as KitchenSceneUICanvasController).progressPanelController
                                                             .InitProgressBar(new Vector2(-456, -377));
            mainCameraController.SwitchPhysicsRaycaster(true);
            // The circular hint is placed at StirCollider's screen position, computed once here.
            uiCanvasController.indicationPanelController.
                              StartCircleIndication((Vector2)mainCameraController.camera.WorldToScreenPoint(StirCollider.transform.position),
                                                    new Vector3(0, 180, 0), Vector3.one * 2, true, true);
            //音效
            AudioSource audioSource = modelController.gameObject.AddComponent<AudioSource>();
            // The clip loops but is stopped at first; it starts only when progress passes 0.2.
            audioSource.clip = BakingCommon.Singleton<SoundManager>.Instance.LoadSound("03010");
            audioSource.loop = true;
            audioSource.Stop();

            // Each frame, the bar and every stir tweener are set to the detector's progress. For
            // example, at 0.5 FoodBox is at 900 degrees and the yolk has gone halfway toward its
            // flattened scale.
            while (stirStepDetector.Progress < 1)
            {
                progress.SetPercentage(stirStepDetector.Progress);
                foreach (LDFWTweenBase baseTweener in stirTweeners)
                {
                    baseTweener.SetToPercentagePoint(stirStepDetector.Progress);
                }
                //加热效果
                if (stirStepDetector.Progress > .2f)
                {
                    // The hot effect is triggered on every frame while progress is above 0.2.
                    modelController.PlayHotEffet();

                    if (!audioSource.isPlaying)
                        audioSource.Play();
                }


                yield return null;
            }


            // Even after progress reaches 1, the UI stays up until the player releases the drag.
            while (stirStepDetector.isDragging)
            {
                yield return null;
            }

            progress.Hide();

            uiCanvasController.indicationPanelController.StopAllIndications();
            // Input is turned off once stirring is finished.
            mainCameraController.SwitchPhysicsRaycaster(false);
            #endregion
        }

        /// <summary>
        /// 打散鸡蛋
        /// </summary>
        /// <returns></returns>
        IEnumerator BreakEgg()
        {
            // A short delay comes before the egg is reset and the voice prompt plays.
            yield return new WaitForSeconds(.5f);
            #region 打蛋
            EggIngredientController eggIngredientController = modelController.ResetBreakEgg();
            // This offset is applied to the egg when it breaks.
            eggIngredientController.breakEggShiftDistance = new Vector3(.125f, 0, .126f);
            BakingCommon.Singleton<SoundManager>.Instance.PlayVoice("v02011");
            mainCameraController.SwitchPhysicsRaycaster(true);

            // Input stays enabled until the egg is broken, then the raycaster is switched off.
            yield return new WaitUntil(() => { return eggIngredientController.IsBreakEnd; });

            mainCameraController.SwitchPhysicsRaycaster(false);

            // A new empty object at FoodBox's origin receives the broken egg from BreakEggEnd.
            Transform breakEggResult = new GameObject("EggResult").transform;
            breakEggResult.SetParent(FoodBox);
            breakEggResult.localPosition = Vector3.zero;
            eggIngredientController.BreakEggEnd(breakEggResult);

            yield return new WaitForSeconds(1.5f);
            #endregion

            #region 打散鸡蛋

            // The first child of that object is treated as the egg and moved onto the pot surface.
            Transform eggDetail = breakEggResult.GetChild(0);
            eggDetail.localPosition = new Vector3(.019f, 0.17225f, -.161f);
            eggDetail.localScale = new Vector3(1.03f, 1, 1);

            // One frame passes before tweeners are attached to the egg's children.
            yield return null;

            if (stirTweeners == null)
                stirTweeners = new List<LDFWTweenBase>();

            // The yolk scales from the result's scale to (5, 0, 5), flattening to zero height as
            // stirring progresses.
            stirTweeners.Add(eggDetail.Find("york").gameObject.AddComponent<LDFWTweenScale>().
            Init(breakEggResult.localScale, new Vector3(5, 0, 5), StirDuration));

            // The shared scene color tweeners are pointed at this egg's yolk and white renderers.
            eggYorkTweenColor.targetTransform = eggDetail.Find("york");
            eggYorkTweenColor.rendererTarget = eggDetail.Find("york").GetComponent<Renderer>();
            stirTweeners.Add(eggYorkTweenColor);

            eggWhiteTweenColor.targetTransform = eggDetail.Find("white");
            eggWhiteTweenColor.rendererTarget = eggDetail.Find("white").GetComponent<Renderer>();
            stirTweeners.Add(eggWhiteTweenColor);

            yield return new WaitForSeconds(.5f);
            #endregion
        }

        /// <summary>
        /// 加砂糖
        /// </summary>
        /// <returns></returns>
        IEnumerator AddSugar()
        {
            // No tweener list is passed, so AddCondiment only waits for the sugar condiment to be
            // destroyed.
            yield return StartCoroutine(AddCondiment("KitchenScene/Condiments/SugarCondiment","v02014"));
        }

        /// <summary>
        /// 加牛奶
        /// </summary>
        /// <returns></returns>
        IEnumerator AddMilk()
        {
            // Holds tweeners driven by pour progress, as opposed to stirTweeners, which are driven
            // by stir progress.
            List<LDFWTweenBase> tweenerList = new List<LDFWTweenBase>();
            #region 添加液体表面
            Transform liquidSurface = CommonFunctions.InstantiateResourceAtDefaultPosition("KitchenScene/Ingredients/CommonIngredientCircleSurface");
            // The colors and alpha are set on the material loaded from Resources, which is also
            // the one assigned to the renderer above.
            Material liquidSurfaceMat = Resources.Load("KitchenScene/Ingredients/VertexLiquidSurfaceMat") as Material;
            liquidSurface.GetComponent<MeshRenderer>().material = liquidSurfaceMat;
            // The channels are 0–255 values divided by 255.
            liquidSurfaceMat.SetColor("_Color", new Color(1, 254 /255.0f,219 /255.0f));
            liquidSurfaceMat.SetColor("_Color1", new Color(1, 179 /255.0f,66 /255.0f));
            liquidSurfaceMat.SetFloat("_alpha", .87f);

            liquidSurface.SetParent(FoodBox);
            liquidSurface.localPosition = new Vector3(0, .007f, 0);
            liquidSurface.localEulerAngles = Vector3.zero;
            liquidSurface.localScale = .028f * Vector3.one;

            // The hot effect is placed on the milk surface, so it appears on the liquid during
            // stirring.
            modelController.SetHotEffectParent(liquidSurface);

            #endregion
            #region 液面上升动画
            // The surface rises 0.088 from its start height. This relies on the prefab already
            // having an LDFWTweenPosition, and AddCondiment drives it by pour progress, so the
            // 2-second length does not set its speed.
            tweenerList.Add(liquidSurface.GetComponent<LDFWTweenPosition>().Init(liquidSurface.localPosition,
                                                                                       new Vector3(liquidSurface.localPosition.x,
                                                                                                   liquidSurface.localPosition.y + .088f,
                                                                                                   liquidSurface.localPosition.z),
                                                                                       2));
            if (stirTweeners == null)
                stirTweeners = new List<LDFWTweenBase>();
            LDFWTweenColor ldFWTweenColor = liquidSurface.gameObject.AddComponent<LDFWTweenColor>();
            // This tweener takes colors as 0–255 vectors, and alpha 138 at both ends keeps alpha
            // constant while the color shifts.
            ldFWTweenColor.Init(new Vector3(255, 254, 219), new Vector3(231, 227, 150), StirDuration);
            ldFWTweenColor.useShader = true;
            ldFWTweenColor.shaderColorKey = "_Color";
            ldFWTweenColor.alphaFromValue = 138;
            ldFWTweenColor.alphaToValue = 138;
            stirTweeners.Add(ldFWTweenColor);

            LDFWTweenMaterialFloat surfaceAlphaTweenFloat = liquidSurface.gameObject.AddComponent<LDFWTweenMaterialFloat>();
            surfaceAlphaTweenFloat.targetTransform = liquidSurface;
            surfaceAlphaTweenFloat.rendererTarget = liquidSurface.GetComponent<Renderer>();
            surfaceAlphaTweenFloat.shaderFloatKey = "_alpha";
            // The surface "_alpha" goes from 0.87 to 1 over the course of stirring.
            surfaceAlphaTweenFloat.Init(Vector3.one * .87f, Vector3.one, StirDuration, 0, "_alpha");
            stirTweeners.Add(surfaceAlphaTweenFloat);

            yield return new WaitForSeconds(1);
            // The rise tweener is passed in, so the milk level follows how much has been poured.
            yield return StartCoroutine(AddCondiment("KitchenScene/Condiments/NiuNaiCondiment", "v02012", tweenerList));
            #endregion

        }

        /// <summary>
        /// 添加配料
        /// </summary>
        /// <param name="condimentResourceLocation">配料resouces下的位置</param>
        /// <param name="tweenerList">配料动画列表</param>
        /// <param name="voiceID">语音ID</param>
        /// <returns></returns>
        IEnumerator AddCondiment(string condimentResourceLocation,string voiceID,List<LDFWTweenBase> tweenerList = null)
        {
            // The box goes back to its tween start position before the condiment is attached, so
            // the Play call below slides it in from the same place each time.
            ResetPropsBox();
            Transform condiment = CommonFunctions.InstantiateResourceAtDefaultPosition(condimentResourceLocation);
            BakingCommon.Singleton<SoundManager>.Instance.PlayVoice(voiceID);
            condiment.SetParent(PropsBox);
            condiment.localPosition = new Vector3(-.035f, 0, 0.082f);
            condiment.localEulerAngles = Vector3.zero;
            CondimentIngredientBaseV2 condimentController = condiment.GetComponent<CondimentIngredientBaseV2>();
            // Pouring registers only on the powder collider above the pot.
            condimentController.targetColliderList = new Collider[] { powderCollider };

            PropsBox.GetComponent<LDFWTweenPosition>().Play();

            yield return new WaitForSeconds(.5f);

            mainCameraController.SwitchPhysicsRaycaster(true);
            //使用
            condimentController.canDrag = true;
            // The controller destroys itself when pouring ends; the wait below detects this
            // because a destroyed Unity object compares equal to null.
            condimentController.autoDestroy = true;
            condimentController.distanceToCameraMultiplier = 1f;
            condimentController.draggingCondimentScale = Vector3.one * 0.8f;
            condimentController.pouringCondimentScale = Vector3.one * .8f;
            powderCollider.enabled = true;
            // The path is compared as a string, so only this milk prefab gets its own drag and
            // pour pose and a 1.1 camera distance.
            if (condimentResourceLocation == "KitchenScene/Condiments/NiuNaiCondiment")
            {
                condimentController.draggingCondimentPosition = new Vector3(0, .04f, 0.01f);
                condimentController.draggingCondimentRotation = new Vector3(0, 40, 0);
                condimentController.pouringCondimentPosition = new Vector3(0, 0, 0.01f);
                condimentController.pouringCondimentRotation = new Vector3(50, 70, 0);
                condimentController.distanceToCameraMultiplier = 1.1f;
            }


            float spentPercentage = 0;

            // When no tweener list is given, this just waits. Otherwise it sets each tweener to
            // the current pour progress every frame; for example, 0.5 puts the milk surface 0.044
            // above its start.
            if (tweenerList == null)
                yield return new WaitUntil(() => { return condimentController == null; });
            else
            {
                while (condimentController != null)
                {
                    spentPercentage = condimentController.GetCurrentProgress();
                    foreach (LDFWTweenBase baseTweener in tweenerList)
                    {
                        baseTweener.SetToPercentagePoint(spentPercentage);
                    }

                    yield return null;
                }
            }

            // The pauses around disabling the collider and raycaster let the pour finish visually
            // before input stops.
            yield return new WaitForSeconds(.5f);
            powderCollider.enabled = false;
            mainCameraController.SwitchPhysicsRaycaster(false);
            yield return new WaitForSeconds(.5f);
        }
        /// <summary>
        /// 重置props盒子的位置
        /// </summary>
        void ResetPropsBox()
        {
            // This is the same start position that the box's position tween moves from.
            PropsBox.localPosition = PropsBox.GetComponent<LDFWTweenPosition>().fromValue;
        }

    }
}
