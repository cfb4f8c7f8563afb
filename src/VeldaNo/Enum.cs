/*
 * Shared enumerations for player ranks, resource categories and file types, popup message codes,
 * store products, languages, news, mail, team roles and permissions, UI config kinds and screen
 * identifiers. They carry no behaviour; each maps names to integer values. Members without an
 * explicit value count up by one from the previous member, so inserting or reordering members
 * changes every later value and any stored or sent number that relied on it. Some enums start at 1
 * or -1, which leaves 0, the default of any enum field, without a name.
 */
using UnityEngine;

namespace VeldaNo
{
    /// <summary>
    /// Ranks count up from N = 0: D9 = 1 to D1 = 9, C9 = 10 to C1 = 18, B9 = 19 to B1 = 27, A9 = 28
    /// to A1 = 36, S9 = 37 to S1 = 45, SS9 = 46 to SS1 = 54, so comparing values puts D9 below D1
    /// and D1 below C9.
    /// </summary>
    public enum PlayerRank
    {
        N=0,
        D9,
        D8,
        D7,
        D6,
        D5,
        D4,
        D3,
        D2,
        D1,
        C9,
        C8,
        C7,
        C6,
        C5,
        C4,
        C3,
        C2,
        C1,
        B9,
        B8,
        B7,
        B6,
        B5,
        B4,
        B3,
        B2,
        B1,
        A9,
        A8,
        A7,
        A6,
        A5,
        A4,
        A3,
        A2,
        A1,
        S9,
        S8,
        S7,
        S6,
        S5,
        S4,
        S3,
        S2,
        S1,
        SS9,
        SS8,
        SS7,
        SS6,
        SS5,
        SS4,
        SS3,
        SS2,
        SS1,
        /// <summary>
        /// After SS1 = 54 come SSS = 55, SSSS = 56, Star = 57 and Infinity = 58, the highest value.
        /// </summary>
        SSS,
        SSSS,
        Star,
        Infinity,
    }

    /// <summary>
    /// Values run from Data = 0 to Config = 9.
    /// </summary>
    public enum ResCategory
    {
        Data,
        ArkUI,
        CarUI,
        PlayerUI,
        ItemIcon,
        ItemResource,
        Audio,
        Scene,
        TeamLogo,
        Config
    }

    /// <summary>
    /// Names are lowercase, so Enum.ToString gives text such as png exactly as written; values run
    /// 0 to 5.
    /// </summary>
    public enum ResType
    {
        asset,
        prefab,
        png,
        txt,
        csv,
        unity,
    }

    /// <summary>
    /// Codes start at UNKNOWN_ERROR = 1 and count up, with NETWORK_ERROR = 2 and
    /// SET_SHORTCUT_SUCCESS = 43; 0 has no name.
    /// </summary>
    public enum PopMsgCode
    {
        UNKNOWN_ERROR = 1,

        NETWORK_ERROR,
        LOGIN_ERROR,
        LOGIN_ERROR_THIRDPART_ERROR, //向第三方登录时返回错误
        THIRDPART_UNINSTALL, //手机没安装微信
        THIRDPART_BIND_SUCCESS, //用户点确定后
        THIRDPART_BIND_CANCEL,
        THIRDPART_BIND_ERROR,
        ARCADE_LOGIN_SUCCESS,
        ARCADE_LOGIN_FAIL,
        VERSION_OUTDATE,
        ASK_EXIT_APP,
        ASK_OPEN_BROWSER,
        BUY_SUCCESS,
        BUY_FAIL,
        BUY_FAIL_SD_NOT_ENOUGH,
        BUY_FAIL_DD_NOT_ENOUGH,
        BUY_FAIL_DIAMOND_NOT_ENOUGH,
        FEATURE_NOT_WORK_ACC_UNACTIVATED,
        FEATURE_NOT_WORK_NO_MORE_CAR,
        SET_RACING_SETTING_FAIL,
        SET_SHORTCUT_FAIL,
        ASK_GO_TO_BUY_BY_NOT_OWN,
        ASK_IS_SURE_BUY,
        ASK_TO_EQUIP_ITEM,
        MAIL_DELETE_ALL_READ,
        ACC_IS_PLAYING_ARCADE,
        DOWNLOAD_BUNDLE_BEGIN,
        DOWNLOAD_BUNDLE_SUCCESS,
        DOWNLOAD_BUNDLE_FAIL,
        LOAD_BUNDLE_BEGIN,
        LOAD_BUNDLE_SUCCESS,
        LOAD_BUNDLE_FAIL,
        LOAD_SCENE_BEGIN,
        LOAD_SCENE_SUCCESS,
        LOAD_SCENE_FAIL,
        COMING_SOON,
        WEBCAM_AUTHORIZATION,
        VERSION_INVALID,
        OPEN_BROWSER_FIAL,
        SERVER_IN_MAINTAIN,
        SET_RACING_SETTING_SUCCESS,
        SET_SHORTCUT_SUCCESS,
        /// <summary>
        /// The explicit 44 directly follows SET_SHORTCUT_SUCCESS = 43, so the count continues
        /// unbroken here.
        /// </summary>
        DOWNLOAD_BUNDLE_RETRY = 44,
        /// <summary>
        /// Values 45 to 47 are skipped; this code is fixed at 48.
        /// </summary>
        OPERATION_FAILED = 48,
        /// <summary>
        /// Fixed at 106, so it keeps its value when members are added above it.
        /// </summary>
        ASSETBUNDLE_NEW = 106,

    }

    /// <summary>
    /// Explicit values 1 to 7; a default value of 0 matches no member, and ToString prints it as
    /// "0".
    /// </summary>
    public enum ProductCategory
    {
        All = 1,
        Car = 2,
        CarOutward = 3,
        CarOutfit = 4,
        Specail = 5,
        Scenario = 6,
        Diamond = 7
    }

    /// <summary>
    /// none = 0 is the default; zh_Hant = 1, zh_Hans = 2, en = 3, and ToString returns the
    /// underscore spellings unchanged.
    /// </summary>
    public enum Language
    {
        none,
        zh_Hant,
        zh_Hans,
        en
    }

    /// <summary>
    /// Hint = 1, Unlock = 2; a default value of 0 matches neither.
    /// </summary>
    public enum ViewType
    {
        Hint=1,
        Unlock
    }

    /// <summary>
    /// None is -1 and CountDown starts at 1, so 0 has no name; the rest count up to SecretChallenge
    /// = 9.
    /// </summary>
    public enum TitleType
    {
        None = -1,
        CountDown = 1,
        Story,
        LevelGoal,
        Outfit,
        GlobalBattle,
        LocalBattle,
        Team,
        Competition,
        SecretChallenge
    }

    /// <summary>
    /// Init = 0, Open = 1, Read = 2, OpenAndRead = 3, Delete = 4.
    /// </summary>
    public enum MailStatus
    {
        Init,
        Open,
        Read,
        /// <summary>
        /// 3 equals Open | Read numerically, but without the Flags attribute it is treated as a
        /// separate state.
        /// </summary>
        OpenAndRead,
        Delete,
        /// <summary>
        /// Alias of Init: both are 0, so ToString on that value may return either name and a switch
        /// cannot list both as case labels.
        /// </summary>
        UnOpen = Init
    }

    /// <summary>
    /// Implicit values from ItemTypeTextConfig = 0 to TachometerStyleConfig = 51, 52 members in
    /// all.
    /// </summary>
    public enum UIConfigType
    {
        ItemTypeTextConfig,
        DiamondConfig,
        SdCoinConfig,
        ServerErrorMsgConfig,
        CarInfo,
        CarUIConfig,
        CarRadarConfig,
        CarStyleConfig,
        PaintConfig,
        PatternConfig,
        WindshieldConfig,
        WheelConfig,
        HeadLightConfig,
        TailLightConfig,
        LEDPatternConfig,
        LEDColorConfig,
        LicensePlateConfig,
        SpeedometerConfig,
        TachometerConfig,
        WingConfig,
        StickerConfig,
        LocationConfig,
        TitleConfig,
        StageConfig,
        PartnerConfig,
        SecretaryConfig,
        SecretaryClothesConfig,
        VictoryPerformConfig,
        BonusPerformConfig,
        PcConfig,
        RankConfig,
        LoginConfig,
        MainConfig,
        MailConfig,
        ProfileConfig,
        GameSettingConfig,
        BundleConfig,
        WorkshopConfig,
        DEVEConfig, 
        LocalMsg ,
        TeamConfig ,
        DdCoinConfig,
        PhotoFrameConfig,
        CDConfig,
        BuffEffectConfig,
        ItemConfig,
        ItemInfoConfig,
        VipConfig,
        VipCardConfig,
        KrgConfig,
        GachaConfig,
        TachometerStyleConfig
    }

    /// <summary>
    /// Explicit values 0 to 3, with Total as the default.
    /// </summary>
    public enum NewsType
    {
        /// <summary>
        /// 全部
        /// </summary>
        Total=0,

        /// <summary>
        /// 公告
        /// </summary>
        Announcement = 1,

        /// <summary>
        /// 活动
        /// </summary>
        Activity = 2,

        /// <summary>
        /// 竞速
        /// </summary>
        Race = 3,
    }

    /// <summary>
    /// None is 1 here, not 0, so default(NewsTagType) names no tag; Hot = 2, New = 3.
    /// </summary>
    public enum NewsTagType
    {
        None = 1,
        Hot = 2,
        New = 3,
    }

    public enum Platform
    {
        IOS,
        Android
    }

    /// <summary>
    /// Names are lowercase, so ToString yields guest, wechat or facebook; values 0 to 2.
    /// </summary>
    public enum LoginMethod
    {
        guest,
        wechat,
        facebook,
    }


    public enum RankType
    {
        All = 0,
        GlobalTimeAttack = 1,
        GlobalBattle = 2,
        Team=3,
        Act=4,
    }

    /// <summary>
    /// Stored in one byte; Leader = 0 through Member = 3.
    /// </summary>
    public enum TeamMemberPos : byte
    {
        Leader = 0,
        ViceLeader = 1,
        Cadre = 2,
        Member = 3,
    }
    /// <summary>
    /// Flags enum: each permission is its own bit, starting at bit 1 (value 2), so value 1 is never
    /// used; permissions combine with |, e.g. GetRequestList | KickMember = 2 | 8 = 10, and are
    /// tested with &amp; or HasFlag.
    /// </summary>
    [System.Flags]
    public enum TeamMemberPosAuthority
    {
        /// <summary>
        /// None = 0 holds no permission; All = ~0 is -1 with all 32 bits set, so it contains every
        /// bit up to SetTeamSetting = 1 &lt;&lt; 20 = 1048576 and any bit added later.
        /// </summary>
        None = 0,

        /// <summary>
        /// 获取加入请求列表
        /// </summary>
        GetRequestList = 1 << 1, 

        /// <summary>
        /// 审核队员加入请求
        /// </summary>
        CheckRequest = 1 << 2,

        /// <summary>
        /// 踢出队员
        /// </summary>
        KickMember = 1 << 3,

        /// <summary>
        /// 变更队员职位
        /// </summary>
        ChangePosition = 1 << 4,

        /// <summary>
        /// 图标设计里的接口
        /// </summary>
        UpdateTeamInfo = 1 << 5,
        /// <summary>
        /// Bit 6, value 64, between UpdateTeamInfo = 32 and BuyMemberMax = 128.
        /// </summary>
        GetLogoList = 1 << 6,

        /// <summary>
        /// 购买战队额外人数接口
        /// </summary>
        BuyMemberMax = 1 << 7,

        /// <summary>
        /// 购买战队增益效果
        /// </summary>
        BuyTeamBuff = 1 << 8,

        /// <summary>
        /// 战队菜单中的战队挑战
        /// </summary>
        SetTeamChallenge = 1 << 9,

        /// <summary>
        /// 战队菜单中的挑战中止
        /// </summary>
        CloseTeamChallenge = 1 << 10,

        /// <summary>
        /// 队长设置
        /// </summary>
        SetPositionLeader = 1 << 11,

        /// <summary>
        /// 副队长设置
        /// </summary>
        SetPositionViceLeader = 1 << 12,

        /// <summary>
        /// 干部设置
        /// </summary>
        SetPositionCadre = 1 << 13,

        /// <summary>
        /// 队员设置
        /// </summary>
        SetPositionMember = 1 << 14,

        /// <summary>
        /// 战队菜单中的修改战队名称
        /// </summary>
        SetTeamName = 1 << 15,

        /// <summary>
        /// 战队菜单中的修改战队所在地
        /// </summary>
        SetTeamLocation = 1 << 16,

        /// <summary>
        /// 战队菜单中的修改战队简介
        /// </summary>
        SetTeamIntroduction = 1 << 17,

        /// <summary>
        /// 战队菜单中的修改战队公告
        /// </summary>
        SetTeamBulletin = 1 << 18,

        /// <summary>
        /// 战队菜单中的修改战队图标
        /// </summary>
        SetTeamLogo = 1 << 19,

        /// <summary>
        /// 战队菜单中的修改战队设置
        /// </summary>
        SetTeamSetting = 1 << 20,   //审核设置和自由加入设置都算
        //全部权限
        All = ~0
    }

    /// <summary>
    /// NotAllowed and No_Or_NoLimit share the value 0, so which name ToString returns for 0 is not
    /// fixed, and a switch cannot use both as cases.
    /// </summary>
    public enum TeamJoinSetting
    {
        /// <summary>
        /// 不能选择
        /// </summary>
        No_Or_NoLimit = 0,
        /// <summary>
        /// Check = 1 and Directly = 2 are the only nonzero settings.
        /// </summary>
        Check = 1,
        Directly = 2,
        //发给服务器前先将数字设置+1
        NotAllowed = No_Or_NoLimit,
    }

    /// <summary>
    /// Parts are numbered Frame = 0 to Special = 3.
    /// </summary>
    public enum TeamLogoPart
    {
        Frame = 0,
        Pattern = 1,
        Trimming = 2,
        Special = 3,

        /// <summary>
        /// Max = 4 is one past Special and equals the count of the four parts above it.
        /// </summary>
        Max = 4 // 最大
    }

    /// <summary>
    /// None = 0, then Lobby_TeamBtn = 1, TeamMain_MemberListBtn = 2, TeamMemberList_Pending = 3.
    /// </summary>
    public enum RemindPos
    {
        None = 0,
        Lobby_TeamBtn,
        TeamMain_MemberListBtn,
        TeamMemberList_Pending
    }

    /// <summary>
    /// Implicit values from LastPlayTime = 0 to Donate_Exp = 6.
    /// </summary>
    public enum TeamMemberListSortType
    {
        LastPlayTime=0,
        LocalWins,
        GlobalWins,
        Mileage,
        Donate_Point,
        Donate_SDCoin,
        Donate_Exp
    }

    /// <summary>
    /// Stored in one byte; Normal = 0 is also the default.
    /// </summary>
    public enum ModifyTeamLogoPriceState : byte
    {
        Normal=0,
        FreeForFirst=1
    }

   /// <summary>
   /// Implicit values from None = 0, e.g. Assist = 17, RaceSetting = 18, SelectCar = 19; the
   /// section comments do not affect numbering, so adding a screen anywhere but the end shifts
   /// every later value.
   /// </summary>
   public enum UI
    {
        None,
        LoginMenu,
        Lobby,
        ArcadeLogin,
        BindWechat,
        Home,
        News,
        Rank,
        Mail,
        MailPop,
        Profile,
        Location,
        Title,
        PersonalGrade,
        TimingGrade,
        FreeRaceGrade,
        GlobalWinGrade,
        Assist,

        //menu
        RaceSetting,
        SelectCar,
        Partner,
        ShortCutSetting,
        CarOutfitList,
        CarModify,

        //设定
        SituationSetting,
        SecretarySetting,
        VictoryPerformSetting,
        BonusPerformSetting,

        //store
        Store,
        CarStore,
        CarOutwardStoreNew,
        CarOutfitStoreNew,
        CarHeadLightStore,
        CarTailLightStore,
        CarWheelStore,
        CarWingStore,
        CarLEDPatternStore,
        CarLEDColorStore,
        CarLicensePlateStore,
        CarSpeedometerStore,
        CarTachometerStore,
        CarPaintStore,
        CarPatternStore,
        CarStickerStore,
        CarWindShieldStore,

        CarDashboard,

        DiamondStoreNew,
        BuyDiamondStore,
        VipStore,

        /// <summary>
        /// 游戏中Arcade登录
        /// </summary>
        LobbyArcadeLogin,
        Loading,
        Team,
        TeamMain,
        TeamList,
        SelectList,
        TeamLogo,
        TeamSetting,
        TeamMemberList,
        StoreEntry,

        StoreNew,
        CarStoreNew,
        HomeMenu,
        TeamMemberInfo,
        Item,
        Buff,
        TeamBuff,
        GameSetting,
        CarSelect,
        TeamChallenge,
        TeamLevel,
        SpecialStore,
        PropsStore,
        ExchangeStore,
        Gacha,
        ConsumeDiamondGiveCar,
        VIPConsumeProgress,
        GachaEntry,
        ExchangeEntry,
        ExchangeStoreProduct,
        CarTachometerStyleStore,
    }
}
