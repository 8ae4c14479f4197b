/*
 * Runs the ornament step for cakes. The cake comes from the cooking controller's step result, or
 * is instantiated as a fresh cake mold when that returns null. It is then seated under the
 * GeneralParent child at a fixed local pose with a box collider added. Next the ornament gun
 * parent is instantiated and slid into view with a half-second position tween. Any dessert other
 * than cake only logs an error, and the procedure finishes without yielding.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LDFW.Tweener;

namespace KitchenScene
{
    public class OrnamentStepController : CookingStepController
    {
        public CookingStepData cookingStepData;
        protected Transform generalParent;


        /// <summary>
        /// `new` hides the base Awake instead of overriding it, so base.Awake must be called
        /// explicitly; generalParent stays null if no child named GeneralParent exists.
        /// </summary>
        protected new void Awake()
        {
            base.Awake();
            generalParent = transform.Find("GeneralParent");
        }

        protected override void Reset()
        {
        }

        public override void SwitchCamera()
        {
            mainCameraController.MoveToCakeExtraIngredientCamera(0.5f);
        }

        public override IEnumerator StartStepProcedure(Action start, Action end, Action callBack)
        {
            // A fresh list on each run, so actions from an earlier run do not carry over.
            stepActionList = new List<StepActionDelegate>();   
            DessertType currentDessert = GlobalGameState.currentDessertType;
            switch (currentDessert)
            {
                case DessertType.Cake:
                    yield return StartCoroutine(CakeOrnamentStep());
                    break;
                default:
                    DebugLogger.LogError("Current dessert doesn't require ornament step: " + GlobalGameState.currentDessertType.ToString());
                    break;
            }
        }

        IEnumerator CakeOrnamentStep()
        {           
            //生成奶油原物料盛放
            Transform cakeIngredient = (BaseGameManager.CurrentGameManager as KitchenSceneGameManager).cookingProcessController.GetComponent<CookingController>().GetStepResultTransform();
            if (cakeIngredient == null)
            {
                cakeIngredient = CommonFunctions.InstantiateResourceAtDefaultPosition("KitchenScene/Ingredients/PastryMoldsCake");
            }

            // Reparenting first makes the following pose values relative to GeneralParent.
            cakeIngredient.parent = generalParent;
            cakeIngredient.localPosition = new Vector3(0.011f, 0, 0.037f);
            cakeIngredient.localEulerAngles = Vector3.zero;
            cakeIngredient.localScale = Vector3.one;  

            BoxCollider cakeIngredentboxCollider = cakeIngredient.gameObject.AddComponent<BoxCollider>();
            // A size of 0.2 in y with a centre at y 0.1 puts the collider's base at the cake's
            // local origin (0.1 - 0.2 / 2 = 0) and its top at 0.2.
            cakeIngredentboxCollider.size = new Vector3(0.5f, 0.2f, 0.5f);
            cakeIngredentboxCollider.center = new Vector3(0, 0.1f, 0);

            //生成奶油枪            
            Transform gunParent = CommonFunctions.InstantiateResourceAtDefaultPosition("KitchenScene/OrnamentStep/CakeOrnamentParent");
            LDFWTweenPosition gunPositionTweener = gunParent.gameObject.AddComponent<LDFWTweenPosition>();
            // Moves the gun from below and behind, at y -0.173, up to y 0.101 over 0.5 s with no
            // delay.
            gunPositionTweener.Init(new Vector3(0.004f, -0.173f, 0.543f), new Vector3(0.004f, 0.101f, 0.391f), 0.5f, 0f, true);


            // Waits the 0.5 s length of the gun tween above.
            yield return new WaitForSeconds(0.5f);
            yield return new WaitForSeconds(100000f);
        }
    }
}
