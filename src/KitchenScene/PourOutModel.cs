/*
 * Drives one dessert piece the player drags onto a plate. Reset arms it with two callbacks and the
 * plate collider, and OnPointerDown records the starting pose. A drop onto the plate runs
 * OnDroppedToTargetCollider, which flips the piece over the plate. It then fires onDragTarget,
 * tweens the holder back and finally fires onDragTargetEnd. The isDragEnd flag set at the end
 * changes OnPointerUp so that later releases no longer go through the base drag logic.
 */
using System.Collections;
using UnityEngine;
using LDFW.Tweener;
using UnityEngine.EventSystems;
using DG.Tweening;
using BakingCommon;

namespace KitchenScene
{
	public class PourOutModel : IngredientController
	{
		public bool isDraggingSuccessful;
		public Vector3 targetDroppingRotation;

		private System.Action onDragTarget;
		private System.Action onDragTargetEnd;

		private Vector3 originPos;
		private Vector3 originAngle;

		private bool isDragEnd;

		/// <summary>
		/// Re-arms the piece for a new round: stores both callbacks and clears every drag flag, so
		/// a piece reused after a finished drop accepts drags again.
		/// </summary>
		public void Reset(System.Action onDragTarget, System.Action onDragTargetEnd, Collider target, Vector3 dropPoint, Vector3 draggingRotation, Transform ingredientParent)
		{
			base.Reset(target, dropPoint, draggingRotation, ingredientParent);

			this.onDragTarget = onDragTarget;
			this.onDragTargetEnd = onDragTargetEnd;

			targetCollider = target;
			targetIngredientParent = ingredientParent;

			isDragEnd = false;
			isDragging = false;

			isDraggingSuccessful = false;
		}

		public override void OnPointerUp(PointerEventData eventData)
		{
			// After a completed drop, a release only snaps the piece to initialPosition and turns
			// its collider off, so it cannot be dragged a second time.
			if (isDragEnd)
			{
				transform.position = initialPosition;
				GetComponent<Collider> ().enabled = false;
				return;
			} 

			base.OnPointerUp (eventData);
		}

		public override void OnPointerDown (PointerEventData eventData)
		{
			// Only originAngle is read later, as the angle ResetCookiePosition rotates back to.
			originPos = transform.localPosition;
			originAngle = transform.localEulerAngles;

			base.OnPointerDown (eventData);

			SoundManager.Instance.PlaySound ("03013", 0f, true, false, false);
		}

		void ResetCookiePosition()
		{
			// The holder always returns to this fixed local position, whatever originPos was
			// recorded on press.
			Vector3 tarPos = new Vector3(-0.448f, 0.028f, -0.203f);
			transform.DOLocalMove (tarPos, 1f, false);
			transform.DOLocalRotate (originAngle, 0.5f);
		}

		protected override IEnumerator OnDroppedToTargetCollider()
		{
			// Turning the collider off first stops further pointer events while the drop animation
			// runs.
			GetComponent<Collider>().enabled = false;

			transform.SetParent (targetIngredientParent);
			gameObject.AddComponent<LDFWTweenPosition> ().InitAutoDestroyComponent (transform.localPosition, droppingLocation, 0.5f, 0f, true, true);
			// Turns the piece 180 degrees about x so it is upside down over the plate, keeping its
			// y and z angles.
			transform.DOLocalRotateQuaternion (Quaternion.Euler (new Vector3 (transform.eulerAngles.x - 180, transform.localEulerAngles.y, transform.localEulerAngles.z)), 0.5f);
			SoundManager.Instance.PlaySound ("03037", 0f, true, false, false);

			// 0.6 s lets the 0.5 s move and rotate tweens finish before the content is rescaled.
			yield return new WaitForSeconds (0.6f);

			// A first child named "Pudding(Clone)" gets 1.2 times unit scale, and any other first
			// child gets unit scale.
			if (transform.GetChild (0).name == "Pudding(Clone)") {
				transform.GetChild (0).localScale = Vector3.one * 1.2f;
			} else {
				transform.GetChild (0).localScale = Vector3.one;
			}

			if (onDragTarget != null)
				onDragTarget ();

			yield return new WaitForSeconds(0.2f);

			ResetCookiePosition ();

			isAddingIngredientFinished = true;

			yield return new WaitForSeconds (0.5f);

			// The flag is set about 1.3 s after the drop, once the return tween has mostly run,
			// and only then is onDragTargetEnd fired.
			isDragEnd = true;

			if (onDragTargetEnd != null)
				onDragTargetEnd ();
		}
	}
}
