/*
 * Drives a sieve that the user drags to sift flour. Awake disables the collider, stores the start
 * position, hides the flour-cake children and gives each one a shrink tween. Reset, called from
 * SiftFlourController.Reset, enables the collider and collects the tweeners on flour. Pointer-down
 * only starts a drag while canOperate is true, which nothing here sets. Each drag event adds frame
 * time and turns it into progress capped at 0.99. That progress drives the flour tween in reverse,
 * the pile in SiftFlourController and the cake tweens.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using LDFW.Tweener;
using BakingCommon;

namespace KitchenScene{
    public class FlourSifter : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler {
        public Transform flour;
        public Transform effect;
        public Transform flourCakeParent;
        public SiftFlourController siftFlourController;

        // if flour has been set at the sift, return true
        public bool canOperate = false;

        // collider receiving the drag input, enabled on reset
        public Collider selfCollider;

        // known state of dragging, by pointer ID, if allow multi dragging, this can be an array wiht corresponding pointer ID
        public bool isDragging;

        // finger position at drag time
        private Vector2 initialFingerPosition;
        // the initial position of flour sift
        public Vector3 transformInitialPosition;

        // 5 seconds time meets target 0.99 percentage due to cannot directly know 100% is finished
        private float targetDraggingTime = 5;
        /// <summary>
        /// Seconds of dragging since Reset; it is not cleared on pointer-up, so separate drags add
        /// up.
        /// </summary>
        private float currentDraggingTime;

        private List<LDFWTweenBase> tweenerList;
        private List<LDFWTweenBase> flourCakeTweenerList;

        private AudioSource draggingSound;

        /// <summary>
        /// Only ever increases here, so the loop in SetToPercentage never enables a child twice.
        /// </summary>
        private int currentFlourCakeEnabledCount;
        // Use this for initialization
        void Awake () {
            selfCollider = GetComponent<Collider> ();
            selfCollider.enabled = false;
            canOperate = false;
            transformInitialPosition = transform.localPosition;

            effect.gameObject.SetActive (false);
            flourCakeTweenerList = new List<LDFWTweenBase> ();
            for (int i = 0; i < flourCakeParent.childCount; i ++) {
                flourCakeParent.GetChild (i).gameObject.SetActive (false);
                // From the child's own scale down to zero over 1 s; OnDrag scrubs it by progress
                // instead of playing it.
                flourCakeTweenerList.Add (flourCakeParent.GetChild (i).gameObject.AddComponent<LDFWTweenScale> ().Init (
                        flourCakeParent.GetChild(i).localScale, Vector3.zero, 1, 0, false));
            }

            currentFlourCakeEnabledCount = 0;
        }

        public void Reset () {
            // reset here
            currentDraggingTime = 0;
            selfCollider.enabled = true;
            tweenerList = new List<LDFWTweenBase>();
            LDFWTweenBase[] tweener = flour.GetComponents<LDFWTweenBase> ();
            foreach (LDFWTweenBase t in tweener) {
                tweenerList.Add (t);
            }
        }

        /// <summary>
        /// percentage is the flour left, 1 minus progress. On the first drag it is just under 1, so
        /// (0.75 × 8) ≈ 6 is capped to 5. Children 0 to 3 are then enabled and the count becomes 5.
        /// After that the value only falls, so no more children are enabled. This needs at least
        /// four children, each with a Rigidbody.
        /// </summary>
        public void SetToPercentage (float percentage) {
            foreach (LDFWTweenBase tweenerItem in tweenerList) {
                tweenerItem.SetToPercentagePoint (percentage);
            }
            float calcFlourCakcNum = 0;
            calcFlourCakcNum = Mathf.Min((percentage - 0.25f) * 8, 5);
            if (calcFlourCakcNum > currentFlourCakeEnabledCount) {
                for (int i = currentFlourCakeEnabledCount; i < Mathf.Min (4, calcFlourCakcNum); i++) {
                    flourCakeParent.GetChild (i).gameObject.SetActive (true);
                    // Making the Rigidbody non-kinematic lets physics drop the enabled cake.
                    flourCakeParent.GetChild (i).GetComponent<Rigidbody>().isKinematic = false;
                }
                currentFlourCakeEnabledCount = (int)calcFlourCakcNum;
            }
        }

        /// <summary>
        /// Plays every tween on flour with the given duration and delay, and does not depend on
        /// Reset.
        /// </summary>
        public void FillFlour (float time, float delay) {
            LDFWTweenBase[] tweener = flour.GetComponents<LDFWTweenBase> ();
            foreach (LDFWTweenBase t in tweener) {
                t.duration = time;
                t.startDelay = delay;
                t.PlayWithDelay ();
            }
        }

        public  void OnPointerDown (PointerEventData eventData) {
            // not in operation, not dragging
            if ( canOperate && !isDragging) {
                isDragging = true;
                // store initial finger position
                initialFingerPosition = eventData.position;

                // show flour effect
                effect.gameObject.SetActive (true);
            }
        }
        public  void OnPointerUp (PointerEventData eventData) {
            if (isDragging) {
                // stop dragging
                isDragging = false;
                // Snaps the sieve back to its start on release, ready for the next drag.
                transform.localPosition = transformInitialPosition;
                // remove sift from pressed location, sift return to init location
                effect.gameObject.SetActive (false);
            }
        }
        public void OnDrag(PointerEventData eventData) {

            if (isDragging) {
                // The offset is a fraction of the start coordinates themselves. If the finger
                // moves half a screen width to the left, x becomes 0.5 × the start x. An axis
                // whose start value is 0 never moves.
                transform.localPosition = this.transformInitialPosition - new Vector3((transformInitialPosition.x * (initialFingerPosition.x - eventData.position.x) / Screen.width), 0, (transformInitialPosition.z * (initialFingerPosition.y - eventData.position.y) / Screen.height));
                // Added once per OnDrag call, so progress advances only while the pointer moves.
                // Holding still adds nothing.
                currentDraggingTime += Time.deltaTime;
                // After 2.5 s of dragging, progress is 0.5 and the flour tween sits at 0.5. From
                // 4.95 s on, progress stays at 0.99.
                SetToPercentage (1f - Mathf.Min (currentDraggingTime / targetDraggingTime, 0.99f));
                siftFlourController.SetSiftTweenerPercentage (Mathf.Min (currentDraggingTime / targetDraggingTime, 0.99f));
                foreach (LDFWTweenBase item in flourCakeTweenerList) {
                    item.SetToPercentagePoint (Mathf.Min (currentDraggingTime / targetDraggingTime, 0.99f));
                }
                // play sound

                if (draggingSound == null || !draggingSound.isPlaying) {
                   // Starts the sound again only after the previous clip has stopped, so the clips
                   // never overlap.
                   draggingSound = SoundManager.Instance.PlaySoundSource ("04004");
                }
            }

        }
    }
}
