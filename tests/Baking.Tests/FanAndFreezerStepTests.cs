/*
 * Two tests run the pudding's cooling steps in a loaded kitchen. In the fan step, holding a finger
 * on the fan fills the progress bar. In the freezer step, an upward swipe pushes the plate in and
 * moving drags on a collider chill the cups. Both tests feed input frame by frame, check timing
 * windows and effect states, and end on the cups handed to the cooking flow.
 */
using KitchenScene;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using static Baking.Tests.HeatAndServeStepLayouts;
using static Baking.Tests.MixStirBoilLayout;

namespace Baking.Tests
{
    public class FanAndFreezerStepTests : EngineTest
    {
        [Fact]
        public void HeldFanTimeFillsTheBarAndEndsTheStep()
        {
            var kitchen = KitchenSceneFixture.Load();
            RegisterFan();
            RegisterPuddingTest(3);
            var cooking = StartAtStep(kitchen, DessertType.Pudding, 2);
            var step = WaitForStep<FanStepController>();
            var fan = step.GetComponentInChildren<FanController>();
            var ingredients = step.transform.Find("GeneralParent/IngredientParent");
            Until(() => kitchen.progressBar.gameObject.activeSelf, 5f, "fan in place");
            // The three pudding cups wait under the step's ingredient parent before the fan runs.
            Assert.Equal(3, ingredients.childCount);

            Press(fan.transform.position);
            Hold(2f);
            Release(fan.transform.position);
            // Two seconds of holding give 0.4 of the bar, so the full fan time is 5 s. The window
            // allows a few frames either way.
            Assert.InRange(kitchen.progressBar.Percentage, 0.38f, 0.42f);
            var steam = ingredients.GetChild(0).Find("PuddingSteamEffect").GetComponent<ParticleSystem>();
            // The release just made starts the first cup's steam.
            Assert.True(steam.isPlaying);
            // Released, the fan adds no time.
            Hold(1f);
            Assert.InRange(kitchen.progressBar.Percentage, 0.38f, 0.42f);

            Press(fan.transform.position);
            // Pressing again stops the steam the release started.
            Assert.False(steam.isPlaying);
            float start = Time.time;
            Until(() => kitchen.progressBar.Percentage >= 1f, 3f, "bar full");
            // 95 % of the 5 s fills it: 4.75 s of holding in all.
            Assert.InRange(Time.time - start, 2.65f, 2.85f);
            Hold(0.5f);
            // Holding on past a full bar must not end the step while the finger is still down.
            Assert.True(step != null);
            Release(fan.transform.position);

            Until(() => cooking.stepResultTransform != null, 5f, "cooled puddings handed over");
            var result = cooking.stepResultTransform;
            Assert.Equal("ResultParent", result.name);
            Assert.Equal(3, result.childCount);
            foreach (Transform cup in result)
            {
                Assert.NotNull(cup.GetComponent<PuddingContainerController>());
                // Every handed-over cup keeps its pudding controller and has its steam object
                // switched off.
                Assert.False(cup.Find("PuddingSteamEffect").gameObject.activeSelf);
            }
        }

        [Fact]
        public void UpwardSwipePushesThePlateInAndOnlyMovingDragsChillTheCups()
        {
            var kitchen = KitchenSceneFixture.Load();
            RegisterFreezer();
            RegisterPuddingTest(2);
            var cooking = StartAtStep(kitchen, DessertType.Pudding, 4);
            var step = WaitForStep<FreezerStepController>();
            var plate = step.ModelController.FoodPlate;
            Until(() => plate.childCount == 1, 6f, "cups on the plate");
            var cups = plate.GetChild(0).GetComponentsInChildren<PuddingContainerController>();
            Engine.RunFor(1.2f);
            // This is the plate's resting place after the pull-out. It is compared with the
            // plate's place after the sideways swipe.
            var pulledOut = plate.localPosition;

            // A sideways swipe does not push the plate in.
            var screen = new Vector2(900f, 400f);
            EventSystem.current.Press(screen);
            Engine.Step();
            // This move goes 300 px right and 50 px up, which is mostly sideways, so the plate
            // must stay out. The later move of 50 px right and 300 px up is mostly upward and
            // brings the plate to local (0, -0.2, 0).
            EventSystem.current.Drag(screen + new Vector2(300f, 50f));
            Engine.Step();
            EventSystem.current.Release(screen + new Vector2(300f, 50f));
            Engine.RunFor(1f);
            Assert.Equal(pulledOut, plate.localPosition);

            EventSystem.current.Press(screen);
            Engine.Step();
            EventSystem.current.Drag(screen + new Vector2(50f, 300f));
            Engine.Step();
            EventSystem.current.Release(screen + new Vector2(50f, 300f));
            Engine.RunFor(1.2f);
            Assert.Equal(new Vector3(0f, -0.2f, 0f), plate.localPosition);

            var drag = step.DragCollider;
            Until(() => drag.GetComponent<EventTriggerListener>() != null, 5f, "freezer drag armed");
            // A further 0.6 s passes after the drag listener appears, before the first press on
            // the drag collider.
            Engine.RunFor(0.6f);
            Press(drag.position);
            Stir(2f);
            Release(drag.position);
            float level = cups[0].GetComponent<MeshRenderer>().sharedMaterial.GetFloat("_Level");
            // Two seconds of stirring bring the first cup's _Level into the range from 0.36 to
            // 0.42.
            Assert.InRange(level, 0.36f, 0.42f);
            Press(drag.position);
            Hold(1f);
            // A finger held without moving leaves the level where stirring left it. The level is
            // read here on the second cup and must equal the first.
            Assert.Equal(level, cups[1].GetComponent<MeshRenderer>().sharedMaterial.GetFloat("_Level"));
            // Stirring goes on for at most 3.2 s more and stops as soon as the model controller
            // forbids dragging.
            Stir(3.2f, () => step.ModelController.IsAllowDrag == false);
            Release(drag.position);
            Assert.False(step.ModelController.IsAllowDrag);

            Until(() => cooking.stepResultTransform != null, 8f, "chilled cups handed over");
            // The cups are handed over under the parent they already had on the plate.
            Assert.Same(cups[0].transform.parent, cooking.stepResultTransform);
            foreach (var cup in cups)
            {
                // Every cup ends with the ice material, with or without an instance suffix, and
                // with the named effect cloned under it.
                Assert.Equal("budingbeiIceMaterial", cup.GetComponent<MeshRenderer>().sharedMaterial.name.Replace("(Clone)", ""));
                Assert.NotNull(cup.transform.Find("布丁冒冷气(Clone)"));
            }
        }
    }
}
