/*
 * Controls an egg tart mold in two phases, filling and baking. During filling, a result plane is
 * raised to a fill level between 0 and 1 by placing its position tweener at that fraction.
 * InitPastryMoldsReset must run first, since it sets the plane and fetches the tweener that the
 * other level methods use. During baking, a product model fades in through a color tweener. When
 * that fade ends, a stored scale tween shrinks the model from a height of 1.8 back to 1.
 */
using System.Collections.Generic;

using UnityEngine;

namespace KitchenScene
{
    using LDFW.Tweener;

    public class EggTartController : MonoBehaviour, IPastryMoldsPastry, IBakingModels
    {
        public Transform resultPlane;
        
        private float pastryMoldsLevel;
        public LDFWTweenPosition resultPlanePositionTweener;

        private LDFWTweenBase tweenerScale;

        public void InitPastryMoldsReset(Transform resultP)
        {
            this.resultPlane = resultP;
            this.resultPlane.parent = this.transform;
            this.resultPlane.localPosition = new Vector3(0f, 0.0455f, 0f);
            this.resultPlane.localEulerAngles = Vector3.zero;
            this.resultPlane.localScale = Vector3.one * 0.011f;

            // This is null if the plane has no LDFWTweenPosition, and both level methods would
            // then fail.
            this.resultPlanePositionTweener = this.resultPlane.GetComponent<LDFWTweenPosition>();

            // The level starts at 0, so the plane sits at the tweener's starting point.
            this.SetPastryMoldsLevel(0);
        }

        public void InitPastryModlesLevel(Transform mimicTarget)
        {
            var target = mimicTarget.GetComponent<EggTartController>();
            if (target == null)
            {
                DebugLogger.LogError("Cannot mimic a target that doesn't have the same script");
                return;
            }

            // Only the tween range and timing are copied from the other tart, not its current
            // level.
            this.resultPlanePositionTweener.Init(target.resultPlanePositionTweener.fromValue,
                target.resultPlanePositionTweener.toValue,
                target.resultPlanePositionTweener.duration,
                target.resultPlanePositionTweener.startDelay, false);
        }

        public float GetPastryMoldsLevel()
        {
            return this.pastryMoldsLevel;
        }

        public void SetPastryMoldsLevel(float percentage)
        {
            // For example, 1.4 becomes 1 and -0.2 becomes 0, and the plane is placed that fraction
            // of the way from fromValue to toValue.
            this.pastryMoldsLevel = Mathf.Clamp(percentage, 0, 1);
            this.resultPlanePositionTweener.SetToPercentagePoint(this.pastryMoldsLevel);
        }

        public List<LDFWTweenBase> InitBakingTweener(float durationTime, bool isBehindFirstLine)
        {
            var bakingModel = CommonFunctions.InstantiateResourceAtDefaultPosition("KitchenScene/BakingStep/EggTartModel/EggTartProduct");
            bakingModel.GetComponent<MeshRenderer>().material.shader = Shader.Find("Talmenix/Unlit/Color Transparentt");
            
            // The model stays hidden during setup and is shown only after its starting alpha is
            // applied, so it never flashes at full opacity.
            bakingModel.gameObject.SetActive(false);
            bakingModel.SetParent(this.transform);

            var targetScale = new Vector3(1f, 1.8f, 1f);
            bakingModel.localPosition = new Vector3(0f, 0.033f, 0f);
            bakingModel.localScale = targetScale;

            // The tween is stored so that OnBakingTweenerEnd can start it with PlayWithDelay once
            // the fade ends.
            this.tweenerScale = bakingModel.gameObject.AddComponent<LDFWTweenScale>().Init(targetScale, Vector3.one, 2f, 0.5f, false);

            var colorTweener = bakingModel.gameObject.AddComponent<LDFWTweenColor>();
            colorTweener.alphaFromValue = 0f;
            colorTweener.alphaToValue = 255f;
            colorTweener.useShader = true;
            colorTweener.shaderColorKey = "_Color";
            // The RGB from and to values are equal, so only alpha changes, from 0 to 255. The fade
            // is 0.1 s shorter than the bake, so a 3 s bake fades in over 2.9 s.
            colorTweener.InitWithEndEvent(new Vector3(255f, 255f, 255f), new Vector3(255f, 255f, 255f), durationTime - 0.1f, 0, OnBakingTweenerEnd, false);

            bakingModel.GetComponent<Renderer>().material.SetColor(colorTweener.shaderColorKey, new Color(255, 255, 255, colorTweener.alphaFromValue));
            

            bakingModel.gameObject.SetActive(true);

            // Only the fade is returned, because the scale tween is started by the fade's end
            // event rather than by the caller.
            return new List<LDFWTweenBase>
            {
                colorTweener
            };
        }

        private void OnBakingTweenerEnd()
        {
            // The field is null if InitBakingTweener has not run.
            if (this.tweenerScale != null)
            {
                this.tweenerScale.PlayWithDelay();
            }
        }
    }
}
