using UnityEngine;

/// <summary>
/// Base of a scene's UI canvas; the scene's canvas registers itself as the current one.
/// </summary>
public class BaseUICanvasController : MonoBehaviour
{
    public static BaseUICanvasController CurrentCanvasController { get; set; }
}
