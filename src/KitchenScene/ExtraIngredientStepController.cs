/*
 * Runs the extra-ingredient stage of the kitchen cooking flow for egg tarts and pizzas.
 * StartStepProcedure first builds the step's action list from generated step data, mapping each
 * action's method name to one of this class's coroutines, and only then hands control to the base
 * procedure. LoadResultTransform has to run before the ingredient coroutines, because it places
 * the egg-tart pastries with colliders, or the pizza base, under resultParent, and those
 * coroutines read resultPastryColliderList or resultParent's first child. Each ingredient
 * coroutine opens the UI panel, reacts to drops in a callback, waits until its goal is met, and
 * stores the finished dessert in cachedTransform.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BakingCommon;
using LDFW.Tweener;
using UnityEngine;

namespace KitchenScene
{
	public class ExtraIngredientStepController : CookingStepController
	{
		/// <summary>
		/// Runs the base Awake first, then registers two scene objects in hiddenObjects and caches
		/// GeneralParent and its ResultParent child, under which every result model is placed; if
		/// GeneralParent is missing, the second Find throws.
		/// </summary>
		protected void Awake()
		{
			base.Awake();
			base.hiddenObjects.Add(GameObject.Find("SceneObjects/zhuanpan"));
			base.hiddenObjects.Add(GameObject.Find("SceneObjects/QMHBW@9DJ_dianfegnshan"));
			this.generalParent = base.transform.Find("GeneralParent");
			this.resultParent = this.generalParent.Find("ResultParent");
		}

		public override void SwitchCamera()
		{
			// Dessert types other than these four leave the camera unchanged.
			switch (GlobalGameState.currentDessertType)
			{
			case DessertType.EggTart:
				this.mainCameraController.MoveToEggTartExtraIngredientCamera(0.5f);
				break;
			case DessertType.Cake:
				this.mainCameraController.MoveToCakeExtraIngredientCamera(0.5f);
				break;
			case DessertType.Pizza:
				this.mainCameraController.MoveToPizzaExtraIngredientCamera(0.5f);
				break;
			case DessertType.Cookie:
				this.mainCameraController.MoveToCookieExtraIngredient(0.5f);
				break;
			}
		}

		public override IEnumerator StartStepProcedure(Action start, Action end, Action callBack)
		{
			// The action list must be built before the base procedure starts, so the step data is
			// loaded first and awaited to completion.
			yield return this.StartCoroutine(this.LoadActionData());
			yield return this.StartCoroutine(base.StartStepProcedure(start, end, callBack));
			yield break;
		}

		private IEnumerator LoadActionData()
		{
			// Step data is regenerated on every run, so actions from a previous run never carry
			// over.
			this.cookingStepData = ExtraIngredientDataGenerator.GenerateExtraIngredientStepData();
			this.cookingStepData.Init();
			base.stepActionList = new List<CookingStepController.StepActionDelegate>();
			using (List<CookingStepActionData>.Enumerator enumerator = this.cookingStepData.actionListData.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					CookingStepActionData actionData = enumerator.Current;
					string methodName = actionData.methodName;
					if (methodName != null)
					{
						// Method names map to delegates as follows: LoadCookingResult to
						// LoadResultTransform, PizzaExtraIngredients and EggTartExtraIngredients
						// to their step coroutines; an ExtraIngredients entry is matched but adds
						// no delegate and logs nothing, while a null or any other name is logged
						// as an error and skipped.
						if (!(methodName == "LoadCookingResult"))
						{
							if (!(methodName == "ExtraIngredients"))
							{
								if (!(methodName == "PizzaExtraIngredients"))
								{
									if (!(methodName == "EggTartExtraIngredients"))
									{
										DebugLogger.LogError("Unrecognized method: " + actionData.methodName, null);
									}
									else
									{
										base.stepActionList.Add(new CookingStepController.StepActionDelegate(this.AddEggTartExtraIngredientStep));
									}
								}
								else
								{
									base.stepActionList.Add(new CookingStepController.StepActionDelegate(this.AddPizzaExtraIngredientStep));
								}
							}
						}
						else
						{
							base.stepActionList.Add(new CookingStepController.StepActionDelegate(this.LoadResultTransform));
						}
					}
					else
					{
						DebugLogger.LogError("Unrecognized method: " + actionData.methodName, null);
					}
				}
			}
			yield return null;
			yield break;
		}

		private IEnumerator LoadResultTransform()
		{
			// Recreated here so each pastry gets one fresh, empty tween list per run.
			this.resultIngredientTweenList = new List<List<LDFWTweenBase>>();
			CookingController cookingController = ((KitchenSceneGameManager)BaseGameManager.CurrentGameManager).cookingProcessController.GetComponent<CookingController>();
			Transform resultTransform = null;
			if (GlobalGameState.currentDessertType == DessertType.EggTart)
			{
				if (resultTransform == null)
				{
					resultTransform = CommonFunctions.InstantiateResourceAtDefaultPosition("KitchenScene/EggTartStep/EggTartResult");
				}
				string[] eggTartColliderInitialPositionList = new string[]
				{
					"0,0.214,0.168",
					"-0.158,0.214,0.085",
					"-0.139,0.214,-0.09",
					"0.019,0.214,-0.157",
					"0.148,0.214,-0.056",
					"0.148,0.214,0.095"
				};
				// Sized from the prefab's child count, so there is one collider slot per pastry.
				this.resultPastryColliderList = new Collider[resultTransform.childCount];
				int total = resultTransform.childCount;
				int i;
				for (i = 0; i < total; i++)
				{
					// Index 0 is read every time because reparenting the child removes it from
					// resultTransform, so the next pastry moves into slot 0.
					Transform ingredientChild = resultTransform.GetChild(0);
					ingredientChild.parent = this.resultParent;
					// Relies on the prefab having at most six children, one per position string;
					// pastry i takes the i-th entry, e.g. the first lands at (0, 0.214, 0.168).
					ingredientChild.localPosition = eggTartColliderInitialPositionList[i].ParseToVector3();
					ingredientChild.localScale = Vector3.one * 0.9f;
					ingredientChild.localEulerAngles = Vector3.zero;
					BoxCollider boxCollider = ingredientChild.gameObject.AddComponent<BoxCollider>();
					boxCollider.center = new Vector3(0f, 0.0317f, 0f);
					boxCollider.size = new Vector3(0.153f, 0.253f, 0.153f);
					this.resultPastryColliderList[i] = boxCollider;
					this.resultIngredientTweenList.Add(new List<LDFWTweenBase>());
					// Waits one frame per pastry, so placing six pastries spans six frames.
					yield return null;
				}
			}
			else if (GlobalGameState.currentDessertType == DessertType.Pizza)
			{
				// The pizza base becomes resultParent's first child, which
				// AddPizzaExtraIngredientStep later reads as the base.
				resultTransform = CommonFunctions.InstantiateResourceAtDefaultPosition("KitchenScene/Ingredients/PizzaResult");
				resultTransform.SetParent(this.resultParent);
				resultTransform.localScale = Vector3.one * 2f;
				resultTransform.localPosition = new Vector3(0f, 0.215f, 0f);
				resultTransform.localEulerAngles = Vector3.zero;
			}
			yield break;
		}

		/// <summary>
		/// Unlike LoadResultTransform, this version takes the result from the cooking controller
		/// and falls back to a test prefab only when none exists. It sizes the collider array from
		/// the six position strings and uses a 0.053-high box. It also appends to
		/// resultIngredientTweenList without creating it, so that list must already exist.
		/// </summary>
		private IEnumerator LoadEggTartResultTransform()
		{
			CookingController cookingController = ((KitchenSceneGameManager)BaseGameManager.CurrentGameManager).cookingProcessController.GetComponent<CookingController>();
			Transform resultTransform = cookingController.GetStepResultTransform();
			if (resultTransform == null)
			{
				resultTransform = CommonFunctions.InstantiateResourceAtDefaultPosition("KitchenScene/Test/EggTartResult");
			}
			string[] eggTartColliderInitialPositionList = new string[]
			{
				"0,0.214,0.168",
				"-0.158,0.214,0.085",
				"-0.139,0.214,-0.09",
				"0.019,0.214,-0.157",
				"0.148,0.214,-0.056",
				"0.148,0.214,0.095"
			};
			this.resultPastryColliderList = new Collider[eggTartColliderInitialPositionList.Length];
			int total = resultTransform.childCount;
			int i;
			for (i = 0; i < total; i++)
			{
				Transform ingredientChild = resultTransform.GetChild(0);
				ingredientChild.parent = this.resultParent;
				ingredientChild.localPosition = eggTartColliderInitialPositionList[i].ParseToVector3();
				ingredientChild.localScale = Vector3.one * 0.9f;
				ingredientChild.localEulerAngles = Vector3.zero;
				BoxCollider boxCollider = ingredientChild.gameObject.AddComponent<BoxCollider>();
				boxCollider.center = new Vector3(0f, 0.0317f, 0f);
				boxCollider.size = new Vector3(0.153f, 0.053f, 0.153f);
				this.resultPastryColliderList[i] = boxCollider;
				this.resultIngredientTweenList.Add(new List<LDFWTweenBase>());
				yield return null;
			}
			yield break;
		}

		private IEnumerator AddEggTartExtraIngredientStep()
		{
			yield return null;
			// The action data is indexed by the base's currentActionIndex, so it must line up with
			// the delegate list built in LoadActionData.
			CookingStepActionData actionData = this.cookingStepData.actionListData[this.currentActionIndex];
			string ingredientSource = actionData.GetValue("ingredientSourceLocation");
			int ingredientCount = int.Parse(actionData.GetValue("ingredientCount"));
			int enabledColliderCount = this.GetEnabledColliderCount();
			// Resource paths are the source location plus an index, e.g. with ingredientCount 3
			// and source "X/" the paths are "X/0", "X/1" and "X/2".
			string[] ingredientSourceList = new string[ingredientCount];
			for (int i = 0; i < ingredientCount; i++)
			{
				ingredientSourceList[i] = ingredientSource + i.ToString();
			}
			ExtraIngredientPanelController extraIngredientController = ((KitchenSceneUICanvasController)BaseUICanvasController.CurrentCanvasController).extraIngredientPanelController;
			// Each pastry's first child gets its own copied material before the shader is swapped,
			// so the change does not reach other renderers that share the original material.
			foreach (Collider collider in this.resultPastryColliderList)
			{
				MeshRenderer meshRenderer = collider.transform.GetChild(0).GetComponent<MeshRenderer>();
				Material editableMaterial = UnityEngine.Object.Instantiate<Material>(meshRenderer.material);
				editableMaterial.shader = Shader.Find("Talmenix/Unlit/Texture");
				meshRenderer.material = editableMaterial;
			}
			int extraCount = 0;
			// The callback runs once per ingredient dropped onto pastry collider colliderIndex;
			// extraCount and enabledColliderCount are captured locals that the wait loop below
			// also reads.
			extraIngredientController.LoadIngredients(ingredientSourceList, ingredientCount, this.resultPastryColliderList, false, null, delegate(Transform ingredientTransform, int colliderIndex, int ingredientIndex, Transform effectJoint)
			{
				// Caps the step at six placed ingredients, matching the six pastry positions; any
				// drop after that is destroyed and ignored.
				if (extraCount == 6)
				{
					UnityEngine.Object.Destroy(ingredientTransform.gameObject);
					return;
				}
				extraCount++;
				// Disabling the collider means this pastry no longer counts as enabled; the
				// recount below is what lets the wait loop finish.
				this.resultPastryColliderList[colliderIndex].enabled = false;
				enabledColliderCount = this.GetEnabledColliderCount();
				Transform effectJoint2 = CommonFunctions.InstantiateResourceAtDefaultPosition(ingredientSourceList[ingredientIndex] + "_Result");
				Transform resultParentTransform = this.resultPastryColliderList[colliderIndex].transform;
				ExtraIngredientModelTransformController modelTransformController = ingredientTransform.GetComponent<ExtraIngredientModelTransformController>();
				Animator animator = ingredientTransform.GetChild(0).GetComponent<Animator>();
				ingredientTransform.parent = resultParentTransform;
				ingredientTransform.localPosition = actionData.GetValue("ingredientLocalPosition").ParseToVector3();
				ingredientTransform.localScale = actionData.GetValue("ingredientLocalScale").ParseToVector3();
				ingredientTransform.localEulerAngles = actionData.GetValue("ingredientLocalRotation").ParseToVector3();
				animator.SetTrigger("pour");
				// The 2-second empty tween only carries timed events: at 0.2 the effect and sound
				// start, at 0.6 the effect stops and detaches, at 0.8 the animator puts the
				// ingredient back, and at 0.98 it rises 0.9 units and its object is destroyed.
				LDFWTweenEmpty pourTween = ingredientTransform.gameObject.AddComponent<LDFWTweenEmpty>().Init(Vector3.zero, Vector3.zero, 2f, 0f, false) as LDFWTweenEmpty;
				pourTween.SetTargetEventList(new LDFWTweenEmptyEvent[]
				{
					new LDFWTweenEmptyEvent(0.2f, delegate
					{
						modelTransformController.PlayEffect(0f);
						Singleton<SoundManager>.Instance.PlaySound("03014", 0f, true, false, false);
					}),
					new LDFWTweenEmptyEvent(0.6f, delegate
					{
						modelTransformController.StopEffect();
						modelTransformController.DetachEffect();
					}),
					new LDFWTweenEmptyEvent(0.8f, delegate
					{
						animator.SetTrigger("putback");
					}),
					new LDFWTweenEmptyEvent(0.98f, delegate
					{
						ingredientTransform.gameObject.AddComponent<LDFWTweenPosition>().InitAutoDestroyGO(ingredientTransform.localPosition, ingredientTransform.localPosition + new Vector3(0f, 0.9f, 0f), 1f, 0f, true, false);
						Singleton<SoundManager>.Instance.PlaySound("03006", 0f, true, false, false);
					})
				});
				pourTween.Play();
				Debug.Log(effectJoint2.name);
				effectJoint2.parent = resultParentTransform;
				// The result model is parented to the same pastry and posed from the action data's
				// result values.
				effectJoint2.localPosition = actionData.GetValue("resultLocalPosition").ParseToVector3();
				effectJoint2.localScale = actionData.GetValue("resultLocalScale").ParseToVector3();
				effectJoint2.localEulerAngles = actionData.GetValue("resultLocalRotation").ParseToVector3();
				string resultTweenPosition = actionData.GetValue("resultTweenPosition");
				string resultTweenScale = actionData.GetValue("resultTweenScale");
				string resultTweenRotation = actionData.GetValue("resultTweenRotation");
				// Each tween value holds two vectors separated by a space, from and to, e.g.
				// "0,0,0 0,0.1,0" moves from the origin to 0.1 up; each tween runs 0.5 after a
				// delay of 1.
				if (!string.IsNullOrEmpty(resultTweenPosition))
				{
					string[] values = resultTweenPosition.Split(new char[]
					{
						' '
					});
					effectJoint2.gameObject.AddComponent<LDFWTweenPosition>().InitAutoDestroyComponent(values[0].ParseToVector3(), values[1].ParseToVector3(), 0.5f, 1f, true, false);
				}
				if (!string.IsNullOrEmpty(resultTweenScale))
				{
					string[] values2 = resultTweenScale.Split(new char[]
					{
						' '
					});
					effectJoint2.gameObject.AddComponent<LDFWTweenScale>().InitAutoDestroyComponent(values2[0].ParseToVector3(), values2[1].ParseToVector3(), 0.5f, 1f, true, false);
				}
				if (!string.IsNullOrEmpty(resultTweenRotation))
				{
					string[] values3 = resultTweenRotation.Split(new char[]
					{
						' '
					});
					effectJoint2.gameObject.AddComponent<LDFWTweenRotation>().InitAutoDestroyComponent(values3[0].ParseToVector3(), values3[1].ParseToVector3(), 0.5f, 1f, true, false);
				}
				// Reopens the panel for the next ingredient only while fewer than six have been
				// placed.
				if (extraCount < 6)
				{
					extraIngredientController.OpenPanel(0.2f);
					extraIngredientController.SwitchUserOperationFlagExcept(-1, true);
				}
			}, null, true);
			this.mainCameraController.SwitchPhysicsRaycaster(true);
			extraIngredientController.OpenPanel(0.2f);
			// Polls each frame until every pastry collider has been disabled by the callback.
			while (enabledColliderCount > 0)
			{
				yield return null;
			}
			extraIngredientController.ClosePanel(0.2f);
			this.mainCameraController.SwitchPhysicsRaycaster(false);
			// The two-second wait matches the length of the last pour tween.
			yield return new WaitForSeconds(2f);
			// The root starts at resultParent's origin and is then detached to the scene root,
			// keeping that world pose before the children move under it.
			Transform result = new GameObject(GlobalGameState.dessertResultName).transform;
			result.SetParent(this.resultParent);
			result.localPosition = Vector3.zero;
			result.localScale = Vector3.one;
			result.localEulerAngles = Vector3.zero;
			result.SetParent(null);
			// Reads index 0 each time because each reparent shrinks resultParent's child list.
			while (this.resultParent.childCount > 0)
			{
				this.resultParent.GetChild(0).SetParent(result);
			}
			base.cachedTransform = result;
			extraIngredientController.DisableAllExtraIngreidnentElements();
			extraIngredientController.ClosePanel(0.2f);
			yield return new WaitForSeconds(2f);
			yield break;
		}

		private IEnumerator AddPizzaExtraIngredientStep()
		{
			ExtraIngredientPanelController extraIngredientController = ((KitchenSceneUICanvasController)BaseUICanvasController.CurrentCanvasController).extraIngredientPanelController;
			int fruitIngredientCount = 7;
			string fruitSource = "KitchenScene/ExtraIngredientStep/Fruit/";
			this.mainCameraController.MoveToPizzaExtraIngredientCamera(0.5f);
			Transform currentExtraIngredientResult = null;
			// Child 0 is the pizza base placed by LoadResultTransform, so that step must have run
			// first.
			Transform pizzaBase = this.resultParent.GetChild(0);
			string[] fruitList = CommonFunctions.GetPizzaFruitList();
			for (int i = 0; i < fruitList.Length; i++)
			{
				fruitList[i] = fruitSource + fruitList[i];
			}
			// Lifting the collider centre to 0.3 raises the single drop target, which is all of
			// resultParent, above the pizza surface.
			this.resultParent.GetComponent<BoxCollider>().center = new Vector3(0f, 0.3f, 0f);
			extraIngredientController.LoadIngredients(fruitList, fruitIngredientCount, new Collider[]
			{
				this.resultParent.GetComponent<Collider>()
			}, true, null, delegate(Transform ingredientTransform, int colliderIndex, int elementIndex, Transform effectJoint)
			{
				// Only the latest chosen fruit is kept: a new drop destroys the previous result
				// before creating its own.
				if (currentExtraIngredientResult != null)
				{
					UnityEngine.Object.Destroy(currentExtraIngredientResult.gameObject);
				}
				ingredientTransform.localScale = Vector3.one;
				currentExtraIngredientResult = CommonFunctions.InstantiateResourceAtDefaultPosition(fruitList[elementIndex] + "_Pizza_Result").transform;
				if (currentExtraIngredientResult != null)
				{
					currentExtraIngredientResult.SetParent(this.resultParent);
					// The result starts 0.3 above the base in world space and slides down onto it
					// over 0.2; the dragged ingredient itself is always destroyed.
					currentExtraIngredientResult.position = pizzaBase.position + new Vector3(0f, 0.3f, 0f);
					currentExtraIngredientResult.localScale = Vector3.one * 2f;
					currentExtraIngredientResult.localEulerAngles = Vector3.zero;
					currentExtraIngredientResult.gameObject.AddComponent<LDFWTweenWorldPosition>().Init(currentExtraIngredientResult.position, pizzaBase.position, 0.2f, 0f, true);
					Singleton<SoundManager>.Instance.PlaySound("08003", 0f, true, false, false);
				}
				UnityEngine.Object.Destroy(ingredientTransform.gameObject);
			}, null, true);
			yield return new WaitForSeconds(0.5f);
			extraIngredientController.OpenPanel(0.2f);
			// Waits until the first fruit has been chosen.
			while (currentExtraIngredientResult == null)
			{
				yield return null;
			}
			extraIngredientController.ClosePanel(0.2f);
			yield return new WaitForSeconds(1.5f);
			int childIndex = 0;
			// Moves result child k under pizza base child k, e.g. a result with three children
			// fills base children 0, 1 and 2, so the base needs at least as many children as the
			// result.
			while (currentExtraIngredientResult.childCount > 0)
			{
				currentExtraIngredientResult.GetChild(0).SetParent(pizzaBase.GetChild(childIndex));
				childIndex++;
			}
			// The wait lasts as long as the value MoveToPizzaDisplayCamera returns.
			yield return new WaitForSeconds(this.mainCameraController.MoveToPizzaDisplayCamera(0.5f));
			// Child 0 is still the pizza base, now holding the fruit pieces; the emptied fruit
			// result is destroyed afterwards.
			base.cachedTransform = this.resultParent.GetChild(0);
			UnityEngine.Object.Destroy(currentExtraIngredientResult.gameObject);
			yield break;
		}

		/// <summary>
		/// Counts the pastries that have not yet received an ingredient, and needs
		/// resultPastryColliderList to be set by the egg-tart placement first.
		/// </summary>
		private int GetEnabledColliderCount()
		{
			int enabledColliderCount = 0;
			foreach (Collider collider in this.resultPastryColliderList)
			{
				if (collider.enabled)
				{
					enabledColliderCount++;
				}
			}
			return enabledColliderCount;
		}

		public CookingStepData cookingStepData;

		public Transform generalParent;

		public Transform resultParent;

		/// <summary>
		/// One collider per egg-tart pastry, indexed by position slot; a disabled entry marks a
		/// pastry that already has its ingredient.
		/// </summary>
		private Collider[] resultPastryColliderList;

		/// <summary>
		/// Holds one list per pastry, created empty during placement.
		/// </summary>
		private List<List<LDFWTweenBase>> resultIngredientTweenList;
	}
}
