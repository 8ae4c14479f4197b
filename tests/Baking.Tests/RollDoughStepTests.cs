using KitchenScene;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using static Baking.Tests.KitchenStepLayouts;
using static Baking.Tests.MixStirBoilLayout;

namespace Baking.Tests
{
    /// <summary>
    /// Pizza's rolling step: the pin rolls the dough for five seconds of dragging.
    /// </summary>
    public class RollDoughStepTests : EngineTest
    {
        [Fact]
        public void PausedRollingDoesNotCountAndFiveSecondsOfRollingEndTheStep()
        {
            var kitchen = KitchenSceneFixture.Load();
            CuttingStep(kitchen);
            PizzaCuttingSetting();
            RollDoughStep(kitchen);
            OtherStep("PizzaStep", false);
            kitchen.StartDessert(DessertType.Pizza);
            var cooking = kitchen.gameManager.cookingProcessController.GetComponent<CookingController>();
            RollDoughStepController step = null;
            Until(() => (step = cooking.currentCookingStepController as RollDoughStepController) != null, 15f, "the rolling step");
            var pin = step.rollingPinController;
            Until(() => pin.GetComponent<Collider>().enabled, 10f, "the pin ready to roll");

            var at = KitchenSceneFixture.ScreenPoint(pin.transform.position);
            EventSystem.current.Press(at);
            Drag(at, 3f);
            Engine.RunFor(2f);
            Assert.False(pin.doughAnimator.enabled);
            Assert.False(pin.isAnimationFinished);
            // The pin keeps rolling for its 0.2 s grace after the last drag: 3.2 s counted so far.
            Drag(at, 1.5f);
            Assert.False(pin.isAnimationFinished);
            Drag(at, 0.5f);
            Assert.True(pin.isAnimationFinished);
            EventSystem.current.Release(at);

            ProbeStep toppings = null;
            Until(() => (toppings = Object.FindObjectOfType<ProbeStep>()) != null && toppings.started, 10f, "the pizza step");
            Assert.Equal("IngredientResultCacheParent", toppings.received.name);
        }

        // Drags the pointer up and down around the pin every frame for that long.
        static void Drag(Vector2 at, float seconds)
        {
            for (int i = 0; i < (int)(seconds * 60f); i++)
            {
                EventSystem.current.Drag(at + new Vector2(0f, i % 2 == 0 ? 20f : -20f));
                Engine.Step();
            }
        }
    }
}
