using System;
using System.Collections.Generic;
using System.Linq;
using KitchenScene;
using LDFW.Tweener;
using UnityEngine;
using UnityEngine.EventSystems;
using Object = UnityEngine.Object;
using static Baking.Tests.KitchenSceneFixture;

namespace Baking.Tests
{
    /// <summary>
    /// The prefabs of the brushing, pastry-molds and pizza steps and of what they load, as the host's
    /// assets would hold them (only the children, components and fields the code looks up), and the
    /// player's gestures on them. Step roots sit at the origin, so a local position is a world one.
    /// </summary>
    public static class BrushPastryPizzaLayout
    {
        const string Dir = "KitchenScene/";

        // ---------------------------------------------------------------- the kitchen's scene part

        /// <summary>
        /// Points the main camera's station cameras of these steps down at their work places.
        /// </summary>
        public static void AimStations(KitchenSceneFixture kitchen)
        {
            var c = kitchen.mainCamera;
            foreach (var station in new[] { c.breadBrush, c.breadExtraIngredient, c.donutBrush, c.donutExtraIngredient })
            {
                Aim(station, new Vector3(0f, 1.0f, -0.9f), new Vector3(0f, 0.05f, -0.05f));
            }
            foreach (var station in new[] { c.cakeBrushOperation1, c.cakeBrushOperation2, c.cakeSlide, c.cakePastryMold,
                         c.cakeExtraIngredient, c.cakeDisplay, c.cookieExtraIngredient,
                         c.pastryMoldGunAddIngredient, c.pastryMoldGunOperation, c.pastryMoldGunOperationEggTart })
            {
                Aim(station, new Vector3(0f, 1.2f, -0.8f), new Vector3(0f, 0.25f, 0.1f));
            }
            Aim(c.pizzaBrush, new Vector3(0f, 1.6f, -0.6f), new Vector3(-0.1f, 0.45f, 0.6f));
        }

        static void Aim(Camera station, Vector3 position, Vector3 target)
        {
            station.transform.position = position;
            station.transform.LookAt(target);
        }

        public static CookingController Cooking(KitchenSceneFixture kitchen)
        {
            return kitchen.gameManager.cookingProcessController.GetComponent<CookingController>();
        }

        /// <summary>
        /// The step (or part) once the cooking has come to it.
        /// </summary>
        public static T Await<T>() where T : Object
        {
            T found = null;
            MixStirBoilLayout.Until(() => (found = Object.FindObjectOfType<T>()) != null, 20f, typeof(T).Name + " in the scene");
            return found;
        }

        public static bool RaycasterOn()
        {
            return Camera.main.GetComponent<PhysicsRaycaster>().enabled;
        }

        // ---------------------------------------------------------------- brushing

        /// <summary>
        /// The brush step: the chocolate bowl with the brush in it, wired as the inspector holds it.
        /// </summary>
        public static void BrushStep()
        {
            var root = Prefab(Dir + "BrushStep/[BrushStepController]");
            root.AddComponent<BrushStepController>();
            var general = Part(root.transform, "GeneralParent", Vector3.zero);
            Part(general, "ResultParent", Vector3.zero);
            Part(general, "ResultPlate", Vector3.zero);
            Part(general, "Shadow", Vector3.zero);
            var bowl = Part(general, "ChocolateBowl", Vector3.zero);
            var bowlController = bowl.gameObject.AddComponent<BrushBowlController>();
            bowl.gameObject.AddComponent<LDFWTweenPosition>();
            var brushPart = Part(bowl, "Brush", new Vector3(0f, 0.06f, 0f));
            Box(brushPart, Vector3.one * 0.08f);
            var brush = brushPart.gameObject.AddComponent<BrushStepBrushController>();
            brush.animationController = brushPart.gameObject.AddComponent<Animator>();
            bowlController.brushToolController = brush;
        }

        /// <summary>
        /// The baked bread as the brush step loads it: two halves to brush, and the copy the nuts go on.
        /// </summary>
        public static void Bread()
        {
            foreach (var name in new[] { "BreadBakingResult1", "BreadBakingResult" })
            {
                var bread = Prefab(Dir + "BrushStep/" + name);
                for (int i = 0; i < 2; i++)
                {
                    var piece = Part(bread.transform, "Half" + i, new Vector3(i == 0 ? -0.085f : 0.085f, 0f, 0f));
                    Surface(piece, Flat(Vector3.right, Vector3.forward, Vector3.up, 0.08f, 0.02f));
                    piece.gameObject.AddComponent<MeshCollider>();
                    if (name == "BreadBakingResult1")
                    {
                        piece.gameObject.AddComponent<BreadBrushIngredientController>();
                    }
                }
            }
        }

        /// <summary>
        /// The donut step's result: one donut per name (the donut's shape index), as the fry step hands
        /// them on.
        /// </summary>
        public static Transform Donuts(params string[] names)
        {
            var result = KitchenSceneFixture.Inactive("DonutResult").transform;
            foreach (var name in names)
            {
                var donut = Part(result, name, Vector3.zero);
                DrawnDonut(donut);
                donut.gameObject.AddComponent<BoxCollider>();
                donut.gameObject.AddComponent<Rigidbody>();
            }
            result.gameObject.SetActive(true);
            return result;
        }

        /// <summary>
        /// A donut's mesh (texture coordinates in both channels, as the chocolate takes the second) and renderer.
        /// </summary>
        public static void DrawnDonut(Transform donut)
        {
            Surface(donut, Flat(Vector3.right, Vector3.forward, Vector3.up, 0.1f, 0.03f));
        }

        /// <summary>
        /// The nut tray elements of the bread: two nut models each, dropped at random.
        /// </summary>
        public static void Nuts()
        {
            foreach (var name in CommonFunctions.GetBreadNutList())
            {
                PanelElement(Dir + "ExtraIngredientStep/Nuts/" + name, "Nut", "NutHalf");
            }
        }

        /// <summary>
        /// The candy tray elements of the donut: the jar, then five candies named after the jar's index.
        /// </summary>
        public static void Candies()
        {
            for (int i = 0; i < 7; i++)
            {
                var model = PanelElement(Dir + "ExtraIngredientStep/Candy/Candy" + i, "Jar", "Candy" + i, "Candy" + i, "Candy" + i, "Candy" + i, "Candy" + i);
                model.GetChild(0).gameObject.AddComponent<ExtraIngredientCandyJarController>();
            }
        }

        // ---------------------------------------------------------------- pastry molds

        /// <summary>
        /// Where the cake's eight parts sit (on the pastry parent), their half size, and the tray's top.
        /// </summary>
        public const float CakePartHalfSize = 0.035f;
        public static readonly Vector3 TrayTop = new Vector3(0f, 0.29f, 0f);

        /// <summary>
        /// The pastry-molds step: the turning tray, the piping gun, the batter bowl and the spin arrow.
        /// </summary>
        public static void PastryMoldsStep()
        {
            var root = Prefab(Dir + "PastryMoldsStep/[PastryMoldsStepController]");
            var step = root.AddComponent<PastryMoldsStepController>();
            var general = Part(root.transform, "GeneralParent", Vector3.zero);
            var tray = Part(general, "PastryParent", Vector3.zero);
            var trayBox = Box(tray, new Vector3(0.34f, 0.12f, 0.34f));
            trayBox.center = TrayTop;
            tray.gameObject.AddComponent<LDFWTweenRotation>();
            Part(general, "ResultPastryParent", Vector3.zero);
            Part(general, "CakeOrnamentParent", Vector3.zero);
            Part(general, "PastryGunMask", Vector3.zero);

            var gunPart = Part(general, "PastryMoldGun", Vector3.zero);
            var gun = gunPart.gameObject.AddComponent<PastryMoldGunController>();
            gun.gunPositionTweener = gunPart.gameObject.AddComponent<LDFWTweenPosition>();
            gun.gunRotationTweener = gunPart.gameObject.AddComponent<LDFWTweenRotation>();
            gunPart.gameObject.AddComponent<Animator>();
            gun.selfCollider = Box(gunPart, Vector3.one * 0.12f);
            var hint = gunPart.gameObject.AddComponent<IndicationController>();
            hint.tweenerBase = new LDFWTweenBase[0];
            hint.tweenerTarget = Part(gunPart, "Hint", Vector3.zero);
            gun.gunBody = Part(gunPart, "GunBody", new Vector3(0f, -0.14f, 0f));
            gun.gunBody.gameObject.AddComponent<LDFWTweenPosition>();
            gun.gunBody.gameObject.AddComponent<LDFWTweenRotation>();
            gun.bodyCollider = Box(gun.gunBody, Vector3.one * 0.06f);
            Part(gun.gunBody, "BodyMesh", Vector3.zero).gameObject.AddComponent<SkinnedMeshRenderer>();
            var handAt = new Vector3(0f, 0.16f, 0f);
            gun.gunHand = Part(gunPart, "GunHand", handAt);
            var handTween = gun.gunHand.gameObject.AddComponent<LDFWTweenPosition>();
            handTween.fromValue = handAt;
            handTween.toValue = handAt;
            gun.handCollider = Box(gun.gunHand, Vector3.one * 0.08f);
            gun.handInputDetector = gun.gunHand.gameObject.AddComponent<BakingCommon.BaseInputDetector>();
            Part(gunPart, "help_naiyouqiang", Vector3.zero);
            gun.ingredientSkinnedMeshRenderer = Part(gunPart, "Ingredient", Vector3.zero).gameObject.AddComponent<SkinnedMeshRenderer>();
            gun.gunEndSkinnedMeshRenderer = Part(gunPart, "GunEnd", Vector3.zero).gameObject.AddComponent<SkinnedMeshRenderer>();

            var batterPart = Part(general, "IngredientParent", Vector3.zero);
            Box(batterPart, Vector3.one * 0.1f);
            var batter = batterPart.gameObject.AddComponent<PastryMoldsIngredientParentController>();
            batter.pastryMoldsGunScript = gun;
            var container = Part(batterPart, "Container", Vector3.zero);
            batter.containerAnimator = container.gameObject.AddComponent<Animator>();
            var bowlMesh = Part(container, "wan004", Vector3.zero).gameObject.AddComponent<SkinnedMeshRenderer>();
            bowlMesh.sharedMaterials = new[] { new Material(Shader.Find("Bowl")), new Material(Shader.Find("Batter")) };
            Part(container, "DJ_wan004_03", Vector3.zero);

            var arrowPart = Part(general, "CakeCreamSpinArrow", new Vector3(0.34f, 0.3f, -0.1f));
            arrowPart.gameObject.AddComponent<MeshRenderer>();
            Box(arrowPart, new Vector3(0.1f, 0.02f, 0.1f));
            arrowPart.gameObject.AddComponent<PastryMoldsSpinArrowController>().pastryMoldsStepController = step;
        }

        /// <summary>
        /// The egg tart step's result: six tart cases.
        /// </summary>
        public static Transform EggTarts()
        {
            EggTartFilling();
            var result = KitchenSceneFixture.Inactive("PastryResult").transform;
            for (int i = 0; i < 6; i++)
            {
                Part(result, "EggTart" + i, Vector3.zero).gameObject.AddComponent<EggTartController>();
            }
            result.gameObject.SetActive(true);
            return result;
        }

        /// <summary>
        /// The filling the gun pipes into each egg tart, rising as the tart fills.
        /// </summary>
        public static void EggTartFilling()
        {
            var plane = Prefab(Dir + "Ingredients/EggTartPastryMoldsIngredient");
            var rise = plane.AddComponent<LDFWTweenPosition>();
            rise.fromValue = new Vector3(0f, 0.02f, 0f);
            rise.toValue = new Vector3(0f, 0.0455f, 0f);
        }

        /// <summary>
        /// The cookie moulds of the tray: each element's model is a mould with its dough inside.
        /// </summary>
        public static void CookieMolds()
        {
            for (int i = 0; i < 7; i++)
            {
                var model = PanelElement(Dir + "ExtraIngredientStep/Cookie/CookieMold" + i, "CookieMold" + i);
                var mould = model.GetChild(0);
                Part(mould, "ingredient", new Vector3(0f, 0.01f, 0f)).gameObject.AddComponent<MeshRenderer>();
                mould.gameObject.AddComponent<PastryMoldsCookieController>();
            }
        }

        /// <summary>
        /// The cake's eight parts (flat, facing up once the step lays them out), the cream bowl with
        /// its knife, the fruit tray and the ornament tray.
        /// </summary>
        public static void Cake()
        {
            for (int i = 0; i < 8; i++)
            {
                var part = Prefab(Dir + "Ingredients/PastryMoldsCakePart" + i);
                Surface(part.transform, Flat(Vector3.right, Vector3.up, Vector3.forward, CakePartHalfSize, 0.01f));
                part.AddComponent<MeshCollider>();
                Part(part.transform, "NaiYou", Vector3.zero);
                part.AddComponent<CakeBrushIngredientController>().resultMaterial = new Material(Shader.Find("CreamDone"));
            }

            var bowl = Prefab(Dir + "BrushStep/CreamBowl");
            bowl.AddComponent<Animator>();
            var cream = bowl.AddComponent<BrushCreamBowlController>();
            cream.creamRenderer = Part(bowl.transform, "CreamRenderer", Vector3.zero);
            cream.knifeRenderer = Part(bowl.transform, "KnifeRenderer", Vector3.zero);
            cream.knifeJoint = Part(bowl.transform, "KnifeJoint", new Vector3(0f, 0.05f, 0f));
            cream.creamJoint = Part(bowl.transform, "CreamJoint", Vector3.zero);
            var knife = Part(cream.knifeJoint, "Knife", Vector3.zero);
            Box(knife, Vector3.one * 0.05f);
            knife.gameObject.AddComponent<PastryMoldsCreamingToolController>().brushPoint = knife;

            foreach (var fruit in CommonFunctions.GetCakeFruitList())
            {
                PanelElement(Dir + "ExtraIngredientStep/Fruit/" + fruit, fruit);
                var pieces = Prefab(Dir + "ExtraIngredientStep/Fruit/" + fruit + "_Result");
                for (int i = 0; i < 8; i++)
                {
                    Part(pieces.transform, fruit + "Piece", Vector3.zero);
                }
            }
            for (int i = 0; i < 5; i++)
            {
                PanelElement(Dir + "PastryMoldsStep/CakeOrnament/CakeOrnament" + i, "Ornament" + i);
            }
        }

        /// <summary>
        /// The knife's stroke: presses on the knife, then holds its point (the knife itself, drawn
        /// offset from the finger by the tool's dragging offset) on each point in turn.
        /// </summary>
        public static void KnifeStroke(PastryMoldsCreamingToolController knife, IEnumerable<Vector3> worldPoints)
        {
            EventSystem.current.Press(MixStirBoilLayout.ScreenOf(knife.transform));
            Engine.Step();
            var offset = new Vector2(knife.draggingOffset.x, knife.draggingOffset.y);
            Vector2 last = EventSystem.current.pointerData.position;
            foreach (var point in worldPoints)
            {
                // The piece reads the knife's point before the knife moves: a second, tiny move
                // paints where the first one took it.
                last = KitchenSceneFixture.ScreenPoint(point) - offset;
                EventSystem.current.Drag(last);
                Engine.Step();
                last += new Vector2(0.01f, 0f);
                EventSystem.current.Drag(last);
                Engine.Step();
            }
            EventSystem.current.Release(last);
            Engine.Step();
        }

        /// <summary>
        /// Drags the batter bowl onto the piping gun.
        /// </summary>
        public static void PourBatterIntoGun(Transform step)
        {
            var general = step.Find("GeneralParent");
            var gun = general.Find("PastryMoldGun").GetComponent<PastryMoldGunController>();
            var batter = general.Find("IngredientParent").GetComponent<PastryMoldsIngredientParentController>();
            MixStirBoilLayout.Until(() => batter.targetCollider != null && RaycasterOn(), 10f, "the batter bowl ready to drag");
            EventSystem.current.Press(MixStirBoilLayout.ScreenOf(batter.transform));
            Engine.Step();
            EventSystem.current.Drag(MixStirBoilLayout.ScreenOf(gun.transform));
            Engine.Step();
            EventSystem.current.Release(MixStirBoilLayout.ScreenOf(gun.transform));
            MixStirBoilLayout.Until(() => gun.GetLiquidIngredientLevel() >= 1f, 10f, "the gun full");
        }

        /// <summary>
        /// Presses the gun's hand once for each pastry on the tray, as each comes under the gun.
        /// </summary>
        public static void PipeEveryPastry(Transform step)
        {
            var general = step.Find("GeneralParent");
            var tray = general.Find("PastryParent");
            var gun = general.Find("PastryMoldGun").GetComponent<PastryMoldGunController>();
            var pastries = tray.Cast<Transform>().Select(t => t.GetComponent<IPastryMoldsPastry>()).ToArray();
            foreach (var pastry in pastries)
            {
                MixStirBoilLayout.Until(() => gun.handCollider.enabled && RaycasterOn() && !gun.isPastryMoldingFinished, 10f, "the gun over the next pastry");
                EventSystem.current.Click(MixStirBoilLayout.ScreenOf(gun.gunHand));
                MixStirBoilLayout.Until(() => gun.isPastryMoldingFinished, 3f, "the pastry piped");
                Engine.Step();
            }
        }

        /// <summary>
        /// Drags tray element index onto the screen point and lets go there.
        /// </summary>
        public static void DropFromTray(ExtraIngredientPanelController tray, int index, Vector3 world)
        {
            new TrayDrag(tray.extraIngredientUIElementControllerList[index]).MoveTo(KitchenSceneFixture.ScreenPoint(world)).Release();
        }

        // ---------------------------------------------------------------- pizza

        public const int EggSlices = 10, CheeseGroups = 4;

        /// <summary>
        /// The pizza step: the base with its egg slices and cheese groups, the egg bowl with the brush,
        /// and the cheese shaker.
        /// </summary>
        public static void PizzaStep()
        {
            var root = Prefab(Dir + "PizzaStep/[PizzaStepController]");
            var step = root.AddComponent<PizzaStepController>();
            var general = Part(root.transform, "GeneralParent", Vector3.zero);
            var pizzaBase = Part(general, "PizzaBase", new Vector3(-0.05f, 0.44f, 0.65f));
            var baseBox = Box(pizzaBase, new Vector3(0.5f, 0.02f, 0.3f));
            Part(general, "IngredientParent", Vector3.zero);
            var eggs = Part(general, "EggParent", Vector3.zero);
            for (int i = 0; i < EggSlices; i++)
            {
                var slice = Part(eggs, "EggSlice" + i, pizzaBase.localPosition + new Vector3(-0.2f + 0.1f * (i % 5), 0.015f, i < 5 ? -0.06f : 0.06f));
                Box(slice, new Vector3(0.06f, 0.01f, 0.06f));
                slice.gameObject.AddComponent<MeshRenderer>();
                slice.gameObject.AddComponent<LDFWTweenColor>();
                slice.gameObject.AddComponent<LDFWTweenScale>();
            }
            var bowl = Part(general, "EggBowl", Vector3.zero);
            bowl.gameObject.AddComponent<LDFWTweenPosition>();
            var brushPart = Part(bowl, "Brush", new Vector3(0f, 0.05f, 0f));
            Box(brushPart, Vector3.one * 0.06f);
            brushPart.gameObject.AddComponent<Animator>();
            step.brushController = brushPart.gameObject.AddComponent<PizzaBrushController>();
            step.brushController.soundCallBack = baseBox;

            var cheese = Part(general, "CheeseParent", Vector3.zero);
            for (int i = 0; i < CheeseGroups; i++)
            {
                var group = Part(cheese, "Cheese" + i, pizzaBase.localPosition + new Vector3(-0.18f + 0.12f * i, 0.04f, 0f));
                Box(group, new Vector3(0.08f, 0.01f, 0.08f));
                for (int j = 0; j < 3; j++)
                {
                    var slice = Part(group, "CheeseSlice", new Vector3(0.02f * j, 0f, 0f));
                    slice.gameObject.AddComponent<Rigidbody>().isKinematic = true;
                    Box(slice, Vector3.one * 0.01f);
                }
            }
            var shakerPart = Part(general, "CheeseContainer", new Vector3(-0.726f, 0.463f, 0.672f));
            shakerPart.gameObject.AddComponent<LDFWTweenPosition>();
            shakerPart.gameObject.AddComponent<Animator>();
            Box(shakerPart, Vector3.one * 0.08f);
            var shaker = shakerPart.gameObject.AddComponent<PizzaCheeseContainerController>();
            shaker.topJoint = Part(shakerPart, "Top", Vector3.zero);
            shaker.topJoint.gameObject.AddComponent<LDFWTweenPosition>();
            step.cheeseContainerController = shaker;
        }

        /// <summary>
        /// The baked pizza's model the pizza step adds to the pizza: its parts, each drawn.
        /// </summary>
        public static void PizzaResultModel(int parts)
        {
            var pizzaResult = Prefab(Dir + "Ingredients/PizzaResult");
            for (int i = 0; i < parts; i++)
            {
                Part(pizzaResult.transform, "Group" + i, Vector3.zero).gameObject.AddComponent<MeshRenderer>();
            }
        }

        /// <summary>
        /// The cutting step's result as the pizza step takes it: plates of cut toppings.
        /// </summary>
        public static Transform ToppingPlates(int plates, int toppingsEach)
        {
            var result = KitchenSceneFixture.Inactive("IngredientResultCacheParent").transform;
            for (int i = 0; i < plates; i++)
            {
                var plateRoot = Part(result, "Dish" + i, Vector3.zero);
                var plate = Part(plateRoot, "Plate", Vector3.zero);
                Box(plate, new Vector3(0.12f, 0.02f, 0.12f));
                for (int j = 0; j < toppingsEach; j++)
                {
                    var topping = Part(plate, "Topping" + i, new Vector3(0.02f * j, 0.01f, 0f));
                    topping.gameObject.AddComponent<Rigidbody>().isKinematic = true;
                    Box(topping, Vector3.one * 0.01f);
                }
            }
            result.gameObject.SetActive(true);
            return result;
        }

        // ---------------------------------------------------------------- the extra ingredient tray

        /// <summary>
        /// A tray element: its model (children as named) and its UI picture; and the lock it shows when locked.
        /// </summary>
        public static Transform PanelElement(string path, params string[] modelChildren)
        {
            var element = Prefab(path);
            var controller = element.AddComponent<ExtraIngredientUIElementController>();
            controller.modelTransformInitialScale = Vector3.one;
            controller.modelTransformDraggingScale = Vector3.one;
            var model = Part(element.transform, "ModelTransform", Vector3.zero);
            foreach (var child in modelChildren)
            {
                Part(model, child, Vector3.zero).gameObject.AddComponent<MeshRenderer>();
            }
            Part(element.transform, "FruitUI", Vector3.zero);
            var lockIcon = Prefab(Dir + "Others/Lock");
            lockIcon.AddComponent<MeshRenderer>();
            lockIcon.AddComponent<LDFWTweenScale>();
            lockIcon.AddComponent<LDFWTweenPosition>();
            return model;
        }

        /// <summary>
        /// Waits until the tray has loaded the given number of elements and lets the player use them.
        /// </summary>
        public static ExtraIngredientPanelController ReadyTray(KitchenSceneFixture kitchen, int count, ExtraIngredientUIElementController[] before = null)
        {
            var panel = kitchen.canvas.extraIngredientPanelController;
            MixStirBoilLayout.Until(() => panel.extraIngredientUIElementControllerList != null
                && panel.extraIngredientUIElementControllerList != before
                && panel.extraIngredientUIElementControllerList.Length == count
                && panel.scrollRect.enabled, 15f, "the tray's elements ready");
            return panel;
        }

        /// <summary>
        /// The player's finger on a tray element (the canvas delivers its events straight to it): press,
        /// pull it sideways out of the tray, then move it over the given screen points, a frame each.
        /// </summary>
        public sealed class TrayDrag
        {
            readonly ExtraIngredientUIElementController element;
            readonly PointerEventData data;

            public TrayDrag(ExtraIngredientUIElementController element)
            {
                this.element = element;
                var start = new Vector2(1800f, 540f);
                data = new PointerEventData(EventSystem.current) { position = start, pressPosition = start };
                Input.mousePosition = start;
                Input.SetMouseButton(0, true);
                element.OnPointerDown(data);
                Engine.Step();
                MoveTo(start + new Vector2(-40f, 0f));
            }

            public TrayDrag MoveTo(Vector2 screen)
            {
                data.delta = screen - data.position;
                data.position = screen;
                Input.mousePosition = screen;
                element.OnDrag(data);
                Engine.Step();
                return this;
            }

            public void Release()
            {
                Input.SetMouseButton(0, false);
                element.OnPointerUp(data);
                Engine.Step();
            }
        }

        // ---------------------------------------------------------------- the player's brush

        /// <summary>
        /// Presses on the tool, moves the finger over each point (a frame each) and lets go.
        /// </summary>
        public static void Stroke(Transform tool, IEnumerable<Vector3> worldPoints, Vector2 screenOffset = default(Vector2))
        {
            EventSystem.current.Press(MixStirBoilLayout.ScreenOf(tool));
            Engine.Step();
            Vector2 last = EventSystem.current.pointerData.position;
            foreach (var point in worldPoints)
            {
                last = KitchenSceneFixture.ScreenPoint(point) - screenOffset;
                EventSystem.current.Drag(last);
                Engine.Step();
            }
            EventSystem.current.Release(last);
            Engine.Step();
        }

        /// <summary>
        /// World points on a flat surface made by <see cref="Flat"/>, at the given texture coordinates.
        /// </summary>
        public static IEnumerable<Vector3> OnSurface(Transform surface, float halfSize, Vector3 u, Vector3 v, IEnumerable<Vector2> uvs)
        {
            foreach (var uv in uvs)
            {
                yield return surface.TransformPoint(u * ((uv.x - 0.5f) * 2f * halfSize) + v * ((uv.y - 0.5f) * 2f * halfSize));
            }
        }

        public static IEnumerable<Vector2> Grid(float u0, float u1, float v0, float v1, int steps)
        {
            for (int i = 0; i < steps; i++)
            {
                float v = steps == 1 ? v0 : v0 + (v1 - v0) * i / (steps - 1);
                for (int j = 0; j < steps; j++)
                {
                    // Back and forth, as a brush goes.
                    float u = steps == 1 ? u0 : u0 + (u1 - u0) * (i % 2 == 0 ? j : steps - 1 - j) / (steps - 1);
                    yield return new Vector2(u, v);
                }
            }
        }

        // ---------------------------------------------------------------- the player's steps

        /// <summary>
        /// Brushes both halves of the bread, a row a stroke down the bread, until done holds.
        /// </summary>
        public static void BrushBread(Transform brush, Transform bread, Func<bool> done, float settle)
        {
            for (int row = 0; !done(); row++)
            {
                Xunit.Assert.True(row < 4, "brushing the bread never finished");
                var ends = new[] { new Vector2(0.1f, 0.15f + 0.25f * row), new Vector2(0.9f, 0.15f + 0.25f * row) };
                Stroke(brush, bread.Cast<Transform>().SelectMany(h => OnSurface(h, 0.08f, Vector3.right, Vector3.forward, ends)).ToArray());
                Engine.RunFor(settle);
            }
        }

        /// <summary>
        /// The bread's brush step: both sides brushed, then the first nuts dropped on it.
        /// </summary>
        public static void PlayBreadBrush(KitchenSceneFixture kitchen)
        {
            var general = Await<BrushStepController>().transform.Find("GeneralParent");
            var bread = general.Find("ResultParent");
            var brush = general.Find("ChocolateBowl/Brush");
            MixStirBoilLayout.Until(() => bread.childCount == 2 && RaycasterOn(), 5f, "the bread ready to brush");
            BrushBread(brush, bread, () => bread.GetComponent<LDFWTweenRotation>() != null, 1.1f);
            MixStirBoilLayout.Until(RaycasterOn, 2f, "the turned bread ready to brush");
            BrushBread(brush, bread, () => !brush.GetComponent<BrushStepBrushController>().canDrag, 0.6f);
            DropFromTray(ReadyTray(kitchen, 7), 0, general.Find("TargetCollider").position);
        }

        /// <summary>
        /// The donut's brush step: each donut brushed all over, then candies poured from jar on each
        /// until it holds ten.
        /// </summary>
        public static void PlayDonutBrush(KitchenSceneFixture kitchen, int jar)
        {
            var general = Await<BrushStepController>().transform.Find("GeneralParent");
            var plate = general.Find("ResultParent");
            var brush = general.Find("ChocolateBowl/Brush");
            MixStirBoilLayout.Until(() => plate.childCount == 5 && plate.GetChild(4).GetComponent<DonutBrushIngredientController>() != null, 5f, "the donuts ready to brush");
            for (int i = 0; i < plate.childCount; i++)
            {
                Xunit.Assert.True(RaycasterOn(), "brushing ended before donut " + i + " was brushed");
                Stroke(brush, OnSurface(plate.GetChild(i), 0.1f, Vector3.right, Vector3.forward, Grid(0.2f, 0.8f, 0.2f, 0.8f, 3)).ToArray());
            }
            MixStirBoilLayout.Until(() => !RaycasterOn(), 2f, "brushing over");

            var drag = new TrayDrag(ReadyTray(kitchen, 7).extraIngredientUIElementControllerList[jar]);
            foreach (Transform donut in plate)
            {
                for (int pour = 0; donut.childCount < 10; pour++)
                {
                    Xunit.Assert.True(pour < 10, "no candies poured on " + donut.name);
                    drag.MoveTo(KitchenSceneFixture.ScreenPoint(donut.position));
                    Engine.RunFor(0.25f);
                }
            }
            drag.Release();
        }

        /// <summary>
        /// Drags count moulds of tray element 0 onto the pastry tray, one at a time.
        /// </summary>
        public static void DropMoulds(KitchenSceneFixture kitchen, Transform tray, int count)
        {
            var panel = ReadyTray(kitchen, 7);
            for (int i = 0; i < count; i++)
            {
                DropFromTray(panel, 0, tray.TransformPoint(TrayTop));
                Engine.RunFor(0.6f);
            }
        }

        /// <summary>
        /// The pastry-molds step of the egg tart or the cookie: (the cookie's moulds dropped,) the
        /// batter poured into the gun and every pastry piped.
        /// </summary>
        public static void PlayPastryMolds(KitchenSceneFixture kitchen)
        {
            var step = Await<PastryMoldsStepController>().transform;
            if (GlobalGameState.currentDessertType == DessertType.Cookie)
            {
                DropMoulds(kitchen, step.Find("GeneralParent/PastryParent"), 6);
            }
            PourBatterIntoGun(step);
            PipeEveryPastry(step);
        }

        /// <summary>
        /// A swipe across the cake's spin arrow.
        /// </summary>
        public static void SwipeArrow(Transform arrow)
        {
            var at = MixStirBoilLayout.ScreenOf(arrow);
            EventSystem.current.Press(at);
            Engine.Step();
            EventSystem.current.Drag(at + new Vector2(-200f, 0f));
            Engine.Step();
            EventSystem.current.Release(at + new Vector2(-200f, 0f));
            Engine.Step();
        }

        public static PastryMoldsCreamingToolController ReadyKnife()
        {
            PastryMoldsCreamingToolController knife = null;
            MixStirBoilLayout.Until(() => (knife = BakingCommon.Singleton<BrushToolController>.Instance as PastryMoldsCreamingToolController) != null
                && knife.canDrag && knife.GetComponent<Collider>().enabled && RaycasterOn(), 10f, "the knife ready");
            return knife;
        }

        /// <summary>
        /// One knife stroke over every cake part at the given texture points.
        /// </summary>
        public static void Cream(PastryMoldsCreamingToolController knife, CakeBrushIngredientController[] parts, params Vector2[] uvs)
        {
            KnifeStroke(knife, parts.SelectMany(p => OnSurface(p.transform, CakePartHalfSize, Vector3.right, Vector3.up, uvs)).ToArray());
        }

        public static readonly Vector2[] OuterStrip = { new Vector2(0.85f, 0.35f), new Vector2(0.85f, 0.65f) };
        public static readonly Vector2[] InnerStrip = { new Vector2(0.3f, 0.3f), new Vector2(0.3f, 0.7f) };

        /// <summary>
        /// The cake's pastry-molds step: turned, creamed to both targets, piped, given the first fruit
        /// and an ornament.
        /// </summary>
        public static void PlayCakeMolds(KitchenSceneFixture kitchen, int ornament)
        {
            var step = Await<PastryMoldsStepController>().transform;
            var general = step.Find("GeneralParent");
            var tray = general.Find("PastryParent");
            var arrow = general.Find("CakeCreamSpinArrow");
            MixStirBoilLayout.Until(() => arrow.GetComponent<Collider>().enabled && RaycasterOn(), 10f, "the spin arrow shown");
            var parts = tray.Cast<Transform>().Select(t => t.GetComponent<CakeBrushIngredientController>()).ToArray();
            SwipeArrow(arrow);
            var knife = ReadyKnife();
            Cream(knife, parts, OuterStrip);
            MixStirBoilLayout.Until(() => !RaycasterOn(), 3f, "the first creaming target reached");
            MixStirBoilLayout.Until(() => knife.GetComponent<Collider>().enabled && RaycasterOn(), 5f, "the knife ready again");
            Cream(knife, parts, InnerStrip);
            MixStirBoilLayout.Until(() => !knife.gameObject.activeSelf, 3f, "the second creaming target reached");
            PourBatterIntoGun(step);
            PipeEveryPastry(step);
            var panel = ReadyTray(kitchen, 7);
            DropFromTray(panel, 0, tray.TransformPoint(TrayTop));
            DropFromTray(ReadyTray(kitchen, 5, panel.extraIngredientUIElementControllerList), ornament, tray.TransformPoint(TrayTop));
        }

        /// <summary>
        /// The pizza step: egg brushed over the slices, cheese shaken over the groups, every topping
        /// plate dragged onto the base.
        /// </summary>
        public static void PlayPizza(KitchenSceneFixture kitchen)
        {
            var step = Await<PizzaStepController>();
            var general = step.transform.Find("GeneralParent");
            MixStirBoilLayout.Until(() => step.brushController.selfCollider.enabled && RaycasterOn(), 5f, "the egg brush ready");
            Stroke(step.brushController.transform, general.Find("EggParent").Cast<Transform>().Select(s => s.position).ToArray());
            var cheese = general.Find("CheeseParent");
            var shaker = step.cheeseContainerController;
            MixStirBoilLayout.Until(() => cheese.gameObject.activeSelf && shaker.selfCollider.enabled && RaycasterOn(), 5f, "the cheese shaker ready");
            Stroke(shaker.transform, cheese.Cast<Transform>().Select(g => g.position).ToArray());
            DragPlatesOntoTheBase(general);
        }

        /// <summary>
        /// Drags each topping plate the step slides in onto the pizza base, until none comes.
        /// </summary>
        public static int DragPlatesOntoTheBase(Transform general)
        {
            var pizzaBase = general.Find("PizzaBase");
            int plates = 0;
            PizzaIngredientController plate = null;
            while (Engine.RunUntil(() => (plate = general.GetComponentInChildren<PizzaIngredientController>()) != null && RaycasterOn(), 3f))
            {
                EventSystem.current.Press(MixStirBoilLayout.ScreenOf(plate.plateTransform));
                Engine.Step();
                EventSystem.current.Drag(KitchenSceneFixture.ScreenPoint(pizzaBase.position));
                Engine.Step();
                EventSystem.current.Release(KitchenSceneFixture.ScreenPoint(pizzaBase.position));
                MixStirBoilLayout.Until(() => plate == null, 3f, "plate " + plates + " emptied and gone");
                plates++;
            }
            return plates;
        }

        // ---------------------------------------------------------------- building blocks

        static void Surface(Transform t, Mesh mesh)
        {
            t.gameObject.AddComponent<MeshFilter>().sharedMesh = mesh;
            t.gameObject.AddComponent<MeshRenderer>();
        }

        /// <summary>
        /// A square of half size h spanned by u and v, facing up, with texture coordinates (both channels)
        /// running 0..1 along u and v; a point thickness below it gives it depth for box colliders.
        /// </summary>
        public static Mesh Flat(Vector3 u, Vector3 v, Vector3 up, float h, float thickness)
        {
            var mesh = new Mesh();
            mesh.vertices = new[] { (-u - v) * h, (-u + v) * h, (u + v) * h, (u - v) * h, -up * thickness };
            var uv = new[] { new Vector2(0f, 0f), new Vector2(0f, 1f), new Vector2(1f, 1f), new Vector2(1f, 0f), new Vector2(0.5f, 0.5f) };
            mesh.uv = uv;
            mesh.uv2 = uv;
            bool facesUp = Vector3.Dot(Vector3.Cross(v, u), up) > 0f;
            mesh.triangles = facesUp ? new[] { 0, 1, 2, 0, 2, 3 } : new[] { 0, 2, 1, 0, 3, 2 };
            return mesh;
        }
    }
}
