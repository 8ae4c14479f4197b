/*
 * Runs the garden scene as a chain of steps: choose ornaments, choose characters, feed them over
 * two dessert rounds, open a present box that unlocks the next extra ingredient, then load the
 * kitchen scene. Each public step method stops every running coroutine and starts its own step
 * coroutine, so only one step sequence runs at a time. During feeding, a dessert template
 * (dessertParentBackup) is built once, then copied into dessertParent for each round; its pieces
 * get drag callbacks that steer the seated characters. The fields shared across coroutines and
 * callbacks are the template, the per-chair eating colliders and the drag-time character snapshot.
 */
using System.Collections;
using System.Collections.Generic;
using LDFW.Tweener;
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;
using Talmenix;
using Talmenix.Product;
using KitchenScene;

namespace GardenScene
{
    /// <summary>
    /// Awake and OnDestroy below call through to the singleton base, so the base's own setup and
    /// teardown still run.
    /// </summary>
    public class GardenSceneGameManager : BakingCommon.Singleton<GardenSceneGameManager>
    {
        public bool overrideDessertType = false;
        public bool skipOrnamentStep = false;
        public DessertType dessertType;

        [Header("Main Camera")]
        public GardenSceneMainCameraController mainCameraController;
        /// <summary>
        /// Holds the current round's dessert copy; a round counts as finished once this transform
        /// has no children left.
        /// </summary>
        public Transform dessertParent;
        /// <summary>
        /// Rebuilt every round, with one entry per child of dessertParent in child order.
        /// </summary>
        public GardenSceneDessertPieceController[] dessertPieceControllerList;
        /// <summary>
        /// Holds one eating collider per chair, in the same order as chairTransformList; it is
        /// passed to the dessert pieces and to the tea setup.
        /// </summary>
        public Collider[] characterColliderList;
        /// <summary>
        /// Serves as the template dessert; GenerateDessertParent instantiates a fresh copy of it
        /// for every feeding round.
        /// </summary>
        public Transform dessertParentBackup;

        [Header("Background Sound Source")]
        public AudioSource backgroundAudioSource;

        [Header("Extra Ingredient")]
        public Transform partySceneGameObjectParent;
        Transform extraIngredient;

        [Header("Renderer")]
        public Renderer FoodShadow;
        public ParticleSystem FoodSteam;

        /// <summary>
        /// Holds the characters captured when a drag starts; OnDraggingDessert searches only this
        /// list.
        /// </summary>
        List<CharacterController> characterOnChair;
        /// <summary>
        /// Stores the character most recently told to wait for food, so animations are switched
        /// only when the nearest character changes.
        /// </summary>
        CharacterController currentWaitToBeFeedCharacter;

        /// <summary>
        /// Makes only the first dessert round trigger the shocked reaction on every seated
        /// character.
        /// </summary>
        bool isFirstShocking = true;

        /// <summary>
        /// Runs before Start, so the enter count incremented here is already current when
        /// CreateBackgroundSound reads it.
        /// </summary>
        protected void Awake()
        {
            base.Awake();

            // A cake visit adds to the party-scene counter; any other dessert type adds to the
            // plain garden counter.
            if (GlobalGameState.currentDessertType == DessertType.Cake)
            {
                PlayerPrefsManager.IncrementGardenPartySceneEnterCount();
            }
            else
            {
                PlayerPrefsManager.IncrementGardenSceneEnterCount();
            }

            // Overwrites any inspector-assigned source with a new component on this object; this
            // new source is the one later handed to SoundManager.
            backgroundAudioSource = gameObject.AddComponent<AudioSource>();
            partySceneGameObjectParent.gameObject.SetActive(false);
            // Sets the shadow material's alpha to zero and its scale to zero, so the fade and
            // scale tweens in GenerateDessertParent start from an invisible shadow.
            Color color = FoodShadow.material.color;
            color.a = 0;
            FoodShadow.material.color = color;
            FoodShadow.transform.localScale = Vector3.zero;
        }

        void Start()
        {
            // Sets up the ad banner and starts the scene-duration analytics event, which OnDestroy
            // ends.
            GlobalGameState.shouldShowAd = true;
            BannerAD.Show(ADPosition.BottomCenter);

            DataCollection.SendEventBegin(DataCollectionParam.花园场景时长);

            mainCameraController.SwitchPhysicsRaycaster(true);

            // Creates a SoundManager if none exists, because CreateBackgroundSound and every later
            // PlayVoice call read SoundManager.Instance.
            if (SoundManager.Instance == null)
            {
                GameObject gameObject = new GameObject("SoundManagerGO");
                SoundManager soundManager = gameObject.AddComponent<SoundManager>();
                soundManager.Reset();
            }
            CreateBackgroundSound();

            // Only a cake visit shows the party objects that Awake hid.
            if (GlobalGameState.currentDessertType == DessertType.Cake)
            {
                partySceneGameObjectParent.gameObject.SetActive(true);
            }
            else
            {
                partySceneGameObjectParent.gameObject.SetActive(false);
            }

            SelectOrnamentStep();
        }

        /// <summary>
        /// Step entry points share one pattern: stop all coroutines on this object, start the step
        /// coroutine, then send the step's analytics events.
        /// </summary>
        public void SelectOrnamentStep()
        {
            StopAllCoroutines();
            StartCoroutine(SelectOrnamentStepCoroutine());
            DataCollection.SendOrnamentStepCount();

            DataCollection.SendEventBegin(DataCollectionParam.装扮);
        }

        /// <summary>
        /// Enables the ornament box collider, waits as long as the duration MoveToOrnamentCamera
        /// returns, then plays the prompt voice and shows the ornament panel.
        /// </summary>
        IEnumerator SelectOrnamentStepCoroutine()
        {
            ReferencePositionParentController.Instance.ornamentBoxCollider.enabled = true;

            yield return new WaitForSeconds(mainCameraController.MoveToOrnamentCamera());

            SoundManager.Instance.PlayVoice("v03003");
            GardenSceneUICanvasController.Instance.SwitchOrnamentRectTransform(true);
        }

        public void SelectCharacterStep()
        {
            StopAllCoroutines();
            StartCoroutine(SelectCharacterStepCoroutine());
            DataCollection.SendCharacterStepCount();

            DataCollection.SendEventBegin(DataCollectionParam.选小动物);
        }

        /// <summary>
        /// Enables the scene colliders but disables the ornament box, hides the ornament panel,
        /// waits for the zoom-out camera move, then shows the character panel.
        /// </summary>
        IEnumerator SelectCharacterStepCoroutine()
        {
            ReferencePositionParentController.Instance.SwitchAllSceneColliders(true);
            ReferencePositionParentController.Instance.ornamentBoxCollider.enabled = false;
            GardenSceneUICanvasController.Instance.SwitchOrnamentRectTransform(false);

            yield return new WaitForSeconds(mainCameraController.MoveToZoomOutCamera());

            SoundManager.Instance.PlayVoice("v03004");
            GardenSceneUICanvasController.Instance.SwitchCharacterRectTransform(true);
        }

        public void FeedingStep()
        {
            StopAllCoroutines();
            StartCoroutine(FeedingStepCoroutine());
            DataCollection.SendFeedStepCount();

            DataCollection.SendEventBegin(DataCollectionParam.喂食);
        }

        /// <summary>
        /// Polls once per frame, counting chairs whose current character reports isSitting, and
        /// finishes when at least four are seated.
        /// </summary>
        IEnumerator AllPlayerSitOver()
        {
            Debug.LogError("-loadingloading-");
            int currentSitter = ReferencePositionParentController.Instance.chairTransformList.FindAll(x => (x as ReferencePositionChairController).currentCharacter.isSitting == true).Count;
            while (currentSitter < 4)
            {
                yield return null;
                currentSitter = ReferencePositionParentController.Instance.chairTransformList.FindAll(x => (x as ReferencePositionChairController).currentCharacter.isSitting == true).Count;
            }
        }

        /// <summary>
        /// Feeding runs in this order: lock the scene, move the camera, wait for seating, swap
        /// shaders, build the colliders, build the template, set up tea, move the food and tea to
        /// the Food layer, and pour tea.
        /// </summary>
        IEnumerator FeedingStepCoroutine()
        {
            // Turns off scene colliders and the character panel so ornaments and characters cannot
            // be changed while feeding.
            ReferencePositionParentController.Instance.SwitchAllSceneColliders(false);
            GardenSceneUICanvasController.Instance.SwitchCharacterRectTransform(false);

            yield return new WaitForSeconds(mainCameraController.MoveToEatCamera());

            yield return StartCoroutine(AllPlayerSitOver());
            
            yield return StartCoroutine(ChangeOrnamentShaders());

            // Must finish before the template and the tea setup, because both read
            // characterColliderList.
            yield return StartCoroutine(PrepareCharacterColliderList());
            Debug.LogError(1f);
            yield return StartCoroutine(GenerateBackupDessertParent());
            ReferencePositionParentController.Instance.PrepareTeaCupAndTeaPot(characterColliderList);

            yield return new WaitForSeconds(1f);
            Debug.LogError(3f);
            // Changes the layer of the template only, not the per-round copies; each copy is
            // instantiated from the template, so it inherits whatever layer the template has at
            // that moment.
            yield return StartCoroutine(ChangeDessertLayer(LayerMask.NameToLayer("Food")));
            Debug.LogError(4f);
            yield return StartCoroutine(ChangeTeaCupAndTeaPotLayer(LayerMask.NameToLayer("Food")));
            Debug.LogError(5f);
            ReferencePositionParentController.Instance.AutoPourTea();

            yield return new WaitForSeconds(1f);

            if (GlobalGameState.currentDessertType == DessertType.Cake)
            {
                SoundManager.Instance.PlayVoice("v02067");
            }

            // Runs exactly two rounds: i = 0 serves the first dessert, and i = 1 also shows the
            // end-eating button before serving the second.
            for (int i = 0; i < 2; i++)
            {
                if (i == 1)
                {
                    // Resets the checkmark indicator onto the end button so it can prompt the
                    // player during the second round.
                    GardenSceneUICanvasController.Instance.checkmarkUniversalIndicationController.Reset(GardenSceneUICanvasController.Instance.endEatButton, string.Empty);
                    GardenSceneUICanvasController.Instance.SwitchEndEatButton(true);
                }
                yield return StartCoroutine(GenerateDessertParent(i));

                // Checks every half second until all pieces have left dessertParent, then pauses
                // one second before the next round or the end of the loop.
                while (dessertParent.childCount > 0)
                {
                    yield return new WaitForSeconds(.5f);
                }

                yield return new WaitForSeconds(1f);
            }
        }

        /// <summary>
        /// Stops the indicator countdown and hides the button, then stops all coroutines, which
        /// also ends FeedingStepCoroutine if it is still waiting on pieces.
        /// </summary>
        public void EndFeedingStep()
        {
            GardenSceneUICanvasController.Instance.checkmarkUniversalIndicationController.isIndicationCountingDown = false;
            GardenSceneUICanvasController.Instance.checkmarkUniversalIndicationController.StopIndication();
            GardenSceneUICanvasController.Instance.SwitchEndEatButton(false);

            StopAllCoroutines();

            PresentStep();

            SoundManager.Instance.PlaySound("03013");

            DataCollection.SendFeedRound();
            DataCollection.SendEventEnd(DataCollectionParam.喂食);
        }
        
        public void PresentStep()
        {
            StopAllCoroutines();
            StartCoroutine(PresentStepCoroutine());
            DataCollection.SendPresentStepCount();
        }

        /// <summary>
        /// Puts the template, tea set and character eat joints back on the Default layer, returns
        /// the camera, picks a dessert whose unlock count is below the limit, shows its next
        /// ingredient in the present box, and then loads the kitchen.
        /// </summary>
        IEnumerator PresentStepCoroutine()
        {

            yield return StartCoroutine(ChangeDessertLayer(LayerMask.NameToLayer("Default")));
            yield return StartCoroutine(ChangeTeaCupAndTeaPotLayer(LayerMask.NameToLayer("Default")));
            yield return StartCoroutine(ChangeCharacterDessertLayer(LayerMask.NameToLayer("Default")));


            yield return new WaitForSeconds(mainCameraController.MoveToEatCamera());

            // Each stored status string is split on '|' and parsed to ints; only the first two
            // values are used, summed into one unlock count per dessert.
            int[] eggtartAndPuddingUnlockStatusArray = PlayerPrefsManager.GetEggTartAndPuddingUnlockStatus().Split('|').ParseToIntArray();
            int[] donutUnlockStatusArray = PlayerPrefsManager.GetDonutUnlockStatus().Split('|').ParseToIntArray();
            int[] cookieUnlockStatusArray = PlayerPrefsManager.GetCookieUnlockStatus().Split('|').ParseToIntArray();
            int[] breadUnlockStatusArray = PlayerPrefsManager.GetBreadUnlockStatus().Split('|').ParseToIntArray();
            int[] pizzaUnlockStatusArray = PlayerPrefsManager.GetPizzaUnlockStatus().Split('|').ParseToIntArray();
            int[] cakeUnlockStatusArray = PlayerPrefsManager.GetCakeUnlockStatus().Split('|').ParseToIntArray();

            yield return null;

            // The list order is fixed and the switch below depends on it: 0 egg tart, 1 pudding, 2
            // donut, 3 cookie, 4 bread, 5 pizza, 6 cake.
            List<int> unlockStatusList = new List<int>();
            // Egg tart and pudding are read from the same stored string, so entries 0 and 1 always
            // hold the same count.
            unlockStatusList.Add(eggtartAndPuddingUnlockStatusArray[0] + eggtartAndPuddingUnlockStatusArray[1]); //eggtart
            unlockStatusList.Add(eggtartAndPuddingUnlockStatusArray[0] + eggtartAndPuddingUnlockStatusArray[1]); //pudding
            unlockStatusList.Add(donutUnlockStatusArray[0] + donutUnlockStatusArray[1]);
            unlockStatusList.Add(cookieUnlockStatusArray[0] + cookieUnlockStatusArray[1]);
            unlockStatusList.Add(breadUnlockStatusArray[0] + breadUnlockStatusArray[1]);
            unlockStatusList.Add(pizzaUnlockStatusArray[0] + pizzaUnlockStatusArray[1]);
            unlockStatusList.Add(cakeUnlockStatusArray[0] + cakeUnlockStatusArray[1]);

            string logText = string.Empty;
            foreach (int unlockStatus in unlockStatusList)
            {
                logText += unlockStatus + ", ";
            }
            DebugLogger.Log("Unlock status = \n" + logText);

            int selectedDessertIndex = -1;

            int selectedExtraIngredientIndex = -1;

            // Starts one past the last pushed dessert. For example, if the last one was 2,
            // scanning starts at 3; if cookie's count is 7 it is skipped, and if bread's count is
            // 3, index 4 is chosen with ingredient index 3.
            int initialIndex = PlayerPrefsManager.GetLastPushedDessert() + 1;
            int totalDessertCount = System.Enum.GetNames(typeof(DessertType)).Length;
            int unlockLimit = 7;
            // A start index past the final dessert wraps around to 0.
            if (initialIndex >= totalDessertCount) initialIndex = 0;
            for (int i = initialIndex; i < totalDessertCount; i++)
            {
                selectedExtraIngredientIndex = unlockStatusList[i];
                if (selectedExtraIngredientIndex < unlockLimit)
                {
                    selectedDessertIndex = i; //unlock new prizes
                    break;
                }
            }

            // If nothing from the start index to the end is under the limit, scans again from 0,
            // so desserts before the start index get a turn.
            if (selectedDessertIndex == -1)
            {
                for (int i = 0; i < totalDessertCount; i++)
                {
                    selectedExtraIngredientIndex = unlockStatusList[i];
                    if (selectedExtraIngredientIndex < unlockLimit)
                    {
                        selectedDessertIndex = i;
                        break;
                    }
                }
            }

            // When every count has reached the limit there is nothing left to unlock, so the
            // present box is skipped and the kitchen loads at once.
            if (selectedDessertIndex == -1)
            {
                Talmenix.baking.SceneManager.Ins.LoadScene(SceneType.Kitchen);
                yield break; //skip present step
            }

            string soundFolderName = string.Empty;
            CharacterController characterController = null;
            Transform candyGameObject = null;

            // Mutes each seated character's AudioSource and switches the present panel on before
            // the box is reset.
            CloseCharacterSound();
            GardenScenePresentBoxPanelController.Instance.SwitchPanel(true);
            GardenScenePresentBoxController.Instance.Reset();
            // Every seated character stops eating and drinking and starts its shocked animation
            // while the present appears.
            foreach (ReferencePositionController referencePositionController in ReferencePositionParentController.Instance.chairTransformList)
            {
                ReferencePositionChairController referencePositionChairController = referencePositionController as ReferencePositionChairController;
                characterController = referencePositionChairController.currentCharacter.GetComponent<CharacterController>();
                characterController.EndEatingAndDrinking();
                characterController.StartShocking();
            }

            DebugLogger.Log("Selected dessert and extra ingredient index: " + selectedDessertIndex + ", " + selectedExtraIngredientIndex);
            string emoticonName = string.Empty;
            Transform selectedExtraIngredient = null;
            // The current unlock count picks which asset variant to show; for example, a donut
            // count of 3 loads "KitchenScene/ExtraIngredientStep/Candy/Candy3".
            switch (selectedDessertIndex)
            {
                case 0:
                case 1:
                    emoticonName = "KitchenScene/ExtraIngredientStep/GuoJiang/GuoJiang" + unlockStatusList[selectedDessertIndex];
                    candyGameObject = CommonFunctions.InstantiateResourceAtDefaultPosition(emoticonName);
                    // Takes ModelTransform out of the instantiated wrapper, re-parents it beside
                    // the present box, and destroys the wrapper.
                    selectedExtraIngredient = candyGameObject.Find("ModelTransform");
                    selectedExtraIngredient.SetParent(GardenScenePresentBoxController.Instance.transform.parent);
                    Object.Destroy(candyGameObject.gameObject);

                    // Waits one frame, by which time Unity's deferred Destroy of the wrapper has
                    // run, before the model is placed.
                    yield return null;

                    selectedExtraIngredient.localScale = Vector3.one * 500;
                    selectedExtraIngredient.localPosition = new Vector3(0, 185, -2000);
                    selectedExtraIngredient.localEulerAngles = new Vector3(13, 180, 10);

                    soundFolderName = "v02049";
                    // Raising the stored count means the next present of this dessert shows the
                    // next variant.
                    PlayerPrefsManager.IncrementEggTartAndPuddingUnlockStatus();

                    DataCollection.SendUnlockPresent();
                    break;
                case 2:
                    emoticonName = "KitchenScene/ExtraIngredientStep/Candy/Candy" + unlockStatusList[selectedDessertIndex];
                    candyGameObject = CommonFunctions.InstantiateResourceAtDefaultPosition(emoticonName);
                    selectedExtraIngredient = candyGameObject.Find("ModelTransform");
                    selectedExtraIngredient.SetParent(GardenScenePresentBoxController.Instance.transform.parent);
                    Object.Destroy(candyGameObject.gameObject);

                    yield return null;

                    selectedExtraIngredient.localScale = Vector3.one * 1200;
                    selectedExtraIngredient.localPosition = new Vector3(0, 187, -2165);
                    selectedExtraIngredient.localEulerAngles = Vector3.zero;

                    soundFolderName = "v02052";
                    PlayerPrefsManager.IncrementDonutUnlockStatus();

                    DataCollection.SendUnlockPresent();
                    break;
                case 3:
                    emoticonName = "KitchenScene/ExtraIngredientStep/Cookie/CookieMold" + unlockStatusList[selectedDessertIndex];
                    candyGameObject = CommonFunctions.InstantiateResourceAtDefaultPosition(emoticonName);
                    selectedExtraIngredient = candyGameObject.Find("ModelTransform");
                    selectedExtraIngredient.SetParent(GardenScenePresentBoxController.Instance.transform.parent);
                    Object.Destroy(candyGameObject.gameObject);

                    yield return null;

                    selectedExtraIngredient.localScale = Vector3.one * 500;
                    selectedExtraIngredient.localPosition = new Vector3(0, 185, -2200);
                    selectedExtraIngredient.localEulerAngles = Vector3.zero;

                    soundFolderName = "v02050";
                    PlayerPrefsManager.IncrementCookieUnlockStatus();
                    // Removes the mold's first grandchild and its PastryMoldsCookieController
                    // component, keeping only the mesh for this showcase.
                    Object.Destroy(selectedExtraIngredient.GetChild(0).GetChild(0).gameObject);
                    Object.Destroy(selectedExtraIngredient.GetChild(0).GetComponent<PastryMoldsCookieController>());

                    DataCollection.SendUnlockPresent();
                    break;
                case 4:
                    // For bread, the count is an index into GetBreadNutList, which supplies the
                    // resource name.
                    emoticonName = "KitchenScene/ExtraIngredientStep/Nuts/" + CommonFunctions.GetBreadNutList()[unlockStatusList[selectedDessertIndex]];
                    candyGameObject = CommonFunctions.InstantiateResourceAtDefaultPosition(emoticonName);
                    selectedExtraIngredient = candyGameObject.Find("ModelTransform");
                    selectedExtraIngredient.SetParent(GardenScenePresentBoxController.Instance.transform.parent);
                    Object.Destroy(candyGameObject.gameObject);

                    yield return null;

                    selectedExtraIngredient.localScale = Vector3.one * 1000;
                    selectedExtraIngredient.localPosition = new Vector3(0, 175, -2200);
                    selectedExtraIngredient.localEulerAngles = Vector3.zero;

                    soundFolderName = "v02053";
                    PlayerPrefsManager.IncrementBreadUnlockStatus();

                    DataCollection.SendUnlockPresent();
                    break;
                case 5:
                    // Pizza and cake fruit are not instantiated; an existing child of FruitCanvas
                    // is found by name and activated.
                    string fruitName = CommonFunctions.GetPizzaFruitList()[unlockStatusList[selectedDessertIndex]];
                    selectedExtraIngredient = GardenScenePresentBoxPanelController.Instance.transform.Find("FruitCanvas/" + fruitName);
                    selectedExtraIngredient.localScale = Vector3.one * 1.7f;
                    selectedExtraIngredient.localPosition = new Vector3(0, 193, -2200);
                    selectedExtraIngredient.gameObject.SetActive(true);
                    soundFolderName = "v02051";
                    PlayerPrefsManager.IncrementPizzaUnlockStatus();

                    // While the pizza count was 0 or 1, unlocking a pizza fruit also advances
                    // cake. For example, both at 0 become 1 and 1 after one pizza present.
                    if (unlockStatusList[selectedDessertIndex] == 1 || unlockStatusList[selectedDessertIndex] == 0)
                    {
                        PlayerPrefsManager.IncrementCakeUnlockStatus();
                    }

                    DataCollection.SendUnlockPresent();
                    break;
                case 6:
                    fruitName = CommonFunctions.GetCakeFruitList()[unlockStatusList[selectedDessertIndex]];
                    selectedExtraIngredient = GardenScenePresentBoxPanelController.Instance.transform.Find("FruitCanvas/" + fruitName);
                    selectedExtraIngredient.localScale = Vector3.one * 1.7f;
                    selectedExtraIngredient.localPosition = new Vector3(0, 193, -2200);
                    selectedExtraIngredient.gameObject.SetActive(true);
                    soundFolderName = "v02051";
                    PlayerPrefsManager.IncrementCakeUnlockStatus();

                    // Mirrors the pizza case: a cake count of 0 or 1 also advances the pizza
                    // count.
                    if (unlockStatusList[selectedDessertIndex] == 1 || unlockStatusList[selectedDessertIndex] == 0)
                    {
                        PlayerPrefsManager.IncrementPizzaUnlockStatus();
                    }

                    DataCollection.SendUnlockPresent();
                    break;
                // In this branch selectedExtraIngredient stays null.
                default:
                    DebugLogger.Log("Invalid index: " + selectedDessertIndex);
                    break;
            }

            // The tweeners are initialised toward the scale and position set in the switch,
            // starting from zero scale and from (0, 0, -2000).
            LDFWTweenScale scaleTweener = selectedExtraIngredient.gameObject.AddComponent<LDFWTweenScale>();
            LDFWTweenPosition positionTweener = selectedExtraIngredient.gameObject.AddComponent<LDFWTweenPosition>();
            scaleTweener.Init(Vector3.zero, selectedExtraIngredient.localScale, .2f, 0, false);
            positionTweener.Init(new Vector3(0, 0, -2000), selectedExtraIngredient.localPosition, .5f, 0, false);
            // Collapses the present to zero scale at the origin, so it stays hidden until the
            // tweens play after the box opens.
            selectedExtraIngredient.localScale = Vector3.zero;
            selectedExtraIngredient.localPosition = Vector3.zero;

            // Hands the present to the box controller, which then owns showing it.
            GardenScenePresentBoxController.Instance.presentTransform = selectedExtraIngredient;
            GardenScenePresentBoxController presentBoxController = GardenScenePresentBoxController.Instance;

            // PlayVoice returns a source whose clip length sets the wait, plus half a second
            // before the box can be opened.
            yield return new WaitForSeconds(SoundManager.Instance.PlayVoice("v03001").clip.length + .5f);

            
            // Waits frame by frame until the box controller reports isOpen.
            while (!presentBoxController.isOpen)
            {
                yield return null;
            }

            yield return new WaitForSeconds(1f);

            // After the box opens and a one-second pause, the box and present effects start and
            // the grow and move tweens play.
            GardenScenePresentBoxController.Instance.SwitchBoxPresentingEffect(true);
            GardenScenePresentBoxController.Instance.SwitchPresentPresentingEffect(true);
            scaleTweener.Play();
            positionTweener.Play();
            
            
            yield return new WaitForSeconds(.5f);
            SoundManager.Instance.PlayVoice("v03002");
            yield return new WaitForSeconds(1.5f);
            // Waits for the characters' cheer coroutine to finish before returning to the kitchen.
            yield return StartCoroutine(presentBoxController.ShowCharactersCheer());

            Talmenix.baking.SceneManager.Ins.LoadScene(SceneType.Kitchen);
        }

        public void CheeringStep()
        {
            StopAllCoroutines();
            StartCoroutine(CheeringStepCoroutine());
        }

        /// <summary>
        /// Turns on cheering mode, makes every seated character play Cheer, then loads the kitchen
        /// after eight seconds.
        /// </summary>
        IEnumerator CheeringStepCoroutine()
        {
            ReferencePositionParentController.Instance.TurnOnCheeringMode();

            foreach (ReferencePositionController referencePositionController in ReferencePositionParentController.Instance.chairTransformList)
            {
                ReferencePositionChairController referencePositionChairController = referencePositionController as ReferencePositionChairController;
                referencePositionChairController.currentCharacter.PlayAnimation(CharacterAnimationState.Cheer);
            }

            yield return new WaitForSeconds(8f);

            Talmenix.baking.SceneManager.Ins.LoadScene(SceneType.Kitchen);
        }

        /// <summary>
        /// Sets the container and tea of both cups and of the pot, plus the pot's particle,
        /// yielding between the three objects to spread the work over frames.
        /// </summary>
        IEnumerator ChangeTeaCupAndTeaPotLayer(int layer)
        {
            DebugLogger.Log("ChangeTeaCupAndTeaPotLayer to: " + layer);
            ReferencePositionParentController.Instance.teaCupController0.container.gameObject.layer = layer;
            ReferencePositionParentController.Instance.teaCupController0.tea.gameObject.layer = layer;
            yield return null;
            ReferencePositionParentController.Instance.teaCupController1.container.gameObject.layer = layer;
            ReferencePositionParentController.Instance.teaCupController1.tea.gameObject.layer = layer;
            yield return null;
            ReferencePositionParentController.Instance.teaPotController.container.gameObject.layer = layer;
            ReferencePositionParentController.Instance.teaPotController.tea.gameObject.layer = layer;
            ReferencePositionParentController.Instance.teaPotController.teaEffectParticle.gameObject.layer = layer;
        }

        /// <summary>
        /// GetComponentsInChildren includes the root itself, so the template and all of its
        /// descendants change layer; a null template is skipped.
        /// </summary>
        IEnumerator ChangeDessertLayer(int layer)
        {
            DebugLogger.Log("ChangeDessertLayer to: " + layer);

            yield return null;

            if (dessertParentBackup != null)
            {
                Transform[] childrenTransform = dessertParentBackup.GetComponentsInChildren<Transform>();
                foreach (Transform childTransform in childrenTransform)
                {
                    childTransform.gameObject.layer = layer;
                }
            }
        }

        /// <summary>
        /// Sets each seated character's EatJoint to the layer and clears isEating, one character
        /// per frame.
        /// </summary>
        IEnumerator ChangeCharacterDessertLayer(int layer)
        {
            ReferencePositionParentController referencePositionParentController = ReferencePositionParentController.Instance;
            foreach (ReferencePositionController referencePositionController in referencePositionParentController.chairTransformList)
            {
                ReferencePositionChairController referencePositionChairController = referencePositionController as ReferencePositionChairController;
                CharacterController characterController = referencePositionChairController.currentCharacter.GetComponent<CharacterController>();
                characterController.EatJoint.gameObject.layer = layer;
                characterController.isEating = false;

                yield return null;
            }
        }

        void CloseCharacterSound()
        {
            var referencePositionParentController = ReferencePositionParentController.Instance;
            foreach (var referencePositionController in referencePositionParentController.chairTransformList)
            {
                ReferencePositionChairController referencePositionChairController = referencePositionController as ReferencePositionChairController;
                referencePositionChairController.currentCharacter.gameObject.GetComponent<AudioSource>().enabled = false;
            }
        }

        /// <summary>
        /// Uses the dessert finished in the kitchen, found by GlobalGameState.dessertResultName,
        /// and falls back to a prefab for the current type; the pieces are then laid out to match
        /// the first plate's reference pieces.
        /// </summary>
        IEnumerator GenerateBackupDessertParent()
        {
            GameObject dessertParentGameObject = GameObject.Find(GlobalGameState.dessertResultName);

            if (dessertParentGameObject != null)
            {
                dessertParentBackup = dessertParentGameObject.transform;
                
                if (GlobalGameState.currentDessertType == DessertType.Bread)
                {
                    // For bread, the first, second and last children are removed, leaving only the
                    // pieces.
                    Transform topTransform = dessertParentBackup.GetChild(0);
                    Transform middleTransform = dessertParentBackup.GetChild(1);
                    Transform nutTransform = dessertParentBackup.GetChild(dessertParentBackup.childCount - 1);
                    // They are detached before Destroy because Destroy is deferred; detaching
                    // makes childCount and GetChild below see only the remaining pieces at once.
                    topTransform.parent = middleTransform.parent = nutTransform.parent = null;
                    Destroy(topTransform.gameObject);
                    Destroy(middleTransform.gameObject);
                    Destroy(nutTransform.gameObject);  
                    yield return null;
                }
            }

            if (dessertParentBackup == null)
            {
                // A dessert type without a case here leaves the template null, and the check below
                // then ends the coroutine.
                switch (GlobalGameState.currentDessertType)
                {
                    case DessertType.Bread:
                        dessertParentBackup = CommonFunctions.InstantiateResourceAtDefaultPosition("GardenScene/Test/BreadResult");
                        break;
                    case DessertType.Cake:
                        dessertParentBackup = CommonFunctions.InstantiateResourceAtDefaultPosition("GardenScene/Test/CakeResult");
                        break;
                    case DessertType.Cookie:
                        dessertParentBackup = CommonFunctions.InstantiateResourceAtDefaultPosition("GardenScene/Test/CookieResult");
                        break;
                    case DessertType.Donut:
                        dessertParentBackup = CommonFunctions.InstantiateResourceAtDefaultPosition("GardenScene/Test/DonutResult");
                        break;
                    case DessertType.EggTart:
                        dessertParentBackup = CommonFunctions.InstantiateResourceAtDefaultPosition("GardenScene/Test/EggTartResult");
                        break;
                    case DessertType.Pizza:
                        dessertParentBackup = CommonFunctions.InstantiateResourceAtDefaultPosition("GardenScene/Test/PizzaResult");
                        break;
                    case DessertType.Pudding:
                        dessertParentBackup = CommonFunctions.InstantiateResourceAtDefaultPosition("GardenScene/Test/PuddingResult");
                        break;
                }
            }

            if (dessertParentBackup == null)
            {
                DebugLogger.Log("Dessert is empty!!");
                yield break;
            }
            dessertParentBackup.position = new Vector3(0, 100, 0);
            dessertParentBackup.gameObject.SetActive(true);

            // Picks the reference layout under the first plate by the dessert type's enum value,
            // so the order of dessertPositionReference must follow DessertType.
            Transform dessertPositionReferenceTransform = (BakingCommon.Singleton<ReferencePositionParentController>.Instance.plateTransformList[0] as ReferencePositionPlateController).dessertPositionReference[(int)GlobalGameState.currentDessertType];
            int pieceCountInReference = dessertPositionReferenceTransform.childCount;
            int existingPieceCount = dessertParentBackup.childCount;

            int pieceIndexInReference = 0;
            int existingPieceIndex = 0;

            // Matches template pieces to reference pieces by index. With 5 reference and 3
            // existing pieces, indices 3 and 4 are cloned from children 0 and 1 (3 % 3, 4 % 3).
            // With 2 reference and 4 existing, children 2 and 3 are deleted.
            while (pieceIndexInReference < pieceCountInReference)
            {
                if (existingPieceIndex >= existingPieceCount)
                {
                    // A clone is appended as the last child, so GetChild(existingPieceIndex) just
                    // below returns it.
                    Transform newPiece = Object.Instantiate(dessertParentBackup.GetChild(existingPieceIndex % existingPieceCount).gameObject).transform;
                    newPiece.SetParent(dessertParentBackup);
                }

                dessertParentBackup.GetChild(existingPieceIndex).localPosition = dessertPositionReferenceTransform.GetChild(pieceIndexInReference).localPosition;
                dessertParentBackup.GetChild(existingPieceIndex).localEulerAngles = dessertPositionReferenceTransform.GetChild(pieceIndexInReference).localEulerAngles;
                dessertParentBackup.GetChild(existingPieceIndex).localScale = dessertPositionReferenceTransform.GetChild(pieceIndexInReference).localScale;

                pieceIndexInReference++;
                existingPieceIndex++;

                yield return null;
            }

            // Destroy is deferred, so child indexes stay valid while the leftover pieces are
            // removed in this loop.
            for (int pieceIndexToDelete = existingPieceIndex; pieceIndexToDelete < existingPieceCount; pieceIndexToDelete++)
            {
                Object.Destroy(dessertParentBackup.GetChild(pieceIndexToDelete).gameObject);
            }

            yield return null;
        }

        /// <summary>
        /// Replaces the last round's copy with a fresh copy of the template placed on the first
        /// plate, plays the serve effects, and attaches a drag controller to every piece.
        /// </summary>
        IEnumerator GenerateDessertParent(int dessertRoundCount)
        {
            if (dessertParent != null)
            {
                Object.Destroy(dessertParent.gameObject);
            }

            // Copies the template, which keeps its layer and piece layout, so every round starts
            // complete.
            dessertParent = Instantiate(dessertParentBackup.gameObject).transform;
            dessertParent.parent = (BakingCommon.Singleton<ReferencePositionParentController>.Instance.plateTransformList[0] as ReferencePositionPlateController).transform;
            // Starts three units above the plate; the position tween brings it down to the plate's
            // origin.
            dessertParent.localPosition = new Vector3(0, 3, 0);
            dessertParent.localScale = Vector3.one;
            dessertParent.localEulerAngles = Vector3.zero;


            dessertParent.gameObject.AddComponent<LDFWTweenPosition>().Init(dessertParent.localPosition, Vector3.zero, .2f, .5f, true);
            // After a 0.2 s delay the shadow fades to 0.7 alpha and scales to 0.8 over 0.7 s, then
            // shrinks and fades out over 0.2 s.
            FoodShadow.material.DOFade(.7f, .7f).OnComplete(delegate {
                FoodShadow.material.DOFade(0f, 0.2f);
            }).SetDelay(.2f);
            FoodShadow.transform.DOScale(0.8f, .7f).OnComplete(delegate
            {
                FoodShadow.transform.DOScale(0f, 0.2f);
            }).SetDelay(.2f);
            DataCollection.FeedRound++;
            SoundManager.Instance.PlaySound("10011");

            // Waits 0.65 s so the landing shake and steam come just as the drop finishes.
            yield return new WaitForSeconds(.65f);

            dessertParent.DOShakeScale(.5f, new Vector3(0, 0.2f, 0));

            // Places the steam at a per-type height; a type without a case keeps the previous
            // position.
            switch (GlobalGameState.currentDessertType)
            {
                case DessertType.Bread:
                    FoodSteam.transform.localPosition = new Vector3(0, .30f, 0);
                    break;
                case DessertType.Cake:
                    FoodSteam.transform.localPosition = new Vector3(0, .57f, 0);
                    break;
                case DessertType.Cookie:
                    FoodSteam.transform.localPosition = new Vector3(0, .84f, 0);
                    break;
                case DessertType.Donut:
                    FoodSteam.transform.localPosition = new Vector3(0, .89f, 0);
                    break;
                case DessertType.EggTart:
                    FoodSteam.transform.localPosition = new Vector3(0, .55f, 0);
                    break;
                case DessertType.Pizza:
                    FoodSteam.transform.localPosition = new Vector3(0, .20f, 0);
                    break;
                case DessertType.Pudding:
                    FoodSteam.transform.localPosition = new Vector3(0, .35f, 0);
                    break;
                default:
                    break;
            }
            FoodSteam.gameObject.SetActive(true);
            FoodSteam.Play();
            mainCameraController.ShakeCamera();

            // Only the first round switches on the shocked animation; isFirstShocking is never set
            // back in this class.
            if (isFirstShocking)
            {
                isFirstShocking = false;
                foreach (ReferencePositionController referencePositionController in ReferencePositionParentController.Instance.chairTransformList)
                {
                    ReferencePositionChairController referencePositionChairController = referencePositionController as ReferencePositionChairController;
                    CharacterController characterController = referencePositionChairController.currentCharacter.GetComponent<CharacterController>();
                    characterController.StartShocking();
                }
            }

            // Each piece gets a controller holding the eating colliders and the three drag
            // callbacks below; pieceIndex equals the child index when created.
            dessertPieceControllerList = new GardenSceneDessertPieceController[dessertParent.childCount];
            for (int i = 0; i < dessertParent.childCount; i++)
            {
                dessertPieceControllerList[i] = dessertParent.GetChild(i).gameObject.AddComponent<GardenSceneDessertPieceController>();
                dessertPieceControllerList[i].Init(characterColliderList, OnStartingDraggingDessert, OnDraggingDessert, OnEndingDraggingDessert);
                dessertPieceControllerList[i].pieceIndex = i;
            }  
        }

        /// <summary>
        /// Gives the ornament model of every plate, table, chair, teacup and teapot the unlit
        /// texture shader, yielding between groups to spread the work.
        /// </summary>
        IEnumerator ChangeOrnamentShaders()
        {
            foreach (ReferencePositionController referencePositionController in ReferencePositionParentController.Instance.plateTransformList)
            {
                referencePositionController.ornamentModel.GetComponent<MeshRenderer>().material.shader = Shader.Find("Talmenix/Unlit/Texture");
            }

            yield return null;

            foreach (ReferencePositionController referencePositionController in ReferencePositionParentController.Instance.tableTransformList)
            {
                referencePositionController.ornamentModel.GetComponent<MeshRenderer>().material.shader = Shader.Find("Talmenix/Unlit/Texture");
            }

            yield return null;

            foreach (ReferencePositionController referencePositionController in ReferencePositionParentController.Instance.chairTransformList)
            {
                referencePositionController.ornamentModel.GetComponent<MeshRenderer>().material.shader = Shader.Find("Talmenix/Unlit/Texture");
            }

            yield return null;

            foreach (ReferencePositionController referencePositionController in ReferencePositionParentController.Instance.teaCupTransformList)
            {
                referencePositionController.ornamentModel.GetComponent<MeshRenderer>().material.shader = Shader.Find("Talmenix/Unlit/Texture");
            }

            yield return null;

            foreach (ReferencePositionController referencePositionController in ReferencePositionParentController.Instance.teaPotTransformList)
            {
                referencePositionController.ornamentModel.GetComponent<MeshRenderer>().material.shader = Shader.Find("Talmenix/Unlit/Texture");
            }

            yield return null;
        }

        /// <summary>
        /// Asks each chair's character to build its eating collider and stores it at the same index
        /// as the chair.
        /// </summary>
        IEnumerator PrepareCharacterColliderList()
        {
            int characterCount = ReferencePositionParentController.Instance.chairTransformList.Count;
            characterColliderList = new Collider[characterCount];
            for (int i = 0; i < characterCount; i++)
            {
                CharacterController characterController = (ReferencePositionParentController.Instance.chairTransformList[i] as ReferencePositionChairController).currentCharacter.GetComponent<CharacterController>();
                characterController.GenerateEatingCollider();
                characterColliderList[i] = characterController.eatingCollider;
            }

            yield return null;
        }

        /// <summary>
        /// Must run before OnDraggingDessert, which reads the list built here; it also stops the
        /// steam once a drag begins.
        /// </summary>
        public void OnStartingDraggingDessert()
        {
            characterOnChair = new List<CharacterController>();
            currentWaitToBeFeedCharacter = null;

            foreach (ReferencePositionController referencePositionController in ReferencePositionParentController.Instance.chairTransformList)
            {
                ReferencePositionChairController referencePositionChairController = referencePositionController as ReferencePositionChairController;
                referencePositionChairController.currentCharacter.GetComponent<CharacterController>().OnStartingDraggingFood();
                characterOnChair.Add(referencePositionChairController.currentCharacter.GetComponent<CharacterController>());
            }

            FoodSteam.Stop();
        }

        /// <summary>
        /// Finds the non-busy character whose point 0.4 units above its origin is closest on screen
        /// to the pointer, measured in pixels.
        /// </summary>
        public void OnDraggingDessert(PointerEventData eventData)
        {
            CharacterController selectedCharacterController = null;
            float minDistance = float.MaxValue;

            for (int i = 0; i < characterOnChair.Count; i++)
            {
                if (!characterOnChair[i].IsCharacterBusy())
                {
                    // For example, a pointer at (500, 300) with characters projecting to (520,
                    // 300) and (700, 300) selects the first, at 20 pixels.
                    float distance = Vector2.Distance(eventData.position, Camera.main.WorldToScreenPoint(characterOnChair[i].transform.position + Vector3.up * 0.4f));

                    if (distance < minDistance)
                    {
                        minDistance = distance;
                        selectedCharacterController = characterOnChair[i];
                    }
                }
            }

            // Only when the nearest character changes do the other idle characters go back to
            // breathing and the new one start WaitingToBeFed; busy characters are left unchanged.
            if (selectedCharacterController != null && selectedCharacterController != currentWaitToBeFeedCharacter)
            {
                for (int i = 0; i < characterOnChair.Count; i++)
                {
                    if (!characterOnChair[i].IsCharacterBusy())
                    {
                        if (characterOnChair[i] != selectedCharacterController)
                        {
                            characterOnChair[i].PlayAnimation(CharacterAnimationState.StandBy_Breathing);
                        }
                        else
                        {
                            characterOnChair[i].PlayAnimation(CharacterAnimationState.WaitingToBeFed);
                        }
                    }
                }

                currentWaitToBeFeedCharacter = selectedCharacterController;
            }
        }

        /// <summary>
        /// The excluded transform's collider is disabled, and every other seated character is told
        /// the drag ended; with a null exclude, all of them are told.
        /// </summary>
        public void OnEndingDraggingDessert(Transform excludeTransform)
        {
            if (excludeTransform != null)
            {
                Collider excludeCollider = excludeTransform.GetComponent<Collider>();
                if (excludeCollider != null)
                {
                    excludeCollider.enabled = false;
                }
            }
            
            foreach (ReferencePositionController referencePositionController in ReferencePositionParentController.Instance.chairTransformList)
            {
                ReferencePositionChairController referencePositionChairController = referencePositionController as ReferencePositionChairController;
                CharacterController characterController = referencePositionChairController.currentCharacter.GetComponent<CharacterController>();

                if (excludeTransform == null || characterController.transform != excludeTransform)
                {
                    characterController.OnEndingDraggingFood();
                }
            }
        }

        /// <summary>
        /// A cake visit gets one loop. Otherwise the garden enter count's parity picks between two
        /// loops, and since Awake incremented the count, consecutive visits alternate.
        /// </summary>
        public void CreateBackgroundSound()
        {
            if (GlobalGameState.currentDessertType == DessertType.Cake)
            {
                backgroundAudioSource.clip = SoundManager.Instance.LoadSound("01002_1");
            }
            else
            {
                int gardenSceneEnterCount = PlayerPrefsManager.GetGardenSceneEnterCount();
                if (gardenSceneEnterCount % 2 == 0)
                {
                    backgroundAudioSource.clip = SoundManager.Instance.LoadSound("01002_2");
                }
                else
                {
                    backgroundAudioSource.clip = SoundManager.Instance.LoadSound("01002_3");
                }
            }
            backgroundAudioSource.loop = true;
            backgroundAudioSource.volume = GlobalGameState.gardenSceneBGMVolume;
            backgroundAudioSource.Play();
            // Registers this source with SoundManager so it is known outside this class.
            SoundManager.Instance.backgroundAudioSource = backgroundAudioSource;
        }

        public void PauseBackgroundSound()
        {
            backgroundAudioSource.Pause();
        }

        public void ResumeBackgroundSound()
        {
            backgroundAudioSource.UnPause();
        }

        /// <summary>
        /// Ends the scene-duration event that Start began.
        /// </summary>
        protected override void OnDestroy()
        {
            DataCollection.SendEventEnd(DataCollectionParam.花园场景时长);
            base.OnDestroy();
        }
    }
}
