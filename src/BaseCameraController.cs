/*
 * Moves a Unity camera between views, either by blending it toward another camera's pose and lens
 * settings in a coroutine or by adding LDFW tween components that move and rotate this object.
 * Awake takes the Camera and PhysicsRaycaster from the same GameObject and registers the instance
 * in the static currentCameraController. TweenCamera stores the target and duration in fields that
 * TweenCameraCoroutine reads when it starts. Each call stops the previous blend, so at most one
 * blend runs at a time.
 */
using System.Collections;
using DG.Tweening;
using LDFW.Tweener;
using UnityEngine;
using UnityEngine.EventSystems;
using XLua;

[LuaCallCSharp]
public abstract class BaseCameraController : MonoBehaviour
{
	#region public  field

	/// <summary>
	/// Holds whichever controller ran Awake last; a later instance overwrites an earlier one.
	/// </summary>
	public static BaseCameraController currentCameraController;

	/// <summary>
	/// Read once when a blend starts, so changing these during a blend has no effect on it.
	/// </summary>
	public Camera targetTweenCamera;
	public float  tweenTime;
	public new Camera camera;

	#endregion

	#region private field

	/// <summary>
	/// Handle to the running blend, kept so TweenCamera can stop it; the coroutine clears it when
	/// it finishes.
	/// </summary>
	private IEnumerator tweenCameraIEnumerator;
	private PhysicsRaycaster raycaster;

	#endregion

	protected virtual void Awake()
	{
		currentCameraController = this;
		camera                  = GetComponent<Camera>();
		camera.enabled          = true;
		raycaster               = GetComponent<PhysicsRaycaster>();
	}

	/// <summary>
	/// Maps progress 0..1 onto 0..1: x=0 gives atan(-1)/(π/4)+1 = 0, x=0.5 gives about 0.41, and
	/// x=1 gives 1. The slope rises from about 0.64 to 1.27, so the motion starts slowly and speeds
	/// up toward the end.
	/// </summary>
	protected virtual float TweenFunction(float x)
	{
		return Mathf.Atan(x - 1f) / (Mathf.PI / 4) + 1f;
	}

	/// <summary>
	/// Returns the duration so a caller can wait that long. Stopping the old blend first means the
	/// new one starts from wherever the camera was left.
	/// </summary>
	public float TweenCamera(Camera targetCamera, float time = 0.1f)
	{
		if (tweenCameraIEnumerator != null)
		{
			StopCoroutine(tweenCameraIEnumerator);
		}

		targetTweenCamera  = targetCamera;
		tweenTime          = time;
		tweenCameraIEnumerator = TweenCameraCoroutine();
		StartCoroutine(tweenCameraIEnumerator);

		return time;
	}

	private IEnumerator TweenCameraCoroutine()
	{
		// Both poses are captured once, so the blend does not follow a target camera that moves
		// during it.
		var oriCameraPosition        = camera.transform.position;
		var oriCameraRotation        = camera.transform.eulerAngles;
		var oriCameraFieldOfView     = camera.fieldOfView;
		var oriCameraNearClipPlane   = camera.nearClipPlane;
		var oriCameraFarClipPlane    = camera.farClipPlane;
		var targetCameraPosition     = targetTweenCamera.transform.position;
		var targetCameraRotation     = targetTweenCamera.transform.eulerAngles;
		var targetCameraFieldOfView  = targetTweenCamera.fieldOfView;
		var targetCameraNearClipPlane = targetTweenCamera.nearClipPlane;
		var targetCameraFarClipPlane  = targetTweenCamera.farClipPlane;

		float time = 0;
		// A time of zero or less skips the loop and jumps straight to the target, which also
		// avoids dividing by zero.
		while (time < tweenTime)
		{
			camera.transform.position =
				oriCameraPosition + (targetCameraPosition - oriCameraPosition) * TweenFunction(time / tweenTime);
			camera.transform.rotation = Quaternion.SlerpUnclamped(Quaternion.Euler(oriCameraRotation),
				Quaternion.Euler(targetCameraRotation), TweenFunction(time / tweenTime));
			camera.fieldOfView = oriCameraFieldOfView
			                     + (targetCameraFieldOfView - oriCameraFieldOfView) * TweenFunction(time / tweenTime);
			camera.nearClipPlane = oriCameraNearClipPlane + (targetCameraNearClipPlane - oriCameraNearClipPlane)
			                                              * TweenFunction(time / tweenTime);
			camera.farClipPlane = oriCameraFarClipPlane + (targetCameraFarClipPlane - oriCameraFarClipPlane)
			                                            * TweenFunction(time / tweenTime);

			// Yielding before adding deltaTime makes the first frame show progress exactly 0.
			yield return null;
			time += Time.deltaTime;
		}

		// The last looped frame falls short of tweenTime, so the final values are set directly to
		// land exactly on the target.
		camera.transform.position = targetCameraPosition;
		camera.transform.eulerAngles = targetCameraRotation;
		camera.fieldOfView = targetCameraFieldOfView;
		camera.nearClipPlane = targetCameraNearClipPlane;
		camera.farClipPlane = targetCameraFarClipPlane;

		tweenCameraIEnumerator = null;
	}

	public void MoveCameraByOffset(Vector3 positionOffset, Vector3 rotationOffset,
	                               float   time,    float   delay)
	{
		gameObject.AddComponent<LDFWTweenWorldPosition>().InitAutoDestroyComponent(transform.position,
		                                                                   transform.position + positionOffset,
		                                                                   time, delay, true, true);
		gameObject.AddComponent<LDFWTweenWorldRotation>().InitAutoDestroyComponent(transform.eulerAngles,
		                                                                   transform.eulerAngles + rotationOffset,
		                                                                   time, delay, true, true);
	}

	public void MoveCameraToTarget(Vector3 targetPosition, Vector3 targetRotation,
	                               float   time,           float   delay)
	{
		gameObject.AddComponent<LDFWTweenWorldPosition>().InitAutoDestroyComponent(transform.position,
		                                                                   targetPosition,
		                                                                   time, delay, true, true);
		// DeltaAngle gives the shortest signed turn on each axis. From y=350 to y=10 it yields
		// +20, so the tween ends at 370 instead of turning back 340 degrees.
		gameObject.AddComponent<LDFWTweenWorldRotation>().InitAutoDestroyComponent(transform.eulerAngles,
		                                                                   transform.eulerAngles + new Vector3(
		                                                                       Mathf.DeltaAngle(transform.eulerAngles.x, targetRotation.x),
		                                                                       Mathf.DeltaAngle(transform.eulerAngles.y, targetRotation.y),
		                                                                       Mathf.DeltaAngle(transform.eulerAngles.z, targetRotation.z)),
		                                                                   time, delay, true, true);
	}

	/// <summary>
	/// Awake caches the raycaster from this GameObject, so it must be present there.
	/// </summary>
	public void SwitchPhysicsRaycaster(bool state)
	{
		raycaster.enabled = state;
	}
}
