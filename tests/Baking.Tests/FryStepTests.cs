/*
 * Two tests run the donut fry step. Pieces are dragged from the dish into the pan, the cover is
 * stirred until the fry bar is full, and the fried pieces come back to the dish. Three helpers
 * share this flow: WaitForDish waits until a batch sits ready, DropBatchIntoPan moves the batch
 * piece by piece, and StirCover fries it and times the frying. The first test fries four donuts as
 * a batch of three and then a batch of one; the second drops a piece outside the pan.
 */
using KitchenScene;
using LDFW.Tweener;
using UnityEngine;
using Xunit;
using static Baking.Tests.HeatAndServeStepLayouts;
using static Baking.Tests.MixStirBoilLayout;

namespace Baking.Tests
{
    public class FryStepTests : EngineTest
    {
        static Transform Pan(FryStepController step)
        {
            // The pan is the object that carries the step's drag collider.
            return step.DragCollider.transform;
        }

        /// <summary>
        /// The batch is on the dish, the dish in view and the pieces take the finger.
        /// </summary>
        static void WaitForDish(FryDishController dish, int pieces)
        {
            // The dish keeps three children of its own before the pieces, so child 3 is the first
            // piece. The wait also needs that piece to carry its touch listener, and needs the
            // dish's parent to stand at the end value of its position tween.
            Until(() => dish.transform.childCount == 3 + pieces && dish.transform.GetChild(3).GetComponent<EventTriggerListenerObj>() != null
                        && dish.transform.parent.localPosition == dish.transform.parent.GetComponent<LDFWTweenPosition>().toValue, 20f, "batch on the dish");
        }

        /// <summary>
        /// Each piece now on the dish, dragged into the pan and let go over it.
        /// </summary>
        static void DropBatchIntoPan(FryStepController step, FryDishController dish, int pieces)
        {
            WaitForDish(dish, pieces);
            for (int i = 0; i < pieces; i++)
            {
                // The press always goes to child 3, because each dropped piece leaves the dish and
                // the next piece moves up into that index.
                Press(dish.transform.GetChild(3).position);
                DragTo(Pan(step).position);
                Release(Pan(step).position);
            }
        }

        /// <summary>
        /// Drags the cover in circles until the fry time is over; returns the seconds it took.
        /// </summary>
        static float StirCover(FryStepController step, KitchenSceneFixture kitchen)
        {
            var cover = step.boilerCoverObj.GetComponent<BoilerCoverController>();
            // Frying starts once the bar is shown and reads exactly zero.
            Until(() => kitchen.progressBar.gameObject.activeSelf && kitchen.progressBar.Percentage == 0f, 15f, "cover closing");
            // While the cover is closed, the fry container hangs under it.
            Assert.Same(step.boilerCoverObj, step.FryContainer.parent);
            Engine.RunFor(0.8f);
            Press(cover.ColliderObj.position);
            // Held without moving, the cover does not fry.
            Hold(1f);
            // A press held without moving leaves the bar at zero.
            Assert.Equal(0f, kitchen.progressBar.Percentage);
            float start = Time.time;
            // Stirring is capped at one second past FryTime and stops once the bar is full. The
            // first test expects the time returned to lie within 0.1 s of FryTime.
            Stir(step.FryTime + 1f, () => kitchen.progressBar.Percentage >= 1f);
            float seconds = Time.time - start;
            Release(cover.ColliderObj.position);
            return seconds;
        }

        [Fact]
        public void EachBatchIsDroppedInFriedUnderTheCoverAndPutBackOnTheDish()
        {
            var kitchen = KitchenSceneFixture.Load();
            RegisterFryer();
            RegisterDonuts(4);
            var cooking = StartAtStep(kitchen, DessertType.Donut, 2);
            var step = WaitForStep<FryStepController>();
            var props = Field<FryPropsController>(step, "fryPropsController");
            var dish = props.Dish.GetComponent<FryDishController>();

            DropBatchIntoPan(step, dish, 3);
            // All three pieces now sit in the fry container, and the dish is back to its three
            // fixed children.
            Assert.Equal(3, step.FryContainer.childCount);
            Assert.Equal(3, dish.transform.childCount);
            Assert.InRange(StirCover(step, kitchen), step.FryTime - 0.1f, step.FryTime + 0.1f);
            Until(() => props.ResultParent.childCount == 3, 15f, "first batch back on the dish");
            for (int i = 0; i < 3; i++)
            {
                var piece = props.ResultParent.GetChild(i);
                // Each piece's colour tween has run to its end, so the piece shows fully fried.
                Assert.InRange(piece.GetComponent<LDFWTweenColor>().GetCurrentPercentage(), 0.99f, 1f);
                // Each fried piece lies 0.04 above the dish's matching food point, to within 0.01.
                Assert.True((piece.position - dish.foodPositionPoint[i].position - new Vector3(0f, 0.04f, 0f)).magnitude < 0.01f);
            }

            // The last of the four donuts makes a batch of one.
            DropBatchIntoPan(step, dish, 1);
            StirCover(step, kitchen);
            Until(() => cooking.stepResultTransform == props.ResultParent, 20f, "fried donuts handed over");
            // Both batches, 3 + 1 pieces, end in the same result parent. Every piece there is
            // active and has no rigidbody and no collider.
            Assert.Equal(4, props.ResultParent.childCount);
            foreach (Transform piece in props.ResultParent)
            {
                Assert.True(piece.gameObject.activeSelf);
                Assert.Null(piece.GetComponent<Rigidbody>());
                Assert.Null(piece.GetComponent<Collider>());
            }
        }

        [Fact]
        public void PieceLetGoOutsideThePanStaysOnTheDish()
        {
            var kitchen = KitchenSceneFixture.Load();
            RegisterFryer();
            RegisterDonuts(2);
            StartAtStep(kitchen, DessertType.Donut, 2);
            var step = WaitForStep<FryStepController>();
            var dish = Field<FryPropsController>(step, "fryPropsController").Dish.GetComponent<FryDishController>();
            WaitForDish(dish, 2);
            var piece = dish.transform.GetChild(3);
            var onDish = piece.position;

            Press(piece.position);
            // A point 1.5 above the pan is outside it.
            var away = Pan(step).position + new Vector3(0f, 1.5f, 0f);
            DragTo(away);
            Assert.NotEqual(onDish, piece.position);
            Release(away);

            // Letting go away from the pan puts the piece back exactly where it was, still on the
            // dish, and leaves the pan empty.
            Assert.Equal(onDish, piece.position);
            Assert.Same(dish.transform, piece.parent);
            Assert.Equal(0, step.FryContainer.childCount);
            Engine.RunFor(1f);
            // No colour tween under the cover means frying has not begun.
            Assert.Null(step.boilerCoverObj.GetComponentInChildren<LDFWTweenColor>());

            // It can still be dropped in afterwards, and the batch then goes on.
            Press(piece.position);
            DragTo(Pan(step).position);
            Release(Pan(step).position);
            Assert.Same(step.FryContainer, piece.parent);
        }
    }
}
