/*
 * Two tests drive the extra-ingredient step in a loaded kitchen. A topping is dragged from the
 * ingredient panel, first to a point off the dessert and then onto it, and the test checks the
 * dessert the step hands to the cooking flow. Each test registers the step, result and topping
 * prefabs, starts cooking at step 4, and then reads the step controller and the panel back once
 * they exist.
 */
using System.Linq;
using KitchenScene;
using UnityEngine;
using Xunit;
using static Baking.Tests.HeatAndServeStepLayouts;
using static Baking.Tests.MixStirBoilLayout;

namespace Baking.Tests
{
    public class ExtraIngredientStepTests : EngineTest
    {
        [Fact]
        public void EggTart_EachTartTakesOneToppingAndADropOffTheTartsAddsNothing()
        {
            var kitchen = KitchenSceneFixture.Load();
            RegisterExtraIngredientStep();
            RegisterEggTartResult(3);
            RegisterToppings(Paths(GuoJiangPrefix, 7));
            var cooking = StartAtStep(kitchen, DessertType.EggTart, 4);
            var step = WaitForStep<ExtraIngredientStepController>();
            var panel = WaitForPanel(kitchen);
            var tarts = step.resultParent.Cast<Transform>().ToArray();
            Assert.Equal(3, tarts.Length);
            var topping = panel.GetIngredientUIElement(0);

            // This point lies 0.8 to the right of and 0.8 above the result parent, clear of every
            // tart. After this drop all three tart colliders must still be on and no tart may hold
            // a topping.
            DropFromPanel(topping, step.resultParent.position + new Vector3(0.8f, 0.8f, 0f));
            Engine.RunFor(1f);
            Assert.All(tarts, t => Assert.True(t.GetComponent<Collider>().enabled));
            Assert.All(tarts, t => Assert.Null(t.Find("GuoJiang0_Result(Clone)")));

            foreach (var tart in tarts)
            {
                DropFromPanel(topping, tart.GetComponent<BoxCollider>().bounds.center);
                // A tart's collider goes off once it holds its topping, so the second drop just
                // below cannot add another.
                Assert.False(tart.GetComponent<Collider>().enabled);
                // A second drop on a tart that has its topping adds nothing.
                DropFromPanel(topping, tart.GetComponent<BoxCollider>().bounds.center);
                Assert.Single(tart.Cast<Transform>(), c => c.name == "GuoJiang0_Result(Clone)");
            }

            Until(() => cooking.stepResultTransform != null, 8f, "tarts handed over");
            // The handed-over transform must hold exactly the three tarts, in their original child
            // order.
            Assert.Equal(tarts, cooking.stepResultTransform.Cast<Transform>());
            foreach (var tart in tarts)
            {
                var result = tart.Find("GuoJiang0_Result(Clone)");
                // On every tart the topping sits 0.052 above the tart's origin at unit scale.
                Assert.Equal(new Vector3(0f, 0.052f, 0f), result.localPosition);
                Assert.Equal(Vector3.one, result.localScale);
            }
        }

        [Fact]
        public void Pizza_OneFruitDroppedOnThePizzaGoesOntoItsToppingGroups()
        {
            var kitchen = KitchenSceneFixture.Load();
            RegisterExtraIngredientStep();
            RegisterPizzaResult(3);
            // Each fruit name from the shared pizza list becomes a full resource path under the
            // step's Fruit folder.
            var fruitPaths = CommonFunctions.GetPizzaFruitList().Select(f => "KitchenScene/ExtraIngredientStep/Fruit/" + f).ToArray();
            RegisterToppings(fruitPaths);
            var cooking = StartAtStep(kitchen, DessertType.Pizza, 4);
            var step = WaitForStep<ExtraIngredientStepController>();
            var panel = WaitForPanel(kitchen);
            var pizza = step.resultParent.GetChild(0);
            var target = step.resultParent.TransformPoint(step.resultParent.GetComponent<BoxCollider>().center);

            // One unit to the right of the collider's world centre is a miss. The pizza stays the
            // only child, and the step object is not destroyed, which Unity's overloaded null
            // check below tests.
            DropFromPanel(panel.GetIngredientUIElement(0), target + new Vector3(1f, 0f, 0f));
            Engine.RunFor(1f);
            Assert.Equal(1, step.resultParent.childCount);
            Assert.True(step != null);

            DropFromPanel(panel.GetIngredientUIElement(0), target);
            Until(() => cooking.stepResultTransform == pizza, 8f, "pizza handed over");
            // After one drop on target, each of the first three groups starts with a child named
            // Piece0, Piece1 and Piece2 in turn.
            for (int i = 0; i < 3; i++)
            {
                Assert.Equal("Piece" + i, pizza.GetChild(i).GetChild(0).name);
            }
        }
    }
}
