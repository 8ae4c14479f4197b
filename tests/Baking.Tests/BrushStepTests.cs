using System.Linq;
using KitchenScene;
using LDFW.Tweener;
using UnityEngine;
using Xunit;
using Layout = Baking.Tests.BrushPastryPizzaLayout;

namespace Baking.Tests
{
    /// <summary>
    /// The brush step, the last step of the bread and of the donut, started by the dessert's cooking
    /// controller: the player brushes with the brush from the chocolate bowl, then tops from the tray.
    /// </summary>
    public class BrushStepTests : EngineTest
    {
        static T[] Pieces<T>(Transform parent) where T : Component
        {
            return Enumerable.Range(0, parent.childCount).Select(i => parent.GetChild(i).GetComponent<T>()).ToArray();
        }

        [Fact]
        public void BreadIsBrushedOnBothSidesToItsTargetsThenTakesTheDroppedNuts()
        {
            Random.InitState(7);
            var kitchen = KitchenSceneFixture.Load();
            Layout.AimStations(kitchen);
            Layout.BrushStep();
            Layout.Bread();
            Layout.Nuts();
            kitchen.StartDessertAtStep(DessertType.Bread, 3);

            var step = MixStirBoilLayout.Live<BrushStepController>();
            var general = step.transform.Find("GeneralParent");
            var bread = general.Find("ResultParent");
            var brush = general.Find("ChocolateBowl/Brush");
            MixStirBoilLayout.Until(() => bread.childCount == 2 && Layout.RaycasterOn(), 5f, "the bread ready to brush");
            var halves = Pieces<BreadBrushIngredientController>(bread);
            System.Func<float> covered = () => halves.Sum(h => h.GetProgress());

            // A row a stroke, until the bread turns over; then the other side, until the brush is put away.
            Layout.BrushBread(brush, bread, () => bread.GetComponent<LDFWTweenRotation>() != null, 1.1f);
            float firstSide = covered();
            Assert.InRange(firstSide, 0.196f, 0.3825f);
            MixStirBoilLayout.Until(Layout.RaycasterOn, 2f, "the turned bread ready to brush");
            Layout.BrushBread(brush, bread, () => !brush.GetComponent<BrushStepBrushController>().canDrag, 0.6f);
            Assert.True(covered() > 0.3825f);
            Assert.True(covered() > firstSide);

            var tray = Layout.ReadyTray(kitchen, 7);
            var target = general.Find("TargetCollider");
            Layout.DropFromTray(tray, 0, target.position);

            var cooking = Layout.Cooking(kitchen);
            MixStirBoilLayout.Until(() => cooking.stepResultTransform != null, 10f, "the bread handed on");
            var result = cooking.stepResultTransform;
            Assert.Equal("BreadBakingResult(Clone)", result.name);
            Assert.Equal(2, result.childCount);
            // Every nut model of the dropped element can land, the last one too.
            var nuts = result.Cast<Transform>().SelectMany(half => half.Cast<Transform>()).Select(nut => nut.name).ToList();
            Assert.Contains("Nut(Clone)", nuts);
            Assert.Contains("NutHalf(Clone)", nuts);
            foreach (Transform half in result)
            {
                Assert.InRange(half.Cast<Transform>().Count(nut => nut.name.StartsWith("Nut")), 1, 4);
                Assert.Null(half.GetComponent<MeshCollider>());
            }
        }

        [Fact]
        public void EachDonutIsBrushedToTheTargetOfItsShapeThenGetsTenCandiesFromTheJarDraggedOverIt()
        {
            var kitchen = KitchenSceneFixture.Load();
            Layout.AimStations(kitchen);
            Layout.BrushStep();
            Layout.Candies();
            // Jar 3 rests turned in the tray: its pour tilts from that pose.
            Resources.Load<GameObject>("KitchenScene/ExtraIngredientStep/Candy/Candy3").GetComponent<ExtraIngredientUIElementController>().modelTransformInitialRotation = new Vector3(0f, 30f, 0f);
            // Six presents won and shown: all seven jars unlocked.
            for (int i = 0; i < 6; i++)
            {
                PlayerPrefsManager.IncrementDonutUnlockStatus();
            }
            PlayerPrefsManager.ClearDonutUnlockStatus();
            string[] shapes = { "0", "1", "2", "1", "2" };
            kitchen.StartDessertAtStep(DessertType.Donut, 3);
            Layout.Cooking(kitchen).SetStepResultTransform(Layout.Donuts(shapes));

            var plate = MixStirBoilLayout.Live<BrushStepController>().transform.Find("GeneralParent/ResultParent");
            MixStirBoilLayout.Until(() => plate.childCount == 5 && plate.GetChild(4).GetComponent<DonutBrushIngredientController>() != null, 5f, "the donuts brushable");
            var coats = Pieces<DonutBrushIngredientController>(plate);
            var layouts = CandyLayouts();

            // Each donut brushed all over, then jar 3 poured over each until it holds ten candies.
            Layout.PlayDonutBrush(kitchen, 3);
            var jarTilt = kitchen.canvas.extraIngredientPanelController.extraIngredientUIElementControllerList[3].modelTransform.GetComponent<LDFWTweenRotation>();
            MixStirBoilLayout.Near(new Vector3(0f, 30f, 0f), jarTilt.fromValue);
            float[] targets = { 0.28f, 0.33f, 0.22f };
            for (int i = 0; i < 5; i++)
            {
                Assert.True(coats[i].GetProgress() >= targets[int.Parse(shapes[i])]);
            }

            var cooking = Layout.Cooking(kitchen);
            MixStirBoilLayout.Until(() => cooking.stepResultTransform != null && cooking.stepResultTransform.name == "CacheParent", 10f, "the donuts handed on");
            var result = cooking.stepResultTransform;
            Assert.Equal(5, result.childCount);
            for (int i = 0; i < 5; i++)
            {
                var candies = result.GetChild(i).Cast<Transform>().ToArray();
                Assert.InRange(candies.Length, 10, 30);
                Assert.All(candies, c => Assert.Equal("Candy3(Clone)", c.name));
                var spots = layouts[int.Parse(shapes[i])];
                Assert.All(candies, c => Assert.Contains(spots, s => (s - c.localPosition).magnitude < 1e-4f));
            }
        }

        /// <summary>
        /// The candy spots of the three donut shapes, as a donut controller holds them.
        /// </summary>
        static Vector3[][] CandyLayouts()
        {
            var probe = new GameObject("Probe");
            probe.AddComponent<BoxCollider>();
            return probe.AddComponent<DonutController>().extraIngredientLocalPosition;
        }
    }
}
