/*
 * Runs the pudding cooking step as two coroutines that the base step procedure plays in list
 * order: first toppings go onto each pudding, then batter is poured into each pudding from a
 * draggable bowl. Both stages read shared state: which puddings are children of PuddingParent
 * rather than GeneralParent, and in what sibling order. For example, the topping callback counts
 * PuddingParent's children to decide whether to reopen the panel. Reset has to run before pouring,
 * because it creates the bowl tweener that PourPuddingProcedure plays. At the end the finished
 * puddings are grouped under a new ResultParent, which is stored in cachedTransform.
 */
using System.Collections;
using System.Collections.Generic;
using BakingCommon;
using LDFW.Tweener;
using UnityEngine;
using UnityEngine.EventSystems;
using System;

namespace KitchenScene
{
    /// <summary>
    /// 布丁控制器类
    /// </summary>
    public class PuddingStepController : CookingStepController
    {
        /// <summary>
        /// Holds the bowl, the topping models and the result group; puddings are parked here while
        /// they are off PuddingParent.
        /// </summary>
        protected Transform generalParent;

        /// <summary>
        /// Rotated about Y to bring each pudding to the front; its child count and child order
        /// record which puddings are on the plate.
        /// </summary>
        protected Transform puddingParent;

        protected PudidngStepPudidngBowlController puddingBowlController;

        /// <summary>
        /// Rebuilt in every Reset; moves the bowl between the two local positions given there.
        /// </summary>
        protected LDFWTweenPosition puddingBowlTweener;

        protected void Awake()
        {
            base.Awake();
            // These lookups assume this exact child hierarchy; if a child is missing, Find returns
            // null and the next call on it throws.
            generalParent = transform.Find("GeneralParent");
            puddingParent = generalParent.Find("PuddingParent");
            puddingBowlController =
                generalParent.Find("PuddingBowlParent").GetComponent<PudidngStepPudidngBowlController>();
        }

        /// <summary>
        /// 初始化流程
        /// </summary>
        public override IEnumerator StartStepProcedure(Action start, Action end, Action callBack)
        {
            // The list order is the run order: toppings come first, and pouring relies on the
            // sibling order that the topping stage leaves.
            stepActionList = new List<StepActionDelegate>()
                {ExtraIngredientProcedure, PourPuddingProcedure};
            yield return StartCoroutine(base.StartStepProcedure(start, end, callBack));
        }

        /// <summary>
        /// 切换镜头方法
        /// </summary>
        public override void SwitchCamera()
        {
            mainCameraController.MoveToPastryMoldGunOperationEggTartCamera();
        }

        /// <summary>
        /// 每局重置
        /// </summary>
        protected override void Reset()
        {
            base.Reset();
            // A new tween is added each round with fixed start and end points, and the bowl is
            // snapped to the start so that Play later slides it in from there.
            puddingBowlTweener = puddingBowlController.gameObject.AddComponent<LDFWTweenPosition>()
                .Init(new Vector3(-0.841f, 0.540f, 0.385f), new Vector3(-0.373f, 0.572f, 0.465f), 0.5f, 0f, false) as
                LDFWTweenPosition;
            puddingBowlController.transform.localPosition = puddingBowlTweener.fromValue;
        }

        /// <summary>
        /// 添加配料流程
        /// </summary>
        private IEnumerator ExtraIngredientProcedure()
        {
            ExtraIngredientPanelController extraIngredientPanelController =
                (KitchenSceneUICanvasController.CurrentCanvasController as KitchenSceneUICanvasController)
                .extraIngredientPanelController;
            // Seven topping prefabs, loaded from the prefix with 0 through 6 appended.
            int extraIngredientNumber = 7;
            string ingredientPrefixPath = "KitchenScene/ExtraIngredientStep/GuoJiang/GuoJiang";
            string[] ingredientLoadPathList = new string[extraIngredientNumber];
            for (int i = 0; i < ingredientLoadPathList.Length; i++)
            {
                ingredientLoadPathList[i] = ingredientPrefixPath + i;
            }

            // The collider and controller arrays share indices, so the colliderIndex handed to the
            // callback selects the matching pudding.
            int puddingNumber = puddingParent.childCount;
            Collider[] colliderList = new Collider[puddingNumber];
            PuddingContainerController[] puddingControllerList = new PuddingContainerController[puddingNumber];
            for (int i = 0; i < puddingNumber; i++)
            {
                colliderList[i] = puddingParent.GetChild(i).GetComponent<Collider>();
                puddingControllerList[i] = colliderList[i].GetComponent<PuddingContainerController>();
            }

            // Moving every pudding out of PuddingParent leaves it empty; it refills one pudding at
            // a time as each flies to the plate, and the callback's child-count check depends on
            // that.
            for (int i = 0; i < puddingControllerList.Length; i++)
            {
                puddingControllerList[i].transform.SetParent(generalParent);
                puddingControllerList[i].HiddenInLeftSide();
            }

            // Called when a topping is dropped on a pudding's collider: it disables that collider
            // so the pudding receives no further drops, places the topping model above the pudding
            // and schedules its pour animation as timed events.
            extraIngredientPanelController.LoadIngredients(ingredientLoadPathList, extraIngredientNumber, colliderList,
                false, null,
                (ingredientTransform, colliderIndex, ingredientIndex, effectJoint) =>
                {
                    //关掉可放置的碰撞体
                    colliderList[colliderIndex].enabled = false;
                    //光圈特效变换父物体
                    Transform effectTransform = puddingControllerList[colliderIndex].extraIngredientTransform;
                    //碰撞体变换
                    Transform leanTransform = colliderList[colliderIndex].transform;
                    ExtraIngredientModelTransformController modelTransformController =
                        ingredientTransform.GetComponent<ExtraIngredientModelTransformController>();
                    ingredientTransform.SetParent(generalParent);
                    ingredientTransform.localPosition = new Vector3(-0.229f, 0.600f, 0.543f);
                    ingredientTransform.localScale = Vector3.one * 0.4f;
                    ingredientTransform.localEulerAngles = new Vector3(0, 13, 0);
                    Animator animator = ingredientTransform.GetChild(0).GetComponent<Animator>();
                    animator.SetTrigger("pour");
                    AudioSource temp = null;
                    // The events fire in order of their time values within the 3-second tween:
                    // close the panel, apply the topping and effect, play a sound, put the jar
                    // back, lift the jar away, then maybe reopen the panel.
                    LDFWTweenEmpty ldfwTweenOperator = ingredientTransform.gameObject.AddComponent<LDFWTweenEmpty>()
                        .Init(3, 0,
                            new LDFWTweenEmptyEvent(0.1f, () => { extraIngredientPanelController.ClosePanel(0.2f); }),
                            new LDFWTweenEmptyEvent(0.2f, () =>
                            {
                                modelTransformController.PlayEffect(0);
                                puddingControllerList[colliderIndex].LoadExtraIngredient(1.3f, 0.8f, ingredientIndex);
                            }),
                            new LDFWTweenEmptyEvent(0.3f,
                                () => { temp = SoundManager.Instance.PlaySoundSource("03014"); }
                            ),
                            new LDFWTweenEmptyEvent(0.7f, () =>
                            {
                                modelTransformController.StopEffect();
                                modelTransformController.DetachEffect();
                                animator.SetTrigger("putback");
                            }),
                            new LDFWTweenEmptyEvent(0.95f, () =>
                            {
                                SoundManager.Instance.PlaySound("03006");
                                ingredientTransform.gameObject.AddComponent<LDFWTweenPosition>()
                                    .InitAutoDestroyGO(ingredientTransform.localPosition,
                                        ingredientTransform.localPosition + new Vector3(0, 0.9f, 0));
                            }),
                            new LDFWTweenEmptyEvent(0.96f, () =>
                            {
                                // The panel reopens only while some pudding is still off the
                                // plate; once all are back under PuddingParent the count equals
                                // the array length and the panel stays closed.
                                if (puddingParent.childCount < puddingControllerList.Length)
                                {
                                    extraIngredientPanelController.OpenPanel(0.2f);
                                    extraIngredientPanelController.SwitchUserOperationFlagExcept(-1, true);
                                }
                            }))
                        as LDFWTweenEmpty
                        ;
                }, null);
            yield return new WaitForSeconds(0.5f);
            yield return new WaitForSeconds(1f);
            mainCameraController.MoveToPuddingExtraIngredientCamera();
            extraIngredientPanelController.OpenPanel(0.2f);

            // The angle is 60 degrees per index, so 300 faces index 5, which is the last one when
            // there are six puddings; the last pudding is brought in first.
            puddingParent.transform.localEulerAngles = new Vector3(0, 300, 0);
            puddingControllerList[puddingControllerList.Length - 1].FlyToPlate();
            yield return new WaitForSeconds(1);
            puddingControllerList[puddingControllerList.Length - 1].transform.SetParent(puddingParent);
            yield return new WaitForSeconds(0.5f);
            // Polls every 0.5 s, scanning from the last pudding down. A full pudding whose lower
            // neighbour is still off the plate rotates the parent to 60*(i-1) and flies that
            // neighbour in, and the first pudding that is not full ends the scan. For example,
            // with index 5 full, index 4 is flown in, found not full, and the loop waits. The loop
            // exits only when every pudding reports full.
            while (true)
            {
                bool flag = false;
                for (int i = puddingControllerList.Length - 1; i >= 0; i--)
                {
                    if (puddingControllerList[i].IsExtraIngredientFull())
                    {
                        if (i - 1 >= 0 && puddingControllerList[i - 1].isInPlate == false)
                        {
                            puddingParent.gameObject.AddComponent<LDFWTweenRotation>().InitAutoDestroyComponent(
                                puddingParent.transform.localEulerAngles,
                                new Vector3(0, 60 * (i - 1)), 0.5f);
                            SoundManager.Instance.PlaySound("03017");
                            yield return new WaitForSeconds(0.5f);
                            puddingControllerList[i - 1].FlyToPlate();
                            yield return new WaitForSeconds(1);
                            // Parenting it back under the rotating parent after the flight means
                            // later rotations carry it along.
                            puddingControllerList[i - 1].transform.SetParent(puddingParent);
                        }
                    }
                    else
                    {
                        flag = true;
                        break;
                    }
                }

                if (flag)
                {
                    yield return new WaitForSeconds(0.5f);
                }
                else
                {
                    break;
                }
            }

            // The puddings were attached last to first, so detaching them and reattaching them in
            // list order resets sibling order to index order; PourPuddingProcedure visits children
            // by sibling index.
            for (int i = 0; i < puddingControllerList.Length; i++)
            {
                puddingControllerList[i].transform.SetParent(generalParent);
            }

            for (int i = 0; i < puddingControllerList.Length; i++)
            {
                puddingControllerList[i].transform.SetParent(puddingParent);
                // The collider size is reset for the pouring stage, where these colliders become
                // the bowl's targets.
                puddingControllerList[i].transform.GetComponent<BoxCollider>().size = new Vector3(0.15f, 0.2f, 0.15f);
            }

            yield return new WaitForSeconds(mainCameraController.MoveToPuddingExtraIngredientCamera());
        }

        /// <summary>
        /// 倒布丁流程
        /// </summary>
        private IEnumerator PourPuddingProcedure()
        {
            // A single rotation tweener is reused: first it turns the parent to -20 degrees, then
            // each pudding's pass calls Init again to turn it one step further.
            LDFWTweenRotation ldfwTweenOperator = puddingParent.gameObject.AddComponent<LDFWTweenRotation>()
                .Init(puddingParent.localEulerAngles, new Vector3(0, -20, 0), 0.5f, 0f, true)
                as LDFWTweenRotation;
            yield return new WaitForSeconds(mainCameraController.MoveToPuddingExtraIngredientCamera());
            List<Collider> colliderList = new List<Collider>();
            for (int i = 0; i < puddingParent.childCount; i++)
            {
                colliderList.Add(puddingParent.GetChild(i).GetComponent<Collider>());
            }

            // These colliders were disabled as toppings landed, and they must be enabled before
            // the bowl can target them.
            foreach (Collider i in colliderList)
            {
                i.enabled = true;
            }

            puddingBowlController.transform.localScale = Vector3.one * 0.6f;
            // Plays the tweener built in Reset, sliding the bowl from its start position to its
            // pouring position.
            puddingBowlTweener.Play();
            SoundManager.Instance.PlaySound("03006");
            yield return new WaitForSeconds(0.5f);
            int puddingNumber = puddingParent.childCount;
            Vector3 initialPuddingBowlPosition = puddingBowlController.transform.position;
            // Each pass targets only the current pudding's collider and resets the pour timer, so
            // progress starts from zero for each pudding.
            for (int i = 0; i < puddingNumber; i++)
            {
                float currentProgress = 0;
                PuddingContainerController puddingContainerController =
                    puddingParent.GetChild(i).GetComponent<PuddingContainerController>();
                puddingContainerController.InitPuddingTweeners();
                puddingBowlController.targetColliderList = new[] {puddingContainerController.selfCollider};
                puddingBowlController.currentPouringTime = 0;
                puddingBowlController.canDrag = true;
                mainCameraController.SwitchPhysicsRaycaster(true);
                // Below 0.1 the batter stays hidden; TurnOnPuddingTransform shows it once pouring
                // has clearly begun.
                while (currentProgress < 0.1f)
                {
                    yield return null;
                    currentProgress = puddingBowlController.GetCurrentProgress();
                }

                puddingContainerController.TurnOnPuddingTransform();
                while (currentProgress < 1f)
                {
                    puddingContainerController.SetPuddingLevel(currentProgress);
                    yield return null;
                    currentProgress = puddingBowlController.GetCurrentProgress();
                }

                // Waiting for the release keeps the raycaster on until the bowl has been put down.
                while (puddingBowlController.isDragging)
                {
                    yield return null;
                }

                mainCameraController.SwitchPhysicsRaycaster(false);
                yield return new WaitForSeconds(0.5f);
                // Turns by 360 divided by the count, e.g. 60 degrees with six puddings, so the
                // parent advances one slot per pudding.
                ldfwTweenOperator.Init(puddingParent.localEulerAngles,
                    puddingParent.localEulerAngles + new Vector3(0, 360f / puddingNumber, 0), 0.2f, 0f, true);
                SoundManager.Instance.PlaySound("03017");
                yield return new WaitForSeconds(0.3f);
            }

            mainCameraController.SwitchPhysicsRaycaster(false);
            // Slides the bowl off to x = -1 once every pudding has been filled.
            puddingBowlController.gameObject.AddComponent<LDFWTweenPosition>()
                .InitAutoDestroyComponent(puddingBowlController.transform.localPosition,
                    new Vector3(-1, 0.540f, 0.385f), 0.5f);
            SoundManager.Instance.PlaySound("03006");
            yield return new WaitForSeconds(0.5f);
            yield return new WaitForSeconds(mainCameraController.MoveToPuddingAddExtraIngredientDisplayCamera());
            GameObject result = new GameObject("ResultParent");
            result.transform.SetParent(generalParent);
            result.transform.position = puddingParent.position;
            result.transform.localScale = Vector3.one;
            result.transform.localEulerAngles = Vector3.zero;

            // Always takes child 0, because each SetParent removes that child from PuddingParent;
            // the loop ends when PuddingParent is empty.
            while (puddingParent.childCount > 0)
            {
                puddingParent.GetChild(0).SetParent(result.transform);
            }

            // cachedTransform now refers to the finished puddings grouped under ResultParent.
            cachedTransform = result.transform;
        }
    }
}
