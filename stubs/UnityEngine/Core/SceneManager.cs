// Stand-in for Unity's SceneManager and Scene (UnityEngine.SceneManagement): a load clears the scene and runs the host's build action.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal string sceneName;

        public string name
        {
            get { return sceneName ?? ""; }
        }
    }

    public static class SceneManager
    {
        private static readonly Dictionary<string, Action> builds = new Dictionary<string, Action>();
        private static string activeScene = "";
        private static string pendingScene;

        // The build action creates the scene's objects when the scene loads.
        public static void RegisterScene(string name, Action build)
        {
            builds[name] = build;
        }

        // During a frame the load happens at its end, as in Unity; from the host, at once.
        public static void LoadScene(string sceneName)
        {
            if (Engine.inFrame)
            {
                pendingScene = sceneName;
            }
            else
            {
                Load(sceneName);
            }
        }

        public static Scene GetActiveScene()
        {
            return new Scene { sceneName = activeScene };
        }

        internal static void LoadPending()
        {
            if (pendingScene != null)
            {
                string name = pendingScene;
                pendingScene = null;
                Load(name);
            }
        }

        private static void Load(string sceneName)
        {
            Engine.DestroySceneObjects();
            activeScene = sceneName;
            if (builds.TryGetValue(sceneName, out var build))
            {
                try
                {
                    build();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        internal static void Clear()
        {
            builds.Clear();
            activeScene = "";
            pendingScene = null;
        }
    }
}
