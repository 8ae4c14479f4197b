using BakingCommon;
using LDFW.Tweener;
using UnityEngine;


namespace KitchenScene
{
    public class SiftFlourController : MonoBehaviour {
        public FlourSifter flourSifter;
        public Transform flourDown;
        public ParticleSystem flourEffect;
        public float currentPercentage;

        public LDFWTweenScale flourDownTweener;

        void Awake () {
            flourDown.localScale = Vector3.zero;
        }

        public void Reset () {
            // The scale tweener is added once and re-initialised on every reset; the sieve is reset
            // afterwards so it starts from zero drag time.
            if (flourDownTweener == null)
                flourDownTweener = flourDown.gameObject.AddComponent<LDFWTweenScale> ();
            flourDownTweener.Init (Vector3.zero, Vector3.one, 0.5f, 0, false);
            currentPercentage = 0;
            flourSifter.Reset ();
        }

        public void FillFlour (float time, float delay) {
            flourSifter.FillFlour (time, delay);
        }

        public void SetSiftTweenerPercentage (float percentage) {
            flourDownTweener.SetToPercentagePoint (percentage);
            // The tween accepts the raw value, but the stored percentage is clamped to 0 to 1.
            currentPercentage = Mathf.Clamp (percentage, 0, 1);
        }
    }
}
