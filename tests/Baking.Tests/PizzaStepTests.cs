using System.Linq;
using KitchenScene;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using Layout = Baking.Tests.BrushPastryPizzaLayout;
using Steps = Baking.Tests.MixStirBoilLayout;

namespace Baking.Tests
{
    /// <summary>
    /// The pizza step, started by the pizza's cooking controller after the cut toppings are handed
    /// on: the player brushes egg over the slices, shakes cheese over the groups and drags each
    /// topping plate onto the base.
    /// </summary>
    public class PizzaStepTests : EngineTest
    {
        [Fact]
        public void EggOnEightOfTenSlicesThenCheeseOnEveryGroupThenEachPlateOnTheBaseMakeThePizza()
        {
            var kitchen = KitchenSceneFixture.Load();
            Layout.AimStations(kitchen);
            Layout.PizzaStep();
            Layout.PizzaResultModel(2);
            kitchen.StartDessertAtStep(DessertType.Pizza, 2);
            var dishes = Layout.ToppingPlates(3, 4);
            // The dish served first (the last) holds its plate off the dish's origin.
            var firstPlate = dishes.GetChild(2).Find("Plate");
            firstPlate.localPosition = new Vector3(0f, 0.02f, 0.03f);
            Layout.Cooking(kitchen).SetStepResultTransform(dishes);

            var step = Steps.Live<PizzaStepController>();
            var general = step.transform.Find("GeneralParent");
            var slices = general.Find("EggParent").Cast<Transform>().ToArray();
            var cheese = general.Find("CheeseParent");
            var brush = step.brushController;
            Steps.Until(() => brush.selfCollider.enabled && Layout.RaycasterOn(), 5f, "the egg brush ready");

            // Seven of ten slices is not enough: the step waits for 80 %.
            Layout.Stroke(brush.transform, slices.Take(7).Select(s => s.position));
            Engine.RunFor(1.5f);
            Assert.False(cheese.gameObject.activeSelf);
            Assert.Equal(3, slices.Count(s => s.GetComponent<Collider>().enabled));
            Layout.Stroke(brush.transform, new[] { slices[7].position });
            Steps.Until(() => cheese.gameObject.activeSelf, 3f, "the cheese laid out");
            // The two slices left unbrushed are coated by their own tweens.
            Assert.All(slices.Skip(8), s => Assert.True(s.GetComponent<LDFW.Tweener.LDFWTweenColor>().GetCurrentPercentage() > 0f));

            var shaker = step.cheeseContainerController;
            var groups = cheese.Cast<Transform>().ToArray();
            Steps.Until(() => shaker.selfCollider.enabled && Layout.RaycasterOn(), 5f, "the cheese shaker ready");
            Layout.Stroke(shaker.transform, groups.Select(g => g.position));
            Assert.All(groups, g => Assert.True(g.Cast<Transform>().All(slice => slice.gameObject.activeSelf)));

            // Toppings let go off the base go back onto their plate.
            PizzaIngredientController dish = null;
            Steps.Until(() => (dish = general.GetComponentInChildren<PizzaIngredientController>()) != null && Layout.RaycasterOn(), 3f, "the first plate");
            KitchenStepLayouts.DragTo(firstPlate, firstPlate.position + new Vector3(-0.1f, 0f, 0f));
            Steps.Near(firstPlate.localPosition, dish.ingredientParent.localPosition);
            Assert.Equal(4, dish.GetIngredientCount());

            Assert.Equal(3, Layout.DragPlatesOntoTheBase(general));

            var cooking = Layout.Cooking(kitchen);
            Steps.Until(() => cooking.stepResultTransform != null && cooking.stepResultTransform.name == "PizzaBaseParent", 10f, "the pizza handed on");
            var pizza = cooking.stepResultTransform.Find("PizzaBase");
            var model = pizza.GetComponent<PizzaController>();
            Assert.Same(pizza.Find("PizzaBase"), model.pizzaBase);
            Assert.Same(pizza.Find("CheeseParent"), model.cheeseParent);
            Assert.Same(pizza.Find("EggParent"), model.eggParent);
            Assert.Same(pizza.Find("PizzaResult(Clone)"), model.pizzaResult);
            Assert.Equal(12, model.ingredientParent.childCount);
            Assert.Equal(3 * Layout.CheeseGroups, model.cheeseParent.childCount);
            Assert.Equal(Layout.EggSlices, model.eggParent.childCount);
            Assert.All(model.eggParent.Cast<Transform>(), s => Assert.Null(s.GetComponent<Collider>()));
        }
    }
}
