/*
 * Finishes a freshly built object tree so that it holds what a hand-made prefab would.
 * PageTable.Build and BootScene.Place pass their built root to Complete, and GameApp.Boot hands
 * CollectionCount to EngineAssets to size collection fields while building. Complete runs a fixed
 * series of passes over the game-assembly components under the root, each driven by static tables
 * keyed "Owner.field": tab panels, pool rows, Inspector values, reparenting and hiding, toggle
 * groups, text tables, tween graphics and, last, listeners. Each pass collects its components
 * afresh, so later passes see what earlier ones added. Building names the page in progress and
 * selects "Page/Owner" keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using ValriZo;

namespace Host
{
    /// <summary>
    /// What the prefab files hold beyond the fields a builder can see: the rows of the lists' pools,
    /// a component's window and
    /// its other own components sit on its own object, a window's content sits under its panel on
    /// its own canvas and starts hidden, a tween sits on the graphic it animates, and the buttons and toggles call the handlers' OnClick_/OnToggle_
    /// methods as listeners set in the Inspector would.
    /// </summary>
    public static class PrefabContent
    {
        /// <summary>
        /// DeclaredOnly limits each GetFields or GetField call to the one class asked.
        /// SerializedFields walks the base classes itself, so an inherited field is yielded once,
        /// by the class that declares it. MakeTabs' GetField calls therefore find only fields that
        /// the runtime class declares.
        /// </summary>
        const BindingFlags InstanceFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        /// <summary>The row each list's pool makes ("Owner.poolField", or "Page/Owner.poolField" for a list part several pages use → the row's component type).</summary>
        static readonly Dictionary<string, string> rowByPool = new Dictionary<string, string>
        {
            { "SelectListUIHandler._pool_CategoryObj", "Text" },
            { "SelectListUIHandler._pool_ListObj", "SelectListUIObj" },
            { "AudioManager.audioPlayerPool", "AudioSource" },
            { "BuffUIHandler._pool", "BuffUI" },
            { "CarExchangeStoreUIHandler.carProductPool", "CarItemUI" },
            { "CarSelectUIHandler._pool", "CarSelectUI" },
            { "CarStorePaintListUI.paintPool", "CarStorePaintUI" },
            { "CarStoreUIHandler.carProductPool", "CarItemUI" },
            { "DailyRewardMsgUIHandler._itemObjPool", "DailyRewardUIObj" },
            { "GameSettingUIHandler._carPool", "CarSelectUI" },
            { "ItemUIHandler._pool", "ItemUI" },
            { "LocationUIHandler.pool", "LocationUI" },
            { "LoginUIHandler.activityPool", "ActivityUI" },
            { "MailUIHandler.pool", "MailUI" },
            { "NewsUIHandler.activityPool", "ActivityUI" },
            { "NewsUIHandler.newsPool", "NewsUI" },
            { "PartnerUIHandler._partnerUIPool", "PartnerUI" },
            { "StoreEntryUIHandler.activityPool", "ActivityUI" },
            { "TeamBuffUIHandler._buffObjPool", "TeamBuffUIObj" },
            { "TeamChallengeUIHandler._gamePool", "TeamChallengeRankUIObj" },
            { "TeamLevelUIHandler._gamePool_MemberListObj", "TeamLevelUIObj" },
            { "TeamListUIHandler._gamePool_ListObj", "TeamListUIObj" },
            { "TeamLogoUIHandler.GamePoolElementListObj", "TeamElementUIObj" },
            { "TeamLogoUIHandler.GamePoolColorListObj", "TeamColorUIObj" },
            { "TeamMemberListUIHandler._gamePool_MemberListObj", "TeamMemberListUIObj" },
            { "TeamMemberListUIHandler._gamePool_PendingListObj", "TeamPendingListUIObj" },
            { "TimingGradeUIHandler._gridPool", "TimingGradeGrid" },
            { "TimingGradeUIHandler._pool", "TimingGradeUI" },
            { "TitleUIHandler._pool", "TitleUI" },
            { "FilterSelectCarUIHandler.GamePoolListObj", "FilterSelectListUIObj" },
            { "CarStyleFilterUI.GamePoolListObj", "FilterSelectListUIObj" },
            { "TitleFilterUI.GamePoolListObj", "FilterSelectListUIObj" },
            { "GameModeFilterUI.GamePoolListObj", "FilterSelectListUIObj" },
            { "TimingGradeFilterUI.GamePoolListObj", "FilterSelectListUIObj" },
            { "CarTypeFilterUI.GamePoolListObj", "FilterSelectListUIObj" },
            { "GachaEntryUIHandler._gamePool", "Image" },
            { "GachaUIHandler._prob_groupPool", "GachaProbObj" },
            { "BuyDiamondStoreUIHandler/ItemUIListHandler.itemPool", "DiamondProductUI" },
            { "VIPStoreUIHandler/ItemUIListHandler.itemPool", "VIPProductUI" },
            { "BufferStoreUIHandler/ItemUIListHandler.itemPool", "BufferProductUI" },
            { "SpecialItemStoreUIHandler/ItemUIListHandler.itemPool", "SpecialProductUI" },
            { "ClothingStoreUIHandler/ItemUIListHandler.itemPool", "ClothingProductUI" },
            { "CDStoreUIHandler/ItemUIListHandler.itemPool", "CDProductUI" },
            { "HeadBoxStoreUIHandler/ItemUIListHandler.itemPool", "HeadBoxProductUI" },
            { "SecretaryPerformStoreUIHandler/ItemUIListHandler.itemPool", "SecretaryPerformProductUI" },
            { "SecretarySkinStoreUIHandler/ItemUIListHandler.itemPool", "SecretarySkinProductUI" },
            { "ClothingExchangeStoreUIHandler/ItemUIListHandler.itemPool", "ClothingProductUI" },
            { "CDAlbumExchangeStoreUIHandler/ItemUIListHandler.itemPool", "CDProductUI" },
            { "HeadBoxExchangeStoreUIHandler/ItemUIListHandler.itemPool", "HeadBoxProductUI" },
            { "SecretaryPerformExchangeStoreUIHandler/ItemUIListHandler.itemPool", "SecretaryPerformProductUI" },
            { "SecretarySkinExchangeStoreUIHandler/ItemUIListHandler.itemPool", "SecretarySkinProductUI" },
            { "BufferExchangeStoreUIHandler/ItemUIListHandler.itemPool", "BufferProductUI" },
            { "SpecialExchangeStoreUIHandler/ItemUIListHandler.itemPool", "SpecialProductUI" },
            { "CarPaintStoreUIHandler/ItemUIListHandler.itemPool", "CarPaintItemUI" },
            { "CarPatternStoreUIHandler/ItemUIListHandler.itemPool", "CarPatternItemUI" },
            { "CarStickerStoreUIHandler/ItemUIListHandler.itemPool", "CarStickerItemUI" },
            { "CarWindShieldStoreUIHandler/ItemUIListHandler.itemPool", "CarWindShieldItemUI" },
            { "CarHeadLightStoreUIHandler/ItemUIListHandler.itemPool", "CarHeadLightItemUI" },
            { "CarTailLightUIHandler/ItemUIListHandler.itemPool", "CarTailLightItemUI" },
            { "CarWheelStoreUIHandler/ItemUIListHandler.itemPool", "CarWheelItemUI" },
            { "CarWingStoreUIHandler/ItemUIListHandler.itemPool", "CarWingItemUI" },
            { "CarLEDPatternStoreUIHandler/ItemUIListHandler.itemPool", "CarLEDPatternItemUI" },
            { "CarLEDColorStoreUIHandler/ItemUIListHandler.itemPool", "CarLEDColorItemUI" },
            { "CarLicensePlateStoreUIHandler/ItemUIListHandler.itemPool", "CarLicensePlateItemUI" },
            { "CarSpeedometerStoreUIHandler/ItemUIListHandler.itemPool", "CarSpeedometerItemUI" },
            { "CarTachometerStoreUIHandler/ItemUIListHandler.itemPool", "CarTachometerItemUI" },
            { "CarTachometerStyleStoreUIHandler/ItemUIListHandler.itemPool", "CarTachometerStyleItemUI" },
            { "PaintExchangeStoreUIHandler/ItemUIListHandler.itemPool", "CarPaintItemUI" },
            { "PatternExchangeStoreUIHandler/ItemUIListHandler.itemPool", "CarPatternItemUI" },
            { "StickerExchangeStoreUIHandler/ItemUIListHandler.itemPool", "CarStickerItemUI" },
            { "WindShieldExchangeStoreUIHandler/ItemUIListHandler.itemPool", "CarWindShieldItemUI" },
            { "HeadLightExchangeStoreUIHandler/ItemUIListHandler.itemPool", "CarHeadLightItemUI" },
            { "TailLightExchangeStoreUIHandler/ItemUIListHandler.itemPool", "CarTailLightItemUI" },
            { "WheelExchangeStoreUIHandler/ItemUIListHandler.itemPool", "CarWheelItemUI" },
            { "WingExchangeStoreUIHandler/ItemUIListHandler.itemPool", "CarWingItemUI" },
            { "LEDPatternExchangeStoreUIHandler/ItemUIListHandler.itemPool", "CarLEDPatternItemUI" },
            { "LEDColorExchangeStoreUIHandler/ItemUIListHandler.itemPool", "CarLEDColorItemUI" },
            { "LicensePlateExchangeStoreUIHandler/ItemUIListHandler.itemPool", "CarLicensePlateItemUI" },
            { "SpeedometerExchangeStoreUIHandler/ItemUIListHandler.itemPool", "CarSpeedometerItemUI" },
            { "TachometerStyleExchangeStoreUIHandler/ItemUIListHandler.itemPool", "CarTachometerStyleItemUI" },
        };

        /// <summary>The entries of an array or list of references that the code indexes ("Owner.field" → count; others get one).</summary>
        static readonly Dictionary<string, int> countByCollection = new Dictionary<string, int>
        {
            { "LobbyUIHandler.GoBackThisPageFirstPageBtns", 4 },
            { "DiamondConsumeUIHandler.MoneyScaleText", 6 },
            { "DiamondConsumeUIHandler.MoneyScaleObj", 6 },
            { "VIPConsumeProgressUIHandler.MoneyScaleText", 6 },
            { "VIPConsumeProgressUIHandler.ScaleObj", 6 },
            { "VIPConsumeProgressUIHandler.AchieveObjs", 6 },
            { "VIPConsumeProgressUIHandler.CurVIPObjs", 6 },
            { "VIPConsumeProgressUIHandler.VIPTipBtn", 6 },
            { "VIPConsumeProgressUIHandler.SampleVIPNumsImg", 7 },
            { "VIPConsumeProgressUIHandler.SdDiscountListText", 7 },
            { "VIPConsumeProgressUIHandler.DiamondDiscountListText", 7 },
            { "GachaUIHandler._prob_rareTotal", 4 },
            { "GachaUIHandler._prob_groupPool", 4 },
            { "GachaPlayer._gachaCardObj_10", 10 },
            { "DiamondStoreUIHandler.allItemToggles", 1 },
            { "ItemUIListHandler.currentItemUIs", 0 },
            { "ArkTweenPlayer.tweens", 0 },
            { "CarOutfitListUIHandler.outfitBtns", 3 },
            { "PartnerUI._stars", 5 },
            { "PartnerUI._starsDark", 5 },
            { "TeamLogoUIHandler.ToggleGroup", 4 },
            { "TeamLogoUIHandler.TweenPlayToggleGroup", 4 },
        };

        /// <summary>The page (PageTable.Build) whose asset is being built: entries keyed "Page/Owner" hold what differs between pages with one handler class.</summary>
        public static string Building;

        /// <summary>
        /// GameApp.Boot installs this as EngineAssets.CollectionCount, so it is asked while
        /// BuildPrefab runs, before Complete. Tab counts win over countByCollection. For
        /// SpecialStoreUIHandler's allItemToggles it returns 5, one per tab; for
        /// GachaUIHandler._prob_groupPool it returns 4; for a field that neither table names it
        /// returns -1.
        /// </summary>
        public static int CollectionCount(Type owner, string field)
        {
            int n;
            string[] tabs;
            // TabsOf reads Building, which PageTable.Build sets before it calls BuildPrefab. That
            // is how one handler class, CarOutfitStoreUIHandler, gets 4 Panel entries on
            // CarOutwardStoreNew and 10 on CarOutfitStoreNew.
            if (TabsOf(owner.Name, out tabs) && tabFields.Contains(field))
                return tabs.Length;
            // DiamondStoreUIHandler has no tabs entry, so its allItemToggles falls through to here
            // and gets 1.
            return countByCollection.TryGetValue(owner.Name + "." + field, out n) ? n : -1;
        }

        /// <summary>
        /// Store pages with tabs ("Owner" → its tabs in order, "ItemType:panel type"): each tab has an
        /// entry in each of tabFields, its toggle's ItemType and a panel of its own type.
        /// </summary>
        static readonly Dictionary<string, string[]> tabsByOwner = new Dictionary<string, string[]>
        {
            { "PropsStoreUIHandler", new[] { "VIP:VIPStoreUIHandler", "Buff:BufferStoreUIHandler", "Special:SpecialItemStoreUIHandler" } },
            { "SpecialStoreUIHandler", new[] { "Clothing:ClothingStoreUIHandler", "CDAlbum:CDStoreUIHandler", "PhotoFrame:HeadBoxStoreUIHandler",
                "VictoryPerformance:SecretaryPerformStoreUIHandler", "SecretarySkin:SecretarySkinStoreUIHandler" } },
            { "ExchangeStoreProductUIHandler", new[] { "Exchange_Clothing:ClothingExchangeStoreUIHandler", "Exchange_CDAlbum:CDAlbumExchangeStoreUIHandler", "Exchange_PhotoFrame:HeadBoxExchangeStoreUIHandler", "Exchange_VictoryPerformance:SecretaryPerformExchangeStoreUIHandler", "Exchange_SecretarySkin:SecretarySkinExchangeStoreUIHandler", "Exchange_Buff:BufferExchangeStoreUIHandler", "Exchange_Special:SpecialExchangeStoreUIHandler" } },
            { "CarOutwardStoreNew/CarOutfitStoreUIHandler", new[] { "Paint:CarPaintStoreUIHandler", "Pattern:CarPatternStoreUIHandler", "Sticker:CarStickerStoreUIHandler", "Windshield:CarWindShieldStoreUIHandler" } },
            { "CarOutfitStoreNew/CarOutfitStoreUIHandler", new[] { "HeadLight:CarHeadLightStoreUIHandler", "TailLight:CarTailLightUIHandler", "Wheel:CarWheelStoreUIHandler", "Wing:CarWingStoreUIHandler",
                "LEDPattern:CarLEDPatternStoreUIHandler", "LEDColor:CarLEDColorStoreUIHandler", "LicensePlate:CarLicensePlateStoreUIHandler", "Speedometer:CarSpeedometerStoreUIHandler",
                "Tachometer:CarTachometerStoreUIHandler", "TachometerStyle:CarTachometerStyleStoreUIHandler" } },
            { "ExchangeStoreUIHandler", new[] { "Exchange_Paint:PaintExchangeStoreUIHandler", "Exchange_Decal:PatternExchangeStoreUIHandler", "Exchange_Sticker:StickerExchangeStoreUIHandler",
                "Exchange_Glass:WindShieldExchangeStoreUIHandler", "Exchange_HeadLight:HeadLightExchangeStoreUIHandler", "Exchange_TailLight:TailLightExchangeStoreUIHandler",
                "Exchange_Wheel:WheelExchangeStoreUIHandler", "Exchange_Wing:WingExchangeStoreUIHandler", "Exchange_LEDPattern:LEDPatternExchangeStoreUIHandler",
                "Exchange_LEDColor:LEDColorExchangeStoreUIHandler", "Exchange_LicensePlate:LicensePlateExchangeStoreUIHandler", "Exchange_Speedometer:SpeedometerExchangeStoreUIHandler",
                "Exchange_TachometerStyle:TachometerStyleExchangeStoreUIHandler" } },
        };

        /// <summary>
        /// The page-specific key "Building/owner" is tried before the plain owner name, so a page's
        /// entry overrides a shared one. With Building null, the first key becomes "/owner", which
        /// no table holds.
        /// </summary>
        static bool TabsOf(string owner, out string[] tabs)
        {
            return tabsByOwner.TryGetValue(Building + "/" + owner, out tabs) || tabsByOwner.TryGetValue(owner, out tabs);
        }

        /// <summary>
        /// Each of these fields gets one entry per tab through CollectionCount. MakeTabs then fills
        /// allItemToggles and Panel; TweenPlayToggleGroup and SoundPlayToggleGroup take only the
        /// count from here.
        /// </summary>
        static readonly string[] tabFields = { "allItemToggles", "TweenPlayToggleGroup", "SoundPlayToggleGroup", "Panel" };

        /// <summary>
        /// Runs first in Complete. For every tab it sets the toggle's ItemType and builds the tab's
        /// panel under the handler, so every later pass (pool rows, Inspector values, listeners)
        /// also covers the panels. CollectionCount sized both arrays to the tab count, so index i
        /// fits each of them.
        /// </summary>
        static void MakeTabs(MonoBehaviour c)
        {
            string[] tabs;
            if (!TabsOf(c.GetType().Name, out tabs))
                return;
            // Both fields must be declared by the handler's runtime class itself, since
            // InstanceFields holds DeclaredOnly.
            var toggles = (Array)c.GetType().GetField("allItemToggles", InstanceFields).GetValue(c);
            var panels = (Array)c.GetType().GetField("Panel", InstanceFields).GetValue(c);
            // Null for pages without a car filter; the sharing step at the end of the loop is then
            // skipped.
            FieldInfo carFilter = c.GetType().GetField("FilterselectCarUI", InstanceFields);
            for (int i = 0; i < tabs.Length; i++)
            {
                // A tab such as "PhotoFrame:HeadBoxStoreUIHandler" splits into the ItemType name
                // and the panel's class name.
                string[] tab = tabs[i].Split(':');
                var toggle = (VeldaNo.ItemTypeToggle)toggles.GetValue(i);
                toggle.ItemType = (VeldaNo.ItemType)Enum.Parse(typeof(VeldaNo.ItemType), tab[0]);
                // Writes the element back into the array. If ItemTypeToggle were a value type, the
                // cast above would have changed only an unboxed copy.
                toggles.SetValue(toggle, i);
                // The panel's class is looked up in the VeldaNo namespace of the game assembly,
                // and the panel object is named after that class.
                GameObject panel = EngineAssets.BuildPrefab(tab[1], typeof(WindowHandler).Assembly.GetType("VeldaNo." + tab[1]));
                panel.transform.SetParent(c.transform, false);
                // The Panel array's element type picks which of the panel's components goes into
                // slot i.
                Component part = panel.GetComponent(panels.GetType().GetElementType());
                panels.SetValue(part, i);
                // A tab's panel shows while its tab is on; it lists the parts of the car picked in the page's own car filter.
                panel.SetActive(false);
                // Matches by name among the part's serialized fields, base classes included, so a
                // tab class that inherits FilterselectCarUI is found.
                FieldInfo partFilter = carFilter == null ? null : SerializedFields(part).FirstOrDefault(f => f.Name == carFilter.Name);
                if (partFilter != null)
                {
                    // The filter object built with the part is destroyed before the part's field
                    // is repointed. This leaves the page with one filter object that all its tabs
                    // share.
                    UnityEngine.Object.DestroyImmediate(((Component)partFilter.GetValue(part)).gameObject);
                    partFilter.SetValue(part, carFilter.GetValue(c));
                }
            }
        }

        /// <summary>Windows that the player closes with a button of their own (the handler's type).</summary>
        static readonly string[] closedByButton = { "DailyRewardMsgUIHandler" };

        /// <summary>Overlays that a page shows only while it waits for data (the component's type); they start hidden.</summary>
        static readonly string[] hiddenAtStart = { "LoadingUI", "VIPStoreUIHandler", "BufferStoreUIHandler", "SpecialItemStoreUIHandler",
            "ClothingStoreUIHandler", "CDStoreUIHandler", "HeadBoxStoreUIHandler", "SecretaryPerformStoreUIHandler", "SecretarySkinStoreUIHandler",
            "ClothingExchangeStoreUIHandler", "CDAlbumExchangeStoreUIHandler", "HeadBoxExchangeStoreUIHandler", "SecretaryPerformExchangeStoreUIHandler", "SecretarySkinExchangeStoreUIHandler", "BufferExchangeStoreUIHandler", "SpecialExchangeStoreUIHandler" };

        /// <summary>Parts that a page shows only on demand ("Owner.field"), e.g. a web view's panel; they start hidden.</summary>
        static readonly string[] fieldsHiddenAtStart = { "NewsUIHandler.webviewPanel16x9", "NewsUIHandler.webviewPanel4x3", "RankUIHandler.webviewPanel",
            "LobbyUIHandler.GoBackThisPageFirstPageBtns" };

        /// <summary>Controls that sit on their component's own object ("Owner.field"), e.g. a card that is its own button.</summary>
        static readonly string[] onOwnObject = { "CarSelectUI._carButton", "FilterSelectListUIObj._toggle" };

        /// <summary>References that point at an object of their own although the page root carries their type ("Owner.field"): a second window, a list row's own button.</summary>
        static readonly string[] onOtherObject = { "GameSettingUIHandler._raceCarHintUI",
            "CarSelectUI._changeButton",
            "CarSelectUI._buyButton",
            "CarOutfitBtn.dragingInfoUI",
            "CarOutfitBtn.lockInfoUI",
            "TeamListUIHandler._join_Window",
            "TeamListUIHandler._join_Canvas",
            "TeamBuffUIHandler._buyWindow",
            "BufferStoreUIHandler._buyWindow",
            "SpecialItemStoreUIHandler._buyWindow",
            "SelectListUIHandler._canvas_Block",
            "IBaseStoreUIHandler.window",
            "BuyDiamondStoreUIHandler.window" };

        /// <summary>A part's window that is its page's own when the part is a page, and an object of its own on a panel inside another page ("Owner.field").</summary>
        static readonly string[] windowOfPageOnly = { "IBaseItemStoreUIHandler.window" };

        /// <summary>Objects that sit under another field's object of the same component ("Owner.field" → its content), e.g. a tab's controls.</summary>
        static readonly Dictionary<string, string[]> contentUnder = new Dictionary<string, string[]>
        {
            { "TeamListUIHandler._join_Window", new[] { "_join_Logo", "_join_TeamName", "_join_TeamLevel", "_join_Location", "_join_LeaderName", "_join_Introduction", "_join_JoinBtn" } },
            { "TeamBuffUIHandler._buyWindow", new[] { "_buyWindow_BuffIcon", "_buyWindow_BuffDesc", "_buyWindow_BuffDescNum", "_buyWindow_Days", "_buyWindow_NeedCost" } },
            { "BufferStoreUIHandler._buyWindow", new[] { "_bufferBuyUIHandler", "buyConfirmUI" } },
            { "SpecialItemStoreUIHandler._buyWindow", new[] { "_bufferBuyUIHandler", "buyConfirmUI" } },
            { "GameSettingUIHandler._shortcutSetting", new[] { "_mainSwitchOn", "_carSelectOn", "_gearSelectOn", "_driveAssistOn", "_adjustOn", "_hudOn", "_headPictureOn",
                "_opponentHeadFrontOn", "_opponentHeadBackOn", "_atmt", "_currentCar", "_gameFlowMask", "_gameInterfaceMask", "_playerHeadMask", "_mainSwitchButton",
                "_carSelectButton", "_gearSelectButton", "_driveAssistButton", "_adjustButton", "_hudButton", "_headPictureButton", "_opponentHeadFrontButton", "_opponentHeadBackButton" } },
            { "GameSettingUIHandler._atmt", new[] { "_atmtSwitch", "_atLight", "_mtLight", "_atButton", "_mtButton" } },
            { "GameSettingUIHandler._currentCar", new[] { "_carNameText", "_selectCarButton" } },
            { "GameSettingUIHandler._raceCarSetting", new[] { "_scrollRect", "_carRoot", "_changingCarMask", "_openRaceCarhintBtn", "_raceCarHintUI" } },
            { "GameSettingUIHandler._raceCarHintUI", new[] { "_closeRaceCarhintBtn" } },
            { "CarOutfitUIInfo.container", new[] { "nameText" } },
            { "CarSelectUI._frame", new[] { "_changeButton" } },
            { "CarSelectUI._frameGray", new[] { "_buyButton" } },
            { "CarModifyUIHandler.outwardScrollRect", new[] { "paintToggle", "patternToggle", "stickerToggle", "windshieldToggle" } },
            { "CarModifyUIHandler.outfitScrollRect", new[] { "headLightToggle", "tailLightToggle", "wheelToggle", "wingToggle", "ledPatternToggle", "ledColorToggle",
                "licensePlateToggle", "speedometerToggle", "tachometerToggle" } },
            { "NewsUIHandler.webviewPanel16x9", new[] { "webviewRoot16x9", "webViewTitle16x9", "closeWebviewBtn16x9" } },
            { "NewsUIHandler.webviewPanel4x3", new[] { "webviewRoot4x3", "webViewTitle4x3", "closeWebviewBtn4x3" } },
            { "RankUIHandler.webviewPanel", new[] { "webviewRoot", "closeWebviewBtn" } },
            { "CommonMsgPopUIHandler._btnL_UI", new[] { "_btnL" } },
            { "CommonMsgPopUIHandler._btnR_UI", new[] { "_btnR" } },
            { "CommonMsgPopUIHandler._input_MultiLineRoot", new[] { "_input_MultiLine", "_input_MultiLine_CharacterNum" } },
            { "GachaUIHandler._btnArea", new[] { "_btnRoot_1", "_btnRoot_10" } },
            { "GachaUIHandler._btnRoot_1", new[] { "_currencyIcon_1", "_price_1" } },
            { "GachaUIHandler._btnRoot_10", new[] { "_currencyIcon_10", "_price_10" } },
            { "BaseFilterUI.RootPanel", new[] { "ContentListPanel" } },
        };

        /// <summary>Buttons of their own under a field's object ("Owner.field" → "method:its content's fields", each), e.g. a second set of a page's buttons; each calls the handler's method of its name.</summary>
        static readonly Dictionary<string, string[]> buttonsUnder = new Dictionary<string, string[]>
        {
            { "GachaUIHandler._btnRoot_PlayGacha", new[] { "OnClick_StartGacha1:_btn_PlayGacha_CurrencyIcon_1,_btn_PlayGacha_Price_1",
                "OnClick_StartGacha10:_btn_PlayGacha_CurrencyIcon_10,_btn_PlayGacha_Price_10" } },
        };

        /// <summary>References that name the object another field of the component names ("Owner.field" → that field), e.g. the confirm panel's bought view, its own-item part until the code points it elsewhere.</summary>
        static readonly Dictionary<string, string> sameObjectAs = new Dictionary<string, string>
        {
            { "StoreItemConfirmInfoUI.isBoughtUI", "isOwnItem" },
        };

        /// <summary>Controls that sit in an object a part of the component holds ("Owner.field" → "part.field"), e.g. a store's equip button in the part of its confirm panel that shows an owned item.</summary>
        static readonly Dictionary<string, string> inPartOf = new Dictionary<string, string>
        {
            { "IBaseItemStoreUIHandler.equipConfirmBtn", "confirmInfoUI.isOwnItem" },
            { "IBaseStoreUIHandler.equipConfirmBtn", "buyConfirmUI.isChangeItem" },
        };

        /// <summary>Scroll views whose content is another field's object ("Owner.scrollView" → the content's field), e.g. where a list's rows are made.</summary>
        static readonly Dictionary<string, string> scrollContentByField = new Dictionary<string, string>
        {
            { "CarStorePaintListUI.paintScrollViewSnap", "paintRoot" },
        };

        /// <summary>
        /// Toggles that share a ToggleGroup ("Owner.group" → the toggle fields; a field holding
        /// ToggleRemind-like parts, or an array or list of them, gives their "Toggle").
        /// </summary>
        static readonly Dictionary<string, string[]> toggleGroups = new Dictionary<string, string[]>
        {
            { "GameSettingUIHandler.tabs", new[] { "_shortcutToggle", "_raceCarToggle" } },
            { "TeamListUIHandler.tabs", new[] { "_teamListToggle", "_createTeamToggle" } },
            { "TeamMemberListUIHandler.tabs", new[] { "_memberToggle", "_pendingToggle" } },
            { "LobbyUIHandler.bottomBar", new[] { "goToHomePageToggle", "goToSDHelperPageToggle", "goToTeamPageToggle", "goToStorePageToggle", "goToQRCodePageBtn" } },
            { "CarOutfitListUIHandler.slots", new[] { "outfitBtns" } },
            { "CarModifyUIHandler.categories", new[] { "outwardToggle", "outfitToggle" } },
            { "CarModifyUIHandler.outward", new[] { "paintToggle", "patternToggle", "stickerToggle", "windshieldToggle" } },
            { "CarModifyUIHandler.outfit", new[] { "headLightToggle", "tailLightToggle", "wheelToggle", "wingToggle", "ledPatternToggle", "ledColorToggle",
                "licensePlateToggle", "speedometerToggle", "tachometerToggle" } },
            { "TeamLogoUIHandler.tabs", new[] { "ToggleGroup" } },
            { "TeamSettingUIHandler.joinTypes", new[] { "_joinSetting_NeedCheck_Toggle", "_joinSetting_DirectlyJoin_Toggle", "_joinSetting_NoJoin_Toggle" } },
        };

        /// <summary>Lists whose rows' toggles share a ToggleGroup on the rows' parent ("Owner.poolField" → the row's toggle field).</summary>
        static readonly Dictionary<string, string> rowToggleGroups = new Dictionary<string, string>
        {
            { "SelectListUIHandler._pool_ListObj", "_toggle" },
            { "FilterSelectCarUIHandler.GamePoolListObj", "_toggle" },
            { "TimingGradeFilterUI.GamePoolListObj", "_toggle" },
        };

        /// <summary>
        /// Called with f.DeclaringType, so an entry such as IBaseStoreUIHandler.window covers every
        /// class that inherits that field.
        /// </summary>
        static bool OnOtherObject(Type owner, string field)
        {
            return onOtherObject.Contains(owner.Name + "." + field);
        }

        /// <summary>Buttons and toggles whose Inspector listener calls a handler method not named OnClick_/OnToggle_ ("Owner.field" → method); a name that is no field of the owner gets a button of its own.</summary>
        static readonly Dictionary<string, string> listenerByField = new Dictionary<string, string>
        {
            { "GameSettingUIHandler._shortcutToggle", "OnChangeToShortcutSetting" },
            { "GameSettingUIHandler._raceCarToggle", "OnChangeToRaceCar" },
            { "TeamListUIObj._teamName", "ShowJoinWindow" },
            { "TeamMemberListUIObj._name", "ShowInfoWindow" },
            { "TeamPendingListUIObj._name", "ShowInfoWindow" },
            { "TeamLogoUIHandler.ToggleGroup", "OnTabClick" },
            { "TeamElementUIObj.image", "OnSelect" },
            { "TeamColorUIObj.img", "OnSelect" },
            { "TeamLogoUIHandler.OnCheckConfirm", "OnCheckConfirm" },
            { "TeamLogoUIHandler.OnResetToDefault", "OnResetToDefault" },
            { "StoreEntryUIHandler.GiftCarBtn", "OnGiftCar" },
            { "VIPStoreUIHandler.VIPBtn", "OnConsumeProgress" },
            { "ArcadeLoginUIHandler.showQRCodeBtn", "ShowQRCode" },
            { "ArcadeLoginUIHandler.showScannerBtn", "ShowScanner" },
        };

        /// <summary>Buttons of an array whose Inspector listeners call a handler method with a string argument ("Owner.field" → the method, then each button's argument in order).</summary>
        static readonly Dictionary<string, string[]> listenerWithArgumentByField = new Dictionary<string, string[]>
        {
            { "LobbyUIHandler.GoBackThisPageFirstPageBtns", new[] { "GoBackThisPageFirstPage", "Profile", "GameSetting", "Team", "Store" } },
        };

        /// <summary>Switches whose change the Inspector joins to a handler method ("Owner.field" → method); a tap on the switch flips it.</summary>
        static readonly Dictionary<string, string> switches = new Dictionary<string, string>
        {
            { "TeamChallengeUIHandler._setting_EvaluateSwitch", "OnValueChanged_EvaluateSwitch" },
        };

        /// <summary>
        /// OnClick_/OnToggle_ methods whose control is a field not named after them ("Owner.method" →
        /// field); a list's pool field puts the control in each row, so the row is the control's parent,
        /// a window ("field" or "part.field") puts it on the window's panel.
        /// </summary>
        static readonly Dictionary<string, string> fieldByListenerMethod = new Dictionary<string, string>
        {
            { "GachaEntryUIHandler.OnClick_EnterGacha", "_gamePool" },
            { "SelectListUIObj.OnToggle", "_toggle" },
            { "SelectListUIObj.OnClick_Locked", "_lockedRoot" },
            { "SelectListUIHandler.OnClick_BackBtn", "_pageTitleUI.BackBtn" },
            { "GachaUIHandler.OnClick_StartGacha1", "_btnRoot_1" },
            { "GachaUIHandler.OnClick_StartGacha10", "_btnRoot_10" },
            { "GachaUIHandler.OnClick_Skip", "_skipBtnRoot" },
            { "TeamBuffUIObj.OnClick_Buy", "_buyBtnRoot" },
            { "TeamBuffUIHandler.OnClick_SelectDays", "_buyWindow" },
            { "TeamBuffUIHandler.OnClick_Buy", "_buyWindow" },
            { "TeamMemberListUIHandler.OnClick_BuyMemberMax", "_buyMemberMaxBtnRoot" },
            { "TeamMemberListUIHandler.OnClick_Agree", "_pendingInfoWindow._window" },
            { "TeamMemberListUIHandler.OnClick_Reject", "_pendingInfoWindow._window" },
            { "BufferStoreUIHandler.OnClick_BuyWindow", "BuyWindowBtnObj" },
            { "SpecialItemStoreUIHandler.OnClick_BuyWindow", "BuyWindowBtnObj" },
        };

        /// <summary>
        /// Overrides Wire's own name matching. Null means the method's control is found by its
        /// normalized name; GachaUIHandler's OnClick_Skip, for example, gives "_skipBtnRoot".
        /// </summary>
        public static string FieldOfListener(Type owner, string method)
        {
            string field;
            return fieldByListenerMethod.TryGetValue(owner.Name + "." + method, out field) ? field : null;
        }

        /// <summary>Plain values set in the Inspector ("Owner.field" → the value as JSON), e.g. a list's order or a filter's entries.</summary>
        static readonly Dictionary<string, string> inspectorValues = new Dictionary<string, string>
        {
            { "ItemUIHandler._itemSort", "['Buff_SdCoin_01','Buff_CarExp_01','Buff_PartnerExp_01','Buff_N2O_01','Buff_CarAllMax_01','Special_CarLevel_30','Special_PartnerLevel_5','Special_PlayerRename','CarTrial']" },
            { "GameModeFilterUI.FilterAry", "[{Mode:0,TextID:'57'},{Mode:2,TextID:'58'},{Mode:3,TextID:'59'},{Mode:4,TextID:'60'},{Mode:5,TextID:'61'}]" },
            { "TitleFilterUI.FilterAry", "[{Style:0,TextID:'55'},{Style:3,TextID:'91'},{Style:5,TextID:'92'},{Style:6,TextID:'93'}]" },
            { "BindInfoUIHandler.CarNameColor", "{r:1,g:1,b:1,a:1}" },
            { "BindInfoUIHandler.CarLvColor", "{r:1,g:0.8,b:0,a:1}" },
            { "VIPStoreUIHandler.itemType", "40" },
            { "BufferStoreUIHandler.itemType", "46" },
            { "SpecialItemStoreUIHandler.itemType", "49" },
            { "VIPStoreUIHandler/ItemUIListHandler.Mode", "'Product'" },
            { "BufferStoreUIHandler/ItemUIListHandler.Mode", "'Product'" },
            { "SpecialItemStoreUIHandler/ItemUIListHandler.Mode", "'Product'" },
            { "ClothingStoreUIHandler.itemType", "41" },
            { "CDStoreUIHandler.itemType", "45" },
            { "HeadBoxStoreUIHandler.itemType", "48" },
            { "SecretaryPerformStoreUIHandler.itemType", "62" },
            { "SecretarySkinStoreUIHandler.itemType", "64" },
            { "ClothingStoreUIHandler/ItemUIListHandler.Mode", "'Product'" },
            { "CDStoreUIHandler/ItemUIListHandler.Mode", "'Product'" },
            { "HeadBoxStoreUIHandler/ItemUIListHandler.Mode", "'Product'" },
            { "SecretaryPerformStoreUIHandler/ItemUIListHandler.Mode", "'Product'" },
            { "SecretarySkinStoreUIHandler/ItemUIListHandler.Mode", "'Product'" },
            { "ClothingExchangeStoreUIHandler.itemType", "541" },
            { "ClothingExchangeStoreUIHandler/ItemUIListHandler.Mode", "'Product'" },
            { "CDAlbumExchangeStoreUIHandler.itemType", "545" },
            { "CDAlbumExchangeStoreUIHandler/ItemUIListHandler.Mode", "'Product'" },
            { "HeadBoxExchangeStoreUIHandler.itemType", "548" },
            { "HeadBoxExchangeStoreUIHandler/ItemUIListHandler.Mode", "'Product'" },
            { "SecretaryPerformExchangeStoreUIHandler.itemType", "562" },
            { "SecretaryPerformExchangeStoreUIHandler/ItemUIListHandler.Mode", "'Product'" },
            { "SecretarySkinExchangeStoreUIHandler.itemType", "564" },
            { "SecretarySkinExchangeStoreUIHandler/ItemUIListHandler.Mode", "'Product'" },
            { "BufferExchangeStoreUIHandler.itemType", "546" },
            { "BufferExchangeStoreUIHandler/ItemUIListHandler.Mode", "'Product'" },
            { "SpecialExchangeStoreUIHandler.itemType", "549" },
            { "SpecialExchangeStoreUIHandler/ItemUIListHandler.Mode", "'Product'" },
            { "CarStyleFilterUI.FilterAry", "[{Style:-1,NameKey:'Style0'},{Style:0,NameKey:'Style1'},{Style:1,NameKey:'Style2'},{Style:2,NameKey:'Style3'},{Style:3,NameKey:'Style4'}]" },
            { "BuyDiamondStoreUIHandler/ItemUIListHandler.Mode", "'Product'" },
            { "CarStorePaintListUI/ScrollViewSnap.pageSelectionContainer", "null" },
            { "CarOutwardStoreNew/CarOutfitStoreUIHandler.thisUIName", "'CarOutwardStoreNew'" },
            { "CarOutfitStoreNew/CarOutfitStoreUIHandler.thisUIName", "'CarOutfitStoreNew'" },
            { "PaintExchangeStoreUIHandler.itemType", "510" },
            { "PatternExchangeStoreUIHandler.itemType", "511" },
            { "StickerExchangeStoreUIHandler.itemType", "512" },
            { "WindShieldExchangeStoreUIHandler.itemType", "513" },
            { "HeadLightExchangeStoreUIHandler.itemType", "520" },
            { "TailLightExchangeStoreUIHandler.itemType", "521" },
            { "WheelExchangeStoreUIHandler.itemType", "522" },
            { "WingExchangeStoreUIHandler.itemType", "524" },
            { "LEDPatternExchangeStoreUIHandler.itemType", "525" },
            { "LEDColorExchangeStoreUIHandler.itemType", "526" },
            { "LicensePlateExchangeStoreUIHandler.itemType", "527" },
            { "SpeedometerExchangeStoreUIHandler.itemType", "528" },
            { "TachometerStyleExchangeStoreUIHandler.itemType", "530" },
            { "ExchangeStoreUIHandler/ItemUIListHandler.Mode", "'Product'" },
        };

        /// <summary>Pages whose window opens with a tween (page asset → its seconds); the others open at once.</summary>
        static readonly Dictionary<string, float> showTweenByPage = new Dictionary<string, float>
        {
            { "ArkUI_SelectList", 0.2f },
            { "ArkUI_CarStoreNew", 0.2f },
        };

        /// <summary>
        /// Each listed field gets its JSON parsed into the field's own type: "'Product'" becomes
        /// the field's enum or string value, "40" a number, and "null" clears a reference. Keys go
        /// through ByOwner, so "BufferStoreUIHandler/ItemUIListHandler.Mode" reaches the list
        /// inside that store's panel.
        /// </summary>
        static void SetInspectorValues(MonoBehaviour c)
        {
            foreach (FieldInfo f in SerializedFields(c))
            {
                string json;
                // The key uses the runtime class's name even for an inherited field, unlike the
                // tables that are read with DeclaringType.
                if ((json = ByOwner(inspectorValues, c, c.GetType().Name + "." + f.Name)) != null)
                    f.SetValue(c, Newtonsoft.Json.JsonConvert.DeserializeObject(json, f.FieldType));
            }
        }

        /// <summary>Content that a page fills before its panel opens (in OnShowBefore), so it sits beside the panel ("Owner.field").</summary>
        static readonly string[] besidePanel = { "GachaEntryUIHandler._gamePool", "TitleUIHandler._titleFilterUI", "BuffUIHandler._filterUI",
            "CarOutfitStoreUIHandler.FilterselectCarUI", "ExchangeStoreUIHandler.FilterselectCarUI" };

        /// <summary>Of those, content that the page hides with its panel alone (its window's Hide(false) keeps the page's canvas on): it goes under the panel once started.</summary>
        static readonly string[] underPanelOnceStarted = { "BuffUIHandler._filterUI" };

        /// <summary>Parts that a page holds beside its panel ("Owner" → "name:component type"), e.g. the Team page's off-screen logo capture.</summary>
        static readonly Dictionary<string, string> partByOwner = new Dictionary<string, string>
        {
            { "TeamUIHandler", "CaptureLogoCanvas:TeamLogoCapture" },
        };

        /// <summary>GameObject fields whose object carries an image ("Owner.field"), e.g. a highlight frame.</summary>
        static readonly string[] imageOn = { "TeamLogoUIHandler.ElementsSelectBox", "TeamLogoUIHandler.ColorsSelectBox" };

        /// <summary>
        /// The table a LocalizationText reads, by a part above it: "Owner.object" for the text's
        /// object, else "Owner" for all its texts; the others read the default ItemTypeTextConfig.
        /// </summary>
        static readonly Dictionary<string, VeldaNo.UIConfigType> textTables = new Dictionary<string, VeldaNo.UIConfigType>
        {
            { "TeamMainUIHandler", VeldaNo.UIConfigType.TeamConfig },
            { "TeamMainUIHandler._location", VeldaNo.UIConfigType.LocationConfig },
            { "TeamListUIHandler", VeldaNo.UIConfigType.TeamConfig },
            { "TeamListUIHandler._text_Create_Location_Value", VeldaNo.UIConfigType.LocationConfig },
            { "TeamListUIHandler._join_Location", VeldaNo.UIConfigType.LocationConfig },
            { "TeamPendingListUIObj._location", VeldaNo.UIConfigType.LocationConfig },
            { "TeamMemberListUIHandler", VeldaNo.UIConfigType.TeamConfig },
            { "TeamMemberListUIHandler._pendingInfoWindow__location", VeldaNo.UIConfigType.LocationConfig },
            { "TeamMemberListUIHandler._pendingInfoWindow__title", VeldaNo.UIConfigType.TitleConfig },
            { "TeamMemberInfoUIHandler", VeldaNo.UIConfigType.TeamConfig },
            { "TeamChallengeUIHandler", VeldaNo.UIConfigType.TeamConfig },
        };

        /// <summary>
        /// Walks up from the text's parent. At each ancestor, every MonoBehaviour is tried with
        /// "Owner.textName" first and then "Owner", and the first hit ends the search, so the
        /// nearest owner wins. A text named _location under TeamMainUIHandler reads LocationConfig;
        /// its other texts read TeamConfig.
        /// </summary>
        static void SetTextTable(VeldaNo.LocalizationTextBase text)
        {
            for (Transform t = text.transform.parent; t != null; t = t.parent)
            {
                foreach (MonoBehaviour owner in t.GetComponents<MonoBehaviour>())
                {
                    foreach (string key in new[] { owner.GetType().Name + "." + text.name, owner.GetType().Name })
                    {
                        // A miss still writes: TryGetValue sets its out argument to the enum's
                        // default. A text that no key matches therefore ends with
                        // default(UIConfigType) in Type.
                        if (textTables.TryGetValue(key, out text.Type))
                            return;
                    }
                }
            }
        }

        /// <summary>References to a component of an object above the owner ("Owner.field"), e.g. a part's page handler.</summary>
        static readonly string[] inParent = { "GachaPlayer._gachaUIHandler" };

        /// <summary>
        /// Changes root in place and returns it. The passes run in a set order because each relies
        /// on the earlier ones. Rows and panels must exist before they are moved, hidden or
        /// grouped. Objects must sit in their final parents before text tables are read from their
        /// ancestors. Listeners are wired last.
        /// </summary>
        public static GameObject Complete(GameObject root)
        {
            // Tab panels come first, so every later pass finds their components among root's
            // children.
            foreach (MonoBehaviour c in GameComponents(root))
                MakeTabs(c);
            string part;
            foreach (MonoBehaviour c in GameComponents(root))
            {
                // An entry such as "CaptureLogoCanvas:TeamLogoCapture" gives the object's name and
                // its component class. The class is looked up by its simple name across the game
                // assembly.
                if (!partByOwner.TryGetValue(c.GetType().Name, out part))
                    continue;
                GameObject go = EngineAssets.BuildPrefab(part.Split(':')[0], typeof(WindowHandler).Assembly.GetTypes().First(t => t.Name == part.Split(':')[1]), typeof(Canvas));
                // Placed under the handler for now. PutContentUnderPanel will move it under the
                // panel, and a later pass takes it back out.
                go.transform.SetParent(c.transform, false);
            }
            foreach (MonoBehaviour c in GameComponents(root))
            {
                // The object of each listed GameObject field gets an Image, so a selection box has
                // a graphic.
                foreach (FieldInfo f in SerializedFields(c).Where(f => imageOn.Contains(c.GetType().Name + "." + f.Name)))
                    ((GameObject)f.GetValue(c)).AddComponent<Image>();
            }
            // Components that later passes add, such as pool rows, are not visited by this pass
            // and keep what the builder gave them.
            foreach (MonoBehaviour c in GameComponents(root))
                SetInspectorValues(c);
            float showSeconds;
            // Only page roots named in showTweenByPage get the tween, matched as
            // "ArkUI_SelectList". Complete runs on the template before any Instantiate, so the
            // name has no "(Clone)" suffix yet.
            if (root.GetComponent<WindowHandler>() != null && showTweenByPage.TryGetValue(root.name, out showSeconds))
            {
                root.GetComponent<WindowHandler>().ShowAnimType = WindowAnimType.Tween;
                // The show tween sits in WindowHandler's private onShowTween field. Its Duration
                // becomes the table's seconds, 0.2 for both listed pages.
                var tween = (ArkTweenPlayer)typeof(WindowHandler).GetField("onShowTween", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(root.GetComponent<WindowHandler>());
                tween.Duration = showSeconds;
            }
            // Pool rows are made before toggles are grouped and listeners are wired, since both of
            // those passes reach into the new row templates.
            foreach (MonoBehaviour c in GameComponents(root))
                MakePoolRows(c);
            foreach (MonoBehaviour c in GameComponents(root))
            {
                // For each inParent field, the nearest ancestor that carries the field's type
                // replaces the builder's value, or null goes in when no ancestor does.
                foreach (FieldInfo f in SerializedFields(c).Where(f => inParent.Contains(c.GetType().Name + "." + f.Name)))
                {
                    Component fresh = f.GetValue(c) as Component;
                    Transform above = c.transform.parent;
                    // The search starts at the parent, so a component on c's own object is never
                    // picked.
                    while (above != null && above.GetComponent(f.FieldType) == null)
                        above = above.parent;
                    f.SetValue(c, above != null ? above.GetComponent(f.FieldType) : null);
                    // Only an object under c, the one the builder made for the field, is
                    // destroyed; an object outside c is left alone.
                    if (fresh != null && fresh.transform.IsChildOf(c.transform))
                        UnityEngine.Object.DestroyImmediate(fresh.gameObject);
                }
            }
            // Runs before PutContentUnder, so the content lists already see the owners' own
            // components and the window panels that this pass moved.
            foreach (MonoBehaviour c in GameComponents(root))
                UseOwnComponents(c);
            foreach (MonoBehaviour c in GameComponents(root))
                PutContentUnder(c);
            foreach (MonoBehaviour c in GameComponents(root))
                GroupToggles(c);
            // The root is excluded. The VipStore page's root carries VIPStoreUIHandler itself
            // (PageTable), and hiding it would hide the whole page. MakeTabs has already hid the
            // tab panels listed here.
            foreach (MonoBehaviour c in GameComponents(root).Where(c => hiddenAtStart.Contains(c.GetType().Name) && c.gameObject != root))
                c.gameObject.SetActive(false);
            foreach (MonoBehaviour c in GameComponents(root))
            {
                // An array field hides each element's object:
                // LobbyUIHandler.GoBackThisPageFirstPageBtns hides all 4 buttons. A single value
                // is wrapped in a one-element array.
                foreach (FieldInfo f in SerializedFields(c).Where(f => fieldsHiddenAtStart.Contains(c.GetType().Name + "." + f.Name)))
                foreach (object hidden in f.GetValue(c) as Array ?? new[] { f.GetValue(c) })
                    ObjectOf(hidden).SetActive(false);
            }
            // Includes inactive windows and visits parents before children. A nested window first
            // moves, with the outer content, under the outer panel; then it gathers its own
            // content under its own panel.
            foreach (WindowHandler window in root.GetComponentsInChildren<WindowHandler>(true))
                PutContentUnderPanel(window);
            // Runs after PutContentUnderPanel because it undoes that move for besidePanel content.
            // That content then sits on the handler's object, beside the hidden panel.
            foreach (MonoBehaviour c in GameComponents(root))
            {
                foreach (FieldInfo f in SerializedFields(c).Where(f => besidePanel.Contains(c.GetType().Name + "." + f.Name)))
                {
                    Transform content = ((Component)f.GetValue(c)).transform;
                    // The parent the content has now, normally the panel it was just put under, is
                    // kept for UnderPanelOnceStarted.
                    Transform panel = content.parent;
                    content.SetParent(c.transform, false);
                    if (underPanelOnceStarted.Contains(c.GetType().Name + "." + f.Name))
                        content.gameObject.AddComponent<UnderPanelOnceStarted>().Panel = panel;
                }
                // The partByOwner object built at the top of Complete is found by name among all
                // descendants, inactive ones included. It is moved out of the panel and back onto
                // the handler.
                if (partByOwner.TryGetValue(c.GetType().Name, out part))
                    c.GetComponentsInChildren<Transform>(true).First(t => t.name == part.Split(':')[0]).SetParent(c.transform, false);
            }
            // Runs after all the moves, because a text's table comes from the ancestors it has at
            // this point.
            foreach (VeldaNo.LocalizationTextBase text in root.GetComponentsInChildren<VeldaNo.LocalizationTextBase>(true))
                SetTextTable(text);
            // Each tween whose object lacks the graphic it drives gets one: a number tween gets a
            // Text, a gradient tween a Gradient, and a colour or sprite tween an Image, unless
            // some MaskableGraphic is already there.
            foreach (IArkTween tween in root.GetComponentsInChildren<IArkTween>(true))
            {
                GameObject go = tween.gameObject;
                if (tween is ArkNumTween && go.GetComponent<Text>() == null)
                    go.AddComponent<Text>();
                else if (tween is ArkGradientColorTween && go.GetComponent<UnityEngine.UI.Extensions.Gradient>() == null)
                    go.AddComponent<UnityEngine.UI.Extensions.Gradient>();
                else if ((tween is ArkColorTween || tween is ArkSpriteAnimTween) && go.GetComponent<MaskableGraphic>() == null)
                    go.AddComponent<Image>();
            }
            // Listeners are wired last, once every control, row and panel sits where it stays.
            foreach (MonoBehaviour c in GameComponents(root))
            {
                // Name-based OnClick_/OnToggle_ wiring runs first; the tables below then add the
                // listeners that name matching cannot find.
                InspectorListeners.Wire(c);
                foreach (FieldInfo f in SerializedFields(c))
                {
                    string method;
                    if (listenerByField.TryGetValue(c.GetType().Name + "." + f.Name, out method))
                    {
                        // A list or array field binds each of its toggles:
                        // TeamLogoUIHandler.ToggleGroup's 4 toggles all call OnTabClick. Any other
                        // value binds its object, which gets a Button unless it already has a
                        // Toggle.
                        foreach (GameObject go in f.GetValue(c) is System.Collections.IList ? TogglesOf(f.GetValue(c)).Select(t => t.gameObject) : new[] { ObjectOf(f.GetValue(c)) })
                            InspectorListeners.Bind(go, c, method, go.GetComponent<Toggle>() != null);
                    }
                    string[] call;
                    if (listenerWithArgumentByField.TryGetValue(c.GetType().Name + "." + f.Name, out call))
                    {
                        // Button i passes call[i + 1]. LobbyUIHandler's 4
                        // GoBackThisPageFirstPageBtns call GoBackThisPageFirstPage with "Profile",
                        // "GameSetting", "Team" and "Store", in that order.
                        for (int i = 0; i < ((Array)f.GetValue(c)).Length; i++)
                            InspectorListeners.Bind(ObjectOf(((Array)f.GetValue(c)).GetValue(i)), c, call[0], false, call[i + 1]);
                    }
                    if (switches.TryGetValue(c.GetType().Name + "." + f.Name, out method))
                    {
                        // A switch gets two listeners on its object. A tap calls the SwitchUI's
                        // own Toggle. The second listener, with Source set, calls the handler's
                        // method from the switch's OnValueChanged rather than from the click.
                        var sw = (VeldaNo.SwitchUI)f.GetValue(c);
                        InspectorListeners.Bind(sw.gameObject, sw, "Toggle", false);
                        InspectorListeners.Bind(sw.gameObject, c, method, false).Source = sw;
                    }
                }
                // A listenerByField key of this class whose field part names no serialized field
                // gives a new button, named after that part, under the handler. For example,
                // TeamLogoUIHandler.OnCheckConfirm makes a child "OnCheckConfirm" that calls
                // OnCheckConfirm.
                foreach (var own in listenerByField.Where(e => e.Key.StartsWith(c.GetType().Name + ".") && SerializedFields(c).All(f => c.GetType().Name + "." + f.Name != e.Key)))
                    InspectorListeners.Add(c.gameObject, own.Key.Substring(own.Key.IndexOf('.') + 1), c, own.Value);
                // A closedByButton window gets a "closeBtn" on its panel that calls
                // WindowHandler.Hide. The listener picks Hide's overload with the fewest
                // parameters and passes their default values.
                if (closedByButton.Contains(c.GetType().Name))
                    InspectorListeners.Add(Panel(c.GetComponent<WindowHandler>()), "closeBtn", c.GetComponent<WindowHandler>(), "Hide");
            }
            return root;
        }

        /// <summary>
        /// A list's pool gets its row: an inactive template beside where the builder put the bare
        /// one, carrying the row's component with its own content.
        /// </summary>
        static void MakePoolRows(MonoBehaviour c)
        {
            // Single GamePool fields and GamePool arrays are handled alike. An array such as
            // GachaUIHandler._prob_groupPool, 4 long, gets a row for each of its pools.
            foreach (FieldInfo f in SerializedFields(c).Where(f => f.FieldType == typeof(GamePool) || f.FieldType == typeof(GamePool[])))
            foreach (GamePool pool in f.GetValue(c) is GamePool[] ? (GamePool[])f.GetValue(c) : new[] { (GamePool)f.GetValue(c) })
            {
                // Looked up through ByOwner, so a list part that several pages share finds its row
                // through the page or through an ancestor handler.
                string rowType = ByOwner(rowByPool, c, c.GetType().Name + "." + f.Name);
                // Skipped when the pool or its template is missing, or when no table names a row
                // type; the bare template then stays.
                if (pool == null || pool.Prefab == null || rowType == null)
                    continue;
                // The row type is searched by simple name in the game assembly first, then in
                // UnityEngine.UI's assembly, for rows that are only a Text or an Image.
                Type type = typeof(WindowHandler).Assembly.GetTypes().FirstOrDefault(t => t.Name == rowType)
                    ?? typeof(Text).Assembly.GetTypes().First(t => t.Name == rowType);
                // The new row keeps the old template's name and parent, so lookups by path and by
                // name stay as before. It is inactive, so the template itself never shows.
                GameObject row = EngineAssets.BuildPrefab(pool.Prefab.name, type);
                row.transform.SetParent(pool.Prefab.transform.parent, false);
                row.SetActive(false);
                // The old template, with its children, is destroyed before pool.Prefab is
                // repointed.
                UnityEngine.Object.DestroyImmediate(pool.Prefab);
                pool.Prefab = row;
            }
        }

        /// <summary>A table's entry for "Owner.field", else, for a part that several pages use, for "Page/Owner.field" with the handler of an object above it.</summary>
        static string ByOwner(Dictionary<string, string> table, MonoBehaviour c, string key)
        {
            string value;
            // Three tries, in order: the plain key, then "Building/key" for the page being built,
            // then "AncestorClass/key" for each MonoBehaviour above c, nearest first.
            if (table.TryGetValue(key, out value) || table.TryGetValue(Building + "/" + key, out value))
                return value;
            // For example, an ItemUIListHandler inside the BufferStoreUIHandler tab panel misses
            // "ItemUIListHandler.itemPool". It then finds
            // "BufferStoreUIHandler/ItemUIListHandler.itemPool" at its panel and gets
            // "BufferProductUI".
            for (Transform t = c.transform.parent; t != null; t = t.parent)
            {
                foreach (MonoBehaviour page in t.GetComponents<MonoBehaviour>())
                {
                    if (table.TryGetValue(page.GetType().Name + "/" + key, out value))
                        return value;
                }
            }
            // Null tells the caller that the table has nothing for this component.
            return null;
        }

        static List<MonoBehaviour> GameComponents(GameObject root)
        {
            // Inactive objects are included, since panels and templates start hidden. Components
            // from other assemblies, such as UnityEngine.UI's Button, are left out. The list is a
            // snapshot, so what a pass adds while it loops does not change which components that
            // pass visits.
            return root.GetComponentsInChildren<MonoBehaviour>(true)
                .Where(c => c.GetType().Assembly == typeof(WindowHandler).Assembly).ToList();
        }

        /// <summary>The serialized fields of a game component (public, or marked SerializeField).</summary>
        public static IEnumerable<FieldInfo> SerializedFields(Component c)
        {
            // Walks from the runtime class up through its bases while they belong to the game
            // assembly, stopping at the first Unity base class. Derived fields come before
            // inherited ones.
            for (Type t = c.GetType(); t != null && t.Assembly == typeof(WindowHandler).Assembly; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(InstanceFields))
                {
                    // Follows Unity's rule: a field counts if it is public or has
                    // [SerializeField], and lacks [NonSerialized].
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)))
                        yield return f;
                }
            }
        }

        /// <summary>
        /// A reference the builder filled with a fresh child, to a component type that the object
        /// itself carries (or, for a window, should carry), points at the object's own component.
        /// </summary>
        static void UseOwnComponents(MonoBehaviour c)
        {
            // Replaces builder-made children with components that c's own object already carries.
            // It adds a WindowHandler or an onOwnObject component where the listed cases call for
            // one, and leaves every other field as it is.
            foreach (FieldInfo f in SerializedFields(c))
            {
                // A Transform field names another object (every object has a Transform of its own).
                if (!typeof(Component).IsAssignableFrom(f.FieldType) || typeof(Transform).IsAssignableFrom(f.FieldType) || OnOtherObject(f.DeclaringType, f.Name))
                    continue;
                Component fresh = f.GetValue(c) as Component;
                // Only a fresh direct child counts. A value already on c's object, or one placed
                // elsewhere, is left alone.
                if (fresh == null || fresh.gameObject == c.gameObject || fresh.transform.parent != c.transform)
                    continue;
                // For a Canvas field of a page's root handler, this finds the page's own Canvas
                // (PageTable.Components gives every page one), and the builder's child is dropped.
                Component own = c.GetComponent(f.FieldType);
                // A window field whose owner has no WindowHandler gets one added to the owner.
                // windowOfPageOnly fields are the exception: they keep their own object when the
                // owner is not a page root.
                if (own == null && fresh is WindowHandler && !windowOfPageOnly.Contains(f.DeclaringType.Name + "." + f.Name))
                {
                    own = c.gameObject.AddComponent<WindowHandler>();
                    GameObject panel = Panel((WindowHandler)fresh);
                    // The fresh window's panel moves onto the owner before the fresh object is
                    // destroyed below. The panel and its content therefore survive and become the
                    // new window's panel.
                    panel.transform.SetParent(c.transform, false);
                    typeof(WindowHandler).GetField("panel", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(own, panel);
                }
                if (own == null && onOwnObject.Contains(c.GetType().Name + "." + f.Name))
                    own = c.gameObject.AddComponent(f.FieldType);
                if (own == null)
                    continue;
                // The field now names c's own component. The builder's child, with anything still
                // under it, is destroyed.
                f.SetValue(c, own);
                UnityEngine.Object.DestroyImmediate(fresh.gameObject);
            }
        }

        /// <summary>
        /// Four kinds of moves run in a fixed order: shared references and controls inside parts
        /// (sameObjectAs, inPartOf), content under a holder field, buttons of their own under a
        /// holder, then scroll views' content. Keys read with DeclaringType also cover inherited
        /// fields.
        /// </summary>
        static void PutContentUnder(MonoBehaviour c)
        {
            foreach (FieldInfo f in SerializedFields(c))
            {
                string other;
                if (sameObjectAs.TryGetValue(f.DeclaringType.Name + "." + f.Name, out other))
                {
                    // The field's own object is destroyed, and the field then names the other
                    // field's value: StoreItemConfirmInfoUI.isBoughtUI ends up as its isOwnItem.
                    UnityEngine.Object.DestroyImmediate(ObjectOf(f.GetValue(c)));
                    f.SetValue(c, InspectorListeners.ValueAt(c, other));
                }
                // The path "part.field" is read through ValueAt:
                // IBaseStoreUIHandler.equipConfirmBtn moves into the object of
                // buyConfirmUI.isChangeItem.
                if (inPartOf.TryGetValue(f.DeclaringType.Name + "." + f.Name, out other))
                    ObjectOf(f.GetValue(c)).transform.SetParent(ObjectOf(InspectorListeners.ValueAt(c, other)).transform, false);
            }
            foreach (FieldInfo f in SerializedFields(c))
            {
                string[] content;
                // The runtime class is tried before the declaring class, so a key for the runtime
                // class takes precedence for an inherited field.
                if (!contentUnder.TryGetValue(c.GetType().Name + "." + f.Name, out content) && !contentUnder.TryGetValue(f.DeclaringType.Name + "." + f.Name, out content))
                    continue;
                Transform holder = ObjectOf(f.GetValue(c)).transform;
                // Each named field's object goes under the holder, in list order;
                // GameSettingUIHandler._atmt gathers _atmtSwitch, _atLight, _mtLight, _atButton
                // and _mtButton. Holders nest (_shortcutSetting holds _atmt), so a holder's
                // content moves with it.
                foreach (string name in content)
                    ObjectOf(InspectorListeners.ValueAt(c, name)).transform.SetParent(holder, false);
            }
            foreach (FieldInfo f in SerializedFields(c))
            {
                string[] buttons;
                if (!buttonsUnder.TryGetValue(c.GetType().Name + "." + f.Name, out buttons))
                    continue;
                // Each entry splits on ':' and ','.
                // "OnClick_StartGacha1:_btn_PlayGacha_CurrencyIcon_1,_btn_PlayGacha_Price_1" gives
                // the method name, then the two fields whose objects go under its button.
                foreach (string[] button in buttons.Select(b => b.Split(':', ',')))
                {
                    InspectorListeners.Add(ObjectOf(f.GetValue(c)), button[0], c, button[0]);
                    // Add names the new button after the method, so Find by that name reaches the
                    // button that was just made.
                    Transform holder = ObjectOf(f.GetValue(c)).transform.Find(button[0]);
                    foreach (string name in button.Skip(1))
                        ObjectOf(InspectorListeners.ValueAt(c, name)).transform.SetParent(holder, false);
                }
            }
            foreach (FieldInfo f in SerializedFields(c))
            {
                string contentField;
                if (!scrollContentByField.TryGetValue(c.GetType().Name + "." + f.Name, out contentField))
                    continue;
                ScrollRect scroll = ObjectOf(f.GetValue(c)).GetComponent<ScrollRect>();
                // The scroll view's builder-made content is destroyed, and the named field's
                // object becomes the content. The cast needs that object's transform to be a
                // RectTransform.
                UnityEngine.Object.DestroyImmediate(scroll.content.gameObject);
                scroll.content = (RectTransform)ObjectOf(InspectorListeners.ValueAt(c, contentField)).transform;
            }
        }

        /// <summary>
        /// For each toggleGroups entry of this class, a new child named after the group (such as
        /// "tabs") carries the ToggleGroup, and every toggle that the listed fields hold joins it.
        /// </summary>
        static void GroupToggles(MonoBehaviour c)
        {
            foreach (var entry in toggleGroups.Where(e => e.Key.StartsWith(c.GetType().Name + ".")))
            {
                var go = new GameObject(entry.Key.Substring(entry.Key.IndexOf('.') + 1), typeof(RectTransform));
                go.transform.SetParent(c.transform, false);
                ToggleGroup group = go.AddComponent<ToggleGroup>();
                foreach (string name in entry.Value)
                {
                    // TogglesOf flattens each value, so a Toggle, a list of toggles, or a part
                    // with a Toggle field all join the group. LobbyUIHandler.bottomBar puts five
                    // fields into one group.
                    foreach (Toggle toggle in TogglesOf(SerializedFields(c).First(f => f.Name == name).GetValue(c)))
                        toggle.group = group;
                }
            }
            foreach (FieldInfo f in SerializedFields(c))
            {
                string toggleField;
                if (!rowToggleGroups.TryGetValue(c.GetType().Name + "." + f.Name, out toggleField))
                    continue;
                GameObject row = ((GamePool)f.GetValue(c)).Prefab;
                // MakePoolRows has already replaced the template, so this is the new row. The
                // group sits on the template's parent, outside the template, so every row cloned
                // from it keeps referring to that one group.
                ToggleGroup group = row.transform.parent.gameObject.AddComponent<ToggleGroup>();
                // The row's component is the one that declares the toggle field, such as _toggle
                // on SelectListUIObj.
                MonoBehaviour part = row.GetComponents<MonoBehaviour>().First(m => SerializedFields(m).Any(x => x.Name == toggleField));
                ((Toggle)SerializedFields(part).First(x => x.Name == toggleField).GetValue(part)).group = group;
            }
        }

        /// <summary>
        /// Flattens a value into toggles: the value if it is a Toggle, each item of a list or array
        /// (recursively), or else the value's public field named Toggle.
        /// </summary>
        static IEnumerable<Toggle> TogglesOf(object value)
        {
            if (value is Toggle)
                return new[] { (Toggle)value };
            if (value is System.Collections.IList)
                return ((System.Collections.IList)value).Cast<object>().SelectMany(TogglesOf);
            return new[] { (Toggle)value.GetType().GetField("Toggle").GetValue(value) };
        }

        static GameObject ObjectOf(object value)
        {
            // Gives the object behind a field value: a GameObject itself, a component's object,
            // or, for anything else, the object of its first toggle.
            return value is GameObject ? (GameObject)value : value is Component ? ((Component)value).gameObject : TogglesOf(value).First().gameObject;
        }

        internal static GameObject Panel(WindowHandler window)
        {
            // WindowHandler keeps its panel in a private field, read here by reflection.
            return (GameObject)typeof(WindowHandler).GetField("panel", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(window);
        }

        /// <summary>
        /// Gives the window a Canvas if it lacks one, so its content is drawn on a canvas of its
        /// own. It then hides the panel and puts every other child of the window under it.
        /// </summary>
        static void PutContentUnderPanel(WindowHandler window)
        {
            if (window.GetComponent<Canvas>() == null)
                window.gameObject.AddComponent<Canvas>();
            Transform panel = Panel(window).transform;
            // Nothing moves when the panel is not a direct child of the window.
            if (panel.parent != window.transform)
                return;
            panel.gameObject.SetActive(false);
            // Goes backwards because each SetParent takes the child out of the window's list.
            // SetAsFirstSibling keeps the moved children in their old order, ahead of the panel's
            // own. Children A, panel, B become the panel's A, B, followed by its earlier children.
            for (int i = window.transform.childCount - 1; i >= 0; i--)
            {
                Transform child = window.transform.GetChild(i);
                if (child != panel)
                {
                    child.SetParent(panel, false);
                    child.SetAsFirstSibling();
                }
            }
        }
    }

    /// <summary>A part that has to start before its page first shows, and then sits under the page's panel, a frame later.</summary>
    public class UnderPanelOnceStarted : MonoBehaviour
    {
        /// <summary>
        /// The panel that the part moves under. Complete sets it from the parent the content had
        /// before it was taken out.
        /// </summary>
        public Transform Panel;

        /// <summary>
        /// Unity runs this Start once, the first time the object is active and enabled. That
        /// happens while the object still sits beside the hidden panel.
        /// </summary>
        System.Collections.IEnumerator Start()
        {
            // The move waits one frame, so the object stays where it is for the rest of the frame
            // in which it started.
            yield return null;
            transform.SetParent(Panel, false);
        }
    }

    /// <summary>
    /// A listener set in the Inspector: a button's click, a toggle's change or a Source part's
    /// OnValueChanged calls a method of a handler by name (of its overloads, the one of fewest
    /// parameters). It is a component, so a clone of a page calls its own handler.
    /// </summary>
    public class InspectorListeners : MonoBehaviour
    {
        /// <summary>
        /// The handler whose method is called. It is public, so it is serialized and copied onto
        /// clones along with the component.
        /// </summary>
        public MonoBehaviour Target;
        public string Method;
        /// <summary>The string the listener passes, if it passes one.</summary>
        public string Argument;
        /// <summary>
        /// When set, the listener follows this switch's OnValueChanged instead of the object's
        /// Button or Toggle.
        /// </summary>
        public VeldaNo.SwitchUI Source;

        /// <summary>
        /// Subscribes in Awake, which Unity runs when the object first becomes active. A control
        /// under a hidden panel gets its listener when the panel first shows. Each clone runs its
        /// own Awake, so each copy subscribes its own controls.
        /// </summary>
        void Awake()
        {
            // GetMethods() without flags returns public methods only, inherited ones included. The
            // overload with the fewest parameters is picked once, here, and reused for every call.
            MethodInfo method = Target.GetType().GetMethods().Where(m => m.Name == Method).OrderBy(m => m.GetParameters().Length).First();
            Toggle toggle = GetComponent<Toggle>();
            // Source comes first, then a Toggle, then a Button: a switch's object carries a Button
            // too. A toggle method with no parameter is called without the state.
            if (Source != null)
                Source.OnValueChanged.AddListener(isOn => method.Invoke(Target, new object[] { isOn }));
            else if (toggle != null)
                toggle.onValueChanged.AddListener(isOn => method.Invoke(Target, method.GetParameters().Length == 0 ? new object[0] : new object[] { isOn }));
            else
                GetComponent<Button>().onClick.AddListener(() => method.Invoke(Target, Argument != null ? new object[] { Argument } : method.GetParameters().Select(p => p.DefaultValue).ToArray()));
        }

        /// <summary>
        /// Each public OnClick_X() of the handler (parameters, if any, optional) goes on the button
        /// of its field named like X ("xBtn", "_xButton", ...; not on a toggle), each
        /// OnToggle_X(bool) on such a toggle; a method with no such field gets a button or toggle of
        /// its own named after it.
        /// </summary>
        public static void Wire(MonoBehaviour handler)
        {
            // Because of DeclaredOnly, only methods that the handler's own class declares are
            // wired here; inherited ones are not.
            foreach (MethodInfo m in handler.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
            {
                ParameterInfo[] ps = m.GetParameters();
                // A click method may take parameters only if all of them are optional (having none
                // also counts), since the button passes their defaults. A toggle method must take
                // exactly one bool.
                bool click = m.Name.StartsWith("OnClick") && ps.All(p => p.IsOptional);
                bool toggle = m.Name.StartsWith("OnToggle") && ps.Length == 1 && ps[0].ParameterType == typeof(bool);
                if (!click && !toggle)
                    continue;
                // The name after OnClick or OnToggle is normalized like field names:
                // OnClick_BackBtn gives "back", which matches a field "_backButton".
                string key = Normalize(m.Name.Substring(click ? "OnClick".Length : "OnToggle".Length));
                string named = PrefabContent.FieldOfListener(handler.GetType(), m.Name);
                GameObject target = null;
                object part = named == null ? null : ValueAt(handler, named);
                // For example, TeamBuffUIHandler's OnClick_Buy names _buyWindow, which gets a new
                // button on its panel when it holds a WindowHandler. SelectListUIHandler's
                // OnClick_BackBtn binds the object of _pageTitleUI.BackBtn.
                if (named != null && (named.Contains('.') || part is WindowHandler))
                {
                    // A control that a part of the handler holds ("part.Field"): the part's own control
                    // (e.g. its title bar's back button), or a new one on a (handler's or part's) window's panel.
                    if (part is WindowHandler)
                        Add(PrefabContent.Panel((WindowHandler)part), m.Name, handler, m.Name, toggle);
                    else
                        Bind(((Component)part).gameObject, handler, m.Name, toggle);
                    continue;
                }
                foreach (FieldInfo f in PrefabContent.SerializedFields(handler))
                {
                    object value = f.GetValue(handler);
                    // An override that names a pool puts the control into the row template, so
                    // every row the pool makes carries one. GachaEntryUIHandler.OnClick_EnterGacha
                    // goes into each row of _gamePool.
                    if (value is GamePool && f.Name == named)
                    {
                        // A row's own control, beside the row's text.
                        GameObject row = ((GamePool)value).Prefab;
                        Add(row, m.Name, handler, m.Name, toggle);
                        if (row.GetComponentInChildren<Text>(true) == null)
                            new GameObject("text", typeof(RectTransform), typeof(Text)).transform.SetParent(row.transform, false);
                        // The handler's own object marks the method as done. The search below
                        // never picks that object, so the check after the loop can tell this case
                        // apart.
                        target = handler.gameObject;
                        break;
                    }
                    GameObject go = value is GameObject ? (GameObject)value : value is Component ? ((Component)value).gameObject : null;
                    // With an override, only the named field matches. Otherwise the normalized
                    // names must be equal, and a click method never binds to a Toggle field. There
                    // is no break, so the last match in SerializedFields order wins, and inherited
                    // fields come after the class's own.
                    if (go != null && go != handler.gameObject && (named != null ? f.Name == named : Normalize(f.Name) == key && (toggle || !(value is Toggle))))
                        target = go;
                }
                if (target == handler.gameObject)
                    continue;
                // When no field matches, a new button or toggle named after the method is made on
                // the handler's own object.
                if (target == null)
                    Add(handler.gameObject, m.Name, handler, m.Name, toggle);
                else
                    Bind(target, handler, m.Name, toggle);
            }
        }

        /// <summary>A new button (or toggle) under parent that calls target's method.</summary>
        public static void Add(GameObject parent, string name, MonoBehaviour target, string method, bool toggle = false)
        {
            // The control starts as a bare object with a RectTransform; Bind adds the Button or
            // Toggle.
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent.transform, false);
            Bind(go, target, method, toggle);
        }

        public static InspectorListeners Bind(GameObject go, MonoBehaviour target, string method, bool toggle, string argument = null)
        {
            // An existing Button or Toggle is kept. Each call adds a further InspectorListeners,
            // so one object can hold several, as a switch does.
            if (!toggle && go.GetComponent<Button>() == null)
                go.AddComponent<Button>();
            if (toggle && go.GetComponent<Toggle>() == null)
                go.AddComponent<Toggle>();
            InspectorListeners listener = go.AddComponent<InspectorListeners>();
            listener.Target = target;
            listener.Method = method;
            listener.Argument = argument;
            // Returned so that a caller can set Source afterwards.
            return listener;
        }

        /// <summary>The value at a path of fields ("part.field") from an object, a base class's fields too.</summary>
        public static object ValueAt(object owner, string path)
        {
            // Each step reads a field of the current value's runtime class through FieldOf. A
            // dotted path such as "buyConfirmUI.isChangeItem" walks into the part.
            foreach (string name in path.Split('.'))
                owner = FieldOf(owner.GetType(), name).GetValue(owner);
            return owner;
        }

        /// <summary>A field of the type or of a class it derives from.</summary>
        static FieldInfo FieldOf(Type type, string name)
        {
            // Type.GetField with NonPublic does not return private fields of base classes, so each
            // class in the chain is asked in turn, derived first.
            for (; type != null; type = type.BaseType)
            {
                FieldInfo f = type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (f != null)
                    return f;
            }
            // Null when no class in the chain declares the name.
            return null;
        }

        static string Normalize(string name)
        {
            // Lower-cases the name and drops underscores, then strips at most one suffix:
            // "_joinSetting_NeedCheck_Toggle" gives "joinsettingneedcheck", and "xBtn" gives "x".
            string n = name.ToLowerInvariant().Replace("_", "");
            foreach (string suffix in new[] { "button", "btn", "toggle", "tog" })
            {
                if (n.EndsWith(suffix))
                    return n.Substring(0, n.Length - suffix.Length);
            }
            return n;
        }
    }
}
