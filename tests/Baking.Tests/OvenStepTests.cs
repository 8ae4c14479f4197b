/*
 * Drives the oven baking step the way a player does and checks what the oven leaves on its dish.
 * Each test loads the kitchen, registers an oven that bakes for BakingTime and a dessert layout,
 * and starts the dessert at the oven's step. BakeThroughTheOven is the shared path: wait for the
 * push-in tap, tap the oven body so the dish goes in, tap the button, time the bake, then press
 * and release on the oven body so the dish comes out. The tests check the baked result and
 * hand-over, that the button counts only on release, and where several foods sit.
 */
using KitchenScene;
using UnityEngine;
using Xunit;
using static Baking.Tests.HeatAndServeStepLayouts;
using static Baking.Tests.MixStirBoilLayout;

namespace Baking.Tests
{
    public class OvenStepTests : EngineTest
    {
        /// <summary>
        /// Passed to RegisterOven, and the waits and windows below are built from it: with 3 s, the
        /// bake must end between 2.9 and 3.1 s.
        /// </summary>
        const float BakingTime = 3f;

        /// <summary>
        /// Taps the food in, presses the oven button, waits out the bake and taps the food out, as
        /// the player does; returns the food parent on the dish.
        /// </summary>
        static Transform BakeThroughTheOven(BakingStepController step, out float bakeSeconds)
        {
            var model = step.OvenModel.GetComponent<OvenModelController>();
            // The push-in tap only registers once a TouchScript is on the oven model, so an
            // earlier tap would do nothing.
            Until(() => step.OvenModel.GetComponent<TouchScript>() != null, 10f, "push-in tap awaited");
            var food = model.GetFoodResultParent();
            // Taken before the push-in so the final check proves the dish came back exactly to
            // where it started.
            var dishOut = model.Dish.localPosition;

            Tap(OvenBodyPoint(step));
            Engine.RunFor(0.6f);
            // A local y of -0.15 is the pushed-in position.
            Assert.Equal(new Vector3(0f, -0.15f, 0f), model.Dish.localPosition);
            Assert.NotEqual(dishOut, model.Dish.localPosition);

            Until(() => model.BtnObj.GetComponent<EventTriggerListener>() != null, 5f, "oven button armed");
            Tap(model.BtnObj.position);
            Assert.True(model.isBaking);
            float start = Time.time;
            // The wait allows BakingTime plus 1 s, so a bake that is a little late still shows up
            // in the timing check rather than as a timeout.
            Until(() => model.isBakingOver, BakingTime + 1f, "bake over");
            bakeSeconds = Time.time - start;

            // The take-out tap counts on release, once the door is open again.
            Engine.RunFor(1.6f);
            Press(OvenBodyPoint(step));
            Engine.RunFor(0.6f);
            // While the press is held the dish stays in; it only moves once the press is released.
            Assert.Equal(new Vector3(0f, -0.15f, 0f), model.Dish.localPosition);
            Release(OvenBodyPoint(step));
            Engine.RunFor(0.6f);
            Assert.Equal(dishOut, model.Dish.localPosition);
            return food;
        }

        [Fact]
        public void OneFoodIsPushedInBakedForItsTimeAndTakenOutToTheNextStep()
        {
            var kitchen = KitchenSceneFixture.Load();
            RegisterOven(BakingTime);
            RegisterCakeMold();
            var cooking = StartAtStep(kitchen, DessertType.Cake, 1);
            var step = WaitForStep<BakingStepController>();

            var food = BakeThroughTheOven(step, out float bakeSeconds);

            Assert.InRange(bakeSeconds, BakingTime - 0.1f, BakingTime + 0.1f);
            var cake = food.Find("CakeMold/Cake");
            Assert.Equal(1f, cake.localScale.y, 3);
            Assert.Equal(0f, cake.parent.Find("Batter").localScale.y, 3);
            Until(() => cooking.stepResultTransform == food, 5f, "result handed over");
            Assert.Same(food, cooking.GetStepResultTransform());
            // Unity's == counts a destroyed object as null, so this checks the step object was
            // destroyed after handing over its result.
            Assert.True(step == null);
        }

        [Fact]
        public void ButtonBakesOnlyOnceItIsReleasedAndTheFoodKeepsBakingMeanwhile()
        {
            var kitchen = KitchenSceneFixture.Load();
            RegisterOven(BakingTime);
            RegisterCakeMold();
            StartAtStep(kitchen, DessertType.Cake, 1);
            var step = WaitForStep<BakingStepController>();
            var model = step.OvenModel.GetComponent<OvenModelController>();
            Until(() => step.OvenModel.GetComponent<TouchScript>() != null, 10f, "push-in tap awaited");
            var cake = model.GetFoodResultParent().Find("CakeMold/Cake");
            Tap(OvenBodyPoint(step));
            Until(() => model.BtnObj.GetComponent<EventTriggerListener>() != null, 5f, "oven button armed");

            Press(model.BtnObj.position);
            Engine.RunFor(1f);
            Assert.False(model.isBaking);
            // Holding the button for a second starts no bake, so the cake keeps its starting
            // height of 0.2.
            Assert.Equal(0.2f, cake.localScale.y, 3);

            Release(model.BtnObj.position);
            Engine.RunFor(BakingTime / 2f);
            // Half the bake in, the cake should be near 0.6, halfway from its 0.2 start to its
            // full height of 1.
            Assert.InRange(cake.localScale.y, 0.5f, 0.7f);
            Assert.False(model.isBakingOver);
            // Pressing again while it bakes starts no second timer.
            Tap(model.BtnObj.position);
            // Only the remaining half plus 0.2 s is allowed; a restarted timer would need the full
            // 3 s and the wait would fail.
            Until(() => model.isBakingOver, BakingTime / 2f + 0.2f, "bake over");
        }

        [Fact]
        public void SeveralFoodsEachBakeOnTheirOwnPlace()
        {
            var kitchen = KitchenSceneFixture.Load();
            RegisterOven(BakingTime);
            RegisterPuddingTest(3);
            var cooking = StartAtStep(kitchen, DessertType.Pudding, 3);
            var step = WaitForStep<BakingStepController>();
            var model = step.OvenModel.GetComponent<OvenModelController>();
            // The single child is the food parent that holds all the cups.
            Until(() => model.Dish.childCount == 1, 6f, "food on the dish");
            var cups = model.GetFoodResultParent().GetComponentsInChildren<PuddingContainerController>();
            Assert.Equal(3, cups.Length);
            for (int i = 0; i < cups.Length; i++)
            {
                // Cup i must sit at FoodPos[i], so the cups follow the FoodPos order.
                Assert.Equal(model.FoodPos[i], cups[i].transform.localPosition);
                Assert.Equal(Vector3.one * 0.8f, cups[i].transform.localScale);
            }

            var food = BakeThroughTheOven(step, out _);

            Until(() => cooking.stepResultTransform == food, 5f, "result handed over");
            foreach (var cup in cups)
            {
                var pudding = cup.transform.Find("Pudding(Clone)");
                Assert.NotNull(pudding);
                var material = pudding.Find("dj_buding").GetComponent<SkinnedMeshRenderer>().sharedMaterial;
                // An alpha of 1 means the baked pudding's material is fully opaque.
                Assert.Equal(1f, material.GetColor("_Color").a, 3);
                Assert.Equal("Talmenix/Unlit/Color Texture", material.shader.name);
                // The baked cup no longer holds its raw layers.
                Assert.Null(cup.transform.Find("buding01"));
                Assert.Null(cup.transform.Find("buding02"));
            }
        }
    }
}
