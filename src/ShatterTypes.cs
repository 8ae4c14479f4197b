/*
 * Declares mesh-splitting types. An IHull splits along a plane into two hulls, EdgeHit records an
 * edge split at a scalar, and shatter tasks and triangulators each expose one entry method.
 */
using UnityEngine;

public struct EdgeHit
{
    public float scalar;
    public Edge splitA;
    public Edge splitB;
}

public enum HullType
{
    FastHull = 0,
    LegacyHull = 1,
}

public interface IHull
{
    bool IsEmpty { get; }

    Mesh GetMesh();

    void Split(Vector3 localPointOnPlane, Vector3 localPlaneNormal, bool fillCut, UvMapper uvMapper, out IHull resultA, out IHull resultB);
}

public interface IShatterTask
{
    void Run();
}

public interface ITriangulator
{
    void Fill(out int[] newEdges, out int[] newTriangles, out int[] newTriangleEdges);
}
