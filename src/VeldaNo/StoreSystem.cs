/*
 * Sends item-store commands to the server through the base HTTP system and turns each reply into
 * shared state and events. Every Send method builds a JSON payload and passes it to sendCmd under
 * a command name, and init maps those same names to the private reply handlers. Each handler reads
 * the status flag, parses data on success, writes results into the DataMgr singleton where needed,
 * raises its event with the outcome, and on failure hands the reply to GameManager.GameCmdError.
 * Product lists and car lists share one command and one handler, which picks a single listener for
 * each reply.
 */
using VeldaNo;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace VeldaNo
{
    public class StoreSystem : BaseHttpSystem
    {
        /// <summary>
        /// Raised by onGetList only when OnGetCarListResponse has no subscriber; it carries the
        /// parsed products, or an empty list on failure.
        /// </summary>
        public event Action<bool, List<ProductProfile>> OnGetListResponse;
        /// <summary>
        /// Arguments in order: success, sDCoin, diamond, dd_coin, the inventory list (null on
        /// failure or when data is missing), and the error code (empty on success).
        /// </summary>
        public event Action<bool, int, int, int, List<string>, string> OnBuyItemResponse;
        /// <summary>
        /// Takes precedence over OnGetListResponse: while it has a subscriber, it receives every
        /// GetList reply, including replies to SendGetList.
        /// </summary>
        public event Action<bool, List<ProductProfile>> OnGetCarListResponse;
        public event Action<bool> OnGetInfoResponse;
        public event Action<bool> OnSetViewLogReplyResponse;
        public event Action<bool> OnGetConsumeItem;
        public event Action<bool> OnSetConsumeItem;
        /// <summary>
        /// The second argument is the count read from the reply data, or 0 on failure.
        /// </summary>
        public event Action<bool, int> OnUseConsumeItem;

        public StoreSystem() : base("appCid_ItemStore", true) { }

        /// <summary>
        /// Each name must match the string its Send method passes to sendCmd so that the reply
        /// reaches the right handler.
        /// </summary>
        protected override void init()
        {
            registerOnMsg("appCmd_GetList", onGetList);
            registerOnMsg("appCmd_BuyItem", onBuyItem);
            registerOnMsg("appCmd_GetInfo", onGetInfo);
            registerOnMsg("appCmd_GetEvent", onGetEvent);
            registerOnMsg("appCmd_SetEventReply", onSetEventReply);
            registerOnMsg("appCmd_SetViewLogReply", onSetViewLogReply);
            registerOnMsg("appCmd_ChangeItem", onSendChangeItem);
            registerOnMsg("appCmd_GetConsumeItem", onGetConsumeItem);
            registerOnMsg("appCmd_SetConsumeItem", onSetConsumeItem);
            registerOnMsg("appCmd_UseConsumeItem", onUseConsumeItem);
        }

        /// <summary>
        /// Drops the listeners of the first five events; the three consume-item events keep theirs.
        /// </summary>
        protected override void ClearMyCallback()
        {
            OnGetListResponse = null;
            OnBuyItemResponse = null;
			OnGetCarListResponse = null;
			OnGetInfoResponse = null;
			OnSetViewLogReplyResponse = null;
        }

        /// <summary>
        /// cash_type is added only when it is not None and owner only for a non-empty list, while
        /// type is always sent as the enum's integer. For example, SendGetList(t) with no other
        /// arguments sends just {"type": (int)t}.
        /// </summary>
        public void SendGetList(ItemType type, CashType cashType = CashType.None, params string[] owners)
        {
            JSON json = new JSON();
            if (cashType != CashType.None)
            {
                json["cash_type"] = cashType.ToString();
            }

            if(owners != null && owners.Length > 0)
            {
                json["owner"] = owners;
            }

            //商店類型
            json["type"] = (int)type;

            sendCmd("appCmd_GetList", json);
        }

        /// <summary>
        /// Uses the same command as SendGetList, fixed to the Car type with no owner filter, so the
        /// reply goes through onGetList.
        /// </summary>
        public void SendGetCarList(CashType cashType = CashType.None)
        {
            JSON json = new JSON();
            if(cashType != CashType.None)
            {
                json["cash_type"] = cashType.ToString();
            }
            json["type"] = (int)ItemType.Car;
            sendCmd("appCmd_GetList", json);
        }

        /// <summary>
        /// Wraps the single item in a one-element item_list array; every flag and the sale price
        /// are sent on every call, defaults included.
        /// </summary>
        public void SendBuyItem(string item_id, string owner = "", string paint = "", bool is_return_money = true, bool is_return_inventory = true,
                                 bool no_change_outfit = true, bool use_currency2 = false, float sale_price = 0)
        {            
            JSON json = new JSON();
            JSON jsonItem = new JSON();

            jsonItem["id"] = item_id;
            // An empty owner is left out, but paint is left out only when it is null, so an empty
            // paint string is still sent.
            if (owner != string.Empty)
                jsonItem["owner"] = owner;
            if(paint != null)
                jsonItem["paint"] = paint;
            
            json["item_list"] = new JSON[] { jsonItem };
            json["is_return_money"] = is_return_money;
            json["is_return_inventory"] = is_return_inventory;
            json["no_change_outfit"] = no_change_outfit;
            json["use_currency2"] = use_currency2;
            json["sale_price"] = sale_price;

            sendCmd("appCmd_BuyItem", json);
        }

        public void SendGetInfo()
        {
            JSON json = new JSON();
            // The current language from GameManager is sent as the enum's name.
            json["lang"] = ValriZo.ISingletonMonoDynamic<GameManager>.Inst.CurLanguage.ToString();
            sendCmd("appCmd_GetInfo", json);
        }

        public void SendGetEvent(EventType eventType)
        {
            JSON json = new JSON();
            json["type"] = (int)eventType;
            sendCmd("appCmd_GetEvent", null);
        }

        public void SendSetEventReply(List<string> idList)
        {
            JSON json = new JSON();
            json["id_list"] = idList;
            sendCmd("appCmd_SetEventReply", json);
        }

        public void SendSetViewLogReply(ViewType viewType, List<string> idList)
        {
            JSON json = new JSON();
            // The view type is sent as its integer, and the ids go under view_list.
            json["type"] = (int)viewType;
            json["view_list"] = idList;

            sendCmd("appCmd_SetViewLogReply", json);
        }

        /// <summary>
        /// The reply handler raises no event, so callers get no completion callback from this
        /// class.
        /// </summary>
        public void SendChangeItem(string id, string owner, bool remove = false)
        {
            JSON json = new JSON();
            json["id"] = id;
            json["owner"] = owner;
            json["remove"] = remove;
            sendCmd("appCmd_ChangeItem", json);
        }

        public void SendGetConsumeItem()
        {
            // Sends no payload; the reply replaces DataMgr.ConsumeItemList in onGetConsumeItem.
            sendCmd("appCmd_GetConsumeItem", null);
        }

        public void SendSetConsumeItem(string id, bool autoUse)
        {
            JSON jsonBuy = new JSON();
            // auto_use is a map from the item id to 1 or 0. For example, id "a" with autoUse true
            // sends {"auto_use":{"a":1}}.
            jsonBuy[id] = autoUse == true ? 1 : 0;

            JSON json = new JSON();
            json["auto_use"] = jsonBuy;

            sendCmd("appCmd_SetConsumeItem", json);
        }

        public void SendUseConsumeItem(string id, string car = "", string partner = "", string name = "")
        {
            JSON json = new JSON();
            //要消耗的物品ID
            json["id"] = id;
            // Empty defaults are sent as empty strings, so all four fields are always present.
            json["car"] = car;
            json["partner"] = partner;
            json["name"] = name;

            sendCmd("appCmd_UseConsumeItem", json);
        }
        
        /// <summary>
        /// On success, only the first key under data is read as the product array. If data has no
        /// keys, jsonData stays null and listeners get an empty list.
        /// </summary>
        private void onGetList(JSON json)
        {
            bool isSuccess = json.ToBoolean("status");
            List<ProductProfile> arrayList = new List<ProductProfile>();
            if (isSuccess == true)
            {
                JSON data = json.ToJSON("data");
                JSON[] jsonData = null;
                foreach (string key in data.fields.Keys)
                {
                    jsonData = data.ToArray<JSON>(key);
                    // The break stops after the first key, so which array is used depends on the
                    // order of data.fields.
                    break;
                }

                if (jsonData != null)
                {
                    for (int i = 0; i < jsonData.Length; i++)
                    {
                        ProductProfile arrayItem = new ProductProfile();
                        arrayItem.Parsing(jsonData[i]);
                        arrayList.Add(arrayItem);
                    }
                }
            }

            // Only one listener gets the list: the car-list event wins whenever it has a
            // subscriber.
            if (OnGetCarListResponse != null)
            {
                OnGetCarListResponse(isSuccess, arrayList);
            }
            else if (OnGetListResponse != null)
            {
                OnGetListResponse(isSuccess, arrayList);
            }

            // The error report runs after the listeners have been notified.
            if (isSuccess == false)
            {
                ValriZo.ISingletonMonoDynamic<GameManager>.Inst.GameCmdError(json, true);
            }
        }


        /// <summary>
        /// On success it pulls the three currency values and the inventory from data. When vip_time
        /// is present, it stores that value in both StoreInfo and VIPInfoData.
        /// </summary>
        private void onBuyItem(JSON json)
        {
            bool isSuccess = json.ToBoolean("status");
            int sDCoin = 0;
            int permanentMoney = 0;
            int dDCoin = 0;
            string errorCode = string.Empty;
            List<string> inventoryData = null;

            if (isSuccess == true)
            {
                JSON data = json.ToJSON("data");
                // If the data block is missing, the currencies stay at 0 and the inventory stays
                // null while success is still reported.
                if (data != null)
                {
                    sDCoin = data.ToInt("sDCoin");
                    permanentMoney = data.ToInt("diamond");
                    dDCoin = data.ToInt("dd_coin");
                    inventoryData = data.ToList<string>("inventory");

                    if (data.ContainsKey("vip_time"))
                    {                      
                        long time = data.ToInt64("vip_time");
                        ValriZo.ISingleton<DataMgr>.Inst.StoreInfo.VipTime = time;
                        ValriZo.ISingleton<DataMgr>.Inst.VIPInfoData.VipTime = time;
                        // A zero or negative time is stored but starts no lobby update and sets no
                        // timer.
                        if (time > 0)
                        {
                            ValriZo.ISingletonMono<ArkUIMgr>.Inst.GetUIComponent<LobbyUIHandler>(UI.Lobby).StartVIPInfoUpdateProcess();
                            ValriZo.ISingletonMono<DataTimerAutoRefreshItem>.Inst.SetTimestamp(time);
                        }
                    }
                }
            }

            if (OnBuyItemResponse != null)
            {
                if (isSuccess == true)
                {
                    OnBuyItemResponse(isSuccess, sDCoin, permanentMoney, dDCoin, inventoryData, string.Empty);
                }
                else
                {
                    // The error code is read only here, when a listener exists. With no listener,
                    // errorCode stays empty and the check below always reports the failure.
                    JSON error = json.ToJSON("error");
                    errorCode = error.ToString("code");
                    OnBuyItemResponse(isSuccess, sDCoin, permanentMoney, dDCoin, inventoryData, errorCode);
                }
            }

            if (isSuccess == false)
            {
                // These two codes return without the GameCmdError report; listeners have already
                // received the code.
                if( errorCode == "1060522" || errorCode == "1060520")
                {
                    return;
                }
                else
                {
                    ValriZo.ISingletonMonoDynamic<GameManager>.Inst.GameCmdError(json, true);
                }                 
            }
        }

        /// <summary>
        /// On success it rebuilds the store snapshot in DataMgr.StoreInfo, creating it if it is
        /// null, and then asks TabHintHandler to refresh. Listeners get only the success flag.
        /// </summary>
        private void onGetInfo(JSON json)
        {
            bool isSuccess = json.ToBoolean("status");
            Dictionary<ItemType, int> totalStoreItemCount = new Dictionary<ItemType, int>();
            string[] totalOutfit = null;
            string[] totalSallingSecretary = null;
            List<string> totalStoreHint = null;
            List<ItemType> totalStoreHintType = null;

            List<CarSelectItem> carSelectList = null;
            List<CarSelectItem> exchangeCarList = null;
            Dictionary<ItemType, List<string>> totalStoreHint2 = new Dictionary<ItemType, List<string>>();

            if (isSuccess == true)
            {
                JSON data = json.ToJSON("data");
                JSON jsonStoreItemCount = data.ToJSON("store_item_count");
                foreach (string key in jsonStoreItemCount.fields.Keys)
                {
                    // Keys are numeric strings cast to ItemType. For example, key "3" with value 5
                    // gives the entry (ItemType)3 -> 5. A non-numeric key throws from int.Parse,
                    // and two keys that parse to the same type throw from Add.
                    totalStoreItemCount.Add((ItemType)int.Parse(key), jsonStoreItemCount.ToInt(key));
                }

                totalOutfit = data.ToArray<string>("outfit_all_owner");
                totalSallingSecretary = data.ToArray<string>("secretary_all_owner");
                totalStoreHint = data.ToList<string>("hint_icon_list");
                totalStoreHintType = new List<ItemType>();
                // hint_icon_list holds type numbers as strings, and only the converted ItemType
                // list is stored.
                for(int i = 0; i < totalStoreHint.Count; i++)
                {
                    totalStoreHintType.Add((ItemType)int.Parse(totalStoreHint[i]));
                }

                JSON jsonStoreHint2 = data.ToJSON("hint_icon_list2");
                foreach (string key in jsonStoreHint2.fields.Keys)
                {
                    List<string> hintList = jsonStoreHint2.ToList<string>(key);
                    totalStoreHint2.Add((ItemType)int.Parse(key), hintList);
                }

                JSON[] jsonCarItemSelectData = data.ToArray<JSON>("car_select_list");
                carSelectList = new List<CarSelectItem>();
                // Each entry copies own, car, type, counts and time; the exchange list below is
                // parsed the same way.
                for (int i = 0; i < jsonCarItemSelectData.Length; i++)
                {
                    CarSelectItem tempCarSelectData = new CarSelectItem();
                    tempCarSelectData.Own = jsonCarItemSelectData[i].ToInt("own");
                    tempCarSelectData.CarName = jsonCarItemSelectData[i].ToString("car");
                    tempCarSelectData.Type = jsonCarItemSelectData[i].ToString("type");
                    tempCarSelectData.Counts = jsonCarItemSelectData[i].ToInt("counts");
                    tempCarSelectData.Time = jsonCarItemSelectData[i].ToInt("time");
                    carSelectList.Add(tempCarSelectData);
                }

                JSON[] jsonExchangeCarSelectData = data.ToArray<JSON>("exchange_car_list");
                exchangeCarList = new List<CarSelectItem>();
                for (int i = 0; i < jsonExchangeCarSelectData.Length; i++)
                {
                    CarSelectItem tempCarSelectData = new CarSelectItem();
                    tempCarSelectData.Own = jsonExchangeCarSelectData[i].ToInt("own");
                    tempCarSelectData.CarName = jsonExchangeCarSelectData[i].ToString("car");
                    tempCarSelectData.Type = jsonExchangeCarSelectData[i].ToString("type");
                    tempCarSelectData.Counts = jsonExchangeCarSelectData[i].ToInt("counts");
                    tempCarSelectData.Time = jsonExchangeCarSelectData[i].ToInt("time");
                    exchangeCarList.Add(tempCarSelectData);
                }

                 //設定商店邏輯.. 進商店跳出哪個商店
                if(ValriZo.ISingleton<DataMgr>.Inst.StoreInfo == null)
                {
                    ValriZo.ISingleton<DataMgr>.Inst.StoreInfo = new StoreInfo();
                }

                JSON jsonStoreButtomnMessages = data.ToJSON("button_msg");
                // A fresh dictionary is made on each reply, so entries from an earlier reply do
                // not survive.
                ValriZo.ISingleton<DataMgr>.Inst.StoreInfo.StoreEntryBtnHits = new Dictionary<string, List<string>>();
                string key_message = string.Empty;
                // Keys run from Button1 to ButtonN, where N is the integer value of
                // StoreEntryShowType.Max. For example, a Max of 3 gives Button1, Button2 and
                // Button3, and each key's string array is copied into a new list.
                for (int i = 0; i < (int)StoreEntryShowType.Max; i++)
                {
                    key_message = "Button" + (i + 1);
                    string[] jsonStoreMsg = jsonStoreButtomnMessages.ToArray<string>(key_message);

                    List<string> de = new List<string>();
                    for (int j = 0; j < jsonStoreMsg.Length; j++)
                    {
                        de.Add(jsonStoreMsg[j]);
                    }
                    ValriZo.ISingleton<DataMgr>.Inst.StoreInfo.StoreEntryBtnHits.Add(key_message, de);
                }

                JSON jsonStoreTag = data.ToJSON("button_tag");
                ValriZo.ISingleton<DataMgr>.Inst.StoreInfo.StoreEntryBtnHitsState = new Dictionary<string, int>();
                key_message = string.Empty;
                // Uses the same key scheme as the messages and reads one integer tag per button.
                for (int i = 0; i < (int)StoreEntryShowType.Max; i++)
                {
                    key_message = "Button" + (i + 1);
                    int jsonTag = jsonStoreTag.ToInt(key_message);

                    ValriZo.ISingleton<DataMgr>.Inst.StoreInfo.StoreEntryBtnHitsState.Add(key_message, jsonTag);
                }

                // The VIP time is stored and passed to the refresh timer whether or not it is
                // positive, unlike in onBuyItem.
                ValriZo.ISingleton<DataMgr>.Inst.StoreInfo.VipTime = data.ToInt64("vip_time");
                ValriZo.ISingletonMono<DataTimerAutoRefreshItem>.Inst.SetTimestamp(ValriZo.ISingleton<DataMgr>.Inst.StoreInfo.VipTime);

                // These fields are assigned only after all parsing, so an exception above leaves
                // them holding values from the previous reply.
                ValriZo.ISingleton<DataMgr>.Inst.StoreInfo.TotalStoreItemCount = totalStoreItemCount;
                ValriZo.ISingleton<DataMgr>.Inst.StoreInfo.TotalSallingOutfitOwner = totalOutfit;
                ValriZo.ISingleton<DataMgr>.Inst.StoreInfo.TotalSallingSecretary = totalSallingSecretary;
                ValriZo.ISingleton<DataMgr>.Inst.StoreInfo.TotalStoreHint = totalStoreHintType;
                ValriZo.ISingleton<DataMgr>.Inst.StoreInfo.CarSelectList = carSelectList;
                ValriZo.ISingleton<DataMgr>.Inst.StoreInfo.ExchangeCarList = exchangeCarList;
                ValriZo.ISingleton<DataMgr>.Inst.StoreInfo.TotalStoreHint2 = totalStoreHint2;

                // Runs after StoreInfo is fully updated, so the hint handler reads the new values.
                ValriZo.ISingleton<TabHintHandler>.Inst.UpdateStoreInfo();
            }
			
			if (OnGetInfoResponse != null)
            {
                OnGetInfoResponse(isSuccess);
            }

            if (isSuccess == false)
            {
                ValriZo.ISingletonMonoDynamic<GameManager>.Inst.GameCmdError(json, true);
            }
        }
        
        private void onGetEvent(JSON json)
        {
        }

        private void onSetEventReply(JSON json)
        {
        }

        /// <summary>
        /// Passes the status to listeners and reports failures; nothing is stored.
        /// </summary>
        private void onSetViewLogReply(JSON json)
        {
            bool isSuccess = json.ToBoolean("status");

            if(OnSetViewLogReplyResponse != null)
            {
                OnSetViewLogReplyResponse(isSuccess);
            }

            if (isSuccess == false)
            {
                ValriZo.ISingletonMonoDynamic<GameManager>.Inst.GameCmdError(json, true);
            }
        }
        
        /// <summary>
        /// GameCmdError is called with false, and when it returns true the handler stops before
        /// reading the error code. No event is raised in either case.
        /// </summary>
        private void onSendChangeItem(JSON json)
        {
            bool isSuccess = json.ToBoolean("status");
            string errorCode = null;

            if (isSuccess == false)
            {
                if (ValriZo.ISingletonMonoDynamic<GameManager>.Inst.GameCmdError(json, false) == true)
                {
                    return;
                }

                JSON error = json.ToJSON("error");
                errorCode = error.ToString("code");
            }
        }

        /// <summary>
        /// Each key of data is an item ID whose value holds count and auto_use. An auto_use of
        /// exactly 1 means true and any other value means false.
        /// </summary>
        private void onGetConsumeItem(JSON json)
        {
            bool isSuccess = json.ToBoolean("status");

            if(isSuccess == true)
            {
                JSON data = json.ToJSON("data");
                List<ConsumeItem> tempList = new List<ConsumeItem>();
                foreach (KeyValuePair<string, object> pair in data.fields)
                {
                    ConsumeItem tempItem = new ConsumeItem();
                    tempItem.ID = pair.Key;
                    // Each value must be a JSON object, or the cast throws.
                    tempItem.Count = ((JSON)pair.Value).ToInt("count");
                    tempItem.AutoUse = ((JSON)pair.Value).ToInt("auto_use") == 1 ? true : false;
                    tempList.Add(tempItem);
                }

                // The whole list is replaced, so items absent from the reply are dropped.
                ValriZo.ISingleton<DataMgr>.Inst.ConsumeItemList = tempList;
            }

            if (OnGetConsumeItem != null)
            {
                OnGetConsumeItem(isSuccess);
            }

            if (isSuccess == false)
            {
                ValriZo.ISingletonMonoDynamic<GameManager>.Inst.GameCmdError(json, true);
            }
        }

        private void onSetConsumeItem(JSON json)
        {
            // Only the status is read; the stored consume list is not updated here.
            bool isSuccess = json.ToBoolean("status");

            if (OnSetConsumeItem != null)
            {
                OnSetConsumeItem(isSuccess);
            }

            if (isSuccess == false)
            {
                ValriZo.ISingletonMonoDynamic<GameManager>.Inst.GameCmdError(json, true);
            }
        }

        /// <summary>
        /// The count is read from data only on success, so listeners receive 0 on failure.
        /// </summary>
        private void onUseConsumeItem(JSON json)
        {
            int nowCount = 0;

            bool isSuccess = json.ToBoolean("status");
            if (isSuccess == true)
            {
                JSON data = json.ToJSON("data");
                nowCount = data.ToInt("count");
            }

            if (OnUseConsumeItem != null)
            {
                OnUseConsumeItem(isSuccess, nowCount);
            }

            if (isSuccess == false)
            {
                ValriZo.ISingletonMonoDynamic<GameManager>.Inst.GameCmdError(json, true);
            }
        }
    }
}
