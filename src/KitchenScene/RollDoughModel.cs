/*
 * Drives the dough-rolling setup. Awake places the rolling pin at the start pose of its position
 * and rotation tweens. PreRoll plays those tweens forward, and EndRoll blocks dragging and plays
 * them back. ResetRoll and GetFoodResultParent prepare the dough box and the dough for whatever
 * follows.
 */
using LDFW.Tweener;
using UnityEngine;

namespace KitchenScene
{
    public class RollDoughModel : MonoBehaviour
    {
        [SerializeField] private Transform dough;
        [SerializeField] private Transform rollingPin;
        [SerializeField] private Transform doughBox;

        private Animator doughAnimator;
        private int rollFlateProgress;
        public RollingPinController rollingPinController;

        private void Awake()
        {
            doughAnimator = dough.gameObject.GetComponent<Animator>();
            rollingPinController = rollingPin.gameObject.GetComponent<RollingPinController>();

            // The pin snaps to the tweens' start values so that PreRoll's forward play begins from
            // the pose already on screen, with no visible jump.
            rollingPin.localPosition = rollingPin.GetComponent<LDFWTweenPosition>().fromValue;
            rollingPin.localEulerAngles = rollingPin.GetComponent<LDFWTweenRotation>().fromValue;
        }

        public LDFWTweenBase ResetRoll(float durarion)
        {
            rollingPinController.Reset(0.07f);
            // The box scales from its current scale to (2,1,2) over the given duration, and the
            // tween is returned so the caller can track it.
            LDFWTweenScale ldfwTweenScale = doughBox.gameObject.AddComponent<LDFWTweenScale>().Init(doughBox.localScale,
                new Vector3(2, 1, 2), durarion, 0f, false) as LDFWTweenScale;
            return ldfwTweenScale;
        }

        public void PreRoll()
        {
            rollingPin.GetComponent<LDFWTweenPosition>().Play();
            rollingPin.GetComponent<LDFWTweenRotation>().Play();
        }

        public void EndRoll()
        {
            // Dragging is switched off first, then both tweens run backward to the start pose that
            // Awake applied.
            rollingPinController.IsAllowDrag = false;

            rollingPin.GetComponent<LDFWTweenPosition>().PlayReverse();
            rollingPin.GetComponent<LDFWTweenRotation>().PlayReverse();
        }

        public Transform GetFoodResultParent()
        {
            // Each call creates another root object and moves the dough under it; SetParent keeps
            // the dough's world position by default.
            var transform = new GameObject("ResultParent").transform;
            dough.SetParent(transform);
            return transform;
        }

        public void SetPlayNextTriiger()
        {
            // Fires the dough animator's "whole" trigger, the same trigger name the step
            // controller assigns to its rolling pin.
            doughAnimator.SetTrigger("whole");
        }
    }
}
