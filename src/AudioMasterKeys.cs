/// <summary>
/// Lookup keys for sound and voice clips. Each member name is the clip id, with the prefix letter
/// or underscore, and each value is the base path plus that id.
/// </summary>
public class AudioMasterKeys
{
    /// <summary>
    /// Keys are not built from BASE_PATH. Each one is a full literal string, so editing BASE_PATH
    /// does not change any key. For example, BASE_PATH + "03001" gives the same text as _03001. The
    /// keys are listed in no numeric order.
    /// </summary>
    public class Sound
    {
        /// <summary>
        /// Because these are const, other assemblies copy the values in when they compile. A
        /// changed value reaches them only after they are rebuilt.
        /// </summary>
        public const string BASE_PATH = "am://sound/";
        /// <summary>
        /// 游戏通用音效_碎片
        /// </summary>
        public const string _03001 = "am://sound/03001";
        /// <summary>
        /// 游戏通用音效_主界面台词
        /// </summary>
        public const string _03002 = "am://sound/03002";
        /// <summary>
        /// 游戏通用音效_庆祝
        /// </summary>
        public const string _03003 = "am://sound/03003";
        /// <summary>
        /// 游戏通用音效_结算
        /// </summary>
        public const string _03004 = "am://sound/03004";
        /// <summary>
        /// 游戏通用音效_新的奖杯
        /// </summary>
        public const string _03005_1 = "am://sound/03005_1";
        /// <summary>
        /// 游戏通用音效_神秘物品
        /// </summary>
        public const string _03005_2 = "am://sound/03005_2";
        /// <summary>
        /// 游戏通用音效_新的装饰
        /// </summary>
        public const string _03005_3 = "am://sound/03005_3";
        /// <summary>
        /// 游戏通用音效_宝箱解锁
        /// </summary>
        public const string _03006 = "am://sound/03006";
        /// <summary>
        /// 游戏通用音效_收集
        /// </summary>
        public const string _03007 = "am://sound/03007";
        /// <summary>
        /// 游戏通用音效_扑满_通用奖励
        /// </summary>
        public const string _03008 = "am://sound/03008";
        /// <summary>
        /// 游戏通用音效_扑满_烦躁（按钮）
        /// </summary>
        public const string _03009 = "am://sound/03009";
        /// <summary>
        /// 游戏通用音效_扑满_不舍得玩（烦躁阶段点）
        /// </summary>
        public const string _03010 = "am://sound/03010";
        /// <summary>
        /// 游戏通用音效_扑满_点击松鼠（按钮）
        /// </summary>
        public const string _03011 = "am://sound/03011";
        /// <summary>
        /// 游戏通用音效_扑满_我也想玩（背景）
        /// </summary>
        public const string _03012 = "am://sound/03012";
        /// <summary>
        /// 游戏通用音效_扑满_装进口袋
        /// </summary>
        public const string _03013 = "am://sound/03013";
        /// <summary>
        /// 游戏通用音效_扑满_购买成功
        /// </summary>
        public const string _06002 = "am://sound/06002";
        /// <summary>
        /// 游戏通用音效_按钮点击音效（正面按钮）
        /// </summary>
        public const string _03014 = "am://sound/03014";
        /// <summary>
        /// 游戏通用音效_按钮点击音效（反面按钮）
        /// </summary>
        public const string _03015 = "am://sound/03015";
        /// <summary>
        /// 游戏通用音效_傻傻的常规演出
        /// </summary>
        public const string _03016 = "am://sound/03016";
        /// <summary>
        /// 游戏通用音效_傻傻的常规演出 积极
        /// </summary>
        public const string _03017 = "am://sound/03017";
        /// <summary>
        /// 游戏通用音效_气球+1（设置气球）
        /// </summary>
        public const string _03018_1 = "am://sound/03018_1";
        /// <summary>
        /// 游戏通用音效_气球-1（设置气球）
        /// </summary>
        public const string _03018_2 = "am://sound/03018_2";
        /// <summary>
        /// 游戏通用音效_道具购买时的数字滚动音（在切换兔子数量和切换道具库存时，数字滚动的音效）
        /// </summary>
        public const string _03019 = "am://sound/03019";
        /// <summary>
        /// 游戏通用音效_兔子动画
        /// </summary>
        public const string _03020 = "am://sound/03020";
        /// <summary>
        /// 游戏通用音效_提示（提示对话框）
        /// </summary>
        public const string _03021 = "am://sound/03021";
        /// <summary>
        /// 游戏通用音效_分享按钮弹出
        /// </summary>
        public const string _03022 = "am://sound/03022";
        /// <summary>
        /// 游戏通用音效_装饰拼图领取
        /// </summary>
        public const string _03023 = "am://sound/03023";
        /// <summary>
        /// 游戏通用音效_点击观看视频获取奖励
        /// </summary>
        public const string _03024 = "am://sound/03024";
        /// <summary>
        /// 游戏通用音效_木头雕梓板开场音效
        /// </summary>
        public const string _03025 = "am://sound/03025";
        /// <summary>
        /// 游戏通用音效_五角星滚动
        /// </summary>
        public const string _03026 = "am://sound/03026";
        /// <summary>
        /// 游戏通用音效_信池达成_滚动
        /// </summary>
        public const string _03027_1 = "am://sound/03027_1";
        /// <summary>
        /// 游戏通用音效_信池达成_动画效果
        /// </summary>
        public const string _03027_2 = "am://sound/03027_2";
        /// <summary>
        /// 游戏通用音效_提示音效（泡泡）
        /// </summary>
        public const string _03028 = "am://sound/03028";
        /// <summary>
        /// 游戏通用音效_选择国家（配音）
        /// </summary>
        public const string _03029 = "am://sound/03029";
        /// <summary>
        /// 游戏通用音效_选择国家（水波纹）
        /// </summary>
        public const string _03030 = "am://sound/03030";
        /// <summary>
        /// 游戏通用音效_选择星球（机械音）_1
        /// </summary>
        public const string _03031 = "am://sound/03031";
        /// <summary>
        /// 游戏通用音效_选择星球（机械音）_2
        /// </summary>
        public const string _03032 = "am://sound/03032";
        /// <summary>
        /// 游戏通用音效_选择星球（机械音）_3
        /// </summary>
        public const string _03033 = "am://sound/03033";
        /// <summary>
        /// 游戏通用音效_选择星球（机械音）_4
        /// </summary>
        public const string _03034 = "am://sound/03034";
        /// <summary>
        /// 游戏通用音效_选择星球（机械音）_5
        /// </summary>
        public const string _03035 = "am://sound/03035";
        /// <summary>
        /// 游戏通用音效_金房子砸夹子
        /// </summary>
        public const string _03036 = "am://sound/03036";
        /// <summary>
        /// 游戏通用音效_收集小组件 金房子小组件
        /// </summary>
        public const string _02008 = "am://sound/02008";
        /// <summary>
        /// 游戏通用音效_弹出小组件
        /// </summary>
        public const string _03040 = "am://sound/03040";
        /// <summary>
        /// 游戏通用音效_身体按钮点击音效（正面按钮）
        /// </summary>
        public const string _03037 = "am://sound/03037";
        /// <summary>
        /// 游戏通用音效_身体按钮点击音效（反面按钮）
        /// </summary>
        public const string _03038 = "am://sound/03038";
        /// <summary>
        /// 游戏通用音效_半银色食物消融
        /// </summary>
        public const string _03039 = "am://sound/03039";
        /// <summary>
        /// /甜品语水冰箱magbby_卖价格兔子
        /// </summary>
        public const string _04001 = "am://sound/04001";
        /// <summary>
        /// 甜品语水冰箱magbby_买价格兔子
        /// </summary>
        public const string _04002 = "am://sound/04002";
        /// <summary>
        /// 甜品语水冰箱magbby_制作界面切换
        /// </summary>
        public const string _04003 = "am://sound/04003";
        /// <summary>
        /// 甜品语水冰箱magbby_选品界面切换烹饪
        /// </summary>
        public const string _04004 = "am://sound/04004";
        /// <summary>
        /// 甜品语水冰箱magbby_图标挤压
        /// </summary>
        public const string _04005 = "am://sound/04005";
        /// <summary>
        /// 甜品语水冰箱magbby_进菜兔子
        /// </summary>
        public const string _04006 = "am://sound/04006";
        /// <summary>
        /// 甜品语水冰箱magbby_叉子插入
        /// </summary>
        public const string _04007 = "am://sound/04007";
        /// <summary>
        /// 甜品语水冰箱magbby_给客户切蛋糕
        /// </summary>
        public const string _04008 = "am://sound/04008";
        /// <summary>
        /// 甜品语水冰箱magbby_食物抹酱
        /// </summary>
        public const string _04009 = "am://sound/04009";
        /// <summary>
        /// 甜品语水冰箱magbby_橙子饮料
        /// </summary>
        public const string _04010 = "am://sound/04010";
        /// <summary>
        /// 甜品语水冰箱magbby_布朗尼击打
        /// </summary>
        public const string _04011 = "am://sound/04011";
        /// <summary>
        /// 甜品语水冰箱magbby_布朗尼动态触发
        /// </summary>
        public const string _04012 = "am://sound/04012";
        /// <summary>
        /// bunia_漫步背景音乐
        /// </summary>
        public const string _02001 = "am://sound/02001";
        /// <summary>
        /// bunia_转场
        /// </summary>
        public const string _02002 = "am://sound/02002";
        /// <summary>
        /// bunia_拍照
        /// </summary>
        public const string _02003 = "am://sound/02003";
        /// <summary>
        /// bunia_放大镜动画
        /// </summary>
        public const string _02004 = "am://sound/02004";
        /// <summary>
        /// bunia_陷阱触发
        /// </summary>
        public const string _02005 = "am://sound/02005";
        /// <summary>
        /// bunia_惊悚开门
        /// </summary>
        public const string _02006 = "am://sound/02006";
        /// <summary>
        /// bunia_冲刺音效
        /// </summary>
        public const string _02007 = "am://sound/02007";
        /// <summary>
        /// 照片来了
        /// </summary>
        public const string _02018 = "am://sound/02018";
        /// <summary>
        /// bunia_风铃动画
        /// </summary>
        public const string _02009 = "am://sound/02009";
        /// <summary>
        /// bunia_相册开启动效
        /// </summary>
        public const string _02010 = "am://sound/02010";
        /// <summary>
        /// bunia_小波音效
        /// </summary>
        public const string _02011 = "am://sound/02011";
        /// <summary>
        /// bunia_主题挑战通关
        /// </summary>
        public const string _02012 = "am://sound/02012";
        /// <summary>
        /// bunia_宝箱奖励
        /// </summary>
        public const string _02013 = "am://sound/02013";
        /// <summary>
        /// bunia_返回花园落灰
        /// </summary>
        public const string _02014 = "am://sound/02014";
        /// <summary>
        /// bunia_滑翔伞
        /// </summary>
        public const string _02015 = "am://sound/02015";
        /// <summary>
        /// bunia_白胖走路循环
        /// </summary>
        public const string _02016 = "am://sound/02016";
        /// <summary>
        /// bunia_咕噜噜按摩床动画
        /// </summary>
        public const string _02017 = "am://sound/02017";
        /// <summary>
        /// 游戏通用音效_弹出窗口-随机木头
        /// </summary>
        public const string _02021 = "am://sound/02021";
        /// <summary>
        /// 游戏通用音效_照片数量超限提示
        /// </summary>
        public const string _10008 = "am://sound/10008";
        /// <summary>
        /// toto 冰粥气泡
        /// </summary>
        public const string _02019 = "am://sound/02019";
        /// <summary>
        /// toto砸门
        /// </summary>
        public const string _02020 = "am://sound/02020";
        /// <summary>
        /// 游戏通用音效_弹出窗口-风车
        /// </summary>
        public const string _02022 = "am://sound/02022";
        /// <summary>
        /// 游戏通用音效_兔子细胞成长
        /// </summary>
        public const string _11001 = "am://sound/11001";
        /// <summary>
        /// 字母擦擦increbbleABC_主背景音乐
        /// </summary>
        public const string _05001 = "am://sound/05001";
        /// <summary>
        /// 字母擦擦increbbleABC_主要字母feedback
        /// </summary>
        public const string _05002 = "am://sound/05002";
        /// <summary>
        /// 字母擦擦increbbleABC_主要字母Z feedback
        /// </summary>
        public const string _05003 = "am://sound/05003";
        /// <summary>
        /// 字母擦擦increbbleABC_手查看动画
        /// </summary>
        public const string _05004 = "am://sound/05004";
        /// <summary>
        /// 字母擦擦increbbleABC_进度瓶上冒气泡时，调节碰撞体
        /// </summary>
        public const string _05005 = "am://sound/05005";
        /// <summary>
        /// 字母擦擦increbbleABC_跳绳播放音效
        /// </summary>
        public const string _05006 = "am://sound/05006";
        /// <summary>
        /// 字母擦擦increbbleABC_跳绳-无绳子
        /// </summary>
        public const string _05007 = "am://sound/05007";
        /// <summary>
        /// 字母擦擦increbbleABC_字母追波音效，到最大次数
        /// </summary>
        public const string _05008 = "am://sound/05008";
        /// <summary>
        /// 字母擦擦increbbleABC_字母追波音效
        /// </summary>
        public const string _05009 = "am://sound/05009";
        /// <summary>
        /// 字母擦擦increbbleABC_奖励资源全部播放完之后bobo播放的话
        /// </summary>
        public const string _05016 = "am://sound/05016";
        /// <summary>
        /// 字母擦擦increbbleABC_随机宝箱动画
        /// </summary>
        public const string _05010 = "am://sound/05010";
        /// <summary>
        /// 字母擦擦increbbleABC_宝箱钥匙扫描
        /// </summary>
        public const string _05011 = "am://sound/05011";
        /// <summary>
        /// 字母擦擦increbbleABC_宝箱打开
        /// </summary>
        public const string _05012 = "am://sound/05012";
        /// <summary>
        /// 字母擦擦increbbleABC_宝箱星星飞入
        /// </summary>
        public const string _05013 = "am://sound/05013";
        /// <summary>
        /// 字母擦擦increbbleABC_砸宝物箱子
        /// </summary>
        public const string _05014 = "am://sound/05014";
        /// <summary>
        /// 字母擦擦increbbleABC_藏宝洞触发旋风,气泡激活音效
        /// </summary>
        public const string _05015_1 = "am://sound/05015_1";
        /// <summary>
        /// 字母擦擦increbbleABC_藏宝洞触发旋风,蜗牛停止
        /// </summary>
        public const string _05015_2 = "am://sound/05015_2";
        /// <summary>
        /// 字母擦擦incribbleABC_运送食物气泡音效
        /// </summary>
        public const string _08011 = "am://sound/08011";
        /// <summary>
        /// 字母擦擦increbbleABC_拿起到松开
        /// </summary>
        public const string _05017_1 = "am://sound/05017_1";
        /// <summary>
        /// 字母擦擦increbbleABC_拿起宝箱钥匙
        /// </summary>
        public const string _05017_2 = "am://sound/05017_2";
        /// <summary>
        /// 字母擦擦incribbleABC_蜗牛引导皮影bobo
        /// </summary>
        public const string _08012 = "am://sound/08012";
        /// <summary>
        /// 字母擦擦incribbleABC_运送食物轨迹点结束时bobo音效
        /// </summary>
        public const string _05018 = "am://sound/05018";
        /// <summary>
        /// 音效通用_滑滑梯音效
        /// </summary>
        public const string _06001 = "am://sound/06001";
        /// <summary>
        /// 音效通用_布丁动画
        /// </summary>
        public const string _06003 = "am://sound/06003";
        /// <summary>
        /// 食物匹配配和配magbby_角色动作音效
        /// </summary>
        public const string _07001 = "am://sound/07001";
        /// <summary>
        /// 食物匹配配和配magbby_飞过来的道具
        /// </summary>
        public const string _07002 = "am://sound/07002";
        /// <summary>
        /// 食物匹配配和配magbby_触发烤蛋糕吐出来的泡泡
        /// </summary>
        public const string _07003 = "am://sound/07003";
        /// <summary>
        /// 食物匹配配和配magbby_触发土豆+西兰花切换
        /// </summary>
        public const string _07004 = "am://sound/07004";
        /// <summary>
        /// 食物匹配配和配magbby_匹配成功的泡泡
        /// </summary>
        public const string _07005 = "am://sound/07005";
        /// <summary>
        /// 音效通用_电视出现
        /// </summary>
        public const string _08001 = "am://sound/08001";
        /// <summary>
        /// 音效通用_左右派发食物，丢钱飞机，字母追波
        /// </summary>
        public const string _08003 = "am://sound/08003";
        /// <summary>
        /// 音效通用_火箭点火
        /// </summary>
        public const string _08004 = "am://sound/08004";
        /// <summary>
        /// 音效通用_酸奶出现
        /// </summary>
        public const string _08005 = "am://sound/08005";
        /// <summary>
        /// 音效通用_泪滴出现
        /// </summary>
        public const string _08006 = "am://sound/08006";
        /// <summary>
        /// 音效通用_火箭放大
        /// </summary>
        public const string _08007 = "am://sound/08007";
        /// <summary>
        /// 音效通用_上飞出现道具
        /// </summary>
        public const string _08008 = "am://sound/08008";
        /// <summary>
        /// 音效通用_左右飞出现道具 uu云洞
        /// </summary>
        public const string _08009 = "am://sound/08009";
        /// <summary>
        /// 音效通用_钉动效果
        /// </summary>
        public const string _08010 = "am://sound/08010";
        /// <summary>
        /// 音效通用_匹配漂浮lumu结束
        /// </summary>
        public const string _08013 = "am://sound/08013";
        /// <summary>
        /// 音效通用_皮皮龙状态
        /// </summary>
        public const string _08014 = "am://sound/08014";
        /// <summary>
        /// 音效通用_酸奶出现2
        /// </summary>
        public const string _08015 = "am://sound/08015";
        /// <summary>
        /// 食物匹配配和配magbby_倾盆大雨
        /// </summary>
        public const string _09004 = "am://sound/09004";
        /// <summary>
        /// 食物匹配配和配magbby_盛装舞会
        /// </summary>
        public const string _09001 = "am://sound/09001";
        /// <summary>
        /// 食物匹配配和配magbby_激萌挑战（通用音效）
        /// </summary>
        public const string _09002_1 = "am://sound/09002_1";
        /// <summary>
        /// 食物匹配配和配magbby_激萌挑战（静音呼吸灯）
        /// </summary>
        public const string _09002_2 = "am://sound/09002_2";
        /// <summary>
        /// 食物匹配配和配magbby_唐老鸭食物匹配音效
        /// </summary>
        public const string _09003 = "am://sound/09003";
        /// <summary>
        /// 食物匹配配和配magbby_六鱼道具演出
        /// </summary>
        public const string _09005 = "am://sound/09005";
        /// <summary>
        /// 撕纸increbbleABC_撕纸图下滑
        /// </summary>
        public const string _01001_1 = "am://sound/01001_1";
        /// <summary>
        /// 撕纸increbbleABC_撕纸页面切换
        /// </summary>
        public const string _01002_1 = "am://sound/01002_1";
        /// <summary>
        /// 撕纸increbbleABC_撕纸留关卡界面
        /// </summary>
        public const string _01002_2 = "am://sound/01002_2";
        /// <summary>
        /// 撕纸increbbleABC_撕纸全部完成
        /// </summary>
        public const string _01002_3 = "am://sound/01002_3";
        /// <summary>
        /// 游戏通用音效_过关铃声
        /// </summary>
        public const string _10001 = "am://sound/10001";
        /// <summary>
        /// 游戏通用音效_道具听写未通关
        /// </summary>
        public const string _10002 = "am://sound/10002";
        /// <summary>
        /// 游戏通用音效_奖励翻牌
        /// </summary>
        public const string _10003 = "am://sound/10003";
        /// <summary>
        /// 游戏通用音效_道具飞行
        /// </summary>
        public const string _10004 = "am://sound/10004";
        /// <summary>
        /// 游戏通用音效_皮影熊
        /// </summary>
        public const string _10005 = "am://sound/10005";
        /// <summary>
        /// 游戏通用音效_皮影熊首次引导
        /// </summary>
        public const string _10006 = "am://sound/10006";
        /// <summary>
        /// 游戏通用音效_皮影熊转圈
        /// </summary>
        public const string _10007 = "am://sound/10007";
        /// <summary>
        /// 游戏通用音效_续杯、场景过渡时音效
        /// </summary>
        public const string _10009 = "am://sound/10009";
        /// <summary>
        /// 游戏通用音效_设备摇晃1
        /// </summary>
        public const string _10010 = "am://sound/10010";
        /// <summary>
        /// 游戏通用音效_设备摇晃2
        /// </summary>
        public const string _10011 = "am://sound/10011";
        /// <summary>
        /// 游戏通用音效_设备摇晃3
        /// </summary>
        public const string _10012 = "am://sound/10012";
        /// <summary>
        /// 游戏通用音效_木头响声1-3
        /// </summary>
        public const string _10013_1 = "am://sound/10013_1";
        /// <summary>
        /// 游戏通用音效_木头响声2-3
        /// </summary>
        public const string _10013_2 = "am://sound/10013_2";
        /// <summary>
        /// 游戏通用音效_木头响声3-3
        /// </summary>
        public const string _10013_3 = "am://sound/10013_3";
        /// <summary>
        /// 游戏通用音效_木头响声通用
        /// </summary>
        public const string _10013_4 = "am://sound/10013_4";
        /// <summary>
        /// 游戏通用音效_按钮音效
        /// </summary>
        public const string _10014 = "am://sound/10014";
        /// <summary>
        /// 游戏通用音效_odd-one-out_视频开局界面
        /// </summary>
        public const string _10013_5 = "am://sound/10013_5";
        /// <summary>
        /// 游戏通用音效_隐藏场景间隔播放背景音乐
        /// </summary>
        public const string _10082 = "am://sound/10082";
        /// <summary>
        /// 游戏通用音效_短视频播报 秒播台词 背景  背景音乐  叮铛铛_完整背景
        /// </summary>
        public const string _10083 = "am://sound/10083";
        /// <summary>
        /// 角色动作火柴人_挥手
        /// </summary>
        public const string _01003 = "am://sound/01003";
        /// <summary>
        /// 角色动作火柴人_开心跳跃
        /// </summary>
        public const string _01004 = "am://sound/01004";
        /// <summary>
        /// 角色动作火柴人_快速行走
        /// </summary>
        public const string _01005 = "am://sound/01005";
        /// <summary>
        /// 角色动作火柴人_开心地欢呼雀跃
        /// </summary>
        public const string _01006 = "am://sound/01006";
        /// <summary>
        /// 角色动作火柴人_醒
        /// </summary>
        public const string _01007 = "am://sound/01007";
        /// <summary>
        /// 角色动作_通用
        /// </summary>
        public const string 角色动作 = "am://sound/角色动作";
        /// <summary>
        /// 游戏通用音编_斗鸡
        /// </summary>
        public const string _10015 = "am://sound/10015";
        /// <summary>
        /// 游戏通用音效_火箭起飞声
        /// </summary>
        public const string _10016 = "am://sound/10016";
        /// <summary>
        /// 游戏通用音效_礼物脱落
        /// </summary>
        public const string _10017 = "am://sound/10017";
        /// <summary>
        /// 游戏通用音编_超大火柴棍_头顶星星
        /// </summary>
        public const string _10018 = "am://sound/10018";
        /// <summary>
        /// 游戏通用音编_借助图钉滑行
        /// </summary>
        public const string _10019 = "am://sound/10019";
        /// <summary>
        /// 游戏通用音编_石膏关节部分打开
        /// </summary>
        public const string _10020 = "am://sound/10020";
        /// <summary>
        /// 游戏通用音编_打开收集罐子
        /// </summary>
        public const string _10021 = "am://sound/10021";
        /// <summary>
        /// 游戏通用音编_电线蛋糕通电
        /// </summary>
        public const string _10022 = "am://sound/10022";
        /// <summary>
        /// 游戏通用音编_电线蛋糕发光
        /// </summary>
        public const string _10023 = "am://sound/10023";
        /// <summary>
        /// 游戏通用音编_气泡出现
        /// </summary>
        public const string _10024 = "am://sound/10024";
        /// <summary>
        /// 游戏通用音效_皮影熊旋风qiqi推送物体
        /// </summary>
        public const string _10025 = "am://sound/10025";
        /// <summary>
        /// 游戏通用音效_石膏关节部分_3
        /// </summary>
        public const string _10026 = "am://sound/10026";
        /// <summary>
        /// 游戏通用音效_石膏关节粘贴动画
        /// </summary>
        public const string _10027 = "am://sound/10027";
        /// <summary>
        /// 游戏通用音编_又大又圆的气泡
        /// </summary>
        public const string _10028 = "am://sound/10028";
        /// <summary>
        /// 游戏通用音效_礼物睁眼
        /// </summary>
        public const string _10029 = "am://sound/10029";
        /// <summary>
        /// 游戏通用音编_蝴蝶礼物展开动画
        /// </summary>
        public const string _10030 = "am://sound/10030";
        /// <summary>
        /// 游戏通用音编_礼物小鸡挣脱
        /// </summary>
        public const string _10031 = "am://sound/10031";
        /// <summary>
        /// 游戏通用音编_礼物小鸡咯咯叫
        /// </summary>
        public const string _10032 = "am://sound/10032";
        /// <summary>
        /// 游戏通用音编_玩偶跳出来+气泡
        /// </summary>
        public const string _10033 = "am://sound/10033";
        /// <summary>
        /// 游戏通用音编_玩偶跳出来
        /// </summary>
        public const string _10034 = "am://sound/10034";
        /// <summary>
        /// 游戏通用音编_玩偶停顿前的音效
        /// </summary>
        public const string _10035 = "am://sound/10035";
        /// <summary>
        /// 游戏通用音编_礼物助力飞碟飞起来
        /// </summary>
        public const string _10036 = "am://sound/10036";
        /// <summary>
        /// 游戏通用音编_电池礼物飞到黑洞
        /// </summary>
        public const string _10037 = "am://sound/10037";
        /// <summary>
        /// 游戏通用音编_电池黑洞
        /// </summary>
        public const string _10038 = "am://sound/10038";
        /// <summary>
        /// 游戏通用音效_皮影熊移动
        /// </summary>
        public const string _10039 = "am://sound/10039";
        /// <summary>
        /// 游戏通用音编_玩偶回头
        /// </summary>
        public const string _10040 = "am://sound/10040";
        /// <summary>
        /// 游戏通用音编_星星螺旋飞
        /// </summary>
        public const string _10041 = "am://sound/10041";
        /// <summary>
        /// 游戏通用音编_StarKid小星星
        /// </summary>
        public const string _10042 = "am://sound/10042";
        /// <summary>
        /// 游戏通用音效_老虎转身
        /// </summary>
        public const string _10043 = "am://sound/10043";
        /// <summary>
        /// 游戏通用音编_破坏后月亮出现
        /// </summary>
        public const string _10044 = "am://sound/10044";
        /// <summary>
        /// 游戏通用音编_陷阱关看着主角的三个东西的动画
        /// </summary>
        public const string _10045 = "am://sound/10045";
        /// <summary>
        /// 游戏通用音编_衣柜破坏电
        /// </summary>
        public const string _10046 = "am://sound/10046";
        /// <summary>
        /// 游戏通用音编_衣柜陷阱关+BIBI叫
        /// </summary>
        public const string _10047 = "am://sound/10047";
        /// <summary>
        /// 游戏通用音编_皮影熊游动
        /// </summary>
        public const string _10048 = "am://sound/10048";
        /// <summary>
        /// 游戏通用音编_轻轻推轮胎
        /// </summary>
        public const string _10049 = "am://sound/10049";
        /// <summary>
        /// 游戏通用音编_压住飞的时候
        /// </summary>
        public const string _10050 = "am://sound/10050";
        /// <summary>
        /// 游戏通用音编_购物车破坏电声
        /// </summary>
        public const string _10051 = "am://sound/10051";
        /// <summary>
        /// 游戏通用音效_皮影熊缠住
        /// </summary>
        public const string _10052 = "am://sound/10052";
        /// <summary>
        /// 游戏通用音编_森林岛陷阱触发
        /// </summary>
        public const string _10053 = "am://sound/10053";
        /// <summary>
        /// 游戏通用音编_滑板破坏咔嚓
        /// </summary>
        public const string _10054 = "am://sound/10054";
        /// <summary>
        /// 游戏通用音编_圆通球划过
        /// </summary>
        public const string _10055 = "am://sound/10055";
        /// <summary>
        /// 游戏通用音编_圆通球发光
        /// </summary>
        public const string _10056 = "am://sound/10056";
        /// <summary>
        /// 游戏通用音编_皮影熊缠绕满屏
        /// </summary>
        public const string _10057 = "am://sound/10057";
        /// <summary>
        /// 游戏通用音编_线团吊起
        /// </summary>
        public const string _10058 = "am://sound/10058";
        /// <summary>
        /// 游戏通用音效_骰子拍落
        /// </summary>
        public const string _10059 = "am://sound/10059";
        /// <summary>
        /// 游戏通用音编_汉堡关失误音
        /// </summary>
        public const string _10060 = "am://sound/10060";
        /// <summary>
        /// 游戏通用音效_四角星打开
        /// </summary>
        public const string _10061 = "am://sound/10061";
        /// <summary>
        /// 游戏通用音编_荷花打开
        /// </summary>
        public const string _10062 = "am://sound/10062";
        /// <summary>
        /// 游戏通用音编_弹力发射
        /// </summary>
        public const string _10063 = "am://sound/10063";
        /// <summary>
        /// 游戏通用音效_皮影熊头发飞
        /// </summary>
        public const string _10064 = "am://sound/10064";
        /// <summary>
        /// 游戏通用音编_玩偶睡眠
        /// </summary>
        public const string _10065 = "am://sound/10065";
        /// <summary>
        /// 游戏通用音编_玩偶陷阱+BIBI叫
        /// </summary>
        public const string _10066 = "am://sound/10066";
        /// <summary>
        /// 游戏通用音效_气泡附着_1
        /// </summary>
        public const string _10067 = "am://sound/10067";
        /// <summary>
        /// 游戏通用音编_通用电池
        /// </summary>
        public const string _10068 = "am://sound/10068";
        /// <summary>
        /// 游戏通用音编_通用陷阱关+火柴人说话
        /// </summary>
        public const string _10069 = "am://sound/10069";
        /// <summary>
        /// 游戏通用音效_衣柜外面
        /// </summary>
        public const string _10070 = "am://sound/10070";
        /// <summary>
        /// 游戏通用音效_购物车外面_1
        /// </summary>
        public const string _10071_1 = "am://sound/10071_1";
        /// <summary>
        /// 游戏通用音效_滑板外面_1
        /// </summary>
        public const string _10072_1 = "am://sound/10072_1";
        /// <summary>
        /// 游戏通用音编_陷阱关BIBI叫
        /// </summary>
        public const string _10073 = "am://sound/10073";
        /// <summary>
        /// 游戏通用音编_大雪关背景音
        /// </summary>
        public const string _10074 = "am://sound/10074";
        /// <summary>
        /// 游戏通用音编_破坏声
        /// </summary>
        public const string _10075 = "am://sound/10075";
        /// <summary>
        /// 游戏通用音效_弹回地面_1
        /// </summary>
        public const string _10076 = "am://sound/10076";
        /// <summary>
        /// 游戏通用音效_礼物眨眼
        /// </summary>
        public const string _10077 = "am://sound/10077";
        /// <summary>
        /// 游戏通用音效_完美奖励音
        /// </summary>
        public const string _10078 = "am://sound/10078";
        /// <summary>
        /// Holds no state, since every member is a constant. An instance adds nothing beyond the
        /// static keys.
        /// </summary>
        public Sound()
        {
            
        }
    }
    /// <summary>
    /// Voice keys follow the same rule as Sound, using the voice base path and a "v" prefix on each
    /// id.
    /// </summary>
    public class Voice
            {
                
        /// <summary>
        /// Like Sound.BASE_PATH, this is not used to build the keys below, so each key must be
        /// edited directly.
        /// </summary>
        public const string BASE_PATH = "am://voice/";
        /// <summary>
        /// 魔法伸缩数字礼物奖励阶段背景音
        /// </summary>
        public const string v01001 = "am://voice/v01001";
        /// <summary>
        /// 撕纸increbbleABC_冲刺（冒险度）
        /// </summary>
        public const string v01002 = "am://voice/v01002";
        /// <summary>
        /// /甜品语水冰箱magbby_恭喜你达到*%杯度
        /// </summary>
        public const string v02001 = "am://voice/v02001";
        /// <summary>
        /// 甜品语水冰箱magbby_恭喜你达到75%杯度
        /// </summary>
        public const string v02002 = "am://voice/v02002";
        /// <summary>
        /// 甜品语水冰箱magbby_做蛋糕1
        /// </summary>
        public const string v02003 = "am://voice/v02003";
        /// <summary>
        /// 甜品语水冰箱magbby_做蛋糕2
        /// </summary>
        public const string v02004 = "am://voice/v02004";
        /// <summary>
        /// 甜品语水冰箱magbby_做蛋糕3
        /// </summary>
        public const string v02005 = "am://voice/v02005";
        /// <summary>
        /// 甜品语水冰箱magbby_做蛋糕4
        /// </summary>
        public const string v02006 = "am://voice/v02006";
        /// <summary>
        /// 甜品语水冰箱magbby_点饮料_有人做饮料
        /// </summary>
        public const string v02007 = "am://voice/v02007";
        /// <summary>
        /// 甜品语水冰箱magbby_点饮料_没人做饮料
        /// </summary>
        public const string v02008 = "am://voice/v02008";
        /// <summary>
        /// 甜品语水冰箱magbby_几杯几杯没买到
        /// </summary>
        public const string v02009 = "am://voice/v02009";
        /// <summary>
        /// 甜品语水冰箱magbby_货不足却卖出
        /// </summary>
        public const string v02010 = "am://voice/v02010";
        /// <summary>
        /// 甜品语水冰箱magbby_挂起吧
        /// </summary>
        public const string v02011 = "am://voice/v02011";
        /// <summary>
        /// 甜品语水冰箱magbby_点饮料_没人做饮料
        /// </summary>
        public const string v02012 = "am://voice/v02012";
        /// <summary>
        /// 甜品语水冰箱magbby_你太中意某某件表情
        /// </summary>
        public const string v02013 = "am://voice/v02013";
        /// <summary>
        /// bunia_只有达到上限才可以继续拍照
        /// </summary>
        public const string v02014 = "am://voice/v02014";
        /// <summary>
        /// bunia_相册已满提示
        /// </summary>
        public const string v02015 = "am://voice/v02015";
        /// <summary>
        /// toto图卡不够哦，棍棍送出卡卡点击解开礼物后播放的语音
        /// </summary>
        public const string v02016 = "am://voice/v02016";
        /// <summary>
        /// toto图卡不够哦，礼物没有解开提示的语音
        /// </summary>
        public const string v02017 = "am://voice/v02017";
        /// <summary>
        /// 甜品语水冰箱magbby_你只挑了单杯饮料，恭喜度大幅变化
        /// </summary>
        public const string v02018 = "am://voice/v02018";
        /// <summary>
        /// bunia_照片不够？没想到这照片上限这么快就满了，我们回去等明天再来拍吧！
        /// </summary>
        public const string v02019 = "am://voice/v02019";
        /// <summary>
        /// bunia_红包照片不够？没想到这照片上限这么快就满了，我们回去等明天再来拍吧！
        /// </summary>
        public const string v02020 = "am://voice/v02020";
        /// <summary>
        /// 音编通用_听语音指示扑向城市背景上方正确图卡
        /// </summary>
        public const string v02021 = "am://voice/v02021";
        /// <summary>
        /// 音编通用_听语音指示扑向城市背景上方错误图卡
        /// </summary>
        public const string v02022 = "am://voice/v02022";
        /// <summary>
        /// 音编通用_通用指导语音_领红包_领奖励（需要设备摇晃）
        /// </summary>
        public const string v02023 = "am://voice/v02023";
        /// <summary>
        /// 音编通用_通用指导语音_通用暗示惠盛保鲜膜_物品细胞移走
        /// </summary>
        public const string v02024 = "am://voice/v02024";
        /// <summary>
        /// 音编通用_通用指导语音_物品细胞移走后修复细胞的语音
        /// </summary>
        public const string v02025 = "am://voice/v02025";
        /// <summary>
        /// 音编通用_领奖励过后播语音
        /// </summary>
        public const string v02026 = "am://voice/v02026";
        /// <summary>
        /// 音编通用_领奖励过后播语音
        /// </summary>
        public const string v02027 = "am://voice/v02027";
        /// <summary>
        /// 音编通用_充能动画播语音
        /// </summary>
        public const string v02028 = "am://voice/v02028";
        /// <summary>
        /// 音编通用_充能动画播语音
        /// </summary>
        public const string v02029 = "am://voice/v02029";
        /// <summary>
        /// 音编通用_试错音_错误：
        /// </summary>
        public const string v02030 = "am://voice/v02030";
        /// <summary>
        /// 音编通用_试错音_错误：取杯子
        /// </summary>
        public const string v02031 = "am://voice/v02031";
        /// <summary>
        /// 音编通用_试错音_错误：上货
        /// </summary>
        public const string v02032 = "am://voice/v02032";
        /// <summary>
        /// 音编通用_试错音_错误：榨橙子汁
        /// </summary>
        public const string v02033 = "am://voice/v02033";
        /// <summary>
        /// 音编通用_试错音_错误：叉子
        /// </summary>
        public const string v02034 = "am://voice/v02034";
        /// <summary>
        /// 音编通用_试错音_错误：切蛋糕
        /// </summary>
        public const string v02035 = "am://voice/v02035";
        /// <summary>
        /// 音编通用_试错音_错误：抹酱
        /// </summary>
        public const string v02036 = "am://voice/v02036";
        /// <summary>
        /// 音编通用_试错音_错误：提示杯子放入位置
        /// </summary>
        public const string v02037 = "am://voice/v02037";
        /// <summary>
        /// 音编通用_试错音_错误：提示饮料类型
        /// </summary>
        public const string v02038 = "am://voice/v02038";
        /// <summary>
        /// 音编通用_试错音_错误：发脾气界面
        /// </summary>
        public const string v02039 = "am://voice/v02039";
        /// <summary>
        /// 音编通用_提货量/进货量足够
        /// </summary>
        public const string v02040 = "am://voice/v02040";
        /// <summary>
        /// 音编通用_继续选品音
        /// </summary>
        public const string v02041 = "am://voice/v02041";
        /// <summary>
        /// 音编通用_开店时间即将结束
        /// </summary>
        public const string v02042 = "am://voice/v02042";
        /// <summary>
        /// 音编通用_暂停音哪个饮料/蛋糕
        /// </summary>
        public const string v02043 = "am://voice/v02043";
        /// <summary>
        /// 音编通用_继续做饮料
        /// </summary>
        public const string v02044 = "am://voice/v02044";
        /// <summary>
        /// 音编通用_继续做蛋糕
        /// </summary>
        public const string v02045 = "am://voice/v02045";
        /// <summary>
        /// 音编通用_客户丢钱
        /// </summary>
        public const string v02046 = "am://voice/v02046";
        /// <summary>
        /// 音编-图鉴单个物品解锁语音
        /// </summary>
        public const string v02047 = "am://voice/v02047";
        /// <summary>
        /// 音编-图鉴单个物品碎片解锁语音
        /// </summary>
        public const string v02048 = "am://voice/v02048";
        /// <summary>
        /// 音编测试语音题
        /// </summary>
        public const string v02049 = "am://voice/v02049";
        /// <summary>
        /// 音编-图鉴单个物品碎片解锁语音-小，描述音不能超过5s
        /// </summary>
        public const string v02050 = "am://voice/v02050";
        /// <summary>
        /// 音编-图鉴单个物品碎片解锁语音-中，描述音10s左右
        /// </summary>
        public const string v02051 = "am://voice/v02051";
        /// <summary>
        /// 音编-图鉴单个物品碎片解锁语音-大，描述音15s左右
        /// </summary>
        public const string v02052 = "am://voice/v02052";
        /// <summary>
        /// 音编-图鉴单个物品解锁语音-小，描述音不能超过5s
        /// </summary>
        public const string v02053 = "am://voice/v02053";
        /// <summary>
        /// 音编-图鉴单个物品解锁语音-中，描述音10s左右
        /// </summary>
        public const string v02054 = "am://voice/v02054";
        /// <summary>
        /// 音编-图鉴单个物品解锁语音-大，描述音15s左右
        /// </summary>
        public const string v02055 = "am://voice/v02055";
        /// <summary>
        /// 音编-图鉴单个物品解锁语音-超，描述音20s左右
        /// </summary>
        public const string v02056 = "am://voice/v02056";
        /// <summary>
        /// 字母擦擦increbbleABC_bobo_z开场
        /// </summary>
        public const string v03001 = "am://voice/v03001";
        /// <summary>
        /// 字母擦擦increbbleABC_bobo_有无配音
        /// </summary>
        public const string v03002 = "am://voice/v03002";
        /// <summary>
        /// 字母擦擦increbbleABC_bobo_看boboz配音
        /// </summary>
        public const string v03003 = "am://voice/v03003";
        /// <summary>
        /// 字母擦擦increbbleABC_bobo_字母追波多次触碰_音频
        /// </summary>
        public const string v03004 = "am://voice/v03004";
    }
}
