/*
 * Finds a point on a target model's surface by casting a ray down onto its MeshCollider and marks
 * it with an empty GameObject. Start waits one frame, caches the target's mesh extents and
 * collider in Init, then runs GenerateVertices as a coroutine. That coroutine steps through ten
 * frames but only raycasts in the first; if that ray misses, it logs and stops.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DynamicMeshGenerator : MonoBehaviour
{
    public Transform targetModel;

    private Mesh _targetMesh;

    private Vector3 _targetMeshExtents;

    public float verticesPrecisionDistance;

    private MeshCollider _targetMeshCollider;

    public DynamicMeshGenerator()
    {
        this.verticesPrecisionDistance = 0.1f;
    }

    private IEnumerator Start()
    {
        yield return null;
        // By this point, one frame after Start, targetModel must have both a MeshFilter and a
        // MeshCollider.
        this.Init();
        base.StartCoroutine(this.GenerateVertices());
    }

    public void Init()
    {
        this._targetMesh = this.targetModel.GetComponent<MeshFilter>().mesh;
        this._targetMeshExtents = this._targetMesh.bounds.extents;
        this._targetMeshCollider = this.targetModel.GetComponent<MeshCollider>();
    }

    private IEnumerator GenerateVertices()
    {
        for (int ring = 0; ring < 10; ring++)
        {
            if (ring == 0)
            {
                // The ray starts 10% above the mesh's top extent on the model's local vertical
                // axis, converted to world space, and points straight down in world space; e.g.
                // extents.y = 2 gives local (0, 2.2, 0).
                Ray ray = new Ray(this.TransformFromModelPositionToWorldPosition(new Vector3(0f, this._targetMeshExtents.y, 0f) * 1.1f), Vector3.down);
                Vector3? hitPoint = this.GetPointOnTargetMesh(ray, 10f);
                if (!hitPoint.HasValue)
                {
                    Debug.Log("no hit point found");
                    yield break;
                }
                GameObject marker = new GameObject();
                marker.transform.position = hitPoint.Value;
            }
            yield return null;
        }
    }

    private Vector3? GetPointOnTargetMesh(Ray ray, float distance = 10f)
    {
        Debug.Log("Raycasting from " + ray.origin.ToPreciseString() + " towards " + ray.direction.ToPreciseString());
        RaycastHit raycastHit;
        // Uses the collider's own Raycast, so only this collider can be hit, and only within
        // distance units of the ray's origin.
        if (this._targetMeshCollider.Raycast(ray, out raycastHit, distance))
        {
            return new Vector3?(raycastHit.point);
        }
        return null;
    }

    private Vector3 TransformFromModelPositionToWorldPosition(Vector3 local)
    {
        return this.targetModel.TransformPoint(local);
    }

    private float CalculateCircleCircumference(float r)
    {
        return 2f * 3.14159274f * r;
    }
}
