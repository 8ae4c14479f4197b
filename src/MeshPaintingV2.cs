/*
 * Paints onto a model's texture where the pointer hits it. Init builds a transparent square blend
 * texture and binds it to the material's _BlendTex. Press, enter and drag all go through OnDrag,
 * which throttles, raycasts against the model's MeshCollider and turns the hit UV into pixels for
 * PaintOnMesh. GetTopPoint and RaiseMesh reuse the same raycast helpers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class MeshPaintingV2 : MonoBehaviour, IPointerDownHandler, IPointerEnterHandler, IDragHandler
{
    public Transform targetModel;

    public Camera renderingCamera;

    /// <summary>
    /// 笔刷纹理
    /// </summary>
    private Texture2D blendTexture;

    /// <summary>
    /// 笔刷纹理的尺寸
    /// </summary>
    public int blendTextureWidthHeight = 100;

    /// <summary>
    /// 笔的宽度
    /// </summary>
    public int lineWidth = 10;

    private Mesh _targetMesh;

    /// <summary>
    /// 模型的渲染组件
    /// </summary>
    private MeshRenderer _targetMeshRenderer;

    /// <summary>
    /// 模型的尺寸的范围
    /// </summary>
    private Vector3 _targetMeshExtents;

    /// <summary>
    /// 模型上的碰撞体
    /// </summary>
    private MeshCollider _targetMeshCollider;

    /// <summary>
    /// 模型中心位置
    /// </summary>
    private Vector3 _modelCenterPosition;

    /// <summary>
    /// 模型网格上的顶点位置
    /// </summary>
    private Vector3[] _targetMeshVertices;

    /// <summary>
    /// 是否已经对某个顶点做了移动操作
    /// </summary>
    private bool[] _targetMeshMoveFlag;

    /// <summary>
    /// 透明度设置为0
    /// </summary>
    private Color transparentColor;

    /// <summary>
    /// 笔刷颜色
    /// </summary>
    public Color brushColor;

    /// <summary>
    /// Second brush colour; PaintOnMesh picks it or brushColor per pixel with roughly even odds.
    /// </summary>
    public Color brushColor2;

    /// <summary>
    /// 屏幕尺寸
    /// </summary>
    private Vector2 screenDimension;

    /// <summary>
    /// 上次绘制的位置
    /// </summary>
    private Vector2 lastPaintPosition;

    /// <summary>
    /// Screen size is cached once here, so the drag threshold in OnDrag keeps this value if the
    /// resolution changes later; lastPaintPosition starts at (-1,-1) so the first drag always
    /// paints.
    /// </summary>
    void Awake()
    {
        transparentColor = new Color(1, 1, 1, 0);
        screenDimension = new Vector2(Screen.width, Screen.height);
        lastPaintPosition = Vector2.one * -1;
    }

    // Use this for initialization
    IEnumerator Start()
    {
        yield return null;
        Init();
    }

    private void Init()
    {
        // Every pixel starts at alpha 0, which PaintOnMesh treats as unpainted; Apply pushes the
        // pixel changes to the GPU.
        blendTexture = new Texture2D(blendTextureWidthHeight, blendTextureWidthHeight, TextureFormat.ARGB32, false);
        for (int j = 0; j < blendTexture.width; j++)
        {
            for (int k = 0; k < blendTexture.height; k++)
            {
                blendTexture.SetPixel(j, k, transparentColor);
            }
        }

        blendTexture.Apply();

        //initialize values
        _targetMesh = targetModel.GetComponent<MeshFilter>().mesh;
        _targetMeshRenderer = targetModel.GetComponent<MeshRenderer>();
        _targetMeshExtents = _targetMesh.bounds.extents;
        _targetMeshCollider = targetModel.GetComponent<MeshCollider>();
        _modelCenterPosition = _targetMeshRenderer.bounds.center;
        _targetMeshVertices = _targetMesh.vertices;
        _targetMeshMoveFlag = new bool[_targetMeshVertices.Length];
        for (int i = 0; i < _targetMeshMoveFlag.Length; i++)
        {
            _targetMeshMoveFlag[i] = false;
        }

        // The material keeps a reference to this texture object, so later edits in PaintOnMesh
        // show up without binding it again.
        _targetMeshRenderer.material.SetTexture("_BlendTex", blendTexture);
    }

    /// <summary>
    /// Casts a ray straight down from above the model and, on a hit, redraws the whole blend
    /// texture: black inside a disc of radius lineWidth around pixel (10, 230), transparent
    /// everywhere else, wiping earlier strokes.
    /// </summary>
    private void GetTopPoint()
    {
        var modelHitPoint = GetPointOnTargetMesh(new Ray(
            TransformFromModelPositionToWorldPosition(targetModel.position +
                                                      new Vector3(0, _targetMeshExtents.y, 0) * 1.1f),
            Vector3.down));

        var hitUVCoord = GetUVCoordOnTargetMesh(new Ray(
            TransformFromModelPositionToWorldPosition(targetModel.position +
                                                      new Vector3(0, _targetMeshExtents.y, 0) * 1.1f),
            Vector3.down));        

        // A miss comes back as (-1,-1), so a negative x means nothing was hit.
        if (hitUVCoord.x >= 0)
        {
            Debug.Log("uvCoord = " + hitUVCoord.ToString());

            hitUVCoord = new Vector2(10, 230);
            for (int j = 0; j < blendTextureWidthHeight; j++)
            {
                for (int k = 0; k < blendTextureWidthHeight; k++)
                {
                    if (Mathf.Sqrt((hitUVCoord.x - j) * (hitUVCoord.x - j) + (hitUVCoord.y - k) * (hitUVCoord.y - k)) < lineWidth)
                    {
                        blendTexture.SetPixel(j, k, Color.black);
                    }
                    else
                    {
                        blendTexture.SetPixel(j, k, transparentColor);
                    }
                }
            }

            blendTexture.Apply();
            _targetMeshRenderer.material.SetTexture("_BlendTex", blendTexture);

        }
    }


    /// <summary>
    /// Returns the hit point within distance, or null on a miss so callers such as RaiseMesh can
    /// stop early.
    /// </summary>
    private Vector3? GetPointOnTargetMesh(Ray ray, float distance = 10)
    {
        RaycastHit hit;
        if (_targetMeshCollider.Raycast(ray, out hit, distance))
        {
            return hit.point;
        }
        return null;
    }

    /// <summary>
    /// Returns the hit's texture coordinate, normally 0 to 1, or (-1,-1) as a miss marker that
    /// stays negative after scaling.
    /// </summary>
    private Vector2 GetUVCoordOnTargetMesh(Ray ray, float distance = 10)
    {
        RaycastHit hit;
        if (_targetMeshCollider.Raycast(ray, out hit, distance))
        {
            return hit.textureCoord;
        }
        return new Vector2(-1.0f, -1.0f);
    }

    private Vector3 TransformFromModelPositionToWorldPosition(Vector3 local)
    {
        return targetModel.TransformPoint(local);
    }

    private float CalculateCircleCircumference(float r)
    {
        return 2f * Mathf.PI * r;
    }

    public void OnDrag(PointerEventData eventData)
    {
        {
            // Skips the event unless the pointer moved more than screen height / 80 pixels since
            // the last paint; on a 1080-high screen that is 13.5 pixels. The first event passes
            // because x is still -1.
            if (lastPaintPosition.x >= 0 && !((lastPaintPosition - eventData.position).magnitude > ((screenDimension.y / 80))))
            {
                return;
            }

            lastPaintPosition = eventData.position;

            var ray = renderingCamera.ScreenPointToRay(new Vector3(eventData.position.x,
                eventData.position.y, renderingCamera.farClipPlane));

            // Scales UV into texture pixels: UV (0.25, 0.5) on a 100-pixel texture gives (25, 50);
            // a miss becomes (-100, -100), which PaintOnMesh rejects.
            PaintOnMesh(GetUVCoordOnTargetMesh(ray, renderingCamera.farClipPlane) * blendTextureWidthHeight);
        }
    }

    private void PaintOnMesh(Vector2 uvCoord)
    {
        if (uvCoord.x < 0)
        {
            return;
        }

        // Scans the square around the centre, clipped to the texture; lineWidth / 2 is integer
        // division, so lineWidth 10 gives radius 5 and centre (25, 50) covers columns 20 to 29.
        for (int j = Mathf.Max(0, (int)(uvCoord.x - lineWidth / 2));
            j < Mathf.Min((int)(uvCoord.x + lineWidth / 2), blendTextureWidthHeight);
            j++)
        {
            for (int k = Mathf.Max(0, (int)(uvCoord.y - lineWidth / 2));
                k < Mathf.Min((int)(uvCoord.y + lineWidth / 2), blendTextureWidthHeight);
                k++)
            {
                Color currentColor = blendTexture.GetPixel(j, k);
                // The disc test uses the same integer half-width, and the colour is drawn per
                // pixel, giving a speckled mix of the two brush colours.
                if (currentColor.a == 0 &&
                   Mathf.Sqrt((uvCoord.x - j) * (uvCoord.x - j) + (uvCoord.y - k) * (uvCoord.y - k)) < (lineWidth / 2))
                {
                    //笔触范围已经有笔印了，不再更新笔印颜色
                    blendTexture.SetPixel(j, k, Random.Range(0f, 1f) < 0.5 ? brushColor : brushColor2);
                }
            }
        }

        blendTexture.Apply();
    }

    /// <summary>
    /// Pushes each vertex within 0.1 units of hitPosition away from the model centre by 10% of its
    /// offset, then writes the array back to the mesh; a null hit does nothing.
    /// </summary>
    private void RaiseMesh(Vector3? hitPosition)
    {
        if (!hitPosition.HasValue)
        {
            return;
        }

        var vertexCount = _targetMesh.vertexCount;
        for (int i = 0; i < vertexCount; i++)
        {
            var vectorOffset = _targetMeshVertices[i] - hitPosition.Value;
            if (vectorOffset.magnitude < 0.1f && !_targetMeshMoveFlag[i]) //保证一个顶点只移动一次
            {
                _targetMeshMoveFlag[i] = true;
                _targetMeshVertices[i] += (_targetMeshVertices[i] - _modelCenterPosition) * 0.1f;
            }
        }

        _targetMesh.vertices = _targetMeshVertices;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // A press paints at the press point at once, under the same throttle as a drag.
        OnDrag(eventData);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // Entering the object is handled like a press, so a pointer moving onto it paints as well.
        OnPointerDown(eventData);
    }
}
