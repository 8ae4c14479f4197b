/*
 * Rolls a dough piece with vertical drags, then moves it to a result spot. Init enables the
 * collider and dragging, and stores the end callback and the target parent and transform values.
 * The first drag starts the "play" trigger and a looping sound, and later drags move and tilt the
 * piece. Update pauses the animator and sound when no drag has come for 0.2 s. It adds to the play
 * time only while drags keep coming. After 0.8 s of that time it stops input, runs the callback
 * once, and calls OnRollingFinished to reparent and tween the piece into place.
 */
using System;
using BakingCommon;
using LDFW.Tweener;
using UnityEngine;
using UnityEngine.EventSystems;

namespace KitchenScene
{
    public class DonutStepDoughPieceController : MonoBehaviour, IDragHandler
    {
        public Collider selfCollider;

        private Animator animationController;

        private Action animationEndAction;

        /// <summary>
        /// Each drag after the first resets this to 0.2. Reaching zero pauses the roll until the
        /// next drag.
        /// </summary>
        private float draggingCountDown = 0.2f;

        private bool hasStartedAnimation;

        /// <summary>
        /// This grows only while the countdown is positive, so it counts active rolling time, not
        /// elapsed time.
        /// </summary>
        private float animationPlayTime;

        private Vector3 initialPosition;

        private float rollingProgress = 0f;

        private Vector2 screenDimension;

        private bool canDrag;

        private AudioSource rollingSound;

        private Transform resultParent;

        private Vector3 targetLocalPosition;

        private Vector3 targetLocalScale;

        private Vector3 targetLocalRotation;

        private void Awake()
        {
            selfCollider = GetComponent<Collider>();
            selfCollider.enabled = false;
            animationController = GetComponent<Animator>();
            screenDimension = new Vector2(Screen.width, Screen.height);
        }

        private void Update()
        {
            if (hasStartedAnimation)
            {
                draggingCountDown -= Time.deltaTime;
                if (draggingCountDown <= 0f)
                {
                    animationController.enabled = false;
                    if (rollingSound != null && rollingSound.isPlaying)
                    {
                        rollingSound.Stop();
                    }
                }
                else
                {
                    animationPlayTime += Time.deltaTime;
                    // For example, 48 frames of 1/60 s with steady dragging reach 0.8.
                    if (animationPlayTime >= 0.8f)
                    {
                        selfCollider.enabled = false;
                        canDrag = false;
                        rollingSound.Stop();
                        // The callback is cleared and hasStartedAnimation is reset, so the finish
                        // steps run once. If Init got a null callback, they never run.
                        if (animationEndAction != null)
                        {
                            animationEndAction();
                            animationEndAction = null;
                            canDrag = false;
                            OnRollingFinished();
                            hasStartedAnimation = false;
                        }
                    }
                }
            }
        }

        public void Init(Action endAction, Transform resultParent, Vector3 targetLocalPosition,Vector3 targetLocalScale,Vector3 targetLocalRotation)
        {
            this.animationEndAction = endAction;
            this.animationPlayTime = 0f;
            this.selfCollider.enabled = true;
            // The rolling offsets are relative to where the piece sat when Init ran.
            this.initialPosition = transform.localPosition;
            canDrag = true;
            this.resultParent = resultParent;
            this.targetLocalPosition = targetLocalPosition;
            this.targetLocalScale = targetLocalScale;
            this.targetLocalRotation = targetLocalRotation;
        }

        public void UpdateRollingPositionAndRotation()
        {
            // rollingProgress stays in [-1, 1]. At 1 the piece sits 0.1 back along -z and is
            // pitched -90 degrees.
            transform.localPosition = initialPosition + new Vector3(0f, 0f, -rollingProgress * 0.1f);
            transform.localEulerAngles = new Vector3(-rollingProgress * 90f, 0f, 0f);
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (canDrag)
            {
                // The first drag only starts the animation and sound. Its delta is not applied.
                if (!hasStartedAnimation)
                {
                    hasStartedAnimation = true;
                    animationController.SetTrigger("play");
                    rollingSound = SoundManager.Instance.PlaySoundSource("05007", true);
                }
                else
                {
                    // Progress is a fraction of screen height: a 54-pixel upward drag on a
                    // 1080-pixel screen adds 0.05.
                    rollingProgress += eventData.delta.y / Screen.height;
                    rollingProgress = Mathf.Clamp(rollingProgress, -1f, 1f);
                    UpdateRollingPositionAndRotation();
                    animationController.enabled = true;
                    if (!rollingSound.isPlaying)
                    {
                        rollingSound.Play();
                    }
                    draggingCountDown = 0.2f;
                }
            }
        }

        public void OnRollingFinished()
        {
            // SetParent keeps the world position by default, so localPosition is re-expressed in
            // resultParent's space before the tweens read it.
            transform.SetParent(resultParent);
            // The move is a two-stage arc. First the piece goes to the midpoint raised by 0.2 over
            // 0.2 s, then the end event re-inits the same tween toward the target over 0.2 s.
            // Scale and rotation take 0.5 s in parallel.
            gameObject.AddComponent<LDFWTweenPosition>().InitWithEndEvent(transform.localPosition, (transform.localPosition + targetLocalPosition) / 2f + new Vector3(0f, 0.2f, 0f), 0.2f, 0f, () => {
                transform.GetComponent<LDFWTweenPosition>().InitAutoDestroyComponent(transform.localPosition, targetLocalPosition, 0.2f, 0f, true, true);
            }, true);
            transform.gameObject.AddComponent<LDFWTweenScale>().InitAutoDestroyComponent(transform.localScale, targetLocalScale, 0.5f, 0f, true, true);
            transform.gameObject.AddComponent<LDFWTweenRotation>().InitAutoDestroyComponent(transform.localEulerAngles, targetLocalRotation, 0.5f, 0f, true, true);
            SoundManager.Instance.PlaySound("05016", 0f, true, false, false);
        }
    }
}
