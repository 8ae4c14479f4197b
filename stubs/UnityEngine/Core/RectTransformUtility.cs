// Stand-in for Unity's RectTransformUtility (UnityEngine): a screen point to a point in a rect's own plane.
namespace UnityEngine
{
    public static class RectTransformUtility
    {
        // With a camera, the ray through the screen point meets the rect's plane; with none (an overlay
        // canvas) the screen point is taken as a world point.
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            Vector3 world = screenPoint;
            if (cam != null)
            {
                Ray ray = cam.ScreenPointToRay(screenPoint);
                float enter;
                if (!new Plane(rect.forward, rect.position).Raycast(ray, out enter))
                {
                    return false;
                }
                world = ray.GetPoint(enter);
            }
            localPoint = rect.InverseTransformPoint(world);
            return true;
        }

        // The screen point of a world point seen by the camera; with none, the world point's x and y.
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            return cam != null ? (Vector2)cam.WorldToScreenPoint(worldPoint) : new Vector2(worldPoint.x, worldPoint.y);
        }
    }
}
