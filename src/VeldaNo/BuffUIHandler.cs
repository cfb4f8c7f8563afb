/*
 * Drives the buff browsing window. Before it shows, checkUIData either redraws from the cached
 * per-game-mode dictionary or, when the Buff data timer says a refresh is due, asks ResultSystem
 * for data and shows a loading overlay in the meantime. The reply caches that dictionary, clears
 * the timer flag and calls checkUIData again, which now redraws. Rows are pooled BuffUI instances
 * for the filter's selected mode. A mode change redraws from the cache without sending a request.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace VeldaNo
{
    public class BuffUIHandler : MonoBehaviour
    {
        //浏览框
        [SerializeField] private ValriZo.WindowHandler _window;
        [SerializeField] private Button _closeBtn;
        [SerializeField] private Transform _root;
        [SerializeField] private ValriZo.GamePool _pool;
        [SerializeField] private LoadingUI _loadingUI;
        [SerializeField] private GameModeFilterUI _filterUI;
        [SerializeField] private GameObject _noBuffObj;

        private UnityEngine.Events.UnityAction _onCloseAction;
        private ResultSystem _resultSystem;
        private DataTimer _buffDataTimer;
        private Dictionary<GameMode, List<Buff>> _buffDic;

        /// <summary>
        /// Created in Awake so it exists before Start subscribes to its reply event.
        /// </summary>
        private void Awake()
        {
            _resultSystem = new ResultSystem();
        }

        // Use this for initialization
        private void Start()
        {
            init();
            _window.OnShowBefore += onShowBefore;
            _window.OnAfterShow += onAfterShow;
            _window.OnHideBefore += onHideBefore;
            _resultSystem.OnGetBuffResult += OnGetBuffResult;
            _filterUI.OnSelectingModeChanged += OnSelectingModeChanged; 
            _buffDataTimer = ValriZo.ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.Buff);
        }

        private void OnDestroy()
        {
            _window.OnShowBefore -= onShowBefore;
            _window.OnAfterShow -= onAfterShow;
            _window.OnHideBefore -= onHideBefore;
        }

        private void init()
        {
            // Kept in a field so the delegate added to the close button on show is the same one
            // removed on hide.
            _onCloseAction = new UnityEngine.Events.UnityAction(() =>
            {
                _window.Hide(false);
            });
        }

        private void onShowBefore()
        {
            checkUIData();
            _filterUI.RefreshUI();
        }

        private void onAfterShow()
        {
            // Added after each show and removed before each hide, so repeated openings leave a
            // single listener on the button.
            _closeBtn.onClick.AddListener(_onCloseAction);

        }

        private void onHideBefore()
        {
            _filterUI.ForceClosePanel();
            _filterUI.SwitchActions(false);
            _closeBtn.onClick.RemoveListener(_onCloseAction);
        }

        private void checkUIData()
        {
            if (_buffDataTimer.ShouldRefresh)
            {
                _loadingUI.Show(0);
                _resultSystem.SendGetBuffResult();
            }
            else
            {
                RefreshUI();
            }
        }

        private void RefreshUI()
        {
            // Returns every previous row to the pool before rebuilding, so rows do not pile up
            // across refreshes or mode changes.
            _pool.DespawnAll();
            bool hasBuff = false;
            List<Buff> dataList;
            // While _buffDic is not yet set, or for a mode missing from it, the empty-state
            // object is shown.
            if (_buffDic != null && _buffDic.TryGetValue(_filterUI.SelectingMode, out dataList))
            {
                foreach (var info in dataList)
                {
                    // Buffs whose IsOn is false are skipped and don't count toward hasBuff.
                    if (info.IsOn)
                    {
                        CreateBuff(info.Id, info.Detail);
                        hasBuff = true;
                    }
                }
            }
            _noBuffObj.SetActive(!hasBuff);
        }

        private void CreateBuff(string id, BuffDetail detail)
        {
            var ui = _pool.Spawn(_root).GetComponent<BuffUI>();
            ui.RefreshUI(id, detail);
        }

        private void OnGetBuffResult(bool success, Dictionary<GameMode, List<Buff>> buffInfoDic)
        {
            // The overlay comes down on failure too. In that case the cache and the flag stay as
            // they were and nothing is redrawn.
            _loadingUI.Hide();
            if (success)
            {
                _buffDic = buffInfoDic;
                // Cleared before checkUIData so that call takes the RefreshUI branch instead of
                // sending another request.
                _buffDataTimer.ShouldRefresh = false;
                checkUIData();
            }
        }

        /// <summary>
        /// Mode switches only redraw from the cache and never request data.
        /// </summary>
        public void OnSelectingModeChanged()
        {
            RefreshUI();
        }
    }
}
