/*
 * Keeps a registry of UI configuration handlers keyed by UIConfigType, filled once in the
 * constructor, and routes every lookup through GetHandler, which calls the handler's Init and
 * casts the result to the requested class. A fixed map turns item types into config types, so
 * several item kinds can share one handler. A language switch flows from InitLanguageKey to each
 * registered handler and then to each localization control that registered itself.
 * ResetDataInitState walks the same handler set. Text lookups try a text handler first, then a UI
 * handler, and fall back to an empty string.
 */
using System;
using System.Collections.Generic;
using ValriZo;
using UnityEngine;
using UnityEngine.U2D;

namespace VeldaNo
{
    public class UIConfigMgr : ISingleton<UIConfigMgr>
    {
        /// <summary>
        /// Holds one handler per UIConfigType and is filled only by the constructor through
        /// AddHandler. Any type not added there makes GetHandler throw rather than return null.
        /// </summary>
        private Dictionary<UIConfigType, UIConfigBaseHandler> _handlerMap;
        /// <summary>
        /// Several item types can point at the same config type. Buff and Special both resolve to
        /// the ItemConfig handler.
        /// </summary>
        private Dictionary<ItemType, UIConfigType> _itemTypeMap;

        /// <summary>
        /// Controls that asked to be refreshed on a language change. As a set, it makes registering
        /// the same control twice harmless, and removing one that is absent does nothing.
        /// </summary>
        private HashSet<LocalizationTextBase> _allLocalization;

        public UIConfigMgr()
        {
            _handlerMap = new Dictionary<UIConfigType, UIConfigBaseHandler>();
            _allLocalization = new HashSet<LocalizationTextBase>();
            _itemTypeMap = new Dictionary<ItemType, UIConfigType>()
            {
                {ItemType.Car, UIConfigType.CarUIConfig},
                {ItemType.Paint, UIConfigType.PaintConfig},
                {ItemType.Pattern, UIConfigType.PatternConfig},
                {ItemType.Sticker, UIConfigType.StickerConfig},
                {ItemType.Windshield, UIConfigType.WindshieldConfig},
                {ItemType.HeadLight, UIConfigType.HeadLightConfig},
                {ItemType.TailLight, UIConfigType.TailLightConfig},
                {ItemType.Wheel, UIConfigType.WheelConfig},
                {ItemType.Wing, UIConfigType.WingConfig},
                {ItemType.LEDPattern, UIConfigType.LEDPatternConfig},
                {ItemType.LEDColor, UIConfigType.LEDColorConfig},
                {ItemType.LicensePlate, UIConfigType.LicensePlateConfig},
                {ItemType.Speedometer, UIConfigType.SpeedometerConfig},
                {ItemType.Tachometer, UIConfigType.TachometerConfig},
                {ItemType.Clothing, UIConfigType.PcConfig},
                {ItemType.PhotoFrame, UIConfigType.PhotoFrameConfig},
                {ItemType.SecretarySkin, UIConfigType.SecretaryClothesConfig},
                {ItemType.VictoryPerformance, UIConfigType.VictoryPerformConfig},
                {ItemType.CDAlbum, UIConfigType.CDConfig},
                {ItemType.Buff, UIConfigType.ItemConfig},
                {ItemType.Special, UIConfigType.ItemConfig},
                {ItemType.TachometerStyle, UIConfigType.TachometerStyleConfig},
                {ItemType.Diamond,UIConfigType.DiamondConfig},
                {ItemType.SdCoin,UIConfigType.SdCoinConfig},
                {ItemType.DdCoin,UIConfigType.DdCoinConfig}
            };
            // Each UIConfigType may appear only once in this list, because AddHandler uses
            // Dictionary.Add, which throws on a duplicate key and would abort construction.
            AddHandler(new BaseTextConfigHandler(UIConfigType.ItemTypeTextConfig,true));
            AddHandler(new BaseUIConfigHandler(UIConfigType.DiamondConfig,true,"GameUI","GameRes"));
            AddHandler(new BaseUIConfigHandler(UIConfigType.SdCoinConfig,true,"GameUI","GameRes"));
            AddHandler(new BaseUIConfigHandler(UIConfigType.DdCoinConfig,true,"GameUI","GameRes"));
            AddHandler(new BaseTextConfigHandler(UIConfigType.ServerErrorMsgConfig,true));
            AddHandler(new CarInfoConfigHandler(UIConfigType.CarInfo,false));
            AddHandler(new BaseUIConfigHandler(UIConfigType.CarUIConfig,true,"CarUI",string.Empty));
            AddHandler(new BaseUIConfigHandler(UIConfigType.CarRadarConfig,false,"CarUI",string.Empty));
            AddHandler(new BaseUIConfigHandler(UIConfigType.CarStyleConfig,true,"CarUI",string.Empty));
            AddHandler(new BaseUIConfigHandler(UIConfigType.PaintConfig,true,"CarUI",string.Empty));
            AddHandler(new CommonCarUIConfigHandler(UIConfigType.PatternConfig,true,"CarUI",string.Empty,string.Empty));
            AddHandler(new BaseUIConfigHandler(UIConfigType.WindshieldConfig,true,"CarUI",string.Empty));
            AddHandler(new BaseUIConfigHandler(UIConfigType.WheelConfig,true,"CarUI",string.Empty));
            AddHandler(new CommonCarUIConfigHandler(UIConfigType.HeadLightConfig,true,"CarUI",string.Empty,string.Empty));
            AddHandler(new CommonCarUIConfigHandler(UIConfigType.TailLightConfig,true,"CarUI",string.Empty,string.Empty));
            AddHandler(new BaseUIConfigHandler(UIConfigType.LEDPatternConfig,true,"CarUI",string.Empty));
            AddHandler(new BaseUIConfigHandler(UIConfigType.LEDColorConfig,true,"CarUI",string.Empty));
            AddHandler(new BaseUIConfigHandler(UIConfigType.LicensePlateConfig,true,"CarUI",string.Empty));
            AddHandler(new BaseUIConfigHandler(UIConfigType.SpeedometerConfig,true,"CarUI",string.Empty));
            AddHandler(new BaseUIConfigHandler(UIConfigType.TachometerConfig,true,"CarUI",string.Empty));
            AddHandler(new BaseUIConfigHandler(UIConfigType.TachometerStyleConfig,true,"CarUI","CarUI"));
            AddHandler(new BaseUIConfigHandler(UIConfigType.WingConfig,true,"CarUI",string.Empty));
            AddHandler(new BaseUIConfigHandler(UIConfigType.StickerConfig,true,"CarUI",string.Empty));
            AddHandler(new BaseTextConfigHandler(UIConfigType.LocationConfig,true));
            AddHandler(new TitleConfigHandler(UIConfigType.TitleConfig,true));
            AddHandler(new StageConfigHandler(UIConfigType.StageConfig,true));
            AddHandler(new PartnerConfigHandler(UIConfigType.PartnerConfig,true,"GameUI"));
            AddHandler(new BaseUIConfigHandler(UIConfigType.SecretaryConfig, true,"GameUI",string.Empty)); 
            AddHandler(new BaseUIConfigHandler(UIConfigType.SecretaryClothesConfig,true,"GameUI","GameUI"));
            AddHandler(new BaseUIConfigHandler(UIConfigType.VictoryPerformConfig,true,"GameUI",string.Empty));
            AddHandler(new BaseUIConfigHandler(UIConfigType.BonusPerformConfig,true,"GameUI","GameUI"));
            AddHandler(new PcUIConfigHandler(UIConfigType.PcConfig,true,"PlayerUI","PlayerUI"));
            AddHandler(new BaseUIConfigHandler(UIConfigType.RankConfig,false,"PlayerUI",string.Empty));
            AddHandler(new BaseTextConfigHandler(UIConfigType.LoginConfig,true));
            AddHandler(new BaseTextConfigHandler(UIConfigType.MainConfig,true));
            AddHandler(new BaseTextConfigHandler(UIConfigType.MailConfig,true));
            AddHandler(new BaseTextConfigHandler(UIConfigType.ProfileConfig,true));
            AddHandler(new BaseTextConfigHandler(UIConfigType.GameSettingConfig,true));
            AddHandler(new BaseTextConfigHandler(UIConfigType.BundleConfig,true));
            AddHandler(new BaseTextConfigHandler(UIConfigType.WorkshopConfig,true));
            AddHandler(new BaseTextConfigHandler(UIConfigType.DEVEConfig,true));
            AddHandler(new BaseTextConfigHandler(UIConfigType.LocalMsg,true));
            AddHandler(new BaseTextConfigHandler(UIConfigType.TeamConfig,true));
            AddHandler(new BaseUIConfigHandler(UIConfigType.PhotoFrameConfig,true,"PlayerUI","PlayerUI"));
            AddHandler(new BaseUIConfigHandler(UIConfigType.CDConfig,true,"GameUI","GameRes"));
            AddHandler(new BaseUIConfigHandler(UIConfigType.BuffEffectConfig,true,"Buff",string.Empty));
            AddHandler(new BaseUIConfigHandler(UIConfigType.ItemConfig,true,"Item",string.Empty));
            AddHandler(new BaseTextConfigHandler(UIConfigType.ItemInfoConfig,true));
            AddHandler(new BaseTextConfigHandler(UIConfigType.VipConfig,true));
            AddHandler(new BaseUIConfigHandler(UIConfigType.VipCardConfig,true,"GameUI","GameUI"));
            AddHandler(new BaseTextConfigHandler(UIConfigType.KrgConfig,true));
            AddHandler(new BaseTextConfigHandler(UIConfigType.GachaConfig,true));

            // These two handlers are stored in public fields instead of the map. InitLanguageKey
            // and ResetDataInitState therefore never reach them.
            TeamLogoConfig = new TeamLogoInfoConfigHandler();
            UIConfig = new UIConfigHandler();
        }

        #region properties

        /// <summary>
        /// Starts as null and is written only by InitLanguageKey, always with a leading underscore.
        /// For example, "en" is stored as "_en".
        /// </summary>
        public string LanguageKey { get; private set; }

        /// <summary>
        /// Every property below does a fresh dictionary lookup and Init call on each read. Its
        /// generic argument must match the class registered for that type, otherwise the "as" cast
        /// gives null. For example, CarPatternConfig asks for CommonCarUIConfigHandler, matching
        /// the instance registered for PatternConfig.
        /// </summary>
        public BaseTextConfigHandler ItemTypeTextConfig => GetHandler<BaseTextConfigHandler>(UIConfigType.ItemTypeTextConfig);
        
        public BaseUIConfigHandler DiamondConfig => GetHandler<BaseUIConfigHandler>(UIConfigType.DiamondConfig);
        
        public BaseUIConfigHandler SDCoinConfig => GetHandler<BaseUIConfigHandler>(UIConfigType.SdCoinConfig);
        
        public BaseUIConfigHandler DDCoinConfig => GetHandler<BaseUIConfigHandler>(UIConfigType.DdCoinConfig);
        
        public BaseTextConfigHandler ServerErrorMsgConfig => GetHandler<BaseTextConfigHandler>(UIConfigType.ServerErrorMsgConfig);
        
        public CarInfoConfigHandler CarInfoConfig => GetHandler<CarInfoConfigHandler>(UIConfigType.CarInfo);

        public BaseUIConfigHandler CarUIConfig => GetHandler<BaseUIConfigHandler>(UIConfigType.CarUIConfig);
        public BaseUIConfigHandler CarRadarConfig => GetHandler<BaseUIConfigHandler>(UIConfigType.CarRadarConfig);
        public BaseUIConfigHandler CarStyleConfig => GetHandler<BaseUIConfigHandler>(UIConfigType.CarStyleConfig);
        public BaseUIConfigHandler CarPaintConfig => GetHandler<BaseUIConfigHandler>(UIConfigType.PaintConfig);

        public CommonCarUIConfigHandler CarPatternConfig => GetHandler<CommonCarUIConfigHandler>(UIConfigType.PatternConfig);

        public BaseUIConfigHandler WindShieldConfig => GetHandler<BaseUIConfigHandler>(UIConfigType.WindshieldConfig);
        
        public BaseUIConfigHandler WheelConfig => GetHandler<BaseUIConfigHandler>(UIConfigType.WheelConfig);

        public CommonCarUIConfigHandler HeadLightConfig => GetHandler<CommonCarUIConfigHandler>(UIConfigType.HeadLightConfig);

        public CommonCarUIConfigHandler TailLightConfig => GetHandler<CommonCarUIConfigHandler>(UIConfigType.TailLightConfig);

        public BaseUIConfigHandler LEDPatternConfig => GetHandler<BaseUIConfigHandler>(UIConfigType.LEDPatternConfig);

        public BaseUIConfigHandler LEDColorConfig => GetHandler<BaseUIConfigHandler>(UIConfigType.LEDColorConfig);

        public BaseUIConfigHandler LicensePlateConfig => GetHandler<BaseUIConfigHandler>(UIConfigType.LicensePlateConfig);

        public BaseUIConfigHandler SpeedometerConfig => GetHandler<BaseUIConfigHandler>(UIConfigType.SpeedometerConfig);

        public BaseUIConfigHandler TachometerConfig => GetHandler<BaseUIConfigHandler>(UIConfigType.TachometerConfig);
        
        public BaseUIConfigHandler TachometerStyleConfig => GetHandler<BaseUIConfigHandler>(UIConfigType.TachometerStyleConfig);

        public BaseUIConfigHandler WingConfig => GetHandler<BaseUIConfigHandler>(UIConfigType.WingConfig);

        public BaseUIConfigHandler StickerConfig => GetHandler<BaseUIConfigHandler>(UIConfigType.StickerConfig);
        
        public BaseTextConfigHandler LocationConfig => GetHandler<BaseTextConfigHandler>(UIConfigType.LocationConfig);
        
        public TitleConfigHandler TitleConfig => GetHandler<TitleConfigHandler>(UIConfigType.TitleConfig);
        
        public StageConfigHandler StageConfig => GetHandler<StageConfigHandler>(UIConfigType.StageConfig);
        
        public PartnerConfigHandler PartnerConfig => GetHandler<PartnerConfigHandler>(UIConfigType.PartnerConfig);
        
        public BaseUIConfigHandler SecretaryConfig => GetHandler<BaseUIConfigHandler>(UIConfigType.SecretaryConfig);
        
        public BaseUIConfigHandler SecretaryClothesConfig => GetHandler<BaseUIConfigHandler>(UIConfigType.SecretaryClothesConfig);

        public BaseUIConfigHandler VictoryPerformConfig => GetHandler<BaseUIConfigHandler>(UIConfigType.VictoryPerformConfig);
        
        public BaseUIConfigHandler BonusPerformConfig => GetHandler<BaseUIConfigHandler>(UIConfigType.BonusPerformConfig);

        public PcUIConfigHandler PcConfig => GetHandler<PcUIConfigHandler>(UIConfigType.PcConfig);
        
        public BaseUIConfigHandler RankConfig => GetHandler<BaseUIConfigHandler>(UIConfigType.RankConfig);
        
        public BaseTextConfigHandler LoginConfig => GetHandler<BaseTextConfigHandler>(UIConfigType.LoginConfig);

        public BaseTextConfigHandler MainConfig => GetHandler<BaseTextConfigHandler>(UIConfigType.MainConfig);

        public BaseTextConfigHandler MailConfig => GetHandler<BaseTextConfigHandler>(UIConfigType.MailConfig);

        public BaseTextConfigHandler ProfileConfig => GetHandler<BaseTextConfigHandler>(UIConfigType.ProfileConfig);

        public BaseTextConfigHandler GameSettingConfig => GetHandler<BaseTextConfigHandler>(UIConfigType.GameSettingConfig);

        public BaseTextConfigHandler BundleConfig => GetHandler<BaseTextConfigHandler>(UIConfigType.BundleConfig);
        
        public BaseTextConfigHandler WorkshopConfig => GetHandler<BaseTextConfigHandler>(UIConfigType.WorkshopConfig);
        
        public BaseTextConfigHandler DEVEConfig => GetHandler<BaseTextConfigHandler>(UIConfigType.DEVEConfig);

        public BaseTextConfigHandler LocalMsgConfig => GetHandler<BaseTextConfigHandler>(UIConfigType.LocalMsg);

        public BaseTextConfigHandler TeamConfig => GetHandler<BaseTextConfigHandler>(UIConfigType.TeamConfig);
        
        /// <summary>
        /// A plain field assigned in the constructor. Unlike the properties, it skips GetHandler,
        /// so reading it calls no Init.
        /// </summary>
        public TeamLogoInfoConfigHandler TeamLogoConfig;

        public BaseUIConfigHandler PhotoFrameConfig => GetHandler<BaseUIConfigHandler>(UIConfigType.PhotoFrameConfig);
        
        public BaseUIConfigHandler CDConfig => GetHandler<BaseUIConfigHandler>(UIConfigType.CDConfig);
        
        public BaseUIConfigHandler BuffEffectConfig => GetHandler<BaseUIConfigHandler>(UIConfigType.BuffEffectConfig);
        
        public BaseUIConfigHandler ItemConfig => GetHandler<BaseUIConfigHandler>(UIConfigType.ItemConfig);
        
        public BaseTextConfigHandler ItemInfoConfig => GetHandler<BaseTextConfigHandler>(UIConfigType.ItemInfoConfig);
        
        public BaseTextConfigHandler VIPConfig => GetHandler<BaseTextConfigHandler>(UIConfigType.VipConfig);
        
        public BaseUIConfigHandler VIPCardConfig => GetHandler<BaseUIConfigHandler>(UIConfigType.VipCardConfig);
        
        public BaseTextConfigHandler KrgConfig => GetHandler<BaseTextConfigHandler>(UIConfigType.KrgConfig);
        
        public BaseTextConfigHandler GachaConfig => GetHandler<BaseTextConfigHandler>(UIConfigType.GachaConfig);
        
        /// <summary>
        /// Also built in the constructor outside the handler map, so language changes and init
        /// resets do not reach it through this class.
        /// </summary>
        public UIConfigHandler UIConfig;

        #endregion

        #region 公共方法
        
        /// <summary>
        /// Each of these four reads calls GetText with a LocalMsg id. The string is looked up each
        /// time, not cached here.
        /// </summary>
        public string GetText_Confirm => GetText(UIConfigType.LocalMsg, "202");
        
        public string GetText_Cancel => GetText(UIConfigType.LocalMsg, "203");
        
        public string GetText_Yes => GetText(UIConfigType.LocalMsg, "200");
        
        public string GetText_No => GetText(UIConfigType.LocalMsg, "201");

        /// <summary>
        /// 根据团队挑战关卡的解锁条件获取提示文字
        /// </summary>
        public string GetText_TeamChallengeUnlockCondition(TeamLevelUnlockData.UnlockCondition condition,int param)
        {
            // None short-circuits to null without touching TeamConfig. Any other condition builds
            // its key from the enum's integer value, so a condition whose value is 2 reads
            // "cond_2", and param fills the {0} slot of that text.
            return condition == TeamLevelUnlockData.UnlockCondition.None ? null 
                : string.Format(TeamConfig.GetText("cond_"+(int)condition),param);
        }

        public void InitLanguageKey(string languageKey)
        {
            // The stored key always carries the underscore prefix, so the comparison must also use
            // the prefixed form. The initial null never equals it, so the first call always
            // proceeds.
            var key = "_" + languageKey;
            if (LanguageKey == key)
            {
                // Asking for the language already set returns early, and no handler or control is
                // notified.
                return;
            }
            // The key is assigned before any notification, so handlers and controls that read
            // LanguageKey during the callbacks see the new value.
            LanguageKey = key;
            foreach (var handler in _handlerMap.Values)
            {
                handler.LanguageChanged();
            }
            // Controls are refreshed only after every handler has been told about the change. A
            // Refresh that registers or unregisters a control during this loop would modify the
            // set mid-enumeration, and HashSet enumeration throws in that case.
            foreach (var localization in _allLocalization)
            {
                localization.Refresh();
            }
        }

        /// <summary>
        /// Calls ResetInitState on every handler in the map. TeamLogoConfig and UIConfig are not
        /// included.
        /// </summary>
        public void ResetDataInitState()
        {
            foreach (var handler in _handlerMap.Values)
            {
                handler.ResetInitState();
            }
        }


        /// <summary>
        /// The type must be registered, since GetHandler indexes the dictionary directly and throws
        /// for an unknown key.
        /// </summary>
        public string GetText(UIConfigType type, string id)
        {
            // Text handlers are tried first. When the registered handler is not a
            // BaseTextConfigHandler, the cast yields null and the code moves on.
            var textHandler = GetHandler<BaseTextConfigHandler>(type);
            if (textHandler != null)
            {
                return textHandler.GetText(id);
            }
            // Second attempt: a UI handler supplies the entry's name instead of a text. If the
            // handler is neither class, the result is an empty string, not null.
            var uiHandler = GetHandler<BaseUIConfigHandler>(type);
            return uiHandler == null ? string.Empty : uiHandler.GetName(id);
        }

        /// <summary>
        /// 注册控件
        /// </summary>
        public void RegisterLocalization(LocalizationTextBase localization)
        {
            _allLocalization.Add(localization);
        }

        /// <summary>
        /// 取消注册控件
        /// </summary>
        public void UnregisterLocalization(LocalizationTextBase localization)
        {
            _allLocalization.Remove(localization);
        }
        
        /// <summary>
        /// Builds the cost prompt from the TeamConfig "create_8" text, with the needed amount as
        /// {0} and the player's current diamonds as {1}.
        /// </summary>
        public string GetPayDiamondStr(int needDiamond)
        {
            // Read on every call from the player profile held by DataMgr, so the string reflects
            // the balance at that moment.
            var cur = DataMgr.Inst.PlayerProfile.Diamond;
            string c0 = cur.ToString();
            // Only a shortfall turns red. Need 50 with 30 held gives "<color=#FF0000>30</color>",
            // while need 50 with 50 held leaves "50" unmarked.
            if (cur < needDiamond)
            {
                c0 = "<color=#FF0000>" + c0 + "</color>";
            }
            return string.Format(GetText(UIConfigType.TeamConfig, "create_8"), needDiamond,c0);
        }

        /// <summary>
        /// Goes from item type to config type to handler.
        /// </summary>
        public BaseUIConfigHandler GetItemConfigHandler(ItemType itemType)
        {
            // Item types missing from the map return null instead of reaching GetHandler, which
            // would throw on an unregistered key.
            if (!_itemTypeMap.TryGetValue(itemType, out var type))
            {
                return null;
            }
            // For a mapped type the result is still null if the handler registered there is not a
            // BaseUIConfigHandler. For example, Buff and Special both return the ItemConfig
            // handler.
            return GetHandler<BaseUIConfigHandler>(type);
        }

        #endregion

        /// <summary>
        /// The handler's own Type becomes its key. Adding a second handler with the same Type
        /// throws ArgumentException.
        /// </summary>
        private void AddHandler(UIConfigBaseHandler handler)
        {
            _handlerMap.Add(handler.Type,handler);
        }

        /// <summary>
        /// Every typed access passes through here. Init runs on each call before the cast, and the
        /// dictionary indexer throws KeyNotFoundException for a type never added in the
        /// constructor.
        /// </summary>
        private T GetHandler<T>(UIConfigType type) where T : UIConfigBaseHandler
        {
            return _handlerMap[type].Init() as T;
        }

    }
}
