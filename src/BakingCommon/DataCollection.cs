/*
 * Each public Send method maps a game moment to a DataCollectionParam member and a value string,
 * and the private Send then writes one log line with the member's resolved event code. All state
 * is static and lasts for the whole run without being saved. The four public counters are raised
 * by other code, and each matching Send method reports the current value and then sets it back to
 * zero, so every visit reports only its own count. Begin and End pair up by param through
 * eventBeginTimes.
 */
using System.Collections.Generic;
using System.ComponentModel;
using UnityEngine;

/// <summary>
/// The game's analytics events. An event's code is its DataCollectionParam's [Description] (the
/// member's name where it has none); events are written to the log, as the analytics service
/// stands outside this program. Begin/End measure the seconds between them.
/// </summary>
public static class DataCollection
{
    public static int ChangeOrnamentCount;
    public static int CharacterFloatingCount;
    public static int CharacterInviteCount;
    public static int FeedRound;

    private static int enterMenuBookCount;
    /// <summary>
    /// Holds one start time per param. A second Begin before its End overwrites the first start.
    /// </summary>
    private static readonly Dictionary<DataCollectionParam, float> eventBeginTimes = new Dictionary<DataCollectionParam, float>();

    public static void SendEventBegin(DataCollectionParam param)
    {
        // realtimeSinceStartup counts real seconds and ignores Time.timeScale, so pausing the game
        // does not shorten the measured time.
        eventBeginTimes[param] = Time.realtimeSinceStartup;
    }

    public static void SendEventEnd(DataCollectionParam param)
    {
        float beginTime;
        // An End with no matching Begin logs nothing.
        if (eventBeginTimes.TryGetValue(param, out beginTime))
        {
            // Removing the entry makes a second End for the same Begin log nothing.
            eventBeginTimes.Remove(param);
            // Begin at 12.300 and End at 15.456 logs "3.16s", because "0.00" rounds to two
            // decimals.
            Send(param, (Time.realtimeSinceStartup - beginTime).ToString("0.00") + "s");
        }
    }

    public static void SendEnterMenuBookCount()
    {
        // Counts only the calls made in this run. The first and third calls log; the second and
        // every call after the third do not.
        ++enterMenuBookCount;
        if (enterMenuBookCount == 1)
        {
            Send(DataCollectionParam.累计1次进入右上角的菜单, "1");
        }
        else if (enterMenuBookCount == 3)
        {
            Send(DataCollectionParam.累计3次进入右上角的菜单, "3");
        }
    }

    // Which entrance a dessert was chosen from: the recipe book ("menu") or the flying recipe ("push").
    public static void SendEnterDessertsFromMuneCount(DessertType dessertType)
    {
        // Enum arithmetic picks the member that lies (int)dessertType places after 布丁入口选择, so a
        // dessert with value 2 gives the member two values later. Each such value needs a declared
        // member, because GetEventCode finds the field by its name.
        Send(DataCollectionParam.布丁入口选择 + (int)dessertType, "menu");
    }

    public static void SendEnterDessertsFromPushCount(DessertType dessertType)
    {
        Send(DataCollectionParam.布丁入口选择 + (int)dessertType, "push");
    }

    public static void SendStartMakeDessertsCount(DessertType dessertType)
    {
        Send(DataCollectionParam.不同甜品的进入数, dessertType.ToString());
    }

    public static void SendFinishMakeDessertsCount(DessertType dessertType)
    {
        Send(DataCollectionParam.不同甜品的完成数, dessertType.ToString());
    }

    public static void SendUnlockPresent()
    {
        Send(DataCollectionParam.累计获得解锁物品次数, "1");
    }

    public static void SendOrnamentStepCount()
    {
        Send(DataCollectionParam.进入装扮桌椅界面次数, "1");
    }

    public static void SendCharacterStepCount()
    {
        Send(DataCollectionParam.进入邀请小伙伴界面次数, "1");
    }

    public static void SendFeedStepCount()
    {
        Send(DataCollectionParam.进入喂食界面次数, "1");
    }

    public static void SendPresentStepCount()
    {
        Send(DataCollectionParam.进入获得解锁物品界面的次数, "1");
    }

    public static void SendChangeOrnamentCount()
    {
        Send(DataCollectionParam.每次进入装扮桌椅界面成功装扮个数, ChangeOrnamentCount.ToString());
        // The reset follows the send so that the next visit starts from zero.
        ChangeOrnamentCount = 0;
    }

    public static void SendCharacterFloatingCount()
    {
        Send(DataCollectionParam.每次进入邀请小伙伴界面飘的次数, CharacterFloatingCount.ToString());
        CharacterFloatingCount = 0;
    }

    public static void SendCharacterInviteCount()
    {
        Send(DataCollectionParam.每次进入邀请小伙伴界面邀请个数, CharacterInviteCount.ToString());
        CharacterInviteCount = 0;
    }

    public static void SendFeedRound()
    {
        Send(DataCollectionParam.每次进入喂食界面喂食轮数, FeedRound.ToString());
        FeedRound = 0;
    }

    public static string GetEventCode(DataCollectionParam param)
    {
        // Reflection finds the enum field whose name matches the param's name.
        var field = typeof(DataCollectionParam).GetField(param.ToString());
        var attributes = (DescriptionAttribute[])field.GetCustomAttributes(typeof(DescriptionAttribute), false);
        // Returns the first [Description] text, or the member's own name when the field carries no
        // Description attribute.
        return attributes.Length > 0 ? attributes[0].Description : param.ToString();
    }

    private static void Send(DataCollectionParam param, string value)
    {
        // Logs a line of the form "[DataCollection] <code> <member name>: <value>".
        Debug.Log("[DataCollection] " + GetEventCode(param) + " " + param + ": " + value);
    }
}
