/*
 * Builds a garden scene for tests out of plain GameObjects and then plays it the way a player
 * would. Load stages the dessert the kitchen leaves, registers the Resources prefabs and builders
 * for both scenes, and has the game's scene manager load the garden. The garden's builder, Build,
 * assembles cameras, reference positions, canvas panels and paths while they are inactive, then
 * switches them on with the game manager last. The public fields keep the built parts for tests,
 * and the Playing helpers map world points to screen points, send drags and clicks through the
 * EventSystem or straight to handlers, and advance the scene to its character or feeding stage.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using BakingCommon;
using GardenScene;
using LDFW.Tweener;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static Baking.Tests.KitchenSceneFixture;
using GameSceneManager = Talmenix.baking.SceneManager;

namespace Baking.Tests
{
    /// <summary>
    /// The garden scene "花园场景" as a test's host builds it: the objects the garden's code looks up,
    /// with the child names and components it needs, and the prefabs it loads from Resources. The
    /// table stands at the origin with four chairs round it; the scene is entered from the kitchen
    /// with the cooked dessert left as "[DessertResult]".
    /// </summary>
    public class GardenSceneFixture
    {
        public const string SceneName = "花园场景";
        public const string KitchenSceneName = "甜品屋";
        public const int PiecesPerDessert = 4;

        /// <summary>
        /// The eight guest types, in the order used for the panel slots and the dandelion prefabs.
        /// </summary>
        public static readonly CharacterType[] Guests =
        {
            CharacterType.QiQi, CharacterType.ChangJingLu, CharacterType.CiWei, CharacterType.HeMa, CharacterType.LaoShu,
            CharacterType.HuLi, CharacterType.TuZi, CharacterType.FengHou,
        };

        /// <summary>
        /// Resource paths indexed by OrnamentType's value. RegisterPrefabs casts an index to the
        /// type, and Position casts the type back to pick a path, so both rely on this order.
        /// </summary>
        static readonly string[] OrnamentResources = { "GardenScene/yizi", "GardenScene/zhuobu", "GardenScene/plate", "GardenScene/chabei", "GardenScene/chahu" };
        /// <summary>
        /// Four chairs 1.3 from the centre, one on each side of the table. The sky paths and
        /// ChairPoint reuse these points.
        /// </summary>
        static readonly Vector3[] ChairPositions = { new Vector3(0f, 0f, -1.3f), new Vector3(1.3f, 0f, 0f), new Vector3(0f, 0f, 1.3f), new Vector3(-1.3f, 0f, 0f) };
        /// <summary>
        /// The height of the table top, shared by the plates, the cups, the pot and the eat
        /// camera's target.
        /// </summary>
        const float TableTop = 0.72f;

        public GardenSceneMainCameraController mainCamera;
        public Camera ornamentCamera, zoomOutCamera, eatCamera;
        public GardenSceneUICanvasController canvas;
        public Button endEatButton;
        public RectTransform ornamentPanel, characterPanel;
        public OrnamentPanelControllerOldVersion ornamentPanelController;
        public Button ornamentCloseButton;
        public CharacterPanelControllerV2 characterPanelController;
        public Button characterCloseButton;
        public List<CharacterUIControllerV2> slots = new List<CharacterUIControllerV2>();
        public ReferencePositionParentController positions;
        public Transform partyProps;
        public GardenScenePartyObjectController partyProp;
        public GardenScenePresentBoxController presentBox;
        public GardenScenePresentBoxPanelController presentPanel;
        public List<Animator> cheerCharacters = new List<Animator>();
        public Animator miaoMiao;
        public GardenSceneTeaPotController teaPot;
        public List<GardenSceneTeaCupController> teaCups = new List<GardenSceneTeaCupController>();
        public Vector3 floorStart;
        /// <summary>
        /// Set only by the kitchen scene's registered builder. Tests wait on it to see the kitchen
        /// load.
        /// </summary>
        public bool kitchenLoaded;
        Camera uiCamera;
        /// <summary>
        /// The root objects made inactive during Build, all switched on together at its end.
        /// </summary>
        readonly List<GameObject> roots = new List<GameObject>();

        /// <summary>
        /// Leaves the dessert as the kitchen does, registers the garden and the kitchen, and has the
        /// kitchen's scene manager load the garden; returns once the garden has started.
        /// </summary>
        public static GardenSceneFixture Load(DessertType dessert)
        {
            var fixture = new GardenSceneFixture();
            // A fresh start of the app: no drag lock left from an earlier run.
            typeof(CharacterUIControllerV2).GetField("nextDragTime", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, 0f);
            GlobalGameState.currentDessertType = dessert;
            LeaveDessertResult();
            // The prefabs must be registered before the garden builds, because Position
            // instantiates variant 0 of each ornament model.
            fixture.RegisterPrefabs();
            SceneManager.RegisterScene(SceneName, fixture.Build);
            // The kitchen's builder builds nothing and only records that the kitchen was loaded.
            SceneManager.RegisterScene(KitchenSceneName, () => fixture.kitchenLoaded = true);
            GameSceneManager.Ins.LoadScene(SceneType.Garden);
            // Waits up to 3 s for the game manager to exist, then runs one more frame so its
            // start-up runs.
            Engine.RunUntil(() => GardenSceneGameManager.Instance != null, 3f);
            Engine.Step();
            return fixture;
        }

        /// <summary>
        /// The cooked dessert as the kitchen leaves it: a kept root object of pieces.
        /// </summary>
        static void LeaveDessertResult()
        {
            var result = new GameObject(GlobalGameState.dessertResultName);
            for (int i = 0; i < PiecesPerDessert; i++)
            {
                var piece = Child(result.transform, "Piece" + i, typeof(MeshRenderer));
                // Each piece gets a mesh with 0.2-unit bounds centred on it, so the piece has a
                // size.
                piece.gameObject.AddComponent<MeshFilter>().sharedMesh = new Mesh { bounds = new Bounds(Vector3.zero, Vector3.one * 0.2f) };
            }
            // Kept across the scene load so the garden can find the dessert by name.
            UnityEngine.Object.DontDestroyOnLoad(result);
        }

        void RegisterPrefabs()
        {
            for (int i = 0; i < OrnamentResources.Length; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    // Five resources times four variants make 20 models. Each is named by its path
                    // plus the variant digit: resource index 3 with variant 2 gives
                    // "GardenScene/chabei2".
                    Resources.Register(OrnamentResources[i] + j, OrnamentModel(OrnamentResources[i] + j, (OrnamentType)i, j));
                }
            }
            Resources.Register("GardenScene/OrnamentCheckMark", Engine.CreatePrefab("OrnamentCheckMark", typeof(MeshRenderer)));
            Resources.Register("GardenScene/OrnamentShadow", Engine.CreatePrefab("OrnamentShadow", typeof(MeshRenderer)));
            foreach (var guest in Guests)
            {
                // One dandelion prefab is registered per guest type, at a path ending in the
                // type's name.
                Resources.Register("GardenScene/Dandelion/" + guest, Engine.CreatePrefab("Dandelion", typeof(DandelionController)));
            }
            foreach (var nut in CommonFunctions.GetBreadNutList())
            {
                var prize = Engine.CreatePrefab(nut);
                // Each nut prize holds a ModelTransform child with a renderer named after the nut,
                // under the path the present box loads.
                Child(Child(prize.transform, "ModelTransform"), nut, typeof(MeshRenderer));
                Resources.Register("KitchenScene/ExtraIngredientStep/Nuts/" + nut, prize);
            }
            // The seven topping paths, registered as in the kitchen.
            HeatAndServeStepLayouts.RegisterToppings(HeatAndServeStepLayouts.Paths(HeatAndServeStepLayouts.GuoJiangPrefix, 7));
        }

        /// <summary>
        /// An ornament model: its renderer, the OrnamentController naming its type and variant, and
        /// for a cup the box it is picked up by.
        /// </summary>
        static GameObject OrnamentModel(string name, OrnamentType type, int variant)
        {
            var model = Engine.CreatePrefab(name, typeof(MeshRenderer));
            if (type == OrnamentType.TeaCup)
            {
                // A tea cup's box is centred 0.1 up with 0.2-unit sides; tests press that centre
                // to pick up a cup.
                SetBox(model, new Vector3(0f, 0.1f, 0f), Vector3.one * 0.2f);
            }
            var ornament = model.AddComponent<OrnamentController>();
            ornament.ornamentType = type;
            ornament.ornamentIndexID = variant;
            return model;
        }

        public void Build()
        {
            // The order matters: BuildPresentPanel reads uiCamera, which BuildCameras sets, and
            // Position in BuildPositions needs the registered ornament prefabs.
            BuildCameras();
            BuildPositions();
            BuildCanvas();
            BuildPaths();

            // The manager starts inactive so its fields are filled in before its scripts wake.
            var manager = Inactive("GardenSceneGameManager");
            var gameManager = manager.AddComponent<GardenSceneGameManager>();
            gameManager.mainCameraController = mainCamera;
            partyProps = Child(manager.transform, "PartyProps");
            var prop = Child(partyProps, "PartyProp", typeof(BoxCollider), typeof(Animator));
            // The prop stands at (4.5, 0.5, -2), beside the table and off every chair.
            prop.position = new Vector3(4.5f, 0.5f, -2f);
            partyProp = prop.gameObject.AddComponent<GardenScenePartyObjectController>();
            gameManager.partySceneGameObjectParent = partyProps;
            gameManager.FoodShadow = Child(manager.transform, "FoodShadow", typeof(MeshRenderer)).GetComponent<MeshRenderer>();
            gameManager.FoodSteam = Child(manager.transform, "FoodSteam", typeof(ParticleSystem)).GetComponent<ParticleSystem>();

            foreach (var root in roots)
            {
                root.SetActive(true);
            }
            // The manager is activated after every root, so when it wakes, the cameras, positions,
            // canvas and paths are already active.
            manager.SetActive(true);
        }

        GameObject Root(string name, params Type[] components)
        {
            // Made inactive and recorded, so Build can activate all roots at once.
            var root = Inactive(name, components);
            roots.Add(root);
            return root;
        }

        void BuildCameras()
        {
            var cameraObject = Root("Main Camera");
            // The tag lets Camera.main find this camera, and the PhysicsRaycaster lets EventSystem
            // presses hit colliders.
            cameraObject.tag = "MainCamera";
            cameraObject.AddComponent<Camera>();
            cameraObject.AddComponent<PhysicsRaycaster>();
            mainCamera = cameraObject.AddComponent<GardenSceneMainCameraController>();
            mainCamera.cameraShaker = cameraObject.AddComponent<LDFWTweenPosition>();
            // Each station camera looks at a point near the table top. The game's camera
            // controller can then switch to the station's view by its field.
            ornamentCamera = Station("OrnamentCamera", new Vector3(0f, 4f, -6f), new Vector3(0f, 0.5f, 0f));
            zoomOutCamera = Station("ZoomOutCamera", new Vector3(0f, 2f, -8f), new Vector3(0f, 0.6f, 0f));
            eatCamera = Station("EatCamera", new Vector3(0f, 4f, -2.5f), new Vector3(0f, TableTop, 0f));
            mainCamera.ornamentCamera = ornamentCamera;
            mainCamera.zoomOutCamera = zoomOutCamera;
            mainCamera.eatCamera = eatCamera;
            mainCamera.eatCamera2 = Station("EatCamera2", new Vector3(0f, 3f, -2f), Vector3.zero);
            // The main camera starts at (0, 5, -10), behind and above the table.
            cameraObject.transform.position = new Vector3(0f, 5f, -10f);

            var uiCameraObject = Root("UICamera");
            uiCamera = uiCameraObject.AddComponent<Camera>();
            // The UI camera stands far back, at z = -1000.
            uiCameraObject.transform.position = new Vector3(0f, 0f, -1000f);
            uiCameraObject.AddComponent<GardenSceneUICameraController>();
        }

        static Camera Station(string name, Vector3 position, Vector3 lookAt)
        {
            // Station objects are not roots, so they are active from the start.
            var station = new GameObject(name).AddComponent<Camera>();
            station.transform.position = position;
            station.transform.LookAt(lookAt);
            return station;
        }

        void BuildPositions()
        {
            var scene = Root("Scene");
            var parentObject = Root("ReferencePositions");
            positions = parentObject.AddComponent<ReferencePositionParentController>();
            // Every list starts empty so the controllers can fill or read it without a null check.
            positions.chairTransformList = new List<ReferencePositionController>();
            positions.tableTransformList = new List<ReferencePositionController>();
            positions.plateTransformList = new List<ReferencePositionController>();
            positions.teaCupTransformList = new List<ReferencePositionController>();
            positions.teaPotTransformList = new List<ReferencePositionController>();
            positions.currentTransformList = new List<ReferencePositionController>();
            positions.walkingCharacterList = new List<CharacterController>();

            foreach (var position in ChairPositions)
            {
                var chair = Position<ReferencePositionChairController>(parentObject.transform, "Chair", OrnamentType.Chair, position);
                // Each chair has a 0.6 by 0.5 by 0.6 box standing on the floor with its centre
                // 0.25 up, the height ChairPoint aims at.
                SetBox(chair.gameObject, new Vector3(0f, 0.25f, 0f), new Vector3(0.6f, 0.5f, 0.6f));
                positions.chairTransformList.Add(chair);
            }
            var table = Position<ReferencePositionController>(parentObject.transform, "Table", OrnamentType.TableCloth, Vector3.zero);
            // The table's box is 1.6 wide and rises 0.7 from the floor, just under TableTop.
            SetBox(table.gameObject, new Vector3(0f, 0.35f, 0f), new Vector3(1.6f, 0.7f, 1.6f));
            positions.tableTransformList.Add(table);

            // One plate sits at the centre, and the other three are 0.55 out toward chairs 0, 1
            // and 3.
            var platePositions = new[] { new Vector3(0f, TableTop, 0f), new Vector3(0f, TableTop, -0.55f), new Vector3(0.55f, TableTop, 0f), new Vector3(-0.55f, TableTop, 0f) };
            foreach (var position in platePositions)
            {
                var plate = Position<ReferencePositionPlateController>(parentObject.transform, "Plate", OrnamentType.Plate, position);
                // Seven references, one for each DessertType value from 0 to 6, each named after
                // its type.
                plate.dessertPositionReference = new Transform[7];
                for (int d = 0; d < 7; d++)
                {
                    var reference = Child(plate.transform, ((DessertType)d).ToString());
                    for (int p = 0; p < PiecesPerDessert; p++)
                    {
                        // The slot layout is p = 0 at (-0.15, 0.1, -0.15), p = 1 at (0.15, 0.1,
                        // -0.15), p = 2 at (-0.15, 0.1, 0.15) and p = 3 at (0.15, 0.1, 0.15).
                        Child(reference, "Slot" + p).localPosition = new Vector3(p % 2 == 0 ? -0.15f : 0.15f, 0.1f, p < 2 ? -0.15f : 0.15f);
                    }
                    plate.dessertPositionReference[d] = reference;
                }
                positions.plateTransformList.Add(plate);
            }

            positions.teaCupControllerList = new List<GardenSceneTeaCupController>();
            // The two cups stand on opposite corners of the table top.
            foreach (var position in new[] { new Vector3(0.45f, TableTop, -0.45f), new Vector3(-0.45f, TableTop, 0.45f) })
            {
                var cupPosition = Position<ReferencePositionController>(parentObject.transform, "TeaCup", OrnamentType.TeaCup, position);
                var cup = cupPosition.gameObject.AddComponent<GardenSceneTeaCupController>();
                TeaParts(cup);
                teaCups.Add(cup);
                positions.teaCupTransformList.Add(cupPosition);
                positions.teaCupControllerList.Add(cup);
            }
            // The controller's two single cup fields point at the same two cups as the list.
            positions.teaCupController0 = teaCups[0];
            positions.teaCupController1 = teaCups[1];

            var potPosition = Position<ReferencePositionController>(parentObject.transform, "TeaPot", OrnamentType.TeaPot, new Vector3(0.45f, TableTop, 0.45f));
            // The pot stands on a third corner with a 0.3-unit box, centred 0.15 up, that tests
            // drag it by.
            SetBox(potPosition.gameObject, new Vector3(0f, 0.15f, 0f), Vector3.one * 0.3f);
            teaPot = potPosition.gameObject.AddComponent<GardenSceneTeaPotController>();
            TeaParts(teaPot);
            teaPot.SteamEffect = teaPot.steamEffect.GetComponent<ParticleSystem>();
            teaPot.teaEffectParticle = Child(potPosition.transform, "TeaEffect", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
            teaPot.teaRotatePositionTweener = potPosition.gameObject.AddComponent<LDFWTweenPosition>();
            // While pouring, the pot moves from (0, -0.117, 0) to (0.02, -0.1, 0) over 0.5 s, and
            // the rotation tween tilts it 46 degrees about z.
            teaPot.teaRotatePositionTweener.Init(new Vector3(0f, -0.117f, 0f), new Vector3(0.02f, -0.1f, 0f), 0.5f, 0f, false);
            teaPot.teaRotationTweener = potPosition.gameObject.AddComponent<LDFWTweenRotation>();
            teaPot.teaRotationTweener.Init(Vector3.zero, new Vector3(0f, 0f, 46f), 0.5f, 0f, false);
            var target = Child(potPosition.transform, "TeaCupTarget");
            target.position = new Vector3(0f, 0.8f, 0f);
            // TeaCupTarget's box spans y from 0.65 to 0.95 and 2 by 2 across, so it covers the
            // table top at 0.72, where the cups stand.
            SetBox(target.gameObject, Vector3.zero, new Vector3(2f, 0.3f, 2f));
            teaPot.teaCupTargetCollider = target.GetComponent<BoxCollider>();
            teaPot.teaCupControllerList = teaCups.ToArray();
            positions.teaPotTransformList.Add(potPosition);
            positions.teaPotController = teaPot;
            positions.teaPotControllerList = new List<GardenSceneTeaPotController> { teaPot };

            // The ornament box is 6 by 1 by 6 and stands on the floor.
            positions.ornamentBoxCollider = SetBox(Child(scene.transform, "OrnamentBox").gameObject, new Vector3(0f, 0.5f, 0f), new Vector3(6f, 1f, 6f));
            var floor = Child(scene.transform, "Floor").gameObject.AddComponent<MeshCollider>();
            var floorMesh = new Mesh();
            floorMesh.vertices = new[] { new Vector3(-3f, 0f, -3f), new Vector3(-3f, 0f, 3f), new Vector3(3f, 0f, 3f), new Vector3(3f, 0f, -3f) };
            // The triangles 0, 1, 2 and 0, 2, 3 make a 6 by 6 square floor at y = 0, whose bounds
            // are then recomputed.
            floorMesh.triangles = new[] { 0, 1, 2, 0, 2, 3 };
            floorMesh.RecalculateBounds();
            floor.sharedMesh = floorMesh;
            positions.floorPositionBoxCollider = floor;
            // The ground box is 60 by 60 with its top at y = 0, under the floor.
            positions.groundPositionBoxCollider = SetBox(Child(scene.transform, "Ground").gameObject, new Vector3(0f, -0.05f, 0f), new Vector3(60f, 0.1f, 60f));
            // The air box is centred at (0, 6, 6) and measures 16 by 4 by 4; AirPosition below
            // marks its centre.
            positions.airPositionBoxCollider = SetBox(Child(scene.transform, "Air").gameObject, new Vector3(0f, 6f, 6f), new Vector3(16f, 4f, 4f));
            positions.airPosition = Child(scene.transform, "AirPosition");
            positions.airPosition.position = new Vector3(0f, 6f, 6f);
            positions.foodDisappear = Child(scene.transform, "FoodDisappear", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        }

        /// <summary>
        /// A reference position with the model it starts with, its swap effect and its indication.
        /// </summary>
        static T Position<T>(Transform parent, string name, OrnamentType type, Vector3 position) where T : ReferencePositionController
        {
            // Appending the parent's child count keeps the names unique: Chair0 to Chair3, then
            // Table4, Plate5 and so on.
            var spot = Child(parent, name + parent.childCount);
            spot.position = position;
            var controller = spot.gameObject.AddComponent<T>();
            controller.ornamentType = type;
            // The starting model is a clone of the type's variant 0, parented with its local pose
            // kept.
            var model = UnityEngine.Object.Instantiate(Resources.Load<GameObject>(OrnamentResources[(int)type] + "0")).transform;
            model.SetParent(spot, false);
            controller.ornamentModel = model;
            Child(spot, "SwitchOrnamentEffect", typeof(ParticleSystem));
            Child(spot, "IndicationSprite", typeof(SpriteRenderer));
            return controller;
        }

        static void TeaParts(GardenSceneTeaCupController tea)
        {
            tea.tea = Child(tea.transform, "Tea", typeof(MeshRenderer));
            tea.steamEffect = Child(tea.transform, "Steam", typeof(ParticleSystem));
            tea.shadow = Child(tea.transform, "Shadow").gameObject;
        }

        static BoxCollider SetBox(GameObject go, Vector3 center, Vector3 size)
        {
            // Reuses an existing box if the object already has one, so only its centre and size
            // change.
            var box = go.GetComponent<BoxCollider>() ?? go.AddComponent<BoxCollider>();
            box.center = center;
            box.size = size;
            return box;
        }

        void BuildPaths()
        {
            var paths = Root("Paths");
            paths.AddComponent<CharacterChairSetController>();
            var floorPath = paths.AddComponent<GardenSceneFloorPathController>();
            floorPath.startingPosition = Child(paths.transform, "StartingPosition");
            // The floor path starts at (3, 0, -3), a corner of the floor mesh.
            floorStart = floorPath.startingPosition.position = new Vector3(3f, 0f, -3f);
            var sky = paths.AddComponent<GardenSceneSkyPathController>();
            var chairPaths = new List<Transform>[4];
            for (int i = 0; i < 4; i++)
            {
                chairPaths[i] = new List<Transform>();
                // Each chair's sky path has two points: first 2 above the chair, then 0.5 above
                // it.
                foreach (float height in new[] { 2f, 0.5f })
                {
                    var point = Child(paths.transform, "SkyPoint" + i + "_" + height);
                    point.position = ChairPositions[i] + Vector3.up * height;
                    chairPaths[i].Add(point);
                }
            }
            sky.chairPath0 = chairPaths[0];
            sky.chairPath1 = chairPaths[1];
            sky.chairPath2 = chairPaths[2];
            sky.chairPath3 = chairPaths[3];
        }

        void BuildCanvas()
        {
            var canvasObject = Root("Canvas", typeof(RectTransform), typeof(Canvas));
            ((RectTransform)canvasObject.transform).sizeDelta = new Vector2(1920f, 1080f);
            canvas = canvasObject.AddComponent<GardenSceneUICanvasController>();
            var root = canvasObject.transform;

            var endEat = UIChild(root, "EndEatButton");
            endEat.gameObject.AddComponent<Image>();
            // The button slides from (300, -400) to (0, -400) over 0.3 s, the two positions the
            // end-of-meal test checks.
            endEat.gameObject.AddComponent<LDFWTweenUIAnchoredPosition>().Init(new Vector3(300f, -400f, 0f), new Vector3(0f, -400f, 0f), 0.3f, 0f, false);
            endEatButton = endEat.gameObject.AddComponent<Button>();
            endEatButton.onClick.AddListener(canvas.OnEndEatButtonClicked);

            var indication = UIChild(root, "CheckmarkIndication").gameObject.AddComponent<IndicationController>();
            // The indication animates through one scale tween.
            indication.tweenerBase = new LDFWTweenBase[] { indication.gameObject.AddComponent<LDFWTweenScale>() };
            canvas.checkmarkUniversalIndicationController = indication;

            BuildOrnamentPanel(root);
            BuildCharacterPanel(root);
            BuildPresentPanel(root);
        }

        void BuildOrnamentPanel(Transform root)
        {
            ornamentPanel = UIChild(root, "OrnamentPanel");
            canvas.ornamentRectTransform = ornamentPanel;
            ornamentPanelController = ornamentPanel.gameObject.AddComponent<OrnamentPanelControllerOldVersion>();
            var scroll = UIChild(ornamentPanel, "ScrollRect").gameObject.AddComponent<ScrollRect>();
            // The list scrolls vertically only: a 300 by 900 viewport over content 3000 tall.
            scroll.horizontal = false;
            scroll.viewport = (RectTransform)scroll.transform;
            scroll.viewport.sizeDelta = new Vector2(300f, 900f);
            scroll.content = UIChild(scroll.transform, "Content");
            scroll.content.sizeDelta = new Vector2(300f, 3000f);
            ornamentPanelController.scrollRect = scroll;
            ornamentPanelController.topMask = UIChild(ornamentPanel, "TopMask");
            var close = UIChild(ornamentPanel, "CloseButton");
            ornamentPanelController.closeButtonTweener = close.gameObject.AddComponent<LDFWTweenScale>();
            // The close button grows from 0 to 1 over 0.3 s; ToCharacterStep waits for its scale
            // before clicking it.
            ornamentPanelController.closeButtonTweener.Init(Vector3.zero, Vector3.one, 0.3f, 0f, false);
            ornamentCloseButton = close.gameObject.AddComponent<Button>();
            ornamentCloseButton.onClick.AddListener(ornamentPanelController.OnCloseButtonClicked);
        }

        void BuildCharacterPanel(Transform root)
        {
            characterPanel = UIChild(root, "CharacterPanel");
            canvas.characterRectTransform = characterPanel;
            characterPanelController = characterPanel.gameObject.AddComponent<CharacterPanelControllerV2>();
            var scroll = UIChild(characterPanel, "ScrollRect");
            scroll.gameObject.AddComponent<BaseInputDetector>();
            var bounds = new[] { "LowerLeftBound", "LeftBound", "RightBound", "LowerRightBound" };
            var boundPositions = new[] { new Vector2(-900f, -500f), new Vector2(-700f, -300f), new Vector2(700f, -300f), new Vector2(900f, -500f) };
            for (int i = 0; i < bounds.Length; i++)
            {
                // Four bounds: the outer corners at (±900, -500) and the inner ones at (±700,
                // -300).
                UIChild(scroll, bounds[i]).anchoredPosition = boundPositions[i];
            }
            var scrollController = scroll.gameObject.AddComponent<CharacterPanelScrollRectController>();
            scrollController.characterUIControllerList = new List<CharacterUIControllerV2>();
            scrollController.hiddenCharacterUIControllerList = new List<CharacterUIControllerV2>();
            foreach (var type in Guests)
            {
                var slot = UIChild(scroll, "Slot" + type);
                // Each slot prefers a width of 250 px.
                slot.gameObject.AddComponent<LayoutElement>().preferredWidth = 250f;
                slot.gameObject.AddComponent<LDFWTweenLayoutElement>();
                var slotController = slot.gameObject.AddComponent<CharacterUIControllerV2>();
                // Each slot holds its guest model, built under it by Guest.
                slotController.targetCharacter = Guest(slot, type);
                scrollController.characterUIControllerList.Add(slotController);
                slots.Add(slotController);
            }
            characterPanelController.scrollRectController = scrollController;
            characterPanelController.topMask = UIChild(characterPanel, "TopMask");
            var close = UIChild(characterPanel, "CloseButton");
            characterPanelController.closeButtonTweener = close.gameObject.AddComponent<LDFWTweenScale>();
            characterCloseButton = close.gameObject.AddComponent<Button>();
            characterCloseButton.onClick.AddListener(characterPanelController.OnCloseButtonClicked);
        }

        /// <summary>
        /// A guest as its prefab holds it: the model (child 0) with its animator and eat and drink
        /// points, the love and eating effects, and a dessert scale per dessert.
        /// </summary>
        static GardenSceneCharacterController Guest(Transform slot, CharacterType type)
        {
            var guest = Child(slot, type.ToString());
            // The model is created first, so it is the guest's child 0.
            var model = Child(guest, "Model", typeof(Animator));
            var helpPoint = Child(model, "help_point001");
            // The eat and drink points are 0.4 up and 0.1 forward, in line with the 0.4 offset of
            // MouthPoint.
            Child(helpPoint, "EatPoint").localPosition = new Vector3(0f, 0.4f, 0.1f);
            Child(helpPoint, "DrinkPoint").localPosition = new Vector3(0f, 0.4f, 0.1f);
            var controller = guest.gameObject.AddComponent<GardenSceneCharacterController>();
            controller.characterType = type;
            controller.loveEffect = Child(guest, "LoveEffect", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
            controller.eatFoodEffect = Child(guest, "EatFoodEffect", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
            controller.dessertLocalScaleList = new Vector3[7];
            for (int i = 0; i < 7; i++)
            {
                // A unit dessert scale for each of the seven desserts.
                controller.dessertLocalScaleList[i] = Vector3.one;
            }
            return controller;
        }

        void BuildPresentPanel(Transform root)
        {
            var panel = UIChild(root, "PresentBoxPanel");
            canvas.presentBoxRectTransform = panel;
            presentPanel = panel.gameObject.AddComponent<GardenScenePresentBoxPanelController>();
            presentPanel.background = UIChild(panel, "Background").gameObject.AddComponent<Image>();
            var fruitCanvas = UIChild(panel, "FruitCanvas");
            presentPanel.fruitCanvas = fruitCanvas.gameObject.AddComponent<Canvas>();
            // Fruit names come from both lists; the HashSet keeps a name that appears in both only
            // once, so each fruit gets one UI child.
            var fruits = new HashSet<string>(CommonFunctions.GetPizzaFruitList());
            fruits.UnionWith(CommonFunctions.GetCakeFruitList());
            foreach (var fruit in fruits)
            {
                // Every fruit entry starts hidden.
                UIChild(fruitCanvas, fruit).gameObject.SetActive(false);
            }

            var box = UIChild(panel, "PresentBox");
            box.gameObject.AddComponent<Animator>();
            presentBox = box.gameObject.AddComponent<GardenScenePresentBoxController>();
            presentBox.inputDetector = box.gameObject.AddComponent<BaseInputDetector>();
            presentBox.positionTweener = box.gameObject.AddComponent<LDFWTweenPosition>();
            // The box rises from -800 to 0 over 0.5 s.
            presentBox.positionTweener.Init(new Vector3(0f, -800f, 0f), Vector3.zero, 0.5f, 0f, false);
            presentBox.waitingEffect = Effect(box, "WaitingEffect");
            presentBox.click1Effect = Effect(box, "Click1Effect");
            presentBox.click2Effect = Effect(box, "Click2Effect");
            presentBox.click3Effect = Effect(box, "Click3Effect");
            presentBox.boxPresentingEffect = Child(box, "BoxPresentingEffect");
            presentBox.presentPresentingEffect = Child(box, "PresentPresentingEffect");
            presentBox.ribbonEffect = Child(box, "RibbonEffect");
            presentBox.uiCamera = uiCamera;
            // The present camera stands at z = -500, looking at the origin.
            presentBox.presentCamera = Station("PresentCamera", new Vector3(0f, 0f, -500f), Vector3.zero);
            miaoMiao = Child(panel, "MiaoMiao", typeof(Animator)).GetComponent<Animator>();
            presentBox.MiaoMiao = miaoMiao;
            presentBox.MiaoMiaoCloth = Child(panel, "MiaoMiaoCloth", typeof(Animator)).GetComponent<Animator>();
            presentBox.CheerCharacters = new List<Animator>();
            for (int i = 0; i < 8; i++)
            {
                // Cheering characters are named by CharacterType values 0 to 7 and start hidden.
                var cheer = Child(panel, ((CharacterType)i).ToString(), typeof(Animator)).GetComponent<Animator>();
                cheer.gameObject.SetActive(false);
                presentBox.CheerCharacters.Add(cheer);
                cheerCharacters.Add(cheer);
            }
        }

        static ParticleSystem Effect(Transform parent, string name)
        {
            return Child(parent, name, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        }

        // Playing ----------------------------------------------------------------------------------

        public static Vector2 ScreenOf(Vector3 world)
        {
            // Uses the game manager's main camera, so it only works after Load.
            return GardenSceneGameManager.Instance.mainCameraController.camera.WorldToScreenPoint(world);
        }

        /// <summary>
        /// A press, a first move by firstMove, moves on to the end point and a release, delivered to a
        /// UI element's handlers as the canvas raycast gives them, a frame apart.
        /// </summary>
        public static void UIDrag(GameObject target, Vector2 from, Vector2 firstMove, Vector2 to)
        {
            // One PointerEventData is reused for every call, so the press position and the running
            // position carry from call to call.
            var data = new PointerEventData(EventSystem.current) { position = from, pressPosition = from };
            target.GetComponent<IPointerDownHandler>().OnPointerDown(data);
            Engine.Step();
            // For example, from (960, 100) with firstMove (0, 40) to (960, 700) the drag points
            // are (960, 140), (960, 326.7), (960, 513.3) and (960, 700).
            var points = new List<Vector2> { from + firstMove };
            for (int i = 1; i <= 3; i++)
            {
                points.Add(Vector2.Lerp(from + firstMove, to, i / 3f));
            }
            foreach (var point in points)
            {
                // The delta is measured from the previous point, as in a real drag.
                data.delta = point - data.position;
                data.position = point;
                target.GetComponent<IDragHandler>().OnDrag(data);
                Engine.Step();
            }
            // The release comes at the last drag point; the whole drag takes six frames.
            target.GetComponent<IPointerUpHandler>().OnPointerUp(data);
            Engine.Step();
        }

        /// <summary>
        /// A drag of a scene object through the EventSystem: press on it, move to the end point, release.
        /// </summary>
        public static void SceneDrag(Vector2 from, Vector2 to)
        {
            EventSystem.current.Press(from);
            Engine.Step();
            // The drag moves in quarter steps: from (0, 0) to (400, 0) it visits 100, 200, 300 and
            // 400 on x.
            for (int i = 1; i <= 4; i++)
            {
                EventSystem.current.Drag(Vector2.Lerp(from, to, i / 4f));
                Engine.Step();
            }
            EventSystem.current.Release(to);
            Engine.Step();
        }

        public static void Click(Button button)
        {
            // Runs no frame; callers step or run the engine themselves afterwards.
            button.OnPointerClick(new PointerEventData(EventSystem.current));
        }

        /// <summary>
        /// The ornament step's panel entry of a type and variant.
        /// </summary>
        public OrnamentUIControllerOldVersion OrnamentEntry(OrnamentType type, int variant)
        {
            // Relies on the panel filling its content four entries per type, in type order: type
            // value 3 with variant 2 is child 14.
            return ornamentPanelController.scrollRect.content.GetChild((int)type * 4 + variant).GetComponent<OrnamentUIControllerOldVersion>();
        }

        /// <summary>
        /// From the garden's start to its character step: the ornament panel closed once its close
        /// button shows.
        /// </summary>
        public void ToCharacterStep()
        {
            // Waits up to 10 s for the close button to reach full size, then gives the panel 2.2 s
            // to close after the click.
            Engine.RunUntil(() => ornamentCloseButton.transform.localScale.x > 0.99f, 10f);
            Click(ornamentCloseButton);
            Engine.RunFor(2.2f);
        }

        /// <summary>
        /// Drags the guest of a list slot up out of the list and drops it at a screen point; returns
        /// at the frame after the drop.
        /// </summary>
        public void DropGuest(int slot, Vector2 screenPoint)
        {
            // A drop locks dragging for 0.6 s.
            Engine.RunFor(0.7f);
            // The drag starts at the bottom centre, (960, 100); its first move of 40 px straight
            // up lifts the guest out of the list.
            UIDrag(slots[slot].gameObject, new Vector2(960f, 100f), new Vector2(0f, 40f), screenPoint);
        }

        public Vector2 ChairPoint(int chair)
        {
            // Aims 0.25 above the chair, at the centre of its box.
            return ScreenOf(ChairPositions[chair] + new Vector3(0f, 0.25f, 0f));
        }

        /// <summary>
        /// Four guests seated straight on the chairs, then the guest panel closed: the feeding step
        /// runs until its first dessert is on the plate.
        /// </summary>
        public void ToFeedingStep()
        {
            ToCharacterStep();
            for (int i = 0; i < 4; i++)
            {
                // Every drop aims at chair 0's screen point.
                DropGuest(i, ChairPoint(0));
            }
            Click(characterCloseButton);
            // Feeding has begun once the manager's piece list has entries; the wait lasts up to 10
            // s.
            Engine.RunUntil(() => GardenSceneGameManager.Instance.dessertPieceControllerList != null && GardenSceneGameManager.Instance.dessertPieceControllerList.Length > 0, 10f);
            Engine.RunFor(0.2f);
        }

        public CharacterController Seated(int chair)
        {
            // Each chair entry is built as a ReferencePositionChairController, so this cast holds.
            return ((ReferencePositionChairController)positions.chairTransformList[chair]).currentCharacter;
        }

        public static Vector2 MouthPoint(CharacterController guest)
        {
            // The 0.4 offset matches the height of the eat and drink points.
            return ScreenOf(guest.transform.position + Vector3.up * 0.4f);
        }

        /// <summary>
        /// Feeds every piece on the plate, each to a guest that is free, and waits for the next round.
        /// </summary>
        public void EatRound()
        {
            var manager = GardenSceneGameManager.Instance;
            int guest = 0;
            // Child 0 is taken each time, because a fed piece leaves the parent. Guests cycle 0 to
            // 3, so four pieces go to guests 0, 1, 2 and 3.
            while (manager.dessertParent.childCount > 0)
            {
                // Waits up to 5 s for the next guest in turn to be free.
                Engine.RunUntil(() => !Seated(guest % 4).IsCharacterBusy(), 5f);
                var piece = manager.dessertParent.GetChild(0);
                SceneDrag(ScreenOf(piece.position), MouthPoint(Seated(guest % 4)));
                guest++;
            }
        }
    }
}
