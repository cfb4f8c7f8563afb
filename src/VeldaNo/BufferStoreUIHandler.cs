/*
 * Drives the buff store panel: selecting a product fills in its name, owned count and icon, then
 * prepares purchase info for either the base product or one of its alternative quantity options.
 * SelectIndex is the shared choice read by SetBuyInfo, onAfterBuy and OnClick_SelectDays: 0 means
 * the product itself, and any value n above 0 means entry n-1 of
 * productProfileCount.ProductProfileCountSelectAry. Button listeners and the buy window's hide
 * callback are attached in onshowWindowAddFun and detached in onHideWindow. After a successful
 * purchase it flags several data timers for refresh, requests the player profile and raises the
 * owned count on the client.
 */
using ValriZo;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace VeldaNo
{
    /// <summary>
    /// Relies on selection state, buyConfirmUI, productUIList, storeSystem and itemHintHandler that
    /// it uses without declaring them itself.
    /// </summary>
    public class BufferStoreUIHandler : IBaseStoreUIHandler
    {
        #region [Toggle]

        [SerializeField] private Text productText;
        [SerializeField] private Text productInfo;
        [SerializeField] private Text productHint;

        [SerializeField] private Image ViewImg;
        [SerializeField] GameObject VIPBtn;
        [SerializeField] GameObject VIPObj;
        [SerializeField] GameObject ProductInfoObj;
        [SerializeField] GameObject ConfirmInfo;
        [SerializeField] GameObject ConfirmBtnObj;
        [SerializeField] GameObject BuyWindowBtnObj;
        [SerializeField] Vector3 ConfirmBtnVIPPos;
        /// <summary>
        /// Local position given to both the confirm button and the buy-window button each time the
        /// window is shown.
        /// </summary>
        [SerializeField] Vector3 ConfirmBtnDefaultPos;
        #endregion

        #region [BuySelect]
        [SerializeField]
        private WindowHandler _buyWindow;
        [SerializeField]
        private BufferBuyUIHandler _bufferBuyUIHandler;
        /// <summary>
        /// 0 picks the base product; n &gt; 0 picks ProductProfileCountSelectAry[n - 1], so valid
        /// values run from 0 to that array's length.
        /// </summary>
        private int SelectIndex;
        #endregion
        #region [BuyInfo]
        [SerializeField]
        private Button _btnShowItemInfo;
        /// <summary>
        /// Held in a field so a single delegate instance is registered when the window shows.
        /// </summary>
        private UnityAction btnbtnShowItemInfoAction;
        [SerializeField]
        private Button _btnShowSelectList;
        [SerializeField]
        private Button _btnOnShowBuyPanel;
        #endregion

        #region [Life Cycle]
        PlayerSystem playerSystem;
        void Start() 
        { 
            // Created here and used by onAfterBuy to reload the player profile; OnDestroy clears
            // its callbacks and drops the reference.
            playerSystem = new PlayerSystem();
        }
        void OnDestroy()
        {
            // Flushes the hint view log first, then clears callbacks on both systems and drops
            // them so no response reaches this destroyed object.
            itemHintHandler.CheckViewLogReply();

            storeSystem.ClearAllCallback();
            storeSystem = null;

            playerSystem.ClearAllCallback();
            playerSystem = null;
        }
        #endregion

        /// <summary>
        /// Chooses the first highlighted product: a pending store shortcut with an item ID selects
        /// that item, a shortcut without one selects the first item, and no shortcut also selects
        /// the first item.
        /// </summary>
        public override void updateUI()
        {
            if (GameManager.Inst.StoreShortcut.IsSwitching)
            {
                if (!string.IsNullOrEmpty(GameManager.Inst.StoreShortcut.ItemID))
                {
                    productUIList.SetAssignItem(GameManager.Inst.StoreShortcut.ItemID);
                }
                else
                {
                    productUIList.SetSelectFirst();
                }
                // The shortcut flag is consumed here, so later updates fall back to selecting the
                // first item.
                GameManager.Inst.StoreShortcut.IsSwitching = false;
            }
            else
            {
                productUIList.SetSelectFirst();
            }

            //這邊是因為UI尚未Show出來，因此必須等待execution參數選取結果,之後決定選取商品
            StartCoroutine(CR_WaitUpdateItem());
            // Every refresh starts again on the base product option.
            SelectIndex = 0;
        }
        /// <summary>
        /// Stores the new selection, resets the confirm panel, swaps the confirm button for the
        /// buy-window button and shows name, owned count and icon; it then resets the option to the
        /// base product and rebuilds the buy info.
        /// </summary>
        public override void onSelectProduct(string selectingId, ProductProfile product, IBaseItemUI productUI)
        {
            selectingProductID = selectingId;
            selectingProduct = product;
            selectingProductUI = productUI;

            buyConfirmUI.SetStatus(StoreItemConfirmInfoUI.State.NotOwn);//預防尚未登入時的假顯示
            buyConfirmUI.ToggleUI(true);
            
            ConfirmBtnObj.SetActive(false);
            BuyWindowBtnObj.SetActive(true);

            productText.text = configHandler().GetName(selectingProductUI.ItemID);
            // The owned label is config text "47" followed by " : " and the count, e.g. a count of
            // 3 ends in " : 3".
            productInfo.text = UIConfigMgr.Inst.GetText(UIConfigType.WorkshopConfig, "47") + " : " + product.IsOwnCount;

            // Show圖片
            Sprite sp = configHandler().GetIcon<Sprite>(selectingProductUI.ItemID);
            // A product with no icon hides the image instead of leaving the previous product's
            // sprite visible.
            if (sp != null)
            {
                ViewImg.sprite = sp;
                ViewImg.enabled = true;
            }
            else
                ViewImg.enabled = false;

            // Unlock data is refreshed only for products marked as newly unlocked.
            if (productUI.UnlockNew)
            {
                UpdateUnLockDataRefresh();
            }
            itemHintHandler.TriggerHint(productUI);

            SelectIndex = 0;
            SetBuyInfo(SelectIndex);
        }
        /// <summary>
        /// Handles three outcomes: success, one specific error code with its own config message,
        /// and any other failure with a button-less message.
        /// </summary>
        public override void onAfterBuy(bool isSuccess, string errorCode)
        {
            if (isSuccess)
            {
                PopMsgUIHandler.Inst.Show(
                      UIConfigMgr.Inst.LocalMsgConfig.GetText(14.ToString())
                    , null, TextAnchor.MiddleCenter, null
                    , null, BtnBGColor.Red, null, true, "app_check"
                    , null, BtnBGColor.Green, null, true, "app_check"
                    , false, null, 0f, true, null
                    , CommonMsgPopUIHandler.InputText.None, InputField.ContentType.Standard, 10, string.Empty, null, null
                    , UIConfigMgr.Inst.GetText(UIConfigType.WorkshopConfig, "21"), TextAnchor.MiddleCenter, Color.red, false);

                //玩家數值更新(沒有更新成功，還是會拿舊值出來)
                playerSystem.OnGetPlayerProfileResponse += onGetPlayerProfileResponse;
                playerSystem.SendGetPlayerProfile();

                //玩家道具數量更新
                ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.ConsumeItem).ShouldRefresh = true;

                ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.PlayerCars).ShouldRefresh = true;

                //商品剩餘次數更新
                ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.StoreInfo).ShouldRefresh = true;

                ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.SaleBuff).ShouldRefresh = true;

                // Adds the quantity just bought to the local count; e.g. with SelectIndex 0,
                // IsOwnCount 2 and Items[0].ItemCount 1 the count becomes 3, while SelectIndex 2
                // adds the first item count of ProductProfileCountSelectAry[1].
                if (SelectIndex == 0)
                {
                    //個數僅更新客戶端數量
                    selectingProduct.IsOwnCount += selectingProduct.Items[0].ItemCount;
                }
                else
                {
                    //個數僅更新客戶端數量
                    selectingProduct.IsOwnCount += selectingProduct.productProfileCount.ProductProfileCountSelectAry[SelectIndex - 1].Items[0].ItemCount;
                }

                // Rewrites the owned label in the same format as onSelectProduct so it shows the
                // new client-side count.
                productInfo.text = UIConfigMgr.Inst.GetText(UIConfigType.WorkshopConfig, "47") + " : " + selectingProduct.IsOwnCount;

            }
            else if (errorCode == "1060520")
            {
                PopMsgUIHandler.Inst.Show(
                      UIConfigMgr.Inst.GetText(UIConfigType.WorkshopConfig, "44")
                    , null, TextAnchor.MiddleCenter, null
                    , null, BtnBGColor.Red, null, true, "app_check"
                    , null, BtnBGColor.Green, null, true, "app_check"
                    , false, null, 0f, true, null
                    , CommonMsgPopUIHandler.InputText.None, InputField.ContentType.Standard, 10, string.Empty, null, null
                    , null, TextAnchor.MiddleCenter, null, false);
            }
            else
            {
                // Reached for any failure whose code is not the one handled just above.
                PopMsgUIHandler.Inst.Show(PopMsgUIHandler.PopType.NoBtnMsg
                     , UIConfigMgr.Inst.LocalMsgConfig.GetText(15.ToString())
                    , null, null, 0);

            }
            // Checked after every outcome, including success: an error text containing "already
            // own" triggers a player profile update.
            if (errorCode.Contains("already own"))
            {
                UpdatePlayerProfile();
            }
        }

        #region [Buy Window]
        public void OnClick_BuyWindow()
        {
            SetBuyInfo(SelectIndex);
            _buyWindow.Show();
        }
        /// <summary>
        /// Builds one title per purchasable option, in SelectIndex order: the base product's first
        /// item count, then one per select-array entry; a null array leaves only the base option.
        /// E.g. a base count of 1 and entries of 7 and 30 give "1", "7", "30".
        /// </summary>
        public void OnClick_SelectDays()
        {
            int count = (selectingProduct.productProfileCount.ProductProfileCountSelectAry != null) ? selectingProduct.productProfileCount.ProductProfileCountSelectAry.Length : 0;
            string[] titleOptions = new string[count + 1];
            titleOptions[0] = selectingProduct.Items[0].ItemCount.ToString();
            for (int i = 1; i < titleOptions.Length; i++)
            {
                titleOptions[i] = selectingProduct.productProfileCount.ProductProfileCountSelectAry[i - 1].Items[0].ItemCount.ToString();
            }
            SelectListUIHandler select = ISingletonMono<ArkUIMgr>.Inst.GetUIComponent<SelectListUIHandler>(UI.SelectList);
            // The list opens with the current SelectIndex preselected and reports the picked index
            // back through SetBuyInfo.
            select.Setup(UIConfigType.WorkshopConfig, "48", titleOptions, SelectIndex, SetBuyInfo);
            ISingletonMono<ArkUIMgr>.Inst.Show(UI.SelectList, UI.PropsStore, false);
        }
        /// <summary>
        /// Pushes the chosen option's price, quantity and confirm data to the buy and confirm
        /// panels; for n &gt; 0, the array entry's ID is passed as both IDs to the confirm panel.
        /// </summary>
        public void SetBuyInfo(int index)
        {
            SelectIndex = index;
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
                buyConfirmUI.SetBuyInfo(selectingProduct.productProfileCount.ProductProfileCountSelectAry[SelectIndex - 1].ID
              , selectingProduct.productProfileCount.ProductProfileCountSelectAry[SelectIndex - 1].ID, string.Empty, ItemType.Buff
              , selectingProduct.productProfileCount.ProductProfileCountSelectAry[SelectIndex - 1], string.Empty, string.Empty
              , StoreItemConfirmInfoUI.BuyStoreType.Prop
                , string.Empty
               , UIConfigMgr.Inst.GetText(UIConfigType.WorkshopConfig, "21"));//這邊帶入出售者資訊
            }
            // The owned count passed here is always the product's total, whichever option is
            // chosen.
            _bufferBuyUIHandler.UpdateOwnCont(selectingProduct.IsOwnCount);
        }
        /// <summary>
        /// Fills the confirm panel with the base product; besides index 0 it also runs each time
        /// the buy window hides.
        /// </summary>
        private void SetOneItemBuyInfo()
        {
            buyConfirmUI.SetBuyInfo(selectingProductID, selectingProductUI.ItemID, string.Empty, ItemType.Buff
           , selectingProduct, string.Empty, string.Empty
            , StoreItemConfirmInfoUI.BuyStoreType.Prop
            , string.Empty
          , UIConfigMgr.Inst.GetText(UIConfigType.WorkshopConfig, "21"));//這邊帶入出售者資訊
        }
        #endregion

        /// <summary>
        /// Unsubscribes first so each subscription made in onAfterBuy handles exactly one response.
        /// </summary>
        private void onGetPlayerProfileResponse(bool success, bool isActive, PlayerProfile data)
        {
            playerSystem.OnGetPlayerProfileResponse -= onGetPlayerProfileResponse;
            if (success)
            {
                // A successful fetch marks the player profile timer as current so it is not
                // requested again right away.
                ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.PlayerProfile).ShouldRefresh = false;
            }
            else
            {
                Debug.Log("取得玩家資訊錯誤");
            }
        }

        #region [override]

        /// <summary>
        /// Names, icons and the info popup title for this store are all read from the item config.
        /// </summary>
        protected override BaseUIConfigHandler configHandler()
        {
            return UIConfigMgr.Inst.ItemConfig;
        }
        protected override void changePreviewItem(string id)
        {

        }

        #region [On Show/Hide]

        /// <summary>
        /// Hides the VIP elements, puts both buttons at the default position and leaves only the
        /// buy-window button visible.
        /// </summary>
        protected override void onshowWindow()
        {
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
            btnbtnShowItemInfoAction = () =>
            {
                OnBtnInfo();
            };
            _btnShowItemInfo.onClick.AddListener(btnbtnShowItemInfoAction);

            _btnShowSelectList.onClick.AddListener(OnClick_SelectDays);//sell windiow can select
            // Paired with the removal in onHideWindow so repeated shows do not stack this handler.
            _buyWindow.OnAfterHide += SetOneItemBuyInfo;
            _btnOnShowBuyPanel.onClick.AddListener(OnClick_BuyWindow);//sell windiow can select
        }
        /// <summary>
        /// Clears the product texts and icon, restores the confirm button and removes the listeners
        /// attached in onshowWindowAddFun.
        /// </summary>
        protected override void onHideWindow()
        {
            ViewImg.enabled = false;
            productText.text = string.Empty;
            productInfo.text = string.Empty;
            productHint.text = string.Empty;

            ConfirmBtnObj.SetActive(true);
            BuyWindowBtnObj.SetActive(false);
            // RemoveAllListeners drops every listener on these buttons, including any not attached
            // by this class.
            _btnShowItemInfo.onClick.RemoveAllListeners();
            _btnShowSelectList.onClick.RemoveAllListeners();

            _buyWindow.OnAfterHide -= SetOneItemBuyInfo;
            _btnOnShowBuyPanel.onClick.RemoveAllListeners();
        }

        #endregion

        #region [Button Click]

        /// <summary>
        /// Shows the selected item's description with its name as title; extra text comes from the
        /// key of the item ID plus "_mod" and is shown in red.
        /// </summary>
        public void OnBtnInfo()
        {
            PopMsgUIHandler.Inst.Show(
               UIConfigMgr.Inst.ItemInfoConfig.GetText(selectingProductUI.ItemID)
                , configHandler().GetName(selectingProductUI.ItemID)
               , TextAnchor.MiddleCenter, null
               , null, BtnBGColor.Red, null, true, "app_check"
               , UIConfigMgr.Inst.GetText_Confirm, BtnBGColor.Green, () => { }, true, "app_check"
               , false, null, 0f, false, null
               , CommonMsgPopUIHandler.InputText.None, InputField.ContentType.Standard, 10, string.Empty, null, null
               , UIConfigMgr.Inst.ItemInfoConfig.GetText(selectingProductUI.ItemID + "_mod"), TextAnchor.MiddleCenter, Color.red, false
               );
        }
        #endregion

        #endregion
    }
}
