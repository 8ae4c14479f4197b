/*
 * Shows a recipe card for one dessert, growing it out from a screen tap, then either closes it or
 * starts cooking. OpenPanel(Vector2) hides the flying recipe, zeroes openTime, which Update counts
 * up, and restarts a reveal coroutine that takes about 2.5 seconds, picks the dessert and shows
 * only its child under centerPanel. ClosePanel ignores requests until more than 2 seconds have
 * passed since opening. Both click handlers store the chosen dessert in GlobalGameState and start
 * the cooking process.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LDFW.Tweener;
using UnityEngine;
using UnityEngine.EventSystems;

namespace KitchenScene
{
	public class RecipeDisplayPanelController : BasePanelController
	{
		public RectTransform centerPanel;

		public RectTransform closeButton;

		public Transform effect0;

		public Transform effect1;

		public Transform indicationController;

		public Transform blackBackground;

		private float openTime;

		private LDFWTweenUIAnchoredPosition centerPanelUIAnchordPositionTweener;

		private IEnumerator openPanelIEnumerator;

		private LDFWTweenScale centerPanelScaleTweener;

		private DessertType currentDessertType;

		private void Awake()
		{
			this.effect0.gameObject.SetActive(false);
			this.effect1.gameObject.SetActive(false);
			this.centerPanelUIAnchordPositionTweener = this.centerPanel.GetComponent<LDFWTweenUIAnchoredPosition>();
			this.centerPanelScaleTweener = this.centerPanel.GetComponent<LDFWTweenScale>();
			this.closeButton.gameObject.SetActive(false);
		}

		private void Update()
		{
			// Counts only while the object is active; ClosePanel reads it to block closing during
			// the reveal.
			this.openTime += Time.deltaTime;
		}

		public override float OpenPanel(float duration = 0.5f)
		{
			// This duration-only override opens nothing and returns 0; the card is opened through
			// the Vector2 overload.
			return 0f;
		}

		public void OpenPanel(Vector2 startingScreenPosition)
		{
			BakingCommon.Singleton<FlyingRecipeController>.Instance.SwitchUserClickEffect(false);
			(BaseCameraController.currentCameraController as KitchenSceneMainCameraController).flyingRecipe.gameObject.SetActive(false);
			base.OpenPanel(0.5f);
			this.openTime = 0f;
			// Stopping a reveal that is still running keeps two coroutines from toggling the same
			// objects when the panel is opened again mid-animation.
			if (this.openPanelIEnumerator != null)
			{
				base.StopCoroutine(this.openPanelIEnumerator);
			}
			this.openPanelIEnumerator = this.OpenPanelCoroutine(startingScreenPosition);
			base.StartCoroutine(this.openPanelIEnumerator);
		}

		public void ClosePanel()
		{
			// This line and the countdown restart below run even when the override declines
			// because openTime is 2 seconds or less.
			BakingCommon.Singleton<FlyingRecipeController>.Instance.SwitchUserClickEffect(true);
			this.ClosePanel(0.5f);
			BakingCommon.Singleton<FlyingRecipeController>.Instance.indication.isIndicationCountingDown = true;
		}

		public override float ClosePanel(float duration = 0.5f)
		{
			if (this.openTime <= 2f)
			{
				return 0f;
			}
			this.indicationController.GetComponent<IndicationController>().StopIndication();
			int num = 0;
			while (num < Enum.GetNames(typeof(DessertType)).Length)
			{
				// Casting each index to DessertType expects the enum values to run 0, 1, 2, … and
				// a child of centerPanel named after every value.
				this.centerPanel.Find(((DessertType)num).ToString()).gameObject.SetActive(false);
				num++;
			}
			(BaseCameraController.currentCameraController as KitchenSceneMainCameraController).flyingRecipe.gameObject.SetActive(true);
			return base.ClosePanel(duration);
		}

		private IEnumerator OpenPanelCoroutine(Vector2 startingScreenPosition)
		{
			this.effect0.gameObject.SetActive(false);
			this.effect1.gameObject.SetActive(false);
			this.closeButton.gameObject.SetActive(false);
			this.blackBackground.gameObject.SetActive(false);
			this.centerPanel.localScale = Vector3.zero;
			yield return new WaitForSeconds(1f);

			this.blackBackground.gameObject.SetActive(true);
			this.centerPanel.localScale = Vector3.zero;
			Vector2 viewportPosition = BakingCommon.Singleton<KitchenSceneUICameraController>.Instance.uiCamera.ScreenToViewportPoint(startingScreenPosition);
			Vector2 parentSize = (base.transform.parent as RectTransform).sizeDelta;
			// Viewport coordinates run from 0 to 1, so subtracting 0.5 and scaling by the parent's
			// size gives an offset from the parent's centre; e.g. a 1000×800 parent and a tap at
			// viewport (0.75, 0.25) give (250, -200).
			Vector3 startPosition = new Vector3(parentSize.x * (viewportPosition.x - 0.5f), parentSize.y * (viewportPosition.y - 0.5f), 0f);
			this.centerPanelUIAnchordPositionTweener.Init(startPosition, new Vector3(0f, -106f, -251f), 0.5f, 0f, true);
			this.centerPanelScaleTweener.Init(Vector3.zero, Vector3.one, 0.5f, 0f, true);
			yield return new WaitForSeconds(0.5f);

			this.effect0.gameObject.SetActive(true);
			this.effect1.gameObject.SetActive(true);
			int lastDessertIndex = PlayerPrefsManager.GetLastPushedDessert();
			// Takes the dessert after the last one pushed and wraps to 0; e.g. with 5 desserts,
			// last = 4 gives 5, which is reset to 0.
			int currentDessertIndex = lastDessertIndex + 1;
			int dessertCount = Enum.GetNames(typeof(DessertType)).Length;
			if (currentDessertIndex >= dessertCount)
			{
				currentDessertIndex = 0;
			}
			DebugLogger.Log("Current = " + currentDessertIndex + " last = " + lastDessertIndex, null);
			bool[] unlockStatus = BaseGameManager.CurrentGameManager.dessertUnlockStatus;
			// The first locked dessert, if there is one, overrides that choice; e.g. if
			// unlockStatus[2] is the first false entry, dessert 2 is shown.
			for (int i = 0; i < unlockStatus.Length; i++)
			{
				if (!unlockStatus[i])
				{
					currentDessertIndex = i;
					break;
				}
			}
			DebugLogger.Log("Current dessert index = " + currentDessertIndex, null);
			this.currentDessertType = (DessertType)currentDessertIndex;
			for (int i = 0; i < dessertCount; i++)
			{
				if (i == currentDessertIndex)
				{
					this.indicationController.GetComponent<IndicationController>().Reset(this.centerPanel.Find(((DessertType)i).ToString()).gameObject.transform, string.Empty);
				}
				this.centerPanel.Find(((DessertType)i).ToString()).gameObject.SetActive(i == currentDessertIndex);
			}
			yield return new WaitForSeconds(1f);

			// The close button appears 2.5 seconds after opening, once the 2-second lock in
			// ClosePanel has passed.
			this.closeButton.gameObject.SetActive(true);
			CommonFunctions.PlayDessertVoice(currentDessertIndex);
		}

		public void HidePanel()
		{
			// Shrinks from the current scale to zero over 0.5 seconds and only then calls
			// ClosePanel(), so the 2-second lock is checked at that moment.
			this.centerPanelScaleTweener.InitWithEndEvent(this.centerPanel.localScale, Vector3.zero, 0.5f, 0f, delegate
			{
				this.ClosePanel();
			}, true);
		}

		public void OnCenterPanelClicked()
		{
			this.HidePanel();
			GlobalGameState.currentDessertType = this.currentDessertType;
			(BaseGameManager.CurrentGameManager as KitchenSceneGameManager).StartCookingProcess(true);
            DataCollection.SendEnterDessertsFromPushCount(GlobalGameState.currentDessertType);
        }

		public void OnRecipeClicked(int dessertTypeIndex)
		{
            // Hides the panel at once without the shrink tween and without calling ClosePanel.
            this.transform.localScale = Vector3.zero;
			base.gameObject.SetActive(false);
			GlobalGameState.currentDessertType = (DessertType)dessertTypeIndex;
			(BaseGameManager.CurrentGameManager as KitchenSceneGameManager).StartCookingProcess(true);
			(BaseUICanvasController.CurrentCanvasController as KitchenSceneUICanvasController).SwitchHomePanel(false);
			(BaseUICanvasController.CurrentCanvasController as KitchenSceneUICanvasController).SwitchRecipeDisplayPanel(false);
            DataCollection.SendEnterDessertsFromPushCount(GlobalGameState.currentDessertType);
        }
    }
}
