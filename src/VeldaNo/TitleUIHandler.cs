/*
 * Runs the title collection window. On show, checkUIData requests the player's title id list when
 * the data timer asks for a refresh and no loading indicator is shown. The response caches the ids
 * and re-enters checkUIData, which then builds rows filtered by the chosen title type. Rows are
 * kept in _titleUIDic by id. When a row click goes through SetTitle and the server confirms, only
 * the equip markers on the old and new rows flip.
 */
using ValriZo;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace VeldaNo
{
	public class TitleUIHandler : MonoBehaviour
	{
		[SerializeField]
		private WindowHandler _window;

		[SerializeField]
		private Transform _root;

		[SerializeField]
		private GamePool _pool;

		[SerializeField]
		private Button _closeBtn;

		[SerializeField]
		private LoadingUI _loadingUI;

		[SerializeField]
		private TitleFilterUI _titleFilterUI;

		private UnityAction onCloseAction;

		private DataTimer _titleDataTimer;

		private PlayerSystem _playerSystem;

		private int[] _titleData;
		
		//Dictionary to record selectable ui for later set title remind.
		private Dictionary<string, TitleUI> _titleUIDic = new Dictionary<string, TitleUI>();

		//For set title
		private int _waitingId;
		private string _selectingTitleId;

		private void Awake()
		{
			_playerSystem = new PlayerSystem();
		}

		private void Start()
		{
			init();

			// 事件監聽
			_window.OnShowBefore += onShowBefore;
			_window.OnAfterShow += onAfterShow;
			_window.OnHideBefore += onHideBefore;

			_titleDataTimer = ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.Title);
			
			_titleFilterUI.OnSelectingStyleChanged += OnSelectingStyleChanged;
			
			_playerSystem.OnGetTitleListResponse += OnGetTitleListResponse;
			_playerSystem.OnSetTitleResponse += OnSetTitleResponse;
		}
		
		private void OnDestroy()
		{
			_window.OnShowBefore -= onShowBefore;
			_window.OnHideBefore -= onHideBefore;

			_titleDataTimer = null;
			_playerSystem.ClearAllCallback();
			_playerSystem = null;
		}

		private void init()
		{
			onCloseAction = () => { _window.Hide(); };
		}

		private void onShowBefore()
		{
			checkUIData();
			_titleFilterUI.RefreshUI();
		}

		private void onAfterShow()
		{
			_closeBtn.onClick.AddListener(onCloseAction);
		}

		private void onHideBefore()
		{
			_titleFilterUI.ForceClosePanel();
			_titleFilterUI.SwitchActions(false);
			_closeBtn.onClick.RemoveAllListeners();

			// Rows are disabled while hiding; RefreshUI turns owned rows back on the next time the
			// list is built.
			for (int i=0;i<_titleUIDic.Values.Count;++i)
			{
				var _titleui = _titleUIDic.Values.ToList()[i];
				_titleui.SwitchInteractable(false);
			}
		}

		private void checkUIData()
		{
			// The loading check stops a second request while one is pending.
			if (_titleDataTimer.ShouldRefresh && !_loadingUI.IsShow())
			{
				_loadingUI.Show(0);
				_playerSystem.SendGetTitleList();
				return;
			}

			UpdateTitleUI();
		}

		private void OnGetTitleListResponse(bool success, int[] data)
		{
			_loadingUI.Hide();

			if (success)
			{
				_titleDataTimer.ShouldRefresh  = false;
				_titleData = data;
				checkUIData();
			}
		}

		private void UpdateTitleUI()
		{
			// Nothing is drawn until a title list has been received at least once.
			if (_titleData == null)
			{
				return;
			}

			_pool.DespawnAll();
			_titleUIDic.Clear();

			List<TitleUI> noEquipUi = new List<TitleUI>();
			List<UnityAction<bool>> noEquipAction = new List<UnityAction<bool>>();

			var titleConfig = UIConfigMgr.Inst.TitleConfig;

			List<string> data = (DataMgr.Inst.PlayerProfile.Titles).ToList();
			for (int i = 0; i < _titleData.Length; i++)
			{
				var id = _titleData[i].ToString();
				if (titleConfig.Check(id) == false)
				{
					continue;
				}

				var uiInfo = titleConfig.GetUIInfo(id);
				// Style 0 shows every type; otherwise only titles whose Type, cast to int, equals
				// the selected style are shown.
				if ((_titleFilterUI.SelectingStyle == 0) || ((int)uiInfo.Type == _titleFilterUI.SelectingStyle))
				{
					TitleUI _title = _pool.Spawn(_root).GetComponent<TitleUI>();
					var own = data.Contains(id);
					var equip = id == DataMgr.Inst.PlayerProfile.TitleCurrent;
					_title.RefreshUI(id, own, equip);
					// Add throws if the list holds the same id twice.
					_titleUIDic.Add(id, _title);
				}
			}
		}

		public void SetTitle(string id)
		{
			_selectingTitleId = id;
			// The pending id is kept until the response, because the response carries only a
			// success flag.
			_waitingId = ISingletonMonoDynamic<WaitingUIHandler>.Inst.Show("請求設定稱號",
				                                        ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.SendCmdWaitingUIDuration);
			_playerSystem.SendSetTitle(int.Parse(id));
		}

		private void OnSetTitleResponse(bool success)
		{
			ISingletonMonoDynamic<WaitingUIHandler>.Inst.Hide(_waitingId);

			// On failure only the waiting UI is hidden and nothing else changes.
			if (success)
			{
				//Find current equip ui and tell it to remove equip
				TitleUI _ui;
				// The profile's TitleCurrent still holds the old title here, so its row loses the
				// marker before the field is updated.
				if (_titleUIDic.TryGetValue(DataMgr.Inst.PlayerProfile.TitleCurrent, out _ui))
				{
					_ui.SwitchEquip(false);
				}

				//Change the data in DataMgr
				DataMgr.Inst.PlayerProfile.TitleCurrent = _selectingTitleId;

				//Same as above.
				if (_titleUIDic.TryGetValue(_selectingTitleId, out _ui))
				{
					_ui.SwitchEquip(true);
				}
			}
		}

		public void OnSelectingStyleChanged(int style)
		{
			UpdateTitleUI();
		}

	}
}
