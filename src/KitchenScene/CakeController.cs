/*
 * Gives a cake its bake animation. InitBakingTweener gathers every tween component on
 * cakeLiquidIngredient and then on cakeTransform, sets each one's duration to the given bake time
 * and returns them in a single list.
 */
using System.Collections.Generic;
using LDFW.Tweener;
using UnityEngine;
using UnityEngine.UI;
using BakingCommon;
using System;
using Random = System.Random;

namespace KitchenScene
{
    public class CakeController : MonoBehaviour, IBakingModel
    {
        public Transform cakeLiquidIngredient;

        public Transform cakeTransform;

        /// <summary>
        /// The list holds the ingredient tweens first, then the cake tweens. Durations are changed
        /// on the components themselves, so a later call overwrites them.
        /// </summary>
        public List<LDFWTweenBase> InitBakingTweener(float durationTime)
        {
            List<LDFWTweenBase> tweenBaseList = new List<LDFWTweenBase>();
            LDFWTweenBase[] ingredientTween = cakeLiquidIngredient.GetComponents<LDFWTweenBase>();
            LDFWTweenBase[] cakeTween = cakeTransform.GetComponents<LDFWTweenBase>();

            foreach (LDFWTweenBase tweenBase in ingredientTween)
            {
                tweenBaseList.Add(tweenBase);
                tweenBase.duration = durationTime;
            }

            foreach (LDFWTweenBase tweenBase in cakeTween)
            {
                tweenBaseList.Add(tweenBase);
                tweenBase.duration = durationTime;
            }

            return tweenBaseList;
        }
    }
}
