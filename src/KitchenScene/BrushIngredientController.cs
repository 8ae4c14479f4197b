/*
 * Paints a mask onto this object's mesh while the bowl's brush is being dragged. Each frame,
 * Update turns the pointer into physics rays, plus eight offset rays when useNineRays is on. It
 * reads the UV where each ray hits this object, scales it to texels and stamps a soft disc into an
 * Alpha8 texture bound to the material's "_ControlTex". Init must run first, since it creates that
 * texture, caches the mesh parts and sets the paint bounds. Texels reaching targetAlphaValue are
 * counted once, and GetProgress divides that count by the texture area.
 */
using DG.Tweening;

using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace KitchenScene
{
    /// <summary>
    /// 画笔涂抹原料
    /// </summary>
    public class BrushIngredientController : MonoBehaviour
    {
        public Transform targetModel;
        public Camera renderingCamera;
        /// <summary>
        /// Square mask of blendTextureSize texels per side, created in Init; the format keeps only
        /// alpha, so the white colours written below store just their alpha.
        /// </summary>
        private Texture2D blendTexture;

        /// <summary>
        /// UVs in 0..1 are multiplied by this, so with 100 a hit at UV (0.42, 0.7) lands on texel
        /// (42, 70).
        /// </summary>
        public int blendTextureSize = 100;
        /// <summary>
        /// Stamp diameter in texels; PaintOnMesh uses half of it as the radius.
        /// </summary>
        public int lineWidth = 10;
        public bool isPainting;
        /// <summary>
        /// Alpha a painted texel is raised to, and the level at which it counts toward progress.
        /// </summary>
        public float targetAlphaValue = 1f;
        public bool useNineRays = true;
        /// <summary>
        /// Offsets of the eight extra rays as fractions of screen size; on 1920 by 1080, 0.03 and
        /// 0.02 give 57.6 and 21.6 pixels.
        /// </summary>
        public float nineRaysXPercentageOffset = 0.03f;
        public float nineRaysYPercentageOffset = 0.02f;

        /// <summary>
        /// Paint bounds in texel space, set by SetPaintBounds; a texel must lie strictly between
        /// them to be painted.
        /// </summary>
        public Vector2 paintMinBound;
        public Vector2 paintMaxBound;
        /// <summary>
        /// 0 reads the hit's first UV set, any other value its second.
        /// </summary>
        public int uvIndex;

        protected Mesh _targetMesh;
        protected MeshRenderer _targetMeshRenderer;
        protected Vector3 _targetMeshExtents;
        protected MeshCollider _targetMeshCollider;
        protected Vector3 _modelCenterPosition;
        protected Vector3[] _targetMeshVertices;
        /// <summary>
        /// Texel coordinates already counted in whitePixelCount, so painting a texel again does not
        /// count it twice.
        /// </summary>
        protected Dictionary<Vector2, bool> _targetMeshColorCache;
        protected Color _transparentColor;

        protected Vector2 screenDimension;
        protected Vector2 lastPaintPosition;
        /// <summary>
        /// Kept as a float so GetProgress divides without integer truncation.
        /// </summary>
        protected float whitePixelCount;
        protected IEnumerator setToFinishedIEnumerator;

        protected float _updatedTime;
        protected float _cycleTime = 0.1f;

        /// <summary>
        /// return current position of the mouse on the window
        /// </summary>
        /// <returns>position of 'mouse' on window</returns>
        protected virtual Vector3 GetMousePosition()
        {
            // Subclasses may override this to supply another screen position; Update uses it as
            // the origin of every ray.
            return Input.mousePosition;
        }

        protected void Awake()
        {
            // Fully transparent value that Init uses to clear the mask.
            _transparentColor = new Color(0f, 0f, 0f, 0f);
            screenDimension = new Vector2(Screen.width, Screen.height);
            // (-1, -1) until the first painting frame overwrites it with the pointer position.
            lastPaintPosition = Vector2.one * -1;
        }

        protected virtual void Update()
        {
            // Painting needs Init to have set isPainting, the left button held and the bowl's
            // brush tool reporting a drag; if any link in that chain is missing, the frame paints
            // nothing.
            if (isPainting && Input.GetMouseButton(0) &&
                BakingCommon.Singleton<BrushBowlController>.Instance != null &&
                BakingCommon.Singleton<BrushBowlController>.Instance.brushToolController != null &&
                BakingCommon.Singleton<BrushBowlController>.Instance.brushToolController.isDragging)
            {
                lastPaintPosition = GetMousePosition();
                // The ray passes through the pointer, and farClipPlane is also used as the cast
                // length, so anything the camera can draw can be hit.
                Ray ray = renderingCamera.ScreenPointToRay(new Vector3(lastPaintPosition.x, lastPaintPosition.y, renderingCamera.farClipPlane));
                // A miss yields (-1, -1), which becomes (-100, -100) here; PaintOnMesh's bound
                // check drops it whenever minBound is at least -1.
                PaintOnMesh(GetUVCoordOnTargetMesh(ray, renderingCamera.farClipPlane) * blendTextureSize);

                // Eight more rays, at the corners and edge midpoints of a box around the pointer,
                // each stamp their own disc and widen the stroke.
                if (useNineRays)
                {
                    Ray ray1 = renderingCamera.ScreenPointToRay(new Vector3(lastPaintPosition.x + Screen.width * nineRaysXPercentageOffset,
                        lastPaintPosition.y + Screen.height * nineRaysYPercentageOffset, renderingCamera.farClipPlane));
                    PaintOnMesh(GetUVCoordOnTargetMesh(ray1, renderingCamera.farClipPlane) * blendTextureSize);
                    Ray ray2 = renderingCamera.ScreenPointToRay(new Vector3(lastPaintPosition.x + Screen.width * nineRaysXPercentageOffset,
                        lastPaintPosition.y, renderingCamera.farClipPlane));
                    PaintOnMesh(GetUVCoordOnTargetMesh(ray2, renderingCamera.farClipPlane) * blendTextureSize);
                    Ray ray3 = renderingCamera.ScreenPointToRay(new Vector3(lastPaintPosition.x + Screen.width * nineRaysXPercentageOffset,
                        lastPaintPosition.y - Screen.height * nineRaysYPercentageOffset, renderingCamera.farClipPlane));
                    PaintOnMesh(GetUVCoordOnTargetMesh(ray3, renderingCamera.farClipPlane) * blendTextureSize);

                    Ray ray4 = renderingCamera.ScreenPointToRay(new Vector3(lastPaintPosition.x,
                        lastPaintPosition.y + Screen.height * nineRaysYPercentageOffset, renderingCamera.farClipPlane));
                    PaintOnMesh(GetUVCoordOnTargetMesh(ray4, renderingCamera.farClipPlane) * blendTextureSize);
                    Ray ray5 = renderingCamera.ScreenPointToRay(new Vector3(lastPaintPosition.x,
                        lastPaintPosition.y - Screen.height * nineRaysYPercentageOffset, renderingCamera.farClipPlane));
                    PaintOnMesh(GetUVCoordOnTargetMesh(ray5, renderingCamera.farClipPlane) * blendTextureSize);

                    Ray ray6 = renderingCamera.ScreenPointToRay(new Vector3(lastPaintPosition.x - Screen.width * nineRaysXPercentageOffset,
                        lastPaintPosition.y + Screen.height * nineRaysYPercentageOffset, renderingCamera.farClipPlane));
                    PaintOnMesh(GetUVCoordOnTargetMesh(ray6, renderingCamera.farClipPlane) * blendTextureSize);
                    Ray ray7 = renderingCamera.ScreenPointToRay(new Vector3(lastPaintPosition.x - Screen.width * nineRaysXPercentageOffset,
                        lastPaintPosition.y, renderingCamera.farClipPlane));
                    PaintOnMesh(GetUVCoordOnTargetMesh(ray7, renderingCamera.farClipPlane) * blendTextureSize);
                    Ray ray8 = renderingCamera.ScreenPointToRay(new Vector3(lastPaintPosition.x - Screen.width * nineRaysXPercentageOffset,
                        lastPaintPosition.y - Screen.height * nineRaysYPercentageOffset, renderingCamera.farClipPlane));
                    PaintOnMesh(GetUVCoordOnTargetMesh(ray8, renderingCamera.farClipPlane) * blendTextureSize);
                }

                // Counts seconds since the last frame that painted.
                _updatedTime = 0f;
            }

            _updatedTime += Time.deltaTime;
        }

        public void Init(Vector2 minBound, Vector2 maxBound)
        {
            isPainting = true;

            targetModel = this.transform;
            renderingCamera = BaseCameraController.currentCameraController.camera;
            // Mipmaps are off, so Apply uploads the single level that gets painted.
            blendTexture = new Texture2D(blendTextureSize, blendTextureSize, TextureFormat.Alpha8, false);

            // Every texel is set to transparent so painting starts from an empty mask.
            for (int i = 0; i < blendTextureSize; i++)
                for (int j = 0; j < blendTextureSize; j++)
                    blendTexture.SetPixel(i, j, _transparentColor); //clear target texture

            blendTexture.Apply();

            _targetMesh = targetModel.GetComponent<MeshFilter>().mesh;
            _targetMeshRenderer = targetModel.GetComponent<MeshRenderer>();
            _targetMeshExtents = _targetMesh.bounds.extents;
            _targetMeshCollider = targetModel.GetComponent<MeshCollider>();
            _modelCenterPosition = _targetMeshRenderer.bounds.center;
            _targetMeshVertices = _targetMesh.vertices;
            _targetMeshColorCache = new Dictionary<Vector2, bool>();

            // Renderer.material gives this renderer its own material instance, so the mask is
            // bound to this object only.
            _targetMeshRenderer.material.SetTexture("_ControlTex", blendTexture);

            // Bounds arrive in UV units and are converted to texels.
            SetPaintBounds(minBound, maxBound);

            // Progress restarts at zero, with the coordinate cache replaced above.
            whitePixelCount = 0;
        }

        public void SetPaintBounds(Vector2 minBound, Vector2 maxBound)
        {
            // With size 100, bounds (0.1, 0.1) to (0.9, 0.9) become (10, 10) to (90, 90). The
            // strict check then admits texels 11 to 89 on each axis, 79 by 79, so painting alone
            // can raise GetProgress to about 0.62.
            paintMinBound = new Vector2(minBound.x * blendTextureSize, minBound.y * blendTextureSize);
            paintMaxBound = new Vector2(maxBound.x * blendTextureSize, maxBound.y * blendTextureSize);
        }

        private void GetTopPoint()
        {
            System.Nullable<Vector3> worldMousePosition = GetPointOnTargetMesh(new Ray(
                TransformFromModelPositionToWorldPosition(
                    targetModel.position + new Vector3(0, _targetMeshExtents.y, 0) * 1.1f), Vector3.down));
            Vector2 pos = GetUVCoordOnTargetMesh(new Ray(
                TransformFromModelPositionToWorldPosition(
                    targetModel.position + new Vector3(0, _targetMeshExtents.y, 0) * 1.1f), Vector3.down));
            if (pos.x >= 0)
            {
                pos = new Vector2(10, 230);
                for (int i = 0; i < blendTextureSize; i++)
                {
                    for (int j = 0; j < blendTextureSize; j++)
                    {
                        if (Mathf.Sqrt((pos.x - i) * (pos.x - i) + (pos.y - j) * (pos.y - j)) < lineWidth)
                            blendTexture.SetPixel(i, j, Color.black);
                        else
                            blendTexture.SetPixel(i, j, _transparentColor);
                    }
                }
                blendTexture.Apply();
            }
        }

        private System.Nullable<Vector3> GetPointOnTargetMesh(Ray ray, float distance = 10.0f)
        {
            RaycastHit hit;
            // Casts against this collider alone, so other objects in the way are ignored; a miss
            // gives null.
            if (_targetMeshCollider.Raycast(ray, out hit, distance))
                return hit.point;
            else
                return null;
        }

        protected virtual Vector2 GetUVCoordOnTargetMesh(Ray ray, float distance = 10.0f)
        {
            RaycastHit hit;
            // Physics.Raycast reports the nearest collider of any object, so a closer object in
            // front of this one counts as a miss.
            if (Physics.Raycast(ray, out hit, distance))
            {
                if (hit.transform == transform)
                {
                    // Unity fills textureCoord only for hits on a MeshCollider; other collider
                    // types give zero.
                    if (uvIndex == 0)
                    {
                        return hit.textureCoord;
                    }
                    else
                    {
                        return hit.textureCoord2;
                    }
                }
            }
            return new Vector2(-1, -1);
        }

        private Vector3 TransformFromModelPositionToWorldPosition(Vector3 local)
        {
            return targetModel.TransformPoint(local);
        }

        /// <summary>
        /// 计算圆周长度
        /// </summary>
        /// <param name="r">半径</param>
        /// <returns>长度</returns>
        private float CalculateCircleCircumference(float r)
        {
            // For example, r = 5 gives about 31.42.
            return 2 * Mathf.PI * r;
        }

        private void PaintOnMesh(Vector2 uvCoord)
        {
            // Misses and stamp centres outside the bounds are rejected before any texel is
            // touched.
            if (!IsUVCoordInBound(uvCoord.x, uvCoord.y))
            {
                return;
            }

            float distFromOriginal = 0;
            // Scans the square around the centre. With lineWidth 10 and centre (42.3, 70.6), the
            // half width is 5, columns run 37 to 46 and rows 65 to 74, and only texels closer than
            // 5 to the centre are painted.
            float lineWidthHalf = lineWidth * 0.5f;
            for (int i = (int)(uvCoord.x - lineWidthHalf); i < (int)(uvCoord.x + lineWidthHalf); ++i)
            {
                for (int j = (int)(uvCoord.y - lineWidthHalf); j < (int)(uvCoord.y + lineWidthHalf); ++j)
                {
                    distFromOriginal = Mathf.Sqrt((uvCoord.x - i) * (uvCoord.x - i) + (uvCoord.y - j) * (uvCoord.y - j));
                    // Each texel in the disc is bound-checked as well, so a stamp near an edge is
                    // clipped.
                    if (distFromOriginal < lineWidthHalf && IsUVCoordInBound(i, j))
                    {
                        //每次遍历大约会取到同坐标的绘制点12个，每次都设置会影响流畅程度
                        if (blendTexture.GetPixel(i, j).a == 1)
                        {
                            continue;
                        }
                        float alphaValue = 1 - distFromOriginal / lineWidthHalf;
                        if (blendTexture.GetPixel(i, j).a < targetAlphaValue)
                        {
                            float targetValue = alphaValue > 0.2f ? targetAlphaValue : alphaValue / 0.2f * targetAlphaValue;
                            // The stored alpha becomes the larger of the current alpha and
                            // targetAlphaValue, so each texel reached jumps to the target level.
                            targetValue = Mathf.Max(blendTexture.GetPixel(i, j).a, targetAlphaValue);
                            blendTexture.SetPixel(i, j, Color.white * targetValue);
                            // Reads back the stored alpha, so the progress check uses the value
                            // the texture actually holds.
                            if (blendTexture.GetPixel(i, j).a >= targetAlphaValue)
                            {
                                // Counts a texel the first time it reaches the target, keyed by
                                // its coordinates.
                                if (!_targetMeshColorCache.ContainsKey(new Vector2(i, j)))
                                {
                                    _targetMeshColorCache.Add(new Vector2(i, j), true);
                                    whitePixelCount++;
                                }
                            }
                        }
                    }
                }
                // Uploads after each column of the scan, so the stamp is visible in the same
                // frame.
                blendTexture.Apply();
            }
        }

        public void ResetWhitePixelCount()
        {
            // A fresh cache lets earlier texels be counted again; the mask itself stays as
            // painted.
            _targetMeshColorCache = new Dictionary<Vector2, bool>();
            whitePixelCount = 0;
        }

        private bool IsUVCoordInBound(float xCoord, float yCoord)
        {
            // Strict comparisons exclude texels lying exactly on a bound.
            return (xCoord > paintMinBound.x && xCoord < paintMaxBound.x &&
                    yCoord > paintMinBound.y && yCoord < paintMaxBound.y);
        }

        public float GetProgress()
        {
            // For example, 2500 counted texels on a 100 by 100 mask give 0.25.
            return whitePixelCount / (blendTextureSize * blendTextureSize);
        }

        public virtual void SetToFinished()
        {
            // Stops any fill already running, so only one coroutine writes the mask at a time.
            if (setToFinishedIEnumerator != null)
            {
                StopCoroutine(setToFinishedIEnumerator);
            }
            setToFinishedIEnumerator = SetToFinishedCoroutine();
            StartCoroutine(setToFinishedIEnumerator);
        }

        private IEnumerator SetToFinishedCoroutine()
        {
            for (int i = 0; i < blendTextureSize; i++)
            {
                for (int j = 0; j < blendTextureSize; j++)
                {
                    // Each texel not yet fully opaque is set to white and adds one to the count.
                    if (blendTexture.GetPixel(i, j).a != 1)
                    {
                        blendTexture.SetPixel(i, j, Color.white);
                        whitePixelCount++;
                    }
                }
                // Yields after columns 0, 10, 20 and so on, ten times for size 100, spreading the
                // fill over frames.
                if (i % 10 == 0)
                {
                    yield return null;
                }
            }
            // With one Apply at the end, the filled mask appears only after the last column is
            // done.
            blendTexture.Apply();
        }
    } }
