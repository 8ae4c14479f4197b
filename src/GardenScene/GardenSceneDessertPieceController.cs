using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace GardenScene
{
    /// <summary>
    /// One piece of the served dessert. It follows the pointer while dragged; dropped on a guest's
    /// eating collider it is handed to that guest, otherwise it goes back to its place on the plate
    /// and can be dragged again.
    /// </summary>
    public class GardenSceneDessertPieceController : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
    {
        public int pieceIndex;
        public Collider selfCollider;

        private Collider[] characterColliders;
        private Action onBegin;
        private Action<PointerEventData> onDrag;
        private Action<Transform> onEnd;

        private bool isDragging;
        private Vector3 initialLocalPosition;
        private float distanceToCamera;

        public void Init(Collider[] characterColliders, Action onBegin, Action<PointerEventData> onDrag, Action<Transform> onEnd)
        {
            this.characterColliders = characterColliders;
            this.onBegin = onBegin;
            this.onDrag = onDrag;
            this.onEnd = onEnd;
            // The box the pointer picks the piece by; it wraps the piece's own mesh.
            selfCollider = gameObject.AddComponent<BoxCollider>();
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (isDragging)
            {
                return;
            }
            isDragging = true;
            initialLocalPosition = transform.localPosition;
            distanceToCamera = (Camera.main.transform.position - transform.position).magnitude;
            onBegin();
            OnDrag(eventData);
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (!isDragging)
            {
                return;
            }
            // Held a little nearer the camera than the plate, as the tea cups are.
            transform.position = Camera.main.ScreenToWorldPoint(new Vector3(eventData.position.x, eventData.position.y, distanceToCamera * 0.8f));
            onDrag(eventData);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (!isDragging)
            {
                return;
            }
            isDragging = false;

            Ray ray = Camera.main.ScreenPointToRay(new Vector3(eventData.position.x, eventData.position.y, Camera.main.farClipPlane));
            foreach (Collider characterCollider in characterColliders)
            {
                RaycastHit hit;
                if (characterCollider.Raycast(ray, out hit, Camera.main.farClipPlane))
                {
                    CharacterController characterController = characterCollider.GetComponent<CharacterController>();
                    if (characterController.StartEating(this))
                    {
                        onEnd(characterController.transform);
                        return;
                    }
                    break;
                }
            }

            // Refused or dropped on nothing: back to its place on the plate.
            transform.localPosition = initialLocalPosition;
            onEnd(null);
        }
    }
}
