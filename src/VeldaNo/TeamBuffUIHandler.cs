/*
 * Drives the team buff screen: it lists every configured buff plus any active buff missing from
 * the config, sums the team's boost totals, and runs a buy window for one buff. Rows are pooled
 * TeamBuffUIObj instances that call back into ShowBuyWindow. That method stores the chosen buff
 * and a day count, which the day picker, the cost display and the purchase request all read.
 * Server calls go through a TeamSystem created in Awake. Each request shows a waiting indicator
 * whose ID the matching response hides, and successful responses rebuild the list with SetupUI.
 */
using System.Collections;
using System.Collections.Generic;
using ValriZo;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace VeldaNo
{
    public class TeamBuffUIHandler : MonoBehaviour
    {
        [SerializeField] private WindowHandler _window = null;
        
        [SerializeField] private Transform _totalRoot = null; 
        [SerializeField] private Text _total_SDCoinUp = null;
        [SerializeField] private Text _total_TeamExpUp = null;
        [SerializeField] private Text _total_CarExpUp = null;
        [SerializeField] private Text _total_PartnerExpUp = null;
        
        [SerializeField] private GamePool _buffObjPool = null;
        
        [SerializeField] private WindowHandler _buyWindow = null;
        [SerializeField] private VariableImage _buyWindow_BuffIcon = null;
        [SerializeField] private Text _buyWindow_BuffDesc = null;
        [SerializeField] private Text _buyWindow_BuffDescNum = null;
        [SerializeField] private Text _buyWindow_Days = null;
        [SerializeField] private TextMeshProUGUI _buyWindow_NeedCost = null;

        /// <summary>
        /// Created in Awake and dropped in OnDestroy after its callbacks are cleared, and all three
        /// responses below arrive through it.
        /// </summary>
        private TeamSystem _teamSystem = null;
        
        // 這邊暫存buy buff window的資料
        private TeamBuff _buyWindowTargetBuff;
        /// <summary>
        /// Day count for the buy window, starting at 1, which NeedCost multiplies by the buff
        /// price.
        /// </summary>
        private int _buyWindowTargetDay = 1;
        
        /// <summary>
        /// ID of the latest waiting indicator; each send overwrites it and the next response hides
        /// that one.
        /// </summary>
        private int _waitingID = -1;

        #region unity functions

        private void Awake()
        {
            _teamSystem = new TeamSystem();
            _teamSystem.OnBuyTeamBuffResponse += OnBuyTeamBuffResponse;
            _teamSystem.OnGetMemberInfoResponse += OnGetMemberInfoResponse;
            _teamSystem.OnGetTeamInfoResponse += OnGetTeamInfoResponse;
        }

        private void Start()
        {
            _window.OnShowBefore += OnShowBefore;
            _window.OnHideBefore += OnHideBefore;
        }

        private void OnDestroy()
        {
            _window.OnShowBefore -= OnShowBefore;
            _window.OnHideBefore -= OnHideBefore;
            
            _teamSystem.ClearAllCallback();
            _teamSystem = null;
        }

        #endregion
        
        #region window functions
        
        private void OnShowBefore()
        {
            StartCoroutine(DelaySetupUI());
        }

        private void OnHideBefore()
        {
            // Closing the main window also closes an open buy window, so the buy window is not
            // left showing alone.
            if (_buyWindow.IsShowing)
            {
                _buyWindow.Hide(false);
            }
        }

        #endregion
        
        #region on click

        public void OnClick_Back()
        {
            ISingletonMono<ArkUIMgr>.Inst.BackPreUI();
        }

        public void OnClick_ShowInfo()
        {
            var popStr = ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.TeamConfig, "buff_17");
            popStr = string.Format(popStr, ISingleton<DataMgr>.Inst.TeamConfig.BuyBuffMemberThreshold);
            var title = ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.TeamConfig, "buff_16");
            
            ISingletonMono<PopMsgUIHandler>.Inst.Show(popStr, title, TextAnchor.MiddleLeft);
        }

        public void OnClick_SelectDays()
        {
            const int MIN = 1;
            // There is one option per day from 1 to BuyDayMax, so index i means i+1 days. With
            // BuyDayMax 3 the options are days 1, 2 and 3, and a current day of 2 is preselected
            // as index 1.
            var buyMax = _buyWindowTargetBuff.BuyDayMax;

            var text = ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.TeamConfig, "challenge_13");
            var options = new string[buyMax - MIN + 1];

            for (var loop = MIN; loop <= buyMax; ++loop)
            {
                options[loop-MIN] = string.Format(text, loop);
            }
            
            var handler = ISingletonMono<ArkUIMgr>.Inst.GetUIComponent<SelectListUIHandler>(UI.SelectList);
            handler.Setup(UIConfigType.TeamConfig, 
                "buff_6", options, 
                _buyWindowTargetDay - MIN, 
                OnModifyDays, 
                null);
            // The team buff UI stays shown under the select list, so the open buy window takes the
            // chosen index through OnModifyDays.
            ISingletonMono<ArkUIMgr>.Inst.Show(UI.SelectList, UI.TeamBuff, false);
        }

        public void OnClick_Buy()
        {
            // Diamonds are checked locally before sending. The server can still reject the
            // purchase with its own code, which OnBuyTeamBuffResponse turns into the same
            // not-enough-diamond popup.
            if (ISingleton<DataMgr>.Inst.PlayerProfile.Diamond < NeedCost())
            {
                ISingletonMono<PopMsgUIHandler>.Inst.Show_NotEnoughDiamond();
                return;
            }
            
            _waitingID = ISingletonMonoDynamic<WaitingUIHandler>.Inst.Show("購買車隊buff", 
                ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.SendCmdWaitingUIDuration);
            _teamSystem.SendBuyTeamBuff(_buyWindowTargetBuff.ID, _buyWindowTargetDay);
        }
        
        #endregion
        
        #region public functions

        // 需要先給他buffID，他會show窗並跟server抓最新的資訊(主要是金鑽的部分)
        public void ShowBuyWindow(string buffID)
        {
            if(string.IsNullOrEmpty(buffID)) return;
            
            var dataMgr = ISingleton<DataMgr>.Inst;
            var teamConfig = dataMgr.TeamConfig;
            var buffs = teamConfig.Buff;
            // Searches the configured buffs linearly by ID and stores the first match. That buff
            // is drawn with the same SetBuffUI as the rows, and the day count resets to 1 before
            // the window opens. An ID not in the config opens nothing.
            foreach (var buff in buffs)
            {
                if(buff.ID != buffID) continue;
                
                _buyWindowTargetBuff = buff;
                
                TeamBuffUIObj.SetBuffUI(_buyWindowTargetBuff.Buff, 
                    _buyWindow_BuffIcon, _buyWindow_BuffDesc, _buyWindow_BuffDescNum);
                
                SetBuyWindowDays(1);
                _buyWindow.Show();
                break;
            }
        }

        #endregion
        
        #region private functions

        private void SetupUI()
        {
            // Every row is despawned and respawned, so this can run again after each server update
            // without duplicating rows.
            _buffObjPool.DespawnAll();
            
            var dataMgr = ISingleton<DataMgr>.Inst;
            
            // 建置基本buff資料
            var teamConfig = dataMgr.TeamConfig;
            var buffs = teamConfig.Buff;
            
            // 車隊當前buff狀態
            var myTeam = dataMgr.MyTeam;
            var workingBuffs = myTeam.WorkingBuff;

            // Totals start from the team's level bonuses. Active buffs below add only to coin and
            // team experience, so the car and partner totals show level bonuses alone.
            var levelSDCoinUp = myTeam.LevelBuff_SDCoinUp;
            var levelTeamExpUp = myTeam.LevelBuff_TeamExpUp;
            var levelCarExpUp = myTeam.LevelBuff_CarExpUp;
            var levelPartnerExpUp = myTeam.LevelBuff_PartnerExpUp;
            
            // 這個用來紀錄buff用
            var remainWorkingBuffName = new HashSet<string>();
            // Starts with every active buff ID and removes each one matched to a config buff,
            // leaving those with no config entry for the second loop.
            foreach (var workingBuffName in workingBuffs.Keys)
            {
                remainWorkingBuffName.Add(workingBuffName);
            }
            
            // 沒有被啟用的buff
            if (buffs != null)
            {
                var memberCount = myTeam.MemberCount;
                // The same buy button state applies to every configured row: the team needs at
                // least BuyBuffMemberThreshold members, and the player's member info must allow
                // buying.
                var buffShowBuyBtn = memberCount >= dataMgr.TeamConfig.BuyBuffMemberThreshold 
                                     && dataMgr.MyTeamMemberInfo.CanBuyBuff();

                for (int loop = 0; loop < buffs.Length; ++loop)
                {
                    // Spawning under the prefab's parent puts the rows in the same container as
                    // the template.
                    var obj = _buffObjPool.Spawn(_buffObjPool.Prefab.transform.parent).GetComponent<TeamBuffUIObj>();
                    
                    TeamInfo.WorkingTeamBuff? targetWorkingBuff = null;
                    var targetBuff = buffs[loop];
                    if (workingBuffs.TryGetValue(targetBuff.ID, out var buff))
                    {
                        targetWorkingBuff = buff;
                        remainWorkingBuffName.Remove(targetBuff.ID);
                    }
                    // A buff counts as active only if it is in WorkingBuff. Its left time string
                    // then drives both the row timer and whether its boost is added to the totals.
                    var leftTimeStr = targetWorkingBuff.HasValue ? targetWorkingBuff.Value.GetLeftTimeStr() : null;
                
                    obj.Setup(this, targetBuff.ID, targetBuff.Buff, buffShowBuyBtn, leftTimeStr);
                    
                    if (string.IsNullOrEmpty(leftTimeStr) == false)
                    {
                        // buff is the value found by TryGetValue, and it is set here because a
                        // non-empty left time only comes from a matched working buff. Example: a
                        // level coin bonus of 5 plus an active buff with SDCoinUp 10 shows 15%.
                        levelSDCoinUp += buff.Buff.SDCoinUp;
                        levelTeamExpUp += buff.Buff.TeamExpUp;
                    }
                }
            }
            
            // 啟用中但是不知道為啥target buff卻找不到
            // (設計上buff應該永遠會在server配置表內，實際需要留意此狀況有無清乾淨)
            if (remainWorkingBuffName.Count > 0)
            {
                foreach (var workingBuffName in remainWorkingBuffName)
                {
                    // Active buffs absent from the config are still listed from their own stored
                    // settings, always without a buy button. If the config list is null, every
                    // active buff ends up here.
                    var obj = _buffObjPool.Spawn(_buffObjPool.Prefab.transform.parent).GetComponent<TeamBuffUIObj>();
                    var targetWorkingBuff = workingBuffs[workingBuffName];
                    var leftTimeStr = targetWorkingBuff.GetLeftTimeStr();
                    obj.Setup(this, workingBuffName, targetWorkingBuff.Buff, false, leftTimeStr);
                    
                    if (string.IsNullOrEmpty(leftTimeStr) == false)
                    {
                        levelSDCoinUp += targetWorkingBuff.Buff.SDCoinUp;
                        levelTeamExpUp += targetWorkingBuff.Buff.TeamExpUp;
                    }
                }
            }
            
            _total_SDCoinUp.text = $"{levelSDCoinUp.ToString()}%";
            _total_TeamExpUp.text = $"{levelTeamExpUp.ToString()}%";
            _total_CarExpUp.text = $"{levelCarExpUp.ToString()}%";
            _total_PartnerExpUp.text = $"{levelPartnerExpUp.ToString()}%";
            // Moves the totals block after the spawned rows so it stays last in the container.
            _totalRoot.SetAsLastSibling();
        }

        private IEnumerator DelaySetupUI()
        {
            // Waits one frame, so the list is built after OnShowBefore has returned rather than
            // inside it.
            yield return null;
            
            SetupUI();
        }

        /// <summary>
        /// Called from the error popup's right button, and the answer arrives in
        /// OnGetMemberInfoResponse.
        /// </summary>
        private void RefreshMyMemberInfo()
        {
            _waitingID = ISingletonMonoDynamic<WaitingUIHandler>.Inst.Show("更新自己的隊員資料",
                ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.SendCmdWaitingUIDuration);
            _teamSystem.SendGetMyMemberInfo();
        }

        /// <summary>
        /// Works like RefreshMyMemberInfo but for the team, and the answer arrives in
        /// OnGetTeamInfoResponse.
        /// </summary>
        private void RefreshTeamInfo()
        {
            _waitingID = ISingletonMonoDynamic<WaitingUIHandler>.Inst.Show("更新車隊資料",
                ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.SendCmdWaitingUIDuration);
            _teamSystem.SendGetMyTeamInfo();
        }

        #endregion
        
        #region cs response

        private void OnBuyTeamBuffResponse(bool isSuccess, long expireTimestamp, string errorCode)
        {
            ISingletonMonoDynamic<WaitingUIHandler>.Inst.Hide(_waitingID);
            
            if (isSuccess)
            {
                _buyWindow.Hide(false);
                // The stored target buff and the returned expiry update the cached team before the
                // rebuild, so the new left time and totals show at once.
                ISingleton<DataMgr>.Inst.MyTeam.UpdateWorkingTeamBuffExpire(_buyWindowTargetBuff, expireTimestamp);
                SetupUI();
                
                return;
            }
            
            switch (errorCode)
            {
                // 重新獲取成員資料
                case "1101710":
                // These two codes and 1101761 show the same message but start a different refresh
                // from the popup's right button.
                case "1101742":
                    ISingletonMono<PopMsgUIHandler>.Inst.Show(ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText(48.ToString()),
                        btnRightClickAction: RefreshMyMemberInfo);
                    break;
                
                case "1101735":
                    ISingletonMono<PopMsgUIHandler>.Inst.Show_NotEnoughDiamond();
                    break;
                
                // 重新獲取車隊資料
                case "1101761":
                    ISingletonMono<PopMsgUIHandler>.Inst.Show(ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText(48.ToString()),
                        btnRightClickAction: RefreshTeamInfo);
                    break;
                
                case "1101771":
                    ISingletonMono<PopMsgUIHandler>.Inst.Show(
                        ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.WorkshopConfig, "44"));
                    break;
                
                // 預設錯誤訊息內容
                default:
                    ISingletonMono<PopMsgUIHandler>.Inst.Show(ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText(48.ToString()));
                    break;
            }
        }

        private void OnGetMemberInfoResponse(TeamMemberInfo myMemberInfo)
        {
            ISingletonMonoDynamic<WaitingUIHandler>.Inst.Hide(_waitingID);
            _buyWindow.Hide(false);
            
            // A missing or invalid member record clears the cached team and switches to the Team
            // UI.
            if (myMemberInfo == null || myMemberInfo.IsValid() == false)
            {
                ISingleton<DataMgr>.Inst.MyTeam = null;
                ISingletonMono<ArkUIMgr>.Inst.Show(UI.Team, UI.Lobby);
                return;
            }
            
            if (myMemberInfo.CanBuyBuff() == false)
            {
                // 僅更新顯示
                SetupUI();
            }
            
            // The TeamMain screen is refreshed by member position whether or not the list was
            // rebuilt above.
            ISingletonMono<ArkUIMgr>.Inst.GetUIComponent<TeamMainUIHandler>(UI.TeamMain).SetupUIByMemberPosition();
        }
        
        private void OnGetTeamInfoResponse(TeamInfo playerTeam)
        {
            ISingletonMonoDynamic<WaitingUIHandler>.Inst.Hide(_waitingID);
            _buyWindow.Hide(false);
            
            // A missing or invalid team is not stored, and the player only gets the restart popup.
            if (playerTeam == null || playerTeam.IsValid() == false)
            {
                ISingletonMono<PopMsgUIHandler>.Inst.Show_UnknowErrorThenRestart();
                return;
            }
            
            ISingleton<DataMgr>.Inst.MyTeam = playerTeam;
            SetupUI();
        }

        #endregion
        
        #region private

        private void SetBuyWindowDays(int days)
        {
            // The day count is stored first because NeedCost reads it. With price 50 and 3 days,
            // the cost label shows 150 diamonds formatted by GetPayDiamondStr.
            _buyWindowTargetDay = days;
            _buyWindow_Days.text = string.Format(ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.TeamConfig,
                "challenge_13"), _buyWindowTargetDay);
            _buyWindow_NeedCost.text = ISingleton<UIConfigMgr>.Inst.GetPayDiamondStr(NeedCost());
        }
        
        private void OnModifyDays(int idx)
        {
            // The select list gives a zero-based index, so index 0 becomes 1 day.
            SetBuyWindowDays(idx + 1);
        }

        private int NeedCost()
        {
            return _buyWindowTargetBuff.Price * _buyWindowTargetDay;
        }
        
        #endregion
    }
}
