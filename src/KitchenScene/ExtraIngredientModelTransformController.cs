/*
 * Manages the particle effects on an ingredient model. Awake stops them. PlayEffect starts them
 * after a delay. DetachEffect moves them under the current cooking step controller's transform.
 * Each loop skips silently when the effect list is null.
 */
using UnityEngine;

namespace KitchenScene
{
    public class ExtraIngredientModelTransformController : MonoBehaviour
    {
        public ParticleSystem[] effectList;

        void Awake() {
            this.StopEffect();
        }

        public void PlayEffect(float delay = 0)
        {
            this.Invoke("PlayEffect", delay);
        }

        public void StopEffect()
        {
            if (this.effectList != null)
            {
                foreach (var effect in this.effectList)
                {
                    effect.Stop();
                }
            }
        }

        public void DetachEffect()
        {
            if (this.effectList != null)
            {
                foreach (var effect in this.effectList)
                {
                    // Reaches the step controller through the current game manager, cast to
                    // KitchenSceneGameManager. SetParent keeps each effect's world position.
                    effect.transform.SetParent((BaseGameManager.CurrentGameManager as KitchenSceneGameManager).cookingProcessController.GetComponent<CookingController>().currentCookingStepController.transform);
                }
            }
        }

        void PlayEffect() {
            if (this.effectList != null)
            {
                foreach (var effect in this.effectList)
                {
                    effect.Play();
                }
            }
        }
    }
}
