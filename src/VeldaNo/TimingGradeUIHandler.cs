/*
 * Drives the time-attack records window. On each show it checks three data timers in a fixed order
 * (grades, stage list, then player cars) and sends one request at a time. Each successful response
 * clears its timer and calls checkUIData again, so the chain advances until nothing needs
 * refreshing and the rows are drawn. Per stage, a row shows either the fastest car's time when the
 * filter is on all cars or the selected car's time. Changing the filter selection redraws from
 * cached data without new requests.
 */
using ValriZo;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace VeldaNo
{
    public class TimingGradeUIHandler : MonoBehaviour
    {
        [SerializeField]
        private WindowHandler _window;

        [SerializeField]
        private Button _closeBtn;

        [SerializeField]
        private Transform _contentRoot;

        [SerializeField]
        private GamePool _pool;

        [SerializeField]
        private GamePool _gridPool;

        [SerializeField]
        private LoadingUI _loadingUI;

        [SerializeField]
        private TimingGradeFilterUI _filterUI;

        private ResultSystem _resultSystem;
        private CarSystem _carSystem;
        private UnityAction _onCloseAction;

        /// <summary>
        /// Maps stage id to car id to time in seconds, as returned by the race-result request. It
        /// is kept between shows and replaced only by a non-null successful response.
        /// </summary>
        private Dictionary<string, Dictionary<string, float>> _currentUIData = new Dictionary<string, Dictionary<string, float>>();
        private List<string> _currentStageData;
        private List<string> _currentCarsData;
        /// <summary>
        /// Maps stage id to the car with the lowest time; AllCarGradeUpdate rebuilds it before each
        /// all-car redraw.
        /// </summary>
        private Dictionary<string, string> _topGradeCarData = new Dictionary<string, string>();

        private DataTimer _carsDataTimer;
        private DataTimer _gradeDataTimer;
        private DataTimer _stageDataTimer;

        private void Awake()
        {
            _resultSystem = new ResultSystem();
            _carSystem = new CarSystem();
        }

        private void Start()
        {
            init();
            // 事件監聽
            _window.OnShowBefore += onShowBefore;
            _window.OnAfterShow += onAfterShow;
            _window.OnHideBefore += onHideBefore;
        }

        private void OnDestroy()
        {
            _window.OnShowBefore -= onShowBefore;
            _window.OnAfterShow -= onAfterShow;
            _window.OnHideBefore -= onHideBefore;
        }

        private void init()
        {
            // Kept in a field so onHideBefore can remove the same delegate that onAfterShow added.
            _onCloseAction = () => { _window.Hide(); };
            _carsDataTimer = ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.PlayerCars);
            _gradeDataTimer = ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.TimingGrade);
            _stageDataTimer = ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.Stage);

            _filterUI.OnSelectingStyleChanged += OnSelectingStyleChanged;
        }

        private void onShowBefore()
        {
            checkUIData();
        }

        private void onAfterShow()
        {
            _closeBtn.onClick.AddListener(_onCloseAction);
        }

        private void onHideBefore()
        {
            _filterUI.ForceClosePanel();
            _filterUI.SwitchActions(false);
            _loadingUI.Hide();
            _closeBtn.onClick.RemoveListener(_onCloseAction);
        }

        private void checkUIData()
        {
            // The stage list is also fetched when nothing is cached yet, because RefreshUI
            // iterates it.
            if (_gradeDataTimer.ShouldRefresh)
            {
                _loadingUI.Show(0);
                // Each handler is added per request and removes itself first on response, so it
                // runs once per request.
                _resultSystem.OnGetRaceResult += onGetRaceResult;
                _resultSystem.SendGetRaceResult(GameMode.TimeAttack);
            }
            else if (_stageDataTimer.ShouldRefresh || _currentStageData == null)
            {
                _loadingUI.Show(0);
                _resultSystem.OnGetStageList += onGetRaceStageList;
                _resultSystem.SendGetStageList(GameMode.TimeAttack);
            }
            else if (_carsDataTimer.ShouldRefresh)
            {
                _loadingUI.Show(0);
                _carSystem.OnGetPlayerAllCarResponse += onGetPlayerAllCarResponse;
                _carSystem.SendGetPlayerAllCar();
            }
            else
            {
                _loadingUI.Hide();
                // Car names come from DataMgr's profile list, not from the car response, which
                // only clears its timer.
                _currentCarsData = DataMgr.Inst.PlayerCarProfileList.Select(s => s.ModelName).ToList();
                RefreshUI();
                _filterUI.RefreshUI();
            }
        }

        private void onGetRaceResult(bool isSuccess,GameMode mode, Dictionary<string, Dictionary<string, float>> data)
        {
            _resultSystem.OnGetRaceResult -= onGetRaceResult;

            if (isSuccess)
            {
                if (data != null)
                {
                    _currentUIData = data;
                }
                _gradeDataTimer.ShouldRefresh = false;
                checkUIData();
            }
            else
            {
                // On failure only a log entry is written, and the loading indicator stays until
                // the window hides.
                Debug.Log("請求獲得計時模式成績失敗");
            }
        }

        private void onGetRaceStageList(bool isSuccess, Dictionary<GameMode, List<string>> data)
        {
            _resultSystem.OnGetStageList -= onGetRaceStageList;

            if (isSuccess)
            {
                // Indexing by GameMode.TimeAttack throws KeyNotFoundException if the response
                // lacks that mode.
                _currentStageData = data[GameMode.TimeAttack];

                _stageDataTimer.ShouldRefresh = false;
                checkUIData();
            }
            else
            {
                Debug.Log("請求獲得計時模式關卡列表失敗");
            }
        }

        private void onGetPlayerAllCarResponse(bool isSuccess, List<CarProfile> cars)
        {
            _carSystem.OnGetPlayerAllCarResponse -= onGetPlayerAllCarResponse;

            if (isSuccess)
            {
                _carsDataTimer.ShouldRefresh = false;
                checkUIData();
            }
            else
            {
                Debug.Log("請求獲得玩家持有車輛失敗");
            }
        }

        private void RefreshUI()
        {
            _pool.DespawnAll();
            _gridPool.DespawnAll();

            if (_filterUI.IsAllCar())
            {
                AllCarGradeUpdate();
            }

            string LastLevelId = string.Empty;
            string LevelId = string.Empty;
            string dispalyGrade = string.Empty;
            string dispalyCar = string.Empty;

            // Stage ids need at least two characters, and the first two form a level id; for
            // example, "0103" gives "01". A level heading is spawned whenever this id differs from
            // the previous stage's, so headings assume that stages of one level are adjacent.
            for (int i = 0; i < _currentStageData.Count; i++)
            {
                dispalyGrade = _currentStageData[i];
                LevelId = dispalyGrade[0] + string.Empty + dispalyGrade[1];
                if (LevelId != LastLevelId)
                {
                    TimingGradeUI _levelObj = _pool.Spawn(_contentRoot).GetComponent<TimingGradeUI>();
                    _levelObj.RefreshUI(LevelId);
                }
                LastLevelId = LevelId;

                TimingGradeGrid _gradeGrid = _gridPool.Spawn(_contentRoot).GetComponent<TimingGradeGrid>();

                string carId = string.Empty;
                float billionthtime = 0;

                // In all-car mode, a stage with no record leaves carId null from TryGetValue and
                // the time at 0, so the row shows "---". In single-car mode, a missing record
                // shows the selected car with time 0.
                if (_filterUI.IsAllCar())
                {
                    if (_topGradeCarData.TryGetValue(dispalyGrade, out carId))
                    {
                        billionthtime = _currentUIData[dispalyGrade][carId];
                    }
                }
                else
                {
                    carId = _filterUI.SelectingItem;
                    if (_currentUIData.ContainsKey(dispalyGrade))
                    {
                        if (_currentUIData[dispalyGrade].ContainsKey(carId))
                        {
                            billionthtime = _currentUIData[dispalyGrade][carId];
                        }
                    }
                }
                _gradeGrid.RefreshUI(dispalyGrade, billionthtime, carId);
            }
        }




        /// <summary>
        /// Min needs each stage's inner dictionary to be non-empty. Ties go to the first car met;
        /// for example, {A: 65.2, B: 63.9, C: 63.9} maps the stage to B.
        /// </summary>
        private void AllCarGradeUpdate()
        {
            _topGradeCarData.Clear();
            foreach (var data in _currentUIData)
            {
                var topGrade = data.Value.Min(m => m.Value);
                foreach (var car in data.Value)
                {
                    if (car.Value == topGrade)
                    {
                        _topGradeCarData.Add(data.Key, car.Key);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// The car id argument is unused; RefreshUI reads the selection from the filter.
        /// </summary>
        public void OnSelectingStyleChanged(string carID)
        {
            RefreshUI();
        }
    }
}
