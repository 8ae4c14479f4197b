// Stand-in for the maker's SDK framework (Talmenix.Uno): lazy service access, the language query,
// the scene loader that goes through the "Loading" scene, and the log base class.
using System;
using System.Collections;
using System.Globalization;
using UnityEngine;

namespace Talmenix.Uno
{
    public static class LazyEasyAccess<T> where T : new()
    {
        private static T ins;

        public static T Ins
        {
            get
            {
                if (ins == null)
                {
                    ins = new T();
                }
                return ins;
            }
        }
    }

    public class BasicEntry
    {
    }

    public static class BasicEntryInternalExt
    {
        // The machine's two-letter UI language, as the SDK reports it ("zh", "en", ...).
        public static string GetLanguage(this BasicEntry entry)
        {
            return CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
        }
    }

    public class CustomLogBase
    {
    }

    public static class UnoSceneLoader
    {
        public static string LoadingSceneName = "Loading";

        // Game seconds the loading scene stays up while the next scene "loads".
        public static float LoadingTime = 0.5f;

        public static string NextSceneName { get; private set; } = "";

        public static bool IsLoading { get; private set; }

        public static void LoadScene(string sceneName, Action callback)
        {
            NextSceneName = sceneName;
            IsLoading = true;
            var runner = new GameObject("UnoSceneLoader").AddComponent<LoaderRunner>();
            UnityEngine.Object.DontDestroyOnLoad(runner.gameObject);
            runner.StartCoroutine(runner.Load(sceneName, callback));
        }

        private class LoaderRunner : MonoBehaviour
        {
            public IEnumerator Load(string sceneName, Action callback)
            {
                UnityEngine.SceneManagement.SceneManager.LoadScene(LoadingSceneName);
                yield return new WaitForSeconds(LoadingTime);
                UnityEngine.SceneManagement.SceneManager.LoadScene(sceneName);
                yield return null;
                IsLoading = false;
                callback?.Invoke();
                Destroy(gameObject);
            }
        }
    }
}
