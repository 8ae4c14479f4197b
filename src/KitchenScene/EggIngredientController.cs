/*
 * Runs the egg-breaking step. Each click on the shell, or an idle callback from inputDetector,
 * counts one more click and plays that stage of the break animation on EggAnimController along
 * with a numbered sound. A 0.5 s lock drops clicks that arrive while a stage is still playing.
 * Reset has to be called first to choose filter mode and zero the counter. IsBreakEnd becomes true
 * after two clicks with the filter or three without. BreakEggEnd later clears the props: in filter
 * mode the separated parts slide out, otherwise a loaded egg prefab replaces this object.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;
using BakingCommon;
using LDFW.Tweener;

namespace KitchenScene{
    public class EggIngredientController : MonoBehaviour{

        #region references
        public KitchenScene.EggAnimController EggAnimController;

        public Transform EggFilter;
        public Transform EggShell;
        public Transform Egg;
        public Transform EggSeparator;
        public Transform Bowl;

        public bool IsBreakEnd;

        public ParticleSystem HintEffect;
        #endregion

        #region config

        public Vector3 breakEggShiftDistance;
        #endregion

        #region indicator
        // handles shaking
        public IndicationController indicationController;
        // handles idle timepoint
        public BaseInputDetector inputDetector;
        #endregion

        #region data

        private bool isFilter;
        private bool isStir;

        private bool isPlaying;

        /// <summary>
        /// Stays at -1 until Reset sets it to 0, so a click before Reset yields 0, which
        /// PlaySoundBreakEgg ignores.
        /// </summary>
        private int clickTimes = -1;

        private float currentHintTime = 2;

        private readonly string clickEggTimesName = "clickTimes";
        #endregion

        #region UNITY_HOOKS

        void Start() {
            IsBreakEnd = false;
            EventTriggerListener.Get (EggShell.gameObject).onClick = OnClickEgg;

            // -------------------- Shaking Indicator -------------------- 
            // Enable shaking logic.
            indicationController.Reset(indicationController.tweenerTarget, "03004");

            // -------------------- Idle Indicator -------------------- 
            inputDetector.InitActions(null, null, null, null, null, OnClickEgg);
        }
        #endregion

        /// <summary>
        /// isStir only hides the bowl; a false value leaves the bowl's active state unchanged, and
        /// the parameter is not stored in the isStir field.
        /// </summary>
        public void Reset(bool isFilter, bool isStir) {
            if(!isFilter) {
                EggFilter.gameObject.SetActive(false);
            }else {
                EggFilter.gameObject.SetActive(true);
            }

            if(isStir) {
                Bowl.gameObject.SetActive(false);
            }

            this.isFilter = isFilter;
            clickTimes = 0;
            IsBreakEnd = false;
            HintEffect.Play();
        }

        /// <summary>
        /// Also passed to inputDetector as its idle action, so the same lock and counter apply to
        /// automatic clicks.
        /// </summary>
        void OnClickEgg(PointerEventData eventData) {
            if(isPlaying) {
                return;
            }

            isPlaying = true;

            clickTimes++;
            StopHintEffect();

            // Filter mode ends on click 2; plain mode needs three clicks, since clickTimes > 2
            // first holds at 3.
            if((isFilter && clickTimes >= 2) || (!isFilter && clickTimes > 2)) {
                IsBreakEnd = true;
            }

            if(isFilter) {
                EggAnimController.BreakEggFilter (clickTimes);

                // if clicktimes>=2, no shaking shoukl to show
                if (clickTimes >= 2) {
                    // Stops the shaking indicator's countdown once the filter break is complete.
                    indicationController.isIndicationCountingDown = false;
                }
            } else {
                EggAnimController.BreakEgg (clickTimes);
            }

            PlaySoundBreakEgg (clickTimes);
            // Clears isPlaying after 0.5 s, the default delay; until then further clicks return
            // early.
            StartCoroutine(SetIsPlayingFalse());
        }

        void PlaySoundBreakEgg(int clickTimes) {
            // Only clicks 1 to 3 have sounds, e.g. clickTimes 2 plays "03005_2"; later clicks are
            // silent.
            if (clickTimes > 0 && clickTimes <= 3) {
                SoundManager.Instance.PlaySound ("03005_" + clickTimes.ToString (), 0.2f,true);
            } 
        }

        IEnumerator SetIsPlayingFalse(float delay = 0.5f) {
            yield return new WaitForSeconds (delay);
            isPlaying = false;
        }

        void StopHintEffect() {
            if(!HintEffect.isStopped) {
                HintEffect.Stop ();
            }
        }

        /// <summary>
        /// trans becomes the parent of the egg prefab created in plain mode; it is unused in filter
        /// mode.
        /// </summary>
        public void BreakEggEnd(Transform trans) {
            StartCoroutine (RemoveEggProps (trans));
        }

        /// <summary>
        /// Returns 1, the same value passed as the last argument to MoveOutProps, so a caller can
        /// wait that long.
        /// </summary>
        public float RemoveEggShell() {
            CommonFunctions.MoveOutProps(EggShell, Vector3.left, 2f, 1f);
            return 1f;
        }

        IEnumerator RemoveEggProps(Transform trans) {
            yield return new WaitForSeconds (1f);
            // eggshell move out
            CommonFunctions.MoveOutProps(EggShell, Vector3.up, 2f, 1f);
            // Waits one frame after starting the shell's move-out.
            yield return null;

            // filter
            if (isFilter) {
                // separated egg and egg yolk move out
                CommonFunctions.MoveOutProps(EggSeparator, Vector3.left, 2f, 1.5f);
                CommonFunctions.MoveOutProps(Egg, Vector3.left, 2f, 1.5f);
            } else {
                Transform egg = CommonFunctions.InstantiateResourceAtDefaultPosition ("KitchenScene/MixerStep/eggWhiteYolk");
                // Parenting to this object first gives the egg this object's pose through the
                // zeroed local values; the later SetParent keeps that world pose under trans.
                egg.SetParent (this.transform);
                egg.localPosition = Vector3.zero;
                egg.localEulerAngles = Vector3.zero;
                egg.localScale = Vector3.one;

                egg.SetParent (trans);
                egg.gameObject.SetActive (true);
                // hide egg
                this.gameObject.SetActive (false);
            }

        }

        public Transform GetResultEggWhite() {
            return EggAnimController.transform.Find ("jidan004");
        }

        public Transform GetResultEggYolk() {
            // Returns the parent of the "jidan04" child rather than the child itself; if the child
            // is missing, Find returns null and .parent throws.
            return EggAnimController.transform.Find ("jidan04").parent;
        }

        /// <summary>
        /// Moves the hint particles to the egg's place for the boil step; ResetEffectMixerStep does
        /// the same for the mixer step.
        /// </summary>
        public void ResetEffectBoilStep() {
            HintEffect.transform.localPosition = new Vector3 (-0.04f, 0.13f, 0.089f);
        }

        public void ResetEffectMixerStep() {
            HintEffect.transform.localPosition = new Vector3 (-0.017f, 0.17f, 0.089f);
        }
    }
}
