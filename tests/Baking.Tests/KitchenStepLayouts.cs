using System;
using System.Collections.Generic;
using BakingCommon;
using KitchenScene;
using LDFW.Tweener;
using UnityEngine;
using UnityEngine.EventSystems;
using static Baking.Tests.KitchenSceneFixture;
using static Baking.Tests.MixStirBoilLayout;

namespace Baking.Tests
{
    /// <summary>
    /// The prefabs of the cutting, rolling, air-hole, donut and egg-tart steps as a test's host builds
    /// them: only the objects, child names and components their code looks up, registered under the
    /// Resources paths it loads. Each step's station camera is set to look straight down on its work.
    /// </summary>
    public static class KitchenStepLayouts
    {
        public const string CuttingDir = "KitchenScene/CuttingStep/";

        // Straight down: screen right is world +x, screen up is world +z.
        static readonly Vector3 LookDown = new Vector3(90f, 0f, 0f);

        // ------------------------------------------------------------------------------------------
        // Cutting (Pizza)

        /// <summary>
        /// The cutting step, its UI panel, the ingredient, shred and result prefabs its setting
        /// names, and the cutting station camera 1.2 above the board.
        /// </summary>
        public static void CuttingStep(KitchenSceneFixture kitchen)
        {
            Station(kitchen.mainCamera.cutting, new Vector3(0f, 1.2f, 0f));

            var root = Engine.CreatePrefab("[CuttingStepController]");
            var general = Part(root.transform, "GeneralParent");
            foreach (var name in new[] { "IngredientComponentsParent", "IngredientCacher", "IngredientGrabPoint", "IngredientTipPosition",
                "IngredientEndPosition", "IngredientMiddlePosition", "IngredientResultDishParent", "IngredientResultCacheParent" })
            {
                Part(general, name);
            }

            // The bowl waits off to the right and slides in next to the board.
            var container = Part(general, "IngredientContainer");
            container.localPosition = new Vector3(2f, 0f, 0f);
            container.gameObject.AddComponent<BoxCollider>().center = new Vector3(0f, 0.05f, 0f);
            container.GetComponent<BoxCollider>().size = new Vector3(0.2f, 0.1f, 0.2f);
            Tween<LDFWTweenPosition>(container, new Vector3(2f, 0f, 0f), new Vector3(0.4f, 0f, 0f), 0.3f);
            var plate = Part(container, "IngredientParent");
            Tween<LDFWTweenPosition>(plate, Vector3.zero, new Vector3(0f, 0.01f, 0f), 0.2f);
            Tween<LDFWTweenRotation>(plate, Vector3.zero, new Vector3(0f, 10f, 0f), 0.2f);
            Part(container, "Colliders");

            var shredder = Part(general, "Shredder");
            shredder.gameObject.AddComponent<LDFWTweenPosition>();

            var board = Part(root.transform, "CuttingBoard");
            var boardCollider = board.gameObject.AddComponent<BoxCollider>();
            boardCollider.center = new Vector3(0f, -0.01f, 0f);
            boardCollider.size = new Vector3(1f, 0.02f, 1f);

            root.AddComponent<ObjectSeperator>();
            root.AddComponent<CuttingStepController>().cutboardCollider = boardCollider;
            Resources.Register(CuttingDir + "[CuttingStepController]", root);

            CuttingPanel();

            Ingredient("Ingredients/Sausage", new Vector3(0.24f, 0.04f, 0.06f));
            Ingredient("Ingredients/GreenPepper", new Vector3(0.2f, 0.04f, 0.2f));
            Ingredient("Ingredients/Cheese", new Vector3(0.1f, 0.05f, 0.2f));
            Ingredient("Ingredients/CheeseShred0", new Vector3(0.01f, 0.01f, 0.03f));
            Ingredient("Ingredients/CheeseShred1", new Vector3(0.01f, 0.01f, 0.05f));
            foreach (var name in new[] { "Sausage", "GreenPepper", "Cheese" })
            {
                var result = Engine.CreatePrefab(name);
                var pieces = Part(result.transform, "Pieces");
                for (int i = 0; i < 3; i++)
                {
                    Part(pieces, name + "Piece" + i).gameObject.AddComponent<Rigidbody>().isKinematic = true;
                }
                Resources.Register(CuttingDir + "Results/" + name, result);
            }
        }

        // The panel: CutUI (guide and chop lines), ChopCutUI, the drag, free-cut and shred panels.
        static void CuttingPanel()
        {
            var panel = Engine.CreatePrefab("CuttingStepPanel", typeof(RectTransform));
            var list = new List<RectTransform>();
            var cut = KitchenSceneFixture.UIChild(panel.transform, "CutUI");
            var detector = KitchenSceneFixture.UIChild(cut, "InputDetector");
            detector.gameObject.AddComponent<BaseInputDetector>();
            var line = KitchenSceneFixture.UIChild(detector, "Img");
            KitchenSceneFixture.UIChild(line, "Arrow");
            line.gameObject.AddComponent<UnityEngine.UI.Image>();
            line.gameObject.AddComponent<CutlineController>();
            list.Add(cut);
            list.Add(KitchenSceneFixture.UIChild(panel.transform, "ChopCutUI"));
            foreach (var name in new[] { "DragUI", "FreeCutUI", "ShredUI" })
            {
                var ui = KitchenSceneFixture.UIChild(panel.transform, name);
                ui.gameObject.AddComponent<BaseInputDetector>();
                list.Add(ui);
            }
            var ui0 = panel.AddComponent<CuttingStepUIController>();
            ui0.uiList = list;
            ui0.cutLineEffect = KitchenSceneFixture.UIChild(panel.transform, "CutLineEffect");
            Resources.Register(CuttingDir + "CuttingStepPanel", panel);
        }

        // A cuttable ingredient: a box mesh of that size standing on its base, with a collider and a body.
        static void Ingredient(string path, Vector3 size)
        {
            var go = Engine.CreatePrefab(path.Substring(path.LastIndexOf('/') + 1));
            go.AddComponent<MeshFilter>().sharedMesh = Box(new Vector3(0f, size.y / 2f, 0f), size);
            go.AddComponent<MeshRenderer>();
            go.AddComponent<MeshCollider>();
            go.AddComponent<Rigidbody>().isKinematic = true;
            Resources.Register(CuttingDir + path, go);
        }

        // ------------------------------------------------------------------------------------------
        // Rolling the pizza dough

        /// <summary>
        /// The rolling step: the pin (collider, position tween, the dough's animator) and its hint, with
        /// the pizza-dough station camera above where the pin comes to rest.
        /// </summary>
        public static void RollDoughStep(KitchenSceneFixture kitchen)
        {
            Station(kitchen.mainCamera.pizzaDough, new Vector3(-0.065f, 1.2f, 0.446f));

            var root = Engine.CreatePrefab("[RollDoughStepController]");
            var doughAnimator = Part(root.transform, "Dough").gameObject.AddComponent<Animator>();
            var pin = Part(root.transform, "RollingPin");
            pin.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.3f, 0.04f, 0.04f);
            pin.gameObject.AddComponent<LDFWTweenPosition>();
            var pinController = pin.gameObject.AddComponent<RollDoughStepRollingPinController>();
            pinController.doughAnimator = doughAnimator;
            var indication = Part(root.transform, "Indication").gameObject.AddComponent<IndicationController>();
            indication.tweenerBase = new LDFWTweenBase[0];
            indication.tweenerTarget = Part(indication.transform, "Hand");
            var step = root.AddComponent<RollDoughStepController>();
            step.rollingPinController = pinController;
            step.indication = indication;
            Resources.Register("KitchenScene/RollDoughStep/[RollDoughStepController]", root);
        }

        // ------------------------------------------------------------------------------------------
        // Bread's air holes

        /// <summary>
        /// The air-hole step: the dough model on its box, the dough "miantuan" with its collider (moved
        /// by doughOffset), the props box that brings the pin and the fork, and their prefabs. The
        /// shaping camera looks at the pin from the front, the hole camera down on the fork.
        /// </summary>
        public static void DoughAirHoleStep(KitchenSceneFixture kitchen, int needDockTimes, Vector3 doughOffset = default(Vector3))
        {
            Station(kitchen.mainCamera.breadHole, new Vector3(0.108f, 1.4f, 0.134f));
            kitchen.mainCamera.breadShaping.transform.position = new Vector3(0.283f, 0.426f, -1.2f);
            kitchen.mainCamera.breadShaping.transform.eulerAngles = Vector3.zero;

            var root = Engine.CreatePrefab("[DoughAirHoleStepController]");
            var foodBox = Part(root.transform, "FoodBox");
            var preDough = Part(foodBox, "PreDough");
            preDough.gameObject.AddComponent<MeshRenderer>();
            var model = foodBox.gameObject.AddComponent<DoughModel>();
            KitchenSceneFixture.SetField(model, "preDough", preDough);
            model.Dough = Part(foodBox, "Dough");
            model.HoleParent = Part(foodBox, "HoleParent");

            var dough = Part(root.transform, "miantuan");
            dough.localPosition = doughOffset;
            var doughCollider = dough.gameObject.AddComponent<BoxCollider>();
            doughCollider.center = new Vector3(0f, 0.3f, 0.1f);
            doughCollider.size = new Vector3(1.2f, 0.05f, 1.2f);
            Tween<LDFWTweenScale>(Part(dough, "Bump"), Vector3.one, Vector3.one * 1.05f, 0.2f);

            var props = Part(root.transform, "PropsBox");
            props.localPosition = new Vector3(1f, 0.5f, 0f);
            Tween<LDFWTweenPosition>(props, new Vector3(1f, 0.5f, 0f), new Vector3(0f, 0.5f, 0f), 0.3f);
            var hint = Part(props, "Tween");
            var indication = props.gameObject.AddComponent<IndicationController>();
            indication.tweenerBase = new LDFWTweenBase[] { Tween<LDFWTweenPosition>(hint, Vector3.zero, Vector3.zero, 0.5f) };
            indication.tweenerTarget = hint;

            var step = root.AddComponent<DoughAirHoleStepController>();
            step.FoodBox = foodBox;
            step.DoughObj = dough;
            step.PropsBox = props;
            step.NeedDockTimes = needDockTimes;
            Resources.Register("KitchenScene/DoughAirHoleStep/[DoughAirHoleStepController]", root);

            var pin = Engine.CreatePrefab("RollingPin");
            pin.AddComponent<BoxCollider>().size = new Vector3(0.4f, 0.05f, 0.05f);
            pin.AddComponent<RollingPinController>();
            Resources.Register("KitchenScene/DoughAirHoleStep/RollingPin", pin);

            // Three tines below the fork's handle.
            var fork = Engine.CreatePrefab("DockHoleFork");
            for (int i = 0; i < 3; i++)
            {
                Part(fork.transform, "Tine" + i).localPosition = new Vector3((i - 1) * 0.02f, -0.08f, 0f);
            }
            Resources.Register("KitchenScene/DoughAirHoleStep/DockHoleFork", fork);
            Resources.Register("KitchenScene/DoughAirHoleStep/AirHole", Engine.CreatePrefab("AirHole"));
        }

        // ------------------------------------------------------------------------------------------
        // Donut shaping

        /// <summary>
        /// The donut step: the dough ball (its animator ends the roll after 1.5 s of rolling), the cut
        /// line, the five pieces, the three moulds, the three donuts they make, the plate and the hint
        /// box, all under GeneralParent; each station camera looks down on its part of the work.
        /// </summary>
        public static void DonutStep(KitchenSceneFixture kitchen)
        {
            Station(kitchen.mainCamera.donutDoughShaping, new Vector3(-0.062f, 1.2f, 0.397f));
            Station(kitchen.mainCamera.donutDoughShaping2, new Vector3(-0.065f, 0.9f, 0.354f));
            Station(kitchen.mainCamera.donutShaping, new Vector3(-0.05f, 1.3f, 0.45f));

            var root = Engine.CreatePrefab("[DonutStepController]");
            var general = Part(root.transform, "GeneralParent");

            var ball = Part(general, "DoughBall");
            ball.gameObject.AddComponent<SphereCollider>().radius = 0.03f;
            Tween<LDFWTweenScale>(ball, Vector3.one, Vector3.one * 1.1f, 0.1f);
            var ballAnimator = ball.gameObject.AddComponent<Animator>();
            ballAnimator.AddBehaviour(new DoughBallState(), "state0to2");
            ballAnimator.SetStateLength("state0to2", 1.5f);
            var ballController = ball.gameObject.AddComponent<DoughBallController>();
            ballController.animationController = ballAnimator;

            // The line is a strip along the swipe (screen up and down).
            var line = Part(general, "CutLine");
            line.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.02f, 0.02f, 0.3f);
            var lineController = line.gameObject.AddComponent<DonutStepCutLineController>();

            var doughPieces = new DonutStepDoughPieceController[5];
            for (int i = 0; i < 5; i++)
            {
                var piece = Part(general, "DoughPiece" + i);
                piece.gameObject.AddComponent<SphereCollider>().radius = 0.008f;
                piece.gameObject.AddComponent<Animator>();
                doughPieces[i] = piece.gameObject.AddComponent<DonutStepDoughPieceController>();
            }

            var moulds = new DonutStepShapingModelController[3];
            var donuts = new DonutController[3];
            for (int i = 0; i < 3; i++)
            {
                var mould = Part(general, "DonutModel" + i);
                mould.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.08f, 0.04f, 0.08f);
                mould.gameObject.AddComponent<LDFWTweenPosition>();
                mould.gameObject.AddComponent<LDFWTweenRotation>();
                moulds[i] = mould.gameObject.AddComponent<DonutStepShapingModelController>();
                moulds[i].modelTypeIndex = i;

                var donut = Part(general, "Donut" + i);
                donut.localPosition = new Vector3(0.2f, 0.46f, 0.35f + 0.1f * i);
                donut.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.06f, 0.02f, 0.06f);
                donuts[i] = donut.gameObject.AddComponent<DonutController>();
                donuts[i].donutIndex = i;
            }

            var plate = Part(general, "ResultPlate");
            plate.localPosition = new Vector3(0.4f, 0.45f, 0.354f);
            plate.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.2f, 0.02f, 0.2f);
            Tween<LDFWTweenPosition>(plate, new Vector3(0.4f, 0.45f, 0.354f), new Vector3(0.1f, 0.45f, 0.354f), 0.3f);

            var hint = Part(general, "HintBox");
            Tween<LDFWTweenPosition>(hint, Vector3.zero, Vector3.zero, 0.3f);
            Tween<LDFWTweenScale>(hint, Vector3.one, Vector3.one, 0.3f);

            var step = root.AddComponent<DonutStepController>();
            step.doughBallController = ballController;
            step.cutLineController = lineController;
            step.doughPiece0 = doughPieces[0];
            step.doughPiece1 = doughPieces[1];
            step.doughPiece2 = doughPieces[2];
            step.doughPiece3 = doughPieces[3];
            step.doughPiece4 = doughPieces[4];
            step.donutModel0 = moulds[0];
            step.donutModel1 = moulds[1];
            step.donutModel2 = moulds[2];
            step.donutResultControllerList = donuts;
            step.resultPlate = plate;
            step.HintBox = hint;
            // Presses a dropped mould down onto the dough.
            step.shapingModelPositionTweener = Tween<LDFWTweenPosition>(Part(root.transform, "MouldPress"),
                new Vector3(-0.066f, 0.56f, 0.395f), new Vector3(-0.066f, 0.48f, 0.395f), 0.2f);
            Resources.Register("KitchenScene/DonutStep/[DonutStepController]", root);
        }

        // ------------------------------------------------------------------------------------------
        // Egg-tart shaping

        /// <summary>
        /// The egg-tart step: the tart case model (collider, input detector, its pressed shell's skinned
        /// mesh under child 0/0) and the filling model, parked off to the side, the plate and the hint
        /// finger; the moulding camera looks down where each case slides in.
        /// </summary>
        public static void EggTartStep(KitchenSceneFixture kitchen)
        {
            Station(kitchen.mainCamera.eggTartMolding, new Vector3(-0.075f, 1.2f, 0.46f));

            var root = Engine.CreatePrefab("[EggTartStepController]");
            var general = Part(root.transform, "GeneralParent");
            Part(general, "ResultPlate");
            var container = Part(general, "EggTartContainer");
            container.localPosition = new Vector3(2f, 0f, 0f);
            container.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.1f, 0.05f, 0.1f);
            container.gameObject.AddComponent<BaseInputDetector>();
            container.gameObject.AddComponent<EggTartContainerController>();
            Part(Part(container, "Shell"), "ShellMesh").gameObject.AddComponent<SkinnedMeshRenderer>();
            Part(general, "EggTartFace").localPosition = new Vector3(2f, 0f, 0f);
            var step = root.AddComponent<EggTartStepController>();
            step.fingerAnimator = Part(root.transform, "Finger").gameObject.AddComponent<Animator>();
            Resources.Register("KitchenScene/EggTartStep/[EggTartStepController]", root);
        }

        // ------------------------------------------------------------------------------------------
        // Steps of other areas

        /// <summary>
        /// Registers a stand-in for another area's step at its place in a dessert's order: passing
        /// through, it ends at once; otherwise it records the result it was handed and holds the cooking
        /// there.
        /// </summary>
        public static void OtherStep(string stepName, bool passThrough)
        {
            var root = Engine.CreatePrefab("[" + stepName + "Controller]");
            root.AddComponent<ProbeStep>().passThrough = passThrough;
            Resources.Register("KitchenScene/" + stepName + "/[" + stepName + "Controller]", root);
        }

        /// <summary>
        /// The step of another area as OtherStep registers it.
        /// </summary>
        public class ProbeStep : CookingStepController
        {
            public bool passThrough;
            public bool started;
            public Transform received;

            public override void SwitchCamera()
            {
            }

            public override System.Collections.IEnumerator StartStepProcedure(Action start, Action end, Action callBack)
            {
                started = true;
                received = transform.parent.GetComponent<CookingController>().stepResultTransform;
                stepActionList = new List<StepActionDelegate>();
                while (!passThrough)
                {
                    yield return null;
                }
                yield return StartCoroutine(base.StartStepProcedure(start, end, callBack));
            }
        }

        /// <summary>
        /// Registers a cutting setting whose Pizza procedure lists only these of the shipped setting's
        /// ingredients.
        /// </summary>
        public static void PizzaCuttingSetting(params string[] ingredients)
        {
            var doc = new System.Xml.XmlDocument();
            doc.LoadXml(Resources.Load<TextAsset>(CuttingDir + "CutStageSetting").text);
            var pizza = doc.SelectSingleNode("CuttingBoard/DishProcedure/Pizza");
            pizza.RemoveAll();
            for (int i = 0; i < ingredients.Length; i++)
            {
                var node = doc.CreateElement("Ingredient" + i);
                node.SetAttribute("name", ingredients[i]);
                pizza.AppendChild(node);
            }
            Resources.Register(CuttingDir + "CutStageSetting", new TextAsset(doc.OuterXml));
        }

        // ------------------------------------------------------------------------------------------
        // Shared pieces

        /// <summary>
        /// Puts a station camera at that position looking straight down.
        /// </summary>
        public static void Station(Camera station, Vector3 position)
        {
            station.transform.position = position;
            station.transform.eulerAngles = LookDown;
        }

        /// <summary>
        /// A tween component of a prefab part, waiting (not playing) between from and to.
        /// </summary>
        public static T Tween<T>(Transform part, Vector3 from, Vector3 to, float duration) where T : LDFWTweenBase
        {
            var tween = part.gameObject.AddComponent<T>();
            tween.fromValue = from;
            tween.toValue = to;
            tween.duration = duration;
            return tween;
        }

        /// <summary>
        /// A closed box mesh; each face's outside is its triangles' front side.
        /// </summary>
        public static Mesh Box(Vector3 center, Vector3 size)
        {
            var h = size / 2f;
            var faces = new[]
            {
                (Vector3.right, Vector3.up * h.y, Vector3.forward * h.z, h.x),
                (Vector3.left, Vector3.forward * h.z, Vector3.up * h.y, h.x),
                (Vector3.up, Vector3.forward * h.z, Vector3.right * h.x, h.y),
                (Vector3.down, Vector3.right * h.x, Vector3.forward * h.z, h.y),
                (Vector3.forward, Vector3.right * h.x, Vector3.up * h.y, h.z),
                (Vector3.back, Vector3.up * h.y, Vector3.right * h.x, h.z),
            };
            var vertices = new List<Vector3>();
            var normals = new List<Vector3>();
            var uvs = new List<Vector2>();
            var triangles = new List<int>();
            foreach (var (n, u, v, d) in faces)
            {
                int first = vertices.Count;
                var c = center + n * d;
                vertices.AddRange(new[] { c - u - v, c + u - v, c + u + v, c - u + v });
                normals.AddRange(new[] { n, n, n, n });
                uvs.AddRange(new[] { new Vector2(0f, 0f), new Vector2(1f, 0f), new Vector2(1f, 1f), new Vector2(0f, 1f) });
                triangles.AddRange(new[] { first, first + 1, first + 2, first, first + 2, first + 3 });
            }
            var mesh = new Mesh();
            mesh.vertices = vertices.ToArray();
            mesh.normals = normals.ToArray();
            mesh.uv = uvs.ToArray();
            mesh.triangles = triangles.ToArray();
            return mesh;
        }

        /// <summary>
        /// Pointer events as the canvas delivers them to a UI element's handlers.
        /// </summary>
        public static PointerEventData Pointer(Vector2 position, Vector2 delta = default(Vector2))
        {
            return new PointerEventData(EventSystem.current) { position = position, delta = delta };
        }

        /// <summary>
        /// Presses the object and drags up and down on it every frame while the condition holds;
        /// fails the test if it still holds after maxSeconds.
        /// </summary>
        public static void DragWhile(Transform target, Func<bool> condition, float maxSeconds)
        {
            var at = KitchenSceneFixture.ScreenPoint(target.position);
            EventSystem.current.Press(at);
            for (int i = 0; condition(); i++)
            {
                Xunit.Assert.True(i < maxSeconds * 60f, target.name + " never done");
                EventSystem.current.Drag(at + new Vector2(0f, i % 2 == 0 ? 20f : -20f));
                Engine.Step();
            }
            EventSystem.current.Release(at);
            Engine.Step();
        }

        /// <summary>
        /// Presses the object, drags it over the world point and lets go there.
        /// </summary>
        public static void DragTo(Transform target, Vector3 world)
        {
            var from = KitchenSceneFixture.ScreenPoint(target.position);
            var to = KitchenSceneFixture.ScreenPoint(world);
            EventSystem.current.Press(from);
            Engine.Step();
            EventSystem.current.Drag((from + to) / 2f);
            Engine.Step();
            EventSystem.current.Drag(to);
            Engine.Step();
            EventSystem.current.Release(to);
            Engine.Step();
        }
    }
}
