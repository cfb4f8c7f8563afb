/*
 * Drives a window with two lists fed by server replies: an auto-paging banner carousel and a news
 * list. Each list is refetched only when its DataTimer reports it as stale. Showing the window
 * runs checkUIData, which either sends requests or rebuilds the news list from cached data. The
 * reply handlers store the data and build rows from pools. Tapping a row opens its link in a
 * UniWebView placed over a 4:3 or 16:9 panel, chosen in Start. The URL comes from a per-ID cache
 * or from a single in-flight request tracked by tempRequestingURLNewsID.
 */
using Ark;
using static Ark.LandeTo;
using ValriZo;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace VeldaNo
{
    public class NewsUIHandler : MonoBehaviour
    {
        [SerializeField]
        private float loopDistanceSec = 5f;

        [SerializeField]
        private WindowHandler window;

        #region Activity
        [SerializeField]
        private ScrollViewSnap activityScrollRect;
        [SerializeField]
        private Transform activityRoot;
        [SerializeField]
        private GamePool activityPool;
        [SerializeField]
        private Transform activitySelectionRoot;
        [SerializeField]
        private GamePool activitySelectionPool;
        [SerializeField]
        private LoadingUI _activityLoadingUI;

        private List<ActivityUI> curActivityUIs = new List<ActivityUI>();
        private List<UnityEngine.Events.UnityAction> curOnActivityActions = new List<UnityEngine.Events.UnityAction>();
        private List<BannerInfo> curActivityData;
        /// <summary>
        /// Seconds left before the carousel advances. loopScrollActivity subtracts one each second,
        /// and Update holds it at loopDistanceSec while the user drags.
        /// </summary>
        private float activityScrollRectColdDown;
        private DataTimer activityDataTimer;
        #endregion

        #region News
        [SerializeField]
        private Transform[] newsRoots;
        [SerializeField]
        private ScrollRectEx[] newsVerticalScrollRects;
        [SerializeField]
        private GamePool newsPool;
        [SerializeField]
        private LoadingUI _newsLoadingUI;

        private List<NewsUI> curNewsUIs = new List<NewsUI>();
        private List<UnityEngine.Events.UnityAction> curOnNewsActions = new List<UnityEngine.Events.UnityAction>();
        private Dictionary<NewsType, List<NewsInfo>> curNewsData;
        private UniWebView newsWebview;
        /// <summary>
        /// Caches link URLs by entry ID, and both the banner and news taps use it. An empty URL
        /// from a successful reply is cached too. Nothing in this class removes entries, so URLs
        /// survive list refreshes.
        /// </summary>
        private Dictionary<string, string> curNewsLinkUrlData = new Dictionary<string, string>();

        private UnityEngine.Events.UnityAction onCloseAction;
        private UnityEngine.Events.UnityAction onCloseNewsWebviewAction;
        private DataTimer newsDataTimer;
        #endregion

        #region Webview
        [SerializeField]
        private GameObject webviewPanel16x9;
        [SerializeField]
        private RectTransform webviewRoot16x9;
        [SerializeField]
        private Text webViewTitle16x9;
        [SerializeField]
        private Button closeWebviewBtn16x9;
        [SerializeField]
        private GameObject webviewPanel4x3;
        [SerializeField]
        private RectTransform webviewRoot4x3;
        [SerializeField]
        private Text webViewTitle4x3;
        [SerializeField]
        private Button closeWebviewBtn4x3;

        private NewsType _curWebViewType;
        private GameObject webViewObj;
        private GameObject _webviewPanel;
        private RectTransform _webviewRoot;
        private Text _webViewTitle;
        private Button _closeWebviewBtn;

        #endregion

        [SerializeField]
        private Button closeBtn;

        #region System Request
        private BannerSystem bannerSystem;
        private BulletinSystem bulletinSystem;
        /// <summary>
        /// Non-null while a URL request is pending. Taps on uncached entries are ignored until a
        /// response handler resets it to null.
        /// </summary>
        private string tempRequestingURLNewsID;
        /// <summary>
        /// Holds the IDs returned by WaitingUIHandler.Show. Each webview callback passes them back
        /// to Hide and then empties the list.
        /// </summary>
        private List<int> waitingIdList = new List<int>();
        #endregion

        #region Unity Functions

        private void Awake()
        {
            bannerSystem = new BannerSystem();
            bulletinSystem = new BulletinSystem();
        }

        // Start is called before the first frame update
        void Start()
        {
            init();

            window.OnShowBefore += onShowBefore;
            window.OnAfterShow += onAfterShow;
            window.OnHideBefore += onHideBefore;

            // checkUIData reads both timers, and it only runs from the show event subscribed just
            // above.
            activityDataTimer = ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.BannerByNews);
            newsDataTimer = ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.News);

            // System get NewsList
            bannerSystem.OnGetBannerDataResponse += onGetBulletinDataResponse;
            // On an error the handlers resend while this object is active, so requests repeat
            // until one gets a reply.
            bannerSystem.OnError_GetBannerData += OnError_GetBannerData;
            bulletinSystem.OnGetBulletinListResponse += onGetNewsList;
            bulletinSystem.OnError_GetBulletinList += OnError_GetBulletinList;

            // Every webview call afterwards uses the underscore fields set here. Panels are
            // therefore fixed for this component's lifetime by the resolution at Start.
            if (DeviceInfo.GetIsRosolutionUnder16x9())
            {
                _webviewPanel = webviewPanel4x3;
                _webviewRoot = webviewRoot4x3;
                _webViewTitle = webViewTitle4x3;
                _closeWebviewBtn = closeWebviewBtn4x3;
            }
            else
            {
                _webviewPanel = webviewPanel16x9;
                _webviewRoot = webviewRoot16x9;
                _webViewTitle = webViewTitle16x9;
                _closeWebviewBtn = closeWebviewBtn16x9;
            }
        }

        // Update is called once per frame
        void Update()
        {
            // Holding the drag keeps refilling the countdown, so the carousel waits a full
            // interval after the finger lifts. With 5 seconds, a release is followed by about 5
            // more seconds before the next auto page.
            if (activityScrollRect.IsDragging) { activityScrollRectColdDown = loopDistanceSec; }
        }

        private void OnDestroy()
        {
            window.OnShowBefore -= onShowBefore;
            window.OnHideBefore -= onHideBefore;
            activityDataTimer = null;
            newsDataTimer = null;

            bulletinSystem.ClearAllCallback();
            bulletinSystem = null;
            bannerSystem.ClearAllCallback();
            bannerSystem = null;
        }
        #endregion

        private void init()
        {
            // The lambdas are kept in fields so that RemoveListener gets the same delegate
            // instance that was added.
            onCloseAction = () => { window.Hide(); };
            onCloseNewsWebviewAction = () =>
            {
                // Closing from the panel button cleans the cache, removes the webview, and then
                // hides the panel.
                closeWebview(true);
                hideWebviewPanel();
            };
            activityScrollRect.Init();
        }

        #region Window Events
        private void onShowBefore()
        {
            checkUIData();
        }

        private void onAfterShow()
        {
            closeBtn.onClick.AddListener(onCloseAction);
            // The carousel loop only starts here when rows already exist. On a fresh fetch,
            // onGetBulletinDataResponse starts it once the rows are built.
            if (curActivityUIs.Count > 0)
            {
                // The loop is stopped by name before it starts, so a reopened window never runs
                // two loops. Unity only stops a coroutine by name if it was started by name.
                StopCoroutine("loopScrollActivity");
                StartCoroutine("loopScrollActivity");
            }
        }

        private void onHideBefore()
        {
            closeWebview(true);
			hideWebviewPanel();
            StopCoroutine("loopScrollActivity");
            closeBtn.onClick.RemoveAllListeners();

            // Rows stay unclickable while hidden. RefreshUI turns them back on when the list is
            // rebuilt.
            foreach (var ui in curNewsUIs) { ui.SwitchInteractable(false); }
        }
        #endregion

        #region Check UI
        private void checkUIData()
        {
            // The loading indicator doubles as an in-flight flag. Showing the window again while a
            // request is pending does not send a second one.
            if (activityDataTimer.ShouldRefresh && !_activityLoadingUI.IsShow())
            {
                _activityLoadingUI.Show();
                clearActivityUI();
                SendGetBannerData();
            }

            // When the news data is still fresh, the else branch rebuilds the rows from
            // curNewsData so they become interactable again.
            if (newsDataTimer.ShouldRefresh && !_newsLoadingUI.IsShow())
            {
                _newsLoadingUI.Show();
                clearNewsUI();
                // 向伺服器請求資料
                SendGetBulletinList();
            }
            else { updateNewsUI(); }
        }

        /// <summary>
        /// Handles the banner reply. A failed reply leaves the list empty and the timer still
        /// stale, so the next show asks again.
        /// </summary>
        private void onGetBulletinDataResponse(bool success, List<BannerInfo> data)
        {
            _activityLoadingUI.Hide();

            if (success)
            {
                curActivityData = data;
                activityDataTimer.ShouldRefresh = false;

                // clearActivityUI ran before the request was sent, so the count is normally zero
                // and the rows are rebuilt.
                if (curActivityUIs.Count == 0) { updateActivityUI(); }

                StartCoroutine("loopScrollActivity");
            }
            else
            {
                Debug.Log("請求活動列表失敗");
            }
        }
        /// <summary>
        /// While the window is inactive the indicator is hidden instead of retrying. checkUIData
        /// refuses to request while that indicator shows, so this lets the next show send again.
        /// </summary>
        private void OnError_GetBannerData(ResultStatus status)
        {
            if (gameObject.activeInHierarchy) SendGetBannerData();
            else _activityLoadingUI.Hide();
        }

        /// <summary>
        /// Stores the news data grouped by NewsType and marks it fresh. The rows are built only if
        /// none exist yet.
        /// </summary>
        private void onGetNewsList(bool success, Dictionary<NewsType, List<NewsInfo>> data)
        {
            _newsLoadingUI.Hide();

            if (success)
            {
                curNewsData = data;
                newsDataTimer.ShouldRefresh = false;

                if (curNewsUIs.Count == 0) { updateNewsUI(); }
            }
            else
            {
                Debug.Log("請求公告列表失敗");
            }
        }
        /// <summary>
        /// Hiding the indicator when inactive re-enables the request in checkUIData, just as for
        /// banners.
        /// </summary>
        private void OnError_GetBulletinList(ResultStatus status)
        {
            if (gameObject.activeInHierarchy) SendGetBulletinList();
            else _newsLoadingUI.Hide();
        }
        #endregion

        #region Update UI

        /// <summary>
        /// curOnActivityActions runs parallel to curActivityUIs, so index i removes exactly the
        /// delegate added to row i. The rows then go back to their pools.
        /// </summary>
        private void clearActivityUI()
        {
            for (int i = 0; i < curActivityUIs.Count; i++)
            { curActivityUIs[i].LinkBtn.onClick.RemoveListener(curOnActivityActions[i]); }

            curActivityUIs.Clear();
            curOnActivityActions.Clear();
            activityPool.DespawnAll();
            activitySelectionPool.DespawnAll();
            curActivityData = null;
        }

        /// <summary>
        /// News rows drop all their listeners instead of only the stored delegate. The stored list
        /// is then emptied as well.
        /// </summary>
        private void clearNewsUI()
        {
            for (int i = 0; i < curNewsUIs.Count; i++)
            { curNewsUIs[i].LinkBtn.onClick.RemoveAllListeners(); }
            curNewsUIs.Clear();
            curOnNewsActions.Clear();
            newsPool.DespawnAll();
        }

        /// <summary>
        /// Builds one carousel page per banner and adds one selection marker per banner, but only
        /// when there is more than one. A single banner therefore shows no markers. It finishes by
        /// refreshing the snap view and jumping to page 0.
        /// </summary>
        private void updateActivityUI()
        {
            for (int i = 0; i < curActivityData.Count; ++i)
            {
                // Update Content
                ActivityUI item = activityPool.Spawn(activityRoot).GetComponent<ActivityUI>();
                BannerInfo data = curActivityData[i];

                item.transform.localScale = new Vector3(1, 1, 1);
                item.RefreshUI(data, this);
                item.ID = data.TargetID;

                UnityEngine.Events.UnityAction action = () =>
                {
                    // The reply does not carry an ID, so this field tells the handler which entry
                    // to cache the URL under; it is set only while no request is pending.
                    //if url not been called yet, try to get it from server
                    if (curNewsLinkUrlData.ContainsKey(item.ID))
                    {
                        // A cached empty URL makes the tap do nothing, because no webview is
                        // opened.
                        var url = curNewsLinkUrlData[item.ID];
                        if (url != string.Empty)
                        {
                            showWebviewPanel();
                            openWebview(url);
                        }
                    }
                    else if (tempRequestingURLNewsID == null)
                    {
                        // Subscribes on an uncached tap when no URL request is pending; the
                        // handler unsubscribes itself.
                        tempRequestingURLNewsID = item.ID;
                        // The webview opens from the response handler, not here.
                        bulletinSystem.OnGetBulletinUrlResponse += onGetBulletinUrlResponseAndOpenActWeb;
                        bulletinSystem.SendGetBulletinUrl(item.ID, GameManager.Inst.CurLanguage);
                    }
                };

                item.LinkBtn.onClick.AddListener(action);
                curOnActivityActions.Add(action);
                curActivityUIs.Add(item);

                // Add SelectionTag
                if (curActivityData.Count > 1)
                {
                    GameObject tag = activitySelectionPool.Spawn(activitySelectionRoot);
                    tag.transform.localScale = new Vector3(1, 1, 1);
                }
            }
            activityScrollRect.Refresh();

            activityRoot.gameObject.SetActive(true);

            if (curActivityData.Count > 0) { selectFirstActivity(0); }
        }

        /// <summary>
        /// Returns the cached URL for targetID, or an empty string when none is cached.
        /// </summary>
        private string getBannerURL(string targetID)
        {
            string url = string.Empty;
            if (curNewsLinkUrlData.ContainsKey(targetID))
            {
                url = curNewsLinkUrlData[targetID];
            }
            return url;
        }

        /// <summary>
        /// Unsubscribes first, so one reply opens at most one webview. It caches only on success
        /// and skips opening for an empty URL. The pending ID is reset even on failure, so the next
        /// tap can retry.
        /// </summary>
        private void onGetBulletinUrlResponseAndOpenActWeb(bool success, string url)
        {
            bulletinSystem.OnGetBulletinUrlResponse -= onGetBulletinUrlResponseAndOpenActWeb;
            if (success)
            {
                if (!curNewsLinkUrlData.ContainsKey(tempRequestingURLNewsID))
                    curNewsLinkUrlData.Add(tempRequestingURLNewsID, url);

                if (url != string.Empty)
                {
                    showWebviewPanel();
                    openWebview(url);
                }
            }
            tempRequestingURLNewsID = null;
        }

        /// <summary>
        /// Like the banner handler, but it first hides the waiting indicator shown at tap time. On
        /// success it shows the panel and opens the URL even when that URL is empty.
        /// </summary>
        private void onGetBulletinUrlResponseAndOpenNewsWeb(bool success, string url)
        {
            bulletinSystem.OnGetBulletinUrlResponse -= onGetBulletinUrlResponseAndOpenNewsWeb;
            ISingletonMonoDynamic<WaitingUIHandler>.Inst.Hide(this.waitingIdList);
            this.waitingIdList.Clear();
            if (success)
            {
                if (!curNewsLinkUrlData.ContainsKey(tempRequestingURLNewsID))
                    curNewsLinkUrlData.Add(tempRequestingURLNewsID, url);
                showWebviewPanel();
                openWebview(url);
            }
            tempRequestingURLNewsID = null;
        }

        private void selectFirstActivity(int index)
        {
            activityScrollRect.SetPage(index);
        }

        /// <summary>
        /// Counts down in whole seconds, with the do-while waiting at least one second per pass. It
        /// advances one page, wrapping past the last. With 3 rows, page 2 goes to page 0. If the
        /// user is dragging when the count reaches zero, the next pass waits one more second before
        /// checking again.
        /// </summary>
        private IEnumerator loopScrollActivity()
        {
            activityScrollRectColdDown = loopDistanceSec;
            int nextPage = activityScrollRect.currentPage;
            while (true)
            {
                do
                {
                    yield return new WaitForSeconds(1);
                    activityScrollRectColdDown -= 1;
                } while (activityScrollRectColdDown > 0f);

                // 目前沒在拖曳
                if (!activityScrollRect.IsDragging)
                {
                    nextPage = activityScrollRect.currentPage;
                    nextPage++;

                    if (nextPage == curActivityUIs.Count) { nextPage = 0; }

                    activityScrollRect.LerpToPage(nextPage);
                    activityScrollRectColdDown = loopDistanceSec;
                }
            }
        }

        /// <summary>
        /// The default view lists the Total group into the first root and shows the panel when a
        /// cached link is opened.
        /// </summary>
        private void updateNewsUI()
        {
            updateNewsUI(NewsType.Total, 0, true);
        }
        /// <summary>
        /// Clears the old rows first, so a missing group or null data leaves the list empty.
        /// newsRootsIdx selects the parent in newsRoots.
        /// </summary>
        private void updateNewsUI(NewsType newsType, int newsRootsIdx, bool isShowWebviewPanel)
        {
            // Select News
            clearNewsUI();

            if (curNewsData == null || !curNewsData.TryGetValue(newsType, out List<NewsInfo> curUpdateNews)) { return; }
            for (int i = 0; i < curUpdateNews.Count; ++i)
            {
                // Update Content
                NewsInfo data = curUpdateNews[i];
                NewsUI item = newsPool.Spawn(newsRoots[newsRootsIdx]).GetComponent<NewsUI>();
                string url = data.LinkURL;

                item.transform.localScale = Vector3.one;
                item.RefreshUI(data);
                item.ID = data.ID;

                // Maps the entry's tag onto the row's New and Hot badges.
                switch (data.TagType)
                {
                    case NewsTagType.None:
                        item.SwitchStatus(NewsUI.Status.Normal);
                        break;
                    case NewsTagType.Hot:
                        item.SwitchStatus(NewsUI.Status.Hot);
                        break;
                    case NewsTagType.New:
                        item.SwitchStatus(NewsUI.Status.New);
                        break;
                }

                UnityEngine.Events.UnityAction action = () =>
                {
                    // Stored so that showWebviewPanel can pick the title for this entry's type.
                    _curWebViewType = data.Type;
                    //if url not been called yet, try to get it from server
                    if (curNewsLinkUrlData.TryGetValue(item.ID, out string cacheURL))
                    {
                        // isShowWebviewPanel only affects the cached path. The response handler
                        // always shows the panel.
                        if (isShowWebviewPanel) { showWebviewPanel(); }
                        openWebview(cacheURL);
                    }
                    else if (tempRequestingURLNewsID == null)
                    {
                        tempRequestingURLNewsID = item.ID;
                        // Shows a waiting indicator and keeps its ID until the URL reply arrives.
                        waitingIdList.Add(ISingletonMonoDynamic<WaitingUIHandler>.Inst.Show("取得webviewURL", GameManager.Inst.LocalConfig.SendCmdWaitingUIDuration));
                        bulletinSystem.OnGetBulletinUrlResponse += onGetBulletinUrlResponseAndOpenNewsWeb;
                        bulletinSystem.SendGetBulletinUrl(item.ID, GameManager.Inst.CurLanguage);
                    }
                };

                item.LinkBtn.onClick.AddListener(action);
                curOnNewsActions.Add(action);
                curNewsUIs.Add(item);
            }
        }

        /// <summary>
        /// Waits one frame before setting the position of every vertical news scroll rect.
        /// </summary>
        private IEnumerator setNewsScrollRectReposition(float pos)
        {
            yield return null;
            for (int i = 0; i < newsVerticalScrollRects.Length; i++)
            {
                newsVerticalScrollRects[i].verticalNormalizedPosition = pos;
            }
        }
        #endregion

        #region Webview Functions
        /// <summary>
        /// Builds a new hidden UniWebView sized to _webviewRoot and starts loading. FinishCallback
        /// reveals it only on status 200. The waiting indicator shown here is hidden by whichever
        /// of the finish, error or close callbacks runs.
        /// </summary>
        private void openWebview(string url)
        {
            webViewObj = new GameObject();

            //Make webview a sibling of webviewRoot
            webViewObj.transform.parent = _webviewRoot.parent;
            newsWebview = webViewObj.AddComponent<UniWebView>();
            newsWebview.ReferenceRectTransform = _webviewRoot;
            newsWebview.SetBackButtonEnabled(true);
            newsWebview.SetShowToolbar(false, false, true, false);
            newsWebview.BackgroundColor = new Color(0f, 0.3f, 0.52f);
            newsWebview.OnPageErrorReceived += PageErrorCallback;
            newsWebview.OnPageFinished += FinishCallback;
            newsWebview.OnShouldClose += shouldCloseCallback;

            Debug.Log("[Open Webview] " + url);

            //load url but don't show
            waitingIdList.Add(ISingletonMonoDynamic<WaitingUIHandler>.Inst.Show("開啟webview", GameManager.Inst.LocalConfig.SendCmdWaitingUIDuration));
            newsWebview.Load(url, false);
        }

        /// <summary>
        /// Unsubscribes the three callbacks before destroying the component, so late events don't
        /// reach this handler. The null check makes repeat calls do nothing.
        /// </summary>
        private void closeWebview(bool isNeedCleanCache)
        {
            if (newsWebview != null)
            {
                if(isNeedCleanCache)
			    {
					   newsWebview.CleanCache();
				}
                newsWebview.Hide();
                newsWebview.OnPageErrorReceived -= PageErrorCallback;
                newsWebview.OnPageFinished -= FinishCallback;
                newsWebview.OnShouldClose -= shouldCloseCallback;
                Destroy(newsWebview);
                newsWebview = null;
            }
        }

        /// <summary>
        /// Picks the title key from _curWebViewType. Any other type keeps the empty key. Each call
        /// adds the close listener.
        /// </summary>
        private void showWebviewPanel()
        {
            string webViewTitleKey = string.Empty;

            if (_curWebViewType == NewsType.Announcement)
              webViewTitleKey = "21";
            else if (_curWebViewType == NewsType.Activity)
              webViewTitleKey = "22";
            else if (_curWebViewType == NewsType.Race)
              webViewTitleKey = "23";

            _webviewPanel.SetActive(true);
            _webViewTitle.text = ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.MainConfig, webViewTitleKey);

            _closeWebviewBtn.onClick.AddListener(onCloseNewsWebviewAction);
        }

        /// <summary>
        /// The listener is removed only when the panel was actually active.
        /// </summary>
        private void hideWebviewPanel()
        {
            if (_webviewPanel.activeSelf)
            {
                _webviewPanel.SetActive(false);

                _closeWebviewBtn.onClick.RemoveListener(onCloseNewsWebviewAction);
            }
        }

        // 访问页面失败时的回调
        void PageErrorCallback(UniWebView webView, int errorCode, string errorMessage)
        {
            // The webview is removed and a failure message pops up, but the panel stays visible.
            closeWebview(true);
            ISingletonMono<PopMsgUIHandler>.Inst.Show(PopMsgUIHandler.PopType.NoBtnMsg, ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText(((int)LocalMsg.LinkToWebSiteFailed).ToString()), null);

            ISingletonMonoDynamic<WaitingUIHandler>.Inst.Hide(this.waitingIdList);
            this.waitingIdList.Clear();
        }

        // 访问页面完成后的回调
        void FinishCallback(UniWebView webView, int statusCode, string url)
        {
            // Only status 200 reveals the page. Any other status removes the webview and shows the
            // same failure popup as a page error.
            if (statusCode == 200)
            {
                Debug.Log("WebViewFinishCallback");
                _webviewRoot.gameObject.SetActive(true);
                newsWebview.Show(false, UniWebViewTransitionEdge.None, 0.4f, null);
            }
            else
            {
                closeWebview(true);
                ISingletonMono<PopMsgUIHandler>.Inst.Show(PopMsgUIHandler.PopType.NoBtnMsg, ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText(((int)LocalMsg.LinkToWebSiteFailed).ToString()), null);
            }

            ISingletonMonoDynamic<WaitingUIHandler>.Inst.Hide(this.waitingIdList);
            this.waitingIdList.Clear();
        }

        /// <summary>
        /// Returning true lets UniWebView close. This handler also does its own cleanup and hides
        /// the panel.
        /// </summary>
        private bool shouldCloseCallback(UniWebView webView)
        {
            ISingletonMonoDynamic<WaitingUIHandler>.Inst.Hide(this.waitingIdList);
            this.waitingIdList.Clear();
            closeWebview(true);
            hideWebviewPanel();
            return true;
        }
        #endregion

        #region System Requests
        private void SendGetBannerData()
        {
            Platform platform = Platform.Android; // 使用者可操作,但回SD5預設為ANDROID
            // The reply arrives in onGetBulletinDataResponse or OnError_GetBannerData.
            bannerSystem.SendGetBannerData(BannerType.Bulletin, GameManager.Inst.CurLanguage);
        }

        private void SendGetBulletinList()
        {
            Platform platform = Platform.Android; // 使用者可操作,但回SD5預設為ANDROID
            // The reply arrives in onGetNewsList or OnError_GetBulletinList.
            bulletinSystem.SendGetBulletinList(GameManager.Inst.CurLanguage, platform);
        }
        #endregion
    } // class
}
