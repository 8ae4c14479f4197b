/*
 * Defines analytics parameters as enum members whose names describe the metric, and attaches a
 * code string to most of them through the Description attribute from System.ComponentModel. The
 * enum value selects the metric, and the attribute text is read separately by reflection, so
 * renaming a member does not change its code.
 */
using System.ComponentModel;

public enum DataCollectionParam
{
    [Description("qmhbw001")]
    单次启动时长 = 0,
    [Description("qmhbw002")]
    日启动次数 = 1,
    [Description("qmhbw003")]
    首次点击play键的人数 = 2,
    [Description("qmhbw004")]
    不同甜品的进入数 = 3,
    [Description("qmhbw005")]
    不同甜品的完成数 = 4,
    [Description("qmhbw006")]
    布丁入口选择 = 5,
    [Description("qmhbw007")]
    蛋挞入口选择 = 6,
    [Description("qmhbw008")]
    甜甜圈入口选择 = 7,
    [Description("qmhbw009")]
    曲奇入口选择 = 8,
    [Description("qmhbw010")]
    面包入口选择 = 9,
    [Description("qmhbw011")]
    披萨入口选择 = 10,
    [Description("qmhbw012")]
    蛋糕入口选择 = 11,
    [Description("qmhbw013")]
    累计1次进入右上角的菜单 = 12,
    [Description("qmhbw014")]
    累计3次进入右上角的菜单 = 13,
    [Description("qmhbw015")]
    累计获得解锁物品次数 = 14,
    [Description("qmhbw016")]
    每次进入装扮桌椅界面成功装扮个数 = 15,
    [Description("qmhbw017")]
    每次进入邀请小伙伴界面飘的次数 = 16,
    [Description("qmhbw018")]
    每次进入邀请小伙伴界面邀请个数 = 17,
    [Description("qmhbw019")]
    每次进入喂食界面喂食轮数 = 18,
    [Description("qmhbw020")]
    进入装扮桌椅界面次数 = 19,
    [Description("qmhbw021")]
    进入邀请小伙伴界面次数 = 20,
    [Description("qmhbw022")]
    进入喂食界面次数 = 21,
    [Description("qmhbw023")]
    进入获得解锁物品界面的次数 = 22,
    [Description("qmhbw024")]
    播放开场动画次数 = 23,
    [Description("qmhbw025")]
    完整看完开场动画次数 = 24,
    /// <summary>
    /// Values 25 to 29 have no Description, so reflection finds no code string for them.
    /// </summary>
    制作环节时长 = 25,
    花园场景时长 = 26,
    装扮 = 27,
    选小动物 = 28,
    喂食 = 29,
}
