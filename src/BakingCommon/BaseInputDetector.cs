/*
 * A Unity EventSystem calls the interface methods below whenever a pointer event reaches this
 * object, and each one passes the same PointerEventData on to the callback stored for it. The six
 * callbacks are held together in protected fields and set only through InitActions. Enter, exit
 * and click are not virtual, so a subclass changes behaviour only for down, up and drag.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace BakingCommon
{
    /// <summary>
    /// Routes the pointer events that reach this object to the callbacks given to InitActions; a
    /// null callback ignores its event. Subclasses may override down, up and drag.
    /// </summary>
    public class BaseInputDetector : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler, IDragHandler, IPointerClickHandler
    {
        /// <summary>
        /// Protected so that subclass overrides can still invoke the stored callback themselves.
        /// </summary>
        protected Action<PointerEventData> onPointerEnter;
        protected Action<PointerEventData> onPointerExit;
        protected Action<PointerEventData> onPointerDown;
        protected Action<PointerEventData> onPointerUp;
        protected Action<PointerEventData> onDrag;
        protected Action<PointerEventData> onClick;

        /// <summary>
        /// Replaces all six callbacks in one call, so calling it again overwrites every earlier
        /// one. Until the first call every field is null and every event is dropped.
        /// </summary>
        public void InitActions(Action<PointerEventData> enter, Action<PointerEventData> exit, Action<PointerEventData> down,
            Action<PointerEventData> up, Action<PointerEventData> drag, Action<PointerEventData> click)
        {
            onPointerEnter = enter;
            onPointerExit = exit;
            onPointerDown = down;
            onPointerUp = up;
            onDrag = drag;
            onClick = click;
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            onPointerEnter?.Invoke(eventData);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            onPointerExit?.Invoke(eventData);
        }

        /// <summary>
        /// An override that skips base.OnPointerDown also skips the onPointerDown callback; the
        /// same holds for up and drag.
        /// </summary>
        public virtual void OnPointerDown(PointerEventData eventData)
        {
            onPointerDown?.Invoke(eventData);
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
            onPointerUp?.Invoke(eventData);
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            onDrag?.Invoke(eventData);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            onClick?.Invoke(eventData);
        }
    }
}
