/*
 * Drives the buy panel for one store item. A caller feeds it product data through SetBuyInfo,
 * which fills the price texts, and SetStatus, which picks which of the bought, equipped, locked or
 * buy-button objects is visible. Pressing the buy button opens a prompt offering two currencies.
 * OnBuy then checks the account and balance and asks again, after which the matching Send method
 * shows a waiting overlay, subscribes a one-shot response handler and sends the request through
 * its own StoreSystem or the IAP manager. That handler unsubscribes itself, hides the overlay,
 * updates balances on success and reports through OnAfterBuyAction.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ValriZo;
using UnityEngine.Events;

namespace VeldaNo
{
    public class CarStoreItemConfirmInfoUI : MonoBehaviour
    {
        #region field
        public bool IsReturnMoney = false;
        public bool IsReturnInventory = false;
        public bool UseItemAfterBuy = false;
        [SerializeField]
        GameObject isBoughtUI;
        [SerializeField]
        GameObject isChangeItem;
        [SerializeField]
        GameObject isOwnItem;
        [SerializeField]
        GameObject isEquipUI;
        [SerializeField]
        GameObject isLockUI;
        [SerializeField]
        Button buyConfirmBtn;
        /// <summary>
        /// Kept in a field so the same delegate instance is the one registered on buyConfirmBtn in
        /// init.
        /// </summary>
        private UnityAction onBuyConfirmAction;
        public enum State {
            None = 0,
            NotOwn = 1,
            Own = 2,
            Equip = 3,
            Lock = 4
        }
        private enum BuyItemType {
            HaveOwner = 0,
            Have = 1
        }
        /// <summary>
        /// Last state passed to changeState, which is the only place it is written.
        /// </summary>
        public State state = State.None;
        string currentProductId = string.Empty;
        string currentItemId = string.Empty;
        string currentItemName = string.Empty;
        string currentItemOwner = string.Empty;
        string currentCarPaint = string.Empty;
        StoreSystem storeSystem;
        [SerializeField]
        ProductProfile curProductProfile;
        /// <summary>
        /// Handle returned by WaitingUIHandler.Show in each Send method and handed back to Hide in
        /// the response handlers; it stays -1 until the first send.
        /// </summary>
        int waitingID = -1;
        string Title= string.Empty;
        string BtnLtext = string.Empty;
        string BtnRtext = string.Empty;
        List<Text> allPriceTexts = new List<Text>();
        #endregion
        #region unityEvents
        private void Awake()
        {
            // Created in Awake so the instance exists before Start and before any send; OnDestroy
            // clears its callbacks and drops the reference.
            storeSystem = new StoreSystem();
        }
        void Start()
        {
            init();
        }
        private void OnDestroy()
        {
            storeSystem.ClearAllCallback();
            storeSystem = null;
        }
        #endregion
        #region public
        /// <summary>
        /// Stores everything a later buy request needs; owner, paint and title default to empty
        /// strings. The price texts are refreshed only when a profile is given, so passing null
        /// leaves the previous texts on screen while curProductProfile becomes null.
        /// </summary>
        public void SetBuyInfo( string productId,string itemId,string name,ProductProfile productProfile,string owner ="", string paint="",string title="")
        {
            currentProductId = productId;
            currentItemId = itemId;
            currentItemName = name;
            curProductProfile = productProfile;
            currentItemOwner = owner;
            currentCarPaint = paint;
            Title = title;
            if (productProfile != null)
            {
                setPrice(productProfile);
            }
        }
        /// <summary>
        /// One currency's set of price labels, matched to a product by Category. Toggle shows or
        /// hides all three labels together, while the container chosen by SwitchDiscount decides
        /// whether the plain or the original-plus-discount layout is seen.
        /// </summary>
        [Serializable]
        public class valueUI
        {
            public ProductProfile.PriceType Category; //價錢 0:第一種錢 1:第二種錢 2:第三種錢 ....會有新幣種

            public Text NormalPriceText;     //原價
            public Text OriginPriceText;    //有打折的原價
            public Text DiscountPriceText;  //打折價
            public void Toggle(bool active)
            {
                NormalPriceText.gameObject.SetActive(active);
                OriginPriceText.gameObject.SetActive(active);
                DiscountPriceText.gameObject.SetActive(active);
            }
        }
        [SerializeField]
        GameObject showPriceUI;

        [SerializeField]
        GameObject normalPriceContainer;
        [SerializeField]
        GameObject discountPriceContainer;

        [SerializeField]
        GameObject normalPriceContainer2;
        [SerializeField]
        GameObject discountPriceContainer2;
        /// <summary>
        /// Label sets for the product's first and second price; setPrice walks both arrays with the
        /// same index, so value2Items must have at least as many entries as valueItems.
        /// </summary>
        public valueUI[] valueItems;
        public valueUI[] value2Items;

        private void setPrice(ProductProfile data)
        {
            // 第一種錢 
            for (int i = 0; i < valueItems.Length; i++)
            {
                // Each set whose Category equals PriceCategory gets Price and Sale written and is
                // shown, and every other set is hidden. Example: PriceCategory Diamond with sets
                // [SDCoin, Diamond] shows index 1 and hides index 0. The second check does the
                // same for PriceCategory2, writing Price2 and Sale2 into value2Items at the same
                // index.
                if (data.PriceCategory == valueItems[i].Category)
                {
                    valueItems[i].NormalPriceText.text = data.Price.ToString();
                    valueItems[i].OriginPriceText.text = data.Price.ToString();
                    valueItems[i].DiscountPriceText.text = data.Sale.ToString();
                    valueItems[i].Toggle(true);
                }
                else
                {
                    valueItems[i].Toggle(false);
                }
                // 第二種錢 
                if (data.PriceCategory2 == valueItems[i].Category)
                {
                    value2Items[i].NormalPriceText.text = data.Price2.ToString();
                    value2Items[i].OriginPriceText.text = data.Price2.ToString();
                    value2Items[i].DiscountPriceText.text = data.Sale2.ToString();
                    value2Items[i].Toggle(true);
                }
                else
                {
                    value2Items[i].Toggle(false);
                }
            }
            // 切換顯示
            SwitchDiscount(data.Discount != 100 ? true : false);
            // Each discount is compared with 100. Any other value, such as 80, shows the discount
            // container holding original and sale price, while exactly 100 shows the plain price;
            // Discount drives the first price's containers and Discount2 the second's.
            SwitchDiscount2(data.Discount2 != 100 ? true : false);
        }
        /// <summary>
        /// The two containers are always set opposite each other, so exactly one layout for the
        /// first price is visible.
        /// </summary>
        private void SwitchDiscount(bool isDiscount)
        {
            if (isDiscount)
            {
                normalPriceContainer.SetActive(false);
                discountPriceContainer.SetActive(true);
            }
            else
            {
                normalPriceContainer.SetActive(true);
                discountPriceContainer.SetActive(false);
            }
        }
        /// <summary>
        /// Same switch as SwitchDiscount, applied to the second price's containers.
        /// </summary>
        private void SwitchDiscount2(bool isDiscount)
        {
            if (isDiscount)
            {
                normalPriceContainer2.SetActive(false);
                discountPriceContainer2.SetActive(true);
            }
            else
            {
                normalPriceContainer2.SetActive(true);
                discountPriceContainer2.SetActive(false);
            }
        }
        /// <summary>
        /// Changes only the paint sent with the next request; unlike SetBuyInfo it does not touch
        /// the price texts.
        /// </summary>
        public void SetBuyItemPaint(string paint)
        {
            currentCarPaint = paint;
        }
        /// <summary>
        /// Changes only the owner sent with the next request; the price texts are left as they are.
        /// </summary>
        public void SetButItemOwner(string owner)
        {
            currentItemOwner = owner;
        }
        /// <summary>
        /// Public entry to changeState; forceActiveShowPriceUI is never passed from here, so it
        /// keeps its false default.
        /// </summary>
        public void SetStatus(State state)
        {
            changeState(state);
        }

        /// <summary>
        /// The response handler is added just before the request and removes itself in
        /// onBuyItemResponse, so each send gets one registration. Differs from DiamondSend only in
        /// passing false as the seventh argument and charging Sale instead of Sale2.
        /// </summary>
        void SDSend()
        {
            waitingID = ISingletonMonoDynamic<WaitingUIHandler>.Inst.Show("購買", ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.SendCmdWaitingUIDuration);
            storeSystem.OnBuyItemResponse += onBuyItemResponse;
            storeSystem.SendBuyItem(currentProductId, currentItemOwner, currentCarPaint, true, true,true, false, curProductProfile.Sale);
        }

        void DiamondSend()
        {
            waitingID = ISingletonMonoDynamic<WaitingUIHandler>.Inst.Show("購買", ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.SendCmdWaitingUIDuration);
            storeSystem.OnBuyItemResponse += onBuyItemResponse;
            storeSystem.SendBuyItem(currentProductId, currentItemOwner, currentCarPaint, true, true, true, true, curProductProfile.Sale2);
        }

        /// <summary>
        /// Reached from OnBuy's DDCoin branch after the DD_coin balance check; sends the first
        /// price's Sale value.
        /// </summary>
        void DDCoinSend()
        {
            waitingID = ISingletonMonoDynamic<WaitingUIHandler>.Inst.Show("購買", ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.SendCmdWaitingUIDuration);
            storeSystem.OnBuyItemResponse += onBuyItemResponse;
            storeSystem.SendBuyItem(currentProductId, currentItemOwner, currentCarPaint, true, true, true, false, curProductProfile.Sale);
        }

        /// <summary>
        /// Paid purchases go through IAPMgr instead of StoreSystem, keyed by the profile's
        /// IAPProductID and using their own waiting duration; OnIAPBuyFinished unsubscribes itself
        /// when the purchase ends.
        /// </summary>
        void CashSend()
        {
            waitingID = ISingletonMonoDynamic<WaitingUIHandler>.Inst.Show("金流支付購買", ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.IAPBuyWaitingUIDuaration);
            ISingletonMonoDynamic<IAPMgr>.Inst.OnBuyFinished += OnIAPBuyFinished;
            ISingletonMonoDynamic<IAPMgr>.Inst.Buy(curProductProfile.IAPProductID);
        }
        [SerializeField]
        MsgPopUIHandler MsgPopUIHandler;
        /// <summary>
        /// Called from Start, so the button listener exists only once Start has run; the lambda
        /// logs account, item, price category and IAP state before opening the currency prompt.
        /// </summary>
        void init()
        {
            onBuyConfirmAction = () =>
            {
                Debug.LogFormat("AA:{0},II:{1},PC:{2},IAPINIT:{3}", ISingletonMonoDynamic<GameManager>.Inst.IsActiveAcc, currentItemId, curProductProfile.PriceCategory, ISingletonMonoDynamic<IAPMgr>.Inst.IsInit);
                OnAsk();
            };
            buyConfirmBtn.onClick.AddListener(onBuyConfirmAction);
        }
        /// <summary>
        /// Shows a two-button prompt. The first button's label is formatted with Sale and calls
        /// OnBuy with SDCoin, the second's with Sale2 and calls OnBuy with Diamond; the body text
        /// is formatted with an empty string argument.
        /// </summary>
        void OnAsk()
        {
            MsgPopUIHandler.Show(Title, Color.white, string.Format(ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.WorkshopConfig, "28"),string.Empty) , TextAnchor.MiddleCenter,
                string.Format(ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.WorkshopConfig, "27"), curProductProfile.Sale), ()=> {
                OnBuy(ProductProfile.PriceType.SDCoin);
                    }, true,
                        string.Format(ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.WorkshopConfig, "26"), curProductProfile.Sale2),()=> {
                OnBuy(ProductProfile.PriceType.Diamond);
                    }, true
                );
        }

        /// <summary>
        /// Nothing is sent here directly. An inactive account only gets a message, and an empty
        /// currentItemId makes the call do nothing. Otherwise the chosen currency's balance is
        /// compared with its sale value before a confirm prompt whose confirm button calls the Send
        /// method. Example: SDCoin 500 with Sale 300 passes and shows the confirm, while SDCoin 200
        /// shows the not-enough message; a balance equal to the price passes because the test is
        /// &gt;=.
        /// </summary>
        void OnBuy(ProductProfile.PriceType priceType)
        {
            if (ISingletonMonoDynamic<GameManager>.Inst.IsActiveAcc == false)
            {
                ISingletonMono<PopMsgUIHandler>.Inst.Show(PopMsgUIHandler.PopType.NoBtnMsg, ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText(19.ToString()), null, null, 0);
            }
            else if (!string.IsNullOrEmpty(currentItemId))
            {
                //要先判斷是否使用sdcoin 還是 ic購買 還是用禮物卡購買
                switch (priceType)
                {
                    //使用sdcoin
                    case ProductProfile.PriceType.SDCoin:
                        if (ISingleton<DataMgr>.Inst.PlayerProfile.SDCoin >= curProductProfile.Sale)
                        {
                            //詢問是否要使用指定sdcoin 購買			
                            ISingletonMono<PopMsgUIHandler>.Inst.Show(string.Format(ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.WorkshopConfig, "30"), curProductProfile.Sale), null, TextAnchor.MiddleCenter, null, ISingleton<UIConfigMgr>.Inst.GetText_Cancel, BtnBGColor.Red, null, true, "app_check", ISingleton<UIConfigMgr>.Inst.GetText_Confirm, BtnBGColor.Green,
                                () =>
                                {
                                    SDSend();
                                }, true, "app_buy", false, null, 0, false, null, CommonMsgPopUIHandler.InputText.None, InputField.ContentType.Standard, 10, string.Empty, null, null, string.Format(ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.WorkshopConfig, "32"), currentItemName), TextAnchor.MiddleCenter, null, false
                                );
                        }
                        else
                        {
                            ISingletonMono<PopMsgUIHandler>.Inst.Show(PopMsgUIHandler.PopType.NoBtnMsg, ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText(16.ToString()), null, null, 0);
                        }
                        break;
                    // Diamond is checked against Sale2, the second price, which is also what
                    // DiamondSend charges.
                    case ProductProfile.PriceType.Diamond:
                        if (ISingleton<DataMgr>.Inst.PlayerProfile.Diamond >= curProductProfile.Sale2)
                        {   //詢問是否要使用指定Diamond 購買							
                            ISingletonMono<PopMsgUIHandler>.Inst.Show(string.Format(ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.WorkshopConfig, "29"), curProductProfile.Sale2), null, TextAnchor.MiddleCenter, null, ISingleton<UIConfigMgr>.Inst.GetText_Cancel, BtnBGColor.Red, null, true, "app_check", ISingleton<UIConfigMgr>.Inst.GetText_Confirm, 
                               BtnBGColor.Green , ()=> 
                                {
                                    DiamondSend();
                                }, true, "app_buy", false,null,0,false,null, CommonMsgPopUIHandler.InputText.None, InputField.ContentType.Standard, 10, string.Empty,null,null, string.Format(ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.WorkshopConfig, "32"), currentItemName), TextAnchor.MiddleCenter, null, false
                                );
                        }
                        else
                        {
                            ISingletonMono<PopMsgUIHandler>.Inst.Show_NotEnoughDiamond();
                        }
                        break;
                    //ddcoin購買
                    case ProductProfile.PriceType.DDCoin:
                        // Checks DD_coin against Sale, the first price; this confirm prompt shows
                        // Title as its text instead of a formatted price.
                        if (ISingleton<DataMgr>.Inst.PlayerProfile.DD_coin >= curProductProfile.Sale)
                        {
                            //詢問是否要使用指定ddcoin 購買			
                            ISingletonMono<PopMsgUIHandler>.Inst.Show(Title, null, TextAnchor.MiddleCenter, null, ISingleton<UIConfigMgr>.Inst.GetText_Cancel, BtnBGColor.Red, null, true, "app_check", ISingleton<UIConfigMgr>.Inst.GetText_Confirm,
                               BtnBGColor.Green, ()=> {
                                DDCoinSend();
                                    }, true, "app_buy", false, null, 0, false, null, CommonMsgPopUIHandler.InputText.None, InputField.ContentType.Standard, 10, string.Empty, null, null, null, TextAnchor.MiddleCenter, null, false
                                );
                        }
                        else
                        {
                            ISingletonMono<PopMsgUIHandler>.Inst.Show(PopMsgUIHandler.PopType.NoBtnMsg, ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText(17.ToString()), null, null, 0);
                        }
                        break;
                    // There is no balance check here; the only gate is that IAPMgr is initialized,
                    // and otherwise only an error is logged, with nothing shown to the player.
                    case ProductProfile.PriceType.Cash:
                        if (ISingletonMonoDynamic<IAPMgr>.Inst.IsInit)
                        {
                            ISingletonMono<PopMsgUIHandler>.Inst.Show(Title, null, TextAnchor.MiddleCenter, null, ISingleton<UIConfigMgr>.Inst.GetText_Cancel, BtnBGColor.Red, null, true, "app_check", ISingleton<UIConfigMgr>.Inst.GetText_Confirm,
                               BtnBGColor.Green, () => {
                                CashSend();
                                    }, true, "app_buy", false, null, 0, false, null, CommonMsgPopUIHandler.InputText.None, InputField.ContentType.Standard, 10, string.Empty, null, null, null, TextAnchor.MiddleCenter, null, false
                                );
                        }
                        else
                        {
                            Debug.LogError("IAP not init.");
                        }
                        break;
                }
            }
        }
        /// <summary>
        /// Each listed state sets all five objects, so the result does not depend on the previous
        /// state; NotOwn is the only state that shows the price panel and the buy button. An enum
        /// value outside the cases leaves the objects as they were but still updates state.
        /// </summary>
        void changeState(State state, bool forceActiveShowPriceUI = false)
        {
            this.state = state;
            switch (state)
            {
                //default
                case CarStoreItemConfirmInfoUI.State.None:
                    showPriceUI.SetActive(false);
                    isBoughtUI.SetActive(false);
                    isEquipUI.SetActive(false);
                    buyConfirmBtn.gameObject.SetActive(false);
                    isLockUI.SetActive(false);
                    break;
                //not own now
                case CarStoreItemConfirmInfoUI.State.NotOwn:
                    showPriceUI.SetActive(true);
                    isBoughtUI.SetActive(false);
                    isEquipUI.SetActive(false);
                    buyConfirmBtn.gameObject.SetActive(true);
                    isLockUI.SetActive(false);
                    break;
                //already own this item
                case CarStoreItemConfirmInfoUI.State.Own:
                    showPriceUI.SetActive(false);
                    isBoughtUI.SetActive(true);
                    isEquipUI.SetActive(false);
                    buyConfirmBtn.gameObject.SetActive(false);
                    isLockUI.SetActive(false);
                    break;
                case CarStoreItemConfirmInfoUI.State.Equip:
                    showPriceUI.SetActive(false);
                    isBoughtUI.SetActive(false);
                    isEquipUI.SetActive(true);
                    buyConfirmBtn.gameObject.SetActive(false);
                    isLockUI.SetActive(false);
                    break;
                //special item (need other condition to get this item, user can't bought this item in store)
                case CarStoreItemConfirmInfoUI.State.Lock:

                    showPriceUI.SetActive(false);
                    isBoughtUI.SetActive(false);
                    isEquipUI.SetActive(false);
                    buyConfirmBtn.gameObject.SetActive(false);
                    isLockUI.SetActive(true);
                    break;
            }
            //貼紙有購買按鈕但不需要顯示價格
            if (forceActiveShowPriceUI && this.state == CarStoreItemConfirmInfoUI.State.NotOwn)
            {
                // Applied after the switch, so it can only re-show the price panel in NotOwn; in
                // every other state the flag has no effect.
                showPriceUI.SetActive(true);
            }
        }
        //網球拍有一個購買UI有兩個按鈕 一個購買另一個切換 要動態更換他們
        public void ChagneBoughtItemObj(bool isChagneState = true)
        {
            // Both candidates are hidden first and then isBoughtUI is repointed; the chosen object
            // appears only on the next changeState to Own, and an object referenced before this
            // call is not hidden here unless it was one of the two.
            isChangeItem.SetActive(false);
            isOwnItem.SetActive(false);
            if (isChagneState)
            {
                isBoughtUI = isChangeItem;
            }
            else
            {
                isBoughtUI = isOwnItem;
            }
        }
        //buyItem event
        private void onBuyItemResponse(bool isSuccess, int sdCoin, int diamond,int DDCoin, List<string> inventory, string errorCode)
        {
            // Unsubscribing first makes this a one-shot handler per send. On success the returned
            // balances overwrite the local profile for all three currencies and listeners get an
            // empty error code. On failure the balances are untouched and the error code is
            // forwarded. The inventory list is not read.
            storeSystem.OnBuyItemResponse -= onBuyItemResponse;
            ISingletonMonoDynamic<WaitingUIHandler>.Inst.Hide(waitingID);
            if (isSuccess)
            {
                ISingleton<DataMgr>.Inst.PlayerProfile.SDCoin = sdCoin;
                ISingleton<DataMgr>.Inst.PlayerProfile.Diamond = diamond;
                ISingleton<DataMgr>.Inst.PlayerProfile.DD_coin = DDCoin;
                if (OnAfterBuyAction != null) { OnAfterBuyAction(isSuccess, string.Empty); }
            }
            else
            {
                if (OnAfterBuyAction != null) { OnAfterBuyAction(isSuccess, errorCode); }
            }
        }

        /// <summary>
        /// Raised once per finished purchase with a success flag and an error code; the code is
        /// empty on every success and on every IAP result.
        /// </summary>
        public event Action<bool, string> OnAfterBuyAction;

        private void OnIAPBuyFinished(bool isSuccess, IAPStatus status)
        {
            // Like the store path, this unsubscribes before anything else; the IAPStatus is not
            // forwarded, only the success flag.
            ISingletonMonoDynamic<IAPMgr>.Inst.OnBuyFinished -= OnIAPBuyFinished;
            ISingletonMonoDynamic<WaitingUIHandler>.Inst.Hide(waitingID);
            if (OnAfterBuyAction != null) { OnAfterBuyAction(isSuccess,string.Empty); }
        }
        #endregion
    }
}
