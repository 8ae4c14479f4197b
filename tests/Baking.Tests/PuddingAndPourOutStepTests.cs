/*
 * Drives the pudding and pour-out kitchen steps with simulated pointer input and checks what each
 * step hands on to the cooking controller. The pudding test brings the cups to the plate one at a
 * time, fills each with a topping dropped from the panel at the plate spot, then pours the bowl
 * into each cup. The pour-out tests share two helpers: one waits for the pre-box tween to finish,
 * the other drags each piece onto the plate and checks the plate's turn after every drop. That
 * path runs once for pudding cups and once for cookie moulds, each test first registering what the
 * step loads and starting the dessert at a given step.
 */
using System.Linq;
using KitchenScene;
using UnityEngine;
using Xunit;
using static Baking.Tests.HeatAndServeStepLayouts;
using static Baking.Tests.MixStirBoilLayout;

namespace Baking.Tests
{
    public class PuddingAndPourOutStepTests : EngineTest
    {
        /// <summary>
        /// Where a cup stands to get its topping: the plate spot the cups fly to.
        /// </summary>
        static Vector3 PlateSpot(PuddingStepController step)
        {
            // The offset is in GeneralParent's local space, so the spot follows the step wherever
            // it stands; TransformPoint gives the world point that DropFromPanel takes.
            return step.transform.Find("GeneralParent").TransformPoint(new Vector3(-0.184f, 0.479f, 0.516f));
        }

        [Fact]
        public void EachCupGetsATopping_ThenTheBowlHeldOverItFillsIt()
        {
            var kitchen = KitchenSceneFixture.Load();
            RegisterPuddingStep(2);
            RegisterToppings(Paths(GuoJiangPrefix, 7));
            var cooking = StartAtStep(kitchen, DessertType.Pudding, 1);
            var step = WaitForStep<PuddingStepController>();
            var cups = step.GetComponentsInChildren<PuddingContainerController>();
            var panel = WaitForPanel(kitchen);
            var topping = panel.GetIngredientUIElement(0);

            // Last cup first: it stands on the plate; the other waits at the side.
            Until(() => cups[1].isInPlate && cups[1].transform.parent.name == "PuddingParent", 5f, "last cup on the plate");
            Assert.False(cups[0].isInPlate, "first cup waits");
            // A drop half a unit off the plate spot in x and y must not count: three seconds later
            // neither cup holds a topping.
            DropFromPanel(topping, PlateSpot(step) + new Vector3(0.5f, 0.5f, 0f));
            Engine.RunFor(3f);
            Assert.False(cups[1].IsExtraIngredientFull(), "no topping in the last cup");
            Assert.False(cups[0].IsExtraIngredientFull(), "no topping in the first cup");

            DropFromPanel(topping, PlateSpot(step));
            // Right after a good drop, the last cup's collider is already off.
            Assert.False(cups[1].selfCollider.enabled);
            Until(() => cups[1].IsExtraIngredientFull(), 4f, "topping poured into the last cup");
            // The first cup comes onto the plate only after the last one is full, and the extra
            // half second passes before the next drop.
            Until(() => cups[0].isInPlate && cups[0].transform.parent.name == "PuddingParent", 5f, "next cup on the plate");
            Engine.RunFor(0.5f);
            DropFromPanel(topping, PlateSpot(step));
            Until(() => cups[0].IsExtraIngredientFull(), 4f, "topping poured into the first cup");

            var bowl = step.GetComponentInChildren<PudidngStepPudidngBowlController>();
            foreach (var cup in cups)
            {
                // The bowl takes the cups in the order GetComponentsInChildren returned them; it
                // is pressed only once this cup's collider is its first target and it is not being
                // dragged.
                Until(() => bowl.canDrag && bowl.targetColliderList[0] == cup.selfCollider && !bowl.isDragging, 8f, "bowl over " + cup.name);
                Engine.RunFor(0.5f);
                Press(bowl.transform.position);
                Hold(1f);
                Release(bowl.transform.position);
                Engine.RunFor(1f);
                // Progress is kept across a release: one second of holding leaves it between 0.2
                // and 0.3 with pouring stopped, and the next press resumes from there and must
                // reach 1 within three seconds.
                Assert.InRange(bowl.GetCurrentProgress(), 0.2f, 0.3f);
                Assert.False(bowl.isPouring);
                Press(bowl.transform.position);
                Until(() => bowl.GetCurrentProgress() >= 1f, 3f, "cup full");
                Release(bowl.transform.position);
                Assert.True(cup.puddingTransform.gameObject.activeSelf);
            }

            Until(() => cooking.stepResultTransform != null, 8f, "filled cups handed over");
            var result = cooking.stepResultTransform;
            // The handed-on transform holds the cup transforms themselves, in the same order as
            // cups.
            Assert.Equal(cups.Select(c => c.transform), result.Cast<Transform>());
            foreach (var cup in cups)
            {
                Assert.True(cup.IsExtraIngredientFull());
                Assert.InRange(cup.puddingTransform.localPosition.y, 0.06f, 0.0641f);
            }
        }

        static void WaitForPieces(PourOutStepController step)
        {
            // The pieces are in view once the preBox transform's position equals the toValue of
            // its own position tween.
            var preBox = Field<Transform>(step, "preBox");
            Until(() => preBox.localPosition == preBox.GetComponent<LDFW.Tweener.LDFWTweenPosition>().toValue, 5f, "pieces in view");
        }

        /// <summary>
        /// Drags each piece the pre-box brings onto the plate; the plate turns a share of the circle
        /// for every piece.
        /// </summary>
        static void PourEachOntoThePlate(PourOutStepController step, Transform[] pieces)
        {
            var plate = step.resultParent;
            WaitForPieces(step);
            for (int i = 0; i < pieces.Length; i++)
            {
                Press(pieces[i].position);
                DragTo(plate.position);
                Release(plate.position);
                Engine.RunFor(2.5f);
                // With three pieces the plate turns 120° per drop, so after drops 1, 2 and 3 its y
                // angle is 120, 240 and 360 % 360 = 0; the modulo matters because localEulerAngles
                // reads 360 as 0.
                Assert.Equal((360f / pieces.Length * (i + 1)) % 360f, plate.localEulerAngles.y, 1);
            }
        }

        [Fact]
        public void EachPuddingCupDraggedOntoThePlateDropsItsPuddingAndThePlateTurns()
        {
            var kitchen = KitchenSceneFixture.Load();
            RegisterPourOut();
            RegisterPuddingTest(3);
            var cooking = StartAtStep(kitchen, DessertType.Pudding, 5);
            var step = WaitForStep<PourOutStepController>();
            // RegisterPuddingTest(3) leads to three PourOutModel pieces in the box.
            Until(() => step.GetComponentsInChildren<PourOutModel>().Length == 3, 5f, "cups in the box");
            var cups = step.GetComponentsInChildren<PuddingContainerController>();

            // Let go off the plate, a cup goes back where it was and keeps its pudding; held, it
            // tips to its pouring angle, and let go it turns back.
            WaitForPieces(step);
            var before = cups[0].transform.position;
            var upright = cups[0].transform.localRotation;
            Press(before);
            DragTo(before + new Vector3(0f, 0.6f, 0f));
            Hold(0.3f);
            // Held and dragged 0.6 up, the cup is tipped to -30° about x, within 0.1°.
            Assert.InRange(Quaternion.Angle(Quaternion.Euler(-30f, 0f, 0f), cups[0].transform.localRotation), 0f, 0.1f);
            Release(before + new Vector3(0f, 0.6f, 0f));
            // Released off the plate it is back at its exact starting position with its
            // Pudding(Clone) child, and 0.3 s later its rotation matches the upright one recorded
            // before.
            Assert.Equal(before, cups[0].transform.position);
            Assert.NotNull(cups[0].transform.Find("Pudding(Clone)"));
            Hold(0.3f);
            Assert.InRange(Quaternion.Angle(upright, cups[0].transform.localRotation), 0f, 0.1f);

            PourEachOntoThePlate(step, cups.Select(c => c.transform).ToArray());
            foreach (var cup in cups)
            {
                // Once poured, each cup has lost its Pudding(Clone) child and its collider is off.
                Assert.Null(cup.transform.Find("Pudding(Clone)"));
                Assert.False(cup.GetComponent<Collider>().enabled);
            }

            Until(() => cooking.stepResultTransform != null, 5f, "plate handed over");
            var puddings = cooking.stepResultTransform.Cast<Transform>().ToArray();
            Assert.Equal(3, puddings.Length);
            // The plate's children are the three poured puddings.
            Assert.All(puddings, p => Assert.Equal("Pudding(Clone)", p.name));
            // Pour-out is the pudding's last step: the dessert is served.
            Until(() => cooking.stepResultTransform.name == GlobalGameState.dessertResultName, 3f, "dessert served");
            // Once served, Pudding's entry in the unlock status read back is true.
            Assert.True(PlayerPrefsManager.GetDessertUnlockStatus()[(int)DessertType.Pudding]);
        }

        [Fact]
        public void EachCookieMouldDraggedOntoThePlateDropsItsCookie()
        {
            var kitchen = KitchenSceneFixture.Load();
            RegisterPourOut();
            RegisterCookies(3);
            var cooking = StartAtStep(kitchen, DessertType.Cookie, 3);
            var step = WaitForStep<PourOutStepController>();
            Until(() => step.GetComponentsInChildren<PourOutModel>().Length == 3, 5f, "moulds in the box");
            var molds = step.GetComponentsInChildren<PastryMoldsCookieController>();
            // The cookie transforms are captured first: after pouring, the moulds no longer have
            // an "ingredient" child, and the plate must hold these same transforms in this order.
            var cookies = molds.Select(m => m.ingredient).ToArray();

            PourEachOntoThePlate(step, molds.Select(m => m.transform).ToArray());

            Until(() => cooking.stepResultTransform != null, 5f, "plate handed over");
            Assert.Equal(cookies, cooking.stepResultTransform.Cast<Transform>());
            Assert.All(molds, m => Assert.Null(m.transform.Find("ingredient")));
        }
    }
}
