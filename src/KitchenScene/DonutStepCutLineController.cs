/*
 * Detects a downward swipe across a cut line and records whether one succeeded. A swipe starts on
 * pointer down, or on pointer enter while the left mouse button is held. It ends on pointer exit
 * or pointer up, where the start and end screen positions are compared. SetPosition moves the line
 * to one of four preset local spots. Nothing in this class sets isLastDragSuccessful back to
 * false.
 */
using BakingCommon;
using UnityEngine;
using UnityEngine.EventSystems;

namespace KitchenScene
{
    public class DonutStepCutLineController : Singleton<DonutStepCutLineController>, IPointerDownHandler, IPointerEnterHandler, IPointerExitHandler, IPointerUpHandler
    {
        public bool canDrag;

        public bool isDragging;

        public bool isLastDragSuccessful;

        private Vector3[] localPositionList;

        private Vector2 pointerDownPosition;

        private Vector2 pointerUpPosition;

        protected void Awake()
        {
            base.Awake();
            // The four spots share y and z and differ only in x.
            localPositionList = new Vector3[]
            {
                new Vector3(0.067f,   0.5939f, 0.41f),
                new Vector3(-0.0176f, 0.5939f, 0.41f),
                new Vector3(-0.2014f, 0.5939f, 0.41f),
                new Vector3(-0.1124f, 0.5939f, 0.41f),
            };
        }

        public void SetPosition(int positionIndex)
        {
            // Clamping keeps an out-of-range index in bounds: 7 becomes 3 and -1 becomes 0.
            positionIndex = Mathf.Clamp(positionIndex, 0, localPositionList.Length - 1);
            transform.localPosition = localPositionList[positionIndex];
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (!isDragging)
            {
                isDragging = true;
                pointerDownPosition = eventData.position;
            }
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            // Entering with the button already held lets a swipe that began off the line still
            // count.
            if (!isDragging && Input.GetMouseButton(0))
            {
                isDragging = true;
                pointerDownPosition = eventData.position;
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (isDragging)
            {
                isDragging = false;
                CheckForInputValidity(pointerDownPosition, eventData.position);
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (isDragging)
            {
                isDragging = false;
                CheckForInputValidity(pointerDownPosition, eventData.position);
            }
        }

        private void CheckForInputValidity(Vector2 pointerDownPosition, Vector2 pointerUpPosition)
        {
            // Screen y grows upward, so a smaller end y means a downward swipe. On a
            // 1080-pixel-high screen the drop must exceed 108 pixels.
            if (pointerUpPosition.y < pointerDownPosition.y && Mathf.Abs(pointerUpPosition.y - pointerDownPosition.y) > Screen.height * 0.1f)
            {
                isLastDragSuccessful = true;
            }
        }
    }
}
