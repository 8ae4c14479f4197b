/*
 * Gives CookingController the donut steps in run order: the mixer, dounut, fry and brush step
 * controllers, each with null start, end and callback actions.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Talmenix.baking;
using BakingCommon;

namespace KitchenScene
{
    public class DonutCookingController : CookingController
    {
        protected override void AddCookingStepsCoroutines()
        {
            // A new list on every call, since iterators consumed by an earlier run cannot be
            // replayed.
            cookingStepCoroutineList = new List<IEnumerator>();

            cookingStepCoroutineList.Add(LoadCookingStepControllerAndStartCookingStep(mixerStepControllerLocaltion, null, null, null));     //搅拌步骤
            cookingStepCoroutineList.Add(LoadCookingStepControllerAndStartCookingStep(dounutStepControllerLocation, null, null, null));     //挤捏
            cookingStepCoroutineList.Add(LoadCookingStepControllerAndStartCookingStep(fryStepControllerLocaltion, null, null, null));      //油缸炸甜品
            cookingStepCoroutineList.Add(LoadCookingStepControllerAndStartCookingStep(brushStepControllerLocation, null, null, null));     //刷
        }
    }
}
