/*
 * Drives a mixing station's visuals and sounds from calls made elsewhere. PreMixing opens the
 * window in which presses count, Pressed and Up toggle the held state, and EndMixing closes the
 * window again. allowMixng and IsMixing are the shared state, and Pressed does nothing before
 * PreMixing or after EndMixing. Each release schedules TurnOnButtonIndicationEffect by name, which
 * replays the button's indicator only if the window is still open and nothing is held.
 */
using UnityEngine;
using BakingCommon;

namespace KitchenScene
{
    /// <summary>
    /// 负责控制所需要的动画表现
    /// </summary>
    public class MixModelController : MonoBehaviour
    {
        public ParticleSystem SwitchEffect;
        public ParticleSystem StirEffect;
        public ParticleSystem SugarBottom;
     
        /// <summary>
        /// True from a Pressed call that passed the allowMixng check until the next Up.
        /// </summary>
        public bool IsMixing = false;
        public enum MixState
        {
            Mixing,    // 搅拌中 
            PreMixing, // 进入搅拌状态需要的动画
            EndMixing, // 最后一次点击搅拌后播放的动画
        }

        private Animator animator;
        private AudioSource mixingSoundAudioSource;
  
        /// <summary>
        /// Gates Pressed and the delayed indication; PreMixing sets it and EndMixing clears it.
        /// </summary>
        bool allowMixng = false;
        void Start()
        {
            animator = GetComponent<Animator>();
            // The sugar effect begins stopped and runs only after PlaySugarEffect is called.
            SugarBottom.Stop();
        }
        public void PauseSwitchEffect() {
            SwitchEffect.Pause();
        }

        /// <summary>
        /// The button's indication comes back once the countdown after a release has run out,
        /// while mixing is still allowed and the button is not held.
        /// </summary>
        void TurnOnButtonIndicationEffect()
        {
            if (allowMixng && !IsMixing)
            {
                SwitchEffect.Play();
            }
        }

        /// <summary>
        /// 开始搅拌前的动画
        /// </summary>
        public void PreMixing()
        {
            allowMixng = true;
            animator.SetTrigger("begin");

            SoundManager.Instance.PlaySound("05002", 0, true, false, false);
        }

        public void PlayStirEffect()
        {
            // The isPlaying checks here and in the other Play and Stop helpers mean a repeated
            // call leaves the system in its current state.
            if (!StirEffect.isPlaying)
            {
                StirEffect.Play();
            }
        }

        private void StopStirEffect()
        {
            if (StirEffect.isPlaying)
            {
                StirEffect.Stop();
            }
        }

        public void PlaySugarEffect()
        {
            if (!SugarBottom.isPlaying)
            {
                SugarBottom.Play();
            }
        }

        public void StopSugarEffect(){
            if (SugarBottom.isPlaying)
            {
                SugarBottom.Stop();
            }
        }

        public void Pressed()
        {
            if (!allowMixng)
            {
                return;
            }
            IsMixing = true;
            SwitchEffect.Play();
            SetPressed(true);
            SoundManager.Instance.PlaySound("03018_1", 0, true, false, false);
        }

        /// <summary>
        /// Up has no allowMixng check, so a release always stops the indicator and stir effect and
        /// plays the release sound.
        /// </summary>
        public void Up()
        {
            SwitchEffect.Stop();
            IsMixing = false;
            StopStirEffect();
            SetPressed(false);
            SoundManager.Instance.PlaySound("03018_2", 0, true, false, false);
        }

        /// <summary>
        /// 搅拌完成后的动画
        /// </summary>
        public void EndMixing()
        {
            // With allowMixng false, later presses return early and a pending indication callback
            // no longer replays SwitchEffect.
            allowMixng = false;
            animator.SetTrigger("end");
            SwitchEffect.Pause();
        }

        private void SetPressed(bool isPressed)//点击传送带的动画
        {
            animator.SetBool("isPressed", isPressed);

            if (isPressed)
            {
                // A looping mixer sound is requested only if none is held or the held one has
                // stopped, so a press while it plays does not start a second source.
                if (mixingSoundAudioSource == null || !mixingSoundAudioSource.isPlaying)
                {
                    mixingSoundAudioSource = SoundManager.Instance.PlaySoundSource("05004", true);
                }
            }
            else
            {
                // Invoke finds the method by its string name, so renaming
                // TurnOnButtonIndicationEffect breaks this without a compile error. Cancelling
                // first makes each release restart the countdown instead of queuing several
                // callbacks.
                CancelInvoke("TurnOnButtonIndicationEffect");
                Invoke("TurnOnButtonIndicationEffect", GlobalGameState.indicationCountDownStartValue);
                if (mixingSoundAudioSource != null)
                {
                    mixingSoundAudioSource.Stop();
                    // Cleared so the next press requests a fresh source.
                    mixingSoundAudioSource = null;
                }
            }
        }
    }
}
