/*
 * Runs a store panel for special items. Selecting a product fills its name, owned count and icon,
 * then prepares purchase data for either the product itself or one of its alternative quantity
 * entries. The shared SelectIndex picks between them: 0 means the product and n means
 * ProductProfileCountSelectAry[n-1]; SetBuyInfo, the select-list callback and onAfterBuy all read
 * it. Button listeners are added in onshowWindowAddFun and removed in onHideWindow, so these two
 * calls come in pairs. A successful buy shows a message, requests a fresh player profile, flags
 * data timers for refresh, registers trial cars and raises the local owned count.
 */
using UnityEngine;
using UnityEngine.UI;
using ValriZo;

namespace VeldaNo
{
    public class SpecialItemStoreUIHandler : IBaseStoreUIHandler
    {
        [SerializeField] private Text productText;
        [SerializeField] private Text productInfo;
        [SerializeField] private Image ViewImg;
        [SerializeField] private GameObject VIPBtn;
        [SerializeField] private GameObject VIPObj;
        [SerializeField] private GameObject ProductInfoObj;
        [SerializeField] private GameObject ConfirmInfo;
        [SerializeField] private GameObject ConfirmBtnObj;
        [SerializeField] private GameObject BuyWindowBtnObj; //除了Buffer外都要開啟
        /// <summary>
        /// Not read by any of the methods here; onshowWindow places both buttons at
        /// ConfirmBtnDefaultPos.
        /// </summary>
        [SerializeField] private Vector3 ConfirmBtnVIPPos;
        [SerializeField] private Vector3 ConfirmBtnDefaultPos;

        [SerializeField] private WindowHandler _buyWindow;
        [SerializeField] private BufferBuyUIHandler _bufferBuyUIHandler;
        /// <summary>
        /// 0 selects the base product; any higher value n selects
        /// ProductProfileCountSelectAry[n-1], so n must not exceed that array's length.
        /// </summary>
        private int SelectIndex = 0;

        [SerializeField] private Button _btnShowItemInfo;
        /// <summary>
        /// Holds the lambda added in onshowWindowAddFun; onHideWindow clears that button with
        /// RemoveAllListeners rather than through this reference.
        /// </summary>
        private UnityEngine.Events.UnityAction btnbtnShowItemInfoAction;
        [SerializeField] private Button _btnShowSelectList;
        [SerializeField] private Button _btnOnShowBuyPanel;

        PlayerSystem playerSystem;

        void Start()
        {
            // Created here because onAfterBuy and OnDestroy both use playerSystem, which must
            // exist before either runs.
            playerSystem = new PlayerSystem();
        }

        private void OnDestroy()
        {
            // Clears callbacks and drops references to both systems so no response reaches this
            // handler after it is destroyed.
            itemHintHandler.CheckViewLogReply();
            storeSystem.ClearAllCallback();
            storeSystem = null;
            playerSystem.ClearAllCallback();
            playerSystem = null;
        }

        public override void updateUI()
        {
            //商舖導入與背景交換
            if (ValriZo.ISingletonMonoDynamic<GameManager>.Inst.StoreShortcut.IsSwitching)
            {
                // A store shortcut with an ItemID selects that item; an empty ItemID falls back to
                // the first item. IsSwitching is then reset, so the next updateUI selects the
                // first item again.
                if (!string.IsNullOrEmpty(ValriZo.ISingletonMonoDynamic<GameManager>.Inst.StoreShortcut.ItemID))
                    productUIList.SetAssignItem(ValriZo.ISingletonMonoDynamic<GameManager>.Inst.StoreShortcut.ItemID, false);
                else
                    productUIList.SetSelectFirst();
                ValriZo.ISingletonMonoDynamic<GameManager>.Inst.StoreShortcut.IsSwitching = false;
            }
            else
                productUIList.SetSelectFirst();
            StartCoroutine(CR_WaitUpdateItem());
            // Each refresh starts again from the base option.
            SelectIndex = 0;
        }
        public override void onSelectProduct(string selectingId, ProductProfile product, IBaseItemUI productUI)
        {
            // Caches the selection; SetBuyInfo, onAfterBuy and OnBtnInfo all read these fields
            // later.
            selectingProductID = selectingId;
            selectingProduct = product;
            selectingProductUI = productUI;
            buyConfirmUI.SetStatus(StoreItemConfirmInfoUI.State.NotOwn);
            buyConfirmUI.ToggleUI(true, false);
            //文字更新
            ConfirmBtnObj.SetActive(false);
            BuyWindowBtnObj.SetActive(true);
            productText.text = configHandler().GetName(selectingProductUI.ItemID);
            // Shows the owned count as "<text 47> : count".
            productInfo.text = ValriZo.ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.WorkshopConfig, "47") + " : " + selectingProduct.IsOwnCount;
            //圖片
            Sprite tempSprite = configHandler().GetIcon<Sprite>(selectingProductUI.ItemID);
            // With no icon the image is disabled, so the previous product's sprite stays hidden
            // rather than shown.
            if (tempSprite != null)
            {
                ViewImg.sprite = tempSprite;
                ViewImg.enabled = true;
            }
            else
            {
                ViewImg.enabled = false;
            }

            //Hint系統
            if (productUI.UnlockNew)
                UpdateUnLockDataRefresh();

            itemHintHandler.TriggerHint(productUI);

            //商品下拉初始化
            SelectIndex = 0;
            // A new product always starts on the base option, and the buy panel is filled for it
            // right away.
            SetBuyInfo(SelectIndex);

        }

        public override void onAfterBuy(bool isSuccess, string errorCode)
        {
            if (isSuccess)
            {
                string gotMessage = string.Empty;
                // The match ignores case and finds "trial" anywhere in the ID, and this text is
                // chosen over the default.
                if (selectingProduct.ID.ToLower().Contains("trial"))
                {
                    gotMessage = ValriZo.ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.WorkshopConfig, "23");
                }
                else
                {
                    gotMessage = ValriZo.ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.WorkshopConfig, "22");
                }
                ValriZo.ISingletonMono<PopMsgUIHandler>.Inst.Show(ValriZo.ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText(14.ToString()), null, TextAnchor.MiddleCenter, null, null, BtnBGColor.Red, null, true, "app_check", null, BtnBGColor.Green, null, true, "app_check", false, null, 0, true, null, CommonMsgPopUIHandler.InputText.None, InputField.ContentType.Standard, 10, string.Empty, null, null, gotMessage, TextAnchor.MiddleCenter, Color.red);
                
                //手動刷新(UI)
                playerSystem.OnGetPlayerProfileResponse += onGetPlayerProfileResponse;
                playerSystem.SendGetPlayerProfile();

                //標記更新資料(後端)
                ValriZo.ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.ConsumeItem).ShouldRefresh = true;
                ValriZo.ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.PlayerCars).ShouldRefresh = true;
                ValriZo.ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.StoreInfo).ShouldRefresh = true;
                ValriZo.ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.SaleSpecial).ShouldRefresh = true;
                //試駕車輛處理

                if (selectingProduct.ID.ToLower().Contains("trial"))
                {
                    string tempStr_TrialId = selectingProduct.ID;
                    // Strips the prefix to get the car ID, e.g. "Special_CarTrial_A1" becomes
                    // "A1".
                    ValriZo.ISingleton<DataMgr>.Inst.AddRaceCar(tempStr_TrialId.Replace("Special_CarTrial_", string.Empty));
                }

                // The owned count grows by the quantity that was actually bought. Example:
                // SelectIndex 2 reads ProductProfileCountSelectAry[1].Items[0].ItemCount; with 3
                // owned and 7 bought, the text shows 10.
                if (SelectIndex == 0)
                {
                    selectingProduct.IsOwnCount += selectingProduct.Items[0].ItemCount;
                }
                else
                {
                    selectingProduct.IsOwnCount += selectingProduct.productProfileCount.ProductProfileCountSelectAry[SelectIndex - 1].Items[0].ItemCount;
                }
                productInfo.text = ValriZo.ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.WorkshopConfig, "47") + " : " + selectingProduct.IsOwnCount;
            }
            else
            {
                // Error code "1060520" gets its own message; every other failure shows the generic
                // no-button popup.
                if (errorCode == "1060520")
                {
                    ValriZo.ISingletonMono<PopMsgUIHandler>.Inst.Show(ValriZo.ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.WorkshopConfig, "44"), null, TextAnchor.MiddleCenter, null, null, BtnBGColor.Red, null, true, "app_check", null, BtnBGColor.Green, null, true, "app_check", false, null, 0, true, null, CommonMsgPopUIHandler.InputText.None, InputField.ContentType.Standard, 10, string.Empty, null, null, null);
                }
                else
                {
                    ValriZo.ISingletonMono<PopMsgUIHandler>.Inst.Show(PopMsgUIHandler.PopType.NoBtnMsg, ValriZo.ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText(15.ToString()), null, null, 0);
                }
            }
            // Runs after both the success and the failure branch; an "already own" error reloads
            // the player profile so the UI matches the server.
            if (errorCode.Contains("already own"))
            {
                UpdatePlayerProfile();
            }
        }
        public void OnClick_BuyWindow()
        {
            // Applies the current option again before the window opens, so the window shows the
            // chosen quantity.
            SetBuyInfo(SelectIndex);
            _buyWindow.Show();
        }

        public void OnClick_SelectDays()
        {
            // Builds the option list, with entry 0 for the base product and entries 1..n for the
            // select array. A null array gives a one-entry list; an array of two gives three
            // entries.
            int arrayCnt = selectingProduct.productProfileCount.ProductProfileCountSelectAry != null ? selectingProduct.productProfileCount.ProductProfileCountSelectAry.Length : 0;
            string[] array = new string[arrayCnt + 1];
            array[0] = selectingProduct.Items[0].ItemCount.ToString();
            for (int i = 1; i < array.Length; i++)
            {
                array[i] = selectingProduct.productProfileCount.ProductProfileCountSelectAry[i - 1].Items[0].ItemCount.ToString();
            }

            SelectListUIHandler handler = ValriZo.ISingletonMono<ArkUIMgr>.Inst.GetUIComponent<SelectListUIHandler>(UI.SelectList);
            // SetBuyInfo is the pick callback, and the list's indexes follow the same layout as
            // SelectIndex.
            handler.Setup(UIConfigType.WorkshopConfig, "48", array, SelectIndex, SetBuyInfo);
            ValriZo.ISingletonMono<ArkUIMgr>.Inst.Show(UI.SelectList, UI.PropsStore, false);
        }

        /// <summary>
        /// 設置購買訊息
        /// </summary>
        /// <param name="index"> 0:一天   1:七天   2:三十天</param>
        public void SetBuyInfo(int index)
        {
            SelectIndex = index;
            // Index 0 fills the confirm UI from the base product as ItemType.Buff. Other indexes
            // use the chosen entry, with its ID as both IDs, as ItemType.Special.
            if (SelectIndex == 0)
            {
                _bufferBuyUIHandler.SetInfo(configHandler(), selectingProduct.ID);
                _bufferBuyUIHandler.SetPrice(selectingProduct);
                _bufferBuyUIHandler.SetSelectContent(selectingProduct.Items[0].ItemCount);
                SetOneItemBuyInfo();
            }
            else
            {
                _bufferBuyUIHandler.SetInfo(configHandler(), selectingProduct.ID);
                _bufferBuyUIHandler.SetPrice(selectingProduct.productProfileCount.ProductProfileCountSelectAry[SelectIndex - 1]);
                _bufferBuyUIHandler.SetSelectContent(selectingProduct.productProfileCount.ProductProfileCountSelectAry[SelectIndex - 1].Items[0].ItemCount);
                buyConfirmUI.SetBuyInfo(selectingProduct.productProfileCount.ProductProfileCountSelectAry[SelectIndex - 1].ID, selectingProduct.productProfileCount.ProductProfileCountSelectAry[SelectIndex - 1].ID, string.Empty, ItemType.Special, selectingProduct.productProfileCount.ProductProfileCountSelectAry[SelectIndex - 1], string.Empty, string.Empty, StoreItemConfirmInfoUI.BuyStoreType.Prop, string.Empty, ValriZo.ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.WorkshopConfig, "21"));
            }
            // The owned count shown is the product's total for both branches.
            _bufferBuyUIHandler.UpdateOwnCont(selectingProduct.IsOwnCount);
        }

        private void SetOneItemBuyInfo()
        {
            // Also subscribed to the buy window's OnAfterHide, so closing that window resets the
            // confirm UI to the base product while SelectIndex keeps its value.
            buyConfirmUI.SetBuyInfo(selectingProductID, selectingProductUI.ItemID, string.Empty, ItemType.Buff, selectingProduct, string.Empty, string.Empty, StoreItemConfirmInfoUI.BuyStoreType.Prop, string.Empty, ValriZo.ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.WorkshopConfig, "21"));
        }

        private void onGetPlayerProfileResponse(bool success, bool isActive, PlayerProfile data)
        {
            // Unsubscribes first so the callback runs only once per request. On success the
            // PlayerProfile timer is cleared because fresh data has just arrived.
            playerSystem.OnGetPlayerProfileResponse -= onGetPlayerProfileResponse;
            if (success)
            {
                ValriZo.ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.PlayerProfile).ShouldRefresh = false;
            }
            else
            {
                Debug.Log("取得玩家資訊錯誤");
            }
        }


        protected override BaseUIConfigHandler configHandler()
        {
            // Names and icons for this store come from ItemConfig.
            return ValriZo.ISingleton<UIConfigMgr>.Inst.ItemConfig;
        }

        /// <summary>
        /// Items in this store have no preview to switch, so this override does nothing.
        /// </summary>
        protected override void changePreviewItem(string id)
        {
        }

        protected override void onshowWindow()
        {
            // Hides the VIP elements and places both buttons at the default position, with only
            // the buy-window button visible.
            VIPBtn.SetActive(false);
            VIPObj.SetActive(false);
            ProductInfoObj.SetActive(true);
            ConfirmInfo.SetActive(true);
            ConfirmBtnObj.SetActive(false);
            ConfirmBtnObj.transform.localPosition = ConfirmBtnDefaultPos;
            BuyWindowBtnObj.SetActive(true);
            BuyWindowBtnObj.transform.localPosition = ConfirmBtnDefaultPos;
        }
        protected override void onshowWindowAddFun()
        {
            // These listeners are added each time the window is shown, so onHideWindow must run
            // before the next show or they stack.
            btnbtnShowItemInfoAction = () => { OnBtnInfo(); };
            _btnShowItemInfo.onClick.AddListener(btnbtnShowItemInfoAction);
            _btnShowSelectList.onClick.AddListener(OnClick_SelectDays);
            _buyWindow.OnAfterHide += SetOneItemBuyInfo;
            _btnOnShowBuyPanel.onClick.AddListener(OnClick_BuyWindow);
        }

        protected override void onHideWindow()
        {
            ViewImg.enabled = false;
            productText.text = string.Empty;
            productInfo.text = string.Empty;
            // Undoes onshowWindow. RemoveAllListeners clears every listener on these buttons,
            // including any added outside this class.
            ConfirmBtnObj.SetActive(true);
            BuyWindowBtnObj.SetActive(false);
            _btnShowItemInfo.onClick.RemoveAllListeners();
            _btnShowSelectList.onClick.RemoveAllListeners();
            _buyWindow.OnAfterHide -= SetOneItemBuyInfo;
            _btnOnShowBuyPanel.onClick.RemoveAllListeners();
        }

        public void OnBtnInfo()
        {
            // Shows the item's description, titled with its name, with one confirm button whose
            // action does nothing.
            ValriZo.ISingletonMono<PopMsgUIHandler>.Inst.Show(ValriZo.ISingleton<UIConfigMgr>.Inst.ItemInfoConfig.GetText(selectingProductUI.ItemID),
                configHandler().GetName(selectingProductUI.ItemID), TextAnchor.MiddleCenter, null, null, BtnBGColor.Red, null, true, "app_check", ValriZo.ISingleton<UIConfigMgr>.Inst.GetText_Confirm, BtnBGColor.Green, () => { }, true, "app_check", false, null, 0, false, null, CommonMsgPopUIHandler.InputText.None, InputField.ContentType.Standard, 10, string.Empty, null, null, null);
        }
    }
}
