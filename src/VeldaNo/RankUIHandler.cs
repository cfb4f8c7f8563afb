/*
 * Shows four rank buttons whose link strings come from a server URL list, and opens the chosen
 * link in a UniWebView inside a panel. On show, the Rank DataTimer is fetched and checkUIData
 * either requests the list or copies the cached list into the buttons. The reply stores the list,
 * marks it fresh and runs checkUIData again to fill the buttons. Button listeners are added after
 * show and removed before hide. Any UI shown through ArkUIMgr while the window is up closes the
 * webview.
 */
using Ark;
using static Ark.LandeTo;
using ValriZo;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace VeldaNo
{
    public class RankUIHandler : MonoBehaviour
    {
        [SerializeField]
        private WindowHandler window;

        [SerializeField]
        private ButtonString linkGlobalTimeAttackRankBtn;

        [SerializeField]
        private ButtonString linkGlobalBattleRankBtn;

        [SerializeField]
        private ButtonString linkTeamRankBtn;

        [SerializeField]
        private ButtonString linkActivityRankBtn;

        #region Webview
        [SerializeField]
        private GameObject webviewPanel;
        [SerializeField]
        private RectTransform webviewRoot;
        [SerializeField]
        private Button closeWebviewBtn;

        #endregion


        private UnityEngine.Events.UnityAction onLinkGlobalTimeAttackRankAction;
        private UnityEngine.Events.UnityAction onLinkGlobalBattleRankAction;
        private UnityEngine.Events.UnityAction onLinkTeamRankAction;
        private UnityEngine.Events.UnityAction onLinkActivityRankAction;
        private UnityEngine.Events.UnityAction onCloseWebviewAction;

        private UniWebView webView;

        private DataTimer rankDataTimer;

        #region System Requests
        private RankSystem rankSystem;

        /// <summary>
        /// Stays null until the first successful reply, and checkUIData treats null as a reason to
        /// request.
        /// </summary>
        private Dictionary<RankType, string> curRankUrlData = null;
        #endregion

        #region Unity Functions

        private void Awake()
        {
            rankSystem = new RankSystem();
        }

        // Start is called before the first frame update
        void Start()
        {
            init();

            window.OnShowBefore += onShowBefore;
            window.OnAfterShow += onAfterShow;
            window.OnHideBefore += onHideBefore;
        }

        private void OnDestroy()
        {
            // OnShowBefore is not removed here.
            ISingletonMono<ArkUIMgr>.Inst.OnShowUI -= onMgrShowUI;
            window.OnAfterShow -= onAfterShow;
            window.OnHideBefore -= onHideBefore;

            rankSystem.ClearAllCallback();
            rankSystem = null;
        }
        #endregion
        /// <summary>
        /// Stores each click handler as a field so the same instance can be removed in
        /// onHideBefore. The close button passes false, so the webview cache is kept.
        /// </summary>
        private void init()
        {
            onLinkGlobalTimeAttackRankAction = () =>
            {
                showWebviewPanel();
                openWebview(linkGlobalTimeAttackRankBtn.String);
            };

            onLinkGlobalBattleRankAction = () =>
            {
                showWebviewPanel();
                openWebview(linkGlobalBattleRankBtn.String);
            };

            onLinkTeamRankAction = () =>
            {
                showWebviewPanel();
                openWebview(linkTeamRankBtn.String);
            };

            onLinkActivityRankAction = () =>
            {
                showWebviewPanel();
                openWebview(linkActivityRankBtn.String);
            };

            onCloseWebviewAction = () =>
            {
                hideWebviewPanel();
                closeWebview(false);
            };
        }

        #region Window Events
        private void onShowBefore()
        {
            // setup data timer
            rankDataTimer = ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.Rank);

            checkUIData();
        }
        private void onAfterShow()
        {
            // Removed first so each reopen keeps a single handler.
            ISingletonMono<ArkUIMgr>.Inst.OnShowUI -= onMgrShowUI;
            ISingletonMono<ArkUIMgr>.Inst.OnShowUI += onMgrShowUI;
            // Clears any webview left over from an earlier showing before the buttons become live.
            hideWebviewPanel();
            closeWebview(true);

            linkGlobalTimeAttackRankBtn.Button.onClick.AddListener(onLinkGlobalTimeAttackRankAction);
            linkGlobalBattleRankBtn.Button.onClick.AddListener(onLinkGlobalBattleRankAction);
            linkTeamRankBtn.Button.onClick.AddListener(onLinkTeamRankAction);
            linkActivityRankBtn.Button.onClick.AddListener(onLinkActivityRankAction);
        }
        private void onHideBefore()
        {
            hideWebviewPanel();
            closeWebview(true);

            linkGlobalTimeAttackRankBtn.Button.onClick.RemoveListener(onLinkGlobalTimeAttackRankAction);
            linkGlobalBattleRankBtn.Button.onClick.RemoveListener(onLinkGlobalBattleRankAction);
            linkTeamRankBtn.Button.onClick.RemoveListener(onLinkTeamRankAction);
            linkActivityRankBtn.Button.onClick.RemoveListener(onLinkActivityRankAction);
        }
        #endregion

        #region Check UI
        private void checkUIData()
        {
            // send request for new data
            if (rankDataTimer.ShouldRefresh || curRankUrlData == null)
            {
                rankSystem.OnGetRankPageUrlListResponse += onGetRankPageUrlResponse;
                rankSystem.SendGetRankPageUrl();
            }
            else
            {
                foreach (var item in curRankUrlData)
                {
                    // Rank types without a button are skipped.
                    switch (item.Key)
                    {
                        case RankType.GlobalTimeAttack:
                            linkGlobalTimeAttackRankBtn.String = item.Value;
                            break;
                        case RankType.GlobalBattle:
                            linkGlobalBattleRankBtn.String = item.Value;
                            break;
                        case RankType.Team:
                            linkTeamRankBtn.String = item.Value;
                            break;
                        case RankType.Act:
                            linkActivityRankBtn.String = item.Value;
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        private void onGetRankPageUrlResponse(bool success, Dictionary<RankType, string> data)
        {
            rankSystem.OnGetRankPageUrlListResponse -= onGetRankPageUrlResponse;
            if (success)
            {
                rankDataTimer.ShouldRefresh = false;
                curRankUrlData = data;
                // When the reply data is non-null, this second pass takes the copy branch and
                // fills the buttons.
                checkUIData();
            }
        }
        #endregion

        /// <summary>
        /// Any UI shown through the manager hides the panel and closes the webview with cache
        /// cleaning.
        /// </summary>
        private void onMgrShowUI(UI name)
        {
            hideWebviewPanel();
            closeWebview(true);
        }

        #region Webview Functions
        /// <summary>
        /// Parents the webview under webviewRoot and shows it right away. Unlike the news window,
        /// it does not wait for FinishCallback.
        /// </summary>
        private void openWebview(string url)
        {
            GameObject webViewObj = new GameObject();
            webViewObj.transform.parent = webviewRoot;
            webView = webViewObj.AddComponent<UniWebView>();
            webView.ReferenceRectTransform = webviewRoot;
            webView.SetBackButtonEnabled(true);
            webView.SetShowToolbar(false, false, true, false);
            webView.OnPageErrorReceived += PageErrorCallback;
            webView.OnPageFinished += FinishCallback;
            webView.OnShouldClose += shouldCloseCallback;

            Debug.Log("[Open Webview] " + url);

            //load url but don't show
            webView.Load(url, false);

            webView.Show(false, UniWebViewTransitionEdge.None, 0.4f, null);
        }

        /// <summary>
        /// Passing true also cleans the cache. Only the panel's close button passes false.
        /// </summary>
        private void closeWebview(bool isExitRankPage)
        {
            if (webView != null)
            {
                if (isExitRankPage)
                {
                    webView.CleanCache();
                }
                
                webView.Hide(false, UniWebViewTransitionEdge.None, 0.4f, null);
                webView.OnPageErrorReceived -= PageErrorCallback;
                webView.OnPageFinished -= FinishCallback;
                webView.OnShouldClose -= shouldCloseCallback;
                Destroy(webView);
                webView = null;
            }
        }

        private void showWebviewPanel()
        {
            webviewPanel.SetActive(true);
            // Adds the close listener each time the panel is shown, and hideWebviewPanel removes
            // it.
            closeWebviewBtn.onClick.AddListener(onCloseWebviewAction);
        }

        private void hideWebviewPanel()
        {
            webviewPanel.SetActive(false);
            closeWebviewBtn.onClick.RemoveListener(onCloseWebviewAction);
        }

        // 访问页面失败时的回调
        void PageErrorCallback(UniWebView webView, int errorCode, string errorMessage)
        {
            // Closes the webview with cache cleaning and leaves the panel open.
            Debug.Log("載入失敗:" + errorCode);
            closeWebview(true);
        }

        // 访问页面完成后的回调
        void FinishCallback(UniWebView webView, int statusCode, string url)
        {
            // A non-200 status closes the webview and leaves the panel visible. A 200 only logs.
            if (statusCode == 200)
            {
                Debug.Log("載入成功");
            }
            else
            {
                Debug.Log("載入失敗: " + statusCode);
                closeWebview(true);
            }
        }

        private bool shouldCloseCallback(UniWebView webView)
        {
            // Hides the panel and closes the webview. Returning true lets UniWebView close.
            hideWebviewPanel();
            closeWebview(true);
            return true;
        }
        #endregion
    } // class
}
