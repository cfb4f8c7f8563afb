/*
 * Requests the item list for one owner and item type, then turns the JSON reply into ItemInfo
 * objects for subscribers. SendGetList and onGetList are paired through the command name
 * "appCmd_GetList", which init registers. On failure, the handler reports an empty list and then
 * passes the reply to the game-wide error handler.
 */
using ValriZo;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VeldaNo
{
    public class InventorySystem : BaseHttpSystem
    {
        #region Public Propety

        #endregion Public Propety

        #region App Process Event

        #endregion App Process Event

        #region User Input Event

        #endregion User Input Event

        #region Override Event

        #endregion Override Event

        #region Callback Event

        //背包内容
        public event Action<bool, List<ItemInfo>> OnGetListResponse;

        #endregion Callback Event

        #region Public Api

        public InventorySystem() : base("appCid_Inventory", true)
        {
        }

        #endregion Public Api

        #region Private Method

        protected override void init()
        {
            registerOnMsg("appCmd_GetList", onGetList);
        }

        protected override void ClearMyCallback()
        {
            OnGetListResponse = null;
        }
        /// <summary>
        /// The ItemType enum goes out as its integer value, so changing the enum's numbering
        /// changes what the server receives.
        /// </summary>
        public void SendGetList(ItemType type, string owner)
        {
            JSON payload = new JSON();
            payload["type"] = (int)type; //類別
            payload["owner"] = owner;

            sendCmd("appCmd_GetList", payload);
        }

        #endregion Private Method

        #region Private Event
        //获取背包里物品
        private void onGetList(JSON json)
        {
            bool status = json.ToBoolean("status");

            List<ItemInfo> items = new List<ItemInfo>();
            // The list is created before the status check, so subscribers always get a list, never
            // null; on failure it stays empty.
            if (status)
            {
                JSON[] datas = json.ToArray<JSON>("data");

                foreach (JSON data in datas)
                {
                    ItemInfo info = new ItemInfo();

                    // Each field is copied only when its key is present, so an entry that lacks
                    // "id" or "owner" keeps ItemInfo's default value for it instead of failing the
                    // read.
                    if (data.fields.ContainsKey("id"))
                        info.ID = data.ToString("id");

                    if (data.fields.ContainsKey("owner"))
                        info.Owner = data.ToString("owner");
                                        
                    items.Add(info);
                }
            }

            // Subscribers are notified before the error handling runs, so they see the failure
            // status and the empty list first.
            if (OnGetListResponse != null) OnGetListResponse(status, items);

            if (!status)
            {
                GameManager.Inst.GameCmdError(json, true);
            }
        }

        #endregion Private Event
    }
}
