/*
 * Drives one cookie in the molds step through its child named "ingredient". The ingredient fills
 * the mold by first scaling up and then rising, is tinted while baking, and gets a freshly loaded
 * material when baking ends. Awake builds both fill tweens, which SetPastryMoldsLevel scrubs and
 * InitPastryModlesLevel can copy from another cookie. InitPourOutModel adds a collider, a
 * kinematic rigidbody and a PourOutModel that calls OnDragTarget. That callback detaches the
 * ingredient and lets physics drop it while it shrinks.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using LDFW.Tweener;
using System;
using BakingCommon;

namespace KitchenScene
{
    public class PastryMoldsCookieController : MonoBehaviour, IPastryMoldsPastry, IBakingModels,IPourOutModel
    {
        public Transform ingredient;
        public LDFWTweenPosition ingredientPositionTweener;
        public LDFWTweenScale ingredientScaleTweener;

        private float pastryMoldsLevel;

        private Transform initialParent;
        private Transform ingredientParent;

        private void Awake()
        {
            // Awake requires a direct child named "ingredient"; the tweeners are reused if present
            // and added otherwise.
            ingredient = transform.Find("ingredient");
            ingredientPositionTweener = ingredient.GetComponent<LDFWTweenPosition>();
            if ( ingredientPositionTweener == null )
            {
                ingredientPositionTweener = ingredient.gameObject.AddComponent<LDFWTweenPosition>();
            }

            ingredientScaleTweener = ingredient.GetComponent<LDFWTweenScale>();
            if ( ingredientScaleTweener == null )
            {
                ingredientScaleTweener = ingredient.gameObject.AddComponent<LDFWTweenScale>();
            }

            // The position tween runs from the origin to the ingredient's authored local position
            // over 2. The scale tween runs from zero to (1,-1,1), so the filled ingredient keeps a
            // negative Y scale.
            ingredientPositionTweener.Init(Vector3.zero, ingredient.localPosition, 2, 0, false);
            ingredientScaleTweener.Init(Vector3.zero, new Vector3(1, -1, 1), 2, 0, false);

        }

        public void InitPastryMoldsReset ( Transform resultP )
        {
        }

        public void InitPastryMoldsReset(Transform resultP, int pastryIndex)
        {
        }

        /// <summary>
        /// Copies the from, to, duration and delay of the target cookie's two tweens so this cookie
        /// fills the same way. A target without this component logs an error and leaves the tweens
        /// unchanged.
        /// </summary>
        public void InitPastryModlesLevel(Transform mimicTarget)
        {
            var script = mimicTarget.GetComponent<PastryMoldsCookieController>();

            if(script == null)
            {
                DebugLogger.LogError("PastryMoldsCookieController cannot mimic a target that doens't implement PastryMoldsCookieController");
                return;
            }

            if ( ingredientPositionTweener != null )
            {
                var oldTweener = script.ingredientPositionTweener;
                ingredientPositionTweener.Init(oldTweener.fromValue, oldTweener.toValue, oldTweener.duration, oldTweener.startDelay, false);
            }

            if ( ingredientScaleTweener != null )
            {
                var oldTweener = script.ingredientScaleTweener;
                ingredientScaleTweener.Init(oldTweener.fromValue, oldTweener.toValue, oldTweener.duration, oldTweener.startDelay, false);
            }
        }

        /// <summary>
        /// The first half of the level drives scale and the second half drives height. For example,
        /// 0.25 gives scale point 0.5 and position 0, while 0.75 gives scale 1 and position 0.5.
        /// Values are passed on without clamping.
        /// </summary>
        public void SetPastryMoldsLevel ( float percentage )
        {
            pastryMoldsLevel = percentage;
            if ( pastryMoldsLevel <= 0.5f )
            {
                ingredientScaleTweener.SetToPercentagePoint(pastryMoldsLevel / 0.5f);
                ingredientPositionTweener.SetToPercentagePoint(0);
            }
            else
            {
                ingredientScaleTweener.SetToPercentagePoint(1);
                ingredientPositionTweener.SetToPercentagePoint((pastryMoldsLevel - 0.5f) / 0.5f);
            }
        }

        public float GetPastryMoldsLevel()
        {
            return pastryMoldsLevel;
        }

        public List<LDFWTweenBase> InitBakingTweener(float durationTime, bool isBehindFirstLine)
        {
            LDFWTweenColor tweenerColor = ingredient.gameObject.AddComponent<LDFWTweenColor>();
            // The tint runs from (216,218,120) to (244,177,75) on the shader's "_Color" property
            // and ends 0.1 before durationTime, so the material swap fires just before the full
            // bake time. The tween is returned so the caller can drive it.
            tweenerColor.InitWithEndEvent(new Vector3(216, 218, 120), new Vector3(244,177,75), durationTime - 0.1f, 0, OnBakingTweenerEnd, false);
            tweenerColor.useShader = true;
            tweenerColor.shaderColorKey = "_Color";
            return new List<LDFWTweenBase>()
            {
                tweenerColor
            };
        }

        private void OnBakingTweenerEnd()
        {
            // The first 11 characters of the GameObject name select the material, so a shorter
            // name throws. The loaded material is instantiated, so the assigned copy is separate
            // from the asset.
            var materialName = this.gameObject.name.Substring(0, 11);
            ingredient.gameObject.GetComponent<MeshRenderer>().material =
                Instantiate(Resources.Load("KitchenScene/BakingStep/CookieMaterial/" + materialName)) as Material;
        }

        public void InitPourOutModel( Action onDragTargetEnd,Collider target, Vector3 dropPoint, Transform ingredientParent )
        {
            initialParent = this.transform.parent;
            this.ingredientParent = ingredientParent;

            gameObject.AddComponent<MeshCollider>();

            // The rigidbody starts kinematic so the ingredient stays in the mold until
            // OnDragTarget releases it.
            Rigidbody rigid = ingredient.gameObject.AddComponent<Rigidbody>();
            rigid.isKinematic = true;

            // PourOutModel receives OnDragTarget as its drag callback, together with the caller's
            // end callback, target, drop point and ingredient parent.
            gameObject.AddComponent<PourOutModel>().Reset( OnDragTarget, onDragTargetEnd , target, dropPoint, new Vector3(-30 , 0 , 0), ingredientParent );
        }

        public void OnDragTarget ()
        {
            // The world position is kept while reparenting, so the ingredient does not jump when
            // it leaves the cookie.
            ingredient.SetParent(ingredientParent, true);
            MeshCollider mc = ingredient.gameObject.AddComponent<MeshCollider>();
            // Unity requires a convex mesh collider on a non-kinematic rigidbody, which the next
            // lines enable.
            mc.convex = true;

            Rigidbody rigid = ingredient.GetComponent<Rigidbody>();
            rigid.isKinematic = false;


            // Following the Init argument order, the ingredient shrinks from its current scale to
            // 0.7 of (1,-1,1) over 0.1 after a 0.2 delay.
            ingredient.gameObject.AddComponent<LDFWTweenScale>().InitAutoDestroyComponent(ingredient.localScale,
                new Vector3(1,-1,1) * 0.7f, 0.1f, 0.2f, true, true);

            Singleton<SoundManager>.Instance.PlaySound("05016", 0.2f, true, false, false);
            // The cookie returns to the parent it had when InitPourOutModel ran.
            transform.SetParent(initialParent);
        }
    }


}
