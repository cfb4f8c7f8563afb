/*
 * A store item's purchase panel: the caller loads product data with SetBuyInfo and the panel's
 * display state with SetStatus, and a click on a buy button runs one confirmation flow. That flow
 * checks login, the item id, the player's balance and the store type, then sends either a server
 * buy request through the panel's own StoreSystem or an in-app purchase through IAPMgr. Each send
 * shows a waiting overlay whose handle is kept in waitingID and subscribes a handler that removes
 * itself when the reply arrives. On completion the overlay is hidden and OnAfterBuyAction reports
 * the result. The current* fields and curProductProfile set by SetBuyInfo are read later, when the
 * button is clicked.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using ValriZo;

namespace VeldaNo
{
    public class StoreItemConfirmInfoUI : MonoBehaviour
    {
        /// <summary>
        /// Display states applied by changeState. Each named state turns on exactly one of the
        /// price, bought, equip or lock views, and None hides all of them along with the buy
        /// button.
        /// </summary>
        public enum State
        {
            None = 0,
            NotOwn,
            Own,  
            Equip,
            Lock,
        }
        /// <summary>
        /// Decides how a confirm click goes on once the funds check passes. None opens a popup that
        /// names the item, VIP opens a popup headed by Title, and Prop sends the request at once
        /// with no popup.
        /// </summary>
        public enum BuyStoreType
        {
            None=0,
            VIP,
            Prop,
        }
        //購買類型
        private enum BuyItemType
        {
            HaveOwner, 
            Have
        }

        /// <summary>
        /// Set only through SetBuyInfo, whose default is None, so a caller that leaves it out gets
        /// the popup that names the item.
        /// </summary>
        private BuyStoreType buyStoreType = BuyStoreType.None;
        public bool IsReturnMoney = false;
        public bool IsReturnInventory = false;
        public bool UseItemAfterBuy = false;
        /// <summary>
        /// Raised once for each finished purchase with the success flag. A failed store request
        /// passes the server error code; a successful store buy and every in-app result pass an
        /// empty string.
        /// </summary>
        public event Action<bool,string> OnAfterBuyAction;
        [SerializeField]
        private ArkPositionTween tween;

        [SerializeField]
        private GameObject showPriceUI;
        [SerializeField]
        private GameObject isBoughtUI;
        [SerializeField]
        private GameObject isChangeItem;
        [SerializeField]
        private GameObject isOwnItem;
        [SerializeField]
        private GameObject isEquipUI;
        [SerializeField]
        private GameObject isLockUI;

        [SerializeField]
        private UnityEngine.UI.Button buyConfirmBtn;
        [SerializeField]
        private UnityEngine.UI.Button buyConfirmBtnforbuff;


        [SerializeField]
        private Text sdCoinText;
        [SerializeField]
        private Text diamondText;
        [SerializeField]
        private Text ddCoinText;
        [SerializeField]
        private Text cashText;
        [SerializeField]
        private GameObject rmbIcon;
        [SerializeField]
        private GameObject usaIcon;
        /// <summary>
        /// Title is the popup heading for VIP purchases. UnderTextContext is shown under the
        /// message in every popup variant.
        /// </summary>
        private string Title = string.Empty;
        private string UnderTextContext = string.Empty;
        /// <summary>
        /// Built in init and added to both buy buttons, so either button runs the same checks.
        /// </summary>
        private UnityAction onBuyConfirmAction;
        private UnityAction onTweenFinished;

        public State state = State.None;
        private string currentProductId;
        private string currentItemId;
        private string currentItemName;
        private ItemType currentItemType;
        private string currentItemOwner;
        private string currentCarPaint;
        private StoreSystem storeSystem;
        [SerializeField]
        ProductProfile curProductProfile;
        /// <summary>
        /// Handle returned by WaitingUIHandler.Show and passed to Hide by the response handlers.
        /// Only the most recent request's handle is kept.
        /// </summary>
        private int waitingID;
        private void Awake()
        {
            // Each panel owns its own StoreSystem. It is created in Awake so it exists before any
            // method can send a request.
            storeSystem = new StoreSystem();
        }

        private void Start()
        {
            // init adds the button listeners and builds the list of price texts. ToggleUI(false)
            // then puts the panel at its tween's "From" view.
            init();

            ToggleUI(false, false);
        }

        private void OnDestroy()
        {
            storeSystem.ClearAllCallback();
            storeSystem = null;
        }

        /// <summary>
        /// Stores every argument and overwrites the previous item's values, including with the
        /// defaults when arguments are left out. It then fills the price text that matches
        /// PriceCategory with Sale and hides the others. A null profile leaves the price texts as
        /// they were. The hiding works on allPriceTexts, which init fills in Start, so the call is
        /// meant to come after Start.
        /// </summary>
        public void SetBuyInfo(string productId, string itemId, string name, ItemType type, ProductProfile productProfile,string owner="",string paint="",BuyStoreType buystoretype=BuyStoreType.None,string title="",string underTextContext="")
        {
   
            currentProductId = productId;
            currentItemId = itemId;
            currentItemName = name;
            currentItemType = type;
            curProductProfile = productProfile;
            currentItemOwner = owner;
            currentCarPaint = paint;
            buyStoreType = buystoretype;
            Title = title;
            UnderTextContext = underTextContext;
            if (productProfile != null)
            {
                switch (productProfile.PriceCategory)
                {
                    case ProductProfile.PriceType.SDCoin:
                        sdCoinText.text = productProfile.Sale.ToString();
                        showPriceText(sdCoinText);
                        break;
                    case ProductProfile.PriceType.Diamond:
                        diamondText.text = productProfile.Sale.ToString();
                        showPriceText(diamondText);
                        break;
                    case ProductProfile.PriceType.DDCoin:
                        ddCoinText.text = productProfile.Sale.ToString();
                        showPriceText(ddCoinText);
                        break;
                    // A cash price also shows the currency icon for the game's cash type.
                    case ProductProfile.PriceType.Cash:
                        cashText.text = productProfile.Sale.ToString();
                        showPriceText(cashText);
                        showPriceIcon();
                        break;
    
                }
            }
            
        }

        /// <summary>
        /// Changes only the paint sent with the next buy request and leaves the other item fields
        /// alone.
        /// </summary>
        public void SetBuyItemPaint(string paint)
        {
            currentCarPaint = paint;
        }

        /// <summary>
        /// Changes only the owner sent with the next buy request.
        /// </summary>
        public void SetButItemOwner(string owner)
        {
            currentItemOwner = owner;
        }

        /// <summary>
        /// Opening snaps the tween to its "To" view and closing snaps it to its "From" view. With
        /// no tween assigned, nothing moves.
        /// </summary>
        public void ToggleUI(bool open, bool useTween = false)
        {
            if (open)
            {
                if (useTween && state == State.NotOwn)
                {
                    if (tween)
                    {
                        tween.ResetViewToTo();
                    }
                }
                else
                {
                    if (tween)
                    {
                        tween.ResetViewToTo();
                    }
                }
            }
            else
            {
                    if (tween)
                    {
                        tween.ResetViewToFrom();
                    }
            }
        }

        /// <summary>
        /// Public entry to changeState, with forceActiveShowPriceUI left false.
        /// </summary>
        public void SetStatus(State state)
        {
            changeState(state);
        }



        /// <summary>
        /// Shows the waiting overlay, subscribes the response handler, then sends the current
        /// product, owner, paint and Sale. The handler is subscribed before the send, so a reply
        /// raised during the send call is still caught.
        /// </summary>
        private void SDSend()
        {
            waitingID = ISingletonMonoDynamic<WaitingUIHandler>.Inst.Show("購買", ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.SendCmdWaitingUIDuration);

            storeSystem.OnBuyItemResponse += onBuyItemResponse;
            storeSystem.SendBuyItem(currentProductId, currentItemOwner, currentCarPaint, true, true, true, false,curProductProfile.Sale);

        }
        /// <summary>
        /// Sends the same request as SDSend; the currency is not passed on its own, only Sale.
        /// </summary>
        private void DiamondSend()
        {
            waitingID = ISingletonMonoDynamic<WaitingUIHandler>.Inst.Show("購買", ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.SendCmdWaitingUIDuration);
            storeSystem.OnBuyItemResponse += onBuyItemResponse;
            storeSystem.SendBuyItem(currentProductId, currentItemOwner, currentCarPaint, true, true, true, false, curProductProfile.Sale);


        }
        private void DDCoinSend()
        {
            waitingID = ISingletonMonoDynamic<WaitingUIHandler>.Inst.Show("購買", ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.SendCmdWaitingUIDuration);
            storeSystem.OnBuyItemResponse += onBuyItemResponse;
            storeSystem.SendBuyItem(currentProductId, currentItemOwner, currentCarPaint, true, true, true, false, curProductProfile.Sale);

        }
        /// <summary>
        /// Uses the in-app purchase flow instead of StoreSystem. It subscribes OnIAPBuyFinished,
        /// which removes itself, buys the profile's IAPProductID, and uses the waiting-overlay
        /// duration set for in-app purchases.
        /// </summary>
        private void CashSend()
        {
            waitingID = ISingletonMonoDynamic<WaitingUIHandler>.Inst.Show("金流支付購買", ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.IAPBuyWaitingUIDuaration);
            ISingletonMonoDynamic<IAPMgr>.Inst.OnBuyFinished += OnIAPBuyFinished;
            ISingletonMonoDynamic<IAPMgr>.Inst.Buy(curProductProfile.IAPProductID);

        }

        /// <summary>
        /// Holds only the price texts assigned in the inspector, added by init. showPriceText
        /// toggles just these, so an unassigned text is skipped and never touched.
        /// </summary>
        List<Text> allPriceTexts = new List<Text>();

        /// <summary>
        /// Creates the confirm and tween-finished callbacks and registers the price texts. It runs
        /// once from Start, and each run adds one more click listener to the buy buttons.
        /// </summary>
        void init()
        {
            // If the account is not active, a not-logged-in message is shown. An empty item id
            // does nothing. Otherwise the flow branches on the price category. For coin and
            // diamond prices the balance must be at least Sale: 100 coins buys a 100-coin item,
            // but 99 shows the not-enough message. Cash prices skip the balance check and need IAP
            // to be initialized; otherwise only an error is logged.
            onBuyConfirmAction = () =>  // 確認購買道具
            {
                Debug.LogFormat("AA:{0},II:{1},PC:{2},IAPINIT:{3}", ISingletonMonoDynamic<GameManager>.Inst.IsActiveAcc, currentItemId, curProductProfile.PriceCategory, ISingletonMonoDynamic<IAPMgr>.Inst.IsInit);


                if (ISingletonMonoDynamic<GameManager>.Inst.IsActiveAcc)
                {
                    if (string.IsNullOrEmpty(currentItemId) == false)
                    {
                        switch (curProductProfile.PriceCategory)
                        {
                            case ProductProfile.PriceType.SDCoin:
                                if (ISingleton<DataMgr>.Inst.PlayerProfile.SDCoin >= curProductProfile.Sale)
                                {
                                    if (buyStoreType == BuyStoreType.None)
                                    {
                                        // The localized confirm template is filled with the item
                                        // name. Confirm runs SDSend; cancel closes the popup and
                                        // nothing is sent.
                                        ISingletonMono<PopMsgUIHandler>.Inst.Show(
                                                                                   string.Format(ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText(((int)ConfirmBuyText.Content).ToString()), currentItemName), null, TextAnchor.MiddleCenter, null,
                                                                                   ISingleton<UIConfigMgr>.Inst.GetText_Cancel, BtnBGColor.Red, null,
                                                                                   true, "app_check", ISingleton<UIConfigMgr>.Inst.GetText_Confirm, BtnBGColor.Green, new UnityAction(() => { SDSend(); }),
                                                                                   true, "app_buy",
                                                                                   false, null, 0,
                                                                                   false, null, CommonMsgPopUIHandler.InputText.None, UnityEngine.UI.InputField.ContentType.Standard, 10, string.Empty, null, null, UnderTextContext,TextAnchor.MiddleCenter, Color.red);
                                    }
                                    else if (buyStoreType == BuyStoreType.VIP)
                                    {
                                        // The VIP popup shows Title and the under text in place of
                                        // the item-name message. Confirm again runs SDSend.
                                        ISingletonMono<PopMsgUIHandler>.Inst.Show(
                                                                                   Title, "", TextAnchor.MiddleCenter, null,
                                                                                   ISingleton<UIConfigMgr>.Inst.GetText_Cancel, BtnBGColor.Red, null,
                                                                                   true, "app_check", ISingleton<UIConfigMgr>.Inst.GetText_Confirm, BtnBGColor.Green, new UnityAction(() => { SDSend(); }),
                                                                                   true, "app_buy",
                                                                                   false, null, 0,
                                                                                   false, null, CommonMsgPopUIHandler.InputText.None, UnityEngine.UI.InputField.ContentType.Standard, 10, string.Empty, null, null, UnderTextContext);

                                    }
                                    else if (buyStoreType == BuyStoreType.Prop)
                                    {
                                        SDSend();
                                    }
                                }
                                else
                                {
                                    ISingletonMono<PopMsgUIHandler>.Inst.Show(PopMsgUIHandler.PopType.NoBtnMsg, ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText(((int)NoEnoughText.NoEnoughSDCoin).ToString()), null, null, 0);
                                }
                                break;
                            case ProductProfile.PriceType.Diamond:
                                if (ISingleton<DataMgr>.Inst.PlayerProfile.Diamond >= curProductProfile.Sale)
                                {
                                    if (buyStoreType == BuyStoreType.None)
                                    {
                                        ISingletonMono<PopMsgUIHandler>.Inst.Show(
                                                                                   string.Format(ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText(((int)ConfirmBuyText.Content).ToString()), currentItemName), null, TextAnchor.MiddleCenter, null,
                                                                                   ISingleton<UIConfigMgr>.Inst.GetText_Cancel, BtnBGColor.Red, null,
                                                                                   true, "app_check", ISingleton<UIConfigMgr>.Inst.GetText_Confirm, BtnBGColor.Green, new UnityAction(() => { DiamondSend(); }),
                                                                                   true, "app_buy",
                                                                                   false, null, 0,
                                                                                   false, null, CommonMsgPopUIHandler.InputText.None, UnityEngine.UI.InputField.ContentType.Standard, 10, string.Empty, null, null, UnderTextContext, TextAnchor.MiddleCenter, Color.red);
                                    }
                                    else if (buyStoreType == BuyStoreType.VIP)
                                    {
                                        ISingletonMono<PopMsgUIHandler>.Inst.Show(
                                                                                   Title, "", TextAnchor.MiddleCenter, null,
                                                                                   ISingleton<UIConfigMgr>.Inst.GetText_Cancel, BtnBGColor.Red, null,
                                                                                   true, "app_check", ISingleton<UIConfigMgr>.Inst.GetText_Confirm, BtnBGColor.Green, new UnityAction(() => { DiamondSend(); }),
                                                                                   true, "app_buy",
                                                                                   false, null, 0,
                                                                                   false, null, CommonMsgPopUIHandler.InputText.None, UnityEngine.UI.InputField.ContentType.Standard, 10, string.Empty, null, null, UnderTextContext);

                                    }
                                    else if (buyStoreType == BuyStoreType.Prop)
                                    {
                                        DiamondSend();
                                    }
                                }
                                else
                                {
                                    // Diamonds use their own not-enough popup, not the generic
                                    // no-button message used for the other currencies.
                                    ISingletonMono<PopMsgUIHandler>.Inst.Show_NotEnoughDiamond();
                                }
                                break;
                            case ProductProfile.PriceType.DDCoin:
                                if (ISingleton<DataMgr>.Inst.PlayerProfile.DD_coin >= curProductProfile.Sale)
                                {
                                    if (buyStoreType == BuyStoreType.None)
                                    {
                                        ISingletonMono<PopMsgUIHandler>.Inst.Show(
                                                                                   string.Format(ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText(((int)ConfirmBuyText.Content).ToString()), currentItemName), null, TextAnchor.MiddleCenter, null,
                                                                                   ISingleton<UIConfigMgr>.Inst.GetText_Cancel, BtnBGColor.Red, null,
                                                                                   true, "app_check", ISingleton<UIConfigMgr>.Inst.GetText_Confirm, BtnBGColor.Green, new UnityAction(() => { DDCoinSend(); }),
                                                                                   true, "app_buy",
                                                                                   false, null, 0,
                                                                                   false, null, CommonMsgPopUIHandler.InputText.None, UnityEngine.UI.InputField.ContentType.Standard, 10, string.Empty, null, null, UnderTextContext,TextAnchor.MiddleCenter, Color.red);
                                    }
                                    else if (buyStoreType == BuyStoreType.VIP)
                                    {
                                        ISingletonMono<PopMsgUIHandler>.Inst.Show(
                                                                                   Title, "", TextAnchor.MiddleCenter, null,
                                                                                   ISingleton<UIConfigMgr>.Inst.GetText_Cancel, BtnBGColor.Red, null,
                                                                                   true, "app_check", ISingleton<UIConfigMgr>.Inst.GetText_Confirm, BtnBGColor.Green, new UnityAction(() => { DDCoinSend(); }),
                                                                                   true, "app_buy",
                                                                                   false, null, 0,
                                                                                   false, null, CommonMsgPopUIHandler.InputText.None, UnityEngine.UI.InputField.ContentType.Standard, 10, string.Empty, null, null, UnderTextContext);
                                    }
                                    else if (buyStoreType == BuyStoreType.Prop)
                                    {
                                        DDCoinSend();
                                    }
                                }
                                else
                                {
                                    ISingletonMono<PopMsgUIHandler>.Inst.Show(PopMsgUIHandler.PopType.NoBtnMsg, ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText(((int)NoEnoughText.NoEnoughDDCoin).ToString()), null, null, 0);
                                }
                                break;
                            case ProductProfile.PriceType.Cash:
                                // No balance is checked here, because payment goes through the
                                // in-app purchase store.
                                if (ISingletonMonoDynamic<IAPMgr>.Inst.IsInit)
                                {
                                    if (buyStoreType == BuyStoreType.None)
                                    {
                                        ISingletonMono<PopMsgUIHandler>.Inst.Show(
                                                                                   string.Format(ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText(((int)ConfirmBuyText.Content).ToString()), currentItemName), null, TextAnchor.MiddleCenter, null,
                                                                                   ISingleton<UIConfigMgr>.Inst.GetText_Cancel, BtnBGColor.Red, null,
                                                                                   true, "app_check", ISingleton<UIConfigMgr>.Inst.GetText_Confirm, BtnBGColor.Green, new UnityAction(() => { CashSend(); }),
                                                                                   true, "app_buy",
                                                                                   false, null, 0,
                                                                                   false, null, CommonMsgPopUIHandler.InputText.None, UnityEngine.UI.InputField.ContentType.Standard, 10, string.Empty, null, null, UnderTextContext, TextAnchor.MiddleCenter, Color.red);
                                    }
                                    else if (buyStoreType == BuyStoreType.VIP)
                                    {
                                        ISingletonMono<PopMsgUIHandler>.Inst.Show(
                                                                                   Title, "", TextAnchor.MiddleCenter, null,
                                                                                   ISingleton<UIConfigMgr>.Inst.GetText_Cancel, BtnBGColor.Red, null,
                                                                                   true, "app_check", ISingleton<UIConfigMgr>.Inst.GetText_Confirm, BtnBGColor.Green, new UnityAction(() => { CashSend(); }),
                                                                                   true, "app_buy",
                                                                                   false, null, 0,
                                                                                   false, null, CommonMsgPopUIHandler.InputText.None, UnityEngine.UI.InputField.ContentType.Standard, 10, string.Empty, null, null, UnderTextContext);
                                    }
                                    else if (buyStoreType == BuyStoreType.Prop)
                                    {
                                        CashSend();
                                    }
                                }
                                else
                                {
                                    Debug.LogError("IAP not init.");
                                }
                                

                                break;
                        }
                    }
                }
                else
                {
                    ISingletonMono<PopMsgUIHandler>.Inst.Show(PopMsgUIHandler.PopType.NoBtnMsg, ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText(((int)NoEnoughText.NotLogin).ToString()), null, null, 0);
                }
            };


            // The second button is optional and runs the same confirm action.
            buyConfirmBtn.onClick.AddListener(onBuyConfirmAction); // 點擊價格按鈕
            if (buyConfirmBtnforbuff)
            {
                buyConfirmBtnforbuff.onClick.AddListener(onBuyConfirmAction);
            }
            if (sdCoinText != null)
            {
                allPriceTexts.Add(sdCoinText);
            }          
            if(diamondText != null)
            {
                allPriceTexts.Add(diamondText);
            }          
            if(ddCoinText != null)
            {
                allPriceTexts.Add(ddCoinText);
            }          
            if(cashText != null)
            {
                allPriceTexts.Add(cashText);
            }
            // Reapplies the current state, then unregisters itself so it runs once each time it is
            // added to the tween.
            onTweenFinished = () =>
            {
                changeState(state);
                if (tween)
                {
                    tween.RemoveOnFinished(onTweenFinished);
                }
            };

        }

        /// <summary>
        /// Records the state and sets the view objects to match it; the buy button is visible only
        /// in NotOwn. isBoughtUI is whichever object ChagneBoughtItemObj last chose.
        /// </summary>
        void changeState(State state, bool forceActiveShowPriceUI = false)
        {
            this.state = state;
            switch (state)
            {
                case State.None:
                    showPriceUI.SetActive(false);
                    isBoughtUI.SetActive(false);
                    isEquipUI.SetActive(false);
                    buyConfirmBtn.gameObject.SetActive(false);
                    isLockUI.SetActive(false);
                    break;
                case State.NotOwn:
                    showPriceUI.SetActive(true);
                    isBoughtUI.SetActive(false);
                    isEquipUI.SetActive(false);
                    buyConfirmBtn.gameObject.SetActive(true);
                    isLockUI.SetActive(false);
                    break;
                case State.Own:
                    showPriceUI.SetActive(false);
                    isBoughtUI.SetActive(true);
                    isEquipUI.SetActive(false);
                    buyConfirmBtn.gameObject.SetActive(false);
                    isLockUI.SetActive(false);
                    break;
                case State.Equip:
                    showPriceUI.SetActive(false);
                    isBoughtUI.SetActive(false);
                    isEquipUI.SetActive(true);
                    buyConfirmBtn.gameObject.SetActive(false);
                    isLockUI.SetActive(false);
                    break;
                case State.Lock:
                    showPriceUI.SetActive(false);
                    isBoughtUI.SetActive(false);
                    isEquipUI.SetActive(false);
                    buyConfirmBtn.gameObject.SetActive(false);
                    isLockUI.SetActive(true);
                    break;

            }

            if (forceActiveShowPriceUI && this.state == State.NotOwn)
            {
                showPriceUI.SetActive(true);
            }
        }

        /// <summary>
        /// Hides both owned-style objects and points isBoughtUI at one of them: true picks
        /// isChangeItem, false picks isOwnItem. The choice shows up only the next time changeState
        /// runs with Own.
        /// </summary>
        public void ChagneBoughtItemObj(bool isChagneState=true)
        {          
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
        /// <summary>
        /// Unsubscribes first, so each request is handled once, and hides that request's overlay.
        /// On success it copies the server's new SD coin, diamond and DD coin balances into the
        /// player profile before raising OnAfterBuyAction, so listeners read the updated balances.
        /// </summary>
        void onBuyItemResponse(bool isSuccess, int sdCoin, int diamond, int ddcoin, List<string> inventory, string errorCode)
        {
            storeSystem.OnBuyItemResponse -= onBuyItemResponse;
            ISingletonMonoDynamic<WaitingUIHandler>.Inst.Hide(waitingID);
            if (isSuccess)
            {
                ISingleton<DataMgr>.Inst.PlayerProfile.SDCoin = sdCoin;
                ISingleton<DataMgr>.Inst.PlayerProfile.Diamond = diamond;
                ISingleton<DataMgr>.Inst.PlayerProfile.DD_coin = ddcoin;


                if (OnAfterBuyAction != null)
                {
                    OnAfterBuyAction(isSuccess, string.Empty);
                }
            }
            else
            {
                if (OnAfterBuyAction != null)
                {
                    OnAfterBuyAction(isSuccess, errorCode);
                }
            }
        }
        /// <summary>
        /// Removes itself and hides the overlay. The IAP status is not passed on: listeners get
        /// only the success flag and an empty error string.
        /// </summary>
        void OnIAPBuyFinished(bool isSuccess, IAPStatus status)
        {
            ISingletonMonoDynamic<IAPMgr>.Inst.OnBuyFinished -= OnIAPBuyFinished;
            ISingletonMonoDynamic<WaitingUIHandler>.Inst.Hide(waitingID);
            if (OnAfterBuyAction != null)
            {
                OnAfterBuyAction(isSuccess, string.Empty);
            }
        }

        /// <summary>
        /// Turns on the given text and turns off every other registered one. A text that is not in
        /// the list leaves all of them hidden.
        /// </summary>
        void showPriceText(Text showText)
        {
            for (int i = 0; i < allPriceTexts.Count; i++)
            {
                if (allPriceTexts[i] == showText)
                {
                    allPriceTexts[i].gameObject.SetActive(true);
                }
                else
                {
                    allPriceTexts[i].gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// CNY shows only rmbIcon, USD shows only usaIcon, and any other cash type hides both.
        /// </summary>
        void showPriceIcon()
        {
            CashType cashType = ISingletonMonoDynamic<GameManager>.Inst.GetCashType();
            rmbIcon.SetActive(cashType == CashType.CNY);
            usaIcon.SetActive(cashType == CashType.USD);
        }



    }
}
