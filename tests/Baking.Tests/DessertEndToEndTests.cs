/*
 * Cooks each of seven desserts through its whole chain of steps. Each test first registers the
 * prefabs, settings and stations its steps need, using the layout helpers aliased as S, K, H and
 * Layout. TapRecipe then starts the dessert from the recipe book and returns its
 * CookingController. Step drivers such as Stir, Mix and Bake are called in the order the dessert's
 * controller loads its steps. Each driver first waits with Next for its step's controller, then
 * sends input through the EventSystem or the static Input mouse. ServedInTheGarden checks the
 * finished result, the carried copy, the scene change and the saved unlock, and hands back the
 * dessert for the test's own last check.
 */
using System.Collections.Generic;
using System.Linq;
using KitchenScene;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;
using H = Baking.Tests.HeatAndServeStepLayouts;
using K = Baking.Tests.KitchenStepLayouts;
using Layout = Baking.Tests.BrushPastryPizzaLayout;
using S = Baking.Tests.MixStirBoilLayout;

namespace Baking.Tests
{
    /// <summary>
    /// Each dessert cooked end to end: a tap on its recipe in the recipe book starts it, every step
    /// runs on the player's input and hands its result to the next, and at the end the result is the
    /// dessert, kept across the load of the garden, the dessert's unlock is saved and MiaoMiao serves it.
    /// </summary>
    public class DessertEndToEndTests : EngineTest
    {
        /// <summary>
        /// The baking time registered with every oven. Bake waits up to five seconds beyond it for
        /// the bake to end.
        /// </summary>
        const float BakingTime = 3f;

        /// <summary>
        /// The kitchen with every recipe unlocked in the player's saved progress.
        /// </summary>
        static KitchenSceneFixture OpenKitchen()
        {
            // Resets the saved progress first, then writes an unlock array of seven true values,
            // one per dessert.
            PlayerPrefsManager.InitPlayerPrefs();
            PlayerPrefsManager.SetDessertUnlockStatus(Enumerable.Repeat(true, 7).ToArray());
            return KitchenSceneFixture.Load();
        }

        /// <summary>
        /// Opens the recipe book, turns to the recipe's page and taps the recipe.
        /// </summary>
        static CookingController TapRecipe(KitchenSceneFixture kitchen, DessertType dessert)
        {
            kitchen.canvas.SwitchRecipeBookPanel(true);
            Engine.RunFor(0.5f);
            // Recipes with an index up to 3 are on the first page. A higher index turns to the
            // next page first and waits 0.3 s for the turn.
            if ((int)dessert > 3)
            {
                kitchen.recipeBook.OnNextPageButtonClicked();
                Engine.RunFor(0.3f);
            }
            // The recipe button is addressed by the dessert's enum index.
            kitchen.recipeBook.OnRecipeButtonClick((int)dessert);
            Engine.Step();
            // One frame after the tap, the global state names the dessert and cooking has begun.
            Assert.Equal(dessert, GlobalGameState.currentDessertType);
            Assert.True(GlobalGameState.isCurrentlyCooking);
            return Layout.Cooking(kitchen);
        }

        /// <summary>
        /// The end of the run: the dessert is the [DessertResult], MiaoMiao carries it off, the garden
        /// is loaded with the dessert kept, and the unlock is in the saved progress.
        /// </summary>
        static Transform ServedInTheGarden(KitchenSceneFixture kitchen, CookingController cooking, DessertType dessert, int pieces)
        {
            // Cooking is over when the global flag drops, which is given up to 20 s.
            S.Until(() => !GlobalGameState.isCurrentlyCooking, 20f, "the cooking over");
            var result = cooking.stepResultTransform.gameObject;
            Assert.Equal(GlobalGameState.dessertResultName, result.name);
            // The result has the shared dessert-result name, sits at the scene root and holds the
            // expected number of pieces.
            Assert.Null(result.transform.parent);
            Assert.Equal(pieces, result.transform.childCount);
            S.Until(() => kitchen.miaoMiao.helpPoint.Find("ResultDessertParent") != null, 3f, "MiaoMiao carrying the dessert");
            var carried = kitchen.miaoMiao.helpPoint.Find("ResultDessertParent");
            var firstPiece = result.transform.GetChild(0).name;
            // The carried copy holds a clone of the result's first piece, named with Unity's
            // (Clone) suffix.
            Assert.Contains(carried.Cast<Transform>(), c => c.name == firstPiece + "(Clone)");

            // Waits up to ten seconds for the active scene to become the garden scene, identified
            // by its name.
            S.Until(() => SceneManager.GetActiveScene().name == "花园场景", 10f, "the garden loaded");
            // The result object survives the scene load with all its pieces, while the kitchen's
            // helper is destroyed. Unity's == null reports a destroyed object as null.
            Assert.True(result != null);
            Assert.Equal(pieces, result.transform.childCount);
            Assert.True(kitchen.miaoMiao == null);
            // Reloads the prefs so the unlock is read back from what was saved, not from memory.
            PlayerPrefs.Load();
            Assert.True(PlayerPrefsManager.GetDessertUnlockStatus()[(int)dessert]);
            return result.transform;
        }

        /// <summary>
        /// The next step's controller (or part) once the process has come to it.
        /// </summary>
        static T Next<T>() where T : Object
        {
            return Layout.Await<T>();
        }

        /// <summary>
        /// A part of a registered prefab given a component that a later step needs of it.
        /// </summary>
        static T Give<T>(string prefabPath, string partPath) where T : Component
        {
            // Adds the component to the registered prefab itself, so every later instance of that
            // prefab has it.
            var part = Resources.Load<GameObject>(prefabPath).transform.Find(partPath);
            return part.gameObject.AddComponent<T>();
        }

        /// <summary>
        /// The oven's dish holds a place for each of the pieces it bakes.
        /// </summary>
        static void OvenPlaces(int pieces)
        {
            var oven = Resources.Load<GameObject>(H.BakingStepPath).GetComponentInChildren<OvenModelController>(true);
            // Spreads the places evenly from x -0.3, at intervals of 0.6 / pieces. For 6 pieces:
            // -0.3, -0.2, -0.1, 0, 0.1, 0.2. For 2 pieces: -0.3 and 0.
            oven.FoodPos = Enumerable.Range(0, pieces).Select(i => new Vector3(-0.3f + 0.6f * i / pieces, 0f, 0f)).ToList();
        }

        /// <summary>
        /// A model a step loads, drawn.
        /// </summary>
        static void DrawnModel(string path)
        {
            // The prefab is named after the path's last segment. For example, the egg-tart path
            // gives EggTartProduct. It gets a MeshRenderer and is registered under the full path.
            var model = Engine.CreatePrefab(path.Substring(path.LastIndexOf('/') + 1));
            model.AddComponent<MeshRenderer>();
            Resources.Register(path, model);
        }

        // ---------------------------------------------------------------- the player's steps (other areas)
        // Each plays its step with the gestures of that step's own tests; those of the brushing,
        // pastry-molds and pizza steps are in BrushPastryPizzaLayout.

        /// <returns>The bottles poured into the bowl, in order.</returns>
        static List<string> Stir(KitchenSceneFixture kitchen, bool breakEgg)
        {
            var poured = new List<string>();
            var step = Next<StirStepController>();
            if (breakEgg)
            {
                var egg = S.Live<EggIngredientController>();
                S.Until(() => egg.gameObject.activeSelf, 2f, "the egg shown");
                Engine.RunFor(1.2f);
                // Taps the shell every 0.6 s until the egg reports its break has ended, failing on
                // a fifth tap.
                for (int tap = 0; !egg.IsBreakEnd; tap++)
                {
                    Assert.True(tap < 4, "the egg never broke");
                    S.Tap(egg.EggShell);
                    Engine.RunFor(0.6f);
                }
                // Waits up to eight seconds for the egg object to be destroyed.
                S.Until(() => egg == null, 8f, "the egg gone");
            }

            var sift = S.Live<SiftFlourController>();
            var flour = S.NextBottle();
            // Holds the flour bottle over the sieve's drop collider for 2.7 s, then lets go.
            S.DragAndHold(flour.transform, S.ScreenOf(step.siftFlourDropCollider.transform), 2.7f);
            S.Release();
            // The sieve can be worked once the bottle is destroyed and the sifter's canOperate is
            // set.
            S.Until(() => flour == null && sift.flourSifter.canOperate, 4f, "the sieve ready");
            var sifter = S.ScreenOf(sift.flourSifter.transform);
            EventSystem.current.Press(sifter);
            // Keeps the sifter pressed and shakes it ±30 px every frame until 90% is sifted. It
            // fails after 600 frames.
            for (int i = 0; sift.currentPercentage < 0.9f; i++)
            {
                Assert.True(i < 600, "the flour was never sifted");
                EventSystem.current.Drag(sifter + new Vector2(i % 2 == 0 ? 30f : -30f, 0f));
                Engine.Step();
            }
            S.Release();

            // Bottles and the yolk as the step brings them, until the spoon's turn.
            for (int i = 0; !kitchen.progressBar.gameObject.activeSelf; i++)
            {
                Assert.True(i < 1200, "the stir never came");
                // Each pass handles whichever item is ready. A draggable bottle has its name
                // recorded and is poured over the condiment collider. A yolk that has a target and
                // has not yet been dropped is dragged to the ingredient collider. Otherwise one
                // frame passes. The loop ends when the progress bar shows for the stir, or fails
                // after 1200 passes.
                var bottle = Object.FindObjectOfType<CondimentIngredientBaseV2>();
                var yolk = Object.FindObjectOfType<EggYolkIngredientController>();
                if (bottle != null && bottle.canDrag)
                {
                    poured.Add(bottle.name);
                    Engine.RunFor(0.1f);
                    S.DragAndHold(bottle.transform, S.ScreenOf(step.condimentDropCollider.transform), 2.7f);
                    S.Release();
                    S.Until(() => bottle == null, 2f, "the bottle gone");
                }
                else if (yolk != null && yolk.targetCollider != null && !yolk.isDroppedToCollider)
                {
                    S.DragAndHold(yolk.transform, S.ScreenOf(step.ingredientDropCollider.transform), 0.2f);
                    S.Release();
                }
                else
                {
                    Engine.Step();
                }
            }
            var detector = step.stirInputDetectorCollider.GetComponent<StirStepInputDetector>();
            // Six seconds of stirring around the stir collider must fill the detector's progress.
            S.StirAround(S.ScreenOf(step.stirInputDetectorCollider.transform), 6f);
            Assert.True(detector.Progress >= 1f);
            S.Release();
            return poured;
        }

        static void Mix(KitchenSceneFixture kitchen, bool toDough)
        {
            var step = Next<MixerStepController>();
            // For dough, the butter goes in first, then the egg gets exactly three taps 0.6 s
            // apart.
            if (toDough)
            {
                var butter = S.Live<DishIngredientController>();
                Engine.RunFor(0.6f);
                S.DragAndHold(butter.transform, S.ScreenOf(step.SolidDroppingCollider.transform), 0.2f);
                S.Release();
                var egg = S.Live<EggIngredientController>();
                Engine.RunFor(0.8f);
                for (int tap = 0; tap < 3; tap++)
                {
                    S.Tap(egg.EggShell);
                    Engine.RunFor(0.6f);
                }
            }
            // Dough gets three powder bottles and batter gets two. Each bottle is held 2.7 s over
            // the powder collider and must be gone within a second.
            for (int i = 0; i < (toDough ? 3 : 2); i++)
            {
                var bottle = S.NextBottle();
                S.DragAndHold(bottle.transform, S.ScreenOf(step.PowderDroppingCollider.transform), 2.7f);
                S.Release();
                S.Until(() => bottle == null, 1f, "the bottle gone");
            }
            S.Until(() => kitchen.progressBar.gameObject.activeSelf, 5f, "mixing ready");
            Engine.RunFor(0.6f);
            var button = S.ScreenOf(step.MixBtnObj.transform);
            // Holds the mix button until the progress bar is full, with up to ten seconds allowed.
            EventSystem.current.Press(button);
            S.Until(() => kitchen.progressBar.Percentage >= 1f, 10f, "the mixing bar full");
            // For batter, the button is released, then pressed again after 0.5 s, and the bar must
            // hide within a second. The final release below ends the press in both cases.
            if (!toDough)
            {
                S.Release();
                Engine.RunFor(0.5f);
                EventSystem.current.Press(button);
                S.Until(() => !kitchen.progressBar.gameObject.activeSelf, 1f, "the mixing bar hidden");
            }
            S.Release();
        }

        static void RollAndDockTheDough(int docks)
        {
            var step = Next<DoughAirHoleStepController>();
            RollingPinController pin = null;
            // The pin must be found in the props box, allow dragging, and have the raycaster on
            // before the first pass.
            S.Until(() => (pin = step.PropsBox.GetComponentInChildren<RollingPinController>()) != null && pin.IsAllowDrag && Layout.RaycasterOn(), 8f, "the pin");
            // The first pass swings the pointer vertically. After the pin turns across, the second
            // pass swings it horizontally.
            Roll(pin, new Vector2(0f, 40f));
            S.Until(() => pin.IsAllowDrag && Layout.RaycasterOn(), 5f, "the pin turned across");
            Roll(pin, new Vector2(40f, 0f));
            S.Until(() => Object.FindObjectOfType<DockHoleForkController>() != null && Layout.RaycasterOn(), 10f, "the fork");
            Engine.RunFor(0.2f);
            var holes = step.FoodBox.GetComponent<DoughModel>().HoleParent;
            for (int dock = 1; dock <= docks; dock++)
            {
                // Docking uses the static Input mouse instead of the EventSystem. The button is
                // pressed at y 700 for one frame and released at y 400 the next. Each dock adds
                // three holes, so dock 2 must bring the count to 6.
                Input.mousePosition = new Vector2(960f, 700f);
                Input.SetMouseButton(0, true);
                Engine.Step();
                Input.mousePosition = new Vector2(960f, 400f);
                Input.SetMouseButton(0, false);
                Engine.Step();
                S.Until(() => holes.childCount == 3 * dock, 2f, "the holes of dock " + dock);
                Engine.RunFor(1.5f);
            }
        }

        // Holds the pin and swings the pointer back and forth every frame until the pass ends.
        static void Roll(RollingPinController pin, Vector2 swing)
        {
            Vector2 at = KitchenSceneFixture.ScreenPoint(pin.transform.position);
            Input.mousePosition = at;
            Input.SetMouseButton(0, true);
            // Loops while the pin still allows dragging, flipping the swing's sign each frame. It
            // fails after 600 frames.
            for (int frame = 0; pin.IsAllowDrag; frame++)
            {
                Assert.True(frame < 600, "the rolling pass never ended");
                Input.mousePosition = at + (frame % 2 == 0 ? swing : -swing);
                Engine.Step();
            }
            Input.SetMouseButton(0, false);
            Engine.Step();
        }

        static void Bake()
        {
            var step = Next<BakingStepController>();
            var model = step.OvenModel.GetComponent<OvenModelController>();
            // The oven is waiting for the food once a TouchScript is on its model.
            S.Until(() => step.OvenModel.GetComponent<TouchScript>() != null, 10f, "the oven awaiting the food");
            // Taps the oven body, then taps the oven's button once its listener is armed.
            H.Tap(H.OvenBodyPoint(step));
            S.Until(() => model.BtnObj.GetComponent<EventTriggerListener>() != null, 5f, "the oven button armed");
            H.Tap(model.BtnObj.position);
            // Waits the baking time plus five seconds for the model to report the bake is over.
            S.Until(() => model.isBakingOver, BakingTime + 5f, "the bake over");
            Engine.RunFor(1.6f);
            // After 1.6 s, presses the oven body for 0.6 s and releases.
            H.Press(H.OvenBodyPoint(step));
            Engine.RunFor(0.6f);
            H.Release(H.OvenBodyPoint(step));
        }

        static void PourOut()
        {
            var step = Next<PourOutStepController>();
            // Reads the step's private preBox field. The pieces are in view once preBox has
            // reached its tween's target position.
            var preBox = H.Field<Transform>(step, "preBox");
            S.Until(() => step.GetComponentsInChildren<PourOutModel>().Length > 0
                && preBox.localPosition == preBox.GetComponent<LDFW.Tweener.LDFWTweenPosition>().toValue, 8f, "the pieces in view");
            var plate = step.resultParent;
            // Takes the pieces as an array before dragging them. Each one is dragged to the result
            // parent, with 2.5 s between pieces.
            foreach (var piece in step.GetComponentsInChildren<PourOutModel>().Select(m => m.transform).ToArray())
            {
                H.Press(piece.position);
                H.DragTo(plate.position);
                H.Release(plate.position);
                Engine.RunFor(2.5f);
            }
        }

        static void Boil(KitchenSceneFixture kitchen)
        {
            var step = Next<BoilStepController>();
            var egg = S.Live<EggIngredientController>();
            Engine.RunFor(0.6f);
            // Taps every 0.6 s until the egg breaks, failing on a sixth tap.
            for (int tap = 0; !egg.IsBreakEnd; tap++)
            {
                Assert.True(tap < 5, "the egg never broke");
                S.Tap(egg.EggShell);
                Engine.RunFor(0.6f);
            }
            for (int i = 0; i < 2; i++)
            {
                var bottle = S.NextBottle();
                // Each of the two powder bottles is held 3.5 s over the powder collider.
                S.DragAndHold(bottle.transform, S.ScreenOf(step.powderCollider.transform), 3.5f);
                S.Release();
                S.Until(() => bottle == null, 2f, "the bottle gone");
            }
            var detector = S.Live<StirStepInputDetector>();
            // The stir starts once the progress bar shows and the camera has tilted past 59° on x.
            S.Until(() => kitchen.progressBar.gameObject.activeSelf && Camera.main.transform.eulerAngles.x > 59f, 3f, "the stir ready");
            Engine.RunFor(0.2f);
            // Stirs for 7.5 s, which must fill the detector's progress.
            S.StirAround(S.ScreenOf(step.StirCollider.transform), 7.5f);
            Assert.True(detector.Progress >= 1f);
            S.Release();
        }

        static void ToppingsAndPudding(KitchenSceneFixture kitchen)
        {
            var step = Next<PuddingStepController>();
            var cups = step.GetComponentsInChildren<PuddingContainerController>();
            // Uses the first element of the ingredient panel as the topping.
            var topping = H.WaitForPanel(kitchen).GetIngredientUIElement(0);
            // A fixed point in GeneralParent's local space, turned into world space, where
            // toppings are dropped.
            var plateSpot = step.transform.Find("GeneralParent").TransformPoint(new Vector3(-0.184f, 0.479f, 0.516f));
            foreach (var _ in cups)
            {
                PuddingContainerController cup = null;
                // Each round waits for a cup that is on the plate, still under PuddingParent, and
                // not yet topped. It drops the topping at the plate point and waits for that cup
                // to be topped.
                S.Until(() => (cup = cups.FirstOrDefault(c => c.isInPlate && c.transform.parent.name == "PuddingParent" && !c.IsExtraIngredientFull())) != null, 8f, "a cup on the plate");
                Engine.RunFor(0.5f);
                H.DropFromPanel(topping, plateSpot);
                S.Until(() => cup.IsExtraIngredientFull(), 4f, "the topping in " + cup.name);
            }
            var bowl = step.GetComponentInChildren<PudidngStepPudidngBowlController>();
            foreach (var cup in cups)
            {
                // The bowl fills the cups in turn. Pouring into a cup waits until the bowl can be
                // dragged, its first target is that cup's collider, and it is not already being
                // dragged. The press is held until the bowl's progress is full.
                S.Until(() => bowl.canDrag && bowl.targetColliderList[0] == cup.selfCollider && !bowl.isDragging, 8f, "the bowl over " + cup.name);
                Engine.RunFor(0.5f);
                H.Press(bowl.transform.position);
                S.Until(() => bowl.GetCurrentProgress() >= 1f, 5f, cup.name + " full");
                H.Release(bowl.transform.position);
            }
        }

        static void Fan(KitchenSceneFixture kitchen)
        {
            var fan = Next<FanStepController>().GetComponentInChildren<FanController>();
            S.Until(() => kitchen.progressBar.gameObject.activeSelf, 5f, "the fan in place");
            H.Press(fan.transform.position);
            S.Until(() => kitchen.progressBar.Percentage >= 1f, 6f, "the fan bar full");
            // Keeps the press on for 0.5 s after the bar fills, then releases.
            H.Hold(0.5f);
            H.Release(fan.transform.position);
        }

        static void Freeze()
        {
            var step = Next<FreezerStepController>();
            // Waits for one child on the freezer plate, then 1.2 s more.
            S.Until(() => step.ModelController.FoodPlate.childCount == 1, 6f, "the cups on the freezer plate");
            Engine.RunFor(1.2f);
            // A press at (900, 400) and a drag of (50, 300) px, one frame each, come before the
            // freezer's drag collider is armed.
            var screen = new Vector2(900f, 400f);
            EventSystem.current.Press(screen);
            Engine.Step();
            EventSystem.current.Drag(screen + new Vector2(50f, 300f));
            Engine.Step();
            EventSystem.current.Release(screen + new Vector2(50f, 300f));
            Engine.RunFor(1.2f);
            var drag = step.DragCollider;
            S.Until(() => drag.GetComponent<EventTriggerListener>() != null, 5f, "the freezer drag armed");
            Engine.RunFor(0.6f);
            H.Press(drag.position);
            // Stirs over the drag collider for up to eight seconds, until the model no longer
            // allows dragging.
            H.Stir(8f, () => step.ModelController.IsAllowDrag == false);
            H.Release(drag.position);
        }

        static void ShapeDonuts()
        {
            var step = Next<DonutStepController>();
            Engine.RunFor(1.1f);
            var ball = step.doughBallController;
            // Drags the dough ball until its animation finishes, within ten seconds.
            K.DragWhile(ball.transform, () => !ball.isAnimationFinished, 10f);
            var line = step.cutLineController;
            for (int cut = 0; cut < 4; cut++)
            {
                // Four cuts. Each cut waits for a fresh line, presses 0.12 above the line in z and
                // releases 0.12 below it. The cut is done when the line hides.
                S.Until(() => line.gameObject.activeSelf && line.canDrag && !line.isLastDragSuccessful, 5f, "cut line " + cut);
                EventSystem.current.Press(KitchenSceneFixture.ScreenPoint(line.transform.position + new Vector3(0f, 0f, 0.12f)));
                EventSystem.current.Release(KitchenSceneFixture.ScreenPoint(line.transform.position - new Vector3(0f, 0f, 0.12f)));
                S.Until(() => !line.gameObject.activeSelf, 1f, "cut " + cut);
            }
            foreach (var piece in new[] { step.doughPiece0, step.doughPiece1, step.doughPiece2, step.doughPiece3, step.doughPiece4 })
            {
                S.Until(() => piece.selfCollider.enabled, 5f, "piece " + piece.name);
                // Each of the five pieces is dragged while its collider stays on.
                K.DragWhile(piece.transform, () => piece.selfCollider.enabled, 10f);
            }
            var moulds = new[] { step.donutModel0, step.donutModel1, step.donutModel2 };
            for (int round = 0; round < 5; round++)
            {
                // Five rounds use the moulds in the order 0, 1, 2, 0, 1. Each round drags the
                // mould onto the dough clone found by name, then drags the donut of that mould's
                // type to the result plate.
                var mould = moulds[round % 3];
                GameObject dough = null;
                S.Until(() => mould.selfCollider.enabled && Layout.RaycasterOn() && (dough = GameObject.Find("DoughPiece2(Clone)")) != null, 10f, "the dough of round " + round);
                K.DragTo(mould.transform, dough.transform.position);
                var donut = step.donutResultControllerList[mould.modelTypeIndex];
                S.Until(() => donut.selfCollider.enabled && Layout.RaycasterOn(), 5f, "the donut of round " + round);
                K.DragTo(donut.transform, step.resultPlate.position);
            }
        }

        static void Fry(KitchenSceneFixture kitchen, int pieces)
        {
            var step = Next<FryStepController>();
            var dish = H.Field<FryPropsController>(step, "fryPropsController").Dish.GetComponent<FryDishController>();
            var pan = step.DragCollider.transform;
            var cover = step.boilerCoverObj.GetComponent<BoilerCoverController>();
            // Batches of at most three. For 5 pieces, that is a batch of 3 and then a batch of 2.
            for (int left = pieces; left > 0; left -= 3)
            {
                int batch = System.Math.Min(3, left);
                // The dish has three children of its own, so a batch is ready when its count is 3
                // + batch. The piece at index 3 must also be armed, and the dish's parent must
                // have reached its tween target.
                S.Until(() => dish.transform.childCount == 3 + batch && dish.transform.GetChild(3).GetComponent<EventTriggerListenerObj>() != null
                    && dish.transform.parent.localPosition == dish.transform.parent.GetComponent<LDFW.Tweener.LDFWTweenPosition>().toValue, 20f, "a batch on the dish");
                for (int i = 0; i < batch; i++)
                {
                    // Each drag takes the piece that is at index 3 at that moment, over to the
                    // pan.
                    H.Press(dish.transform.GetChild(3).position);
                    H.DragTo(pan.position);
                    H.Release(pan.position);
                }
                // The cover is closing once the bar shows at exactly zero. The press on the cover
                // starts 0.8 s later.
                S.Until(() => kitchen.progressBar.gameObject.activeSelf && kitchen.progressBar.Percentage == 0f, 15f, "the cover closing");
                Engine.RunFor(0.8f);
                H.Press(cover.ColliderObj.position);
                // Stirs over the cover for up to FryTime + 1 s, until the bar fills.
                H.Stir(step.FryTime + 1f, () => kitchen.progressBar.Percentage >= 1f);
                H.Release(cover.ColliderObj.position);
            }
        }

        static void PressTartCases()
        {
            var plate = Next<EggTartStepController>().transform.Find("GeneralParent/ResultPlate");
            for (int tart = 0; tart < 6; tart++)
            {
                EggTartContainerController tartCase = null;
                // Six cases. Each is any case that has a button hint and is not yet on the plate.
                S.Until(() => (tartCase = Object.FindObjectsOfType<EggTartContainerController>().FirstOrDefault(c => c.buttonIndication != null && c.transform.parent != plate)) != null, 5f, "tart case " + tart);
                var at = KitchenSceneFixture.ScreenPoint(tartCase.transform.position);
                for (int press = 0; press < 3; press++)
                {
                    // Three clicks 0.6 s apart, after which the case must be on the plate within a
                    // second.
                    EventSystem.current.Click(at);
                    Engine.RunFor(0.6f);
                }
                S.Until(() => tartCase.transform.parent == plate, 1f, "tart " + tart + " on the plate");
            }
        }

        static void ToppingOnEachTart(KitchenSceneFixture kitchen)
        {
            var step = Next<ExtraIngredientStepController>();
            var topping = H.WaitForPanel(kitchen).GetIngredientUIElement(0);
            foreach (var tart in step.resultParent.Cast<Transform>().ToArray())
            {
                // One drop per tart, at the world centre of its box collider's bounds.
                H.DropFromPanel(topping, tart.GetComponent<BoxCollider>().bounds.center);
            }
        }

        static void FruitOnThePizza(KitchenSceneFixture kitchen)
        {
            var step = Next<ExtraIngredientStepController>();
            var fruit = H.WaitForPanel(kitchen).GetIngredientUIElement(0);
            // BoxCollider.center is in local space, so TransformPoint turns it into the world
            // point for the drop.
            H.DropFromPanel(fruit, step.resultParent.TransformPoint(step.resultParent.GetComponent<BoxCollider>().center));
        }

        static void CutThePizzaToppings()
        {
            var step = Next<CuttingStepController>();
            var ui = BakingCommon.Singleton<CuttingStepUIController>.Instance;
            var general = step.transform.Find("GeneralParent");
            var pieces = general.Find("IngredientComponentsParent");
            var guide = ui.transform.Find("CutUI/InputDetector").GetComponent<BakingCommon.BaseInputDetector>();
            var free = ui.uiList[3].GetComponent<BakingCommon.BaseInputDetector>();
            var slider = ui.uiList[4].GetComponent<BakingCommon.BaseInputDetector>();

            // The sausage: trims and chop lines, each a downward swipe along its guide.
            for (int line = 0; line < 5; line++)
            {
                S.Until(() => ui.uiList[0].gameObject.activeSelf, 5f, "chop line " + line);
                guide.OnPointerEnter(K.Pointer(new Vector2(960f, 700f)));
                guide.OnPointerExit(K.Pointer(new Vector2(960f, 400f)));
            }
            DropIntoTheBowl(ui, general);
            // The pepper: halved along its guide, then cut by free strokes into three.
            S.Until(() => ui.uiList[0].gameObject.activeSelf, 5f, "the pepper's guide line");
            guide.OnPointerEnter(K.Pointer(new Vector2(500f, 540f)));
            guide.OnPointerExit(K.Pointer(new Vector2(1400f, 540f)));
            S.Until(() => ui.uiList[3].gameObject.activeSelf, 5f, "the free cut");
            // Two strokes from z 0.15 to -0.15, at x 0.03 and then at x -0.03, leave three pieces.
            // There is a 0.6 s pause after each stroke.
            foreach (float x in new[] { 0.03f, -0.03f })
            {
                free.OnPointerDown(K.Pointer(KitchenSceneFixture.ScreenPoint(new Vector3(x, 0f, 0.15f))));
                free.OnDrag(K.Pointer(KitchenSceneFixture.ScreenPoint(new Vector3(x, 0f, -0.15f))));
                free.OnPointerUp(K.Pointer(KitchenSceneFixture.ScreenPoint(new Vector3(x, 0f, -0.15f))));
                Engine.RunFor(0.6f);
            }
            DropIntoTheBowl(ui, general);
            // The cheese: three slides of the shredder, up then down to the bottom.
            S.Until(() => ui.uiList[4].gameObject.activeSelf, 5f, "the shredder");
            var shredder = general.Find("Shredder");
            for (int stroke = 1; stroke <= 3; stroke++)
            {
                // Each stroke slides up 6% and then down 12% of the screen height. Stroke n must
                // bring the Shredder to 2n children.
                foreach (float share in new[] { 0.06f, -0.12f })
                {
                    var start = new Vector2(1500f, 540f);
                    slider.OnPointerDown(K.Pointer(start));
                    slider.OnDrag(K.Pointer(start + new Vector2(0f, share * Screen.height)));
                    slider.OnPointerUp(K.Pointer(start + new Vector2(0f, share * Screen.height)));
                }
                S.Until(() => shredder.childCount == 2 * stroke, 2f, "the shreds of stroke " + stroke);
            }
            DropIntoTheBowl(ui, general);
        }

        // Drags the cut pieces (through the drag panel) into the bowl beside the board.
        static void DropIntoTheBowl(CuttingStepUIController ui, Transform general)
        {
            S.Until(() => ui.uiList[2].gameObject.activeSelf, 5f, "the drag to the bowl");
            var container = general.Find("IngredientContainer");
            S.Until(() => container.localPosition.x < 0.401f, 2f, "the bowl in place");
            var drag = ui.uiList[2].GetComponent<BakingCommon.BaseInputDetector>();
            // Drops straight to 0.05 above the bowl, without the drag away from the bowl that the
            // cutting tests also check.
            var bowl = KitchenSceneFixture.ScreenPoint(container.position + new Vector3(0f, 0.05f, 0f));
            drag.OnPointerDown(K.Pointer(new Vector2(960f, 540f)));
            drag.OnDrag(K.Pointer(bowl));
            drag.OnPointerUp(K.Pointer(bowl));
            Engine.Step();
        }

        static void RollThePizzaDough()
        {
            var pin = Next<RollDoughStepController>().rollingPinController;
            S.Until(() => pin.GetComponent<Collider>().enabled, 10f, "the pin ready to roll");
            var at = KitchenSceneFixture.ScreenPoint(pin.transform.position);
            EventSystem.current.Press(at);
            // Drags ±20 px each frame until the pin's animation finishes, failing after 600 frames
            // (ten seconds at 60 frames per second).
            for (int i = 0; !pin.isAnimationFinished; i++)
            {
                Assert.True(i < 600, "the dough never rolled flat");
                EventSystem.current.Drag(at + new Vector2(0f, i % 2 == 0 ? 20f : -20f));
                Engine.Step();
            }
            EventSystem.current.Release(at);
        }

        // ---------------------------------------------------------------- the desserts

        [Fact]
        public void CookieIsCookedFromItsRecipeStirredMouldedBakedPouredOutAndServedInTheGarden()
        {
            // Captures the log for the whole test. The capture is disposed when the method ends.
            using var log = S.Log.Capture();
            var kitchen = OpenKitchen();
            S.AimStations(kitchen);
            Layout.AimStations(kitchen);
            S.StirStep();
            Layout.PastryMoldsStep();
            Layout.CookieMolds();
            H.RegisterOven(BakingTime);
            // Six places in the oven dish, one per cookie.
            OvenPlaces(6);
            H.RegisterPourOut();

            var cooking = TapRecipe(kitchen, DessertType.Cookie);
            Assert.IsType<CookieCookingController>(cooking);
            Stir(kitchen, false);
            Layout.PlayPastryMolds(kitchen);
            Bake();
            PourOut();

            var cookies = ServedInTheGarden(kitchen, cooking, DessertType.Cookie, 6);
            // Every cookie piece in the result is named ingredient.
            Assert.All(cookies.Cast<Transform>(), cookie => Assert.Equal("ingredient", cookie.name));
        }

        [Fact]
        public void BreadIsCookedFromItsRecipeMixedRolledDockedBakedBrushedAndServedInTheGarden()
        {
            using var log = S.Log.Capture();
            var kitchen = OpenKitchen();
            S.AimStations(kitchen);
            Layout.AimStations(kitchen);
            S.MixerStep();
            K.DoughAirHoleStep(kitchen, 2);
            // The oven bakes the rolled dough's drawn mesh.
            Give<MeshRenderer>("KitchenScene/DoughAirHoleStep/[DoughAirHoleStepController]", "FoodBox/Dough");
            H.RegisterOven(BakingTime);
            Layout.BrushStep();
            Layout.Bread();
            Layout.Nuts();

            var cooking = TapRecipe(kitchen, DessertType.Bread);
            Assert.IsType<BreadCookingController>(cooking);
            Mix(kitchen, true);
            // Two docks, the same number passed to DoughAirHoleStep.
            RollAndDockTheDough(2);
            Bake();
            Layout.PlayBreadBrush(kitchen);

            var bread = ServedInTheGarden(kitchen, cooking, DessertType.Bread, 2);
            // Each bread half holds at least one child whose name starts with Nut.
            Assert.All(bread.Cast<Transform>(), half => Assert.Contains(half.Cast<Transform>(), nut => nut.name.StartsWith("Nut")));
        }
    
        [Fact]
        public void CakeIsCookedFromItsRecipeStirredBakedMixedCreamedPipedDecoratedAndServedInTheGarden()
        {
            using var log = S.Log.Capture();
            var kitchen = OpenKitchen();
            S.AimStations(kitchen);
            Layout.AimStations(kitchen);
            S.StirStep();
            H.RegisterOven(BakingTime);
            H.RegisterCakeMold();
            S.MixerStep();
            Layout.PastryMoldsStep();
            Layout.Cake();

            var cooking = TapRecipe(kitchen, DessertType.Cake);
            Assert.IsType<CakeCookingController>(cooking);
            // The returned list of poured bottles must include one whose name starts with
            // YouGuanCondiment.
            Assert.Contains(Stir(kitchen, true), bottle => bottle.StartsWith("YouGuanCondiment"));
            Bake();
            Mix(kitchen, false);
            Layout.PlayCakeMolds(kitchen, 1);

            // Eight parts, each of which must hold a StrawberryPiece.
            var cake = ServedInTheGarden(kitchen, cooking, DessertType.Cake, 8);
            Assert.All(cake.Cast<Transform>(), part => Assert.NotNull(part.Find("StrawberryPiece")));
        }
    
        [Fact]
        public void PuddingIsCookedFromItsRecipeBoiledToppedFilledFannedBakedFrozenPouredOutAndServedInTheGarden()
        {
            using var log = S.Log.Capture();
            var kitchen = OpenKitchen();
            S.AimStations(kitchen);
            S.BoilStep();
            // Two pudding cups. The oven is given two places to match.
            H.RegisterPuddingStep(2);
            H.RegisterToppings(H.Paths(H.GuoJiangPrefix, 7));
            H.RegisterFan();
            H.RegisterOven(BakingTime);
            OvenPlaces(2);
            H.RegisterFreezer();
            H.RegisterPourOut();

            var cooking = TapRecipe(kitchen, DessertType.Pudding);
            Assert.IsType<PuddingCookingController>(cooking);
            Boil(kitchen);
            ToppingsAndPudding(kitchen);
            Fan(kitchen);
            Bake();
            Freeze();
            PourOut();

            var puddings = ServedInTheGarden(kitchen, cooking, DessertType.Pudding, 2);
            Assert.All(puddings.Cast<Transform>(), pudding => Assert.Equal("Pudding(Clone)", pudding.name));
        }
    
        [Fact]
        public void DonutIsCookedFromItsRecipeMixedShapedFriedBrushedCandiedAndServedInTheGarden()
        {
            using var log = S.Log.Capture();
            var kitchen = OpenKitchen();
            S.AimStations(kitchen);
            Layout.AimStations(kitchen);
            S.MixerStep();
            K.DonutStep(kitchen);
            // The donuts the moulds make are drawn meshes, fried and then coated by the brush.
            var donutStep = Resources.Load<GameObject>("KitchenScene/DonutStep/[DonutStepController]").transform.Find("GeneralParent");
            // One drawn donut per mould, under the donut step prefab's GeneralParent.
            for (int i = 0; i < 3; i++)
            {
                Layout.DrawnDonut(donutStep.Find("Donut" + i));
            }
            H.RegisterFryer();
            Layout.BrushStep();
            Layout.Candies();

            var cooking = TapRecipe(kitchen, DessertType.Donut);
            Assert.IsType<DonutCookingController>(cooking);
            Mix(kitchen, true);
            ShapeDonuts();
            // Five pieces fry in two batches, three and then two.
            Fry(kitchen, 5);
            Layout.PlayDonutBrush(kitchen, 0);

            var donuts = ServedInTheGarden(kitchen, cooking, DessertType.Donut, 5);
            // Each donut sits in the piece parent the serving adds, with its ten candies.
            Assert.All(donuts.Cast<Transform>(), piece => Assert.True(piece.GetChild(0).childCount >= 10));
        }

        [Fact]
        public void EggTartIsCookedFromItsRecipeStirredPressedPipedBakedToppedAndServedInTheGarden()
        {
            using var log = S.Log.Capture();
            var kitchen = OpenKitchen();
            S.AimStations(kitchen);
            Layout.AimStations(kitchen);
            S.StirStep();
            K.EggTartStep(kitchen);
            Layout.PastryMoldsStep();
            Layout.EggTartFilling();
            H.RegisterOven(BakingTime);
            // Six oven places for the six tarts pressed and baked.
            OvenPlaces(6);
            DrawnModel("KitchenScene/BakingStep/EggTartModel/EggTartProduct");
            H.RegisterExtraIngredientStep();
            H.RegisterEggTartResult(6);
            H.RegisterToppings(H.Paths(H.GuoJiangPrefix, 7));

            var cooking = TapRecipe(kitchen, DessertType.EggTart);
            Assert.IsType<EggTartCookingController>(cooking);
            Stir(kitchen, true);
            PressTartCases();
            Layout.PlayPastryMolds(kitchen);
            Bake();
            ToppingOnEachTart(kitchen);

            var tarts = ServedInTheGarden(kitchen, cooking, DessertType.EggTart, 6);
            // Each tart now sits under its own pastry, which the serving lifted to be the piece.
            Assert.All(tarts.Cast<Transform>(), piece => Assert.Contains(piece.Cast<Transform>(), tart => tart.Find("GuoJiang0_Result(Clone)") != null));
        }

        [Fact]
        public void PizzaIsCookedFromItsRecipeCutRolledToppedBakedFruitedAndServedInTheGarden()
        {
            using var log = S.Log.Capture();
            var kitchen = OpenKitchen();
            Layout.AimStations(kitchen);
            K.CuttingStep(kitchen);
            // The cut pieces keep their colliders, which the pizza step turns off once they settle.
            foreach (var name in new[] { "Sausage", "GreenPepper", "Cheese" })
            {
                foreach (Transform piece in Resources.Load<GameObject>(K.CuttingDir + "Results/" + name).transform.Find("Pieces"))
                {
                    // Gives each result piece a box collider 0.01 on every side.
                    piece.gameObject.AddComponent<BoxCollider>().size = Vector3.one * 0.01f;
                }
            }
            K.RollDoughStep(kitchen);
            Layout.PizzaStep();
            H.RegisterOven(BakingTime);
            H.RegisterExtraIngredientStep();
            H.RegisterPizzaResult(3);
            Layout.PizzaResultModel(3);
            // The fruit toppings are the common pizza fruit list, each under the extra-ingredient
            // fruit folder.
            H.RegisterToppings(CommonFunctions.GetPizzaFruitList().Select(f => "KitchenScene/ExtraIngredientStep/Fruit/" + f).ToArray());

            var cooking = TapRecipe(kitchen, DessertType.Pizza);
            Assert.IsType<PizzaCookingController>(cooking);
            CutThePizzaToppings();
            RollThePizzaDough();
            Layout.PlayPizza(kitchen);
            Bake();
            FruitOnThePizza(kitchen);

            var pizza = ServedInTheGarden(kitchen, cooking, DessertType.Pizza, 3);
            // Each of the three groups in the served pizza holds at least one child.
            Assert.All(pizza.Cast<Transform>(), group => Assert.True(group.childCount > 0));
        }
    }
}
