/*
 * Runs a car-picker window. When the window is about to show, it batches refresh requests for the
 * player's cars and store info, and rebuilds the list only if the batch succeeds. The list is a
 * pooled set of car entries filtered by style and by store rules. Cars in the race list come
 * first, in race-list order, followed by the player's other cars. Click callbacks and drag
 * forwarding are attached to entries after showing and after each rebuild. A separate path lets
 * the player spend a consume item to raise a car to max level, then refreshes local data and marks
 * it stale.
 */
using System;
using System.Collections.Generic;
using ValriZo;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

namespace VeldaNo {
    public class CarSelectUIHandler : MonoBehaviour {
        public event Action<int> OnLongPressCar;

        [SerializeField] private WindowHandler _window;
        [SerializeField] private Button _closeBtn;
        [SerializeField] private Transform _root;
        [SerializeField] private GamePool _pool;
        [SerializeField] private CarTypeFilterUI _filterUI;
        [SerializeField] private ScrollRect _scrollRect;
        [SerializeField] private LoadingUI _loadingUI;

        /// <summary>
        /// Each entry gets a copy of this delegate in SetAllCarButton, so it must be assigned
        /// before the window's after-show event or a rebuild to reach the entries. Hiding clears
        /// it.
        /// </summary>
        public CarSelectUI.OnClickCar OnSelectCar;
        /// <summary>
        /// When true, cars whose store entry has any type other than Once are left out. Cars with
        /// no store entry still show. It is reset to false on hide.
        /// </summary>
        public bool OnlyShowAwaysOwnCar = false;

        private UnityAction onCloseAction;

        private StoreSystem _storeSystem;
        private CarSystem _carSystem;
        private DataTimer _carsDataTimer;
        private DataTimer _storeInfoDataTimer;

        /// <summary>
        /// Handle returned by the waiting UI, kept so OnSetCarLv30 can close that same waiting UI.
        /// </summary>
        private int _waitID;

        /// <summary>
        /// Set when the max-level confirmation is shown and read later in OnSetCarLv30 to find
        /// which profile to update.
        /// </summary>
        private string _selectingCarID;

        private List<CarSelectUI> _carUIList = new List<CarSelectUI>();

        /// <summary>
        /// The list is stored by reference, not copied. Its order decides which entries come first
        /// and the index each one receives.
        /// </summary>
        private List<string> _raceCarList = new List<string>();

        private void Awake() {
            _carSystem = new CarSystem();
            _storeSystem = new StoreSystem();
        }

        private void Start() {
            init();
            _window.OnShowBefore += onShowBefore;
            _window.OnAfterShow += onAfterShow;
            _window.OnHideBefore += onHideBefore;

            _carSystem.OnGetPlayerAllCarResponse += OnGetPlayerAllCarResponse;
            _storeSystem.OnGetInfoResponse += OnGetInfoResponse;
            _storeSystem.OnUseConsumeItem += OnSetCarLv30;

            _filterUI.OnSelectingStyleChanged += OnSelectingStyleChanged;

            // ShouldRefresh on these timers decides whether CheckUIData sends a request. The
            // response handlers clear it only on success.
            _carsDataTimer = ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.PlayerCars);
            _storeInfoDataTimer = ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.StoreInfo);
        }

        private void OnDestroy() {
            _window.OnShowBefore -= onShowBefore;
            _window.OnAfterShow -= onAfterShow;
            _window.OnHideBefore -= onHideBefore;
        }

        private void init() {
            // The delegate is cached so onHideBefore removes the same instance from the close
            // button that onAfterShow added. A fresh lambda would not match in RemoveListener.
            onCloseAction = () => {
                Hide();
            };
        }

        private void onShowBefore() {
            CheckUIData();
        }

        private void onAfterShow() {
            _closeBtn.onClick.AddListener(onCloseAction);
            SetAllCarButton();
        }

        private void onHideBefore() {
            OnSelectCar = null;
            _filterUI.ForceClosePanel();
            _filterUI.SwitchActions(false);
            _closeBtn.onClick.RemoveListener(onCloseAction);
            OnlyShowAwaysOwnCar = false;
            foreach (var carUI in _carUIList) {
                carUI.CarButtonSetInteractable(false);
            }
        }

        /// <summary>
        /// The sends are wrapped between MultiCmdAddStart and MultiCmdAddEnd so they complete as
        /// one group. The group then reports a single success flag to onCheckUIDataOver and uses
        /// the loading UI while it waits.
        /// </summary>
        private void CheckUIData() {
            ISingleton<CmdHandler>.Inst.MultiCmdAddStart();
            if (_carsDataTimer.ShouldRefresh) {
                _carSystem.SendGetPlayerAllCar();
            }
            if (_storeInfoDataTimer.ShouldRefresh) {
                _storeSystem.SendGetInfo();
            }
            ISingleton<CmdHandler>.Inst.MultiCmdAddEnd(onCheckUIDataOver,_loadingUI);
        }

        /// <summary>
        /// On failure the previous entries are left as they were.
        /// </summary>
        private void onCheckUIDataOver(bool isSuccess) {
            if (isSuccess) {
                RefreshUI();
                _filterUI.RefreshUI();
            }
        }

        public void SetRaceCarList(List<string> list) {
            _raceCarList = list;
        }

        /// <summary>
        /// Filtering reads _filterUI.SelectingType, and store rules are applied in both passes.
        /// </summary>
        public void RefreshUI(CarInfo.StyleType selectCarType = CarInfo.StyleType.None) {
            foreach (CarSelectUI carUI in _carUIList) {
                // Old entries are moved to the origin, then the list is emptied and all pooled
                // objects are despawned before rebuilding.
                carUI.transform.position = Vector3.zero;
            }
            _carUIList.Clear();
            _pool.DespawnAll();
            List<CarProfile> carProfiles = ISingleton<DataMgr>.Inst.PlayerCarProfileList;
            List<CarSelectItem> carSelectList = ISingleton<DataMgr>.Inst.StoreInfo.CarSelectList;
            // First pass, over race cars in list order. Entries get their race index, so with a
            // race list of A and B where only B is owned, one entry is built with index 1 and A is
            // skipped.
            for (int i = 0; i < _raceCarList.Count; i++) {
                string carName = _raceCarList[i];
                var selectItem = carSelectList.Find(c => c.CarName == carName);
                // A car whose store entry is Trial with zero Counts is hidden in both passes, as
                // is any non-Once entry when OnlyShowAwaysOwnCar is set.
                if (OnlyShowAwaysOwnCar && selectItem != null &&
                    selectItem.GetType() != CarSelectType.Once) {
                    continue;
                }
                if (selectItem != null && selectItem.GetType() == CarSelectType.Trial
                                       && selectItem.Counts == 0) {
                    continue;
                }
                // Every profile whose ModelName matches gets its own entry, so a car owned twice
                // appears twice.
                foreach (var profile in carProfiles) {
                    if (carName == profile.ModelName) {
                        CarInfo.StyleType carType =
                            ISingleton<UIConfigMgr>.Inst.CarInfoConfig.GetInfo(carName).Style;
                        if (_filterUI.SelectingType == CarInfo.StyleType.None ||
                            _filterUI.SelectingType == carType) {
                            CarSelectUI carUI = _pool.Spawn(_root)
                                .GetComponent<CarSelectUI>();
                            carUI.RefreshUI(profile, i);
                            _carUIList.Add(carUI);
                        }
                    }
                }
            }
            // Second pass, over owned cars not in the race list. These entries get no index, and
            // the style check runs before the store lookup here.
            foreach (var profile in carProfiles) {
                if (_raceCarList.Contains(profile.ModelName)) {
                    continue;
                }
                CarInfo.StyleType carType =
                    ISingleton<UIConfigMgr>.Inst.CarInfoConfig.GetInfo(profile.ModelName).Style;
                if (_filterUI.SelectingType != CarInfo.StyleType.None &&
                    _filterUI.SelectingType != carType) {
                    continue;
                }
                var selectItem = carSelectList.Find(c => c.CarName == profile.ModelName);
                if (OnlyShowAwaysOwnCar && selectItem != null &&
                    selectItem.GetType() != CarSelectType.Once) {
                    continue;
                }
                if (selectItem != null && selectItem.GetType() == CarSelectType.Trial
                                       && selectItem.Counts == 0) {
                    continue;
                }
                CarSelectUI carButton = _pool.Spawn(_root).GetComponent<CarSelectUI>();
                carButton.RefreshUI(profile);
                _carUIList.Add(carButton);
            }
            SetAllCarButton();
        }

        /// <summary>
        /// The loading UI is hidden on each response. Because the timer stays stale on failure, the
        /// next show requests again.
        /// </summary>
        private void OnGetPlayerAllCarResponse(bool success, List<CarProfile> carList) {
            _loadingUI.Hide();
            if (success) {
                _carsDataTimer.ShouldRefresh = false;
            }
        }

        private void OnGetInfoResponse(bool success) {
            _loadingUI.Hide();
            if (success) {
                _storeInfoDataTimer.ShouldRefresh = false;
            }
        }
        /// <summary>
        /// Drags that start on an entry are passed to the scroll view so the list still scrolls.
        /// </summary>
        private void onRacingCarDragBegin(int index, PointerEventData eventData) {
            _scrollRect.OnBeginDrag(eventData);
        }

        private void onRacingCarDraging(int index, PointerEventData eventData) {
            _scrollRect.OnDrag(eventData);
        }

        private void onRacingCarDragEnd(int Endex, PointerEventData eventData) {
            _scrollRect.OnEndDrag(eventData);

        }
        /// <summary>
        /// Copies the current OnSelectCar into every entry and hooks the entry's drag events to the
        /// forwarding methods.
        /// </summary>
        private void SetAllCarButton() {
            foreach (CarSelectUI carUI in _carUIList) {
                carUI.SetButtionAction();
                carUI.OnClickCarButton = OnSelectCar;
                carUI.OnBeginDragRacingCarInfo += onRacingCarDragBegin;
                carUI.OnDragRacingCarInfo += onRacingCarDraging;
                carUI.OnEndDragRacingCarInfo += onRacingCarDragEnd;
            }
        }

        /// <summary>
        /// Called when the filter's style selection changes, and rebuilds the list with the new
        /// filter.
        /// </summary>
        public void OnSelectingStyleChanged() {
            RefreshUI(_filterUI.SelectingType);
        }

        public void Hide() {
            _window.Hide();
        }

        /// <summary>
        /// A car already at max level only gets the message for text "85". Otherwise a
        /// cancel/confirm dialog opens, and confirming shows the waiting UI and sends the
        /// consume-item request for carID. The result arrives in OnSetCarLv30 through
        /// OnUseConsumeItem.
        /// </summary>
        public void CarLevelMaxProcess(string carID, int carSort, int carLevel) {
            if (carLevel == CarProfile.MaxLevel) {
                ISingletonMono<PopMsgUIHandler>.Inst.Show(
                    ISingleton<UIConfigMgr>.Inst.ProfileConfig.GetText("85"));
            } else {
                _selectingCarID = carID;
                string tipStr = string.Format(ISingleton<UIConfigMgr>.Inst.ProfileConfig.GetText("80"), ISingleton<UIConfigMgr>.Inst.CarUIConfig.GetName(carID));
                ISingletonMono<PopMsgUIHandler>.Inst.Show(tipStr, null, TextAnchor.MiddleCenter, null,
                    ISingleton<UIConfigMgr>.Inst.GetText_Cancel, BtnBGColor.Red, null, true, "app_check", ISingleton<UIConfigMgr>.Inst.GetText_Confirm, BtnBGColor.Green,
                    () => {
                        _waitID = ISingletonMonoDynamic<WaitingUIHandler>.Inst.Show(
                            "CarLevelMaxProcess",
                            ISingletonMonoDynamic<GameManager>.Inst.LocalConfig
                                .SendCmdWaitingUIDuration);
                        _storeSystem.SendUseConsumeItem(ConsumeItem.Special_CarLevel_30,
                            carID, string.Empty, string.Empty);
                    },true, "app_check", false, null, 0f, false);
            }
        }
        
        /// <summary>
        /// The waiting UI is closed whether or not the request succeeded, and a failure shows
        /// nothing further.
        /// </summary>
        private void OnSetCarLv30(bool success, int count) {
            ISingletonMonoDynamic<WaitingUIHandler>.Inst.Hide(_waitID);
            if (success) {
                // The profile is updated locally at once, and PlayerCars is marked stale so the
                // next show fetches the server's copy.
                CarProfile carProfile =
                    ISingleton<DataMgr>.Inst.PlayerCarProfileList.Find(c =>
                        c.ModelName == _selectingCarID);
                carProfile.Level = CarProfile.MaxLevel;
                RefreshUI();
                ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.PlayerCars).ShouldRefresh = true;
                ISingletonMono<PopMsgUIHandler>.Inst.Show(
                    ISingleton<UIConfigMgr>.Inst.ProfileConfig.GetText("78"),
                    null, TextAnchor.MiddleCenter, null, null, BtnBGColor.Red, null, true, "app_check",
                    ISingleton<UIConfigMgr>.Inst.GetText_Confirm, BtnBGColor.Green,
                    () => {
                        // Confirming closes this window, marks consume-item data stale, and asks
                        // the item UI to reload if it exists.
                        Hide();
                        ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.ConsumeItem).ShouldRefresh = true;
                        ItemUIHandler itemUIHandler =
                            ISingletonMono<ArkUIMgr>.Inst.GetUIComponent<ItemUIHandler>(UI.Item);
                        if (itemUIHandler) {
                            itemUIHandler.CheckUIData();
                        }
                    },
                    true, "app_check", false, null, 0f, false);
            }
        }
    }
}
