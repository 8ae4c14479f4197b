/*
 * Runs one egg tart mold that the player taps a set number of times. `Reset` arms it with a target
 * count and the skinned mesh to deform. Each tap turns off input, adds one to the count, and
 * drives the blend shape and the shader's `_BlendLevel` from count divided by target. It then
 * starts a 0.5 s coroutine that spins the mold a matching fraction of a full turn. After the spin
 * it either sets `isEggTartFinished`, which the step controller polls, or turns input back on. The
 * finger hint hides on each tap and comes back after an idle delay.
 */
using System.Collections;
using BakingCommon;
using DG.Tweening;
using LDFW.Tweener;
using UnityEngine;
using UnityEngine.EventSystems;

namespace KitchenScene
{
    //蛋挞塔的控制脚本
    public class EggTartContainerController : MonoBehaviour
    {
        public bool isEggTartFinished; //是否达到按压进度上限
        public Animator buttonIndication;//按压动画

        private BaseInputDetector inputDetector; //输入
        private SkinnedMeshRenderer meshRenderer; //蛋挞的动态网格
        private int targetPressCount; //目标按下次数
        private int currentPressCount; //当前按下次数
        private Collider inputCollider; //碰撞
        private LDFWTweenRotation rotationTweener;

        void Awake()
        {
            inputDetector = GetComponent<BaseInputDetector>();
            inputCollider = GetComponent<Collider>();
        }

        public void Reset(int pressCount, SkinnedMeshRenderer renderer)
        {
            isEggTartFinished = false;
            transform.localEulerAngles = Vector3.zero;
            targetPressCount = pressCount;
            inputCollider.enabled = true;
            //给蛋挞架子添加缓入缓出补间
            rotationTweener = gameObject.AddComponent<LDFWTweenRotation>();
            // Only the pointer-down slot gets a handler, and the other input events are left null.
            inputDetector.InitActions(null, null, PointerDownCallBack, null, null, null);
            meshRenderer = renderer;
            meshRenderer.SetBlendShapeWeight(0, 0);
            meshRenderer.material.SetFloat("_BlendLevel", 0f);
        }

        public void PointerDownCallBack(PointerEventData eventData)
        {
            // Off until the spin ends, so taps during the 0.5 s spin are not counted.
            inputCollider.enabled = false;
            currentPressCount++;
            // Weight is the fraction of presses done times 100. With a target of 3, presses give
            // 33.3, 66.7 and 100.
            meshRenderer.SetBlendShapeWeight(0, (float)currentPressCount / targetPressCount * 100f);
            // Level maps progress into 0.5 to 1. With a target of 3 it goes 0.667, 0.833, 1.0,
            // though `Reset` starts it at 0.
            meshRenderer.material.SetFloat("_BlendLevel", ((float)currentPressCount / targetPressCount + 1f) * 0.5f);
            StartCoroutine(PointerDownCoroutine());

        }

        //点击
        IEnumerator PointerDownCoroutine()
        {
            TurnOffIndication();
            // The pending show is cancelled and scheduled again, so the hint comes back only after
            // `GlobalGameState.indicationCountDownStartValue` seconds without a tap.
            CancelInvoke("TurnOnIndication");
            Invoke("TurnOnIndication", GlobalGameState.indicationCountDownStartValue);
            // The target angle is the progress fraction of 360°, so a target of 3 turns to 120°,
            // 240° and 360°. The 0.5 s length matches the wait below, and `rotationTweener` exists
            // only once `Reset` has run.
            rotationTweener.Init(transform.localEulerAngles, new Vector3(0, (float)currentPressCount / targetPressCount * 360f, 0), 0.5f, 0, true);

            Singleton<SoundManager>.Instance.PlaySound("04007");
            yield return new WaitForSeconds(0.5f);
            // The collider stays off once the target is reached, so the mold takes no more taps.
            if (currentPressCount >= targetPressCount)
            {
                isEggTartFinished = true;
                
                // 关闭点击提示
                CancelInvoke("TurnOnIndication");
            }
            else
            {
                inputCollider.enabled = true;
            }
        }

        //按压动画
        public void TurnOnIndication()
        {
            // `buttonIndication` is assigned by the step controller after `Reset`, so it can still
            // be null when a tap happens.
            if (buttonIndication != null)
            {
                buttonIndication.gameObject.SetActive(true);
            }
        }

        public void TurnOffIndication()
        {
            if (buttonIndication != null)
            {
                buttonIndication.gameObject.SetActive(false);
            }
        }
    }
}
