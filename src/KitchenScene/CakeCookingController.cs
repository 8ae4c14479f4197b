/*
 * Builds the cake recipe as four step coroutines held in list order: stir, baking, mixer, then
 * pastry molds. Each entry comes from the inherited LoadCookingStepControllerAndStartCookingStep
 * for one step location, with null for the remaining three arguments.
 */
using KitchenScene;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using BakingCommon;

namespace KitchenScene
{
    public class CakeCookingController : CookingController
    {
        public CakeCookingController()
        {
        }

        protected override void AddCookingStepsCoroutines()
        {
            // Assigning a fresh list means a repeated call yields exactly these four steps, not
            // eight.
            cookingStepCoroutineList = new List<IEnumerator>();
            cookingStepCoroutineList.Add(LoadCookingStepControllerAndStartCookingStep(stirControllerLocation,
                null, null, null));
            cookingStepCoroutineList.Add(LoadCookingStepControllerAndStartCookingStep(bakingStepControllerLocaltion,
                null, null, null));
            cookingStepCoroutineList.Add(LoadCookingStepControllerAndStartCookingStep(mixerStepControllerLocaltion,
                null, null, null));
            cookingStepCoroutineList.Add(LoadCookingStepControllerAndStartCookingStep(pastryMoldsControllerLocation,
                null, null, null));
        }
    }
}
