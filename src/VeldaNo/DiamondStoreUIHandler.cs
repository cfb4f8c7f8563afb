/*
 * Hosts the diamond store window as a set of tabs, with each toggle index i paired with Panel[i],
 * its underline, its tween and its sound player. Turning a tab on activates its panel, points the
 * scroll view at it and, after a short delay, calls the panel's onShowEnter. Turning it off calls
 * OnHideEnter and hides the panel. Window show and hide hook and unhook these listeners, and each
 * show opens the first tab. Start also picks the content layout from the screen's height-to-width
 * ratio.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ValriZo;
using static LocalMsgConfig;

namespace VeldaNo
{
    public class DiamondStoreUIHandler : MonoBehaviour
    {
        #region inspector欄位

        [SerializeField] private WindowHandler window;
        [SerializeField] private Button closeBtn;
        [SerializeField] private ToggleRemind buyDiamondToggle;
        [SerializeField] private ToggleRemind vipToggle; // not use

        #endregion

        #region inspector欄位 - item相關

        [SerializeField] private ToggleGroup toggleGroup;
        /// <summary>
        /// Index-matched with allItemTogglesLine, TweenPlayToggleGroup, SoundPlayToggleGroup and
        /// Panel; each of those needs at least as many entries as this array.
        /// </summary>
        [SerializeField] private ToggleRemind[] allItemToggles;
        [SerializeField] private GameObject[] allItemTogglesLine;        
        [SerializeField] private List<ArkTweenPlayer> TweenPlayToggleGroup;
        [SerializeField] private List<SoundPlayer> SoundPlayToggleGroup;

        #endregion

        private UnityEngine.Events.UnityAction onCloseAction;
        private UnityEngine.Events.UnityAction<bool> onBuyDiamondAction;
        private UnityEngine.Events.UnityAction<bool> onVipAction;        
        private UnityEngine.Events.UnityAction<bool>[] onAllItemToggleActions;

        #region BuyChangeSystem

        [SerializeField] private BuyDiamondStoreUIHandler[] Panel;

        #endregion

        [SerializeField] private ScrollRect ProductScrollRect;
        private LobbyUIHandler lobbyUIHandler;

        void Awake()
        {
            init();

            window.OnShowBefore += onShowBefore;
            window.OnAfterShow += onAfterShow;
            window.OnHideBefore += onHideBefore;
        }

        void Start()
        {           
            SetAccordingRatioModifyPanelSetting();
        }

        #region 設置UI位置與大小 ByText
        /// <summary>
        /// Last ratio applied. Starting at 0 means the first call proceeds unless the ratio is
        /// exactly 0.
        /// </summary>
        private float PreRatio = 0f;

        private void SetPreViewImg()
        {                
            ImgCanvas.overrideSorting = true;
            ImgCanvas.sortingOrder = 9;

            ImgCanvas.transform.localPosition = new Vector3(0, 0, 0);
            ImgCanvas.transform.localScale = Vector3.one;
        }

        [SerializeField] private ContentSizeFitter ContentSizeFitter;
        private void SetAccordingRatioModifyPanelSetting()
        {
            float nowRatio = GetNowAspectRatio();

            // Exact float comparison, so the layout is redone whenever the ratio has changed at
            // all.
            if (PreRatio == nowRatio)
            {
                return;
            }
            CorrectAspectForCarRawImg();

            PreRatio = nowRatio;

            SetPreViewImg();
        }

        [SerializeField] private RectTransform ContentPanel;
        private  const float _standardRatio = 17.777779f;

        /// <summary>
        /// Both branches zero sizeDelta; only the fitter differs. On a high aspect the fitter is
        /// off, otherwise it sizes the panel vertically to its preferred height.
        /// </summary>
        public void CorrectAspectForCarRawImg()
        {
            if (IsHightAspect())
            {
                ContentSizeFitter.enabled = false;
                ContentPanel.sizeDelta = new Vector4(0, 0, 0, 0);
            }
            else
            {
                ContentSizeFitter.enabled = true;
                ContentSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;

                ContentPanel.sizeDelta = new Vector4(0, 0, 0, 0);
            }
        }

        public bool IsHightAspect()
        {
            bool returnResult = false;
            float ratio = GetNowAspectRatio();

            // Both sides are rounded before comparing, so the constant acts as 18: a ratio of 17.6
            // rounds to 18 and counts as high, while 17.4 rounds to 17 and does not.
            if (Mathf.Round(ratio) >= Mathf.Round(_standardRatio))
            {
                returnResult = true;
            }
            else
            {
                returnResult = false;
            }

            return returnResult;
        }

        public float GetNowAspectRatio()
        {
            // Height over width times ten. A 1080 × 1920 portrait screen gives 1920 / 1080 × 10 ≈
            // 17.78, and a landscape one of the same size gives 5.625.
            float ratio = ((float)Screen.height / Screen.width) * 10f;
            return ratio;
        }
        #endregion

        void OnDestroy()
        {
            window.OnShowBefore -= onShowBefore;
            window.OnAfterShow -= onAfterShow;
            window.OnHideBefore -= onHideBefore;
        }

        #region 歷史模式
        private void init()
        {
            onCloseAction = () =>
            {
                ISingletonMono<ArkUIMgr>.Inst.BackPreUI();
            };

            onAllItemToggleActions = new UnityEngine.Events.UnityAction<bool>[allItemToggles.Length];

            for (int i = 0; i < onAllItemToggleActions.Length; i++)
            {
                // Copy of the loop variable. Without it every lambda would share i and see its
                // final value, allItemToggles.Length, indexing past the arrays.
                int tempIndex = i;

                onAllItemToggleActions[tempIndex] = (isOn) =>
                {
                    // A tab that is on cannot be clicked, so tapping the current tab again cannot
                    // turn it off; switching happens through the group when another tab turns on.
                    allItemToggles[tempIndex].Toggle.interactable = !isOn;
                    if (isOn)
                    {
                        allItemToggles[tempIndex].RemindUI.HideRemind();
                        allItemTogglesLine[tempIndex].SetActive(true);
                        Panel[tempIndex].gameObject.SetActive(true);

                        RectTransform content = Panel[tempIndex].gameObject.GetComponent<RectTransform>();
                        ProductScrollRect.content = content;
                        // Opening waits 0.25 seconds, then waits until the panel is active, before
                        // calling onShowEnter.
                        StartCoroutine(CR_OpenItemList(Panel[tempIndex], 0.25f));
                    }
                    else
                    {
                        allItemTogglesLine[tempIndex].SetActive(false);
                        // Removes the panel's subscriptions before deactivating it.
                        Panel[tempIndex].OnHideEnter();
                        Panel[tempIndex].gameObject.SetActive(false);
                    }
                };
            }

            if (lobbyUIHandler == null)
            {
                var uiEntity = ISingletonMono<ArkUIMgr>.Inst.GetUIEntity(UI.Lobby);
                if (uiEntity != null)
                {
                    lobbyUIHandler = uiEntity.GetComponent<LobbyUIHandler>();
                }
            }
        }

        private IEnumerator CR_OpenItemList(BuyDiamondStoreUIHandler ibase, float time) 
        {
            yield return new WaitForSeconds(time);
            // If the panel is turned off again during the wait, this keeps polling each frame
            // until it is active.
            while (!ibase.gameObject.activeSelf)
            {
                yield return null;
            }
            ibase.onShowEnter();
        }

        private void onShowBefore()
        {
            closeBtn.onClick.AddListener(onCloseAction);
            for (int i = 0; i < allItemToggles.Length; i++)
            {
                allItemToggles[i].Toggle.group = toggleGroup;
                allItemToggles[i].Toggle.onValueChanged.AddListener(onAllItemToggleActions[i]);
                TweenPlayToggleGroup[i].ResetViewToFrom();
            }

            // Starts each show with no tab on; onAfterShow then picks the first tab.
            toggleGroup.SetAllTogglesOff();

            lobbyUIHandler.OpenTopBar(true);
            ISingletonMono<PopMsgUIHandler>.Inst.ForceHideAll();
        }

        private void onAfterShow()
        {
            // Turning tab 0 on runs its tab action, which opens Panel[0]. Tween and sound
            // listeners are added after this, so the first selection plays neither; ResetViewToTo
            // sets tab 0's tween to its end state instead.
            allItemToggles[0].Toggle.isOn = true;
            TweenPlayToggleGroup[0].ResetViewToTo();
            for (int i = 0; i < allItemToggles.Length; i++)
            {
                // 設定動畫以及字級大小漸變
                allItemToggles[i].Toggle.onValueChanged.AddListener(TweenPlayToggleGroup[i].Play);
                allItemToggles[i].Toggle.onValueChanged.AddListener(SoundPlayToggleGroup[i].Play);
            }
            updateItemStoreStatus();
        }

        private void onHideBefore()
        {
            closeBtn.onClick.RemoveListener(onCloseAction);

            // Turning the toggles off before removing listeners lets the open tab's action run
            // OnHideEnter on its panel.
            toggleGroup.SetAllTogglesOff();

            for (int i = 0; i < allItemToggles.Length; i++)
            {
                 allItemToggles[i].Toggle.onValueChanged.RemoveListener(onAllItemToggleActions[i]);
                // 設定動畫以及字級大小漸變
                allItemToggles[i].Toggle.onValueChanged.RemoveListener(TweenPlayToggleGroup[i].Play);
                allItemToggles[i].Toggle.onValueChanged.RemoveListener(SoundPlayToggleGroup[i].Play);
            }

            lobbyUIHandler.OpenTopBar(false);            
        }
        #endregion

        #region 商店紅點
        private void updateItemStoreStatus()
        {
            // With no StoreInfo the diamond tab keeps its current visibility. Otherwise it is
            // shown only when TotalStoreItemCount has a Diamond entry.
            if (ISingleton<DataMgr>.Inst.StoreInfo != null)
            {
                StoreInfo info = ISingleton<DataMgr>.Inst.StoreInfo;

                if (info.TotalStoreItemCount.ContainsKey(ItemType.Diamond))
                {
                    buyDiamondToggle.Toggle.gameObject.SetActive(true);
                }
                else
                {
                    buyDiamondToggle.Toggle.gameObject.SetActive(false);
                }
            }
        }
        #endregion

        [SerializeField] private GameObject PreViewImg;
        [SerializeField] private Canvas ImgCanvas;
    }
}
