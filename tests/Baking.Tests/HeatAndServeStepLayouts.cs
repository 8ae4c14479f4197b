using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using KitchenScene;
using LDFW.Tweener;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using static Baking.Tests.KitchenSceneFixture;
using static Baking.Tests.MixStirBoilLayout;

namespace Baking.Tests
{
    /// <summary>
    /// What the prefabs of the oven, fryer, fan, freezer, pudding, pour-out and extra-ingredient steps
    /// hold (only the parts their code looks up, under the names and Resources paths it loads), plus
    /// starting such a step where its dessert's cooking controller runs it and the player's input.
    /// </summary>
    public static class HeatAndServeStepLayouts
    {
        public const string BakingStepPath = "KitchenScene/BakingStep/[BakingStepController]";
        public const string FryStepPath = "KitchenScene/FryStep/[FryStepController]";
        public const string FanStepPath = "KitchenScene/FanStep/[FanStepController]";
        public const string FreezerStepPath = "KitchenScene/FreezerStep/[FreezerStepController]";
        public const string PuddingStepPath = "KitchenScene/PuddingStep/[PuddingStepController]";
        public const string PourOutStepPath = "KitchenScene/PourOutStep/[PourOutStepController]";
        public const string ExtraIngredientStepPath = "KitchenScene/ExtraIngredientStep/[ExtraIngredientStepController]";

        // ---------------------------------------------------------------------------------------
        // Running a step

        /// <summary>
        /// Starts the dessert where the program starts it, then lets its cooking controller run its
        /// step list from stepIndex on, as StartCookingProcessCoroutine(startingIndex) resumes a run.
        /// With no earlier result in place, the controller hands the steps its own test food.
        /// </summary>
        public static CookingController StartAtStep(KitchenSceneFixture kitchen, DessertType dessert, int stepIndex)
        {
            kitchen.StartDessert(dessert);
            var cooking = kitchen.gameManager.cookingProcessController.GetComponent<CookingController>();
            cooking.StopAllCoroutines();
            Call(cooking, "AddCookingStepsCoroutines");
            cooking.StartCoroutine((IEnumerator)Call(cooking, "StartCookingProcessCoroutine", stepIndex));
            return cooking;
        }

        /// <summary>
        /// The step controller once its prefab is loaded and started.
        /// </summary>
        public static T WaitForStep<T>() where T : CookingStepController
        {
            T step = null;
            Until(() => (step = UnityEngine.Object.FindObjectOfType<T>()) != null, 5f, typeof(T).Name + " loaded");
            return step;
        }

        static object Call(object target, string method, params object[] args)
        {
            var m = target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            return m.Invoke(target, args);
        }

        public static T Field<T>(object target, string name)
        {
            for (var t = target.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
                if (f != null)
                {
                    return (T)f.GetValue(target);
                }
            }
            throw new MissingFieldException(target.GetType().Name, name);
        }

        // ---------------------------------------------------------------------------------------
        // The player's input: 3D objects through the EventSystem, panel elements by their handlers

        public static void Press(Vector3 world)
        {
            EventSystem.current.Press(KitchenSceneFixture.ScreenPoint(world));
            Engine.Step();
        }

        public static void Release(Vector3 world)
        {
            EventSystem.current.Release(KitchenSceneFixture.ScreenPoint(world));
            Engine.Step();
        }

        public static void Tap(Vector3 world)
        {
            Press(world);
            Release(world);
        }

        /// <summary>
        /// Moves the pressed pointer in a straight line to the screen point of world, a step a frame.
        /// </summary>
        public static void DragTo(Vector3 world, int frames = 10)
        {
            Vector2 from = Input.mousePosition;
            Vector2 to = KitchenSceneFixture.ScreenPoint(world);
            for (int i = 1; i <= frames; i++)
            {
                EventSystem.current.Drag(Vector2.Lerp(from, to, i / (float)frames));
                Engine.Step();
            }
        }

        /// <summary>
        /// Keeps the pressed pointer moving round a 60 px circle, a step each frame, for the given seconds
        /// or until stop holds.
        /// </summary>
        public static void Stir(float seconds, Func<bool> stop = null)
        {
            Vector2 centre = Input.mousePosition;
            float end = Time.time + seconds;
            for (int i = 0; Time.time < end && (stop == null || !stop()); i++)
            {
                float a = i * 0.3f;
                EventSystem.current.Drag(centre + new Vector2(Mathf.Cos(a), Mathf.Sin(a)) * 60f);
                Engine.Step();
            }
        }

        public static void Hold(float seconds)
        {
            Engine.RunFor(seconds);
        }

        /// <summary>
        /// A panel element dragged out with a long press and let go over world: the canvas delivers
        /// the press and release to the element's handlers, and Input follows the finger.
        /// </summary>
        public static void DropFromPanel(ExtraIngredientUIElementController element, Vector3 world)
        {
            var start = new Vector2(1800f, 500f);
            Vector2 target = KitchenSceneFixture.ScreenPoint(world);
            Input.mousePosition = start;
            Input.SetMouseButton(0, true);
            var pointer = new PointerEventData(EventSystem.current) { position = start, pressPosition = start };
            element.OnPointerDown(pointer);
            Engine.RunFor(0.3f);
            Input.mousePosition = target;
            Engine.Step();
            pointer.position = target;
            Input.SetMouseButton(0, false);
            element.OnPointerUp(pointer);
            Engine.Step();
        }

        /// <summary>
        /// The panel's elements once loading is over and they take the player's input.
        /// </summary>
        public static ExtraIngredientPanelController WaitForPanel(KitchenSceneFixture kitchen)
        {
            var panel = kitchen.canvas.extraIngredientPanelController;
            Until(() => panel.extraIngredientUIElementControllerList != null && panel.scrollRect.enabled
                        && Array.TrueForAll(panel.extraIngredientUIElementControllerList, e => e != null), 6f, "panel loaded");
            return panel;
        }

        // ---------------------------------------------------------------------------------------
        // Building prefabs

        static ParticleSystem Effect(Transform parent, string name)
        {
            return Part(parent, name, Vector3.zero, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        }

        static T Tween<T>(Transform t, Vector3 from, Vector3 to, float duration = 0.5f) where T : LDFWTweenBase
        {
            var tween = t.gameObject.AddComponent<T>();
            tween.fromValue = from;
            tween.toValue = to;
            tween.duration = duration;
            return tween;
        }

        // ---------------------------------------------------------------------------------------
        // Oven

        /// <summary>
        /// [BakingStepController]: the oven body (a tap target) with its door, dish, timer tab,
        /// button and effects.
        /// </summary>
        public static void RegisterOven(float bakingTime)
        {
            var root = Prefab(BakingStepPath).transform;
            var step = root.gameObject.AddComponent<BakingStepController>();
            var oven = Part(root, "OvenModel", new Vector3(0f, 0.5f, 1.5f));
            Box(oven, new Vector3(0.8f, 0.5f, 0.4f));
            var model = oven.gameObject.AddComponent<OvenModelController>();
            model.Door = Part(oven, "Door", new Vector3(0f, 0f, -0.2f));
            model.Dish = Part(oven, "Dish", new Vector3(0f, -0.15f, 0f));
            Tween<LDFWTweenPosition>(model.Dish, new Vector3(0f, -0.15f, -0.5f), new Vector3(0f, -0.15f, -0.6f));
            Tween<LDFWTweenRotation>(model.Dish, Vector3.zero, Vector3.zero);
            model.TemperatureTab = Part(oven, "TemperatureTab", new Vector3(0.55f, 0.2f, -0.2f));
            model.BtnObj = Part(oven, "Button", new Vector3(0.6f, 0f, -0.2f));
            Box(model.BtnObj, Vector3.one * 0.15f);
            Tween<LDFWTweenPosition>(model.BtnObj, model.BtnObj.localPosition, model.BtnObj.localPosition + new Vector3(0f, 0f, 0.02f), 0.1f);
            model.RunEffect = Effect(oven, "RunEffect");
            model.OpenEffect = Effect(oven, "OpenEffect");
            model.CloseEffect = Effect(oven, "CloseEffect");
            model.SwitchEffect = Effect(oven, "SwitchEffect");
            model.FoodPos = new List<Vector3> { new Vector3(-0.2f, 0f, 0f), new Vector3(0f, 0f, 0f), new Vector3(0.2f, 0f, 0f) };
            step.OvenModel = oven;
            step.pushInIndicationPosition = Part(root, "PushIn", new Vector3(0f, 0.3f, 1f));
            step.pullOutIndicationPosition = Part(root, "PullOut", new Vector3(0f, 0.3f, 0.8f));
            KitchenSceneFixture.SetField(step, "bakingTime", bakingTime);
        }

        /// <summary>
        /// Where a tap on the oven body lands, clear of the dish and the button.
        /// </summary>
        public static Vector3 OvenBodyPoint(BakingStepController step)
        {
            return step.OvenModel.TransformPoint(new Vector3(-0.3f, 0.2f, -0.2f));
        }

        /// <summary>
        /// KitchenScene/Ingredients/CakeMoldParent: one cake mould whose batter and cake tweens bake.
        /// </summary>
        public static void RegisterCakeMold()
        {
            var root = Prefab("KitchenScene/Ingredients/CakeMoldParent").transform;
            var mold = Part(root, "CakeMold", Vector3.zero);
            var cake = mold.gameObject.AddComponent<CakeController>();
            cake.cakeLiquidIngredient = Part(mold, "Batter", Vector3.zero);
            Tween<LDFWTweenScale>(cake.cakeLiquidIngredient, Vector3.one, new Vector3(1f, 0f, 1f));
            cake.cakeTransform = Part(mold, "Cake", Vector3.zero);
            cake.cakeTransform.localScale = new Vector3(1f, 0.2f, 1f);
            Tween<LDFWTweenScale>(cake.cakeTransform, new Vector3(1f, 0.2f, 1f), Vector3.one);
        }

        // ---------------------------------------------------------------------------------------
        // Pudding cups (the test food of the pudding steps, the pudding step's own cups)

        /// <summary>
        /// KitchenScene/Test/PuddingTest: the cups the pudding steps get when no earlier step left
        /// any, plus the set-pudding model the oven puts into each cup.
        /// </summary>
        public static void RegisterPuddingTest(int cups)
        {
            var root = Prefab("KitchenScene/Test/PuddingTest").transform;
            for (int i = 0; i < cups; i++)
            {
                Cup(root, "Cup" + i, new Vector3(0.25f * i, 0f, 0f));
            }
            RegisterSetPudding();
        }

        public static void RegisterSetPudding()
        {
            // Loaded untyped and cast, so the material has to be there: one per topping the tray offers.
            foreach (var path in Paths("KitchenScene/PuddingStep/buding", 7))
            {
                RegisterMaterial(path);
            }
            var pudding = Prefab("KitchenScene/PuddingStep/Pudding").transform;
            pudding.gameObject.AddComponent<Animator>();
            Part(pudding, "dj_buding", Vector3.zero, typeof(SkinnedMeshRenderer));
        }

        /// <summary>
        /// A material asset at a path the code loads untyped and casts (missing art would load as a
        /// GameObject there).
        /// </summary>
        public static Material RegisterMaterial(string path)
        {
            var material = new Material(Shader.Find("Standard")) { name = path.Substring(path.LastIndexOf('/') + 1) };
            Resources.Register(path, material);
            return material;
        }

        static PuddingContainerController Cup(Transform parent, string name, Vector3 localPosition)
        {
            var cup = Part(parent, name, localPosition, typeof(MeshRenderer));
            var box = Box(cup, Vector3.one * 0.15f);
            Part(cup, "buding01", Vector3.zero, typeof(MeshRenderer));
            Part(cup, "buding02", Vector3.zero, typeof(MeshRenderer));
            Part(cup, "shadow", Vector3.zero);
            var controller = cup.gameObject.AddComponent<PuddingContainerController>();
            controller.selfCollider = box;
            return controller;
        }

        // ---------------------------------------------------------------------------------------
        // Fryer

        /// <summary>
        /// [FryStepController]: the pan (drop target) with its drop point and container, the props
        /// tray with the dish and its food points, the pot cover with its handle, effects and hint.
        /// </summary>
        public static void RegisterFryer()
        {
            var root = Prefab(FryStepPath).transform;
            var step = root.gameObject.AddComponent<FryStepController>();
            var pan = Part(root, "Pan", new Vector3(1.2f, 0.5f, 1f));
            step.DragCollider = Box(pan, new Vector3(0.6f, 0.4f, 0.4f));
            step.DroppingPosition = Part(pan, "DropPoint", new Vector3(0f, 0.05f, 0f));
            step.FryContainer = Part(pan, "FryContainer", Vector3.zero);
            step.FoodPath = new[] { new Vector3(1.2f, 1f, 1f), new Vector3(0.6f, 1.2f, 1f), Vector3.zero };
            var hint = Part(root, "Indication", Vector3.zero, typeof(IndicationController));
            step.indicationController = hint.GetComponent<IndicationController>();
            step.indicationController.tweenerTarget = hint;
            step.indicationController.tweenerBase = new LDFWTweenBase[0];

            var effect = Part(root, "FryEffect", Vector3.zero, typeof(FryEffect)).GetComponent<FryEffect>();
            KitchenSceneFixture.SetField(effect, "smokeEffct", Effect(effect.transform, "Smoke"));
            KitchenSceneFixture.SetField(effect, "hotEffct", Effect(effect.transform, "Hot"));
            KitchenSceneFixture.SetField(effect, "putFoodEffct", Effect(effect.transform, "PutFood"));
            KitchenSceneFixture.SetField(step, "fryEffect", effect);

            var props = Part(root, "Props", new Vector3(0f, 0.5f, 1f));
            Tween<LDFWTweenPosition>(props, new Vector3(-2f, 0.5f, 1f), new Vector3(0f, 0.5f, 1f));
            var dish = Part(props, "Dish", Vector3.zero);
            var dishController = dish.gameObject.AddComponent<FryDishController>();
            dishController.foodPositionPoint = new[]
            {
                Part(dish, "Point0", new Vector3(-0.5f, 0f, 0f)),
                Part(dish, "Point1", new Vector3(0f, 0f, 0f)),
                Part(dish, "Point2", new Vector3(0.5f, 0f, 0f)),
            };
            var propsController = props.gameObject.AddComponent<FryPropsController>();
            propsController.Dish = dish;
            propsController.ResultParent = Part(props, "ResultParent", new Vector3(0f, -0.3f, 0f));
            KitchenSceneFixture.SetField(step, "fryPropsController", propsController);

            var cover = Part(root, "BoilerCover", new Vector3(1.2f, 1.1f, 1f));
            var coverController = cover.gameObject.AddComponent<BoilerCoverController>();
            coverController.Cover = Part(cover, "Lid", Vector3.zero);
            coverController.ColliderObj = Part(cover, "Handle", new Vector3(0f, 0.1f, 0f));
            Box(coverController.ColliderObj, Vector3.one * 0.2f);
            step.boilerCoverObj = cover;
        }

        /// <summary>
        /// KitchenScene/Test/Dounts: the donut pieces the fryer gets when no earlier step left any.
        /// </summary>
        public static void RegisterDonuts(int pieces)
        {
            var root = Prefab("KitchenScene/Test/Dounts").transform;
            for (int i = 0; i < pieces; i++)
            {
                Part(root, i.ToString(), new Vector3(0.3f * i, 0f, 0f), typeof(MeshRenderer));
            }
        }

        // ---------------------------------------------------------------------------------------
        // Fan and freezer

        /// <summary>
        /// [FanStepController]: GeneralParent/{IngredientParent, FanParent/Fan, BlowingEffect} and the
        /// steam effect each pudding gets.
        /// </summary>
        public static void RegisterFan()
        {
            var root = Prefab(FanStepPath).transform;
            var step = root.gameObject.AddComponent<FanStepController>();
            var general = Part(root, "GeneralParent", Vector3.zero);
            Part(general, "IngredientParent", new Vector3(0.6f, 0.4f, 0.8f));
            var fanParent = Part(general, "FanParent", new Vector3(-1f, 0.5f, 0.4f));
            var fan = Part(fanParent, "Fan", Vector3.zero, typeof(Animator));
            Box(fan, Vector3.one * 0.2f);
            var blowing = Part(general, "BlowingEffect", Vector3.zero, typeof(ParticleSystem));
            var fanController = fan.gameObject.AddComponent<FanController>();
            fanController.fanStepController = step;
            fanController.blowingEffect = blowing;

            var steam = Prefab("KitchenScene/FanStep/BuddingEffect");
            steam.AddComponent<ParticleSystem>();
        }

        /// <summary>
        /// [FreezerStepController]: the freezer model (plate with its slide tweens, finger, turntable,
        /// frost layer, machine, nozzle, effects, animator) and the drag area.
        /// </summary>
        public static void RegisterFreezer()
        {
            var root = Prefab(FreezerStepPath).transform;
            var step = root.gameObject.AddComponent<FreezerStepController>();
            var freezer = Part(root, "Freezer", new Vector3(0f, 0.6f, 1.5f), typeof(Animator));
            Tween<LDFWTweenPosition>(freezer, freezer.localPosition, freezer.localPosition + new Vector3(0f, 0f, 0.1f));
            var plate = Part(freezer, "FoodPlate", new Vector3(0f, -0.2f, 0f));
            Tween<LDFWTweenPosition>(plate, new Vector3(0f, -0.2f, -0.7f), new Vector3(0f, -0.2f, -0.6f));
            Tween<LDFWTweenRotation>(plate, new Vector3(0f, 30f, 0f), Vector3.zero);
            var model = freezer.gameObject.AddComponent<FreezerModelController>();
            model.FoodPlate = plate;
            model.FoodPlateObj = Part(freezer, "PlateModel", Vector3.zero).gameObject;
            model.Finger = Part(freezer, "Finger", Vector3.zero);
            model.Turntable = Part(freezer, "Turntable", Vector3.zero);
            model.BingDongTransform = Part(freezer, "Frost", Vector3.zero, typeof(SkinnedMeshRenderer));
            model.machine = Part(freezer, "Machine", Vector3.zero);
            model.nozzle = Part(freezer, "Nozzle", Vector3.zero);
            model.coldAirEffct = Effect(freezer, "ColdAir");
            model.IceCacheEffct = Effect(freezer, "Ice");
            model.BlueEffect = Effect(freezer, "Blue");
            model.RedEffect = Effect(freezer, "Red");
            step.ModelController = model;
            step.DragCollider = Part(root, "DragArea", new Vector3(0.8f, 0.6f, 1f));
            Box(step.DragCollider, Vector3.one * 0.4f);
            step.pushInIndicationPosition = Part(root, "PushIn", Vector3.zero);
            step.pullOutIndicationPosition = Part(root, "PullOut", Vector3.zero);
            step.userInputIndicationPosition = Part(root, "UserInput", Vector3.zero);
            RegisterMaterial("KitchenScene/FreezerStep/budingbeiIceMaterial0");
            RegisterMaterial("KitchenScene/FreezerStep/budingbeiIceMaterial");
        }

        // ---------------------------------------------------------------------------------------
        // Pudding step and toppings panel

        /// <summary>
        /// [PuddingStepController]: GeneralParent/{PuddingParent (the turning tray with its cups),
        /// PuddingBowlParent (the bowl with its Condiment child)}.
        /// </summary>
        public static void RegisterPuddingStep(int cups)
        {
            var root = Prefab(PuddingStepPath).transform;
            root.gameObject.AddComponent<PuddingStepController>();
            var general = Part(root, "GeneralParent", Vector3.zero);
            var tray = Part(general, "PuddingParent", new Vector3(-0.184f, 0.479f, 0.816f));
            for (int i = 0; i < cups; i++)
            {
                Cup(tray, "Cup" + i, new Vector3(0f, 0f, -0.3f));
            }
            var bowl = Part(general, "PuddingBowlParent", Vector3.zero, typeof(Animator));
            Box(bowl, Vector3.one * 0.2f);
            Part(bowl, "Condiment", Vector3.zero);
            var pour = Effect(bowl, "Pouring");
            var bowlController = bowl.gameObject.AddComponent<PudidngStepPudidngBowlController>();
            bowlController.animator = bowl.GetComponent<Animator>();
            bowlController.pouringParticleList = new[] { pour };
            bowlController.pouringSoundID = "03015";
            RegisterSetPudding();
        }

        /// <summary>
        /// The panel's topping elements at prefix0..prefix(count-1) (or at the given paths): each with
        /// a model (its jar with the pour animator, its effect) and its UI image; and the lock icon
        /// the locked ones wear.
        /// </summary>
        public static void RegisterToppings(params string[] paths)
        {
            foreach (var path in paths)
            {
                var root = Prefab(path).transform;
                var model = Part(root, "ModelTransform", Vector3.zero);
                Part(model, "Jar", Vector3.zero, typeof(Animator), typeof(MeshRenderer));
                var effect = Effect(model, "PourEffect");
                model.gameObject.AddComponent<ExtraIngredientModelTransformController>().effectList = new[] { effect };
                Part(root, "FruitUI", Vector3.zero);
                var element = root.gameObject.AddComponent<ExtraIngredientUIElementController>();
                element.modelTransformInitialScale = Vector3.one;
                element.modelTransformDraggingScale = Vector3.one;
                element.rendererList = new Renderer[0];
            }
            var lockIcon = Prefab("KitchenScene/Others/Lock");
            lockIcon.AddComponent<MeshRenderer>();
            lockIcon.AddComponent<LDFWTweenScale>();
            lockIcon.AddComponent<LDFWTweenPosition>();
        }

        public static string[] Paths(string prefix, int count)
        {
            var paths = new string[count];
            for (int i = 0; i < count; i++)
            {
                paths[i] = prefix + i;
            }
            return paths;
        }

        public const string GuoJiangPrefix = "KitchenScene/ExtraIngredientStep/GuoJiang/GuoJiang";

        // ---------------------------------------------------------------------------------------
        // Pour-out

        /// <summary>
        /// [PourOutStepController]: the box the cups or moulds come in (with its bowl), the box with
        /// the plate (drop target), and the drop slots on the plate.
        /// </summary>
        public static void RegisterPourOut()
        {
            var root = Prefab(PourOutStepPath).transform;
            var step = root.gameObject.AddComponent<PourOutStepController>();
            var preBox = Part(root, "PreBox", new Vector3(0.5f, 0.6f, 1f));
            Tween<LDFWTweenPosition>(preBox, new Vector3(2f, 0.6f, 1f), new Vector3(0.5f, 0.6f, 1f));
            var pre = preBox.gameObject.AddComponent<PourOutStepPreModelController>();
            pre.Bowl = Part(preBox, "Bowl", Vector3.zero);
            pre.Bowl.localEulerAngles = new Vector3(-90f, 0f, 0f);
            var laterBox = Part(root, "LaterBox", new Vector3(-0.5f, 0.5f, 1f));
            Tween<LDFWTweenPosition>(laterBox, new Vector3(-2f, 0.5f, 1f), new Vector3(-0.5f, 0.5f, 1f));
            var plate = Part(laterBox, "Plate", Vector3.zero);
            Box(plate, new Vector3(0.5f, 0.1f, 0.5f));
            step.resultParent = plate;
            step.dropPoint = Part(root, "DropPoints", Vector3.zero);
            for (int i = 0; i < 6; i++)
            {
                float a = i * Mathf.PI / 3f;
                Part(step.dropPoint, "Slot" + i, new Vector3(Mathf.Cos(a) * 0.15f, 0.05f, Mathf.Sin(a) * 0.15f));
            }
            KitchenSceneFixture.SetField(step, "preBox", preBox);
            KitchenSceneFixture.SetField(step, "laterBox", laterBox);
        }

        /// <summary>
        /// KitchenScene/Test/Cookie: baked cookie moulds, each with its "ingredient" (the cookie) and a
        /// small mesh the pour-out's mesh collider takes.
        /// </summary>
        public static void RegisterCookies(int molds)
        {
            var root = Prefab("KitchenScene/Test/Cookie").transform;
            for (int i = 0; i < molds; i++)
            {
                var mold = Part(root, "CookieMolds" + i, Vector3.zero, typeof(MeshFilter));
                mold.GetComponent<MeshFilter>().sharedMesh = new Mesh { bounds = new Bounds(Vector3.zero, Vector3.one * 0.2f) };
                Part(mold, "ingredient", Vector3.zero, typeof(MeshRenderer));
                mold.gameObject.AddComponent<PastryMoldsCookieController>();
            }
        }

        // ---------------------------------------------------------------------------------------
        // Extra-ingredient step

        /// <summary>
        /// [ExtraIngredientStepController]: GeneralParent/ResultParent, the pizza's drop target, turned
        /// to face the camera.
        /// </summary>
        public static void RegisterExtraIngredientStep()
        {
            var root = Prefab(ExtraIngredientStepPath).transform;
            root.gameObject.AddComponent<ExtraIngredientStepController>();
            var general = Part(root, "GeneralParent", Vector3.zero);
            var result = Part(general, "ResultParent", new Vector3(0f, 1f, 3f));
            result.localEulerAngles = new Vector3(-90f, 0f, 0f);
            Box(result, new Vector3(0.6f, 0.1f, 0.6f));
        }

        /// <summary>
        /// KitchenScene/EggTartStep/EggTartResult: tarts, each with its pastry mesh as child 0.
        /// </summary>
        public static void RegisterEggTartResult(int tarts)
        {
            var root = Prefab("KitchenScene/EggTartStep/EggTartResult").transform;
            for (int i = 0; i < tarts; i++)
            {
                var tart = Part(root, "EggTart" + i, Vector3.zero);
                Part(tart, "Pastry", Vector3.zero, typeof(MeshRenderer));
            }
        }

        /// <summary>
        /// KitchenScene/Ingredients/PizzaResult (a base with topping groups) and the topping result
        /// of the first pizza fruit, whose pieces go onto those groups.
        /// </summary>
        public static void RegisterPizzaResult(int groups)
        {
            var pizza = Prefab("KitchenScene/Ingredients/PizzaResult").transform;
            var fruit = Engine.CreatePrefab("FruitResult").transform;
            Resources.Register("KitchenScene/ExtraIngredientStep/Fruit/" + CommonFunctions.GetPizzaFruitList()[0] + "_Pizza_Result", fruit.gameObject);
            for (int i = 0; i < groups; i++)
            {
                Part(pizza, "Group" + i, Vector3.zero);
                Part(fruit, "Piece" + i, Vector3.zero);
            }
        }
    }
}
