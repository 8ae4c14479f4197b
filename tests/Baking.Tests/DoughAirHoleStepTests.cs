using KitchenScene;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using static Baking.Tests.KitchenStepLayouts;
using static Baking.Tests.MixStirBoilLayout;

namespace Baking.Tests
{
    /// <summary>
    /// Bread's air-hole step: the pin rolled through its two passes, then the fork docking holes in
    /// the dough, whose result goes on to the oven.
    /// </summary>
    public class DoughAirHoleStepTests : EngineTest
    {
        KitchenSceneFixture kitchen;
        CookingController cooking;
        DoughAirHoleStepController step;

        void StartBread(int needDockTimes, Vector3 doughOffset = default(Vector3))
        {
            kitchen = KitchenSceneFixture.Load();
            OtherStep("MixerStep", true);
            OtherStep("BakingStep", false);
            DoughAirHoleStep(kitchen, needDockTimes, doughOffset);
            kitchen.StartDessert(DessertType.Bread);
            cooking = kitchen.gameManager.cookingProcessController.GetComponent<CookingController>();
            Until(() => (step = cooking.currentCookingStepController as DoughAirHoleStepController) != null, 10f, "the air-hole step");
        }

        [Fact]
        public void BreadRollsThePinForBothPassesDocksTheHolesAndHandsTheDoughToTheOven()
        {
            StartBread(3);
            var raycaster = kitchen.mainCamera.GetComponent<PhysicsRaycaster>();

            // First pass: two seconds of rolling up and down; holding the pin still does not count.
            RollingPinController pin = null;
            Until(() => (pin = step.PropsBox.GetComponentInChildren<RollingPinController>()) != null && pin.IsAllowDrag && raycaster.enabled, 5f, "the pin");
            Assert.Equal(1f, Roll(pin, new Vector2(0f, 40f), 1f), 2);
            Roll(pin, Vector2.zero, 1f);
            Assert.True(pin.IsAllowDrag);
            Assert.InRange(Roll(pin, new Vector2(0f, 40f), 5f), 0.95f, 1.1f);
            Assert.Equal(new Vector3(0.7f, 0.8f, 1.3f), step.FoodBox.Find("PreDough").localScale);

            // Second pass, the pin turned across: three seconds of rolling sideways.
            Until(() => pin.IsAllowDrag && raycaster.enabled, 5f, "the pin turned across");
            Assert.InRange(Roll(pin, new Vector2(40f, 0f), 5f), 3f, 3.1f);
            Assert.Equal(new Vector3(1.2f, 0.7f, 0.9f), step.FoodBox.Find("PreDough").localScale);

            // The fork: a sideways swipe docks nothing, each downward swipe docks one hole per tine.
            var holes = step.FoodBox.GetComponent<DoughModel>().HoleParent;
            DockHoleForkController fork = null;
            Until(() => (fork = Object.FindObjectOfType<DockHoleForkController>()) != null && raycaster.enabled, 10f, "the fork");
            Engine.RunFor(0.2f);
            Swipe(new Vector2(700f, 500f), new Vector2(1000f, 520f));
            Engine.RunFor(1f);
            Assert.Equal(0, holes.childCount);
            for (int dock = 1; dock <= 3; dock++)
            {
                Swipe(new Vector2(960f, 700f), new Vector2(960f, 400f));
                Until(() => holes.childCount == 3 * dock, 2f, "the holes of dock " + dock);
                Engine.RunFor(1.5f);
            }

            // The dough, holes and all, is the result the oven step is handed.
            ProbeStep oven = null;
            Until(() => (oven = Object.FindObjectOfType<ProbeStep>()) != null && oven.started, 10f, "the oven step");
            Assert.Equal("DoughResult", oven.received.name);
            Assert.Same(holes, oven.received.GetComponentInChildren<DoughModel>().HoleParent);
            Assert.Equal(9, holes.childCount);
        }

        [Fact]
        public void ForkOffTheDoughDocksNothing()
        {
            StartBread(1, new Vector3(0f, 0f, 2f));
            var pin = RollBothPasses();
            var holes = step.FoodBox.GetComponent<DoughModel>().HoleParent;
            Until(() => Object.FindObjectOfType<DockHoleForkController>() != null && kitchen.mainCamera.GetComponent<PhysicsRaycaster>().enabled, 10f, "the fork");
            Swipe(new Vector2(960f, 700f), new Vector2(960f, 400f));
            Engine.RunFor(3f);
            Assert.Equal(0, holes.childCount);
            Assert.Same(step, cooking.currentCookingStepController);
        }

        RollingPinController RollBothPasses()
        {
            var raycaster = kitchen.mainCamera.GetComponent<PhysicsRaycaster>();
            RollingPinController pin = null;
            Until(() => (pin = step.PropsBox.GetComponentInChildren<RollingPinController>()) != null && pin.IsAllowDrag && raycaster.enabled, 5f, "the pin");
            Roll(pin, new Vector2(0f, 40f), 5f);
            Until(() => pin.IsAllowDrag && raycaster.enabled, 5f, "the pin turned across");
            Roll(pin, new Vector2(40f, 0f), 5f);
            return pin;
        }

        // Holds the pin and moves the pointer back and forth by swing every frame, for at most that long
        // or until the pass ends; gives the time it held the pin.
        static float Roll(RollingPinController pin, Vector2 swing, float seconds)
        {
            Vector2 at = KitchenSceneFixture.ScreenPoint(pin.transform.position);
            Input.mousePosition = at;
            Input.SetMouseButton(0, true);
            int frames = 0;
            while (frames < seconds * 60f && pin.IsAllowDrag)
            {
                Input.mousePosition = at + (frames % 2 == 0 ? swing : -swing);
                Engine.Step();
                frames++;
            }
            Input.SetMouseButton(0, false);
            Engine.Step();
            return frames / 60f;
        }

        static void Swipe(Vector2 from, Vector2 to)
        {
            Input.mousePosition = from;
            Input.SetMouseButton(0, true);
            Engine.Step();
            Input.mousePosition = to;
            Input.SetMouseButton(0, false);
            Engine.Step();
        }
    }
}
