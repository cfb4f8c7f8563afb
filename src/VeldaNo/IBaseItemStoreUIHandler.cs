/*
 * Drives a list of car parts of one ItemType, showing either store products for sale or the parts
 * a car owns, together with a confirm panel for buying and equipping and a live preview. Showing
 * the window runs onShowEnter, which picks the mode from the UI the window was opened from.
 * checkUIData then either serves the list from DataMgr caches or requests it from the server and
 * rebuilds once the response is cached. Selecting an item updates the confirm state and the
 * preview, equipping writes into DataMgr.Inst.EditingCarOutfit, and hiding reverts the preview and
 * removes the handlers added on show. After each build the sale lists of other part types are
 * fetched in the background, one at a time, and subclasses supply the preview, config and
 * show/hide hooks.
 */
using ValriZo;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System;

namespace VeldaNo
{
    public abstract class IBaseItemStoreUIHandler : MonoBehaviour
    {
        [SerializeField]
        private WindowHandler window = null;
        [SerializeField]
        private ItemUIListHandler itemUIList = null;
        [SerializeField]
        private StoreItemConfirmInfoUI confirmInfoUI = null;
        [SerializeField]
        private Button equipConfirmBtn = null;
        /// <summary>
        /// Part category this instance lists; it selects the cache slot, the Data timer name and
        /// the outfit field used by getItemID and setItemToDataMgr.
        /// </summary>
        [SerializeField]
        protected ItemType itemType;
        [SerializeField]
        private Button download3DBtn = null;
        [SerializeField]
        private GameObject download3DImg = null;

        /// <summary>
        /// Model name of the car whose parts are listed; it keys both DataMgr caches and is matched
        /// against ModelName and CarName in the ownership lookups.
        /// </summary>
        protected string selectingCarId = string.Empty;
        /// <summary>
        /// Car and mode from the last list rebuild; checkIsNeedUpdate compares them with the
        /// current ones to decide whether to rebuild.
        /// </summary>
        protected string preSelectingCarId = string.Empty;
        /// <summary>
        /// Car the in-flight preload request was sent for, so its response is filed under that car.
        /// </summary>
        protected string preLoadCarId = string.Empty;
        protected ItemUIListHandler.ItemMode preItemMode;

        [SerializeField]
        protected FilterSelectCarUIHandler FilterselectCarUI = null;
        protected CarModifyUIHandler carModifyUI = null;

        /// <summary>
        /// Initialised with storeSystem on each show; its view log is flushed on hide and on
        /// destroy.
        /// </summary>
        ItemHintHandler itemHintHandler = new ItemHintHandler();

        protected IBaseItemUI selectingItemUI = null;
        protected string selectingProductID = string.Empty;
        protected ProductProfile selectingProductProfile = null;

        /// <summary>
        /// Item UI currently marked as equipped for the car; setEquipItem sets it and
        /// updateConfirmUIStatus compares the selection against it.
        /// </summary>
        protected IBaseItemUI curEquipingItemUI = null;

        /// <summary>
        /// Whether the selected item counts as owned: taken from IsOwning for products, and set to
        /// true for owning-mode selections, null products and after a successful buy.
        /// </summary>
        protected bool isOwnSelectingItem = false;

        /// <summary>
        /// Id returned by WaitingUIHandler.Show; the build path closes the waiting UI with HideAll
        /// instead.
        /// </summary>
        private int waitingId = 0;
        /// <summary>
        /// Built once in baseInit and kept, so RemoveListener in onHideBefore finds the same
        /// delegate instance that onAfterShow added.
        /// </summary>
        private UnityEngine.Events.UnityAction onEquipConfirmAction = null;

        private StoreSystem storeSystem = null;
        private StoreSystem preLoadStoreSystem = null;
        private InventorySystem inventorySystem = null;
        private DataTimer dataTimer = null;
        /// <summary>
        /// Only checked for null in checkUIData to decide whether a request is needed.
        /// </summary>
        private List<ProductProfile> curProductProfiles = null;
        private List<ItemInfo> curOwningItems = null;
        /// <summary>
        /// Set by a successful list response so the next updateUI rebuilds the list even if the
        /// mode and car are unchanged.
        /// </summary>
        private bool isDataChanged = false;
        /// <summary>
        /// UI the window was last opened from; it chooses the mode and decides which handlers
        /// onHideBefore removes and whether SaveChangedEquipToServer does anything.
        /// </summary>
        private UI preUi = UI.None;
        private bool IsInit = false;
        /// <summary>
        /// Set after a car change so that the next build of the list also calls SetTabHitLog, which
        /// clears it again.
        /// </summary>
        private bool HasSelectCar = false;

        /// <summary>
        /// Counts product selections; each time it reaches DEF_UNLOAD_LIMIT,
        /// Resources.UnloadUnusedAssets is called.
        /// </summary>
        private int UnLoadCount = 0;
        private const int DEF_UNLOAD_LIMIT = 10;
        /// <summary>
        /// Type and timer of the in-flight preload request; its response clears that timer.
        /// isPreLoading keeps a second request from starting while one is pending.
        /// </summary>
        private ItemType preGetItemType;
        private DataTimer preDataTimer;
        private bool isPreLoading = false;

        /// <summary>
        /// Two StoreSystem instances keep the main list request and the background preload apart,
        /// so each response reaches only the handler subscribed on its own instance.
        /// </summary>
        private void Awake()
        {
            storeSystem = new StoreSystem();
            preLoadStoreSystem = new StoreSystem();
            inventorySystem = new InventorySystem();
        }

        /// <summary>
        /// A part page of its own (CarModify shows one with itself as the parent) opens and closes
        /// its list with its window, for the page it was opened from, once its panel is active (as
        /// the stores do), so the list can start its coroutines.
        /// </summary>
        private void Start()
        {
            // PreUIName is read each time the window shows, so the mode follows whichever UI
            // opened it that time.
            window.OnAfterShow += () => onShowEnter(ArkUIMgr.Inst.PreUIName);
            window.OnHideBefore += OnHideEnter;
        }

        /// <summary>
        /// Runs once, on the first show; baseInit runs before the subclass init.
        /// </summary>
        private void Init()
        {
            baseInit();
            init();
            IsInit = true;
        }

        protected abstract void init();
        protected abstract void changePreviewItem(string itemId);
        protected abstract BaseUIConfigHandler configHandler();

        /// <summary>
        /// On show, the first hook runs before the list data is checked and the second runs on each
        /// build right before updateUI; onHideWindow runs last on hide.
        /// </summary>
        protected abstract void onShowWindowByItemUIsUpdateBefore();
        protected abstract void onShowWindowByAfterItemUIsUpdate();
        protected abstract void onHideWindow();

        /// <summary>
        /// Flushes pending hint logs and drops the callbacks registered on the three systems before
        /// they are released.
        /// </summary>
        private void OnDestroy()
        {
            itemHintHandler.CheckViewLogReply();

            storeSystem.ClearAllCallback();
            storeSystem = null;

            preLoadStoreSystem.ClearAllCallback();
            preLoadStoreSystem = null;

            inventorySystem.ClearAllCallback();
            inventorySystem = null;
        }

        /// <summary>
        /// Runs only once because Init is guarded by IsInit, so the CarModify handler is looked up
        /// a single time; onShowBefore reads its SelectingCarId when opened from CarModify.
        /// </summary>
        private void baseInit()
        {
            if (null == carModifyUI)
            {
                GameObject carModify = ArkUIMgr.Inst.GetUIEntity(UI.CarModify);
                if (null != carModify)
                {
                    carModifyUI = carModify.GetComponent<CarModifyUIHandler>();
                }
            }

            // Equip confirm: writes the item into the edited outfit, moves the equipped marker to
            // it, refreshes the confirm state and lets the store page send the outfit change.
            onEquipConfirmAction =

                delegate
                {
                    setItemToDataMgr(selectingItemUI.ItemID);
                    setEquipItem(selectingItemUI.ItemID, false);
                    updateConfirmUIStatus();
                    //資料異動送回Server
                    SaveChangedEquipToServer();
                };
        }

        public void onShowEnter(UI ui)
        {
            // Init must run before the subscriptions below because baseInit builds
            // onEquipConfirmAction, which onAfterShow adds to the button.
            if (!IsInit)
            {
                Init();
            }
            // Paired with the removal in OnHideEnter; a show without a matching hide would add the
            // handler twice.
            confirmInfoUI.OnAfterBuyAction += onAfterBuy;
            onShowBefore(ui);
            onAfterShow();
        }

        public void OnHideEnter()
        {
            confirmInfoUI.OnAfterBuyAction -= onAfterBuy;
            onHideBefore();
        }

        /// <summary>
        /// The UI id chooses the mode. Store screens list products for sale and use the "Sale"
        /// timer; CarModify lists owned items and uses the "Owning" timer. Both timers are found by
        /// building a Data enum name from the item type, for example "Sale" + Wheel, so every
        /// ItemType used must have matching Data members or Enum.Parse throws. Store screens take the
        /// car from their car filter, CarModify from the car it edits. Any other UI leaves
        /// the mode and timer as they were.
        /// </summary>
        private void onShowBefore(UI ui)
        {
            // Re-initialised on every show with the main store system.
            itemHintHandler.Init(storeSystem);
            preUi = ui;
            switch (preUi)
            {
                case UI.CarOutwardStoreNew:
                case UI.CarOutfitStoreNew:
                    dataTimer = DataTimerMgr.Inst.GetDataTimer((Data)Enum.Parse(typeof(Data), "Sale" + itemType));
                    itemUIList.Mode = ItemUIListHandler.ItemMode.Product;
                    selectingCarId = FilterselectCarUI.RecentSelectingCarId;
                    // Only one of the two list events is subscribed per show; onHideBefore removes
                    // the one matching preUi.
                    itemUIList.OnSelectProductAction += onSelectProduct;
                    break;
                case UI.CarModify:
                    dataTimer = DataTimerMgr.Inst.GetDataTimer((Data)Enum.Parse(typeof(Data), "Owning" + itemType));
                    itemUIList.Mode = ItemUIListHandler.ItemMode.OwningItem;
                    selectingCarId = carModifyUI.SelectingCarId;
                    itemUIList.OnSelectOwningItemAction += onSelectOwningItem;
                    break;
            }

            onShowWindowByItemUIsUpdateBefore();
            // May build the list at once from cache, or leave the build to the server response.
            checkUIData();
        }

        private void onAfterShow()
        {
            equipConfirmBtn.onClick.AddListener(onEquipConfirmAction);
            // Download controls are optional; when present they are shown only while the store
            // bundle is missing.
            if (download3DBtn != null)
            {
                download3DBtn.gameObject.SetActive(!ValriZoFlow.Inst.IsStoreBundleExist());
                download3DImg.SetActive(!ValriZoFlow.Inst.IsStoreBundleExist());
                download3DBtn.onClick.AddListener(onDownloadBtn);
            }
            if (preUi == UI.CarOutfitStoreNew ||
                preUi == UI.CarOutwardStoreNew)
            {
                // Car changes are followed only on store screens; CarModify keeps the car it was
                // opened with.
                FilterselectCarUI.OnSelectedCar += onUIChangeSelectingCar;
            }
        }

        private void onDownloadBtn()
        {
            LoadingUIHandler.Inst.ShowDownload3DMsg();
        }

        private void onHideBefore()
        {
            // Reverts an unconfirmed selection: toggles go off and the preview returns to the
            // equipped item, or to the car's default part if none is marked.
            if (null != selectingItemUI)
            {
                selectingItemUI.Toggle.group.SetAllTogglesOff();
                if (null != curEquipingItemUI)
                {
                    changePreviewItem(curEquipingItemUI.ItemID);
                }
                else
                {
                    changePreviewItem(getUsingItem());
                }
                selectingItemUI = null;
                curEquipingItemUI = null;
                confirmInfoUI.SetStatus(StoreItemConfirmInfoUI.State.None);
            }
            // Unsubscribes by preUi, which still holds the UI of this show.
            switch (preUi)
            {
                case UI.CarOutwardStoreNew:
                case UI.CarOutfitStoreNew:
                    itemUIList.OnSelectProductAction -= onSelectProduct;
                    FilterselectCarUI.OnSelectedCar -= onUIChangeSelectingCar;
                    break;
                case UI.CarModify:
                    itemUIList.OnSelectOwningItemAction -= onSelectOwningItem;
                    break;
            }
            if (null != onEquipConfirmAction)
            {
                equipConfirmBtn.onClick.RemoveListener(onEquipConfirmAction);
            }
            if (download3DBtn != null)
            {
                download3DBtn.onClick.RemoveListener(onDownloadBtn);
            }

            itemHintHandler.CheckViewLogReply();
            // Called on every hide, whether or not the car changed, and clears HasSelectCar.
            SetTabHitLog();

            // Item UIs stay hidden until the next build turns them on again in checkUIData.
            toggleAllItem(false);

            onHideWindow();
        }

        /// <summary>
        /// Chooses between cache and server. Example in store mode: with a fresh timer and
        /// SalingCarOutfitProducts[car][itemType] present, the list is built at once; a due timer,
        /// a missing car key or a missing type key sends SendGetList instead. The response stores
        /// the list, clears the timer and calls this method again, which then takes the build
        /// branch.
        /// </summary>
        private void checkUIData()
        {
            bool IsNeedToRequest = false;

            // A due timer forces a request even when a cached list exists.
            if (dataTimer.ShouldRefresh)
            {
                Debug.Log("更換零件[刷新時間]");
                IsNeedToRequest = true;
            }
            else
            {
                switch (itemUIList.Mode)
                {
                    case ItemUIListHandler.ItemMode.Product:
                        curProductProfiles = null;

                        if (DataMgr.Inst.SalingCarOutfitProducts.ContainsKey(selectingCarId))
                        {
                            if (DataMgr.Inst.SalingCarOutfitProducts[selectingCarId].ContainsKey(itemType))
                            {
                                curProductProfiles = DataMgr.Inst.SalingCarOutfitProducts[selectingCarId][itemType];
                                Debug.LogFormat("更換零件[都有],Car[{0}]", selectingCarId);
                            }
                            else
                            {
                                Debug.Log("更換零件[沒件件]");
                            }
                        }
                        else
                        {
                            Debug.Log("更換零件[沒車車]");
                        }

                        if (null == curProductProfiles)
                        {
                            IsNeedToRequest = true;
                        }
                        break;
                    case ItemUIListHandler.ItemMode.OwningItem:
                        curOwningItems = null;

                        if (DataMgr.Inst.PlayerOwnOutfitIDs.ContainsKey(selectingCarId))
                        {
                            if (DataMgr.Inst.PlayerOwnOutfitIDs[selectingCarId].ContainsKey(itemType))
                            {
                                curOwningItems = DataMgr.Inst.PlayerOwnOutfitIDs[selectingCarId][itemType];
                            }
                        }

                        if (null == curOwningItems)
                        {
                            IsNeedToRequest = true;
                        }
                        break;
                }
            }
            
            if (IsNeedToRequest)
            {
                waitingId = WaitingUIHandler.Inst.Show("取得車輛零件列表", GameManager.Inst.LocalConfig.SendCmdWaitingUIDuration);
                // Each response handler unsubscribes itself, so one subscription here matches one
                // response.
                switch (itemUIList.Mode)
                {
                    case ItemUIListHandler.ItemMode.Product:
                        storeSystem.OnGetListResponse += onGetProductListResponse;
                        storeSystem.SendGetList(itemType, GameManager.Inst.GetCashType(), selectingCarId);
                        break;
                    case ItemUIListHandler.ItemMode.OwningItem:
                        inventorySystem.OnGetListResponse += onGetOwningItemListResponse;
                        inventorySystem.SendGetList(itemType, selectingCarId);
                        break;
                }
            }
            else
            {
                // Build order: subclass hook, list rebuild and selection, then the item UIs are
                // shown and their states refreshed.
                onShowWindowByAfterItemUIsUpdate();
                updateUI();

                toggleAllItem(true);

                updateItemListState();

                // 這行要保留，不然全關時沒TCP也能觸發監聽
                WaitingUIHandler.Inst.HideAll();
                // HasSelectCar is set only after checkUIData returns, so a build inside
                // onUIChangeSelectingCar's own call does not log here; a build reached later
                // through a server response does.
                if (HasSelectCar)
                {
                    SetTabHitLog();
                }
                // Background loading starts only after the current list is on screen.
                PreLoadList();
            }
        }

        /// <summary>
        /// Loads the sale lists for the other part types, one request at a time. Each response
        /// calls this method again and moves on to the next type whose timer still says refresh. It
        /// covers ItemType values 10 to 13 and 20 to 30 and skips the current type, which the main
        /// path handles. The car id is captured so that responses are filed under the car they were
        /// asked for, even if the selection changes in the meantime; while a request is in flight a
        /// new call waits for its response, which goes on with the selected car.
        /// </summary>
        private void PreLoadList()
        {
            // Returns before touching preLoadCarId, preGetItemType or preDataTimer, so those
            // fields still describe the pending request.
            if (isPreLoading)
            {
                return;
            }
            preLoadCarId = selectingCarId;
            for (int i = 10; i <= 13; i++)
            {
                preGetItemType = (ItemType)i;
                preDataTimer =
                    DataTimerMgr.Inst.GetDataTimer((Data)Enum.Parse(typeof(Data), "Sale" + preGetItemType));
                // Types with a fresh timer are passed over; the loop stops at the first type that
                // needs loading, so each call sends at most one request.
                if (preGetItemType != this.itemType)
                {
                    if (preDataTimer.ShouldRefresh)
                    {
                        isPreLoading = true;
                        preLoadStoreSystem.OnGetListResponse += onPreGetProductListResponse;
                        preLoadStoreSystem.SendGetList((ItemType)i, GameManager.Inst.GetCashType(), selectingCarId);
                        return;
                    }
                }
            }
            for (int i = 20; i <= 30; i++)
            {
                preGetItemType = (ItemType)i;
                preDataTimer =
                    DataTimerMgr.Inst.GetDataTimer((Data)Enum.Parse(typeof(Data), "Sale" + preGetItemType));
                if (preGetItemType != this.itemType)
                {
                    if (preDataTimer.ShouldRefresh)
                    {
                        isPreLoading = true;
                        preLoadStoreSystem.OnGetListResponse += onPreGetProductListResponse;
                        preLoadStoreSystem.SendGetList((ItemType)i, GameManager.Inst.GetCashType(), selectingCarId);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Marks the sale timers of all preloadable types as due, including the current type when
        /// its ItemType falls in these ranges. The timers are shared across cars, so after a car
        /// change these sale lists are requested again instead of being read from cache.
        /// </summary>
        private void ResetCarDataTimer()
        {
            for (int i = 10; i <= 13; i++)
            {
                DataTimerMgr.Inst.GetDataTimer((Data)Enum.Parse(typeof(Data), "Sale" + (ItemType)i))
                    .ShouldRefresh = true;
            }
            for (int i = 20; i <= 30; i++)
            {
                DataTimerMgr.Inst.GetDataTimer((Data)Enum.Parse(typeof(Data), "Sale" + (ItemType)i))
                    .ShouldRefresh = true;
            }
        }

        /// <summary>
        /// Logs the tab hint only when the sale list for this car and type is cached. The car id
        /// passed is the filter's RecentSelectingCarId, while the list is read under
        /// selectingCarId; HasSelectCar is cleared either way.
        /// </summary>
        private void SetTabHitLog()
        {
            if (DataMgr.Inst.SalingCarOutfitProducts.ContainsKey(selectingCarId)
                && DataMgr.Inst.SalingCarOutfitProducts[selectingCarId].ContainsKey(itemType))
            {
                TabHintHandler.Inst.SetTabHitLog(
                itemType,
                FilterselectCarUI.RecentSelectingCarId,
                DataMgr.Inst.SalingCarOutfitProducts[selectingCarId][itemType]);
            }

            HasSelectCar = false;
        }

        private void onUIChangeSelectingCar(string carId)
        {
            // Clears the equipped marker only when the car really changes, so picking the same car
            // again keeps it.
            if (selectingCarId != carId)
            {
                curEquipingItemUI = null;
            }
            selectingCarId = carId;
            Debug.Log(selectingCarId);
            // Timers are reset before checkUIData so that its check sees this type's sale timer as
            // due.
            ResetCarDataTimer();
            checkUIData();

            HasSelectCar = true;
        }

        private void updateUI()
        {
            // Clears the selection first; the list itself is rebuilt only when checkIsNeedUpdate
            // reports new data, a mode change or a car change, and otherwise the existing item UIs
            // are reused.
            selectingItemUI = null;

            if (checkIsNeedUpdate())
            {
                itemUIList.ClearItems();

                updateItemList();

                preItemMode = itemUIList.Mode;
                preSelectingCarId = selectingCarId;
                isDataChanged = false;
            }

            // Resets the markers on the item UIs and marks the car's default part for this type as
            // equipped.
            setEquipItem(getUsingItem(), true);

            // A pending store shortcut with an item id wins over the default selection and is
            // consumed here.
            if (GameManager.Inst.StoreShortcut.IsSwitching
                && !string.IsNullOrEmpty(GameManager.Inst.StoreShortcut.ItemID))
            {
                SetFirstSAssignItem(GameManager.Inst.StoreShortcut.ItemID);
                GameManager.Inst.StoreShortcut.IsSwitching = false;
            }
            else
            {
                // Without a shortcut, an owned car gets its equipped part selected and previewed,
                // and a car that is not owned gets the first entry.
                SetFirstSAssignItem();
                if (GetIsOwnCar())
                {
                    changePreviewItem(getUsingItem());
                }
            }

            updateConfirmUIStatus();
            confirmInfoUI.ToggleUI(true, false);
        }

        /// <summary>
        /// Any UnlockNew product in the cached sale list marks this type's timer as due, so the
        /// next check fetches the list again. The cache entry for the current car and type is
        /// indexed directly. Owning mode does nothing.
        /// </summary>
        private void UpdateUnLockDataRefresh()
        {
            switch(itemUIList.Mode)
            {
                case ItemUIListHandler.ItemMode.Product:
                    if(DataMgr.Inst.SalingCarOutfitProducts[selectingCarId][itemType] != null)
                    {
                        for(int i =0; i<DataMgr.Inst.SalingCarOutfitProducts[selectingCarId][itemType].Count; i++)
                        {
                            if(DataMgr.Inst.SalingCarOutfitProducts[selectingCarId][itemType][i].UnlockNew)
                            {
                                dataTimer.ShouldRefresh = true;
                                break;
                            }
                        }
                    }
                    break;
                case ItemUIListHandler.ItemMode.OwningItem:
                    break;
            }
        }

        /// <summary>
        /// Unsubscribes first, so the handler fires once per request. The list is cached under the
        /// type asked for, an empty one too, so checkUIData then builds it and a car with no parts of
        /// this type is not asked for again.
        /// </summary>
        private void onGetProductListResponse(bool success, List<ProductProfile> data)
        {
            storeSystem.OnGetListResponse -= onGetProductListResponse;

            if (success)
            {
                // The list is filed under the car selected when the response arrives.
                DataMgr.Inst.SalingCarOutfitProductsSetData(selectingCarId, itemType, data);
                // Clearing the timer and setting isDataChanged lets the re-entered checkUIData
                // take the build branch and rebuild the list.
                dataTimer.ShouldRefresh = false;
                isDataChanged = true;
                checkUIData();
            }
            else
            {
                // On failure nothing is cached and the list is not built.
                Debug.LogWarningFormat("取得商城車輛零件[{0}]失敗", itemType);
            }
        }
        /// <summary>
        /// The list is filed under the car captured at request time and under the type of its first
        /// entry, so an empty list stores nothing. The timer of the requested type is cleared
        /// either way and the next type is tried. A failure clears isPreLoading but sends nothing
        /// further, so loading resumes only at the next PreLoadList call.
        /// </summary>
        private void onPreGetProductListResponse(bool success, List<ProductProfile> data)
        {
            preLoadStoreSystem.OnGetListResponse -= onPreGetProductListResponse;
            isPreLoading = false;

            if (success)
            {
                if (null != data)
                {

                    if (data.Count > 0)
                    {
                        var tmp = data[0].Type;
                        DataMgr.Inst.SalingCarOutfitProductsSetData(preLoadCarId, tmp, data);
                    }
                    
                }
                preDataTimer.ShouldRefresh = false;
                PreLoadList();
            }
            else
            {
                Debug.LogWarningFormat("取得商城車輛零件[{0}]失敗", preGetItemType);
            }
        }

        private void onGetOwningItemListResponse(bool success, List<ItemInfo> data)
        {
            inventorySystem.OnGetListResponse -= onGetOwningItemListResponse;

            if (success)
            {
                // Creates the per-car map on first use, then stores the list under the car
                // selected when the response arrives and rebuilds through checkUIData.
                if (!DataMgr.Inst.PlayerOwnOutfitIDs.ContainsKey(selectingCarId))
                {
                    DataMgr.Inst.PlayerOwnOutfitIDs[selectingCarId] = new Dictionary<ItemType, List<ItemInfo>>();
                }

                DataMgr.Inst.PlayerOwnOutfitIDs[selectingCarId][itemType] = data;
                dataTimer.ShouldRefresh = false;
                isDataChanged = true;
                checkUIData();
            }
            else
            {
                Debug.LogWarningFormat("取得車庫車輛零件[{0}]失敗", itemType);
            }
        }

        /// <summary>
        /// Example: the same car and mode with isDataChanged false returns false and keeps the
        /// current item UIs; a new car id returns true.
        /// </summary>
        private bool checkIsNeedUpdate()
        {
            if (isDataChanged ||
                preItemMode != itemUIList.Mode ||
                preSelectingCarId != selectingCarId)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the car's default outfit part for itemType, found by ModelName. The result is
        /// empty when the car list is missing, the player has no car with that model name, or the
        /// type has no outfit field. Both modes read the same profile.
        /// </summary>
        protected string getUsingItem()
        {
            string res = string.Empty;
            //GetCarProfileByIdBack 接直資料 NPE
            if(DataMgr.Inst.PlayerCarProfileList != null){
                CarProfile selectingCar =
                    DataMgr.Inst.PlayerCarProfileList
                    .Where(w => w.ModelName == selectingCarId)
                    .FirstOrDefault();

                if (selectingCar != null)
                {
                    switch (itemUIList.Mode)
                    {
                        case ItemUIListHandler.ItemMode.Product:
                            res = getItemID(selectingCar.DefaultOutfitIDProfile);
                            break;
                        case ItemUIListHandler.ItemMode.OwningItem:
                            res = getItemID(selectingCar.DefaultOutfitIDProfile);
                            break;
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Reads the cache without key checks; checkUIData reaches this only on its build branch,
        /// after finding the entry for this car and type.
        /// </summary>
        private void updateItemList()
        {
            switch (itemUIList.Mode)
            {
                case ItemUIListHandler.ItemMode.Product:
                    Debug.Log("商店 > 檢查清單 > 更新清單");
                    itemUIList.UpdateProducts(DataMgr.Inst.SalingCarOutfitProducts[selectingCarId][itemType], configHandler());
                    break;
                case ItemUIListHandler.ItemMode.OwningItem:
                    Debug.Log("倉庫 > 檢查清單 > 更新清單");
                    itemUIList.UpdateOwningItems(DataMgr.Inst.PlayerOwnOutfitIDs[selectingCarId][itemType], configHandler());
                    break;
            }
        }

        public void updateItemListState()
        {
            itemUIList.updateProductItemState();
        }

        private void setEquipItem(string id, bool isInit)
        {
            // With isInit, every item UI is reset; otherwise only the previous equipped one is. A
            // reset keeps a product's IsOwning in the second SetOwn flag and its inverse in the
            // third, while owning-mode entries and entries without an id have all three flags
            // cleared.
            if (isInit)
            {
                List<IBaseItemUI> uis = itemUIList.GetAllItemUI();
                for (int i = 0; i < uis.Count; ++i)
                {
                    if (string.IsNullOrEmpty(uis[i].ItemID) ||
                        itemUIList.Mode == ItemUIListHandler.ItemMode.OwningItem)
                    {
                        uis[i].SetOwn(false, false, false);
                    }
                    else
                    {
                        uis[i].SetOwn(false, uis[i].IsOwning, !uis[i].IsOwning);
                    }
                }
            }
            else
            {
                if (null != curEquipingItemUI)
                {
                    if (string.IsNullOrEmpty(curEquipingItemUI.ItemID) ||
                        itemUIList.Mode == ItemUIListHandler.ItemMode.OwningItem)
                    {
                        curEquipingItemUI.SetOwn(false, false, false);
                    }
                    else
                    {
                        curEquipingItemUI.SetOwn(false, curEquipingItemUI.IsOwning, !curEquipingItemUI.IsOwning);
                    }
                }
            }

            // The item with this id becomes curEquipingItemUI, and it gets SetOwn(true, true,
            // false) only on an owned car. An id not in the list leaves the previous reference in
            // place.
            IBaseItemUI item = itemUIList.GetItemUI(id);
            if (null != item)
            {
                bool IsOwnCar = GetIsOwnCar();
                if (IsOwnCar)
                {
                    item.SetOwn(true, true, false);
                }
                curEquipingItemUI = item;
            }
        }

        /// <summary>
        /// An explicit id is selected as given; with none, an owned car selects its equipped part
        /// and other cars select the first entry.
        /// </summary>
        private void SetFirstSAssignItem(string itemID = "")
        {
            string targetID = string.Empty;
            if (string.IsNullOrEmpty(itemID))
            {
                if (GetIsOwnCar())
                {
                    targetID = getUsingItem();
                    itemUIList.SetAssignItem(targetID, true);
                }
                else
                {
                    itemUIList.SetSelectFirst();
                }
            }
            else
            {
                targetID = itemID;
                itemUIList.SetAssignItem(targetID, true);
            }
        }


        private void onSelectProduct(string selectingId, ProductProfile product, IBaseItemUI productUI)
        {
            selectingProductID = selectingId;
            selectingItemUI = productUI;
            selectingProductProfile = product;
            // A null product is treated as owned. For cars the player does not own, a
            // WorkshopConfig text is passed as the last SetBuyInfo argument.
            if (null != product)
            {
                isOwnSelectingItem = productUI.IsOwning;
                if (GetIsOwnCar())
                {
                    confirmInfoUI.SetBuyInfo(selectingProductID,
                        selectingItemUI.ItemID,
                        selectingItemUI.ItemName,
                        itemType, selectingProductProfile, selectingCarId, string.Empty, StoreItemConfirmInfoUI.BuyStoreType.None, string.Empty,string.Empty);
                }
                else
                {
                    confirmInfoUI.SetBuyInfo(selectingProductID,
                         selectingItemUI.ItemID,
                         selectingItemUI.ItemName,
                         itemType,
                         selectingProductProfile, selectingCarId, string.Empty, StoreItemConfirmInfoUI.BuyStoreType.None, string.Empty,
                         ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.WorkshopConfig, "43"));
                }
            }
            else
            {
                isOwnSelectingItem = true;
                if (GetIsOwnCar())
                {
                    confirmInfoUI.SetBuyInfo(selectingProductID, selectingItemUI.ItemID, selectingItemUI.ItemName,
                        itemType, null, selectingCarId, string.Empty, StoreItemConfirmInfoUI.BuyStoreType.None, string.Empty,string.Empty);
                }
                else
                {
                    confirmInfoUI.SetBuyInfo(selectingProductID, selectingItemUI.ItemID, selectingItemUI.ItemName,
                        itemType, null, selectingCarId, string.Empty, StoreItemConfirmInfoUI.BuyStoreType.None, string.Empty,
                        ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.WorkshopConfig, "43"));
                }
            }

            

            updateConfirmUIStatus();

            confirmInfoUI.ToggleUI(true, false);

            // A locked item is not previewed; the preview stays on the equipped part, or on the
            // default one if none is marked.
            if (productUI.IsLock)
            {
                if (null != curEquipingItemUI)
                {
                    changePreviewItem(curEquipingItemUI.ItemID);
                }
                else
                {
                    changePreviewItem(getUsingItem());
                }
            }
            else
            {
                changePreviewItem(selectingItemUI.ItemID);
            }

            if(productUI.UnlockNew)
            {
                UpdateUnLockDataRefresh();
            }

            itemHintHandler.TriggerHint(productUI);

            // Example: with a limit of 10, the tenth selection resets the count to 0 and unloads
            // unused assets.
            UnLoadCount++;
            if (UnLoadCount >= DEF_UNLOAD_LIMIT)
            {
                UnLoadCount = 0;
                Resources.UnloadUnusedAssets();
            }
        }

        /// <summary>
        /// Owning-mode selection: it always counts as owned and is previewed directly, without lock
        /// or unlock checks.
        /// </summary>
        private void onSelectOwningItem(string selectingId, IBaseItemUI ItemUI)
        {
            selectingProductID = selectingId;
            selectingItemUI = ItemUI;
            isOwnSelectingItem = true;
            confirmInfoUI.SetBuyInfo(selectingProductID, selectingItemUI.ItemID, selectingItemUI.ItemName,
                itemType, null, selectingCarId, string.Empty, StoreItemConfirmInfoUI.BuyStoreType.None, string.Empty,string.Empty);
            updateConfirmUIStatus();
            confirmInfoUI.ToggleUI(true, false);
            changePreviewItem(selectingItemUI.ItemID);
        }

        /// <summary>
        /// Maps the selection to a confirm state. A selected equipped item gives Equip on an owned
        /// car, otherwise None. A selected owned item gives Own or None in the same way. A selected
        /// unowned item gives Lock if locked, else NotOwn, whether or not the car is owned. With no
        /// selection, the state is Equip if an equipped item exists and the car is owned, else
        /// None.
        /// </summary>
        private void updateConfirmUIStatus()
        {
            bool IsOwnCar = GetIsOwnCar();

            if (null != selectingItemUI)
            {
                if (selectingItemUI == curEquipingItemUI)
                {
                    if (!IsOwnCar)
                    {
                        confirmInfoUI.SetStatus(StoreItemConfirmInfoUI.State.None);
                    }
                    else
                    {
                        confirmInfoUI.SetStatus(StoreItemConfirmInfoUI.State.Equip);
                    }
                }
                else
                {
                    if (isOwnSelectingItem)
                    {
                        if (!IsOwnCar)
                        {
                            confirmInfoUI.SetStatus(StoreItemConfirmInfoUI.State.None);
                        }
                        else
                        {
                            confirmInfoUI.SetStatus(StoreItemConfirmInfoUI.State.Own);
                        }
                    }
                    else
                    {
                        if (selectingItemUI.IsLock)
                        {
                            confirmInfoUI.SetStatus(StoreItemConfirmInfoUI.State.Lock);
                        }
                        else
                        {
                            confirmInfoUI.SetStatus(StoreItemConfirmInfoUI.State.NotOwn);
                        }
                    }
                }
            }
            else
            {
                if (null != curEquipingItemUI)
                {
                    if (!IsOwnCar)
                    {
                        confirmInfoUI.SetStatus(StoreItemConfirmInfoUI.State.None);
                    }
                    else
                    {
                        confirmInfoUI.SetStatus(StoreItemConfirmInfoUI.State.Equip);
                    }
                }
                else
                {
                    confirmInfoUI.SetStatus(StoreItemConfirmInfoUI.State.None);
                }
            }
        }

        /// <summary>
        /// Only store screens forward the change, through the CarOutfitStoreUIHandler registered
        /// for that screen; when opened from CarModify this sends nothing.
        /// </summary>
        private void SaveChangedEquipToServer()
        {
            CarOutfitStoreUIHandler UITmp = null;
            if (preUi == UI.CarOutwardStoreNew)
            {
                UITmp = ArkUIMgr.Inst.GetUIComponent<CarOutfitStoreUIHandler>(UI.CarOutwardStoreNew);
            }
            else if (preUi == UI.CarOutfitStoreNew)
            {
                UITmp = ArkUIMgr.Inst.GetUIComponent<CarOutfitStoreUIHandler>(UI.CarOutfitStoreNew);
            }
            if (null != UITmp)
            {
                UITmp.CheckIsNeedSendChangeOutfit();
            }
        }

        /// <summary>
        /// Maps the item type to its outfit field: Pattern reads Decal and Windshield reads Glass.
        /// Types not listed return an empty string.
        /// </summary>
        protected string getItemID(CarOutfitIDProfile carOutfit)
        {
            string res = string.Empty;
            switch (itemType)
            {
                case ItemType.Paint:
                    res = carOutfit.Paint;
                    break;
                case ItemType.Pattern:
                    res = carOutfit.Decal;
                    break;
                case ItemType.Sticker:
                    res = carOutfit.Sticker;
                    break;
                case ItemType.Windshield:
                    res = carOutfit.Glass;
                    break;
                case ItemType.HeadLight:
                    res = carOutfit.HeadLight;
                    break;
                case ItemType.TailLight:
                    res = carOutfit.TailLight;
                    break;
                case ItemType.Wheel:
                    res = carOutfit.Wheel;
                    break;
                case ItemType.LEDPattern:
                    res = carOutfit.LEDPattern;
                    break;
                case ItemType.LEDColor:
                    res = carOutfit.LEDColor;
                    break;
                case ItemType.Speedometer:
                    res = carOutfit.Speedometer;
                    break;
                case ItemType.Tachometer:
                    res = carOutfit.Tachometer;
                    break;
                case ItemType.TachometerStyle:
                    res = carOutfit.TachometerStyle;
                    break;
                case ItemType.Wing:
                    res = carOutfit.Wing;
                    break;
                case ItemType.LicensePlate:
                    res = carOutfit.LicensePlate;
                    break;
                case ItemType.Caliper:
                    res = carOutfit.Caliper;
                    break;
            }

            return res;
        }

        /// <summary>
        /// Writes the chosen id into the same field getItemID reads, but on
        /// DataMgr.Inst.EditingCarOutfit; types not listed change nothing.
        /// </summary>
        protected void setItemToDataMgr(string itemId)
        {
            switch (itemType)
            {
                case ItemType.Paint:
                    DataMgr.Inst.EditingCarOutfit.Paint = itemId;
                    break;
                case ItemType.Pattern:
                    DataMgr.Inst.EditingCarOutfit.Decal = itemId;
                    break;
                case ItemType.Sticker:
                    DataMgr.Inst.EditingCarOutfit.Sticker = itemId;
                    break;
                case ItemType.Windshield:
                    DataMgr.Inst.EditingCarOutfit.Glass = itemId;
                    break;
                case ItemType.HeadLight:
                    DataMgr.Inst.EditingCarOutfit.HeadLight = itemId;
                    break;
                case ItemType.TailLight:
                    DataMgr.Inst.EditingCarOutfit.TailLight = itemId;
                    break;
                case ItemType.Wheel:
                    DataMgr.Inst.EditingCarOutfit.Wheel = itemId;
                    break;
                case ItemType.LEDPattern:
                    DataMgr.Inst.EditingCarOutfit.LEDPattern = itemId;
                    break;
                case ItemType.LEDColor:
                    DataMgr.Inst.EditingCarOutfit.LEDColor = itemId;
                    break;
                case ItemType.Speedometer:
                    DataMgr.Inst.EditingCarOutfit.Speedometer = itemId;
                    break;
                case ItemType.Tachometer:
                    DataMgr.Inst.EditingCarOutfit.Tachometer = itemId;
                    break;
                case ItemType.TachometerStyle:
                    DataMgr.Inst.EditingCarOutfit.TachometerStyle = itemId;
                    break;
                case ItemType.Caliper:
                    DataMgr.Inst.EditingCarOutfit.Caliper = itemId;
                    break;
                case ItemType.Wing:
                    DataMgr.Inst.EditingCarOutfit.Wing = itemId;
                    break;
                case ItemType.LicensePlate:
                    DataMgr.Inst.EditingCarOutfit.LicensePlate = itemId;
                    break;
            }
        }


        /// <summary>
        /// Both lookups search the one list by the same key, whichever mode the list is in.
        /// </summary>
        protected IBaseItemUI getProductItemUI(string productID)
        {
            return itemUIList.GetItemUI(productID);
        }

        protected IBaseItemUI getOwningItemUI(string itemID)
        {
            return itemUIList.GetItemUI(itemID);
        }

        private void onAfterBuy(bool isSuccess, string errorCode)
        {
            // A purchase also counts as success when the error text contains "already own". The
            // item is marked owned, and on an owned car a yes/no popup offers to equip it with the
            // same steps as the equip button.
            if (isSuccess || errorCode.Contains("already own"))
            {
                selectingItemUI.SetOwn(false, true, false);
                isOwnSelectingItem = true;
                updateConfirmUIStatus();

                if (GetIsOwnCar())
                {
                    PopMsgUIHandler.Inst.Show(PopMsgUIHandler.PopType.MsgWithYesOrNo,
                        string.Format(ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText("25"), selectingItemUI.ItemName),
                        delegate
                        {
                            setItemToDataMgr(selectingItemUI.ItemID);
                            setEquipItem(selectingItemUI.ItemID, false);

                            updateConfirmUIStatus();

                            //資料異動送回Server
                            SaveChangedEquipToServer();
                        });
                }

                // The id is appended only when the owned list for this car and type is already
                // cached; otherwise the list is requested from the server the next time owning
                // mode shows this car.
                if (DataMgr.Inst.PlayerOwnOutfitIDs.ContainsKey(selectingCarId))
                {
                    if (DataMgr.Inst.PlayerOwnOutfitIDs[selectingCarId].ContainsKey(itemType))
                    {
                        DataMgr.Inst.PlayerOwnOutfitIDs[selectingCarId][itemType].Add(
                            new ItemInfo(selectingItemUI.ItemID, selectingCarId));
                    }
                }
            }
            else
            {
                PopMsgUIHandler.Inst.Show(PopMsgUIHandler.PopType.NoBtnMsg,
                    ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText("15"), null);
            }
            //已擁有車時
            if (errorCode.Contains("already own"))
            {
                // An "already own" result also marks the player profile as due and asks the lobby
                // to refresh its UI, if the lobby entity exists.
                DataTimerMgr.Inst.GetDataTimer(Data.PlayerProfile).ShouldRefresh = true;

                GameObject go = ArkUIMgr.Inst.GetUIEntity(UI.Lobby);
                if (null != go)
                {
                    var lobby = go.GetComponent<LobbyUIHandler>();
                    if (null != lobby)
                    {
                        lobby.CheckToUpdateUI();
                    }
                }
            }
        }

        /// <summary>
        /// Shows or hides every item UI currently in the list by activating its GameObject.
        /// </summary>
        private void toggleAllItem(bool show)
        {
            List<IBaseItemUI> list = itemUIList.GetAllItemUI();
            for (int i = 0; i < list.Count; i++)
            {
                list[i].gameObject.SetActive(show);
            }
        }

        /// <summary>
        /// True only when the car appears in StoreInfo.CarSelectList by CarName and GetIsOwn
        /// reports it as owned; a car missing from the list counts as not owned.
        /// </summary>
        private bool GetIsOwnCar()
        {
            bool res = true;
            CarSelectItem item =
                DataMgr.Inst.StoreInfo.CarSelectList.Where(w => w.CarName == selectingCarId).FirstOrDefault();
            if (null != item)
            {
                if (!item.GetIsOwn())
                {
                    res = false;
                }
            }
            else
            {
                res = false;
            }
            return res;
        }
    }

}
