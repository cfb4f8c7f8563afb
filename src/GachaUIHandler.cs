/*
 * Drives the gacha screen. SetGachaInfo supplies the GachaInfo, and OnShowBefore uses it to fill
 * in the background, currency icons, prices and a probability table that is built over several
 * frames. A draw button runs a limit check, then a balance check, then shows a confirmation popup,
 * and on confirm sends a buy request. On success, OnBuyGashaponResponse hides the selection UI and
 * defers either playback through GachaPlayer or an error popup until no popup is showing. The
 * probability panel opens and closes by tween, and the enabled state of its GraphicRaycaster
 * serves as its open flag.
 */
using ValriZo;
using VeldaNo;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GachaUIHandler : MonoBehaviour
{
    [SerializeField]
    WindowHandler _window = null;
    [SerializeField]
    Image _bg = null;

    [SerializeField]
    GameObject _btnRoot_1 = null;
    [SerializeField]
    GameObject _btnRoot_10 = null;

    [SerializeField]
    VariableImage _currencyIcon_1 = null;
    [SerializeField]
    VariableImage _currencyIcon_10 = null;

    [SerializeField]
    Text _price_1 = null;
    [SerializeField]
    Text _price_10 = null;

    [SerializeField]
    RectTransform _prob_ContentRoot = null;
    [SerializeField]
    Canvas _prob_Canvas = null;
    [SerializeField]
    GraphicRaycaster _prob_GraphicRaycaster = null;

    [SerializeField]
    ArkTweenPlayer _prob_WindowTweenPlayer = null;
    [SerializeField]
    ScrollRect _prob_Scroll = null;
    [SerializeField]
    ContentSizeFitter _prob_ContentSizeFitter = null;

    [SerializeField]
    Text[] _prob_rareTotal = null;
    [SerializeField]
    GamePool[] _prob_groupPool = null;

    [SerializeField]
    GameObject _playGachaRoot = null;
    [SerializeField]
    GameObject _playGachaBGRoot = null;
    [SerializeField]
    GameObject _topCanvasRoot = null;
    [SerializeField]
    GachaPlayer _gachaPlayer = null;
    [SerializeField]
    GameObject _skipBtnRoot = null;
    [SerializeField]
    GameObject _midArea = null;
    [SerializeField]
    GameObject _btnArea = null;
    [SerializeField]
    GameObject _btn_Back = null;
    [SerializeField]
    GameObject _btnRoot_PlayGacha = null;
    [SerializeField]
    VariableImage _btn_PlayGacha_CurrencyIcon_1 = null;
    [SerializeField]
    VariableImage _btn_PlayGacha_CurrencyIcon_10 = null;
    [SerializeField]
    Text _btn_PlayGacha_Price_1 = null;
    [SerializeField]
    Text _btn_PlayGacha_Price_10 = null;

    /// <summary>
    /// Set by SetGachaInfo; must be set before the window shows, since OnShowBefore and every click
    /// handler dereference it without a null check.
    /// </summary>
    GachaInfo _targetGacha;
    GachaNum _currenGachaNum;

    GachaSystem _gachaSystem = null;
    TeamSystem _teamSystem = null;
    /// <summary>
    /// Handle of the waiting overlay, kept so the response handlers can hide that same overlay; it
    /// is -1 until the first request and is overwritten by the team info request.
    /// </summary>
    int _waitingID = -1;
    /// <summary>
    /// Parking position for the probability content; ForceHideProbTable moves the root here instead
    /// of deactivating the object.
    /// </summary>
    readonly Vector3 _invalidPos_ProbTableRoot = new Vector3(99999, 99999, 0);
    readonly Vector3 _validPos_ProbTableRoot = Vector3.zero;
    /// <summary>
    /// Car item IDs from the most recent successful draw; rebuilt in CheckHasCarItemNeedRaceHit and
    /// passed to DataMgr in GachaPlayEnd.
    /// </summary>
    List<string> CarIdListForRaceHit = new List<string>();

    /// <summary>
    /// Subscribes to window lifecycle events and creates the two request systems; OnDestroy removes
    /// those subscriptions and clears the systems' callbacks.
    /// </summary>
    private void Start()
    {
        _window.OnShowBefore += OnShowBefore;
        _window.OnHideBefore += OnHideBefore;
        _window.OnAfterHide += OnAfterHide;

        _gachaSystem = new GachaSystem();
        _gachaSystem.OnBuyGashaponResponse += OnBuyGashaponResponse;

        _teamSystem = new TeamSystem();
        _teamSystem.OnGetTeamInfoResponse += OnGetTeamInfoResponse;
    }

    void OnDestroy()
    {
        if (_window != null)
        {
            _window.OnShowBefore -= OnShowBefore;
            _window.OnHideBefore -= OnHideBefore;
            _window.OnAfterHide -= OnAfterHide;
            _window = null;
        }

        _gachaSystem.ClearAllCallback();
        _gachaSystem = null;

        _teamSystem.ClearAllCallback();
        _teamSystem = null;
    }

    public void SetGachaInfo(GachaInfo targetGacha)
    {
        _targetGacha = targetGacha;
    }

    /// <summary>
    /// While the draw playback view is active, back returns to the selection view by re-enabling
    /// its areas and hiding the player; otherwise it leaves this UI.
    /// </summary>
    public void OnClick_BackBtn()
    {
        if (_playGachaRoot.activeSelf)
        {
            _midArea.SetActive(true);
            _btnArea.SetActive(true);

            _playGachaRoot.SetActive(false);
            _playGachaBGRoot.SetActive(false);
            _gachaPlayer.Hide();

            _btnRoot_PlayGacha.SetActive(false);
        }
        else
        {
            ArkUIMgr.Inst.BackPreUI();
        }
    }

    public void OnClick_ShowPorbTable()
    {
        // An enabled raycaster means the table is already open or opening, so repeated taps are
        // ignored; enabling it before the coroutine starts marks the table as open at once.
        if (_prob_GraphicRaycaster.enabled) { return; }
        _prob_GraphicRaycaster.enabled = true;
        StartCoroutine(DelayShowProbTable());
    }

    public void OnClick_HidePorbTable()
    {
        // Ignores taps while the table is closed; closing plays the tween backwards and registers
        // OnFinished_HideProbTable to finish the hide once the tween ends.
        if (_prob_GraphicRaycaster.enabled == false) { return; }
        // 避免結束動畫前一直被return
        if (_prob_WindowTweenPlayer.IsPlaying) { return; }

        _prob_WindowTweenPlayer.Play(false);
        _prob_WindowTweenPlayer.SetOnFinished(OnFinished_HideProbTable);
    }

    /// <summary>
    /// The checks run in order: limit, then balance, then confirmation; a failing check has already
    /// shown its own popup before this returns.
    /// </summary>
    public void OnClick_StartGacha1()
    {
        if (CheckGachaLimit() == false) { return; }
        if (CheckMoney(_targetGacha.Price_1) == false) { return; }
        CheckStartGacha(GachaNum.One, _targetGacha.GachaIdx_1, _targetGacha.Price_1);
    }

    public void OnClick_StartGacha10()
    {
        if (CheckGachaLimit() == false) { return; }
        if (CheckMoney(_targetGacha.Price_10) == false) { return; }
        CheckStartGacha(GachaNum.Ten, _targetGacha.GachaIdx_10, _targetGacha.Price_10);
    }

    public void OnClick_Skip()
    {
        _gachaPlayer.Skip();
    }

    /// <summary>
    /// Restores the back button and the replay buttons after playback, and registers the cars
    /// collected from the draw with DataMgr when there are any.
    /// </summary>
    public void GachaPlayEnd()
    {
        _btn_Back.SetActive(true);
        _skipBtnRoot.SetActive(false);

        _btnRoot_PlayGacha.SetActive(true);

        if(CarIdListForRaceHit.Count > 0)
        {
            DataMgr.Inst.AddRaceCar(CarIdListForRaceHit);
        }
    }

    /// <summary>
    /// Resets the screen to its selection state each time the window is about to show, whatever
    /// state it was left in.
    /// </summary>
    void OnShowBefore()
    {
        _playGachaRoot.SetActive(false);
        _playGachaBGRoot.SetActive(false);
        _topCanvasRoot.SetActive(true);
        _skipBtnRoot.SetActive(false);

        _midArea.SetActive(true);
        _btnArea.SetActive(true);
        _btn_Back.SetActive(true);
        _btnRoot_PlayGacha.SetActive(false);

        ArkUIMgr.Inst.GetUIComponent<LobbyUIHandler>(UI.Lobby).OpenTopBar(true, false);

        _bg.sprite = _targetGacha.GetBGPic();

        // The currency picks one sprite index shared by all four icons: Diamond 0, SdCoin 1,
        // DdCoin 2; any other currency only logs an error and leaves the icons unchanged.
        if (_targetGacha.Currency == CurrencyType.Diamond)
        {
            _currencyIcon_1.ChangeSprite(0);
            _currencyIcon_10.ChangeSprite(0);
            _btn_PlayGacha_CurrencyIcon_1.ChangeSprite(0);
            _btn_PlayGacha_CurrencyIcon_10.ChangeSprite(0);
        }
        else if (_targetGacha.Currency == CurrencyType.SdCoin)
        {
            _currencyIcon_1.ChangeSprite(1);
            _currencyIcon_10.ChangeSprite(1);
            _btn_PlayGacha_CurrencyIcon_1.ChangeSprite(1);
            _btn_PlayGacha_CurrencyIcon_10.ChangeSprite(1);
        }
        else if (_targetGacha.Currency == CurrencyType.DdCoin)
        {
            _currencyIcon_1.ChangeSprite(2);
            _currencyIcon_10.ChangeSprite(2);
            _btn_PlayGacha_CurrencyIcon_1.ChangeSprite(2);
            _btn_PlayGacha_CurrencyIcon_10.ChangeSprite(2);
        }
        else
        {
            Debug.LogError("Gacha currency error");
        }
        _price_1.text = _targetGacha.Price_1.ToString();
        _btn_PlayGacha_Price_1.text = _price_1.text;
        // A price of zero or less hides that draw option, e.g. Price_10 = 0 leaves only the
        // single-draw button; the play-screen price texts copy the selection ones.
        _btnRoot_1.SetActive(_targetGacha.Price_1 > 0);
        _price_10.text = _targetGacha.Price_10.ToString();
        _btn_PlayGacha_Price_10.text = _price_10.text;
        _btnRoot_10.SetActive(_targetGacha.Price_10 > 0);

        // The canvas stays enabled while the window is shown and is disabled again in OnAfterHide;
        // the table starts hidden and a coroutine fills it in, so the window opens without waiting
        // for every row.
        _prob_Canvas.enabled = true;
        ForceHideProbTable();

        StartCoroutine(SetupProbTable());
    }

    void OnHideBefore()
    {
        ArkUIMgr.Inst.GetUIComponent<LobbyUIHandler>(UI.Lobby).OpenTopBar(false, false);

        // Stops table building and any pending delayed-response or show-table coroutine so none of
        // them touches the UI after it leaves.
        StopAllCoroutines();
    }

    void OnAfterHide()
    {
        _playGachaRoot.SetActive(false);
        _playGachaBGRoot.SetActive(false);
        ForceHideProbTable();
        _prob_Canvas.enabled = false;
        _topCanvasRoot.SetActive(false);
    }

    /// <summary>
    /// Compares cost against the profile balance for the gacha's currency and shows the matching
    /// not-enough popup; an unknown currency returns false without any popup.
    /// </summary>
    bool CheckMoney(int cost)
    {
        if (_targetGacha.Currency == CurrencyType.Diamond)
        {
            if (DataMgr.Inst.PlayerProfile.Diamond < cost)
            {
                ISingletonMono<PopMsgUIHandler>.Inst.Show_NotEnoughDiamond();
                return false;
            }
        }
        else if (_targetGacha.Currency == CurrencyType.SdCoin)
        {
            if (DataMgr.Inst.PlayerProfile.SDCoin < cost)
            {
                ISingletonMono<PopMsgUIHandler>.Inst.Show(PopMsgUIHandler.PopType.NoBtnMsg, ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText(CommonMsg.SDCoinNotEnough.ToString()));
                return false;
            }
        }
        else if (_targetGacha.Currency == CurrencyType.DdCoin)
        {
            if (DataMgr.Inst.PlayerProfile.DD_coin < cost)
            {
                ISingletonMono<PopMsgUIHandler>.Inst.Show(PopMsgUIHandler.PopType.NoBtnMsg, ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText(CommonMsg.DDCoinNotEnough.ToString()));
                return false;
            }
        }
        else
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Picks a currency-specific confirmation text, fills the price into its placeholder and shows
    /// a Cancel/Confirm popup in which only Confirm calls SendGacha; an unknown currency returns
    /// without a popup.
    /// </summary>
    void CheckStartGacha(GachaNum gachaNum, int gachaIdx, int price)
    {
        string msg = null;
        if (_targetGacha.Currency == CurrencyType.Diamond)
        {
            msg = ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.WorkshopConfig, "29");
        }
        else if (_targetGacha.Currency == CurrencyType.SdCoin)
        {
            msg = ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.WorkshopConfig, "30");
        }
        else if (_targetGacha.Currency == CurrencyType.DdCoin)
        {
            msg = ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.WorkshopConfig, "31");
        }
        else
        {
            return;
        }
        msg = string.Format(msg, price);
        // Extra popup text, formatted with the numeric value of the GachaNum enum.
        var gachaMsg = string.Format(ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.GachaConfig, "btntip_1"), (byte)gachaNum);
        ISingletonMono<PopMsgUIHandler>.Inst.Show(
                msg,
                null,
                TextAnchor.MiddleCenter, null,
                ISingleton<UIConfigMgr>.Inst.GetText_Cancel, BtnBGColor.Red, null, true, "app_check",
                ISingleton<UIConfigMgr>.Inst.GetText_Confirm, BtnBGColor.Green, () => { SendGacha(gachaNum, gachaIdx); }, false, "app_check", false, null, 0f, false, null,
                CommonMsgPopUIHandler.InputText.None, InputField.ContentType.Standard, 10, string.Empty, null, null, gachaMsg);
    }

    void SendGacha(GachaNum gachaNum, int gachaIdx)
    {
        // Records the draw count, shows a waiting overlay for the configured duration and keeps
        // its handle, then sends the buy request for this gacha and draw index.
        _currenGachaNum = gachaNum;

        _waitingID = ISingletonMonoDynamic<WaitingUIHandler>.Inst.Show(
            "抽轉蛋",
            ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.SendCmdWaitingUIDuration);
        _gachaSystem.SendBuyGashapon(_targetGacha.ID, gachaIdx);
    }

    /// <summary>
    /// Hides the popup still on screen and the waiting overlay. On success, the selection controls
    /// and back button are hidden at once and every data timer is flagged for refresh, while the
    /// rest of the handling waits in the coroutine.
    /// </summary>
    void OnBuyGashaponResponse(bool isSuccess, GachaResult[] gachaResults, string errorCode)
    {
        ISingletonMono<PopMsgUIHandler>.Inst.HideCurrent();
        ISingletonMonoDynamic<WaitingUIHandler>.Inst.Hide(_waitingID);

        if (isSuccess)
        {
            _btn_Back.SetActive(false);

            _midArea.SetActive(false);
            _btnArea.SetActive(false);

            _btnRoot_PlayGacha.SetActive(false);
            ISingletonMono<DataTimerMgr>.Inst.SetAllTimerShouldRefresh();
        }

        StartCoroutine(DelayOnBuyGashaponResponse(isSuccess, gachaResults, errorCode));
    }
    IEnumerator DelayOnBuyGashaponResponse(bool isSuccess, GachaResult[] gachaResults, string errorCode)
    {

        // Waits until the popup manager reports that nothing is showing, so playback or an error
        // popup does not start while the previous popup is still up.
        yield return new WaitUntil(() => { return ISingletonMono<PopMsgUIHandler>.Inst.IsShowing() == false; });

        if (isSuccess)
        {
            _playGachaRoot.SetActive(true);
            _playGachaBGRoot.SetActive(true);
            _skipBtnRoot.SetActive(true);
            _gachaPlayer.Play(gachaResults);

            CheckHasCarItemNeedRaceHit(gachaResults);
        }
        else if (errorCode == "1170203" ||
                 errorCode == "1170204")
        {
            ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.Gacha).ShouldRefresh = true;
            ISingletonMono<PopMsgUIHandler>.Inst.Show(
                                ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText(CommonMsg.GachaError.ToString()),
                                 null,
                                 TextAnchor.MiddleCenter, null,
                                 null, BtnBGColor.Red, null, true, "app_check",
                                 null, BtnBGColor.Green, null, true, "app_check", false,
                                 () => { ISingletonMono<ArkUIMgr>.Inst.BackPreUI(); });
        }
        else if (errorCode == "1170205")
        {
            if (_targetGacha.Currency == CurrencyType.Diamond)
            {
                ISingletonMono<PopMsgUIHandler>.Inst.Show_NotEnoughDiamond();
            }
            else if (_targetGacha.Currency == CurrencyType.SdCoin)
            {
                ISingletonMono<PopMsgUIHandler>.Inst.Show(PopMsgUIHandler.PopType.NoBtnMsg, ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText(CommonMsg.SDCoinNotEnough.ToString()));
            }
            else if (_targetGacha.Currency == CurrencyType.DdCoin)
            {
                ISingletonMono<PopMsgUIHandler>.Inst.Show(PopMsgUIHandler.PopType.NoBtnMsg, ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText(CommonMsg.DDCoinNotEnough.ToString()));
            }
            else
            {
                ISingletonMono<PopMsgUIHandler>.Inst.Show_UnknowErrorThenRestart();
            }
        }
        else if (errorCode == "1170209") // 庫存不足 refresh
        {
            ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.Gacha).ShouldRefresh = true;
            ISingletonMono<PopMsgUIHandler>.Inst.Show(
                                ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.GachaConfig, "dialog_1"),
                                 null,
                                 TextAnchor.MiddleCenter, null,
                                 null, BtnBGColor.Red, null, true, "app_check",
                                 null, BtnBGColor.Green, null, true, "app_check", false,
                                 () => { ISingletonMono<ArkUIMgr>.Inst.BackPreUI(); });
        }
        else if (errorCode == "1170208") // 限定判斷 error refresh
        {
            // For a team-limited gacha the local team data may be stale, so it is flagged and
            // requested again; OnGetTeamInfoResponse then stores the team and shows the limit
            // message, while other limits show it directly.
            if (_targetGacha.Limit == GachaInfo.GachaLimit.NeedJoinTeam)
            {
                ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.MyTeamInfo).ShouldRefresh = true;

                _waitingID = ISingletonMonoDynamic<WaitingUIHandler>.Inst.Show(
                "更新車隊資料",
                ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.SendCmdWaitingUIDuration);
                _teamSystem.SendGetMyTeamInfo();
            }
            else
            {
                ShowLimitMsg();
            }
        }
        else
        {
            ISingletonMono<PopMsgUIHandler>.Inst.Show(
            ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText(CommonMsg.GachaError.ToString()));
        }
    }

    /// <summary>
    /// Keeps only car items whose ReplaceCount is zero or less. For example, a car with
    /// ReplaceCount 0, a car with ReplaceCount 1 and a non-car item add just the first car's ID. A
    /// null array leaves the list empty.
    /// </summary>
    void CheckHasCarItemNeedRaceHit(GachaResult[] gachaResults)
    {
        CarIdListForRaceHit.Clear();

        if (gachaResults == null) { return; }

        for (int i = 0; i < gachaResults.Length; ++i)
        {
            if(gachaResults[i].Item.ItemType == VeldaNo.ItemType.Car &&
                gachaResults[i].ReplaceCount <= 0)
            {
                CarIdListForRaceHit.Add(gachaResults[i].Item.ID);
            }
        }
    }

    /// <summary>
    /// Waits one frame, then for each rarity index writes the total probability text and refills
    /// that rarity's pool with one row per ProbTable entry, hiding the group when it has no
    /// entries. It assumes _prob_rareTotal and _prob_groupPool have at least as many entries as
    /// RareTotalProb.
    /// </summary>
    IEnumerator SetupProbTable()
    {
        yield return null;

        for (int rareIdx = 0; rareIdx < _targetGacha.RareTotalProb.Length; ++rareIdx)
        {
            _prob_rareTotal[rareIdx].text = _targetGacha.RareTotalProb[rareIdx];

            _prob_groupPool[rareIdx].DespawnAll();
            if (_targetGacha.ProbTable[rareIdx].Length == 0)
            {
                _prob_groupPool[rareIdx].gameObject.SetActive(false);
                continue;
            }
            _prob_groupPool[rareIdx].gameObject.SetActive(true);

            int objCount = 0;
            for (int probIdx = 0; probIdx < _targetGacha.ProbTable[rareIdx].Length; ++probIdx)
            {
                _prob_groupPool[rareIdx].Spawn(_prob_groupPool[rareIdx].Prefab.transform.parent)
                    .GetComponent<GachaProbObj>().Set(_targetGacha.ProbTable[rareIdx][probIdx]);

                // While the table is closed, spawning pauses for a frame after every 20 rows to
                // spread the work; once the raycaster is enabled (table open), the remaining rows
                // spawn without pausing.
                if (_prob_GraphicRaycaster.enabled == false)
                {
                    if (++objCount >= 20)
                    {
                        objCount = 0;
                        yield return null;
                    }
                }
            }
        }

        // Turning the fitter off for one frame and back on makes it recalculate the content size
        // now that all rows exist.
        _prob_ContentSizeFitter.enabled = false;
        yield return null;
        _prob_ContentSizeFitter.enabled = true;
    }

    /// <summary>
    /// Waits a frame, moves the content back into view and plays the opening tween; three frames
    /// later it scrolls to the top, since a vertical normalized position of 1 is the top of a
    /// ScrollRect.
    /// </summary>
    IEnumerator DelayShowProbTable()
    {
        yield return null;

        _prob_ContentRoot.anchoredPosition = _validPos_ProbTableRoot;

        _prob_WindowTweenPlayer.Play(true);

        yield return null;
        yield return null;
        yield return null;
        _prob_Scroll.verticalNormalizedPosition = 1;
    }

    /// <summary>
    /// Runs when the closing tween finishes and removes itself, so later plays of the tween don't
    /// trigger the hide again.
    /// </summary>
    void OnFinished_HideProbTable()
    {
        ForceHideProbTable();

        _prob_WindowTweenPlayer.RemoveOnFinished(OnFinished_HideProbTable);
    }

    void ForceHideProbTable()
    {
        // dis active 時會導致所有 tween 重設，需要先移到可視區外
        _prob_ContentRoot.anchoredPosition = _invalidPos_ProbTableRoot;
        // Disabling the raycaster blocks clicks on the hidden table and also marks it closed for
        // the click handlers; the tween is reset to its start so the next open plays from the
        // beginning.
        _prob_GraphicRaycaster.enabled = false;
        _prob_WindowTweenPlayer.ResetViewToFrom();
    }

    /// <summary>
    /// Returns false after showing a popup when the gacha has expired or its limit is not met;
    /// expiry also flags the gacha data for refresh, and that popup's close returns to the previous
    /// UI.
    /// </summary>
    bool CheckGachaLimit()
    {
        if(_targetGacha.IsOutOfExpire())
        {
            ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.Gacha).ShouldRefresh = true;
            ISingletonMono<PopMsgUIHandler>.Inst.Show(
                                ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.GachaConfig, "dialog_1"),
                                 null,
                                 TextAnchor.MiddleCenter, null,
                                 null, BtnBGColor.Red, null, true, "app_check",
                                 null, BtnBGColor.Green, null, true, "app_check", false,
                                 () => { ISingletonMono<ArkUIMgr>.Inst.BackPreUI(); });
            return false;
        }

        if(_targetGacha.Limit == GachaInfo.GachaLimit.None) { return true; }

        // The team limit is met only when a team exists and IsValid returns true; every other
        // limit value falls through to the limit message.
        if(_targetGacha.Limit == GachaInfo.GachaLimit.NeedJoinTeam &&
            DataMgr.Inst.MyTeam != null &&
            DataMgr.Inst.MyTeam.IsValid())
        {
            return true;
        }

        ShowLimitMsg();

        return false;
    }

    void ShowLimitMsg()
    {
        // The text key is built from the limit's numeric value, e.g. a value of 2 reads limit_2.
        ISingletonMono<PopMsgUIHandler>.Inst.Show(
                        ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.GachaConfig, $"limit_{(int)_targetGacha.Limit}"));
    }

    /// <summary>
    /// Hides the overlay shown for the team request, stores the returned team, then shows the limit
    /// message for the current gacha.
    /// </summary>
    void OnGetTeamInfoResponse(VeldaNo.TeamInfo playerTeam)
    {
        ISingletonMonoDynamic<WaitingUIHandler>.Inst.Hide(_waitingID);

        DataMgr.Inst.MyTeam = playerTeam;

        ShowLimitMsg();
    }
}
