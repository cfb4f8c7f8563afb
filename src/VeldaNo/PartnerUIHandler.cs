/*
 * Runs a window that lists partner cards, owned partners first and then unowned ones in dark
 * style, each drawn by a pooled PartnerUI. Before the window shows, checkUIData does one of two
 * things. If the Partners data timer says the data is stale, it requests the partner Id list and
 * waits for onGetPartnerList. Otherwise it builds the cards right away. When IsLvMaxProcess is
 * set, unowned partners are left out, and clicking an owned card goes through PartnerLvMaxProcess:
 * it asks for confirmation and sends a consume-item request. Its result, in onSetPartnerLvMax,
 * raises the level locally and marks several data timers stale. Hiding resets the flag and the
 * title and disables every card's button.
 */
using ValriZo;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace VeldaNo
{
    public class PartnerUIHandler : MonoBehaviour
    {
        [SerializeField] private WindowHandler _window = null;
        [SerializeField] private Transform _partnerUIRoot = null;
        [SerializeField] private GamePool _partnerUIPool = null;
        [SerializeField] private Button _closeBtn = null;
        [SerializeField] private LoadingUI _loadingUI = null;
        [SerializeField] private Text _titleText = null;
        /// <summary>
        /// Copied to the title text each time the window shows; Start and onHideBefore set it back
        /// to the text with key "37", so a caller who wants a different title must set it before
        /// each show.
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// Picks level-max mode for the next RefreshUI; false after Awake and after every hide.
        /// </summary>
        public bool IsLvMaxProcess { get; set; }
        private UnityAction onCloseAction;
        private DataTimer _partnerDataTimer;
        private PlayerSystem _playerSystem;
        private StoreSystem _storeSystem;
        private List<PartnerProfile> _partnerList = new List<PartnerProfile>();
        /// <summary>
        /// Every spawned card is added here, and onHideBefore walks this list to disable the
        /// buttons.
        /// </summary>
        private List<PartnerUI> _partnerUIList = new List<PartnerUI>();
        /// <summary>
        /// Handle returned by the waiting indicator, used to hide that same indicator when the
        /// store response arrives.
        /// </summary>
        private int _waitID;
        /// <summary>
        /// Kept from confirmation until the response, because onSetPartnerLvMax only receives a
        /// success flag and a count.
        /// </summary>
        private string _selectingPartnerID;

        #region Common Function
        private void Awake()
        {
            // Created in Awake so both systems exist before Start subscribes to their events.
            _playerSystem = new PlayerSystem();
            _storeSystem = new StoreSystem();
            IsLvMaxProcess = false;
        }

        private void Start()
        {
            init();

            _window.OnShowBefore += onShowBefore;
            _window.OnAfterShow += onAfterShow;
            _window.OnHideBefore += onHideBefore;
            // The shared Partners timer, whose ShouldRefresh flag decides whether showing the
            // window triggers a server request.
            _partnerDataTimer = ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.Partners);
            _playerSystem.OnGetPartnerListResponse += onGetPartnerList;
            _storeSystem.OnUseConsumeItem += onSetPartnerLvMax;
            Title = UIConfigMgr.Inst.ProfileConfig.GetText("37");
        }

        private void OnDestroy()
        {
            _window.OnShowBefore -= onShowBefore;
            _window.OnHideBefore -= onHideBefore;
            _partnerDataTimer = null;
            _playerSystem.ClearAllCallback();
            _playerSystem = null;
        }
        #endregion

        private void init()
        {
            // Kept in a field so the same delegate can be added on each show; onHideBefore removes
            // all close-button listeners.
            onCloseAction = () => Hide();
        }

        #region Callback
        private void onShowBefore()
        {
            _titleText.text = Title;
            checkUIData();
        }

        private void onAfterShow()
        {
            // The listener is added after the window shows and all listeners are removed before it
            // hides, so the close button holds one listener per show.
            _closeBtn.onClick.AddListener(onCloseAction);
        }

        private void onHideBefore()
        {
            _closeBtn.onClick.RemoveAllListeners();
            IsLvMaxProcess = false;
            Title = UIConfigMgr.Inst.ProfileConfig.GetText("37");
            foreach (PartnerUI ui in _partnerUIList)
            {
                ui.SwitchInteractable(false);
            }
        }
        #endregion

        private void checkUIData()
        {
            // A request is sent only when the data is stale and the loading panel is not already
            // up. If the data is stale and loading is showing, the code falls through to RefreshUI
            // with the current list.
            if (_partnerDataTimer.ShouldRefresh && !_loadingUI.IsShow())
            {
                _loadingUI.Show();
                _playerSystem.SendGetPartnerList();
            }
            else
            {
                RefreshUI();
            }
        }

        private void onGetPartnerList(bool success, List<string> list)
        {
            // The loading panel is hidden on both success and failure. On failure only a log line
            // is written, and no cards are rebuilt.
            _loadingUI.Hide();
            if (success)
            {
                DataMgr.Inst.TotalPartnersId = list;
                _partnerDataTimer.ShouldRefresh = false;
                // Runs after ShouldRefresh is cleared, so this call takes the RefreshUI branch.
                checkUIData();
            }
            else
            {
                Debug.Log("取得出賽設定失敗");
            }
        }

        public void RefreshUI()
        {
            List<string> partners = DataMgr.Inst.TotalPartnersId;
            // If no list has been fetched yet, nothing is drawn and the existing cards are left in
            // place.
            if (partners == null)
            {
                return;
            }
            _partnerUIPool.DespawnAll();
            List<string> having = new List<string>();
            List<string> noHaving = new List<string>();
            string partner;
            // Example: Ids [A, B, C] with only B in RaceListPartner give having [B] and noHaving
            // [A, C], so the cards are drawn as B, A, C. In level-max mode only B is drawn.
            for (int i = 0; i < partners.Count; i++)
            {
                partner = partners[i];
                if (DataMgr.Inst.PlayerProfile.RaceListPartner.Contains(partner))
                {
                    having.Add(partner);
                }
                else if (!IsLvMaxProcess)
                {
                    noHaving.Add(partner);
                }
            }
            foreach (string h in having)
            {
                SpawnPartnerUI(h, true);
            }
            foreach (string n in noHaving)
            {
                SpawnPartnerUI(n, false);
            }
        }

        private void SpawnPartnerUI(string partner, bool having)
        {
            PartnerProfile profile = null;
            PartnerUI ui = _partnerUIPool.Spawn(_partnerUIRoot).GetComponent<PartnerUI>();
            if (having)
            {
                // RefreshUI runs for an owned card only when the Partners dictionary has an entry
                // for the Id.
                if (DataMgr.Inst.PlayerProfile.Partners.TryGetValue(partner, out profile))
                {
                    // The Id is written onto the stored profile itself, so the card and its click
                    // callback see the right Id.
                    profile.Id = partner;
                    ui.RefreshUI(profile, false);
                }
            }
            else
            {
                // An unowned partner gets a new profile that holds only its Id, drawn dark.
                profile = new PartnerProfile();
                profile.Id = partner;
                ui.RefreshUI(profile, true);
            }
            if (IsLvMaxProcess)
            {
                // Set after RefreshUI. Outside level-max mode the delegate is set to null, so a
                // reused pooled card does not keep an earlier handler.
                ui.OnSelectProcess = PartnerLvMaxProcess;
            }
            else
            {
                ui.OnSelectProcess = null;
            }
            _partnerUIList.Add(ui);
        }

        public void Hide()
        {
            _window.Hide();
        }

        public void PartnerLvMaxProcess(string partnerID, int level)
        {
            // A partner already at MaxLevel only gets the message with key "84", and no request is
            // sent.
            if (level == PartnerProfile.MaxLevel)
            {
                // 0 最高等級
                ISingletonMono<PopMsgUIHandler>.Inst.Show(UIConfigMgr.Inst.ProfileConfig.GetText("84"));
            }
            else
            {
                _selectingPartnerID = partnerID;
                // Text key "79" is used as a format string with the partner's name as its
                // argument.
                string tipText = string.Format(UIConfigMgr.Inst.ProfileConfig.GetText("79"), UIConfigMgr.Inst.PartnerConfig.GetName(partnerID));
                ISingletonMono<PopMsgUIHandler>.Inst.Show(tipText, null, TextAnchor.MiddleCenter, null,
                    UIConfigMgr.Inst.GetText_Cancel, BtnBGColor.Red, null, true, "app_check",
                    UIConfigMgr.Inst.GetText_Confirm, BtnBGColor.Green, () =>
                {
                    // Only the confirm button's callback shows the waiting indicator and sends the
                    // request; cancel does nothing.
                    _waitID = ISingletonMonoDynamic<WaitingUIHandler>.Inst.Show("PartnerLvMaxProcess", ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.SendCmdWaitingUIDuration);
                    _storeSystem.SendUseConsumeItem(ConsumeItem.Special_PartnerLevel_5, string.Empty, partnerID, string.Empty);
                }, true, "app_check", false, null, 0f, false);
            }
        }

        private void onSetPartnerLvMax(bool success, int count)
        {
            // The waiting indicator is hidden first whatever the result; on failure nothing else
            // happens.
            ISingletonMonoDynamic<WaitingUIHandler>.Inst.Hide(_waitID);
            if (success)
            {
                if (DataMgr.Inst.PlayerProfile.Partners.TryGetValue(_selectingPartnerID, out PartnerProfile profile))
                {
                    // The level is raised locally so the rebuilt cards show full stars without
                    // fetching again.
                    profile.Level = PartnerProfile.MaxLevel;
                    RefreshUI();
                }
                // 醒更新頭像條
                ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.PlayerProfile).ShouldRefresh = true;

                // Marking Partners stale makes the next show of this window fetch the list again.
                ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.Partners).ShouldRefresh = true;
                ISingletonMono<PopMsgUIHandler>.Inst.Show(UIConfigMgr.Inst.ProfileConfig.GetText("78"), null, TextAnchor.MiddleCenter, null,
                    null, BtnBGColor.Red, null, true, "app_check",
                    UIConfigMgr.Inst.GetText_Confirm, BtnBGColor.Green, () =>
                {
                    // Confirming the success message (key "78") closes this window, marks
                    // consumable items stale and, if the item window exists, has it recheck its
                    // data.
                    Hide();
                    // 更新已開啟的道具商店
                    ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.ConsumeItem).ShouldRefresh = true;
                    ItemUIHandler itemUI = ISingletonMono<ArkUIMgr>.Inst.GetUIComponent<ItemUIHandler>(UI.Item);
                    if (itemUI)
                    {
                        itemUI.CheckUIData();
                    }
                }, true, "app_check", false, null, 0f, false);
            }
        }
    }
}
