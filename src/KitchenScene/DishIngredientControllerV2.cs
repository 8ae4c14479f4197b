/*
 * Animates an ingredient dropped on its target: it slides to the drop point and turns to a set
 * angle, then plays a sound and a particle effect, can shake, and finally leaves view and destroys
 * itself. The coroutine OnDroppedToTargetCollider drives this order, pairing PlayEffect with
 * StopEffect and Shake with CleanShake around a hold of ingredientDropDuration.
 * isDraggingSuccessful turns true after landing, and isAddingIngredientFinished turns true after
 * the effect stops.
 */
using LDFW.Tweener;
using System.Collections;
using UnityEngine;

namespace KitchenScene
{
    public class DishIngredientControllerV2 : IngredientController
    {
        public bool isDraggingSuccessful = false;
        public Vector3 targetDroppingRotation;
        /// <summary>
        /// Offset added to droppingLocation for the final slide; the default ends 0.2 units along
        /// negative world x.
        /// </summary>
        public Vector3 targetSlideVector = new Vector3(-0.2f, 0, 0);
        public ParticleSystem IngredientEffect;

        //存储一次性食材镜子晃动效果
        //tween into class ,standing for the shake effect of ingridient
        public bool isShake = false;

        public override void Reset(Collider target, Vector3 dropPoint, Vector3 draggingRotation, Transform ingredientParent)
        {
            base.Reset(target, dropPoint, draggingRotation, ingredientParent);
            this.targetCollider = target;
            this.targetIngredientParent = ingredientParent;
            this.isDragging = false;
            // Clearing both flags lets a reused controller start again from the not-dragging,
            // not-landed state.
            this.isDraggingSuccessful = false;
        }

        protected override IEnumerator OnDroppedToTargetCollider()
        {
            targetCollider = null;

            // The slide and rotation tweens both last 0.5 s, and the first wait below matches
            // that.
            gameObject.AddComponent<LDFWTweenWorldPosition>().Init(transform.position, this.droppingLocation + targetSlideVector, 0.5f, 0, true);

            float x = transform.eulerAngles.x;
            float y = transform.eulerAngles.y;
            float z = transform.eulerAngles.z;

            // Each angle moves by 360 when it is more than 180 from the target, so the tween takes
            // the short way: x = 350 with target 10 differs by 340, x becomes -10, and the tween
            // turns 20 degrees instead of 340.
            if (Mathf.Abs(x - targetDroppingRotation.x) > 180)
            {
                if (x > targetDroppingRotation.x)
                {
                    x = x - 360;
                }
                else
                {
                    x = x + 360;
                }
            }

            if (Mathf.Abs(y - targetDroppingRotation.y) > 180)
            {
                if (y > targetDroppingRotation.y)
                {
                    y = y - 360;
                }
                else
                {
                    y = y + 360;
                }
            }

            if (Mathf.Abs(z - targetDroppingRotation.z) > 180)
            {
                if (z > targetDroppingRotation.z)
                {
                    z = z - 360;
                }
                else
                {
                    z = z + 360;
                }
            }

            gameObject.AddComponent<LDFWTweenWorldRotation>().Init(new Vector3(x, y, z), this.targetDroppingRotation, 0.5f, 0, true);
            yield return new WaitForSeconds(0.5f);

            isDraggingSuccessful = true;
            PlaySound();
            PlayEffect();

            // Shake and CleanShake return at once unless isShake is set, and the shake tween ends
            // 0.2 s before this hold does.
            Shake();

            yield return new WaitForSeconds(ingredientDropDuration);
            CleanShake();

            // StopEffect returns 0.5 only when it had a running effect to stop and 0 otherwise, so
            // the extra wait happens only then.
            yield return new WaitForSeconds(StopEffect());

            isAddingIngredientFinished = true;

            // The following 0.5 s wait matches the time passed here, so the object is destroyed
            // after the exit move.
            MoveIngredientOutOfView(new Vector3(0, 0.5f, 0), 0.5f);

            yield return new WaitForSeconds(0.5f);

            Destroy(gameObject);
        }
        protected void PlayEffect()
        {
            if (IngredientEffect != null && !IngredientEffect.isPlaying)
            {
                IngredientEffect.Play();
            }
        }

        protected float StopEffect()
        {
            if (IngredientEffect != null && !IngredientEffect.isStopped)
            {
                IngredientEffect.Stop();
                return 0.5f;
            }
            return 0;
        }

        private void CleanShake()
        {
            if (isShake == false) { return; }

            // Only runs when isShake is set, and expects the LDFWTweenPosition that Shake used.
            gameObject.GetComponent<LDFWTweenPosition>().animationYCurve = AnimationCurve.Linear(0, 0f, 1, 1);
        }

        private void PlaySound()
        {
            // The clip is chosen by the instantiated object's name, and any other name plays no
            // sound.
            if (this.transform.name == "Sugar(Clone)")
            {
                BakingCommon.Singleton<SoundManager>.Instance.PlaySound("03008", 0f, true, false, false);
            }
            else if (this.transform.name == "NiuNai(Clone)")
            {
                BakingCommon.Singleton<SoundManager>.Instance.PlaySound("03007", 0f, true, false, false);
            }
        }

        private void Shake()
        {
            // With isShake set, this object must already carry an LDFWTweenPosition, as it is
            // fetched rather than added.
            if (isShake == false) { return; }

            LDFWTweenBase tB = gameObject.GetComponent<LDFWTweenPosition>();
            // Moves the local position 0.04 units down over ingredientDropDuration - 0.2, so a 1 s
            // duration gives a 0.8 s tween.
            tB.Init(this.transform.localPosition,
                new Vector3(this.transform.localPosition.x,
                this.transform.localPosition.y - 0.04f,
                this.transform.localPosition.z), this.ingredientDropDuration - 0.2f, 0, true);
        }
    }
}
