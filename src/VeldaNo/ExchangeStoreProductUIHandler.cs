/*
 * Runs a store screen where a row of item-type toggles switches between product panels, and lays
 * out the content for the screen's aspect ratio on Start. The window's show and hide events add
 * and remove every listener: before showing it hooks the toggle handlers, resets tweens, opens the
 * top bar and selects the first tab; after showing it adds tween and sound listeners, refreshes
 * remind hints and starts fetching product lists; before hiding it removes them all. Toggle index
 * i is paired with Panel[i], TweenPlayToggleGroup[i] and SoundPlayToggleGroup[i], so these arrays
 * must line up. Product lists are requested one type at a time, chaining through the response
 * handler.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using ValriZo;

namespace VeldaNo
{
	public class ExchangeStoreProductUIHandler : MonoBehaviour
	{
		[SerializeField]
		private WindowHandler window;
		[SerializeField]
		private Button closeBtn;
		private UnityEngine.Events.UnityAction onCloseAction;

		[SerializeField]
		private ScrollRect productTypeScroll;
		[SerializeField]
		private Transform productTypeScrollTrans;

		[SerializeField]
		private ToggleGroup toggleGroup;
		[SerializeField]
		private ItemTypeToggle[] allItemToggles;
		[SerializeField]
		private List<ArkTweenPlayer> TweenPlayToggleGroup;
		[SerializeField]
		private List<SoundPlayer> SoundPlayToggleGroup;
		private UnityEngine.Events.UnityAction<bool>[] onAllItemToggleActions;

		[SerializeField]
		private IBaseStoreUIHandler[] Panel;

		[SerializeField]
		private ScrollRect ProductScrollRect;

		/// <summary>
		/// init runs before the window events are subscribed, so the toggle closures exist before
		/// onShowBefore adds them as listeners.
		/// </summary>
		private void Awake()
		{
			init();
			window.OnShowBefore += onShowBefore;
			window.OnAfterShow += onAfterShow;
			window.OnHideBefore += onHideBefore;
			storeSystem = new StoreSystem();			
		}
		LobbyUIHandler lobbyUIHandler;
		private void Start()
		{		
			SetAccordingRatioModifyPanelSetting();
		}

		/// <summary>
		/// Starts at 0, so the first check always applies the layout for any real screen size.
		/// </summary>
		private float PreRatio;
		/// <summary>
		/// Height over width, times 10, for a 16:9 portrait screen: 17.78, which rounds to 18 in
		/// IsHightAspect.
		/// </summary>
		private const float _standardRatio = (16f / 9f) * 10f;
		[SerializeField]
		private ContentSizeFitter ContentSizeFitter;
		[SerializeField]
		private RectTransform ContentPanel;


		private void SetAccordingRatioModifyPanelSetting()
		{
			float _nowRatio = GetNowAspectRatio();

			if (PreRatio == _nowRatio)
				return;

			CorrectAspectUI();
			PreRatio = _nowRatio;
		}

		/// <summary>
		/// On tall screens the fitter is turned off and the zero size delta makes the content match
		/// its anchors; otherwise the fitter resizes the content to its preferred height.
		/// </summary>
		public void CorrectAspectUI()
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

		/// <summary>
		/// Both ratios are rounded before comparing: 1080x2340 portrait gives 21.67, which rounds
		/// to 22 and is tall; a 4:3 portrait screen gives 13.33, which rounds to 13 and is not;
		/// 1920x1080 landscape gives 5.6, which rounds to 6 and is not.
		/// </summary>
		public bool IsHightAspect()
		{
			bool _IsHightAspect = false;
			float _nowRatio = GetNowAspectRatio();
			if (Mathf.Round(_nowRatio) >= Mathf.Round(_standardRatio))
			{
				_IsHightAspect = true;
			}
			else
			{
				_IsHightAspect = false;
			}

			return _IsHightAspect;
		}

		public float GetNowAspectRatio()
		{
			return ((float)Screen.height / (float)Screen.width) * 10;
		}

		private void OnDestroy()
		{
			window.OnShowBefore -= onShowBefore;
			window.OnAfterShow -= onAfterShow;
            window.OnHideBefore -= onHideBefore;
		}

		/// <summary>
		/// Builds one toggle handler per toggle and caches the lobby handler, which onShowBefore
		/// and onHideBefore call without a null check.
		/// </summary>
		private void init()
		{
			onCloseAction = () =>
			{
				ValriZo.ISingletonMono<ArkUIMgr>.Inst.BackPreUI(true);
			};

			onAllItemToggleActions = new UnityEngine.Events.UnityAction<bool>[allItemToggles.Length];

			for (int i = 0; i < this.onAllItemToggleActions.Length; i++)
			{
				// Copies the loop variable so that each closure captures its own index rather than
				// the final value of i.
				int index = i;
				this.onAllItemToggleActions[index] = (isOn) =>
				{
					// While a toggle is on it can't be clicked, so only choosing another toggle in
					// the group turns it off.
					this.allItemToggles[index].ToggleRemind.Toggle.interactable = !isOn;
					SelectedSetItemUIHint();

					if (isOn)
					{
						this.allItemToggles[index].ToggleRemind.RemindUI.HideRemind();
						this.allItemToggles[index].Line.enabled = true;
						Panel[index].gameObject.SetActive(true);
						RectTransform rect = Panel[index].gameObject.GetComponent<RectTransform>();
						ProductScrollRect.content = rect;						
						// The panel becomes the scroll content at once, but its show logic runs
						// only after a 0.25 second delay.
						StartCoroutine(CR_OpenItemList(Panel[index], 0.25f));
					}
					else
					{
						this.allItemToggles[index].Line.enabled = false;
						Panel[index].OnHideEnter();
						Panel[index].gameObject.SetActive(false);
					}

				};
			}

			if (lobbyUIHandler == null)
			{
				var lobby = ISingletonMono<ArkUIMgr>.Inst.GetUIEntity(UI.Lobby);
				if (lobby != null)
				{
					lobbyUIHandler = lobby.GetComponent<LobbyUIHandler>();
				}
			}
			
		}

		/// <summary>
		/// After the delay, waits frame by frame until the panel is active; if it has been
		/// deactivated, this waits until it is active again.
		/// </summary>
		System.Collections.IEnumerator CR_OpenItemList(IBaseStoreUIHandler ibase, float time)
		{
			yield return new WaitForSeconds(time);
			while (!ibase.gameObject.activeSelf)
			{
				yield return null;
			}
			ibase.onShowEnter();
		}
		  

		private void onShowBefore()
		{
			// The listeners added here are removed in onHideBefore, so repeated show cycles don't
			// stack duplicate handlers.
			this.closeBtn.onClick.AddListener(this.onCloseAction);

			for (int i = 0; i < allItemToggles.Length; i++)
			{
				this.allItemToggles[i].ToggleRemind.Toggle.group = this.toggleGroup;
				this.allItemToggles[i].ToggleRemind.Toggle.onValueChanged.AddListener(this.onAllItemToggleActions[i]);
				this.TweenPlayToggleGroup[i].ResetViewToFrom();				
			}
			// Clears every toggle so that setFirstOpenItemStore's selection fires the toggle
			// handler and opens exactly that panel.
			this.toggleGroup.SetAllTogglesOff();

			lobbyUIHandler.OpenTopBar(true, true);
			updateItemStoreStatus();
			setFirstOpenItemStore(ISingletonMonoDynamic<GameManager>.Inst.StoreShortcut.IsSwitching);
        }

        private void onAfterShow()
        {
			// Tween and sound listeners are added only now, so the selection made in onShowBefore
			// plays neither.
			for (int i = 0; i < allItemToggles.Length; i++)
			{
				this.allItemToggles[i].ToggleRemind.Toggle.onValueChanged.AddListener(this.TweenPlayToggleGroup[i].Play);
				this.allItemToggles[i].ToggleRemind.Toggle.onValueChanged.AddListener(this.SoundPlayToggleGroup[i].Play);
			}
		
			SelectedSetItemUIHint();
			PreGetProductList();
		}

		private void onHideBefore()
        {
			this.closeBtn.onClick.RemoveListener(this.onCloseAction);
			// Turning the toggles off while their handlers are still attached runs the off branch,
			// which hides the open panel and calls its OnHideEnter.
			this.toggleGroup.SetAllTogglesOff();
			for (int i = 0; i < allItemToggles.Length; i++)
			{
				this.allItemToggles[i].ToggleRemind.Toggle.onValueChanged.RemoveListener(this.onAllItemToggleActions[i]);
				this.allItemToggles[i].ToggleRemind.Toggle.onValueChanged.RemoveListener(this.TweenPlayToggleGroup[i].Play);
				this.allItemToggles[i].ToggleRemind.Toggle.onValueChanged.RemoveListener(this.SoundPlayToggleGroup[i].Play);
			}
			lobbyUIHandler.OpenTopBar(false);
			ISingleton<AppCarMgr>.Inst.SwitchShowRoom(false);
		}

		protected StoreSystem storeSystem;
		private ItemType preGetItemType;
		private DataTimer preDataTimer;
		/// <summary>
		/// Sends at most one request per call: for the first toggle whose Line object is active in
		/// the hierarchy and whose timer asks for a refresh. The data enum name is built as "Sale"
		/// plus the item type, and Enum.Parse throws if no such member exists.
		/// </summary>
		private void PreGetProductList()
		{
			foreach (var item in allItemToggles)
			{
				if (item.Line.gameObject.activeInHierarchy)
				{
					preGetItemType = item.ItemType;
					preDataTimer = ISingletonMono<DataTimerMgr>.Inst.GetDataTimer((Data)System.Enum.Parse(typeof(Data), "Sale" + item.ItemType));
					if (preDataTimer.ShouldRefresh)
					{
						storeSystem.OnGetListResponse += onPreGetListResponse;
						storeSystem.SendGetList(item.ItemType, ISingletonMonoDynamic<GameManager>.Inst.GetCashType(), new string[] { ISingleton<DataMgr>.Inst.CurSelectingStoreCar });
						return;
					}
				}
			}
			
		}

		/// <summary>
		/// Unsubscribes first so each request is handled once. On success it stores the list,
		/// clears the timer flag so this type is skipped next time, and calls PreGetProductList
		/// again for the next type. On failure it logs a warning and the chain stops there.
		/// </summary>
		public virtual void onPreGetListResponse(bool isSuccess, List<ProductProfile> data)
		{
			storeSystem.OnGetListResponse -= onPreGetListResponse;
			if (isSuccess)
			{
				string itemtype_str = preGetItemType.ToString();
				ISingleton<DataMgr>.Inst.SalingCarOutfitProductsSetData(itemtype_str, preGetItemType, data);
				preDataTimer.ShouldRefresh = false;
				PreGetProductList();
			}
			else
			{
				Debug.LogWarning("取得 : " + preGetItemType + " 列表失敗");
			}
		}

		private void updateItemStoreStatus()
		{
			// Shows a toggle only when its type has an entry in TotalStoreItemCount; if there is
			// no store info yet, visibility is left unchanged.
			if (ISingleton<DataMgr>.Inst.StoreInfo != null)
			{		
				StoreInfo _storeInfo = ISingleton<DataMgr>.Inst.StoreInfo;
				for (int i = 0; i < allItemToggles.Length; i++)
				{
					if (_storeInfo.TotalStoreItemCount.ContainsKey(allItemToggles[i].ItemType))
					{
						allItemToggles[i].ToggleRemind.Toggle.gameObject.SetActive(true);
					}
					else
					{
						allItemToggles[i].ToggleRemind.Toggle.gameObject.SetActive(false);
					}
				}
			}
		}

		/// <summary>
		/// With a shortcut, returning from a switch selects FromType and clears that flag;
		/// otherwise it selects TargetType. If the target toggle is hidden, it falls back to the
		/// first visible one.
		/// </summary>
		private void setFirstOpenItemStore(bool shouldSwitchToTargetItemType)
		{
			if (shouldSwitchToTargetItemType == true)
			{
				ItemTypeToggle targetToggle;
				if (ISingletonMonoDynamic<GameManager>.Inst.StoreShortcut.IsNeedBackFromSwitching)
				{
					targetToggle = allItemToggles.Where(w => w.ItemType == ISingletonMonoDynamic<GameManager>.Inst.StoreShortcut.FromType).FirstOrDefault();
					ISingletonMonoDynamic<GameManager>.Inst.StoreShortcut.IsNeedBackFromSwitching = false;
				}
				else
				{
					targetToggle = allItemToggles.Where(w => w.ItemType == ISingletonMonoDynamic<GameManager>.Inst.StoreShortcut.TargetType).FirstOrDefault();
				}

				if (targetToggle.ToggleRemind.Toggle.gameObject.activeSelf)
                {
					targetToggle.ToggleRemind.Toggle.isOn = true;
					for (int i = 0; i < allItemToggles.Length; i++)
					{
						if (allItemToggles[i].ItemType == targetToggle.ItemType)
						{
							// Scrolls the tab strip to the chosen tab, for example index 0 gives
							// -330*1-232 = -562 and index 2 gives -1222.
							productTypeScrollTrans.localPosition = new Vector2(-330 * (i + 1) - 232, 0);
							TweenPlayToggleGroup[i].ResetViewToTo();
							break;
						}
					}
				}
				else
                {
					setFirstOpenItemStore(false);
				}
			}
			else
			{
				// Selects the first visible toggle and scrolls the tab strip back to its left
				// edge.
				for (int i = 0; i < allItemToggles.Length; i++)
				{
					if (allItemToggles[i].ToggleRemind.Toggle.gameObject.activeSelf)
					{
						allItemToggles[i].ToggleRemind.Toggle.isOn = true;
						TweenPlayToggleGroup[i].ResetViewToTo();
						break;
					}
				}
				this.productTypeScroll.horizontalNormalizedPosition = 0;
			}
		}
		
		/// <summary>
		/// A remind badge is shown only on toggles that are off. A logged hint from TabHintHandler
		/// takes priority; otherwise the store info's display flag decides.
		/// </summary>
		private void SelectedSetItemUIHint()
		{
			for (int i = 0; i < allItemToggles.Length; i++)
			{
				ItemTypeToggle itemTypeToggle = allItemToggles[i];
				bool hitBool = false;
				if (ISingleton<TabHintHandler>.Inst.GetTabHitLog(itemTypeToggle.ItemType, itemTypeToggle.ItemType.ToString(), out hitBool))
				{
					if (hitBool == true && itemTypeToggle.ToggleRemind.Toggle.isOn == false)
					{
						itemTypeToggle.ToggleRemind.RemindUI.ShowRemind();
					}
					else
					{
						itemTypeToggle.ToggleRemind.RemindUI.HideRemind();
					}
				}
				else if (ISingleton<DataMgr>.Inst.StoreInfo != null && ISingleton<DataMgr>.Inst.StoreInfo.GetHitDisplayIsItem(itemTypeToggle.ItemType) && itemTypeToggle.ToggleRemind.Toggle.isOn == false)
				{
					itemTypeToggle.ToggleRemind.RemindUI.ShowRemind();
				}
				else
				{
					itemTypeToggle.ToggleRemind.RemindUI.HideRemind();
				}
			}
		}
	}
}
