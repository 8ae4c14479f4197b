/*
 * Brushes cream onto a cake and reports the cream layer's growth as a pastry-mold level. On Awake
 * it finds the child named NaiYou and attaches a scale tween from zero to full size over 0.3
 * seconds. SetPastryMoldsLevel and GetPastryMoldsLevel set and read that tween's percentage. The
 * brush point can be fixed to targetBrushPosition instead of following the mouse. A brush sound
 * starts when the base UV lookup returns an x other than -1.
 */
using LDFW.Tweener;
using UnityEngine;

namespace KitchenScene
{
    /// <summary>
    /// 奶油蛋糕坯控制器
    /// </summary>
    public class CakeBrushIngredientController : BrushIngredientController, IPastryMoldsPastry
    {
        public Transform pastryMoldResult;
        public Material resultMaterial;
        protected LDFW.Tweener.LDFWTweenScale resultScaleTweener;
        public Vector2 targetBrushPosition = Vector3.zero;
        public bool useFixedBrushPoint = true;
        public bool Hit = false;

        public AudioSource brushSound;
        
        protected void Awake()
        {
            base.Awake();
            pastryMoldResult = transform.Find("NaiYou");
            resultScaleTweener = pastryMoldResult.gameObject.AddComponent<LDFWTweenScale>().Init(Vector3.zero, Vector3.one, 0.3f, 0) as LDFWTweenScale;
        }
        
        protected override void Update()
        {
            base.Update();
        }

        protected override Vector3 GetMousePosition()
        {
            if (this.useFixedBrushPoint)
            {
                // The Vector2 is returned as a screen position with a z of 0.
                return this.targetBrushPosition;
            }
            return Input.mousePosition;
        }

        public float GetPastryMoldsLevel()
        {
            return resultScaleTweener.GetCurrentPercentage();
        }

        public void InitPastryModlesLevel(Transform mimicTarget)
        {
            
        }

        public void InitPastryMoldsReset(Transform result)
        {
            
        }

        public void SetPastryMoldsLevel(float percentage)
        {
            // Clamped so the layer is never exactly empty or full; 1.5 becomes 0.99 and 0 becomes
            // 0.01.
            resultScaleTweener.SetToPercentagePoint(Mathf.Clamp(percentage, 0.01f, 0.99f));
        }

        public override void SetToFinished()
        {
            // Replaces the target renderer's whole material with resultMaterial.
            _targetMeshRenderer.material = resultMaterial;
        }

        protected override Vector2 GetUVCoordOnTargetMesh(Ray ray, float distance = 10)
        {
            var result = base.GetUVCoordOnTargetMesh(ray, distance);
            // The sound starts only when it is not already playing, so repeated hits in
            // consecutive frames do not restart it.
            if (result.x != -1 && brushSound != null && !brushSound.isPlaying)
            {
                brushSound.Play();
            }
            return result;
        }
        
    }
}
