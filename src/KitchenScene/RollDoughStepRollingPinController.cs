/*
 * Turns vertical pointer drags on the rolling pin into pin motion and dough animation, and
 * finishes after a set amount of active rolling time. Init enables the collider and stores the
 * start position. The first drag fires the dough animator trigger, and later drags move and rotate
 * the pin and refresh a 0.2 s countdown. Update counts rolling time only while that countdown
 * runs, pauses the animator when it lapses, and calls EndAnimation once the target is passed.
 * SwitchRollingPin tweens the pin between two fixed poses.
 */
using BakingCommon;
using LDFW.Tweener;
using UnityEngine;
using UnityEngine.EventSystems;

namespace KitchenScene
{
    public class RollDoughStepRollingPinController : MonoBehaviour, IDragHandler
    {
        public Animator doughAnimator;

        /// <summary>
        /// Set by the first drag; from then on, Update can accumulate rolling time.
        /// </summary>
        public bool isAnimationPlaying;
        public bool isAnimationFinished;

        /// <summary>
        /// A grace window in seconds, refreshed by each drag; while it is positive, time counts as
        /// rolling and the animator runs.
        /// </summary>
        public float animationTimePlayCountdown = 0.2f;

        public string animatorTriggerString = "state0to2";

        private Collider selfCollider;
        private Vector3 initialPosition;
        /// <summary>
        /// The drag offset in screen heights, clamped to [-1, 1], which drives both position and
        /// rotation.
        /// </summary>
        private float rollingProgress;

        private float targetRollingTime;

        private float currentRollingTime;

        private LDFWTweenPosition positionTweener;

        private AudioSource draggingSound;
        private AudioSource doughFlatSound;

        private void Awake()
        {
            selfCollider = GetComponent<Collider>();
            // The collider stays off until Init, so the pin cannot be hit by drag raycasts before
            // the step arms it.
            selfCollider.enabled = false;

            positionTweener = gameObject.GetComponent<LDFWTweenPosition>();
        }

        public void Init(float rollingTime)
        {
            selfCollider.enabled = true;
            targetRollingTime = rollingTime;
            currentRollingTime = 0;

            // Captured here so that EndAnimation can tween the pin back to it.
            initialPosition = transform.localPosition;
            rollingProgress = 0;
        }

        private void Update()
        {
            if (isAnimationPlaying && !isAnimationFinished)
            {
                animationTimePlayCountdown -= Time.deltaTime;
                // With no drag in the last 0.2 s, the animator freezes and the timer stops; for
                // example, with a 5 s target, only 5 s spent inside these windows completes the
                // roll.
                if (animationTimePlayCountdown < 0)
                {
                    doughAnimator.enabled = false;
                }
                else
                {
                    currentRollingTime += Time.deltaTime;

                    if (currentRollingTime > targetRollingTime)
                    {
                        EndAnimation();
                    }
                }
            }
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (!isAnimationFinished)
            {
                // The first drag only starts the animation; it neither moves the pin nor counts
                // toward progress.
                if (!isAnimationPlaying)
                {
                    isAnimationPlaying = true;
                    doughAnimator.SetTrigger(animatorTriggerString);
                    if (draggingSound != null && draggingSound.isPlaying)
                        draggingSound.Stop();
                }
                else
                {
                    // Resumes the animator that Update paused.
                    if (!doughAnimator.enabled)
                    {
                        doughAnimator.enabled = true;
                    }

                    animationTimePlayCountdown = 0.2f;

                    // ReSharper disable once Unity.InefficientPropertyAccess
                    rollingProgress = rollingProgress + eventData.delta.y / Screen.height;
                    // Each drag adds delta.y over the screen height, so a 540 px drag on a 1080 px
                    // screen adds 0.5 regardless of resolution.
                    rollingProgress = Mathf.Clamp(rollingProgress, -1, 1);

                    UpdateRollingPositionAndRotation();

                    // A new drag sound starts only when none is playing, so continuous dragging
                    // does not stack copies.
                    if (draggingSound == null || !draggingSound.isPlaying)
                        draggingSound = Singleton<SoundManager>.Instance.PlaySoundSource("08009", false);
                }
            }
        }

        public void UpdateRollingPositionAndRotation()
        {
            // At progress 1 the pin sits 0.2 units along -z from its start and is pitched to -120
            // degrees; at -1 both signs flip.
            transform.localPosition = initialPosition + new Vector3(0, 0, -rollingProgress * 0.2f);
            transform.localEulerAngles = new Vector3(-rollingProgress * 120, 0, 0);
        }

        public void EndAnimation()
        {
            if(draggingSound != null && draggingSound.isPlaying)
                draggingSound.Stop();
            isAnimationFinished = true;
            // Disabling the component stops Update, and isAnimationFinished makes OnDrag ignore
            // any further drags.
            enabled = false;

            // Temporary tweens created per call ease the pin back to the Init position and to zero
            // rotation over 0.2 s.
            LDFWTweenPosition ldfwTweenPosition = gameObject.AddComponent<LDFWTweenPosition>();
            ldfwTweenPosition.InitAutoDestroyComponent(transform.localPosition,initialPosition,0.2f,0f,true,true);

            Singleton<SoundManager>.Instance.PlaySound("03006", 0.0f, true, false, false);
            
            LDFWTweenRotation ldfwTweenRotation = gameObject.AddComponent<LDFWTweenRotation>();
            ldfwTweenRotation.InitAutoDestroyComponent(transform.localEulerAngles,Vector3.zero,0.2f,0f,true,true);
        }

        public void SwitchRollingPin(bool state, float time = 0.5f, float delay = 0f)
        {
            Singleton<SoundManager>.Instance.PlaySound("03006", 0.0f, true, false, false);

            // Both branches reuse the cached tweener from the current position: true goes to the
            // rolling pose used during the step, and false goes to the parked pose.
            if (state)
            {
                positionTweener.Init(transform.localPosition,
                    new Vector3(-0.065f, 0.584f, 0.446f), time, delay,true);
            }
            else
            {
                positionTweener.Init(transform.localPosition,
                    new Vector3(-0.077f, 0.961f, 0.059f), time, delay,true);
            }
        }
    }
}
