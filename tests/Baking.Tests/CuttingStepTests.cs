/*
 * Plays the pizza's cutting step by sending pointer events straight into its UI input detectors
 * instead of using real input. StartPizza registers the cutting and rolling steps and starts the
 * pizza. It can also narrow the cutting setting to a few ingredients. It then caches the step, the
 * UI singleton, GeneralParent and the piece parent in the fields every test and helper reads, so
 * each test must call it first. The tests feed swipes, strokes, slides and bowl drops through the
 * helpers below. After each action they wait with Until for the uiList panel of the step's next
 * action. When a test edits the setting with EditCuttingSetting, it does so before calling
 * StartPizza.
 */
using System.Linq;
using BakingCommon;
using KitchenScene;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using static Baking.Tests.KitchenStepLayouts;
using static Baking.Tests.MixStirBoilLayout;

namespace Baking.Tests
{
    /// <summary>
    /// Pizza's cutting board: the actions of CutStageSetting, played by the cutting step with the
    /// player's swipes, strokes, shredder slides and drops on its UI panel.
    /// </summary>
    public class CuttingStepTests : EngineTest
    {
        /// <summary>
        /// Fields are set only by StartPizza and are null until a test calls it.
        /// </summary>
        KitchenSceneFixture kitchen;
        CookingController cooking;
        CuttingStepController step;
        CuttingStepUIController ui;
        /// <summary>
        /// The step's GeneralParent holds the IngredientCacher, IngredientContainer and Shredder
        /// that the tests look up by name. pieces is its IngredientComponentsParent, where the
        /// current ingredient's pieces sit while they are cut.
        /// </summary>
        Transform general;
        Transform pieces;

        void StartPizza(params string[] onlyIngredients)
        {
            kitchen = KitchenSceneFixture.Load();
            CuttingStep(kitchen);
            // With no names passed, the setting registered by CuttingStep is kept whole. Otherwise
            // PizzaCuttingSetting narrows it to the named ingredients.
            if (onlyIngredients.Length > 0)
            {
                PizzaCuttingSetting(onlyIngredients);
            }
            RollDoughStep(kitchen);
            // Registers the step that follows rolling. The first test later waits for a started
            // ProbeStep and checks that it received the cutting result.
            OtherStep("PizzaStep", false);
            kitchen.StartDessert(DessertType.Pizza);
            // Polls for up to five seconds. The assignment inside the lambda keeps the
            // CookingController, which is reused after the wait ends.
            Until(() => (cooking = kitchen.gameManager.cookingProcessController.GetComponent<CookingController>()).currentCookingStepController != null, 5f, "the cutting step");
            step = (CuttingStepController)cooking.currentCookingStepController;
            ui = Singleton<CuttingStepUIController>.Instance;
            general = step.transform.Find("GeneralParent");
            pieces = general.Find("IngredientComponentsParent");
        }

        [Fact]
        public void PizzaCuttingRunsEachActionOfItsSettingThenRollingLoadsThePizzaStep()
        {
            StartPizza();
            // The guide detector takes every guided cut: the sausage's trims and chop lines, and
            // the pepper's halving swipe.
            var guide = ui.transform.Find("CutUI/InputDetector").GetComponent<BaseInputDetector>();

            // Sausage: the tip and end trims, then chop lines until four slices are made.
            for (int line = 0; line < 5; line++)
            {
                // Before each of the five swipes, waits for uiList[0], the guide panel. Each swipe
                // goes from screen y 700 down to y 400 at x 960.
                Until(() => ui.uiList[0].gameObject.activeSelf, 5f, "chop line " + line);
                Swipe(guide, new Vector2(960f, 700f), new Vector2(960f, 400f));
            }
            Until(() => ui.uiList[2].gameObject.activeSelf, 5f, "the sausage's drag to the bowl");
            Assert.Equal(4, pieces.childCount);
            // The cut planes hold the camera's view ray, so a slice's bounds are a little wider than 0.05.
            Assert.All(Children(pieces), slice => Assert.InRange(Size(slice).x, 0.05f, 0.055f));
            // The argument is the number of children the bowl's IngredientParent must hold after
            // the drop, not the number of slices dragged.
            DropIntoBowl(3);

            // Green pepper: a swipe across the guide line at the wrong angle cuts nothing, one along it halves it.
            Until(() => ui.uiList[0].gameObject.activeSelf, 5f, "the pepper's guide line");
            // A vertical swipe across a horizontal guide. After a second of engine time the pepper
            // is still a single piece.
            Swipe(guide, new Vector2(960f, 800f), new Vector2(960f, 300f));
            Engine.RunFor(1f);
            Assert.Single(Children(pieces));
            // A horizontal swipe from x 500 to 1400 along the guide. The halves may land in pieces
            // or in the IngredientCacher, so the wait counts both.
            Swipe(guide, new Vector2(500f, 540f), new Vector2(1400f, 540f));
            var cacher = general.Find("IngredientCacher");
            Until(() => pieces.childCount + cacher.childCount == 2, 1f, "the pepper halved");
            var halves = Children(pieces).Concat(Children(cacher)).ToArray();
            // Both halves keep the pepper's full 0.1 depth, to three decimals, because the cut
            // runs across x and not z.
            Assert.All(halves, h => Assert.Equal(0.1f, Size(h).z, 3));
            Engine.Step();
            // One engine frame after the cut, there is one ShatterTool in the scene per half.
            Assert.Equal(2, Object.FindObjectsOfType<ShatterTool>().Length);

            // The back half is set aside; free strokes cut the front half until there are three pieces,
            // and a stroke off the board cuts nothing.
            Until(() => ui.uiList[3].gameObject.activeSelf, 5f, "the free cut");
            Assert.Single(Children(pieces));
            var free = ui.uiList[3].GetComponent<BaseInputDetector>();
            // This stroke starts at z 0.6, off the board, and runs to -0.15. After 0.6 s there is
            // still one piece. The next stroke, from z 0.15 to -0.15 at x 0.03, makes two pieces
            // within 0.1 s.
            Stroke(free, new Vector3(0.03f, 0f, 0.6f), new Vector3(0.03f, 0f, -0.15f));
            Engine.RunFor(0.6f);
            Assert.Single(Children(pieces));
            Stroke(free, new Vector3(0.03f, 0f, 0.15f), new Vector3(0.03f, 0f, -0.15f));
            Engine.RunFor(0.1f);
            Assert.Equal(2, pieces.childCount);
            // The third stroke, at x -0.03, makes the third piece, and the step then moves on to
            // the drag panel at uiList[2].
            Stroke(free, new Vector3(-0.03f, 0f, 0.15f), new Vector3(-0.03f, 0f, -0.15f));
            Until(() => ui.uiList[2].gameObject.activeSelf, 5f, "the pepper's drag to the bowl");
            // Widths are rounded to centimetres and sorted. The middle piece, between x -0.03 and
            // 0.03, is 0.06 wide, and the two sides are 0.07 each.
            Assert.Equal(new[] { 0.06, 0.07, 0.07 }, Children(pieces).Select(p => System.Math.Round(Size(p).x, 2)).OrderBy(w => w));
            DropIntoBowl(3);

            // Cheese: the shredder comes down and each slide up then down to the bottom shaves it.
            Until(() => ui.uiList[4].gameObject.activeSelf, 5f, "the shredder");
            var shredder = general.Find("Shredder");
            var slider = ui.uiList[4].GetComponent<BaseInputDetector>();
            for (int stroke = 0; stroke < 3; stroke++)
            {
                // The cheese is read from child 0 again on each stroke.
                var cheese = pieces.GetChild(0).GetComponent<ShredIngredientController>();
                // Up by 6% of the screen height reaches the top. Down by 12% then reaches the
                // bottom. Each full stroke adds two shreds under the Shredder, so the count is 2,
                // 4, then 6.
                Slide(slider, 0.06f);
                Assert.True(cheese.isTopReached);
                Assert.False(cheese.isBottomReached);
                Slide(slider, -0.12f);
                Assert.True(cheese.isBottomReached);
                Until(() => shredder.childCount == 2 * (stroke + 1), 2f, "the shreds of stroke " + stroke);
            }
            Until(() => ui.uiList[2].gameObject.activeSelf, 5f, "the cheese's drag to the bowl");
            var grated = step.transform.GetComponentsInChildren<ShredIngredientController>().Single();
            // After three strokes, the grated block that remains is 0.117 deep, to three decimals.
            Assert.Equal(0.117f, Size(grated.transform).z, 3);
            Assert.Equal(6, pieces.childCount);
            DropIntoBowl(3);

            // The three bowls are the step's result, handed to the cooking controller.
            Until(() => cooking.stepResultTransform != null, 10f, "the cutting result");
            var result = cooking.stepResultTransform;
            Assert.Equal("IngredientResultCacheParent", result.name);
            Assert.Equal(3, result.childCount);
            // There is one bowl per ingredient, in the order they were cut. Each bowl's
            // IngredientParent starts with the piece named after its ingredient.
            Assert.Equal(new[] { "SausagePiece0", "GreenPepperPiece0", "CheesePiece0" },
                Children(result).Select(bowl => bowl.Find("IngredientParent").GetChild(0).name));

            // Rolling: the pin rolled for five seconds of dragging, then the next step (toppings) is loaded.
            Until(() => cooking.currentCookingStepController is RollDoughStepController, 10f, "the rolling step");
            var roll = (RollDoughStepController)cooking.currentCookingStepController;
            var pin = roll.rollingPinController;
            Until(() => pin.GetComponent<Collider>().enabled, 10f, "the pin ready to roll");
            // 4.5 s at 60 frames per second is 270 frames, which leaves the pin unfinished.
            // Another 60 frames finish it, so the roll takes between 4.5 and 5.5 s of dragging.
            DragPin(pin.transform, 4.5f);
            Assert.False(pin.isAnimationFinished);
            DragPin(pin.transform, 1f);
            Assert.True(pin.isAnimationFinished);
            ProbeStep toppings = null;
            Until(() => (toppings = Object.FindObjectOfType<ProbeStep>()) != null && toppings.started, 10f, "the pizza step");
            // The next step gets the same transform the cutting step handed to the cooking
            // controller.
            Assert.Same(result, toppings.received);
        }

        [Fact]
        public void ShreddingDropsShredsOfEveryModelTheSettingLists()
        {
            // A fixed seed makes the random choice of shred models the same on every run.
            UnityEngine.Random.InitState(3);
            StartPizza("Cheese");
            Until(() => ui.uiList[4].gameObject.activeSelf, 10f, "the shredder");
            var slider = ui.uiList[4].GetComponent<BaseInputDetector>();
            var shredder = general.Find("Shredder");
            for (int stroke = 0; stroke < 3; stroke++)
            {
                Slide(slider, 0.06f);
                Slide(slider, -0.12f);
                Until(() => shredder.childCount == 2 * (stroke + 1), 2f, "the shreds of stroke " + stroke);
            }
            Until(() => ui.uiList[2].gameObject.activeSelf, 5f, "the drag to the bowl");
            // The distinct rounded depths are 0.03 and 0.05, so shreds of two different models
            // appear among the pieces.
            Assert.Equal(new[] { 0.03, 0.05 }, Children(pieces).Select(p => System.Math.Round(Size(p).z, 2)).Distinct().OrderBy(z => z));
        }

        [Fact]
        public void ShredSlideCountsOnlyFromTheTopDownToTheBottom()
        {
            StartPizza("Cheese");
            Until(() => ui.uiList[4].gameObject.activeSelf, 10f, "the shredder");
            var slider = ui.uiList[4].GetComponent<BaseInputDetector>();
            var cheese = pieces.GetChild(0).GetComponent<ShredIngredientController>();
            // A down slide with no earlier up slide does not count as reaching the bottom.
            Slide(slider, -0.12f);
            Assert.False(cheese.isBottomReached);
            // Up by only 4% stops short of the top, so the down slide that follows still does not
            // count.
            Slide(slider, 0.04f);
            Slide(slider, -0.12f);
            Assert.False(cheese.isBottomReached);
            // Up by 6% reaches the top, but 9% down stops short of the bottom. A further 11%
            // reaches it, so once the top is reached a downward stroke can be split across two
            // presses.
            Slide(slider, 0.06f);
            Slide(slider, -0.09f);
            Assert.False(cheese.isBottomReached);
            Slide(slider, -0.11f);
            Assert.True(cheese.isBottomReached);
        }

        [Fact]
        public void CacheCopyAndFalseCutActionsEachReadTheirOwnNode()
        {
            // The sausage copied into the cacher and back, then its last and first pieces set aside,
            // with neither a First node on CacheLast nor a Last node on CacheFirst.
            EditCuttingSetting(doc => doc.SelectSingleNode("CuttingBoard/Ingredients/Sausage").InnerXml =
                doc.SelectSingleNode("CuttingBoard/Ingredients/Sausage/Action0").OuterXml +
                "<Action1 type=\"DuplicateCurrentIngredientToCache\" name=\"SausageCopy\" /><Action2 type=\"FalseCut\" />" +
                "<Action3 type=\"RetrieveCacher\" cachedIndex=\"0\"><LDFWTweenPosition to=\"0.2,0,0\" time=\"0.2\" delay=\"0\" /></Action3>" +
                "<Action4 type=\"CacheLast\"><Last><LDFWTweenPosition to=\"0,0,0.3\" time=\"0.2\" delay=\"0\" /></Last></Action4>" +
                "<Action5 type=\"CacheFirst\"><First><LDFWTweenPosition to=\"0,0,-0.3\" time=\"0.2\" delay=\"0\" /></First></Action5>" +
                "<Action6 type=\"Wait\" time=\"5\" />");
            StartPizza("Sausage");
            var cacher = general.Find("IngredientCacher");
            // Both pieces are set aside once the cacher holds two children and the board holds
            // none.
            Until(() => cacher.childCount == 2 && pieces.childCount == 0, 10f, "both pieces set aside");
            Engine.RunFor(0.5f);
            // The copy is the cacher's first child and the current ingredient its second. Their z
            // positions, 0.3 and -0.3, show that CacheLast read its Last node and CacheFirst read
            // its First node.
            Assert.Equal(new[] { "SausageCopy", "CurrentIngredient" }, Children(cacher).Select(c => c.name));
            Assert.Equal(new Vector3(0f, 0f, 0.3f), cacher.GetChild(0).localPosition);
            Assert.Equal(-0.3f, cacher.GetChild(1).localPosition.z, 3);
        }

        [Fact]
        public void SwipeAlongAVerticalGuideLineCutsEvenWhenItDriftsSideways()
        {
            EditCuttingSetting(doc =>
            {
                // Action1 is the pepper's guide line. Setting from and to along z, at a height of
                // 0.02, turns it to run up and down the screen.
                var cutline = (System.Xml.XmlElement)doc.SelectSingleNode("CuttingBoard/Ingredients/GreenPepper/Action1");
                cutline.SetAttribute("from", "0,0.02,-0.15");
                cutline.SetAttribute("to", "0,0.02,0.15");
            });
            StartPizza("GreenPepper");
            var guide = ui.transform.Find("CutUI/InputDetector").GetComponent<BaseInputDetector>();
            Until(() => ui.uiList[0].gameObject.activeSelf, 5f, "the pepper's guide line");
            // The swipe goes up 500 px while drifting 10 px sideways, and still halves the pepper.
            Swipe(guide, new Vector2(960f, 300f), new Vector2(950f, 800f));
            Until(() => pieces.childCount + general.Find("IngredientCacher").childCount == 2, 1f, "the pepper halved");
        }

        // Registers the shipped cutting setting with that change made to it.
        static void EditCuttingSetting(System.Action<System.Xml.XmlDocument> change)
        {
            var doc = new System.Xml.XmlDocument();
            // Loads the setting as text, lets the change edit the parsed XML, then registers the
            // edited XML under the same resource path.
            doc.LoadXml(Resources.Load<TextAsset>(CuttingDir + "CutStageSetting").text);
            change(doc);
            Resources.Register(CuttingDir + "CutStageSetting", new TextAsset(doc.OuterXml));
        }

        /// <summary>
        /// The guide detector gets only an enter at the start point and an exit at the end point,
        /// with no press, drag or release.
        /// </summary>
        static void Swipe(BaseInputDetector detector, Vector2 from, Vector2 to)
        {
            detector.OnPointerEnter(Pointer(from));
            detector.OnPointerExit(Pointer(to));
        }

        // A free stroke between two board points.
        static void Stroke(BaseInputDetector detector, Vector3 from, Vector3 to)
        {
            // The points are given in board space. The fixture turns each one into a screen point
            // for the press, the drag and the release.
            detector.OnPointerDown(Pointer(KitchenSceneFixture.ScreenPoint(from)));
            detector.OnDrag(Pointer(KitchenSceneFixture.ScreenPoint(to)));
            detector.OnPointerUp(Pointer(KitchenSceneFixture.ScreenPoint(to)));
        }

        // Presses the shred slider, slides it by that share of the screen height and lets go.
        static void Slide(BaseInputDetector detector, float share)
        {
            // Always starts at (1500, 540). On a 1080-pixel-tall screen, a share of 0.06 moves the
            // pointer 64.8 px up, and -0.12 moves it 129.6 px down.
            var start = new Vector2(1500f, 540f);
            detector.OnPointerDown(Pointer(start));
            detector.OnDrag(Pointer(start + new Vector2(0f, share * Screen.height)));
            detector.OnPointerUp(Pointer(start + new Vector2(0f, share * Screen.height)));
        }

        // Drags the pieces first to a spot away from the bowl (they come back), then into the bowl.
        void DropIntoBowl(int resultPieces)
        {
            var container = general.Find("IngredientContainer");
            var drag = ui.uiList[2].GetComponent<BaseInputDetector>();
            // Waits up to two seconds for the bowl to slide in to a local x below 0.401.
            Until(() => container.localPosition.x < 0.401f, 2f, "the bowl in place");
            int count = pieces.childCount;
            var away = new Vector2(300f, 300f);
            // The first drag goes to (300, 300), away from the bowl. While it is held, the piece
            // parent moves off zero. After the release it returns to zero within 0.2 s with no
            // piece lost.
            drag.OnPointerDown(Pointer(new Vector2(960f, 540f)));
            drag.OnDrag(Pointer(away));
            Assert.NotEqual(Vector3.zero, pieces.localPosition);
            drag.OnPointerUp(Pointer(away));
            Engine.RunFor(0.2f);
            Assert.Equal(count, pieces.childCount);
            Assert.Equal(Vector3.zero, pieces.localPosition);

            // Aims 0.05 above the container's position and turns that point to screen space.
            var bowl = KitchenSceneFixture.ScreenPoint(container.position + new Vector3(0f, 0.05f, 0f));
            drag.OnPointerDown(Pointer(new Vector2(960f, 540f)));
            drag.OnDrag(Pointer(bowl));
            drag.OnPointerUp(Pointer(bowl));
            // One frame after the release, every piece has left the board.
            Engine.Step();
            Assert.Equal(0, pieces.childCount);
            Assert.Equal(resultPieces, container.Find("IngredientParent").childCount);
        }

        // Presses the pin and drags it up and down every frame for that long.
        static void DragPin(Transform pin, float seconds)
        {
            // Alternates ±20 px on each frame. frames is seconds × 60, so 4.5 s gives 270 drags,
            // each followed by one engine step.
            var at = KitchenSceneFixture.ScreenPoint(pin.position);
            EventSystem.current.Press(at);
            int frames = (int)(seconds * 60f);
            for (int i = 0; i < frames; i++)
            {
                EventSystem.current.Drag(at + new Vector2(0f, i % 2 == 0 ? 20f : -20f));
                Engine.Step();
            }
            EventSystem.current.Release(at);
        }

        static Vector3 Size(Transform piece)
        {
            // These are the shared mesh's local bounds, so the piece's transform scale and
            // rotation do not affect the size.
            return piece.GetComponent<MeshFilter>().sharedMesh.bounds.size;
        }

        static Transform[] Children(Transform parent)
        {
            // Copies the direct children into an array, so reparenting a child later does not
            // change the result.
            return parent.Cast<Transform>().ToArray();
        }
    }
}
