/*
 * Builds the bread recipe as four step coroutines held in list order: mixer, dough air holes,
 * baking, then brushing. Each entry comes from the inherited
 * LoadCookingStepControllerAndStartCookingStep for one step location, with null for its other
 * three arguments.
 */
using KitchenScene;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using BakingCommon;

namespace KitchenScene
{
    public class BreadCookingController : CookingController
    {
        public BreadCookingController()
        {
        }

        protected override void AddCookingStepsCoroutines()
        {
            // A new list is made on each call, so calling this again replaces the steps instead of
            // duplicating them.
            cookingStepCoroutineList = new List<IEnumerator>();
            cookingStepCoroutineList.Add(LoadCookingStepControllerAndStartCookingStep(mixerStepControllerLocaltion,
                null, null, null));
            cookingStepCoroutineList.Add(LoadCookingStepControllerAndStartCookingStep(doughAirHoleStepControllerLocaltion,
                null, null, null));
            cookingStepCoroutineList.Add(LoadCookingStepControllerAndStartCookingStep(bakingStepControllerLocaltion,
                null, null, null));
            cookingStepCoroutineList.Add(LoadCookingStepControllerAndStartCookingStep(brushStepControllerLocation,
                null, null, null));
        }
    }
}
