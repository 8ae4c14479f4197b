using UnityEngine;

namespace KitchenScene {
  public partial class CondimentIngredientBaseV2 {
    /// <summary>
    /// Casts the main camera's ray through the pointer at each target collider. Over a target, the
    /// bottle is held within a circle of draggingCircleRadius around the target's centre (at the
    /// height the ray meets it), so the pour lands inside it: direction is that point on the screen.
    /// Off every target, direction is the pointer itself.
    /// </summary>
    protected bool CheckRaycast(Vector2 screenPosition, Collider[] targets, out Vector2 direction) {
      direction = screenPosition;
      Ray ray = mainCamera.ScreenPointToRay(screenPosition);
      foreach (Collider target in targets) {
        RaycastHit hit;
        if (target.Raycast(ray, out hit, mainCamera.farClipPlane)) {
          Vector3 centre = target.bounds.center;
          centre.y = hit.point.y;
          // The offset from the circle's centre, pulled back onto its edge when beyond the radius.
          Vector3 offset = Vector3.ClampMagnitude(hit.point - centre, draggingCircleRadius);
          direction = mainCamera.WorldToScreenPoint(centre + offset);
          return true;
        }
      }
      return false;
    }
  }
}
