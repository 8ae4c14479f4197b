/*
 * Base class for one baking step, run as a coroutine in three phases. StartStepProcedure stores
 * the start, end and completion callbacks and runs the head section. The head section makes this
 * step the static currentStep, hides the hidden objects and fires the start callback. Next, every
 * StepActionDelegate in stepActionList runs one after another. The tail section then fires the
 * completion callback before the end callback, unloads unused assets, waits one second and
 * schedules CleanUp. CleanUp hands the cached result transform to the CookingController, shows the
 * hidden objects again and destroys this step's GameObject.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BakingCommon;
using LDFW.Tweener;
using UnityEngine;

namespace KitchenScene
{
    /// <summary>
    /// 烘焙各个步骤的父类控制器
    /// </summary>
    public abstract class CookingStepController : MonoBehaviour
    {
        /// <summary>
        /// 步骤的特效
        /// </summary>
        public Transform endEffect;
        public KitchenSceneUICanvasController uiCanvasController;
        public KitchenSceneMainCameraController mainCameraController;
        public KitchenSceneUICameraController uiCameraController;

        /// <summary>
        /// 全局唯一，用于表征当前步骤
        /// </summary>
        public static CookingStepController currentStep;
        /// <summary>
        /// 当前步骤制作的蛋糕类型
        /// </summary>
        protected DessertType currentDessertType;
        /// <summary>
        /// 当前步骤需要隐藏的GameObject
        /// </summary>
        protected List<GameObject> hiddenObjects;

        /// <summary>
        /// 进入步骤时需要被移动到当前操作空间的制作成品transform
        /// </summary>
        protected Transform cachedTransform;
        /// <summary>
        ///  起始步骤发生的事件
        /// </summary>
        private Action OnStepStartAction;
        /// <summary>
        /// 终止步骤发生的事件
        /// </summary>
        private Action OnStepEndAction;
        /// <summary>
        /// 步骤完成后的事件
        /// </summary>
        private Action OnStepCompleteCallBackAction;
        /// <summary>
        /// 当前步骤所有的操作
        /// </summary>
        protected List<StepActionDelegate> stepActionList;
        /// <summary>
        /// 当前步骤中操作的索引
        /// </summary>
        protected int currentActionIndex;
        /// <summary>
        /// 当前步骤的IEnumerator
        /// </summary>
        private IEnumerator cookingStepProcedureIEnumerator;
        /// <summary>
        /// 当前操作的IEnumerator
        /// </summary>
        private IEnumerator cookingStepActionIEnumerator;

        public abstract void SwitchCamera();

        protected void Awake()
        {
            hiddenObjects = new List<GameObject>();
            uiCanvasController = BaseUICanvasController.CurrentCanvasController as KitchenSceneUICanvasController;
            mainCameraController = KitchenSceneMainCameraController.Instance;
            uiCameraController = Singleton<KitchenSceneUICameraController>.Instance;
            // The end effect is optional and starts hidden; a step without that child path leaves
            // it null.
            endEffect = transform.Find("GeneralParent/EndEffect");
            if (endEffect != null)
            {
                endEffect.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// 各个步骤开始
        /// </summary>
        /// <param name="start">步骤开始之后的事件</param>
        /// <param name="end">步骤结束之后的事件</param>
        /// <param name="callBack">步骤结束状态转变为完成状态之后的事件</param>
        /// <returns></returns>
        public virtual IEnumerator StartStepProcedure(Action start, Action end, Action callBack)
        {
            this.OnStepStartAction = start;
            this.OnStepEndAction = end;
            this.OnStepCompleteCallBackAction = callBack;
            var stepProcedureCoroutine = StartCoroutine(StepProcedureCoroutine());
            // Yielding the inner coroutine lets a caller wait until the tail section has scheduled
            // CleanUp. The step's object still exists for about half a second after that.
            yield return stepProcedureCoroutine;
        }

        /// <summary>
        /// 步骤开始时，重置的第一个方法
        /// </summary>
        protected virtual void Reset()
        {
            currentStep = this;
        }

        /// <summary>
        /// 步骤完成之后，CleanUp的第一个方法
        /// </summary>
        protected virtual void CleanUp()
        {
            if (cachedTransform != null)
            {
                // Detached first so the result object survives the Destroy of this GameObject
                // below, which would otherwise take its children with it.
                cachedTransform.SetParent(null);
                (BaseGameManager.CurrentGameManager as KitchenSceneGameManager).cookingProcessController
                    .GetComponent<CookingController>().SetStepResultTransform(cachedTransform);
            }

            gameObject.SetActive(false);
            // Shows again the objects that the head section hid.
            SwitchHiddenObjects(true);
            Destroy(this.gameObject);
        }

        private IEnumerator StepProcedureCoroutine()
        {
            //Reset
            yield return StartCoroutine(StepProcedureHeadSection());

            //Action
            currentActionIndex = 0;
            // stepActionList must be set before this point; a null list throws here. Each action
            // finishes before the next one starts, and currentActionIndex tracks which one is
            // running.
            foreach (var action in stepActionList)
            {
                yield return StartStepAction(action);
                currentActionIndex++;
            }

            //CleanUp
            yield return StartCoroutine(StepProcedureTailSection());
        }

        private IEnumerator StepProcedureHeadSection() // SectionBegin
        {
            Reset();
            SwitchHiddenObjects(false);
            if (OnStepStartAction != null)
            {
                OnStepStartAction();
            }
            // One frame passes between the start callback and the first action.
            yield return null;
        }

        public IEnumerator StepProcedureTailSection() // SectionTail
        {
            if (OnStepCompleteCallBackAction != null)
            {
                DebugLogger.Log("OnStepCompleteCallBackAction");
                OnStepCompleteCallBackAction();
            }

            if (OnStepEndAction != null)
            {
                DebugLogger.Log("OnStepEndAction");
                OnStepEndAction();
            }

            Resources.UnloadUnusedAssets();

            yield return new WaitForSeconds(1);
            // CleanUp is invoked by name, so renaming the method stops it from running without any
            // compile error. Counting the one-second wait, it runs about 1.5 seconds after the
            // tail section starts.
            this.Invoke("CleanUp", 0.5f);
            DebugLogger.Log("Ending step procedure coroutine: " + this.GetType().Name);
        }

        protected void SwitchHiddenObjects(bool state)
        {
            foreach (var obj in hiddenObjects)
            {
                // Unity reports destroyed objects as null, so entries destroyed since they were
                // hidden are skipped.
                if (obj != null)
                {
                    obj.SetActive(state);
                }
            }
        }

        /// <summary>
        /// 步骤设置的共同调用方法，大部分执行的步骤都要调用的
        /// </summary>
        /// <param name="action">操作</param>
        /// <returns></returns>
        protected Coroutine StartStepAction(StepActionDelegate action)
        {
            // Stops the previous action's coroutine first, so only one action started through this
            // method runs at a time.
            if (cookingStepActionIEnumerator != null)
            {
                StopCoroutine(cookingStepActionIEnumerator);
            }

            if (action != null)
            {
                cookingStepActionIEnumerator = action();
                return StartCoroutine(cookingStepActionIEnumerator);
            }
            // A null action makes the loop above yield null, wait one frame and move on.
            return null;
        }

        /// <summary>
        /// 烘焙步骤之间方法共同委托的函数
        /// </summary>
        /// <returns></returns>
        protected delegate IEnumerator StepActionDelegate();
    }
}
