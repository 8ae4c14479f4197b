/*
 * Moves a kitchen scene's main camera between a fixed set of preset viewpoints, each given as a
 * Camera component assigned on this object. Awake claims a static singleton slot, runs the base
 * setup and switches off every assigned preset camera. After that, the public MoveTo methods are
 * the entry points: each one passes a single preset to the inherited TweenCamera along with a
 * duration. A duration of exactly zero is replaced by the shared cameraMoveTime, so callers can
 * ask for either a specific time or the configured one. Each MoveTo method returns the float that
 * TweenCamera returns, unchanged.
 */
using DG.Tweening;
using System;
using XLua;
using UnityEngine;



namespace KitchenScene
{
    /// <summary>
    /// XLua's Hotfix attribute marks this class so its methods can be replaced from Lua at runtime,
    /// which means a Lua patch can change what Awake or any MoveTo call does.
    /// </summary>
    [Hotfix]
    public class KitchenSceneMainCameraController : BaseCameraController
    {
        /// <summary>
        /// Set by the first instance whose Awake runs; any later instance destroys its own
        /// GameObject instead of overwriting it. It is null until that first Awake has run, so
        /// callers that read it earlier get nothing.
        /// </summary>
        public static KitchenSceneMainCameraController Instance;
        /// <summary>
        /// Fallback duration used by every MoveTo method only when its tweenTime argument is
        /// exactly zero. With the default argument of 0.5 this value is not read at all. Because
        /// the field is public and serialized, a value set in the Inspector replaces the 2.0
        /// initializer.
        /// </summary>
        public float cameraMoveTime = 2.0f;

        /// <summary>
        /// Each Camera field from here on is handed to TweenCamera as a target by exactly one
        /// MoveTo method, and Awake disables it so it does not render on its own. Unassigned fields
        /// stay null: Awake skips them, but the matching MoveTo method still passes null on to
        /// TweenCamera.
        /// </summary>
        public Camera sceneGeneral;
        public Camera door;
        public Camera flyingRecipe;
        public Camera fryer;
        public Camera fryerZoomIn;
        public Camera milkPan;
        public Camera milkPanZoomIn;
        public Camera stirFilter;
        public Camera stirFilterZoomIn;
        public Camera stirFilterEgg;
        public Camera stir;
        public Camera oven;
        public Camera ovenZoomIn;
        public Camera ovenDisplay;
        public Camera freezer;
        public Camera freezer2;
        public Camera freezerDisplay;
        public Camera cakeSlide;
        public Camera cakeBrushOperation1;
        public Camera cakeBrushOperation2;
        public Camera cakePastryMold;
        public Camera cakeExtraIngredient;
        public Camera cakeDisplay;
        public Camera puddingExtraIngredient;
        public Camera pastryMoldGunAddIngredient;
        public Camera pastryMoldGunOperation;
        /// <summary>
        /// The pastry mold gun has several separate operation presets, each with its own wrapper
        /// further down, and nothing in this class picks between them.
        /// </summary>
        public Camera pastryMoldGunOperationEggTart;
        public Camera pastryMoldGunOperationCake;
        public Camera pastryMoldGunOperationZoomIn;
        public Camera puddingAddExtraIngredientDisplay;
        public Camera puddingAddLiquid;
        public Camera mixerZoomOut;
        public Camera mixerZoomIn;
        public Camera mixerOperation;
        public Camera mixerDisplay;
        public Camera puddingFan;
        public Camera pourOutDessert;
        public Camera eggTartMolding;
        public Camera eggTartExtraIngredient;
        public Camera cookieExtraIngredient;
        public Camera donutDoughShaping;
        public Camera donutDoughShaping2;
        public Camera donutShaping;
        public Camera donutBrush;
        public Camera donutExtraIngredient;
        public Camera donutPlate;
        public Camera donutDisplay;
        public Camera breadShaping;
        public Camera breadHole;
        public Camera breadBrush;
        public Camera breadExtraIngredient;
        public Camera cutting;
        public Camera pizzaDough;
        public Camera pizzaBrush;
        public Camera pizzaExtraIngredient;
        public Camera pizzaDisplay;

         /// <summary>
         /// Unity calls this once per instance when its GameObject is first active. The singleton
         /// check has to come before any setup, so that a duplicate never touches the shared state.
         /// </summary>
         protected override void Awake()
        {
            // If a controller is already registered, this copy takes the first branch and skips
            // everything below, including base.Awake, so the duplicate's cameras are left in
            // whatever state the scene gave them.
            if (null != Instance)
            {
                // This destroys the whole GameObject, not only this component, so any children or
                // other components on a duplicate go with it. Unity defers Object.Destroy to the
                // end of the current frame, so the duplicate still exists briefly after this
                // returns.
                UnityEngine.Object.Destroy(gameObject);
            }
            else
            {
                // Instance is registered before base.Awake runs, so anything the base setup
                // triggers can already reach this controller through the static field.
                Instance = this;
                base.Awake();
                // This runs after base.Awake, so the GameObject ends this method active whatever
                // state the base setup left it in.
                gameObject.SetActive(true);
                // Each preset is switched off on its own line, and the null check on each lets a
                // scene leave presets unassigned without Awake throwing. When adding a new Camera
                // field, add a matching disable line here, or that camera will render from the
                // start alongside the main view.
                if (sceneGeneral != null)
                    sceneGeneral.enabled = false;
                if (door != null)
                    door.enabled = false;
                if (flyingRecipe != null)
                    flyingRecipe.enabled = false;
                if (fryer != null)
                    fryer.enabled = false;
                if (fryerZoomIn != null)
                    fryerZoomIn.enabled = false;
                if (milkPan != null)
                    milkPan.enabled = false;
                if (milkPanZoomIn != null)
                    milkPanZoomIn.enabled = false;
                if (stirFilter != null)
                    stirFilter.enabled = false;
                if (stirFilterZoomIn != null)
                    stirFilterZoomIn.enabled = false;
                if (stirFilterEgg != null)
                    stirFilterEgg.enabled = false;
                if (stir != null)
                    stir.enabled = false;
                if (oven != null)
                    oven.enabled = false;
                if (ovenZoomIn != null)
                    ovenZoomIn.enabled = false;
                if (ovenDisplay != null)
                    ovenDisplay.enabled = false;
                if (freezer != null)
                    freezer.enabled = false;
                if (freezer2 != null)
                    freezer2.enabled = false;
                if (freezerDisplay != null)
                    freezerDisplay.enabled = false;
                if (cakeSlide != null)
                    cakeSlide.enabled = false;
                if (cakeBrushOperation1 != null)
                    cakeBrushOperation1.enabled = false;
                if (cakeBrushOperation2 != null)
                    cakeBrushOperation2.enabled = false;
                if (cakePastryMold != null)
                    cakePastryMold.enabled = false;
                if (cakeExtraIngredient != null)
                    cakeExtraIngredient.enabled = false;
                if (cakeDisplay != null)
                    cakeDisplay.enabled = false;
                // The disable order here differs from the field order above. Each line touches
                // only its own camera, so the order has no effect on the result.
                if (puddingExtraIngredient != null)
                    puddingExtraIngredient.enabled = false;
                if (puddingAddLiquid != null)
                    puddingAddLiquid.enabled = false;
                if (puddingAddExtraIngredientDisplay != null)
                    puddingAddExtraIngredientDisplay.enabled = false;
                if (mixerZoomOut != null)
                    mixerZoomOut.enabled = false;
                if (mixerZoomIn != null)
                    mixerZoomIn.enabled = false;
                if (mixerOperation != null)
                    mixerOperation.enabled = false;
                if (mixerDisplay != null)
                    mixerDisplay.enabled = false;
                if (puddingFan != null)
                    puddingFan.enabled = false;
                if (pourOutDessert != null)
                    pourOutDessert.enabled = false;
                if (eggTartMolding != null)
                    eggTartMolding.enabled = false;
                if (eggTartExtraIngredient != null)
                    eggTartExtraIngredient.enabled = false;
                if (cookieExtraIngredient != null)
                    cookieExtraIngredient.enabled = false;
                if (pastryMoldGunAddIngredient != null)
                    pastryMoldGunAddIngredient.enabled = false;
                if (pastryMoldGunOperation != null)
                    pastryMoldGunOperation.enabled = false;
                if (pastryMoldGunOperationEggTart != null)
                    pastryMoldGunOperationEggTart.enabled = false;
                if (pastryMoldGunOperationCake != null)
                    pastryMoldGunOperationCake.enabled = false;
                if (pastryMoldGunOperationZoomIn != null)
                    pastryMoldGunOperationZoomIn.enabled = false;
                if (donutDoughShaping != null)
                    donutDoughShaping.enabled = false;
                if (donutDoughShaping2 != null)
                    donutDoughShaping2.enabled = false;
                if (donutShaping != null)
                    donutShaping.enabled = false;
                if (donutBrush != null)
                    donutBrush.enabled = false;
                if (donutExtraIngredient != null)
                    donutExtraIngredient.enabled = false;
                if (donutPlate != null)
                    donutPlate.enabled = false;
                if (donutDisplay != null)
                    donutDisplay.enabled = false;
                if (breadShaping != null)
                    breadShaping.enabled = false;
                if (breadHole != null)
                    breadHole.enabled = false;
                if (breadBrush != null)
                    breadBrush.enabled = false;
                if (breadExtraIngredient != null)
                    breadExtraIngredient.enabled = false;
                if (cutting != null)
                    cutting.enabled = false;
                if (pizzaDough != null)
                    pizzaDough.enabled = false;
                if (pizzaBrush != null)
                    pizzaBrush.enabled = false;
                if (pizzaExtraIngredient != null)
                    pizzaExtraIngredient.enabled = false;
                if (pizzaDisplay != null)
                    pizzaDisplay.enabled = false;
            }
        }

        /// <summary>
        /// Every MoveTo method follows this shape. With no argument, 0.5 is passed through as the
        /// duration. With 0, cameraMoveTime is used instead, which is 2.0 unless changed. With
        /// 1.25f, 1.25 is passed unchanged.
        /// </summary>
        public float MoveToSceneGeneralCamera(float tweenTime = 0.5f)
        {
            return TweenCamera(sceneGeneral, tweenTime == 0 ? cameraMoveTime : tweenTime);
        }
        /// <summary>
        /// The check is exact float equality. A tiny value such as 0.0001 is passed as is, while
        /// -0f compares equal to 0 and so also falls back to cameraMoveTime.
        /// </summary>
        public float MoveToDoorCamera(float tweenTime = 0.5f)
        {
            return TweenCamera(door, tweenTime == 0 ? cameraMoveTime : tweenTime);
        }
        /// <summary>
        /// Durations are not range-checked here. For example, -1 is not equal to 0, so it reaches
        /// TweenCamera unchanged.
        /// </summary>
        public float MoveToFlyingRecipeCamera(float tweenTime = 0.5f)
        {
            return TweenCamera(flyingRecipe, tweenTime == 0 ? cameraMoveTime : tweenTime);
        }
        /// <summary>
        /// No state is kept between calls, so two MoveTo calls in a row each start their own
        /// TweenCamera call. What happens to a move that is still running depends entirely on
        /// TweenCamera.
        /// </summary>
        public float MoveToFryerCamera(float tweenTime = 0.5f)
        {
            return TweenCamera(fryer, tweenTime == 0 ? cameraMoveTime : tweenTime);
        }
        public float MoveToFryerZoomInCamera(float tweenTime = 0.5f)
        {
            return TweenCamera(fryerZoomIn, tweenTime == 0 ? cameraMoveTime : tweenTime);
        }
        public float MoveToMilkPanCamera(float tweenTime = 0.5f)
        {
            return TweenCamera(milkPan, tweenTime == 0 ? cameraMoveTime : tweenTime);
        }
        public float MoveToMilkPanZoomInCamera(float tweenTime = 0.5f)
        {
            return TweenCamera(milkPanZoomIn, tweenTime == 0 ? cameraMoveTime : tweenTime);
        }
        public float MoveToStirFilterCamera(float tweenTime = 0.5f)
        {
            return TweenCamera(stirFilter, tweenTime == 0 ? cameraMoveTime : tweenTime);
        }
        public float MoveToStirFilterZoomInCamera(float tweenTime = 0.5f)
        {
            return TweenCamera(stirFilterZoomIn, tweenTime == 0 ? cameraMoveTime : tweenTime);
        }
        public float MoveToStirFilterEggCamera(float tweenTime = 0.5f)
        {
            return TweenCamera(stirFilterEgg, tweenTime == 0 ? cameraMoveTime : tweenTime);
        }
        public float MoveToStirCamera(float tweenTime = 0.5f)
        {
            return TweenCamera(stir, tweenTime == 0 ? cameraMoveTime : tweenTime);
        }
        public float MoveToOvenCamera(float tweenTime = 0.5f)
        {
            return TweenCamera(oven, tweenTime == 0 ? cameraMoveTime : tweenTime);
        }
        public float MoveToOvenZoomInCamera(float tweenTime = 0.5f)
        {
            return TweenCamera(ovenZoomIn, tweenTime == 0 ? cameraMoveTime : tweenTime);
        }
        public float MoveToOvenDisplayCamera(float tweenTime = 0.5f)
        {
            return TweenCamera(ovenDisplay, tweenTime == 0 ? cameraMoveTime : tweenTime);
        }
        public float MoveToFreezerCamera(float tweenTime = 0.5f)
        {
            return TweenCamera(freezer, tweenTime == 0 ? cameraMoveTime : tweenTime);
        }
        public float MoveToFreezer2Camera(float tweenTime = 0.5f)
        {
            return TweenCamera(freezer2, tweenTime == 0 ? cameraMoveTime : tweenTime);
        }
        public float MoveToFreezerDisplayCamera(float tweenTime = 0.5f)
        {
            return TweenCamera(freezerDisplay, tweenTime == 0 ? cameraMoveTime : tweenTime);
        }
        public float MoveToCakeSlideCamera(float tweenTime = 0.5f)
        {
            return TweenCamera(cakeSlide, tweenTime == 0 ? cameraMoveTime : tweenTime);
        }
        public float MoveToCakeBrushOperation1Camera(float tweenTime = 0.5f)
        {
            return TweenCamera(cakeBrushOperation1, tweenTime == 0 ? cameraMoveTime : tweenTime);
        }
        public float MoveToCakeBrushOperation2Camera(float tweenTime = 0.5f)
        {
            return TweenCamera(cakeBrushOperation2, tweenTime == 0 ? cameraMoveTime : tweenTime);
        }
        public float MoveToCakePastryMoldCamera(float tweenTime = 0.5f)
        {
            return TweenCamera(cakePastryMold, tweenTime == 0 ? cameraMoveTime : tweenTime);
        }
        public float MoveToCakeExtraIngredientCamera(float tweenTime = 0.5f)
        {
            return TweenCamera(cakeExtraIngredient, tweenTime == 0 ? cameraMoveTime : tweenTime);
        }
        public float MoveToCakeDisplayCamera(float tweenTime = 0.5f)
        {
            return TweenCamera(cakeDisplay, tweenTime == 0 ? cameraMoveTime : tweenTime);
        }
        /// <summary>
        /// Unlike its neighbours, this method's name does not end in "Camera", so callers must use
        /// exactly this name to reach the cookie preset.
        /// </summary>
        public float MoveToCookieExtraIngredient(float tweenTime = 0.5f)
        {
            return TweenCamera(cookieExtraIngredient, tweenTime == 0 ? cameraMoveTime : tweenTime);
        }
        public float MoveToPuddingExtraIngredientCamera(float tweenTime = 0.5f)
        {
            return TweenCamera(puddingExtraIngredient, tweenTime == 0 ? cameraMoveTime : tweenTime);
        }
        /// <summary>
        /// Nothing here waits for the camera to arrive; the method returns as soon as TweenCamera
        /// returns, so any follow-up that needs the move to finish has to be arranged by the
        /// caller.
        /// </summary>
        public float MoveToPuddingAddLiquidCamera(float tweenTime = 0.5f)
        {
            return TweenCamera(puddingAddLiquid, tweenTime == 0 ? cameraMoveTime : tweenTime);
        }
        public float MoveToPuddingAddExtraIngredientDisplayCamera(float tweenTime = 0.5f)
        {
            return TweenCamera(puddingAddExtraIngredientDisplay, tweenTime == 0 ? cameraMoveTime : tweenTime);
        }
        public float MoveToMixerZoomOutCamera(float tweenTime = 0.5f)
        {
            return TweenCamera(mixerZoomOut, tweenTime == 0 ? cameraMoveTime : tweenTime);
        }
        public float MoveToMixerZoomInCamera(float tweenTime = 0.5f)
        {
            return TweenCamera(mixerZoomIn, tweenTime == 0 ? cameraMoveTime : tweenTime);
        }
        public float MoveToMixerOperationCamera(float tweenTime = 0.5f)
        {
            return TweenCamera(mixerOperation, tweenTime == 0 ? cameraMoveTime : tweenTime);
        }
        public float MoveToMixerDisplayCamera(float tweenTime = 0.5f)
        {
            return TweenCamera(mixerDisplay, tweenTime == 0 ? cameraMoveTime : tweenTime);
        }
        public float MoveToPuddingFanCamera(float tweenTime = 0.5f)
        {
            return TweenCamera(puddingFan, tweenTime == 0 ? cameraMoveTime : tweenTime);
        }
        public float MoveToPourOutDessertCamera(float tweenTime = 0.5f)
        {
            return TweenCamera(pourOutDessert, tweenTime == 0 ? cameraMoveTime : tweenTime);
        }
        public float MoveToEggTartMoldingCamera(float tweenTime = 0.5f)
        {
            return TweenCamera(eggTartMolding, tweenTime == 0 ? cameraMoveTime : tweenTime);
        }
        public float MoveToEggTartExtraIngredientCamera(float tweenTime = 0.5f)
        {
            return TweenCamera(eggTartExtraIngredient, tweenTime == 0 ? cameraMoveTime : tweenTime);
        }
        public float MoveToPastryMoldGunAddIngredientCamera(float tweenTime = 0.5f)
        {
            return TweenCamera(pastryMoldGunAddIngredient, tweenTime == 0 ? cameraMoveTime : tweenTime);
        }
        /// <summary>
        /// The plain, egg tart, cake and zoomed-in gun wrappers each target only their own field,
        /// so switching between those views is one MoveTo call per switch.
        /// </summary>
        public float MoveToPastryMoldGunOperationCamera(float tweenTime = 0.5f)
        {
            return TweenCamera(pastryMoldGunOperation, tweenTime == 0 ? cameraMoveTime : tweenTime);
        }
        public float MoveToPastryMoldGunOperationEggTartCamera(float tweenTime = 0.5f)
        {
            return TweenCamera(pastryMoldGunOperationEggTart, tweenTime == 0 ? cameraMoveTime : tweenTime);
        }
        public float MoveToPastryMoldGunOperationCakeCamera(float tweenTime = 0.5f)
        {
            return TweenCamera(pastryMoldGunOperationCake, tweenTime == 0 ? cameraMoveTime : tweenTime);
        }
         public float MoveToPastryMoldGunOperationZoomInCamera(float tweenTime = 0.5f)
        {
            return TweenCamera(pastryMoldGunOperationZoomIn, tweenTime == 0 ? cameraMoveTime : tweenTime);
        }

      /// <summary>
      /// The donut, bread and pizza wrappers below follow the same duration rule. A new preset
      /// needs its own Camera field, its own disable line in Awake and a wrapper of this shape.
      /// </summary>
      public float MoveToDonutDoughShapingCamera(float tweenTime = 0.5f)
        {
            return TweenCamera(donutDoughShaping, tweenTime == 0 ? cameraMoveTime : tweenTime);
        }
        public float MoveToDonutDoughShaping2Camera(float tweenTime = 0.5f)
        {
            return TweenCamera(donutDoughShaping2, tweenTime == 0 ? cameraMoveTime : tweenTime);
        }
        public float MoveToDonutShapingCamera(float tweenTime = 0.5f)
        {
            return TweenCamera(donutShaping, tweenTime == 0 ? cameraMoveTime : tweenTime);
        }
        public float MoveToDonutBrushCamera(float tweenTime = 0.5f)
        {
            return TweenCamera(donutBrush, tweenTime == 0 ? cameraMoveTime : tweenTime);
        }
        public float MoveToDonutExtraIngredientCamera(float tweenTime = 0.5f)
        {
            return TweenCamera(donutExtraIngredient, tweenTime == 0 ? cameraMoveTime : tweenTime);
        }
        public float MoveToDonutPlateCamera(float tweenTime = 0.5f)
        {
            return TweenCamera(donutPlate, tweenTime == 0 ? cameraMoveTime : tweenTime);
        }
        public float MoveToDonutDisplayCamera(float tweenTime = 0.5f)
        {
            return TweenCamera(donutDisplay, tweenTime == 0 ? cameraMoveTime : tweenTime);
        }
        public float MoveToBreadShapingCamera(float tweenTime = 0.5f)
        {
            return TweenCamera(breadShaping, tweenTime == 0 ? cameraMoveTime : tweenTime);
        }
        public float MoveToBreadHoleCamera(float tweenTime = 0.5f)
        {
            return TweenCamera(breadHole, tweenTime == 0 ? cameraMoveTime : tweenTime);
        }
        public float MoveToBreadBrushCamera(float tweenTime = 0.5f)
        {
            return TweenCamera(breadBrush, tweenTime == 0 ? cameraMoveTime : tweenTime);
        }
        public float MoveToBreadExtraIngredientCamera(float tweenTime = 0.5f)
        {
            return TweenCamera(breadExtraIngredient, tweenTime == 0 ? cameraMoveTime : tweenTime);
        }
        /// <summary>
        /// The cutting preset has no dish prefix and is shared by whichever steps call this
        /// wrapper; it is disabled in Awake like every other preset.
        /// </summary>
        public float MoveToCuttingCamera(float tweenTime = 0.5f)
        {
            return TweenCamera(cutting, tweenTime == 0 ? cameraMoveTime : tweenTime);
        }
        public float MoveToPizzaDoughCamera(float tweenTime = 0.5f)
        {
            return TweenCamera(pizzaDough, tweenTime == 0 ? cameraMoveTime : tweenTime);
        }
        public float MoveToPizzaBrushCamera(float tweenTime = 0.5f)
        {
            return TweenCamera(pizzaBrush, tweenTime == 0 ? cameraMoveTime : tweenTime);
        }
        public float MoveToPizzaExtraIngredientCamera(float tweenTime = 0.5f)
        {
            return TweenCamera(pizzaExtraIngredient, tweenTime == 0 ? cameraMoveTime : tweenTime);
        }
        /// <summary>
        /// As with every wrapper, passing 0 here uses cameraMoveTime, so changing that one field
        /// changes the fallback duration for all presets at once.
        /// </summary>
        public float MoveToPizzaDisplayCamera(float tweenTime = 0.5f)
        {
            return TweenCamera(pizzaDisplay, tweenTime == 0 ? cameraMoveTime : tweenTime);
        }
    }
}
