/*
 * Drives one pudding cup through filling, baking, pouring out, plating and chilling. Awake gives
 * each of two child layers, buding01 for the extra ingredient and buding02 for the pudding, a
 * position and a scale tween, and a fill level from 0 to 1 is a point along them. Baking swaps
 * shaders and spawns a separate pudding model that fades in while both layers fade out, and
 * pouring out releases that model as a physics body. puddingIndex, set when the extra ingredient
 * loads, picks later materials, and puddingResultTransform must exist before OnDragTarget or
 * BakingCleanup run.
 */
using System.Collections.Generic;
using BakingCommon;
using DG.Tweening;
using LDFW.Tweener;
using UnityEngine;

namespace KitchenScene
{
    public class PuddingContainerController : MonoBehaviour, IBakingModels, IBakingEnd, IPourOutModel, IFreezerModel
    {
        public Collider selfCollider;
        public Transform extraIngredientTransform;
        public Transform puddingTransform;
        public bool isInPlate = false;
        public Transform animatedPuddingTransform;
        public Transform shadow;
        /// <summary>
        /// Tween endpoints: a level of 0 maps to an Empty position and 1 to a Full one, and both
        /// layers end at the same height of 0.0641.
        /// </summary>
        private Vector3 extraEmptyPosition = new Vector3(0f, 0f, 0f);
        private Vector3 extraFullPosition = new Vector3(0f, 0.0641f, 0f);
        private Vector3 puddingEmptyPosition = new Vector3(0f, 0.0147f, 0f);
        private Vector3 puddingFullPosition = new Vector3(0f, 0.0641f, 0f);
        private LDFWTweenPosition extraTweenPosition;
        private LDFWTweenScale extraTweenScale;
        private LDFWTweenPosition puddingTweenPosition;
        private LDFWTweenScale puddingTweenScale;
        public Transform puddingResultTransform;

        public Animator puddingResultTransformAnimator;

        private SkinnedMeshRenderer puddingResultRenderer;

        private Material containerMaterial;
        private Material mat;

        /// <summary>
        /// Index passed to LoadExtraIngredient. It is appended to "buding" in resource paths during
        /// baking and in LoadAnimatedPudding, and it stays 0 if LoadExtraIngredient never ran.
        /// </summary>
        private int puddingIndex;

        void Awake()
        {
            // Children are found by name, so renaming buding01, buding02 or shadow in the prefab
            // breaks these lookups.
            extraIngredientTransform = transform.Find("buding01");
            puddingTransform = transform.Find("buding02");
            shadow = transform.Find("shadow");
            shadow.localScale = Vector3.one * 0.23f;
            SwitchShadow(false);
            // Reading .material gives this renderer its own material instance, so the shader swaps
            // here and in InitBakingTweener affect only this cup.
            containerMaterial = GetComponent<MeshRenderer>().material;
            containerMaterial.shader = Shader.Find("Talmenix/Cutout/Color Soft Edge Unlit");
            containerMaterial.SetFloat("Cutoff", 0.9f);
            // Only cups with a buding01 child get fill tweens, and Start checks the same condition
            // before setting levels.
            if (extraIngredientTransform != null)
            {
                puddingTransform.gameObject.SetActive(true);

                // The tweens are created with the last flag false, unlike the true passed once
                // filling actually starts in LoadExtraIngredient and LoadPudding.
                extraTweenPosition = extraIngredientTransform.gameObject.AddComponent<LDFWTweenPosition>()
                    .Init(extraEmptyPosition, extraFullPosition,
                        0.5f, 0, false) as LDFWTweenPosition;
                extraTweenScale = extraIngredientTransform.gameObject.AddComponent<LDFWTweenScale>()
                    .Init(new Vector3(0.8f, 0f, 0.8f), Vector3.one,
                        0.5f, 0, false) as LDFWTweenScale;
                puddingTweenPosition = puddingTransform.gameObject.AddComponent<LDFWTweenPosition>()
                        .Init(puddingEmptyPosition, puddingFullPosition,
                            0.5f, 0, false) as LDFWTweenPosition;
                // The pudding layer starts narrower than the extra layer: (0.8, 0, 0.8) times 0.8
                // gives (0.64, 0, 0.64).
                puddingTweenScale = puddingTransform.gameObject.AddComponent<LDFWTweenScale>()
                    .Init(new Vector3(0.8f, 0f, 0.8f) * 0.8f, Vector3.one,
                        0.5f, 0, false) as LDFWTweenScale;
                // Both layers end up hidden, the extra layer by its disabled renderer and the
                // pudding layer by deactivation, until their TurnOn methods run.
                extraIngredientTransform.GetComponent<MeshRenderer>().enabled = false;
                puddingTransform.gameObject.SetActive(false);
            }
        }

        void Start()
        {
            if (extraIngredientTransform != null)
            {
                // Both layers start at a level of 0.0001, near their empty pose.
                SetExtraLevel(0.0001f);
                SetPuddingLevel(0.0001f);
            }
        }

        /// <summary>
        /// The level is clamped, so 1.5 gives the full pose and -0.2 the empty one. Position and
        /// scale always move together.
        /// </summary>
        public void SetExtraLevel(float level)
        {
            level = Mathf.Clamp(level, 0f, 1f);
            extraTweenPosition.SetToPercentagePoint(level);
            extraTweenScale.SetToPercentagePoint(level);
        }

        public void SetPuddingLevel(float level)
        {
            level = Mathf.Clamp(level, 0f, 1f);
            puddingTweenPosition.SetToPercentagePoint(level);
            puddingTweenScale.SetToPercentagePoint(level);
        }

        public void LoadExtraIngredient(float time, float delay, int extraIngredientIndex)
        {
            // With index 2 this loads "KitchenScene/PuddingStep/buding2_Transparent". The index is
            // also kept in puddingIndex for the baking material.
            var material = Resources.Load("KitchenScene/PuddingStep/buding" + extraIngredientIndex + "_Transparent") as Material;
            extraIngredientTransform.GetComponent<MeshRenderer>().material = material;
            extraIngredientTransform.GetComponent<MeshRenderer>().enabled = false;
            puddingIndex = extraIngredientIndex;
            // Invoke looks up the method by its name string, so renaming
            // TurnOnExtraIngredientTransform silently stops the layer from appearing. The tweens
            // below use the same delay.
            Invoke("TurnOnExtraIngredientTransform", delay);
            extraTweenPosition.Init(extraEmptyPosition, extraFullPosition,
                time, delay, true);
            extraTweenScale.Init(new Vector3(0.8f, 0f, 0.8f), Vector3.one,
                time, delay, true);
        }

        /// <summary>
        /// Replaces Awake's pudding tweens with a one-second version whose start scale is (0.9, 0,
        /// 0.9) instead of (0.64, 0, 0.64).
        /// </summary>
        public void InitPuddingTweeners()
        {
            puddingTweenPosition.Init(puddingEmptyPosition, puddingFullPosition,
                1f, 0f, false);
            puddingTweenScale.Init(new Vector3(0.9f, 0f, 0.9f), Vector3.one,
                1f, 0f, false);
        }

        public void LoadPudding(float time, float delay)
        {
            // The tween waits for the same delay that makes the layer visible, so it grows in view.
            Invoke("TurnOnPuddingTransform", delay);
            puddingTweenPosition.Init(puddingEmptyPosition, puddingFullPosition,
                time, delay, true);
            puddingTweenScale.Init(new Vector3(0.9f, 0f, 0.9f), Vector3.one,
                time, delay, true);
            Destroy(selfCollider);
        }

        public bool IsFull()
        {
            // This compares to exactly 1, so a tween at 0.999 still counts as not full.
            return puddingTweenPosition.GetCurrentPercentage() == 1;
        }

        public bool IsExtraIngredientFull()
        {
            return extraTweenPosition.GetCurrentPercentage() == 1;
        }

        /// <summary>
        /// Returns three color tweens for the caller to run: the spawned pudding model fades in,
        /// and the extra and pudding layers fade out. isBehindFirstLine picks the "- 2" and "- 3"
        /// shader variants instead of the plain and "- 1" ones.
        /// </summary>
        public List<LDFWTweenBase> InitBakingTweener(float durationTime, bool isBehindFirstLine)
        {
            var list = new List<LDFWTweenBase>();
            if (isBehindFirstLine)
            {
                containerMaterial.shader = Shader.Find("Talmenix/Unlit/Color Transparentt - 2");
                containerMaterial.SetFloat("Cutoff", 0.9f);
            }
            else
            {
                containerMaterial.shader = Shader.Find("Talmenix/Unlit/Color Transparentt");
                containerMaterial.SetFloat("Cutoff", 0.9f);
            }

            puddingResultTransform = CommonFunctions.InstantiateResourceAtDefaultPosition(
                "KitchenScene/PuddingStep/Pudding");
            puddingResultTransform.SetParent(transform);
            puddingResultTransform.localPosition = new Vector3(0, 0.0638f, 0);
            puddingResultTransform.localEulerAngles = new Vector3(180f, 0, 0);
            puddingResultTransform.localScale = Vector3.one;
            puddingResultRenderer = puddingResultTransform.Find("dj_buding").GetComponent<SkinnedMeshRenderer>();
            // The loaded material is copied, so the alpha and shader changes below stay off the
            // shared asset.
            puddingResultRenderer.material = Instantiate(Resources.Load("KitchenScene/PuddingStep/buding" + puddingIndex) as Material);
            if (isBehindFirstLine)
            {
                puddingResultRenderer.material.shader = Shader.Find("Talmenix/Unlit/Color Transparentt - 3");
                // Alpha starts at 0, so the model is invisible until the color tween drives it.
                puddingResultRenderer.material.SetColor("_Color", new Color(1, 1, 1, 0));
            }
            else
            {
                puddingResultRenderer.material.shader = Shader.Find("Talmenix/Unlit/Color Transparentt - 1");
                puddingResultRenderer.material.SetColor("_Color", new Color(1, 1, 1, 0));
            }

            var colorTween = puddingResultTransform.Find("dj_buding").gameObject.AddComponent<LDFWTweenColor>();
            // Alpha values are on a 0 to 255 scale, so the model fades from half to full opacity.
            colorTween.alphaFromValue = 128;

            colorTween.alphaToValue = 255;
            colorTween.useShader = true;
            colorTween.shaderColorKey = "_Color";
            // RGB is 255 at both ends, so only alpha changes. When the fade ends, the model
            // switches to an opaque texture shader.
            colorTween.InitWithEndEvent(new Vector3(255, 255, 255),
                new Vector3(255, 255, 255),
                durationTime, 0, () =>
                {
                    puddingResultRenderer.material.shader = Shader.Find("Talmenix/Unlit/Color Texture");
                });
            list.Add(colorTween);
            if (isBehindFirstLine)
            {
                extraIngredientTransform.GetComponent<Renderer>().material.shader =
                    Shader.Find("Talmenix/Unlit/Color Transparentt - 3");
            }
            else
            {
                extraIngredientTransform.GetComponent<Renderer>().material.shader =
                    Shader.Find("Talmenix/Unlit/Color Transparentt - 1");
            }

            // Material colors run from 0 to 1, so they are multiplied by 255 to match the tween's
            // scale. Each layer fades from its current color to alpha 0.
            list.Add(extraIngredientTransform.gameObject.AddComponent<LDFWTweenColor>().Init(
                (Vector4) (
                    extraIngredientTransform.GetComponent<Renderer>().material.color * 255), new Vector4(255, 255, 255, 0),
                durationTime, 0f, false));

            puddingTransform.GetComponent<MeshRenderer>().material.shader =
                Shader.Find("Talmenix/Cutout/Color Soft Edge Unlit");
            if (isBehindFirstLine)
            {
                puddingTransform.GetComponent<Renderer>().material.shader =
                    Shader.Find("Talmenix/Unlit/Color Transparentt - 3");
            }
            else
            {
                puddingTransform.GetComponent<Renderer>().material.shader =
                    Shader.Find("Talmenix/Unlit/Color Transparentt - 1");
            }

            list.Add(puddingTransform.gameObject.AddComponent<LDFWTweenColor>().Init(
                (Vector4) (puddingTransform.GetComponent<Renderer>().material.color * 255), new Vector4(255, 255, 255, 0),
                durationTime, 0f, false));
            return list;
        }

        private void TurnOnExtraIngredientTransform()
        {
            extraIngredientTransform.GetComponent<MeshRenderer>().enabled = true;
        }

        public void TurnOnPuddingTransform()
        {
            puddingTransform.gameObject.SetActive(true);
        }

        public void SwitchShadow(bool state)
        {
            shadow.gameObject.SetActive(state);
        }

        /// <summary>
        /// Removes both fill layers and the result model's color tween but keeps the model itself,
        /// so it must run after InitBakingTweener.
        /// </summary>
        public void BakingCleanup()
        {
            Destroy(extraIngredientTransform.gameObject);
            Destroy(puddingTransform.gameObject);
            Destroy(puddingResultTransform.Find("dj_buding").GetComponent<LDFWTweenBase>());
        }

        public void OnBakingPuddingEnd()
        {
            puddingResultRenderer.material.shader = Shader.Find("Talmenix/Unlit/Texture");
        }

        /// <summary>
        /// Saved by InitPourOutModel and used in OnDragTarget to return the cup and to reparent the
        /// pudding.
        /// </summary>
        Transform pourOutStepInitialParent;
        Transform pourOutDessertResultParent;

        public void InitPourOutModel(System.Action onDragTargetEnd, Collider target, Vector3 dropPoint,
            Transform ingredientParent)
        {
            pourOutStepInitialParent = transform.parent;
            GetComponent<Collider>().enabled = true;
            pourOutDessertResultParent = ingredientParent;
            // OnDragTarget is passed alongside the caller's onDragTargetEnd, so the cup's own
            // release handling runs through PourOutModel.
            gameObject.AddComponent<PourOutModel>().Reset(OnDragTarget, onDragTargetEnd, target, dropPoint,
                new Vector3(-30f, 0f, 0f), ingredientParent);
        }

        public void OnDragTarget()
        {
            // The cup stops taking hits, and the pudding gets its own box collider and a
            // non-kinematic rigidbody, so it falls under physics into pourOutDessertResultParent.
            transform.GetComponent<BoxCollider>().enabled = false;
            var boxCollider = puddingResultTransform.gameObject.AddComponent<BoxCollider>();
            boxCollider.size = new Vector3(0.1f, 0.07f, 0.1f);
            boxCollider.center = new Vector3(0, 0.03f, 0f);
            var rigidbody = puddingResultTransform.gameObject.AddComponent<Rigidbody>();
            puddingResultTransform.SetParent(pourOutDessertResultParent);
            rigidbody.isKinematic = false;
            Singleton<SoundManager>.Instance.PlaySound("03038");
            // The shake only plays if LoadAnimatedPudding assigned the animator. A model spawned
            // by InitBakingTweener leaves it unset, so ShakePudding does nothing.
            Invoke("ShakePudding", 0.3f);
            transform.SetParent(pourOutStepInitialParent);
        }

        public void HiddenInLeftSide()
        {
            transform.localPosition = new Vector3(0.66f, 0.74f, 0.51f);
            isInPlate = false;
        }

        public void FlyToPlate()
        {
            // The path runs from the current spot to (-0.184, 0.740, 0.516), at the same height
            // HiddenInLeftSide uses, then straight down to 0.479 over one second.
            var position = transform.localPosition;
            Vector3[] path =
            {
                position,
                new Vector3(-0.184f, 0.740f, 0.516f),
                new Vector3(-0.184f, 0.479f,0.516f)
            };

            transform.DOLocalPath(path, 1f, PathType.Linear, PathMode.Full3D, 10)
                .SetEase(Ease.OutCubic);
            // isInPlate is set as soon as the tween starts, not when it finishes.
            isInPlate = true;
        }

        public void LoadAnimatedPudding()
        {
            // Every existing child, including the layers and shadow, moves up to the grandparent,
            // so the cup needs a parent with a parent. The loop always takes child 0 because
            // reparenting shrinks childCount.
            while (transform.childCount > 0)
            {
                transform.GetChild(0).SetParent(transform.parent.parent);
            }

            var material = Resources.Load("KitchenScene/PuddingStep/buding" + puddingIndex) as Material;
            puddingResultTransform = CommonFunctions.InstantiateResourceAtDefaultPosition(
                "KitchenScene/PuddingStep/Pudding");
            puddingResultTransform.SetParent(transform);
            puddingResultTransform.localPosition = new Vector3(0, 0.06768f, 0);
            puddingResultTransform.localScale = Vector3.one;
            puddingResultTransform.localEulerAngles = new Vector3(180f, 0, 0);
            puddingResultTransformAnimator = puddingResultTransform.GetComponent<Animator>();
            // The shared material asset is used here without copying, unlike the baking path.
            puddingResultTransform.Find("dj_buding").GetComponent<SkinnedMeshRenderer>().material = material;
        }

        public void ShakePudding()
        {
            if (puddingResultTransformAnimator != null)
            {
                puddingResultTransformAnimator.SetTrigger("shake");
                Singleton<SoundManager>.Instance.PlaySound("03039");
            }
        }

        public void ClickShakePudding()
        {
            if (puddingResultTransformAnimator != null)
            {
                puddingResultTransformAnimator.SetTrigger("click");
            }
        }

        public void OnRefrigenerationStart()
        {
            // The copied ice material starts at _Level 0. SetRefrigenerationLevel needs this call
            // first, because mat is only assigned here.
            mat = Instantiate(Resources.Load("KitchenScene/FreezerStep/budingbeiIceMaterial0") as Material);
            GetComponent<MeshRenderer>().material = mat;
            mat.SetFloat("_Level", 0);
        }

        public void SetRefrigenerationLevel(float level)
        {
            mat.SetFloat("_Level", level);
        }

        public void OnRefrigerationEnd()
        {
            // The final ice material replaces mat, so later SetRefrigenerationLevel calls no
            // longer change what the cup shows.
            GetComponent<MeshRenderer>().material =
                Instantiate(Resources.Load("KitchenScene/FreezerStep/budingbeiIceMaterial") as Material);
        }

        public void OnRefrigerationEndDisplay()
        {
            // Each call adds another effect instance as a child, 0.101 above the cup's origin.
            var refrigirationEndDisplay =
                Instantiate(Resources.Load("KitchenScene/FreezerStep/布丁冒冷气") as GameObject).transform;
            refrigirationEndDisplay.SetParent(transform);
            refrigirationEndDisplay.localPosition = new Vector3(0, 0.101f, 0f);
            refrigirationEndDisplay.localEulerAngles = new Vector3(-90, 0, 0);
            refrigirationEndDisplay.localScale = Vector3.one;
        }
    }
}
