/*
 * Runs the pizza-assembly cooking step as one coroutine in three phases: egg wash is brushed onto
 * slices, cheese is dragged out of a container, then the previous step's ingredient plates are
 * tipped onto the base one at a time. Awake finds the scene parts under GeneralParent, Reset hides
 * the egg and cheese pieces, and StartStepProcedure queues MainProcedure for the base class to
 * run. Each phase is driven by callbacks that decrement local counters, which the coroutine polls
 * every half second. Afterwards physics parts are stripped and everything is regrouped under a new
 * hierarchy with a PizzaController.
 */
namespace KitchenScene
{
    using BakingCommon;
    using LDFW.Tweener;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    public class PizzaStepController : CookingStepController
    {
        public PizzaBrushController brushController;
        public PizzaCheeseContainerController cheeseContainerController;
        /// <summary>
        /// Set in Awake by name lookup under GeneralParent; a missing child leaves the field null
        /// and fails later when it is used.
        /// </summary>
        protected Transform generalParent;
        protected Transform pizzaBase;
        protected Transform ingredientParent;
        protected Transform eggParent;
        protected Transform eggBowl;
        protected Transform cheeseParent;
        protected Transform cheeseContainer;
        /// <summary>
        /// Local positions the egg bowl slides between; SwitchCheeseContainer and the ingredient
        /// plate tweens reuse the same pair.
        /// </summary>
        private Vector3 eggBowlStartPosition;
        private Vector3 eggBowlEndPosition;
        /// <summary>
        /// Captured in Reset, so Reset must run before SwitchEggBowl puts the brush back here.
        /// </summary>
        private Vector3 brushInitialPosition;
        /// <summary>
        /// Reset gives every egg slice this name and MainProcedure hands it to the brush, so both
        /// must stay equal.
        /// </summary>
        public string eggName;
        public string cheeseName;

        /// <summary>
        /// Sets defaults on a MonoBehaviour; Unity serialization can replace the public name fields
        /// with inspector values afterwards.
        /// </summary>
        public PizzaStepController()
        {
            this.eggBowlStartPosition = new Vector3(-0.726f, 0.463f, 0.672f);
            this.eggBowlEndPosition = new Vector3(-0.371f, 0.464f, 0.672f);
            this.eggName = "PizzaStepEggGO";
            this.cheeseName = "PizzaStepCheeseGO";
        }

        protected void Awake()
        {
            // Runs the base setup before the child lookups below.
            base.Awake();
            this.generalParent = base.transform.Find("GeneralParent");
            this.pizzaBase = this.generalParent.Find("PizzaBase");
            this.ingredientParent = this.generalParent.Find("IngredientParent");
            this.eggParent = this.generalParent.Find("EggParent");
            this.eggBowl = this.generalParent.Find("EggBowl");
            this.cheeseParent = this.generalParent.Find("CheeseParent");
            this.cheeseContainer = this.generalParent.Find("CheeseContainer");
            // Registers this scene object in the base class's hiddenObjects list.
            base.hiddenObjects.Add(GameObject.Find("SceneObjects/ganmianzhang"));
        }

        /// <summary>
        /// Replaces the action list with MainProcedure alone, then lets the base coroutine run it
        /// with the given callbacks.
        /// </summary>
        public override IEnumerator StartStepProcedure(Action start, Action end, Action callBack)
        {
            base.stepActionList = new List<StepActionDelegate>();
            base.stepActionList.Add(new StepActionDelegate(this.MainProcedure));
            yield return base.StartCoroutine(base.StartStepProcedure(start, end, callBack));
        }

        public override void SwitchCamera()
        {
            this.mainCameraController.MoveToPizzaBrushCamera(0.5f);
        }

        /// <summary>
        /// Puts every egg slice, the egg bowl and the cheese back in the state MainProcedure
        /// expects at its start.
        /// </summary>
        protected override void Reset()
        {
            base.Reset();
            int eggCount = this.eggParent.childCount;
            for (int eggIndex = 0; eggIndex < eggCount; eggIndex++)
            {
                // Alpha 0 keeps each slice invisible until brushing changes its colour.
                this.eggParent.GetChild(eggIndex).GetComponent<MeshRenderer>().material.SetColor("_Color", new Color(1f, 1f, 1f, 0f));
                this.eggParent.GetChild(eggIndex).name = this.eggName;
            }
            this.RandomizeEggs();
            this.eggBowl.localPosition = this.eggBowlStartPosition;
            // The brush collider stays off until the egg bowl tween finishes in SwitchEggBowl.
            this.brushInitialPosition = this.brushController.transform.localPosition;
            this.brushController.GetComponent<Collider>().enabled = false;
            int cheeseCount = this.cheeseParent.childCount;
            for (int cheeseIndex = 0; cheeseIndex < cheeseCount; cheeseIndex++)
            {
                // Each cheese group is renamed so the container controller can match it, and all
                // its slices are hidden until cheese is dropped.
                Transform cheeseGroup = this.cheeseParent.GetChild(cheeseIndex);
                cheeseGroup.name = this.cheeseName;
                for (int sliceIndex = 0; sliceIndex < this.cheeseParent.GetChild(cheeseIndex).childCount; sliceIndex++)
                {
                    cheeseGroup.GetChild(sliceIndex).gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Three phases run in order; each turns the physics raycaster on only while the player
        /// must drag something, and waits for any drag to end before moving on.
        /// </summary>
        private IEnumerator MainProcedure()
        {
            this.SwitchCheeseParent(false);
            this.SwitchPizzaBase(false);
            this.SwitchEggBowl(true);
            this.brushController.eggTransformName = this.eggName;
            int eggSliceCount = this.eggParent.childCount;
            // Truncated to 20 percent: 12 slices give 2.4, so 2, and the step moves on once 10 are
            // brushed; with fewer than 5 slices the value is 0 and all must be brushed.
            int cutTime = (int) (eggSliceCount * 0.2f);
            // The brush calls this once per slice it turns on, lowering the count the loop below
            // polls.
            this.brushController.turnOnEggSliceCallBackAction = () => eggSliceCount--;
            Singleton<SoundManager>.Instance.PlayVoice("v02011", 0f, false, false);
            this.mainCameraController.SwitchPhysicsRaycaster(true);
            while (eggSliceCount > cutTime)
            {
                yield return new WaitForSeconds(0.5f);
            }
            while (this.brushController.isDragging)
            {
                yield return null;
            }
            this.mainCameraController.SwitchPhysicsRaycaster(false);
            // Slices whose collider is still enabled have their colour and scale tweens played.
            for (int touchCount = 0; touchCount < this.eggParent.childCount; touchCount++)
            {
                if (this.eggParent.GetChild(touchCount).GetComponent<Collider>().enabled)
                {
                    this.eggParent.GetChild(touchCount).GetComponent<LDFWTweenColor>().Play();
                    this.eggParent.GetChild(touchCount).GetComponent<LDFWTweenScale>().Play();
                }
            }
            this.SwitchEggBowl(false);
            yield return new WaitForSeconds(0.5f);

            // Cheese phase: the container slides in, its lid opens, and only after two half-second
            // waits does its collider accept drags.
            this.SwitchPizzaBase(true);
            this.SwitchCheeseParent(true);
            this.SwitchCheeseContainer(true);
            Singleton<SoundManager>.Instance.PlayVoice("v02048", 0f, false, false);
            this.cheeseContainerController.cheeseTransformName = this.cheeseName;
            int cheeseLeftCount = this.cheeseParent.childCount;
            // Each cheese group the container turns on lowers this count; the loop ends at zero.
            this.cheeseContainerController.turnOnCheeseCallBackAction = () => cheeseLeftCount--;
            yield return new WaitForSeconds(0.5f);
            this.cheeseContainerController.OpenTop();
            yield return new WaitForSeconds(0.5f);
            this.cheeseContainer.GetComponent<Collider>().enabled = true;
            this.mainCameraController.SwitchPhysicsRaycaster(true);
            while (cheeseLeftCount > 0)
            {
                yield return new WaitForSeconds(0.5f);
            }
            while (this.cheeseContainerController.isDragging)
            {
                yield return null;
            }
            this.SwitchCheeseContainer(false);
            yield return new WaitForSeconds(0.5f);

            this.pizzaBase.GetComponent<Collider>().enabled = true;
            // Takes the previous step's result, or a test prefab when there is none.
            Transform ingredientResult = base.transform.parent.GetComponent<CookingController>().GetStepResultTransform();
            if (ingredientResult == null)
            {
                ingredientResult = CommonFunctions.InstantiateResourceAtDefaultPosition("KitchenScene/Test/PizzaCuttedIngredients");
            }
            ingredientResult.SetParent(base.transform);
            // Plates are taken from the last child backwards, so resultCount is both the loop
            // counter and the index plus one.
            int resultCount = ingredientResult.childCount;
            Vector3 pizzaCenterPosition = this.pizzaBase.position;
            // Extents are already half the size, so scaling by 0.5 gives a quarter: extents of 0.4
            // on x and z scatter pieces within ±0.2 of the base centre.
            Vector3 ingredientDroppingBounds = this.pizzaBase.GetComponent<Collider>().bounds.extents * 0.5f;
            this.ingredientParent.position = pizzaCenterPosition;
            string[] ingredientSoundArray = new string[] { "v02045", "v02046", "v02047" };
            while (resultCount > 0)
            {
                Transform currentIngredientPlate = ingredientResult.GetChild(resultCount - 1);
                currentIngredientPlate.SetParent(this.generalParent);
                PizzaIngredientController ingredientController = null;
                Singleton<SoundManager>.Instance.PlaySound("03006", 0f, true, false, false);
                // Only the last three plates get a voice line: with 5 plates, indices 4 and 3 are
                // silent, then 2, 1 and 0 play the matching array entries.
                if (resultCount <= ingredientSoundArray.Length)
                {
                    Singleton<SoundManager>.Instance.PlayVoice(ingredientSoundArray[resultCount - 1], 0f, false, false);
                }
                // The plate slides in and only gets its PizzaIngredientController when the tween
                // ends, so the loop below waits for that reference.
                LDFWTweenPosition moveAnim = currentIngredientPlate.gameObject.AddComponent<LDFWTweenPosition>().InitWithEndEvent(this.eggBowlStartPosition, this.eggBowlEndPosition + new Vector3(0f, 0f, -0.066f), 0.5f, 0f, delegate {
                    ingredientController = currentIngredientPlate.gameObject.AddComponent<PizzaIngredientController>();
                }, true) as LDFWTweenPosition;
                while (ingredientController == null)
                {
                    yield return new WaitForSeconds(0.5f);
                }
                Rigidbody[] rigidBodyList = null;
                ingredientController.targetCollider = this.pizzaBase.GetComponent<Collider>();
                // On a successful drop the plate's rigidbodies move under ingredientParent at
                // random spots 0.1 above the base centre with a random yaw, and turn non-kinematic
                // so they fall onto the base.
                ingredientController.successfulDropCallBack = delegate (Transform ingredientPlateIngredientParent) {
                    rigidBodyList = ingredientPlateIngredientParent.GetComponentsInChildren<Rigidbody>();
                    foreach (Rigidbody rigidbody in rigidBodyList)
                    {
                        rigidbody.transform.parent = this.ingredientParent;
                        rigidbody.transform.position = pizzaCenterPosition + new Vector3(UnityEngine.Random.Range(-ingredientDroppingBounds.x, ingredientDroppingBounds.x), 0.1f, UnityEngine.Random.Range(-ingredientDroppingBounds.z, ingredientDroppingBounds.z));
                        rigidbody.transform.localEulerAngles = new Vector3(0f, (float) UnityEngine.Random.Range(0, 360), 0f);
                        rigidbody.isKinematic = false;
                    }
                    // resultCount is captured and is still unchanged here, because it is only
                    // decremented after this plate is emptied.
                    switch (resultCount - 1)
                    {
                        case 0:
                            Singleton<SoundManager>.Instance.PlaySound("08007", 0f, true, false, false);
                            break;

                        case 1:
                            Singleton<SoundManager>.Instance.PlaySound("08005", 0f, true, false, false);
                            break;

                        case 2:
                            Singleton<SoundManager>.Instance.PlaySound("08003", 0f, true, false, false);
                            break;
                    }
                };
                this.mainCameraController.SwitchPhysicsRaycaster(true);
                // Polls until the controller reports no ingredients left on the plate.
                while (ingredientController.GetIngredientCount() > 0)
                {
                    yield return new WaitForSeconds(0.5f);
                }
                this.mainCameraController.SwitchPhysicsRaycaster(false);
                yield return new WaitForSeconds(0.5f);
                // Null when no drop callback fired; otherwise the pieces are frozen in place and
                // lose their colliders.
                if (rigidBodyList != null)
                {
                    foreach (Rigidbody rigidbody in rigidBodyList)
                    {
                        rigidbody.isKinematic = true;
                        rigidbody.GetComponent<Collider>().enabled = false;
                    }
                }
                Singleton<SoundManager>.Instance.PlaySound("03006", 0f, true, false, false);
                // The empty plate slides back out and its GameObject is destroyed when the tween
                // ends.
                currentIngredientPlate.gameObject.AddComponent<LDFWTweenPosition>().InitAutoDestroyGO(currentIngredientPlate.localPosition, this.eggBowlStartPosition, 0.5f, 0f, true, true);
                yield return new WaitForSeconds(0.5f);
                resultCount--;
            }

            // Cleanup: physics components are removed so the finished pizza can be moved as one
            // static object.
            UnityEngine.Object.Destroy(this.pizzaBase.GetComponent<Collider>());
            int childCount = this.cheeseParent.childCount;
            // Slices are taken from index 0 each time because reparenting removes them from the
            // group; they are appended after the groups, and Destroy is deferred to the end of the
            // frame, so the group indices stay valid.
            for (int cheeseIndex = 0; cheeseIndex < childCount; cheeseIndex++)
            {
                Transform cheeseGroup = this.cheeseParent.GetChild(cheeseIndex);
                while (this.cheeseParent.GetChild(cheeseIndex).childCount > 0)
                {
                    Transform cheeseT = this.cheeseParent.GetChild(cheeseIndex).GetChild(0);
                    UnityEngine.Object.Destroy(cheeseT.GetComponent<Collider>());
                    UnityEngine.Object.Destroy(cheeseT.GetComponent<Rigidbody>());
                    cheeseT.parent = this.cheeseParent;
                }
                UnityEngine.Object.Destroy(cheeseGroup.gameObject);
            }
            childCount = this.eggParent.childCount;
            for (int eggIndex = 0; eggIndex < childCount; eggIndex++)
            {
                Transform eggT = this.eggParent.GetChild(eggIndex);
                UnityEngine.Object.Destroy(eggT.GetComponent<Collider>());
                UnityEngine.Object.Destroy(eggT.GetComponent<LDFWTweenColor>());
                UnityEngine.Object.Destroy(eggT.GetComponent<LDFWTweenScale>());
            }
            childCount = this.ingredientParent.childCount;
            for (int ingredientIndex = 0; ingredientIndex < childCount; ingredientIndex++)
            {
                Transform ingredientT = this.ingredientParent.GetChild(ingredientIndex);
                UnityEngine.Object.Destroy(ingredientT.GetComponent<Collider>());
                UnityEngine.Object.Destroy(ingredientT.GetComponent<Rigidbody>());
            }
            // Builds PizzaBaseParent > PizzaBase at the base's world position and moves the base,
            // cheese, egg and ingredient parents under it.
            GameObject snapshotBase = new GameObject("PizzaBase");
            GameObject snapshotParent = new GameObject("PizzaBaseParent");
            snapshotBase.transform.position = this.pizzaBase.position;
            snapshotParent.transform.position = this.pizzaBase.position;
            this.pizzaBase.SetParent(snapshotBase.transform);
            this.cheeseParent.SetParent(snapshotBase.transform);
            this.eggParent.SetParent(snapshotBase.transform);
            this.ingredientParent.SetParent(snapshotBase.transform);
            snapshotBase.transform.SetParent(snapshotParent.transform);
            Transform snapshotResult = CommonFunctions.InstantiateResourceAtDefaultPosition("KitchenScene/Ingredients/PizzaResult");
            snapshotResult.parent = snapshotBase.transform;
            // Each result material gets an unlit shader and alpha 0, so the result mesh starts
            // invisible; one material is done per frame.
            for (int snapshotResultCount = snapshotResult.childCount - 1; snapshotResultCount >= 0; snapshotResultCount--)
            {
                Material snapshotResultMaterial = snapshotResult.GetChild(snapshotResultCount).GetComponent<MeshRenderer>().material;
                snapshotResultMaterial.shader = Shader.Find("Talmenix/Unlit/Color Transparentt");
                snapshotResultMaterial.SetColor("_Color", new Color(1f, 1f, 1f, 0f));
                yield return null;
            }
            // Scaled and centred under PizzaBase before PizzaController receives all five parts.
            snapshotResult.localScale = new Vector3(2f, 0.5f, 2f);
            snapshotResult.localPosition = Vector3.zero;
            PizzaController snapshotResultRotationController = snapshotBase.gameObject.AddComponent<PizzaController>();
            snapshotResultRotationController.Init(this.pizzaBase, this.cheeseParent, this.eggParent, this.ingredientParent, snapshotResult);
            // Points the cached transform at the new outer parent.
            this.cachedTransform = snapshotParent.transform;
            // Tweens the current camera to a fixed position; the tween component removes itself
            // when done.
            BaseCameraController.currentCameraController.camera.gameObject.AddComponent<LDFWTweenPosition>().InitAutoDestroyComponent(BaseCameraController.currentCameraController.camera.transform.position, new Vector3(-0.07f, 2.118f, 1.734f), 0.5f, 0f, true, true);
            yield return new WaitForSeconds(1f);
            yield return null;
        }

        private void RandomizeEggs()
        {
        }

        /// <summary>
        /// Every call plays the slide sound, puts the brush back at its saved position and disables
        /// its collider; the tween's end event enables the collider again.
        /// </summary>
        private void SwitchEggBowl(bool state)
        {
            Singleton<SoundManager>.Instance.PlaySound("03006", 0f, true, false, false);
            this.brushController.transform.localPosition = this.brushInitialPosition;
            this.brushController.GetComponent<Collider>().enabled = false;
            if (state)
            {
                this.eggBowl.GetComponent<LDFWTweenPosition>().InitWithEndEvent(this.eggBowlStartPosition, this.eggBowlEndPosition, 0.5f, 0f, delegate {
                    this.brushController.GetComponent<Collider>().enabled = true;
                }, true);
            }
            else
            {
                this.eggBowl.GetComponent<LDFWTweenPosition>().InitWithEndEvent(this.eggBowlEndPosition, this.eggBowlStartPosition, 0.5f, 0f, delegate {
                    this.brushController.GetComponent<Collider>().enabled = true;
                }, true);
            }
        }

        /// <summary>
        /// Slides the cheese container along the same start and end points as the egg bowl; its
        /// collider is disabled here, and MainProcedure enables it again after the lid opens.
        /// </summary>
        private void SwitchCheeseContainer(bool state)
        {
            Singleton<SoundManager>.Instance.PlaySound("03006", 0f, true, false, false);
            this.cheeseContainer.GetComponent<Collider>().enabled = false;
            if (state)
            {
                this.cheeseContainer.GetComponent<LDFWTweenPosition>().InitWithEndEvent(this.eggBowlStartPosition, this.eggBowlEndPosition, 0.5f, 0f, delegate {
                }, true);
            }
            else
            {
                this.cheeseContainer.GetComponent<LDFWTweenPosition>().InitWithEndEvent(this.eggBowlEndPosition, this.eggBowlStartPosition, 0.5f, 0f, delegate {
                }, true);
            }
        }

        /// <summary>
        /// Activates or deactivates the whole cheese hierarchy.
        /// </summary>
        private void SwitchCheeseParent(bool state)
        {
            this.cheeseParent.gameObject.SetActive(state);
        }

        /// <summary>
        /// Changes only the base's collider; the base stays visible either way.
        /// </summary>
        private void SwitchPizzaBase(bool state)
        {
            this.pizzaBase.GetComponent<Collider>().enabled = state;
        }
    }
}
