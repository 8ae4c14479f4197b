// Stand-in for the shatter toolkit's Edge: a segment of a cut, between two points in the cut mesh's local space.
using UnityEngine;

public class Edge
{
    public Vector3 point0;
    public Vector3 point1;

    public Edge(Vector3 point0, Vector3 point1)
    {
        this.point0 = point0;
        this.point1 = point1;
    }
}
