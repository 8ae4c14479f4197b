/*
 * Every setter calls PlayerPrefs.Save at once, so each change is written to storage as soon as it
 * is made. Dessert unlocks are kept as a single string with one '0' or '1' per DessertType index.
 * Each of the six dessert groups has its own "level|count" key: the Increment methods raise the
 * count, and the Clear methods add the count into the level and set the count back to zero.
 * InitPlayerPrefs writes the defaults, and the getters fall back to their own defaults when a key
 * is missing.
 */
using System;
using System.Text;
using UnityEngine;

/// <summary>
/// The game's saved progress, kept in PlayerPrefs: which desserts are unlocked, the dessert whose
/// unlock waits to be shown, the last pushed dessert, scene enter counts, and per dessert the
/// present status "unlockLevel|incrementCount" (items unlocked and shown | presents won since).
/// </summary>
public static class PlayerPrefsManager
{
    private const string DessertUnlockStatusKey = "DessertUnlockStatus";
    private const string UnlockDessertKey = "UnlockDessert";
    private const string LastPushedDessertKey = "LastPushedDessert";
    private const string KitchenSceneEnterCountKey = "KitchenSceneEnterCount";
    private const string GardenSceneEnterCountKey = "GardenSceneEnterCount";
    private const string GardenPartySceneEnterCountKey = "GardenPartySceneEnterCount";
    private const string EggTartAndPuddingUnlockStatusKey = "EggTartAndPuddingUnlockStatus";
    private const string DonutUnlockStatusKey = "DonutUnlockStatus";
    private const string CookieUnlockStatusKey = "CookieUnlockStatus";
    private const string BreadUnlockStatusKey = "BreadUnlockStatus";
    private const string PizzaUnlockStatusKey = "PizzaUnlockStatus";
    private const string CakeUnlockStatusKey = "CakeUnlockStatus";
    /// <summary>
    /// Starting present status: one level unlocked and nothing waiting to be shown.
    /// </summary>
    private const string InitialUnlockStatus = "1|0";

    /// <summary>
    /// The group keys in the order that InitPlayerPrefs fills them and GetPlayerPrefsStats prints
    /// them.
    /// </summary>
    private static readonly string[] UnlockStatusKeys =
    {
        EggTartAndPuddingUnlockStatusKey, DonutUnlockStatusKey, CookieUnlockStatusKey,
        BreadUnlockStatusKey, PizzaUnlockStatusKey, CakeUnlockStatusKey,
    };

    /// <summary>
    /// First-run defaults; values already saved are kept. Pudding and egg tart start unlocked.
    /// </summary>
    public static void InitPlayerPrefs()
    {
        // Written only when the key is absent, so saved unlocks are never reset. The array has one
        // slot for each DessertType member.
        if (!PlayerPrefs.HasKey(DessertUnlockStatusKey))
        {
            // The length is fixed at the first write. If DessertType later gains members, the
            // saved string stays at its old length.
            var status = new bool[Enum.GetNames(typeof(DessertType)).Length];
            status[(int)DessertType.Pudding] = true;
            status[(int)DessertType.EggTart] = true;
            SetDessertUnlockStatus(status);
        }
        if (!PlayerPrefs.HasKey(UnlockDessertKey))
        {
            // -1 means that no unlock is waiting to be shown.
            PlayerPrefs.SetInt(UnlockDessertKey, -1);
        }
        if (!PlayerPrefs.HasKey(LastPushedDessertKey))
        {
            PlayerPrefs.SetInt(LastPushedDessertKey, -1);
        }
        // Each key is checked on its own, so a key that is missing gets "1|0" while the others
        // keep their saved values.
        foreach (var key in UnlockStatusKeys)
        {
            if (!PlayerPrefs.HasKey(key))
            {
                PlayerPrefs.SetString(key, InitialUnlockStatus);
            }
        }
        // One Save covers every default set above.
        PlayerPrefs.Save();
    }

    public static bool[] GetDessertUnlockStatus()
    {
        // A missing key reads as "", which gives an empty array.
        string saved = PlayerPrefs.GetString(DessertUnlockStatusKey, "");
        // The array length comes from the saved string, not from DessertType.
        var status = new bool[saved.Length];
        for (int i = 0; i < saved.Length; i++)
        {
            // Any character other than '1' reads as locked; "1100" gives true, true, false, false.
            status[i] = saved[i] == '1';
        }
        return status;
    }

    public static void SetDessertUnlockStatus(bool[] status)
    {
        var saved = new StringBuilder();
        foreach (bool unlocked in status)
        {
            // Index i of the array becomes character i of the saved string.
            saved.Append(unlocked ? '1' : '0');
        }
        PlayerPrefs.SetString(DessertUnlockStatusKey, saved.ToString());
        PlayerPrefs.Save();
    }

    /// <summary>
    /// The dessert whose unlock the kitchen shows on its next start; -1 when none.
    /// </summary>
    public static int GetUnlockDessertIndex()
    {
        return PlayerPrefs.GetInt(UnlockDessertKey, -1);
    }

    public static void SetUnlockDessert(int dessertIndex)
    {
        // Any int is stored as given, with no range check.
        PlayerPrefs.SetInt(UnlockDessertKey, dessertIndex);
        PlayerPrefs.Save();
    }

    public static int GetLastPushedDessert()
    {
        return PlayerPrefs.GetInt(LastPushedDessertKey, -1);
    }

    public static void SetLastPushDessert(DessertType dessertType)
    {
        // The dessert is stored by its enum value, which GetLastPushedDessert returns as an int.
        PlayerPrefs.SetInt(LastPushedDessertKey, (int)dessertType);
        PlayerPrefs.Save();
    }

    public static int GetKitchenSceneEnterCount()
    {
        return PlayerPrefs.GetInt(KitchenSceneEnterCountKey, 0);
    }

    public static void IncrementKitchenSceneEnterCount()
    {
        Increment(KitchenSceneEnterCountKey);
    }

    public static int GetGardenSceneEnterCount()
    {
        return PlayerPrefs.GetInt(GardenSceneEnterCountKey, 0);
    }

    public static void IncrementGardenSceneEnterCount()
    {
        Increment(GardenSceneEnterCountKey);
    }

    public static void IncrementGardenPartySceneEnterCount()
    {
        Increment(GardenPartySceneEnterCountKey);
    }

    /// <summary>
    /// These return the raw "level|count" string, or "1|0" when the key is missing; reading never
    /// writes the default.
    /// </summary>
    public static string GetEggTartAndPuddingUnlockStatus() { return GetUnlockStatus(EggTartAndPuddingUnlockStatusKey); }
    public static string GetDonutUnlockStatus() { return GetUnlockStatus(DonutUnlockStatusKey); }
    public static string GetCookieUnlockStatus() { return GetUnlockStatus(CookieUnlockStatusKey); }
    public static string GetBreadUnlockStatus() { return GetUnlockStatus(BreadUnlockStatusKey); }
    public static string GetPizzaUnlockStatus() { return GetUnlockStatus(PizzaUnlockStatusKey); }
    public static string GetCakeUnlockStatus() { return GetUnlockStatus(CakeUnlockStatusKey); }

    public static void IncrementEggTartAndPuddingUnlockStatus() { IncrementUnlockStatus(EggTartAndPuddingUnlockStatusKey); }
    public static void IncrementDonutUnlockStatus() { IncrementUnlockStatus(DonutUnlockStatusKey); }
    public static void IncrementCookieUnlockStatus() { IncrementUnlockStatus(CookieUnlockStatusKey); }
    public static void IncrementBreadUnlockStatus() { IncrementUnlockStatus(BreadUnlockStatusKey); }
    public static void IncrementPizzaUnlockStatus() { IncrementUnlockStatus(PizzaUnlockStatusKey); }
    public static void IncrementCakeUnlockStatus() { IncrementUnlockStatus(CakeUnlockStatusKey); }

    public static void ClearEggTartAndPuddingUnlockStatus() { ClearUnlockStatus(EggTartAndPuddingUnlockStatusKey); }
    public static void ClearDonutUnlockStatus() { ClearUnlockStatus(DonutUnlockStatusKey); }
    public static void ClearCookieUnlockStatus() { ClearUnlockStatus(CookieUnlockStatusKey); }
    public static void ClearBreadUnlockStatus() { ClearUnlockStatus(BreadUnlockStatusKey); }
    public static void ClearPizzaUnlockStatus() { ClearUnlockStatus(PizzaUnlockStatusKey); }
    public static void ClearCakeUnlockStatus() { ClearUnlockStatus(CakeUnlockStatusKey); }

    /// <summary>
    /// Builds one "key = value" line per key for display. The dessert string is shown raw, and
    /// group keys that are missing show "1|0".
    /// </summary>
    public static string GetPlayerPrefsStats()
    {
        var stats = new StringBuilder();
        stats.AppendLine(DessertUnlockStatusKey + " = " + PlayerPrefs.GetString(DessertUnlockStatusKey, ""));
        stats.AppendLine(UnlockDessertKey + " = " + GetUnlockDessertIndex());
        stats.AppendLine(LastPushedDessertKey + " = " + GetLastPushedDessert());
        stats.AppendLine(KitchenSceneEnterCountKey + " = " + GetKitchenSceneEnterCount());
        stats.AppendLine(GardenSceneEnterCountKey + " = " + GetGardenSceneEnterCount());
        stats.AppendLine(GardenPartySceneEnterCountKey + " = " + PlayerPrefs.GetInt(GardenPartySceneEnterCountKey, 0));
        foreach (var key in UnlockStatusKeys)
        {
            stats.AppendLine(key + " = " + GetUnlockStatus(key));
        }
        return stats.ToString();
    }

    private static void Increment(string key)
    {
        // A missing key counts from 0, so the first call stores 1.
        PlayerPrefs.SetInt(key, PlayerPrefs.GetInt(key, 0) + 1);
        PlayerPrefs.Save();
    }

    private static string GetUnlockStatus(string key)
    {
        return PlayerPrefs.GetString(key, InitialUnlockStatus);
    }

    private static int[] ParseUnlockStatus(string key)
    {
        // The saved value must be two integers joined by '|'. Without a '|', values[1] is out of
        // range, and a part that is not a number makes int.Parse throw.
        string[] values = GetUnlockStatus(key).Split('|');
        // int.Parse uses the current culture, while Extensions.ParseToIntArray uses the invariant
        // culture.
        return new[] { int.Parse(values[0]), int.Parse(values[1]) };
    }

    // A present won: one more item waits to be shown unlocked.
    private static void IncrementUnlockStatus(string key)
    {
        int[] status = ParseUnlockStatus(key);
        // "2|1" becomes "2|2": the level stays and one more present waits.
        PlayerPrefs.SetString(key, status[0] + "|" + (status[1] + 1));
        PlayerPrefs.Save();
    }

    // The waiting items have been shown: they join the unlocked level.
    private static void ClearUnlockStatus(string key)
    {
        int[] status = ParseUnlockStatus(key);
        // "2|3" becomes "5|0": the three waiting items join the level.
        PlayerPrefs.SetString(key, (status[0] + status[1]) + "|0");
        PlayerPrefs.Save();
    }
}
