/*
 * Runs the VIP tab of the store. On show it swaps in the VIP-specific groups and moves the confirm
 * button, and on hide it restores them. It keeps the VIP expiry text current. Selecting a product
 * fills the inherited buyConfirmUI with a price-type label and builds the VIP title and
 * description from DataMgr's VIPInfoData. After a successful purchase it requests the profile,
 * marks all data timers for refresh and opens a pop message.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using ValriZo;
using TMPro;

namespace VeldaNo
{
    public class VIPStoreUIHandler : IBaseStoreUIHandler
    {
        /// <summary>
        /// Created in Start and used only for the post-purchase profile request; its callbacks are
        /// cleared in OnDestroy.
        /// </summary>
        PlayerSystem playerSystem;
        /// <summary>
        /// VIP到期時間文字
        /// </summary>
        [SerializeField]
        private Text VIPTime;

        /// <summary>
        /// VIP按鈕群組
        /// </summary>
        [SerializeField]
        private GameObject VIPBtn;

        /// <summary>
        /// VIP物件群組
        /// </summary>
        [SerializeField]
        private GameObject VIPObj;
        /// <summary>
        /// VIP6文字01
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI VIPText01;

        /// <summary>
        /// VIP介紹文字
        /// </summary>
        [SerializeField]
        private Text VIPText;

        /// <summary>
        /// 商品詳細資訊
        /// </summary>
        [SerializeField]
        private GameObject ProductInfoObj;
        /// <summary>
        /// ViP文字群組
        /// </summary>
        [SerializeField]
        private GameObject VIPTextObj;

        /// <summary>
        /// VIP Title
        /// </summary>
        [SerializeField]
        private Text VIPTitleText1;
        /// <summary>
        /// VIP Title 2
        /// </summary>
        [SerializeField]
        private Text VIPTitleText2;

        /// <summary>
        /// 確認購買群組物件
        /// </summary>
        [SerializeField]
        private GameObject ConfirmInfo;
        /// <summary>
        /// 確認購買按鈕
        /// </summary>
        [SerializeField]
        private GameObject ConfirmBtnObj;

        /// <summary>
        /// 確認購買按鈕_在VIP畫面的位置設定
        /// </summary>
        [SerializeField]
        private Vector3 ConfirmBtnVIPPos;
        /// <summary>
        /// 確認購買按鈕_預設位置設定
        /// </summary>
        [SerializeField]
        private Vector3 ConfirmBtnDefaultPos;
        private void Start()
        {
            playerSystem = new PlayerSystem();
        }

        /// <summary>
        /// Both systems have their callbacks cleared and are dropped after itemHintHandler reports
        /// its view log.
        /// </summary>
        private void OnDestroy()
        {
            itemHintHandler.CheckViewLogReply();
            storeSystem.ClearAllCallback();
            storeSystem = null;
            playerSystem.ClearAllCallback();
            playerSystem = null;
        }

        /// <summary>
        /// The selection is deferred to the end of the frame by the coroutine.
        /// </summary>
        public override void updateUI()
        {
            StartCoroutine(CR_updateui());
        }

        private IEnumerator CR_updateui()
        {
            yield return new WaitForEndOfFrame();
            // A pending store shortcut selects its item ID, or the first product when the ID is
            // empty. IsSwitching is then reset, so later updates select the first product.
            if (ISingletonMonoDynamic<GameManager>.Inst.StoreShortcut.IsSwitching == true)
            {
                if (!string.IsNullOrEmpty(ISingletonMonoDynamic<GameManager>.Inst.StoreShortcut.ItemID))
                {
                    productUIList.SetAssignItem(ISingletonMonoDynamic<GameManager>.Inst.StoreShortcut.ItemID, false);
                }
                else {

                    productUIList.SetSelectFirst();

                }

                ISingletonMonoDynamic<GameManager>.Inst.StoreShortcut.IsSwitching = false;
            }
            else
            {
                productUIList.SetSelectFirst();
            }
        }

        /// <summary>
        /// 更新VIP到期時間
        /// </summary>
        private void UpdateVipTime()
        {
            VIPTime.gameObject.SetActive(true);

            //VIP已失效
            if ((ISingleton<DataMgr>.Inst).StoreInfo.VipTime <= 0)
            {
                VIPTime.text = ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.VipConfig, "38");
            }
            else
            {
                VIPTime.text = (ISingleton<DataMgr>.Inst).VIPInfoData.GetLeftTimeStr((ISingleton<DataMgr>.Inst).StoreInfo.VipTime);
            }
        }

        /// <summary>
        /// 設置文字
        /// </summary>
        private void SetText()
        {
            //顯示免費贈品
            if (selectingProduct.FreebieItems != null && selectingProduct.FreebieItems.Length > 0)
            {
                // Only the first freebie's count is shown; with no freebies, VIPText01 keeps its
                // previous text.
                VIPText01.text = string.Format(ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.VipConfig, "1"), selectingProduct.FreebieItems[0].ItemCount);
            }

            //設置VIP文字_會員優惠 :
            string VIPDesc = string.Empty;
            // Config texts 2, 3, 4, 6 and 7 are joined, each ending in a newline; text 5 is used
            // as the title format below.
            VIPDesc = VIPDesc + (ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.VipConfig, "2")) + "\n";
            VIPDesc = VIPDesc + (ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.VipConfig, "3")) + "\n";
            VIPDesc = VIPDesc + (ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.VipConfig, "4")) + "\n";
            VIPDesc = VIPDesc + (ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.VipConfig, "6")) + "\n";
            VIPDesc = VIPDesc + (ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.VipConfig, "7")) + "\n";
            VIPText.text = VIPDesc;


            // Level 0 hides the title group. Otherwise the discount lists are read at Lv - 1, so
            // level 1 uses the first entry. English shows 100 minus the value, and other languages
            // show the value / 10: 90 becomes 10 or 9.
            if ((ISingleton<DataMgr>.Inst).VIPInfoData.Lv == 0)
            {
                VIPTextObj.SetActive(false);
            }
            else
            {
                VIPTextObj.SetActive(true);
                VIPTitleText1.text = "VIP" + (ISingleton<DataMgr>.Inst).VIPInfoData.Lv;
                switch (ISingletonMonoDynamic<GameManager>.Inst.CurLanguage)
                {
                    case Language.en:
                        VIPTitleText2.text = string.Format(ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.VipConfig, "5"), ISingleton<DataMgr>.Inst.VIPInfoData.Lv,
                            100 - ISingleton<DataMgr>.Inst.VIPInfoData.SdDiscountList[ISingleton<DataMgr>.Inst.VIPInfoData.Lv - 1],
                            100 - ISingleton<DataMgr>.Inst.VIPInfoData.DiamondDiscountList[ISingleton<DataMgr>.Inst.VIPInfoData.Lv - 1]);
                        break;
                    default:
                        VIPTitleText2.text = string.Format(ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.VipConfig, "5"), ISingleton<DataMgr>.Inst.VIPInfoData.Lv,
                            ISingleton<DataMgr>.Inst.VIPInfoData.SdDiscountList[ISingleton<DataMgr>.Inst.VIPInfoData.Lv - 1] / 10f,
                            ISingleton<DataMgr>.Inst.VIPInfoData.DiamondDiscountList[ISingleton<DataMgr>.Inst.VIPInfoData.Lv - 1] / 10f);
                        break;
                }
            }
        }

        //--------------------------------------------------------------

        public override void onSelectProduct(string selectingId, ProductProfile product, IBaseItemUI productUI)
        {
            // The button label depends on the price type, using workshop texts 29, 30 and 31
            // filled with Sale. Any other price type leaves the label empty.
            selectingProductID = selectingId;
            selectingProduct = product;
            selectingProductUI = productUI;

            buyConfirmUI.SetStatus(StoreItemConfirmInfoUI.State.NotOwn);
            string BtnName = string.Empty;
            switch (product.PriceCategory)
            {
                case ProductProfile.PriceType.Diamond:
                    BtnName = string.Format(ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.WorkshopConfig, "29"), product.Sale);
                    break;
                case ProductProfile.PriceType.SDCoin:
                    BtnName = string.Format(ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.WorkshopConfig, "30"), product.Sale);
                    break;
                case ProductProfile.PriceType.DDCoin:
                    BtnName = string.Format(ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.WorkshopConfig, "31"), product.Sale);
                    break;
            }

            buyConfirmUI.SetBuyInfo(selectingProductID, selectingProductUI.ItemID, selectingProductUI.ItemName, ItemType.VIP,
                selectingProduct, string.Empty, string.Empty, StoreItemConfirmInfoUI.BuyStoreType.VIP, BtnName, string.Format(ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.WorkshopConfig, "32"), selectingProductUI.ItemName));
            buyConfirmUI.ToggleUI(true, false);
            itemHintHandler.TriggerHint(productUI);

            SetText();

        }

        /// <summary>
        /// 完成交易後回調
        /// </summary>
        //------------------ override function----------------------------
        public override void onAfterBuy(bool isSuccess, string errorCode)
        {
            // On success, UpdateVipTime runs right away with the StoreInfo already held, not with
            // the profile reply. Error code 1060522 gets its own two-button pop-up, and any other
            // failure shows message 15.
            if (isSuccess)
            {
                ISingletonMono<PopMsgUIHandler>.Inst.Show(PopMsgUIHandler.PopType.NoBtnMsg, ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText((14).ToString()));
                playerSystem.OnGetPlayerProfileResponse += onGetPlayerProfileResponse;
                playerSystem.SendGetPlayerProfile();
                UpdateVipTime();

                ISingletonMono<DataTimerMgr>.Inst.SetAllTimerShouldRefresh();
            }
            else if (errorCode == "1060522")
            {
                ISingletonMono<PopMsgUIHandler>.Inst.Show(ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.WorkshopConfig, "44"), null, TextAnchor.MiddleCenter, null, null, BtnBGColor.Red, null, true, "app_check", null, BtnBGColor.Green, null, true, "app_check", false);
            }
            else
            {
                ISingletonMono<PopMsgUIHandler>.Inst.Show(PopMsgUIHandler.PopType.NoBtnMsg, ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText((15).ToString()));
            }

            // Checked independently of the branches above, so an "already own" error both shows
            // its pop-up and refreshes the profile.
            if (errorCode.Contains("already own"))
            {
                UpdatePlayerProfile();
            }
        }

        //--------------------------------------------------------------
        //取得玩家資訊回調
        private void onGetPlayerProfileResponse(bool success, bool isActive, PlayerProfile data)
        {
            // Unsubscribes first so each request is handled once; on success only the profile
            // timer flag is cleared.
            playerSystem.OnGetPlayerProfileResponse -= onGetPlayerProfileResponse;
            if (success)
            {
                ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.PlayerProfile).ShouldRefresh = false;
            }
            else
            {
                Debug.Log("取得玩家資訊錯誤");
            }
        }
        //--------------------------------------------------------------

        protected override BaseUIConfigHandler configHandler() { return ISingleton<UIConfigMgr>.Inst.VIPCardConfig; }
        protected override void changePreviewItem(string id) { /*目前沒有預覽物品*/}
        /// <summary>
        /// 顯示視窗行為
        /// </summary>
        protected override void onshowWindow()
        {

            // onHideWindow reverses each of these settings, so the two must be changed together.
            VIPBtn.SetActive(true);
            VIPObj.SetActive(true);

            //商品文字
            ProductInfoObj.SetActive(false);
            //購物車群組
            ConfirmInfo.SetActive(false);
            //購入按鈕位子
            ConfirmBtnObj.transform.localPosition = ConfirmBtnVIPPos;


            //設置VIP到期時間
            UpdateVipTime();
            // When the auto-refresh item has timed out and VIP is still active, every data timer
            // is marked for refresh before the StoreInfo timer is checked.
            if (ISingletonMono<DataTimerAutoRefreshItem>.Inst.IsTimeOut() && (ISingleton<DataMgr>.Inst).StoreInfo.VipTime > 0)
            {
                ISingletonMono<DataTimerMgr>.Inst.SetAllTimerShouldRefresh();
            }
            if (ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.StoreInfo).ShouldRefresh)
            {
                // onGetInfoResponse removes itself, so each request subscribes exactly once.
                storeSystem.OnGetInfoResponse += onGetInfoResponse;
                storeSystem.SendGetInfo();
            }
        }

        /// <summary>
        /// 關閉視窗行為
        /// </summary>
        protected override void onHideWindow()
        {
            VIPBtn.SetActive(false);
            VIPObj.SetActive(false);

            //商品文字
            ProductInfoObj.SetActive(true);
            //購物車群組
            ConfirmInfo.SetActive(true);
            //購入按鈕位子
            ConfirmBtnObj.transform.localPosition = ConfirmBtnDefaultPos;
        }


        /// <summary>
        /// 開啟VIP消耗進度介面
        /// </summary>
        public void OnConsumeProgress()
        {
            // The current UI name is passed along; the progress window's close button calls
            // BackPreUI.
            ISingletonMono<ArkUIMgr>.Inst.Show(UI.VIPConsumeProgress, ISingletonMono<ArkUIMgr>.Inst.CurUIName, true);
        }

        /// <summary>
        /// 商店資訊回覆
        /// </summary>
        /// <param name="success"></param>
        private void onGetInfoResponse(bool success)
        {
            // On success the StoreInfo timer flag is cleared, the inherited checkUIData runs, and
            // the expiry text is redrawn from the new data.
            storeSystem.OnGetInfoResponse -= onGetInfoResponse;
            if (success)
            {
                ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.StoreInfo).ShouldRefresh = false;
                checkUIData();
                UpdateVipTime();
            }
            else
            {
                Debug.Log("請求商城資訊失敗");
            }
        }
    }
}
