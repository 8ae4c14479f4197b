/*
 * Tests of the garden once four guests are seated. Each test starts from Load and ToFeedingStep in
 * GardenSceneFixture, drags dessert pieces, cups and the pot through the EventSystem, and checks
 * parents, effect states and flags after set times. Two tests first write the saved unlock
 * counters, which decide whether the present box appears after the meal. The last two tests check
 * the party prop and a gift box on their own.
 */
using GardenScene;
using LDFW.Tweener;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static Baking.Tests.GardenSceneFixture;

namespace Baking.Tests
{
    /// <summary>
    /// The garden's feeding step (dessert pieces, tea cups and pot, the end of the meal), the present
    /// box, the party props and the gift box.
    /// </summary>
    public class GardenFeedingTests : EngineTest
    {
        [Fact]
        public void AfterTheGuestsSitTheCupsAreFilledOnceAndTheDessertIsServed()
        {
            var garden = Load(DessertType.Donut);
            garden.ToFeedingStep();

            var manager = GardenSceneGameManager.Instance;
            var served = manager.dessertParent;
            // The first dessert is served on plate 0 with all four pieces, every piece controller
            // sits under it, and the pot starts pouring on its own.
            Assert.Equal(garden.positions.plateTransformList[0].transform, served.parent);
            Assert.Equal(PiecesPerDessert, served.childCount);
            Assert.All(manager.dessertPieceControllerList, piece => Assert.Same(served, piece.transform.parent));
            Assert.True(garden.teaPot.isAutoPouring);

            // The automatic pour ends within 10 s. Both cups are then full and steaming, and the
            // pot's container is back at zero local position.
            Assert.True(Engine.RunUntil(() => !garden.teaPot.isAutoPouring, 10f));
            Assert.All(garden.teaCups, cup => Assert.Equal(1f, cup.teaLevel));
            Assert.All(garden.teaCups, cup => Assert.True(cup.steamEffect.gameObject.activeSelf));
            Assert.Equal(Vector3.zero, garden.teaPot.container.localPosition);
            // The pour does not start the feeding over: no second pour, the same dessert stays.
            Assert.False(Engine.RunUntil(() => garden.teaPot.isAutoPouring || manager.dessertParent != served, 6f));
            Assert.Equal(PiecesPerDessert, served.childCount);
        }

        [Fact]
        public void PieceDraggedToASeatedGuestIsEatenAndTheGuestShowsItsLove()
        {
            var garden = Load(DessertType.Donut);
            garden.ToFeedingStep();
            // A short wait lets the served dessert settle before the first drag.
            Engine.RunFor(0.6f);
            var manager = GardenSceneGameManager.Instance;
            var piece = manager.dessertParent.GetChild(0);
            var guest = garden.Seated(2);

            // The drop point is the guest's mouth point, 0.4 above its position.
            SceneDrag(ScreenOf(piece.position), MouthPoint(guest));

            Assert.Equal(guest.EatJoint, piece.parent);
            // The piece leaves the dessert, so three of the four pieces remain.
            Assert.Equal(PiecesPerDessert - 1, manager.dessertParent.childCount);
            Assert.True(guest.isEating);
            Assert.False(guest.eatingCollider.enabled);
            Engine.RunFor(2.6f);
            Assert.True(guest.loveEffect.isPlaying);
            // Unity's overloaded equality makes this true once the eaten piece has been destroyed.
            Assert.True(piece == null);
            Engine.RunFor(0.5f);
            Assert.False(guest.isEating);
            // About 3.1 s after the drop the guest is free again, and its eating collider is back
            // on for the next piece.
            Assert.True(guest.eatingCollider.enabled);
        }

        [Fact]
        public void PieceDroppedOnNothingGoesBackAndCanBeDraggedAgain()
        {
            var garden = Load(DessertType.Donut);
            garden.ToFeedingStep();
            Engine.RunFor(0.6f);
            var manager = GardenSceneGameManager.Instance;
            var piece = manager.dessertParent.GetChild(1);
            var place = piece.localPosition;

            // The point (40, 40) lies near the screen's lower left corner, away from every guest.
            SceneDrag(ScreenOf(piece.position), new Vector2(40f, 40f));

            Assert.Same(manager.dessertParent, piece.parent);
            // The piece returns to its exact local slot, and the count stays at four.
            Assert.Equal(place, piece.localPosition);
            Assert.Equal(PiecesPerDessert, manager.dessertParent.childCount);

            // The same piece still accepts a second drag, this time to the guest on chair 1.
            SceneDrag(ScreenOf(piece.position), MouthPoint(garden.Seated(1)));
            Assert.Equal(garden.Seated(1).EatJoint, piece.parent);
        }

        [Fact]
        public void CupDraggedToAGuestIsDrunkAndComesBackEmptyAndThePotFillsIt()
        {
            var garden = Load(DessertType.Donut);
            garden.ToFeedingStep();
            // The cups must be full before one can be drunk.
            Engine.RunUntil(() => !garden.teaPot.isAutoPouring, 10f);
            var cup = garden.teaCups[0];
            var guest = garden.Seated(0);

            // A point 0.1 above the container is the centre of the cup's box collider, which the
            // fixture sets up.
            SceneDrag(ScreenOf(cup.container.position + Vector3.up * 0.1f), MouthPoint(guest));

            Assert.True(guest.isDrinking);
            Assert.False(cup.container.gameObject.activeSelf);
            Assert.Equal(0f, cup.teaLevel);
            var drunk = guest.transform.GetComponentInChildren<OrnamentController>();
            // While the guest drinks, it holds a separate ornament and the cup's own container
            // stays hidden.
            Assert.NotSame(cup.container, drunk.transform);
            // Shortly before the drink ends the cup reappears, still empty, and the held ornament
            // has no children.
            Engine.RunFor(guest.drinkingDuration - 0.4f);
            Assert.True(cup.container.gameObject.activeSelf);
            Assert.Equal(0f, cup.teaLevel);
            Assert.Equal(0, drunk.transform.childCount);

            var cupPlace = cup.container.position;
            SceneDrag(ScreenOf(cupPlace + Vector3.up * 0.1f), MouthPoint(garden.Seated(1)));
            // An empty cup dragged to another guest is not drunk, and it is back in its starting
            // place.
            Assert.False(garden.Seated(1).isDrinking);
            Assert.Equal(cupPlace, cup.container.position);

            Engine.RunFor(1f);
            // Dragging the pot onto the cup's place refills the cup to 1 within 3 s. After that
            // the pot's container returns to zero local position.
            SceneDrag(ScreenOf(garden.teaPot.transform.position + Vector3.up * 0.15f), ScreenOf(cupPlace));
            Assert.True(Engine.RunUntil(() => cup.teaLevel == 1f, 3f));
            Assert.True(Engine.RunUntil(() => garden.teaPot.container.localPosition == Vector3.zero, 3f));
        }

        [Fact]
        public void EndEatButtonAppearsInRoundTwoAndEndsTheMeal()
        {
            var garden = Load(DessertType.Donut);
            garden.ToFeedingStep();
            var button = (RectTransform)garden.endEatButton.transform;
            // Before round two the button sits at its tween's start, (300, -400).
            Assert.Equal(new Vector2(300f, -400f), button.anchoredPosition);
            var firstRound = GardenSceneGameManager.Instance.dessertParent;

            garden.EatRound();
            // A new dessert parent marks the second round.
            Assert.True(Engine.RunUntil(() => GardenSceneGameManager.Instance.dessertParent != firstRound, 4f));
            Assert.True(garden.endEatButton.GetComponent<Image>().raycastTarget);
            Engine.RunFor(1.3f);
            // After 1.3 s the button has slid to its tween's end, (0, -400), and the new dessert
            // again has four pieces.
            Assert.Equal(new Vector2(0f, -400f), button.anchoredPosition);
            Assert.Equal(PiecesPerDessert, GardenSceneGameManager.Instance.dessertParent.childCount);

            Click(garden.endEatButton);
            Engine.Step();

            // The click ends the meal in the same frame. The button stops taking raycasts, the
            // dessert is scaled to zero, cups and plates are hidden, and the disappear effect
            // plays.
            Assert.False(garden.endEatButton.GetComponent<Image>().raycastTarget);
            Assert.Equal(Vector3.zero, GardenSceneGameManager.Instance.dessertParent.localScale);
            Assert.All(garden.teaCups, cup => Assert.False(cup.gameObject.activeSelf));
            Assert.All(garden.positions.plateTransformList, plate => Assert.False(plate.gameObject.activeSelf));
            Assert.True(garden.positions.foodDisappear.isPlaying);
            Engine.RunFor(2.2f);
            // After 2.2 s the present panel is up, and the box has not been tapped yet.
            Assert.True(garden.presentPanel.gameObject.activeSelf);
            Assert.Equal(0, garden.presentBox.clickCount);
        }

        [Fact]
        public void PresentIsTheNextDessertUnderSevenOpensOnTheThirdTapAndTheGuestsCheerBeforeTheKitchen()
        {
            PlayerPrefsManager.InitPlayerPrefs();
            PlayerPrefsManager.SetLastPushDessert(DessertType.Donut);
            // The cookie and bread counters are written before the garden loads, after donut is
            // saved as the last pushed dessert.
            PlayerPrefs.SetString("CookieUnlockStatus", "4|3");
            PlayerPrefs.SetString("BreadUnlockStatus", "2|1");
            var garden = Load(DessertType.Donut);
            garden.ToFeedingStep();
            garden.EatRound();
            Engine.RunUntil(() => garden.endEatButton.GetComponent<Image>().raycastTarget, 4f);

            Click(garden.endEatButton);
            Engine.RunFor(3f);

            var present = garden.presentBox.presentTransform;
            // The present is the cashew nut model, parented to the panel and starting at zero
            // scale. Only the bread counter changes: its second field goes from 1 to 2.
            Assert.Equal("Cashew", present.GetChild(0).name);
            Assert.Equal(garden.presentPanel.transform, present.parent);
            Assert.Equal("2|2", PlayerPrefsManager.GetBreadUnlockStatus());
            Assert.Equal("4|3", PlayerPrefsManager.GetCookieUnlockStatus());
            Assert.Equal(Vector3.zero, present.localScale);

            Tap(garden.presentBox);
            Tap(garden.presentBox);
            Engine.RunFor(1f);
            // Two taps and a second of waiting leave the box closed; the third tap opens it.
            Assert.False(garden.presentBox.isOpen);
            Tap(garden.presentBox);
            Assert.True(garden.presentBox.isOpen);
            Engine.RunFor(1.6f);
            // 1.6 s after opening, the present has grown to 1000 times unit scale.
            Assert.Equal(Vector3.one * 1000f, present.localScale);

            Engine.RunFor(6f);
            for (int i = 0; i < 8; i++)
            {
                // Only the first four cheering characters, one for each seated guest, are shown.
                bool seated = i < 4;
                Assert.Equal(seated, garden.cheerCharacters[i].gameObject.activeSelf);
            }
            Assert.True(garden.cheerCharacters[0].GetCurrentAnimatorStateInfo(0).IsName("Cheer"));
            Assert.False(garden.kitchenLoaded);
            // The kitchen loads only after the cheering, within a further 5 s.
            Assert.True(Engine.RunUntil(() => garden.kitchenLoaded, 5f));
        }

        [Fact]
        public void WithEveryCounterFullTheGardenGoesStraightBackToTheKitchen()
        {
            PlayerPrefsManager.InitPlayerPrefs();
            foreach (var key in new[] { "EggTartAndPudding", "Donut", "Cookie", "Bread", "Pizza", "Cake" })
            {
                // All six counters are set to "5|2" before the garden loads.
                PlayerPrefs.SetString(key + "UnlockStatus", "5|2");
            }
            var garden = Load(DessertType.Donut);
            garden.ToFeedingStep();
            garden.EatRound();
            Engine.RunUntil(() => garden.endEatButton.GetComponent<Image>().raycastTarget, 4f);

            Click(garden.endEatButton);

            // With every counter at "5|2", ending the meal loads the kitchen within 4 s. The box
            // is never tapped and holds no present, and the bread counter stays as it was.
            Assert.True(Engine.RunUntil(() => garden.kitchenLoaded, 4f));
            Assert.Equal(0, garden.presentBox.clickCount);
            Assert.Null(garden.presentBox.presentTransform);
            Assert.Equal("5|2", PlayerPrefsManager.GetBreadUnlockStatus());
        }

        [Fact]
        public void PartyPropTapPlaysItsAnimation()
        {
            var garden = Load(DessertType.Cake);
            var animator = garden.partyProp.GetComponent<Animator>();

            // The click goes through the EventSystem to the prop's screen point, not straight to a
            // handler.
            EventSystem.current.Click(ScreenOf(garden.partyProp.transform.position));
            Engine.Step();

            Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("click"));
        }

        [Fact]
        public void GiftBoxTapsRaiseItsAnimatorsClickCount()
        {
            // This test builds a bare scene of its own: a camera at z = -5 looking along +z with a
            // physics raycaster, and a box collider at the origin.
            var cameraObject = new GameObject("Main Camera");
            cameraObject.AddComponent<Camera>();
            cameraObject.AddComponent<PhysicsRaycaster>();
            cameraObject.transform.position = new Vector3(0f, 0f, -5f);
            var box = new GameObject("GiftBox", typeof(BoxCollider));
            var animator = box.AddComponent<Animator>();
            box.AddComponent<GiftBoxController>().GiftBoxObj = box;
            Engine.Step();

            // (960, 540) is the centre of a 1920 by 1080 screen, straight at the box. The two
            // clicks are a frame apart.
            EventSystem.current.Click(new Vector2(960f, 540f));
            Engine.Step();
            EventSystem.current.Click(new Vector2(960f, 540f));

            Assert.Equal(2, animator.GetInteger("click_times"));
        }

        static void Tap(GardenScenePresentBoxController box)
        {
            // Calls the box's input detector directly with a blank event, bypassing raycasts, then
            // lets one frame pass.
            box.inputDetector.OnPointerClick(new PointerEventData(EventSystem.current));
            Engine.Step();
        }
    }
}
