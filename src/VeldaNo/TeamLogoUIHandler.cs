/*
 * Drives the team logo editor window. Before the window shows, it previews the team's current logo
 * and copies it into a pending-edit record. It then either asks the server for the enabled logo
 * parts and colours or rebuilds the tabs from the lists it already holds. Those lists fill pooled
 * items for the selected tab, and coroutines attach icons one entry per frame. Each pick updates
 * both previews and the pending record, where a Special key of -1 means the regular parts are in
 * use. Confirming checks for a change and enough diamonds, sends the record, and the reply commits
 * it to the team data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ValriZo;

namespace VeldaNo
{
    public class TeamLogoUIHandler : MonoBehaviour
    {
        /// <summary>
        /// Values index ToggleGroup, TweenPlayToggleGroup, ElementDataLists and ColorDataLists, and
        /// are cast to and from TeamLogoPart by integer value. The first four members must
        /// therefore keep the same order as Frame, Pattern, Trimming and Special in TeamLogoPart.
        /// Max is the count used as the loop bound.
        /// </summary>
        public enum ToggleState
        {
            Frame,
            Pattern,
            Trimming,
            Special,
            Max,
        }

        /// <summary>
        /// Created in Awake so its response events are hooked before any request can be sent. Its
        /// callbacks are cleared in OnDestroy.
        /// </summary>
        private TeamSystem TeamSystemProtocol;
        [SerializeField] private WindowHandler Window = null;
        [SerializeField] private GamePool GamePoolElementListObj = null;
        [SerializeField] private GamePool GamePoolColorListObj = null;
        [SerializeField] private PageTitleUI PageTitleUI = null;
        [SerializeField] private TeamLogoUIObj TeamLogoUIObj = null;
        [SerializeField] private Text ModifyTips = null;
        /// <summary>
        /// Must hold at least Max toggles, because the loops index 0 to Max-1 and OnShowBefore
        /// reaches the Special entry directly. SetTabState also calls group on each toggle, so each
        /// one needs a Unity ToggleGroup assigned.
        /// </summary>
        [SerializeField] private List<Toggle> ToggleGroup = null;
        /// <summary>
        /// The tab whose elements and colours are shown. SetTabState sets it back to Frame and
        /// OnTabClick changes it; the update methods read it to choose which saved key to
        /// highlight.
        /// </summary>
        private ToggleState toggleState = ToggleState.Frame;
        /// <summary>
        /// One handler per toggle, built once in Start. Each handler makes its toggle
        /// non-interactable while it is on, so the selected tab can't be clicked again. They are
        /// stored so OnHideBefore can remove the exact delegate instances that OnAfterShow added.
        /// </summary>
        private UnityEngine.Events.UnityAction<bool>[] AllItemToggleActions = null;
        [SerializeField] private GameObject ElementsSelectBox = null;
        [SerializeField] private GameObject ColorsSelectBox = null;
        [SerializeField] private GameObject LoadingTex = null;
        [SerializeField] private SoundPlayer SoundPlayerToggle = null;
        /// <summary>
        /// Indexed in step with ToggleGroup; entry i plays when toggle i changes.
        /// </summary>
        [SerializeField] private List<ArkTweenPlayer> TweenPlayToggleGroup = null;
        private ElementDataInfo SelectElementInfo = null;
        private ColorDataInfo SelectColorInfo = null;
        /// <summary>
        /// Its ShouldRefresh flag decides whether showing the window fetches the list from the
        /// server. It is cleared after a finished load or a failed request, so later shows reuse
        /// the lists already built.
        /// </summary>
        private DataTimer DataTimer = null;
        private TeamLogoCapture TeamLogoCapture = null;
        private TeamMainUIHandler TeamMainUIHandler = null;

        /// <summary>
        /// Both lists are rebuilt by PrepareUIData with one inner list per part 0-3. Inner element
        /// positions follow the order of the server's IconEnables dictionary, and the icon
        /// coroutine depends on that when it walks the same dictionary with a counter.
        /// </summary>
        private List<List<ElementDataInfo>> ElementDataLists = new List<List<ElementDataInfo>>();  //儲存Frame/Pattern/Trimming/Special的ElementDataList型態
        private List<List<ColorDataInfo>> ColorDataLists = new List<List<ColorDataInfo>>();        //儲存Frame/Pattern/Trimming/Special的ColorDataList型態
        /// <summary>
        /// Handle returned by the waiting overlay's Show. It is passed back to Hide when the list
        /// load or the logo update finishes or fails.
        /// </summary>
        private int WaitingID = -1;
        /// <summary>
        /// Pending logo the player is editing. It is seeded from the team logo on show and on
        /// reset, changed by SaveSelectData, sent by OnConfirm, and copied into the team data only
        /// on success. Special -1 means the regular parts are in use; 0 or more means that special
        /// element is chosen instead.
        /// </summary>
        private TeamLogo SaveSelectTeamLogoData = new TeamLogo();
        /// <summary>
        /// One running icon-load coroutine per part, so SetupUI can stop stale ones before starting
        /// new ones.
        /// </summary>
        private Coroutine[] LoaderIcon = new Coroutine[4];
        public bool IsUpdate = false;
        public int Index = 0;
        public int ColorIndex = 0;

        /// <summary>
        /// Selects the pooled element whose list Index equals Index and the colour whose Index
        /// equals ColorIndex, using the same handlers as button clicks. It matches on list
        /// position, not Key. IsUpdate makes it run once until something sets the flag back to
        /// false.
        /// </summary>
        private void TestFun()
        {
            if (IsUpdate) { return; }
            IsUpdate = true;
            List<GameObject> gos = GamePoolElementListObj.GetUseObjects();
            for (int i = 0; i < gos.Count; i++ )
            {
                if (gos[i].GetComponent<TeamElementUIObj>().elementInfo.Index == Index)
                {
                    OnBtnElementsSelect(gos[i], gos[i].GetComponent<TeamElementUIObj>().elementInfo);
                }
            }
            gos = GamePoolColorListObj.GetUseObjects();
            for (int i = 0; i < gos.Count; i++)
            {
                if (gos[i].GetComponent<TeamColorUIObj>().colorInfo.Index == ColorIndex)
                {
                    SetColorSelectInfo(gos[i], gos[i].GetComponent<TeamColorUIObj>().colorInfo);
                }
            }
        }

        void Awake()
        {
            TeamSystemProtocol = new TeamSystem();
            TeamSystemProtocol.OnGetLogoListResponse += OnGetLogoListResponse;
            TeamSystemProtocol.OnUpdateTeamInfoResponse += OnUpdateTeamInfoResponse;
        }

        /// <summary>
        /// Hooks the window's show and hide events and gets the timer for the logo list. It also
        /// finds the capture canvas and the main team UI handler through other UI entities; if an
        /// entity is absent, that reference stays null. Finally it builds the per-toggle handlers.
        /// </summary>
        void Start()
        {
            Window.OnShowBefore += OnShowBefore;
            Window.OnAfterShow += OnAfterShow;
            Window.OnHideBefore += OnHideBefore;
            Window.OnAfterHide += OnHideAfter;

            PageTitleUI.BackBtn.onClick.AddListener(OnBack);

            DataTimer = DataTimerMgr.Inst.GetDataTimer(Data.TeamLogoList);

            GameObject uiEntity = ArkUIMgr.Inst.GetUIEntity(UI.Team);
            if (uiEntity != null)
            {
                TeamLogoCapture = uiEntity.transform.Find("CaptureLogoCanvas").GetComponent<TeamLogoCapture>();
            }
            uiEntity = ArkUIMgr.Inst.GetUIEntity(UI.TeamMain);
            if (uiEntity != null)
            {
                TeamMainUIHandler = uiEntity.GetComponent<TeamMainUIHandler>();
            }
            AllItemToggleActions = new UnityEngine.Events.UnityAction<bool>[ToggleGroup.Count];
            for (int i = 0; i < AllItemToggleActions.Length; i++)
            {
                // The for loop variable is one variable shared across iterations, so capturing i
                // directly would leave every lambda reading ToggleGroup.Count. Copying it gives
                // each handler its own index.
                int nextToggle = i;
                AllItemToggleActions[nextToggle] = (bool isOn) =>
                {
                    ToggleGroup[nextToggle].interactable = !isOn;
                };
            }
        }

        /// <summary>
        /// Undoes the subscriptions made in Start and Awake so the window and protocol no longer
        /// call into a destroyed component.
        /// </summary>
        void OnDestroy()
        {
            if (Window != null)
            {
                Window.OnShowBefore -= OnShowBefore;
                Window.OnAfterShow -= OnAfterShow;
                Window.OnHideBefore -= OnHideBefore;
                Window.OnAfterHide -= OnHideAfter;
                Window = null;
            }
            TeamSystemProtocol.ClearAllCallback();
            TeamSystemProtocol = null;
        }

        /// <summary>
        /// Loads every asset in the named bundle and matches assets to element entries by position.
        /// Assets beyond the entry count are skipped, and entries that already have an image keep
        /// it. Each entry is marked ready, one entry per frame.
        /// </summary>
        IEnumerator CR_LoadIconBunldeData(TeamLogoPart teamLogoPart, string bunldeName)
        {
            UnityEngine.Object[] objects = AssetLoader.LoadAll<UnityEngine.Object>(bunldeName, true);
            if (objects != null)
            {
                for (int i = 0; i < objects.Length; i++)
                {
                    if (i >= ElementDataLists[(int)teamLogoPart].Count) { continue; }
                    if (ElementDataLists[(int)teamLogoPart][i].Img == null)                       //資料無圖檔
                    {
                        ElementDataLists[(int)teamLogoPart][i].IsLoading = true;
                        ElementDataLists[(int)teamLogoPart][i].Name = objects[i].name;
                        Texture2D tempTex = objects[i] as Texture2D;
                        Sprite tempSprite = Sprite.Create(tempTex, new Rect(0, 0, tempTex.width, tempTex.height), Vector2.zero);
                        if (tempSprite != null)
                        {
                            ElementDataLists[(int)teamLogoPart][i].Img = tempSprite;
                        }
                    }
                    ElementDataLists[(int)teamLogoPart][i].IsLoading = false;
                    ElementDataLists[(int)teamLogoPart][i].IsOk = true;
                    yield return null;
                }
            }
            yield break;
        }

        /// <summary>
        /// Walks the part's IconEnables in the same order PrepareUIData used, so countIndex equals
        /// the entry's list position. For each entry without an image, it fetches a sprite by a
        /// name built from part and key, then refreshes the lock flag and the matching on-screen
        /// item. Example: {5:1, 7:0} gives entry 0, key 5, unlocked, and entry 1, key 7, locked.
        /// </summary>
        public IEnumerator CR_LoadIconBunldeDataByServer(TeamLogoPart teamLogoPart )
        {
            TeamLogoListEnableInfo tlei = null;
            if (DataMgr.Inst.TeamLogoEnableInfoDic.TryGetValue(teamLogoPart, out tlei))
            {
                int countIndex = 0;
                foreach (var listItem in tlei.IconEnables)
                {
                    if (ElementDataLists[(int)teamLogoPart][countIndex].Img == null)                       //資料無圖檔
                    {
                        ElementDataLists[(int)teamLogoPart][countIndex].IsLoading = true;
                        string name = TeamLogoStruct.GetIconName(teamLogoPart, listItem.Key);
                        var tempSprite = UIConfigMgr.Inst.TeamLogoConfig.GetIcon(name);
                        if (tempSprite != null)
                        {
                            ElementDataLists[(int)teamLogoPart][countIndex].Img = tempSprite;
                        }
                        ElementDataLists[(int)teamLogoPart][countIndex].Name = name;
                        ElementDataLists[(int)teamLogoPart][countIndex].Key = listItem.Key;
                    }
                    // The lock state is refreshed even when the image is already there, so a
                    // repeat load picks up newly unlocked entries.
                    ElementDataLists[(int)teamLogoPart][countIndex].IsLock = listItem.Value == 0;
                    ElementDataLists[(int)teamLogoPart][countIndex].IsLoading = false;
                    ElementDataLists[(int)teamLogoPart][countIndex].IsOk = true;

                    List<GameObject> useObjects = GamePoolElementListObj.GetUseObjects();
                    // Only the visible tab has spawned items for this part. The count check covers
                    // a pool that holds fewer items than the list.
                    if ((int)teamLogoPart == (int)toggleState && countIndex < useObjects.Count)
                    {
                        useObjects[countIndex].GetComponent<TeamElementUIObj>().UpdateInfo();
                    }
                    countIndex++;
                    yield return null;
                }
            }
        }

        /// <summary>
        /// Rebuilds the element and colour lists for all four parts from the server's enable data.
        /// Every element entry is kept, and a value of 0 marks it locked; colour entries with value
        /// 0 are left out. Frame colours are gradients and Pattern and Trimming colours are single.
        /// Special gets one fixed white entry with key 0.
        /// </summary>
        public void PrepareUIData()
        {
            ElementDataLists.Clear();
            ColorDataLists.Clear();
            //各UI的按鈕項
            for (int i = 0; i < (int)ToggleState.Max; i++)
            {
                ElementDataLists.Add(new List<ElementDataInfo>());
                TeamLogoListEnableInfo tlei = null;
                if (DataMgr.Inst.TeamLogoEnableInfoDic.TryGetValue((TeamLogoPart)i, out tlei))
                {
                    int count = 0;
                    foreach (var listItem in tlei.IconEnables)
                    {
                        // Name stays empty and Img stays null until the icon coroutine fills them
                        // in.
                        ElementDataInfo temp = new ElementDataInfo(i, count, listItem.Key, string.Empty, null, (listItem.Value == 0));
                        ElementDataLists[i].Add(temp);
                        count++;
                    }
                }

                //各UI的顏色項
                ColorDataLists.Add(new List<ColorDataInfo>());
                // UpdateColorSelect highlights key 0 in special mode, and this entry is what it
                // finds.
                if (i == 3)        //特殊項只有一個
                {
                    ColorDataLists[i].Add(new ColorDataInfo(i, 0, 0, new TeamLogoStruct.ColorStruct(Color.white, Color.white), TeamLogoStruct.ColorState.Single));
                }
                else if (DataMgr.Inst.TeamLogoEnableInfoDic.TryGetValue((TeamLogoPart)i, out tlei))
                {
                    int count = 0;
                    foreach (var listItem in tlei.ColorEnables)
                    {
                        if (listItem.Value == 0) { continue; }       //當value等於0時,表示沒有開啟
                        if (i == 0)         //外框
                        {
                            TeamLogoStruct.ColorStruct teamLogoTyte = UIConfigMgr.Inst.UIConfig.GetTeamLogoColor(TeamLogoStruct.ColorState.Gradient, listItem.Key);
                            // A colour key the config can't resolve is dropped without using up an
                            // index, so the indices stay contiguous. Example: keys 2, 4 and 6 with
                            // 4 unknown give indices 0 and 1.
                            if (teamLogoTyte != null)
                            {
                                ColorDataInfo temp = new ColorDataInfo(i, count, listItem.Key, teamLogoTyte, TeamLogoStruct.ColorState.Gradient);
                                ColorDataLists[i].Add(temp);
                                count++;
                            }
                        }
                        else
                        {
                            TeamLogoStruct.ColorStruct teamLogoTyte = UIConfigMgr.Inst.UIConfig.GetTeamLogoColor(TeamLogoStruct.ColorState.Single, listItem.Key);
                            if (teamLogoTyte != null)
                            {
                                ColorDataInfo temp = new ColorDataInfo(i, count, listItem.Key, teamLogoTyte, TeamLogoStruct.ColorState.Single);
                                ColorDataLists[i].Add(temp);
                                count++;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The previews must be set from the team logo before the pending record copies it, so both
        /// start from the same logo. CheckUIData then either sends a request or rebuilds the tabs
        /// at once. The Special tab is hidden again on every show.
        /// </summary>
        void OnShowBefore()
        {
            //擬真外觀
            TeamLogoUIObj.Setup(DataMgr.Inst.MyTeam.Logo);
            // Every edit below is applied to both the visible preview and this capture copy, so
            // the two stay the same.
            TeamLogoCapture.TeamLogoUIObJ.Setup(DataMgr.Inst.MyTeam.Logo);

            //儲存當前所選圖備用
            SaveOriginalSelectData();

            //確認資料是否需更新
            CheckUIData();

            //底圖頁籤不顯示
            ToggleGroup[(int)ToggleState.Special].gameObject.SetActive(false);
        }

        /// <summary>
        /// These listeners are added after showing and removed before hiding, in pairs. Repeated
        /// show and hide cycles therefore never stack duplicates. When cached data is used,
        /// SetTabState has already run in OnShowBefore, before these listeners exist.
        /// </summary>
        void OnAfterShow()
        {
            for (int i = 0; i < (int)ToggleState.Max; i++)
            {
                ToggleGroup[i].onValueChanged.AddListener(SoundPlayerToggle.Play);
                ToggleGroup[i].onValueChanged.AddListener(TweenPlayToggleGroup[i].Play);
                ToggleGroup[i].onValueChanged.AddListener(AllItemToggleActions[i]);
            }
        }

        /// <summary>
        /// Removes the same delegate instances that OnAfterShow added; a different lambda here
        /// would not match.
        /// </summary>
        void OnHideBefore()
        {
            for (int i = 0; i < (int)ToggleState.Max; i++)
            {
                ToggleGroup[i].onValueChanged.RemoveListener(SoundPlayerToggle.Play);
                ToggleGroup[i].onValueChanged.RemoveListener(TweenPlayToggleGroup[i].Play);
                ToggleGroup[i].onValueChanged.RemoveListener(AllItemToggleActions[i]);
            }
        }

        void OnHideAfter()
        {
            Window.Hide(true);
        }

        //確認資料是否需更新
        void CheckUIData()
        {
            if (DataTimer.ShouldRefresh)            //需要更新時,直接要求伺服器請求新的列表回來
            {
                // 送出要求
                WaitingID = ISingletonMonoDynamic<WaitingUIHandler>.Inst.Show("取得隊徽列表資料", ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.SendCmdWaitingUIDuration);
                TeamSystemProtocol.SendGetLogoList(DataMgr.Inst.MyTeam.TeamID);
            }
            else
            {
                SetTabState();
            }
        }
        /// <summary>
        /// The tip shows only while the first logo change is free. OnUpdateTeamInfoResponse calls
        /// this again once that state has switched to Normal.
        /// </summary>
        void SetFreeTips()
        {
            if (DataMgr.Inst.MyTeam.ModifyLogoPriceState == ModifyTeamLogoPriceState.FreeForFirst)
            {
                ModifyTips.enabled = true;
            }
            else
            {
                ModifyTips.enabled = false;
            }
        }

        /// <summary>
        /// Turns every tab off, sets it interactable and moves its tween back to the start. Then it
        /// selects Frame: on, non-interactable, tween at its end state. Tips and both lists are
        /// refreshed for Frame last, because they read toggleState.
        /// </summary>
        void SetTabState()
        {
            for (int i = 0; i < (int)ToggleState.Max; i++)
            {
                TweenPlayToggleGroup[i].ResetViewToFrom();
                ToggleGroup[i].group.SetAllTogglesOff();
                ToggleGroup[i].isOn = false;
                ToggleGroup[i].interactable = true;
            }
            toggleState = ToggleState.Frame;
            TweenPlayToggleGroup[(int)ToggleState.Frame].ResetViewToTo();
            ToggleGroup[(int)ToggleState.Frame].isOn = true;
            ToggleGroup[(int)ToggleState.Frame].interactable = false;

            SetFreeTips();

            SetElements();
            SetColors();
        }

        /// <summary>
        /// PrepareUIData must run before SetTabState, because SetElements and SetColors read the
        /// lists it builds. Old loaders are stopped so they can't keep writing into the new lists.
        /// Yielding each Coroutine in turn waits for all four to finish before the overlay is
        /// hidden and the refresh flag is cleared.
        /// </summary>
        IEnumerator SetupUI()
        {
            //準備各UI資料
            PrepareUIData();

            //顯示於UI中
            SetTabState();
            // Four slots, one each for Frame, Pattern, Trimming and Special.
            for (int i = 0; i < 4; i++)
            {
                if (LoaderIcon[i] != null)
                {
                    StopCoroutine(LoaderIcon[i]);
                    LoaderIcon[i] = null;
                }
            }
            LoaderIcon[0] = StartCoroutine(CR_LoadIconBunldeDataByServer(TeamLogoPart.Frame));
            LoaderIcon[1] = StartCoroutine(CR_LoadIconBunldeDataByServer(TeamLogoPart.Pattern));
            LoaderIcon[2] = StartCoroutine(CR_LoadIconBunldeDataByServer(TeamLogoPart.Trimming));
            LoaderIcon[3] = StartCoroutine(CR_LoadIconBunldeDataByServer(TeamLogoPart.Special));
            for (int i = 0; i < 4; i++)
            {
                yield return LoaderIcon[i];
            }
            ISingletonMonoDynamic<WaitingUIHandler>.Inst.Hide(WaitingID);
            DataTimer.ShouldRefresh = false;
            yield return null;
        }

        //送出要求會收到伺服器回應
        void OnGetLogoListResponse(bool isSuccess)
        {
            if (!isSuccess)
            {
                ISingletonMonoDynamic<WaitingUIHandler>.Inst.Hide(WaitingID);
                DataTimer.ShouldRefresh = false;
                PopMsgUIHandler.Inst.Show_UnknowErrorThenRestart();
                return;
            }
            StartCoroutine(SetupUI());
        }

        /// <summary>
        /// Always hides the update overlay first. On success it commits the pending logo, shows a
        /// popup and ends the first-free state. It also refreshes the main team UI's logo and, when
        /// regular parts are used (Special -1), calls the capture's OnSendFindLogoImage. On
        /// failure, only the two listed error codes produce a popup here.
        /// </summary>
        public void OnUpdateTeamInfoResponse(bool isSuccess, string errorCode)
        {
            ISingletonMonoDynamic<WaitingUIHandler>.Inst.Hide(WaitingID);
            if (isSuccess)
            {
                PopMsgUIHandler.Inst.HideCurrent();
                // The team's logo changes only after the server accepts, so a rejected request
                // leaves the stored logo as it was.
                DataMgr.Inst.MyTeam.Logo.UpdateInfo(SaveSelectTeamLogoData);
                PopMsgUIHandler.Inst.Show(UIConfigMgr.Inst.GetText(UIConfigType.TeamConfig, "common_15"), null, TextAnchor.MiddleCenter, null, null, BtnBGColor.Red, null, true, "app_check",
                                                        null, BtnBGColor.Green, null, true, "app_check", false, null, 0f, true, null,
                                                        CommonMsgPopUIHandler.InputText.None, InputField.ContentType.Standard, 10, string.Empty, null, null, null);
                if (DataMgr.Inst.MyTeam.ModifyLogoPriceState == ModifyTeamLogoPriceState.FreeForFirst)
                {
                    // Later confirms therefore charge Cost_ModifyLogo, and OnCheckConfirm quotes
                    // that price.
                    DataMgr.Inst.MyTeam.ModifyLogoPriceState = ModifyTeamLogoPriceState.Normal;
                    SetFreeTips();
                }
                TeamMainUIHandler.UpdateTeamLogo();
                if (DataMgr.Inst.MyTeam.Logo.Special == -1)
                {
                    TeamLogoCapture.OnSendFindLogoImage();
                }
            }
            else
            {
                if (errorCode == "1100342" || errorCode == "1100310")
                {
                    PopMsgUIHandler.Inst.HideCurrent();
                    // For these codes the popup's close callback is OnBack, leaving the editor,
                    // along with the main UI's member info refresh.
                    PopMsgUIHandler.Inst.Show(UIConfigMgr.Inst.LocalMsgConfig.GetText(48.ToString()), null, TextAnchor.MiddleCenter, null, null, BtnBGColor.Red, null, true, "app_check",
                                                        null, BtnBGColor.Green, null, true, "app_check", false, OnBack, 0f, true, ArkUIMgr.Inst.GetUIComponent<TeamMainUIHandler>(UI.TeamMain).RefreshMyMemberInfo,
                                                        CommonMsgPopUIHandler.InputText.None, InputField.ContentType.Standard, 10, string.Empty, null, null, null);
                }
            }
        }

        //儲存目前隊徽資料
        public void SaveOriginalSelectData()
        {
            SaveSelectTeamLogoData.Frame = DataMgr.Inst.MyTeam.Logo.Frame;
            SaveSelectTeamLogoData.FrameColor = DataMgr.Inst.MyTeam.Logo.FrameColor;
            SaveSelectTeamLogoData.Pattern = DataMgr.Inst.MyTeam.Logo.Pattern;
            SaveSelectTeamLogoData.PatternColor = DataMgr.Inst.MyTeam.Logo.PatternColor;
            SaveSelectTeamLogoData.Trimming = DataMgr.Inst.MyTeam.Logo.Trimming;
            SaveSelectTeamLogoData.TrimmingColor = DataMgr.Inst.MyTeam.Logo.TrimmingColor;
            SaveSelectTeamLogoData.Special = DataMgr.Inst.MyTeam.Logo.Special;
        }

        //資料客製化儲存
        public void SaveSelectData(TeamLogoPart teamLogoPart, ElementDataInfo elementInfo, ColorDataInfo colorInfo)
        {
            switch(teamLogoPart)
            {
                case TeamLogoPart.Frame:
                    if (elementInfo != null)
                        SaveSelectTeamLogoData.Frame = elementInfo.Key;
                    if (colorInfo != null)
                        SaveSelectTeamLogoData.FrameColor = colorInfo.Key;
                    SaveSelectTeamLogoData.Special = -1;
                    break;
                case TeamLogoPart.Pattern:
                    if (elementInfo != null)
                        SaveSelectTeamLogoData.Pattern = elementInfo.Key;
                    if (colorInfo != null)
                        SaveSelectTeamLogoData.PatternColor = colorInfo.Key;
                    SaveSelectTeamLogoData.Special = -1;
                    break;
                case TeamLogoPart.Trimming:
                    if (elementInfo != null)
                        SaveSelectTeamLogoData.Trimming = elementInfo.Key;
                    if (colorInfo != null)
                        SaveSelectTeamLogoData.TrimmingColor = colorInfo.Key;
                    SaveSelectTeamLogoData.Special = -1;
                    break;
                case TeamLogoPart.Special:
                    if (elementInfo != null)
                        SaveSelectTeamLogoData.Special = elementInfo.Key;
                    break;
            }
        }

        //按下Tab項目時
        public void OnTabClick()
        {
            for (int i =0; i<ToggleGroup.Count; i++)
            {
                if (ToggleGroup[i].isOn)
                {
                    if (toggleState == (ToggleState)i) { return; }
                    toggleState = (ToggleState)i;
                }
            }
            SetElements();
            SetColors();
        }

        //按下重置按鈕
        public void OnResetToDefault()
        {
            TeamLogoUIObj.ResetAppearanceToDefault();
            TeamLogoCapture.TeamLogoUIObJ.ResetAppearanceToDefault();
            SaveOriginalSelectData();
            SetElements();
            SetColors();
        }

        /// <summary>
        /// Opens the confirmation popup with a price of zero while the first change is free, or the
        /// configured Cost_ModifyLogo otherwise. OnConfirm is passed as the callback that runs the
        /// actual check and send.
        /// </summary>
        public void OnCheckConfirm()
        {
            string msg = UIConfigMgr.Inst.GetText(UIConfigType.TeamConfig, "editLogo_7");
            string str1 = UIConfigMgr.Inst.GetText(UIConfigType.TeamConfig, "common_12");
            string str2 = UIConfigMgr.Inst.GetText(UIConfigType.TeamConfig, "common_12");
            string str3 = (DataMgr.Inst.MyTeam.ModifyLogoPriceState == ModifyTeamLogoPriceState.FreeForFirst) ?
                          UIConfigMgr.Inst.GetPayDiamondStr(0) :
                          UIConfigMgr.Inst.GetPayDiamondStr(DataMgr.Inst.TeamConfig.Cost_ModifyLogo);
            PopMsgUIHandler.Inst.Show(msg, str1, TextAnchor.MiddleCenter, null, null, BtnBGColor.Red, null, true, "app_check",
                                                    str2, BtnBGColor.Green, OnConfirm, false, "app_check", true, null, 0f, false, null,
                                                    CommonMsgPopUIHandler.InputText.None, InputField.ContentType.Standard, 10, string.Empty, null, null, str3);
        }

        /// <summary>
        /// Stops with a notice when nothing differs from the stored logo. When the change isn't
        /// free, a balance equal to the cost is enough: 100 diamonds against a cost of 100 goes
        /// ahead. It then shows the overlay and sends all seven fields; the reply arrives in
        /// OnUpdateTeamInfoResponse.
        /// </summary>
        public void OnConfirm()
        {
            if (!DataMgr.Inst.MyTeam.Logo.IsDiff(SaveSelectTeamLogoData))
            {
                PopMsgUIHandler.Inst.ShowSubMsg(UIConfigMgr.Inst.GetText(UIConfigType.TeamConfig, "editLogo_8"), null, TextAnchor.MiddleCenter, null, null, BtnBGColor.Blue, null, true, "app_check",
                                                     null, BtnBGColor.Green, null, true, "app_check", false, null, true, null,
                                                     CommonMsgPopUIHandler.InputText.None, InputField.ContentType.Standard, 10, string.Empty, null, null, null);
                return;
            }
            else if (DataMgr.Inst.MyTeam.ModifyLogoPriceState != ModifyTeamLogoPriceState.FreeForFirst)
            {
                int curDiamond = DataMgr.Inst.PlayerProfile.Diamond;
                int costDiamond = DataMgr.Inst.TeamConfig.Cost_ModifyLogo;
                if (curDiamond < costDiamond)
                {
                    PopMsgUIHandler.Inst.Show_NotEnoughDiamond();
                    return;
                }
            }
            WaitingID = ISingletonMonoDynamic<WaitingUIHandler>.Inst.Show("修改隊徽", ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.SendCmdWaitingUIDuration);
            TeamSystemProtocol.SendUpdateTeamInfo_ModifyTeamLogo(SaveSelectTeamLogoData.Frame, SaveSelectTeamLogoData.FrameColor,
                                                                 SaveSelectTeamLogoData.Pattern, SaveSelectTeamLogoData.PatternColor,
                                                                 SaveSelectTeamLogoData.Trimming, SaveSelectTeamLogoData.TrimmingColor,
                                                                 SaveSelectTeamLogoData.Special);
        }

        /// <summary>
        /// Also used as the close callback of the error popup in OnUpdateTeamInfoResponse.
        /// </summary>
        void OnBack()
        {
            ArkUIMgr.Inst.BackPreUI();
        }

        /// <summary>
        /// An empty list for the current tab hides both the pool and the selection box. Otherwise
        /// the box is moved back under the pool's parent before DespawnAll, so it isn't left as a
        /// child of a despawned item. Items spawn in list order, and the highlight is then placed.
        /// </summary>
        public void SetElements()
        {
            if((ElementDataLists == null) || (ElementDataLists.Count == 0) || (ElementDataLists[(int)toggleState].Count == 0))
            {
                ElementsSelectBox.GetComponent<Image>().enabled = false;
                GamePoolElementListObj.gameObject.SetActive(false);
                return;
            }
            if (!GamePoolElementListObj.gameObject.activeSelf)
            {
                GamePoolElementListObj.gameObject.SetActive(true);
            }
            ElementsSelectBox.transform.SetParent(GamePoolElementListObj.transform.parent);
            GamePoolElementListObj.DespawnAll();
            for (int i = 0; i< ElementDataLists[(int)toggleState].Count; i++)
            {
                GameObject newObj = GamePoolElementListObj.Spawn(GamePoolElementListObj.Prefab.transform.parent);
                var listItemUI = newObj.GetComponent<TeamElementUIObj>();
                listItemUI.Setup(this, ElementDataLists[(int)toggleState][i]);
            }
            GamePoolElementListObj.transform.localPosition = Vector3.zero;
            UpdateElementSelect();
        }

        /// <summary>
        /// Picks the key to highlight. With Special -1, the Frame, Pattern and Trimming tabs
        /// highlight their saved key and the Special tab highlights nothing. In special mode, only
        /// the Special tab highlights, using the Special key. Example: Special -1, Pattern tab,
        /// Pattern 8 puts the box on the item whose Key is 8.
        /// </summary>
        public void UpdateElementSelect()
        {
            if (GamePoolElementListObj.GetUseObjects().Count != 0)
            {
                int keyIndex = -1;
                if (SaveSelectTeamLogoData.Special == -1)
                {
                    switch (toggleState)
                    {
                        case ToggleState.Frame:
                            keyIndex = SaveSelectTeamLogoData.Frame;
                            break;
                        case ToggleState.Pattern:
                            keyIndex = SaveSelectTeamLogoData.Pattern;
                            break;
                        case ToggleState.Trimming:
                            keyIndex = SaveSelectTeamLogoData.Trimming;
                            break;
                        case ToggleState.Special:
                            keyIndex = -1;
                            break;
                    }
                }
                else
                {
                    switch (toggleState)
                    {
                        case ToggleState.Frame:
                        case ToggleState.Pattern:
                        case ToggleState.Trimming:
                            keyIndex = -1;
                            break;
                        case ToggleState.Special:
                            keyIndex = SaveSelectTeamLogoData.Special;
                            break;
                    }
                }
                if (keyIndex != -1)
                {
                    List<GameObject> gos = GamePoolElementListObj.GetUseObjects();
                    for (int i = 0; i < gos.Count; i++)
                    {
                        // Matches on Key, not list position, because disabled colours or reordered
                        // entries can make the two differ.
                        if (gos[i].GetComponent<TeamElementUIObj>().elementInfo.Key == keyIndex)
                        {
                            ElementsSelectBox.GetComponent<Image>().enabled = true;
                            ElementsSelectBox.transform.SetParent(GamePoolElementListObj.GetUseObjects()[i].transform);
                            ElementsSelectBox.transform.localPosition = Vector3.zero;
                        }
                    }
                }
                else
                {
                    ElementsSelectBox.GetComponent<Image>().enabled = false;
                }
            }
            else
            {
                ElementsSelectBox.GetComponent<Image>().enabled = false;
            }
        }

        /// <summary>
        /// A locked element shows the required team level when the config gives one (anything but
        /// -1) and is never applied. For an unlocked one, the box moves right away, but the
        /// previews and pending record change only when its sprite has loaded.
        /// </summary>
        public void OnBtnElementsSelect(GameObject gameObject, ElementDataInfo elementInfo)
        {
            if(elementInfo.IsLock)
            {
                // The level is looked up by part and list Index, not by Key.
                int needTeamLv = UIConfigMgr.Inst.UIConfig.GetTeamLogoLockLv((TeamLogoPart)elementInfo.Part, elementInfo.Index);
                if(needTeamLv != -1)
                {
                    string levelString = string.Format(UIConfigMgr.Inst.GetText(UIConfigType.TeamConfig, "common_14"), needTeamLv);
                    PopMsgUIHandler.Inst.Show(levelString, null, TextAnchor.MiddleCenter, null, null, BtnBGColor.Red, null, true, "app_check",
                                                            null, BtnBGColor.Green, null, true, "app_check", false, null, 0f, true, null,
                                                            CommonMsgPopUIHandler.InputText.None, InputField.ContentType.Standard, 10, string.Empty, null, null, null);
                }
                return;
            }
            ElementsSelectBox.transform.SetParent(gameObject.transform);
            ElementsSelectBox.transform.localPosition = Vector3.zero;
            if(elementInfo.Img != null)
            {
                int tempSpecialKey = SaveSelectTeamLogoData.Special;
                SelectElementInfo = elementInfo;
                TeamLogoUIObj.RecEditTextureSetup((TeamLogoPart)elementInfo.Part, elementInfo);
                TeamLogoCapture.TeamLogoUIObJ.RecEditTextureSetup((TeamLogoPart)elementInfo.Part, elementInfo);
                SaveSelectData((TeamLogoPart)elementInfo.Part, elementInfo, null);

                // If the pick moved Special between -1 and 0 or more, the highlight rules change
                // for every tab, so both highlights are recomputed. Example: Special -1, then
                // choosing special key 2, hides the regular tabs' boxes.
                if ((tempSpecialKey == -1 && SaveSelectTeamLogoData.Special >= 0) || (tempSpecialKey >= 0 && SaveSelectTeamLogoData.Special == -1))
                {
                    UpdateElementSelect();
                    UpdateColorSelect();
                }
            }
        }

        //顏色選項
        public void SetColors()
        {
            if ((ColorDataLists == null) || (ColorDataLists.Count == 0) || (ColorDataLists[(int)toggleState].Count == 0))
            {
                ColorsSelectBox.GetComponent<Image>().enabled = false;
                GamePoolColorListObj.gameObject.SetActive(false);
                return;
            }
            if (!GamePoolColorListObj.gameObject.activeSelf)
            {
                GamePoolColorListObj.gameObject.SetActive(true);
            }
            ColorsSelectBox.transform.SetParent(GamePoolColorListObj.transform.parent);
            GamePoolColorListObj.DespawnAll();
            for (int i = 0; i < ColorDataLists[(int)toggleState].Count; i++)
            {
                GameObject newObj = GamePoolColorListObj.Spawn(GamePoolColorListObj.Prefab.transform.parent);
                var listItemUI = newObj.GetComponent<TeamColorUIObj>();
                listItemUI.Setup(this, ColorDataLists[(int)toggleState][i]);
            }
            GamePoolColorListObj.transform.localPosition = Vector3.zero;
            UpdateColorSelect();
        }

        /// <summary>
        /// Uses the same key choice as UpdateElementSelect for the colour fields. In special mode,
        /// the Special tab highlights colour key 0, the single fixed entry from PrepareUIData.
        /// </summary>
        public void UpdateColorSelect()
        {
            if (GamePoolColorListObj.GetUseObjects().Count != 0)
            {
                int colorIndex = -1;
                if (SaveSelectTeamLogoData.Special == -1)
                {
                    switch (toggleState)
                    {
                        case ToggleState.Frame:
                            colorIndex = SaveSelectTeamLogoData.FrameColor;
                            break;
                        case ToggleState.Pattern:
                            colorIndex = SaveSelectTeamLogoData.PatternColor;
                            break;
                        case ToggleState.Trimming:
                            colorIndex = SaveSelectTeamLogoData.TrimmingColor;
                            break;
                        case ToggleState.Special:
                            colorIndex = -1;
                            break;
                    }
                }
                else
                {
                    switch (toggleState)
                    {
                        case ToggleState.Frame:
                        case ToggleState.Pattern:
                        case ToggleState.Trimming:
                            colorIndex = -1;
                            break;
                        case ToggleState.Special:
                            colorIndex = 0;
                            break;
                    }
                }
                if (colorIndex != -1)
                {
                    List<GameObject> gos = GamePoolColorListObj.GetUseObjects();
                    for (int i = 0; i < gos.Count; i++)
                    {
                        if (gos[i].GetComponent<TeamColorUIObj>().colorInfo.Key == colorIndex)
                        {
                            ColorsSelectBox.GetComponent<Image>().enabled = true;
                            ColorsSelectBox.transform.SetParent(GamePoolColorListObj.GetUseObjects()[i].transform);
                            ColorsSelectBox.transform.localPosition = Vector3.zero;
                        }
                    }
                }
                else
                {
                    ColorsSelectBox.GetComponent<Image>().enabled = false;
                }
            }
            else
            {
                ColorsSelectBox.GetComponent<Image>().enabled = false;
            }
        }

        /// <summary>
        /// Colours have no lock check. It moves the box, applies the colour to both previews and
        /// records it. A Special colour carries no element, so SaveSelectData leaves Special as it
        /// is. On the Special tab, a Special of -1 is therefore forced to 0: picking the white
        /// entry enters special mode with element 0, and the highlights are refreshed.
        /// </summary>
        void SetColorSelectInfo(GameObject gameObject, ColorDataInfo colorInfo)
        {
            ColorsSelectBox.transform.SetParent(gameObject.transform);
            ColorsSelectBox.transform.localPosition = Vector3.zero;

            int tempSpecialKey = SaveSelectTeamLogoData.Special;
            SelectColorInfo = colorInfo;
            TeamLogoUIObj.RecEditColorSetup((TeamLogoPart)colorInfo.Part, colorInfo);
            TeamLogoCapture.TeamLogoUIObJ.RecEditColorSetup((TeamLogoPart)colorInfo.Part, colorInfo);
            SaveSelectData((TeamLogoPart)colorInfo.Part, null, colorInfo);

            if ((tempSpecialKey == -1 && SaveSelectTeamLogoData.Special >= 0) || (tempSpecialKey >= 0 && SaveSelectTeamLogoData.Special == -1))
            {
                UpdateElementSelect();
                UpdateColorSelect();
            }
            else if (toggleState == TeamLogoUIHandler.ToggleState.Special)
            {
                if (SaveSelectTeamLogoData.Special == -1)
                {
                    SaveSelectTeamLogoData.Special = 0;
                }
                UpdateElementSelect();
                UpdateColorSelect();
            }
        }

        /// <summary>
        /// Entry point for pooled colour items; TestFun calls SetColorSelectInfo directly instead.
        /// </summary>
        public void OnBtnColorSelect(GameObject gameObject, ColorDataInfo colorInfo)
        {
            SetColorSelectInfo(gameObject, colorInfo);
        }

    }
}
