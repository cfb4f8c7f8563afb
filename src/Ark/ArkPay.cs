/*
 * Routes in-app purchases to a store backend chosen by a "pay_type" string, and sends store
 * results back to the game through static events. ArkPay.Inst stores the pay type that Init
 * selects. Consume and GetItemDetail later switch on that stored type, while Buy parses its own
 * pay_type on every call. The TwPay and GooglePlay backends receive string results through
 * singleton behaviours. They pass them to ArkPay's private callbacks, which raise
 * GamePayInitCallbackEvent, GamePayResultEvent_Verify or GameItemDetailCallbackEvent.
 * GoogleUnconfirmedOrderStorage and ReceiptStorage keep order and receipt lists as JSON in
 * PlayerPrefs and cap how many entries they hold.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;

namespace Ark
{
    public class ArkPay
    {

        /// <summary>
        /// Each name must match a "pay_type" string exactly, because Init and Buy convert it with
        /// Enum.Parse. That call is case-sensitive here and throws ArgumentException for an unknown
        /// name.
        /// </summary>
        public enum PayType { Test, GooglePlay, AppStore, TwPay }
        // 支付後取得 receiptData 時的驗證實作模式
        public enum VerifyMode { Verify, Test }

        /// <summary>
        /// Gets code 0 when a backend's init result carried Code 0, and 1 otherwise, along with the
        /// backend's raw result string.
        /// </summary>
        public static event Action<int, String> GamePayInitCallbackEvent;
        /// <summary>
        /// Gets status 0 for a reported purchase success or 1 for a failure, along with the
        /// backend's result string loaded into a JSON object.
        /// </summary>
        public static event Action<int, JSON> GamePayResultEvent_Verify; // just for sdk using

        /// <summary>
        /// Gets a success flag and the shared ItemDetails dictionary, keyed by the game's product
        /// id.
        /// </summary>
        public static event Action<Boolean, Dictionary<String, ItemDetail>> GameItemDetailCallbackEvent;

        /// <summary>
        /// Removes every subscriber from all three events at once. After this, payCallback_Verify
        /// logs an error and getItemDetailCallback logs a warning instead of delivering results.
        /// </summary>
        public static void ClearEventHandler()
        {
            GamePayInitCallbackEvent = null;
            GamePayResultEvent_Verify = null;
            GameItemDetailCallbackEvent = null;
        }

        private static ArkPay inst = null;

        /// <summary>
        /// Created on first access and reused afterwards. The backends call back into this same
        /// instance, so the events and ItemDetails are shared by all of them.
        /// </summary>
        public static ArkPay Inst
        {
            get
            {
                if (inst == null)
                {
                    inst = new ArkPay();
                }

                return inst;
            }
        }

        AndroidJavaObject _unityJavaClass;

        /// <summary>
        /// Binds Android's UnityPlayer Java class on first access and caches it. AndroidJavaClass
        /// only works on an Android player.
        /// </summary>
        public AndroidJavaObject unityJavaClass
        {
            get
            {
                if (_unityJavaClass == null)
                {
                    _unityJavaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                }
                return _unityJavaClass;
            }
        }

        AndroidJavaObject unityJavaObject;

        /// <summary>
        /// Reads UnityPlayer's static currentActivity once and caches the reference for later
        /// calls.
        /// </summary>
        public AndroidJavaObject UnityJavaObject
        {
            get
            {
                if (unityJavaObject == null)
                {
                    unityJavaObject = unityJavaClass.GetStatic<AndroidJavaObject>("currentActivity");
                }
                return unityJavaObject;
            }
        }

        /// <summary>
        /// Cleared at the start of each GetItemDetail and filled by GooglePlay.getSkuDetailCallback
        /// before GameItemDetailCallbackEvent is raised.
        /// </summary>
        public Dictionary<String, ItemDetail> ItemDetails = new Dictionary<String, ItemDetail>();

        /// <summary>
        /// Written by Init and read by Consume and GetItemDetail. Until Init runs it holds the enum
        /// default, PayType.Test.
        /// </summary>
        PayType payType;

        /// <summary>
        /// Reads "pay_type" from payData, stores it, then starts the matching backend. Only TwPay
        /// is started here. Any other parsed type is still stored but only logs an error. A string
        /// that doesn't parse throws before the stored type changes.
        /// </summary>
        public void Init(VerifyMode verifyMode, JSON payData, LandeTo landeTo = null)
        {
            String strPayType = payData.ToString("pay_type");
            PayType payType = (PayType)Enum.Parse(typeof(PayType), strPayType);


            this.payType = payType;

            switch (payType)
            {
                case PayType.TwPay:
                    ArkPay.TwPay.Inst.Init(payData);
                    break;
                default:
                    ArkDebug.LogError("Unknown payType: " + payType.ToString());
                    break;
            }
        }

        /// <summary>
        /// Called by a backend's init callback. It does nothing when the game has no subscriber.
        /// </summary>
        void initCallback(int code, String result)
        {
            if (GamePayInitCallbackEvent != null)
            {
                GamePayInitCallbackEvent(code, result);
            }
        }

        /// <summary>
        /// Parses pay_type on its own, so it can route to a store other than the one Init stored.
        /// GooglePlay gets productId and purchase_id. TwPay gets orderinfo, purchase_id and
        /// signJSON. Test and AppStore only log an error.
        /// </summary>
        public void Buy(String pay_type, String productId, String purchase_id = "", String prepay_id = "", String orderinfo = "", JSON signJSON = null)
        {
            var pay_typeNum = (PayType)Enum.Parse(typeof(PayType), pay_type);
            switch (pay_typeNum)
            {
                case PayType.GooglePlay:
                    ArkPay.GooglePlay.Inst.Buy(productId, purchase_id);
                    break;
                case PayType.TwPay:
                    ArkPay.TwPay.Inst.Buy(orderinfo, purchase_id, signJSON);
                    break;
                default:
                    ArkDebug.LogError("Unknown payType: " + pay_typeNum.ToString());
                    break;
            }
        }

        /// <summary>
        /// Both branches load info into the JSON object. Only on failure does it read "pay_type".
        /// For "GooglePlay" with Code -1012 it clears GooglePlay.Inst.inited, so the next
        /// GooglePlay.Buy throws until initCallback sets the flag again.
        /// </summary>
        void payCallback_Verify(int status, String info)
        {
            var payResultJSON = new JSON();
            if (status == 0)
            {
                payResultJSON.serialized = info;
            }
            else
            {
                payResultJSON.serialized = info;
                String strPayType = payResultJSON.ToString("pay_type");

                switch (strPayType)
                {
                    case "GooglePlay":
                        int errorCode = payResultJSON.ToInt("Code");
                        if (errorCode == -1012)
                        {
                            GooglePlay.Inst.inited = false;
                        }
                        break;
                }
            }

            // With no subscriber, the result is only logged and is not kept for later delivery.
            if (GamePayResultEvent_Verify != null)
            {
                GamePayResultEvent_Verify(status, payResultJSON);
            }
            else
            {
                ArkDebug.LogError("[ArkPay] 'GamePayResultEvent_Verify' callback function is required!");
            }

            ArkDebug.Log("[ArkPay] PayCallback_Verify: " + status + "," + payResultJSON);
        }

        /// <summary>
        /// Depends on the payType stored by Init, not on the caller. Only GooglePlay maps productId
        /// to a pay_id and consumes it. Every other type returns without doing anything.
        /// </summary>
        public void Consume(String productId, String receipt_id = "")
        {
            switch (payType)
            {
                case PayType.GooglePlay:
                    ArkPay.GooglePlay.Inst.ConsumeRequest(productId);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Clears before the request so entries from an earlier query don't mix with new ones. For
        /// any type other than GooglePlay it throws ArkException, after ItemDetails has already
        /// been emptied.
        /// </summary>
        public void GetItemDetail()
        {
            ItemDetails.Clear();

            switch (payType)
            {
                case PayType.GooglePlay:
                    ArkPay.GooglePlay.Inst.GetSkuDetail();
                    break;
                default:
                    throw new ArkException("Invalid payType in GetItemDetail: " + payType.ToString());
            }
        }

        /// <summary>
        /// Receives false when the SKU result is empty or fails to parse, and true after parsing
        /// succeeds.
        /// </summary>
        void getItemDetailCallback(Boolean resultOk)
        {
            if (GameItemDetailCallbackEvent != null)
            {
                GameItemDetailCallbackEvent(resultOk, ItemDetails);
            }
            else
            {
                ArkDebug.LogWarning("ArkPay.GameItemDetailCallbackEvent is null");
            }
        }

        #region sub classes

        /// <summary>
        /// Runs purchases by opening a payment page in ArkWebview. Results come back through
        /// TwPayMonitor into the success and failure callbacks.
        /// </summary>
        public class TwPay
        {
            /// <summary>
            /// Set only by initCallback. Init itself leaves it unchanged.
            /// </summary>
            public bool inited = false;
            private JSON payData;
            private static TwPay inst = null;

            public TwPay() { }

            public bool Inited
            {
                get { return inited; }
            }

            public static TwPay Inst
            {
                get
                {
                    if (inst == null)
                    {
                        inst = new TwPay();
                    }

                    return inst;
                }
            }

            /// <summary>
            /// Makes sure TwPayMonitor exists before anything can call it, then keeps a separate
            /// copy of payData. The copy is made by re-serializing, so later edits to the caller's
            /// JSON object don't reach this one.
            /// </summary>
            public void Init(JSON payData, bool enableDebugLog = false)
            {
                ArkDebug.Log("Init");
                ArkSingletonBehavior<TwPayMonitor>.EnsureExist();
                this.payData = new JSON();
                this.payData.serialized = payData.serialized;

                JSON line_pay_info = payData.ToJSON("iap_config");
            }

            /// <summary>
            /// Code 0 sets inited and reports 0 to ArkPay. Any other code clears inited and reports
            /// 1. For example, {"Code":3} gives inited false and ArkPay.initCallback(1, result).
            /// </summary>
            void initCallback(string result)
            {
                ArkDebug.Log("initCallback");

                JSON json = new JSON();
                json.serialized = result;
                int Code = json.ToInt("Code");
                if (Code == 0)
                {
                    inited = true;
                    ArkPay.Inst.initCallback(0, result);
                }
                else
                {
                    inited = false;
                    ArkPay.Inst.initCallback(1, result);
                }

                ArkDebug.Log(String.Format("init result: {0}", result));
            }

            public void Buy(String orderinfo, String purchase_id, JSON signJSON)
            {
                ArkDebug.Log("Buy");
                purchase(orderinfo, purchase_id, signJSON);
            }

            /// <summary>
            /// The page address is signJSON's "game_url" with orderinfo appended directly, with no
            /// separator added. signJSON must not be null, even though Buy defaults it to null. The
            /// second argument is a string that ends with the name of TwPayMonitor's failure
            /// method.
            /// </summary>
            void purchase(String orderinfo, String purchase_id, JSON signJSON)
            {
                ArkDebug.Log("purchase");

                ArkDebug.Log("orderinfo: " + orderinfo);
                ArkDebug.Log("PayUrl: " + signJSON.ToString("game_url") + orderinfo);
                ArkWebview.Inst.LoadWithActivity(signJSON.ToString("game_url") + orderinfo, "ark://TwPayPurchaseFailCallback", null);

                try
                {

                }
                catch (Exception e)
                {
                    ArkDebug.LogError("[TwPay] purchase error: " + e.ToString());
                }
            }

            /// <summary>
            /// An empty result is only logged, and no pay result event is raised. Any other value,
            /// null included, is forwarded as status 0.
            /// </summary>
            public void PurchaseSuccessCallback(String payResult)
            {
                ArkDebug.Log("PurchaseCallback, queryResultJSON: " + payResult);
                if (payResult != String.Empty)
                    ArkPay.Inst.payCallback_Verify(0, payResult);
            }

            /// <summary>
            /// Always forwards as status 1, whatever the content of payResult.
            /// </summary>
            public void PurchaseFailCallback(String payResult)
            {
                ArkDebug.Log("PurchaseRequestFailed, payResult: " + payResult);
                ArkPay.Inst.payCallback_Verify(1, payResult);
            }

            /// <summary>
            /// Each public method takes the result string and hands it to the matching TwPay.Inst
            /// method. The method names are the entry points that result messages target.
            /// </summary>
            class TwPayMonitor : ArkSingletonBehavior<TwPayMonitor>
            {
                public TwPayMonitor() { }
                public void TwPayInitCallback(string result)
                {
                    TwPay.Inst.initCallback(result);
                }

                public void TwPayPurchaseSuccessCallback(string result)
                {
                    TwPay.Inst.PurchaseSuccessCallback(result);
                }

                public void TwPayPurchaseFailCallback(string result)
                {
                    TwPay.Inst.PurchaseFailCallback(result);
                }
            }
        }

        /// <summary>
        /// Values can only be set through the constructor. Price is already a decimal string
        /// converted from micros by getSkuDetailCallback, and SourceData keeps the store's full
        /// item JSON.
        /// </summary>
        public class ItemDetail
        {
            public ItemDetail(String title, String description, String price, String payId, String currencyType, JSON sourceData)
            {
                this.Title = title;
                this.Description = description;
                this.Price = price;

                this.PayId = payId;

                this.CurrencyType = currencyType;

                this.SourceData = sourceData;
            }

            public String Title { get; private set; }
            public String Description { get; private set; }
            public String Price { get; private set; }

            public String PayId { get; private set; }

            public String CurrencyType { get; private set; }

            public JSON SourceData { get; private set; }

            /// <summary>
            /// Joins the fields in the order id, title, description, price, currency. For example:
            /// "sku.gem100 / Gems / 100 gems / 0.99 / USD".
            /// </summary>
            public override string ToString()
            {
                return PayId + " / " + Title + " / " + Description + " / " + Price + " / " + CurrencyType;
            }
        }

        public class AppStore
        {
            public AppStore()
            {
            }
        }

        /// <summary>
        /// Maps the game's product ids to store SKUs through payData's "products" object, where
        /// each entry holds a "pay_id". Native results come in through GooglePlayMonitor.
        /// </summary>
        public class GooglePlay
        {
            /// <summary>
            /// Set or cleared by initCallback, and also cleared by ArkPay.payCallback_Verify when a
            /// GooglePlay failure carries Code -1012.
            /// </summary>
            public bool inited = false;

            public delegate void GoogleConsumeCallbackEvent(int code, String msg);
            public delegate void GoogleHasPurchasedEvent(String result);
            /// <summary>
            /// Replaced by each GetOwnPurchaseRequest call, so only the most recent caller receives
            /// the result.
            /// </summary>
            GoogleHasPurchasedEvent GameGetOwnPurchaseCallbackEvent;
            public GoogleConsumeCallbackEvent GameConsumeCallbackEvent;

            JSON payData;

            private static GooglePlay inst = null;

            public GooglePlay() { }

            public bool Inited
            {
                get { return inited; }
            }

            public static GooglePlay Inst
            {
                get
                {
                    if (inst == null)
                    {
                        inst = new GooglePlay();
                    }

                    return inst;
                }
            }

            class IabInitInfo
            {
                public IabInitInfo(String publicKey, String skuList, Boolean isTest)
                {
                    this.PublicKey = publicKey;
                    this.SkuList = skuList;
                    this.IsTest = isTest;
                }

                public String PublicKey { get; set; }
                public String SkuList { get; set; }
                public Boolean IsTest { get; set; }
            }

            public void Init(JSON payData, bool enableDebugLog = false)
            {
                ArkDebug.Log("ARK_GOOGLEPLAY NOT DEFINED");
            }

            /// <summary>
            /// Same rule as TwPay's initCallback. Code 0 sets inited and reports 0, and anything
            /// else clears it and reports 1.
            /// </summary>
            void initCallback(string result)
            {
                JSON json = new JSON();
                json.serialized = result;
                int Code = json.ToInt("Code");
                if (Code == 0)
                {
                    inited = true;
                    ArkPay.Inst.initCallback(0, result);
                }
                else
                {
                    inited = false;
                    ArkPay.Inst.initCallback(1, result);
                }

                ArkDebug.Log(String.Format("init result: {0}", result));
            }
            
            /// <summary>
            /// The inited check comes first, then productId is resolved to a store SKU. For
            /// example, with products {"gem_100":{"pay_id":"sku.gem100"}}, Buy("gem_100", "p1")
            /// calls PurchaseRequest("sku.gem100", "p1"). A missing or empty pay_id throws
            /// ArkException.
            /// </summary>
            public void Buy(String productId, String purchase_id)
            {
                if (Inited == false)
                {
                    throw new ArkException("GooglePlay iap is not inited!");
                }

                String pay_id = payData.ToJSON("products").ToJSON(productId).ToString("pay_id");
                if (String.IsNullOrEmpty(pay_id))
                {
                    throw new ArkException("Invalid productId: " + productId);
                }


                PurchaseRequest(pay_id, purchase_id);
            }

            /// <summary>
            /// Passes each "sku" in the "havepurchased" array straight to ConsumeByPayId, with no
            /// lookup through the products map.
            /// </summary>
            void defaultGetOwnPurchaseCallback(string queryResultJSON)
            {
                ArkDebug.Log("checkGoogleOrderAfterQuery, queryResultJSON: " + queryResultJSON);
                var queryJSON = new JSON();
                queryJSON.serialized = queryResultJSON;

                foreach (JSON itemJSON in queryJSON.ToArray<JSON>("havepurchased"))
                {
                    String sku = itemJSON.ToString("sku");
                    ConsumeByPayId(sku);
                }
            }

            public void ConsumeByPayId(String sku)
            {
            }

            void purchase(String sku, String payload)
            {
            }

            void getOwnPurchase()
            {
            }

            /// <summary>
            /// purchase_id from Buy arrives here as payload.
            /// </summary>
            public void PurchaseRequest(String sku, String payload)
            {
                purchase(sku, payload);
            }

            /// <summary>
            /// Stores the callback before sending the request, so the result can find it when it
            /// comes back.
            /// </summary>
            public void GetOwnPurchaseRequest(GoogleHasPurchasedEvent callback)
            {
                GameGetOwnPurchaseCallbackEvent = callback;

                getOwnPurchase();
            }

            /// <summary>
            /// Uses the same productId to pay_id lookup as Buy but skips the inited check. A
            /// missing or empty pay_id throws ArkException.
            /// </summary>
            public void ConsumeRequest(String productId)
            {
                String pay_id = payData.ToJSON("products").ToJSON(productId).ToString("pay_id");
                if (String.IsNullOrEmpty(pay_id))
                {
                    throw new ArkException("Invalid Consume productId: " + productId);
                }

                ConsumeByPayId(pay_id);
            }

            /// <summary>
            /// With no callback stored, the result is dropped.
            /// </summary>
            void getOwnPurchaseCallback(string result)
            {
                if (GameGetOwnPurchaseCallbackEvent != null)
                {
                    GameGetOwnPurchaseCallbackEvent(result);
                }
            }

            /// <summary>
            /// Reads lowercase "code" and "msg", unlike initCallback's "Code". It reports to
            /// GameConsumeCallbackEvent only when that field is set.
            /// </summary>
            void consumeCallback(string result)
            {
                JSON json = new JSON();
                json.serialized = result;
                var code = json.ToInt("code");
                var msg = json.ToString("msg");

                if (GameConsumeCallbackEvent != null)
                {
                    GameConsumeCallbackEvent(code, msg);
                }
            }

            /// <summary>
            /// Passes the result on as success status 0. Checking the receipt is left to the
            /// subscriber of GamePayResultEvent_Verify.
            /// </summary>
            void checkPurchase(String payResult)
            {
                ArkPay.Inst.payCallback_Verify(0, payResult);
            }

            void purchaseRequestFailed(String payResult)
            {
                ArkDebug.Log("PurchaseRequestFailed, payResult: " + payResult);
                ArkPay.Inst.payCallback_Verify(1, payResult);
            }

            void googleHavePurchaseCallback(JSON result)
            {
                JSON[] uncommitteds = result.ToArray<JSON>("Uncommitted");
                for (int i = 0; i < uncommitteds.Length; ++i)
                {
                }

                JSON[] returnGoogle = result.ToArray<JSON>("Committed");
                for (int i = 0; i < returnGoogle.Length; ++i)
                {
                }
            }

            public void GetSkuDetail()
            {
            }

            /// <summary>
            /// Checks every product in payData against the store result, which is keyed by SKU. A
            /// product whose pay_id is absent is skipped. Price is price_amount_micros times 1e-6,
            /// so 990000 becomes 0.99, formatted by double.ToString in the current culture. Any
            /// exception, including a repeated key in ItemDetails, reports false, and entries added
            /// before the exception stay in ItemDetails.
            /// </summary>
            void getSkuDetailCallback(string skuResult)
            {
                if (String.IsNullOrEmpty(skuResult))
                {
                    ArkPay.Inst.getItemDetailCallback(false);
                    return;
                }

                var queryJSON = new JSON();
                try
                {
                    queryJSON.serialized = skuResult;

                    JSON products = payData.ToJSON("products");
                    // Copies the keys into a list before looping over them.
                    var productIds = new List<string>(products.fields.Keys);
                    for (int i = 0; i < productIds.Count; i++)
                    {
                        String pay_id = products.ToJSON(productIds[i]).ToString("pay_id");
                        if (queryJSON.fields.ContainsKey(pay_id))
                        {
                            JSON item_json = queryJSON.ToJSON(pay_id);
                            String title = item_json.ToString("title");
                            String description = item_json.ToString("description");
                            String price = (item_json.ToDouble("price_amount_micros") * 1e-6).ToString();
                            String payId = pay_id;
                            String currencyType = item_json.ToString("price_currency_code");

                            ArkPay.Inst.ItemDetails.Add(productIds[i], new ItemDetail(title, description, price, payId, currencyType, item_json));
                        }
                    }
                }
                catch (Exception e)
                {
                    ArkDebug.LogError("ArkPay.GooglePlay parse skuDetail fail: " + e.ToString());
                    ArkPay.Inst.getItemDetailCallback(false);
                    return;
                }

                ArkPay.Inst.getItemDetailCallback(true);
            }

            /// <summary>
            /// Each public method takes the result string and passes it to the matching private
            /// GooglePlay.Inst handler.
            /// </summary>
            class GooglePlayMonitor : ArkSingletonBehavior<GooglePlayMonitor>
            {
                public GooglePlayMonitor() { }
                public void InitCallback(string result)
                {
                    GooglePlay.Inst.initCallback(result);
                }

                public void GetOwnPurchaseCallback(string result)
                {
                    GooglePlay.Inst.getOwnPurchaseCallback(result);
                }

                public void ConsumeCallback(string result)
                {
                    GooglePlay.Inst.consumeCallback(result);
                }

                public void CheckPurchase(string payResult)
                {
                    GooglePlay.Inst.checkPurchase(payResult);
                }

                public void PurchaseRequestFailed(string payResult)
                {
                    GooglePlay.Inst.purchaseRequestFailed(payResult);
                }

                public void GetSkuDetailCallback(string skuResult)
                {
                    GooglePlay.Inst.getSkuDetailCallback(skuResult);
                }
            }

            /// <summary>
            /// Keeps a list of GoogleOrder as a JSON array under one PlayerPrefs key. Every change
            /// loads the whole list, edits it and writes the whole list back.
            /// </summary>
            public class GoogleUnconfirmedOrderStorage
            {
                private const string classKeyName = "GoogleUnconfirmedOrderStorage";
                /// <summary>
                /// Used only as the prefix of log messages.
                /// </summary>
                private const string logKeyName = "GoogleUncommittedOrderStore";

                /// <summary>
                /// 0 means no limit. The Inst singleton is always built with 0.
                /// </summary>
                private int logDataLimit;

                /// <summary>
                /// JsonConvert writes and reads these public fields by name.
                /// </summary>
                [System.Serializable]
                public class GoogleOrder
                {
                    public string orderID;
                    public string sku;
                    public string type;
                }

                public GoogleUnconfirmedOrderStorage(int dataLimit = 0)
                {
                    logDataLimit = dataLimit;
                }

                private static GoogleUnconfirmedOrderStorage inst = null;

                /// <summary>
                /// 單例模式。
                /// </summary>
                public static GoogleUnconfirmedOrderStorage Inst
                {
                    get
                    {
                        if (inst == null)
                        {
                            inst = new GoogleUnconfirmedOrderStorage(0);
                        }

                        return inst;
                    }
                }

                /// <summary>
                /// 初始化 Ark 訂單清單。
                /// </summary>
                /// <returns>回傳值。</returns>
                public List<GoogleOrder> initArkOrderList()
                {
                    List<GoogleOrder> initOrderData = loadOrder();
                    if (initOrderData == null)
                    {
                        initOrderData = new List<GoogleOrder>();
                    }
                    return initOrderData;
                }

                /// <summary>
                /// 確認本地是否有資料
                /// </summary>
                public bool existStoredOrders()
                {
                    string data = PlayerPrefs.GetString(classKeyName);
                    if (!string.IsNullOrEmpty(data))
                    {
                        return true;
                    }
                    return false;
                }

                /// <summary>
                /// 新增一個 Ark 訂單，並保存到本地端。
                /// </summary>
                /// <param name="googleOrderStore">Ark 訂單。</param>
                public void addOrder(GoogleOrder googleOrderStore)
                {
                    String type = "add";
                    int status = -1;
                    string message = string.Empty;

                    var googleOrderData = initArkOrderList();

                    if (logDataLimit != 0)
                    {
                        if (googleOrderData.Count >= logDataLimit)
                        {
                            status = 1;
                            message = "OrderData has over the limit.";
                            ArkDebug.Log(string.Format("{0}\nType: {1}\nStatus: {2}\nMessage: {3}", logKeyName, type, status, message));
                            return;
                        }
                    }

                    googleOrderData.Add(googleOrderStore);
                    saveOrder(googleOrderData);
                }

                /// <summary>
                /// 保存/刪除 Ark 訂單清單。
                /// </summary>
                /// <param name="orderDataList">保存/刪除 Ark 訂單清單。</param>
                public void saveOrder(List<GoogleOrder> orderDataList)
                {
                    String type = "save";
                    int status = -1;
                    string message = string.Empty;

                    if (orderDataList == null || orderDataList.Count <= 0)
                    {
                        PlayerPrefs.DeleteKey(classKeyName);
                        status = 0;
                        message = "All of Order are deleted.";
                    }
                    else
                    {
                        PlayerPrefs.SetString(classKeyName, JsonConvert.SerializeObject(orderDataList));

                        status = 0;
                        message = "OrderData is added/saved/deleted successfully.";
                    }
                }

                /// <summary>
                /// 讀取 Ark 訂單清單。
                /// </summary>
                /// <returns>回傳值。</returns>
                public List<GoogleOrder> loadOrder()
                {
                    string data = PlayerPrefs.GetString(classKeyName);

                    if (!string.IsNullOrEmpty(data))
                    {
                        try
                        {
                            List<GoogleOrder> load = JsonConvert.DeserializeObject<List<GoogleOrder>>(data);
                            return load;
                        }
                        catch (Exception)
                        {
                            return null;
                        }
                    }

                    return null;
                }

                /// <summary>
                /// 刪除一個 Ark 訂單，並保存到本地端。
                /// </summary>
                /// <param name="deleteIndex">刪除索引值。</param>
                /// <param name="googleOrderList">Ark 訂單。</param>
                public void deleteOrder(int deleteIndex, List<GoogleOrder> googleOrderList)
                {
                    String type = "delete";
                    int status = -1;
                    string message = string.Empty;

                    if (deleteIndex > googleOrderList.Count - 1)
                    {
                        status = 1;
                        message = "deleteIndex Error!";
                        ArkDebug.Log(string.Format("{0}\nType: {1}\nStatus: {2}\nMessage: {3}", logKeyName, type, status, message));
                        return;
                    }

                    googleOrderList.RemoveAt(deleteIndex);
                    saveOrder(googleOrderList);
                }

                /// <summary>
                /// 刪除 Ark 訂單。
                /// </summary>
                public void deleteAllOrder()
                {
                    PlayerPrefs.DeleteKey(classKeyName);
                }
            }
        }

        /// <summary>
        /// Keeps receipts as JSON objects in a list, oldest first, saved under "ArkReceipt" as
        /// {"data":[...]}. The list loads on first access, and new receipts are appended at the
        /// end.
        /// </summary>
        public class ReceiptStorage
        {
            List<JSON> _data;
            static private ReceiptStorage inst = null;

            /// <summary>
            /// A value of 0 or less turns off trimming in ensureReceiptLength. Otherwise the oldest
            /// receipts are dropped once the count goes above this limit.
            /// </summary>
            public int MaxReceipt = 10000;

            public ReceiptStorage() { }

            public static ReceiptStorage Inst
            {
                get
                {
                    if (inst == null)
                    {
                        inst = new ReceiptStorage();
                    }

                    return inst;
                }
            }

            /// <summary>
            /// The first access calls LoadReceipt, so every member that reads data sees the stored
            /// list.
            /// </summary>
            public List<JSON> data
            {
                get
                {
                    if (_data == null)
                    {
                        LoadReceipt();
                    }

                    return _data;
                }
            }

            /// <summary>
            /// Trims after appending, so the new receipt is kept and the oldest one goes if the
            /// limit is passed. The result is then written out.
            /// </summary>
            public void AddReceipt(JSON newReceipt)
            {
                data.Add(newReceipt);
                ensureReceiptLength();

                SaveReceipt();
            }

            /// <summary>
            /// Removes the first element that List.Remove finds equal to theReceipt, and saves only
            /// when one was found.
            /// </summary>
            public bool RemoveReceipt(JSON theReceipt)
            {
                bool ret = data.Remove(theReceipt);
                if (ret)
                {
                    SaveReceipt();
                }
                return ret;
            }

            /// <summary>
            /// Removes the oldest receipt whose "purchase_id" matches, and returns false when none
            /// does.
            /// </summary>
            public bool RemoveReceipt(String purchaseId)
            {
                var record = GetReceiptByPurchaseId(purchaseId);
                if (record == null)
                {
                    return false;
                }

                return RemoveReceipt(record);
            }

            /// <summary>
            /// Does not call SaveReceipt, so the removal is written to PlayerPrefs only at the next
            /// save.
            /// </summary>
            public bool RemoveReceipt(int index)
            {
                if (index < 0 || index >= data.Count)
                {
                    return false;
                }

                data.RemoveAt(index);
                return true;
            }

            /// <summary>
            /// Removes the stored receipt with the same "purchase_id", then appends the new one.
            /// The updated receipt becomes the newest and is what PeekReceipt returns. The return
            /// value only says whether an old copy was found, and the new receipt is added either
            /// way.
            /// </summary>
            public bool UpdateReceipt(JSON newReceipt)
            {
                // purchase_id 不會改變
                var orgId = newReceipt.ToString("purchase_id");
                var ret = RemoveReceipt(orgId);

                AddReceipt(newReceipt);

                return ret;
            }

            /// <summary>
            /// Matches on "pay_data"."transaction_identifier" and searches from the oldest receipt.
            /// </summary>
            public JSON GetReceiptByReceiptId(String receiptId)
            {
                for (int i = 0; i < data.Count; ++i)
                {
                    var checkReceiptId = data[i].ToJSON("pay_data").ToString("transaction_identifier");
                    if (checkReceiptId == receiptId)
                    {
                        return data[i];
                    }
                }
                return null;
            }

            /// <summary>
            /// Searches from the oldest receipt, so the earliest match wins.
            /// </summary>
            public JSON GetReceiptByPurchaseId(String purchaseId)
            {
                for (int i = 0; i < data.Count; ++i)
                {
                    var checkPurchaseId = data[i].ToString("purchase_id");
                    if (checkPurchaseId == purchaseId)
                    {
                        return data[i];
                    }
                }
                return null;
            }

            /// <summary>
            /// Searches from the newest receipt, so the latest match wins.
            /// </summary>
            public JSON GetReceiptByProductId(String productId)
            {
                for (int i = data.Count - 1; i >= 0; --i)
                {
                    var checkProductId = data[i].ToString("product_id");
                    if (checkProductId == productId)
                    {
                        return data[i];
                    }
                }
                return null;
            }

            /// <summary>
            /// Searches from the newest receipt. A null state accepts any state, and otherwise
            /// "state" must also match. For example, ("sku.gem100", "done") skips a newer "pending"
            /// receipt and returns an older "done" one.
            /// </summary>
            public JSON GetReceiptByPayId(String payId, String state = null)
            {
                for (int i = data.Count - 1; i >= 0; --i)
                {
                    var checkPayId = data[i].ToString("pay_id");
                    var checkState = data[i].ToString("state");
                    if (checkPayId == payId)
                    {
                        if (state == null)
                        {
                            return data[i];
                        }
                        else if (state == checkState)
                        {
                            return data[i];
                        }
                    }
                }
                return null;
            }

            public JSON GetReceiptByIndex(int index)
            {
                if (index < 0 || index >= data.Count)
                {
                    return null;
                }
                return data[index];
            }

            /// <summary>
            /// Returns the last-added receipt, or null when the list is empty.
            /// </summary>
            public JSON PeekReceipt()
            {
                JSON peekReceipt = null;
                if (data.Count > 0)
                {
                    peekReceipt = data[data.Count - 1];
                }

                return peekReceipt;
            }

            /// <summary>
            /// Trims before serializing so the stored array stays within MaxReceipt.
            /// PlayerPrefs.Save then writes the change to disk right away.
            /// </summary>
            public void SaveReceipt()
            {
                ensureReceiptLength();

                var saveJSON = new JSON();
                saveJSON["data"] = data.ToArray();

                PlayerPrefs.SetString("ArkReceipt", saveJSON.serialized);
                PlayerPrefs.Save();

                ArkDebug.Log("ArkPay.ReceiptStorage.SaveReceipt");
            }

            /// <summary>
            /// Always starts from a new list, dropping anything held in memory. When nothing is
            /// stored, it parses a freshly serialized JSON object instead, so ToArray reads from a
            /// real object.
            /// </summary>
            public void LoadReceipt()
            {
                _data = new List<JSON>();

                var allReceipt = new JSON();
                var allReceiptJsonString = PlayerPrefs.GetString("ArkReceipt", string.Empty);
                if (string.IsNullOrEmpty(allReceiptJsonString))
                {
                    allReceiptJsonString = new JSON().serialized;
                }

                allReceipt.serialized = allReceiptJsonString;

                var list = allReceipt.ToArray<JSON>("data");
                for (int i = 0; i < list.Length; ++i)
                {
                    // This check runs before each add, so with MaxReceipt 10000 loading stops once
                    // 10001 entries are held. The next AddReceipt or SaveReceipt trims the list
                    // back to 10000.
                    if (_data.Count > MaxReceipt)
                    {
                        break;
                    }

                    _data.Add(list[i]);
                }
            }

            public int Count
            {
                get { return data.Count; }
            }

            /// <summary>
            /// Removes from index 0, the oldest end. For example, MaxReceipt 3 with 5 receipts
            /// removes the first two and returns true.
            /// </summary>
            private bool ensureReceiptLength()
            {
                bool modified = false;
                while (MaxReceipt > 0 && data.Count > MaxReceipt)
                {
                    data.RemoveAt(0);
                    modified = true;
                }
                return modified;
            }
        }

        #endregion
    }
}
