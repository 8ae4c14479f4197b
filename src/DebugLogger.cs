/*
 * Forwards messages, errors and warnings to Unity's console only in debug builds, optionally
 * passing a GameObject as context.
 */
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine;

using DG.Tweening;
using Talmenix.Uno;
using Talmenix;

public class DebugLogger : CustomLogBase
{
    public static void Log(string str, GameObject obj = null)
    {
        // In release builds nothing is logged, but callers still build the message string before
        // each call.
        if (Debug.isDebugBuild)
        {
            Debug.Log(str, obj);
        }
    }

    public static void LogError(string str, GameObject obj = null)
    {
        if (Debug.isDebugBuild)
        {
            Debug.LogError(str, obj);
        }
    }

    public static void LogWarning(string str, GameObject obj = null)
    {
        if (Debug.isDebugBuild)
        {
            Debug.LogWarning(str, obj);
        }
    }
}
