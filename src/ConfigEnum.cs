using System;

#region CarProfileType
/// <summary>
/// 用于标记一台车的类型
/// </summary>
public enum CarProfileType
{
    Default,        //玩家自己的车
    Guest,            //来访者
    NPC,            //剧情模式的对手
    Quick,            //免费模式的对手
    RolePlay,        //角色扮演规则的对手
    TeamChallenge,    //战队挑战
    TeamChallengeNPC,//战队挑战NPC
}
#endregion

#region CarCreationFlag
[Flags]
public enum CarCreationFlag
{
    /// <summary>
    /// One bit per feature (1 to 128). The composites below OR them together, so HasFlag can test
    /// single features.
    /// </summary>
    EnableBoostAnim = 1 << 0,
    EnableReflection = 1 << 1,
    EnableDriver = 1 << 2,
    EnableSpinBlur = 1 << 3,
    EnableHeadLight = 1 << 4,
    EnableLED = 1 << 5,
    EnableFastHeadLight = 1 << 6,
    EnableBoostEffect = 1 << 7,

    Default = EnableDriver | EnableSpinBlur | EnableBoostEffect,
    /// <summary>
    /// Every flag except EnableFastHeadLight, value 191.
    /// </summary>
    LocalPlayer = EnableReflection | EnableDriver | EnableSpinBlur | EnableBoostAnim | EnableHeadLight | EnableLED | EnableBoostEffect,
    /// <summary>
    /// Value 252: Default (140) plus HeadLight, LED and FastHeadLight.
    /// </summary>
    RemotePlayer = EnableDriver | EnableSpinBlur | EnableHeadLight | EnableLED | EnableFastHeadLight | EnableBoostEffect,
    /// <summary>
    /// Same value as RemotePlayer, so ToString may print either name.
    /// </summary>
    NPCCar = RemotePlayer,
    ShowCar = EnableLED,
    CutsceneCar = EnableDriver | EnableSpinBlur | EnableLED | EnableBoostEffect,
    GhostCar = EnableDriver | EnableBoostEffect,
}
#endregion
#region CarType
public enum CarType
{
    Player,
    NPC,
    Show,
    Civilian,
    CutScene,
}
#endregion

#region CurrencyType
public enum CurrencyType
{
    /// <summary>
    /// Starts at 1, so an unassigned CurrencyType (0) names no currency.
    /// </summary>
    SdCoin = 1,
    Diamond = 2,
    DdCoin = 3,
    Cash = 4,
    TeamSdCoin = 5,
}
#endregion

#region DriveMode
public enum DriveMode
{
    AWD,
    FWD,
    RWD
}
#endregion
#region GearType
public enum GearType
{
    None,
    /// <summary>
    /// TwoAxis is 17 (16 | 1) and SixAxis is 34 (32 | 2). VeldaNo.GearMode uses the same numbers.
    /// </summary>
    TwoAxis = 1 << 4 | 1,
    SixAxis = 1 << 5 | 2,
}
#endregion

#region DriverType
public enum DriverType
{
    None,
    LocalPlayer,
    RemotePlayer,
    NPC,
    Ghost,
    Cutscene,
}
#endregion

#region DeviceTimerID
public enum GameTimerID
{
    Game,
}
#endregion

#region HFSM
public interface IHFSMStateList
{
    int Count { get; }
    void Clear();

    HFSMState this[int i] { get; set; }
    void BeginInitialize(Type hfsmID);
    void EndInitialize(Type hfsmID);
    void Add(Type t, HFSMState s);
    bool TryGetValue(Type t, out HFSMState state);
    System.Collections.Generic.List<HFSMState> GetStates();
    bool ContainsKey(Type t);
    int GetStateIndex(Type t);
}
public interface IHFSMState
{
    /// <summary>
    /// Object here is System.Object through using System, not UnityEngine.Object.
    /// </summary>
    Object UserData
    {
        get;
        set;
    }
    IHFSMState Parent
    {
        get;
        set;
    }
    IHFSMState DefaultChild
    {
        get;
        set;
    }
    System.Collections.Generic.IEnumerable<Type> GetID();
    void OnTransited(Object transitUserData);

    void TriggerEnter();
    void TriggerExecute();
    void TriggerExit();
    void LateUpdate();
    void FixedUpdate();
    void PreExit();

    System.Collections.IEnumerator AutoTest(int testID);
}
#endregion

#region InputType
public enum InputType
{
    KEYBOARD,           // 键盘输入
    MOBILE,             // 手机摇杆输入
    JOYSTICK            // 游戏手柄输入
}
#endregion
#region inner class EventType
public interface IEventListener
{
    bool HandleEvent(IEvent evt);
}
#endregion

#region ItemType
/// <summary>
/// Null comes first, so an unset category is Null rather than All.
/// </summary>
public enum ItemCatergory
{
    Null,
    All,
    Car,
    Mod,
    Accessory,
    Special,
    Scenario,
    Diamond
}

/// <summary>
/// 物品类型
/// (最好与服务器保持一致，也可与客户端特有类型共用)
/// </summary>
public enum ItemType
{
    /// <summary>
    /// 车
    /// </summary>
    Car = 1,

    //改装部件
    /// <summary>
    /// 喷漆
    /// </summary>
    Paint = 10,
    /// <summary>
    /// 贴纸(圆形)
    /// </summary>
    Decal = 11,
    /// <summary>
    /// 贴纸(方形)
    /// </summary>
    Sticker = 12,
    /// <summary>
    /// 贴纸(不规则)
    /// </summary>
    Glass = 13,
    /// <summary>
    /// 前灯
    /// </summary>
    HeadLight = 20,
    /// <summary>
    /// 后灯
    /// </summary>
    TailLight = 21,
    /// <summary>
    /// 轮圈
    /// </summary>
    Wheel = 22,
    /// <summary>
    /// 刹车
    /// </summary>
    Caliper = 23,
    /// <summary>
    /// 尾翼
    /// </summary>
    Wing = 24,
    /// <summary>
    /// LED图案
    /// </summary>
    LEDPattern = 25,
    /// <summary>
    /// LED颜色
    /// </summary>
    LEDColor = 26,
    /// <summary>
    /// 车牌
    /// </summary>
    LicensePlate = 27,
    /// <summary>
    /// 速度表
    /// </summary>
    Speedometer = 28,
    /// <summary>
    /// 转速表
    /// </summary>
    Tachometer = 29,
    /// <summary>
    /// VeldaNo.ItemType shares these numbers, but names 11 and 13 differently and lacks 60 and
    /// 65.
    /// </summary>
    TachometerStyle = 30,

    //购物部件
    /// <summary>
    /// VIP
    /// </summary>
    VIP = 40,
    /// <summary>
    /// 服装
    /// </summary>
    Clothing = 41,
    /// <summary>
    /// 发色
    /// </summary>
    HairColor = 42,
    /// <summary>
    /// 眼色
    /// </summary>
    EyeColor = 43,
    /// <summary>
    /// 胜利宣言
    /// </summary>
    VictoryDeclaration = 44,
    /// <summary>
    /// CD专辑
    /// </summary>
    CDAlbum = 45,
    /// <summary>
    /// N2O
    /// </summary>
    Buff = 46,
    /// <summary>
    /// 幽灵车
    /// </summary>
    GhostCar = 47,

    //剧情演出部件
    /// <summary>
    /// 竞速开始演出
    /// </summary>
    RaceStart = 60,
    /// <summary>
    /// 胜利演出宣言
    /// </summary>
    VictoryIntro = 61,
    /// <summary>
    /// 胜利演出
    /// </summary>
    VictoryPerformance = 62,
    /// <summary>
    /// 秘书
    /// </summary>
    Secretary = 63,
    /// <summary>
    /// 秘书皮肤
    /// </summary>
    SecretarySkin = 64,
    /// <summary>
    /// HD车库等级图片
    /// </summary>
    GarageRank = 65,
    //通用类型
    /// <summary>
    /// 钻石
    /// </summary>
    Diamond = 70,
    /// <summary>
    /// SdCoin
    /// </summary>
    SdCoin = 71,
}
#endregion

/// <summary>
/// Same order as the N2O members of CarUpgradeType, which sit 7 higher (Average 0 vs N2OAverage 7).
/// </summary>
public enum N2OType
{
    Average = 0,			//平均分配
    Efficiency = 1,			//氮气效率
    Capacity = 2,			//氮气容量
    Power = 3,				//氮气效果
}

#region PCCharacter
public enum PCCharacter
{
    boy_a,
    boy_b,
    boy_c,
    boy_d,
    girl_a,
    girl_b,
    girl_c,
    girl_d,
    /// <summary>
    /// max equals the character count (8); keep it last when adding characters.
    /// </summary>
    max,
}
#endregion

#region PerspectiveType
public enum PerspectiveType
{
    ThirdPerson,
    FirstPerson,
}
#endregion

#region StyleCategory
public enum StyleCategory
{
    Style1,
    Style2,
    Style3,
    Style4,
}
#endregion

#region ToggleState
/// <summary>
/// Disable is 0, so a default ToggleState is neither On nor Off.
/// </summary>
public enum ToggleState
{
    Disable,
    On,
    Off,
}
#endregion

/// <summary>
/// Only Lock is negative. The default 0 is UnLock, so an unset status reads as unlocked.
/// </summary>
public enum StoryStatusCode
{
    /// <summary>
    /// 关卡被锁
    /// </summary>
    Lock = -1,
    /// <summary>
    /// 关卡解锁
    /// </summary>
    UnLock = 0,
    /// <summary>
    /// 过时失败
    /// </summary>
    TimeoutFail = 1,
    /// <summary>
    /// 挑战失败
    /// </summary>
    ChallengeFail = 2,
    /// <summary>
    /// 通关
    /// </summary>
    Complete = 3,
}

#region UniWebViewToolbarPosition
public enum UniWebViewToolbarPosition
{
    /// <summary>
    /// The toolbar will be placed at the top of the screen.
    /// </summary>
    Top,
    /// <summary>
    /// The toolbar will be placed at the bottom of the screen.
    /// </summary>
    Bottom
}


/// <summary>
/// The position of the UniWebView at screen, and it is used for controlling the transition animation.
/// </summary>
public enum UniWebViewTransitionEdge
{
    /// <summary>
    /// None of a screen edge.
    /// </summary>
    None,
    /// <summary>
    /// The top edge of a screen.
    /// </summary>
    Top,
    /// <summary>
    /// The left edge of a screen.
    /// </summary>
    Left,
    /// <summary>
    /// The bottom edge of a screen.
    /// </summary>
    Bottom,
    /// <summary>
    /// The right edge of a screen.
    /// </summary>
    Right
}
#endregion
