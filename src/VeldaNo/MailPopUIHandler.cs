/*
 * Shows one mail in a pop-up and runs its two server actions, claiming goods and deleting, through
 * a MailSystem made in Awake. The button actions built in Start check the mail's state, show a
 * waiting overlay and send the command. The response handlers hide that overlay, update
 * curInfo.Status and the buttons, then raise OnReceiveAnnex or OnDelete. SetMailInfo must run
 * before any button acts on a mail, since it sets curInfo and resets the per-mail flags.
 */
namespace VeldaNo
{
    using System;
    using System.Collections.Generic;
    using ValriZo;
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.UI;

    /// <summary>
    /// Mail detail pop-up: shows one mail, claims its goods (appCmd_MailGetGoods) and deletes it
    /// (appCmd_MailDelete). Results are raised through OnReceiveAnnex and OnDelete; closing
    /// reports the read to MailUIHandler and goes back to the mailbox.
    /// </summary>
    public class MailPopUIHandler : MonoBehaviour
    {
        [SerializeField] private Text titleText;
        [SerializeField] private Text senderText;
        [SerializeField] private Text sendTimeText;
        [SerializeField] private Text contentText;
        [SerializeField] private Text closingText;
        [SerializeField] private Text goodsText;
        [SerializeField] private UnityEngine.UI.Button receiveAnnexBtn;
        [SerializeField] private UnityEngine.UI.Button deleteBtn;
        [SerializeField] private UnityEngine.UI.Button closeBtn;

        /// <summary>
        /// success, mail id, items received, error codes of the claim.
        /// </summary>
        public event Action<bool, string, List<ItemInfo>, List<string>> OnReceiveAnnex;
        public event Action<string> OnDelete;

        private MailSystem mailSystem;
        private MailInfo curInfo;
        /// <summary>
        /// Whether the goods of the shown mail were claimed here, and whether it was deleted;
        /// both reset by SetMailInfo.
        /// </summary>
        private bool receivedGoods;
        private bool deleted;
        /// <summary>
        /// Id that WaitingUIHandler.Show returns for the request in flight; the response handler
        /// passes it to Hide.
        /// </summary>
        private int waitingID;
        private UnityAction onReceiveAnnexAction;
        private UnityAction onDeleteAction;
        private UnityAction onCloseAction;

        private void Awake()
        {
            // Made in Awake so that Start, which runs later, can subscribe to its responses.
            mailSystem = new MailSystem();
        }

        private void Start()
        {
            onReceiveAnnexAction = () =>
            {
                // A claim is sent only for a mail with goods that is not yet OpenAndRead. A
                // successful claim sets OpenAndRead, so a later tap sends nothing.
                if (curInfo != null && curInfo.Goods.Count > 0 && curInfo.Status != MailStatus.OpenAndRead)
                {
                    waitingID = ISingletonMonoDynamic<WaitingUIHandler>.Inst.Show("請求信箱領取信件附件", ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.SendCmdWaitingUIDuration);
                    mailSystem.SendGetGoods(curInfo.ID);
                }
            };
            onDeleteAction = () =>
            {
                // Checks the same rule as deleteBtn.interactable, so the command is never sent for
                // a mail that still has unclaimed goods.
                if (curInfo != null && canDelete())
                {
                    waitingID = ISingletonMonoDynamic<WaitingUIHandler>.Inst.Show("請求信箱刪除信件", ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.SendCmdWaitingUIDuration);
                    mailSystem.SendDeleteMail(curInfo.ID);
                }
            };
            onCloseAction = () =>
            {
                // A deleted mail is not reported as read. receivedGoods tells the mailbox whether
                // goods were claimed during this viewing.
                if (curInfo != null && !deleted)
                {
                    MailUIHandler mailUI = ISingletonMono<ArkUIMgr>.Inst.GetUIComponent<MailUIHandler>(UI.Mail);
                    if (mailUI)
                    {
                        mailUI.OnAfterReadMail(receivedGoods);
                    }
                }
                ISingletonMono<ArkUIMgr>.Inst.BackPreUI();
            };

            receiveAnnexBtn.onClick.AddListener(onReceiveAnnexAction);
            deleteBtn.onClick.AddListener(onDeleteAction);
            closeBtn.onClick.AddListener(onCloseAction);

            // Subscribed for the component's whole life: MailSystem collects the claim's error
            // codes only while a listener is subscribed.
            mailSystem.OnGetGoodsResponse += onGetGoodsResponse;
            mailSystem.OnDeleteMailResponse += onDeleteMailResponse;
        }

        private void OnDestroy()
        {
            receiveAnnexBtn.onClick.RemoveListener(onReceiveAnnexAction);
            deleteBtn.onClick.RemoveListener(onDeleteAction);
            closeBtn.onClick.RemoveListener(onCloseAction);

            // The button listeners are removed first, then the MailSystem's callbacks are cleared
            // and the reference is dropped.
            mailSystem.ClearAllCallback();
            mailSystem = null;
        }

        public void SetMailInfo(MailInfo info)
        {
            curInfo = info;
            receivedGoods = false;
            deleted = false;

            titleText.text = info.Title;
            senderText.text = info.Sender;
            // SendTime is a timestamp; it is turned into a DateTime and then into local time
            // before formatting.
            sendTimeText.text = DateTimeTools.GetDateTimeByTimestamp(info.SendTime).ToLocalTime().ToString("yyyy/MM/dd HH:mm");
            contentText.text = info.Content;
            closingText.text = info.Closing;

            string goods = string.Empty;
            foreach (ItemInfo item in info.Goods)
            {
                // A newline goes before every item except the first, so two items give "A\nB" with
                // no leading or trailing break.
                if (goods != string.Empty)
                {
                    goods += "\n";
                }
                // Named as the rest of the mail code names goods: a currency's name is a format
                // that takes the count; any other item shows its type and name.
                BaseUIConfigHandler itemConfig = ISingleton<UIConfigMgr>.Inst.GetItemConfigHandler(item.ItemType);
                string name = itemConfig == null ? item.ID : itemConfig.GetName(item.ID);
                if (item.ItemType == ItemType.Diamond || item.ItemType == ItemType.SdCoin || item.ItemType == ItemType.DdCoin)
                {
                    // Here the config name is the format itself: a name of "{0} coins" with
                    // ItemCount 50 gives "50 coins".
                    goods += string.Format(name, item.ItemCount);
                }
                else
                {
                    // The type text is looked up by the ItemType's int value as a string, and the
                    // count is appended, as in "<type> <name> x2".
                    goods += ISingleton<UIConfigMgr>.Inst.ItemTypeTextConfig.GetText(((int)item.ItemType).ToString()) + " " + name + " x" + item.ItemCount;
                }
            }
            goodsText.text = goods;

            refreshButtons();
        }

        /// <summary>
        /// The claim button shows only for a mail with goods and works until they are claimed; a
        /// mail can be deleted once it has no goods left to claim.
        /// </summary>
        private void refreshButtons()
        {
            // With two unclaimed goods, the claim button shows and works while delete is greyed
            // out. After the claim, the claim button stays visible but greyed and delete works. A
            // mail without goods hides the claim button.
            receiveAnnexBtn.gameObject.SetActive(curInfo.Goods.Count > 0);
            receiveAnnexBtn.interactable = curInfo.Status != MailStatus.OpenAndRead;
            deleteBtn.interactable = canDelete();
        }

        private bool canDelete()
        {
            // Deletable when there were never goods, or when they were claimed and the status
            // became OpenAndRead.
            return curInfo.Goods.Count == 0 || curInfo.Status == MailStatus.OpenAndRead;
        }

        private void onGetGoodsResponse(bool success, List<ItemInfo> itemList, List<string> errorCodeList)
        {
            ISingletonMonoDynamic<WaitingUIHandler>.Inst.Hide(waitingID);
            MailUIHandler mailUI = ISingletonMono<ArkUIMgr>.Inst.GetUIComponent<MailUIHandler>(UI.Mail);
            // Setting the status before refreshButtons locks the claim button and unlocks delete.
            if (success)
            {
                receivedGoods = true;
                curInfo.Status = MailStatus.OpenAndRead;
                refreshButtons();

                // Building the text also marks the sale and owned data timers of each item.
                string getAnnexMsg = string.Empty;
                // Cars are gathered here and given to DataMgr in a single AddRaceCar call after
                // the loop.
                List<string> raceCarIDList = new List<string>();
                foreach (ItemInfo item in itemList)
                {
                    getAnnexMsg += mailUI.GetAnnexContentAndResetDataTimer(item);
                    if (item.ItemType == ItemType.Car)
                    {
                        raceCarIDList.Add(item.ID);
                    }
                }
                ISingleton<DataMgr>.Inst.AddRaceCar(raceCarIDList);
                // The lobby is asked to update only when the profile's data timer is due; the
                // annex loop above may have marked it.
                if (ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.PlayerProfile).ShouldRefresh)
                {
                    LobbyUIHandler lobbyUI = ISingletonMono<ArkUIMgr>.Inst.GetUIComponent<LobbyUIHandler>(UI.Lobby);
                    if (lobbyUI)
                    {
                        lobbyUI.CheckToUpdateUI();
                    }
                }
                // The title is text "18" of MailConfig, and the confirm text labels the right-hand
                // button.
                ISingletonMono<PopMsgUIHandler>.Inst.Show(getAnnexMsg, ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.MailConfig, "18"), btnR_text: ISingleton<UIConfigMgr>.Inst.GetText_Confirm);
            }
            else
            {
                // An empty message from the mailbox means no pop-up is shown.
                string errorMsg = mailUI.GetReceiveGoodErrorMsg(errorCodeList, 0);
                if (errorMsg != string.Empty)
                {
                    ISingletonMono<PopMsgUIHandler>.Inst.Show(PopMsgUIHandler.PopType.ConfirmMsg, errorMsg);
                }
            }

            // Raised on both success and failure, after the pop-up's own state and messages are
            // updated.
            if (OnReceiveAnnex != null)
            {
                OnReceiveAnnex(success, curInfo.ID, itemList, errorCodeList);
            }
        }

        private void onDeleteMailResponse(bool success)
        {
            ISingletonMonoDynamic<WaitingUIHandler>.Inst.Hide(waitingID);
            if (success)
            {
                deleted = true;
                // The status is set before OnDelete so that listeners already see the mail as
                // deleted.
                curInfo.Status = MailStatus.Delete;
                if (OnDelete != null)
                {
                    OnDelete(curInfo.ID);
                }
                // Runs the close path; since deleted is now true, it goes back without reporting a
                // read.
                onCloseAction();
            }
            else
            {
                // On failure the request is only logged, and the mail and its buttons stay as they
                // were.
                Debug.Log("刪除信件失敗");
            }
        }
    }
}
