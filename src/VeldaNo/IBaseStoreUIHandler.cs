/*
 * Runs one store tab for a single item category. On show it loads the product list for itemType,
 * either from the DataMgr cache or, when the tab's DataTimer asks for a refresh or nothing is
 * cached, from the server through StoreSystem. It then fills the item list, marks the equipped
 * entry and picks a first selection. Selecting an entry fills the buy-confirm panel and asks the
 * subclass to preview it; a purchase marks the entry owned, and equipping sends a change request
 * followed by a player-profile fetch. Item types 501 to 530 are keyed by the car picked in
 * FilterselectCarUI, and subclasses supply the preview, config and layout through the hooks at the
 * end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace VeldaNo
{
    /// <summary>
    /// Subclasses attach this as a component; Awake creates storeSystem, zk and the cached
    /// delegates, so the show and hide paths depend on Awake having run first.
    /// </summary>
    public abstract class IBaseStoreUIHandler : IBaseStoreUI
    {
        #region UI
        [SerializeField]
        protected ValriZo.WindowHandler window;
        /// <summary>
        /// While the tab is shown, its selection event is routed to onSelectProduct; the
        /// subscription is added on first show and removed on hide.
        /// </summary>
        [SerializeField]
        protected ItemUIListHandler productUIList = null;
        [SerializeField]
        protected StoreItemConfirmInfoUI buyConfirmUI = null;
        [SerializeField]
        protected Button equipConfirmBtn = null;
        /// <summary>
        /// Built once in Awake so that the very same delegate instance can later be removed from
        /// the button's listeners.
        /// </summary>
        private UnityAction onEquipConfirmAction;
        #endregion UI

        #region Sheet
        [SerializeField]
        protected ItemType itemType = 0;
        #endregion Sheet

        #region System
        protected StoreSystem storeSystem;
        protected PlayerSystem zk;
        #endregion System

        //特定物件
        protected DataTimer dataTimer;
        /// <summary>
        /// The entry last picked in the list; it is reset to null each time checkUIData takes the
        /// cached-data path.
        /// </summary>
        protected IBaseItemUI selectingProductUI;
        /// <summary>
        /// The entry currently flagged as equipped; it is compared by reference in
        /// updateConfirmUIStatus and in subclass SetDefaultItem overrides.
        /// </summary>
        protected IBaseItemUI curEquipingItemUI;
        /// <summary>
        /// Copied from the entry's IsOwning, or forced true when the selected entry carries no
        /// product.
        /// </summary>
        protected bool isOwnSelectingItem = false;
        protected ProductProfile selectingProduct = null;
        protected string selectingProductID = string.Empty;
        /// <summary>
        /// Shared by the list request and the change request; the list reply hides all waiting
        /// dialogs, not just this id.
        /// </summary>
        protected int waitingId = -1;
        /// <summary>
        /// Taken straight from the DataMgr cache; it stays null when the key or the type is
        /// missing, and that triggers a server request.
        /// </summary>
        protected List<ProductProfile> curProducts = null;
        /// <summary>
        /// Set whenever a fresh list is available, so checkUIData rebuilds the item UIs only then.
        /// </summary>
        private bool isDataChanged = false;
        /// <summary>
        /// Holds at most one pending change coroutine; SendChangeItem stops the old one before
        /// starting another.
        /// </summary>
        private Coroutine Cr_SendCmd = null;
        protected ItemHintHandler itemHintHandler = new ItemHintHandler();
        private List<int> waitingIdList = new List<int>();

        /// <summary>
        /// Any clothing product id containing this text is reported as empty by getUsingItemID, so
        /// the empty-ID default entry shows as equipped.
        /// </summary>
        private const string AvatarSkinDefaultId = "Tshirt_01";

        //選擇的車輛
        protected string selectingCarId = string.Empty;
        [SerializeField] protected FilterSelectCarUIHandler FilterselectCarUI;

        [SerializeField] private Button download3DBtn;
        [SerializeField] private GameObject download3DImg;

        //卸載資料
        private int UnLoadCount = 0;
        /// <summary>
        /// Every tenth selection calls Resources.UnloadUnusedAssets, after which the counter starts
        /// again from zero.
        /// </summary>
        private const int DEF_UNLOAD_LIMIT = 10;
        /// <summary>
        /// Cached for the same reason as onEquipConfirmAction: so the matching remove on
        /// buyConfirmUI works.
        /// </summary>
        private Action<bool, string> ActiononAfterBuy;

        private ItemType preGetItemType;
        private DataTimer preDataTimer;

        protected IBaseStoreUIHandler()
        {
        }
        /// <summary>
        /// Each handler gets its own StoreSystem and PlayerSystem instance.
        /// </summary>
        private void Awake()
        {
            storeSystem = new StoreSystem();
            zk = new PlayerSystem();
            onEquipConfirmAction = () =>
            {
                // Does nothing when the selected entry already matches what the player profile
                // holds for this category.
                if (!CanSend())
                {
                    return;
                }
                SendChangeItem();
            };

            ActiononAfterBuy = (bool isSuccess, string errorCode) =>
            {
                onAfterBuy(isSuccess, errorCode);
            };
        }

        /// <summary>
        /// Flushes pending view-log replies and drops every callback registered on storeSystem
        /// before releasing it.
        /// </summary>
        private void OnDestroy()
        {
            itemHintHandler.CheckViewLogReply();
            storeSystem.ClearAllCallback();
            storeSystem = null;
        }

        /// <summary>
        /// True only for the five categories below, and only when the selected entry's ItemID
        /// differs from the profile value; any other type returns false. Example: the profile frame
        /// is "B" and "A" is selected, so the result is true. It expects selectingProductUI to be
        /// set.
        /// </summary>
        private bool CanSend()
        {
            bool isSend = false;
            switch (itemType)
            {
                case ItemType.Clothing:
                    if (selectingProductUI.ItemID != DataMgr.Inst.PlayerProfile.Avatar.GetStoreProductId())
                    {
                        isSend = true;
                    }
                    break;
                case ItemType.PhotoFrame:
                    if (selectingProductUI.ItemID != DataMgr.Inst.PlayerProfile.Avatar.PhotoFrame)
                    {
                        isSend = true;
                    }
                    break;
                case ItemType.SecretarySkin:
                    if (selectingProductUI.ItemID != DataMgr.Inst.PlayerProfile.ScenarioInfo.SecretarySkin)
                    {
                        isSend = true;
                    }
                    break;
                case ItemType.VictoryPerformance:
                    if (selectingProductUI.ItemID != DataMgr.Inst.PlayerProfile.ScenarioInfo.VictoryPerformance)
                    {
                        isSend = true;
                    }
                    break;
                case ItemType.CDAlbum:
                    if (selectingProductUI.ItemID != DataMgr.Inst.PlayerProfile.Bgm)
                    {
                        isSend = true;
                    }
                    break;
            }
            return isSend;
        }
        /// <summary>
        /// The selected entry is marked equipped locally before the server answers, the confirm
        /// status is refreshed, any running send coroutine is restarted, and finally the subclass
        /// re-labels its default entry.
        /// </summary>
        private void SendChangeItem()
        {
            setEquipItem(selectingProductUI.ItemID, false);
            updateConfirmUIStatus();
            if (Cr_SendCmd != null)
            {
                StopCoroutine(Cr_SendCmd);
            }
            Cr_SendCmd = StartCoroutine(CR_SendCmd());
            SetDefaultItem();
        }
        /// <summary>
        /// An empty ItemID stands for the default entry. For clothing this sends the avatar's
        /// default product id; other types resend the id currently in use. Both of these pass the
        /// third argument as true.
        /// </summary>
        private IEnumerator CR_SendCmd()
        {
            waitingId = WaitingUIHandler.Inst.Show("更替商品", GameManager.Inst.LocalConfig.SendCmdWaitingUIDuration);            
            if (string.IsNullOrEmpty(selectingProductUI.ItemID))
            {
                if (itemType == ItemType.Clothing)
                {
                    storeSystem.SendChangeItem(DataMgr.Inst.PlayerProfile.Avatar.GetDefaultStoreProductId(), string.Empty, true);
                }
                else
                {
                    storeSystem.SendChangeItem(getUsingItemID(), string.Empty,true);
                }
            }
            else
            {
                storeSystem.SendChangeItem(selectingProductUI.ItemID, string.Empty);
            }
            // The profile is requested only after this half-second wait. The handler subscribes
            // right before sending and unsubscribes in the reply, so each request is paired with
            // exactly one reply.
            yield return new WaitForSeconds(0.5f);
            zk.OnGetPlayerProfileResponse += onGetPlayerProfileResponse;
            zk.SendGetPlayerProfile();
        }
        /// <summary>
        /// On success it marks the profile timer fresh so the profile is not fetched again yet. The
        /// waiting dialog is hidden whether the call succeeded or failed.
        /// </summary>
        private void onGetPlayerProfileResponse(bool success, bool isActive, PlayerProfile data)
        {
            zk.OnGetPlayerProfileResponse -= onGetPlayerProfileResponse;
            if (success)
            {
                DataTimerMgr.Inst.GetDataTimer(Data.PlayerProfile).ShouldRefresh = false;
            }
            else
            {
                Debug.Log("取得玩家資訊錯誤");
            }
            WaitingUIHandler.Inst.Hide(waitingId);
        }
        public override void onShowEnter()
        {
            onShowBefore();
        }
        public override void OnHideEnter()
        {
            onHideBefore();
        }
        /// <summary>
        /// The one-time wiring runs only while FoolproofCnt is 0; onHideBefore resets it to 0, so a
        /// second show without a hide does not subscribe twice. onshowWindow runs on every show.
        /// </summary>
        private void onShowBefore()
        {
            // Example: itemType Clothing is looked up as Data.SaleClothing.
            dataTimer = DataTimerMgr.Inst.GetDataTimer((Data)Enum.Parse(typeof(Data), "Sale" + itemType));

            //防呆
            if (FoolproofCnt == 0)
            {
                FoolproofCnt++;
                productUIList.OnSelectProductAction += onSelectProduct;
                buyConfirmUI.OnAfterBuyAction += ActiononAfterBuy;
                itemHintHandler.Init(storeSystem);
                if (equipConfirmBtn && ((int)itemType) < 501)
                {
                    equipConfirmBtn.onClick.AddListener(onEquipConfirmAction);
                }

                // The car last chosen in the filter is captured before checkUIData so that the
                // first list is keyed to that car.
                if ((int)itemType >= 501 && (int)itemType <= 530)
                {//車輛裝飾事件
                    selectingCarId = FilterselectCarUI.RecentSelectingCarId;
                    FilterselectCarUI.OnSelectedCar += onUIChangeSelectingCar;
                }

                // Both the download button and its image are visible only while the store bundle
                // is missing.
                if (download3DBtn != null)
                {
                    download3DImg.SetActive(!ValriZoFlow.Inst.IsStoreBundleExist());
                    download3DBtn.gameObject.SetActive(!ValriZoFlow.Inst.IsStoreBundleExist());
                    download3DBtn.onClick.AddListener(onDownloadBtn);
                }
                checkUIData();
                onshowWindowAddFun();
            }

            onshowWindow();
        }
        private void onDownloadBtn()
        {
            LoadingUIHandler.Inst.ShowDownload3DMsg();
        }
        /// <summary>
        /// Reverses the show-time wiring and clears any selection so nothing stays toggled on. Item
        /// UIs are hidden here and shown again only when checkUIData reaches the cached-data path.
        /// </summary>
        private void onHideBefore()
        {            
            itemHintHandler.CheckViewLogReply();
            SetTabHitLog();
            if (selectingProductUI != null)
            {
                selectingProductUI.Toggle.group.SetAllTogglesOff();
            }

            FoolproofCnt = 0;
            productUIList.OnSelectProductAction -= onSelectProduct;
            buyConfirmUI.OnAfterBuyAction -= ActiononAfterBuy;

            onHideWindow();

            if (equipConfirmBtn && ((int)itemType) < 501 && onEquipConfirmAction != null)
            {
                equipConfirmBtn.onClick.RemoveListener(onEquipConfirmAction);
            }

            //隐藏所有的按钮
            toggleAllItem(false);
            if ((int)itemType >= 501 && (int)itemType <= 530)
            {//車輛裝飾事件
                FilterselectCarUI.OnSelectedCar -= onUIChangeSelectingCar;
            }
            // Resets the confirm panel so it does not keep the previous state on the next show.
            buyConfirmUI.SetStatus(StoreItemConfirmInfoUI.State.None);
            if (download3DBtn != null)
            {
                download3DBtn.onClick.RemoveListener(onDownloadBtn);
            }            
        }

        /// <summary>
        /// 设置遊戲内Tab上New提示点击纪录
        /// </summary>
        private void SetTabHitLog()
        {
            if ((int)itemType >= 501 && (int)itemType <= 530)
            {
                TabHintHandler.Inst.SetTabHitLog(itemType, FilterselectCarUI.RecentSelectingCarId, curProducts);
            }
            else
            {
                TabHintHandler.Inst.SetTabHitLog(itemType, itemType.ToString(), curProducts);
            }            
        }
        private void toggleAllItem(bool show)
        {
            List<IBaseItemUI> allItemUIs = productUIList.GetAllItemUI();
            for (int i = 0; i < allItemUIs.Count; i++)
            {
                allItemUIs[i].gameObject.SetActive(show);
            }
        }

        /// <summary>
        /// A DataTimer refresh flag or a cache miss sends a list request; the reply stores the data
        /// and calls this method again, which then takes the cached path. Example: Clothing with no
        /// car looks up key "Clothing", then type Clothing. A cache hit always sets isDataChanged,
        /// so the list is rebuilt on each call that finds data.
        /// </summary>
        public virtual void checkUIData()
        {
            bool isForceRefresh = false;
            if (dataTimer.ShouldRefresh)
            {
                isForceRefresh = true;
            }
            else
            {
                curProducts = null;
                string saleCarOutfit = string.IsNullOrEmpty(selectingCarId) ? itemType.ToString() : selectingCarId;
                if (DataMgr.Inst.SalingCarOutfitProducts.ContainsKey(saleCarOutfit) && DataMgr.Inst.SalingCarOutfitProducts[saleCarOutfit].ContainsKey(itemType))
                {
                    curProducts = DataMgr.Inst.SalingCarOutfitProducts[saleCarOutfit][itemType];
                    isDataChanged = true;
                }
                if (curProducts == null)
                {
                    isForceRefresh = true;
                }
            }

            // While a request is pending, item UIs stay as they were and the waiting dialog covers
            // the tab.
            if (isForceRefresh)
            {
                storeSystem.OnGetListResponse += onGetListResponse;

                if ((int)itemType >= 501 && (int)itemType <= 530)
                {//車輛裝飾事件
                    storeSystem.SendGetList(itemType, GameManager.Inst.GetCashType(), new string[] { selectingCarId });
                }
                else
                {
                    storeSystem.SendGetList(itemType, GameManager.Inst.GetCashType());
                }
                waitingId = WaitingUIHandler.Inst.Show("請求商品", GameManager.Inst.LocalConfig.SendCmdWaitingUIDuration);
            }
            else
            {
                // The cached path clears the selection, rebuilds the list if needed, calls the
                // subclass hook, applies the equip and selection state, and then shows the
                // entries.
                selectingProductUI = null;
                if (isDataChanged)
                {
                    productUIList.ClearItems();
                    productUIList.UpdateProducts(curProducts, configHandler());
                    isDataChanged = false;
                }
                onShowWindowByAfterItemUIsUpdate();
                updateUI();
                //显示所有的按钮
                toggleAllItem(true);
            }
        }

        /// <summary>
        /// First the equipped entry is marked from the profile, resetting all entries. Selection
        /// then follows a store shortcut if one is switching: its ItemID if given, otherwise the
        /// first entry. With no shortcut the equipped entry is selected. The shortcut flag is
        /// cleared so it applies only once.
        /// </summary>
        public virtual void updateUI()
        {
            //更新擁有装备
            setEquipItem(getUsingItemID(), true);

            if (GameManager.Inst.StoreShortcut.IsSwitching)
            {
                if (!string.IsNullOrEmpty(GameManager.Inst.StoreShortcut.ItemID))
                {
                    SetFirstSAssignItem(GameManager.Inst.StoreShortcut.ItemID);
                }
                else
                {
                    productUIList.SetSelectFirst();
                }               
                GameManager.Inst.StoreShortcut.IsSwitching = false;
            }
            else
            {
                SetFirstSAssignItem();
            }
            
            updateConfirmUIStatus();

            //默认的信息
            SetDefaultItem();
            // The list's item-state update is deferred until the end of the current frame.
            StartCoroutine(CR_WaitUpdateItem());
        }

        public IEnumerator CR_WaitUpdateItem()
        {
            yield return new WaitForEndOfFrame();
            updateItemListState();
        }

        public void updateItemListState()
        {
            productUIList.updateProductItemState();
        }

        /// <summary>
        /// Always unsubscribes first, so a later request must subscribe again. A failed request
        /// only logs and hides the waiting dialogs, leaving the list untouched.
        /// </summary>
        public virtual void onGetListResponse(bool isSuccess, List<ProductProfile> data)
        {
            storeSystem.OnGetListResponse -= onGetListResponse;
            if (isSuccess)
            {
                if (data != null)
                {
                    // The type is taken from the response, not from the field. An empty response
                    // is cached under the field's type, so it is not requested again.
                    ItemType itemType = data.Count > 0 ? data[0].Type : this.itemType;
                    string saleCarOutfit = string.IsNullOrEmpty(selectingCarId) ? itemType.ToString() : selectingCarId;
                    DataMgr.Inst.SalingCarOutfitProductsSetData(saleCarOutfit, itemType, data);
                }
                // Clearing the flag before re-entering checkUIData makes that call read the cache
                // rather than request again.
                dataTimer.ShouldRefresh = false;
                isDataChanged = true;
                checkUIData();
            }
            else
            {
                Debug.LogWarning("取得 : " + itemType + " 列表失敗");
            }
            // Hides every waiting dialog, including one shown for a change request.
            WaitingUIHandler.Inst.HideAll();
        }
        /// <summary>
        /// 更新資料表重新刷新
        /// </summary>
        protected void UpdateUnLockDataRefresh()
        {
            if (curProducts != null)
            {
                for (int i = 0; i < curProducts.Count; i++)
                {
                    if (curProducts[i].UnlockNew)
                    {
                        dataTimer.ShouldRefresh = true;
                        break;
                    }
                }
            }            
        }
        /// <summary>
        /// With isInit true every entry is reset; with false only the previously equipped one is. A
        /// reset clears all flags for an empty ID or OwningItem mode, and otherwise keeps ownership
        /// with the third flag set to not-owning. The entry matching id is then flagged equipped;
        /// if none matches, curEquipingItemUI keeps its old reference.
        /// </summary>
        private void setEquipItem(string id, bool isInit)
        {
            if (isInit)
            {
                List<IBaseItemUI> allItemUIs = productUIList.GetAllItemUI();
                for (int i = 0; i < allItemUIs.Count; i++)
                {
                    if (string.IsNullOrEmpty(allItemUIs[i].ItemID) || productUIList.Mode == ItemUIListHandler.ItemMode.OwningItem)
                    {
                        allItemUIs[i].SetOwn(false, false, false);
                    }
                    else
                    {
                        allItemUIs[i].SetOwn(false, allItemUIs[i].IsOwning, !allItemUIs[i].IsOwning);
                    }
                }
            }
            else
            {
                if (curEquipingItemUI != null)
                {
                    if (string.IsNullOrEmpty(curEquipingItemUI.ItemID) || productUIList.Mode == ItemUIListHandler.ItemMode.OwningItem)
                    {
                        curEquipingItemUI.SetOwn(false, false, false);
                    }
                    else
                    {
                        curEquipingItemUI.SetOwn(false, curEquipingItemUI.IsOwning, !curEquipingItemUI.IsOwning);
                    }
                }
            }
            IBaseItemUI itemui = productUIList.GetItemUI(id);
            if (itemui != null)
            {
                itemui.SetOwn(true, true, false);
                curEquipingItemUI = itemui;
            }
        }
        /// <summary>
        /// Records the selection and fills the confirm panel. A null product is treated as owned.
        /// When the selected car is not owned, car types add the extra arguments ending with
        /// WorkshopConfig text "43". GetIsOwnCar is false whenever selectingCarId names no listed
        /// car, so non-car tabs take the not-owned branch, which for them makes the same call.
        /// </summary>
        public virtual void onSelectProduct(string selectingId, ProductProfile product, IBaseItemUI productUI)
        {                        
            //记下最近选择的资料
            selectingProductID = selectingId;
            selectingProduct = product;
            selectingProductUI = productUI;
            if (product != null)
            {
                isOwnSelectingItem = productUI.IsOwning;
                if (GetIsOwnCar())
                {
                    if ((int)itemType >= 501 && (int)itemType <= 530)
                    {//車輛裝飾事件
                        buyConfirmUI.SetBuyInfo(selectingProductID, selectingProductUI.ItemID, selectingProductUI.ItemName, itemType, selectingProduct, selectingCarId);
                    }
                    else
                    {
                        buyConfirmUI.SetBuyInfo(selectingProductID, selectingProductUI.ItemID, selectingProductUI.ItemName, itemType, selectingProduct);
                    }                    
                }                
                else
                {
                    if ((int)itemType >= 501 && (int)itemType <= 530)
                    {//車輛裝飾事件
                        buyConfirmUI.SetBuyInfo(selectingProductID, selectingProductUI.ItemID, selectingProductUI.ItemName, itemType, selectingProduct, selectingCarId, string.Empty,
                        StoreItemConfirmInfoUI.BuyStoreType.None, string.Empty, UIConfigMgr.Inst.GetText(UIConfigType.WorkshopConfig, "43"));
                    }
                    else
                    {
                        buyConfirmUI.SetBuyInfo(selectingProductID, selectingProductUI.ItemID, selectingProductUI.ItemName, itemType, selectingProduct);
                    }                    
                }
 
            }
            else
            {
                isOwnSelectingItem = true;
                if (GetIsOwnCar())
                {
                    if ((int)itemType >= 501 && (int)itemType <= 530)
                    {//車輛裝飾事件
                        buyConfirmUI.SetBuyInfo(selectingProductID, selectingProductUI.ItemID, selectingProductUI.ItemName, itemType, null, selectingCarId);
                    }
                    else
                    {
                        buyConfirmUI.SetBuyInfo(selectingProductID, selectingProductUI.ItemID, selectingProductUI.ItemName, itemType, null);
                    }
                }
                else
                {
                    if ((int)itemType >= 501 && (int)itemType <= 530)
                    {//車輛裝飾事件
                        buyConfirmUI.SetBuyInfo(selectingProductID, selectingProductUI.ItemID, selectingProductUI.ItemName, itemType, null, selectingCarId, string.Empty,
                        StoreItemConfirmInfoUI.BuyStoreType.None, string.Empty, UIConfigMgr.Inst.GetText(UIConfigType.WorkshopConfig, "43"));
                    }
                    else
                    {
                        buyConfirmUI.SetBuyInfo(selectingProductID, selectingProductUI.ItemID, selectingProductUI.ItemName, itemType, null);
                    }
                    
                }
            }
            //打开购买选择栏
            buyConfirmUI.ToggleUI(true);
            //更新選擇UI狀態
            updateConfirmUIStatus();
            //更新模型
            if (productUI.IsLock)
            {
                if (curEquipingItemUI != null)
                {
                    if (curEquipingItemUI.ProductProfileData.Items != null && curEquipingItemUI.ProductProfileData.Items.Length > 0)
                    {
                        changePreviewItem(curEquipingItemUI.ProductProfileData.Items[0].ItemID);
                    }
                    else
                    {
                        changePreviewItem(curEquipingItemUI.ItemID);
                    }
                }
                else
                {
                    changePreviewItem(getUsingItemID());
                }
            }
            else
            {
                if (selectingProductUI.ProductProfileData.Items != null && selectingProductUI.ProductProfileData.Items.Length > 0)
                {
                    changePreviewItem(selectingProductUI.ProductProfileData.Items[0].ItemID);
                }
                else
                {
                    changePreviewItem(selectingProductUI.ItemID);
                }
            }
            // Selecting a newly unlocked entry forces the list to be refetched next time.
            if (productUI.UnlockNew)
            {
                UpdateUnLockDataRefresh();              
            }
            itemHintHandler.TriggerHint(productUI);
            //卸载资料
            UnLoadCount++;
            if (UnLoadCount >= DEF_UNLOAD_LIMIT)
            {
                UnLoadCount = 0;
                Resources.UnloadUnusedAssets();
            }
        }

        /// <summary>
        /// With no argument the entry in use per the profile is selected; otherwise the given id
        /// is.
        /// </summary>
        private void SetFirstSAssignItem(string itemID = "")
        {
            string itemId = string.Empty;
            if (string.IsNullOrEmpty(itemID))
            {
                itemId = getUsingItemID();
                productUIList.SetAssignItem(itemId, true);

            }
            else
            {
                itemId = itemID;
                productUIList.SetAssignItem(itemID, true);
            }
        }
        /// <summary>
        /// Priority order: the selected entry being the equipped one gives Equip, then owned gives
        /// Own, locked gives Lock, else NotOwn. With no selection the result is Equip if anything
        /// is equipped, otherwise None. Example: an owned, unequipped selection shows Own.
        /// </summary>
        public virtual void updateConfirmUIStatus()
        {
            buyConfirmUI.ChagneBoughtItemObj(true);
            if (selectingProductUI != null)
            {
                if (selectingProductUI == curEquipingItemUI)
                {
                    buyConfirmUI.SetStatus(StoreItemConfirmInfoUI.State.Equip);
                }
                else if (isOwnSelectingItem)
                {
                    buyConfirmUI.SetStatus(StoreItemConfirmInfoUI.State.Own);
                }
                else if (selectingProductUI.IsLock)
                {
                    buyConfirmUI.SetStatus(StoreItemConfirmInfoUI.State.Lock);
                }
                else
                {
                    buyConfirmUI.SetStatus(StoreItemConfirmInfoUI.State.NotOwn);
                }
            }
            else if (curEquipingItemUI != null)
            {
                buyConfirmUI.SetStatus(StoreItemConfirmInfoUI.State.Equip);
            }
            else
            {
                buyConfirmUI.SetStatus(StoreItemConfirmInfoUI.State.None);
            }
        }
        /// <summary>
        /// On success the entry is marked owned and the next show refetches the list. Clothing,
        /// PhotoFrame, SecretarySkin and VictoryPerformance then ask whether to equip, with yes
        /// calling SendChangeItem; other types just show a success message.
        /// </summary>
        public virtual void onAfterBuy(bool isSuccess, string errorCode)
        {
            if (isSuccess)
            {
                selectingProductUI.SetOwn(false, true, false);
                isOwnSelectingItem = true;
                updateConfirmUIStatus();
                OnBuySuccess();
                if (itemType == ItemType.Clothing || itemType == ItemType.PhotoFrame || itemType == ItemType.SecretarySkin || itemType == ItemType.VictoryPerformance)
                {
                    PopMsgUIHandler.Inst.Show(PopMsgUIHandler.PopType.MsgWithYesOrNo, string.Format(UIConfigMgr.Inst.LocalMsgConfig.GetText(((int)LocalMsgAlert.SendChangeItemConfirm).ToString()), selectingProductUI.ItemName),
                        () => { SendChangeItem(); });
                }
                else
                {
                    PopMsgUIHandler.Inst.Show(PopMsgUIHandler.PopType.NoBtnMsg, UIConfigMgr.Inst.LocalMsgConfig.GetText(((int)LocalMsgAlert.StoreSucceedBought).ToString()));
                }
            }
            else
            {
                PopMsgUIHandler.Inst.Show(PopMsgUIHandler.PopType.NoBtnMsg,
                    (UIConfigMgr.Inst.LocalMsgConfig.GetText(((int)LocalMsgAlert.StoreFailedBought).ToString())));
            }

            // An "already own" code refreshes the profile whether or not the purchase reported
            // success.
            if (errorCode.Contains("already own"))
            {
                UpdatePlayerProfile();
            }
        }
        /// <summary>
        /// Forces the next checkUIData to request the list again instead of using the cache.
        /// </summary>
        public virtual void OnBuySuccess()
        {
            dataTimer.ShouldRefresh = true;
        }

        /// <summary>
        /// 更新檔案
        /// </summary>
        public void UpdatePlayerProfile()
        {
            DataTimerMgr.Inst.GetDataTimer(Data.PlayerProfile).ShouldRefresh = true;
            GameObject obj = ArkUIMgr.Inst.GetUIEntity(UI.Lobby);
            if (obj != null)
            {
                LobbyUIHandler lobbyUIHandler = obj.GetComponent<LobbyUIHandler>();
                if (lobbyUIHandler != null)
                {
                    lobbyUIHandler.CheckToUpdateUI();
                }
            }
        }

        /// <summary>
        /// Returns the profile's current id for the five categories below, or empty for any other
        /// type or when no profile is loaded. Example: a clothing id containing "Tshirt_01" becomes
        /// empty.
        /// </summary>
        protected string getUsingItemID()
        {
            string itemId = string.Empty;
            if (DataMgr.Inst.PlayerProfile != null)
            {
                switch (itemType)
                {
                    case ItemType.Clothing:
                        itemId = DataMgr.Inst.PlayerProfile.Avatar.GetStoreProductId();
                        if (itemId.Contains(AvatarSkinDefaultId))
                        {
                            itemId = string.Empty;
                        }
                        break;
                    case ItemType.PhotoFrame:
                        itemId = DataMgr.Inst.PlayerProfile.Avatar.PhotoFrame;
                        break;
                    case ItemType.SecretarySkin:
                        itemId = DataMgr.Inst.PlayerProfile.ScenarioInfo.SecretarySkin;
                        break;
                    case ItemType.VictoryPerformance:
                        itemId = DataMgr.Inst.PlayerProfile.ScenarioInfo.VictoryPerformance;
                        break;
                    case ItemType.CDAlbum:
                        itemId = DataMgr.Inst.PlayerProfile.Bgm;
                        break;
                }
            }
            return itemId;
        }
        #region 车辆装饰
        /// <summary>
        /// Switching to a different car forces a refetch; reselecting the same car reuses the
        /// cache. The hint log is then written under the new car id.
        /// </summary>
        private void onUIChangeSelectingCar(string carId)
        {
            if (selectingCarId != carId)
            {//变更购物车需要清除掉资料
                dataTimer.ShouldRefresh = true;
            }
            selectingCarId = carId;
            checkUIData();
            SetTabHitLog();
        }
        /// <summary>
        /// 取得是否可以購買載具
        /// </summary>
        /// <returns></returns>
        private bool GetIsOwnCar()
        {
            bool isOwnCar = true;
            CarSelectItem carSelectItem = DataMgr.Inst.StoreInfo.CarSelectList.Where(w => w.CarName == selectingCarId).FirstOrDefault();
            if (carSelectItem != null)
            {
                if (!carSelectItem.GetIsOwn())
                {
                    isOwnCar = false;
                }
            }
            else
            {
                isOwnCar = false;
            }
            return isOwnCar;
        }
        #endregion
        #region  abstract

        /// <summary>
        /// Called on every show, after the one-time wiring.
        /// </summary>
        protected abstract void onshowWindow();

        /// <summary>
        /// Receives an item id, which may be empty for the default entry.
        /// </summary>
        protected abstract void changePreviewItem(string itemId);

        /// <summary>
        /// Passed to the item list when it is rebuilt from curProducts.
        /// </summary>
        protected abstract BaseUIConfigHandler configHandler();

        protected abstract void onHideWindow();
        /// <summary>
        /// Runs after updateUI and after SendChangeItem, so overrides may re-label the default
        /// entry once equip flags change.
        /// </summary>
        protected virtual void SetDefaultItem() { }

        /// <summary>
        /// Runs once per show cycle, right after the first checkUIData.
        /// </summary>
        protected virtual void onshowWindowAddFun() { }

        /// <summary>
        /// Runs after the list is rebuilt and before updateUI applies equip and selection state.
        /// </summary>
        protected virtual void onShowWindowByAfterItemUIsUpdate() { }

        #endregion abstract

        #region 防呆
        /// <summary>
        /// 0 means the show-time subscriptions have not been made since the last hide.
        /// </summary>
        private int FoolproofCnt = 0;
        #endregion 防呆
    }
}
