// Stand-in for Unity's EventSystem (UnityEngine.EventSystems): routes the host's press, drag and release, as a touch, to the 3D objects the PhysicsRaycasters hit.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        static EventSystem s_Current;

        // Created on demand as a GameObject "EventSystem".
        public static EventSystem current
        {
            get
            {
                if (s_Current == null)
                {
                    s_Current = new GameObject("EventSystem").AddComponent<EventSystem>();
                }
                return s_Current;
            }
            set { s_Current = value; }
        }

        // Pixels the pointer must move from where it was pressed before a drag begins.
        public int pixelDragThreshold = 10;

        PointerEventData m_Pointer;
        bool m_Pressed;
        GameObject m_LastPress;
        float m_LastClickTime = float.NegativeInfinity;
        int m_LastClickCount;

        protected override void OnEnable() { s_Current = this; }

        protected override void OnDisable()
        {
            if (s_Current == this) s_Current = null;
        }

        // Host API ---------------------------------------------------------------------------------

        // Button 0 goes down at screenPos: enter, then pointer-down to the hit object or its nearest parent
        // with a handler, then initialize-potential-drag to the drag handler.
        public void Press(Vector2 screenPos)
        {
            if (m_Pressed) Release(m_Pointer.position);
            Input.mousePosition = screenPos;
            Input.SetMouseButton(0, true);
            PointerEventData old = m_Pointer;
            PointerEventData p = m_Pointer = new PointerEventData(this);
            if (old != null)
            {
                p.pointerEnter = old.pointerEnter;
                p.hovered.AddRange(old.hovered);
            }
            p.position = screenPos;
            p.pressPosition = screenPos;
            p.delta = Vector2.zero;
            p.button = PointerEventData.InputButton.Left;
            p.eligibleForClick = true;
            p.pointerCurrentRaycast = p.pointerPressRaycast = RaycastAt(screenPos);
            GameObject over = p.pointerCurrentRaycast.gameObject;
            Hover(p, over);
            m_Pressed = true;

            GameObject press = SendUp<IPointerDownHandler>(over, p, h => h.OnPointerDown(p));
            if (press == null) press = FindHandler<IPointerClickHandler>(over);
            float now = Time.unscaledTime;
            p.clickCount = press != null && press == m_LastPress && now - m_LastClickTime < 0.3f ? m_LastClickCount + 1 : 1;
            p.clickTime = now;
            m_LastPress = press;
            m_LastClickTime = now;
            m_LastClickCount = p.clickCount;
            p.pointerPress = press;
            p.rawPointerPress = over;

            p.pointerDrag = FindHandler<IDragHandler>(over);
            if (p.pointerDrag != null) Send<IInitializePotentialDragHandler>(p.pointerDrag, p, h => h.OnInitializePotentialDrag(p));
        }

        // The pointer moves to screenPos: a new raycast, exit/enter if the hovered object changed; while pressed,
        // begin-drag once it is pixelDragThreshold away from the press, then drag to the drag handler.
        public void Drag(Vector2 screenPos)
        {
            Input.mousePosition = screenPos;
            PointerEventData p = m_Pointer ?? (m_Pointer = new PointerEventData(this) { position = screenPos });
            p.delta = screenPos - p.position;
            p.position = screenPos;
            p.pointerCurrentRaycast = RaycastAt(screenPos);
            Hover(p, p.pointerCurrentRaycast.gameObject);
            if (!m_Pressed || p.pointerDrag == null || !p.IsPointerMoving()) return;

            if (!p.dragging && (!p.useDragThreshold || (p.pressPosition - screenPos).sqrMagnitude >= (float)pixelDragThreshold * pixelDragThreshold))
            {
                Send<IBeginDragHandler>(p.pointerDrag, p, h => h.OnBeginDrag(p));
                p.dragging = true;
            }
            if (!p.dragging) return;
            // A press target that is not the drag target is released when the drag starts, and gets no click.
            if (p.pointerPress != p.pointerDrag)
            {
                Send<IPointerUpHandler>(p.pointerPress, p, h => h.OnPointerUp(p));
                p.eligibleForClick = false;
                p.pointerPress = null;
                p.rawPointerPress = null;
            }
            Send<IDragHandler>(p.pointerDrag, p, h => h.OnDrag(p));
        }

        // Button 0 goes up at screenPos (no drag to it): pointer-up to the press target, click if it is
        // released over the object it pressed, drop and end-drag if dragging, then exit as the touch lifts.
        public void Release(Vector2 screenPos)
        {
            Input.mousePosition = screenPos;
            Input.SetMouseButton(0, false);
            if (!m_Pressed) return;
            m_Pressed = false;
            PointerEventData p = m_Pointer;
            p.delta = screenPos - p.position;
            p.position = screenPos;
            p.pointerCurrentRaycast = RaycastAt(screenPos);
            GameObject over = p.pointerCurrentRaycast.gameObject;

            Send<IPointerUpHandler>(p.pointerPress, p, h => h.OnPointerUp(p));
            GameObject clickHandler = FindHandler<IPointerClickHandler>(over);
            if (p.pointerPress != null && p.pointerPress == clickHandler && p.eligibleForClick)
            {
                Send<IPointerClickHandler>(p.pointerPress, p, h => h.OnPointerClick(p));
            }
            if (p.pointerDrag != null && p.dragging) SendUp<IDropHandler>(over, p, h => h.OnDrop(p));
            p.eligibleForClick = false;
            p.pointerPress = null;
            p.rawPointerPress = null;
            if (p.pointerDrag != null && p.dragging) Send<IEndDragHandler>(p.pointerDrag, p, h => h.OnEndDrag(p));
            p.dragging = false;
            p.pointerDrag = null;
            Hover(p, null);
        }

        public void Click(Vector2 screenPos)
        {
            Press(screenPos);
            Release(screenPos);
        }

        // The pointer data of the current (or last) press; null before the first.
        public PointerEventData pointerData { get { return m_Pointer; } }

        // Raycasting ----------------------------------------------------------------------------------

        // Nearest hit over every enabled PhysicsRaycaster.
        public RaycastResult RaycastAt(Vector2 screenPos)
        {
            RaycastResult best = default(RaycastResult);
            foreach (BaseRaycaster r in Object.FindObjectsOfType<BaseRaycaster>())
            {
                RaycastResult res;
                if (r.IsActive() && r.Raycast(screenPos, out res) && (best.gameObject == null || res.distance < best.distance)) best = res;
            }
            return best;
        }

        // Delivery -------------------------------------------------------------------------------------

        // The components of go that implement T and may receive events (a behaviour must be active and enabled).
        static List<T> Receivers<T>(GameObject go) where T : class
        {
            List<T> list = new List<T>();
            if (go == null) return list;
            foreach (Component c in go.GetComponents<Component>())
            {
                T h = c as T;
                if (h == null) continue;
                Behaviour b = c as Behaviour;
                if (b != null && !(b.enabled && b.gameObject.activeInHierarchy)) continue;
                list.Add(h);
            }
            return list;
        }

        // The object itself or its nearest parent that has a receiver of T.
        static GameObject FindHandler<T>(GameObject go) where T : class
        {
            for (Transform t = go != null ? go.transform : null; t != null; t = t.parent)
            {
                if (Receivers<T>(t.gameObject).Count > 0) return t.gameObject;
            }
            return null;
        }

        // Calls every receiver of T on go; an exception is logged and the others still get the call.
        static bool Send<T>(GameObject go, BaseEventData data, Action<T> call) where T : class
        {
            List<T> list = Receivers<T>(go);
            foreach (T h in list)
            {
                data.Reset();
                try
                {
                    call(h);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            return list.Count > 0;
        }

        static GameObject SendUp<T>(GameObject go, BaseEventData data, Action<T> call) where T : class
        {
            GameObject target = FindHandler<T>(go);
            if (target != null) Send(target, data, call);
            return target;
        }

        // The hovered objects become the new one and its parents: exit those that are no longer in that
        // chain, then enter the new ones from the object upward (parents shared by both get nothing).
        void Hover(PointerEventData p, GameObject target)
        {
            List<GameObject> chain = new List<GameObject>();
            for (Transform t = target != null ? target.transform : null; t != null; t = t.parent) chain.Add(t.gameObject);
            foreach (GameObject g in p.hovered.ToArray())
            {
                if (chain.Contains(g)) continue;
                p.hovered.Remove(g);
                Send<IPointerExitHandler>(g, p, h => h.OnPointerExit(p));
            }
            p.pointerEnter = target;
            foreach (GameObject g in chain)
            {
                if (p.hovered.Contains(g)) continue;
                p.hovered.Add(g);
                Send<IPointerEnterHandler>(g, p, h => h.OnPointerEnter(p));
            }
        }
    }
}
