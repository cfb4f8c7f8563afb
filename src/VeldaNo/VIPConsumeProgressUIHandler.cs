/*
 * Shows the VIP spending-progress window: a bar whose ticks and fill come from the VIP spending
 * thresholds and the profile's accumulated diamond total. WindowHandler events drive the flow.
 * onShowBefore forces a profile request through PlayerSystem, and the response calls checkUIData
 * again, whose second pass runs updateInfoUI to rebuild every widget. onAfterShow and onHideBefore
 * add and remove the profile-change and button listeners as a pair. Per-level tips are placed over
 * the matching ScaleObj tick by a coroutine that waits for layout.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using ValriZo;

namespace VeldaNo
{
    public class VIPConsumeProgressUIHandler : MonoBehaviour
    {
        /// <summary>
        /// 視窗控制用腳本
        /// </summary>
        [SerializeField]
        private WindowHandler _window;

        /// <summary>
        /// tip關閉按鈕被點擊時觸發的delegate
        /// </summary>
        private UnityAction onCloseTipAction;
        /// <summary>
        /// 關閉按鈕被點擊時觸發的delegate
        /// </summary>
        private UnityAction onCloseAction;



        /// <summary>
        /// 玩家資訊的時間計時器
        /// </summary>
        private DataTimer _profilerDataTimer;

        /// <summary>
        /// VIP資料的時間計時器
        /// </summary>
        private DataTimer _vipDataTimer;


        /// <summary>
        /// 玩家系統
        /// </summary>
        private PlayerSystem _playerSystem;

        /// <summary>
        /// 等待中ID清單
        /// </summary>
        private List<int> WaitingIDList = new List<int>();

        /// <summary>
        /// (VIP系統)大廳UI腳本
        /// </summary>
        private LobbyUIHandler lobbyUIHandler;

        /// <summary>
        /// 背景Btn
        /// </summary>
        [SerializeField]
        private Button BGBtn;

        /// <summary>
        /// 關閉Btn
        /// </summary>
        [SerializeField]
        private Button closeBtn;

        /// <summary>
        /// 升級消耗額度文字
        /// </summary>
        [SerializeField]
        private Text ConsumText;

        /// <summary>
        /// VIP進度條刻度桿
        /// </summary>
        [SerializeField]
        private Image Bar;

        /// <summary>
        /// 進度條的總長
        /// </summary>
        private const float SliderScale = 908;

        /// <summary>
        /// 進度條初始定位點
        /// </summary>
        private float MoneyScaleDatumpoint;

        /// <summary>
        /// 帳戶額度刻度數字
        /// </summary>
        [SerializeField]
        private List<Text> MoneyScaleText;

        /// <summary>
        /// 帳戶金額區塊
        /// </summary>
        [SerializeField]
        private List<GameObject> ScaleObj;

        /// <summary>
        /// VIP通貨折扣
        /// </summary>
        [SerializeField]
        private List<Text> SdDiscountListText;

        /// <summary>
        /// VIP鑽石折扣
        /// </summary>
        [SerializeField]
        private List<Text> DiamondDiscountListText;

        /// <summary>
        /// VIP數字圖
        /// </summary>
        [SerializeField]
        private Image VIPNumImg;

        /// <summary>
        /// VIPNum圖集
        /// </summary>
        [SerializeField]
        private List<Sprite> SampleVIPNumsImg = new List<Sprite>();

        /// <summary>
        /// 已達成VIP等級特效
        /// </summary>
        [SerializeField]
        private List<GameObject> AchieveObjs = new List<GameObject>();
        /// <summary>
        /// 目前VIP等級特效
        /// </summary>
        [SerializeField]
        private List<GameObject> CurVIPObjs = new List<GameObject>();
        /// <summary>
        /// VIPtipbtn清單
        /// </summary>
        [SerializeField]
        private List<Button> VIPTipBtn = new List<Button>();

        /// <summary>
        /// 因應 vip介面開啟tip delegate
        /// </summary>
        private UnityAction onVIPAction;
        /// <summary>
        /// VIPtip群組
        /// </summary>
        [SerializeField]
        private GameObject VIPTipGroupObj;

        /// <summary>
        /// 該顯示tip群體OBj
        /// </summary>
        [SerializeField]
        private GameObject VIPTipObj;

        /// <summary>
        /// VIPTipRect
        /// </summary>
        [SerializeField]
        private RectTransform VIPTipRect;

        /// <summary>
        /// 顯示tip文字
        /// </summary>
        [SerializeField]
        private Text VIPTipText;

        /// <summary>
        /// Alpha is 0 while the tip is filled, laid out and moved, and goes back to 1 only once it
        /// sits at its final position.
        /// </summary>
        [SerializeField]
        private CanvasGroup VIPCanvasGroup;

        /// <summary>
        /// 先前 tipIndex
        /// </summary>
        private int perTipIndex = -1;

        /// <summary>
        /// 是否需要強制更新資料
        /// </summary>
        private bool NeedUpdateData = false;


        /// <summary>
        /// 六級禮物Icon
        /// </summary>
        [SerializeField]
        private Image VIP6Gift;
        /// <summary>
        /// 現在消耗鑽
        /// </summary>
        [SerializeField]
        private long NowConsumeDimaond = 2000;

        /// <summary>
        /// 消耗list
        /// </summary>
        private List<long> ConsumeLists = new List<long> { 300, 1800, 3600, 10000, 20000, 50000 };

        /// <summary>
        /// 通貨折扣list
        /// </summary>
        private List<int> SdDiscountLists = new List<int>();
        /// <summary>
        /// 鑽石折扣list
        /// </summary>
        private List<int> DiamondDiscountLists = new List<int>();

        /// <summary>
        /// 等級禮物
        /// </summary>
        private List<string> LevelGifts = new List<string>();

        private List<long> ForDisplayConsumeLists = new List<long>();

        /// <summary>
        /// 前段平均顯示的刻度數量
        /// </summary>
        private int ForDisplaycheckIndex = 3;

        private void Awake()
        {
            _playerSystem = new PlayerSystem();
        }

        void Start()
        {
            // init runs before the window events are hooked, and both timers are fetched in this
            // same call, so they exist before any window event can reach checkUIData.
            init();

            _window.OnShowBefore += onShowBefore;
            _window.OnAfterShow += onAfterShow;
            _window.OnHideBefore += onHideBefore;
            _profilerDataTimer = ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.PlayerProfile);
            _vipDataTimer = ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.VipInfo);
        }

        private void init()
        {
            // These are kept as fields so that onHideBefore can remove the same delegate instances
            // that onAfterShow added.
            onCloseAction = () => { ISingletonMono<ArkUIMgr>.Inst.BackPreUI(true, null); };
            onCloseTipAction = () => { HideVIPTips(); };

            //初始化(VIP系統主介面大廳)
            if (lobbyUIHandler == null)
            {
                GameObject obj = ISingletonMono<ArkUIMgr>.Inst.GetUIEntity(UI.Lobby);
                if (obj != null)
                {
                    lobbyUIHandler = obj.GetComponent<LobbyUIHandler>();
                }
            }

        }

        private void OnDestroy()
        {
            if (_window != null)
            {
                _window.OnShowBefore -= onShowBefore;
                _window.OnAfterShow -= onAfterShow;
                _window.OnHideBefore -= onHideBefore;
                _window = null;
            }

            _playerSystem.ClearAllCallback();
            _playerSystem = null;
        }

        private void onShowBefore()
        {
            // Setting NeedUpdateData forces a fresh profile request on every show, even when the
            // profile timer does not ask for one.
            NeedUpdateData = true;
            checkUIData();

            HideVIPTips();

            //開啟(VIP系統主介面大廳) top
            lobbyUIHandler.OpenTopBar(true, false);
        }

        /// <summary>
        /// Each show/hide cycle adds and removes exactly one copy of these listeners.
        /// </summary>
        private void onAfterShow()
        {
            (ISingleton<DataMgr>.Inst).OnPlayerProfileChanged += onPlayerProfileChanged;
            closeBtn.onClick.AddListener(onCloseAction);
            BGBtn.onClick.AddListener(onCloseTipAction);
        }

        private void onHideBefore()
        {
            (ISingleton<DataMgr>.Inst).OnPlayerProfileChanged -= onPlayerProfileChanged;
            closeBtn.onClick.RemoveListener(onCloseAction);
            BGBtn.onClick.RemoveListener(onCloseTipAction);

            WaitingIDList.Clear();

            //關閉(VIP系統主介面大廳) top
            lobbyUIHandler.OpenTopBar(false, false);

        }

        /// <summary>
        /// 設置金額刻度位置
        /// </summary>
        private void SetMoneyScaleText()
        {
            // X = (MoneyScaleDatumpoint - 454) + 908 * value / lastThreshold, where 454 is half of
            // SliderScale. The first ForDisplaycheckIndex ticks use the display values, and the
            // rest use real thresholds. A ScaleObj beyond the threshold count gets InitialX 0.
            // Example: a fourth threshold of 10000 out of 50000 lands 181.6 units past the offset
            // datum.
            for (int i = 0; i < ScaleObj.Count; i++)
            {
                float DatumX = MoneyScaleDatumpoint - 454;
                float InitialX = 0f;
                if (i < ForDisplaycheckIndex)
                {
                    InitialX = SliderScale * ((float)ForDisplayConsumeLists[i] / (float)ConsumeLists[ConsumeLists.Count - 1]);
                }
                else if (i < ConsumeLists.Count)
                {
                    InitialX = SliderScale * ((float)ConsumeLists[i] / (float)ConsumeLists[ConsumeLists.Count - 1]);
                }

                float FinalX = DatumX + InitialX;
                ScaleObj[i].transform.localPosition = new Vector3(FinalX, ScaleObj[i].transform.localPosition.y, 0);
                ScaleObj[i].SetActive(true);
            }
        }

        /// <summary>
        /// 查核所有資料
        /// </summary>
        private void checkUIData()
        {
            // Two-pass flow. The first call subscribes, shows a waiting indicator and sends the
            // request. The response clears NeedUpdateData and the timer flag, then calls back here
            // so this else branch hides the waiting IDs and rebuilds the UI. A failed response
            // never reaches the rebuild.
            if (NeedUpdateData || _profilerDataTimer.ShouldRefresh)
            {
                _playerSystem.OnGetPlayerProfileResponse += onGetPlayerProfileResponse;
                WaitingIDList.Add(ISingletonMonoDynamic<WaitingUIHandler>.Inst.Show("[" + UI.Profile + "]請求車手資料", ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.SendCmdWaitingUIDuration));
                _playerSystem.SendGetPlayerProfile();
            }
            else
            {
                ISingletonMonoDynamic<WaitingUIHandler>.Inst.Hide(WaitingIDList);
                updateInfoUI();
            }
        }

        /// <summary>
        /// 更新資訊UI
        /// </summary>
        private void updateInfoUI()
        {
            // SetData must come first because it replaces ConsumeLists, the discount lists and
            // LevelGifts that the later steps read. NowConsumeDimaond is loaded before the steps
            // that depend on it: achievement markers, fill and current-level markers.
            SetData();
            SetMoneyScaleText();
            SetSdDiscountText();
            SetDiamondDiscountText();
            NowConsumeDimaond = ISingleton<DataMgr>.Inst.PlayerProfile.Diamond_accu;
            ConsumText.text = NowConsumeDimaond.ToString();
            SetAchieveObj();
            SetFillAmount();
            SetCurVIPObj();
            // The sixth-level gift icon (index 5) is shown only when LevelGifts has that entry.
            int SixVipIndex = 5;
            if (SixVipIndex < LevelGifts.Count)
            {
                VIP6Gift.enabled = true;
                VIP6Gift.sprite = ISingleton<UIConfigMgr>.Inst.PhotoFrameConfig.GetIcon<Sprite>(LevelGifts[SixVipIndex]);
            }
            else
            {
                VIP6Gift.enabled = false;
            }
        }

        /// <summary>
        /// 設置填充量
        /// </summary>
        private void SetFillAmount()
        {
            // Below the fourth threshold, the fill is piecewise. GapRatio places the total within
            // its real threshold segment, and that ratio is mapped onto the display positions so
            // the fill lines up with the ticks. From the fourth threshold on, the fill is the
            // plain ratio, e.g. 20000 / 50000 = 0.4.
            if (NowConsumeDimaond < ConsumeLists[ForDisplaycheckIndex])
            {
                float Origin = 0;
                int Index = 0;
                // Finds the first of the first four thresholds the total does not exceed; one is
                // always found since the total is below the fourth.
                for (int i = 0; i < ForDisplaycheckIndex + 1; i++)
                {
                    if (NowConsumeDimaond <= ConsumeLists[i])
                    {
                        Origin = ConsumeLists[i];
                        Index = i;
                        break;
                    }
                }

                if (Index <= 0)
                {
                    // Example: 150 of a 300 threshold gives 0.5 * 2500 / 50000 = 0.025.
                    float GapRatio = (float)NowConsumeDimaond / (float)ConsumeLists[Index];
                    Bar.fillAmount = (ForDisplayConsumeLists[Index] * GapRatio) / ConsumeLists[ConsumeLists.Count - 1];
                }
                else
                {
                    if (Index == ForDisplaycheckIndex)
                    {
                        // Runs from the third display position to the real fourth threshold.
                        // Example: with thresholds 3600 and 10000 and a total of 6800, fill =
                        // 7500/50000 + 2500*0.5/50000 = 0.175.
                        float GapRatio = (float)(NowConsumeDimaond - ConsumeLists[Index - 1]) / (float)(ConsumeLists[Index] - ConsumeLists[Index - 1]);
                        Bar.fillAmount = (float)ForDisplayConsumeLists[Index - 1] / (float)ConsumeLists[ConsumeLists.Count - 1] + ((ConsumeLists[Index] - ForDisplayConsumeLists[Index - 1]) * GapRatio) / ConsumeLists[ConsumeLists.Count - 1];
                    }
                    else
                    {
                        // Interpolates between two display positions. Example: 1050 between 300
                        // and 1800 gives 2500/50000 + 2500*0.5/50000 = 0.075.
                        float GapRatio = (float)(NowConsumeDimaond - ConsumeLists[Index - 1]) / (float)(ConsumeLists[Index] - ConsumeLists[Index - 1]);
                        Bar.fillAmount = (float)ForDisplayConsumeLists[Index - 1] / (float)ConsumeLists[ConsumeLists.Count - 1] + ((ForDisplayConsumeLists[Index] - ForDisplayConsumeLists[Index - 1]) * GapRatio) / ConsumeLists[ConsumeLists.Count - 1];
                    }
                }
            }
            else
            {
                Bar.fillAmount = (float)NowConsumeDimaond / (float)ConsumeLists[ConsumeLists.Count - 1];
            }
        }

        /// <summary>
        /// 取得目前等級
        /// </summary>
        /// <returns></returns>
        private int GetNowVip()
        {
            // Keeps the last threshold reached, or -1 below the first, and assumes ascending
            // order. With the default list, a total of 2000 gives 1.
            int index = -1;
            for (int i = 0; i < ConsumeLists.Count; i++)
            {
                if (NowConsumeDimaond >= ConsumeLists[i])
                {
                    index = i;
                }
            }
            return index;
        }

        /// <summary>
        /// 設置已達成物件
        /// </summary>
        private void SetAchieveObj()
        {
            // Everything is switched off first, so at most the current level's marker stays on.
            // The list must have an entry for every level index GetNowVip can return.
            for (int i = 0; i < AchieveObjs.Count; i++)
            {
                AchieveObjs[i].SetActive(false);
            }
            int Index = GetNowVip();
            if (Index < 0)
            {
                return;
            }
            AchieveObjs[Index].SetActive(true);
        }

        /// <summary>
        /// 設置目前等級物件
        /// </summary>
        private void SetCurVIPObj()
        {
            // Same pattern as SetAchieveObj, on its own marker list.
            for (int i = 0; i < CurVIPObjs.Count; i++)
            {
                CurVIPObjs[i].SetActive(false);
            }
            int Index = GetNowVip();
            if (Index < 0)
            {
                return;
            }
            CurVIPObjs[Index].SetActive(true);
        }

        /// <summary>
        /// 清單差值
        /// </summary>
        /// <param name="index">VIP等級索引</param>
        /// <returns></returns>
        private long GetVIPGap(int index)
        {
            // Example: threshold 3600 with a total of 2000 leaves 1600. A total past the threshold
            // clamps to 0.
            long Temp = ConsumeLists[index] - NowConsumeDimaond;
            if (Temp <= 0)
            {
                Temp = 0;
            }
            return Temp;
        }

        /// <summary>
        /// 通貨折扣文字
        /// </summary>
        private void SetSdDiscountText()
        {
            // English shows 100 minus the stored value, and other languages show the value / 10,
            // each followed by config text 25. A stored 90 becomes 10 or 9. Labels past the list's
            // end keep their old text.
            for (int i = 0; i < SdDiscountListText.Count; i++)
            {

                if (i < SdDiscountLists.Count)
                {
                    switch (ISingletonMonoDynamic<GameManager>.Inst.CurLanguage)
                    {
                        case Language.en:
                            SdDiscountListText[i].text = ((100 - SdDiscountLists[i]).ToString()) + ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.VipConfig, "25");
                            break;
                        default:
                            SdDiscountListText[i].text = ((SdDiscountLists[i] / 10f).ToString()) + ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.VipConfig, "25");
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// 鑽石折扣文字
        /// </summary>
        private void SetDiamondDiscountText()
        {
            for (int i = 0; i < DiamondDiscountListText.Count; i++)
            {
                if (i < DiamondDiscountLists.Count)
                {

                    switch (ISingletonMonoDynamic<GameManager>.Inst.CurLanguage)
                    {
                        case Language.en:
                            DiamondDiscountListText[i].text = ((100 - DiamondDiscountLists[i]).ToString()) + ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.VipConfig, "25");
                            break;
                        default:
                            DiamondDiscountListText[i].text = ((DiamondDiscountLists[i] / 10f).ToString()) + ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.VipConfig, "25");
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// 顯示tips
        /// </summary>
        /// <param name="index"></param>
        public void ShowVIPTips(int index)
        {
            // A repeat of the open tip is ignored. HideVIPTips resets perTipIndex to -1 so the
            // same tip can open again.
            if (index == perTipIndex)
                return;

            perTipIndex = index;
            StartCoroutine(CR_ShowVIPTips(index));
        }

        private IEnumerator CR_ShowVIPTips(int index)
        {

            string msg = "  " + ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.VipConfig, "16");
            string vipStr = string.Empty;
            vipStr = "V" + (index + 1).ToString();
            // The layout is rebuilt at once so that sizeDelta holds the new width once the frame
            // ends.
            VIPCanvasGroup.alpha = 0f;
            VIPTipText.text = string.Format(msg, vipStr, GetVIPGap(index));
            VIPTipObj.SetActive(true);
            LayoutRebuilder.ForceRebuildLayoutImmediate(VIPTipRect);

            yield return new WaitForEndOfFrame();
            float targetX = 0;

            // Parenting to the tick and zeroing the position centres the tip there. Indices 0 and
            // 1 then shift right by a sixth of the width, and index 5 shifts left by a third. For
            // a width of 300, that is 50 and -100.
            VIPTipObj.transform.SetParent(ScaleObj[index].transform);
            VIPTipObj.transform.localPosition = Vector3.zero;
            if (index == 0 || index == 1)
            {
                targetX = VIPTipRect.sizeDelta.x / 2 - VIPTipRect.sizeDelta.x / 3;
            }
            else if (index == 5)
            {
                targetX = VIPTipRect.sizeDelta.x / 3 * -1;
            }

            VIPTipObj.transform.localPosition = new Vector3(targetX, 30f);
            // SetParent keeps the world position by default, so the tip stays where it was placed
            // under the tick.
            VIPTipObj.transform.SetParent(VIPTipGroupObj.transform);
            VIPCanvasGroup.alpha = 1f;
        }

        /// <summary>
        /// 隱藏Tips
        /// </summary>
        public void HideVIPTips()
        {
            VIPTipObj.SetActive(false);
            perTipIndex = -1;
        }



        /// <summary>
        /// 設置更新資料
        /// </summary>
        private void SetData()
        {
            // T is the fourth threshold / (ForDisplaycheckIndex + 1), and the list becomes T, 2T,
            // 3T. With 10000 that is 2500, 5000 and 7500. The other lists are assigned by
            // reference from VIPInfoData.
            ForDisplayConsumeLists.Clear();
            if ((ISingleton<DataMgr>.Inst).VIPInfoData.ConsumeTabList.Count >= ForDisplaycheckIndex)
            {
                long TempNum = ((ISingleton<DataMgr>.Inst).VIPInfoData.ConsumeTabList[3]) / (ForDisplaycheckIndex + 1);
                for (int i = 0;i< ForDisplaycheckIndex; i++)
                {
                    ForDisplayConsumeLists.Add((i * TempNum) + TempNum);
                }
            }
           
                
            ConsumeLists = (ISingleton<DataMgr>.Inst).VIPInfoData.ConsumeTabList;
            SdDiscountLists = (ISingleton<DataMgr>.Inst).VIPInfoData.SdDiscountList;
            DiamondDiscountLists = (ISingleton<DataMgr>.Inst).VIPInfoData.DiamondDiscountList;
            LevelGifts = (ISingleton<DataMgr>.Inst).VIPInfoData.LevelGift;
        }

        /// <summary>
        /// 從DataService回應取得玩家資訊
        /// </summary>
        /// <param name="isSuccess"></param>
        /// <param name="isActive"></param>
        /// <param name="profile"></param>
        private void onGetPlayerProfileResponse(bool isSuccess, bool isActive, PlayerProfile profile)
        {
            // Unsubscribes first so each request is handled once. NeedUpdateData is cleared before
            // checkUIData so that the next pass rebuilds instead of requesting again.
            _playerSystem.OnGetPlayerProfileResponse -= onGetPlayerProfileResponse;
            NeedUpdateData = false;
            ISingletonMonoDynamic<WaitingUIHandler>.Inst.Hide(WaitingIDList);
            if (isSuccess)
            {
                _profilerDataTimer.ShouldRefresh = false;
                checkUIData();
            }
            else
            {
                Debug.Log("獲取車手資料失敗");
            }
        }
        /// <summary>
        /// VIP資訊
        /// </summary>
        /// <param name="isSuccess"></param>
        private void onGetVIPInfo(bool isSuccess)
        {
            // Same one-shot pattern for VIP info. On success, the VIP timer flag is cleared,
            // SetData reloads the lists, and checkUIData runs again.
            _playerSystem.OnGetVIPInfoResponse -= onGetVIPInfo;
            ISingletonMonoDynamic<WaitingUIHandler>.Inst.Hide(WaitingIDList);
            if (isSuccess)
            {
                _vipDataTimer.ShouldRefresh = false;
                SetData();
                checkUIData();
            }
            else
            {
                Debug.Log("獲取VIP資料失敗");
            }
        }

        /// <summary>
        /// 玩家檔案資訊時
        /// </summary>
        /// <param name="profile">Profile.</param>
        private void onPlayerProfileChanged(PlayerProfile profile)
        {
            ISingletonMonoDynamic<WaitingUIHandler>.Inst.Hide(WaitingIDList);
            updateInfoUI();
        }

    }
}
