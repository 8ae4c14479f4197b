/*
 * Tracks whether a pointer drag on this object is in progress. Pointer down sets isDragging and
 * pointer up clears it; the drag handler checks the flag but does nothing else.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class GardenSceneDragCharacterToScene : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
{
    bool isDragging;
   

    public void OnPointerDown(PointerEventData eventData)
    {
        if (!isDragging)
        {
            isDragging = true;

        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (isDragging)
        {
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (isDragging)
        {
            isDragging = false;

        }

    }

}
