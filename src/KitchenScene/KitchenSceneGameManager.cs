/*
 * Runs the kitchen scene's start-up and its cooking loop. Awake resets the cooking and ad flags,
 * counts the visit and preloads sounds. Start then launches a coroutine that waits one frame and
 * sets up background music. It may play a first-visit welcome, show a pending recipe unlock, and
 * start the flying recipe offers. StartCookingProcess builds a fresh cooking controller for the
 * current dessert type, and OnCurrentDessertCookingProcessFinished saves the unlock and closes the
 * timing event that StartCookingProcess opened.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using BakingCommon;
using XLua;

namespace KitchenScene
{
    public class KitchenSceneGameManager : BaseGameManager
    {
        public bool autoStart = false;
        public bool forceResetPlayerPrefs = false;
        public bool unlockAllDesserts = false;
        public bool unlockAllIngredients = false;
        /// <summary>
        /// Holds the GameObject built by the latest StartCookingProcess call, so the next call can
        /// destroy it before building another.
        /// </summary>
        public GameObject cookingProcessController;
        public DessertType autoStartStep = DessertType.Bread;
        public KitchenSceneUICanvasController uiCanvasController;

        protected void Awake()
        {
            // The flags are set before base.Awake runs, so the base class starts from a state
            // where no cooking is in progress.
            GlobalGameState.shouldShowAd = false;
            GlobalGameState.isCurrentlyCooking = false;
            base.Awake();
            // The count goes up before the start coroutine reads it in CreateBackgroundSound, so
            // the music choice reflects this visit.
            PlayerPrefsManager.IncrementKitchenSceneEnterCount();
            SoundManager.Instance.LoadCacheList(new string[] { "03006", "03013", "03011", "03016", "03023" }, null);
        }

        // Use this for initialization
        void Start()
        {
            StartCoroutine(GameStartCoroutine());
        }

        private IEnumerator GameStartCoroutine()
        {
            // Waits one frame before reading BaseUICanvasController.CurrentCanvasController and
            // the other scene objects.
            yield return null;

            CreateBackgroundSound();

            uiCanvasController = BaseUICanvasController.CurrentCanvasController as KitchenSceneUICanvasController;
            DebugLogger.Log("Is first enter: " + GlobalGameState.isFirstEnteringBakingSceneSinceStartOfGame);

            if (GlobalGameState.isFirstEnteringBakingSceneSinceStartOfGame)
            {
                // The flag is cleared before the animation starts, so the welcome plays only once
                // per run of the game. The home panel stays hidden until the animation's coroutine
                // completes.
                GlobalGameState.isFirstEnteringBakingSceneSinceStartOfGame = false;
                MiaoMiaoController.Instance.transform.localScale = Vector3.zero;
                uiCanvasController.SwitchHomePanel(false);

                yield return StartCoroutine(MiaoMiaoController.Instance.WelcomePlayAnimation());

                uiCanvasController.SwitchHomePanel(true);
            }

            int unlockDessertIndex = PlayerPrefsManager.GetUnlockDessertIndex();
            // A stored index of zero or more marks a dessert unlock that is still waiting to be
            // shown. Writing -1 first makes sure it is shown only once. The sequence opens the
            // book over 0.5 s, plays the unlock, holds for 3 s, then closes it.
            if (unlockDessertIndex >= 0)
            {
                PlayerPrefsManager.SetUnlockDessert(-1);
                uiCanvasController.recipeBookPanelController.OpenPanel(duration: 0.5f);
                uiCanvasController.recipeBookPanelController.mask.localScale = Vector3.one;
                yield return new WaitForSeconds(0.5f);
                uiCanvasController.recipeBookPanelController.UnlockDessert(unlockDessertIndex);
                yield return new WaitForSeconds(3f);
                uiCanvasController.recipeBookPanelController.ClosePanel(duration: 0.5f);
            }


            uiCanvasController.flyingRecipePanelController.StartPushingFlyingRecipe(lockedDessertCount);

            SoundManager.Instance.PlayVoice("v02002");

            Destroy(GameObject.Find(GlobalGameState.dessertResultName));
            DebugLogger.Log("PlayerPrefs result: \n" + PlayerPrefsManager.GetPlayerPrefsStats());

            Talmenix.Product.BannerAD.Hide();
        }

        protected override IEnumerator GameProcessCoroutine()
        {
            yield return null;
            StartCookingProcess();
        }

        private IEnumerator PlayFlyingReceipeAnimationStep()
        {
            // Resets the flying recipe, waits 1.5 s, starts the flight, and waits 5.5 s before the
            // indication begins.
            yield return null;

            Singleton<FlyingRecipeController>.Instance.Reset();

            yield return new WaitForSeconds(1.5f);

            Singleton<FlyingRecipeController>.Instance.StartFlying();
            yield return new WaitForSeconds(5.5f);
            Singleton<FlyingRecipeController>.Instance.StartIndication();
        }

        public void StartCookingProcess(bool isFromFlyingRecipe = false)
        {
            // Opens a timing event that OnCurrentDessertCookingProcessFinished ends with the same
            // parameter.
            DataCollection.SendEventBegin(DataCollectionParam.制作环节时长);

            GlobalGameState.isCurrentlyCooking = true;
            GlobalGameState.isCookingPushedDessert = isFromFlyingRecipe;

            // Any earlier controller is destroyed so that only the newly built one drives cooking.
            if (cookingProcessController != null)
            {
                Destroy(cookingProcessController);
            }

            Singleton<FlyingRecipeController>.Instance.gameObject.SetActive(false);

            // Each listed dessert type adds its own controller component.
            // GetComponent<CookingController> then finds that component, so every added type must
            // derive from CookingController.
            cookingProcessController = new GameObject("[CookingProcessController]");
            switch (GlobalGameState.currentDessertType)
            {
                case DessertType.Bread:
                    cookingProcessController.AddComponent<BreadCookingController>();
                    break;
                case DessertType.Cookie:
                    cookingProcessController.AddComponent<CookieCookingController>();
                    break;
                case DessertType.Donut:
                    cookingProcessController.AddComponent<DonutCookingController>();
                    break;
                case DessertType.EggTart:
                    cookingProcessController.AddComponent<EggTartCookingController>();
                    break;
                case DessertType.Cake:
                    cookingProcessController.AddComponent<CakeCookingController>();
                    break;
                case DessertType.Pizza:
                    cookingProcessController.AddComponent<PizzaCookingController>();
                    break;
                case DessertType.Pudding:
                    cookingProcessController.AddComponent<PuddingCookingController>();
                    break;
                default:
                    break;
            }

            cookingProcessController.GetComponent<CookingController>().StartCookingProcess();

            (BaseUICanvasController.CurrentCanvasController as KitchenSceneUICanvasController).SwitchHomePanel(false);
            (BaseUICanvasController.CurrentCanvasController as KitchenSceneUICanvasController).SwitchCookingPanel(true);

            DataCollection.SendStartMakeDessertsCount(GlobalGameState.currentDessertType);
        }

        public void OnCurrentDessertCookingProcessFinished()
        {
            DebugLogger.Log("OnCurrentDessertCookingProcessFinished");
            // Marks the current dessert as unlocked by its enum index. The array is saved and then
            // read back, so the in-memory copy matches what was stored.
            dessertUnlockStatus[(int)GlobalGameState.currentDessertType] = true;
            PlayerPrefsManager.SetDessertUnlockStatus(dessertUnlockStatus);
            dessertUnlockStatus = PlayerPrefsManager.GetDessertUnlockStatus();
            DataCollection.SendFinishMakeDessertsCount(GlobalGameState.currentDessertType);
            DataCollection.SendEventEnd(DataCollectionParam.制作环节时长);
        }

        protected override void CreateBackgroundSound()
        {
            // Reuses the existing AudioSource if there is one, so calling this again does not add
            // a second source.
            if (backgroundAudioSource == null)
            {
                backgroundAudioSource = gameObject.AddComponent<AudioSource>();
            }

            int enterCount = PlayerPrefsManager.GetKitchenSceneEnterCount();
            // Alternates tracks by visit parity: a count of 4 picks "01001_2", and 5 picks
            // "01001_1".
            if (enterCount % 2 == 0)
            {
                backgroundAudioSource.clip = SoundManager.Instance.LoadSound("01001_2");
            }
            else
            {
                backgroundAudioSource.clip = SoundManager.Instance.LoadSound("01001_1");
            }

            backgroundAudioSource.loop = true;
            backgroundAudioSource.volume = GlobalGameState.kitchenSceneBGMVolume;
            backgroundAudioSource.Play();
            // Registers this source with SoundManager as the background source.
            SoundManager.Instance.backgroundAudioSource = backgroundAudioSource;
        }
    }
}
