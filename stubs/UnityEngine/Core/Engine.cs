// Stand-in for Unity's player loop (UnityEngine): the host's frame step, the MonoBehaviour messages, activation and destruction.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        internal sealed class PendingInvoke
        {
            public MonoBehaviour owner;
            public string method;
            public double due;
            public int frame;
        }

        private sealed class PendingDestroy
        {
            public Object target;
            public double due;
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<PendingInvoke> invokes = new List<PendingInvoke>();
        private static readonly List<PendingDestroy> pendingDestroys = new List<PendingDestroy>();
        private static readonly HashSet<Object> beingDestroyed = new HashSet<Object>(ReferenceEqualityComparer.Instance);
        private static readonly Dictionary<(Type, string, int), MethodInfo> messageCache = new Dictionary<(Type, string, int), MethodInfo>();
        internal static bool inFrame;
        internal static bool inEndOfFrame;

        // Raised in the Update phase, after the behaviours' Update and before the coroutines (tweens run here).
        public static event Action Updating;
        // Raised once per frame after Update and the coroutines, before LateUpdate.
        public static event Action AfterUpdate;

        // Raised by Reset after every object is gone; other stand-ins clear their state here.
        public static event Action Resetting;

        /// <summary>
        /// No FixedUpdate, physics or rendering runs in this frame step, unlike Unity's player
        /// loop, which may run FixedUpdate before Update and renders the frame before
        /// WaitForEndOfFrame coroutines resume.
        /// </summary>
        public static void Step(float dt = 1f / 60f)
        {
            if (inFrame)
            {
                throw new InvalidOperationException("Engine.Step was called during a frame.");
            }
            inFrame = true;
            try
            {
                Time.Advance(dt);
                foreach (var mb in behaviours.ToArray())
                {
                    if (mb.live && !mb.started && !mb.destroyed)
                    {
                        mb.started = true;
                        Call(mb, "Start");
                    }
                }
                SendToStarted("Update");
                Raise(Updating);
                RunCoroutines(false);
                RunInvokes();
                Raise(AfterUpdate);
                SendToStarted("LateUpdate");
                inEndOfFrame = true;
                RunCoroutines(true);
                inEndOfFrame = false;
                // Pending destroys run after the end-of-frame coroutines here, so those coroutines
                // still see objects destroyed earlier in the frame; Unity destroys them before
                // rendering, so they are already gone when WaitForEndOfFrame resumes.
                RunDestroys();
                SceneManager.LoadPending();
            }
            finally
            {
                inFrame = false;
                inEndOfFrame = false;
            }
        }

        // Steps until the condition holds (true) or maxSeconds of frames have passed (false).
        public static bool RunUntil(Func<bool> condition, float maxSeconds, float dt = 1f / 60f)
        {
            for (double elapsed = 0; ; elapsed += dt)
            {
                if (condition())
                {
                    return true;
                }
                if (elapsed >= maxSeconds - 1e-6)
                {
                    return false;
                }
                Step(dt);
            }
        }

        public static void RunFor(float seconds, float dt = 1f / 60f)
        {
            for (double elapsed = 0; elapsed < seconds - 1e-6; elapsed += dt)
            {
                Step(dt);
            }
        }

        // Destroys every object (OnDisable/OnDestroy run) and clears registrations and time.
        public static void Reset()
        {
            foreach (var go in objects.ToArray())
            {
                if (!go.destroyed && go.transform.parent == null)
                {
                    DestroyNow(go);
                }
            }
            foreach (var go in objects)
            {
                foreach (var c in go.components)
                {
                    c.destroyed = true;
                }
                go.destroyed = true;
            }
            objects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            invokes.Clear();
            pendingDestroys.Clear();
            inFrame = false;
            inEndOfFrame = false;
            Resources.Clear();
            SceneManager.Clear();
            PlayerPrefs.Forget();
            Time.Reset();
            Raise(Resetting);
        }

        // A prefab asset: not in the scene, never active, so its components get no messages;
        // Instantiate makes live copies.
        public static GameObject CreatePrefab(string name, params Type[] components)
        {
            bool rect = Array.IndexOf(components, typeof(RectTransform)) >= 0;
            var go = new GameObject(name, rect ? typeof(RectTransform) : typeof(Transform), true);
            foreach (var type in components)
            {
                go.AddComponent(type);
            }
            return go;
        }

        public static void SendApplicationFocus(bool focus)
        {
            SendMessageToAll("OnApplicationFocus", focus);
        }

        public static void SendApplicationPause(bool pause)
        {
            SendMessageToAll("OnApplicationPause", pause);
        }

        internal static void SendMessageToAll(string method, params object[] args)
        {
            foreach (var mb in behaviours.ToArray())
            {
                if (mb.live && !mb.destroyed)
                {
                    Call(mb, method, args);
                }
            }
        }

        private static void Raise(Action handlers)
        {
            if (handlers == null)
            {
                return;
            }
            foreach (Action handler in handlers.GetInvocationList())
            {
                try
                {
                    handler();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        private static void SendToStarted(string message)
        {
            foreach (var mb in behaviours.ToArray())
            {
                if (mb.live && mb.started && !mb.destroyed)
                {
                    Call(mb, message);
                }
            }
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.done)
                {
                    continue;
                }
                if (Object.IsNull(co.owner))
                {
                    co.Stop();
                }
                else if (co.Ready(endOfFrame))
                {
                    co.Run();
                }
            }
            coroutines.RemoveAll(c => c.done);
        }

        private static void RunInvokes()
        {
            foreach (var invoke in invokes.ToArray())
            {
                if (Time.frameCount <= invoke.frame || Time.timeExact < invoke.due - 1e-5 || !invokes.Remove(invoke))
                {
                    continue;
                }
                if (!Object.IsNull(invoke.owner) && !Call(invoke.owner, invoke.method))
                {
                    Debug.LogError("Trying to Invoke method: " + invoke.owner.GetType().Name + "." + invoke.method + " couldn't be called.");
                }
            }
        }

        // Finds a message the way Unity does: by name on the most derived class first, any access.
        private static MethodInfo FindMessage(Type type, string name, int argCount)
        {
            var key = (type, name, argCount);
            if (messageCache.TryGetValue(key, out var found))
            {
                return found;
            }
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == argCount)
                    {
                        found = m;
                        break;
                    }
                }
            }
            messageCache[key] = found;
            return found;
        }

        // Sends a message; an exception is logged and ends only this call. False if there is no such method.
        internal static bool Call(MonoBehaviour mb, string message, object[] args = null)
        {
            MethodInfo m = FindMessage(mb.GetType(), message, args == null ? 0 : args.Length);
            if (m == null)
            {
                return false;
            }
            try
            {
                // Any message that returns an IEnumerator starts a coroutine here, Update
                // included; Unity starts one only for messages that may be coroutines, such as
                // Start, and reports an error for Update.
                if (m.Invoke(mb, args) is IEnumerator routine)
                {
                    mb.StartCoroutine(routine);
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e, mb);
            }
            return true;
        }

        // Sends Awake/OnEnable or OnDisable to the object and its children whose active state changed.
        internal static void RefreshActivation(GameObject go)
        {
            bool active = go.activeInHierarchy && !go.dying;
            if (active == go.activeState)
            {
                return;
            }
            go.activeState = active;
            foreach (var c in go.components.ToArray())
            {
                if (go.activeState != active)
                {
                    return;
                }
                if (c is MonoBehaviour mb && !mb.destroyed && ReferenceEquals(mb.gameObjectValue, go))
                {
                    if (active)
                    {
                        Activate(mb);
                    }
                    else
                    {
                        Deactivate(mb);
                    }
                }
            }
            foreach (var child in go.transform.children.ToArray())
            {
                if (go.activeState != active)
                {
                    return;
                }
                RefreshActivation(child.gameObject);
            }
        }

        internal static void Activate(MonoBehaviour mb)
        {
            if (!mb.awoken)
            {
                mb.awoken = true;
                Call(mb, "Awake");
                if (mb.destroyed || !mb.gameObjectValue.activeState)
                {
                    return;
                }
            }
            if (mb.enabledValue && !mb.live)
            {
                mb.live = true;
                Call(mb, "OnEnable");
            }
        }

        private static void Deactivate(MonoBehaviour mb)
        {
            if (mb.live)
            {
                mb.live = false;
                Call(mb, "OnDisable");
            }
            mb.StopAllCoroutines();
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (mb.gameObjectValue == null || !mb.awoken || !mb.gameObjectValue.activeState || mb.destroyed)
            {
                return;
            }
            if (mb.enabledValue && !mb.live)
            {
                mb.live = true;
                Call(mb, "OnEnable");
            }
            else if (!mb.enabledValue && mb.live)
            {
                mb.live = false;
                Call(mb, "OnDisable");
            }
        }

        // Registering a scene object as a prefab takes it out of the scene.
        internal static void MakeAsset(GameObject go)
        {
            if (go.transform.parent == null && !go.isAsset)
            {
                go.isAsset = true;
                RefreshActivation(go);
            }
        }

        // Active objects, and the enabled components on them, of the given type, in creation order.
        internal static List<Object> FindLive(Type type)
        {
            var found = new List<Object>();
            foreach (var go in objects)
            {
                if (go.destroyed || !go.activeInHierarchy)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    found.Add(go);
                }
                foreach (var c in go.components)
                {
                    if (type.IsInstanceOfType(c) && !(c is Behaviour b && !b.enabledValue))
                    {
                        found.Add(c);
                    }
                }
            }
            return found;
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if (!Object.IsNull(obj))
            {
                pendingDestroys.Add(new PendingDestroy { target = obj, due = Time.timeExact + delay });
            }
        }

        private static void RunDestroys()
        {
            while (true)
            {
                var due = pendingDestroys.FindAll(p => Time.timeExact >= p.due - 1e-5);
                if (due.Count == 0)
                {
                    return;
                }
                pendingDestroys.RemoveAll(p => due.Contains(p));
                foreach (var p in due)
                {
                    DestroyNow(p.target);
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj) || !beingDestroyed.Add(obj))
            {
                return;
            }
            try
            {
                if (obj is GameObject go)
                {
                    DestroyGameObject(go);
                }
                else if (obj is Transform)
                {
                    Debug.LogError("Destroying the transform component is not allowed; destroy the GameObject instead.");
                }
                else if (obj is Component c)
                {
                    DestroyComponent(c);
                }
                else
                {
                    obj.destroyed = true;
                }
            }
            finally
            {
                beingDestroyed.Remove(obj);
            }
        }

        private static void DestroyGameObject(GameObject go)
        {
            var tree = new List<GameObject>();
            CollectTree(go, tree);
            foreach (var g in tree)
            {
                g.dying = true;
            }
            foreach (var g in tree)
            {
                bool wasActive = g.activeState;
                g.activeState = false;
                foreach (var c in g.components.ToArray())
                {
                    if (c is MonoBehaviour mb && wasActive)
                    {
                        Deactivate(mb);
                    }
                }
            }
            foreach (var g in tree)
            {
                foreach (var c in g.components.ToArray())
                {
                    if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed)
                    {
                        Call(mb, "OnDestroy");
                    }
                }
            }
            Transform parent = go.transform.parentValue;
            if (parent != null)
            {
                parent.children.Remove(go.transform);
                go.transform.parentValue = null;
            }
            foreach (var g in tree)
            {
                foreach (var c in g.components)
                {
                    Forget(c);
                }
                g.destroyed = true;
            }
            objects.RemoveAll(g => g.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
        }

        private static void CollectTree(GameObject go, List<GameObject> tree)
        {
            tree.Add(go);
            foreach (var child in go.transform.children)
            {
                CollectTree(child.gameObject, tree);
            }
        }

        private static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                Deactivate(mb);
                if (mb.awoken)
                {
                    Call(mb, "OnDestroy");
                }
            }
            c.gameObjectValue.components.Remove(c);
            Forget(c);
            behaviours.RemoveAll(b => b.destroyed);
        }

        private static void Forget(Component c)
        {
            c.destroyed = true;
            if (c is MonoBehaviour mb)
            {
                mb.live = false;
                mb.StopAllCoroutines();
                invokes.RemoveAll(i => ReferenceEquals(i.owner, mb));
            }
        }

        // Scene load: every root object that is not a prefab or kept by DontDestroyOnLoad goes.
        internal static void DestroySceneObjects()
        {
            foreach (var go in objects.ToArray())
            {
                if (!go.destroyed && go.transform.parent == null && !go.isAsset && !go.dontDestroyOnLoad)
                {
                    DestroyNow(go);
                }
            }
        }
    }
}
