/*
 * Tips a jar over to pour while it is dragged. Awake adds a position tween to the jar and a
 * rotation tween to its parent, and computes the pouring pose. PourDown runs both tweens once per
 * pour. Releasing the mouse, seen in Update, or calling OnEndDrag pauses them and snaps the jar
 * back. CanGenerateCandy is a rate limiter fed by the countdown in Update.
 */
using LDFW.Tweener;
using UnityEngine;

namespace KitchenScene
{
    public class ExtraIngredientCandyJarController : MonoBehaviour
    {
        public LDFWTweenRotation rotationTweener;
        public LDFWTweenPosition positionTweener;

        Vector3 pouringPosition;
        Vector3 pouringRotation;
        float candyGenerateInterval = 0.2f;
        float candyGenerateCountdown;
        float draggingInterval = 0.2f;
        float draggingCountdown;

        bool pourDown;

        void Awake()
        {
            // The rotation tween sits on the parent, so the jar tips around the parent's pivot.
            this.rotationTweener = this.transform.parent.gameObject.AddComponent<LDFWTweenRotation>();
            this.positionTweener = this.transform.gameObject.AddComponent<LDFWTweenPosition>();
            // Offset from the jar's local position at Awake, so the pouring point moves with
            // wherever the jar was placed.
            this.pouringPosition = this.transform.localPosition + new Vector3(0, -0.04f, 0.018f);
            this.pouringRotation = new Vector3(320, 0, 120);
            this.candyGenerateCountdown = candyGenerateInterval;
            this.draggingCountdown = draggingInterval;
        }

        void Update()
        {
            this.candyGenerateCountdown -= Time.deltaTime;
            this.draggingCountdown -= Time.deltaTime;

            // The release check only runs while pouring, so a mouse-up at other times does nothing
            // here.
            if (pourDown)
            {
                if (Input.GetMouseButtonUp(0))
                {
                    this.OnEndDrag();
                }
            }
        }

        public void OnBeginDrag()
        {
            this.transform.localScale = Vector3.one * 2;
        }

        public void OnEndDrag()
        {
            this.positionTweener.PauseTweener();
            this.rotationTweener.PauseTweener();

            this.pourDown = false;

            this.transform.localScale = Vector3.one;
            // Snaps back to the local position the position tween started from.
            this.transform.localPosition = positionTweener.fromValue;
        }

        public void OnPointerDrag()
        {
            this.draggingCountdown = draggingInterval;
        }

        public void PourDown()
        {
            // The flag keeps repeated calls during one pour from restarting the tweens from
            // mid-motion values.
            if (!pourDown)
            {
                this.positionTweener.Init(this.transform.localPosition, this.pouringPosition, 0.3f, 0, true);
                this.rotationTweener.Init(this.transform.parent.localEulerAngles, this.pouringRotation, 0.3f, 0, true);
                this.pourDown = true;
            }
        }

        public bool CanGenerateCandy()
        {
            // With an interval of 0.2 s, the countdown goes below zero after roughly 0.2 s of
            // frames. That returns true and resets it, so candies come at most about five per
            // second, and at most one per frame.
            if (this.candyGenerateCountdown < 0)
            {
                this.candyGenerateCountdown = this.candyGenerateInterval;
                return true;
            }
            return false;
        }
    }
}
