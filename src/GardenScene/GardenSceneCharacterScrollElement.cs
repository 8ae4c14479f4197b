/*
 * Lets a scroll-list item be dragged out as a character. Pointer down spawns a copy of
 * characterPrefab at y 1000 and plays the tweener in reverse. Dragging moves that copy under the
 * pointer. Pointer up destroys the copy and replays the tweener after a one-second delay.
 * isDragging keeps each press to a single copy.
 */
using LDFW.Tweener;
using UnityEngine;
using UnityEngine.EventSystems;

namespace GardenScene
{
    public class GardenSceneCharacterScrollElement : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
    {
        public GameObject characterPrefab;
        public GameObject instantiatedGO;
        public LDFWTweenUIAnchoredPosition tweener;
        bool isDragging;

        public void OnPointerDown(PointerEventData eventData)
        {
            if (!isDragging)
            {
                isDragging = true;
                instantiatedGO = Instantiate(characterPrefab, new Vector3(0, 1000, 0), Quaternion.identity);
                tweener.PlayReverse();
            }
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (isDragging)
            {
                // The z of 6 sets how far in front of the main camera the screen point is placed,
                // so the character follows the pointer at that depth.
                instantiatedGO.transform.position = Camera.main.ScreenToWorldPoint(new Vector3(eventData.position.x, eventData.position.y, 6));
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (isDragging)
            {
                isDragging = false;
                tweener.startDelay = 1.0f;
                tweener.PlayWithDelay();
                Destroy(instantiatedGO);
            }

        }

    }
}
