/*
 * Covers start-up and scene-switch behaviour: AppInit's welcome page, delayed scene loads through
 * the Loading scene, the back key, delayed sounds and pointer-release recovery on focus. Scenes
 * are registered by name with callbacks that build their contents or record the name in a list, so
 * each test can check which scenes loaded and in what order. A scene load runs its callback, and
 * the objects it builds then take part in the following frames like any others.
 */
using System.Collections.Generic;
using Talmenix.Cake;
using Talmenix.Uno;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;
using GameSceneManager = Talmenix.baking.SceneManager;

namespace Baking.Tests
{
    public class StartUpTests : EngineTest
    {
        [Fact]
        public void AppInitShowsAndEndsTheWelcomePage()
        {
            new GameObject("AppInit").AddComponent<AppInit>();
            Engine.Step();
            Assert.NotNull(GameObject.Find("BBProductWelcomePage"));

            // EndWelScene is static; the page is gone by the next frame.
            AppInit.EndWelScene();
            Engine.Step();

            Assert.Null(GameObject.Find("BBProductWelcomePage"));
        }

        [Fact]
        public void SceneChangeWaitsForItsDelayAndGoesThroughTheLoadingScene()
        {
            var loaded = new List<string>();
            GameObject gardenArt = null;
            GameObject normalArt = null;
            SceneManager.RegisterScene("Loading", () =>
            {
                loaded.Add("Loading");
                gardenArt = new GameObject("GardenArt");
                normalArt = new GameObject("NormalArt");
                var loading = new GameObject("LoadingSceneGameManager");
                // Built inactive so the art arrays are set before the manager's Awake runs.
                loading.SetActive(false);
                var manager = loading.AddComponent<LoadingSceneGameManager>();
                manager.gardenLoadingObjects = new[] { gardenArt };
                manager.normalLoadingObjects = new[] { normalArt };
                loading.SetActive(true);
            });
            SceneManager.RegisterScene("花园场景", () => loaded.Add("花园场景"));

            GameSceneManager.Ins.LoadScene(SceneType.Garden, 0.5f);
            GameSceneManager.Ins.LoadScene(SceneType.Kitchen, 0.1f);
            Engine.RunFor(0.4f);
            // The garden load waits 0.5 s and the kitchen request does not go ahead of it: after
            // 0.4 s nothing has loaded, and the only scene loaded through Loading is the garden
            // one.
            Assert.Empty(loaded);

            Engine.RunUntil(() => loaded.Count == 1, 1f);
            Assert.Equal(new[] { "Loading" }, loaded);
            Assert.Equal("花园场景", UnoSceneLoader.NextSceneName);
            Engine.Step();
            Assert.True(GameObject.Find("LoadingSceneGameManager") != null);
            // For a garden load the normal loading art is turned off.
            Assert.False(normalArt.activeSelf);

            // The loading manager's object is gone once the garden scene has loaded, within three
            // seconds.
            Engine.RunUntil(() => GameObject.Find("LoadingSceneGameManager") == null, 3f);
            Assert.Equal(new[] { "Loading", "花园场景" }, loaded);
            Assert.Equal("花园场景", SceneManager.GetActiveScene().name);
            Assert.False(UnoSceneLoader.IsLoading);
        }

        [Theory]
        [InlineData("花园场景", true)]
        [InlineData("Loading", false)]
        public void BackKeyGoesToTheKitchenOnlyFromAGameScene(string sceneName, bool goesBack)
        {
            var loaded = new List<string>();
            SceneManager.RegisterScene(sceneName, () =>
            {
                var back = new GameObject("BackKey");
                back.AddComponent<GoogleChannelBack>();
                back.AddComponent<BackButtonController>();
            });
            SceneManager.RegisterScene("Loading", () => loaded.Add("Loading"));
            SceneManager.RegisterScene("甜品屋", () => loaded.Add("甜品屋"));
            SceneManager.LoadScene(sceneName);
            Engine.Step();
            // Cleared so that only the loads the Escape key causes are counted.
            loaded.Clear();

            // Escape is held for one frame; from the garden scene it loads Loading then "甜品屋",
            // from Loading itself nothing loads.
            Input.SetKey(KeyCode.Escape, true);
            Engine.Step();
            Input.SetKey(KeyCode.Escape, false);
            Engine.RunFor(2f);

            Assert.Equal(goesBack ? new[] { "Loading", "甜品屋" } : new string[0], loaded);
        }

        [Fact]
        public void DelayedSoundsWaitingToPlayKeepTheirOwnSources()
        {
            var sounds = new GameObject("SoundManagerGO").AddComponent<SoundManager>();
            var first = sounds.PlaySound("02001", 1.5f, true, false, false);
            // Both sounds wait before playing, 1.5 s and 4 s, and each comes back as its own
            // source holding its own clip.
            var second = sounds.PlaySound("02002", 4f, true, false, false);

            Assert.NotSame(first, second);
            Assert.Equal("02001", first.clip.name);
            Assert.Equal("02002", second.clip.name);
        }

        private class ReleaseCounter : MonoBehaviour, IPointerUpHandler
        {
            public int releases;

            /// <summary>
            /// Counts the releases this object is sent.
            /// </summary>
            public void OnPointerUp(PointerEventData eventData)
            {
                releases++;
            }
        }

        [Fact]
        public void EventSystemRecoverySendsAReleaseToEveryPointerUpHandlerWhenFocusReturns()
        {
            new GameObject("Recovery").AddComponent<EventSystemRecovery>();
            var first = new GameObject("First").AddComponent<ReleaseCounter>();
            var second = new GameObject("Second").AddComponent<ReleaseCounter>();
            Engine.Step();

            // Losing focus sends nothing; regaining it sends one release to each handler in the
            // scene.
            Engine.SendApplicationFocus(false);
            Assert.Equal(0, first.releases);
            Engine.SendApplicationFocus(true);

            Assert.Equal(1, first.releases);
            Assert.Equal(1, second.releases);
        }
    }
}
