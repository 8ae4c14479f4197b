/*
 * Splits a dish into a fixed plate and a draggable group of ingredients: Awake moves every child
 * of the first child (the plate) under a new parent placed at the plate's local position. Dragging
 * moves only that group, at 0.8 of its press distance from the camera. On release, a ray through
 * the pointer is cast against targetCollider; a hit passes the group to successfulDropCallBack,
 * and a miss puts it back on the plate. GetIngredientCount reports how many ingredients the group
 * holds.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using Object = UnityEngine.Object;

namespace KitchenScene
{
    public class PizzaIngredientController : MonoBehaviour, IDragHandler, IPointerDownHandler, IPointerUpHandler
    {

        public Transform ingredientParent;

        public Transform plateTransform;
        
        public Collider targetCollider;
        
        private Collider selfCollider;
        
        private Camera mainCamera;

        private float distanceToCamera;
        
        private bool isDragging;
        
        public Action<Transform> successfulDropCallBack;


        private void Awake()
        {
            // The first child is taken as the plate, so child order matters.
            plateTransform = transform.GetChild(0);
            ingredientParent = new GameObject("IngredientParent2").transform;
            // 将新父物体的父物体设置为整个料理物体
            ingredientParent.SetParent(transform);
            
            ingredientParent.localScale = Vector3.one;
            ingredientParent.localEulerAngles = Vector3.zero;
            ingredientParent.localPosition = plateTransform.localPosition;

            // Reparenting removes the child from the plate, so index 0 always holds the next
            // remaining child until none are left.
            while (plateTransform.childCount > 0)
            {
                plateTransform.GetChild(0).SetParent(ingredientParent);
            }

            mainCamera = KitchenSceneMainCameraController.Instance.camera;
        }

        private void Start()
        {
            selfCollider = GetComponent<Collider>();
        }
        
        public void OnDrag(PointerEventData eventData)
        {
            if (isDragging)
            {
                ingredientParent.position = mainCamera.ScreenToWorldPoint(new Vector3(eventData.position.x, eventData.position.y, distanceToCamera * 0.8f));
        
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (!isDragging)
            {
                isDragging = true;
                                
                // Measured from the ingredient group, not from this object, since the group is
                // what OnDrag moves.
                distanceToCamera = (mainCamera.transform.position - ingredientParent.position).magnitude;
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (isDragging)
            {
                isDragging = false;

                var ray = mainCamera.ScreenPointToRay(eventData.position);
                // A null targetCollider counts as a miss; the ray reaches as far as the camera's
                // far clip plane.
                if (targetCollider!=null&&targetCollider.Raycast(ray, out var hitInfo, mainCamera.farClipPlane))
                {
                    successfulDropCallBack(ingredientParent);
                }
                else
                {
                    // The group goes back onto the plate, at the plate's local position set in Awake.
                    ingredientParent.localPosition = plateTransform.localPosition;
                }
            }
        }

        public int GetIngredientCount()
        {
            // Counts only the children moved in Awake plus any added later, not the plate.
            return ingredientParent.childCount;
        }
    }
}
