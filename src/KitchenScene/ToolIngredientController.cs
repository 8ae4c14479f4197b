/*
 * Lets a tool be dragged at 70% of its starting camera distance after a press that hits
 * selfCollider. Releasing over targetCollider only sets isDraggingSuccessful. In either case the
 * tool stays where it was released, because nothing here moves it back.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;
using BakingCommon;

namespace KitchenScene
{
	public class ToolIngredientController : IngredientController
	{
		public string ingredientVoiceKey;

		public bool isDraggingSuccessful;
		public Collider selfCollider;

		public Vector3 originalPosition;

		private Camera mainCamera;
		
		public ToolIngredientController()
		{
			ingredientVoiceKey = string.Empty;
		}
		
		public override void OnDrag(PointerEventData eventData)
		{
			if (isDragging)
			{
				transform.position = mainCamera.ScreenToWorldPoint(new Vector3(eventData.position.x, eventData.position.y, distanceToMainCamera));
			}
		}
		
		public override void OnPointerDown(PointerEventData eventData)
		{
			if (!isDragging)
			{
				mainCamera = KitchenSceneMainCameraController.Instance.camera;
				var ray = mainCamera.ScreenPointToRay(new Vector3(eventData.position.x, eventData.position.y, mainCamera.farClipPlane));
				RaycastHit hit;
				
				if (selfCollider.Raycast(ray, out hit, mainCamera.farClipPlane))
				{
					isDragging = true;
					originalPosition = transform.position;
					// A tool 10 units from the camera is dragged on a plane 7 units away.
					distanceToMainCamera = (originalPosition - mainCamera.transform.position).magnitude *0.7f;
					OnDrag(eventData);
				}
			}
		}
		
		public override void OnPointerUp(PointerEventData eventData)
		{
			if (isDragging)
			{
				// Cleared before the target check, so a miss also ends the drag.
				isDragging = false;
				var ray = mainCamera.ScreenPointToRay(new Vector3(eventData.position.x, eventData.position.y, mainCamera.farClipPlane));
				RaycastHit hit;
				
				if (targetCollider.Raycast(ray, out hit, mainCamera.farClipPlane))
				{
					isDraggingSuccessful = true;
				}
			}
		}
	}
}
