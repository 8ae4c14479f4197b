/*
 * Shows a scrolling panel of extra-ingredient elements for the current dessert, and plays an
 * unlock animation for ingredients unlocked since the last visit. LoadIngredients stores the drop
 * colliders and callbacks, then starts a coroutine that builds one element per resource path (one
 * per frame) and hands each element those stored values. The coroutine also reads the saved unlock
 * status, flies a copy of each newly unlocked model onto its slot, and then clears the saved
 * status. Elements and scrolling stay disabled until that coroutine finishes. OpenPanel,
 * ClosePanel and SetPanelOpenPercentage2 slide the background through a tweener that Awake adds.
 */
using BakingCommon;
using LDFW.Tweener;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace KitchenScene
{
    /// <summary>
    /// Panel controller; the public fields are found or replaced at runtime in Awake and
    /// LoadIngredientsCoroutine rather than relying only on Inspector values.
    /// </summary>
    public class ExtraIngredientPanelController : BasePanelController
    {
        public RectTransform blackmask;
        public RectTransform scrollRectBackground;
        public ScrollRect scrollRect;
        public Transform[] stencilMaskList;
        public ExtraIngredientUIElementController[] extraIngredientUIElementControllerList;

        // 标识是否正在播放解锁动画
        public bool isPlayingUnlockAnimation;

        /// <summary>
        /// Added in Awake onto scrollRectBackground, so it tweens that rect's anchored position
        /// between the open and closed positions below.
        /// </summary>
        private LDFWTweenUIAnchoredPosition backgroundTweener;
        /// <summary>
        /// The three callbacks are only read when an element is created in LoadSingleIngredient, so
        /// they must be stored before the load coroutine starts.
        /// </summary>
        private Action<Transform, int, int, Transform> ingredientDropCallBack;
        private Action<ExtraIngredientUIElementController, int, int> ingredientDragCallBack;
        private Action<ExtraIngredientUIElementController> ingredientInstantiateCallBack;
        /// <summary>
        /// Drop targets handed unchanged to every element's Init.
        /// </summary>
        private Collider[] targetColliderList;
        // 保存活动协程
        private IEnumerator loadIngredientsCoroutine;
        // 解锁动画中的模型副本
        private Transform unlockModel;

        /// <summary>
        /// Open and closed positions differ only in x, so opening and closing is a horizontal slide
        /// of 200 units.
        /// </summary>
        Vector3 backgroundTweenerOpenPosition = new Vector3(0, -50f, 0);
        Vector3 backgroundTweenerClosedPosition = new Vector3(200, -50f, 0);

        // Use this for initialization
        void Awake()
        {
            // Transform.Find only searches direct children, so both objects must sit right under
            // this panel.
            blackmask = transform.Find("BlackMask") as RectTransform;
            scrollRectBackground = transform.Find("ScrollRectBackground") as RectTransform;

            // Unity 的机制，就算在Editor里面scrollRectBackground下面的Scrollview改名称也会生效，所以还留着，但不再强制需要这个名字
            scrollRect = scrollRectBackground.Find("Scrollview").GetComponent<ScrollRect>();

            // The tweener is created here at runtime, so Open/Close/SetPanelOpenPercentage2 must
            // not run before Awake.
            backgroundTweener = scrollRectBackground.gameObject.AddComponent<LDFWTweenUIAnchoredPosition>();

            // A zero scale hides the mask without deactivating it; the coroutine toggles it
            // between zero and one.
            blackmask.localScale = Vector3.zero;
            isPlayingUnlockAnimation = false;
        }

        // Use this for initialization
        void Start()
        {
            // Starts the slide to the closed position; the tween still takes 0.5 seconds, because
            // the duration argument only sets the return value.
            ClosePanel(0);
        }

        /// <summary>
        ///     加载ingredients
        /// </summary>
        /// <param name="resourceLocation"></param>
        /// <param name="ingredientCount"></param>
        /// <param name="droppingColliderList"></param>
        /// <param name="ingredientDropCallBack"></param>
        /// <param name="ingredientDragCallBack"></param>
        /// <param name="dragUI"></param>
        public void LoadIngredients(string[] resourceLocation, int ingredientCount, Collider[] droppingColliderList,
            bool isDragUI, Action<ExtraIngredientUIElementController> ingredientInstantiateCallBack,
            Action<Transform, int, int, Transform> ingredientDropCallBack,
            Action<ExtraIngredientUIElementController, int, int> ingredientDragCallBack,
            bool isExtraIngredient = true)
        {
            // The field is never set back to null, so after the first load every later call goes
            // through this branch.
            if (loadIngredientsCoroutine != null)
            {
                // 执行时以最后一次调用为准，终止还在运行的协程; its unlock animation and scroll
                // stop with it, and what the animation left up is cleared.
                StopAllCoroutines();
                isPlayingUnlockAnimation = false;
                // Destroyed Unity objects compare equal to null, so a copy that
                // PlayUnlockAnimation already destroyed is skipped here.
                if (unlockModel != null) Destroy(unlockModel.gameObject);
            }

            // Assigned before the coroutine starts because LoadSingleIngredient reads these fields
            // for each element it creates.
            targetColliderList = droppingColliderList;
            this.ingredientInstantiateCallBack = ingredientInstantiateCallBack;
            this.ingredientDropCallBack = ingredientDropCallBack;
            this.ingredientDragCallBack = ingredientDragCallBack;

            loadIngredientsCoroutine = LoadIngredientsCoroutine(resourceLocation, ingredientCount, isDragUI,
                isExtraIngredient);
            StartCoroutine(loadIngredientsCoroutine);
        }

        /// <summary>
        ///     加载ingredients的协程
        /// </summary>
        /// <param name="resourceLocation"></param>
        /// <param name="ingredientCount"></param>
        /// <param name="dragUI"></param>
        /// <returns></returns>
        private IEnumerator LoadIngredientsCoroutine(string[] resourceLocation, int ingredientCount, bool dragUI,
            bool isExtraIngredient)
        {
            // Scrolling stays off until the end of the coroutine, so the user cannot move the list
            // while elements load or unlock.
            SwitchScrollViewComponent(false);
            var content = scrollRect.content;
            // UnlockIngredient later finds elements by child position under this content, so
            // children are expected in load order.
            content.DestroyAllChildren();

            // When isExtraIngredient is false this default stays, so every element with an index
            // below 100 loads unlocked and incrementCount stays 0, meaning no animation plays.
            int unlockLevel = 100;
            var incrementCount = 0;

            if (isExtraIngredient)
            {
                GetUnlockStatus(out unlockLevel, out incrementCount);
            }

            // The mask covers the list as soon as an unlock is pending, before the animation
            // starts.
            if (incrementCount >= 1)
            {
                blackmask.localScale = Vector3.one;
            }
            else
            {
                blackmask.localScale = Vector3.zero;
            }

            extraIngredientUIElementControllerList = new ExtraIngredientUIElementController[ingredientCount];
            for (var i = 0; i < ingredientCount; i++)
            {
                ExtraIngredientUIElementController uiElementController = null;
                // The listed dessert types create elements that drop on pointer up; any other type
                // passes false instead.
                switch (GlobalGameState.currentDessertType)
                {
                    case DessertType.Pudding:
                    case DessertType.EggTart:
                    case DessertType.Donut:
                    case DessertType.Cookie:
                    case DessertType.Bread:
                    case DessertType.Pizza:
                    case DessertType.Cake:
                        // Index below unlockLevel means unlocked. For a status of "3|2", indices 0
                        // to 2 load unlocked and 3 onward load locked, and indices 3 and 4 then
                        // get the animation.
                        uiElementController = LoadSingleIngredient(resourceLocation[i], i,
                            content, i < unlockLevel ? false : true, dragUI, usePointerUpToDrop: true);
                        break;

                    default:
                        uiElementController = LoadSingleIngredient(resourceLocation[i], i,
                            content, i < unlockLevel ? false : true, dragUI, usePointerUpToDrop: false);
                        break;
                }

                // Input stays off for every element until all unlock animations are done, and is
                // turned back on after the loop further down.
                uiElementController.SetCanUserOperate(false);
                extraIngredientUIElementControllerList[i] = uiElementController;
                // Yielding here creates one element per frame instead of all elements in a single
                // frame.
                yield return null;
            }

            yield return new WaitForSeconds(0.5f);
            // The Vector3 converts to a Vector2 of (1,1), which puts the vertical scroll at the
            // top of the list.
            scrollRect.normalizedPosition = Vector3.one;

            yield return new WaitForSeconds(0.5f);

            if (incrementCount > 0)
            {
                isPlayingUnlockAnimation = true;
                CommonFunctions.PlayExtraIngredientUnlockSound();
                blackmask.localScale = Vector3.one;
                for (var i = 0; i < incrementCount; i++)
                {
                    // Waiting on the nested coroutine makes each unlock finish its fly-in before
                    // that element switches to unlocked and the next animation begins.
                    yield return StartCoroutine(PlayUnlockAnimation(unlockLevel + i,
                        extraIngredientUIElementControllerList[unlockLevel + i]));
                    UnlockIngredient(unlockLevel + i);
                    yield return new WaitForSeconds(0.1f);
                }

                blackmask.localScale = Vector3.zero;
                isPlayingUnlockAnimation = false;
            }

            yield return new WaitForSeconds(1f);
            SwitchScrollViewComponent(true);

            foreach (var c in extraIngredientUIElementControllerList)
            {
                c.SetCanUserOperate(true);
            }

            // Clearing the saved status stops the same unlock from replaying. If LoadIngredients
            // restarts the load before this point, the status is left as it was and the animation
            // plays again on the next load.
            if (isExtraIngredient)
            {
                switch (GlobalGameState.currentDessertType)
                {
                    case DessertType.Bread:
                        PlayerPrefsManager.ClearBreadUnlockStatus();
                        break;

                    case DessertType.Cake:
                        PlayerPrefsManager.ClearCakeUnlockStatus();
                        break;

                    case DessertType.Cookie:
                        PlayerPrefsManager.ClearCookieUnlockStatus();
                        break;

                    case DessertType.Donut:
                        PlayerPrefsManager.ClearDonutUnlockStatus();
                        break;

                    case DessertType.EggTart:
                        // Egg tart and pudding share one saved status, so loading either one
                        // clears it for both.
                        PlayerPrefsManager.ClearEggTartAndPuddingUnlockStatus();
                        break;

                    case DessertType.Pizza:
                        PlayerPrefsManager.ClearPizzaUnlockStatus();
                        break;

                    case DessertType.Pudding:
                        PlayerPrefsManager.ClearEggTartAndPuddingUnlockStatus();
                        break;
                }
            }
        }

        /// <summary>
        ///     播放解锁动画
        /// </summary>
        /// <param name="index"></param>
        /// <param name="uiElementController"></param>
        /// <returns></returns>
        private IEnumerator PlayUnlockAnimation(int index, ExtraIngredientUIElementController uiElementController)
        {
            // The copy is kept in unlockModel so an interrupting LoadIngredients call can destroy
            // it.
            var model = unlockModel = Instantiate(uiElementController.modelTransform.gameObject).transform;
            // The copy loses this controller so it behaves only as a visual, separate from the
            // element's own model.
            Destroy(model.GetComponent<ExtraIngredientModelTransformController>());
            model.SetParent(transform);

            model.SetAsLastSibling();
            // Centred on the panel; the negative z places the copy in front of the list.
            model.localPosition = new Vector3(0, 0, -200);
            model.localScale = uiElementController.modelTransformInitialScale * 3f;
            var dessertType = GlobalGameState.currentDessertType;
            if (dessertType == DessertType.Cake || dessertType == DessertType.Pizza)
            {
                // For cake and pizza this fixed scale replaces the tripled initial scale.
                model.localScale = Vector3.one * 1300f;
            }

            // The scroll runs alongside this animation rather than being awaited, so the target
            // slot comes into view while the effect plays.
            StartCoroutine(RollToElementIndex(index));
            var unlockEffect = CommonFunctions.InstantiateResourceAtDefaultPosition(
                "KitchenScene/ExtraIngredientStep/UnlockShow");
            unlockEffect.SetParent(model);
            unlockEffect.localPosition = new Vector3(0, 0, 0.04f);
            yield return new WaitForSeconds(1f);
            Destroy(unlockEffect.gameObject);
            var unlockRoad = CommonFunctions.InstantiateResourceAtDefaultPosition(
                "KitchenScene/ExtraIngredientStep/UnlockRoad");
            Debug.Log("unlockroad has been created");
            unlockRoad.SetParent(model);
            unlockRoad.localPosition = Vector3.zero;

            var tweenDuration = 0.5f;
            // Over 0.5 seconds the copy moves from the centre to the slot model's world position
            // and shrinks to its scale. It is then zeroed and destroyed, leaving the real element
            // in place.
            model.gameObject.AddComponent<LDFWTweenWorldPosition>().Init(model.position,
                uiElementController.modelTransform.position, tweenDuration, 0);
            model.gameObject.AddComponent<LDFWTweenScale>().Init(model.localScale,
                uiElementController.modelTransform.localScale,
                tweenDuration, 0);
            yield return new WaitForSeconds(tweenDuration);
            model.localScale = Vector3.zero;
            Destroy(model.gameObject);
            yield return null;
        }

        /// <summary>
        ///     滚动到某index位置
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        private IEnumerator RollToElementIndex(int index)
        {
            var timeBetween = 0.5f;
            var initialRollPosValue = scrollRect.verticalNormalizedPosition;
            // Index 0 maps to the top (1), and the last child maps to the bottom (0). For example,
            // with 5 children and index 2 the result is 1 - 2/4 = 0.5.
            var finalRollPosValue = 1f - index / ((float)scrollRect.content.childCount - 1);
            var currentTimer = 0f;
            // The loop lerps over 0.5 seconds of frame time; the final assignment snaps to the
            // exact target, because the last lerp step stops short of t = 1.
            while (currentTimer < timeBetween)
            {
                scrollRect.verticalNormalizedPosition =
                    Mathf.Lerp(initialRollPosValue, finalRollPosValue, currentTimer / timeBetween);
                currentTimer += Time.deltaTime;
                yield return null;
            }

            yield return null;
            scrollRect.verticalNormalizedPosition = finalRollPosValue;
        }

        /// <summary>
        ///     加载单个食材
        /// </summary>
        /// <param name="resourceLocation"></param>
        /// <param name="index"></param>
        /// <param name="scrollRectContent"></param>
        /// <param name="isLocked"></param>
        /// <param name="dragUI"></param>
        /// <returns></returns>
        private ExtraIngredientUIElementController LoadSingleIngredient(string resourceLocation, int index,
            RectTransform scrollRectContent, bool isLocked, bool dragUI, bool usePointerUpToDrop)
        {
            var ingredient = CommonFunctions.InstantiateResourceAtDefaultPosition(resourceLocation);
            // Setting Transform.parent keeps world scale, so the next line resets the local scale
            // to one under the content.
            ingredient.parent = scrollRectContent;
            ingredient.localScale = Vector3.one;
            // Every element shares the panel's scroll rect, colliders and callbacks, and gets this
            // panel as a back reference.
            var uiElementController = ingredient.GetComponent<ExtraIngredientUIElementController>().Init(isLocked,
                scrollRect, index, targetColliderList, ingredientDropCallBack, ingredientDragCallBack, dragUI,
                usePointerUpToDrop, this);
            // The instantiate callback is optional and runs after Init, so it sees an element that
            // is already set up.
            if (ingredientInstantiateCallBack != null) ingredientInstantiateCallBack(uiElementController);
            return uiElementController;
        }

        private void UnlockIngredient(int index)
        {
            // Looked up by child position under the content rather than through
            // extraIngredientUIElementControllerList.
            var uiElementController = scrollRect.content.GetChild(index).GetComponent<ExtraIngredientUIElementController>();
            uiElementController.UnlockElement();
            Singleton<SoundManager>.Instance.PlaySound("06001", 0f, true, false, false);
        }

        public override float OpenPanel(float duration = 0.2f)
        {
            // The slide always starts from the current anchored position and lasts 0.5 seconds,
            // whatever duration is passed; the caller only gets that duration back.
            backgroundTweener.Init(((RectTransform)backgroundTweener.transform).anchoredPosition,
                backgroundTweenerOpenPosition, 0.5f);
            Singleton<SoundManager>.Instance.PlaySound("03011", 0f, true, false, false);
            return duration;
        }

        public override float ClosePanel(float duration = 0.2f)
        {
            // Same as OpenPanel, but the slide targets the closed position.
            backgroundTweener.Init(((RectTransform)backgroundTweener.transform).anchoredPosition,
                backgroundTweenerClosedPosition, 0.5f);
            Singleton<SoundManager>.Instance.PlaySound("03011", 0f, true, false, false);
            return duration;
        }

        public void DisableAllExtraIngreidnentElements()
        {
            // Only the component is disabled, not its GameObject, so the elements stay visible.
            var uiElements = scrollRect.content.GetComponentsInChildren<ExtraIngredientUIElementController>();
            foreach (var element in uiElements)
                element.enabled = false;
        }

        public void SetPanelOpenPercentage2(float percentage)
        {
            // The tweener is reset first, then placed at a fixed point of its range; for example,
            // a percentage of 1.2 becomes 0.999.
            backgroundTweener.ResetTweener();
            // 加小数的限定，不然会出现严重抖动
            backgroundTweener.SetToPercentagePoint(Mathf.Clamp(percentage, 0.001f, 0.999f));
        }

        /// <summary>
        ///     获得当前甜品的解锁状态
        /// </summary>
        /// <param name="unlockLevel"></param>
        /// <param name="incrementCount"></param>
        private void GetUnlockStatus(out int unlockLevel, out int incrementCount)
        {
            // Dessert types not in the switch leave this empty. Split then yields one empty value,
            // int.Parse throws, and the catch below supplies the fallback.
            var ingredientUnlockLevelStatus = string.Empty;
            switch (GlobalGameState.currentDessertType)
            {
                case DessertType.EggTart:
                    ingredientUnlockLevelStatus = PlayerPrefsManager.GetEggTartAndPuddingUnlockStatus();
                    break;

                case DessertType.Donut:
                    ingredientUnlockLevelStatus = PlayerPrefsManager.GetDonutUnlockStatus();
                    break;

                case DessertType.Cake:
                    ingredientUnlockLevelStatus = PlayerPrefsManager.GetCakeUnlockStatus();
                    break;

                case DessertType.Pizza:
                    ingredientUnlockLevelStatus = PlayerPrefsManager.GetPizzaUnlockStatus();
                    break;

                case DessertType.Cookie:
                    ingredientUnlockLevelStatus = PlayerPrefsManager.GetCookieUnlockStatus();
                    break;

                case DessertType.Pudding:
                    ingredientUnlockLevelStatus = PlayerPrefsManager.GetEggTartAndPuddingUnlockStatus();
                    break;
                case DessertType.Bread:
                    ingredientUnlockLevelStatus = PlayerPrefsManager.GetBreadUnlockStatus();
                    break;
            }

            DebugLogger.Log("Unlock status value = " + ingredientUnlockLevelStatus);
            try
            {
                // The expected format is unlock level, a bar, then the number of newly unlocked
                // items; for example "3|2" gives unlockLevel 3 and incrementCount 2.
                var values = ingredientUnlockLevelStatus.Split('|');
                unlockLevel = int.Parse(values[0]);
                incrementCount = int.Parse(values[1]);
            }
            catch (Exception ex)
            {
                DebugLogger.LogError("Exception: " + ex.Message + "\n" + ex.StackTrace);
                // On a missing or malformed status only the first ingredient loads unlocked, and
                // no unlock animation plays.
                unlockLevel = 1;
                incrementCount = 0;
            }
        }

        /// <summary>
        ///     获得UI上某位置的食材Controller
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public ExtraIngredientUIElementController GetIngredientUIElement(int index)
        {
            // Out-of-range indices return null instead of throwing.
            if (index < 0 || index >= extraIngredientUIElementControllerList.Length) return null;
            return extraIngredientUIElementControllerList[index];
        }

        private void SwitchScrollViewComponent(bool state)
        {
            scrollRect.enabled = state;
        }

        public void SwitchUserOperationFlagExcept(int exceptIndex, bool state)
        {
            // Every element except exceptIndex gets the flag; an index outside the list, such as
            // -1, applies it to all elements.
            for (var i = 0; i < extraIngredientUIElementControllerList.Length; i++)
                if (i != exceptIndex)
                    extraIngredientUIElementControllerList[i].SetCanUserOperate(state);
        }
    }
}
