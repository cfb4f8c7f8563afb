/*
 * Shows how many diamonds the player has spent against a fixed scale, using a fill bar, tick
 * markers with their amounts, and a tip naming the scale maximum. Each show sets NeedUpdateData
 * and requests the player profile. The reply clears the flags and calls checkUIData again, which
 * then takes its drawing branch. While the window is open, profile changes in DataMgr redraw it
 * directly. Window events are hooked in Start and unhooked on destroy.
 */
using System.Collections.Generic;
using ValriZo;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace VeldaNo
{
    public class DiamondConsumeUIHandler : MonoBehaviour
    {
        [SerializeField] private WindowHandler _window;

        private UnityEngine.Events.UnityAction onCloseAction;
        private DataTimer _profilerDataTimer;
        private PlayerSystem _playerSystem;
        private int WaitingID;

        private LobbyUIHandler lobbyUIHandler;

        // 下欄
        [SerializeField] private Button closeBtn; 

        // UI
        [SerializeField] private Image Bar; // 下階級距離
        [SerializeField] private Text ConsumText;  // 消費_DiamondPiont
        [SerializeField] private TextMeshProUGUI ConsumTip1;  


        private const float SliderScale = 908f; // 滑動框寬度

        private float MoneyScaleDatumpoint;

        [SerializeField] private List<Text> MoneyScaleText; // 下階升等物件
        [SerializeField] private List<GameObject> MoneyScaleObj; // 下階升等物件

        [SerializeField] private int NowConsumeDimaond; // 物件正在哪個位置
        private List<int> ConsumeLists;

        private bool NeedUpdateData;

        private List<float> FakeGapRatio; // 幾個消費要跳一次級


        /// <summary>
        /// ConsumeLists holds the scale's tick amounts. Its last entry, 5000, is the maximum that
        /// the bar fill, marker spacing and tip text are all measured against.
        /// </summary>
        public DiamondConsumeUIHandler()  // 降階所需價格列表
        {
            NowConsumeDimaond = 2000;
            ConsumeLists = new List<int> {
            0, 1000, 2000, 3000, 4000 , 5000
            };

            FakeGapRatio = new List<float> {
            1.5f,// 0-2000
            };
        }

        void Awake()
        {
            _playerSystem = new PlayerSystem();
        }

        void Start()
        {
            init();

            _window.OnShowBefore += onShowBefore;
            _window.OnAfterShow += onAfterShow;
            _window.OnHideBefore += onHideBefore;

            _playerSystem.OnGetPlayerProfileResponse += onGetPlayerProfileResponse;
            _profilerDataTimer = ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.PlayerProfile);
        }

        private void init()
        {
            onCloseAction = () =>
            {
                ISingletonMono<ArkUIMgr>.Inst.BackPreUI();
            };

            if (lobbyUIHandler == null)
            {
                var uiEntity = ISingletonMono<ArkUIMgr>.Inst.GetUIEntity(UI.Lobby);
                if (uiEntity != null)
                {
                    lobbyUIHandler = uiEntity.GetComponent<LobbyUIHandler>();
                }
            }
        }

        void OnDestroy()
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
            // Forces a profile request on every show, even when the timer is not flagged.
            NeedUpdateData = true;
            checkUIData();

            lobbyUIHandler.OpenTopBar(true);
        }

        private void onAfterShow()
        {
            // Subscribed after show and removed before hide, so profile changes redraw only an
            // open window.
            ISingleton<DataMgr>.Inst.OnPlayerProfileChanged += onPlayerProfileChanged;
            closeBtn.onClick.AddListener(onCloseAction);
        }

        private void onHideBefore()
        {
            ISingleton<DataMgr>.Inst.OnPlayerProfileChanged -= onPlayerProfileChanged;
            closeBtn.onClick.RemoveListener(onCloseAction);
            lobbyUIHandler.OpenTopBar(false);
        }

        private void SetMoneyScaleText()
        {
            // Loops over MoneyScaleObj, so ConsumeLists and MoneyScaleText must each have at least
            // as many entries.
            for (int i = 0; i < MoneyScaleObj.Count; i++)
            {

                // Subtracting 454, half of SliderScale, puts amount 0 at the left end and the last
                // amount 908 units to its right. For 2000 of 5000 the offset is 908 × 0.4 = 363.2,
                // so the marker sits at MoneyScaleDatumpoint − 90.8.
                float Datumpoint = MoneyScaleDatumpoint - 454f;

                var Gap10000 = SliderScale * ((float)ConsumeLists[i] / (float)ConsumeLists[ConsumeLists.Count - 1]);
                var Gap = Datumpoint + Gap10000;

                MoneyScaleObj[i].transform.localPosition = new Vector3(Gap, MoneyScaleObj[i].transform.localPosition.y, 0);
                MoneyScaleText[i].text= string.Format("{0:N0}",ConsumeLists[i]);

            }
        }

        private void checkUIData()
        {
            // The first pass sends the request. The reply clears both flags and calls back here,
            // so the second pass hides the waiting UI and draws.
            if (NeedUpdateData || _profilerDataTimer.ShouldRefresh)
            {
                WaitingID = ISingletonMonoDynamic<WaitingUIHandler>.Inst.Show("[" + UI.Profile + "]請求車手資料", ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.SendCmdWaitingUIDuration);
                _playerSystem.SendGetPlayerProfile();
            }
            else
            {
                ISingletonMonoDynamic<WaitingUIHandler>.Inst.Hide(WaitingID);

                updateInfoUI();
            }
        }

        private void updateInfoUI()
        {
            SetMoneyScaleText();

            // Fill is spent diamonds over the last threshold; 1250 spent gives 1250 / 5000 = 0.25.
            Bar.fillAmount = (float)ISingleton<DataMgr>.Inst.PlayerProfile.Diamond_Consume / ConsumeLists[ConsumeLists.Count - 1] ;
            ConsumText.text = ISingleton<DataMgr>.Inst.PlayerProfile.Diamond_Consume.ToString();
            ConsumTip1.text = string.Format(ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.KrgConfig, "9"), 
                ConsumeLists[ConsumeLists.Count - 1]);

        }

        private void onGetPlayerProfileResponse(bool isSuccess, bool isActive, PlayerProfile profile)
        {

            // Cleared on failure too, so a failed reply leaves the window not redrawn until the
            // next show or profile change.
            NeedUpdateData = false;
            ISingletonMonoDynamic<WaitingUIHandler>.Inst.Hide(WaitingID);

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

        private void onPlayerProfileChanged(PlayerProfile profile)
        {
            // Hides the indicator shown by checkUIData and redraws from the current DataMgr
            // profile.
            ISingletonMonoDynamic<WaitingUIHandler>.Inst.Hide(WaitingID);
            updateInfoUI();
        }
    }
}
