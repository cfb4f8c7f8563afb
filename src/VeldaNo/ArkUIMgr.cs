/*
 * Tracks the current full-screen page, a stack of pages to return to, and a separate set of
 * stand-alone pages, loading each page's WindowHandler on first use. Show requests are queued and
 * run one at a time: dequequeShowUI hides pages that no longer fit the return path, records the
 * new current page, and a coroutine shows it one frame later. The coroutine then starts the next
 * queued request, or ends the transition and turns off the click blocker. Hide and BackPreUI pop
 * the stack to return to earlier pages. Page changes raise OnChangeUI, which also limits
 * Resources.UnloadUnusedAssets to at most once per second.
 */
using ValriZo;
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Collections;

namespace VeldaNo
{
    public class ArkUIMgr : ISingletonMono<ArkUIMgr>
    {
        /// <summary>
        /// 使用者接收到指令後，才Show/Hide 会调用此方法callback
        /// </summary>
        public event Action<UI> OnShowUI;
        public event Action<UI> OnHideUI;
        public event Action OnChangeUI;

        /// <summary>
        /// Becomes true when a queued request is dequeued. It stays true across chained requests
        /// and turns false only after the queue is empty and the last delayed show has finished.
        /// </summary>
        public bool IsTransitionUI { get; private set; }
        public event Action<bool> OnTransitionUI;

        [SerializeField]
        private UI[] preloadUINames;
        [SerializeField]
        private GameObject blockCanvas; // 擋住進入下一個UI前的點擊 避免意外

        /// <summary>
        /// Values can be null: when getUI cannot load a page during Show or ShowAlone, the null
        /// result is stored. For that reason lookups below check the handler for null before using
        /// it.
        /// </summary>
        private Dictionary<UI, WindowHandler> UIsDic = new Dictionary<UI, WindowHandler>();
        /// <summary>
        /// Holds the pages beneath the current one, never CurUIName itself. The top of the stack is
        /// PreUIName and is where Hide and BackPreUI return to.
        /// </summary>
        private Stack<UI> showingUIs = new Stack<UI>();
        /// <summary>
        /// Pages shown through ShowAlone, kept apart from the stack and from CurUIName.
        /// </summary>
        private List<UI> showingAloneUIs = new List<UI>();

        /// <summary>
        /// Overwritten by each prefab load in getUI, so only the most recent load is held; HideAll
        /// disposes that one.
        /// </summary>
        private BundleLinked<GameObject> _cacheLink;
        private Transform root;
        private Camera uiCamera;

        public UI CurUIName { get; private set; }
        public UI PreUIName
        {
            get
            {
                if (showingUIs.Count > 0)
                {
                    return showingUIs.Peek();
                }

                return UI.None;
            }
        }

        /// <summary>
        /// Non-null from dequeue until delayShowUI finishes. While it is set, new Show calls only
        /// enqueue.
        /// </summary>
        private ShowUIData curShowingUIData;
        private Queue<ShowUIData> showUIDataQueue = new Queue<ShowUIData>();

        private class ShowUIData
        {
            public UI Name;
            public UI FromName;
            public bool NeedHideFromUI;
            /// <summary>
            /// When set, the page the request comes from is not pushed, so going back skips it.
            /// </summary>
            public bool IgnoreActivitsStack;

            public ShowUIData(UI name, UI fromName, bool needHideFromUI = true)
            {
                Name = name;
                FromName = fromName;
                NeedHideFromUI = needHideFromUI;
            }
        }

        /// <summary>
        /// Runs the unload throttle on every OnChangeUI.
        /// </summary>
        protected override void init()
        {
            OnChangeUI += OnChangeUI_UnloadUnusedAssets;
        }

        public void SetUIRoot(UIRoot uIRoot, Camera uiCamera)
        {
            root = uIRoot.transform;
            this.uiCamera = uiCamera;
        }

        public void PreloadUIs()
        {
            // 因為此時 ArkUI 尚未生成 故由Hierarchy 抓
            for (int i = 0; i < preloadUINames.Length; i++)
            {
                // A page that is already in the scene is reused. Otherwise the prefab is loaded
                // and instantiated, without being parented under root and without changing its
                // canvas settings, unlike getUI.
                var entity = GameObject.Find("ArkUI_" + preloadUINames[i]);
                if (entity == null)
                {
                    var go = AssetLoader.Load<GameObject>(ResCategory.ArkUI.ToString(), "ArkUI_" + preloadUINames[i], "." + ResType.prefab);
                    if (go != null)
                    {
                        entity = GameObject.Instantiate(go);
                    }
                }
                UIsDic[preloadUINames[i]] = entity.GetComponent<WindowHandler>();
            }
        }

        /// <param name="fromName">原本所在的頁面 不提供則無法做返回 ( needHideFromUI = false時使用 )</param>
        /// <param name="needHideFromUI">開啟時 是否需要關閉原頁面</param>
        public void Show(UI name, UI fromName = UI.None, bool needHideFromUI = true, bool ignoreActivitsStack = false, bool hidePrevious = true)
        {
            //避免在開啟動畫中 造成開啟動畫重複播 如布魯籌資頁面
            if (UIsDic.ContainsKey(name) && !UIsDic[name].IsHiding)
            {
                Debug.LogWarning("[ArkUI][Show](已開啟):" + name);
                return;
            }
            // Reaching here means the page is unknown or currently hiding. Passing hidePrevious as
            // false overrides needHideFromUI, so the page the request comes from stays visible.
            showUIDataQueue.Enqueue(new ShowUIData(name, fromName, needHideFromUI && hidePrevious) { IgnoreActivitsStack = ignoreActivitsStack });

            // Starts at once only when no request is in progress; otherwise delayShowUI picks this
            // one up after the current one finishes.
            if (checkShowUIQueue())
            {
                dequequeShowUI();
            }
        }

        bool checkShowUIQueue()
        {
            return curShowingUIData == null && showUIDataQueue.Count > 0;
        }

        void dequequeShowUI()
        {
            // Example: the stack is [Lobby] and Profile is current. Show(X, Profile) pushes
            // Profile, giving [Lobby, Profile]. Show(X, Lobby) while Profile is current hides
            // Profile instead, leaves Lobby on the stack, and hides Lobby when NeedHideFromUI is
            // set.
            curShowingUIData = showUIDataQueue.Dequeue();
            Debug.Log("[ArkUI][Show]:" + curShowingUIData.Name);

            //呼叫開啟UI 但flag還沒擋住
            IsTransitionUI = true;
            if (OnTransitionUI != null)
            {
                OnTransitionUI(IsTransitionUI);
            }
            blockCanvas.SetActive(IsTransitionUI);

            // The request comes from the current page, so that page becomes the return target,
            // unless it is None or stacking is ignored.
            if (curShowingUIData.FromName == CurUIName)
            {
                if (curShowingUIData.FromName != UI.None && !curShowingUIData.IgnoreActivitsStack)
                {
                    showingUIs.Push(CurUIName);
                }
            }
            else
            {
                // The request comes from a page other than the current one, so the current page is
                // hidden first.
                if (CurUIName != UI.None)
                {
                    WindowHandler curWindow = UIsDic[CurUIName];
                    if (curWindow != null)
                    {
                        curWindow.Hide(true);
                    }
                }
                // 當前UI 與 要跳轉的UI 出現斷層；將Stack內的UI依序關閉 直到銜接上
                if (showingUIs.Count > 0 && curShowingUIData.FromName != UI.None)
                {
                    // Pops and hides pages until FromName is on top. If FromName is not on the
                    // stack at all, the loop empties the stack and the break stops it.
                    while (showingUIs.Peek() != curShowingUIData.FromName)
                    {
                        WindowHandler curWindow = UIsDic[showingUIs.Pop()];
                        if (curWindow != null)
                        {
                            curWindow.Hide(true);
                        }
                        if (showingUIs.Count == 0)
                        {
                            break;
                        }
                    }
                }
            }

            // Hides the page the request comes from, whichever branch ran above; its handler may
            // be null.
            if (curShowingUIData.NeedHideFromUI && curShowingUIData.FromName != UI.None)
            {
                WindowHandler fromWindow = UIsDic[curShowingUIData.FromName];
                if (fromWindow != null)
                {
                    fromWindow.Hide(true);
                }
            }

            // Loads the page lazily. getUI may return null, and that null is stored.
            if (!UIsDic.ContainsKey(curShowingUIData.Name))
            {
                UIsDic.Add(curShowingUIData.Name, getUI(curShowingUIData.Name, true));
            }
            WindowHandler targetWindow = UIsDic[curShowingUIData.Name];
            // CurUIName changes now, before the window shows, so IsShowing and PreUIName already
            // reflect the new page during the one-frame wait.
            CurUIName = curShowingUIData.Name;
            StartCoroutine(delayShowUI(targetWindow, curShowingUIData.Name));
        }

        private IEnumerator delayShowUI(WindowHandler targetUI, UI name)
        {
            // The show happens on the next frame, after the Hide calls above were issued in this
            // one.
            yield return null;
            if (targetUI != null)
            {
                targetUI.Show();
                //Canvas只需要在 ShowUI才開啟 避免未隱藏畫面層級遮擋到目前欲開啟畫面的狀況
                targetUI.GetComponentInChildren<Canvas>(true).enabled = true;
                if (OnShowUI != null)
                {
                    OnShowUI(name);
                }
            }
            if (OnChangeUI != null)
            {
                OnChangeUI();
            }
            // Cleared before the queue check so that checkShowUIQueue can let the next request
            // through.
            curShowingUIData = null;

            // Chains straight into the next request, so IsTransitionUI and the click blocker stay
            // on until the queue drains.
            if (checkShowUIQueue())
            {
                dequequeShowUI();
            }
            else
            {
                IsTransitionUI = false;
                if (OnTransitionUI != null)
                {
                    OnTransitionUI(IsTransitionUI);
                }
                blockCanvas.SetActive(IsTransitionUI);
            }
        }

        public void Hide(UI name)
        {
            Debug.Log("[ArkUI][Hide]:" + name);
            // Hiding the current page: hide it, then pop the stack top to become current. That
            // page is shown only if it was hiding.
            if (CurUIName == name)
            {
                WindowHandler curWindow = UIsDic[name];
                if (curWindow != null)
                {
                    curWindow.Hide(true);
                    if (OnHideUI != null)
                    {
                        OnHideUI(name);
                    }
                }
                if (showingUIs.Count > 0)
                {
                    UI toName = showingUIs.Pop();
                    WindowHandler toWindow = UIsDic[toName];
                    CurUIName = toName;
                    if (toWindow != null && toWindow.IsHiding)
                    {
                        toWindow.Show();
                        if (OnShowUI != null)
                        {
                            OnShowUI(toName);
                        }
                    }
                }
                else
                {
                    CurUIName = UI.None;
                }
            }
            else if (showingUIs.Contains(name))
            {
                // The page is deeper in the stack: hide the current page, pop and hide everything
                // above the named page, hide the named page, then make the page below it current.
                // Example: stack [A, B, C] with D current; Hide(B) hides D, C and B, makes A
                // current and shows it, and leaves the stack empty.
                WindowHandler curWindow = UIsDic[CurUIName];
                if (curWindow != null)
                {
                    curWindow.Hide(true);
                    if (OnHideUI != null)
                    {
                        OnHideUI(CurUIName);
                    }
                }
                while (showingUIs.Count > 0 && showingUIs.Peek() != name)
                {
                    UI uiToClose = showingUIs.Pop();
                    WindowHandler windowToHide = UIsDic[uiToClose];
                    if (windowToHide != null)
                    {
                        windowToHide.Hide(true);
                        if (OnHideUI != null)
                        {
                            OnHideUI(uiToClose);
                        }
                    }
                }
                if (showingUIs.Count > 0)
                {
                    UI uiToClose = showingUIs.Pop();
                    WindowHandler windowToHide = UIsDic[uiToClose];
                    if (windowToHide != null)
                    {
                        windowToHide.Hide(true);
                        if (OnHideUI != null)
                        {
                            OnHideUI(uiToClose);
                        }
                    }
                    if (showingUIs.Count > 0)
                    {
                        UI toName = showingUIs.Pop();
                        WindowHandler toWindow = UIsDic[toName];
                        CurUIName = toName;
                        if (toWindow != null)
                        {
                            toWindow.Show();
                            if (OnShowUI != null)
                            {
                                OnShowUI(toName);
                            }
                        }
                    }
                    else
                    {
                        CurUIName = UI.None;
                    }
                }
                else
                {
                    CurUIName = UI.None;
                }
            }
            else
            {
                // Only logs, but OnChangeUI below still fires.
                Debug.LogError("無法關閉未開啟的UI頁面[" + name + "]");
            }
            if (OnChangeUI != null)
            {
                OnChangeUI();
            }
        }

        /// <summary>
        /// Hides every known page and forgets them all, so the next Show loads each page again
        /// through getUI. Pending show requests are dropped as well.
        /// </summary>
        public void HideAll()
        {
            foreach (var win in UIsDic.Values)
            {
                if (win != null)
                {
                    win.Hide(true);
                }
            }

            //清空
            UIsDic.Clear();
            showingUIs.Clear();
            showingAloneUIs.Clear();
            CurUIName = UI.None;
            if (_cacheLink != null)
            {
                _cacheLink.Dispose();
            }

            showUIDataQueue.Clear();
            curShowingUIData = null;
        }

        public bool IsMainPage()
        {
            // Whether the player has a valid team decides which team page counts as a main page.
            bool hasTeam = DataMgr.Inst.MyTeam != null && DataMgr.Inst.MyTeam.IsValid();
            // On these pages BackPreUI does not pop the stack. ArcadeLogin counts only when
            // LoginMenu is not the page below it.
            return CurUIName == UI.LoginMenu ||
                    CurUIName == UI.Lobby ||
                    CurUIName == UI.Profile ||
                    CurUIName == UI.GameSetting ||
                    (hasTeam && CurUIName == UI.TeamMain) ||
                    (!hasTeam && CurUIName == UI.TeamList) ||
                    CurUIName == UI.StoreEntry ||
                    (CurUIName == UI.ArcadeLogin && PreUIName != UI.LoginMenu);
        }

        /// <summary>
        /// On a page that is not a main page, hides the current page using parentHide and pops the
        /// stack. On a main page, only runs isLeftpageAction. Unlike Hide, this raises OnShowUI for
        /// the restored page even when that page was not hiding.
        /// </summary>
        public void BackPreUI(bool parentHide = true, Action isLeftpageAction = null)
        {
            if (!IsMainPage())
            {
                //關閉當前頁面
                WindowHandler curWindow;
                // TryGetValue is used because CurUIName can be None or a page that never loaded.
                if (UIsDic.TryGetValue(CurUIName, out curWindow) && curWindow != null)
                {
                    curWindow.Hide(parentHide);
                    if (OnHideUI != null)
                    {
                        OnHideUI(CurUIName);
                    }
                }

                if (showingUIs.Count > 0)
                {
                    //開啟上一個頁面
                    UI toName = showingUIs.Pop();
                    Debug.Log("[ArkUI][BackPreUI]:" + CurUIName + " To " + toName);
                    WindowHandler toWindow = UIsDic[toName];
                    CurUIName = toName;
                    if (toWindow != null)
                    {
                        if (toWindow.IsHiding)
                        {
                            toWindow.Show();
                        }
                        if (OnShowUI != null)
                        {
                            OnShowUI(toName);
                        }
                    }
                }
                else
                {
                    Debug.Log("[ArkUI][BackPreUI]:" + CurUIName + " To " + UI.None);
                    CurUIName = UI.None;
                }

                if (OnChangeUI != null)
                {
                    OnChangeUI();
                }
            }
            else if (isLeftpageAction != null)
            {
                //如果沒UI可以返回 則觸發對應離開公會指令
                isLeftpageAction();
            }
        }

        /// <summary>
        /// Returns the page's root object, loading and registering it if needed without going
        /// through the show queue. Unlike Show, it does not store a null handler.
        /// </summary>
        public GameObject GetUIEntity(UI name)
        {
            if (UIsDic.ContainsKey(name))
            {
                return UIsDic[name].gameObject;
            }
            else
            {
                var win = getUI(name, true);
                if (win != null)
                {
                    UIsDic.Add(name, win);
                    return win.gameObject;
                }
                return null;
            }
        }

        /// <summary>
        /// Returns default(T) when the page cannot be loaded.
        /// </summary>
        public T GetUIComponent<T>(UI name)
        {
            GameObject entity = GetUIEntity(name);
            if (entity != null)
            {
                return entity.GetComponent<T>();
            }
            return default(T);
        }

        /// <summary>
        /// Shows a page outside the stack, at once, with no queue and no frame delay. It does not
        /// change CurUIName, and a repeat call for a page already shown alone does nothing.
        /// </summary>
        public void ShowAlone(UI name)
        {
            if (showingAloneUIs.Contains(name))
            {
                return;
            }

            if (!UIsDic.ContainsKey(name))
            {
                UIsDic.Add(name, getUI(name, true));
            }

            var entity = UIsDic[name];

            showingAloneUIs.Add(name);
            entity.Show();
            if (OnShowUI != null)
            {
                OnShowUI(name);
            }
            if (OnChangeUI != null)
            {
                OnChangeUI();
            }
        }

        /// <summary>
        /// Does nothing for a page that was not opened through ShowAlone.
        /// </summary>
        public void HideAlone(UI name)
        {
            if (showingAloneUIs.Contains(name))
            {
                var entity = UIsDic[name];
                showingAloneUIs.Remove(name);
                entity.Hide(true);
                if (OnHideUI != null)
                {
                    OnHideUI(name);
                }
                if (OnChangeUI != null)
                {
                    OnChangeUI();
                }
            }
        }

        /// <summary>
        /// 指定UI是否顯示在stack中 或 CurUI中
        /// </summary>
        public bool IsShowing(UI name)
        {
            // Stand-alone pages are not counted here; use IsShowingAlone for those.
            return showingUIs.Contains(name) || name == CurUIName;
        }

        public bool IsShowingAlone(UI name)
        {
            return showingAloneUIs.Contains(name);
        }
        public bool IsProcessShowUI()
        {
            // True between dequeue and the end of the delayed show.
            return curShowingUIData != null;
        }
        /// <summary>
        /// Finds a page object already in the scene, or instantiates its prefab under root and
        /// switches every child Canvas to camera space with the UI camera. The result is
        /// force-hidden, then activated as isActive asks.
        /// </summary>
        private WindowHandler getUI(UI name, bool isActive)
        {
            WindowHandler windowHandler = null;

            // Returns null for a page already registered, so callers only use this for pages not
            // yet in UIsDic.
            if (!UIsDic.ContainsKey(name))
            {
                var entity = GameObject.Find("ArkUI_" + name);
                if (entity != null)
                {
                    windowHandler = entity.GetComponent<WindowHandler>();
                    if (windowHandler != null)
                    {
                        // ForceHide runs before SetActive so the page does not appear visible when
                        // it is activated.
                        windowHandler.ForceHide();
                    }
                    entity.SetActive(isActive);
                }
                else
                {
                    _cacheLink = AssetLoader.LoadInstantiatable<GameObject>(ResCategory.ArkUI.ToString(), "ArkUI_" + name, "." + ResType.prefab);

                    if (_cacheLink.Asset != null)
                    {
                        GameObject go = GameObject.Instantiate(_cacheLink.Asset);
                        // Needs SetUIRoot to have run first; otherwise root and uiCamera are still
                        // null.
                        go.transform.SetParent(root);
                        // Placed first among root's children.
                        go.transform.SetAsFirstSibling();
                        go.transform.localScale = new Vector3(1, 1, 1);

                        windowHandler = go.GetComponent<WindowHandler>();
                        Canvas[] canvases = go.GetComponentsInChildren<Canvas>(true);
                        for (int i = 0; i < canvases.Length; i++)
                        {
                            canvases[i].renderMode = RenderMode.ScreenSpaceCamera;
                            canvases[i].worldCamera = uiCamera;
                        }

                        if (windowHandler != null)
                        {
                            windowHandler.ForceHide();
                        }
                        go.SetActive(isActive);
                        Debug.LogWarningFormat("ArkUI_{0} Instantiate!!", name);
                    }
                    else
                    {
                        // No prefab was loaded, so null is returned.
                        Debug.LogWarningFormat("ArkUI_{0} can not Instantiate!!", name);
                    }
                }
            }

            return windowHandler;
        }

        /// <summary>
        /// The earliest realtime at which the next unload may run. Starting at 0 lets the first
        /// change through.
        /// </summary>
        private float _unloadUnusedAssetsTimer = 0;
        private const float _unloadUnusedAssetsGapTime = 1.0f;

        private void OnChangeUI_UnloadUnusedAssets()
        {
            // 计时没计满时 不调用
            if (Time.realtimeSinceStartup < _unloadUnusedAssetsTimer)
            {
                return;
            }

            // 距离上次调用过了此时长 才调用  连续调用GC会造成性能负担
            Resources.UnloadUnusedAssets();
            // Example: an unload at 10.3 s sets the next allowed time to 11.3 s, and any page
            // change before then skips the unload.
            _unloadUnusedAssetsTimer = Time.realtimeSinceStartup + _unloadUnusedAssetsGapTime;
        }
    }
}
