/*
 * Switches the welcome scene's view between six inspector-assigned cameras by handing each one to
 * the base class's TweenCamera. Awake first disables every camera that is assigned and then starts
 * the move to mainCamera1. Each Move method returns TweenCamera's float result unchanged. A
 * tweenTime of 0 means "use the default duration", and the methods can also be run from the
 * component's context menu.
 */
using UnityEngine;
using DG.Tweening;

namespace WelcomeScene
{
	public class WelcomeSceneMainCameraController : BaseCameraController
	{
		public Camera mainCamera;

		public Camera eatCamera;

		public Camera decorateCamera;

		public Camera mainCamera1;

        public Camera mainCamera2;

        public Camera miaomiaoCamera;

		public float cameraMoveTime;//相机移动的时间

		protected override void Awake()
		{
			base.Awake();

			//相关相机父节点的激活
			gameObject.SetActive(true);

			//相关相机本身的状态
			if (mainCamera != null)
				mainCamera.enabled = false;
			
			if (eatCamera != null)
				eatCamera.enabled = false;

			if (decorateCamera != null)
				decorateCamera.enabled = false;

			if (mainCamera1 != null)
				mainCamera1.enabled = false;

			if (mainCamera2 != null)
				mainCamera2.enabled = false;

            if (miaomiaoCamera != null)
                miaomiaoCamera.enabled = false;
			
            // This runs only after every assigned camera has been disabled. With the default
            // tweenTime of 0 it uses cameraMoveTime, so the inspector value sets how long the
            // opening move takes.
            MoveToMain1Camera();
		}

		/// <summary>
		/// 移动到摄影机
		/// </summary>
		[ContextMenu("Move to mian Camera")]
		public float MoveToMainCamera(float tweenTime=0)
		{
			// Unlike the other Move methods, a tweenTime of 0 here falls back to a fixed 1.5
			// instead of cameraMoveTime. For example, MoveToMainCamera() tweens for 1.5, while
			// MoveToEatCamera() tweens for cameraMoveTime.
			return TweenCamera(mainCamera,tweenTime == 0 ? 1.5f : tweenTime);
		}

		/// <summary>
		/// 移动到吃的摄影机
		/// </summary>
		[ContextMenu("Move to eat Camera")]
		public float MoveToEatCamera(float tweenTime=0)
        {
            return TweenCamera(eatCamera,tweenTime == 0?cameraMoveTime : tweenTime);
		}

		/// <summary>
		/// 移动到装饰摄影机
		/// </summary>
		[ContextMenu("Move to decorate Camera")]
		public float MoveToDecorateCamera(float tweenTime=0)
        {
            return TweenCamera(decorateCamera,tweenTime == 0?cameraMoveTime : tweenTime);
		}

		/// <summary>
		/// 移动到主摄影机1
		/// </summary>
		[ContextMenu("Move to main1 Camera")]
		public float MoveToMain1Camera(float tweenTime=0)
        {
            return TweenCamera(mainCamera1,tweenTime == 0?cameraMoveTime : tweenTime);
		}

		/// <summary>
		/// 移动到主摄影机2
		/// </summary>
		[ContextMenu("Move to main2 Camera")]
		public float MoveToMain2Camera(float tweenTime=0)
        {
            return TweenCamera(mainCamera2,tweenTime == 0?cameraMoveTime : tweenTime);
		}

        [ContextMenu("Move to miao miao camera")]
        public float MoveToMiaoMiaoCamera(float tweenTime = 0)
        {
            // Only a value of exactly 0 selects the default. Any other value, such as 0.3, is
            // passed to TweenCamera as given.
            return TweenCamera(miaomiaoCamera, tweenTime == 0 ? cameraMoveTime : tweenTime);
        }
	}
}
