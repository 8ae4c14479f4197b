using UnityEngine;

/// <summary>
/// Extension helpers of the game.
/// </summary>
public static class Extensions
{
    /// <summary>
    /// The Unity scene name of a scene type, as UnoSceneLoader loads it and the back key compares it.
    /// </summary>
    public static string ToStringScene(this SceneType sceneType)
    {
        switch (sceneType)
        {
            case SceneType.Kitchen:
                return "甜品屋";
            case SceneType.Garden:
                return "花园场景";
            case SceneType.Loading:
                return "Loading";
            case SceneType.Welcome:
                return "Welcome";
            default:
                return sceneType.ToString();
        }
    }

    /// <summary>
    /// Destroys every child of the transform (at the end of the frame).
    /// </summary>
    public static void DestroyAllChildren(this Transform parent)
    {
        foreach (Transform child in parent)
        {
            Object.Destroy(child.gameObject);
        }
    }
}
