/*
 * Two tests run the egg-tart step inside a loaded kitchen scene, with a probe standing in as the
 * pastry-molds step and recording what it is handed. The first test takes each of the six tart
 * cases in turn, clicks it three times, and checks that the shell's first blend shape grows by a
 * third with each click. It then checks that all six tarts reach the probe with an
 * EggTartController and without their container controller. The second test taps one case four
 * times during a single press and checks that only the first tap counts.
 */
using System.Linq;
using KitchenScene;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using static Baking.Tests.KitchenStepLayouts;
using static Baking.Tests.MixStirBoilLayout;

namespace Baking.Tests
{
    /// <summary>
    /// Egg-tart shaping: each of the six tart cases is pressed three times, then the tarts go on.
    /// </summary>
    public class EggTartStepTests : EngineTest
    {
        [Fact]
        public void EachOfSixCasesPressedThreeTimesGivesSixTarts()
        {
            var kitchen = KitchenSceneFixture.Load();
            OtherStep("StirStep", true);
            OtherStep("PastryMoldsStep", false);
            EggTartStep(kitchen);
            kitchen.StartDessert(DessertType.EggTart);
            var cooking = kitchen.gameManager.cookingProcessController.GetComponent<CookingController>();
            EggTartStepController step = null;
            Until(() => (step = cooking.currentCookingStepController as EggTartStepController) != null, 10f, "the egg-tart step");
            var plate = step.transform.Find("GeneralParent/ResultPlate");

            for (int tart = 0; tart < 6; tart++)
            {
                EggTartContainerController tartCase = null;
                // A case still showing its button indication but not yet moved under the plate is
                // one left to do, so tarts already finished are skipped.
                Until(() => (tartCase = Object.FindObjectsOfType<EggTartContainerController>().FirstOrDefault(c => c.buttonIndication != null && c.transform.parent != plate)) != null,
                    5f, "tart case " + tart);
                Assert.True(step.fingerAnimator.gameObject.activeSelf);
                var shell = tartCase.transform.GetChild(0).GetChild(0).GetComponent<SkinnedMeshRenderer>();
                var at = KitchenSceneFixture.ScreenPoint(tartCase.transform.position);
                for (int press = 1; press <= 3; press++)
                {
                    EventSystem.current.Click(at);
                    // The weight is read straight after the click, with no frame run. Presses 1, 2
                    // and 3 give 33.333, 66.667 and 100, compared to three decimal places.
                    Assert.Equal(press * 100f / 3f, shell.GetBlendShapeWeight(0), 3);
                    // Running 0.6 s lets the press play out, so the finished flag becomes true
                    // only after the third press.
                    Engine.RunFor(0.6f);
                    Assert.Equal(press == 3, tartCase.isEggTartFinished);
                }
                Until(() => tartCase.transform.parent == plate, 1f, "tart " + tart + " on the plate");
                Assert.NotNull(tartCase.GetComponent<EggTartController>());
            }

            ProbeStep pastryMolds = null;
            Until(() => (pastryMolds = Object.FindObjectOfType<ProbeStep>()) != null && pastryMolds.started, 10f, "the pastry-molds step");
            Assert.Equal("PastryResult", pastryMolds.received.name);
            var tarts = pastryMolds.received.Cast<Transform>().ToArray();
            Assert.Equal(6, tarts.Length);
            Assert.All(tarts, t => Assert.NotNull(t.GetComponent<EggTartController>()));
            Assert.All(tarts, t => Assert.Null(t.GetComponent<EggTartContainerController>()));
        }

        [Fact]
        public void TapsDuringTheSpinOfAPressAreNotCounted()
        {
            var kitchen = KitchenSceneFixture.Load();
            OtherStep("StirStep", true);
            OtherStep("PastryMoldsStep", false);
            EggTartStep(kitchen);
            kitchen.StartDessert(DessertType.EggTart);
            EggTartContainerController tartCase = null;
            Until(() => (tartCase = Object.FindObjectsOfType<EggTartContainerController>().FirstOrDefault(c => c.buttonIndication != null)) != null, 10f, "tart case");
            var shell = tartCase.transform.GetChild(0).GetChild(0).GetComponent<SkinnedMeshRenderer>();
            var at = KitchenSceneFixture.ScreenPoint(tartCase.transform.position);

            // Four taps 0.1 s apart all land within 0.4 s of the first one.
            for (int tap = 0; tap < 4; tap++)
            {
                EventSystem.current.Click(at);
                Engine.RunFor(0.1f);
            }
            // A weight of one third means only the first of the four taps was counted.
            Assert.Equal(100f / 3f, shell.GetBlendShapeWeight(0), 3);
            Engine.RunFor(0.2f);
            Assert.False(tartCase.isEggTartFinished);
            // After about 0.6 s the case has turned 120 degrees, one third of a full turn, for its
            // one counted press.
            Assert.Equal(120f, tartCase.transform.localEulerAngles.y, 1);
        }
    }
}
