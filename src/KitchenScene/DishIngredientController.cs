/*
 * Drags a group of items held under an IngredientParent child. A press must hit selfCollider along
 * a ray from the kitchen camera. While dragging, the group follows the pointer with its children's
 * rigidbodies kinematic. Released over targetCollider, it snaps to the drop point, plays dropSound
 * and hands its children to targetIngredientParent with physics back on. Otherwise it returns to
 * where it started. Reset wires the collider, the parent and the targets.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;
using BakingCommon;

namespace KitchenScene {
  public class DishIngredientController : IngredientController {
    public Transform droppingPosition;
    public string ingredientVoiceKey;

    public bool isDraggingSuccessful;
    public Collider selfCollider;

    public Transform selfIngredientParent;

    private Vector3 originalPosition;

    private Camera mainCamera;

    public DishIngredientController() {
      ingredientVoiceKey = string.Empty;
    }

    public override void OnDrag(PointerEventData eventData) {
      if (isDragging) {
        selfIngredientParent.position = mainCamera.ScreenToWorldPoint(new Vector3(eventData.position.x, eventData.position.y, distanceToMainCamera));
      }
    }

    public override void OnPointerDown(PointerEventData eventData) {
      if (!isDragging) {
        mainCamera = KitchenSceneMainCameraController.Instance.camera;
        Ray ray = mainCamera.ScreenPointToRay(new Vector3(eventData.position.x, eventData.position.y, mainCamera.farClipPlane));
        RaycastHit hit;

        if (selfCollider.Raycast(ray, out hit, mainCamera.farClipPlane)) {
          isDragging = true;
          originalPosition = selfIngredientParent.position;
          // Drag depth is 70% of the start distance, e.g. 10 units gives 7.
          distanceToMainCamera = (originalPosition - mainCamera.transform.position).magnitude * 0.7f;

          for (int i = 0; i < selfIngredientParent.childCount; i++) {
            if (selfIngredientParent.GetChild(i).GetComponent<Rigidbody>() != null) {
              // Kinematic children are not moved by physics while the parent is carried.
              selfIngredientParent.GetChild(i).GetComponent<Rigidbody>().isKinematic = true;
            }
          }

          OnDrag(eventData);
        }
      }
    }

    public override void OnPointerUp(PointerEventData eventData) {
      if (isDragging) {
        Ray ray = mainCamera.ScreenPointToRay(new Vector3(eventData.position.x, eventData.position.y, mainCamera.farClipPlane));
        RaycastHit hit;

        if (targetCollider.Raycast(ray, out hit, mainCamera.farClipPlane)) {
          isDragging = false;
          isDraggingSuccessful = true;
          selfCollider.enabled = false;
          selfIngredientParent.position = droppingPosition.position;
          SoundManager.Instance.PlaySound(dropSound);

          // Always takes child 0, because reparenting removes it from this parent and shortens the
          // list.
          while (selfIngredientParent.childCount > 0) {
            Transform child = selfIngredientParent.GetChild(0);

            child.parent = targetIngredientParent;
            
            if (child.GetComponent<Rigidbody>() != null) {
              child.GetComponent<Rigidbody>().isKinematic = false;
            } else {
              // Children without a Rigidbody are placed at (100,100,100) and unparented instead of
              // joining the target.
              child.position = new Vector3(100, 100, 100);
              child.parent = null;
            }
          }
        } else {
          selfIngredientParent.position = originalPosition;
        }
        // Clears the drag on both outcomes.
        isDragging = false;
      }
    }

    public void Reset(Collider target, Transform targetIngredientP, Transform dropPoint, string droppingSound) {
      selfCollider = GetComponent<Collider>();
      // Expects a child named IngredientParent under this object.
      selfIngredientParent = transform.Find("IngredientParent");

      targetCollider = target;
      targetIngredientParent = targetIngredientP;
      droppingPosition = dropPoint;

      isDragging = false;
      isDraggingSuccessful = false;
      dropSound = droppingSound;
    }
  }
}
