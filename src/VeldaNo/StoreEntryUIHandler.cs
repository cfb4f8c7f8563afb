/*
 * Runs the store entry screen, driven by its WindowHandler's show and hide events. Before showing,
 * it re-requests only the player, store info and car data whose DataTimer says ShouldRefresh,
 * grouped into one CmdHandler batch. When that batch succeeds, it sets each button's open flag and
 * hint text from DataMgr.StoreInfo, starts a coroutine that auto-advances the activity banners,
 * and then preloads gacha, diamond, VIP and clothing lists. Every response handler unsubscribes
 * itself and clears its timer's ShouldRefresh only on success, so failed data is requested again
 * on the next show. Click listeners are added after showing and removed before hiding.
 */
using ValriZo;
using VeldaNo;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace VeldaNo
{
	public class StoreEntryUIHandler : MonoBehaviour
	{
		/// <summary>
		/// Per-button inspector bundle; IsStoreOpen is written by updateStoreStatus and read by the
		/// special and diamond click handlers.
		/// </summary>
		[Serializable]
		class StoreButton
		{
			public ButtonRemind ButtonRemind;
			public bool IsStoreOpen;
			public GameObject TipObj;
			public Text TipText1;
			public Text TipText2;
			public Image TipImg;
			public Shadow[] TextShadow;
		}


		/// <summary>單獨所有按鈕</summary>
		[SerializeField]
		List<StoreButton> AllBtns;

		#region Activity
		[SerializeField]
		WindowHandler window;

		[SerializeField]
		ScrollViewSnap activityScrollRect;

		[SerializeField]
		Transform activityRoot;

		[SerializeField]
		GamePool activityPool;

		[SerializeField]
		Transform activitySelectionRoot;

		[SerializeField]
		GamePool activitySelectionPool;
		/// <summary>
		/// Seconds between automatic banner page changes, also the value Update restores while the
		/// user drags.
		/// </summary>
		[SerializeField]
		float loopDistanceSec = 5.0f;

		/// <summary>此列表為 activityPool中的Spawn出的物件，目前顯示出的UI</summary>
		List<ActivityUI> curActivityUIs = new List<ActivityUI>();

		/// <summary>
		/// Holds each banner's click delegate in the same order as curActivityUIs; both are emptied
		/// together in clearActivity.
		/// </summary>
		List<UnityAction> curOnActivityActions = new List<UnityAction>();

		#endregion

		[SerializeField]
		StoreButton CarBtn;
		UnityAction onCar;

		[SerializeField]
		StoreButton SpecialBtn;
		UnityAction onSpecial;

		[SerializeField]
		StoreButton PropsBtn;
		UnityAction onProps;

		[SerializeField]
		StoreButton ExchangeBtn;
		UnityAction onExchange;

		[SerializeField]
		StoreButton DiamondBtn;
		UnityAction onDiamond;

		[SerializeField]
		StoreButton EggBtn;
		UnityAction onEgg;

		[SerializeField]
		private Button GiftCarBtn;

		[SerializeField]
		private Sprite[] TipBtnBG;

		//StoreEntryTip
		public List<string> TipKey = new List<string>();
		/// <summary>
		/// Countdown in seconds that CR_loopScrollActivity lowers by one each second and that
		/// Update holds at loopDistanceSec during a drag.
		/// </summary>
		float activityScrollRectColdDown;

		/// <summary>
		/// Separate StoreSystem instances keep each preload's OnGetListResponse subscription on its
		/// own object.
		/// </summary>
		StoreSystem storeSystem;
		StoreSystem diamondStoreSystem;
		StoreSystem SpecialStoreSystem;
		StoreSystem PropStoreSystem;
		BannerSystem bannerSystem;
		CarSystem carSystem;
		PlayerSystem playerSystem;
		GachaSystem gachaSystem;

		/// <summary>
		/// Fetched again on every onShowBefore; a timer's ShouldRefresh flag decides whether its
		/// data is requested.
		/// </summary>
		DataTimer playerDataTimer;
		DataTimer bannerDataTimer;
		DataTimer infoDataTimer;
		DataTimer carsDataTimer;
		DataTimer vipDataTimer;
		bool isLastStoreInfo = false;

		/// <summary>
		/// Handle of the banner auto-scroll coroutine, stopped in onHideBefore.
		/// </summary>
		Coroutine BannerProcess;

		/// <summary>
		/// False until the first CheckUIDataOverUpdateUI, so only the first batch passes true as
		/// MultiCmdAddEnd's third argument.
		/// </summary>
		bool UIDatafirstChecked = false;

		private LobbyUIHandler lobbyUIHandler;

		/// <summary>
		/// Systems are created here so they exist before Start subscribes to the window and before
		/// any show.
		/// </summary>
		void Awake()
		{
			storeSystem = new StoreSystem();
			diamondStoreSystem = new StoreSystem();
			SpecialStoreSystem = new StoreSystem();
			PropStoreSystem = new StoreSystem();
			bannerSystem = new BannerSystem();
			carSystem = new CarSystem();
			playerSystem = new PlayerSystem();
			gachaSystem = new GachaSystem();
		}

		/// <summary>
		/// init must run first because onAfterShow adds the delegates it builds.
		/// </summary>
		void Start()
		{
			init();
			window.OnShowBefore += onShowBefore;
			window.OnAfterShow += onAfterShow;
			window.OnHideBefore += onHideBefore;
		}

		/// <summary>
		/// Resetting the countdown every frame of a drag makes the auto-scroll wait a full
		/// loopDistanceSec after the drag ends.
		/// </summary>
		void Update()
		{
			if (activityScrollRect.IsDragging)
			{
				activityScrollRectColdDown = loopDistanceSec;
			}
		}

		/// <summary>
		/// Unsubscribes from the window and drops callbacks held by these systems before releasing
		/// them.
		/// </summary>
		void OnDestroy()
		{
			window.OnShowBefore -= onShowBefore;
			window.OnAfterShow -= onAfterShow;
			window.OnHideBefore -= onHideBefore;

			storeSystem.ClearAllCallback();
			storeSystem = null;
			bannerSystem.ClearAllCallback();
			bannerSystem = null;
			carSystem.ClearAllCallback();
			carSystem = null;
			playerSystem.ClearAllCallback();
			playerSystem = null;
		}

		/// <summary>
		/// Builds the click delegates once, so onHideBefore can remove the same instances that
		/// onAfterShow added.
		/// </summary>
		void init()
		{
			activityScrollRect.Init();
			onCar = () =>
			{
				ISingletonMono<ArkUIMgr>.Inst.Show(UI.StoreNew, UI.StoreEntry, true);
			};
			onSpecial = () =>
			{
				// When the store is not open, a no-button popup with a local message config text
				// is shown instead of the store.
				if (SpecialBtn.IsStoreOpen)
				{
					ISingletonMono<ArkUIMgr>.Inst.Show(UI.SpecialStore, UI.StoreEntry, true);
				}
				else
				{
					ISingletonMono<PopMsgUIHandler>.Inst.Show(PopMsgUIHandler.PopType.NoBtnMsg, ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText(37.ToString()), null, null, 0f);
				}
			};
			onProps = () =>
			{
				ISingletonMono<ArkUIMgr>.Inst.Show(UI.PropsStore, UI.StoreEntry, true);
			};
			onExchange = () =>
			{
				ISingletonMono<ArkUIMgr>.Inst.Show(UI.ExchangeEntry, UI.StoreEntry, true);
			};
			onDiamond = () =>
			{
				if (DiamondBtn.IsStoreOpen)
				{
					ISingletonMono<ArkUIMgr>.Inst.Show(UI.DiamondStoreNew, UI.StoreEntry, true);
				}
				else
				{
					ISingletonMono<PopMsgUIHandler>.Inst.Show(PopMsgUIHandler.PopType.NoBtnMsg, ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText(37.ToString()), null, null, 0f);
				}
			};
			onEgg = () =>
			{
				ISingletonMono<ArkUIMgr>.Inst.Show(UI.GachaEntry, UI.StoreEntry, true);
			};

			// The lobby handler is looked up once through the Lobby UI entity and stays null if
			// that entity is not found.
			if (lobbyUIHandler == null)
			{
				GameObject uiEntity = ISingletonMono<ArkUIMgr>.Inst.GetUIEntity(UI.Lobby);
				if (uiEntity != null)
				{
					lobbyUIHandler = uiEntity.GetComponent<LobbyUIHandler>();
				}
			}

			// Replaces the serialized list; this order must match TipKey, because UpdateTips uses
			// the same index i for both lists.
			AllBtns = new List<StoreButton>();
			AllBtns.Clear();
			AllBtns.Add(CarBtn);
			AllBtns.Add(SpecialBtn);
			AllBtns.Add(PropsBtn);
			AllBtns.Add(ExchangeBtn);
			AllBtns.Add(DiamondBtn);
			AllBtns.Add(EggBtn);

		}

		/// <summary>
		/// Opens the diamond gift-car UI with the currently shown UI name as its second argument.
		/// </summary>
		public void OnGiftCar()
		{
			ValriZo.ISingletonMono<ArkUIMgr>.Inst.Show(UI.ConsumeDiamondGiveCar, ValriZo.ISingletonMono<ArkUIMgr>.Inst.CurUIName, true);
		}

		/// <summary>
		/// Clears the shortcut's return flag, initialises IAP, refreshes the timer references,
		/// opens the top bar, then starts the data check.
		/// </summary>
		private void onShowBefore()
		{
			ISingletonMonoDynamic<GameManager>.Inst.StoreShortcut.IsNeedBackFromSwitching = false;
			ISingletonMonoDynamic<IAPMgr>.Inst.Init();

			playerDataTimer = ValriZo.ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.PlayerProfile);
			bannerDataTimer = ValriZo.ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.BannerByStore);
			infoDataTimer = ValriZo.ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.StoreInfo);
			carsDataTimer = ValriZo.ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.PlayerCars);
			vipDataTimer = ValriZo.ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.VipInfo);

			lobbyUIHandler.OpenTopBar(true, false);
			checkUIData();
		}
		/// <summary>
		/// Listeners are added on every show; the matching removals in onHideBefore keep them from
		/// stacking across show cycles.
		/// </summary>
		private void onAfterShow()
		{
			CarBtn.ButtonRemind.Button.onClick.AddListener(onCar);
			SpecialBtn.ButtonRemind.Button.onClick.AddListener(onSpecial);
			PropsBtn.ButtonRemind.Button.onClick.AddListener(onProps);
			ExchangeBtn.ButtonRemind.Button.onClick.AddListener(onExchange);
			DiamondBtn.ButtonRemind.Button.onClick.AddListener(onDiamond);
			EggBtn.ButtonRemind.Button.onClick.AddListener(onEgg);
		}
		private void onHideBefore()
		{
			// Stops the auto-scroll while hidden; the next successful data check starts a new one.
			if (BannerProcess != null) StopCoroutine(BannerProcess);

			CarBtn.ButtonRemind.Button.onClick.RemoveListener(onCar);
			SpecialBtn.ButtonRemind.Button.onClick.RemoveListener(onSpecial);
			PropsBtn.ButtonRemind.Button.onClick.RemoveListener(onProps);
			ExchangeBtn.ButtonRemind.Button.onClick.RemoveListener(onExchange);
			DiamondBtn.ButtonRemind.Button.onClick.RemoveListener(onDiamond);
			EggBtn.ButtonRemind.Button.onClick.RemoveListener(onEgg);
			lobbyUIHandler.OpenTopBar(false, false);
		}

		void checkUIData()
		{		
			// Requests sent between MultiCmdAddStart and MultiCmdAddEnd form one batch, whose end
			// callback is onCheckUIDataOver.
			ValriZo.ISingleton<ValriZo.CmdHandler>.Inst.MultiCmdAddStart();
			if (playerDataTimer.ShouldRefresh)
			{
				// Subscribing just before sending pairs with the handler's own unsubscribe, so
				// each request adds exactly one subscription.
				playerSystem.OnGetPlayerProfileResponse += onGetPlayerProfileResponse;
				playerSystem.SendGetPlayerProfile();
			}

			// Store info is not requested while the lobby is preloading it; onCheckUIDataOver
			// waits for that preload instead.
			if (infoDataTimer.ShouldRefresh && !LobbyUIHandler.StoreInfoPreloading)
			{
				storeSystem.OnGetInfoResponse += onGetInfoResponse;
				storeSystem.SendGetInfo();
			}

			// bannerDataTimer isn't in share check, handled below

			if (carsDataTimer.ShouldRefresh)
			{
				carSystem.OnGetPlayerAllCarResponse += OnGetPlayerAllCarResponse;
				carSystem.SendGetPlayerAllCar();
			}

			ValriZo.ISingleton<ValriZo.CmdHandler>.Inst.MultiCmdAddEnd(onCheckUIDataOver, null, !UIDatafirstChecked);

			// The banner request sits outside the batch, so the button update does not wait for
			// it; without a refresh, banners are rebuilt from cached DataMgr data only when none
			// are shown.
			if (bannerDataTimer.ShouldRefresh)
			{
				bannerSystem.OnGetBannerDataResponse += onGetBulletinDataResponse;
				bannerSystem.SendGetBannerData(BannerType.Store, ValriZo.ISingletonMonoDynamic<GameManager>.Inst.CurLanguage);
			}
			else if (curActivityUIs.Count == 0)
			{
				updateActivityUI();
			}
		}

		/// <summary>
		/// On failure nothing is updated and no auto-scroll starts.
		/// </summary>
		private void onCheckUIDataOver(bool isSuccess)
		{
			if (isSuccess)
			{
				if (LobbyUIHandler.StoreInfoPreloading)
				{
					StartCoroutine(WaitPreloadInfofOver());
				}
				else
				{
					CheckUIDataOverUpdateUI();
				}
			}
		}

		/// <summary>
		/// Ids of waiting overlays shown by WaitPreloadInfofOver; the whole list is handed to Hide.
		/// </summary>
		List<int> waitingIdList = new List<int>();
		/// <summary>
		/// Shows a waiting overlay, polls once per frame until the lobby's store info preload ends,
		/// then runs the UI update.
		/// </summary>
		private IEnumerator WaitPreloadInfofOver()
		{
			waitingIdList.Add(ValriZo.ISingletonMonoDynamic<WaitingUIHandler>.Inst.Show("等待下載資料", ValriZo.ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.SendCmdWaitingUIDuration));
			while (LobbyUIHandler.StoreInfoPreloading)
			{
				yield return null;
			}
			ValriZo.ISingletonMonoDynamic<WaitingUIHandler>.Inst.Hide(waitingIdList);
			CheckUIDataOverUpdateUI();
		}

		/// <summary>
		/// updateStoreStatus runs first so IsStoreOpen is current before any click, then tips, the
		/// first banner page, the auto-scroll and the preloads follow.
		/// </summary>
		public void CheckUIDataOverUpdateUI()
		{
			updateStoreStatus();
			UpdateTips();
			selectFirstActivity(0);
			BannerProcess = StartCoroutine(CR_loopScrollActivity());

			UIDatafirstChecked = true;

			PreLoadData();
		}

		/// <summary>
		/// On success the timer stops further requests; on failure it stays set, so the next show
		/// asks again.
		/// </summary>
		void onGetPlayerProfileResponse(bool isSuccess, bool isActive, PlayerProfile profile)
		{
			playerSystem.OnGetPlayerProfileResponse -= onGetPlayerProfileResponse;
			if (isSuccess)
			{
				playerDataTimer.ShouldRefresh = false;
			}
			else
			{
				Debug.Log("獲取車手資料失敗");
			}
		}

		/// <summary>
		/// Banners are built only when none are shown yet, so an existing banner list is not
		/// rebuilt by a later refresh.
		/// </summary>
		void onGetBulletinDataResponse(bool success, List<BannerInfo> data)
		{
			bannerSystem.OnGetBannerDataResponse -= onGetBulletinDataResponse;
			if (success)
			{
				if (curActivityUIs.Count == 0)
				{
					updateActivityUI();
				}
				bannerDataTimer.ShouldRefresh = false;
			}
			else
			{
				Debug.Log("請求活動列表失敗");
			}
		}

		void onGetInfoResponse(bool success)
		{
			storeSystem.OnGetInfoResponse -= onGetInfoResponse;
			if (success)
			{
				infoDataTimer.ShouldRefresh = false;
			}
			else
			{
				Debug.Log("請求商城資訊失敗");
			}
		}

		/// <summary>
		/// A failed car request leaves ShouldRefresh set and logs nothing.
		/// </summary>
		void OnGetPlayerAllCarResponse(bool success, List<CarProfile> carList)
		{
			carSystem.OnGetPlayerAllCarResponse -= OnGetPlayerAllCarResponse;
			if (success)
			{
				carsDataTimer.ShouldRefresh = false;
			}
		}

		void onGetVIPInfo(bool isSuccess)
		{
			playerSystem.OnGetVIPInfoResponse -= onGetVIPInfo;
			if (isSuccess)
			{
				vipDataTimer.ShouldRefresh = false;
			}
			else
			{
				Debug.Log("獲取VIP資料失敗");
			}
		}

		/// <summary>
		/// Returns every banner object to its pool and empties both parallel lists.
		/// </summary>
		void clearActivity()
		{
			foreach (var bulletUI in curActivityUIs)
			{
				activityPool.Despawn(bulletUI.gameObject);
			}
			curActivityUIs.Clear();
			curOnActivityActions.Clear();
		}

		/// <summary>
		/// Spawns one banner and one selection indicator per DataMgr.StoreActivityData entry, then
		/// refreshes the scroll view so its pages match the new count.
		/// </summary>
		void updateActivityUI()
		{
			clearActivity();
			for (int i = 0; i < ISingleton<DataMgr>.Inst.StoreActivityData.Count; i++)
			{
				ActivityUI ui = activityPool.Spawn(activityRoot).GetComponent<ActivityUI>();
				BannerInfo info = ISingleton<DataMgr>.Inst.StoreActivityData[i];
				ui.transform.localScale = new Vector3(1, 1, 1);
				ui.RefreshUI(info, this);
				ui.ID = info.TargetID;
				// info is declared inside the loop, so each delegate captures its own banner; the
				// shortcut switch happens only if that banner's item type has stock.
				UnityAction onBtn = () =>
				{
					if (checkIsStoreOpen(info.ItemType))
					{
						ISingletonMonoDynamic<GameManager>.Inst.StoreShortcut.Switch(info.ItemType, info.TargetID, info.ItemOwner);
					}
				};
				ui.LinkBtn.onClick.AddListener(onBtn);
				curOnActivityActions.Add(onBtn);
				curActivityUIs.Add(ui);

				GameObject selectionObj = activitySelectionPool.Spawn(activitySelectionRoot);
				selectionObj.transform.localScale = new Vector3(1, 1, 1);
			}

			activityScrollRect.Refresh(true);
			activityRoot.gameObject.SetActive(true);
		}

		void selectFirstActivity(int index)
		{
			activityScrollRect.SetPage(index);
		}

		/// <summary>
		/// With loopDistanceSec 5 the inner loop waits five one-second ticks (4, 3, 2, 1, 0); with
		/// 2.5 it waits three (1.5, 0.5, -0.5). A drag at that moment skips the page change and
		/// waits again.
		/// </summary>
		IEnumerator CR_loopScrollActivity()
		{
			activityScrollRectColdDown = loopDistanceSec;
			int nextPage = activityScrollRect.currentPage;
			while (true)
			{
				do
				{
					yield return new WaitForSeconds(1);
					activityScrollRectColdDown--;
				} while (activityScrollRectColdDown > 0);
				if (!activityScrollRect.IsDragging)
				{
					nextPage = activityScrollRect.currentPage;
					nextPage++;
					// With three banners, page 2 becomes 3, equal to the count, and wraps to page
					// 0.
					if (nextPage == curActivityUIs.Count)
					{
						nextPage = 0;
					}
					activityScrollRect.LerpToPage(nextPage);
					activityScrollRectColdDown = loopDistanceSec;
				}
			}
		}


		/// <summary>
		/// Shows a button's hint only if at least one of its strings is non-empty; for example ["",
		/// "50% off"] shows an empty first line and "50% off" on the second. TipKey may hold at
		/// most as many keys as AllBtns has buttons.
		/// </summary>
		private void UpdateTips()
		{
			if (ISingleton<DataMgr>.Inst.StoreInfo != null)
			{
				for (int i = 0; i < TipKey.Count; i++)
				{
					List<string> tips = new List<string>();
					if (ISingleton<DataMgr>.Inst.StoreInfo.StoreEntryBtnHits.TryGetValue(TipKey[i], out tips))
					{
						bool HasTip = false;
						for (int j = 0; j < tips.Count; j++)
						{
							if (!string.IsNullOrEmpty(tips[j]))
							{
								HasTip = true;
								break;
							}
						}
						if (HasTip)
						{
							AllBtns[i].TipObj.SetActive(true);
							if (tips.Count >= 1)
							{
								AllBtns[i].TipText1.text = tips[0];
							}
							else
							{
								AllBtns[i].TipText1.text = string.Empty;
							}
							if (tips.Count >= 2)
							{
								AllBtns[i].TipText2.text = tips[1];
							}
							else
							{
								AllBtns[i].TipText2.text = string.Empty;
							}

							int TipState;
							if (ISingleton<DataMgr>.Inst.StoreInfo.StoreEntryBtnHitsState.TryGetValue(TipKey[i], out TipState))
							{
								// State 0 uses white text, shadows and the first background
								// sprite; state 1 uses black text, no shadows and the second; any
								// other or missing state keeps the previous styling.
								switch (TipState)
								{
									case 0:
										AllBtns[i].TipText1.color = Color.white;
										AllBtns[i].TipText2.color = Color.white;
										AllBtns[i].TipImg.sprite = TipBtnBG[0];

										for (int k = 0; k < AllBtns[i].TextShadow.Length; k++)
										{
											AllBtns[i].TextShadow[k].enabled = true;
										}
										break;
									case 1:
										AllBtns[i].TipText1.color = Color.black;
										AllBtns[i].TipText2.color = Color.black;
										AllBtns[i].TipImg.sprite = TipBtnBG[1];

										for (int k = 0; k < AllBtns[i].TextShadow.Length; k++)
										{
											AllBtns[i].TextShadow[k].enabled = false;
										}
										break;
								}
							}
						}
						else
						{
							AllBtns[i].TipObj.SetActive(false);
						}
					}
					else
					{
						AllBtns[i].TipObj.SetActive(false);
					}
				}
			}
		}

		/// <summary>
		/// Car, Exchange and Egg pass empty arrays, so checkIsStoreOpen loops zero times and their
		/// IsStoreOpen becomes false.
		/// </summary>
		void updateStoreStatus()
		{
			if (ISingleton<DataMgr>.Inst.StoreInfo != null)
			{
				ItemType[] types;
				types = new ItemType[0];
				setStoreBtnStatus(CarBtn, types);

				// 車手裝扮(服裝、座駕徽章、秘書皮膚、勝利演出)與 CD專輯
				types = new ItemType[] { ItemType.Clothing, ItemType.PhotoFrame, ItemType.SecretarySkin, ItemType.VictoryPerformance, ItemType.CDAlbum };
				setStoreBtnStatus(SpecialBtn, types);

				types = new ItemType[] { ItemType.VIP, ItemType.Buff, ItemType.Special };
				setStoreBtnStatus(PropsBtn, types);

				types = new ItemType[] { };
				setStoreBtnStatus(ExchangeBtn, types);

				types = new ItemType[] { ItemType.Diamond, ItemType.SdCoin };
				setStoreBtnStatus(DiamondBtn, types);

				types = new ItemType[] { };
				setStoreBtnStatus(EggBtn, types);
			}
		}



		void setStoreBtnStatus(StoreButton btn, ItemType[] itemTypes)
		{
				btn.IsStoreOpen = checkIsStoreOpen(itemTypes);
		}

		/// <summary>
		/// Returns true as soon as one type has a count above zero, and a type missing from the
		/// dictionary counts as closed; for example {Diamond: 0, SdCoin: 3} gives true at SdCoin.
		/// DataMgr.StoreInfo must be non-null.
		/// </summary>
		bool checkIsStoreOpen(params ItemType[] types)
		{
			bool isOpen = false;
			for (int i = 0; i < types.Length; i++)
			{
				isOpen = !ISingleton<DataMgr>.Inst.StoreInfo.TotalStoreItemCount.ContainsKey(types[i]) ? false : ISingleton<DataMgr>.Inst.StoreInfo.TotalStoreItemCount[types[i]] > 0;
				if (isOpen)
				{
					break;
				}
			}
			return isOpen;
		}

		/// <summary>
		/// Four independent fetches, each gated by its own DataTimer and sent on its own system
		/// instance, with results stored in DataMgr by their handlers.
		/// </summary>
		private void PreLoadData()
		{
			if (ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.Gacha).ShouldRefresh)
			{
				gachaSystem.OnGetGashaonMachinesResponse += OnGetGashaonMachinesResponse;
				gachaSystem.SendGetGashaonMachines();
			}

			if (ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.SaleDiamond).ShouldRefresh)
			{
				diamondStoreSystem.OnGetListResponse += onGetDiamondProductListResponse;
				diamondStoreSystem.SendGetList(ItemType.Diamond, ISingletonMonoDynamic<GameManager>.Inst.GetCashType(), new string[0]);
			}

			// The timer is found by name: "Sale" plus the enum's name, so ItemType.VIP gives
			// "SaleVIP", parsed into Data; Enum.Parse throws if no such Data member exists.
			if (ISingletonMono<DataTimerMgr>.Inst.GetDataTimer((Data)Enum.Parse(typeof(Data), "Sale" + ItemType.VIP)).ShouldRefresh)
			{
				PropStoreSystem.OnGetListResponse += onPreGetVIPResponse;
				PropStoreSystem.SendGetList(ItemType.VIP, ISingletonMonoDynamic<GameManager>.Inst.GetCashType(), new string[0]);
			}

			if (ISingletonMono<DataTimerMgr>.Inst.GetDataTimer((Data)Enum.Parse(typeof(Data), "Sale" + ItemType.Clothing)).ShouldRefresh)
			{
				SpecialStoreSystem.OnGetListResponse += onPreGetClothingListResponse;
				SpecialStoreSystem.SendGetList(ItemType.Clothing, ISingletonMonoDynamic<GameManager>.Inst.GetCashType(), new string[0]);
			}
		}

		/// <summary>
		/// On success, marks the gacha data fresh and stores the machine list in DataMgr.
		/// </summary>
		private void OnGetGashaonMachinesResponse(bool isSuccess, GachaInfo[] gachaInfos)
		{
			gachaSystem.OnGetGashaonMachinesResponse -= OnGetGashaonMachinesResponse;
			if (isSuccess)
			{
				ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.Gacha).ShouldRefresh = false;
				ISingleton<DataMgr>.Inst.GachaInfos = gachaInfos;
			}
		}

		private void onGetDiamondProductListResponse(bool isSuccess, List<ProductProfile> data)
		{
			diamondStoreSystem.OnGetListResponse -= onGetDiamondProductListResponse;
			if (isSuccess)
			{
				ISingleton<DataMgr>.Inst.DiamondProducts = data;
				ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.SaleDiamond).ShouldRefresh = false;
			}
		}

		/// <summary>
		/// On success, stores the list in DataMgr under the item type's name and clears the
		/// matching "Sale" timer.
		/// </summary>
		public virtual void onPreGetVIPResponse(bool isSuccess, List<ProductProfile> data)
		{
			PropStoreSystem.OnGetListResponse -= onPreGetVIPResponse;
			if (isSuccess)
			{
				ItemType itemType = ItemType.VIP;
				ISingleton<DataMgr>.Inst.SalingCarOutfitProductsSetData(itemType.ToString(), itemType, data);
				ISingletonMono<DataTimerMgr>.Inst.GetDataTimer((Data)System.Enum.Parse(typeof(Data), "Sale" + itemType)).ShouldRefresh = false;
			}
		}

		public virtual void onPreGetClothingListResponse(bool isSuccess, List<ProductProfile> data)
		{
			SpecialStoreSystem.OnGetListResponse -= onPreGetClothingListResponse;
			if (isSuccess)
			{
				ItemType itemType = ItemType.Clothing;
				ISingleton<DataMgr>.Inst.SalingCarOutfitProductsSetData(itemType.ToString(), itemType, data);
				ISingletonMono<DataTimerMgr>.Inst.GetDataTimer((Data)System.Enum.Parse(typeof(Data), "Sale" + itemType)).ShouldRefresh = false;
			}
		}

	}
}
