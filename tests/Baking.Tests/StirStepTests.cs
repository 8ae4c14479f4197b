/*
 * Drives the stir step through pointer input for the cookie and the egg tart. The cookie test
 * moves through its stages in order, flour into the sieve, sifting, milk, yolk, sugar and
 * stirring, each stage waiting on the state the one before leaves behind. The egg-tart test taps
 * the egg until it breaks and checks that the container slides away and the sieve controller comes
 * up after it. Progress is read both from the controllers and from what the scene shows: scales,
 * positions, colliders and whether the next step has loaded.
 */
using KitchenScene;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using static Baking.Tests.MixStirBoilLayout;

namespace Baking.Tests
{
    /// <summary>
    /// The stir step (the first step of cookie and egg tart): flour poured into the sieve and sifted,
    /// condiments poured, the yolk dropped in, then the spoon stirred in circles.
    /// </summary>
    public class StirStepTests : EngineTest
    {
        [Fact]
        public void CookieStirSiftsFlourTakesMilkYolkAndSugarThenStirringEndsTheStep()
        {
            // Captures log output until the end of the test, when the using disposes it.
            using var log = Log.Capture();
            var kitchen = KitchenSceneFixture.Load();
            AimStations(kitchen);
            StirStep();
            // Marks PastryMoldsStep so the test can see when the stir step hands on.
            NextStepMarker("PastryMoldsStep");
            kitchen.StartDessert(DessertType.Cookie);

            var step = Live<StirStepController>();

            // Flour poured into the sieve fills it.
            var sift = Live<SiftFlourController>();
            var flour = NextBottle();
            // Held 2.7 s over the sieve's drop collider, the flour bag empties and is destroyed,
            // leaving the sieve's flour at full scale 1.
            DragAndHold(flour.transform, ScreenOf(step.siftFlourDropCollider.transform), 2.7f);
            Release();
            Until(() => flour == null, 1f, "flour bag gone");
            Near(Vector3.one, sift.flourSifter.flour.localScale);

            // Sifting: the flour goes through as the sieve is shaken, to 90 %.
            Until(() => sift.flourSifter.canOperate, 3f, "sieve ready");
            var sifter = ScreenOf(sift.flourSifter.transform);
            EventSystem.current.Press(sifter);
            // About 4.6 s of frames; t * 60 counts frames, so the pointer swings +30 and -30 px on
            // alternate frames (t 0 gives +30, t 1/60 gives -30).
            for (float t = 0f; t < 4.6f; t += 1f / 60f)
            {
                EventSystem.current.Drag(sifter + new Vector2(t * 60f % 2f < 1f ? 30f : -30f, 0f));
                Engine.Step();
            }
            // The sieve passes at least 90 %, the fallen flour's scale equals that share, and what
            // is left in the sieve is scaled between 0.05 and 0.1.
            Assert.True(sift.currentPercentage >= 0.9f);
            Near(Vector3.one * sift.currentPercentage, sift.flourDown.localScale);
            Assert.InRange(sift.flourSifter.flour.localScale.x, 0.05f, 0.1f);
            Assert.True(sift.flourSifter.effect.gameObject.activeSelf);
            Release();
            Until(() => sift.flourDown.parent == step.ingredientParent, 1f, "sifted flour in the bowl");

            // Milk: released away from the bowl it does not pour and goes back; over the bowl it does.
            var milk = NextBottle();
            var milkResult = step.ingredientParent.Find("Result_NiuNai(Clone)");
            // Screen point (200, 900) is away from the bowl: held there the milk does not pour,
            // and released it goes back with progress 0 and its result still at y -0.077.
            DragAndHold(milk.transform, new Vector2(200f, 900f), 2.7f);
            Assert.False(milk.isPouring);
            Release();
            Engine.RunFor(0.3f);
            Assert.NotNull(milk);
            Assert.False(milk.isDragging);
            Assert.Equal(0f, milk.GetCurrentProgress());
            Near(new Vector3(0f, -0.077f, 0f), milkResult.localPosition);
            DragAndHold(milk.transform, ScreenOf(step.condimentDropCollider.transform), 2.7f);
            Release();
            Until(() => milk == null, 1f, "milk gone");
            // Poured over the bowl the milk's result rises from y -0.077 to -0.039 at scale 0.03.
            Near(new Vector3(0f, -0.039f, 0f), milkResult.localPosition);
            Near(Vector3.one * 0.03f, milkResult.localScale);

            // The yolk, dropped on the bowl, tips into it.
            var yolk = Live<EggYolkIngredientController>();
            var yolkBall = yolk.yolkHolder.Find("EggYolk");
            Until(() => yolk.targetCollider != null, 2f, "yolk ready");
            DragAndHold(yolk.transform, ScreenOf(step.ingredientDropCollider.transform), 0.2f);
            Release();
            Assert.True(yolk.isDroppedToCollider);
            Until(() => yolkBall.parent == step.ingredientParent, 2f, "yolk in the bowl");
            // The yolk ball falls under physics in the bowl, and is kinematic again once stirring
            // is ready.
            Assert.False(yolkBall.GetComponent<Rigidbody>().isKinematic);

            var sugar = NextBottle();
            DragAndHold(sugar.transform, ScreenOf(step.condimentDropCollider.transform), 2.7f);
            Release();
            Until(() => sugar == null, 1f, "sugar gone");

            // Stirring in circles flattens the ingredients into the rising surface until the progress is 1.
            var detector = step.stirInputDetectorCollider.GetComponent<StirStepInputDetector>();
            Until(() => kitchen.progressBar.gameObject.activeSelf, 4f, "stir ready");
            Assert.True(yolkBall.GetComponent<Rigidbody>().isKinematic);
            // 5.2 s of circling fills the detector's progress, flattens the ingredients to under
            // 0.01 in y and brings the surface's _alpha to 1.
            StirAround(ScreenOf(step.stirInputDetectorCollider.transform), 5.2f);
            Assert.True(detector.Progress >= 1f);
            Assert.True(kitchen.progressBar.Percentage > 0.99f);
            Assert.InRange(step.ingredientParent.localScale.y, 0f, 0.01f);
            var surface = step.resultParent.Find("CommonIngredientCircleSurface(Clone)");
            Assert.Equal(1f, surface.GetComponent<MeshRenderer>().material.GetFloat("_alpha"), 2);
            // A full progress is not enough: the next step loads only after the release, which
            // also turns off the detector's collider.
            Assert.False(StepLoaded("PastryMoldsStep"));
            Release();
            Assert.False(step.stirInputDetectorCollider.enabled);
            Until(() => StepLoaded("PastryMoldsStep"), 4f, "pastry-molds step loaded");
        }

        [Fact]
        public void EggTartStirBreaksTheEggOverTheSeparatorInTwoTapsAndSlidesTheWhiteAway()
        {
            using var log = Log.Capture();
            var kitchen = KitchenSceneFixture.Load();
            AimStations(kitchen);
            StirStep();
            kitchen.StartDessert(DessertType.EggTart);

            var step = Live<StirStepController>();
            var egg = Live<EggIngredientController>();
            Until(() => egg.gameObject.activeSelf, 1f, "egg shown");
            Engine.RunFor(1.2f);
            Assert.True(egg.EggFilter.gameObject.activeSelf);
            Assert.True(step.eggContainer.gameObject.activeSelf);
            Tap(egg.EggShell);
            Engine.RunFor(0.6f);
            // One tap does not break the egg even after 0.6 s; the second tap does, within 0.1 s.
            Assert.False(egg.IsBreakEnd);
            Tap(egg.EggShell);
            Engine.RunFor(0.1f);
            Assert.True(egg.IsBreakEnd);
            // Then the egg container slides past x 0.7, the egg is destroyed and the sieve
            // controller appears.
            Until(() => step.eggContainer.localPosition.x > 0.7f, 6f, "egg container slid away");
            Until(() => egg == null, 2f, "egg gone");
            Live<SiftFlourController>();
        }
    }
}
