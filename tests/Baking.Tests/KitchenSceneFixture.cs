/*
 * Builds the kitchen scene as objects created in code and registers that builder under the scene's
 * name, so SceneManager.LoadScene can run it. Build makes each object inactive, wires its fields
 * and child objects, and then activates it, creating the game manager last. Load resets a global
 * walk-in flag when asked, loads the scene and can run 0.2 s of frames. The public fields give
 * tests the built objects. The static helpers (Inactive, Child, UIChild, Prefab, Part, Box,
 * SetField, ScreenPoint) are also used by the step layouts to build their prefabs.
 */
using System;
using System.Reflection;
using BakingCommon;
using KitchenScene;
using LDFW.Tweener;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Baking.Tests
{
    /// <summary>
    /// The kitchen scene "甜品屋" as a test's host builds it: the objects the kitchen's code looks up,
    /// with the child names and components it needs. Build objects inactive, fill their fields, then
    /// activate them, as a scene load wakes its objects.
    /// </summary>
    public class KitchenSceneFixture
    {
        /// <summary>
        /// The same constant is used to register the builder and to load the scene, so the two
        /// always match.
        /// </summary>
        public const string SceneName = "甜品屋";

        /// <summary>
        /// These fields are filled in by Build, so they stay null until the registered builder has
        /// run.
        /// </summary>
        public KitchenSceneGameManager gameManager;
        public KitchenSceneUICanvasController canvas;
        public KitchenSceneMainCameraController mainCamera;
        public Camera uiCamera;
        public MiaoMiaoController miaoMiao;
        public FlyingRecipeController flyingRecipe;
        public Animator flyingRecipeAnimator;
        public RecipeBookPanelController recipeBook;
        public RecipeDisplayPanelController recipeDisplay;
        public ProgressBarController progressBar;
        /// <summary>
        /// Set to the last point of the pre-baking path; the walk-in test compares MiaoMiao's
        /// position with this point.
        /// </summary>
        public Transform miaoMiaoWalkInEnd;

        /// <summary>
        /// Registers the kitchen scene and loads it; with startHome the first frames run, so the
        /// kitchen's start (walk-in skipped) is over.
        /// </summary>
        public static KitchenSceneFixture Load(bool skipWalkIn = true, bool startHome = true)
        {
            // Each call registers a new fixture's Build, so the instance returned is the one whose
            // fields that build fills.
            var fixture = new KitchenSceneFixture();
            SceneManager.RegisterScene(SceneName, fixture.Build);
            if (skipWalkIn)
            {
                // Clearing the flag makes the load count as a later entry, with no walk-in. When
                // skipWalkIn is false the flag is left as it is.
                GlobalGameState.isFirstEnteringBakingSceneSinceStartOfGame = false;
            }
            SceneManager.LoadScene(SceneName);
            if (startHome)
            {
                // 0.2 s is the time the repeat-load test needs for the home panel to appear.
                Engine.RunFor(0.2f);
            }
            return fixture;
        }

        /// <summary>
        /// Starts cooking a dessert where the program starts it.
        /// </summary>
        public void StartDessert(DessertType dessertType)
        {
            // The dessert type is written before StartCookingProcess runs, so the global holds it
            // when the process starts.
            GlobalGameState.currentDessertType = dessertType;
            gameManager.StartCookingProcess();
        }

        public void Build()
        {
            // The effect is registered before anything wakes, so it can be loaded from that
            // Resources path. A copy made from it is named "UnlockDessertEffect(Clone)", the name
            // the unlock tests search for under a recipe slot.
            Resources.Register("KitchenScene/UI/UnlockDessertEffect", new GameObject("UnlockDessertEffect", typeof(ParticleSystem)));
            BuildCameras();
            BuildCanvas();
            BuildMiaoMiao();
            BuildFlyingRecipe();

            var qiqi = Inactive("QiQiMask");
            // The mask controller's uvTweener is a UV tween on the same object.
            qiqi.AddComponent<QiQiMaskController>().uvTweener = qiqi.AddComponent<LDFWTweenUV>();
            qiqi.SetActive(true);

            var dessertPositions = Inactive("DessertPositions");
            // Builds one "<Dessert>Result" child for each DessertType value, with Position0 to
            // Position2 spaced 0.2 apart along x (0, 0.2, 0.4).
            foreach (DessertType dessert in Enum.GetValues(typeof(DessertType)))
            {
                var result = Child(dessertPositions.transform, dessert + "Result");
                for (int i = 0; i < 3; i++)
                {
                    Child(result, "Position" + i).localPosition = new Vector3(i * 0.2f, 0f, 0f);
                }
            }
            dessertPositions.AddComponent<KitchenSceneDessertPositionController>();
            dessertPositions.SetActive(true);

            var manager = Inactive("GameManager");
            // The game manager is added and activated last, so every other built object already
            // exists and is active when it wakes.
            gameManager = manager.AddComponent<KitchenSceneGameManager>();
            manager.SetActive(true);
        }

        private void BuildCameras()
        {
            var cameraObject = Inactive("Main Camera");
            // The MainCamera tag makes this camera Camera.main, which ScreenPoint projects
            // through. The PhysicsRaycaster lets EventSystem clicks hit 3D colliders.
            cameraObject.tag = "MainCamera";
            cameraObject.AddComponent<Camera>();
            cameraObject.AddComponent<PhysicsRaycaster>();
            mainCamera = cameraObject.AddComponent<KitchenSceneMainCameraController>();
            float z = 0f;
            // Each public instance field of type Camera that the controller declares itself
            // (inherited fields are skipped) gets a new camera object named after the field. The
            // cameras sit at y = 1 and step back along z in field order: the first at -0.5, then
            // -1.0, and so on.
            foreach (var field in typeof(KitchenSceneMainCameraController).GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (field.FieldType == typeof(Camera) && field.DeclaringType == typeof(KitchenSceneMainCameraController))
                {
                    var station = new GameObject(field.Name).AddComponent<Camera>();
                    station.transform.position = new Vector3(0f, 1f, z -= 0.5f);
                    field.SetValue(mainCamera, station);
                }
            }
            // The main camera starts at z = -10, away from every station camera, so a camera move
            // has a distance to cover. It looks along +z at the flying recipe's click effect at
            // (0, 1, -5), which therefore projects to the screen centre.
            cameraObject.transform.position = new Vector3(0f, 1f, -10f);
            cameraObject.SetActive(true);

            var uiCameraObject = Inactive("UICamera");
            uiCamera = uiCameraObject.AddComponent<Camera>();
            // 1000 units from the canvas at the origin; the circle hint test's halfHeight is based
            // on this distance.
            uiCameraObject.transform.position = new Vector3(0f, 0f, -1000f);
            uiCameraObject.AddComponent<KitchenSceneUICameraController>();
            uiCameraObject.SetActive(true);
        }

        private void BuildCanvas()
        {
            var canvasObject = Inactive("Canvas", typeof(RectTransform));
            ((RectTransform)canvasObject.transform).sizeDelta = new Vector2(1920f, 1080f);
            canvas = canvasObject.AddComponent<KitchenSceneUICanvasController>();
            var root = canvasObject.transform;
            canvas.homePanel = UIChild(root, "HomePanel");
            canvas.cookingPanel = UIChild(root, "CookingPanel");

            var indication = UIChild(root, "IndicationPanel");
            canvas.indicationPanelController = indication.gameObject.AddComponent<IndicationPanelController>();
            // Indication gives each of the three controllers an anchored-position tween that
            // targets its own transform.
            canvas.indicationPanelController.circleIndicationController = Indication(indication, "Circle");
            canvas.indicationPanelController.arrowIndicationController = Indication(indication, "Arrow");
            canvas.indicationPanelController.doubleArrowIndicationController = Indication(indication, "DoubleArrow");

            BuildRecipeBook(root);
            BuildRecipeDisplay(root);

            var extra = UIChild(root, "ExtraIngredientPanel");
            UIChild(extra, "BlackMask");
            var scroll = UIChild(UIChild(extra, "ScrollRectBackground"), "Scrollview").gameObject.AddComponent<ScrollRect>();
            // The scroll view uses its own rect as the viewport, with "Content" as its scrolled
            // child.
            scroll.viewport = scroll.transform as RectTransform;
            scroll.content = UIChild(scroll.transform, "Content");
            canvas.extraIngredientPanelController = extra.gameObject.AddComponent<ExtraIngredientPanelController>();

            var progress = UIChild(root, "ProgressBarPanel");
            var bar = UIChild(progress, "ProgressBar");
            progressBar = bar.gameObject.AddComponent<ProgressBarController>();
            progressBar.fillImage = UIChild(bar, "Fill").gameObject.AddComponent<Image>();
            canvas.progressPanelController = progress.gameObject.AddComponent<ProgressBarPanelController>();
            // The progress bar is set by name through SetField, which also finds non-public
            // fields.
            SetField(canvas.progressPanelController, "progressBarController", progressBar);

            var flyingPanel = UIChild(root, "FlyingRecipePanel");
            canvas.flyingRecipePanelController = flyingPanel.gameObject.AddComponent<FlyingRecipePanelController>();
            // The repeat-load test checks that this background's local scale is one.
            canvas.flyingRecipePanelController.backgroundTweener = UIChild(flyingPanel, "Background").gameObject.AddComponent<LDFWTweenColor>();
            // The canvas is activated only after every panel is wired. The recipe book and recipe
            // display panels were deactivated themselves, so they stay hidden until opened.
            canvasObject.SetActive(true);
        }

        private void BuildRecipeBook(Transform root)
        {
            var book = UIChild(root, "RecipeBookPanel");
            recipeBook = canvas.recipeBookPanelController = book.gameObject.AddComponent<RecipeBookPanelController>();
            recipeBook.background = UIChild(book, "Background");
            recipeBook.mask = UIChild(book, "Mask");
            recipeBook.pageParent = UIChild(book, "Pages");
            recipeBook.page0 = UIChild(recipeBook.pageParent, "Page0");
            recipeBook.page1 = UIChild(recipeBook.pageParent, "Page1");
            recipeBook.leftArrow = UIChild(book, "LeftArrow");
            recipeBook.leftArrowBackground = UIChild(book, "LeftArrowBackground");
            recipeBook.leftArrowBackground.gameObject.AddComponent<LDFWTweenScale>();
            recipeBook.leftArrowBackgroundShadow = UIChild(book, "LeftArrowBackgroundShadow");
            recipeBook.rightArrow = UIChild(book, "RightArrow");
            recipeBook.rightArrowBackground = UIChild(book, "RightArrowBackground");
            recipeBook.rightArrowBackground.gameObject.AddComponent<LDFWTweenScale>();
            recipeBook.rightArrowBackgroundShadow = UIChild(book, "RightArrowBackgroundShadow");
            recipeBook.page0CloseButton = UIChild(recipeBook.page0, "Close").gameObject.AddComponent<Button>();
            recipeBook.page1CloseButton = UIChild(recipeBook.page1, "Close").gameObject.AddComponent<Button>();
            recipeBook.backgroundCloseButton = recipeBook.background.gameObject.AddComponent<Button>();
            recipeBook.scaleTweener = recipeBook.pageParent.gameObject.AddComponent<LDFWTweenScale>();
            // Seven slots: indices 0 to 3 go on page0 and 4 to 6 on page1, each named after the
            // DessertType with that index. Tests take a slot's Icon child being active as the sign
            // that its dessert is unlocked.
            recipeBook.positionList = new RectTransform[7];
            for (int i = 0; i < 7; i++)
            {
                var recipe = UIChild(i <= 3 ? recipeBook.page0 : recipeBook.page1, ((DessertType)i).ToString());
                UIChild(recipe, "Icon");
                UIChild(recipe, "LockIcon");
                recipe.gameObject.AddComponent<LDFWTweenUIAnchoredPosition>();
                recipeBook.positionList[i] = recipe;
            }
            // The book starts hidden; the tests see it opened by a pending unlock or by
            // SwitchRecipeBookPanel.
            book.gameObject.SetActive(false);
        }

        private void BuildRecipeDisplay(Transform root)
        {
            var display = UIChild(root, "RecipeDisplayPanel");
            recipeDisplay = canvas.recipeDisplayPanelController = display.gameObject.AddComponent<RecipeDisplayPanelController>();
            recipeDisplay.centerPanel = UIChild(display, "CenterPanel");
            recipeDisplay.centerPanel.gameObject.AddComponent<LDFWTweenUIAnchoredPosition>();
            recipeDisplay.centerPanel.gameObject.AddComponent<LDFWTweenScale>();
            // The centre panel gets one child for each DessertType, named after it. The
            // flying-recipe test checks that only the "Donut" child is shown.
            foreach (DessertType dessert in Enum.GetValues(typeof(DessertType)))
            {
                UIChild(recipeDisplay.centerPanel, dessert.ToString());
            }
            recipeDisplay.closeButton = UIChild(display, "CloseButton");
            recipeDisplay.effect0 = UIChild(display, "Effect0");
            recipeDisplay.effect1 = UIChild(display, "Effect1");
            // The display's indication field takes the hint's transform, not its controller.
            recipeDisplay.indicationController = Indication(display, "Indication").transform;
            recipeDisplay.blackBackground = UIChild(display, "BlackBackground");
            display.gameObject.SetActive(false);
        }

        private void BuildMiaoMiao()
        {
            var miao = Inactive("MiaoMiao");
            foreach (var part in new[] { "Character", "Clothe", "Plate" })
            {
                Child(miao.transform, part).gameObject.AddComponent<Animator>();
            }
            // A unit box collider makes MiaoMiao a target for physics raycasts.
            miao.AddComponent<BoxCollider>().size = Vector3.one;
            miaoMiao = miao.AddComponent<MiaoMiaoController>();
            miaoMiao.loveEffect = Child(miao.transform, "LoveEffect").gameObject.AddComponent<ParticleSystem>();
            miaoMiao.helpPoint = Child(miao.transform, "HelpPoint");
            // The walk-in path runs from (-3, 0, 2) through (-1, 0, 1) to the origin. The
            // post-baking path starts at the origin and goes out to (3, 0, 2).
            miaoMiao.miaoMiaoPreBakingPathTransform = Path("PreBakingPath", new Vector3(-3f, 0f, 2f), new Vector3(-1f, 0f, 1f), new Vector3(0f, 0f, 0f));
            miaoMiaoWalkInEnd = miaoMiao.miaoMiaoPreBakingPathTransform.GetChild(2);
            miaoMiao.miaoMiaoPostBakingPathTransform = Path("PostBakingPath", new Vector3(0f, 0f, 0f), new Vector3(1f, 0f, 1f), new Vector3(3f, 0f, 2f));
            miao.SetActive(true);
        }

        private void BuildFlyingRecipe()
        {
            var recipe = Inactive("FlyingRecipe");
            flyingRecipeAnimator = recipe.AddComponent<Animator>();
            // Attaches a FlyingRecipeFlyingState to the "start_floating" state and gives that
            // state a length of 5 s.
            flyingRecipeAnimator.AddBehaviour(new FlyingRecipeFlyingState(), "start_floating");
            flyingRecipeAnimator.SetStateLength("start_floating", 5f);
            flyingRecipe = recipe.AddComponent<FlyingRecipeController>();
            var clickEffect = Child(recipe.transform, "UserClickEffect");
            // Seen from the main camera's start at (0, 1, -10), this point is straight ahead, 5
            // units away.
            clickEffect.position = new Vector3(0f, 1f, -5f);
            clickEffect.gameObject.AddComponent<SphereCollider>().radius = 0.5f;
            // The sphere of radius 0.5 gives clicks a target, and the input detector on the same
            // object receives them.
            clickEffect.gameObject.AddComponent<BaseInputDetector>();
            flyingRecipe.userClickEffect = clickEffect.gameObject.AddComponent<ParticleSystem>();
            flyingRecipe.recipeOpenEffect = Child(recipe.transform, "RecipeOpenEffect").gameObject.AddComponent<ParticleSystem>();
            flyingRecipe.indication = Child(recipe.transform, "Indication").gameObject.AddComponent<IndicationController>();
            // The recipe's indication has no tweens and targets the recipe's root.
            flyingRecipe.indication.tweenerBase = new LDFWTweenBase[0];
            flyingRecipe.indication.tweenerTarget = recipe.transform;
            recipe.SetActive(true);
        }

        private static Transform Path(string name, params Vector3[] points)
        {
            // The path root stays at the origin, and each point is placed by world position, so
            // its world and local positions are equal.
            var path = new GameObject(name).transform;
            for (int i = 0; i < points.Length; i++)
            {
                Child(path, "Point" + i).position = points[i];
            }
            return path;
        }

        private static IndicationController Indication(Transform parent, string name)
        {
            var indication = UIChild(parent, name).gameObject.AddComponent<IndicationController>();
            indication.tweenerBase = new LDFWTweenBase[] { indication.gameObject.AddComponent<LDFWTweenUIAnchoredPosition>() };
            indication.tweenerTarget = indication.transform;
            return indication;
        }

        public static GameObject Inactive(string name, params Type[] components)
        {
            // Callers add components only after this, so their Awake waits until the object is set
            // active.
            var go = new GameObject(name, components);
            go.SetActive(false);
            return go;
        }

        public static Transform Child(Transform parent, string name, params Type[] components)
        {
            var child = new GameObject(name, components).transform;
            // worldPositionStays is false, so the child keeps a zero local position under its
            // parent. Under an inactive parent its components wake only when the parent is
            // activated.
            child.SetParent(parent, false);
            return child;
        }

        public static RectTransform UIChild(Transform parent, string name)
        {
            // The cast holds because the RectTransform given at creation takes the place of the
            // plain Transform.
            return (RectTransform)Child(parent, name, typeof(RectTransform));
        }

        /// <summary>
        /// A prefab registered under its Resources path, named after the path's last part.
        /// </summary>
        public static GameObject Prefab(string path, params Type[] components)
        {
            // For "KitchenScene/UI/UnlockDessertEffect" the name is "UnlockDessertEffect". For a
            // path with no '/', LastIndexOf returns -1, so the whole string is used.
            var go = Engine.CreatePrefab(path.Substring(path.LastIndexOf('/') + 1), components);
            Resources.Register(path, go);
            return go;
        }

        /// <summary>
        /// A child of a prefab part, parented before its components are added, so none of them wakes
        /// in the asset.
        /// </summary>
        public static Transform Part(Transform parent, string name, Vector3 localPosition = default(Vector3), params Type[] components)
        {
            var part = new GameObject(name).transform;
            part.SetParent(parent, false);
            // localPosition defaults to zero when not given.
            part.localPosition = localPosition;
            foreach (var type in components)
            {
                part.gameObject.AddComponent(type);
            }
            return part;
        }

        public static BoxCollider Box(Transform t, Vector3 size, Vector3 center = default(Vector3))
        {
            var box = t.gameObject.AddComponent<BoxCollider>();
            box.size = size;
            // center defaults to the origin, so the box is centred on the part unless an offset is
            // passed.
            box.center = center;
            return box;
        }

        public static void SetField(object target, string name, object value)
        {
            // For an unknown name GetField returns null, and the SetValue call then throws.
            target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
        }

        /// <summary>
        /// The screen point of a world position, seen through the main camera as it is now.
        /// </summary>
        public static Vector2 ScreenPoint(Vector3 world)
        {
            // Camera.main is read at call time, so a point taken before a camera move does not
            // follow the move. The depth in z is dropped when the Vector3 result becomes a
            // Vector2.
            return Camera.main.WorldToScreenPoint(world);
        }
    }
}
