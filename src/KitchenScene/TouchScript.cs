using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace KitchenScene
{
    /// <summary>
    /// Tap on this object's collider: the first action runs when the finger touches it, the second
    /// when the finger is lifted. Events come through the EventSystem, so the camera's physics
    /// raycaster must be on.
    /// </summary>
    public class TouchScript : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        private Action onTouchDown;
        private Action onTouchUp;

        public void Init(Action onTouchDown)
        {
            Init(onTouchDown, null);
        }

        /// <summary>
        /// Replaces both actions; a null one does nothing.
        /// </summary>
        public void Init(Action onTouchDown, Action onTouchUp)
        {
            this.onTouchDown = onTouchDown;
            this.onTouchUp = onTouchUp;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (onTouchDown != null)
            {
                onTouchDown();
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (onTouchUp != null)
            {
                onTouchUp();
            }
        }
    }
}
