/*
 * Builds the item window's list of consumable items and handles picking them. When the window is
 * about to show, CheckUIData either asks the store system for fresh item data (if the item timer
 * says so) or rebuilds rows from DataMgr's item list at once; the fetch response clears the timer
 * and calls CheckUIData again, so both paths end in RefreshUI. Clicking a row stores the chosen
 * id, name and row, then runs the action mapped to that id in _selectActionDic. Buff items toggle
 * auto-use through a server request whose response updates the row and the cached item data. Other
 * items confirm and then open another screen.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ValriZo;

namespace VeldaNo
{
    /// <summary>
    /// 使用道具UI
    /// </summary>
    public class ItemUIHandler : MonoBehaviour
    {
        /// <summary>
        /// 視窗
        /// </summary>
        [SerializeField]
        private WindowHandler _window;

        /// <summary>
        /// 關閉按鈕
        /// </summary>
        [SerializeField]
        private Button _closeBtn;

        /// <summary>
        /// 根節點
        /// </summary>
        [SerializeField]
        private Transform _root;

        /// <summary>
        /// 池
        /// </summary>
        [SerializeField]
        private GamePool _pool;

        /// <summary>
        /// 加載動畫
        /// </summary>
        [SerializeField]
        private LoadingUI _loadingUI;

        /// <summary>
        /// 空白物件
        /// </summary>
        [SerializeField]
        private GameObject _noItemObj;

        /// <summary>
        /// 排序
        /// </summary>
        [SerializeField]
        private string[] _itemSort;

        /// <summary>
        /// 關閉事件
        /// </summary>
        private UnityEngine.Events.UnityAction _onCloseAction;

        /// <summary>
        /// 道具資料計時器
        /// </summary>
        private DataTimer _itemDataTimer;

        /// <summary>
        /// 車輛資料計時器
        /// </summary>
        private DataTimer _carsDataTimer;

        /// <summary>
        /// 商店系統
        /// </summary>
        private StoreSystem _storeSystem;

        /// <summary>
        /// 車輛系統
        /// </summary>
        private CarSystem _carSystem;

        /// <summary>
        /// 選擇動作代理元件字典
        /// </summary>
        private Dictionary<string, UnityEngine.Events.UnityAction> _selectActionDic;

        /// <summary>
        /// 正在選取的id
        /// </summary>
        private string _selectingItemID;

        /// <summary>
        /// 正在選取的名稱
        /// </summary>
        private string _selectingItemName;

        /// <summary>
        /// 正在選取的ui
        /// </summary>
        private ItemUI _selectingItemUI;

        /// <summary>
        /// 是否設置自動使用
        /// </summary>
        private bool _setAutoUse;

        /// <summary>
        /// 等待Id
        /// </summary>
        private int _waitID;

        /// <summary>
        /// 道具列表
        /// </summary>
        private List<ConsumeItem> _itemList = new List<ConsumeItem>();

        /// <summary>
        /// 道具UI們
        /// </summary>
        private List<ItemUI> _itemUIList = new List<ItemUI>();

        /// <summary>
        /// 喚醒
        /// </summary>
        private void Awake()
        {
            // Created in Awake so the instance exists before Start subscribes to its responses.
            _storeSystem = new StoreSystem();
        }

        /// <summary>
        /// 開始方法
        /// </summary>
        private void Start()
        {
            // init must run before the window events are hooked, since onAfterShow adds
            // _onCloseAction and OnSelectAction reads _selectActionDic.
            init();
            _window.OnShowBefore += onShowBefore;
            _window.OnAfterShow += onAfterShow;
            _window.OnHideBefore += onHideBefore;
            // Both store responses are handled for the lifetime of this component, not per
            // request.
            _storeSystem.OnGetConsumeItem += OnGetConsumeItem;
            _storeSystem.OnSetConsumeItem += OnSetConsumeItem;
            // The timer's ShouldRefresh flag decides in CheckUIData whether the list is fetched
            // again or rebuilt from cached data.
            _itemDataTimer = ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.ConsumeItem);
        }

        /// <summary>
        /// 摧毀
        /// </summary>
        private void OnDestroy()
        {
            _window.OnShowBefore -= onShowBefore;
            _window.OnAfterShow -= onAfterShow;
            _window.OnHideBefore -= onHideBefore;
        }

        /// <summary>
        /// 初始化
        /// </summary>
        private void init()
        {
            // Kept as one delegate instance so onHideBefore can remove exactly the listener that
            // onAfterShow added.
            _onCloseAction = () =>
            {
                _window.Hide(false);
            };

            // Maps item ids to their click behaviour: the five buff items ask whether to switch
            // auto-use, the three special items ask for confirmation and then open car selection,
            // partner selection or renaming, and the car trial entry only shows a message. Ids not
            // in the map, and not containing the car trial id, do nothing on click.
            _selectActionDic = new Dictionary<string, UnityEngine.Events.UnityAction>()
            {
                // buff選擇動作
                { ConsumeItem.Buff_SdCoin_01, () => { QueryAutoUse(); } },
                { ConsumeItem.Buff_CarExp_01, () => { QueryAutoUse(); } },
                { ConsumeItem.Buff_PartnerExp_01, () => { QueryAutoUse(); } },
                { ConsumeItem.Buff_N2O_01, () => { QueryAutoUse(); } },
                { ConsumeItem.Buff_CarAllMax_01, () => { QueryAutoUse(); } },

                // 特殊選擇動作
                { ConsumeItem.Special_CarLevel_30, () => { QueryUse(() => { SelectCar(); }); } },
                { ConsumeItem.Special_PartnerLevel_5, () => { QueryUse(() => { SelectPartner(); }); } },
                { ConsumeItem.Special_PlayerRename, () => { QueryUse(() => { ShowRenameUI(); }); } },
                { ConsumeItem.CarTrial, () =>
                    {
                        // Reads _selectingItemID and _selectingItemName, which OnSelectAction sets
                        // before running this entry.
                        PopMsgUIHandler commonMsgPopUIHandler = ISingletonMono<PopMsgUIHandler>.Inst;
                        string msg = ISingleton<UIConfigMgr>.Inst.ItemInfoConfig.GetText(_selectingItemID);
                        string title = _selectingItemName;
                        string btnTextLeft = ISingleton<UIConfigMgr>.Inst.GetText_Confirm;
                        // Passes no text for the cancel-side button and no callback for the
                        // confirm button, so the popup only presents the item's description.
                        commonMsgPopUIHandler.Show(msg, title,
                        TextAnchor.MiddleCenter, null, null, BtnBGColor.Red, null, true, "app_check",
                        btnTextLeft, BtnBGColor.Green, null, true, "app_check",
                        false, null, 0f, false, null,
                        CommonMsgPopUIHandler.InputText.None, UnityEngine.UI.InputField.ContentType.Standard, 10, string.Empty, null, null, null, TextAnchor.MiddleCenter, null, false);
                    }
                }
            };
        }

        /// <summary>
        /// 視窗顯示前執行(1.0)
        /// </summary>
        private void onShowBefore()
        {
            // Runs before the window appears, so rows are rebuilt (or a fetch started) each time
            // it is opened.
            CheckUIData();
        }

        /// <summary>
        /// 視窗顯示後執行(1.0)
        /// </summary>
        private void onAfterShow()
        {
            // 按鈕(背景,關閉)
            _closeBtn.onClick.AddListener(_onCloseAction);
        }

        /// <summary>
        /// 視窗隱藏前執行(1.0)
        /// </summary>
        private void onHideBefore()
        {
            // 按鈕(背景,關閉)
            _closeBtn.onClick.RemoveListener(_onCloseAction);

            // 關閉所有道具功能
            foreach (var item in _itemUIList)
            {
                // Disabled rows are made clickable again by ItemUI.RefreshUI, which calls
                // SwitchInteractable(true) when RefreshUI rebuilds the list.
                item.SwitchInteractable(false);
            }
        }

        /// <summary>
        /// 檢查UI資料
        /// </summary>
        public void CheckUIData()
        {
            // 是否請求道具列表
            if (_itemDataTimer.ShouldRefresh)
            {
                // The loading display stays up until OnGetConsumeItem hides it.
                _loadingUI.Show(0);
                // The answer arrives in OnGetConsumeItem, which calls back into this method.
                _storeSystem.SendGetConsumeItem();
            }
            // 刷新UI
            else
            {
                // Data is considered current, so rows are built straight from the cached list.
                RefreshUI();
            }
        }

        /// <summary>
        /// 刷新UI(1.0)
        /// </summary>
        public void RefreshUI()
        {
            // Every pooled row is returned and the list emptied first, so a rebuild never stacks
            // new rows on old ones.
            _pool.DespawnAll();
            _itemUIList.Clear();
            // Rows follow the order of _itemSort, not the order of this list; an owned item whose
            // id is missing from _itemSort gets no row.
            _itemList = ISingleton<DataMgr>.Inst.ConsumeItemList;
            ConsumeItem itemData;

            // 按照設計顯示
            foreach (var itemID in _itemSort)
            {
                // 刷新UI
                itemData = _itemList.Find((c) => { return c.ID == itemID; });
                // Items missing from the data or with a count of zero or less are skipped, e.g. a
                // sort entry with Count 0 produces no row.
                if (itemData != null && itemData.Count > 0)
                {
                    // AutoUse from the data sets the row's auto-use marker.
                    CreateItem(itemData.ID, itemData.Count, itemData.AutoUse);
                }
            }

            // 空白物件
            _noItemObj.SetActive(_itemUIList.Count == 0);
        }

        /// <summary>
        /// 創造選項
        /// </summary>
        /// <param name="id"></param>
        private void CreateItem(string id, int count, bool autoUse = false)
        {
            // 刷新UI
            ItemUI ui = _pool.Spawn(_root).GetComponent<ItemUI>();
            // Sets the icon, count, marker and name, and re-enables the button.
            ui.RefreshUI(id, count, autoUse);

            // 選擇活動
            ui.OnSelectAction = new ItemUI.SelectAction(OnSelectAction);
            // Rows are plain assignment, not +=, so a pooled row that is reused calls only this
            // handler.
            _itemUIList.Add(ui);
        }

        /// <summary>
        /// 獲得消耗性道具回應
        /// </summary>
        private void OnGetConsumeItem(bool success)
        {
            // Hidden on failure too; on failure the list is left as it was.
            _loadingUI.Hide();
            if (success)
            {
                // Cleared before CheckUIData so the second pass takes the RefreshUI branch instead
                // of sending another request.
                _itemDataTimer.ShouldRefresh = false;
                CheckUIData();
            }
        }

        /// <summary>
        /// 設定消耗性道具
        /// </summary>
        /// <param name="success"></param>
        private void OnSetConsumeItem(bool success)
        {
            // _waitID comes from SetAutoUse, which showed the waiting display for this request.
            ISingletonMonoDynamic<WaitingUIHandler>.Inst.Hide(_waitID);
            if (success)
            {
                // _setAutoUse holds the value SetAutoUse asked for, so the row and the cached data
                // only change once the server accepts it.
                _selectingItemUI.SwitchAutoUse(_setAutoUse);
                // The cached list entry is updated as well so that a later RefreshUI shows the
                // same state.
                ISingleton<DataMgr>.Inst.ConsumeItemList.Find((c) => { return c.ID == _selectingItemID; }).AutoUse = _setAutoUse;
                // 更新buff
                ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.Buff).ShouldRefresh = true;
            }
        }

        /// <summary>
        /// 選擇動作
        /// </summary>
        /// <param name="id"></param>
        /// <param name="name"></param>
        /// <param name="ui"></param>
        private void OnSelectAction(string id, string name, ItemUI ui)
        {
            // These three fields are the selection context read later by the popups, SetAutoUse,
            // OnSetConsumeItem and UpdateItemCount.
            _selectingItemID = id;
            _selectingItemName = name;
            _selectingItemUI = ui;

            // buff, 特殊的動作
            if (_selectActionDic.ContainsKey(id))
            {
                // An exact id match wins; the substring check below is only reached when the id
                // has no entry of its own.
                _selectActionDic[id]();
                return;
            }

            // 任務道具
            if (id.Contains(ConsumeItem.CarTrial))
            {
                // Any id that contains the car trial id, such as that id with extra characters
                // around it, reuses the car trial entry.
                _selectActionDic[ConsumeItem.CarTrial]();
                return;
            }
        }

        /// <summary>
        /// 詢問自動使用
        /// </summary>
        private void QueryAutoUse()
        {
            // The row's current state picks the popup: if it is auto-using, confirming turns
            // auto-use off; otherwise confirming turns it on.
            if (_selectingItemUI.AutoUsing)
            {
                // The text joins the item's description, its "_mod" entry (the item id with that
                // suffix appended) and a profile text line, separated by line breaks and a blank
                // line.
                string describe = ISingleton<UIConfigMgr>.Inst.ItemInfoConfig.GetText(_selectingItemID) + "\n" + ISingleton<UIConfigMgr>.Inst.ItemInfoConfig.GetText(_selectingItemID + "_mod") + "\n\n" + ISingleton<UIConfigMgr>.Inst.ProfileConfig.GetText("90");
                ISingletonMono<PopMsgUIHandler>.Inst.Show(describe, _selectingItemName, TextAnchor.MiddleCenter, null, ISingleton<UIConfigMgr>.Inst.GetText_Cancel, BtnBGColor.Red, null, true, "app_check", ISingleton<UIConfigMgr>.Inst.GetText_Confirm, BtnBGColor.Green, () => { SetAutoUse(false); }, true, "app_check");
            }
            else
            {
                string describe = ISingleton<UIConfigMgr>.Inst.ItemInfoConfig.GetText(_selectingItemID) + "\n" + ISingleton<UIConfigMgr>.Inst.ItemInfoConfig.GetText(_selectingItemID + "_mod") + "\n\n" + ISingleton<UIConfigMgr>.Inst.ProfileConfig.GetText("89");
                ISingletonMono<PopMsgUIHandler>.Inst.Show(describe, _selectingItemName, TextAnchor.MiddleCenter, null, ISingleton<UIConfigMgr>.Inst.GetText_Cancel, BtnBGColor.Red, null, true, "app_check", ISingleton<UIConfigMgr>.Inst.GetText_Confirm, BtnBGColor.Green, () => { SetAutoUse(true); }, true, "app_check");
            }
        }

        /// <summary>
        /// 詢問使用
        /// </summary>
        private void QueryUse(UnityEngine.Events.UnityAction useAction)
        {
            // The popup's confirm button runs useAction; cancel runs nothing, so the item's screen
            // opens only after confirmation.
            string describe = ISingleton<UIConfigMgr>.Inst.ItemInfoConfig.GetText(_selectingItemID);
            string title = _selectingItemName;
            string btnTextRight = ISingleton<UIConfigMgr>.Inst.GetText_Cancel;
            string btnTextLeft = ISingleton<UIConfigMgr>.Inst.ProfileConfig.GetText("76");
            ISingletonMono<PopMsgUIHandler>.Inst.Show(describe, title, TextAnchor.MiddleCenter, null, btnTextRight, BtnBGColor.Red, null, true, "app_check", btnTextLeft, BtnBGColor.Green, useAction, true, "app_check");
        }

        /// <summary>
        /// 選擇車輛
        /// </summary>
        private void SelectCar()
        {
            // UI.Item is passed alongside the car selection screen when it is shown.
            ISingletonMono<ArkUIMgr>.Inst.Show(UI.CarSelect, UI.Item, false);
            CarSelectUIHandler carSelectUIHandler = ISingletonMono<ArkUIMgr>.Inst.GetUIComponent<CarSelectUIHandler>(UI.CarSelect);
            carSelectUIHandler.SetRaceCarList(ISingleton<DataMgr>.Inst.PlayerProfile.RaceListCar);
            // The chosen car goes to the car screen's own level-max handler, not back to this
            // class.
            carSelectUIHandler.OnSelectCar = carSelectUIHandler.CarLevelMaxProcess;
        }

        /// <summary>
        /// 選擇拍子
        /// </summary>
        private void SelectPartner()
        {
            // The partner screen is configured after showing: the level-max flag and title set
            // here apply to it while open.
            ISingletonMono<ArkUIMgr>.Inst.Show(UI.Partner, UI.Item, false);
            PartnerUIHandler partnerUIHandler = ISingletonMono<ArkUIMgr>.Inst.GetUIComponent<PartnerUIHandler>(UI.Partner);
            partnerUIHandler.IsLvMaxProcess = true;
            partnerUIHandler.Title = ISingleton<UIConfigMgr>.Inst.ProfileConfig.GetText("72");
        }

        /// <summary>
        /// 顯示改名UI
        /// </summary>
        private void ShowRenameUI()
        {
            ProfileUIHandler profileUIHandler = ISingletonMono<ArkUIMgr>.Inst.GetUIComponent<ProfileUIHandler>(UI.Profile);
            // Runs only when the profile screen component is found.
            if (profileUIHandler) { profileUIHandler.ShowChangeNameUI(); }
        }

        /// <summary>
        /// 設置自動使用
        /// </summary>
        /// <param name="use"></param>
        private void SetAutoUse(bool use)
        {
            float waitingDuration = ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.SendCmdWaitingUIDuration;
            // The returned id lets OnSetConsumeItem hide this exact waiting display.
            _waitID = ISingletonMonoDynamic<WaitingUIHandler>.Inst.Show("SetAutoUse", waitingDuration);
            // Stored before sending so the response handler knows which state to apply.
            _setAutoUse = use;
            _storeSystem.SendSetConsumeItem(_selectingItemID, use);
        }

        /// <summary>
        /// 更新道具數量
        /// </summary>
        /// <param name="count"></param>
        public void UpdateItemCount(int count)
        {
            // Needs an earlier row selection; it updates whichever row was clicked last, not a row
            // looked up by id.
            _selectingItemUI.UpdateCount(count);
        }
    }
}
