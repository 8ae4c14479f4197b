/*
 * Keeps the garden scene's extra cameras and moves the main camera toward one of them through the
 * inherited TweenCamera, passing that call's float back to the caller. Awake turns off the
 * zoom-out, eat and ornament cameras. eatCamera2 is shown or hidden only through SwitchEatCamera2,
 * and ShakeCamera plays a short upward position tween that starts at the eat camera.
 */
using UnityEngine;

namespace GardenScene
{
    /// <summary>
    /// Garden 相机控制器类
    /// </summary>
    public class GardenSceneMainCameraController : BaseCameraController
    {
        public Camera zoomOutCamera;
        public Camera eatCamera;
        public Camera eatCamera2;
        public Camera ornamentCamera;

        public LDFW.Tweener.LDFWTweenPosition cameraShaker;

        protected override void Awake()
        {
            base.Awake();
            this.gameObject.SetActive(true);
            // Each of these cameras may be left unassigned. eatCamera2 is not touched here, so its
            // starting state is whatever the scene gives it.
            if (zoomOutCamera != null)
                zoomOutCamera.enabled = false;
            if (eatCamera != null)
                eatCamera.enabled = false;
            if (ornamentCamera != null)
                ornamentCamera.enabled = false;
        }

        public float MoveToEatCamera()
        {
            return TweenCamera(eatCamera, 2.0f);
        }

        public float MoveToOrnamentCamera()
        {
            return TweenCamera(ornamentCamera, 1.0f);
        }

        public float MoveToZoomOutCamera()
        {
            return TweenCamera(zoomOutCamera, 2.0f);
        }

        public void SwitchEatCamera2(bool state)
        {
            eatCamera2.gameObject.SetActive(state);
            eatCamera2.enabled = state;
        }

        public void ShakeCamera()
        {
            // Both ends of the shake come from the eat camera's position. For example, a camera at
            // (1,2,3) shakes between (1,2,3) and (1,2.01,3).
            cameraShaker.fromValue = eatCamera.transform.position;
            cameraShaker.toValue = new Vector3(0.0f, 0.01f, 0.0f) + cameraShaker.fromValue;
            cameraShaker.Play();
        }
    }
}
