/*
 * Wraps the client's mail feature as one HTTP command system: public Send methods build JSON
 * requests for listing, reading, opening, claiming attachments from, deleting and debug-sending
 * mail, and a private handler per command turns the reply into typed results. init pairs each
 * command name with its handler, and every handler reads "status", builds its result only when
 * that flag is true, raises the matching public event and then passes failed replies to
 * GameManager.Inst.GameCmdError. Mail titles and bodies go through parseMailContent, which swaps
 * "{...}" placeholders for display names looked up in the UI config tables. The two
 * attachment-claim paths share errorCodeList: each Send call clears it and the matching handler
 * appends the error codes of the reply to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValriZo;
using UnityEngine;
using Ark;

namespace VeldaNo
{
    public class MailSystem : BaseHttpSystem
    {
        /// <summary>
        /// Holds error codes across one attachment claim: SendGetGoods and SendBatchGetGoods clear
        /// it before sending, onGetGoods and onBatchGetGoods add to it, and the same list instance
        /// is handed to event subscribers, so a subscriber keeping the reference will see it
        /// cleared by the next claim request.
        /// </summary>
        List<string> errorCodeList = new List<string>();
        /// <summary>
        /// Passes the command-group name "appCid_Mail" and a true flag to the base system; every
        /// command registered in init belongs to that group.
        /// </summary>
        public MailSystem() :
            base("appCid_Mail", true)
        {
        }

        /// <summary>
        /// Binds each command name to the handler that parses its reply; appCmd_MailGetList also
        /// gets an error hook, so a failed list request can go to OnError_GetList instead of only
        /// to the status check in onGetList.
        /// </summary>
        protected override void init()
        {
            registerOnMsg("appCmd_MailGetUnreadCount", onGetUnReadCount);
            registerOnMsg("appCmd_MailGetList", onGetList);
            RegisterOnErrorByCmdName("appCmd_MailGetList", onError_GetList);
            registerOnMsg("appCmd_MailGetContent", onGetContent);

            registerOnMsg("appCmd_MailOpen", onOpenMail);
            registerOnMsg("appCmd_MailBatchOpen", onBatchOpenMail);

            registerOnMsg("appCmd_MailGetGoods", onGetGoods);
            registerOnMsg("appCmd_MailBatchGetGoods", onBatchGetGoods);
            registerOnMsg("appCmd_MailDelete", onDeleteMail);
            registerOnMsg("appCmd_MailBatchDelete", onBatchDeleteMail);

            registerOnMsg("debugCmd_MailSendSample", onDebugAddMail);
        }

        /// <summary>
        /// Sets all twelve events to null, dropping every subscriber at once, so screens that
        /// subscribed do not keep receiving mail replies after the base system calls this.
        /// </summary>
        protected override void ClearMyCallback()
        {
            OnGetUnReadCountResponse = null;
            OnGetListResponse = null;
            OnError_GetList = null;
            OnGetContentResponse = null;
            OnOpenMailResponse = null;
            OnBatchOpenMailResponse = null;
            OnGetGoodsResponse = null;
            OnGetBatchGoodsResponse = null;
            OnDeleteMailResponse = null;
            OnBatchDeleteMailResponse = null;
            DebugOnAddMailResponse = null;
            OnMailResponseError = null;
        }

        /// <summary>
        /// 获取未读邮件的计数。
        /// </summary>
        public void SendGetUnReadCount()
        {
            sendCmd("appCmd_MailGetUnreadCount", null);
        }

        /// <summary>
        /// 获取指定数量的邮件列表。
        /// </summary>
        /// <param name="count">希望获取的邮件数量。</param>
        public void SendGetList(string language ,int count)
        {
            // The request carries the display language under "lang" and the upper limit under
            // "max_count"; the reply is parsed by onGetList.
            JSON json = new JSON();
            json["lang"] = language;
            json["max_count"] = count;
            sendCmd("appCmd_MailGetList", json);
        }

        /// <summary>
        /// Raised with the status flag, the server's "new_mail" flag and the parsed summaries; on
        /// failure the flags are false and the list is empty but not null.
        /// </summary>
        public event System.Action<bool, bool, List<MailResumeInfo>> OnGetListResponse;

        /// <summary>
        /// Receives the status passed to onError_GetList; with no subscriber the error is reported
        /// as not handled.
        /// </summary>
        public event System.Action<Ark.LandeTo.ResultStatus> OnError_GetList;

        /// <summary>
        /// 获取指定邮件的内容。
        /// </summary>
        /// <param name="id">邮件唯一ID</param>
        public void SendGetContent(string id,string language)
        {
            // The same language key as the list request is sent so the server can return title and
            // body in that language before parseMailContent runs on them.
            JSON json = new JSON();
            json["mail_id"] = id;
            json["lang"] = language;

            sendCmd("appCmd_MailGetContent", json);
        }

        /// <summary>
        /// 打开邮件。
        /// </summary>
        /// <param name="id">邮件唯一ID</param>
        public void SendOpenMail(string id)
        {
            JSON json = new JSON();
            json["mail_id"] = id;
            Debug.Log("SendOpenMail");
            sendCmd("appCmd_MailOpen", json);
        }

        /// <summary>
        /// 批量打开邮件。
        /// </summary>
        /// <param name="ids">邮件唯一ID列表</param>
        public void SendBatchOpenMail(List<string> ids)
        {
            JSON json = new JSON();
            // The id list is put into the request as is; an empty list is still sent.
            json["mail_id_list"] = ids;
            sendCmd("appCmd_MailBatchOpen", json);
        }

        /// <summary>
        /// 领取指定邮件的附件。
        /// </summary>
        /// <param name="id">邮件唯一ID</param>
        public void SendGetGoods(string id)
        {
            // Clearing first means the list passed to OnGetGoodsResponse reflects only the reply
            // to this request.
            errorCodeList.Clear();
            JSON json = new JSON();
            json["mail_id"] = id;
            sendCmd("appCmd_MailGetGoods", json);
        }

        /// <summary>
        /// 批量领取邮件附件。
        /// </summary>
        public void SendBatchGetGoods()
        {
            // No mail ids are sent; the reply groups claimed goods under the field names of its
            // "data" object, which onBatchGetGoods turns into a dictionary.
            errorCodeList.Clear();
            sendCmd("appCmd_MailBatchGetGoods", null);
        }

        /// <summary>
        /// 删除邮件。
        /// </summary>
        /// <param name="id">邮件唯一ID</param>
        public void SendDeleteMail(string id)
        {
            JSON json = new JSON();
            json["mail_id"] = id;
            sendCmd("appCmd_MailDelete", json);
        }

        /// <summary>
        /// 批量删除邮件。
        /// </summary>
        public void SendBatchDeleteMail()
        {
            // No ids are sent here either; the reply's "data" fields map keys to per-entry success
            // flags, read in onBatchDeleteMail.
            sendCmd("appCmd_MailBatchDelete", null);
        }

        /// <summary>
        /// 发送一封测试邮件。
        /// </summary>
        /// <param name="owner">邮件归属者的ArkID</param>
        /// <param name="count">发送的附件总数量</param>
        public void DebugSendAddMail(string owner, int count)
        {
            // Debug request: "owner" and "count" are the only fields sent, and the reply only
            // raises DebugOnAddMailResponse with its status.
            JSON json = new JSON();
            json["owner"] = owner;
            json["count"] = count;
            sendCmd("debugCmd_MailSendSample", json);
        }

        public event Action<bool, int> OnGetUnReadCountResponse;
        /// <summary>
        /// On success reads data.unread_count; on failure the event still fires, with 0, before the
        /// error is passed to GameCmdError.
        /// </summary>
        void onGetUnReadCount(JSON json)
        {
            bool isSuccess = json.ToBoolean("status");
            int num = 0;
            if (isSuccess)
            {
                JSON data = json.ToJSON("data");
                num = data.ToInt("unread_count");
            }

            if (OnGetUnReadCountResponse != null) OnGetUnReadCountResponse(isSuccess, num);
            if (!isSuccess)
            {
                
                GameManager.Inst.GameCmdError(json, true);
            }
        }
        /// <summary>
        /// Builds one MailResumeInfo per entry of data.mail_list in server order; a failed reply
        /// yields an empty list and hasUnRead false.
        /// </summary>
        void onGetList(JSON json)
        {
            bool isSuccess = json.ToBoolean("status");
            List<MailResumeInfo> resumes = new List<MailResumeInfo>();
            bool hasUnRead = false;
            if (isSuccess)
            {
                JSON data = json.ToJSON("data");
                hasUnRead = data.ToBoolean("new_mail");

                // An empty mail_list leaves the loop body unrun and the event receives an empty
                // list.
                JSON[] mail_list = data.ToArray<JSON>("mail_list");
                for (int i = 0; i < mail_list.Length; i++)
                {
                    MailResumeInfo info = new MailResumeInfo();
                    info.ID = mail_list[i].ToString("mail_id");
                    info.SendTime = mail_list[i].ToInt64("send_time");
                    // Titles are parsed without colour tags, since summaries show plain names.
                    info.Title = this.parseMailContent(mail_list[i].ToString("title"), false);
                    info.Goods = mail_list[i].ToBoolean("goods");
                    // The integer status and mail_auto_delete_time are stored as given; the cast
                    // to MailStatus does not check that the number is a defined enum value.
                    info.Status = (MailStatus)mail_list[i].ToInt("status");
                    info.ValidDuration = mail_list[i].ToInt("mail_auto_delete_time");
                    resumes.Add(info);
                }
            }

            if (OnGetListResponse != null) OnGetListResponse(isSuccess, hasUnRead, resumes);
            if (!isSuccess)
            {
                
				GameManager.Inst.GameCmdError(json, true);
            }
        }
        /// <summary>
        /// Returns false when nobody subscribes, so the base system can fall back to its own error
        /// handling, and true after forwarding the status.
        /// </summary>
        bool onError_GetList(Ark.LandeTo.ResultStatus status)
        {
            if (OnError_GetList == null) return false;
            OnError_GetList(status);
            return true;
        }
        public event System.Action<bool, MailInfo> OnGetContentResponse;
        /// <summary>
        /// On success fills a MailInfo from "data", including its attachment list; on failure the
        /// event gets a MailInfo with no fields set, so subscribers must check the flag first.
        /// </summary>
        void onGetContent(JSON json)
        {
            bool isSuccess = json.ToBoolean("status");
            MailInfo detailMail = new MailInfo();
            if (isSuccess)
            {
                JSON data = json.ToJSON("data");
                detailMail.ID = data.ToString("mail_id");      //邮件唯一ID
                detailMail.Type = (MailType)data.ToInt("mail_type");
                detailMail.Sender = data.ToString("sender");    //邮件发送者
                detailMail.Receiver = data.ToString("ark_id");  //邮件接收者
                detailMail.SendTime = data.ToInt64("send_time");    //邮件发送时间
                // Title placeholders get plain names while the content below passes true to wrap
                // each name in a green colour tag; the closing text is stored without placeholder
                // parsing.
                detailMail.Title = this.parseMailContent(data.ToString("title"), false);      //邮件标题

                detailMail.Closing = data.ToString("closing");
                detailMail.Content = this.parseMailContent(data.ToString("content"), true);  //   邮件内容

                List<ItemInfo> itemInfoList = new List<ItemInfo>();
                JSON[] goodsInfoList = data.ToArray<JSON>("goods");  //邮件附件

                for (int counter = 0; counter < goodsInfoList.Length; counter++)
                {
                    // Each attachment becomes an ItemInfo built from its id and owner, then given
                    // its count and item type; an empty "goods" array gives an empty list.
                    ItemInfo itemInfo = new ItemInfo(goodsInfoList[counter].ToString("id"), goodsInfoList[counter].ToString("owner"));
                    itemInfo.ItemCount = goodsInfoList[counter].ToInt("count");
                    itemInfo.ItemType = (ItemType)goodsInfoList[counter].ToInt("type");
                    itemInfoList.Add(itemInfo);
                }

                detailMail.Goods = itemInfoList;
                detailMail.Status = (MailStatus)data.ToInt("status");
                detailMail.ValidDuration = data.ToInt("mail_auto_delete_time");//删除时间长度
            }

            if (OnGetContentResponse != null) OnGetContentResponse(isSuccess, detailMail);
            if (!isSuccess)
            {
                
				GameManager.Inst.GameCmdError(json, true);
            }
        }

        /// <summary>
        /// Replaces each "{...}" placeholder with a name from the config tables, for example "Won
        /// {abc}" becomes "Won " plus CarUIConfig.GetName("abc"), wrapped in
        /// "&lt;color=#00FF00&gt;...&lt;/color&gt;" when changeColor is true; "{ItemType:5}"
        /// becomes ItemTypeTextConfig.GetText("5"), and "{n:id}" with a numeric n looks id up in
        /// the table chosen by (ItemType)n.
        /// </summary>
        string parseMailContent(string content, bool changeColor)
        {
            bool bBeg = false;
            bool doAgain = false;

            int nCount = 0;
            int nStart = 0;
            string tmps = string.Empty;
            // Each pass handles only the first closing brace it finds, replaces every occurrence
            // of that placeholder with string.Replace, and then rescans from just after the last
            // placeholder left unreplaced, because the content string has changed length.
            do
            {
                doAgain = false;
                // Scans from nStart, which only moves forward when a placeholder could not be
                // replaced, so text that has already been rewritten is scanned again from the same
                // point.
                for (int i = nStart; i < content.Length; i++)
                {
                    // A second '{' before a '}' restarts collection, so in "{a{b}" only "{b}" is
                    // treated as a placeholder.
                    if (content[i] == '{')
                    {
                        bBeg = true;
                        tmps = string.Empty;
                        continue;
                    }
                    // tmps now holds the text between the braces; keeping a copy of content lets
                    // the code tell below whether the replacement changed anything.
                    if (content[i] == '}')
                    {
                        string before = content;
                        // 替换
                        string[] ss = tmps.Split(':');
                        // A placeholder with no ':' is taken as a car id; extra ':' parts beyond
                        // the second are ignored by the other two branches.
                        if (ss.Length == 1)
                        {
                            if (changeColor)
                                content = content.Replace("{" + tmps + "}", "<color=#00FF00>" + UIConfigMgr.Inst.CarUIConfig.GetName(tmps) + "</color>");
                            else
                                content = content.Replace("{" + tmps + "}", UIConfigMgr.Inst.CarUIConfig.GetName(tmps));
                        }
                        else if (ss[0] == "ItemType")
                        {
                            // The second part is passed as text to the item-type text table, and
                            // the result is inserted without colour tags even when changeColor is
                            // true.
                            string currency = UIConfigMgr.Inst.ItemTypeTextConfig.GetText(ss[1] + "");
                            content = content.Replace("{" + tmps + "}", currency);
                        }
                        else
                        {
                            // newstr stays empty for any item type without a case below, so such a
                            // placeholder is replaced by nothing (or by an empty colour tag).
                            string newstr = string.Empty;
                            int num = 0;
                            // If the first part is neither "ItemType" nor an integer, content is
                            // left as it was and the check after this block skips past the
                            // placeholder.
                            if (int.TryParse(ss[0], out num))
                            {
                                ItemType type = (ItemType)num;
                                string idname = ss[1];
                                switch (type)
                                {
                                    case ItemType.Car:
                                        newstr = UIConfigMgr.Inst.CarUIConfig.GetName(idname);
                                        break;
                                    case ItemType.Paint:
                                        newstr = UIConfigMgr.Inst.CarPaintConfig.GetName(idname);
                                        break;
                                    case ItemType.Pattern:
                                        newstr = UIConfigMgr.Inst.CarPatternConfig.GetName(idname);
                                        break;
                                    case ItemType.Sticker:
                                        newstr = UIConfigMgr.Inst.StickerConfig.GetName(idname);
                                        break;
                                    case ItemType.Windshield:
                                        newstr = UIConfigMgr.Inst.WindShieldConfig.GetName(idname);
                                        break;
                                    case ItemType.HeadLight:
                                        newstr = UIConfigMgr.Inst.HeadLightConfig.GetName(idname);
                                        break;
                                    case ItemType.TailLight:
                                        newstr = UIConfigMgr.Inst.TailLightConfig.GetName(idname);
                                        break;
                                    case ItemType.Wheel:
                                        newstr = UIConfigMgr.Inst.WheelConfig.GetName(idname);
                                        break;
                                    case ItemType.Wing:
                                        newstr = UIConfigMgr.Inst.WingConfig.GetName(idname);
                                        break;
                                    case ItemType.LEDPattern:
                                        newstr = UIConfigMgr.Inst.LEDPatternConfig.GetName(idname);
                                        break;
                                    case ItemType.LEDColor:
                                        newstr = UIConfigMgr.Inst.LEDColorConfig.GetName(idname);
                                        break;
                                    case ItemType.LicensePlate:
                                        newstr = UIConfigMgr.Inst.LicensePlateConfig.GetName(idname);
                                        break;

                                    case ItemType.Speedometer:
                                        newstr = UIConfigMgr.Inst.SpeedometerConfig.GetName(idname);
                                        break;
                                    case ItemType.Tachometer:
                                        newstr = UIConfigMgr.Inst.TachometerConfig.GetName(idname);
                                        break;
                                    case ItemType.TachometerStyle:
                                        newstr = UIConfigMgr.Inst.TachometerStyleConfig.GetName(idname);
                                        break;

                                    case ItemType.CDAlbum:
                                        newstr = UIConfigMgr.Inst.CDConfig.GetName(idname);
                                        break;
                                    case ItemType.Special:
                                        newstr = UIConfigMgr.Inst.ItemConfig.GetName(idname);
                                        break;
                                    case ItemType.Buff:
                                        newstr = UIConfigMgr.Inst.ItemConfig.GetName(idname);
                                        break;
                                    case ItemType.PhotoFrame:
                                        newstr = UIConfigMgr.Inst.PhotoFrameConfig.GetName(idname);
                                        break;
                                    case ItemType.SecretarySkin:
                                        newstr = UIConfigMgr.Inst.SecretaryClothesConfig.GetName(idname);
                                        break;
                                    case ItemType.Clothing:
                                        // Clothing ids are first mapped through the current
                                        // player's avatar data, so the name lookup depends on the
                                        // loaded player profile.
                                        idname = DataMgr.Inst.PlayerProfile.Avatar.GetClothingIdName(idname) ;
                                        newstr = UIConfigMgr.Inst.PcConfig.GetName(idname);
                                        break;
                                    case ItemType.Diamond:
                                        newstr = UIConfigMgr.Inst.DiamondConfig.GetName(idname);
                                        break;
                                    case ItemType.SdCoin:
                                        newstr = UIConfigMgr.Inst.SDCoinConfig.GetName(idname);
                                        break;
                                    case ItemType.DdCoin:
                                        newstr = UIConfigMgr.Inst.DDCoinConfig.GetName(idname);
                                        break;
                                }

                                // string.Replace swaps every occurrence of the same placeholder in
                                // one pass, so repeated placeholders cost only one lookup.
                                if (changeColor)
                                    content = content.Replace("{" + tmps + "}", "<color=#00FF00>" + newstr + "</color>");
                                else
                                    content = content.Replace("{" + tmps + "}", newstr);
                            }
                        }
                        // When nothing changed, the next pass starts after this '}', otherwise the
                        // same unreplaceable placeholder would be found on every pass until the
                        // cap.
                        if (content == before) nStart = i + 1;
                        bBeg = false;
                        doAgain = true;
                        // Counts handled placeholders; the loop stops after 100 passes, leaving
                        // any later placeholders in the text unchanged.
                        nCount++;
                        break;
                    }
                    if (bBeg)
                        tmps += content[i];
                }
            } while (doAgain && nCount < 100);

            // Content with no braces comes back unchanged after a single scan.
            return content;
        }

        public event System.Action<bool> OnOpenMailResponse;
        /// <summary>
        /// Only the status flag is reported; no mail data is read from the reply.
        /// </summary>
        void onOpenMail(JSON json)
        {
            bool isSuccess = json.ToBoolean("status");
            if (OnOpenMailResponse != null) OnOpenMailResponse(isSuccess);
            if (!isSuccess)
            {
                
				GameManager.Inst.GameCmdError(json, true);
            }
        }

        public event System.Action<bool> OnBatchOpenMailResponse;
        /// <summary>
        /// Same shape as onOpenMail; per-mail results, if the server sends any, are not read.
        /// </summary>
        void onBatchOpenMail(JSON json)
        {
            bool isSuccess = json.ToBoolean("status");
            if (OnBatchOpenMailResponse != null) OnBatchOpenMailResponse(isSuccess);
            if (!isSuccess)
            {
                
				GameManager.Inst.GameCmdError(json, true);
            }
        }

        public event System.Action<bool, List<ItemInfo>, List<string>> OnGetGoodsResponse;
        /// <summary>
        /// On success "data" is read as an array of attachments, unlike the content reply where
        /// goods sit under data.goods.
        /// </summary>
        void onGetGoods(JSON json)
        {
            bool isSuccess = json.ToBoolean("status");
            List<ItemInfo> itemInfoList = new List<ItemInfo>();
            if (isSuccess)
            {
                JSON[] goodsList = json.ToArray<JSON>("data");   //附件信息
                for (int i = 0; i < goodsList.Length; i++)
                {
                    ItemInfo itemInfo = new ItemInfo(goodsList[i].ToString("id"), goodsList[i].ToString("owner"));
                    itemInfo.ItemCount = goodsList[i].ToInt("count");
                    itemInfo.ItemType = (ItemType)goodsList[i].ToInt("type");
                    itemInfoList.Add(itemInfo);
                }
            }

            // The error code is read and stored only when someone subscribes, and it is added on
            // success too, so the list then holds whatever the "error" lookup returns for a reply
            // without an error.
            if (OnGetGoodsResponse != null)
            {
                JSON error = json.ToJSON("error");
                string code = error.ToString("code");
                // No duplicate check here, unlike the batch handler, but the list was cleared by
                // SendGetGoods so a single reply adds one entry.
                errorCodeList.Add(code);
                OnGetGoodsResponse(isSuccess, itemInfoList, errorCodeList);
            }
            if (!isSuccess)
            {
                
				// The attachment handlers pass false to GameCmdError, while every other handler in
				// this class passes true.
				GameManager.Inst.GameCmdError(json, false);
            }
        }

        public event System.Action<bool, Dictionary<string, List<ItemInfo>>, List<string>> OnGetBatchGoodsResponse;
        /// <summary>
        /// Each field of "data" becomes one dictionary entry mapping that key to its claimed items.
        /// </summary>
        void onBatchGetGoods(JSON json)
        {
            bool isSuccess = json.ToBoolean("status");
            Dictionary<string, List<ItemInfo>> goods = new Dictionary<string, List<ItemInfo>>();
            if (isSuccess)
            {
                JSON jsonData = json.ToJSON("data");
                foreach (string key in jsonData.fields.Keys)
                {
                    JSON[] goodsList = jsonData.ToArray<JSON>(key);
                    // An entry that yields no array is read again as an object with a "code", and
                    // that code is kept once, so ten failures with the same code add one entry.
                    if (goodsList.Length == 0)
                    {
                        JSON jsonError = jsonData.ToJSON(key);
                        string code = jsonError.ToString("code");
                        if (!errorCodeList.Contains(code))
                        {
                            errorCodeList.Add(code);
                        }
                    }
                    List<ItemInfo> itemInfoList = new List<ItemInfo>();
                    for (int i = 0; i < goodsList.Length; i++)
                    {
                        ItemInfo itemInfo = new ItemInfo(goodsList[i].ToString("id"), goodsList[i].ToString("owner"));
                        itemInfo.ItemCount = goodsList[i].ToInt("count");
                        itemInfo.ItemType = (ItemType)goodsList[i].ToInt("type");
                        itemInfoList.Add(itemInfo);
                    }
                    // Failed entries are still added, with an empty item list, so the dictionary
                    // has one key per field of "data".
                    goods.Add(key, itemInfoList);
                }
            }

            if (OnGetBatchGoodsResponse != null)
            {
                OnGetBatchGoodsResponse(isSuccess, goods, errorCodeList);
            }
            if (!isSuccess)
            {
                
				GameManager.Inst.GameCmdError(json, false);
            }
        }

        public event System.Action<bool> OnDeleteMailResponse;
        void onDeleteMail(JSON json)
        {
            bool isSuccess = json.ToBoolean("status");
            if (OnDeleteMailResponse != null) OnDeleteMailResponse(isSuccess);
            if (!isSuccess)
            {
                
				GameManager.Inst.GameCmdError(json, true);
            }
        }

        public event System.Action<bool, Dictionary<string, bool>> OnBatchDeleteMailResponse;
        /// <summary>
        /// Each field of "data" maps to a boolean read from it, giving per-entry results for the
        /// batch delete; on failure the dictionary is empty.
        /// </summary>
        void onBatchDeleteMail(JSON json)
        {
            bool isSuccess = json.ToBoolean("status");
            Dictionary<string, bool> mail_ids = new Dictionary<string, bool>();
            if (isSuccess)
            {
                JSON data = json.ToJSON("data");
                foreach (string key in data.fields.Keys)
                {
                    mail_ids.Add(key, data.ToBoolean(key));
                }
            }

            if (OnBatchDeleteMailResponse != null) OnBatchDeleteMailResponse(isSuccess, mail_ids);
            if (!isSuccess)
            {
                
				GameManager.Inst.GameCmdError(json, true);
            }
        }

        /// <summary>
        /// 发送一封测试邮件
        /// </summary>
        public event System.Action<bool> DebugOnAddMailResponse;
        /// <summary>
        /// Debug handler: reports the status and, on failure, passes the reply to GameCmdError like
        /// the others.
        /// </summary>
        void onDebugAddMail(JSON json)
        {
            bool isSuccess = json.ToBoolean("status");
            if (DebugOnAddMailResponse != null) DebugOnAddMailResponse(isSuccess);
            if (!isSuccess)
            {
                
				GameManager.Inst.GameCmdError(json, true);
            }
        }

        /// <summary>
        /// 邮件回调请求错误-(返回code)
        /// </summary>
        public event System.Action<List<string>> OnMailResponseError;

    }
}
