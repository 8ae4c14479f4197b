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

    /// <summary>
    /// The vector with each component at full (round-trip) precision, for logs.
    /// </summary>
    public static string ToPreciseString(this Vector3 v)
    {
        return "(" + Precise(v.x) + ", " + Precise(v.y) + ", " + Precise(v.z) + ")";
    }

    /// <summary>
    /// The vector with each component at full (round-trip) precision, for logs.
    /// </summary>
    public static string ToPreciseString(this Vector2 v)
    {
        return "(" + Precise(v.x) + ", " + Precise(v.y) + ")";
    }

    /// <summary>
    /// Reads a "x,y,z" string of step data as a vector (invariant culture).
    /// </summary>
    public static Vector3 ParseToVector3(this string s)
    {
        string[] parts = s.Split(',');
        return new Vector3(parts[0].ToFloat(), parts[1].ToFloat(), parts[2].ToFloat());
    }

    /// <summary>
    /// Reads a "x,y,z,w" string of step data (a colour as "r,g,b,a") as a vector (invariant culture).
    /// </summary>
    public static Vector4 ParseToVector4(this string s)
    {
        string[] parts = s.Split(',');
        return new Vector4(parts[0].ToFloat(), parts[1].ToFloat(), parts[2].ToFloat(), parts[3].ToFloat());
    }

    /// <summary>
    /// Reads a "x,y" string of step data as a vector (invariant culture).
    /// </summary>
    public static Vector2 ParseToVector2(this string s)
    {
        string[] parts = s.Split(',');
        return new Vector2(parts[0].ToFloat(), parts[1].ToFloat());
    }

    /// <summary>
    /// The colour with r, g, b, a taken from x, y, z, w.
    /// </summary>
    public static Color ParseToColor(this Vector4 v)
    {
        return new Color(v.x, v.y, v.z, v.w);
    }

    /// <summary>
    /// Reads a number of step data (invariant culture).
    /// </summary>
    public static float ToFloat(this string s)
    {
        return float.Parse(s.Trim(), System.Globalization.CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// The guest animator's trigger for a state: its name in lower case, words joined by "_"
    /// (WaitingToBeFed gives "waiting_to_be_fed", StandBy_Breathing "stand_by_breathing").
    /// </summary>
    public static string GetTriggerKey(this CharacterAnimationState state)
    {
        string name = state.ToString();
        System.Text.StringBuilder key = new System.Text.StringBuilder();
        for (int i = 0; i < name.Length; i++)
        {
            if (i > 0 && char.IsUpper(name[i]) && char.IsLower(name[i - 1]))
            {
                key.Append('_');
            }
            key.Append(char.ToLowerInvariant(name[i]));
        }
        return key.ToString();
    }

    /// <summary>
    /// Reads each string as an int ("2|5".Split('|') gives 2 and 5).
    /// </summary>
    public static int[] ParseToIntArray(this string[] strings)
    {
        int[] values = new int[strings.Length];
        for (int i = 0; i < strings.Length; i++)
        {
            values[i] = int.Parse(strings[i].Trim(), System.Globalization.CultureInfo.InvariantCulture);
        }
        return values;
    }

    /// <summary>
    /// Each component brought into [0, modulo): -10 with 360 gives 350.
    /// </summary>
    public static Vector3 Modular(this Vector3 v, float modulo)
    {
        return new Vector3(((v.x % modulo) + modulo) % modulo, ((v.y % modulo) + modulo) % modulo, ((v.z % modulo) + modulo) % modulo);
    }

    static string Precise(float f)
    {
        return f.ToString("R", System.Globalization.CultureInfo.InvariantCulture);
    }
}
