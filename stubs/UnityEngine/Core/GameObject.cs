// Stand-in for Unity's GameObject (UnityEngine): components, active state, name, tag, layer, the component lookups and Find.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        // Whether Awake/OnEnable were last sent for an active state (kept in step with activeInHierarchy).
        internal bool activeState;
        // Only read on root objects: a prefab asset (never active, not in the scene) and DontDestroyOnLoad.
        internal bool isAsset;
        internal bool dontDestroyOnLoad;
        // Set while Destroy runs its OnDisable/OnDestroy messages: no activation any more.
        internal bool dying;
        private Transform transformValue;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, typeof(Transform), false)
        {
        }

        public GameObject(string name, params Type[] components) : this(name, Array.IndexOf(components, typeof(RectTransform)) >= 0 ? typeof(RectTransform) : typeof(Transform), false)
        {
            foreach (var type in components)
            {
                if (type != typeof(RectTransform) && type != typeof(Transform))
                {
                    AddComponent(type);
                }
            }
        }

        internal GameObject(string name, Type transformType, bool asset)
        {
            this.name = name;
            isAsset = asset;
            activeState = !asset;
            transformValue = (Transform)Activator.CreateInstance(transformType, true);
            Attach(transformValue);
            Engine.objects.Add(this);
        }

        public Transform transform
        {
            get { return transformValue; }
        }

        // The object itself.
        public GameObject gameObject
        {
            get { return this; }
        }

        /// <summary>
        /// Any string is accepted here, unlike Unity, whose tag setter throws when the tag is not
        /// defined in the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        /// <summary>
        /// Any int is stored here, while Unity logs an error for a layer outside 0 to 31.
        /// </summary>
        public int layer { get; set; }

        public bool activeSelf
        {
            get { return activeSelfValue; }
        }

        // Active self and parents; prefab assets are never active in the hierarchy.
        public bool activeInHierarchy
        {
            get
            {
                Transform t = transformValue;
                while (true)
                {
                    if (!t.gameObject.activeSelfValue)
                    {
                        return false;
                    }
                    if (t.parent == null)
                    {
                        return !t.gameObject.isAsset;
                    }
                    t = t.parent;
                }
            }
        }

        // Active self and parents, ignoring whether the root is a prefab asset (lookups on prefabs).
        internal bool ActiveChain
        {
            get
            {
                for (Transform t = transformValue; t != null; t = t.parent)
                {
                    if (!t.gameObject.activeSelfValue)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelfValue == value)
            {
                return;
            }
            activeSelfValue = value;
            Engine.RefreshActivation(this);
        }

        internal void Attach(Component c)
        {
            c.gameObjectValue = this;
            components.Add(c);
            if (c is MonoBehaviour mb)
            {
                Engine.behaviours.Add(mb);
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform) || type == typeof(Transform))
            {
                return transform;
            }
            // Only the requested type is created: [RequireComponent] attributes on it are not
            // read, whereas Unity also adds the components they require.
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (c is MonoBehaviour mb && activeState)
            {
                Engine.Activate(mb);
            }
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (var c in components)
            {
                if (c is T found)
                {
                    return found;
                }
            }
            return default(T);
        }

        internal Component GetComponent(Type type)
        {
            foreach (var c in components)
            {
                if (type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            var found = new List<T>();
            foreach (var c in components)
            {
                if (c is T t)
                {
                    found.Add(t);
                }
            }
            return found.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            if (includeInactive || ActiveChain)
            {
                CollectInChildren(this, includeInactive, found);
            }
            return found.ToArray();
        }

        private static void CollectInChildren<T>(GameObject go, bool includeInactive, List<T> found)
        {
            foreach (var c in go.components)
            {
                if (c is T t)
                {
                    found.Add(t);
                }
            }
            foreach (var child in go.transform.children)
            {
                if (includeInactive || child.gameObject.activeSelfValue)
                {
                    CollectInChildren(child.gameObject, includeInactive, found);
                }
            }
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                if (t.gameObject.ActiveChain)
                {
                    T found = t.gameObject.GetComponent<T>();
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return default(T);
        }

        // "name" finds any active object of that name; "a/b" also needs the parents' names to
        // match, and a leading '/' makes the first name a root.
        public static GameObject Find(string name)
        {
            bool rooted = name.StartsWith("/");
            string[] path = name.Trim('/').Split('/');
            foreach (var go in Engine.objects)
            {
                if (go.destroyed || go.name != path[path.Length - 1] || !go.activeInHierarchy)
                {
                    continue;
                }
                Transform t = go.transform.parent;
                int i = path.Length - 2;
                for (; i >= 0 && t != null && t.name == path[i]; i--)
                {
                    t = t.parent;
                }
                if (i < 0 && (!rooted || t == null))
                {
                    return go;
                }
            }
            return null;
        }
    }
}
