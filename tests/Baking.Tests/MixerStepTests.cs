using KitchenScene;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using static Baking.Tests.MixStirBoilLayout;

namespace Baking.Tests
{
    /// <summary>
    /// The mixer step: ingredients into the bowl, then the mix button held until the bar is full.
    /// Bread (its first step) mixes to a dough, cake (its third) to a liquid.
    /// </summary>
    public class MixerStepTests : EngineTest
    {
        [Fact]
        public void BreadMixerTakesButterEggSugarMilkFlourThenHeldMixMakesTheDoughAndAirHolesLoad()
        {
            using var log = Log.Capture();
            var kitchen = KitchenSceneFixture.Load();
            AimStations(kitchen);
            MixerStep();
            NextStepMarker("DoughAirHoleStep");
            kitchen.StartDessert(DessertType.Bread);

            var step = Live<MixerStepController>();
            var special = step.IngredientContainer.Find("SpecialObj");

            // Butter: dragged from the box and released over the bowl, its pieces drop in.
            var butter = Live<DishIngredientController>();
            Engine.RunFor(0.6f);
            DragAndHold(butter.transform, ScreenOf(step.SolidDroppingCollider.transform), 0.2f);
            Release();
            Assert.True(butter.isDraggingSuccessful);
            Assert.NotNull(special.Find("ButterPiece"));

            // Egg: three taps open it and its white and yolk go into the bowl.
            var egg = Live<EggIngredientController>();
            Engine.RunFor(0.8f);
            for (int i = 0; i < 3; i++)
            {
                Tap(egg.EggShell);
                Engine.RunFor(0.6f);
            }
            Assert.True(egg.IsBreakEnd);
            Until(() => special.Find("eggWhiteYolk(Clone)") != null, 2f, "egg in the bowl");

            // Sugar, milk and flour: each poured over the bowl until its bottle flies off.
            var mixModel = step.GetComponentInChildren<MixModelController>();
            var sugar = NextBottle();
            DragAndHold(sugar.transform, ScreenOf(step.PowderDroppingCollider.transform), 2.7f);
            Assert.True(mixModel.SugarBottom.isPlaying);
            Release();
            Until(() => sugar == null, 1f, "sugar gone");
            Assert.False(mixModel.SugarBottom.isPlaying);
            // Poured at the bowl's rim, the carton is held within its 0.08 circle around the bowl's centre.
            var milk = NextBottle();
            var bowlTop = step.PowderDroppingCollider.transform.position + new Vector3(0f, 0.01f, 0f);
            DragAndHold(milk.transform, KitchenSceneFixture.ScreenPoint(bowlTop + new Vector3(0.11f, 0f, 0f)), 2.7f);
            var held = KitchenSceneFixture.ScreenPoint(bowlTop + new Vector3(0.08f, 0f, 0f));
            Assert.InRange((ScreenOf(milk.transform) - held).magnitude, 0f, 1f);
            Release();
            Until(() => milk == null, 1f, "milk gone");
            var milkResult = step.IngredientContainer.Find("Result_NiuNai(Clone)");
            Near(Vector3.one * 0.023f, milkResult.localScale, 1e-4f);
            var flour = PourNext(step);
            Until(() => flour == null, 1f, "flour gone");
            var flourHeap = step.IngredientContainer.Find("Mianfendui(Clone)");
            Near(new Vector3(0.9f, 1f, 0.9f), flourHeap.localScale);

            // Mixing: the bar moves only while the button is held; a release brings the button's
            // indication back after the countdown.
            Until(() => kitchen.progressBar.gameObject.activeSelf, 5f, "mixing ready");
            Engine.RunFor(0.6f);
            var button = step.MixBtnObj.transform;
            EventSystem.current.Press(ScreenOf(button));
            Engine.RunFor(3f);
            Assert.True(mixModel.IsMixing);
            Assert.InRange(kitchen.progressBar.Percentage, 2.9f / 8f, 3.1f / 8f);
            Release();
            float heldFor = kitchen.progressBar.Percentage;
            Engine.RunFor(GlobalGameState.indicationCountDownStartValue - 0.2f);
            Assert.False(mixModel.SwitchEffect.isPlaying);
            Engine.RunFor(0.4f);
            Assert.True(mixModel.SwitchEffect.isPlaying);
            Assert.Equal(heldFor, kitchen.progressBar.Percentage);
            EventSystem.current.Press(ScreenOf(button));
            Until(() => kitchen.progressBar.Percentage >= 1f, 5.2f, "bar full");

            Near(Vector3.one, step.FoodContainer.localScale);
            Near(new Vector3(0.496f, 0.227f, 0.484f), step.FoodContainer.localPosition);
            Near(Vector3.zero, special.localScale);
            Near(Vector3.zero, flourHeap.localScale);
            Assert.True(step.IngredientContainer.gameObject.activeSelf);
            Release();
            Assert.False(step.IngredientContainer.gameObject.activeSelf);
            Assert.False(mixModel.SwitchEffect.isPlaying);
            Engine.RunFor(GlobalGameState.indicationCountDownStartValue + 0.2f);
            Assert.False(mixModel.SwitchEffect.isPlaying);
            Until(() => StepLoaded("DoughAirHoleStep"), 4f, "air-hole step loaded");
        }

        [Fact]
        public void CakeMixerPoursMilkAndSugarThenHeldMixSpinsTheLiquidAndPastryMoldsLoad()
        {
            using var log = Log.Capture();
            var kitchen = KitchenSceneFixture.Load();
            AimStations(kitchen);
            MixerStep();
            NextStepMarker("PastryMoldsStep");
            kitchen.StartDessertAtStep(DessertType.Cake, 2);

            var step = Live<MixerStepController>();
            var mixModel = step.GetComponentInChildren<MixModelController>();
            // The button does nothing before the mixing part.
            EventSystem.current.Press(ScreenOf(step.MixBtnObj.transform));
            Engine.Step();
            Assert.False(mixModel.IsMixing);
            Release();

            var milk = PourNext(step);
            Until(() => milk == null, 1f, "milk gone");
            var sugar = PourNext(step);
            Until(() => sugar == null, 1f, "sugar gone");
            Assert.Null(step.IngredientContainer.Find("Mianfendui(Clone)"));

            Until(() => kitchen.progressBar.gameObject.activeSelf, 5f, "mixing ready");
            Engine.RunFor(0.6f);
            float turned = step.IngredientContainer.localEulerAngles.y;
            EventSystem.current.Press(ScreenOf(step.MixBtnObj.transform));
            // The liquid mix runs 0.3 s past the full bar before it lets go.
            Until(() => kitchen.progressBar.Percentage >= 1f, 8.5f, "bar full");
            Release();
            Engine.RunFor(0.5f);
            Assert.True(kitchen.progressBar.gameObject.activeSelf);
            EventSystem.current.Press(ScreenOf(step.MixBtnObj.transform));
            Until(() => !kitchen.progressBar.gameObject.activeSelf, 0.9f, "bar hidden");
            Assert.NotEqual(turned, step.IngredientContainer.localEulerAngles.y);
            Assert.Null(step.FoodContainer.Find("dough(Clone)"));
            Release();
            float stopped = step.IngredientContainer.localEulerAngles.y;
            Engine.RunFor(0.5f);
            Assert.Equal(stopped, step.IngredientContainer.localEulerAngles.y);
            EventSystem.current.Press(ScreenOf(step.MixBtnObj.transform));
            Engine.Step();
            Assert.False(mixModel.IsMixing);
            Release();
            Until(() => StepLoaded("PastryMoldsStep"), 4f, "pastry-molds step loaded");
        }

        /// <summary>
        /// Waits for the next bottle in the box and pours it over the bowl until it is done.
        /// </summary>
        static CondimentIngredientBaseV2 PourNext(MixerStepController step)
        {
            var bottle = NextBottle();
            DragAndHold(bottle.transform, ScreenOf(step.PowderDroppingCollider.transform), 2.7f);
            Release();
            return bottle;
        }
    }
}
