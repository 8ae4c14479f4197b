/*
 * Runs the kitchen step that moves the finished desserts onto a serving plate and then collects
 * the plate. LoadStepData picks the cookie or pudding action by dessert type and always appends
 * the centring action, and the base procedure then runs that list. Each filling action passes
 * OnDragEndRotate to the pre-box controller as its callback. The action then waits until the
 * shared counter times reaches zero, with each call decrementing it and turning the plate. The
 * centring action finally moves every plate child under a new root and stores it in
 * cachedTransform.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using LDFW.Tweener;
using UnityEngine;
using UnityEngine.UI;
using BakingCommon;

namespace KitchenScene
{
	public class PourOutStepController : CookingStepController
	{
		[SerializeField]
		private Transform preBox;
		[SerializeField]
		private Transform laterBox;

		public Transform resultParent;
		public Transform dropPoint;

		public float rotateValue;

		int times;

		Quaternion plateRotation;

		Vector3[] dropPointList;

		/// <summary>
		/// Adds the scene object to hiddenObjects for the base controller.
		/// </summary>
		protected void Awake()
		{
			base.Awake ();

			hiddenObjects.Add (GameObject.Find ("SceneObjects/ganmianzhang"));
		}

		public override void SwitchCamera()
		{
			mainCameraController.MoveToPourOutDessertCamera(0.5f);
		}

		/// <summary>
		/// Puts both boxes back at their tween start positions so the slide-in animations start
		/// from the same place each time.
		/// </summary>
		protected override void Reset()
		{
			base.Reset ();

			preBox.localPosition = preBox.GetComponent<LDFWTweenPosition> ().fromValue;
			laterBox.localPosition = laterBox.GetComponent<LDFWTweenPosition> ().fromValue;
		}

		public override IEnumerator StartStepProcedure (System.Action start, System.Action end, System.Action callBack)
		{
			// stepActionList is built here before the base procedure starts.
			yield return StartCoroutine (LoadStepData ());

			yield return StartCoroutine (base.StartStepProcedure (start, end, callBack));
		}

		IEnumerator LoadStepData()
		{
			// With any other dessert type, only the centring action is added.
			stepActionList = new List<StepActionDelegate> ();

			switch (GlobalGameState.currentDessertType) {
			case DessertType.Cookie:
				stepActionList.Add (PutCookieIntoPlate);
				break;
			case DessertType.Pudding:
				stepActionList.Add (PutPuddingIntoPlate);
				break;
			default:
				DebugLogger.Log ("Current dessert type doesn't require a pour out step: " + GlobalGameState.currentDessertType.ToString ());
				break;
			}

			stepActionList.Add (MoveResultPlateIntoCenterLocation);

			yield return null;
		}

		IEnumerator PutCookieIntoPlate()
		{
			preBox.localPosition = preBox.GetComponent<LDFWTweenPosition> ().fromValue;

			Transform resultTra = (BaseGameManager.CurrentGameManager as KitchenSceneGameManager).cookingProcessController.GetComponent<CookingController> ().GetStepResultTransform();

			yield return null;

			PourOutStepPreModelController prebox = preBox.GetComponent<PourOutStepPreModelController> ();

			// One plate turn per result child, for example 4 children give times = 4 and
			// rotateValue = 90, so four turns make 360 degrees. With no children, the wait loop
			// below ends at once.
			times = resultTra.childCount;
			rotateValue = 360f / times;
			plateRotation = resultParent.localRotation;

			dropPointList = new Vector3[dropPoint.childCount];
			for (int i = 0; i < dropPointList.Length; i++) {
				dropPointList [i] = dropPoint.GetChild (i).localPosition;
			}

			// OnDragEndRotate is handed over as the callback that lowers times.
			prebox.Reset(OnDragEndRotate, resultTra, resultParent.GetComponent<Collider>(), resultParent, dropPointList);

			for (int i = 0; i < resultTra.childCount; i++) {
				resultTra.GetChild(i).localScale = Vector3.one * 0.4f;
			}

			yield return new WaitForSeconds (0.5f);

			// The plate box slides in first, and half a second later the box holding the desserts
			// follows.
			laterBox.GetComponent<LDFWTweenPosition> ().Play ();
			laterBox.GetComponent<LDFWTweenPosition> ().duration = 0.5f;
			SoundManager.Instance.PlaySound ("03006", 0f, true, false, false);

			yield return new WaitForSeconds (0.5f);

			preBox.GetComponent<LDFWTweenPosition> ().Play ();
			SoundManager.Instance.PlaySound ("03006", 0f, true, false, false);

			// Raycasting is on only while the player is placing pieces.
			mainCameraController.SwitchPhysicsRaycaster (true);

			// Polls every frame until OnDragEndRotate has been called times times.
			while (times > 0) {
				yield return null;
			}

			mainCameraController.SwitchPhysicsRaycaster (false);

			yield return new WaitForSeconds (0.5f);

			preBox.GetComponent<LDFWTweenPosition> ().PlayReverse ();
			SoundManager.Instance.PlaySound ("03006", 0f, true, false, false);

			// Each placed piece is made kinematic and loses its Rigidbody and BoxCollider, one
			// piece per frame, so it stays fixed on the plate. The plate's own collider is removed
			// last.
			for (int i = 0; i < resultParent.childCount; i++) {
				resultParent.GetChild (i).GetComponent<Rigidbody> ().isKinematic = true;
				Destroy (resultParent.GetChild (i).GetComponent<Rigidbody> ());
				Destroy (resultParent.GetChild (i).GetComponent<BoxCollider> ());

				yield return null;
			}

			Destroy (resultParent.GetComponent<BoxCollider> ());
		}

		IEnumerator PutPuddingIntoPlate()
		{
			preBox.localPosition = preBox.GetComponent<LDFWTweenPosition> ().fromValue;

			Transform resultTra = (BaseGameManager.CurrentGameManager as KitchenSceneGameManager).cookingProcessController.GetComponent<CookingController> ().GetStepResultTransform();
			PourOutStepPreModelController prebox = preBox.GetComponent<PourOutStepPreModelController> ();

			for (int i = 0; i < resultTra.childCount; i++) {
				// Unlike the cookie path, the result desserts are not shrunk to 0.4. Each
				// container loads its animated pudding before the counter is read.
				resultTra.GetChild (i).GetComponent<PuddingContainerController> ().LoadAnimatedPudding ();
			}

			yield return null;

			times = resultTra.childCount;
			rotateValue = 360f / times;
			plateRotation = resultParent.localRotation;

			dropPointList = new Vector3[dropPoint.childCount];
			for (int i = 0; i < dropPointList.Length; i++) {
				dropPointList [i] = dropPoint.GetChild (i).localPosition;
			}

			prebox.Reset(OnDragEndRotate, resultTra, resultParent.GetComponent<Collider>(), resultParent, dropPointList);

			yield return new WaitForSeconds (0.5f);

			laterBox.GetComponent<LDFWTweenPosition> ().Play ();
			laterBox.GetComponent<LDFWTweenPosition> ().duration = 0.5f;
			SoundManager.Instance.PlaySound ("03006", 0f, true, false, false);

			yield return new WaitForSeconds (0.5f);

			preBox.GetComponent<LDFWTweenPosition> ().Play ();
			SoundManager.Instance.PlaySound ("03006", 0f, true, false, false);

			mainCameraController.SwitchPhysicsRaycaster (true);

			while (times > 0) {
				yield return null;
			}

			mainCameraController.SwitchPhysicsRaycaster (false);

			yield return new WaitForSeconds (0.5f);

			preBox.GetComponent<LDFWTweenPosition> ().PlayReverse ();
			SoundManager.Instance.PlaySound ("03006", 0f, true, false, false);

			for (int i = 0; i < resultParent.childCount; i++) {
				resultParent.GetChild (i).GetComponent<Rigidbody> ().isKinematic = true;
				Destroy (resultParent.GetChild (i).GetComponent<Rigidbody> ());
				Destroy (resultParent.GetChild (i).GetComponent<BoxCollider> ());

				yield return null;
			}

			Destroy (resultParent.GetComponent<BoxCollider> ());
		}

		IEnumerator MoveResultPlateIntoCenterLocation()
		{
			// Slides the plate box to a fixed centre position over 0.5 s.
			laterBox.gameObject.AddComponent<LDFWTweenPosition> ().InitAutoDestroyComponent (laterBox.localPosition, new Vector3(-0.098f, 0.476f, 0.449f), 0.5f, 0f, true, true);

			SoundManager.Instance.PlaySound ("03006", 0f, true, false, false);

			yield return new WaitForSeconds (0.5f);

			// Parenting the new root under resultParent with zero local offset, zero rotation and
			// unit scale, then detaching it, leaves it with resultParent's world pose.
			Transform tra = new GameObject ("ResultParent").transform;
			tra.SetParent (resultParent);
			tra.localPosition = Vector3.zero;
			tra.localEulerAngles = Vector3.zero;
			tra.localScale = Vector3.one;

			tra.SetParent (null);

			// GetChild(0) works because each reparent removes that child from resultParent,
			// lowering childCount until the loop ends.
			while (resultParent.childCount > 0) {
				resultParent.GetChild (0).SetParent (tra);
			}

			cachedTransform = tra;
		}

		void OnDragEndRotate()
		{
			// Each call lowers the count the filling action waits on. For 3 pieces, three calls
			// turn the plate 120 degrees each.
			times--;

			// Adds to the previous turn's target angle each time, so the turns accumulate to a full
			// circle after the last drop even while a turn is still running.
			plateRotation = Quaternion.Euler(plateRotation.eulerAngles + new Vector3 (0, rotateValue, 0));
			resultParent.DOLocalRotateQuaternion (plateRotation, 1);
		}
	}
}
