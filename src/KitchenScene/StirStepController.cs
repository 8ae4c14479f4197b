/*
 * Drives the stirring step of a Unity cooking scene. LoadActionData turns generated step data into
 * a list of coroutines, one per action, and then hands control to the base StartStepProcedure.
 * Each action reads its own parameters through currentActionIndex. Eggs, sifted flour, ingredients
 * and condiments all end up under ingredientParent, and Stir builds a liquid surface under
 * resultParent. Most animation is tweening that is pushed to a percentage taken from the player's
 * drag progress rather than played on a timer. Reset returns the bowl transforms, colliders and
 * stirrer to the pose these actions assume at the start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LDFW.Tweener;
using UnityEngine;

namespace KitchenScene
{
	/// <summary>
	/// Each action method toggles the physics raycaster on only while it waits for player input and
	/// turns it off again before moving on.
	/// </summary>
	public class StirStepController : CookingStepController
	{
		/// <summary>
		/// Replaced by a freshly generated instance every time LoadActionData runs.
		/// </summary>
		public CookingStepData cookingStepData;

		/// <summary>
		/// Temporary parent for tools and ingredients while they are on screen and being handled,
		/// before they are destroyed or moved into the bowl.
		/// </summary>
		public Transform generalParent;

		/// <summary>
		/// Shown only when BreakEgg runs with filtering on. It slides out of view when the egg
		/// white is not kept.
		/// </summary>
		public Transform eggContainer;

		/// <summary>
		/// SwitchContainer drives the LDFWTweenPosition on this model's parent, not on the model
		/// itself.
		/// </summary>
		public Transform containerModel;

		/// <summary>
		/// Collects everything added to the bowl. Stir squashes, lowers and spins it, and Reset
		/// restores its scale and position.
		/// </summary>
		public Transform ingredientParent;

		/// <summary>
		/// Holds the liquid surface that Stir creates. Reset gives it the same local position as
		/// ingredientParent.
		/// </summary>
		public Transform resultParent;

		/// <summary>
		/// Its world position is the drop target passed to each ingredient controller in
		/// OtherIngredient.
		/// </summary>
		public Transform eggYorkDropPosition;

		public Transform flourDropPosition;

		public Transform stirrerParent;

		/// <summary>
		/// Converted to screen space in Stir to place the circular stirring hint.
		/// </summary>
		public Transform stirIndicationPosition;

		/// <summary>
		/// Each of these four colliders is enabled only during the action that needs it. Reset
		/// disables the last three.
		/// </summary>
		public Collider ingredientDropCollider;

		public Collider condimentDropCollider;

		public Collider siftFlourDropCollider;

		public Collider stirInputDetectorCollider;

		/// <summary>
		/// These three prefixes are prepended to the resource names read from the action data, so a
		/// value such as "X" loads the resource at the directory plus "X".
		/// </summary>
		private string resourceCondimentDir = "KitchenScene/Condiments/";

		private string resourceIngredientDir = "KitchenScene/Ingredients/";

		private string resourceIngredientResultDir = "KitchenScene/StirStep/Results/";

		private List<LDFWTweenBase> stirTweenerList;

		/// <summary>
		/// Hides the base Awake with new and calls it first. It then appends five scene objects,
		/// looked up by name or path, to the inherited hiddenObjects list. GameObject.Find returns
		/// null for a name that is not in the scene, and that null is added as is.
		/// </summary>
		protected new void Awake()
		{
			base.Awake();
			this.hiddenObjects.Add(GameObject.Find("Tools/wan1"));
			this.hiddenObjects.Add(GameObject.Find("Tools/wan_shadow"));
			this.hiddenObjects.Add(GameObject.Find("过筛面粉"));
			this.hiddenObjects.Add(GameObject.Find("SceneObjects/guolvqi"));
			this.hiddenObjects.Add(GameObject.Find("SceneObjects/danqingfenliqi"));
			this.stirTweenerList = new List<LDFWTweenBase>();
		}

		/// <summary>
		/// The action data must be loaded first, because the base procedure needs stepActionList to
		/// already be filled in.
		/// </summary>
		public override IEnumerator StartStepProcedure(Action start, Action end, Action callBack)
		{
			yield return base.StartCoroutine(this.LoadActionData());
			yield return base.StartCoroutine(base.StartStepProcedure(start, end, callBack));
			yield break;
		}

		/// <summary>
		/// Undoes what the actions change. Stir scales ingredientParent's y toward zero and moves
		/// it down, so both parents are put back to unit scale at the bowl position.
		/// SwitchContainer(false) plays the container tween in reverse and also plays a sound.
		/// </summary>
		protected override void Reset()
		{
			base.Reset();
			this.eggContainer.gameObject.SetActive(false);
			this.siftFlourDropCollider.enabled = false;
			this.condimentDropCollider.enabled = false;
			this.stirInputDetectorCollider.enabled = false;
			this.ingredientParent.localScale = Vector3.one;
			this.ingredientParent.localPosition = new Vector3(-0.073f, 0.5501f, 0.465f);
			this.resultParent.localScale = Vector3.one;
			this.resultParent.localPosition = new Vector3(-0.073f, 0.5501f, 0.465f);
			this.stirrerParent.gameObject.SetActive(false);
			this.SwitchContainer(false);
		}

		public override void SwitchCamera()
		{
			this.mainCameraController.MoveToStirFilterCamera(0.5f);
		}

		/// <summary>
		/// Maps each action's methodName to one of this class's coroutines. A name with no match
		/// adds no entry. The comparison is exact and case-sensitive.
		/// </summary>
		private IEnumerator LoadActionData()
		{
			this.cookingStepData = StirStepDataGenerator.GenerateStirStepData();
			// Init is called before actionListData is read.
			this.cookingStepData.Init();
			this.stepActionList = new List<CookingStepController.StepActionDelegate>();
			foreach (CookingStepActionData cookingStepActionData in this.cookingStepData.actionListData)
			{
				if (cookingStepActionData.methodName == "Wait")
				{
					this.stepActionList.Add(new CookingStepController.StepActionDelegate(this.WaitStep));
				}
				else if (cookingStepActionData.methodName == "BreakEgg")
				{
					this.stepActionList.Add(new CookingStepController.StepActionDelegate(this.BreakEgg));
				}
				else if (cookingStepActionData.methodName == "FilterPowder")
				{
					this.stepActionList.Add(new CookingStepController.StepActionDelegate(this.FilterPowder));
				}
				else if (cookingStepActionData.methodName == "OtherIngredient")
				{
					this.stepActionList.Add(new CookingStepController.StepActionDelegate(this.OtherIngredient));
				}
				else if (cookingStepActionData.methodName == "Condiments")
				{
					this.stepActionList.Add(new CookingStepController.StepActionDelegate(this.AddCondiments));
				}
				else if (cookingStepActionData.methodName == "MoveToAddIngredientCamera")
				{
					this.stepActionList.Add(new CookingStepController.StepActionDelegate(this.MoveToAddIngredientCamera));
				}
				else if (cookingStepActionData.methodName == "Stir")
				{
					this.stepActionList.Add(new CookingStepController.StepActionDelegate(this.Stir));
				}
			}
			yield break;
		}

		/// <summary>
		/// Presents the breaking-egg prefab, waits for the player to crack it, and then puts the
		/// resulting egg into the bowl according to the filter and keep flags. Finally it moves the
		/// egg prefab up and out of view and destroys it.
		/// </summary>
		private IEnumerator BreakEgg()
		{
			this.mainCameraController.MoveToStirFilterEggCamera(0.5f);
			// Only the exact value "true" turns filtering on. Any other value leaves it off.
			bool isFilter = this.cookingStepData.GetActionData(this.currentActionIndex).GetValue("filter") == "true";
			if (isFilter)
			{
				this.eggContainer.gameObject.SetActive(true);
				this.eggContainer.localPosition = new Vector3(-0.073f, 0.459f, 0.518f);
			}
			// Created hidden and with its filter and bowl parts off, so nothing appears while the
			// camera moves during the first 0.5 s.
			EggIngredientController eggObj = CommonFunctions.InstantiateResourceAtDefaultPosition("KitchenScene/MixerStep/eggBreak").GetComponent<EggIngredientController>();
			eggObj.gameObject.SetActive(false);
			eggObj.transform.SetParent(this.generalParent);
			eggObj.transform.localEulerAngles = new Vector3(0f, -6.31f, 0f);
			eggObj.EggFilter.gameObject.SetActive(false);
			eggObj.Bowl.gameObject.SetActive(false);
			yield return new WaitForSeconds(0.5f);
			eggObj.transform.localPosition = new Vector3(-0.705f, 0.6558f, 0.368f);
			eggObj.gameObject.SetActive(true);
			// This tween component is later reused by MoveIngredientOutOfView, which fetches it
			// with GetComponent instead of adding a new one.
			eggObj.gameObject.AddComponent<LDFWTweenPosition>().Init(new Vector3(-0.705f, 0.6558f, 0.368f), new Vector3(-0.159f, 0.685f, 0.449f), 0.5f, 0f, true);
			SoundManager.Instance.PlaySound("03006", 0f, true, false, false);
			yield return new WaitForSeconds(0.5f);
			SoundManager.Instance.PlayVoice("v02011", 0f, false, false);
			DebugLogger.Log("isFilter = " + isFilter, null);
			eggObj.Reset(isFilter, true);
			// Input is enabled and IsBreakEnd is polled every 0.5 s, so the step can continue up
			// to half a second after the break finishes.
			this.mainCameraController.SwitchPhysicsRaycaster(true);
			while (!eggObj.IsBreakEnd)
			{
				yield return new WaitForSeconds(0.5f);
			}
			DebugLogger.Log("break end", null);
			this.mainCameraController.SwitchPhysicsRaycaster(false);
			yield return new WaitForSeconds(2.5f);
			// Waits exactly as long as the duration that RemoveEggShell returns.
			yield return new WaitForSeconds(eggObj.RemoveEggShell());
			if (isFilter)
			{
				// Any non-empty value counts as true for these two flags, whatever its text.
				bool keepEggYolk = !string.IsNullOrEmpty(this.cookingStepData.GetActionData(this.currentActionIndex).GetValue("keepEggYolk"));
				bool keepEggWhite = !string.IsNullOrEmpty(this.cookingStepData.GetActionData(this.currentActionIndex).GetValue("keepEggWhite"));
				if (keepEggWhite)
				{
					Transform component;
					// With both flags set, the loop runs from the last child down to index 1,
					// destroying everything except child 0. With only the white kept, the else
					// branch destroys child 0 instead. Object.Destroy is deferred to the end of
					// the frame, so childCount does not shift during the loop.
					if (keepEggYolk)
					{
						component = CommonFunctions.InstantiateResourceAtDefaultPosition("KitchenScene/Ingredients/Dan");
						for (int i = component.childCount - 1; i >= 0; i--)
						{
							if (i != 0)
							{
								UnityEngine.Object.Destroy(component.transform.GetChild(i).gameObject);
							}
						}
					}
					else
					{
						component = CommonFunctions.InstantiateResourceAtDefaultPosition("KitchenScene/Ingredients/Dan");
						UnityEngine.Object.Destroy(component.GetChild(0).gameObject);
					}
					// Like the unfiltered egg, the kept egg goes into ingredientParent so it is stirred.
					component.parent = this.ingredientParent;
					component.localPosition = new Vector3(-0.007f, -0.017f, 0.025f);
					component.localScale = Vector3.one;
				}
				else
				{
					// When the white is not kept, nothing goes into the bowl. The container slides
					// out to x 0.75 over 0.8 s and the tween removes itself afterwards.
					this.eggContainer.gameObject.AddComponent<LDFWTweenPosition>().InitAutoDestroyComponent(this.eggContainer.localPosition, new Vector3(0.75f, 0.463f, 0.465f), 0.8f, 0f, true, true);
					SoundManager.Instance.PlaySound("03006", 0f, true, false, false);
					yield return new WaitForSeconds(0.2f);
				}
			}
			else
			{
				// Without filtering, the whole egg prefab goes into the bowl at the same offset
				// the filtered branch uses. The egg object's own result parts are hidden so they
				// do not duplicate it.
				Transform component2 = CommonFunctions.InstantiateResourceAtDefaultPosition("KitchenScene/Ingredients/Dan");
				component2.parent = this.ingredientParent;
				component2.localPosition = new Vector3(-0.007f, -0.017f, 0.025f);
				component2.localScale = Vector3.one;
				eggObj.GetResultEggWhite().gameObject.SetActive(false);
				eggObj.GetResultEggYolk().gameObject.SetActive(false);
			}
			SoundManager.Instance.PlaySound("03006", 0f, true, false, false);
			// Waits the same time that MoveIngredientOutOfView returns, here 0.4 s.
			yield return new WaitForSeconds(this.MoveIngredientOutOfView(eggObj.transform, new Vector3(0f, 0.5f), 0.4f));
			UnityEngine.Object.Destroy(eggObj.gameObject);
			yield break;
		}

		/// <summary>
		/// Runs in two phases. First the player drags the flour onto siftFlourDropCollider while
		/// the sifter fills in step with the drag progress. Then the player operates the sifter
		/// until it reaches 90%. The sifted flour is kept under ingredientParent.
		/// </summary>
		private IEnumerator FilterPowder()
		{
			this.SwitchContainer(true);
			this.mainCameraController.MoveToStirFilterCamera(0.5f);
			yield return new WaitForSeconds(0.5f);
			SoundManager.Instance.PlayVoice("v02013", 0f, false, false);
			SiftFlourController siftFlour = CommonFunctions.InstantiateResourceAtDefaultPosition("KitchenScene/StirStep/SiftFlour").gameObject.GetComponent<SiftFlourController>();
			siftFlour.transform.SetParent(this.generalParent);
			siftFlour.transform.localEulerAngles = new Vector3(0f, 133f, 0f);
			siftFlour.transform.localScale = Vector3.one;
			siftFlour.Reset();
			// The sifter cannot be grabbed during the pouring phase. It becomes operable only
			// through canOperate later in this method.
			siftFlour.flourSifter.GetComponent<Collider>().enabled = false;
			yield return null;
			// Drops the sifter from y 1.3712 to 0.678 over 0.5 s, which is matched by the wait
			// below.
			LDFWTweenPosition tweener = siftFlour.gameObject.AddComponent<LDFWTweenPosition>().Init(new Vector3(-0.071f, 1.3712f, 0.512f), new Vector3(-0.071f, 0.678f, 0.512f), 0.5f, 0f, true) as LDFWTweenPosition;
			SoundManager.Instance.PlaySound("03006", 0f, true, false, false);
			yield return new WaitForSeconds(0.5f);
			CondimentIngredientBaseV2 flourIngredientObj = CommonFunctions.InstantiateResourceAtDefaultPosition("KitchenScene/Condiments/MianFenCondiment").GetComponent<CondimentIngredientBaseV2>();
			flourIngredientObj.targetColliderList = new Collider[]
			{
				this.siftFlourDropCollider
			};
			flourIngredientObj.transform.parent = this.generalParent;
			yield return null;
			// Adds a bare position tween so that MoveIngredientIntoView can find one with
			// GetComponent and give it its path.
			flourIngredientObj.gameObject.AddComponent<LDFWTweenPosition>();
			SoundManager.Instance.PlaySound("03006", 0f, true, false, false);
			yield return new WaitForSeconds(this.MoveIngredientIntoView(flourIngredientObj.transform));
			this.mainCameraController.SwitchPhysicsRaycaster(true);
			this.siftFlourDropCollider.enabled = true;
			flourIngredientObj.canDrag = true;
			flourIngredientObj.autoDestroy = true;
			flourIngredientObj.distanceToCameraMultiplier = 0.9f;
			flourIngredientObj.draggingCircleRadius = 0.1f;
			// With autoDestroy set, the flour object destroys itself when it is used up. Unity's
			// null comparison then ends this loop, and until that happens the sifter fill follows
			// the pour progress each frame.
			while (flourIngredientObj != null)
			{
				siftFlour.flourSifter.SetToPercentage(flourIngredientObj.GetCurrentProgress());
				yield return null;
			}
			this.siftFlourDropCollider.enabled = false;
			this.mainCameraController.SwitchPhysicsRaycaster(false);
			siftFlour.gameObject.AddComponent<LDFWTweenRotation>().InitAutoDestroyComponent(new Vector3(0f, 133f, 0f), new Vector3(0f, 202f, 0f), 0.5f, 0f, true, true);
			siftFlour.flourSifter.gameObject.AddComponent<LDFWTweenPosition>().InitAutoDestroyComponent(siftFlour.flourSifter.transform.localPosition, new Vector3(0.219f, 0.0144f, 0.119f), 0.5f, 0f, true, true);
			// Set to the same point the tween moves the sifter to, before siftFlour.Reset is
			// called again.
			siftFlour.flourSifter.transformInitialPosition = new Vector3(0.219f, 0.0144f, 0.119f);
			siftFlour.Reset();
			this.mainCameraController.MoveToStirFilterZoomInCamera(0.5f);
			yield return new WaitForSeconds(0.5f);
			this.mainCameraController.SwitchPhysicsRaycaster(true);
			siftFlour.flourSifter.canOperate = true;
			// Waits until 90% is reached and then until the player lets go. OnPointerUp is then
			// called directly with a null event data, so the sifter goes through its release
			// handling before canOperate is cleared.
			while (!(siftFlour.currentPercentage >= 0.9f))
			{
				yield return null;
			}
			while (siftFlour.flourSifter.isDragging)
			{
				yield return null;
			}
			siftFlour.flourSifter.OnPointerUp(null);
			siftFlour.flourSifter.canOperate = false;
			this.mainCameraController.SwitchPhysicsRaycaster(false);
			yield return new WaitForSeconds(0.5f);
			// The sifted flour is reparented into the bowl so that Stir moves it with the other
			// ingredients. The sifter then rises 1 unit over 0.5 s.
			siftFlour.flourDown.parent = this.ingredientParent;
			siftFlour.flourSifter.gameObject.AddComponent<LDFWTweenPosition>().InitAutoDestroyComponent(siftFlour.flourSifter.transform.localPosition, siftFlour.flourSifter.transform.localPosition + new Vector3(0f, 1f, 0f), 0.5f, 0f, true, true);
			yield return new WaitForSeconds(0.5f);
			yield break;
		}

		/// <summary>
		/// Handles keys ingredient0, ingredient1 and so on, stopping at the first missing or empty
		/// one. For example, with ingredient0 and ingredient1 set and no ingredient2, the loop runs
		/// twice. Each round brings the ingredient in, waits for it to be dropped on
		/// ingredientDropCollider, and grows an optional result object over the pour.
		/// </summary>
		private IEnumerator OtherIngredient()
		{
			for (int i = 0; !string.IsNullOrEmpty(this.cookingStepData.GetActionData(this.currentActionIndex).GetValue("ingredient" + i)); i++)
			{
				DebugLogger.Log("Adding ingredient: " + this.cookingStepData.GetActionData(this.currentActionIndex).GetValue("ingredient" + i), null);
				Transform ingredientObj = CommonFunctions.InstantiateResourceAtDefaultPosition(this.resourceIngredientDir + this.cookingStepData.GetActionData(this.currentActionIndex).GetValue("ingredient" + i));
				IngredientController ingredientController = ingredientObj.GetComponent<IngredientController>();
				ingredientObj.parent = this.generalParent;
				ingredientObj.localPosition = new Vector3(-0.758f, 0.723f, 0.555f);
				ingredientController.MoveIngredientIntoView(new Vector3(0.4f, 0f, 0f), 0.5f);
				SoundManager.Instance.PlayVoice(this.cookingStepData.GetActionData(this.currentActionIndex).GetValue("ingredient" + i + "_voice"), 0f, false, false);
				yield return new WaitForSeconds(0.5f);
				IngredientController ingredientController2 = ingredientObj.GetComponent<IngredientController>();
				ingredientController2.useDraggingRotation = false;
				// The drop target is eggYorkDropPosition with zero rotation, and the dropped
				// ingredient's destination parent is ingredientParent.
				ingredientController2.Reset(this.ingredientDropCollider, this.eggYorkDropPosition.position, new Vector3(0f, 0f, 0f), this.ingredientParent);
				ingredientController2.useDraggingRotation = false;
				ingredientController2.draggingDistancePercentage = 0.9f;
				this.mainCameraController.SwitchPhysicsRaycaster(true);
				while (!ingredientController2.isDroppedToCollider)
				{
					yield return null;
				}
				this.mainCameraController.SwitchPhysicsRaycaster(false);
				yield return new WaitForSeconds(0.5f);
				// The result tweens use the ingredient's own drop duration, so they play for the
				// same length of time as the pour.
				float num = ingredientController2.ingredientDropDuration;
				// The value must have at least four '|' fields: a resource name, then position,
				// rotation and scale. Each of the last three is a space-separated from/to pair,
				// and an empty field skips that tween. For example, "R|A B||C D" tweens position
				// A→B and scale C→D, with no rotation tween.
				string value = this.cookingStepData.GetActionData(this.currentActionIndex).GetValue("ingredient" + i + "_result");
				if (value != null)
				{
					string[] array = value.Split(new char[]
					{
						'|'
					});
					DebugLogger.Log("ingredientResult = " + array[0], null);
					Transform trans = CommonFunctions.InstantiateResourceAtDefaultPosition(this.resourceIngredientResultDir + array[0]);
					trans.parent = this.ingredientParent;
					if (!string.IsNullOrEmpty(array[1]))
					{
						string[] array2 = array[1].Split(new char[]
						{
							' '
						});
						trans.gameObject.AddComponent<LDFWTweenPosition>().Init(array2[0].ParseToVector3(), array2[1].ParseToVector3(), num, 0f, true);
					}
					if (!string.IsNullOrEmpty(array[2]))
					{
						string[] array3 = array[2].Split(new char[]
						{
							' '
						});
						trans.gameObject.AddComponent<LDFWTweenRotation>().Init(array3[0].ParseToVector3(), array3[1].ParseToVector3(), num, 0f, true);
					}
					if (!string.IsNullOrEmpty(array[3]))
					{
						string[] array4 = array[3].Split(new char[]
						{
							' '
						});
						trans.gameObject.AddComponent<LDFWTweenScale>().Init(array4[0].ParseToVector3(), array4[1].ParseToVector3(), num, 0f, true);
					}
				}
				while (!ingredientController2.isAddingIngredientFinished)
				{
					yield return new WaitForSeconds(0.5f);
				}
				// The returned duration is ignored here. A fixed 1 s wait covers the 0.5 s exit
				// before the next ingredient starts.
				this.MoveIngredientOutOfView(ingredientObj, new Vector3(0f, 0.5f, 0f), 0.5f);
				yield return new WaitForSeconds(1f);
			}
			yield break;
		}

		/// <summary>
		/// Follows the same key-numbering and result format as OtherIngredient, using condimentN,
		/// condimentN_voice and condimentN_result. The difference is that the result tweens follow
		/// the drag progress instead of playing over time. The drop collider stays enabled for the
		/// whole loop.
		/// </summary>
		private IEnumerator AddCondiments()
		{
			this.condimentDropCollider.enabled = true;
			for (int i = 0; !string.IsNullOrEmpty(this.cookingStepData.GetActionData(this.currentActionIndex).GetValue("condiment" + i)); i++)
			{
				Transform condimentObj = CommonFunctions.InstantiateResourceAtDefaultPosition(this.resourceCondimentDir + this.cookingStepData.GetActionData(this.currentActionIndex).GetValue("condiment" + i));
				condimentObj.parent = this.generalParent;
				condimentObj.gameObject.AddComponent<LDFWTweenPosition>().Init(new Vector3(-0.758f, 0.723f, 0.555f), new Vector3(-0.356f, 0.613f, 0.371f), 0.5f, 0f, true);
				SoundManager.Instance.PlaySound("03006", 0f, true, false, false);
				SoundManager.Instance.PlayVoice(this.cookingStepData.GetActionData(this.currentActionIndex).GetValue("condiment" + i + "_voice"), 0f, false, false);
				yield return new WaitForSeconds(0.5f);
				CondimentIngredientBaseV2 condimentController = condimentObj.GetComponent<CondimentIngredientBaseV2>();
				condimentController.targetColliderList = new Collider[]
				{
					this.condimentDropCollider
				};
				condimentController.autoDestroy = true;
				condimentController.draggingCircleRadius = 0.13f;
				List<LDFWTweenBase> tweenerList = new List<LDFWTweenBase>();
				string value = this.cookingStepData.GetActionData(this.currentActionIndex).GetValue("condiment" + i + "_result");
				if (value != null)
				{
					string[] array = value.Split(new char[]
					{
						'|'
					});
					DebugLogger.Log("ingredientResult = " + array[0], null);
					Transform trans = CommonFunctions.InstantiateResourceAtDefaultPosition(this.resourceIngredientResultDir + array[0]);
					trans.parent = this.ingredientParent;
					if (!string.IsNullOrEmpty(array[1]))
					{
						string[] array2 = array[1].Split(new char[]
						{
							' '
						});
						// The 2 s duration is nominal. Each frame, the loop below sets these
						// tweens directly to the condiment's pour progress.
						tweenerList.Add(trans.gameObject.AddComponent<LDFWTweenPosition>().Init(array2[0].ParseToVector3(), array2[1].ParseToVector3(), 2f, 0f, true));
					}
					if (!string.IsNullOrEmpty(array[2]))
					{
						string[] array3 = array[2].Split(new char[]
						{
							' '
						});
						tweenerList.Add(trans.gameObject.AddComponent<LDFWTweenRotation>().Init(array3[0].ParseToVector3(), array3[1].ParseToVector3(), 2f, 0f, true));
					}
					if (!string.IsNullOrEmpty(array[3]))
					{
						string[] array4 = array[3].Split(new char[]
						{
							' '
						});
						tweenerList.Add(trans.gameObject.AddComponent<LDFWTweenScale>().Init(array4[0].ParseToVector3(), array4[1].ParseToVector3(), 2f, 0f, true));
					}
				}
				this.mainCameraController.SwitchPhysicsRaycaster(true);
				condimentController.canDrag = true;
				condimentController.distanceToCameraMultiplier = 0.85f;
				// The condiment is created with autoDestroy, so this loop ends once it destroys
				// itself after being poured out.
				while (condimentController != null)
				{
					foreach (LDFWTweenBase ldfwtweenBase in tweenerList)
					{
						ldfwtweenBase.SetToPercentagePoint(condimentController.GetCurrentProgress());
					}
					yield return null;
				}
				this.mainCameraController.SwitchPhysicsRaycaster(false);
			}
			this.condimentDropCollider.enabled = false;
			yield break;
		}

		/// <summary>
		/// Slides the stirrer in and down, then builds a liquid surface under resultParent. The
		/// surface and the ingredients are tweened by the stirring progress from 0 to 1. As the
		/// surface forms, ingredientParent is flattened to zero height, lowered 0.1 and spun 720°
		/// about y.
		/// </summary>
		private IEnumerator Stir()
		{
			yield return new WaitForSeconds(this.mainCameraController.MoveToStirCamera(0.5f));
			this.stirInputDetectorCollider.enabled = true;
			this.stirrerParent.localPosition = new Vector3(-0.382f, 0.833f, 0.465f);
			this.stirrerParent.gameObject.SetActive(true);
			this.stirrerParent.gameObject.AddComponent<LDFWTweenPosition>().InitAutoDestroyComponent(this.stirrerParent.localPosition, new Vector3(-0.108f, 0.833f, 0.465f), 0.5f, 0f, true, true);
			yield return new WaitForSeconds(0.5f);
			this.stirrerParent.gameObject.AddComponent<LDFWTweenPosition>().InitAutoDestroyComponent(this.stirrerParent.localPosition, new Vector3(-0.108f, 0.671f, 0.465f), 0.5f, 0f, true, true);
			yield return new WaitForSeconds(0.5f);
			// The result value uses the same four-field format as the ingredient results. Here
			// fields 1 to 3 must all be present. colorTween and alphaTween each hold two '|'
			// fields, a from value and a to value.
			float num = this.cookingStepData.GetActionData(this.currentActionIndex).GetValue("duration").ToFloat();
			string[] value = this.cookingStepData.GetActionData(this.currentActionIndex).GetValue("result").Split(new char[]
			{
				'|'
			});
			Transform trans = CommonFunctions.InstantiateResourceAtDefaultPosition("KitchenScene/Ingredients/CommonIngredientCircleSurface");
			trans.parent = this.resultParent;
			Material mat = Resources.Load("KitchenScene/Ingredients/VertexLiquidSurfaceMat") as Material;
			trans.GetComponent<MeshRenderer>().material = mat;
			// Reading MeshRenderer.material creates a per-object copy, so this color and the later
			// tweens do not change the shared loaded material.
			trans.GetComponent<MeshRenderer>().material.SetColor("_Color1", Color.white);
			List<LDFWTweenBase> tweenerList = new List<LDFWTweenBase>();
			string[] array = value[1].Split(new char[]
			{
				' '
			});
			tweenerList.Add(trans.gameObject.AddComponent<LDFWTweenPosition>().Init(array[0].ParseToVector3(), array[1].ParseToVector3(), num, 0f, false));
			array = value[2].Split(new char[]
			{
				' '
			});
			tweenerList.Add(trans.gameObject.AddComponent<LDFWTweenRotation>().Init(array[0].ParseToVector3(), array[1].ParseToVector3(), num, 0f, false));
			array = value[3].Split(new char[]
			{
				' '
			});
			tweenerList.Add(trans.gameObject.AddComponent<LDFWTweenScale>().Init(array[0].ParseToVector3(), array[1].ParseToVector3(), num, 0f, false));
			string[] array2 = this.cookingStepData.GetActionData(this.currentActionIndex).GetValue("colorTween").Split(new char[]
			{
				'|'
			});
			string[] array3 = this.cookingStepData.GetActionData(this.currentActionIndex).GetValue("alphaTween").Split(new char[]
			{
				'|'
			});
			LDFWTweenColor colorTweener = trans.gameObject.AddComponent<LDFWTweenColor>().Init(array2[0].ParseToVector3(), array2[1].ParseToVector3(), num, 0f, false) as LDFWTweenColor;
			colorTweener.useShader = true;
			colorTweener.shaderColorKey = "_Color";
			tweenerList.Add(colorTweener);
			LDFWTweenMaterialFloat alphaTweener = trans.gameObject.AddComponent<LDFWTweenMaterialFloat>().Init(Vector3.one * float.Parse(array3[0]), Vector3.one * float.Parse(array3[1]), num, 0f, false) as LDFWTweenMaterialFloat;
			alphaTweener.shaderFloatKey = "_alpha";
			tweenerList.Add(alphaTweener);
			// Example: a local scale of (1,1,1) tweens to (1,0,1), so the ingredients flatten as
			// the stirring progresses.
			tweenerList.Add(this.ingredientParent.gameObject.AddComponent<LDFWTweenScale>().Init(this.ingredientParent.localScale, this.ingredientParent.localScale - new Vector3(0f, this.ingredientParent.localScale.y, 0f), num, 0f, false));
			tweenerList.Add(this.ingredientParent.gameObject.AddComponent<LDFWTweenPosition>().Init(this.ingredientParent.localPosition, this.ingredientParent.localPosition - new Vector3(0f, 0.1f, 0f), num, 0f, false));
			tweenerList.Add(this.ingredientParent.gameObject.AddComponent<LDFWTweenRotation>().Init(this.ingredientParent.localEulerAngles, this.ingredientParent.localEulerAngles + new Vector3(0f, 720f, 0f), num, 0f, false));
			// The rigidbodies are made kinematic so physics does not move the ingredients while
			// their parent is being tweened.
			this.RemoveIngredientRigidbody();
			StirStepInputDetector stirStepInputDetector = this.stirInputDetectorCollider.GetComponent<StirStepInputDetector>();
			stirStepInputDetector.Init(num);
			stirStepInputDetector.SetRadiu(0.083f);
			stirStepInputDetector.SetTargetResult(this.stirrerParent.GetChild(0));
			ProgressBarController progressBarController = (BaseUICanvasController.CurrentCanvasController as KitchenSceneUICanvasController).progressPanelController.InitProgressBar(new Vector2(-459f, -396f));
			// Only colliders on direct children of ingredientParent are switched off, before
			// raycasting is enabled.
			for (int i = 0; i < this.ingredientParent.childCount; i++)
			{
				if (this.ingredientParent.GetChild(i).GetComponent<Collider>() != null)
				{
					this.ingredientParent.GetChild(i).GetComponent<Collider>().enabled = false;
				}
			}
			this.mainCameraController.SwitchPhysicsRaycaster(true);
			this.uiCanvasController.indicationPanelController.StartCircleIndication(this.mainCameraController.camera.WorldToScreenPoint(this.stirIndicationPosition.position), new Vector3(0f, 180f, 0f), Vector3.one * 2f, true, true);
			// Every tween is set each frame to the same progress value as the progress bar. Null
			// entries are skipped.
			while (stirStepInputDetector.Progress < 1f)
			{
				foreach (LDFWTweenBase ldfwtweenBase in tweenerList)
				{
					if (ldfwtweenBase != null)
					{
						ldfwtweenBase.SetToPercentagePoint(stirStepInputDetector.Progress);
					}
				}
				progressBarController.SetPercentage(stirStepInputDetector.Progress);
				yield return null;
			}
			progressBarController.Hide(0.5f);
			// After the bar starts hiding, the method waits for the player to release the drag
			// before it clears the hint and turns input off.
			while (stirStepInputDetector.isDragging)
			{
				yield return null;
			}
			this.uiCanvasController.indicationPanelController.StopAllIndications();
			this.mainCameraController.SwitchPhysicsRaycaster(false);
			this.stirInputDetectorCollider.enabled = false;
			DebugLogger.Log("Stir finished", null);
			yield break;
		}

		private IEnumerator WaitStep()
		{
			// Waits for the action's "time" value, converted to seconds with ToFloat.
			yield return new WaitForSeconds(this.cookingStepData.GetActionData(this.currentActionIndex).GetValue("time").ToFloat());
			yield break;
		}

		/// <summary>
		/// Reuses the LDFWTweenPosition that must already be on the object and offsets it from its
		/// current local position. It returns the duration so callers can wait for exactly that
		/// long.
		/// </summary>
		private float MoveIngredientOutOfView(Transform trans, Vector3 offset, float time = 0.5f)
		{
			trans.GetComponent<LDFWTweenPosition>().Init(trans.localPosition, trans.localPosition + offset, time, 0f, true);
			return time;
		}

		/// <summary>
		/// Moves the object along a fixed path from an off-screen point to a point near the bowl
		/// over 0.5 s. It returns that time for the caller to wait on.
		/// </summary>
		private float MoveIngredientIntoView(Transform trans)
		{
			float result = 0.5f;
			trans.GetComponent<LDFWTweenPosition>().Init(new Vector3(-0.758f, 0.723f, 0.555f), new Vector3(-0.358f, 0.675f, 0.476f), result, 0f, true);
			return result;
		}

		/// <summary>
		/// Only direct children of ingredientParent are affected.
		/// </summary>
		private void RemoveIngredientRigidbody()
		{
			for (int i = 0; i < this.ingredientParent.childCount; i++)
			{
				Rigidbody component = this.ingredientParent.GetChild(i).GetComponent<Rigidbody>();
				if (component != null)
				{
					component.isKinematic = true;
				}
			}
		}

		/// <summary>
		/// Plays the container's parent position tween forward when state is true and in reverse
		/// when it is false. The same sound plays in both cases.
		/// </summary>
		private void SwitchContainer(bool state)
		{
			if (state)
			{
				this.containerModel.parent.gameObject.GetComponent<LDFWTweenPosition>().Play();
			}
			else
			{
				this.containerModel.parent.gameObject.GetComponent<LDFWTweenPosition>().PlayReverse();
			}
			SoundManager.Instance.PlaySound("03006", 0f, true, false, false);
		}

		/// <summary>
		/// Waits for as long as the camera move takes, as reported by the camera controller.
		/// </summary>
		private IEnumerator MoveToFilterFlourCamera()
		{
			yield return new WaitForSeconds(this.mainCameraController.MoveToStirFilterCamera(0.5f));
			yield break;
		}

		/// <summary>
		/// Reached through the "MoveToAddIngredientCamera" action name, and waits for the zoom-in
		/// camera move to finish.
		/// </summary>
		private IEnumerator MoveToAddIngredientCamera()
		{
			yield return new WaitForSeconds(this.mainCameraController.MoveToStirFilterZoomInCamera(0.5f));
			yield break;
		}
	}
}
