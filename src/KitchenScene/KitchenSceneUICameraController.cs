/*
 * A singleton that takes the Camera on its own GameObject in Awake and exposes it as the kitchen
 * scene's UI camera.
 */
using BakingCommon;
using UnityEngine;

namespace KitchenScene
{
    public class KitchenSceneUICameraController : Singleton<KitchenSceneUICameraController>
    {
        public Camera uiCamera;

        protected void Awake()
        {
            base.Awake();
            uiCamera = GetComponent<Camera>();
        }
    }
}
