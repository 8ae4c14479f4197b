/*
 * Builds the cookie recipe as four step coroutines in list order: stir, pastry molds, baking, then
 * pour out. Each one comes from the inherited LoadCookingStepControllerAndStartCookingStep for a
 * step location, with the other three arguments left null.
 */
using KitchenScene;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using BakingCommon;

namespace KitchenScene
{
    public class CookieCookingController : CookingController
    {
        public CookieCookingController()
        {
        }

        protected override void AddCookingStepsCoroutines()
        {
            // This uses the same stir and pastry-mold locations as the cake recipe, but the molds
            // come before baking here. The fresh list means a second call replaces the steps.
            cookingStepCoroutineList = new List<IEnumerator>();
            cookingStepCoroutineList.Add(LoadCookingStepControllerAndStartCookingStep(stirControllerLocation,
                null, null, null));
            cookingStepCoroutineList.Add(LoadCookingStepControllerAndStartCookingStep(pastryMoldsControllerLocation,
                null, null, null));
            cookingStepCoroutineList.Add(LoadCookingStepControllerAndStartCookingStep(bakingStepControllerLocaltion,
                null, null, null));
            cookingStepCoroutineList.Add(LoadCookingStepControllerAndStartCookingStep(pourOutStepControllerLocaltion,
                null, null, null));
        }
    }
}
