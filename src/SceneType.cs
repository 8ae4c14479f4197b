/// <summary>
/// Lists the scenes, with NONE at 0, so a default SceneType means no scene.
/// </summary>
public enum SceneType
{
    NONE = 0,
    Welcome = 1,
    Loading = 2,
    Kitchen = 3,
    Garden = 4,
}
