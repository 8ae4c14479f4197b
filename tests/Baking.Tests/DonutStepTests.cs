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
    /// Donut shaping: roll the ball, cut it four times, roll the five pieces, then five times press a
    /// mould onto the dough and put the donut on the plate.
    /// </summary>
    public class DonutStepTests : EngineTest
    {
        [Fact]
        public void DonutBallIsRolledCutPiecesRolledAndFiveShapedDonutsPutOnThePlate()
        {
            var kitchen = KitchenSceneFixture.Load();
            OtherStep("MixerStep", true);
            OtherStep("FryStep", false);
            DonutStep(kitchen);
            kitchen.StartDessert(DessertType.Donut);
            var cooking = kitchen.gameManager.cookingProcessController.GetComponent<CookingController>();
            DonutStepController step = null;
            Until(() => (step = cooking.currentCookingStepController as DonutStepController) != null, 10f, "the donut step");
            var raycaster = kitchen.mainCamera.GetComponent<PhysicsRaycaster>();

            // The ball rolls while it is dragged; its animation's end finishes it.
            Engine.RunFor(1.1f);
            var ball = step.doughBallController;
            DragWhile(ball.transform, () => !ball.isAnimationFinished, 5f);
            Assert.True(ball.isAnimationFinished);

            // Four downward swipes along the cut line; an upward one does not cut.
            var line = step.cutLineController;
            var pieces = new[] { step.doughPiece0, step.doughPiece1, step.doughPiece2, step.doughPiece3, step.doughPiece4 };
            for (int cut = 0; cut < 4; cut++)
            {
                Until(() => line.gameObject.activeSelf && line.canDrag && !line.isLastDragSuccessful, 5f, "cut line " + cut);
                var top = KitchenSceneFixture.ScreenPoint(line.transform.position + new Vector3(0f, 0f, 0.12f));
                var bottom = KitchenSceneFixture.ScreenPoint(line.transform.position - new Vector3(0f, 0f, 0.12f));
                if (cut == 0)
                {
                    EventSystem.current.Press(bottom);
                    EventSystem.current.Release(top);
                    Engine.RunFor(1f);
                    Assert.True(line.gameObject.activeSelf);
                }
                EventSystem.current.Press(top);
                EventSystem.current.Release(bottom);
                Until(() => !line.gameObject.activeSelf, 1f, "cut " + cut);
            }
            Engine.RunFor(0.6f);
            Assert.Equal(new[] { -0.101f, -0.08f, -0.062f, -0.046f, -0.029f }, pieces.Select(p => p.transform.localPosition.x).OrderBy(x => x).ToArray());

            // Each piece is rolled for 0.8 s of dragging, then hops onto the plate.
            foreach (var piece in pieces)
            {
                Until(() => piece.selfCollider.enabled, 5f, "piece " + piece.name);
                DragWhile(piece.transform, () => piece.selfCollider.enabled, 3f);
            }
            Until(() => pieces.All(p => p.transform.parent == step.resultPlate), 1f, "the pieces on the plate");

            // Five rounds: a mould dropped beside the dough goes back; dropped on it, it shapes a donut,
            // which is then dragged onto the plate.
            var moulds = new[] { step.donutModel0, step.donutModel1, step.donutModel2 };
            for (int round = 0; round < 5; round++)
            {
                var mould = moulds[round % 3];
                GameObject dough = null;
                Until(() => mould.selfCollider.enabled && raycaster.enabled && (dough = GameObject.Find("DoughPiece2(Clone)")) != null, 10f, "the dough of round " + round);
                if (round == 0)
                {
                    var start = mould.transform.position;
                    DragTo(mould.transform, new Vector3(0.3f, 0.46f, 0.3f));
                    Assert.Equal(start, mould.transform.position);
                    Assert.Equal(Vector3.zero, step.donutResultControllerList[0].transform.localScale);
                }
                DragTo(mould.transform, dough.transform.position);

                var donut = step.donutResultControllerList[mould.modelTypeIndex];
                Until(() => donut.selfCollider.enabled && raycaster.enabled, 5f, "the donut of round " + round);
                DragTo(donut.transform, step.resultPlate.position);
                Assert.True(donut.idDroppedSuccessfuly);
                Assert.Equal(round + 1, step.resultPlate.childCount);
            }

            // The donuts, named by their index, are what the fryer is handed.
            ProbeStep fryer = null;
            Until(() => (fryer = Object.FindObjectOfType<ProbeStep>()) != null && fryer.started, 15f, "the fry step");
            Assert.Equal("DonutResult", fryer.received.name);
            Assert.Equal(new[] { "0", "1", "2", "0", "1" }, fryer.received.Cast<Transform>().Select(t => t.name));
            Assert.All(fryer.received.Cast<Transform>(), t => Assert.Null(t.GetComponent<DonutController>()));
        }
    }
}
