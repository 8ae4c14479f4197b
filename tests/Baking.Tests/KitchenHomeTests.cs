/*
 * Checks the kitchen scene's home flow end to end: MiaoMiao's walk-in on first entry, a pending
 * dessert unlock shown in the recipe book, page turns and the lock check on recipe clicks, the
 * flying recipe leading to a pushed dessert, camera moves to a station, and where the circle hint
 * is placed. Each test builds the scene through KitchenSceneFixture.Load and then advances the
 * engine by seconds or frames. Results are read from the fixture's fields, from PlayerPrefsManager
 * and from GlobalGameState.
 */
using KitchenScene;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Baking.Tests
{
    public class KitchenHomeTests : EngineTest
    {
        [Fact]
        public void FirstEntryWalksMiaoMiaoInBeforeTheHomePanelAndALaterEntrySkipsIt()
        {
            // Both flags are false, so the walk-in is not skipped and no frames run before the
            // first check.
            var kitchen = KitchenSceneFixture.Load(skipWalkIn: false, startHome: false);
            // One second in, the walk-in is still going: the home panel is hidden and MiaoMiao has
            // not reached the last point of its pre-baking path.
            Engine.RunFor(1f);
            Assert.False(kitchen.canvas.homePanel.gameObject.activeSelf);
            Assert.NotEqual(kitchen.miaoMiaoWalkInEnd.position, kitchen.miaoMiao.transform.position);

            // After 4.5 s in all, the walk-in must be over. The 0.05 tolerance allows for a small
            // gap from the end point.
            Engine.RunFor(3.5f);
            Assert.True(kitchen.canvas.homePanel.gameObject.activeSelf);
            Assert.True(Vector3.Distance(kitchen.miaoMiaoWalkInEnd.position, kitchen.miaoMiao.transform.position) < 0.05f);
            Assert.Equal(5, kitchen.gameManager.lockedDessertCount);
            Assert.Equal(Vector3.one, kitchen.canvas.flyingRecipePanelController.backgroundTweener.transform.localScale);

            // This second load gets the default skipWalkIn of false too, yet the home panel is up
            // after only 0.2 s. The first entry has cleared the walk-in for later loads.
            var again = KitchenSceneFixture.Load(skipWalkIn: false, startHome: false);
            Engine.RunFor(0.2f);
            Assert.True(again.canvas.homePanel.gameObject.activeSelf);
            // Loading the scene twice must still leave exactly one SoundManager.
            Assert.Single(Object.FindObjectsOfType<SoundManager>());
        }

        [Fact]
        public void APendingUnlockOpensTheRecipeBookUnlocksTheDessertAndIsCleared()
        {
            // Prefs are reset first, so only the Cookie unlock set next is pending.
            PlayerPrefsManager.InitPlayerPrefs();
            PlayerPrefsManager.SetUnlockDessert((int)DessertType.Cookie);
            var kitchen = KitchenSceneFixture.Load();
            Assert.True(kitchen.recipeBook.gameObject.activeSelf);
            // The pending index is read back as -1 within the 0.2 s that Load runs, so the request
            // is taken before the unlock animation plays.
            Assert.Equal(-1, PlayerPrefsManager.GetUnlockDessertIndex());

            Engine.RunFor(1.5f);
            Assert.True(PlayerPrefsManager.GetDessertUnlockStatus()[(int)DessertType.Cookie]);
            Assert.True(kitchen.recipeBook.positionList[(int)DessertType.Cookie].Find("Icon").gameObject.activeSelf);

            Engine.RunFor(3f);
            Assert.False(kitchen.recipeBook.gameObject.activeSelf);
        }

        [Fact]
        public void ClosingTheRecipeBookDuringAnUnlockStillSavesItAndRemovesItsEffect()
        {
            PlayerPrefsManager.InitPlayerPrefs();
            PlayerPrefsManager.SetUnlockDessert((int)DessertType.Cookie);
            var kitchen = KitchenSceneFixture.Load();
            var slot = kitchen.recipeBook.positionList[(int)DessertType.Cookie];
            // Waits up to 1 s for the effect copy to appear under the Cookie slot. The status is
            // checked while it plays, and it must not be saved yet.
            Engine.RunUntil(() => slot.Find("UnlockDessertEffect(Clone)") != null, 1f);
            Assert.False(PlayerPrefsManager.GetDessertUnlockStatus()[(int)DessertType.Cookie]);

            // Closing while the effect plays must still save the unlock and remove the effect, as
            // the next checks show.
            kitchen.recipeBook.OnCloseButtonClicked();
            Engine.RunFor(2.5f);
            Assert.False(kitchen.recipeBook.gameObject.activeSelf);
            Assert.True(PlayerPrefsManager.GetDessertUnlockStatus()[(int)DessertType.Cookie]);
            Assert.Null(slot.Find("UnlockDessertEffect(Clone)"));
        }

        [Fact]
        public void RecipeBookTurnsPagesRefusesALockedRecipeAndCooksAnUnlockedOne()
        {
            var kitchen = KitchenSceneFixture.Load();
            kitchen.canvas.SwitchRecipeBookPanel(true);
            Engine.RunFor(0.5f);
            Assert.Equal(Vector3.one, kitchen.recipeBook.pageParent.localScale);
            Assert.False(kitchen.recipeBook.positionList[(int)DessertType.Cake].Find("Icon").gameObject.activeSelf);

            // Two frames are enough for page0 to shrink to zero and page1 to reach full scale.
            kitchen.recipeBook.OnNextPageButtonClicked();
            Engine.Step();
            Engine.Step();
            Assert.Equal(Vector3.zero, kitchen.recipeBook.page0.localScale);
            Assert.Equal(Vector3.one, kitchen.recipeBook.page1.localScale);

            // Cake is locked, because its Icon was inactive above, so the click must start no
            // cooking process.
            kitchen.recipeBook.OnRecipeButtonClick((int)DessertType.Cake);
            Engine.Step();
            Assert.Null(GameObject.Find("[CookingProcessController]"));
            Assert.False(GlobalGameState.isCurrentlyCooking);

            // Pudding is unlocked. The click makes a "[CookingProcessController]" object with that
            // dessert's controller and swaps the home panel for the cooking panel.
            kitchen.recipeBook.OnRecipeButtonClick((int)DessertType.Pudding);
            Engine.Step();
            var process = GameObject.Find("[CookingProcessController]");
            Assert.NotNull(process.GetComponent<PuddingCookingController>());
            Assert.False(GlobalGameState.isCookingPushedDessert);
            Assert.False(kitchen.canvas.homePanel.gameObject.activeSelf);
            Assert.True(kitchen.canvas.cookingPanel.gameObject.activeSelf);
        }

        [Fact]
        public void FlyingRecipeDropsAndItsCardStartsTheDessertItShowsAsAPushedDessert()
        {
            var kitchen = KitchenSceneFixture.Load();
            Assert.False(kitchen.flyingRecipe.isRecipeDropped);
            // The fixture gives the animator's "start_floating" state a length of 5 s, so the 6 s
            // limit leaves room for the drop.
            Engine.RunUntil(() => kitchen.flyingRecipe.isRecipeDropped, 6f);
            Assert.True(kitchen.flyingRecipe.isRecipeDropped);

            // Clicks the click effect's screen point as the main camera sees it now. The fixture
            // puts a sphere collider there, which the camera's PhysicsRaycaster can hit.
            EventSystem.current.Click(KitchenSceneFixture.ScreenPoint(kitchen.flyingRecipe.userClickEffect.transform.position));
            Engine.RunFor(3f);
            Assert.True(kitchen.recipeDisplay.gameObject.activeSelf);
            Assert.True(kitchen.recipeDisplay.centerPanel.Find("Donut").gameObject.activeSelf);
            Assert.False(kitchen.recipeDisplay.centerPanel.Find("Pizza").gameObject.activeSelf);

            kitchen.recipeDisplay.OnCenterPanelClicked();
            Engine.Step();
            Assert.Equal(DessertType.Donut, GlobalGameState.currentDessertType);
            Assert.True(GlobalGameState.isCookingPushedDessert);
            Assert.NotNull(GameObject.Find("[CookingProcessController]").GetComponent<DonutCookingController>());
        }

        [Fact]
        public void ACameraMoveEndsAtItsStationAndTheCircleHintSitsAtTheScreenPoint()
        {
            var kitchen = KitchenSceneFixture.Load();
            // MoveToOvenCamera returns the move's duration. Halfway, the camera must still be away
            // from the oven camera; just after the full duration, it must match that camera's
            // position and angles.
            float time = kitchen.mainCamera.MoveToOvenCamera();
            Engine.RunFor(time * 0.5f);
            Assert.NotEqual(kitchen.mainCamera.oven.transform.position, kitchen.mainCamera.transform.position);
            Engine.RunFor(time * 0.5f + 0.05f);
            Assert.Equal(kitchen.mainCamera.oven.transform.position, kitchen.mainCamera.transform.position);
            Assert.Equal(kitchen.mainCamera.oven.transform.eulerAngles, kitchen.mainCamera.transform.eulerAngles);

            var panel = kitchen.canvas.indicationPanelController;
            // Screen point (1440, 810) on the 1920×1080 canvas lies 480 px right of and 270 px
            // above the centre (960, 540).
            panel.StartCircleIndication(new Vector2(1440f, 810f), Vector3.zero, Vector3.one, false, false);
            var circle = (RectTransform)panel.circleIndicationController.transform;
            // The UI camera sits 1000 units from the canvas, and Unity's default field of view is
            // 60°, so the visible half-height is tan 30° × 1000 ≈ 577.35. The expected position is
            // therefore about (513.2, 288.7), checked to one decimal place.
            float halfHeight = Mathf.Tan(30f * Mathf.Deg2Rad) * 1000f;
            Assert.Equal(480f / 540f * halfHeight, circle.anchoredPosition.x, 1);
            Assert.Equal(270f / 540f * halfHeight, circle.anchoredPosition.y, 1);
            Assert.Equal(Vector3.one, circle.localScale);

            // Stopping all indications shrinks the circle to zero scale and ends its countdown.
            panel.StopAllIndications();
            Assert.Equal(Vector3.zero, circle.localScale);
            Assert.False(panel.circleIndicationController.isIndicationCountingDown);
        }

        [Fact]
        public void ACameraMoveAcrossNorthTurnsTheShortWayAndNoStationCameraRendersOnItsOwn()
        {
            var kitchen = KitchenSceneFixture.Load();
            Assert.False(kitchen.mainCamera.pastryMoldGunOperationZoomIn.enabled);

            // The start angle is 350° and the target is 10°. The short way crosses north and is
            // 20°; the long way is 340°.
            kitchen.mainCamera.transform.eulerAngles = new Vector3(0f, 350f, 0f);
            kitchen.mainCamera.oven.transform.eulerAngles = new Vector3(0f, 10f, 0f);
            float time = kitchen.mainCamera.MoveToOvenCamera();
            Engine.RunFor(time * 0.5f);
            // Halfway through the move, the camera must be within 20° of its start. Turning the
            // long way would put it about 170° away.
            Assert.True(Quaternion.Angle(Quaternion.Euler(0f, 350f, 0f), kitchen.mainCamera.transform.rotation) <= 20.01f);
        }
    }
}
