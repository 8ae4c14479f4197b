/*
 * Animates pouring a flour bag into its target. The bag moves to the drop point, its joint
 * rotates, and blend shape 0 rises from 0 to 100 over 0.5 s. A particle effect and a sound play
 * for ingredientDropDuration. At the same time, PutFlourCake releases any flour cake pieces one by
 * one. Reset with isFlourCake creates the pieces' parent and returns it to the caller; otherwise
 * it returns whatever the field already holds. After the effect stops, the bag flags the
 * ingredient as added, leaves the view and destroys itself.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

namespace KitchenScene
{
    using LDFW.Tweener;
    public class FlourIngredientController : IngredientController
    {
        public SkinnedMeshRenderer meshRenderer;
        public Transform flourBagJoint;
        public Transform effctPoint;

        [SerializeField]
        private ParticleSystem flourEffect;
        private Transform flourCakeParent;

        public bool isDragSuccess;

        protected override IEnumerator OnDroppedToTargetCollider()
        {
            this.targetCollider = null;

            this.gameObject.AddComponent<LDFWTweenWorldPosition>().InitAutoDestroyComponent(this.transform.position, this.droppingLocation, 0.5f, 0f, true);
            yield return new WaitForSeconds(0.2f);

            this.flourBagJoint.gameObject.AddComponent<LDFWTweenRotation>().Init(Vector3.zero, new Vector3(0f, 0f, -60f), 0.5f, 0f, true);

            float elapsedTime = 0f;
            while (elapsedTime < 0.5f)
            {
                // The weight is elapsed / 0.5 * 100, so at 0.25 s it is 50. Time is added only
                // after the yield, so the first frame shows 0.
                this.meshRenderer.SetBlendShapeWeight(0, (elapsedTime / 0.5f * 100));

                yield return null;

                elapsedTime += Time.deltaTime;
            }
            // The loop can exit below 100, so the final weight is set exactly.
            this.meshRenderer.SetBlendShapeWeight(0, 100f);

            this.isDragSuccess = true;

            this.PlayFlourEffect();
            BakingCommon.Singleton<SoundManager>.Instance.PlaySound("04003");
            // This runs in parallel with the wait below, and both use ingredientDropDuration, so
            // all pieces fall while the effect plays.
            this.StartCoroutine(this.PutFlourCake(this.ingredientDropDuration));

            yield return new WaitForSeconds(this.ingredientDropDuration);

            this.StopFlourEffect();

            // These two waits add up to 1.1 s after the effect stops, before the ingredient counts
            // as added.
            yield return new WaitForSeconds(0.5f);

            yield return new WaitForSeconds(0.6f);

            this.isAddingIngredientFinished = true;

            // 将已经使用的原料推出屏幕
            this.MoveIngredientOutOfView(new Vector3(0f, 1f, 0f), 0.5f);
            yield return new WaitForSeconds(0.5f);

            Destroy(this.gameObject);
        }

        public Transform Reset(Collider target, Vector3 dropPoint, Vector3 draggingRotation, Transform ingredientParent, bool isFlourCake)
        {
            if (isFlourCake)
            {
                // Without isFlourCake, the field keeps any earlier value and PutFlourCake will use
                // it.
                this.flourCakeParent = CommonFunctions.InstantiateResourceAtDefaultPosition("KitchenScene/StirStep/FlourCakeParent");
            }

            base.Reset(target, dropPoint, draggingRotation, ingredientParent);

            return this.flourCakeParent;
        }

        private IEnumerator PutFlourCake(float durarionTime)
        {
            if (this.flourCakeParent != null)
            {
                // The interval is the duration divided by childCount + 1. With 2 s and 3 pieces,
                // pieces drop at 0.5, 1.0 and 1.5 s, and the coroutine ends at 2.0 s.
                yield return new WaitForSeconds(durarionTime / (this.flourCakeParent.childCount + 1));

                for (var i = 0; i < this.flourCakeParent.childCount; i++)
                {
                    var child = this.flourCakeParent.GetChild(i);
                    // Each piece is placed at the effect point, shown, switched to physics and
                    // pushed along world x with a force of 15.
                    child.position = this.effctPoint.position;
                    child.localScale = Vector3.one;
                    child.gameObject.SetActive(true);

                    child.GetComponent<Rigidbody>().isKinematic = false;
                    child.GetComponent<Rigidbody>().AddForce(Vector3.right * 15);

                    yield return new WaitForSeconds(durarionTime / (this.flourCakeParent.childCount + 1));
                }
            }
        }

        private void PlayFlourEffect()
        {
            // The check keeps an already playing effect from being restarted.
            if (!this.flourEffect.isPlaying)
            {
                this.flourEffect.Play();
            }
        }

        private void StopFlourEffect()
        {
            if (!this.flourEffect.isStopped)
            {
                this.flourEffect.Stop();
            }
        }
    }
}
