/*
 * Gives CookingController the egg tart steps in run order: stir, egg tart shaping, pastry molds,
 * baking and extra ingredient controllers, each with null start, end and callback actions.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Talmenix.baking;
using BakingCommon;

namespace KitchenScene
{
    public class EggTartCookingController : CookingController
    {
        protected override void AddCookingStepsCoroutines()
        {
            // Replacing the list on each call keeps a restart from reusing iterators an earlier
            // run already consumed.
            cookingStepCoroutineList = new List<IEnumerator>();

            cookingStepCoroutineList.Add(LoadCookingStepControllerAndStartCookingStep(stirControllerLocation, null, null, null));                                //搅拌
            cookingStepCoroutineList.Add(LoadCookingStepControllerAndStartCookingStep(eggTartShapingControllerLocaltion, null, null, null));                   //塑型
            cookingStepCoroutineList.Add(LoadCookingStepControllerAndStartCookingStep(pastryMoldsControllerLocation, null, null, null));                       //放模具
            cookingStepCoroutineList.Add(LoadCookingStepControllerAndStartCookingStep(bakingStepControllerLocaltion, null, null, null));                       //进烤箱
            cookingStepCoroutineList.Add(LoadCookingStepControllerAndStartCookingStep(extraIngredientStepControllerLocation, null, null, null));            //装饰
        }
    }
}
