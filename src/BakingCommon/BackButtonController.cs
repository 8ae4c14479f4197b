using UnityEngine;

/// <summary>
/// The scene's back button: goes back to the scene the player came from (the garden goes back to the
/// kitchen).
/// </summary>
public class BackButtonController : MonoBehaviour
{
    public SceneType lastScene = SceneType.Kitchen;

    public void BackLastScene()
    {
        Talmenix.baking.SceneManager.Ins.LoadScene(lastScene);
    }
}
