/*
 * Runs the flying-recipe sequence on the FlyingRecipeController singleton as one restartable
 * coroutine. The sequence switches to the recipe layer, shows the background tween when
 * lockedDessertCount is positive, starts flying, and after 5.5 s starts indication. It then waits
 * frame by frame for isRecipeDropped. After the drop it plays a voice, reverses and hides the
 * background over 0.5 s, and returns to the default layer. StopPushingFlyingRecipe cancels the
 * sequence, deactivates the controller object and hides the background.
 */
using System.Collections;
using BakingCommon;
using KitchenScene;
using LDFW.Tweener;
using UnityEngine;
using UnityEngine.UI;

namespace KitchenScene
{
    public class FlyingRecipePanelController : BasePanelController
    {
        public LDFWTweenColor backgroundTweener;

        /// <summary>
        /// Holds the running sequence so a restart or a stop can cancel it; it is not cleared when
        /// the sequence finishes.
        /// </summary>
        private IEnumerator pushRecipeIEnumerator;

        private void Awake()
        {
            // The background is hidden by zero scale rather than by deactivation, here and in
            // every other method.
            backgroundTweener.transform.localScale = Vector3.zero;
        }


        public void StartPushingFlyingRecipe(int lockedDessertCount)
        {
            if (pushRecipeIEnumerator != null)
            {
                StopCoroutine(pushRecipeIEnumerator);
            }
            pushRecipeIEnumerator = StartPushingFlyingRecipeCoroutine(lockedDessertCount);
            StartCoroutine(pushRecipeIEnumerator);
        }

        private IEnumerator StartPushingFlyingRecipeCoroutine(int lockedDessertCount)
        {
            FlyingRecipeController flyingRecipeController = Singleton<FlyingRecipeController>.Instance;
            flyingRecipeController.SwitchToRecipeLayer();
            if (lockedDessertCount > 0)
            {
                backgroundTweener.transform.localScale = Vector3.one;
                backgroundTweener.Play();
            }
            flyingRecipeController.StartFlying();
            yield return new WaitForSeconds(5.5f);
            flyingRecipeController.StartIndication();

            // Polled once per frame with no timeout; the sequence only ends after a drop or a
            // stop.
            while (!flyingRecipeController.isRecipeDropped)
            {
                yield return null;
            }

            Singleton<SoundManager>.Instance.PlayVoice("v02003", 0f, false, false);

            if (lockedDessertCount > 0)
            {
                backgroundTweener.PlayReverse();
                yield return new WaitForSeconds(0.5f);
                backgroundTweener.transform.localScale = Vector3.zero;
            }
            flyingRecipeController.SwitchToDefaultLayer();
        }

        public void StopPushingFlyingRecipe()
        {
            if (pushRecipeIEnumerator != null)
            {
                StopCoroutine(pushRecipeIEnumerator);
            }

            Singleton<FlyingRecipeController>.Instance.gameObject.SetActive(false);

            backgroundTweener.transform.localScale = Vector3.zero;
        }

        public void HideBackground()
        {
            backgroundTweener.transform.localScale = Vector3.zero;
            Singleton<FlyingRecipeController>.Instance.SwitchToDefaultLayer();
        }
    }
}
