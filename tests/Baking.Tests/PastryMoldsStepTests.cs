/*
 * Runs the pastry-molds step for the egg tart, the cookie and the cake, using Layout to set up the
 * scene and act as the player and Steps for waiting, finding live objects and comparing vectors.
 * Each test loads the kitchen, aims the stations, registers the step and starts the dessert at the
 * step's index, then finds the live PastryMoldsStepController, pours batter into the gun and pipes
 * every pastry. HandedOn is how each test knows the step has finished: it waits until the cooking
 * controller publishes a result with the expected name. The cake tests add a swipe that turns the
 * tray and two knife strokes of cream before piping, and the cake then gets items dropped from the
 * trays.
 */
using System.Linq;
using BakingCommon;
using KitchenScene;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using Layout = Baking.Tests.BrushPastryPizzaLayout;
using Steps = Baking.Tests.MixStirBoilLayout;

namespace Baking.Tests
{
    /// <summary>
    /// The pastry-molds step of the egg tart, the cookie and the cake, started by the dessert's
    /// cooking controller: the pastries are laid on the tray, the player pours the batter into the
    /// piping gun and pipes each pastry; the cake is first turned and creamed, and last gets a fruit
    /// and an ornament.
    /// </summary>
    public class PastryMoldsStepTests : EngineTest
    {
        /// <summary>
        /// Polls for up to 10 s until the cooking controller's result is set and has the given
        /// name; the name check matters because another result, such as the egg tarts put in at the
        /// start of the egg tart test, may already be there.
        /// </summary>
        static Transform HandedOn(KitchenSceneFixture kitchen, string name)
        {
            var cooking = Layout.Cooking(kitchen);
            Steps.Until(() => cooking.stepResultTransform != null && cooking.stepResultTransform.name == name, 10f, name + " handed on");
            return cooking.stepResultTransform;
        }

        [Fact]
        public void EggTartsOfTheEggTartStepAreEachFilledFromTheGun()
        {
            var kitchen = KitchenSceneFixture.Load();
            Layout.AimStations(kitchen);
            Layout.PastryMoldsStep();
            kitchen.StartDessertAtStep(DessertType.EggTart, 2);
            // The egg tarts are set as the cooking controller's step result before the step is
            // driven.
            Layout.Cooking(kitchen).SetStepResultTransform(Layout.EggTarts());

            var step = Steps.Live<PastryMoldsStepController>().transform;
            Layout.PourBatterIntoGun(step);
            Layout.PipeEveryPastry(step);

            var result = HandedOn(kitchen, "PastryMoldsResult");
            Assert.Equal(6, result.childCount);
            foreach (Transform tart in result)
            {
                Assert.StartsWith("EggTart", tart.name);
                Assert.True(tart.GetComponent<EggTartController>().GetPastryMoldsLevel() > 0.95f);
                // Each tart's resultPlane must be a direct child of that tart.
                Assert.Equal(tart, tart.GetComponent<EggTartController>().resultPlane.parent);
            }
        }

        [Fact]
        public void CookiesAreMouldedInTheSixMouldsDroppedFromTheTray()
        {
            var kitchen = KitchenSceneFixture.Load();
            Layout.AimStations(kitchen);
            Layout.PastryMoldsStep();
            Layout.CookieMolds();
            kitchen.StartDessertAtStep(DessertType.Cookie, 1);

            var step = Steps.Live<PastryMoldsStepController>().transform;
            var tray = step.Find("GeneralParent/PastryParent");
            Layout.DropMoulds(kitchen, tray, 6);
            // Exactly six moulds end up on the tray, one per drop.
            Assert.Equal(6, tray.childCount);
            Layout.PourBatterIntoGun(step);
            Layout.PipeEveryPastry(step);

            var result = HandedOn(kitchen, "PastryMoldsResult");
            Assert.Equal(6, result.childCount);
            foreach (Transform mould in result)
            {
                // Every mould has the same name, CookieMold0.
                Assert.Equal("CookieMold0", mould.name);
                Assert.True(mould.GetComponent<PastryMoldsCookieController>().GetPastryMoldsLevel() > 0.95f);
                // A y scale of -1 means the ingredient is mirrored along its y axis.
                Steps.Near(new Vector3(1f, -1f, 1f), mould.Find("ingredient").localScale);
            }
        }

        [Fact]
        public void CakeIsTurnedCreamedToBothTargetsPipedAndGivenAFruitAndAnOrnament()
        {
            var kitchen = KitchenSceneFixture.Load();
            Layout.AimStations(kitchen);
            Layout.PastryMoldsStep();
            Layout.Cake();
            kitchen.StartDessertAtStep(DessertType.Cake, 3);

            var step = Steps.Live<PastryMoldsStepController>().transform;
            var general = step.Find("GeneralParent");
            var tray = general.Find("PastryParent");
            var arrow = general.Find("CakeCreamSpinArrow");
            // The swipe only registers once the arrow's collider is enabled and the raycaster is
            // on.
            Steps.Until(() => arrow.GetComponent<Collider>().enabled && Layout.RaycasterOn(), 10f, "the spin arrow shown");
            var parts = tray.Cast<Transform>().Select(t => t.GetComponent<CakeBrushIngredientController>()).ToArray();
            // The tray holds eight cake parts, each with its own cream controller.
            Assert.Equal(8, parts.Length);

            // A swipe on the arrow turns the cake.
            float turnedFrom = tray.eulerAngles.y;
            Layout.SwipeArrow(arrow);
            Engine.RunFor(0.5f);
            // Wraps the turn into the range -180 to 180: from 350 to 20 degrees the difference is
            // -330, and (-330 % 360 + 540) % 360 - 180 gives 30.
            float turned = ((tray.eulerAngles.y - turnedFrom) % 360f + 540f) % 360f - 180f;
            Assert.True(Mathf.Abs(turned) > 30f);

            // The knife creams the outer strip of every part, then the inner one.
            var knife = Layout.ReadyKnife();
            Layout.Cream(knife, parts, Layout.OuterStrip);
            // The raycaster going off marks the end of the first creaming target; input is paused
            // until the knife is ready again.
            Steps.Until(() => !Layout.RaycasterOn(), 3f, "the first creaming target reached");
            // After the outer strip every part is part-way, between 0.19 and 0.34.
            Assert.All(parts, p => Assert.InRange(p.GetProgress(), 0.19f, 0.34f));
            Steps.Until(() => knife.GetComponent<Collider>().enabled && Layout.RaycasterOn(), 5f, "the knife ready again");
            Layout.Cream(knife, parts, Layout.InnerStrip);
            // The knife object is switched off once the second target is reached.
            Steps.Until(() => !knife.gameObject.activeSelf, 3f, "the second creaming target reached");
            Assert.All(parts, p => Assert.True(p.GetProgress() >= 0.34f));

            Layout.PourBatterIntoGun(step);
            Layout.PipeEveryPastry(step);

            var panel = Layout.ReadyTray(kitchen, 7);
            Layout.DropFromTray(panel, 0, tray.TransformPoint(Layout.TrayTop));
            var fruits = panel.extraIngredientUIElementControllerList;
            // The element list from the first tray is passed to the second ReadyTray call.
            panel = Layout.ReadyTray(kitchen, 5, fruits);
            Layout.DropFromTray(panel, 2, tray.TransformPoint(Layout.TrayTop));
            Engine.RunFor(0.6f);
            // By now the tray has exactly one child; Single fails if there are none or more than
            // one.
            var ornament = tray.Cast<Transform>().Single();
            Assert.NotNull(ornament.Find("Ornament2"));
            Steps.Near(new Vector3(0.022f, 0.426f, -0.058f), ornament.localPosition);

            var result = HandedOn(kitchen, "PastryMoldsResult");
            Assert.Equal(8, result.childCount);
            foreach (Transform part in result)
            {
                var cream = part.GetComponent<CakeBrushIngredientController>();
                // Same checks that the renderer uses the very resultMaterial instance.
                Assert.Same(cream.resultMaterial, part.GetComponent<MeshRenderer>().sharedMaterial);
                Assert.True(cream.GetPastryMoldsLevel() > 0.95f);
                // Each part has exactly one child named StrawberryPiece.
                Assert.Single(part.Cast<Transform>(), c => c.name == "StrawberryPiece");
            }
        }

        [Fact]
        public void ASwipeThatGoesOnSpinsTheCakeOnceAndAStrokeLeavesTheKnifeJointWhereItWas()
        {
            var kitchen = KitchenSceneFixture.Load();
            Layout.AimStations(kitchen);
            Layout.PastryMoldsStep();
            Layout.Cake();
            // The blade sits off its joint.
            ((GameObject)Resources.Load("KitchenScene/BrushStep/CreamBowl")).transform.Find("KnifeJoint/Knife").localPosition = new Vector3(0f, 0f, 0.01f);
            kitchen.StartDessertAtStep(DessertType.Cake, 3);

            var general = Steps.Live<PastryMoldsStepController>().transform.Find("GeneralParent");
            var tray = general.Find("PastryParent");
            var arrow = general.Find("CakeCreamSpinArrow");
            Steps.Until(() => arrow.GetComponent<Collider>().enabled && Layout.RaycasterOn(), 10f, "the spin arrow shown");

            // The finger keeps moving a little for two seconds after the swipe: one spin, over by then.
            var at = Steps.ScreenOf(arrow);
            EventSystem.current.Press(at);
            float turnedFrom = tray.eulerAngles.y, turnedTo = 0f;
            // 120 frames of drag, each 0.5 px further left from -200, so the last drag is at
            // -259.5 px.
            for (int i = 0; i < 120; i++)
            {
                EventSystem.current.Drag(at + new Vector2(-200f - i * 0.5f, 0f));
                Engine.Step();
                if (i == 90)
                {
                    // The angle is sampled at frame 90; the final check proves the turn was
                    // already over then and the continued movement started no second spin.
                    turnedTo = tray.eulerAngles.y;
                }
            }
            Assert.NotEqual(turnedFrom, turnedTo);
            Assert.Equal(turnedTo, tray.eulerAngles.y, 2);
            EventSystem.current.Release(at + new Vector2(-260f, 0f));

            var knife = Layout.ReadyKnife();
            // The joint's world position is recorded before the stroke and must be the same after
            // it, even with the blade off its joint.
            var joint = knife.transform.parent.position;
            var parts = tray.Cast<Transform>().Select(t => t.GetComponent<CakeBrushIngredientController>()).ToArray();
            Layout.Cream(knife, parts, Layout.OuterStrip);
            Steps.Near(joint, knife.transform.parent.position);
        }
    }
}
