/*
 * Registers the prefabs that the mixer, stir and boil steps load, with their children, components
 * and field links, and drives those steps the way a player would, by taps, drags, holds and stirs
 * on screen points. A test aims the station cameras and calls MixerStep, StirStep or BoilStep,
 * each of which also calls Ingredients for the egg, the condiments and the liquid surface. It may
 * place a waiting marker for the following step, then restarts the dessert at a chosen step index
 * through the controller's private coroutines. Gesture helpers go through EventSystem.current and
 * advance frames with Engine. Until, NextBottle and Live poll the scene up to a time limit and
 * fail with the tail of the console captured by Log.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using KitchenScene;
using LDFW.Tweener;
using UnityEngine;
using UnityEngine.EventSystems;
using Object = UnityEngine.Object;
using static Baking.Tests.KitchenSceneFixture;

namespace Baking.Tests
{
    /// <summary>
    /// The prefabs of the mixer, stir and boil steps and of the ingredients they load, as the host's
    /// assets would hold them (only the children, components and fields the code looks up), and the
    /// player's gestures on them. Step roots sit at the origin, so a local position is a world one.
    /// </summary>
    public static class MixStirBoilLayout
    {
        /// <summary>
        /// Prefix of every prefab and resource path below, so a step path such as
        /// "MixerStep/[MixerStepController]" becomes
        /// "KitchenScene/MixerStep/[MixerStepController]".
        /// </summary>
        const string Dir = "KitchenScene/";

        /// <summary>
        /// World centres of the three work places, reused for containers, colliders and drop points
        /// so they line up; the station cameras in AimStations look near these points.
        /// </summary>
        public static readonly Vector3 MixerBowl = new Vector3(0.55f, 0.25f, 0.5f);
        public static readonly Vector3 StirBowl = new Vector3(-0.073f, 0.5501f, 0.465f);
        public static readonly Vector3 Pan = new Vector3(1.92f, 0.2f, -1.63f);

        // ---------------------------------------------------------------- the kitchen's scene part

        /// <summary>
        /// Points the main camera's station cameras of these steps at their work places.
        /// </summary>
        public static void AimStations(KitchenSceneFixture kitchen)
        {
            var c = kitchen.mainCamera;
            // All four mixer cameras get the same pose, so switching among them leaves the view
            // unchanged.
            foreach (var station in new[] { c.mixerZoomOut, c.mixerZoomIn, c.mixerOperation, c.mixerDisplay })
            {
                Aim(station, new Vector3(-0.2f, 1.6f, -4.5f), new Vector3(-0.2f, 0.45f, -0.6f));
            }
            // The four stir cameras also share one pose, aimed down at the bowl near StirBowl's
            // height.
            foreach (var station in new[] { c.stirFilter, c.stirFilterEgg, c.stirFilterZoomIn, c.stir })
            {
                Aim(station, new Vector3(-0.2f, 1.5f, -1.0f), new Vector3(-0.2f, 0.6f, 0.45f));
            }
            Aim(c.milkPan, new Vector3(2.0f, 1.7f, -3.3f), new Vector3(2.0f, 0.2f, -1.5f));
        }

        static void Aim(Camera station, Vector3 position, Vector3 target)
        {
            station.transform.position = position;
            // LookAt turns the camera from its current position, so the position must be set
            // first, as on the line above.
            station.transform.LookAt(target);
        }

        /// <summary>
        /// Restarts the dessert's cooking process at the step with this index, through the
        /// controller's own resume path (StartCookingProcessCoroutine(startingIndex)).
        /// </summary>
        public static void StartDessertAtStep(this KitchenSceneFixture kitchen, DessertType dessert, int stepIndex)
        {
            // StartDessert begins the process from its first step, which is why the coroutines it
            // started are stopped next, so they do not run alongside the resumed one.
            kitchen.StartDessert(dessert);
            var controller = kitchen.gameManager.cookingProcessController.GetComponent<CookingController>();
            controller.StopAllCoroutines();
            var flags = BindingFlags.Instance | BindingFlags.NonPublic;
            // GetMethod returns null if no private method of that name exists, and the Invoke then
            // throws; both steps rely on these exact names on CookingController.
            controller.GetType().GetMethod("AddCookingStepsCoroutines", flags).Invoke(controller, null);
            var resume = typeof(CookingController).GetMethod("StartCookingProcessCoroutine", flags);
            // The resume method returns an IEnumerator, which is run as a coroutine on the
            // controller itself, so a later StopAllCoroutines on it stops this run too.
            controller.StartCoroutine((IEnumerator)resume.Invoke(controller, new object[] { stepIndex }));
        }

        /// <summary>
        /// A prefab under the next step's path whose step only waits, to see that the step before
        /// it has ended and the process has moved on.
        /// </summary>
        public static void NextStepMarker(string step)
        {
            // For step "StirStep" this registers "KitchenScene/StirStep/[StirStepController]", the
            // same name that StepLoaded then looks for with "(Clone)" added.
            Prefab(Dir + step + "/[" + step + "Controller]").AddComponent<WaitingStep>();
        }

        /// <summary>
        /// A step whose procedure never finishes and never calls its start, end or callBack
        /// actions, so the process stays on it once reached.
        /// </summary>
        public class WaitingStep : CookingStepController
        {
            public override void SwitchCamera()
            {
            }

            public override IEnumerator StartStepProcedure(Action start, Action end, Action callBack)
            {
                while (true)
                {
                    yield return null;
                }
            }
        }

        public static bool StepLoaded(string step)
        {
            // Unity appends "(Clone)" to the name of an instantiated object, so this finds a step
            // loaded from a prefab, not the prefab itself.
            return GameObject.Find("[" + step + "Controller](Clone)") != null;
        }

        // ---------------------------------------------------------------- step prefabs

        public static void MixerStep()
        {
            var root = Prefab(Dir + "MixerStep/[MixerStepController]");
            var step = root.AddComponent<MixerStepController>();
            step.IngredientBox = Part(root.transform, "IngredientBox", new Vector3(-0.243f, 0.228f, 0.5335f));
            step.IngredientBox.gameObject.AddComponent<LDFWTweenPosition>();
            step.IngredientContainer = Part(root.transform, "IngredientContainer", MixerBowl);
            // The container component sits on the IngredientContainer child, and its SpecialObj is
            // a child placed at that container's own origin.
            var container = step.IngredientContainer.gameObject.AddComponent<MixerIngredientContainer>();
            container.SpecialObj = Part(step.IngredientContainer, "SpecialObj", Vector3.zero);
            // The container is linked through the fixture's SetField by the field name
            // "mixIngredientContainer"; a renamed field would leave the step without it.
            KitchenSceneFixture.SetField(step, "mixIngredientContainer", container);
            step.FoodContainer = Part(root.transform, "FoodContainer", new Vector3(0.496f, 0.3047f, 0.484f));
            step.SolidDroppingCollider = Box(Part(root.transform, "SolidDroppingCollider", MixerBowl), new Vector3(0.24f, 0.1f, 0.24f));
            // The powder collider is centred 0.1 above the bowl, at (0.55, 0.35, 0.5), with a
            // thinner Box than the solid collider at the bowl itself.
            step.PowderDroppingCollider = Box(Part(root.transform, "PowderDroppingCollider", MixerBowl + Vector3.up * 0.1f), new Vector3(0.24f, 0.02f, 0.24f));
            step.DrappingPoint = Part(root.transform, "DrappingPoint", MixerBowl + Vector3.up * 0.2f);
            var model = Part(root.transform, "MixModel", MixerBowl);
            model.gameObject.AddComponent<Animator>();
            // The Animator is added before MixModelController, so it is already on the model when
            // the controller is attached.
            var mixModel = model.gameObject.AddComponent<MixModelController>();
            mixModel.SwitchEffect = Particles(model, "SwitchEffect");
            mixModel.StirEffect = Particles(model, "StirEffect");
            mixModel.SugarBottom = Particles(model, "SugarBottom");
            KitchenSceneFixture.SetField(step, "mixModelController", mixModel);
            step.MixBtnObj = Box(Part(root.transform, "MixButton", new Vector3(1.1f, 0.3f, 0.2f)), Vector3.one * 0.2f).gameObject;

            Ingredients();
            var butter = Prefab(Dir + "MixerStep/butter");
            Box(butter.transform, Vector3.one * 0.1f);
            // The butter prefab has a box on its root, and a Rigidbody on the ButterPiece under
            // its IngredientParent child.
            Part(Part(butter.transform, "IngredientParent", Vector3.zero), "ButterPiece", Vector3.zero).gameObject.AddComponent<Rigidbody>();
            Prefab(Dir + "MixerStep/dough").AddComponent<MeshRenderer>();
            Prefab(Dir + "Ingredients/Mianfendui");
        }

        public static void StirStep()
        {
            var root = Prefab(Dir + "StirStep/[StirStepController]");
            var step = root.AddComponent<StirStepController>();
            step.generalParent = Part(root.transform, "GeneralParent", Vector3.zero);
            var slide = Part(step.generalParent, "ContainerSlide", Vector3.zero);
            var slideTween = slide.gameObject.AddComponent<LDFWTweenPosition>();
            // The container slide tweens from 1.5 along z back to its resting place at zero.
            slideTween.fromValue = new Vector3(0f, 0f, 1.5f);
            slideTween.toValue = Vector3.zero;
            step.containerModel = Part(slide, "ContainerModel", StirBowl);
            step.eggContainer = Part(step.generalParent, "EggContainer", Vector3.zero);
            step.ingredientParent = Part(step.generalParent, "IngredientParent", StirBowl);
            step.resultParent = Part(step.generalParent, "ResultParent", StirBowl);
            step.eggYorkDropPosition = Part(step.generalParent, "EggYorkDropPosition", StirBowl + Vector3.up * 0.1f);
            step.stirrerParent = Part(step.generalParent, "StirrerParent", Vector3.zero);
            Part(step.stirrerParent, "Spoon", Vector3.zero);
            step.stirIndicationPosition = Part(step.generalParent, "StirIndicationPosition", StirBowl);
            var bowlTop = StirBowl + Vector3.up * 0.03f;
            step.ingredientDropCollider = Box(Part(root.transform, "IngredientDropCollider", bowlTop), new Vector3(0.22f, 0.02f, 0.22f));
            // At the start the ingredient drop collider is off, while the condiment collider at
            // the same bowl top stays on.
            step.ingredientDropCollider.enabled = false;
            step.condimentDropCollider = Box(Part(root.transform, "CondimentDropCollider", bowlTop), new Vector3(0.22f, 0.02f, 0.22f));
            // The sift flour collider sits above the bowl, at y 0.72 against the bowl's 0.5501.
            step.siftFlourDropCollider = Box(Part(root.transform, "SiftFlourDropCollider", new Vector3(-0.071f, 0.72f, 0.512f)), new Vector3(0.2f, 0.02f, 0.2f));
            var stirTarget = Part(root.transform, "StirInputDetector", StirBowl + Vector3.up * 0.02f);
            step.stirInputDetectorCollider = Box(stirTarget, new Vector3(0.3f, 0.02f, 0.3f));
            // The input detector shares its object with the stir collider, and its StirEffect
            // child sits at the same place.
            stirTarget.gameObject.AddComponent<StirStepInputDetector>();
            Part(stirTarget, "StirEffect", Vector3.zero);

            Ingredients();
            var sift = Prefab(Dir + "StirStep/SiftFlour");
            var siftController = sift.AddComponent<SiftFlourController>();
            siftController.flourDown = Part(sift.transform, "FlourDown", Vector3.zero);
            var sifterPart = Part(sift.transform, "Sifter", new Vector3(0.1f, 0.0144f, 0.05f));
            Box(sifterPart, new Vector3(0.15f, 0.05f, 0.15f));
            var sifter = sifterPart.gameObject.AddComponent<FlourSifter>();
            sifter.flour = Part(sifterPart, "Flour", Vector3.zero);
            var flourTween = sifter.flour.gameObject.AddComponent<LDFWTweenScale>();
            // The flour grows from zero scale to full size.
            flourTween.fromValue = Vector3.zero;
            flourTween.toValue = Vector3.one;
            sifter.effect = Part(sifterPart, "Effect", Vector3.zero);
            sifter.flourCakeParent = Part(sift.transform, "FlourCakes", Vector3.zero);
            // Four children, FlourCake0 to FlourCake3, each with a Rigidbody, under FlourCakes.
            for (int i = 0; i < 4; i++)
            {
                Part(sifter.flourCakeParent, "FlourCake" + i, Vector3.zero).gameObject.AddComponent<Rigidbody>();
            }
            // The sifter and its controller each hold a reference to the other.
            sifter.siftFlourController = siftController;
            siftController.flourSifter = sifter;

            var yolk = Prefab(Dir + "Ingredients/DanHuang");
            Box(yolk.transform, Vector3.one * 0.08f);
            Part(Part(yolk.transform, "EggYolkHolder", Vector3.zero), "EggYolk", Vector3.zero);
            yolk.AddComponent<EggYolkIngredientController>();
        }

        public static void BoilStep()
        {
            var root = Prefab(Dir + "BoilStep/[BoilStepController]");
            var step = root.AddComponent<BoilStepController>();
            var modelPart = Part(root.transform, "Model", new Vector3(1.6f, 0.45f, -1.45f));
            var model = modelPart.gameObject.AddComponent<BoilStepModelController>();
            // Boiler's local offset is chosen so its world place is Pan: (1.92, 0.2, -1.63) -
            // (1.6, 0.45, -1.45) = (0.32, -0.25, -0.18), given the root at the origin as the class
            // summary states.
            model.Boiler = Part(modelPart, "Boiler", Pan - modelPart.localPosition);
            model.ScoopParent = Part(modelPart, "ScoopParent", Vector3.zero);
            Part(model.ScoopParent, "Scoop", Vector3.up * 0.1f);
            model.ovenEffect = Particles(modelPart, "OvenEffect");
            model.HotEffect = Particles(modelPart, "HotEffect");
            KitchenSceneFixture.SetField(step, "modelController", model);
            step.PropsBox = Part(root.transform, "PropsBox", new Vector3(2.6f, 0.3f, -1.2f));
            var propsTween = step.PropsBox.gameObject.AddComponent<LDFWTweenPosition>();
            // fromValue is read after Part has placed the box, so the tween runs from (2.6, 0.3,
            // -1.2) to (2.35, 0.3, -1.45).
            propsTween.fromValue = step.PropsBox.localPosition;
            propsTween.toValue = new Vector3(2.35f, 0.3f, -1.45f);
            step.FoodBox = Part(root.transform, "FoodBox", Pan);
            step.powderCollider = Box(Part(root.transform, "PowderCollider", Pan + Vector3.up * 0.1f), new Vector3(0.3f, 0.02f, 0.3f));
            // Both pan colliders start disabled.
            step.powderCollider.enabled = false;
            var stirPart = Part(root.transform, "StirCollider", Pan + Vector3.up * 0.05f);
            step.StirCollider = Box(stirPart, new Vector3(0.3f, 0.02f, 0.3f));
            step.StirCollider.enabled = false;
            Part(stirPart, "StirEffect", Vector3.zero);
            var eggTweens = Part(root.transform, "EggTweens", Vector3.zero);
            step.eggYorkTweenColor = eggTweens.gameObject.AddComponent<LDFWTweenColor>();
            // Both colour tweens sit on one object; the step tells them apart only by which field
            // holds which reference.
            step.eggWhiteTweenColor = eggTweens.gameObject.AddComponent<LDFWTweenColor>();

            Ingredients();
        }

        /// <summary>
        /// The egg, condiments and liquid surface the three steps share.
        /// </summary>
        static void Ingredients()
        {
            // Each of MixerStep, StirStep and BoilStep calls this, so building more than one step
            // registers these paths again.
            var egg = Prefab(Dir + "MixerStep/eggBreak");
            var eggController = egg.AddComponent<EggIngredientController>();
            var anim = Part(egg.transform, "EggAnim", Vector3.zero);
            anim.gameObject.AddComponent<Animator>();
            // The Animator is added before EggAnimController, on the same EggAnim child.
            eggController.EggAnimController = anim.gameObject.AddComponent<EggAnimController>();
            eggController.EggAnimController.EggWriteEffect = Particles(anim, "EggWriteEffect");
            eggController.EggFilter = Part(egg.transform, "EggFilter", Vector3.zero);
            eggController.Egg = Part(egg.transform, "Egg", Vector3.zero);
            eggController.EggSeparator = Part(egg.transform, "EggSeparator", Vector3.zero);
            eggController.Bowl = Part(egg.transform, "Bowl", Vector3.zero);
            eggController.EggShell = Part(egg.transform, "EggShell", Vector3.zero);
            Box(eggController.EggShell, Vector3.one * 0.12f);
            // The input detector goes on EggShell, the child that has the 0.12 box, so pointer
            // input on the shell reaches it.
            eggController.inputDetector = eggController.EggShell.gameObject.AddComponent<BakingCommon.BaseInputDetector>();
            eggController.HintEffect = Particles(egg.transform, "HintEffect");
            eggController.indicationController = Part(egg.transform, "Indication", Vector3.zero).gameObject.AddComponent<IndicationController>();
            // The indication has no tweens of its own; it only targets the shell.
            eggController.indicationController.tweenerBase = new LDFWTweenBase[0];
            eggController.indicationController.tweenerTarget = eggController.EggShell;

            var whiteYolk = Prefab(Dir + "MixerStep/eggWhiteYolk");
            Part(whiteYolk.transform, "york", Vector3.zero).gameObject.AddComponent<MeshRenderer>();
            Part(whiteYolk.transform, "white", Vector3.zero).gameObject.AddComponent<MeshRenderer>();

            foreach (var name in new[] { "NiuNai", "YouGuan", "Sugar", "MianFen" })
            {
                var bottle = Prefab(Dir + "Condiments/" + name + "Condiment");
                Box(bottle.transform, new Vector3(0.08f, 0.16f, 0.08f));
                var condiment = bottle.AddComponent<CondimentIngredientBaseV2>();
                condiment.pouringSoundID = "03007";
                // Each bottle gets one pour particle system, nested two levels down: Condiment,
                // then PourEffect.
                condiment.pouringParticleList = new[] { Particles(Part(bottle.transform, "Condiment", Vector3.zero), "PourEffect") };
            }
            Prefab(Dir + "StirStep/Results/Result_NiuNai");
            Prefab(Dir + "StirStep/Results/Result_YouGuan");
            var surface = Prefab(Dir + "Ingredients/CommonIngredientCircleSurface");
            surface.AddComponent<MeshRenderer>();
            surface.AddComponent<LDFWTweenPosition>();
            // The material is built from the shader found by its name and registered under the
            // Ingredients path, the same way the prefabs are.
            Resources.Register(Dir + "Ingredients/VertexLiquidSurfaceMat", new Material(Shader.Find("VertexLiquidSurface")));
        }

        // ---------------------------------------------------------------- building blocks

        static ParticleSystem Particles(Transform parent, string name)
        {
            // Each effect is a new child at its parent's origin, holding only a ParticleSystem.
            return Part(parent, name, Vector3.zero).gameObject.AddComponent<ParticleSystem>();
        }

        // ---------------------------------------------------------------- the player

        public static Vector2 ScreenOf(Transform t)
        {
            // Uses the world position, so a moved or tweened object is hit where it is now.
            return KitchenSceneFixture.ScreenPoint(t.position);
        }

        public static void Tap(Transform t)
        {
            // Only a click at the point is sent; no frame is run here, so the caller advances the
            // engine.
            EventSystem.current.Click(ScreenOf(t));
        }

        /// <summary>
        /// Presses on the thing, drags it to the point and holds it there for the given time.
        /// </summary>
        public static void DragAndHold(Transform thing, Vector2 to, float seconds)
        {
            // One frame runs between press and drag so the press is handled first; the pointer
            // stays down after the hold until Release.
            EventSystem.current.Press(ScreenOf(thing));
            Engine.Step();
            EventSystem.current.Drag(to);
            Engine.RunFor(seconds);
        }

        public static void Release()
        {
            // Releases where the pointer last was, so after DragAndHold the release happens at the
            // drag target.
            EventSystem.current.Release(EventSystem.current.pointerData.position);
            Engine.Step();
        }

        /// <summary>
        /// Presses on the point and moves around it in small circles, one move a frame.
        /// </summary>
        public static void StirAround(Vector2 centre, float seconds, float radius = 20f)
        {
            // The press starts at angle 0 on the circle, where the loop's angle begins.
            EventSystem.current.Press(centre + new Vector2(radius, 0f));
            float angle = 0f;
            // About 60 moves a second; each turns 0.3 radians, so one full circle takes about 21
            // frames (2π / 0.3 ≈ 20.9), and the pointer is left pressed afterwards.
            for (float t = 0f; t < seconds; t += 1f / 60f)
            {
                angle += 0.3f;
                EventSystem.current.Drag(centre + radius * new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)));
                Engine.Step();
            }
        }

        public static void Near(Vector3 expected, Vector3 actual, float tolerance = 1e-3f)
        {
            // Compares the straight-line distance, so with the default 1e-3 an error of 0.0008 on
            // each of the three axes (about 0.0014) already fails.
            if ((expected - actual).magnitude > tolerance)
            {
                throw new Xunit.Sdk.XunitException("Expected " + expected.ToString("F4") + " but was " + actual.ToString("F4"));
            }
        }

        /// <summary>
        /// Runs frames until the condition holds; fails the test, with the console output, if it does not.
        /// </summary>
        public static void Until(Func<bool> condition, float maxSeconds, string what)
        {
            if (!Engine.RunUntil(condition, maxSeconds))
            {
                // The message carries the console tail, which is empty unless Log.Capture was
                // called.
                throw new Xunit.Sdk.XunitException("Not reached within " + maxSeconds + " s: " + what + Log.Tail());
            }
        }

        /// <summary>
        /// The next condiment once the step lets it be dragged.
        /// </summary>
        public static CondimentIngredientBaseV2 NextBottle()
        {
            CondimentIngredientBaseV2 bottle = null;
            // The lambda assigns bottle as it checks, so the one found when canDrag turns true is
            // the one returned; a bottle that never becomes draggable fails after 6 s.
            Until(() => (bottle = Object.FindObjectOfType<CondimentIngredientBaseV2>()) != null && bottle.canDrag, 6f, "next bottle");
            // Runs another 0.1 s before returning, so the caller's drag begins after that wait.
            Engine.RunFor(0.1f);
            return bottle;
        }

        public static T Live<T>() where T : Object
        {
            T found = null;
            // Returns the first object of the type Unity finds, polling for up to 5 s.
            Until(() => (found = Object.FindObjectOfType<T>()) != null, 5f, typeof(T).Name + " in the scene");
            return found;
        }

        /// <summary>
        /// Keeps what the game writes to the console, to show with a failure.
        /// </summary>
        public static class Log
        {
            /// <summary>
            /// One writer shared by Capture and Tail; each Capture replaces it, and Tail still
            /// reads it after the console has been given back.
            /// </summary>
            static StringWriter writer;

            /// <summary>
            /// Captures until the returned object is disposed, which gives the console back.
            /// </summary>
            public static IDisposable Capture()
            {
                // The current writer is kept before it is replaced, so Dispose restores it.
                var original = Console.Out;
                writer = new StringWriter();
                Console.SetOut(writer);
                return new Restore(original);
            }

            sealed class Restore : IDisposable
            {
                readonly TextWriter original;

                public Restore(TextWriter original)
                {
                    this.original = original;
                }

                public void Dispose()
                {
                    Console.SetOut(original);
                }
            }

            public static string Tail()
            {
                // Empty when Capture was never called.
                if (writer == null)
                {
                    return "";
                }
                string text = writer.ToString();
                // Keeps only the last 6000 characters: for 10000 characters of output,
                // Substring(4000) returns characters 4000 to 9999.
                return "\n--- console ---\n" + (text.Length > 6000 ? text.Substring(text.Length - 6000) : text);
            }
        }
    }
}
