/*
 * Drives a recipe object that floats in, drops and opens when tapped. Awake calls Reset, which
 * hides the click effect and routes its input detector's click to OnUserClick. StartFlying starts
 * the floating animation and sounds. OnRecipeDropped then shows the click effect, moves the object
 * to the Default layer and enables clicks. One open-and-close sequence runs at a time, guarded by
 * onUserClickIEnumerator.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;
using BakingCommon;

namespace KitchenScene
{
    public class FlyingRecipeController : Singleton<FlyingRecipeController>
    {
        public Animator animator;
        public ParticleSystem userClickEffect;
        public ParticleSystem recipeOpenEffect;

        public bool isRecipeDropped;
        public IndicationController indication;

        private FlyingRecipePanelController flyingRecipePanelController;
        private IEnumerator onUserClickIEnumerator;

        protected void Awake()
        {
            base.Awake();

            animator = GetComponent<Animator>();

            Reset();
        }

        protected void Start()
        {
            // The indication is attached here but stays idle until StartIndication turns its
            // countdown on.
            indication.Reset(transform);
            indication.isIndicationCountingDown = false;

            flyingRecipePanelController = (BaseUICanvasController.CurrentCanvasController as KitchenSceneUICanvasController).flyingRecipePanelController;
        }
        
        public void Reset()
        {
            gameObject.SetActive(true);

            userClickEffect.Stop();
            userClickEffect.gameObject.SetActive(false);

            // OnUserClick is the sixth detector callback, and the rest are null; clearing the
            // iterator lets a new click sequence start after a reset.
            userClickEffect.GetComponent<BaseInputDetector>().InitActions(null, null, null, null, null, OnUserClick);
            onUserClickIEnumerator = null;
        }

        public void StartFlying()
        {
            // Clicks are ignored until OnRecipeDropped sets this again.
            isRecipeDropped = false;

            KitchenSceneMainCameraController.Instance.flyingRecipe.enabled = true;
            
            Singleton<SoundManager>.Instance.PlaySound("02001", 1.5f, true, false, false);
            animator.SetTrigger("start_floating");

            Singleton<SoundManager>.Instance.PlaySound("02002", 4f, true, false, false);
        }

        public void StartIndication()
        {
            indication.isIndicationCountingDown = true;
        }

        public void OnRecipeDropped()
        {
            userClickEffect.gameObject.SetActive(true);
            userClickEffect.Play();

            SwitchToDefaultLayer();

            isRecipeDropped = true;
        }

        public void OnUserClick(PointerEventData eventData)
        {
            if (isRecipeDropped)
            {
                // A click during a running sequence is dropped, not queued.
                if (onUserClickIEnumerator != null)
                    return;

                var ienum = OnUserClickCoroutine(eventData.position);
                onUserClickIEnumerator = ienum;
                StartCoroutine(ienum);
            }
        }

        /// <summary>
        /// Opens the display panel at the click point and stops the countdown, then starts the open
        /// animation. The open effect plays at 0.5 s, the close animation and click effect at 1.2
        /// s, and the guard clears one frame later.
        /// </summary>
        private IEnumerator OnUserClickCoroutine(Vector2 clickPosition)
        {
            (BaseUICanvasController.CurrentCanvasController as KitchenSceneUICanvasController).recipeDisplayPanelController.OpenPanel(clickPosition);
            indication.isIndicationCountingDown = false;

            Singleton<SoundManager>.Instance.PlaySound("02003", 0.5f, true, false, false);
            userClickEffect.gameObject.SetActive(false);
            OpenRecipe();

            yield return new WaitForSeconds(0.5f);
            recipeOpenEffect.Play();

            yield return new WaitForSeconds(0.5f);
            Singleton<SoundManager>.Instance.PlaySound("02021", 0, true, false, false);

            yield return new WaitForSeconds(0.2f);
            animator.SetTrigger("close");
            userClickEffect.gameObject.SetActive(true);
            userClickEffect.Play();

            yield return null;
            onUserClickIEnumerator = null;
        }

        public void SwitchToDefaultLayer()
        {
            var defaultLayer = LayerMask.NameToLayer("Default");

            gameObject.layer = defaultLayer;
            // GetComponentsInChildren also returns this object's own Transform but skips inactive
            // descendants, which keep their old layer.
            foreach (var tr in gameObject.GetComponentsInChildren<Transform>())
            {
                tr.gameObject.layer = defaultLayer;
            }
        }

        public void SwitchToRecipeLayer()
        {
            var recipeLayer = LayerMask.NameToLayer("FlyingRecipe");

            gameObject.layer = recipeLayer;
            foreach (var tr in gameObject.GetComponentsInChildren<Transform>())
            {
                tr.gameObject.layer = recipeLayer;
            }
        }

        public void OpenRecipe()
        {
            animator.SetTrigger("open");
        }

        public void SwitchUserClickEffect(bool state)
        {
            userClickEffect.gameObject.SetActive(state);
        }
    }
}
