// Stand-in for the maker's product SDK (Talmenix.Product): the welcome page, banner ads and the back-key
// module. Plain stand-ins: the welcome page and the ads only log what they are asked; nothing is shown.
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Talmenix.Product
{
    public class EndWelcomeSettings
    {
    }

    public class EndWelcomeSettingsSelfDestroy : EndWelcomeSettings
    {
    }

    public class BBProductWelcomeSceneOptions
    {
        public EndWelcomeSettings EndSettings;
    }

    public class BBProductAppControl
    {
        // How long the welcome page shows before it ends by itself.
        public static float WelcomeDisplayTime = 2f;

        private WelcomePage page;

        public void StartWelcomeScene(BBProductWelcomeSceneOptions options)
        {
            Debug.Log("[BBProduct] welcome page: start");
            var go = new GameObject("BBProductWelcomePage");
            Object.DontDestroyOnLoad(go);
            page = go.AddComponent<WelcomePage>();
            page.selfDestroy = options != null && options.EndSettings is EndWelcomeSettingsSelfDestroy;
            page.Invoke("End", WelcomeDisplayTime);
        }

        public void EndWelcomeScene()
        {
            if (page != null)
            {
                page.End();
            }
        }

        private class WelcomePage : MonoBehaviour
        {
            public bool selfDestroy;
            private bool ended;

            public void End()
            {
                if (ended)
                {
                    return;
                }
                ended = true;
                CancelInvoke();
                Debug.Log("[BBProduct] welcome page: end");
                if (selfDestroy)
                {
                    Destroy(gameObject);
                }
            }
        }
    }

    public enum ADPosition
    {
        top,
        BottomCenter,
    }

    public static class BannerAD
    {
        public static void Show(ADPosition position)
        {
            Debug.Log("[BannerAD] show " + position);
        }

        public static void Hide()
        {
            Debug.Log("[BannerAD] hide");
        }
    }

    // Hands the Escape key (the channel's back key) to OnEscape with the active scene's name.
    public abstract class BabyEscapeInternationalModuleBase : MonoBehaviour
    {
        protected virtual void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                OnEscape(SceneManager.GetActiveScene().name);
            }
        }

        protected abstract void OnEscape(string sceneName);
    }
}
