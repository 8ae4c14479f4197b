using KitchenScene;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using static Baking.Tests.MixStirBoilLayout;

namespace Baking.Tests
{
    /// <summary>
    /// The boil step (Pudding's first): the egg cracked into the milk pan, milk and sugar poured,
    /// then stirring in circles until the pan is done.
    /// </summary>
    public class BoilStepTests : EngineTest
    {
        [Fact]
        public void PuddingBoilTakesEggMilkAndSugarThenStirringFillsTheBarAndTheStepEnds()
        {
            using var log = Log.Capture();
            var kitchen = KitchenSceneFixture.Load();
            AimStations(kitchen);
            BoilStep();
            NextStepMarker("PuddingStep");
            Resources.Register(AudioMasterKeys.Sound.BASE_PATH + "03009", new AudioClip("03009", 10f));
            kitchen.StartDessert(DessertType.Pudding);

            var step = Live<BoilStepController>();
            var model = step.GetComponentInChildren<BoilStepModelController>();
            var boilerAtRest = model.Boiler.localPosition;

            // The pan slides in on its path (1.5 s, the wait the step makes for it) and grows to full size.
            var egg = Live<EggIngredientController>();
            Near(boilerAtRest, model.Boiler.localPosition);
            Near(Vector3.one, model.Boiler.localScale);
            Assert.True(model.ovenEffect.isPlaying);

            // Taps closer than half a second count once; the third counted tap cracks the egg.
            Engine.RunFor(0.6f);
            Tap(egg.EggShell);
            Engine.RunFor(0.2f);
            Tap(egg.EggShell);
            Engine.RunFor(0.6f);
            Tap(egg.EggShell);
            Engine.RunFor(0.6f);
            Assert.False(egg.IsBreakEnd);
            Tap(egg.EggShell);
            Until(() => egg.IsBreakEnd, 0.1f, "egg broken");
            Until(() => step.FoodBox.Find("EggResult/eggWhiteYolk(Clone)") != null, 2f, "egg in the pan");
            Assert.False(egg.Bowl.gameObject.activeSelf);

            // Milk: a pour that leaves the pan pauses, the carton goes back, and the liquid rises with what went in.
            var milk = NextBottle();
            var surface = step.FoodBox.Find("CommonIngredientCircleSurface(Clone)");
            float surfaceStart = surface.localPosition.y;
            DragAndHold(milk.transform, ScreenOf(step.powderCollider.transform), 1.5f);
            EventSystem.current.Drag(new Vector2(100f, 100f));
            Engine.RunFor(1f);
            Release();
            Engine.RunFor(0.5f);
            Assert.NotNull(milk);
            Assert.InRange(milk.GetCurrentProgress(), 0.4f, 0.6f);
            Assert.InRange(surface.localPosition.y - surfaceStart, 0.035f, 0.053f);
            DragAndHold(milk.transform, ScreenOf(step.powderCollider.transform), 1.8f);
            Release();
            Until(() => milk == null, 1f, "milk carton gone");
            Assert.Equal(surfaceStart + 0.088f, surface.localPosition.y, 3);

            var sugar = NextBottle();
            DragAndHold(sugar.transform, ScreenOf(step.powderCollider.transform), 2.7f);
            Release();
            Until(() => sugar == null, 1f, "sugar bag gone");

            // Stirring: only moving strokes count and sound; a held still spoon adds nothing after 0.2 s.
            var detector = Live<StirStepInputDetector>();
            Until(() => kitchen.progressBar.gameObject.activeSelf && Camera.main.transform.eulerAngles.x > 59f, 3f, "stir ready");
            Engine.RunFor(0.2f);
            var centre = ScreenOf(step.StirCollider.transform);
            StirAround(centre, 2f);
            float stirred = detector.Progress;
            Assert.InRange(stirred, 1.9f / 7f, 2.1f / 7f);
            var stirSound = detector.GetComponent<AudioSource>();
            Assert.True(stirSound.isPlaying);
            Engine.RunFor(1f);
            Assert.InRange(detector.Progress - stirred, 0f, 0.25f / 7f);
            Assert.False(stirSound.isPlaying);
            Release();
            StirAround(centre, 5.2f);
            Assert.True(detector.Progress >= 1f);
            Assert.True(kitchen.progressBar.Percentage > 0.99f);
            Assert.True(model.HotEffect.isPlaying);
            Near(new Vector3(5f, 0f, 5f), step.FoodBox.Find("EggResult/eggWhiteYolk(Clone)/york").localScale, 0.05f);
            Assert.False(StepLoaded("PuddingStep"));
            Release();
            Until(() => StepLoaded("PuddingStep"), 4f, "pudding step loaded");
            Assert.True(step == null);
        }
    }
}
