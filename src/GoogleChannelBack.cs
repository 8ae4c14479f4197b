/*
 * Routes the platform back key by scene name: in the two named scenes it finds the scene's
 * BackButtonController and returns to the last scene, while Loading and every other scene ignore
 * the key.
 */
using Talmenix.Product;
using UnityEngine;

/// <summary>
/// 类说明： 用于处理Google渠道返回键无效的情况，因为google渠道的Back键是主动响应escap事件的；
/// </summary>
public class GoogleChannelBack : BabyEscapeInternationalModuleBase
{
    protected override void OnEscape(string sceneName)
    {
        BackButtonController backButtonController;
        switch (sceneName)
        {
            case "花园场景":
            case "甜品屋":
                backButtonController = FindObjectOfType<BackButtonController>();
                // With no controller in the scene, the key only logs a message and does nothing
                // else.
                if (backButtonController == null)
                {
                    Debug.Log("找不到BackButtonController");
                    break;
                }
                backButtonController.BackLastScene();
                break;
            case "Loading":
                break;
            default:
                break;
        }
    }
}
