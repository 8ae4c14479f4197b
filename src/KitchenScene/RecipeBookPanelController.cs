/*
 * Drives a two-page recipe book panel. Opening grows the page container with a scale tween, marks
 * each dessert slot as locked or unlocked from the game manager's array, and shows page 0. Closing
 * shrinks the container and calls the base close only when that tween ends. Page flips run as
 * coroutines kept in one field, so each new flip stops the one before it. Unlocking a dessert
 * flips to its page, plays an effect at its slot and saves the new status. Clicking an unlocked
 * recipe starts cooking it, while a locked one plays a voice and nudges the slot.
 */
using System;
using System.Collections;
using BakingCommon;
using LDFW.Tweener;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace KitchenScene
{
	public class RecipeBookPanelController:BasePanelController
	{
		public RectTransform background;
		public RectTransform mask;
		public RectTransform pageParent;
		public RectTransform page0;
		public RectTransform page1;
		public RectTransform leftArrow;
		public RectTransform leftArrowBackground;
		public RectTransform leftArrowBackgroundShadow;
		public RectTransform rightArrow;
		public RectTransform rightArrowBackground;
		public RectTransform rightArrowBackgroundShadow;
		public Button page0CloseButton;
		public Button page1CloseButton;
		public Button backgroundCloseButton;
		public LDFWTweenScale scaleTweener;
		public float tweenTime = 0.3f;
		public RectTransform[] positionList;
		/// <summary>
		/// The flip coroutine now running, kept so the next flip can stop it first; otherwise two
		/// flips could interleave and leave both pages or both arrows at the wrong scale.
		/// </summary>
		IEnumerator arrowBackgroundIEnumerator;

		protected void Awake()
		{
			// Pages start collapsed so the first open tween grows from zero, and isOpen is false
			// so the first OpenPanel gets past its check.
			pageParent.localScale = Vector3.zero;
			isOpen = false;
		}

		protected void Start()
		{
			// StartCoroutine runs the flip up to its first yield at once, so the left tweens are
			// reset to 0 here and then set to 0.001 by the loop below, all within Start.
			OnPreviousPageButtonClicked();
			LDFWTweenBase[] tmpTweenBaseArray1 = leftArrowBackground.GetComponents<LDFWTweenBase>();
			foreach (LDFWTweenBase i in tmpTweenBaseArray1)
			{
				i.SetToPercentagePoint(0.001f);
			}
			LDFWTweenBase[] tmpTweenBaseArray2 = rightArrowBackground.GetComponents<LDFWTweenBase>();
			foreach (LDFWTweenBase i in tmpTweenBaseArray2)
			{
				i.SetToPercentagePoint(0.001f);
			}
		}

		/// <summary>
		/// The duration argument is only returned; the base is always given 0.5. A return of 0
		/// tells the caller the panel was already open.
		/// </summary>
		override public float OpenPanel(float duration = 0.5f)
		{
			if (!isOpen)
			{
				base.OpenPanel(0.5f);
				mask.localScale = Vector3.zero;

				isOpen = true;
				SoundManager.Instance.PlaySound("02015");
				// The tween starts from the current scale, not from zero, so it picks up from
				// wherever the pages are.
				scaleTweener.Init(pageParent.localScale, Vector3.one, tweenTime);

				FlyingRecipeController.Instance.SwitchToDefaultLayer();
				// The indication stops counting down while the book is open; ClosePanel turns it
				// back on.
				FlyingRecipeController.Instance.indication.isIndicationCountingDown = false;
				UpdateRecipeBookBasedOnDessertUnlockStatus();
				OnPreviousPageButtonClicked();
				page0CloseButton.interactable = true;
				page1CloseButton.interactable = true;
				backgroundCloseButton.interactable = true;

				DataCollection.SendEnterMenuBookCount();
				return duration;
			}
			return 0;
		}

		public override float ClosePanel(float duration = 0.5f)
		{
			// Runs before the isOpen check, so an arrow flip is cut short even when the panel is
			// already closed. An unlock runs on the game manager, so closing does not cut it short.
			StopAllCoroutines();
			if (isOpen)
			{
				FlyingRecipeController.Instance.indication.isIndicationCountingDown = true;
				SoundManager.Instance.PlaySound("02017");
				// base.ClosePanel is deferred to the tween's end event, so the panel stays active
				// while it shrinks. The call returns 0.5 whatever duration it is given.
				scaleTweener.InitWithEndEvent(pageParent.localScale, Vector3.zero, tweenTime, 0, () => base.ClosePanel(0.5f));
				// These stay off until the next OpenPanel turns them back on, so clicks during the
				// shrink do nothing.
				page0CloseButton.interactable = false;
				page1CloseButton.interactable = false;
				backgroundCloseButton.interactable = false;
				return 0.5f;
			}
			return 0;
		}

		public void OnNextPageButtonClicked()
		{
			if(arrowBackgroundIEnumerator != null)
			{
				StopCoroutine(arrowBackgroundIEnumerator);
			}
			arrowBackgroundIEnumerator = OnNextPageButtonClickedIEnumerator();
			StartCoroutine(arrowBackgroundIEnumerator);
		}

		public void OnPreviousPageButtonClicked()
		{
			if(arrowBackgroundIEnumerator != null)
			{
				StopCoroutine(arrowBackgroundIEnumerator);
			}
			arrowBackgroundIEnumerator = OnPreviousPageButtonClickedIEnumerator();
			StartCoroutine(arrowBackgroundIEnumerator);
		}

		public void UnlockDessert(int dessertIndex)
		{
			// On the game manager, so neither StopAllCoroutines nor the panel's deactivation on close
			// stops it before the unlock is saved and its effect destroyed.
			BaseGameManager.CurrentGameManager.StartCoroutine(UnlockDessertCoroutine(dessertIndex));
		}

		/// <summary>
		/// Indices 0 to 3 are on page 0 and the rest on page 1; for example, index 5 flips forward.
		/// The lock icon hides at once, the icon shows 0.5 s later, and the effect is destroyed 1.5
		/// s after that.
		/// </summary>
		IEnumerator UnlockDessertCoroutine(int dessertIndex)
		{ 
			//解锁该菜谱
			if(dessertIndex <= 3)
			{
				OnPreviousPageButtonClicked();
			}
			else
			{
				OnNextPageButtonClicked();
			}
			var getEffect = CommonFunctions.InstantiateResourceAtDefaultPosition("KitchenScene/UI/UnlockDessertEffect");
			var positionTransform = positionList[dessertIndex];
			getEffect.SetParent(positionTransform);
			getEffect.localPosition = new Vector3(3, 5, -2.5f);
			getEffect.localScale = Vector3.one;
			getEffect.GetComponent<ParticleSystem>().Play();
			SoundManager.Instance.PlaySound("02004");
			positionTransform.Find("LockIcon").gameObject.SetActive(false);
			yield return new WaitForSeconds(0.5f);
			positionTransform.Find("Icon").gameObject.SetActive(true);
			// The whole status array is written out after the one entry changes.
			BaseGameManager.CurrentGameManager.dessertUnlockStatus[dessertIndex] = true;
			PlayerPrefsManager.SetDessertUnlockStatus(BaseGameManager.CurrentGameManager.dessertUnlockStatus);
			yield return new WaitForSeconds(1.5f);
			//解锁完毕
			UnityEngine.Object.Destroy(getEffect.gameObject);
		}

		/// <summary>
		/// Hides the left arrow background by resetting its tweens to 0. After one frame it swaps
		/// the pages and hides the right arrow. It then plays the right arrow background's tweens
		/// with a 0.5 s delay over 0.2 s, and shows the right arrow and its shadow without waiting
		/// for the tweens.
		/// </summary>
		IEnumerator OnPreviousPageButtonClickedIEnumerator()
		{
			LDFWTweenBase[] tweenList = leftArrowBackground.GetComponents<LDFWTweenBase>();
			for (int i = 0; i < tweenList.Length; i++)
			{
				LDFWTweenBase t = tweenList[i];
				t.SetToPercentagePoint(0);
			}
			yield return null;//经过一帧page0才会被显示
			SoundManager.Instance.PlaySound("02016", 0, true);
			rightArrow.transform.localScale = Vector3.zero;
			rightArrowBackgroundShadow.transform.localScale = Vector3.zero;
			page0.transform.localScale = Vector3.one;
			page1.transform.localScale = Vector3.zero;
			LDFWTweenBase[] tweenList2 = rightArrowBackground.GetComponents<LDFWTweenBase>();
			for (int i = 0; i < tweenList2.Length; i++)
			{
				LDFWTweenBase t = tweenList2[i];
				// These values stay on the tween components after the flip.
				t.startDelay = 0.5f;
				t.duration = 0.2f;
				t.Play();
			}
			rightArrowBackgroundShadow.transform.localScale = Vector3.one;
			rightArrow.transform.localScale = Vector3.one;
		}

		/// <summary>
		/// The mirror of the previous-page flip: it resets the right arrow background, shows page
		/// 1, and brings in the left arrow.
		/// </summary>
		IEnumerator OnNextPageButtonClickedIEnumerator()
		{
			LDFWTweenBase[] tweenList2 = rightArrowBackground.GetComponents<LDFWTweenBase>();
			for (int i = 0; i < tweenList2.Length; i++)
			{
				LDFWTweenBase t = tweenList2[i];
				t.SetToPercentagePoint(0);
			}
			yield return null;
			SoundManager.Instance.PlaySound("02016", 0, true);
			leftArrow.transform.localScale = Vector3.zero;
			leftArrowBackgroundShadow.transform.localScale = Vector3.zero;
			page0.transform.localScale = Vector3.zero;
			page1.transform.localScale = Vector3.one;
			LDFWTweenBase[] tweenList = leftArrowBackground.GetComponents<LDFWTweenBase>();
			for (int i = 0; i < tweenList.Length; i++)
			{
				LDFWTweenBase t = tweenList[i];
				t.startDelay = 0.5f;
				t.duration = 0.2f;
				t.Play();
			}
			leftArrowBackgroundShadow.transform.localScale = Vector3.one;
			leftArrow.transform.localScale = Vector3.one;
		}

		/// <summary>
		/// recipeIndex indexes the unlock array and is also cast to DessertType. If the current
		/// managers are not the kitchen-scene types, the as-casts give null and the calls throw.
		/// </summary>
		public void OnRecipeButtonClick(int recipeIndex)
		{
			if(BaseGameManager.CurrentGameManager.dessertUnlockStatus[recipeIndex])
			{
				GlobalGameState.currentDessertType = (DessertType)recipeIndex;
				(BaseGameManager.CurrentGameManager as KitchenSceneGameManager).StartCookingProcess();
				(BaseUICanvasController.CurrentCanvasController as KitchenSceneUICanvasController).SwitchRecipeBookPanel(false);
				SoundManager.Instance.PlayVoice("v02044");
				DataCollection.SendEnterDessertsFromMuneCount(GlobalGameState.currentDessertType);
			}
			else
			{
				SoundManager.Instance.PlayVoice("v02066");
				// A locked slot plays its anchored-position tween as feedback instead of starting
				// to cook.
				positionList[recipeIndex].GetComponent<LDFWTweenUIAnchoredPosition>().Play();
				DebugLogger.Log("Locked dessert: " + (DessertType)recipeIndex);
			}
		}

		/// <summary>
		/// A touch on the background closes the panel the same way the close buttons do.
		/// </summary>
		public void OnBackgroundTouched(PointerEventData eventData)
		{
			ClosePanel();
		}

		public void OnCloseButtonClicked()
		{
			ClosePanel();
		}

		/// <summary>
		/// Loops over the number of DessertType names, not the array length, so any index past the
		/// status array counts as locked. positionList needs that many entries, each with children
		/// named "Icon" and "LockIcon".
		/// </summary>
		public void UpdateRecipeBookBasedOnDessertUnlockStatus()
		{
			var dessertUnlockStatus = BaseGameManager.CurrentGameManager.dessertUnlockStatus;
			int dessertTypeCount = Enum.GetNames(typeof(DessertType)).Length;
			for(int i = 0; i < dessertTypeCount; i ++)
			{
				if(i < dessertUnlockStatus.Length && dessertUnlockStatus[i])
				{
					positionList[i].Find("Icon").gameObject.SetActive(true);
					positionList[i].Find("LockIcon").gameObject.SetActive(false);
				}
				else
				{
					positionList[i].Find("Icon").gameObject.SetActive(false);
					positionList[i].Find("LockIcon").gameObject.SetActive(true);
				}
			}
		}
	}
}
