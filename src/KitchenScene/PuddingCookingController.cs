/*
 * Gives CookingController the six pudding steps in run order: boil, pudding, fan, baking, freezer
 * and pour out controllers, each with null start, end and callback actions.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Talmenix.baking;
using BakingCommon;

namespace KitchenScene
{
    public class PuddingCookingController : CookingController
    {
        protected override void AddCookingStepsCoroutines()
        {
            // Rebuilt on each start, since iterators from a finished run are already consumed.
            cookingStepCoroutineList = new List<IEnumerator>();

            cookingStepCoroutineList.Add(LoadCookingStepControllerAndStartCookingStep(boilStepControllerLocation, null, null, null));        //加热
            cookingStepCoroutineList.Add(LoadCookingStepControllerAndStartCookingStep(puddingStepControllerLocation, null, null, null));     //圆珠形成
            // The fan step runs between pudding forming and the oven, and it passes no actions
            // either.
            cookingStepCoroutineList.Add(LoadCookingStepControllerAndStartCookingStep(fanStepControllerLocation, null, null, null));
            cookingStepCoroutineList.Add(LoadCookingStepControllerAndStartCookingStep(bakingStepControllerLocaltion, null, null, null));     //烤箱烤
            cookingStepCoroutineList.Add(LoadCookingStepControllerAndStartCookingStep(freezerStepControllerLocaltion, null, null, null));    //冷藏
            cookingStepCoroutineList.Add(LoadCookingStepControllerAndStartCookingStep(pourOutStepControllerLocaltion, null, null, null));    //倒出
        }
    }
}
