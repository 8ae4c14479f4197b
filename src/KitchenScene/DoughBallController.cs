/*
 * Rolls a dough ball back and forth with vertical drags while an animation plays. The first drag
 * fires the configured trigger and starts a looping sound. Later drags resume a paused animator
 * and sound, reset a 0.2 s countdown, and move and tilt the ball. Update pauses both when the
 * countdown runs out. Press and release play a scale tween forward and back. EndAnimation, called
 * by DoughBallState when its animator state exits, marks the ball finished, disables the component
 * and tweens the ball upright at its start position.
 */
using BakingCommon;
using LDFW.Tweener;
using UnityEngine;
using UnityEngine.EventSystems;

namespace KitchenScene
{
    public class DoughBallController : Singleton<DoughBallController>, IDragHandler, IPointerDownHandler, IPointerUpHandler
    {
        public Animator animationController;

        public bool isAnimationPlaying;

        public bool isAnimationFinished;

        public float animationTimePlayCountdown = 0.2f;

        public string animatorTriggerString = "state0to2";

        private Vector3 initialPosition;

        private float rollingProgress = 0f;

        private AudioSource rollingAudioSource;

        /// <summary>
        /// Init must run before rolling, because the offsets are added to the position it records.
        /// </summary>
        public void Init()
        {
            initialPosition = transform.localPosition;
        }

        private void Update()
        {
            if (isAnimationPlaying && !isAnimationFinished)
            {
                animationTimePlayCountdown -= Time.deltaTime;
                if (animationTimePlayCountdown < 0f)
                {
                    animationController.enabled = false;
                    if (rollingAudioSource != null && rollingAudioSource.isPlaying)
                    {
                        rollingAudioSource.Stop();
                    }
                }
            }
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (!isAnimationFinished)
            {
                if (!isAnimationPlaying)
                {
                    isAnimationPlaying = true;
                    animationController.SetTrigger(animatorTriggerString);
                    rollingAudioSource = SoundManager.Instance.PlaySoundSource("05007", true);
                }
                else
                {
                    // The sound restarts only when the animator was paused, so the two resume
                    // together.
                    if (!animationController.enabled)
                    {
                        rollingAudioSource.Play();
                        animationController.enabled = true;
                    }
                    animationTimePlayCountdown = 0.2f;
                    // A 54-pixel upward drag on a 1080-pixel-high screen adds 0.05, clamped to
                    // [-1, 1].
                    rollingProgress += eventData.delta.y / Screen.height;
                    rollingProgress = Mathf.Clamp(rollingProgress, -1f, 1f);
                    UpdateRollingPositionAndRotation();
                }
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            transform.GetComponent<LDFWTweenScale>().Play();
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            transform.GetComponent<LDFWTweenScale>().PlayReverse();
        }

        public void UpdateRollingPositionAndRotation()
        {
            transform.localPosition = initialPosition + new Vector3(0f, 0f, -rollingProgress * 0.1f);
            transform.localEulerAngles = new Vector3(-rollingProgress * 90f, 0f, 0f);
        }

        public void EndAnimation()
        {
            // The finished flag stops any further drags from moving the ball. Disabling the
            // component stops Update.
            isAnimationFinished = true;
            enabled = false;
            gameObject.AddComponent<LDFWTweenPosition>().Init(transform.localPosition, initialPosition, 0.2f, 0f, true);
            // A positive progress sets a negative x angle, which localEulerAngles reads back in 0
            // to 360. For example, -45 reads as 315, and subtracting 360 restores -45 so the ball
            // turns the short way to 0.
            if (rollingProgress > 0f)
            {
                gameObject.AddComponent<LDFWTweenRotation>().Init(new Vector3(transform.localEulerAngles.x - 360f, transform.localEulerAngles.y, transform.localEulerAngles.z), Vector3.zero, 0.2f, 0f, true);
            }
            else
            {
                // A negative progress gives a positive angle such as 45, which already turns the
                // short way to 0.
                gameObject.AddComponent<LDFWTweenRotation>().Init(transform.localEulerAngles, Vector3.zero, 0.2f, 0f, true);
            }
            if (rollingAudioSource != null && rollingAudioSource.isPlaying)
            {
                rollingAudioSource.Stop();
            }
        }
    }
}
