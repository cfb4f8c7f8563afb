/*
 * Sells in-game products through the ArkPay plugin and keeps purchases in step with the game
 * server's "store" commands. Pay data is fetched first (GetPayData or GetMultiplePayData) and
 * parsed into Products. Init then starts ArkPay, whose init callback resolves purchases Google
 * Play still holds. A purchase runs StartBuying, then create_order, then ArkPay.Buy, then the pay
 * result, then receive_receipt. Receipts are kept in ArkPay.ReceiptStorage until the server
 * answers, and then items are granted or the next stored receipt is sent. Callbacks share payType,
 * lastOrderProduct, ServerGameConsume and landeTo, so one order is tracked at a time.
 */
using System.Collections;
using System.Collections.Generic;
using Ark;
using UnityEngine;
using ValriZo;
using VeldaNo;
using System;
/// <summary>
/// The ArkPay event handlers are attached when the object is built. Store commands go through the
/// LandeTo passed to GetPayData, GetMultiplePayData or SendStoredReceipt, so one of these must run
/// before any command is sent.
/// </summary>
public class StoreSystem
{
    /// <summary>
    /// Shared by all instances and never assigned here. It is the player that sendReceiptCallback
    /// passes to giveItem when a receipt has client_give set.
    /// </summary>
    private static PlayerData playerA = null;

    private static bool manualCrash = false;
    /// <summary>
    /// The pay type of the current flow. It is set from pay data, by StartBuying, and from the
    /// stored receipt in sendReceiptCallback. It is read when building product keys and item_given
    /// requests.
    /// </summary>
    string payType = string.Empty;

    /// <summary>
    /// One purchasable product, read from one entry of the server's "products" object. Items maps
    /// backend codes to amounts, and giveItem applies them.
    /// </summary>
    public class Product
    {
        public string ProductName = string.Empty;
        public string PayType = string.Empty;
        public string CurrencyId = string.Empty;
        public double Price = 0;
        public string PayId = string.Empty;
        public JSON Items;
        public JSON BonusItems;
        public int BackendId;

        public Product(string productName, string payType, JSON payDataProduct)
        {
            this.ProductName = productName;
            this.PayType = payType;
            // The fields below are filled from the product's JSON entry. The currency id is also
            // passed on to ArkLog as the currency name.
            this.CurrencyId = payDataProduct.ToString("currency_id");
            this.Price = payDataProduct.ToFloat("price");
            this.PayId = payDataProduct.ToString("pay_id");
            this.Items = payDataProduct.ToJSON("items");
            this.BonusItems = payDataProduct.ToJSON("bonus_items");
            this.BackendId = payDataProduct.ToInt("backend_id");
            ArkLog.API.Inst.SetCurrencyName(this.CurrencyId);
        }

        public override string ToString()
        {
            return "ProductName=" + ProductName + " PayType=" + PayType + " CurrencyId=" + CurrencyId + " Price=" + Price + " PayId=" + PayId + " Items=" + Items.serialized + " BonusItems=" + BonusItems.serialized + " BackendId" + BackendId;
        }
    }

    /// <summary>
    /// Holds the player's local balances. Numeric backend codes pick the field: 100001 is diamond,
    /// 100002 is coin and 100003 is freeSpin.
    /// </summary>
    public class PlayerData
    {
        public int diamond;
        public float coin;
        public int freeSpin;

        public PlayerData(int diamond = 0, float coin = 10000, int freeSpin = 0)
        {
            this.diamond = diamond;
            this.coin = coin;
            this.freeSpin = freeSpin;
        }

        /// <summary>
        /// Any code other than the three known ones reads as 0.
        /// </summary>
        public double GetValue(int backendCode)
        {
            double value = 0;
            switch (backendCode)
            {
                case 100001:
                    value = this.diamond;
                    break;

                case 100002:
                    value = this.coin;
                    break;

                case 100003:
                    value = this.freeSpin;
                    break;

                default:
                    value = 0;
                    break;
            }
            return value;
        }

        /// <summary>
        /// The float amount is cast to int before it is added, for coin too, so 2.7 adds 2. An
        /// unknown code changes nothing and returns false.
        /// </summary>
        public bool AddValue(int backendCode, float value)
        {
            switch (backendCode)
            {
                case 100001:
                    this.diamond += (int)value;
                    break;

                case 100002:
                    this.coin += (int)value;
                    break;

                case 100003:
                    this.freeSpin += (int)value;
                    break;

                default:
                    return false;
            }

            return true;
        }

        public override string ToString()
        {
            return "Player diamond=" + diamond + " coin=" + coin + " freeSpin=" + freeSpin;
        }
    }

    /// <summary>
    /// In single pay data mode the keys are the raw product keys. In multi mode they are key + "_"
    /// + pay_type, for example "gem100_GooglePlay".
    /// </summary>
    public Dictionary<string, Product> Products = new Dictionary<string, Product>();

    /// <summary>
    /// The server connection used for every store command. GetPayData, GetMultiplePayData and
    /// SendStoredReceipt replace it.
    /// </summary>
    private LandeTo landeTo = null;

    /// <summary>
    /// Holds the last single-mode pay data response. Init and the Google Play reinit in
    /// gamePayCallback pass it to ArkPay.
    /// </summary>
    private JSON payData = null;
    /// <summary>
    /// Set only by GetMultiplePayData. When true, createOrder and sendReceiptCallback look products
    /// up by key + "_" + payType.
    /// </summary>
    bool ismultiPayData = false;
    List<JSON> multipayData = null;
    /// <summary>
    /// Starts as the serialized create_order request. createOrderCallback adds purchase_id and
    /// CreateTime to it. It is the base of every receipt and terminate message for the current
    /// order.
    /// </summary>
    private JSON lastOrderProduct = new JSON();

    /// <summary>
    /// True from a successful create_order until the ArkPay pay result arrives.
    /// </summary>
    public bool Buying = false;
    /// <summary>
    /// Read from pay data. When true, stored receipts are resent all at once by
    /// sendAllStoreReceipt, not one by one.
    /// </summary>
    public bool isSendAll = false;

    public enum PayForm
    {
        Mobile,
        QRpay
    }

    /// <summary>
    /// Chosen by Init. With QRpay, Init skips ArkPay setup, and createOrderCallback sends the
    /// server response as the receipt without calling ArkPay.Buy.
    /// </summary>
    PayForm payform;

    /// <summary>
    /// The consume log for the current order. createOrder creates it, or sendReceiptCallback
    /// creates it when a resent receipt arrives with none set. giveItem reports granted items
    /// through it.
    /// </summary>
    ArkLog.API.ClassServerGameConsume ServerGameConsume;

    //Create object

    public StoreSystem()
    {
        // ArkPay.ClearEventHandler is called before the three subscriptions below. These handlers
        // drive init completion, purchase results and item detail logging.
        ArkPay.ClearEventHandler();
        ArkPay.GamePayInitCallbackEvent += gamePayInitCallback;
        ArkPay.GamePayResultEvent_Verify += gamePayCallback;
        ArkPay.GameItemDetailCallbackEvent += getItemDetailCallback;

    }

    //Parse initial data

    private bool parsePayData(JSON payData)
    {
        bool ok = true;

        // Replaces the product table. Each product keeps the raw key, and its ProductName gets the
        // pay type added: "gem100" under GooglePlay is stored as Products["gem100"] with the name
        // "gem100_GooglePlay". Any exception, such as a missing "products" field or a duplicate
        // key, is logged and gives false.
        try
        {
            this.payData = payData;
            this.payType = payData.ToString("pay_type");
            JSON jsProducts = payData.ToJSON("products");
            this.Products.Clear();
            List<string> keys = new List<string>(jsProducts.fields.Keys);
            for (int i = 0; i < keys.Count; i++)
            {
                this.Products.Add(keys[i], new Product(keys[i] + "_" + payData.ToString("pay_type"), this.payType, jsProducts.ToJSON(keys[i])));
            }
        }
        catch (Exception exception)
        {
            ArkDebug.LogError("ParsePayData error: " + exception.ToString());
            ok = false;
        }

        return ok;
    }

    private bool parseMultiplePayData(JSON payData)
    {
        bool ok = true;

        // Appends one response to multipayData, which GetMultiplePayData must have created, and
        // adds its products under key + "_" + pay_type. The product itself keeps the bare key as
        // its name. The first key already present stops the loop, so the keys after it in that
        // response are not added. Products is not cleared here, so responses for different pay
        // types add up.
        try
        {
            this.multipayData.Add(payData);
            JSON jsProducts = payData.ToJSON("products");
            List<string> keys = new List<string>(jsProducts.fields.Keys);
            for (int i = 0; i < keys.Count; i++)
            {
                if (Products.ContainsKey(keys[i] + "_" + payData.ToString("pay_type")))
                {
                    break;
                }
                this.Products.Add(keys[i] + "_" + payData.ToString("pay_type"), new Product(keys[i], payData.ToString("pay_type"), jsProducts.ToJSON(keys[i])));
            }
        }
        catch (Exception exception)
        {
            ArkDebug.LogError("parseMultiplePayData error: " + exception.ToString());
            ok = false;
        }

        return ok;
    }

    /// <summary>
    /// Raised after a single-mode pay data response arrives, even if parsing failed. It is not
    /// raised when the request failed, and GetMultiplePayData never raises it.
    /// </summary>
    public event System.Action OnGetPayData;
    public event System.Action OnInit;
    /// <summary>
    /// Reports how a purchase ended: true with Success, or false with the IAPStatus stage that
    /// failed.
    /// </summary>
    public event System.Action<bool, IAPStatus> OnBuyFinished;

    /// <summary>
    /// With isWebpay, payType must already name an ArkLog.Distributor and no app_id is sent.
    /// Otherwise a null payType becomes "GooglePlay" and the bundle id is added. Enum.Parse ignores
    /// case and throws when the name is not in the enum, or when it is null, as with webpay and no
    /// type.
    /// </summary>
    public void GetPayData(LandeTo landeTo, string payType = null, bool isWebpay = false)
    {
        this.landeTo = landeTo;
        JSON cmdData = new JSON();

        if (isWebpay == true)
        {
            ArkLog.API.Inst.SetDistributor((ArkLog.Distributor)Enum.Parse(typeof(ArkLog.Distributor), payType, true));
            cmdData["pay_type"] = payType;
        }
        else
        {
            if (payType == null)
            {
                payType = "GooglePlay";
            }
            ArkLog.API.Inst.SetDistributor((ArkLog.Distributor)Enum.Parse(typeof(ArkLog.Distributor), payType, true));
            cmdData["pay_type"] = payType;
            cmdData["app_id"] = ArkUtility.BundleId;
        }


        landeTo.SendCmd("store", "get_pay_data", cmdData, getPayDataCallback);
    }

    /// <summary>
    /// On a failed request, pay data is left as it was and OnGetPayData is not raised.
    /// </summary>
    private void getPayDataCallback(string arkType, LandeTo.ResultStatus status, JSON cmdData, string sn, ArkConnModule connModule, JSON extraLocalData)
    {
        if (status != LandeTo.ResultStatus.Ok)
        {
            ArkDebug.LogError("exitGame callback: arkType=" + arkType + " arkStatus=" + status + " error=" + (connModule == null ? "connModule null" : connModule.error));
            return;
        }


        bool ok = parsePayData(cmdData);

        if (!ok)
        {
            ArkDebug.LogError("Parse pay data error");
        }
        else
        {
            ArkDebug.Log("payData:" + payData.serialized);
            // isSendAll is read only when parsing succeeded, so a failed parse keeps the earlier
            // value.
            isSendAll = payData.ToBoolean("isSendAll");
            ArkDebug.Log("isSendAll:" + isSendAll);
        }

        if (OnGetPayData != null)
        {
            OnGetPayData();
        }
    }

    /// <summary>
    /// Sends one get_pay_data request per type and resets multipayData first. SetDistributor runs
    /// for each type, so the last type in the list stays set. Responses are parsed in whatever
    /// order they arrive, and nothing signals when all of them are in.
    /// </summary>
    public void GetMultiplePayData(LandeTo landeTo, string[] payTypeList)
    {
        this.landeTo = landeTo;
        ismultiPayData = true;
        multipayData = new List<JSON>();
        foreach (string type in payTypeList)
        {
            JSON cmdData = new JSON();
            ArkLog.API.Inst.SetDistributor((ArkLog.Distributor)Enum.Parse(typeof(ArkLog.Distributor), type, true));
            cmdData["pay_type"] = type;
            if (type == "GooglePlay")
            {
                cmdData["app_id"] = ArkUtility.BundleId;
            }
            landeTo.SendCmd("store", "get_pay_data", cmdData, getMultiplePayDataCallback);
        }
    }

    /// <summary>
    /// Failed responses are only logged, so that pay type adds no products and is not passed to
    /// ArkPay by Init.
    /// </summary>
    private void getMultiplePayDataCallback(string arkType, LandeTo.ResultStatus status, JSON cmdData, string sn, ArkConnModule connModule, JSON extraLocalData)
    {
        if (status != LandeTo.ResultStatus.Ok)
        {
            ArkDebug.LogError("exitGame callback: arkType=" + arkType + " arkStatus=" + status + " error=" + (connModule == null ? "connModule null" : connModule.error));
            return;
        }


        bool ok = parseMultiplePayData(cmdData);

        if (!ok)
        {
            ArkDebug.LogError("Parse pay data error");
        }
        else
        {
            ArkDebug.Log("payData:" + cmdData.serialized);
        }

    }

    /// <summary>
    /// Only the Mobile form starts ArkPay. Single mode needs payData, which the get_pay_data
    /// callback sets. Multi mode initializes ArkPay once for each stored response and passes null
    /// instead of the LandeTo. Both modes use VerifyMode.Test.
    /// </summary>
    public void Init(PayForm form = PayForm.Mobile)
    {
        payform = form;
        if (payform == PayForm.Mobile)
        {
            if (ismultiPayData)
            {
                foreach (JSON v in multipayData)
                {
                    ArkDebug.Log("Ark show:" + v.serialized);
                    ArkPay.Inst.Init(ArkPay.VerifyMode.Test, v, null);
                }
            }
            else
            {
                ArkDebug.Log("----------payData: " + payData.serialized);
                ArkPay.Inst.Init(ArkPay.VerifyMode.Test, payData, landeTo);
            }
        }
    }

    /// <summary>
    /// After ArkPay reports init, this asks Google Play for purchases the account still owns and
    /// resolves them in a coroutine. OnInit is raised right after the request is made, without
    /// waiting for the answer.
    /// </summary>
    private void gamePayInitCallback(int code, string msg)
    {
        ArkDebug.Log("gamePayInitCallback code: " + code + " msg: " + msg);

        ArkPay.GooglePlay.Inst.GetOwnPurchaseRequest((result) =>
        {
            ArkDebug.Log("GetOwnPurchase: " + result);
            ArkUtility.StartAsync(startResolvingUnfinishedTransaction(result));
        });

        if (OnInit != null) OnInit();
    }

    /// <summary>
    /// Only logs the server's answer to the owned-purchase report. Nothing else depends on it.
    /// </summary>
    private void sendGetOwnPurchaseResultCallback(string arkType, LandeTo.ResultStatus status, JSON cmdData, string sn, ArkConnModule connModule, JSON extraLocalData)
    {
        ArkDebug.Log("sendGetOwnPurchaseResultCallback, status:" + status + ", cmdData:" + cmdData);
    }

    /// <summary>
    /// Turns one App Store transaction, given as JSON text, into a stored receipt. The whole
    /// transaction is reported to the server first. Then a receipt is built with item_given false
    /// and without the "sku" field, and it is added when no stored receipt matches its
    /// transaction_identifier, or updated when one does. After one second all stored receipts are
    /// resent, using isSendAll to choose between all at once and one at a time.
    /// </summary>
    private IEnumerator startResolvingAppStoreUnfinishedTransaction(string data)
    {
        ArkDebug.Log("AppStoreUnfinishedPurchase: " + data);

        JSON result = new JSON();
        result.serialized = data;

        string purchase_id = result.ToString("purchase_id");
        string receipt_id = result.ToString("transaction_identifier");
        this.landeTo.SendCmd("store", "sendGetOwnPurchaseResult", result, this.sendGetOwnPurchaseResultCallback, arkExtraLocalData: result);

        JSON correspondingOrder = new JSON();
        correspondingOrder["pay_type"] = "AppStore";
        correspondingOrder["purchase_id"] = purchase_id;
        result.fields.Remove("sku");
        correspondingOrder["pay_data"] = result;
        correspondingOrder["version"] = GameManager.Inst.LocalConfig.Version;
        correspondingOrder["item_given"] = false;
        ArkDebug.Log("correspondingOrder:" + correspondingOrder.serialized);

        if (ArkPay.ReceiptStorage.Inst.GetReceiptByReceiptId(receipt_id) == null)
        {
            ArkDebug.Log("AddReceipt");
            ArkPay.ReceiptStorage.Inst.AddReceipt(correspondingOrder);
        }
        else
        {
            ArkDebug.Log("UpdateReceipt");
            JSON order = ArkPay.ReceiptStorage.Inst.GetReceiptByPurchaseId(purchase_id);
            ArkPay.ReceiptStorage.Inst.UpdateReceipt(correspondingOrder);
            order = ArkPay.ReceiptStorage.Inst.GetReceiptByPurchaseId(purchase_id);
        }

        yield return new WaitForSeconds(1.0f);

        SendStoredReceipt(this.landeTo, isSendAll);

        yield return null;
    }

    /// <summary>
    /// The text is Google Play's owned-purchase answer. Its "havepurchased" field must hold a list,
    /// or the cast throws. The full answer is reported to the server only when that list has
    /// entries.
    /// </summary>
    private IEnumerator startResolvingUnfinishedTransaction(string data)
    {
        ArkDebug.Log("TotalResolving: " + data);

        JSON result = new JSON();
        result.serialized = data;
        result["pay_type"] = "GooglePlay";
        List<object> resultArray = (List<object>)result["havepurchased"];
        if (resultArray.Count > 0)
        {
            this.landeTo.SendCmd("store", "sendGetOwnPurchaseResult", result, this.sendGetOwnPurchaseResultCallback, arkExtraLocalData: result);
        }
        // Each owned purchase is matched to a stored receipt by its sku (the pay id), and a one
        // second wait follows each one. With three purchases, all stored receipts are resent after
        // about three seconds.
        for (int i = 0; i < resultArray.Count; i++)
        {
            JSON receiptData = (JSON)resultArray[i];
            ArkDebug.Log("Resolving: " + receiptData.serialized);
            string payId = receiptData.ToString("sku");
            JSON correspondingOrder = ArkPay.ReceiptStorage.Inst.GetReceiptByPayId(payId);

            //找不到對應的持有商品
            if (correspondingOrder == null)
            {
                // The purchase id comes from developerPayload. When that is empty, it is taken
                // from the nested signedjsonobj instead.
                string purchase_id = receiptData.ToString("developerPayload");
                if (purchase_id == null || purchase_id.Length == 0)
                {
                    purchase_id = receiptData.ToJSON("signedjsonobj").ToString("developerPayload");
                    ArkDebug.Log("new purchase_id:" + purchase_id);
                }
                correspondingOrder = new JSON();
                correspondingOrder["pay_type"] = "GooglePlay";
                correspondingOrder["purchase_id"] = purchase_id;
                // signedjsonobj and sku are dropped before the purchase data is stored as
                // pay_data. The receipt is added or updated, keyed by its purchase id.
                receiptData.fields.Remove("signedjsonobj");
                receiptData.fields.Remove("sku");
                correspondingOrder["pay_data"] = receiptData;
                correspondingOrder["version"] = GameManager.Inst.LocalConfig.Version;
                correspondingOrder["item_given"] = false;
                if (ArkPay.ReceiptStorage.Inst.GetReceiptByPurchaseId(purchase_id) == null)
                {
                    ArkPay.ReceiptStorage.Inst.AddReceipt(correspondingOrder);
                }
                else
                {
                    ArkPay.ReceiptStorage.Inst.UpdateReceipt(correspondingOrder);
                }
            }
            else
            {
                // A stored receipt exists for this sku, so only its pay_data (with the bundle id
                // added) and its version are refreshed. Its item_given and purchase_id stay as
                // stored.
                receiptData.fields.Remove("signedjsonobj");
                receiptData.fields.Remove("sku");
                receiptData["bundle_id"] = ArkUtility.BundleId;
                correspondingOrder["pay_data"] = receiptData;
                correspondingOrder["version"] = GameManager.Inst.LocalConfig.Version;
                ArkDebug.Log("Update: " + correspondingOrder.serialized);
                ArkPay.ReceiptStorage.Inst.UpdateReceipt(correspondingOrder);
            }
            yield return new WaitForSeconds(1.0f);
        }

        SendStoredReceipt(this.landeTo, isSendAll);
        yield return null;
    }

    //Start buying
    public void StartBuying(string productId, string payType)
    {
        this.payType = payType;
        this.createOrder(productId);
    }

    private void createOrder(string productId)
    {
        // In multi mode the lookup key gets the pay type added: "gem100" with "TwPay" becomes
        // "gem100_TwPay". The Dictionary indexer throws KeyNotFoundException for a product that is
        // not loaded.
        string payProductId = productId;
        if (ismultiPayData)
        {
            payProductId = productId + "_" + payType;
        }
        Product theProduct = Products[payProductId];

        JSON cmdData = new JSON();
        cmdData["pay_type"] = payType;
        cmdData["pay_id"] = Products[payProductId].PayId;
        cmdData["product_id"] = productId;
        // client_give is sent as false. When the server echoes a receipt built from this request,
        // sendReceiptCallback removes it instead of granting items locally.
        cmdData["client_give"] = false;
        cmdData["version"] = GameManager.Inst.LocalConfig.Version;
        cmdData["channel"] = GameManager.Inst.LocalConfig.Channel;
        if (payform == PayForm.QRpay)
        {
            cmdData["is_qrpay"] = true;
        }
        else
        {
            cmdData["is_qrpay"] = false;
        }
        cmdData["app_id"] = "com.example.sd5naviapp";



        // extra_data is attached to the request before it is filled. TwPay adds a bank code to it,
        // and the same object goes to the consume log.
        JSON extraData = new JSON();
        cmdData["extra_data"] = extraData;
        if (payType == "TwPay")
        {
            extraData["pay_bankcode"] = "904";
        }

        this.ServerGameConsume = ArkLog.API.Inst.ServerGameConsume(theProduct.BackendId, string.Empty, theProduct.Price, theProduct.ProductName, extraData);

        cmdData["log_data"] = BackendLog.CraeteConsumeOrderLog();

        // The serialized request becomes lastOrderProduct. This happens before the order is sent,
        // so the callbacks find product_id, pay_type and the other fields there.
        this.lastOrderProduct.serialized = cmdData.serialized;
        Debug.Log("create order cmdData : " + cmdData.serialized);
        this.landeTo.SendCmd("store", "create_order", cmdData, this.createOrderCallback);
    }

    /// <summary>
    /// purchase_id and CreateTime are read before the status check, so failure logs still use
    /// whatever id the response holds.
    /// </summary>
    private void createOrderCallback(string arkType, LandeTo.ResultStatus status, JSON cmdData, string sn, ArkConnModule connModule, JSON extraLocalData)
    {
        string prepayId = string.Empty;
        string code_url = string.Empty;
        string orderinfo = string.Empty;
        JSON signJSON = null;

        string purchaseID = cmdData.ToString("purchase_id");
        double purchaseTime = cmdData.ToDouble("CreateTime");
        if (status != LandeTo.ResultStatus.Ok)
        {
            ArkDebug.LogError("createOrderCallback callback: arkType=" + arkType + " arkStatus=" + status + " error=" + (connModule == null ? "connModule null" : connModule.error));
            BackendLog.SendConsumeFailLog(purchaseID, 100001);
            if (OnBuyFinished != null)
            {
                Debug.Log("iap fail(網路不穩)");
                OnBuyFinished(false, IAPStatus.CreateOrderNetworkFail);
            }
            return;
        }
        ArkDebug.Log("createOrderCallback : arkType=" + arkType + " arkStatus=" + status + " cmdData=" + cmdData.serialized + " sn=" + sn);
        string orderStatus = purchaseID;
        // A purchase_id of "999" is treated as a refused order: it is logged with code 100002 and
        // reported as CreateOrderFail, with no payment started.
        if (orderStatus != "999")
        {
            // purchase_id and CreateTime are saved on lastOrderProduct so that the receipt sent
            // later carries them. The consume log gets the same values.
            this.lastOrderProduct["purchase_id"] = purchaseID;
            this.lastOrderProduct["CreateTime"] = purchaseTime;
            this.ServerGameConsume.SetOrderParam(purchaseTime, purchaseID);

            if (payform == PayForm.QRpay)
            {
                code_url = cmdData.ToString("code_url");
            }
            // For TwPay the pay URL from the response goes into orderinfo, and the game URL is put
            // in signJSON. Other pay types send an empty orderinfo and a null signJSON.
            if (payType == "TwPay")
            {
                orderinfo = cmdData.ToString("payUrl");
                signJSON = new JSON();
                string gameURL = this.landeTo.gameUrl;
                signJSON["game_url"] = gameURL;
            }
            // Buying is set before either branch runs. gamePayCallback clears it, and the QR
            // branch below does not go through that callback.
            Buying = true;
            if (payform == PayForm.QRpay)
            {
                ArkDebug.Log(string.Format("code_url :{0}", code_url));

                // With a QR order no store payment happens on the device. The server's
                // create_order response is resent as the receipt's pay_data.
                JSON cmdDataStr = new JSON();
                cmdDataStr.serialized = cmdData.serialized;
                this.sendReceipt(cmdDataStr);
            }
            else
            {
                ArkDebug.Log("triggering dopay.  orderID: " + purchaseID + "  prepay_id: " + prepayId + "  orderinfo: " + orderinfo + "  signJSON: " + (signJSON == null ? "null" : signJSON.serialized) + "  product_id: " + lastOrderProduct.ToString("product_id"));
                // prepayId is always empty here. The product id comes from lastOrderProduct, not
                // from the response.
                ArkPay.Inst.Buy(this.payType, this.lastOrderProduct.ToString("product_id"), purchaseID, prepayId, orderinfo, signJSON);
            }
        }
        else
        {
            BackendLog.SendConsumeFailLog(purchaseID, 100002);
            if (OnBuyFinished != null)
            {
                Debug.Log("iap fail(網路不穩)");
                OnBuyFinished(false, IAPStatus.CreateOrderFail);
            }
        }
    }

    /// <summary>
    /// ArkPay's verified pay result. Status 0 sends the receipt to the server. Any other status
    /// ends the order: it is logged, the server is told to terminate the receipt, and OnBuyFinished
    /// reports failure.
    /// </summary>
    private void gamePayCallback(int status, JSON receiptInfo)
    {
        ArkDebug.Log(string.Format("gamePayCallback Status:{0}\nMessage:{1}\nPayType:{2}", status.ToString(), receiptInfo.serialized, payType));
        Buying = false;

        if (status == 0)
        {
            this.sendReceipt(receiptInfo);
        }
        else
        {
            IAPStatus iAPStatus = IAPStatus.PayFail;

            int code = receiptInfo.ToInt("resultCode");
            Debug.Log("pay result code : " + code);

            // resultCode 2 is reported as a player cancel with code 100100. Every other code
            // counts as a payment failure with code 100101.
            if (code == 2)
            {
                Debug.Log("iap fail(玩家取消購買)");
                iAPStatus = IAPStatus.PlayerCancelOrdrer;
                BackendLog.SendConsumeFailLog(lastOrderProduct.ToString("purchase_id"), 100100);
            }
            else
            {
                Debug.Log("iap fail(支付失敗)");
                iAPStatus = IAPStatus.PayFail;
                BackendLog.SendConsumeFailLog(lastOrderProduct.ToString("purchase_id"), 100101);
            }

            // A Google Play transaction code of -1012 makes ArkPay initialize again with the
            // single-mode payData and a null LandeTo. The failure is still reported after that.
            if (receiptInfo.ToString("pay_type").CompareTo("GooglePlay") == 0)
            {
                int transactionCode = receiptInfo.ToInt("code");

                if (transactionCode == -1012)
                {
                    ArkDebug.LogWarning("GooglePlay store is updated, reinitializing.. ");
                    ArkPay.Inst.Init(ArkPay.VerifyMode.Test, payData, null);
                }
            }



            sendTerminate(receiptInfo);
            if (OnBuyFinished != null)
            {
                OnBuyFinished(false, iAPStatus);
            }
        }
    }

    /// <summary>
    /// Builds a terminate message from lastOrderProduct with the failed result as pay_data,
    /// item_given false and resend false. The server's reply is only logged.
    /// </summary>
    private void sendTerminate(JSON receiptInfo)
    {
        JSON reData = new JSON();
        reData.serialized = this.lastOrderProduct.serialized;
        reData["pay_data"] = receiptInfo;
        reData["version"] = GameManager.Inst.LocalConfig.Version;
        reData["item_given"] = false;
        reData["resend"] = false;
        ArkDebug.Log("sendTerminate: " + reData.serialized);
        this.landeTo.SendCmd("store", "terminate_receipt", reData, this.sendTerminateCallback, arkExtraLocalData: reData);
    }

    private void sendTerminateCallback(string arkType, LandeTo.ResultStatus status, JSON cmdData, string sn, ArkConnModule connModule, JSON extraLocalData)
    {
        if (status != LandeTo.ResultStatus.Ok)
        {
            ArkDebug.LogError("sendTerminateCallback callback: arkType=" + arkType + " arkStatus=" + status + " error=" + (connModule == null ? "connModule null" : connModule.error));
            return;
        }
        ArkDebug.Log("sendTerminateCallback : arkType=" + arkType + " arkStatus=" + status + " cmdData=" + cmdData.serialized + " sn=" + sn);
    }

    /// <summary>
    /// The receipt is put in ReceiptStorage before it is sent. That way it can still be resent by
    /// SendStoredReceipt if the send fails or the app stops. sendReceiptCallback removes it by the
    /// same object, passed as extraLocalData.
    /// </summary>
    private void sendReceipt(JSON receiptInfo)
    {
        JSON dataSend = new JSON();
        dataSend.serialized = this.lastOrderProduct.serialized;
        dataSend["pay_data"] = receiptInfo;
        dataSend["version"] = GameManager.Inst.LocalConfig.Version;
        dataSend["item_given"] = false;

        ArkPay.ReceiptStorage.Inst.AddReceipt(dataSend);
        if (manualCrash) //The transaction I add to test crash
        {
            Application.Quit();
        }

        ArkDebug.Log("sendReceipt: " + dataSend.serialized);
        Debug.LogFormat("SR- cmdData:{0},landeTo:{1}", dataSend != null, landeTo != null);
        dataSend["resend"] = false;
        // The send is delayed by two seconds through a coroutine. The receipt is not sent from
        // inside this call.
        ArkUtility.StartAsync(delaySendReceipt(dataSend));
    }

    private IEnumerator delaySendReceipt(JSON cmdData)
    {
        yield return new WaitForSeconds(2);

        this.landeTo.SendCmd("store", "receive_receipt", cmdData, this.sendReceiptCallback, arkExtraLocalData: cmdData);
    }

    /// <summary>
    /// Handles the server's answer for both new and resent receipts. extraLocalData is the receipt
    /// that was sent, so status handling works on that exact stored entry.
    /// </summary>
    private void sendReceiptCallback(string arkType, LandeTo.ResultStatus status, JSON cmdData, string sn, ArkConnModule connModule, JSON extraLocalData)
    {
        Debug.LogFormat("RCB- status:{0},conM:{1}", status, connModule != null);
        // On a network failure the receipt stays in storage for a later resend, and the purchase
        // is reported as SendReciptNetworkFail.
        if (status != LandeTo.ResultStatus.Ok)
        {
            ArkDebug.LogError("sendReceiptCallback callback: arkType=" + arkType + " arkStatus=" + status + " error=" + (connModule == null ? "connModule null" : connModule.error));

            BackendLog.SendConsumeFailLog(lastOrderProduct.ToString("purchase_id"), 100200);

            if (OnBuyFinished != null)
            {
                Debug.Log("iap fail(送收據失敗．網路不穩)");
                OnBuyFinished(false, IAPStatus.SendReciptNetworkFail);
            }

            return;
        }
        ArkDebug.Log("sendReceiptCallback : arkType=" + arkType + " arkStatus=" + status + " cmdData=" + cmdData.serialized + " sn=" + sn);
        int order_status = cmdData.ToInt("status");
        // Status 1 means the receipt was rejected. It is removed, the store purchase is still
        // consumed, and the result is reported as ReceiptFail.
        if (order_status == 1)
        {
            ArkPay.ReceiptStorage.Inst.RemoveReceipt(extraLocalData);
            ArkPay.Inst.Consume(cmdData.ToString("product_id"), cmdData.ToString("receipt_id"));
            BackendLog.SendConsumeFailLog(lastOrderProduct.ToString("purchase_id"), 100201);

            if (OnBuyFinished != null)
            {
                Debug.Log("iap fail收據錯誤");
                OnBuyFinished(false, IAPStatus.ReceiptFail);
            }
        }
        else if (order_status == 0)
        {
            // Status 0 means success. payType is taken from the receipt itself, so a resent
            // receipt from another pay type still finds its product: in multi mode "gem100" with
            // "GooglePlay" looks up "gem100_GooglePlay".
            payType = extraLocalData.ToString("pay_type");
            string payProductID = cmdData.ToString("product_id");
            if (ismultiPayData)
            {
                payProductID = cmdData.ToString("product_id") + "_" + payType;
            }
            Product theProduct = Products[payProductID];
            // A receipt resent after a restart can arrive with no consume log for this session.
            // The log is then rebuilt from the product and from the receipt's CreateTime and
            // purchase_id.
            if (ServerGameConsume == null)
            {
                this.ServerGameConsume = ArkLog.API.Inst.ServerGameConsume(theProduct.BackendId, string.Empty, theProduct.Price, theProduct.ProductName, null);
                this.ServerGameConsume.SetOrderParam(extraLocalData.ToDouble("CreateTime"), extraLocalData.ToString("purchase_id"));
            }

            ArkDebug.Log("theProduct: " + theProduct.ToString());

            // When client_give is true, items are granted here and then item_given is sent.
            // Otherwise the receipt is removed, and in one-at-a-time mode the next stored receipt
            // is sent, so the queue drains one receipt per round trip.
            if (extraLocalData.ToBoolean("client_give"))
            {

                this.giveItem(playerA, theProduct, extraLocalData);
            }
            else
            {
                ArkPay.ReceiptStorage.Inst.RemoveReceipt(extraLocalData);
                if (ArkPay.ReceiptStorage.Inst.Count > 0 && !isSendAll)
                {
                    this.SendStoredReceipt(this.landeTo, false);
                }
            }

            // The store purchase is consumed on success whichever branch ran above.
            ArkPay.Inst.Consume(cmdData.ToString("product_id"), cmdData.ToString("receipt_id"));

            if (OnBuyFinished != null)
            {
                Debug.Log("iap success");
                OnBuyFinished(true, IAPStatus.Success);
            }

        }
        else if (order_status == 2)
        {
            BackendLog.SendConsumeFailLog(lastOrderProduct.ToString("purchase_id"), 100202);
        }
        else if (order_status == 4)
        {
            BackendLog.SendConsumeFailLog(lastOrderProduct.ToString("purchase_id"), 100203);
        }
        else
        {
            BackendLog.SendConsumeFailLog(lastOrderProduct.ToString("purchase_id"), 100999);
        }
    }

    /// <summary>
    /// Each key in Items is a backend code in text, parsed with Convert.ToInt32, which throws on a
    /// non-number. For example, with diamond at 10 and Items {"100001":50}, AddValue makes diamond
    /// 60, and the consume log gets the amount 50 and the new balance 60. The balance changes
    /// before the mapping check, so a code with no mapping is still added but not logged.
    /// </summary>
    private void giveItem(PlayerData player, Product theProduct, JSON theReceipt)
    {
        JSON jsFetch = theProduct.Items;
        foreach (string key in jsFetch.fields.Keys)
        {
            int backendCode = System.Convert.ToInt32(key);
            player.AddValue(backendCode, jsFetch.ToFloat(key));
            ArkLog.BackendItem item = new ArkLog.BackendItem(0, 0, "");
            bool mappingOk = ArkLog.Inst.BackendMappings.TryGetValue(backendCode, out item);
            if (!mappingOk)
            {
                ArkDebug.LogError("giveItem getting backend mapping error, invalid key: " + key);
                continue;
            }

            // Mapping type 1 is logged as a coin gain and type 2 as an item gain. Other types are
            // granted but not logged.
            if (item.type == 1)
            {
                ServerGameConsume.GetCoin(backendCode, jsFetch.ToDouble(key), player.GetValue(backendCode), 0);
            }
            else if (item.type == 2)
            {
                ServerGameConsume.GetItem(backendCode, jsFetch.ToDouble(key), player.GetValue(backendCode), 0);
            }
        }

        // With a receipt, item_given goes through SendItemGiven, which removes the receipt once
        // the server confirms.
        if (theReceipt != null)
        {
            SendItemGiven(this.landeTo, theReceipt);
        }
    }

    /// <summary>
    /// Grants items the same way as the overload above. item_given is then sent straight away for
    /// the purchase id, with no stored receipt attached, and its reply is only logged.
    /// </summary>
    private void giveItem(PlayerData player, Product theProduct, string purchaseId)
    {
        JSON jsFetch = theProduct.Items;
        foreach (string key in jsFetch.fields.Keys)
        {
            int backendCode = System.Convert.ToInt32(key);
            player.AddValue(backendCode, jsFetch.ToFloat(key));
            ArkLog.BackendItem item = new ArkLog.BackendItem(0, 0, string.Empty);
            bool mappingOk = ArkLog.Inst.BackendMappings.TryGetValue(backendCode, out item);
            if (!mappingOk)
            {
                ArkDebug.LogError("giveItem getting backend mapping error, invalid key: " + key);
                continue;
            }

            if (item.type == 1)
            {
                ServerGameConsume.GetCoin(backendCode, jsFetch.ToDouble(key), player.GetValue(backendCode), 0);
            }
            else if (item.type == 2)
            {
                ServerGameConsume.GetItem(backendCode, jsFetch.ToDouble(key), player.GetValue(backendCode), 0);
            }
        }

        JSON cmdData = new JSON();
        cmdData["purchase_id"] = purchaseId;
        cmdData["pay_type"] = payType;
        ArkDebug.Log("SendItemGiven(Web): " + cmdData.serialized);
        this.landeTo.SendCmd("store", "item_given", cmdData, delegate (string arkType, LandeTo.ResultStatus status, JSON cmd, string sn, ArkConnModule connModule, JSON extraLocalData)
        {
            if (status != LandeTo.ResultStatus.Ok)
            {
                ArkDebug.LogError("sendItemGivenCallback callback: arkType=" + arkType + " arkStatus=" + status + " error=" + (connModule == null ? "connModule null" : connModule.error));
                return;
            }
            ArkDebug.Log("sendItemGivenCallback : arkType=" + arkType + " arkStatus=" + status + " cmdData=" + cmdData.serialized + " sn=" + sn);
        }, arkExtraLocalData: cmdData);
    }

    /// <summary>
    /// Sends nothing when storage is empty. The given receipt goes along as extraLocalData, so
    /// sendItemGivenCallback can remove that entry.
    /// </summary>
    private void SendItemGiven(LandeTo landeTo, JSON givenReceipt)
    {
        if (ArkPay.ReceiptStorage.Inst.Count > 0)
        {
            string purchaseID = givenReceipt.ToString("purchase_id");
            JSON cmdData = new JSON();
            cmdData["purchase_id"] = purchaseID;
            cmdData["pay_type"] = payType;
            ArkDebug.Log("SendItemGiven: " + cmdData.serialized);
            landeTo.SendCmd("store", "item_given", cmdData, this.sendItemGivenCallback, arkExtraLocalData: givenReceipt);
        }
    }

    /// <summary>
    /// Status 0 or 2 removes the receipt. Status 1 leaves it and stops here, so no further stored
    /// receipts are sent from this reply. Any other status keeps the receipt but still goes on to
    /// resend what is stored.
    /// </summary>
    private void sendItemGivenCallback(string arkType, LandeTo.ResultStatus status, JSON cmdData, string sn, ArkConnModule connModule, JSON extraLocalData)
    {
        if (status != LandeTo.ResultStatus.Ok)
        {
            ArkDebug.LogError("sendItemGivenCallback callback: arkType=" + arkType + " arkStatus=" + status + " error=" + (connModule == null ? "connModule null" : connModule.error));
            return;
        }
        ArkDebug.Log("sendItemGivenCallback : arkType=" + arkType + " arkStatus=" + status + " cmdData=" + cmdData.serialized + " sn=" + sn);
        int order_status = cmdData.ToInt("status");
        if (order_status == 0 || order_status == 2)
        {
            ArkPay.ReceiptStorage.Inst.RemoveReceipt(extraLocalData);
        }
        else if (order_status == 1)
        {
            return;
        }

        if (ArkPay.ReceiptStorage.Inst.Count > 0)
        {
            this.SendStoredReceipt(this.landeTo, isSendAll);
        }
    }

    /// <summary>
    /// Replaces the connection and does nothing when storage is empty. One-at-a-time mode sends
    /// only the first stored receipt (from PeekReceipt) marked resend true. Each later one is sent
    /// from the callbacks after the one before it is handled.
    /// </summary>
    public void SendStoredReceipt(LandeTo landeTo, bool sendall = false)
    {
        this.landeTo = landeTo;
        if (ArkPay.ReceiptStorage.Inst.Count > 0)
        {

            if (sendall)
            {
                List<JSON> dataList;
                dataList = ArkPay.ReceiptStorage.Inst.data;
                List<string> AllReceiptPurchaseID = new List<string>();

                // Purchase ids are collected first, because callbacks remove receipts from storage
                // while the coroutine is still running. Each receipt is looked up again by id just
                // before it is sent.
                foreach (JSON Receipt in dataList)
                {
                    AllReceiptPurchaseID.Add(Receipt["purchase_id"].ToString());
                }

                ArkUtility.StartAsync(sendAllStoreReceipt(AllReceiptPurchaseID));
            }
            else
            {
                JSON theReceipt = ArkPay.ReceiptStorage.Inst.PeekReceipt();
                theReceipt["resend"] = true;
                ArkDebug.Log("sendStoredReceipt: " + theReceipt.serialized);
                this.landeTo.SendCmd("store", "receive_receipt", theReceipt, this.sendReceiptCallback, arkExtraLocalData: theReceipt);
            }
        }
    }

    /// <summary>
    /// Sends the stored receipts 0.1 seconds apart, each marked resend true, and handles each reply
    /// in sendReceiptCallback.
    /// </summary>
    private IEnumerator sendAllStoreReceipt(List<string> AllReceiptPurchaseID)
    {
        foreach (string purchase_id in AllReceiptPurchaseID)
        {
            JSON theReceipt = ArkPay.ReceiptStorage.Inst.GetReceiptByPurchaseId(purchase_id);
            theReceipt["resend"] = true;
            ArkDebug.Log("sendStoredReceipt: " + theReceipt.serialized);
            this.landeTo.SendCmd("store", "receive_receipt", theReceipt, this.sendReceiptCallback, arkExtraLocalData: theReceipt);
            yield return new WaitForSeconds(0.1f);  //Avoid duplicate
        }
    }

    /// <summary>
    /// Only asks ArkPay for item details. The result goes to getItemDetailCallback, which logs it.
    /// </summary>
    public void GetItemDetail()
    {
        ArkPay.Inst.GetItemDetail();
    }

    private void getItemDetailCallback(bool ok, Dictionary<string, ArkPay.ItemDetail> details)
    {
        if (ok)
        {
            ArkDebug.Log("itemDetails: \n" + ArkUtility.GetDictionaryString(details));
        }
        else
        {
            ArkDebug.LogError("getItemDetail fail");
        }
    }


    /// <summary>
    /// Maps "GooglePlay" and "AppStore" to their distributor values. Any other name gives Unknown,
    /// and a null name throws at CompareTo.
    /// </summary>
    private ArkLog.Distributor toLogDistributor(string distributor)
    {
        ArkLog.Distributor logDistributor = ArkLog.Distributor.Unknown;
        if (distributor.CompareTo("GooglePlay") == 0)
        {
            logDistributor = ArkLog.Distributor.GooglePlay;
        }
        else if (distributor.CompareTo("AppStore") == 0)
        {
            logDistributor = ArkLog.Distributor.AppStore;
        }

        return logDistributor;
    }
}
