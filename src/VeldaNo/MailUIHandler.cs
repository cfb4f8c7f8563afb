/*
 * Drives the mailbox window. It fetches the mail summary list through MailSystem, spawns one
 * pooled MailUI per summary, and orders the entries. The player can then open a mail, claim
 * attachments one mail at a time or in a batch, and delete read mail in a batch. Window events
 * split the work: onShowBefore forces a list request, onAfterShow hooks the buttons and pop-up
 * events, and onHideBefore unhooks them and sends pending open-mail IDs. The batch claim, batch
 * delete and content requests each subscribe their handler just before sending; the handler
 * removes itself on reply and hides the waiting indicator whose id sits in waitingID. The receive
 * and delete counters gate the batch buttons and are adjusted locally after replies, then
 * recomputed from entry state by RefreshTimeDurationUI.
 */
namespace VeldaNo
{
    using ValriZo;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.UI;

    /// <summary>
    /// Awake creates mailSystem, and Start then subscribes to it. Unity runs Awake before Start on
    /// the same object, so that order holds.
    /// </summary>
    public class MailUIHandler : MonoBehaviour
    {
        /// <summary>
        /// Supplies the show and hide events that start and stop all per-show wiring in this class.
        /// </summary>
        [SerializeField] private WindowHandler window;
        [SerializeField] private UnityEngine.UI.Button receiveAllAnnexBtn;
        [SerializeField] private UnityEngine.UI.Button deleteReadMailBtn;
        [SerializeField] private UnityEngine.UI.Button infoBtn;
        [SerializeField] private UnityEngine.UI.Button sortByTimeBtn;
        [SerializeField] private UnityEngine.UI.Button sortByAnnexBtn;
        [SerializeField] private UnityEngine.UI.Button closeBtn;
        [SerializeField] private ScrollRect scrollRect;
        [SerializeField] private Transform root;
        /// <summary>
        /// Spawns MailUI entries under root. updateUI despawns everything before respawning, so the
        /// spawned set matches the current list.
        /// </summary>
        [SerializeField] private GamePool pool;
        /// <summary>
        /// While shown it marks a list request as pending, and checkUIData then will not send
        /// another. onGetListResponse hides it, and OnError_GetList hides it only when the window
        /// is closed.
        /// </summary>
        [SerializeField] private LoadingUI loadingUI;
        [SerializeField] private UnityEngine.UI.Text totalMailText;
        [SerializeField] private UnityEngine.UI.Text noMailText;
        private UnityAction onCloseAction;
        private UnityAction onReceiveAllAnnexAction;
        private UnityAction onDeleteReadMailAction;
        private UnityAction onInfoAction;
        /// <summary>
        /// Paired with curMailActions by index: curMailActions[i] is the click listener added to
        /// curMailUIs[i].OpenBtn.
        /// </summary>
        private List<MailUI> curMailUIs = new List<MailUI>();
        private List<UnityAction> curMailActions = new List<UnityAction>();
        private UnityAction onSortByTimeAction;
        private UnityAction onSortByAnnexAction;
        /// <summary>
        /// The entry last clicked. Pop-up callbacks act only when their mail ID matches it, and
        /// OnAfterReadMail requires it to be set.
        /// </summary>
        private MailUI selectingMailUI;
        private UnityAction selectingMailAction;
        private UICache<MailPopUIHandler> mailPopUI;
        /// <summary>
        /// Display order computed in updateUI; sortUI applies it through sibling indices.
        /// </summary>
        private List<MailUI> sortMailUIList = new List<MailUI>();
        private BaseTextConfigHandler itemTypeTextConfig;
        private BaseTextConfigHandler serverErrorMsgConfig;
        private MailSystem mailSystem;
        /// <summary>
        /// Summaries from the latest successful list reply. It is null until the first reply, and
        /// updateUI treats null as no mail.
        /// </summary>
        private List<MailResumeInfo> curMailInfoList;
        /// <summary>
        /// Full mail contents keyed by mail ID, fetched on first open and reused after. Statuses in
        /// it are updated locally after a claim or delete.
        /// </summary>
        private Dictionary<string, MailInfo> curMailContentDic = new Dictionary<string, MailInfo>();
        /// <summary>
        /// Mail IDs sent in one batch when the window hides. An ID is removed once its mail is
        /// claimed or deleted.
        /// </summary>
        private List<string> curOpenMailIDs = new List<string>();
        /// <summary>
        /// Total shown in totalMailText. It is set from the list reply and decremented locally on
        /// deletes.
        /// </summary>
        private int curMailCount;
        /// <summary>
        /// Gates the receive-all button: a batch claim is sent only when this is above zero.
        /// </summary>
        private int curCanReceiveAnnexMailCount;
        /// <summary>
        /// Gates the delete-read button the same way. Claims raise it, because a claimed mail
        /// becomes deletable.
        /// </summary>
        private int curCanDeleteMailCount;
        /// <summary>
        /// Its ShouldRefresh flag decides whether checkUIData asks the server or only rebuilds from
        /// cached data.
        /// </summary>
        private DataTimer mailDataTimer;
        /// <summary>
        /// Id of the most recent waiting display. Each request overwrites it, and each reply hides
        /// the id stored at that moment.
        /// </summary>
        private int waitingID;

        private LobbyUIHandler _lobbyUI;

        /// <summary>
        /// Looks up the lobby UI lazily and caches it only when found. While it is missing, each
        /// access retries the lookup.
        /// </summary>
        private LobbyUIHandler lobbyUI
        {
            get
            {
                if (_lobbyUI == null)
                {
                    GameObject obj = ISingletonMono<ArkUIMgr>.Inst.GetUIEntity(UI.Lobby);
                    if (obj)
                    {
                        _lobbyUI = obj.GetComponent<LobbyUIHandler>();
                    }
                }
                return _lobbyUI;
            }
        }

        /// <summary>
        /// Created here so Start can subscribe to it and init's actions can use it.
        /// </summary>
        private void Awake()
        {
            mailSystem = new MailSystem();
        }

        /// <summary>
        /// init must run before any show, because onAfterShow adds the actions it builds. The list
        /// handlers subscribed here stay attached across show and hide.
        /// </summary>
        private void Start()
        {
            init();

            window.OnShowBefore += onShowBefore;
            window.OnAfterShow += onAfterShow;
            window.OnHideBefore += onHideBefore;

            mailSystem.OnGetListResponse += onGetListResponse;
            mailSystem.OnError_GetList += OnError_GetList;
        }

        /// <summary>
        /// Frame accumulator for Update; it only advances after onAfterShow sets enable.
        /// </summary>
        private float timeCount;
        private bool enable;

        /// <summary>
        /// Adds Time.timeScale every frame, so at time scale 1 the count first exceeds 60 on the
        /// 61st frame, refreshes, and restarts. At time scale 0 it never fires.
        /// </summary>
        void Update()
        {
            if (enable)
            {
                timeCount += Time.timeScale;
                if (timeCount > 60)
                {
                    RefreshTimeDurationUI();
                    timeCount = 0;
                }
            }
        }

        /// <summary>
        /// The window handlers are removed and MailSystem callbacks cleared. Nulling mailSystem
        /// makes checkSendOpenMail skip any later flush.
        /// </summary>
        private void OnDestroy()
        {
            window.OnShowBefore -= onShowBefore;
            window.OnAfterShow -= onAfterShow;
            window.OnHideBefore -= onHideBefore;

            itemTypeTextConfig = null;
            serverErrorMsgConfig = null;
            mailSystem.ClearAllCallback();
            mailSystem = null;

            mailDataTimer = null;
        }

        /// <summary>
        /// Builds the button actions once, so onAfterShow and onHideBefore add and remove the same
        /// delegate instances.
        /// </summary>
        private void init()
        {
            mailPopUI = new UICache<MailPopUIHandler>(UI.MailPop);

            // The unread check runs before Hide, so it reads the entries still listed. Both remind
            // icons are updated only if their UI exists.
            onCloseAction = () =>
            {
                bool haveUnreadMail = judgeHaveUnreadMail();
                ProfileUIHandler profileUI = ISingletonMono<ArkUIMgr>.Inst.GetUIComponent<ProfileUIHandler>(UI.Profile);
                if (profileUI)
                {
                    profileUI.RefreshRemindIcon(haveUnreadMail);
                }
                HomeMenuUIHandler homeMenuUI = ISingletonMono<ArkUIMgr>.Inst.GetUIComponent<HomeMenuUIHandler>(UI.HomeMenu);
                if (homeMenuUI)
                {
                    homeMenuUI.RefreshRemindIcon(haveUnreadMail);
                }
                window.Hide();
            };

            // Does nothing when no entry can be claimed. The reply handler is added just before
            // sending and removes itself when it runs.
            onReceiveAllAnnexAction = () =>
            {
                if (curCanReceiveAnnexMailCount > 0)
                {
                    waitingID = ISingletonMonoDynamic<WaitingUIHandler>.Inst.Show("請求信箱信件批次領取", ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.SendCmdWaitingUIDuration);
                    mailSystem.OnGetBatchGoodsResponse += onGetBatchGoodsResponse;
                    mailSystem.SendBatchGetGoods();
                }
            };

            // Same pattern as the batch claim: sends only when some mail is deletable, and the
            // handler detaches on reply.
            onDeleteReadMailAction = () =>
            {
                if (curCanDeleteMailCount > 0)
                {
                    waitingID = ISingletonMonoDynamic<WaitingUIHandler>.Inst.Show("請求信箱批次刪除已讀信件", ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.SendCmdWaitingUIDuration);
                    mailSystem.OnBatchDeleteMailResponse += onBatchDeleteMailResponse;
                    mailSystem.SendBatchDeleteMail();
                }
            };

            // Shows a notice built from two MailConfig texts; nothing is sent to the server.
            onInfoAction = () =>
            {
                ISingletonMono<PopMsgUIHandler>.Inst.Show(ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.MailConfig, "19"), ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.MailConfig, "26"), TextAnchor.MiddleCenter, null, null, BtnBGColor.Red, null, true, "app_check", null, BtnBGColor.Green, null, true, "app_check", true, null);
            };

        }

        /// <summary>
        /// Setting ShouldRefresh here makes each show ask the server again unless a list request is
        /// already loading. Clearing selectingMailUI stops stale pop-up events from matching.
        /// </summary>
        private void onShowBefore()
        {

            itemTypeTextConfig = ISingleton<UIConfigMgr>.Inst.ItemTypeTextConfig;
            serverErrorMsgConfig = ISingleton<UIConfigMgr>.Inst.ServerErrorMsgConfig;

            mailDataTimer = ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.Mail);
            mailDataTimer.ShouldRefresh = true;

            selectingMailUI = null;

            checkUIData();
        }

        /// <summary>
        /// Every listener added here has a matching removal in onHideBefore, so repeated show and
        /// hide cycles keep one copy of each.
        /// </summary>
        private void onAfterShow()
        {
            closeBtn.onClick.AddListener(onCloseAction);
            receiveAllAnnexBtn.onClick.AddListener(onReceiveAllAnnexAction);
            deleteReadMailBtn.onClick.AddListener(onDeleteReadMailAction);
            infoBtn.onClick.AddListener(onInfoAction);

            mailPopUI.Entity.OnReceiveAnnex += onPopReceiveAnnex;
            mailPopUI.Entity.OnDelete += onPopDeleteMail;
            mailSystem.OnMailResponseError += onMailResponseError;

            enable = true;
        }

        /// <summary>
        /// CancelInvoke stops the per-second refresh started in onGetListResponse. Pending open IDs
        /// are then flushed, and the remaining entries are made non-interactive.
        /// </summary>
        private void onHideBefore()
        {
            closeBtn.onClick.RemoveListener(onCloseAction);
            receiveAllAnnexBtn.onClick.RemoveListener(onReceiveAllAnnexAction);
            deleteReadMailBtn.onClick.RemoveListener(onDeleteReadMailAction);
            infoBtn.onClick.RemoveListener(onInfoAction);

            mailPopUI.Entity.OnReceiveAnnex -= onPopReceiveAnnex;
            mailPopUI.Entity.OnDelete -= onPopDeleteMail;
            mailSystem.OnMailResponseError -= onMailResponseError;

            CancelInvoke("RefreshTimeDurationUI");
            checkSendOpenMail();

            foreach (MailUI mailUI in curMailUIs)
            {
                mailUI.SwitchInteractable(false);
            }
        }

        /// <summary>
        /// Counts entries that are still valid, carry goods and are UnOpen or Open. For example,
        /// three valid goods mails with statuses UnOpen, Open and OpenAndRead give 2.
        /// </summary>
        private void resetcurCurCanReceiveAnnexMailCount()
        {
            curCanReceiveAnnexMailCount = curMailUIs.Where(w => w.IsValid && w.CurInfo.Goods && (w.CurInfo.Status == MailStatus.UnOpen || w.CurInfo.Status == MailStatus.Open)).ToList().Count;
        }

        /// <summary>
        /// Counts entries that are OpenAndRead or no longer valid, with or without goods, so an
        /// expired UnOpen mail is included.
        /// </summary>
        private void resetCurCanDeleteMailCount()
        {
            curCanDeleteMailCount = curMailUIs.Where(w => w.CurInfo.Status == MailStatus.OpenAndRead || !w.IsValid).ToList().Count;
        }

        /// <summary>
        /// In a normal load this runs twice. The first call, from onShowBefore, sends the request;
        /// the second, from onGetListResponse, comes after ShouldRefresh is cleared and the loading
        /// UI hidden, so it takes the else branch and rebuilds.
        /// </summary>
        private void checkUIData()
        {
            if (mailDataTimer.ShouldRefresh && !loadingUI.IsShow())
            {
                loadingUI.Show();
                SendGetList();
            }
            else
            {
                updateUI();
            }
        }

        /// <summary>
        /// On failure the loading UI is hidden but ShouldRefresh stays set, so the next show
        /// requests again.
        /// </summary>
        private void onGetListResponse(bool success, bool isHaveNew, List<MailResumeInfo> data)
        {
            loadingUI.Hide();
            if (success)
            {
                mailDataTimer.ShouldRefresh = false;

                curMailInfoList = data;
                curMailCount = curMailInfoList.Count;
                // Runs against the entries still displayed from the previous build. The new list
                // is spawned only when checkUIData below reaches updateUI.
                RefreshTimeDurationUI();
                // Each successful list response restarts the single repeating call to
                // RefreshTimeDurationUI every second, on top of the Update timer.
                CancelInvoke("RefreshTimeDurationUI");
                InvokeRepeating("RefreshTimeDurationUI", 0, 1);

                checkUIData();
            }
            else
            {
                Debug.Log("取得信箱資料失敗");
            }
        }

        /// <summary>
        /// While the window is open, a failed list request is resent with the loading UI still up.
        /// Once the window is closed, it only hides the loading UI.
        /// </summary>
        private void OnError_GetList(Ark.LandeTo.ResultStatus status)
        {
            if (window.IsShowing)
            {
                SendGetList();
            }
            else
            {
                loadingUI.Hide();
            }
        }

        /// <summary>
        /// A mail counts as claimed when its list in data is non-empty. For example, data {A:[car],
        /// B:[]} gives successCount 1, so one moves from the receive count to the delete count and
        /// only A is marked OpenAndRead.
        /// </summary>
        private void onGetBatchGoodsResponse(bool success, Dictionary<string, List<ItemInfo>> data, List<string> errorCodeList)
        {
            mailSystem.OnGetBatchGoodsResponse -= onGetBatchGoodsResponse;
            if (success && data.Count > 0)
            {
                int successCount = data.Where(w => w.Value.Count > 0).Count();
                curCanReceiveAnnexMailCount -= successCount;
                curCanDeleteMailCount += successCount;

                // Gathers one line per received item from GetAnnexContentAndResetDataTimer, which
                // also flags the matching data timers.
                string getAnnexMsg = string.Empty;
                for (int i = 0; i < curMailUIs.Count; i++)
                {
                    string id = curMailUIs[i].ID;
                    if (data.ContainsKey(id) && data[id].Count > 0)
                    {
                        curMailUIs[i].SwitchStatus(MailStatus.OpenAndRead);
                        if (curMailContentDic.ContainsKey(id))
                        {
                            curMailContentDic[id].Status = MailStatus.OpenAndRead;
                        }
                        if (curOpenMailIDs.Contains(id))
                        {
                            curOpenMailIDs.Remove(id);
                        }
                        for (int j = 0; j < data[id].Count; j++)
                        {
                            getAnnexMsg += GetAnnexContentAndResetDataTimer(data[id][j]);
                        }
                    }
                }
                // Currency items flag the player profile timer, and in that case the lobby is
                // asked to update its display.
                if (ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.PlayerProfile).ShouldRefresh)
                {
                    lobbyUI.CheckToUpdateUI();
                }

                // The error wording depends on whether anything was received at all.
                string errorMsg = GetReceiveGoodErrorMsg(errorCodeList, successCount);

                // The popup body lists the received items with errorMsg beneath. Confirming runs
                // onGetBatchGoodsOver, which reloads the list and registers new cars.
                if (successCount > 0)
                {
                    //有成功領到東西
                    ISingletonMono<PopMsgUIHandler>.Inst.Show(
                        getAnnexMsg,
                        ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.MailConfig, "18"),
                        TextAnchor.MiddleCenter, null, null, BtnBGColor.Red, null, true, "app_check",
                    ISingleton<UIConfigMgr>.Inst.GetText_Confirm,
                        BtnBGColor.Green,
                        () =>
                        {
                            onGetBatchGoodsOver(data);
                        }, true, "app_check", false, null, 0, false, null, CommonMsgPopUIHandler.InputText.None, InputField.ContentType.Standard, 10, string.Empty, null, null,
                        errorMsg,
                        TextAnchor.MiddleCenter, new Color(200, 0, 0));

                    // Runs as soon as the popup is requested, not when it is confirmed.
                    ISingletonMono<DataTimerMgr>.Inst.SetAllTimerShouldRefresh();
                }
                else
                {
                    // When nothing was received, a popup appears only if there is error text, and
                    // confirming it reloads the list. With no errors nothing is shown.
                    if (errorMsg != string.Empty)
                    {
                        ISingletonMono<PopMsgUIHandler>.Inst.Show(
                                            errorMsg,
                                            null,
                                            TextAnchor.MiddleCenter, null, ISingleton<UIConfigMgr>.Inst.GetText_Confirm, BtnBGColor.Red, null, true, "app_check", null, BtnBGColor.Green, () =>
                                            {
                                                SendGetList();
                                            }, true, "app_check", false, null, 0, false, null, CommonMsgPopUIHandler.InputText.None, InputField.ContentType.Standard, 10, string.Empty, null, null, null, TextAnchor.MiddleCenter, null);
                    }
                }
            }
            // Sits outside the success branch, so the waiting indicator is hidden for any reply,
            // including a failure or empty data.
            ISingletonMonoDynamic<WaitingUIHandler>.Inst.Hide(waitingID);
        }

        /// <summary>
        /// The list reload is sent first and completes asynchronously. Car IDs from every received
        /// item across all mails then go to DataMgr.AddRaceCar, possibly as an empty list.
        /// </summary>
        private void onGetBatchGoodsOver(Dictionary<string, List<ItemInfo>> itemData)
        {
            SendGetList();
            List<string> raceCarIDList = new List<string>();
            foreach (List<ItemInfo> itemList in itemData.Values)
            {
                foreach (ItemInfo item in itemList)
                {
                    if (item.ItemType == ItemType.Car)
                    {
                        raceCarIDList.Add(item.ID);
                    }
                }
            }

            ISingleton<DataMgr>.Inst.AddRaceCar(raceCarIDList);
        }

        /// <summary>
        /// Sorts the codes into three groups and adds each group's text at most once, in the order
        /// each group first appears, each line ending in a newline. Each group has two MailConfig
        /// keys, one used when getGoodsSuccessCount is above zero and the other when it is not. The
        /// catch-all group appends only its first code in parentheses. For example, codes 1070507,
        /// 1070507, X with zero successes give text 21, then text 22 followed by (X); an empty list
        /// returns string.Empty.
        /// </summary>
        public string GetReceiveGoodErrorMsg(List<string> errorCodeList, int getGoodsSuccessCount)
        {
            string errorMsg = string.Empty;
            bool isHaveRepeatError = false;
            bool isHaveEmptySlotError = false;
            bool isHaveOtherError = false;

            foreach (string code in errorCodeList)
            {
                // These four codes share one message.
                if (code == "1070514" || code == "1070515" || code == "1070516" || code == "1070517")
                {
                    if (!isHaveRepeatError)
                    {
                        if (getGoodsSuccessCount > 0)
                        {
                            errorMsg += ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.MailConfig, "23") + "\n";
                        }
                        else
                        {
                            errorMsg += ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.MailConfig, "20") + "\n";
                        }
                        isHaveRepeatError = true;
                    }
                }
                else if (code == "1070507")
                {
                    if (!isHaveEmptySlotError)
                    {
                        if (getGoodsSuccessCount > 0)
                        {
                            errorMsg += ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.MailConfig, "24") + "\n";
                        }
                        else
                        {
                            errorMsg += ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.MailConfig, "21") + "\n";
                        }
                        isHaveEmptySlotError = true;
                    }
                }
                else
                {
                    if (!isHaveOtherError)
                    {
                        if (getGoodsSuccessCount > 0)
                        {
                            errorMsg += ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.MailConfig, "25") + "(" + code + ")" + "\n";
                        }
                        else
                        {
                            errorMsg += ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.MailConfig, "22") + "(" + code + ")" + "\n";
                        }
                        isHaveOtherError = true;
                    }
                }
            }
            return errorMsg;
        }

        /// <summary>
        /// Only IDs mapped to true count as deleted. Each such entry is hidden rather than
        /// despawned and stays in curMailUIs until the next rebuild.
        /// </summary>
        private void onBatchDeleteMailResponse(bool success, Dictionary<string, bool> data)
        {
            mailSystem.OnBatchDeleteMailResponse -= onBatchDeleteMailResponse;
            if (success)
            {
                int deleteCount = data.Where(w => w.Value).ToList().Count;
                curCanDeleteMailCount -= deleteCount;
                for (int i = 0; i < curMailUIs.Count; i++)
                {
                    if (data.ContainsKey(curMailUIs[i].ID) && data[curMailUIs[i].ID])
                    {
                        curMailUIs[i].SwitchStatus(MailStatus.Delete);
                        curMailUIs[i].gameObject.SetActive(false);
                        if (curOpenMailIDs.Contains(curMailUIs[i].ID))
                        {
                            curOpenMailIDs.Remove(curMailUIs[i].ID);
                        }
                    }
                }

                // curMailCount drops by the confirmed deletions before the server list is
                // reloaded, so the total updates immediately.
                curMailCount -=
                 deleteCount;
                RefreshTotalMailInfo();
                // Confirming the popup reloads the list from the server.
                ISingletonMono<PopMsgUIHandler>.Inst.Show(PopMsgUIHandler.PopType.ConfirmMsg, ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText("26"), () =>
                {
                    SendGetList();
                }, null);
            }
            else
            {
                Debug.Log("刪除所有已讀信件失敗");
            }
            ISingletonMonoDynamic<WaitingUIHandler>.Inst.Hide(waitingID);
        }

        /// <summary>
        /// Rebuilds every entry from curMailInfoList. Old listeners are removed and the pool
        /// emptied first, then one entry per summary is spawned, filled and given a click listener.
        /// </summary>
        private void updateUI()
        {
            clearUI();
            if (curMailInfoList != null)
            {
                for (int i = 0; i < curMailInfoList.Count; i++)
                {
                    MailUI mailUI = pool.Spawn(root).GetComponent<MailUI>();
                    mailUI.transform.localScale = new Vector3(1, 1, 1);

                    MailResumeInfo info = curMailInfoList[i];
                    mailUI.RefreshUI(info);
                    // info and mailUI are declared inside the loop, so each closure keeps its own
                    // entry. Clicking an UnOpen mail sends an open request for it, then records
                    // the selection and shows the content, fetching it first if it is not cached.
                    UnityAction onClickAction = () =>
                    {
                        if (mailUI.CurInfo.Status == MailStatus.UnOpen)
                        {
                            mailSystem.SendOpenMail(mailUI.ID);
                        }
                        selectingMailUI = mailUI;
                        checkPopUIData(info.ID);
                    };
                    mailUI.OpenBtn.onClick.AddListener(onClickAction);
                    curMailActions.Add(onClickAction);
                    curMailUIs.Add(mailUI);
                }

                RefreshTotalMailInfo();

                // Each OrderByDescending re-sorts the whole list, and LINQ's sort is stable, so
                // the last key ranks first. Mails not yet OpenAndRead come first, then those with
                // goods, then the newest SendTime. For example, a read mail with goods sorts after
                // an unread mail without goods.
                sortMailUIList = curMailUIs.OrderByDescending(o => o.CurInfo.SendTime).OrderByDescending(o => o.CurInfo.Goods).OrderByDescending(o => o.CurInfo.Status != MailStatus.OpenAndRead).ToList<MailUI>();
            }
            sortUI();

            // The no-mail notice shows for a null or empty list.
            noMailText.gameObject.SetActive(curMailInfoList == null || curMailInfoList.Count == 0);
        }

        /// <summary>
        /// Requires selectingMailUI, which a click in updateUI sets. A mail with goods that is not
        /// yet OpenAndRead becomes OpenAndRead when receiveGood is true and Open otherwise; a mail
        /// without goods becomes OpenAndRead. The whole list is then rebuilt.
        /// </summary>
        public void OnAfterReadMail(bool receiveGood = false)
        {
            if (selectingMailUI.CurInfo.Goods)
            {
                if (selectingMailUI.CurInfo.Status != MailStatus.OpenAndRead)
                {
                    if (receiveGood)
                    {
                        selectingMailUI.SwitchStatus(MailStatus.OpenAndRead);
                    }
                    else
                    {
                        selectingMailUI.SwitchStatus(MailStatus.Open);
                    }
                }
            }
            else
            {
                selectingMailUI.SwitchStatus(MailStatus.OpenAndRead);
            }

            // Applies the final status even when the goods branch left it unchanged, as for a mail
            // with goods already OpenAndRead.
            selectingMailUI.SwitchStatus(selectingMailUI.CurInfo.Status);

            selectingMailUI.RefreshUI(selectingMailUI.CurInfo);

            updateUI();
        }

        private void RefreshTotalMailInfo()
        {
            totalMailText.text = curMailCount.ToString();
        }

        /// <summary>
        /// On a cache miss it requests the content. onGetContentResponse stores the reply and calls
        /// back here, which then hits the cache and shows the pop-up over the mail window.
        /// </summary>
        private void checkPopUIData(string id)
        {
            if (!curMailContentDic.ContainsKey(id))
            {
                waitingID = ISingletonMonoDynamic<WaitingUIHandler>.Inst.Show("請求信箱取得特定信件內容", ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.SendCmdWaitingUIDuration);
                mailSystem.OnGetContentResponse += onGetContentResponse;
                mailSystem.SendGetContent(id, ISingletonMonoDynamic<GameManager>.Inst.CurLanguage.ToString());
            }
            else
            {
                mailPopUI.Entity.SetMailInfo(curMailContentDic[id]);
                ISingletonMono<ArkUIMgr>.Inst.Show(UI.MailPop, UI.Mail);
            }
        }

        /// <summary>
        /// Acts only on a successful claim for the selected mail. curMailContentDic already holds
        /// that ID, because checkPopUIData filled it before the pop-up opened. The status is
        /// written to CurInfo directly rather than through SwitchStatus.
        /// </summary>
        private void onPopReceiveAnnex(bool success, string id, List<ItemInfo> itemList, List<string> errorCodeList)
        {
            if (selectingMailUI != null && selectingMailUI.CurInfo.ID == id && success)
            {
                curCanReceiveAnnexMailCount--;
                curCanDeleteMailCount++;

                curMailContentDic[id].Status = MailStatus.OpenAndRead;
                selectingMailUI.CurInfo.Status = MailStatus.OpenAndRead;

                if (curOpenMailIDs.Contains(id))
                {
                    curOpenMailIDs.Remove(id);
                }
                if (ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.PlayerProfile).ShouldRefresh)
                {
                    lobbyUI.CheckToUpdateUI();
                }
            }
        }

        /// <summary>
        /// Acts only when the deleted ID is the selected mail: the entry is hidden, both counts
        /// drop by one, and the list is reloaded.
        /// </summary>
        private void onPopDeleteMail(string id)
        {
            if (selectingMailUI != null && selectingMailUI.CurInfo.ID == id)
            {
                curCanDeleteMailCount--;

                selectingMailUI.SwitchStatus(MailStatus.Delete);
                selectingMailUI.gameObject.SetActive(false);

                curMailContentDic[id].Status = MailStatus.Delete;
                if (curOpenMailIDs.Contains(id))
                {
                    curOpenMailIDs.Remove(id);
                }

                curMailCount--;
                RefreshTotalMailInfo();
                SendGetList();
            }
        }

        /// <summary>
        /// The handler removes itself first, so each later content request adds it anew. On failure
        /// nothing is cached and no pop-up opens, but the waiting indicator is hidden either way.
        /// </summary>
        private void onGetContentResponse(bool success, MailInfo data)
        {
            mailSystem.OnGetContentResponse -= onGetContentResponse;
            if (success)
            {
                curMailContentDic[data.ID] = data;
                checkPopUIData(data.ID);
            }
            else
            {
                Debug.LogFormat("請求信件內容失敗");
            }
            ISingletonMonoDynamic<WaitingUIHandler>.Inst.Hide(waitingID);
        }

        /// <summary>
        /// Listeners must be removed before the lists are cleared, because removal pairs
        /// curMailUIs[i] with curMailActions[i] by index.
        /// </summary>
        private void clearUI()
        {
            for (int i = 0; i < curMailUIs.Count; i++)
            {
                curMailUIs[i].OpenBtn.onClick.RemoveListener(curMailActions[i]);
            }
            curMailUIs.Clear();
            curMailActions.Clear();
            sortMailUIList.Clear();
            pool.DespawnAll();
        }

        /// <summary>
        /// Updates each entry's remaining-time display. The first entry found no longer valid
        /// triggers a list reload and an early return, skipping the recount. Otherwise both batch
        /// counters are recomputed from entry state, replacing the local adjustments made after
        /// replies.
        /// </summary>
        private void RefreshTimeDurationUI()
        {
            for (int i = 0; i < curMailUIs.Count; i++)
            {
                MailUI tmp = curMailUIs[i];
                tmp.UpdateValidDurationUI();
                if (!tmp.IsValid)
                {
                    SendGetList();
                    return;
                }
            }
            resetcurCurCanReceiveAnnexMailCount();
            resetCurCanDeleteMailCount();
        }

        /// <summary>
        /// Setting sibling index i places the entries in sortMailUIList order under their parent.
        /// With setPosTop true, the scroll view also moves to the top a frame later.
        /// </summary>
        private void sortUI(bool setPosTop = false)
        {
            for (int i = 0; i < sortMailUIList.Count; i++)
            {
                sortMailUIList[i].transform.SetSiblingIndex(i);
            }
            if (setPosTop)
            {
                StartCoroutine(setScrollRectReposition(1));
            }
        }

        /// <summary>
        /// Waits one frame before setting the position. A normalized value of 1 is the top of a
        /// vertical ScrollRect.
        /// </summary>
        private IEnumerator setScrollRectReposition(float pos)
        {
            yield return null;
            scrollRect.verticalNormalizedPosition = pos;
        }

        /// <summary>
        /// Skipped when nothing is pending, or once OnDestroy has cleared mailSystem.
        /// </summary>
        private void checkSendOpenMail()
        {
            if (curOpenMailIDs.Count > 0 && mailSystem != null)
            {
                mailSystem.OnBatchOpenMailResponse += onBatchOpenMailResponse;
                mailSystem.SendBatchOpenMail(curOpenMailIDs);
            }
        }

        /// <summary>
        /// The pending ID list is cleared whether or not the request succeeded.
        /// </summary>
        private void onBatchOpenMailResponse(bool success)
        {
            mailSystem.OnBatchOpenMailResponse -= onBatchOpenMailResponse;
            if (!success)
            {
                Debug.Log("請求打開信件失敗");
            }
            curOpenMailIDs.Clear();
        }

        /// <summary>
        /// Returns one newline-prefixed line for the item and flags up to two data timers for
        /// refresh. Most item kinds flag a sale timer and an owned-items timer; the three
        /// currencies flag only the player profile timer. Windshield flags nothing, and a kind not
        /// listed flags nothing and returns string.Empty.
        /// </summary>
        public string GetAnnexContentAndResetDataTimer(ItemInfo item)
        {
            string show = string.Empty;
            DataTimer targetTimer = null;
            DataTimer profileTimer = null;
            switch (item.ItemType)
            {
                case ItemType.Car:
                    targetTimer = ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.SaleCars);
                    profileTimer = ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.PlayerCars);
                    // Cars show the type text and the car name. The other customisation items also
                    // add, in parentheses, the name of the car given by item.Owner.
                    show += "\n" + string.Format("{0} {1}", itemTypeTextConfig.GetText(((int)item.ItemType).ToString()),
                        ISingleton<UIConfigMgr>.Inst.CarUIConfig.GetName(item.ID));
                    break;
                case ItemType.Paint:
                    targetTimer = ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.SalePaint);
                    profileTimer = ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.OwningPaint);
                    show += "\n" + string.Format("{0} {1} ({2})", itemTypeTextConfig.GetText(((int)item.ItemType).ToString()),
                        ISingleton<UIConfigMgr>.Inst.CarPaintConfig.GetName(item.ID), ISingleton<UIConfigMgr>.Inst.CarUIConfig.GetName(item.Owner));
                    break;
                case ItemType.Pattern:
                    targetTimer = ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.SalePattern);
                    profileTimer = ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.OwningPattern);
                    show += "\n" + string.Format("{0} {1} ({2})", itemTypeTextConfig.GetText(((int)item.ItemType).ToString()),
                        ISingleton<UIConfigMgr>.Inst.CarPatternConfig.GetName(item.ID), ISingleton<UIConfigMgr>.Inst.CarUIConfig.GetName(item.Owner));
                    break;
                case ItemType.Sticker:
                    targetTimer = ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.SaleSticker);
                    profileTimer = ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.OwningSticker);
                    show += "\n" + string.Format("{0} {1} ({2})", itemTypeTextConfig.GetText(((int)item.ItemType).ToString()),
                        ISingleton<UIConfigMgr>.Inst.StickerConfig.GetName(item.ID), ISingleton<UIConfigMgr>.Inst.CarUIConfig.GetName(item.Owner));
                    break;
                case ItemType.Windshield:
                    show += "\n" + string.Format("{0} {1} ({2})", itemTypeTextConfig.GetText(((int)item.ItemType).ToString()),
                        ISingleton<UIConfigMgr>.Inst.WindShieldConfig.GetName(item.ID), ISingleton<UIConfigMgr>.Inst.CarUIConfig.GetName(item.Owner));
                    break;
                case ItemType.HeadLight:
                    targetTimer = ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.SaleHeadLight);
                    profileTimer = ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.OwningHeadLight);
                    show += "\n" + string.Format("{0} {1} ({2})", itemTypeTextConfig.GetText(((int)item.ItemType).ToString()),
                        ISingleton<UIConfigMgr>.Inst.HeadLightConfig.GetName(item.ID), ISingleton<UIConfigMgr>.Inst.CarUIConfig.GetName(item.Owner));
                    break;
                case ItemType.TailLight:
                    targetTimer = ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.SaleTailLight);
                    profileTimer = ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.OwningTailLight);
                    show += "\n" + string.Format("{0} {1} ({2})", itemTypeTextConfig.GetText(((int)item.ItemType).ToString()),
                        ISingleton<UIConfigMgr>.Inst.TailLightConfig.GetName(item.ID), ISingleton<UIConfigMgr>.Inst.CarUIConfig.GetName(item.Owner));
                    break;
                case ItemType.Wheel:
                    targetTimer = ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.SaleWheel);
                    profileTimer = ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.OwningWheel);
                    show += "\n" + string.Format("{0} {1} ({2})", itemTypeTextConfig.GetText(((int)item.ItemType).ToString()),
                        ISingleton<UIConfigMgr>.Inst.WheelConfig.GetName(item.ID), ISingleton<UIConfigMgr>.Inst.CarUIConfig.GetName(item.Owner));
                    break;
                case ItemType.Wing:
                    targetTimer = ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.SaleWing);
                    profileTimer = ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.OwningWing);
                    show += "\n" + string.Format("{0} {1} ({2})", itemTypeTextConfig.GetText(((int)item.ItemType).ToString()),
                        ISingleton<UIConfigMgr>.Inst.WingConfig.GetName(item.ID), ISingleton<UIConfigMgr>.Inst.CarUIConfig.GetName(item.Owner));
                    break;
                case ItemType.LEDPattern:
                    targetTimer = ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.SaleLEDPattern);
                    profileTimer = ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.OwningLEDPattern);
                    show += "\n" + string.Format("{0} {1} ({2})", itemTypeTextConfig.GetText(((int)item.ItemType).ToString()),
                        ISingleton<UIConfigMgr>.Inst.LEDPatternConfig.GetName(item.ID), ISingleton<UIConfigMgr>.Inst.CarUIConfig.GetName(item.Owner));
                    break;
                case ItemType.LEDColor:
                    targetTimer = ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.SaleLEDColor);
                    profileTimer = ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.OwningLEDColor);
                    show += "\n" + string.Format("{0} {1} ({2})", itemTypeTextConfig.GetText(((int)item.ItemType).ToString()),
                        ISingleton<UIConfigMgr>.Inst.LEDColorConfig.GetName(item.ID), ISingleton<UIConfigMgr>.Inst.CarUIConfig.GetName(item.Owner));
                    break;
                case ItemType.LicensePlate:
                    targetTimer = ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.SaleLicensePlate);
                    profileTimer = ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.OwningLicensePlate);
                    show += "\n" + string.Format("{0} {1} ({2})", itemTypeTextConfig.GetText(((int)item.ItemType).ToString()),
                        ISingleton<UIConfigMgr>.Inst.LicensePlateConfig.GetName(item.ID), ISingleton<UIConfigMgr>.Inst.CarUIConfig.GetName(item.Owner));
                    break;
                case ItemType.Speedometer:
                    targetTimer = ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.SaleSpeedometer);
                    profileTimer = ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.OwningSpeedometer);
                    show += "\n" + string.Format("{0} {1} ({2})", itemTypeTextConfig.GetText(((int)item.ItemType).ToString()),
                        ISingleton<UIConfigMgr>.Inst.SpeedometerConfig.GetName(item.ID), ISingleton<UIConfigMgr>.Inst.CarUIConfig.GetName(item.Owner));
                    break;
                case ItemType.Tachometer:
                    targetTimer = ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.SaleTachometer);
                    profileTimer = ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.OwningTachometer);
                    show += "\n" + string.Format("{0} {1} ({2})", itemTypeTextConfig.GetText(((int)item.ItemType).ToString()),
                        ISingleton<UIConfigMgr>.Inst.TachometerConfig.GetName(item.ID), ISingleton<UIConfigMgr>.Inst.CarUIConfig.GetName(item.Owner));
                    break;
                case ItemType.Diamond:
                    profileTimer = ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.PlayerProfile);
                    // For currencies, the configured name is used as a format string filled with
                    // item.ItemCount.
                    show += "\n" + string.Format(ISingleton<UIConfigMgr>.Inst.DiamondConfig.GetName(item.ID), item.ItemCount);
                    break;
                case ItemType.SdCoin:
                    profileTimer = ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.PlayerProfile);
                    show += "\n" + string.Format(ISingleton<UIConfigMgr>.Inst.SDCoinConfig.GetName(item.ID), item.ItemCount);
                    break;
                case ItemType.DdCoin:
                    profileTimer = ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.PlayerProfile);
                    show += "\n" + string.Format(ISingleton<UIConfigMgr>.Inst.DDCoinConfig.GetName(item.ID), item.ItemCount);
                    break;
            }

            if (targetTimer != null)
            {
                targetTimer.ShouldRefresh = true;
            }
            if (profileTimer != null)
            {
                profileTimer.ShouldRefresh = true;
            }

            return show;
        }

        private void onMailResponseError(List<string> errorCodeList)
        {

        }

        /// <summary>
        /// Every list reload goes through here with the current language. Replies go to
        /// onGetListResponse or OnError_GetList, both subscribed in Start.
        /// </summary>
        private void SendGetList()
        {
            mailSystem.SendGetList(ISingletonMonoDynamic<GameManager>.Inst.CurLanguage.ToString(), 100);
        }

        /// <summary>
        /// Returns true at the first entry that is not OpenAndRead. Open mails with unclaimed goods
        /// count, and so do Delete entries still held in curMailUIs; an empty list returns false.
        /// </summary>
        private bool judgeHaveUnreadMail()
        {
            foreach (MailUI mailUI in curMailUIs)
            {
                if (mailUI.CurInfo.Status != MailStatus.OpenAndRead)
                {
                    return true;
                }
            }
            return false;
        }

    }



}
