/*
 * Drives the garden scene through the engine test harness. Each test loads the scene for a dessert
 * and advances simulated time with Engine.RunFor, RunUntil or Step. It then feeds pointer events
 * or fixture helpers such as UIDrag, DropGuest, Click and ToCharacterStep, and asserts on scene
 * objects and on singleton Instance managers. State carries between steps through PlayerPrefs and
 * those singletons. Ornament tests wait about two seconds after loading before touching the panel,
 * and guest tests call ToCharacterStep first. The two helpers at the end map an OrnamentType to
 * its list of reference places or to its resource path prefix.
 */
using System.Collections.Generic;
using GardenScene;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using static Baking.Tests.GardenSceneFixture;

namespace Baking.Tests
{
    /// <summary>
    /// The garden's start, its ornament step and the inviting and seating of the guests.
    /// </summary>
    public class GardenSceneTests : EngineTest
    {
        /// <summary>
        /// The Cake row expects the party props and clip "01002_1". The two EggTart rows, with zero
        /// and one earlier visit, expect no party props and different clips, so the visit count
        /// picks the clip.
        /// </summary>
        [Theory]
        [InlineData(DessertType.Cake, 0, "01002_1", true)]
        [InlineData(DessertType.EggTart, 0, "01002_3", false)]
        [InlineData(DessertType.EggTart, 1, "01002_2", false)]
        public void GardenStartsFromTheKitchensLoadWithItsMusicPropsAndOrnamentStep(DessertType dessert, int earlierVisits, string music, bool party)
        {
            // Raises the stored garden enter count before loading, so the row with earlierVisits =
            // 1 starts from a count of 1.
            for (int i = 0; i < earlierVisits; i++)
            {
                PlayerPrefsManager.IncrementGardenSceneEnterCount();
            }

            var garden = Load(dessert);

            var manager = GardenSceneGameManager.Instance;
            Assert.Equal(SceneName, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Assert.Equal(music, manager.backgroundAudioSource.clip.name);
            Assert.True(manager.backgroundAudioSource.isPlaying);
            Assert.True(manager.backgroundAudioSource.loop);
            Assert.Equal(party, garden.partyProps.gameObject.activeSelf);
            // For the party row the garden count stays at 0 and only the party count becomes 1.
            // For the other rows the garden count rises by one on load, e.g. 1 earlier visit gives
            // 2.
            Assert.Equal(party ? 0 : earlierVisits + 1, PlayerPrefsManager.GetGardenSceneEnterCount());
            Assert.Equal(party ? 1 : 0, PlayerPrefs.GetInt("GardenPartySceneEnterCount", 0));

            // After 1.1 simulated seconds the camera is expected to sit at the ornament camera,
            // with the ornament panel open and the ornament collider enabled.
            Engine.RunFor(1.1f);
            Assert.Equal(garden.ornamentCamera.transform.position, garden.mainCamera.transform.position);
            Assert.True(garden.ornamentPanel.gameObject.activeSelf);
            Assert.False(garden.characterPanel.gameObject.activeSelf);
            Assert.True(garden.positions.ornamentBoxCollider.enabled);
        }

        /// <summary>
        /// Only Chair and TeaCup are run, because PlacesOf sends every type other than Chair to the
        /// tea cup list.
        /// </summary>
        [Theory]
        [InlineData(OrnamentType.Chair)]
        [InlineData(OrnamentType.TeaCup)]
        public void OrnamentDraggedOntoTheSceneSwapsEveryPlaceOfItsTypeAndIsMarkedChosen(OrnamentType type)
        {
            var garden = Load(DessertType.Donut);
            Engine.RunFor(2f);
            var entry = garden.OrnamentEntry(type, 2);
            var places = PlacesOf(garden.positions, type);
            // Captures the old models before the drag so the test can check they were destroyed
            // and not merely replaced in the list.
            var oldModels = places.ConvertAll(p => p.ornamentModel);

            // Drags the index-2 entry left out of the panel and drops it on the screen point of a
            // spot just above the world origin.
            UIDrag(entry.gameObject, new Vector2(1700f, 500f), new Vector2(-40f, 0f), ScreenOf(new Vector3(0f, 0.5f, 0f)));

            // Guards the loop below from passing vacuously when the type has no places.
            Assert.NotEmpty(places);
            for (int i = 0; i < places.Count; i++)
            {
                // Uses == rather than Assert.Null, because Unity's overloaded == reports a
                // destroyed object as null while the C# reference still exists.
                Assert.True(oldModels[i] == null);
                var ornament = places[i].ornamentModel.GetComponent<OrnamentController>();
                Assert.Equal(type, ornament.ornamentType);
                Assert.Equal(2, ornament.ornamentIndexID);
                Assert.Equal(places[i].transform, ornament.transform.parent);
            }
            Assert.True(entry.checkMarkTransform.gameObject.activeSelf);
            Assert.False(garden.OrnamentEntry(type, 0).checkMarkTransform.gameObject.activeSelf);
            // The resource path is the type's prefix with the index appended, e.g. Chair with
            // index 2 gives the Chair prefix followed by "2".
            Assert.Equal(entry.resourcePath, OrnamentResourceOf(type) + 2);
        }

        [Fact]
        public void OrnamentDroppedOnNothingGoesBackToItsPanelScale()
        {
            var garden = Load(DessertType.Donut);
            Engine.RunFor(2f);
            var entry = garden.OrnamentEntry(OrnamentType.Chair, 2);
            var scale = entry.targetModelTransform.localScale;

            // Releases the entry at the top-left corner of the screen, a point expected to hit no
            // ornament place.
            UIDrag(entry.gameObject, new Vector2(1700f, 500f), new Vector2(-40f, 0f), new Vector2(5f, 1075f));

            MixStirBoilLayout.Near(scale, entry.targetModelTransform.localScale);
            Assert.False(entry.checkMarkTransform.gameObject.activeSelf);
        }

        [Fact]
        public void ReopenedOrnamentPanelHoldsEachOrnamentOnce()
        {
            var garden = Load(DessertType.Donut);
            Engine.RunFor(2f);
            // Leaving the ornament step and selecting it again reopens the panel, so the entry
            // list is rebuilt or reused.
            garden.ToCharacterStep();

            GardenSceneGameManager.Instance.SelectOrnamentStep();
            // Waits up to 10 seconds for the close button to finish scaling in, which marks the
            // panel as fully shown.
            Engine.RunUntil(() => garden.ornamentCloseButton.transform.localScale.x > 0.99f, 10f);

            // Twenty children means reopening added no duplicate entries.
            Assert.Equal(20, garden.ornamentPanelController.scrollRect.content.childCount);
        }

        [Fact]
        public void VerticalDragOnTheOrnamentListOnlyScrolls()
        {
            var garden = Load(DessertType.Donut);
            Engine.RunFor(2f);
            var entry = garden.OrnamentEntry(OrnamentType.Chair, 1);
            var modelPosition = entry.targetModelTransform.localPosition;
            var chairModel = garden.positions.chairTransformList[0].ornamentModel;
            var content = garden.ornamentPanelController.scrollRect.content;
            var contentStart = content.anchoredPosition;

            var data = new PointerEventData(EventSystem.current) { position = new Vector2(1700f, 500f) };
            entry.OnPointerDown(data);
            // Three upward moves of 60 pixels each, 180 in all, with a frame step after each.
            for (int i = 1; i <= 3; i++)
            {
                data.delta = new Vector2(0f, 60f);
                data.position += data.delta;
                entry.OnDrag(data);
                Engine.Step();
            }

            // The list must have scrolled by more than 100 of the 180 dragged pixels.
            Assert.True(content.anchoredPosition.y > contentStart.y + 100f);
            Assert.Equal(modelPosition, entry.targetModelTransform.localPosition);
            // An empty current list means the drag never picked a target place for the ornament.
            Assert.Empty(garden.positions.currentTransformList);
            entry.OnPointerUp(data);
            Engine.Step();
            // After release, the first chair place must still hold the same model, so nothing was
            // swapped.
            Assert.Same(chairModel, garden.positions.chairTransformList[0].ornamentModel);
            Assert.False(entry.checkMarkTransform.gameObject.activeSelf);
        }

        [Fact]
        public void ClosingTheOrnamentPanelStartsTheCharacterStep()
        {
            var garden = Load(DessertType.Donut);
            Engine.RunFor(2f);
            // At two seconds the ornament close button is still at zero scale.
            Assert.Equal(0f, garden.ornamentCloseButton.transform.localScale.x);

            garden.ToCharacterStep();

            Assert.False(garden.ornamentPanel.gameObject.activeSelf);
            Assert.False(garden.positions.ornamentBoxCollider.enabled);
            Assert.True(garden.positions.floorPositionBoxCollider.enabled);
            Assert.Equal(garden.zoomOutCamera.transform.position, garden.mainCamera.transform.position);
            Assert.True(garden.characterPanel.gameObject.activeSelf);
            // Every guest slot must be draggable once the character step starts.
            Assert.All(garden.slots, slot => Assert.True(slot.canDrag));
        }

        [Fact]
        public void GuestRowDraggedAgainAfterItSnappedMovesOnFromWhereItSnapped()
        {
            var garden = Load(DessertType.Donut);
            garden.ToCharacterStep();
            // A drag from x 800 to x 1100 moves the guest row right, and the row then snaps.
            UIDrag(garden.slots[0].gameObject, new Vector2(800f, 100f), new Vector2(40f, 0f), new Vector2(1100f, 100f));
            float snapped = garden.slots[0].GetTargetPercentage();

            var data = new PointerEventData(EventSystem.current) { position = new Vector2(800f, 100f), delta = new Vector2(-10f, 0f) };
            garden.slots[0].OnPointerDown(data);
            garden.slots[0].OnDrag(data);

            // A further 10-pixel leftward drag must lower the target percentage by 0.001 to 0.01
            // from the snapped value, so the drag continues from where the row snapped.
            Assert.InRange(garden.slots[0].GetTargetPercentage(), snapped - 0.01f, snapped - 0.001f);
        }

        [Fact]
        public void GuestDroppedOnAChairSitsOnTheCurrentChair()
        {
            var garden = Load(DessertType.Donut);
            garden.ToCharacterStep();

            // The guest is dropped over chair point 2, yet the assertions expect the current
            // chair, which is chair 0 here.
            garden.DropGuest(0, garden.ChairPoint(2));

            var guest = garden.Seated(0);
            Assert.Equal(CharacterType.QiQi, guest.characterType);
            // The seated guest is a separate object, and the slot keeps its own preview character.
            Assert.NotSame(garden.slots[0].targetCharacter, guest);
            Assert.True(guest.isSitting);
            Assert.Equal(garden.positions.chairTransformList[0].transform, guest.transform.parent);
            Assert.Equal(new Vector3(0f, 0f, 0.297f), guest.transform.localPosition);
            // Seating one guest advances the current chair index from 0 to 1.
            Assert.Equal(1, CharacterChairSetController.Instance.GetCurrentChairIndex());
            Assert.DoesNotContain(garden.slots[0], CharacterPanelScrollRectController.Instance.characterUIControllerList);
            Assert.Equal(garden.slots[0].transform, garden.slots[0].targetCharacter.transform.parent);
        }

        [Fact]
        public void GuestsDroppedOnTheFloorOrGroundWalkToTheirChairs()
        {
            var garden = Load(DessertType.Donut);
            garden.ToCharacterStep();
            // A point on the floor area, used both for the drop and for the landing-distance
            // check.
            var floorPoint = new Vector3(2f, 0f, -2f);

            garden.DropGuest(0, ScreenOf(floorPoint));
            var walker = garden.Seated(0);
            Assert.True(walker.isTransiting);
            Assert.False(walker.isSitting);
            Assert.True((walker.transform.position - floorPoint).magnitude < 0.3f);
            Assert.NotNull(walker.GetComponent<BoxCollider>());

            // A point far behind the floor counts as ground. The guest is expected to appear near
            // floorStart rather than at the drop point.
            garden.DropGuest(1, ScreenOf(new Vector3(0f, 0f, 12f)));
            var groundWalker = garden.Seated(1);
            Assert.True(groundWalker.isTransiting);
            Assert.True((groundWalker.transform.position - garden.floorStart).magnitude < 0.3f);

            Assert.True(Engine.RunUntil(() => walker.isSitting && groundWalker.isSitting, 8f));
            Engine.RunFor(0.5f);
            Assert.False(walker.isTransiting);
            Assert.Equal(new Vector3(0f, 0f, 0.297f), walker.transform.localPosition);
            // The second guest takes chair 1, so chairs are handed out in drop order.
            Assert.Equal(garden.positions.chairTransformList[1].transform, groundWalker.transform.parent);
        }

        [Fact]
        public void GuestDroppedInTheAirFloatsToItsChairOnADandelion()
        {
            var garden = Load(DessertType.Donut);
            garden.ToCharacterStep();

            // Slot 2 is dropped high in the air. It is the first guest seated, hence Seated(0).
            garden.DropGuest(2, ScreenOf(new Vector3(0f, 6f, 6f)));

            var guest = garden.Seated(0);
            var dandelion = guest.GetComponentInChildren<DandelionController>();
            Assert.NotNull(dandelion);
            Assert.True(guest.isTransiting);
            Assert.True(guest.transform.position.y > 3f);

            // The dandelion first detaches from the guest, and the guest then has 3 more seconds
            // to sit.
            Assert.True(Engine.RunUntil(() => dandelion.transform.parent == null, 8f));
            Assert.True(Engine.RunUntil(() => guest.isSitting, 3f));
            Engine.RunFor(0.5f);
            Assert.Equal(new Vector3(0f, 0f, 0.297f), guest.transform.localPosition);
            Assert.True(dandelion.transform.position.y > guest.transform.position.y + 1f);
            Engine.RunFor(1f);
            // Unity's == reports the dandelion as null once it is destroyed, about a second after
            // it leaves.
            Assert.True(dandelion == null);
        }

        [Fact]
        public void GuestDroppedOnNothingGoesBackToTheList()
        {
            var garden = Load(DessertType.Donut);
            garden.ToCharacterStep();

            // The same top-left drop point as the ornament case, where nothing is hit.
            garden.DropGuest(1, new Vector2(5f, 1075f));

            Assert.Null(garden.Seated(0));
            Assert.Equal(0, CharacterChairSetController.Instance.GetCurrentChairIndex());
            Assert.Contains(garden.slots[1], CharacterPanelScrollRectController.Instance.characterUIControllerList);
            Assert.Equal(garden.slots[1].transform, garden.slots[1].targetCharacter.transform.parent);
            // No extra guest object remains in the scene, only the one held by each slot.
            Assert.Equal(garden.slots.Count, Object.FindObjectsOfType<GardenSceneCharacterController>().Length);
        }

        [Fact]
        public void FifthGuestTakesTheOldestSeatAndTheOldestGoesBackToTheList()
        {
            var garden = Load(DessertType.Donut);
            garden.ToCharacterStep();
            for (int i = 0; i < 4; i++)
            {
                // Four drops fill the four chairs in order, with slot 0's guest seated first.
                garden.DropGuest(i, garden.ChairPoint(0));
            }
            var oldest = garden.Seated(0);

            garden.DropGuest(4, garden.ChairPoint(0));

            // The fifth drop destroys the oldest guest. LaoShu from slot 4 then reads as seat 0
            // and ChangJingLu as seat 1.
            Assert.True(oldest == null);
            Assert.Equal(CharacterType.LaoShu, garden.Seated(0).characterType);
            Assert.Equal(CharacterType.ChangJingLu, garden.Seated(1).characterType);
            // The participating list stays at four, and slot 0 returns to the scroll list.
            Assert.Equal(4, CharacterPanelControllerV2.Instance.participatingCharacterUIController.Count);
            Assert.DoesNotContain(garden.slots[0], CharacterPanelControllerV2.Instance.participatingCharacterUIController);
            Assert.Contains(garden.slots[0], CharacterPanelScrollRectController.Instance.characterUIControllerList);
        }

        [Fact]
        public void CloseButtonShowsAtFourGuestsAndFeedingStartsOnceAllFourSit()
        {
            var garden = Load(DessertType.Donut);
            garden.ToCharacterStep();
            for (int i = 0; i < 3; i++)
            {
                garden.DropGuest(i, garden.ChairPoint(0));
            }
            // With three guests seated the close button stays hidden.
            Assert.Equal(0f, garden.characterCloseButton.transform.localScale.x);

            // The fourth guest lands on the floor and must still walk to a chair.
            garden.DropGuest(3, ScreenOf(new Vector3(2.8f, 0f, -2.8f)));
            Engine.RunFor(0.6f);
            // After 0.6 seconds the button has scaled in, with four guests placed even though one
            // is still walking.
            Assert.True(garden.characterCloseButton.transform.localScale.x > 0.99f);
            var walker = garden.Seated(3);

            Click(garden.characterCloseButton);
            Engine.RunFor(2.2f);
            Assert.False(garden.characterPanel.gameObject.activeSelf);
            Assert.Equal(garden.eatCamera.transform.position, garden.mainCamera.transform.position);
            // The floor guest is still walking after the feeding step begins, so it has no eating
            // collider yet.
            Assert.False(walker.isSitting);
            Assert.Null(walker.eatingCollider);

            Assert.True(Engine.RunUntil(() => walker.isSitting, 5f));
            // The dessert parent appears within 6 seconds once all four are seated.
            Assert.True(Engine.RunUntil(() => GardenSceneGameManager.Instance.dessertParent != null, 6f));
            for (int i = 0; i < 4; i++)
            {
                // Each seated guest's eating collider must sit at the same index in the manager's
                // list.
                Assert.Same(garden.Seated(i).eatingCollider, GardenSceneGameManager.Instance.characterColliderList[i]);
            }
        }

        static List<ReferencePositionController> PlacesOf(ReferencePositionParentController positions, OrnamentType type)
        {
            // Chair maps to the chair places, and every other type falls through to the tea cup
            // places.
            return type == OrnamentType.Chair ? positions.chairTransformList : positions.teaCupTransformList;
        }

        static string OrnamentResourceOf(OrnamentType type)
        {
            // The enum's integer value indexes a five-entry array, so it relies on the
            // OrnamentType values running 0 to 4 in this order. A value outside that range throws
            // IndexOutOfRangeException.
            return new[] { "GardenScene/yizi", "GardenScene/zhuobu", "GardenScene/plate", "GardenScene/chabei", "GardenScene/chahu" }[(int)type];
        }
    }
}
