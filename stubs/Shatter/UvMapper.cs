// Stand-in for the shatter toolkit's texture mappers (UvMapper, TargetUvMapper): they give the texture
// coordinates of the faces that close a cut.
using UnityEngine;

/// <summary>
/// Base of the cut-face mappers. ShatterTool asks the mapper on the object it cuts for the texture
/// coordinate of each point of a cut face.
/// </summary>
public abstract class UvMapper : MonoBehaviour
{
    /// <param name="facePoint">The point in the cut face, scaled to 0..1 over the face's extent.</param>
    public abstract Vector2 Map(Vector2 facePoint);
}

/// <summary>
/// Maps every cut face into one rectangle of the texture: from targetStart, of size targetSize.
/// </summary>
public class TargetUvMapper : UvMapper
{
    public Vector2 targetStart = Vector2.zero;
    public Vector2 targetSize = Vector2.one;

    public override Vector2 Map(Vector2 facePoint)
    {
        return targetStart + Vector2.Scale(facePoint, targetSize);
    }
}
