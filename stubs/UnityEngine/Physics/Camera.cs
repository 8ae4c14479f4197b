// Stand-in for Unity's Camera and Screen (UnityEngine): a pinhole camera looking down its transform's +Z over the whole screen.
using System;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;

        // The first enabled camera on an active object tagged MainCamera.
        public static Camera main
        {
            get
            {
                foreach (Camera c in Object.FindObjectsOfType<Camera>())
                {
                    if (c.enabled && c.gameObject.activeInHierarchy && c.gameObject.tag == "MainCamera") return c;
                }
                return null;
            }
        }

        float Aspect { get { return Screen.height > 0 ? (float)Screen.width / Screen.height : 1f; } }
        float TanHalf { get { return (float)Math.Tan(fieldOfView * 0.5f * Math.PI / 180.0); } }

        // Viewport (0..1, origin bottom-left) and depth along the view axis -> world point.
        Vector3 ViewportToWorld(float vx, float vy, float z)
        {
            float th = TanHalf;
            Vector3 local = new Vector3((vx * 2f - 1f) * th * Aspect * z, (vy * 2f - 1f) * th * z, z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float th = TanHalf, z = local.z;
            return new Vector3((local.x / (z * th * Aspect) + 1f) * 0.5f, (local.y / (z * th) + 1f) * 0.5f, z);
        }

        // z of the result is the distance in front of the camera along its forward axis.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }

        // position.z is the distance in front of the camera along its forward axis.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorld(position.x / Screen.width, position.y / Screen.height, position.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            return new Vector3(position.x / Screen.width, position.y / Screen.height, position.z);
        }

        // Starts on the near plane; position.z is ignored.
        public Ray ScreenPointToRay(Vector3 position)
        {
            float vx = position.x / Screen.width, vy = position.y / Screen.height;
            Vector3 near = ViewportToWorld(vx, vy, nearClipPlane);
            return new Ray(near, ViewportToWorld(vx, vy, 1f) - transform.position);
        }
    }

    public static class Screen
    {
        // Fixed screen size in pixels; the host may change it.
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
    }
}
