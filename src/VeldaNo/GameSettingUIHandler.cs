/*
 * Runs a settings window with two pages: a shortcut page and a race-car lineup page. Each page
 * edits a working copy of player-profile data, which is `_tempShortcutData` or `_tempRaceCarList`.
 * Showing the window picks a page from `_settingType` and calls `CheckUIData`. `CheckUIData`
 * batches a profile or car fetch when the data timers are stale, then reloads the working copy and
 * redraws. Button actions change the copy and mark it changed, which enables the shared save
 * button. A successful save response writes the copy back to `DataMgr`. Switching pages or hiding
 * with unsaved edits opens a save/discard popup, and `_changePageSaveQuerying` stops a second
 * popup while one is open. The lineup can also be reordered by long-press dragging, which swaps
 * entries in `_carUIList` and `_tempRaceCarList` together.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using ValriZo;

namespace VeldaNo
{
	/// <summary>
	/// `_settingType` decides which page Save, `CheckUIData` and `CheckNeedSave` act on. The two
	/// `#region` halves share `_saveButton` and `_waitingId`.
	/// </summary>
	public class GameSettingUIHandler : MonoBehaviour
	{
		/// <summary>
		/// The window whose show and hide events drive loading, listener wiring and the
		/// unsaved-changes check.
		/// </summary>
		[SerializeField] private WindowHandler _window;
		[SerializeField] private GameObject _shortcutSetting;
		[SerializeField] private GameObject _raceCarSetting;
		[SerializeField] private Text _saveButtonText;

		[Header("Toggles")]
		[SerializeField] private Toggle _shortcutToggle;
		[SerializeField] private ArkTweenPlayer _tween_shortcut;
		[SerializeField] private Toggle _raceCarToggle;
		[SerializeField] private ArkTweenPlayer _tween_raceCar;
		/// <summary>
		/// Plays on every value change of either top toggle, but only between `onAfterShow` and
		/// `onHideBefore`.
		/// </summary>
		[SerializeField] private SoundPlayer _soundPlayer_Toggle;

		[SerializeField] private LoadingUI _loadingUI;
		[SerializeField] private GameObject _dragObjRoot;

		/// <summary>
		/// Created in `Awake` so that `Init`, called from `Start`, can subscribe to their response
		/// events.
		/// </summary>
		private PlayerSystem _playerSystem = null;
		private CarSystem _carSystem = null;
		/// <summary>
		/// Handle returned by `WaitingUIHandler.Show` in either save method and passed to `Hide` in
		/// the matching response handler. Both save paths overwrite it.
		/// </summary>
		private int _waitingId;
		/// <summary>
		/// Starts as `RaceCar`, so the first time the window shows it opens the race-car page.
		/// </summary>
		private GameSettingType _settingType = GameSettingType.RaceCar;
		/// <summary>
		/// True while a save-or-discard popup is open. The page-switch handlers return early, and
		/// the Query methods skip showing another popup. Both popup buttons set it back to false.
		/// </summary>
		private bool _changePageSaveQuerying;

		private void Awake()
		{
			_playerSystem = new PlayerSystem();
			_carSystem = new CarSystem();
		}

		void Start()
		{
			// `Init` must run before the window events are attached, because `onShowBefore`
			// reaches `CheckUIData`, which needs the data timers that `Init` and `RaceCarInit`
			// fetch.
			Init();

			_window.OnShowBefore += onShowBefore;
			_window.OnAfterShow += onAfterShow;
			_window.OnHideBefore += onHideBefore;
		}

		/// <summary>
		/// Only the window subscriptions are undone here. The `_playerSystem` and `_carSystem`
		/// subscriptions are on objects this component created itself.
		/// </summary>
		private void OnDestroy()
		{
			_window.OnShowBefore -= onShowBefore;
			_window.OnAfterShow -= onAfterShow;
			_window.OnHideBefore -= onHideBefore;
		}

		private void Init()
		{
			_playerSystem.OnGetPlayerProfileResponse += onGetPlayerProfileResponse;
			// `ShouldRefresh` on this timer decides whether a check re-requests the profile. Only
			// a successful profile response clears it.
			_profilerDataTimer = ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.PlayerProfile);
			// One listener serves both pages. It reads `_settingType` when clicked, not when
			// added.
			_onSaveAction = () =>
			{
				if (_settingType == GameSettingType.Shortcut)
				{
					SaveShortcutSetting();
				}
				else
				{
					SaveRaceCarSetting();
				}
			};
			_saveButton.onClick.AddListener(_onSaveAction);

			ShortCutInit();
			RaceCarInit();
		}

		/// <summary>
		/// Matches the pages, top toggles and tweens to `_settingType` before the window appears.
		/// `ResetViewTo*` sets the tween end state directly. The sound and tween listeners are not
		/// attached yet, so setting `isOn` here plays neither.
		/// </summary>
		private void onShowBefore()
		{
			if (_settingType == GameSettingType.Shortcut)
			{
				_raceCarSetting.SetActive(false);
				_shortcutSetting.SetActive(true);
				_shortcutToggle.isOn = true;
				_tween_shortcut.ResetViewToTo();
				_raceCarToggle.isOn = false;
				_tween_raceCar.ResetViewToFrom();
			}
			else
			{
				_raceCarSetting.SetActive(true);
				_shortcutSetting.SetActive(false);
				_shortcutToggle.isOn = false;
				_tween_shortcut.ResetViewToFrom();
				_raceCarToggle.isOn = true;
				_tween_raceCar.ResetViewToTo();
			}
			CheckUIData();
		}

		/// <summary>
		/// The sound and tween listeners are added after the show and removed in `onHideBefore`, so
		/// repeated show/hide cycles do not stack duplicate listeners.
		/// </summary>
		private void onAfterShow()
		{
			_shortcutToggle.onValueChanged.AddListener(_soundPlayer_Toggle.Play);
			_raceCarToggle.onValueChanged.AddListener(_soundPlayer_Toggle.Play);
			_raceCarToggle.onValueChanged.AddListener(_tween_raceCar.Play);
			_shortcutToggle.onValueChanged.AddListener(_tween_shortcut.Play);

			// A hint panel left open from a previous visit is closed each time the window shows.
			if (_raceCarHintUI.gameObject.activeSelf)
			{
				_raceCarHintUI.ForceHide();
			}
		}

		private void onHideBefore()
		{
			_shortcutToggle.onValueChanged.RemoveListener(_soundPlayer_Toggle.Play);
			_raceCarToggle.onValueChanged.RemoveListener(_soundPlayer_Toggle.Play);
			_raceCarToggle.onValueChanged.RemoveListener(_tween_raceCar.Play);
			_shortcutToggle.onValueChanged.RemoveListener(_tween_shortcut.Play);

			// The result is ignored here. If there are unsaved edits, the call opens the popup
			// while the window hides.
			CheckNeedSave();
		}

		/// <summary>
		/// Returns true when the active page has unsaved edits, opening the save popup unless one
		/// is already open. Returns false otherwise.
		/// </summary>
		public bool CheckNeedSave()
		{
			if (_settingType == GameSettingType.Shortcut)
			{
				return QuerySaveShortCutSetting();
			}
			else
			{
				return QuerySaveRaceCarSetting();
			}
		}

		private void CheckUIData()
		{
			if (_settingType == GameSettingType.Shortcut)
			{
				ShortcutCheckUIData();
			}
			else
			{
				RaceCarCheckUIData();
			}
		}

		/// <summary>
		/// Waits until the end of the frame, then sets the two top toggles so that only the page of
		/// `type` is on. This puts the toggles back after a refused page switch.
		/// </summary>
		private IEnumerator TopToggleSet(GameSettingType type)
		{
			yield return new WaitForEndOfFrame();
			_shortcutToggle.isOn = type == GameSettingType.Shortcut;
			_raceCarToggle.isOn = type == GameSettingType.RaceCar;
		}

		#region 快捷設定

		[SerializeField] private Text _carNameText;
		/// <summary>
		/// Each `*On` object is an indicator that `ShortcutRefreshUI` activates from the matching
		/// flag in `_tempShortcutData`.
		/// </summary>
		[SerializeField] private GameObject _mainSwitchOn;
		[SerializeField] private GameObject _carSelectOn;
		[SerializeField] private GameObject _gearSelectOn;
		[SerializeField] private GameObject _driveAssistOn;
		[SerializeField] private GameObject _adjustOn;
		[SerializeField] private GameObject _hudOn;
		[SerializeField] private GameObject _headPictureOn;
		[SerializeField] private GameObject _opponentHeadFrontOn;
		[SerializeField] private GameObject _opponentHeadBackOn;
		[SerializeField] private GameObject _atmt;
		[SerializeField] private GameObject _atmtSwitch;
		[SerializeField] private GameObject _atLight;
		[SerializeField] private GameObject _mtLight;
		[SerializeField] private GameObject _currentCar;
		/// <summary>
		/// These three masks are shown while the main switch (`Enable`) is off.
		/// </summary>
		[SerializeField] private GameObject _gameFlowMask;
		[SerializeField] private GameObject _gameInterfaceMask;
		[SerializeField] private GameObject _playerHeadMask;


		/// <summary>
		/// Shared by both pages. Its `interactable` state follows whichever changed flag was set
		/// last, through `RefreshSaveButton`.
		/// </summary>
		[SerializeField] private Button _saveButton;
		[SerializeField] private Button _mainSwitchButton;
		[SerializeField] private Button _carSelectButton;
		[SerializeField] private Button _gearSelectButton;
		[SerializeField] private Button _driveAssistButton;
		[SerializeField] private Button _adjustButton;
		[SerializeField] private Button _hudButton;
		[SerializeField] private Button _headPictureButton;
		[SerializeField] private Button _opponentHeadFrontButton;
		[SerializeField] private Button _opponentHeadBackButton;
		[SerializeField] private Button _atButton;
		[SerializeField] private Button _mtButton;
		[SerializeField] private Button _selectCarButton;

		private bool _isShortcutChanged = false;
		/// <summary>
		/// Shared with the race-car page, whose `RaceCarCheckUIData` also reads it.
		/// </summary>
		private DataTimer _profilerDataTimer;

		private UnityAction _onSaveAction;
		private UnityAction _onMainSwitchAction;
		private UnityAction _onCarSelectAction;
		private UnityAction _onGearSelectAction;
		private UnityAction _onDriveAssistAction;
		private UnityAction _onAdjustAction;
		private UnityAction _onHUDAction;
		private UnityAction _onHeadPictureAction;
		private UnityAction _onOpponentHeadFrontAction;
		private UnityAction _onOpponentHeadBackAction;
		private UnityAction _onATButtonAction;
		private UnityAction _onMTButtonAction;
		private UnityAction _onSelectCarButtonAction;

		/// <summary>
		/// Null until the first successful `ShortcutCheckUIData`. Every shortcut button action
		/// dereferences it.
		/// </summary>
		private ShortCutInfo _tempShortcutData = null;

		/// <summary>
		/// Each action flips one field of the working copy, marks the page changed and redraws the
		/// page from the copy. None of them touch the profile until a save succeeds.
		/// </summary>
		private void ShortCutInit()
		{
			_playerSystem.OnSetShortCutResponse += onSetShortCutResponse;

			_onMainSwitchAction = () =>
			{
				_tempShortcutData.Enable = !_tempShortcutData.Enable;
				SetShortcutChanged(true);
				ShortcutRefreshUI();
			};

			_onCarSelectAction = () =>
			{
				_tempShortcutData.CarSelect = !_tempShortcutData.CarSelect;
				SetShortcutChanged(true);
				ShortcutRefreshUI();
			};

			_onGearSelectAction = () =>
			{
				_tempShortcutData.UseGearType = !_tempShortcutData.UseGearType;
				SetShortcutChanged(true);
				ShortcutRefreshUI();
			};

			// The AT and MT buttons only mark a change when the gear mode actually differs, so
			// pressing AT while already on Auto leaves the save button as it was.
			_onATButtonAction = () =>
			{
				if (_tempShortcutData.GearType != GearMode.Auto)
				{
					_tempShortcutData.GearType = GearMode.Auto;
					SetShortcutChanged(true);
					ShortcutRefreshUI();
				}
			};

			_onMTButtonAction = () =>
			{
				if (_tempShortcutData.GearType != GearMode.MT6Shaft)
				{
					_tempShortcutData.GearType = GearMode.MT6Shaft;
					SetShortcutChanged(true);
					ShortcutRefreshUI();
				}
			};

			_onDriveAssistAction = () =>
			{
				_tempShortcutData.DriveAssist = !_tempShortcutData.DriveAssist;
				SetShortcutChanged(true);
				ShortcutRefreshUI();
			};

			_onAdjustAction = () =>
			{
				_tempShortcutData.Tuning = !_tempShortcutData.Tuning;
				SetShortcutChanged(true);
				ShortcutRefreshUI();
			};

			// The index alternates between 0 and 1. Any value other than 0 becomes 0; for example,
			// 2 becomes 0, and pressing again gives 1.
			_onHUDAction = () =>
			{
				if (_tempShortcutData.FirstPersonHudStyleIdx == 0)
				{
					_tempShortcutData.FirstPersonHudStyleIdx = 1;
				}
				else
				{
					_tempShortcutData.FirstPersonHudStyleIdx = 0;
				}
				SetShortcutChanged(true);
				ShortcutRefreshUI();
			};

			_onHeadPictureAction = () =>
			{
				_tempShortcutData.TakePhoto = !_tempShortcutData.TakePhoto;
				SetShortcutChanged(true);
				ShortcutRefreshUI();
			};

			_onOpponentHeadFrontAction = () =>
			{
				_tempShortcutData.ShowPlayerPhotoFront = !_tempShortcutData.ShowPlayerPhotoFront;
				SetShortcutChanged(true);
				ShortcutRefreshUI();
			};

			_onOpponentHeadBackAction = () =>
			{
				_tempShortcutData.ShowPlayerPhotoBack = !_tempShortcutData.ShowPlayerPhotoBack;
				SetShortcutChanged(true);
				ShortcutRefreshUI();
			};

			// Opens car selection over this window with the profile's saved race list and only
			// always-owned cars. The chosen car comes back through `OnShortCutSelectChangeCar`.
			_onSelectCarButtonAction = () =>
			{
				ISingletonMono<ArkUIMgr>.Inst.Show(UI.CarSelect, UI.GameSetting, false);
				var _carSelectUIHandler = ISingletonMono<ArkUIMgr>.Inst.GetUIComponent<CarSelectUIHandler>(UI.CarSelect);

				_carSelectUIHandler.SetRaceCarList(ISingleton<DataMgr>.Inst.PlayerProfile.RaceListCar);
				_carSelectUIHandler.OnSelectCar = new CarSelectUI.OnClickCar(OnShortCutSelectChangeCar);
				_carSelectUIHandler.OnlyShowAwaysOwnCar = true;
			};

			_mainSwitchButton.onClick.AddListener(_onMainSwitchAction);
			_carSelectButton.onClick.AddListener(_onCarSelectAction);
			_gearSelectButton.onClick.AddListener(_onGearSelectAction);
			_driveAssistButton.onClick.AddListener(_onDriveAssistAction);
			_adjustButton.onClick.AddListener(_onAdjustAction);
			_hudButton.onClick.AddListener(_onHUDAction);
			_headPictureButton.onClick.AddListener(_onHeadPictureAction);
			_opponentHeadFrontButton.onClick.AddListener(_onOpponentHeadFrontAction);
			_opponentHeadBackButton.onClick.AddListener(_onOpponentHeadBackAction);
			_atButton.onClick.AddListener(_onATButtonAction);
			_mtButton.onClick.AddListener(_onMTButtonAction);
			_selectCarButton.onClick.AddListener(_onSelectCarButtonAction);
		}

		/// <summary>
		/// Acts only when the shortcut toggle is on while the race-car page is active. With unsaved
		/// race-car edits it opens the popup and puts the toggles back. Otherwise it switches pages
		/// and loads shortcut data.
		/// </summary>
		public void OnChangeToShortcutSetting()
		{
			if (_changePageSaveQuerying)
			{
				return;
			}

			if (_shortcutToggle.isOn && _settingType == GameSettingType.RaceCar)
			{
				if (_isRaceCarChanged)
				{
					QuerySaveRaceCarSetting();
					// 把 toggle 設回來
					StartCoroutine(TopToggleSet(GameSettingType.RaceCar));
				}
				else
				{
					_raceCarSetting.SetActive(false);
					_shortcutSetting.SetActive(true);
					_settingType = GameSettingType.Shortcut;
					CheckUIData();
					QuerySaveRaceCarSetting();
				}
			}
		}

		/// <summary>
		/// The optional profile request is grouped between `MultiCmdAddStart` and `MultiCmdAddEnd`,
		/// and the batch's success flag goes to `onShortcutCheckUIDataOver`.
		/// </summary>
		private void ShortcutCheckUIData()
		{
			ISingleton<CmdHandler>.Inst.MultiCmdAddStart();
			if (_profilerDataTimer.ShouldRefresh)
			{
				_playerSystem.SendGetPlayerProfile();
			}
			ISingleton<CmdHandler>.Inst.MultiCmdAddEnd(onShortcutCheckUIDataOver);
		}

		/// <summary>
		/// On success, a fresh working copy replaces any unsaved edits. On failure the previous
		/// copy and UI stay as they were.
		/// </summary>
		private void onShortcutCheckUIDataOver(bool isSuccess)
		{
			if (isSuccess)
			{
				GetOrigShortcutData();
				ShortcutRefreshUI();
			}
		}

		/// <summary>
		/// Clears the refresh flag only on success, so a failed fetch is retried on the next check.
		/// </summary>
		private void onGetPlayerProfileResponse(bool IsSuccess, bool isActive, PlayerProfile profile)
		{
			if (IsSuccess)
			{
				_profilerDataTimer.ShouldRefresh = false;
			}
			else
			{
				Debug.Log("取玩家資訊錯誤");
			}
		}

		/// <summary>
		/// On success the working copy becomes the profile's shortcut data and the save button is
		/// disabled. On failure the edits and the enabled save button remain, so the user can
		/// retry.
		/// </summary>
		private void onSetShortCutResponse(bool success)
		{
			ISingletonMonoDynamic<WaitingUIHandler>.Inst.Hide(_waitingId);

			if (success)
			{
				Debug.Log("快捷設定完成");
				SetOrigShortcutData();
				SetShortcutChanged(false);
				ISingletonMono<PopMsgUIHandler>.Inst.Show(PopMsgUIHandler.PopType.NoBtnMsg,
					ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText(((int)LocalMsg.UpdateMessageCompleted).ToString()));
			}
			else
			{
				ISingletonMono<PopMsgUIHandler>.Inst.Show(PopMsgUIHandler.PopType.NoBtnMsg,
					ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText(((int)LocalMsg.UpdateMessageFailed).ToString()));
			}
		}

		/// <summary>
		/// Updates only the car name text instead of calling `ShortcutRefreshUI`, then closes the
		/// car selection panel.
		/// </summary>
		private void OnShortCutSelectChangeCar(string carID, int carSort, int carLevel)
		{
			_tempShortcutData.DefaultCar = carID;
			_carNameText.text = ISingleton<UIConfigMgr>.Inst.CarUIConfig.GetName(carID);
			SetShortcutChanged(true);
			// 關閉車輛選擇面板
			var _carSelectUIHandler = ISingletonMono<ArkUIMgr>.Inst.GetUIComponent<CarSelectUIHandler>(UI.CarSelect);
			_carSelectUIHandler.Hide();
		}

		/// <summary>
		/// Redraws every shortcut indicator from `_tempShortcutData`. When `DefaultCar` is null or
		/// empty, the name shown is that of the first id in `PlayerRacingCarsId`, so that list must
		/// not be empty here.
		/// </summary>
		private void ShortcutRefreshUI()
		{
			_mainSwitchOn.SetActive(_tempShortcutData.Enable);
			_gameFlowMask.SetActive(!_tempShortcutData.Enable);
			_gameInterfaceMask.SetActive(!_tempShortcutData.Enable);
			_playerHeadMask.SetActive(!_tempShortcutData.Enable);
			_carSelectOn.SetActive(_tempShortcutData.CarSelect);
			_gearSelectOn.SetActive(_tempShortcutData.UseGearType);
			_driveAssistOn.SetActive(_tempShortcutData.DriveAssist);
			_adjustOn.SetActive(_tempShortcutData.Tuning);
			_hudOn.SetActive(_tempShortcutData.FirstPersonHudStyleIdx == 1);
			_headPictureOn.SetActive(_tempShortcutData.TakePhoto);
			_opponentHeadFrontOn.SetActive(_tempShortcutData.ShowPlayerPhotoFront);
			_opponentHeadBackOn.SetActive(_tempShortcutData.ShowPlayerPhotoBack);
			// The current-car display is shown only when per-race car selection is off. In the
			// same way, `_atmt` is shown only when per-race gear selection is off.
			_currentCar.SetActive(!_tempShortcutData.CarSelect);

			var id = _tempShortcutData.DefaultCar;
			if (string.IsNullOrEmpty(id))
			{
				id = ISingleton<DataMgr>.Inst.PlayerRacingCarsId[0];
			}
			_carNameText.text = ISingleton<UIConfigMgr>.Inst.CarUIConfig.GetName(id);
			_atmt.SetActive(!_tempShortcutData.UseGearType);
			SetATMTSwitch(_tempShortcutData.GearType == GearMode.Auto);
		}

		/// <summary>
		/// Edits go to this separate `ShortCutInfo`. The profile gets them only through
		/// `SetOrigShortcutData` after a successful save.
		/// </summary>
		private void GetOrigShortcutData()
		{
			_tempShortcutData = new ShortCutInfo(ISingleton<DataMgr>.Inst.PlayerProfile.ShortCut);
		}

		private void SetOrigShortcutData()
		{
			ISingleton<DataMgr>.Inst.PlayerProfile.ShortCut = new ShortCutInfo(_tempShortcutData);
		}


		private void SetShortcutChanged(bool changed)
		{
			_isShortcutChanged = changed;
			RefreshSaveButton(changed);
		}

		/// <summary>
		/// Enables the button and uses white text when `changed` is true, and grey text (0.39 on
		/// each channel) when it is false.
		/// </summary>
		private void RefreshSaveButton(bool changed)
		{
			_saveButton.interactable = changed;
			_saveButtonText.color = changed ? new Color(1, 1, 1) : new Color(0.39f, 0.39f, 0.39f);
		}

		/// <summary>
		/// Shows the MT position by mirroring the switch horizontally with an x scale of -1. AT
		/// uses the normal scale. Exactly one of the two lights is on.
		/// </summary>
		private void SetATMTSwitch(bool isAT)
		{
			if (isAT)
			{
				_atmtSwitch.transform.localScale = new Vector3(1, 1, 1);
			}
			else
			{
				_atmtSwitch.transform.localScale = new Vector3(-1, 1, 1);
			}
			_atLight.SetActive(isAT);
			_mtLight.SetActive(!isAT);
		}

		/// <summary>
		/// Shows a waiting overlay for the configured duration. `onSetShortCutResponse` hides it
		/// using `_waitingId`.
		/// </summary>
		private void SaveShortcutSetting()
		{
			_waitingId = ISingletonMonoDynamic<WaitingUIHandler>.Inst.Show("儲存設定",
				ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.SendCmdWaitingUIDuration);
			_playerSystem.SendSetShortCut(_tempShortcutData);
		}

		/// <summary>
		/// Returns true whenever there are unsaved shortcut edits, even if a popup is already open.
		/// Button 1 drops the edits by reloading through `CheckUIData`. Button 2 clears the flag
		/// and sends the save.
		/// </summary>
		private bool QuerySaveShortCutSetting()
		{
			if (_isShortcutChanged)
			{
				if (!_changePageSaveQuerying)
				{
					_changePageSaveQuerying = true;
					ISingletonMono<PopMsgUIHandler>.Inst.Show(
						ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.GameSettingConfig, "54"),
						btn1Txt: ISingleton<UIConfigMgr>.Inst.GameSettingConfig.GetText("74"),
						b1Color: BtnBGColor.Red,
						btn1Action: () =>
						{
							SetShortcutChanged(false);
							CheckUIData();
							_changePageSaveQuerying = false;
						},
						btn2Txt: ISingleton<UIConfigMgr>.Inst.GameSettingConfig.GetText("75"),
						b2Color: BtnBGColor.Green,
						btn2Action: () =>
						{
							SetShortcutChanged(false);
							SaveShortcutSetting();
							_changePageSaveQuerying = false;
						});
				}

				return true;
			}

			return false;
		}

		#endregion

		#region 出賽設定

		/// <summary>
		/// Pool that spawns the `CarSelectUI` entries under `_carRoot`. `RaceCarRefreshUI` despawns
		/// all of them before each rebuild.
		/// </summary>
		[SerializeField] private ValriZo.GamePool _carPool;
		[SerializeField] private Transform _carRoot;
		[SerializeField] private ScrollRect _scrollRect;
		[SerializeField] private GameObject _changingCarMask;

		[SerializeField] private Button _openRaceCarhintBtn;
		[SerializeField] private Button _closeRaceCarhintBtn;
		[SerializeField] private WindowHandler _raceCarHintUI;

		/// <summary>
		/// Holds the same list object as `DataMgr.PlayerCarProfileList` after each rebuild.
		/// </summary>
		private List<CarProfile> _carProfileList = new List<CarProfile>();
		/// <summary>
		/// Entries are in `_tempRaceCarList` order, followed by a grey empty slot when the lineup
		/// is below `DataMgr.RaceCarMax`.
		/// </summary>
		private List<CarSelectUI> _carUIList = new List<CarSelectUI>();
		/// <summary>
		/// Working copy of the lineup, holding model names. It is compared against
		/// `CarProfile.ModelName` when building entries.
		/// </summary>
		private List<string> _tempRaceCarList = new List<string>();

		private UnityAction _onOpenRaceCarHintAction;
		private UnityAction _onCloseRaceCarHintAction;

		private bool _isRaceCarChanged = false;
		/// <summary>
		/// Slot chosen for replacement in `OnWantChangeCar`, and the car it held. `ChangeCar` uses
		/// both.
		/// </summary>
		private string _waitChangeCar = string.Empty;
		private int _waitChangeCarSort = 0;
		private DataTimer _playerCarsDataTimer;
		/// <summary>
		/// Position of the dragged entry during a drag, and where the drag started. -1 means no
		/// drag.
		/// </summary>
		private int _onSelecingIndex = -1;
		private int _onSelecingIndexOrig = -1;

		/// <summary>
		/// Subscribes the lineup responses and leaves the hint panel hidden until its open button
		/// is pressed.
		/// </summary>
		private void RaceCarInit()
		{
			_playerSystem.OnSetRaceListResponse += onSetRaceListResponse;
			_carSystem.OnGetPlayerAllCarResponse += onGetPlayerAllCarResponse;
			_playerCarsDataTimer = ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.PlayerCars);

			_onOpenRaceCarHintAction = () =>
			{
				_raceCarHintUI.gameObject.SetActive(true);
				_raceCarHintUI.Show();
			};

			_onCloseRaceCarHintAction = () =>
			{
				_raceCarHintUI.Hide(false);
			};

			_openRaceCarhintBtn.onClick.AddListener(_onOpenRaceCarHintAction);
			_closeRaceCarhintBtn.onClick.AddListener(_onCloseRaceCarHintAction);
			_raceCarHintUI.ForceHide();
		}

		/// <summary>
		/// Mirror of `OnChangeToShortcutSetting`. Unsaved shortcut edits block the switch with a
		/// popup and reset the toggles. Otherwise the race-car page is shown and loaded.
		/// </summary>
		public void OnChangeToRaceCar()
		{
			if (_changePageSaveQuerying)
			{
				return;
			}

			if (_raceCarToggle.isOn && _settingType == GameSettingType.Shortcut)
			{
				if (_isShortcutChanged)
				{
					QuerySaveShortCutSetting();
					// 把 toggle 設回來
					StartCoroutine(TopToggleSet(GameSettingType.Shortcut));
				}
				else
				{
					_raceCarSetting.SetActive(true);
					_shortcutSetting.SetActive(false);
					_settingType = GameSettingType.RaceCar;
					CheckUIData();
					QuerySaveShortCutSetting();
				}
			}
		}

		/// <summary>
		/// Up to two requests, profile and owned cars, go into one batch.
		/// `onRaceCarCheckUIDataOver` receives the batch's success flag.
		/// </summary>
		private void RaceCarCheckUIData()
		{
			ISingleton<CmdHandler>.Inst.MultiCmdAddStart();
			if (_profilerDataTimer.ShouldRefresh)
			{
				_playerSystem.SendGetPlayerProfile();
			}
			if (_playerCarsDataTimer.ShouldRefresh)
			{
				_carSystem.SendGetPlayerAllCar();
			}
			ISingleton<CmdHandler>.Inst.MultiCmdAddEnd(onRaceCarCheckUIDataOver);
		}

		private void onRaceCarCheckUIDataOver(bool isSuccess)
		{
			if (isSuccess)
			{
				GetOrigRaceCarList();
				RaceCarRefreshUIProcess();
			}
		}

		/// <summary>
		/// A new list, so reordering the working lineup does not change the profile's list before a
		/// save.
		/// </summary>
		private void GetOrigRaceCarList()
		{
			_tempRaceCarList = new List<string>(ISingleton<DataMgr>.Inst.PlayerProfile.RaceListCar);
		}

		private void SetOrigRaceCarList()
		{
			// PlayerRacingCarsId and the profile each get a copy, so later edits to
			// _tempRaceCarList stay unsaved until the next save.
			ISingleton<DataMgr>.Inst.PlayerRacingCarsId = new List<string>(_tempRaceCarList);
			ISingleton<DataMgr>.Inst.PlayerProfile.RaceListCar = new List<string>(_tempRaceCarList);
		}

		/// <summary>
		/// Rebuilds the entries, then wires their callbacks one frame later in `SetAllCarButton`.
		/// </summary>
		public void RaceCarRefreshUIProcess()
		{
			RaceCarRefreshUI();
			StartCoroutine(SetAllCarButton());
		}

		/// <summary>
		/// For each lineup name, spawns one entry per profile whose `ModelName` matches. For
		/// example, with a lineup of ["A","B"] where each has one profile, and `RaceCarMax` at 3,
		/// this gives two car entries plus one grey slot. At `RaceCarMax` no grey slot is added.
		/// </summary>
		public void RaceCarRefreshUI()
		{
			foreach (var ui in _carUIList)
			{
				// Drag swaps move entries around, so positions are reset to zero before the pool
				// takes them back.
				ui.transform.position = Vector3.zero;
			}
			_carUIList.Clear();
			_carPool.DespawnAll();

			_carProfileList = ISingleton<DataMgr>.Inst.PlayerCarProfileList;

			for (int i = 0; i < _tempRaceCarList.Count; i++)
			{
				var modelName = _tempRaceCarList[i];
				foreach (var carProfile in _carProfileList)
				{
					if (modelName == carProfile.ModelName)
					{
						var car = _carPool.Spawn(_carRoot).GetComponent<CarSelectUI>();
						car.RefreshUI(carProfile, i, true);
						_carUIList.Add(car);
					}
				}
			}

			if (_tempRaceCarList.Count < DataMgr.RaceCarMax)
			{
				var car = _carPool.Spawn(_carRoot).GetComponent<CarSelectUI>();
				car.RefreshUIGray();
				_carUIList.Add(car);
			}
		}

		private void SaveRaceCarSetting()
		{
			_waitingId = ISingletonMonoDynamic<WaitingUIHandler>.Inst.Show("儲存設定",
				ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.SendCmdWaitingUIDuration);
			_playerSystem.SendSetRaceList(_tempRaceCarList);
		}

		/// <summary>
		/// The car list argument is not stored. `RaceCarRefreshUI` reads the cars from
		/// `DataMgr.PlayerCarProfileList`.
		/// </summary>
		private void onGetPlayerAllCarResponse(bool success, List<CarProfile> carProfileList)
		{
			if (success)
			{
				_playerCarsDataTimer.ShouldRefresh = false;
			}
		}

		/// <summary>
		/// On success the lineup is written to both `DataMgr` lists. If the shortcut page is active
		/// it is redrawn, because its fallback car name comes from `PlayerRacingCarsId`.
		/// </summary>
		private void onSetRaceListResponse(bool success)
		{
			ISingletonMonoDynamic<WaitingUIHandler>.Inst.Hide(_waitingId);

			if (success)
			{
				Debug.Log("出賽設定完成");
				SetOrigRaceCarList();
				SetRaceCarChanged(false);
				if (_settingType == GameSettingType.Shortcut)
				{
					ShortcutRefreshUI();
				}

				ISingletonMono<PopMsgUIHandler>.Inst.Show(PopMsgUIHandler.PopType.NoBtnMsg,
					ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText(((int)LocalMsg.ModifyCompleted).ToString()));
			}
			else
			{
				ISingletonMono<PopMsgUIHandler>.Inst.Show(PopMsgUIHandler.PopType.NoBtnMsg,
					ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText(((int)LocalMsg.ModifyFailed).ToString()));
			}
		}

		private void SetRaceCarChanged(bool changed)
		{
			_isRaceCarChanged = changed;
			RefreshSaveButton(changed);
		}

		/// <summary>
		/// Same contract as `QuerySaveShortCutSetting`. Here button 2 only sends the save, and the
		/// changed flag is cleared by `onSetRaceListResponse` when the save succeeds.
		/// </summary>
		private bool QuerySaveRaceCarSetting()
		{
			if (_isRaceCarChanged)
			{
				if (!_changePageSaveQuerying)
				{
					_changePageSaveQuerying = true;
					ISingletonMono<PopMsgUIHandler>.Inst.Show(
						ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.GameSettingConfig, "55"),
						btn1Txt: ISingleton<UIConfigMgr>.Inst.GameSettingConfig.GetText("74"),
						b1Color: BtnBGColor.Red,
						btn1Action: () =>
						{
							SetRaceCarChanged(false);
							CheckUIData();
							_changePageSaveQuerying = false;
						},
						btn2Txt: ISingleton<UIConfigMgr>.Inst.GameSettingConfig.GetText("75"),
						b2Color: BtnBGColor.Green,
						btn2Action: () =>
						{
							SaveRaceCarSetting();
							_changePageSaveQuerying = false;
						});
				}

				return true;
			}

			return false;
		}

		/// <summary>
		/// Remembers the slot and car being replaced, then opens car selection with the working
		/// lineup so that the choice comes back to `OnRaceCarSelectChangeCar`.
		/// </summary>
		public void OnWantChangeCar(string carID, int carSort)
		{
			_waitChangeCar = carID;
			_waitChangeCarSort = carSort;
			ISingletonMono<ArkUIMgr>.Inst.Show(UI.CarSelect, UI.GameSetting, false);
			var _carSelectUIHandler = ISingletonMono<ArkUIMgr>.Inst.GetUIComponent<CarSelectUIHandler>(UI.CarSelect);

			_carSelectUIHandler.SetRaceCarList(_tempRaceCarList);
			_carSelectUIHandler.OnSelectCar = new CarSelectUI.OnClickCar(OnRaceCarSelectChangeCar);
		}

		public void OnRaceCarSelectChangeCar(string carID, int carSort, int carLevel)
		{
			ChangeCar(carID, carSort);
			// 關閉車輛選擇面板
			var _carSelectUIHandler = ISingletonMono<ArkUIMgr>.Inst.GetUIComponent<CarSelectUIHandler>(UI.CarSelect);
			_carSelectUIHandler.Hide();
		}

		/// <summary>
		/// Hides this window's canvas while the car store is open. `GetComponentInChildren` with
		/// true also finds an inactive canvas. `onAfterHideCarStore` shows it again when the store
		/// closes.
		/// </summary>
		public void OnBuyCar()
		{
			ISingletonMono<ArkUIMgr>.Inst.Show(UI.CarStoreNew, UI.GameSetting, false);
			var _uiHandler = ISingletonMono<ArkUIMgr>.Inst.GetUIComponent<CarStoreUIHandler>(UI.CarStoreNew);
			_uiHandler.onAfterHideAction = new UnityAction(onAfterHideCarStore);
			var canvas = GetComponentInChildren<Canvas>(true);
			canvas.enabled = false;
		}

		private void onAfterHideCarStore()
		{
			var canvas = GetComponentInChildren<Canvas>(true);
			canvas.enabled = true;
		}

		/// <summary>
		/// Waits one frame (`yield null`) before wiring the callbacks and recording each entry's
		/// local position, which `swapCarIndex` later reads back as `CurOrigPos`.
		/// </summary>
		private IEnumerator SetAllCarButton()
		{
			yield return null;
			foreach (var car in _carUIList)
			{
				car.SetButtionAction();
				car.OnChangeCarButton = new CarSelectUI.OnOnChangeCar(OnWantChangeCar);
				car.OnBuyCarButton = new CarSelectUI.OnBuyCar(OnBuyCar);
				car.OnClickCarButton = null;
				car.OnLongPressCarInfo += onRacingCarInfoLongPress;
				car.OnBeginDragRacingCarInfo += onRacingCarInfoBeginDrag;
				car.OnPointerEnterRacingCarInfo += onRacingCarInfoPointerEnter;
				car.OnEndDragRacingCarInfo += onRacingCarInfoEndDrag;
				car.OnDragRacingCarInfo += onRacingCarDraging;
				car.SetOrigLocalPos();
			}
		}

		/// <summary>
		/// Puts `newCar` into the slot being replaced. If `newCar` was already in the lineup, at
		/// `newCarSort`, the replaced car moves to that slot. For example, with [A,B,C], replacing
		/// slot 1 (B) with C at sort 2 gives [A,C,B]. A `newCarSort` of -1 only overwrites the
		/// slot.
		/// </summary>
		public void ChangeCar(string newCar, int newCarSort)
		{
			_tempRaceCarList[_waitChangeCarSort] = newCar;
			if (newCarSort != -1)
			{
				_tempRaceCarList[newCarSort] = _waitChangeCar;
			}
			RaceCarRefreshUIProcess();
			SetRaceCarChanged(true);
		}

		#endregion

		#region Drag

		private Transform _dragingCar;
		private Vector2 _curScreenPos;
		/// <summary>
		/// Set while the pointer is scrolling the list instead of dragging a car. Long presses are
		/// ignored and locked on every entry until the scroll ends.
		/// </summary>
		private bool _isOnlyDragScrollRect = false; // 是否只移動 比賽車輛清單
		private bool _isDraging = false; // 是否移動車輛清單
		private bool _isScrolling = false; // 拉清單中途碰到車輛
		private int _currentIndex = 0;

		/// <summary>
		/// Copy of the pressed entry under `_dragObjRoot` that follows the pointer while the real
		/// entry is swapped between slots.
		/// </summary>
		private CarSelectUI _dragTempUI;

		/// <summary>
		/// Starts a car drag only for a filled slot, not the grey slot, and only when the list is
		/// not being scrolled. The original entry stops receiving raycasts so that pointer-enter
		/// events reach the entries beneath it.
		/// </summary>
		private void onRacingCarInfoLongPress(int index)
		{
			if (_isOnlyDragScrollRect)
			{
				return;
			}

			if (index != -1 && _tempRaceCarList.Count > index)
			{
				closeCurrentIndexLight();
				_isDraging = true;
				_dragingCar = _carUIList[index].transform;
				_dragingCar.GetComponent<Image>().raycastTarget = false;
				_dragingCar.localScale = new Vector3(1.03f, 1.03f, 1.03f);
				_onSelecingIndex = index;
				_onSelecingIndexOrig = index;
				_carUIList[_onSelecingIndex].ToggleLight(true);
				_changingCarMask.SetActive(true);

				// A copy left over from an earlier press is destroyed before a new one is made.
				if (_dragTempUI != null)
				{
					Destroy(_dragTempUI.gameObject);
				}
				_dragTempUI = Instantiate(_dragingCar.gameObject).GetComponent<CarSelectUI>();
				_dragTempUI.transform.SetParent(_dragObjRoot.transform, false);
				_dragTempUI.transform.localScale = new Vector3(1.03f, 1.03f, 1.03f);
				_dragTempUI.transform.position = new Vector3(_dragingCar.position.x, _dragingCar.position.y, 0);

				ISingletonMono<AudioManager>.Inst.PlaySound("app_check");
			}
		}

		/// <summary>
		/// Without a car drag in progress, the drag start goes to the `ScrollRect` so that the list
		/// scrolls.
		/// </summary>
		private void onRacingCarInfoBeginDrag(int index, PointerEventData eventData)
		{
			if (!_isDraging)
			{
				_scrollRect.OnBeginDrag(eventData);
			}
		}

		/// <summary>
		/// During a car drag, only the vertical pointer position is followed, and z is kept at 0
		/// for both the entry and its copy. Otherwise the drag goes to the `ScrollRect` and long
		/// presses are locked.
		/// </summary>
		private void onRacingCarDraging(int index, PointerEventData eventData)
		{
			if (_isDraging)
			{
				_isScrolling = true;
				_curScreenPos = eventData.pointerCurrentRaycast.screenPosition;

				Vector3 movePos = Camera.main.ScreenToWorldPoint(new Vector3(_curScreenPos.x, _curScreenPos.y, 0));
				if (_dragingCar != null)
				{
					_dragingCar.position = new Vector3(_dragingCar.position.x, movePos.y, 0);
					_dragingCar.localPosition = new Vector3(_dragingCar.localPosition.x, _dragingCar.localPosition.y, 0);

					_dragTempUI.transform.position = _dragingCar.position;
					_dragTempUI.transform.localPosition = new Vector3(_dragTempUI.transform.localPosition.x, _dragTempUI.transform.localPosition.y, 0);
				}
			}
			else
			{
				if (!_isDraging)
				{
					setOnlyScrollRect(true);
				}

				_scrollRect.OnDrag(eventData);
			}
		}

		/// <summary>
		/// Entering another filled slot during a drag swaps it with the dragged entry at once, and
		/// the selection index moves with the dragged entry. For example, dragging slot 0 onto slot
		/// 2 swaps them and sets `_onSelecingIndex` to 2.
		/// </summary>
		private void onRacingCarInfoPointerEnter(int index, PointerEventData eventData)
		{
			if (_isDraging && _onSelecingIndex != -1 && index != -1 && _onSelecingIndex != index && index < _tempRaceCarList.Count)
			{
				swapCarIndex(_onSelecingIndex, index, false, true);


				_onSelecingIndex = index;
			}
		}

		/// <summary>
		/// Ends a car drag by restoring the entry, destroying the copy and rebuilding the list. The
		/// lineup is marked changed only if the final index differs from the start. For example, 0
		/// to 2 and back to 0 leaves the flag alone.
		/// </summary>
		private void onRacingCarInfoEndDrag(int index, PointerEventData eventData)
		{
			if (_isDraging)
			{
				var racingCarUI = _carUIList[_onSelecingIndex];
				racingCarUI.GetComponent<Image>().raycastTarget = true;
				racingCarUI.transform.localScale = Vector3.one;
				racingCarUI.ToggleLight(false);
				_changingCarMask.SetActive(false);

				_isScrolling = false;
				_dragingCar = null;

				if (_onSelecingIndex != _onSelecingIndexOrig)
				{
					SetRaceCarChanged(true);
				}

				_onSelecingIndex = -1;

				ISingletonMono<AudioManager>.Inst.PlaySound("app_show");

				if (_dragTempUI != null)
				{
					Destroy(_dragTempUI.gameObject);
					_dragTempUI = null;
				}

				RaceCarRefreshUIProcess();
			}
			else
			{
				// A scroll drag ends on the `ScrollRect` and unlocks long presses.
				_scrollRect.OnEndDrag(eventData);
				setOnlyScrollRect(false);
			}
			// Cleared on both paths, so the next long press can start a new car drag.
			_isDraging = false;
		}

		private void setOnlyScrollRect(bool isOn)
		{
			_isOnlyDragScrollRect = isOn;
			for (int i = 0; i < _carUIList.Count; i++)
			{
				_carUIList[i].LockLongPress(isOn);
			}
		}

		private void closeCurrentIndexLight()
		{
			for (int i = 0; i < _carUIList.Count; i++)
			{
				_carUIList[i].ToggleLight(false);
			}

			_currentIndex = -1;
		}

		/// <summary>
		/// Toggles the default sign on every entry and on the drag copy. The copy must exist, which
		/// holds while a drag is running.
		/// </summary>
		private void setDefaultSign()
		{
			for (int i = 0; i < _carUIList.Count; i++)
			{
				_carUIList[i].ToggleIsDefaultSign();
			}

			_dragTempUI.ToggleIsDefaultSign();
		}


		/// <summary>
		/// Swaps two slots everywhere they are tracked: the recorded positions, the sort indices
		/// (including the drag copy's), `_carUIList` and `_tempRaceCarList`. Afterwards index i
		/// still refers to the same car in both lists.
		/// </summary>
		private void swapCarIndex(int fromIndex, int toIndex, bool swapFromTween, bool swapToTween)
		{
			if (toIndex == -1)
				return;

			// 表內可能尚無車輛，須沒有車輛則補空車
			if (toIndex >= _tempRaceCarList.Count)
			{
				_tempRaceCarList.Add(string.Empty);
			}

			if (toIndex < _tempRaceCarList.Count)
			{
				CarSelectUI selectedCarEffect = _carUIList[fromIndex];
				CarSelectUI toCarEffect = _carUIList[toIndex];

				Vector3 selectedReturnPos = selectedCarEffect.CurOrigPos;
				Vector3 toReturnPos = toCarEffect.CurOrigPos;
				string slectedTempVehicleGuid = _tempRaceCarList[fromIndex];
				string toTempVehicleGuid = _tempRaceCarList[toIndex];

				// Each entry takes the other's recorded position and records it as its own, so a
				// later swap starts from the updated slots.
				selectedCarEffect.transform.localPosition = toReturnPos;
				selectedCarEffect.SetOrigLocalPos();
				toCarEffect.transform.localPosition = selectedReturnPos;
				toCarEffect.SetOrigLocalPos();

				selectedCarEffect.SetSort(toIndex);
				toCarEffect.SetSort(fromIndex);
				_dragTempUI.SetSort(toIndex);

				// `_carUIList` is swapped as well, so list index and on-screen slot stay matched
				// for later pointer-enter events.
				var tempCarEffect = _carUIList[fromIndex];
				_carUIList[fromIndex] = toCarEffect;
				_carUIList[toIndex] = tempCarEffect;

				_tempRaceCarList[fromIndex] = toTempVehicleGuid;
				_tempRaceCarList[toIndex] = slectedTempVehicleGuid;

				setDefaultSign();
			}
		}

		#endregion
	}
}
