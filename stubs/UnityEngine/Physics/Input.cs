// Stand-in for Unity's Input and KeyCode (UnityEngine): pointer and key state set by the host, plus OnMouseDown/OnMouseUp messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum KeyCode
    {
        Escape = 27,
    }

    public static class Input
    {
        // A change made between frames shows in GetXDown/GetXUp during the whole next frame
        // (Time.frameCount + 1); one made during a frame shows in the frame after it.
        class Button
        {
            public bool held;
            public int downFrame = -1, upFrame = -1;

            public void Set(bool down)
            {
                if (down == held) return;
                held = down;
                if (down) downFrame = Time.frameCount + 1;
                else upFrame = Time.frameCount + 1;
            }
        }

        static readonly Dictionary<int, Button> s_Mouse = new Dictionary<int, Button>();
        static readonly Dictionary<KeyCode, Button> s_Keys = new Dictionary<KeyCode, Button>();
        static GameObject s_MouseDownTarget;

        static Input()
        {
            Engine.Resetting += Clear;
        }

        static void Clear()
        {
            s_Mouse.Clear();
            s_Keys.Clear();
            s_MouseDownTarget = null;
            mousePosition = Vector3.zero;
            touchCount = 0;
        }

        public static Vector3 mousePosition { get; set; }
        public static int touchCount { get; set; }

        static Button Mouse(int button)
        {
            Button b;
            if (!s_Mouse.TryGetValue(button, out b)) s_Mouse[button] = b = new Button();
            return b;
        }

        static Button Key(KeyCode key)
        {
            Button b;
            if (!s_Keys.TryGetValue(key, out b)) s_Keys[key] = b = new Button();
            return b;
        }

        public static bool GetMouseButton(int button) { return Mouse(button).held; }
        public static bool GetMouseButtonDown(int button) { return Mouse(button).downFrame == Time.frameCount; }
        public static bool GetMouseButtonUp(int button) { return Mouse(button).upFrame == Time.frameCount; }
        public static bool GetKeyDown(KeyCode key) { return Key(key).downFrame == Time.frameCount; }

        public static void SetKey(KeyCode key, bool down) { Key(key).Set(down); }

        // Host entry. Pressing the left button at mousePosition over a collider sends OnMouseDown to the
        // object hit (its rigidbody's object if it has one); releasing sends OnMouseUp to that same object.
        public static void SetMouseButton(int button, bool down)
        {
            Button b = Mouse(button);
            if (b.held == down) return;
            b.Set(down);
            if (button != 0) return;
            if (down)
            {
                s_MouseDownTarget = MouseTarget();
                SendMouseMessage(s_MouseDownTarget, "OnMouseDown");
            }
            else
            {
                GameObject target = s_MouseDownTarget;
                s_MouseDownTarget = null;
                SendMouseMessage(target, "OnMouseUp");
            }
        }

        // Nearest collider under the mouse over every enabled camera.
        static GameObject MouseTarget()
        {
            RaycastHit best = default(RaycastHit);
            bool found = false;
            foreach (Camera cam in Object.FindObjectsOfType<Camera>())
            {
                if (!cam.enabled || !cam.gameObject.activeInHierarchy) continue;
                RaycastHit h;
                Ray ray = cam.ScreenPointToRay(mousePosition);
                float reach = (cam.farClipPlane - cam.nearClipPlane) / Math.Max(Vector3.Dot(ray.direction, cam.transform.forward), 1e-6f);
                if (Physics.Raycast(ray, out h, reach) && (!found || h.distance < best.distance))
                {
                    best = h;
                    found = true;
                }
            }
            return found ? best.transform.gameObject : null;
        }

        // Calls the parameterless method of that name on each behaviour of the object; one that returns
        // IEnumerator runs as a coroutine. An exception is logged and the others still get the call.
        static void SendMouseMessage(GameObject go, string name)
        {
            if (go == null || !go.activeInHierarchy) return;
            foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
            {
                for (Type t = mb.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    MethodInfo m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                    if (m == null) continue;
                    try
                    {
                        IEnumerator routine = m.Invoke(mb, null) as IEnumerator;
                        if (routine != null) mb.StartCoroutine(routine);
                    }
                    catch (TargetInvocationException e)
                    {
                        Debug.LogException(e.InnerException ?? e);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                    break;
                }
            }
        }
    }
}
