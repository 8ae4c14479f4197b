/*
 * Gives CookingController the pizza steps in run order: cutting board, dough rolling, pizza,
 * baking and extra ingredient controllers, each with null start, end and callback actions.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Talmenix.baking;
using BakingCommon;

namespace KitchenScene
{
    public class PizzaCookingController : CookingController
    {
        protected override void AddCookingStepsCoroutines()
        {
            // A fresh list per start, because each iterator below can be run only once.
            cookingStepCoroutineList = new List<IEnumerator>();

            cookingStepCoroutineList.Add(LoadCookingStepControllerAndStartCookingStep(cuttingBoardControllerLocation, null, null, null));             //切割
            cookingStepCoroutineList.Add(LoadCookingStepControllerAndStartCookingStep(rollDoughStepStepControllerLocation, null, null, null));        //压皮成形
            cookingStepCoroutineList.Add(LoadCookingStepControllerAndStartCookingStep(pizzaStepControllerLocaltion, null, null, null));              //添加配料
            // The baking and extra ingredient steps reuse the prefabs the egg tart list loads;
            // only list order differs.
            cookingStepCoroutineList.Add(LoadCookingStepControllerAndStartCookingStep(bakingStepControllerLocaltion, null, null, null));              //烘烤
            cookingStepCoroutineList.Add(LoadCookingStepControllerAndStartCookingStep(extraIngredientStepControllerLocation, null, null, null));     //装饰
        }
    }
}
