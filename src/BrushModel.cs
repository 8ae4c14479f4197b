/*
 * Caches the mesh from the MeshFilter on this same object when it wakes and logs its bounds; the
 * three pointer handlers do nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class BrushModel : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
{
    public Camera renderingCamera;

    private Mesh _mesh;

    private void Awake()
    {
        this.Init();
        Debug.Log("mesh bounds = " + this._mesh.bounds);
    }

    /// <summary>
    /// Awake calls this first, so _mesh is set before anything else reads it; it needs a MeshFilter
    /// on this transform.
    /// </summary>
    public void Init()
    {
        this._mesh = base.transform.GetComponent<MeshFilter>().mesh;
    }

    public void TestMeshCoverage()
    {
        Vector3 size = this._mesh.bounds.size;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
    }

    public void OnPointerClick(PointerEventData eventData)
    {
    }

    public void OnPointerUp(PointerEventData eventData)
    {
    }
}
