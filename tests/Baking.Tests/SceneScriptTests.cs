/*
 * Checks scene components built by hand in an empty scene. The idle-hint tests follow
 * RemindController's image and GameObject through presses and idle time. The painting tests lay a
 * quad in front of a camera that carries a PhysicsRaycaster, so pointer events hit the quad's
 * collider, then read back texels of the _BlendTex texture that MeshPaintingV2 sets on the
 * material. The welcome-camera test times each move to a preset camera and compares the final
 * pose, and the mesh-probe test checks where DynamicMeshGenerator's marker lands on a model.
 * Helpers at the end build the camera, quad and presets and map UV points to screen points.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using WelcomeScene;
using Xunit;

namespace Baking.Tests
{
    /// <summary>
    /// The scene scripts that stand alone in a scene: the idle hint, pointer painting, the welcome camera and the mesh probe.
    /// </summary>
    public class SceneScriptTests : EngineTest
    {
        /// <summary>
        /// The hint reacts to a press wherever it lands, so one fixed point serves every press.
        /// </summary>
        static readonly Vector2 AnyPoint = new Vector2(100f, 100f);
        /// <summary>
        /// Opaque pure colours, so texels can be compared with exact equality.
        /// </summary>
        static readonly Color Red = new Color(1f, 0f, 0f, 1f);
        static readonly Color Green = new Color(0f, 1f, 0f, 1f);
        static readonly Color Blue = new Color(0f, 0f, 1f, 1f);

        [Fact]
        public void IdleHintHidesOnPressShowsAfterThreeIdleSecondsAndTurnsOffAfterItsSecondHide()
        {
            var hint = new GameObject("RemindHint");
            var image = hint.AddComponent<Image>();
            // The image starts off so the test shows that the hint turns it on by itself within
            // its first frame.
            image.enabled = false;
            hint.AddComponent<RemindController>();
            Engine.Step();
            Assert.True(image.enabled);

            EventSystem.current.Press(AnyPoint);
            Engine.Step();
            Assert.False(image.enabled);
            EventSystem.current.Release(AnyPoint);
            // After the release the hint stays hidden through 2.8 s and shows by 3.1 s: the idle
            // wait is about three seconds counted from the release.
            Engine.RunFor(2.8f);
            Assert.False(image.enabled);
            Engine.RunFor(0.3f);
            Assert.True(image.enabled);
            Assert.True(hint.activeSelf);

            EventSystem.current.Press(AnyPoint);
            Engine.Step();
            Assert.False(image.enabled);
            // The second hide also deactivates the whole GameObject, not just the image.
            Assert.False(hint.activeSelf);
        }

        [Fact]
        public void IdleHintHeldPressCountsOneHideAndKeepsTheHintHidden()
        {
            var hint = new GameObject("RemindHint");
            var image = hint.AddComponent<Image>();
            hint.AddComponent<RemindController>();
            Engine.Step();

            EventSystem.current.Press(AnyPoint);
            // Four seconds of a held press are not idle time: the image stays off, and with one
            // hide counted the object stays active.
            Engine.RunFor(4f);
            Assert.False(image.enabled);
            Assert.True(hint.activeSelf);

            EventSystem.current.Release(AnyPoint);
            // The idle count starts at the release, and the hint shows again while staying active.
            Engine.RunFor(3.1f);
            Assert.True(image.enabled);
            Assert.True(hint.activeSelf);
        }

        [Fact]
        public void DragOverPaintedObjectPaintsIntoItsTextureWherePointerWent()
        {
            var camera = PointerCamera();
            var painting = PaintedQuad(camera, Red, Blue);
            var texture = (Texture2D)painting.GetComponent<MeshRenderer>().material.GetTexture("_BlendTex");
            Assert.NotNull(texture);

            // The quad spans UV 0..1 over (-2..2, -2..2): UV (u, v) is world (4u - 2, 4v - 2).
            EventSystem.current.Press(ScreenPointAt(camera, 0.2f, 0.5f));
            foreach (float u in new[] { 0.3f, 0.4f, 0.5f, 0.6f })
            {
                EventSystem.current.Drag(ScreenPointAt(camera, u, 0.5f));
                Engine.Step();
            }
            EventSystem.current.Release(ScreenPointAt(camera, 0.6f, 0.5f));

            // The test reads texel x as 100·u, so x 20 to 60 cover the stroke; each may hold
            // either brush colour.
            foreach (int x in new[] { 20, 30, 40, 50, 60 })
            {
                AssertPainted(texture, x, 50, Red, Blue);
            }
            // Texels off the stroke, at u 0.8 and at v 0.8, keep alpha 0.
            Assert.Equal(0f, texture.GetPixel(80, 50).a);
            Assert.Equal(0f, texture.GetPixel(40, 80).a);
        }

        [Fact]
        public void LaterStrokeOnlyFillsTexelsNoStrokeHasPainted()
        {
            var camera = PointerCamera();
            var painting = PaintedQuad(camera, Red, Red);
            var texture = (Texture2D)painting.GetComponent<MeshRenderer>().material.GetTexture("_BlendTex");

            EventSystem.current.Click(ScreenPointAt(camera, 0.5f, 0.5f));
            painting.GetComponent<MeshPaintingV2>().brushColor = Green;
            painting.GetComponent<MeshPaintingV2>().brushColor2 = Green;
            EventSystem.current.Click(ScreenPointAt(camera, 0.56f, 0.5f));

            // Texel 53 lies between the red click at u 0.5 and the green one at u 0.56 and stays
            // red, while 58, nearer the green click, turns green.
            Assert.Equal(Red, texture.GetPixel(50, 50));
            Assert.Equal(Red, texture.GetPixel(53, 50));
            Assert.Equal(Green, texture.GetPixel(58, 50));
        }

        [Fact]
        public void EachWelcomeCameraMoveEndsAtItsCamerasPose()
        {
            var go = new GameObject("WelcomeMainCamera");
            // The object is inactive while components are added, so the preset cameras and move
            // time are set before the controller's Awake and OnEnable run on SetActive(true).
            go.SetActive(false);
            go.AddComponent<Camera>();
            var controller = go.AddComponent<WelcomeSceneMainCameraController>();
            controller.cameraMoveTime = 0.8f;
            controller.mainCamera = PresetCamera("Main", 1);
            controller.eatCamera = PresetCamera("Eat", 2);
            controller.decorateCamera = PresetCamera("Decorate", 3);
            controller.mainCamera1 = PresetCamera("Main1", 4);
            controller.mainCamera2 = PresetCamera("Main2", 5);
            controller.miaomiaoCamera = PresetCamera("MiaoMiao", 6);
            go.SetActive(true);

            // On start the controller's own camera is enabled and the presets are not; with a move
            // time of 0.8 s it has reached mainCamera1 by 0.9 s.
            Assert.True(controller.camera.enabled);
            Assert.False(controller.mainCamera1.enabled);
            Assert.False(controller.miaomiaoCamera.enabled);
            Engine.RunFor(0.9f);
            AssertAtPose(controller.camera, controller.mainCamera1);

            // A tween time of 0 asks for the default: 1.5 s for the main camera, cameraMoveTime for the others.
            var moves = new (Func<float, float> move, float tweenTime, Camera target, float duration)[]
            {
                (controller.MoveToMainCamera, 0f, controller.mainCamera, 1.5f),
                (controller.MoveToEatCamera, 0f, controller.eatCamera, 0.8f),
                (controller.MoveToDecorateCamera, 0f, controller.decorateCamera, 0.8f),
                (controller.MoveToMain1Camera, 0f, controller.mainCamera1, 0.8f),
                (controller.MoveToMain2Camera, 0f, controller.mainCamera2, 0.8f),
                (controller.MoveToMiaoMiaoCamera, 0f, controller.miaomiaoCamera, 0.8f),
                (controller.MoveToEatCamera, 0.3f, controller.eatCamera, 0.3f),
            };
            foreach (var (move, tweenTime, target, duration) in moves)
            {
                // Each move returns its duration: 0.1 s before it ends the camera is still more
                // than 0.01 from the target, and 0.05 s after it matches position, rotation, field
                // of view and clip planes.
                Assert.Equal(duration, move(tweenTime));
                Engine.RunFor(duration - 0.1f);
                Assert.True(Vector3.Distance(controller.camera.transform.position, target.transform.position) > 0.01f, target.name + " reached early");
                Engine.RunFor(0.15f);
                AssertAtPose(controller.camera, target);
            }
        }

        [Fact]
        public void MeshProbeDropsItsMarkerOnTheModelsTopWhereverTheModelStands()
        {
            var model = new GameObject("Model");
            model.transform.position = new Vector3(0.6f, 0f, 0.7f);
            // Unit bounds around the origin put the mesh's top 0.5 above the model, so the marker
            // is expected at (0.6, 0.5, 0.7).
            model.AddComponent<MeshFilter>().sharedMesh = new Mesh { bounds = new Bounds(Vector3.zero, Vector3.one) };
            model.AddComponent<MeshCollider>();
            new GameObject("Probe").AddComponent<DynamicMeshGenerator>().targetModel = model.transform;

            Engine.RunFor(0.1f);

            // The marker is looked up by "New Game Object", the name Unity gives a GameObject
            // created without one.
            var marker = GameObject.Find("New Game Object");
            Assert.NotNull(marker);
            MixStirBoilLayout.Near(new Vector3(0.6f, 0.5f, 0.7f), marker.transform.position, 1e-4f);
        }

        // Layout ------------------------------------------------------------------------------------

        // A camera at (0, 0, -10) looking along +z, with the raycaster the event system routes through.
        static Camera PointerCamera()
        {
            var go = new GameObject("RenderingCamera");
            go.transform.position = new Vector3(0f, 0f, -10f);
            var camera = go.AddComponent<Camera>();
            // The PhysicsRaycaster lets pointer events hit the quad's MeshCollider through this
            // camera.
            go.AddComponent<PhysicsRaycaster>();
            return camera;
        }

        // A 4 x 4 quad at z = 0 facing the camera, UV 0..1 across it, painted by its own MeshPaintingV2; returns
        // after the painting has set up its texture.
        static GameObject PaintedQuad(Camera camera, Color brushColor, Color brushColor2)
        {
            var mesh = new Mesh();
            mesh.vertices = new[] { new Vector3(-2f, -2f, 0f), new Vector3(-2f, 2f, 0f), new Vector3(2f, 2f, 0f), new Vector3(2f, -2f, 0f) };
            // Each vertex's UV is its corner's, so the mapping is linear: UV (0.5, 0.5) is the
            // world origin.
            mesh.uv = new[] { new Vector2(0f, 0f), new Vector2(0f, 1f), new Vector2(1f, 1f), new Vector2(1f, 0f) };
            // Triangles 0-1-2 and 0-2-3 wind clockwise seen from -z, the front face Unity renders
            // and the side the camera at z = -10 looks at.
            mesh.triangles = new[] { 0, 1, 2, 0, 2, 3 };
            var go = new GameObject("PaintedModel");
            go.AddComponent<MeshFilter>().sharedMesh = mesh;
            go.AddComponent<MeshRenderer>();
            go.AddComponent<MeshCollider>();
            var painting = go.AddComponent<MeshPaintingV2>();
            painting.targetModel = go.transform;
            painting.renderingCamera = camera;
            painting.brushColor = brushColor;
            painting.brushColor2 = brushColor2;
            Engine.Step();
            Engine.Step();
            return go;
        }

        static Vector2 ScreenPointAt(Camera camera, float u, float v)
        {
            // Inverse of the quad's UV mapping: u 0.2, v 0.5 is world (-1.2, 0, 0).
            return camera.WorldToScreenPoint(new Vector3(4f * u - 2f, 4f * v - 2f, 0f));
        }

        static void AssertPainted(Texture2D texture, int x, int y, Color a, Color b)
        {
            // Either colour counts, since a stroke may lay down brushColor or brushColor2.
            Color c = texture.GetPixel(x, y);
            Assert.True(c == a || c == b, "texel " + x + "," + y + " is " + c);
        }

        // A disabled preset camera whose pose and clip planes all differ with n.
        static Camera PresetCamera(string name, int n)
        {
            var go = new GameObject(name);
            // For n = 2: position (2, 4, -6), angles (10, 20, 0), field of view 40, near 0.2, far
            // 200, so no two presets share a pose.
            go.transform.position = new Vector3(n, 2f * n, -3f * n);
            go.transform.eulerAngles = new Vector3(5f * n, 10f * n, 0f);
            var camera = go.AddComponent<Camera>();
            camera.fieldOfView = 30f + 5f * n;
            camera.nearClipPlane = 0.1f * n;
            camera.farClipPlane = 100f * n;
            return camera;
        }

        static void AssertAtPose(Camera camera, Camera target)
        {
            Assert.True(Vector3.Distance(camera.transform.position, target.transform.position) < 1e-4f, target.name + " position");
            Assert.True(Quaternion.Angle(camera.transform.rotation, target.transform.rotation) < 0.01f, target.name + " rotation");
            Assert.Equal(target.fieldOfView, camera.fieldOfView, 3);
            Assert.Equal(target.nearClipPlane, camera.nearClipPlane, 3);
            Assert.Equal(target.farClipPlane, camera.farClipPlane, 3);
        }
    }
}
