/*
 * Drives a drop-down car picker: a button slides a panel in and out, and the panel lists pooled
 * rows, one per distinct car id, each carrying a toggle. Callers push data through
 * SetShowingCarData, which picks the default car and marks the list dirty. The rows are rebuilt by
 * UpdateUI only when Show runs on the next open. Turning a row's toggle on updates the label,
 * stores RecentSelectingCarId, raises OnSelectedCar and starts the closing slide. Both slide
 * coroutines share CoroutineDropDonwn and the panel's offsetMin, and the hidden position comes
 * from ScreenHight, so Awake computes it before anything else.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ValriZo;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace VeldaNo
{
    public class FilterSelectCarUIHandler : MonoBehaviour
    {
		[SerializeField]
		private Button chooseFilterBtn;
		[SerializeField]
		private Text curFilterText;

		[SerializeField]
		private GameObject RootPanel;
		[SerializeField]
		private GameObject ContentListPanel;
		[SerializeField]
		private GamePool GamePoolListObj;
		[SerializeField]
		private ScrollRect ScrollRectMainPanel;
		[SerializeField]
		private RectTransform Arrow;
		[SerializeField]
		private RectTransform RectTransformPanel;
		/// <summary>
		/// Holds whichever slide is running, in either direction, so a new press stops it before
		/// starting the other and the two never write offsetMin together.
		/// </summary>
		[SerializeField]
		private Coroutine CoroutineDropDonwn;
		[SerializeField]
		private Coroutine CoroutineClose;

		//標準鏡頭比例 = 16 : 9
		private const float _standardRatio = 17.777779f;
		/// <summary>
		/// Bottom offset that hides the panel, in offsetMin units; set once in Awake and used by
		/// the closing slide and ForceClosePanel.
		/// </summary>
		private float ScreenHight;
		/// <summary>
		/// Flipped by each press of chooseFilterBtn and cleared by both close methods; while it is
		/// true the ScrollRect behind the panel is disabled.
		/// </summary>
		private bool IsOpen;

		private UnityAction onChooseFilter;
		private CarInfoConfigHandler carInfoConfig;
		private BaseUIConfigHandler logoConfig;

		/// <summary>
		/// Keyed by car id like curCarUIs, so despawnCarUIs can remove the exact delegate each
		/// row's toggle was given.
		/// </summary>
		private Dictionary<string , UnityAction<bool>> curCarUIActions = new Dictionary<string, UnityAction<bool>>();
		private Dictionary<string , FilterSelectListUIObj> curCarUIs = new Dictionary<string, FilterSelectListUIObj>();
		/// <summary>
		/// Rows in list order for the last rebuild; a repeated car id adds the same row twice.
		/// SetShowingCarData reads the first entry to reach the toggle group.
		/// </summary>
		private List<FilterSelectListUIObj> curShowingCarUIs = new List<FilterSelectListUIObj>();
		private List<CarSelectItem> CarSelectListDatas  = new List<CarSelectItem>();
		private List<string> RacingCarsDatas = new List<string>();
		/// <summary>
		/// Set by SetShowingCarData and cleared by UpdateUI and CleanCachUI; Show rebuilds only
		/// while it is true.
		/// </summary>
		private bool changedData;

		/// <summary>
		/// Slide length in seconds, shared by both directions.
		/// </summary>
		private float DropDonwnTimer = 0.2f;

		public string RecentSelectingCarId { get; set; }

		public event Action<string> OnSelectedCar;

		private void Awake()
		{
			// Must run first because ForceClosePanel below moves the panel to ScreenHight.
			SetAccordingRatioModifyPanelSetting();
			onChooseFilter = delegate
			{
				RootPanel.SetActive(true);
				// RootPanel is activated on both paths so the closing slide stays visible;
				// CR_DropDonwnPlayReverse deactivates it when it ends.
				IsOpen = !IsOpen;
				ScrollRectMainPanel.enabled = !IsOpen;

				if(IsOpen)
				{
					Show();
					if(CoroutineDropDonwn!=null)StopCoroutine(CoroutineDropDonwn);
					CoroutineDropDonwn = StartCoroutine(CR_DropDonwnPlayForward());
					Arrow.rotation = new Quaternion(0.0f , 0.0f , 0.0f, 1.0f);
				}else
				{
					if(CoroutineDropDonwn!=null)StopCoroutine(CoroutineDropDonwn);
					CoroutineDropDonwn = StartCoroutine(CR_DropDonwnPlayReverse());
					Arrow.rotation = new Quaternion(0.0f , 0.0f , 180f , 1.0f);
				}
			};

			ForceClosePanel();

			chooseFilterBtn.onClick.AddListener(onChooseFilter);
			// SetCurFilterText and UpdateUI read logoConfig, so data should be pushed only after
			// Awake has run.
			carInfoConfig = ISingleton<UIConfigMgr>.Inst.CarInfoConfig;
			logoConfig = ISingleton<UIConfigMgr>.Inst.CarUIConfig;

		}

		public void OnDestroy()
		{
			Hide();
		}

		public void Show()
		{
			if(changedData)
			{
				UpdateUI();
			}
		}

		public void Hide()
		{
			CleanCachUI();
		}

		public void CleanCachUI()
		{
			despawnCarUIs();

			CarSelectListDatas.Clear();
			RacingCarsDatas.Clear();
			changedData = false;
			RecentSelectingCarId = string.Empty;

			// Also detaches the listener that Awake put on chooseFilterBtn.
			chooseFilterBtn.onClick.RemoveListener(onChooseFilter);
		}

		public void SetShowingCarData(List<CarSelectItem> cars, List<string> racingCars, bool showAllCarBtn = false)
		{
			CarSelectListDatas = cars != null ? new List<CarSelectItem>(cars) : new List<CarSelectItem>();
			RacingCarsDatas = racingCars != null ? new List<string>(racingCars) : new List<string>();

			// Default pick is the first racing car, else the first listed car's CarName, else
			// empty. Example: cars [A, B] with racingCars [B] selects B.
			if (racingCars != null && racingCars.Count > 0)
			{
				RecentSelectingCarId = racingCars[0];
			}
			else if (cars != null && cars.Count > 0)
			{
				RecentSelectingCarId = cars[0].CarName;
			}
			else
			{
				RecentSelectingCarId = string.Empty;
			}

			// Switches off every toggle in the previous rows' group so no old selection stays lit;
			// the rows themselves are replaced only on the next UpdateUI.
			if (curShowingCarUIs.Count != 0 && (curShowingCarUIs[0] != null))
			{
				 curShowingCarUIs[0].GetComponent<Toggle>().group.SetAllTogglesOff();
			}

			curShowingCarUIs.Clear();

			SetCurFilterText();

			changedData = true;
		}

		public void ForceChangeRecentSelectingCarId(string carId)
		{
			RecentSelectingCarId = carId ;
			SetCurFilterText();
		}

		public void SetCurFilterText()
		{
			// Fetches text "12" from WorkshopConfig, turns literal backslash-n pairs into line
			// breaks, then appends " : " and the display name of RecentSelectingCarId.
			curFilterText.text = ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.WorkshopConfig, "12").Replace("\\n", "\n") + " : " + logoConfig.GetName(RecentSelectingCarId);
		}

		/// <summary>
		/// Takes every row's listener off and returns the rows to the pool.
		/// </summary>
		private void despawnCarUIs()
		{
			foreach (var aKey in curCarUIs.Keys)
			{
				// Every key here was added to curCarUIActions in the same step of UpdateUI, so
				// this lookup finds the matching delegate.
				curCarUIs[aKey].GetComponent<Toggle>().onValueChanged.RemoveListener(curCarUIActions[aKey]);
			}
			curCarUIs.Clear();
			curCarUIActions.Clear();
			GamePoolListObj.DespawnAll();
		}

		private void UpdateUI()
		{
			despawnCarUIs();

			for (var i = 0; i < CarSelectListDatas.Count; i++)
			{
				var carId = CarSelectListDatas[i].CarName;
				FilterSelectListUIObj aCarUI = null;
				// Rows are rebuilt on each update; a repeated car id reuses the row already
				// built for it.
				if (!curCarUIs.ContainsKey(carId))
				{
					aCarUI =  GamePoolListObj.Spawn(ContentListPanel.transform).GetComponent<FilterSelectListUIObj>();
					// An owned car, matched by ModelName, gets a level prefix: Level 3 gives "Lv3
					// " before the display name.
					var myRacingCar = ISingleton<DataMgr>.Inst.PlayerCarProfileList.Where(w=>w.ModelName == carId).FirstOrDefault();
					string carName = logoConfig.GetName(carId);
					if(myRacingCar != null)
					{
						carName = "Lv" + myRacingCar.Level + " " + logoConfig.GetName(carId);
					}
		
					// When true the row is set up gray instead of with a selected flag: a trial
					// car the player does not own, or a Null entry.
					var setSelectable = false;
					switch (CarSelectListDatas[i].GetType())
					{
						case CarSelectType.Default:
						break;
						case CarSelectType.VIP:
							carName += " (" + ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.WorkshopConfig, "34") + ")";
							break;
						case CarSelectType.AppLogin:
							carName += " ("  + ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.WorkshopConfig, "33") + ")";
							break;
						case CarSelectType.Trial:
							if(myRacingCar == null)
							{
								setSelectable = true;
								// Example for an unowned trial car with Counts 2: "Lv0 " + name +
								// " (" + text "35" + ": 2)".
								carName = "Lv0" + " " + logoConfig.GetName(carId);
							}
							carName += " ("  + ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.WorkshopConfig, "35") + ": " + CarSelectListDatas[i].Counts + ")";
							break;
						case CarSelectType.TeamFullLv:
							carName += " ("  + ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.WorkshopConfig, "45") + ")";
							break;
						case CarSelectType.Null:
							setSelectable = true;
							break;
					}
				
					curCarUIs.Add(carId, aCarUI);

					if(setSelectable)
					{
						aCarUI.Setup(carName, Color.gray);
					}
					else
					{
						aCarUI.Setup(carName, RecentSelectingCarId == carId);
					}
					
					// Captures carId, so each row reports its own car.
					UnityAction<bool> temAction = delegate (bool ison) 
					{
						if (ison)
						{
							curFilterText.text = ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.WorkshopConfig, "12").Replace("\\n", "\n") + " : " + logoConfig.GetName(carId);

							RecentSelectingCarId = carId;
					
							if(OnSelectedCar != null)
							{
								OnSelectedCar(carId);
								// Assets are unloaded only when some listener handled the
								// selection.
								Resources.UnloadUnusedAssets();
							}
					
							if(CoroutineClose!=null)StopCoroutine(CoroutineClose);
							// A zero delay still yields once, so FilterClosePanel runs on a later
							// frame and can be cancelled before then.
							CoroutineClose = StartCoroutine(CR_ClosePanel(0.0f));
						}
					};

					aCarUI.GetComponent<Toggle>().onValueChanged.AddListener(temAction);
					curCarUIActions.Add(carId, temAction);
				}
				else
				{
					aCarUI = curCarUIs[carId];
				}

				if (carId == RecentSelectingCarId)
				{
					// Setting isOn on a toggle that is off raises onValueChanged, which runs the
					// row's listener, raising OnSelectedCar and queueing CR_ClosePanel.
					curCarUIs[carId].GetComponent<Toggle>().isOn = true;
				}
			
				curShowingCarUIs.Add(aCarUI);
			}

			// Cancels any close queued by the isOn assignment above, so a rebuild while opening
			// leaves the panel open.
			if(CoroutineClose!=null)StopCoroutine(CoroutineClose);

			ContentListPanel.transform.localPosition = Vector3.zero;
			changedData = false;
		}

		private void SetAccordingRatioModifyPanelSetting()
		{
			// Height-to-width ratio times ten, compared with 16:9 (17.78). Example: 2436x1125
			// gives 21.65, which rounds to at least 18, so ScreenHight is 21.65 / 17.78 * 1920 ≈
			// 2338; 1920x1080 gives 5.63 and keeps 1920.
			float screenRatio = ((float)Screen.height / (float)Screen.width) * 10.0f;
			if(Mathf.Round(screenRatio) >= Mathf.Round(_standardRatio))
			{
				ScreenHight = (screenRatio / _standardRatio) * 1920.0f;
			}else
			{
				ScreenHight = 1920.0f;
			}
		}

		public IEnumerator CR_DropDonwnPlayForward()
		{
			Vector2 tmp = RectTransformPanel.offsetMin;
			Vector2 goal = new Vector2(RectTransformPanel.offsetMin.x , 0.0f);
			float dur = 0.0f;
			// Vector2.Lerp clamps its factor, so the step that passes the duration lands on goal;
			// the line after the loop snaps it there anyway.
			while(dur <= DropDonwnTimer)
			{
				dur += Time.deltaTime;
				RectTransformPanel.offsetMin = Vector2.Lerp(tmp , goal , dur / DropDonwnTimer);
				yield return null;
			}
			RectTransformPanel.offsetMin = new Vector2(RectTransformPanel.offsetMin.x , 0.0f);
		}

		public IEnumerator CR_DropDonwnPlayReverse()
		{
			Vector2 tmp = RectTransformPanel.offsetMin;
			Vector2 goal = new Vector2(RectTransformPanel.offsetMin.x , ScreenHight);
			float dur = 0.0f;
			while(dur <= DropDonwnTimer)
			{
				dur += Time.deltaTime;
				RectTransformPanel.offsetMin = Vector2.Lerp(tmp , goal , dur / DropDonwnTimer);
				yield return null;
			}
			RectTransformPanel.offsetMin = new Vector2(RectTransformPanel.offsetMin.x , ScreenHight);
			// The root is deactivated only after the slide has finished.
			RootPanel.SetActive(false);
		}

		public IEnumerator CR_ClosePanel(float time)
		{
			yield return new WaitForSeconds(time);
			FilterClosePanel();
		}

		/// <summary>
		/// Animated close used after a pick; ForceClosePanel reaches the same state without a
		/// slide.
		/// </summary>
		public void FilterClosePanel()
		{
			IsOpen = false;
			Arrow.rotation = new Quaternion(0.0f , 0.0f , 180f , 1.0f);
			if(CoroutineDropDonwn!=null)StopCoroutine(CoroutineDropDonwn);
			CoroutineDropDonwn = StartCoroutine(CR_DropDonwnPlayReverse());
			ScrollRectMainPanel.enabled = true;
		}

		public void ForceClosePanel()
		{
			IsOpen = false;
			Arrow.rotation = new Quaternion(0.0f , 0.0f , 180f , 1.0f);
			RectTransformPanel.offsetMin = new Vector2(RectTransformPanel.offsetMin.x , ScreenHight);
			ScrollRectMainPanel.enabled = true;
			// Jumps straight to the hidden state; Awake uses it so the panel starts closed.
			RootPanel.SetActive(false);
		}
    }
}
