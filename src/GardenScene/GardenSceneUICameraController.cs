/*
 * Singleton that caches the Camera on its own GameObject once the base Awake has run.
 */
using UnityEngine;

namespace GardenScene
{
    public class GardenSceneUICameraController : BakingCommon.Singleton<GardenSceneUICameraController>
    {

        public Camera uiCamera;

        protected override void Awake()
        {
            base.Awake();
            uiCamera = GetComponent<Camera>();
        }

    }
}
