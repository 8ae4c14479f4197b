/*
 * Plays the egg-breaking animation through Animator triggers numbered from the click count, in a
 * normal and a filter variant; the filter variant also plays sounds from the second click and a
 * particle effect from the third.
 */
using BakingCommon;
using UnityEngine;

namespace KitchenScene
{
    public class EggAnimController : MonoBehaviour
    {
        public ParticleSystem EggWriteEffect;
        public Vector3 targetWorldPosition;

        private Animator animator;

        private void Awake()
        {
            animator = GetComponent<Animator>();
        }

        public void BreakEgg(int clickTimes)
        {
            SetBreakEggAnim(false, clickTimes);
        }

        public void BreakEggFilter(int clickTimes)
        {
            SetBreakEggAnim(true, clickTimes);

            if (clickTimes > 2) { EggWriteEffect.Play(); }
        }

        private void SetBreakEggAnim(bool isFilter, int clickTimes)
        {
            if (isFilter)
            {
                // Trigger numbers start at zero: clickTimes 1 fires "filter0" or "break0", and
                // clickTimes 3 fires "filter2" or "break2".
                animator.SetTrigger("filter" + (clickTimes - 1));
            }
            else
            {
                animator.SetTrigger("break" + (clickTimes - 1));
            }

            if (isFilter && clickTimes >= 2)
            {
                Singleton<SoundManager>.Instance.PlaySound("04001", 1f, true, false, false);
                Singleton<SoundManager>.Instance.PlaySound("04002", 1.5f, true, false, false);
            }
        }
    }
}
