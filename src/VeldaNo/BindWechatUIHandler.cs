/*
 * Runs the window where the player picks which of two profiles, the local guest one or the one
 * returned for the WeChat account, ends up on the WeChat login. Button and toggle delegates are
 * built once in Start and attached only while the window is shown, between OnAfterShow and
 * OnHideBefore, so they are cached in fields for RemoveListener to match. Choosing a card plays
 * its tween forward and reveals confirm and cancel; confirming either relogs in with WeChat
 * directly or first rebinds the chosen ArkId. A successful login closes the window and raises
 * OnBindFinished. Both profiles and their car counts are read from DataMgr, where the checker
 * stored them.
 */
using System;
using System.Collections.Generic;
using Ark;
using ValriZo;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace VeldaNo
{
	public class BindWechatUIHandler : MonoBehaviour
	{
		[SerializeField]
		private WindowHandler window = null;
		[SerializeField]
		private SelectionInfo LocalPlayerProfileInfo = null;
		[SerializeField]
		private SelectionInfo WechatPlayerProfileInfo = null;
		[SerializeField]
		private Button selectBtn = null;
		[SerializeField]
		private Button confirmBtn = null;
		[SerializeField]
		private Button cancelBtn = null;
		[SerializeField]
		private Button closeBtn = null;

		/// <summary>
		/// Card last reported by a toggle change; FocusSelection and CancelFocus act on it.
		/// </summary>
		private SelectionInfo selectingInfo = null;
		private PlayerSystem playerSystem;

		private UnityAction onSelect;
		private UnityAction onConfirm;
		private UnityAction onCancel;
		private UnityAction onClose;
		private List<UnityAction<bool>> onToggleInfo = new List<UnityAction<bool>>();
		private UnityAction<bool> onToggleLocalInfo;
		private UnityAction<bool> onToggleWechatInfo;

		/// <summary>
		/// ArkId of the profile picked in FocusSelection; empty when that profile is null, and
		/// cleared whenever the window hides.
		/// </summary>
		private string bindTargetId;
		private PlayerProfile bindTargetPlayerProfile;

		/// <summary>
		/// Overlay ids for the rebind and login steps; each handler hides the whole list.
		/// </summary>
		private List<int> waitingIDs = new List<int>();

		public event Action OnBindFinished = null;

		private void Awake()
		{
			// Created here and cleared in OnDestroy, so its callbacks last only as long as this
			// component.
			playerSystem = new PlayerSystem();
		}

		private void Start()
		{
			// init runs first so the cached delegates exist before any show event attaches them.
			init();

			window.OnShowBefore += onShowBefore;
			window.OnAfterShow += onAfterShow;
			window.OnHideBefore += onHideBefore;
		}

		private void OnDestroy()
		{
			window.OnShowBefore -= onShowBefore;
			window.OnAfterShow -= onAfterShow;
			window.OnHideBefore -= onHideBefore;

			playerSystem.ClearAllCallback();
			playerSystem = null;
		}

		public void FocusSelection()
		{
			// Uses whichever card was toggled last; if neither toggle has fired, selectingInfo is
			// null and nothing happens.
			if (selectingInfo == null)
			{
				return;
			}
			// Hides the other card and records the profile to bind. For example, choosing the
			// WeChat card sets bindTargetId to the WeChat ArkId, which ConfirmBind then treats as
			// a plain relogin.
			if (selectingInfo == LocalPlayerProfileInfo)
			{
				WechatPlayerProfileInfo.BindInfoUI.gameObject.SetActive(false);
				bindTargetPlayerProfile = ISingleton<DataMgr>.Inst.PlayerProfile;
			}
			if (selectingInfo == WechatPlayerProfileInfo)
			{
				LocalPlayerProfileInfo.BindInfoUI.gameObject.SetActive(false);
				bindTargetPlayerProfile = ISingleton<DataMgr>.Inst.PlayerProfileOfWechat;
			}
			bindTargetId = (bindTargetPlayerProfile != null) ?
				bindTargetPlayerProfile.ArkId :
				string.Empty;

			// Stored on the card so the same delegate instance can be removed from the tween once
			// it fires; confirm and cancel appear only after the card finishes moving.
			selectingInfo.OnFinished = () =>
			{
				confirmBtn.gameObject.SetActive(true);
				cancelBtn.gameObject.SetActive(true);

				selectingInfo.Tween.RemoveOnFinished(selectingInfo.OnFinished);
			};
			selectingInfo.Tween.SetOnFinished(selectingInfo.OnFinished);
			selectingInfo.Tween.PlayForward();

			selectBtn.gameObject.SetActive(false);
		}

		public void ConfirmBind()
		{
			// Keeping the WeChat profile sends no rebind and only logs in again; choosing the
			// guest profile sends its ArkId to SendRebind, and onRebindResponse logs in
			// afterwards.
			if (bindTargetId == ISingleton<DataMgr>.Inst.PlayerProfileOfWechat.ArkId)
			{
				ISingleton<LobbyClient>.Inst.OnLogin += onLogin;
				ISingleton<LobbyClient>.Inst.ReLogin(
					LandeTo.LoginType.WeChat,
					10f
				);
				waitingIDs.Add(
					ISingletonMonoDynamic<WaitingUIHandler>.Inst.Show(
						"重新微信登入",
						ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.LoginWaitingUIDuration
					)
				);
			}
			else
			{
				playerSystem.OnRebindResponse += onRebindResponse;
				playerSystem.SendRebind(
					bindTargetId,
					ISingleton<LobbyClient>.Inst.WechatData.UserId,
					"wechat",
					ISingleton<LobbyClient>.Inst.WechatData.AccessToken
				);

				waitingIDs.Add(
					ISingletonMonoDynamic<WaitingUIHandler>.Inst.Show(
						"綁定微信",
						ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.SendCmdWaitingUIDuration
					)
				);
			}
		}

		public void CancelFocus()
		{
			confirmBtn.gameObject.SetActive(false);
			cancelBtn.gameObject.SetActive(false);

			// After the reverse tween, every card other than the focused one is shown again, then
			// the select button, restoring the layout from before FocusSelection.
			selectingInfo.OnFinished = () =>
			{
				if (selectingInfo != LocalPlayerProfileInfo)
				{
					LocalPlayerProfileInfo.BindInfoUI.gameObject.SetActive(true);
				}
				if (selectingInfo != WechatPlayerProfileInfo)
				{
					WechatPlayerProfileInfo.BindInfoUI.gameObject.SetActive(true);
				}

				selectBtn.gameObject.SetActive(true);

				selectingInfo.Tween.RemoveOnFinished(selectingInfo.OnFinished);
			};
			selectingInfo.Tween.SetOnFinished(selectingInfo.OnFinished);
			selectingInfo.Tween.PlayReverse();
		}

		private void init()
		{
			onSelect = () =>
			{
				FocusSelection();
			};
			onConfirm = () =>
			{
				ConfirmBind();
			};
			onCancel = () =>
			{
				CancelFocus();
			};
			onClose = () =>
			{
				ISingletonMono<ArkUIMgr>.Inst.BackPreUI();
			};
			// isOn is ignored, so a toggle turning off also sets the selection; whichever toggle
			// changed last wins.
			onToggleLocalInfo = (isOn) =>
			{
				selectingInfo = LocalPlayerProfileInfo;
			};
			onToggleWechatInfo = (isOn) =>
			{
				selectingInfo = WechatPlayerProfileInfo;
			};
		}

		private void onShowBefore()
		{
			// Each opening starts unselected: only the select button visible, both tweens at their
			// start, both cards shown.
			confirmBtn.gameObject.SetActive(false);
			cancelBtn.gameObject.SetActive(false);
			selectBtn.gameObject.SetActive(true);

			LocalPlayerProfileInfo.Tween.ResetViewToFrom();
			WechatPlayerProfileInfo.Tween.ResetViewToFrom();

			LocalPlayerProfileInfo.BindInfoUI.gameObject.SetActive(true);
			WechatPlayerProfileInfo.BindInfoUI.gameObject.SetActive(true);

			var localPlayerProfile = ISingleton<DataMgr>.Inst.PlayerProfile;
			// A missing local profile becomes an empty one, whose empty ArkId skips the car lookup
			// and leaves an empty car list.
			if (localPlayerProfile == null)
			{
				localPlayerProfile = new PlayerProfile();
			}
			var localCarsProfile = new Dictionary<string, int>();
			if (
				(!string.IsNullOrEmpty(localPlayerProfile.ArkId)) &&
				ISingleton<DataMgr>.Inst.BindingCarsProfile.ContainsKey(localPlayerProfile.ArkId)
			)
			{
				localCarsProfile = ISingleton<DataMgr>.Inst.BindingCarsProfile[localPlayerProfile.ArkId];
			}
			// The local card's name gets a guest suffix so the two cards can be told apart.
			LocalPlayerProfileInfo.BindInfoUI.RefreshUI(
				localPlayerProfile,
				localPlayerProfile.raw_name + "(Guest)",
				localCarsProfile
			);

			// Read directly because the checker stores a non-null WeChat profile before opening
			// this window.
			var wechatPlayerProfile = ISingleton<DataMgr>.Inst.PlayerProfileOfWechat;
			var wechatCarsProfile = new Dictionary<string, int>();
			if (
				(!string.IsNullOrEmpty(wechatPlayerProfile.ArkId)) &&
				ISingleton<DataMgr>.Inst.BindingCarsProfile.ContainsKey(wechatPlayerProfile.ArkId)
			)
			{
				wechatCarsProfile = ISingleton<DataMgr>.Inst.BindingCarsProfile[wechatPlayerProfile.ArkId];
			}
			WechatPlayerProfileInfo.BindInfoUI.RefreshUI(
				wechatPlayerProfile,
				wechatPlayerProfile.raw_name,
				wechatCarsProfile
			);
		}

		private void onAfterShow()
		{
			// These same cached delegates are passed to RemoveListener in onHideBefore, so nothing
			// stays attached after the window hides.
			selectBtn.onClick.AddListener(onSelect);
			confirmBtn.onClick.AddListener(onConfirm);
			cancelBtn.onClick.AddListener(onCancel);
			closeBtn.onClick.AddListener(onClose);

			LocalPlayerProfileInfo.Toggle.onValueChanged.AddListener(onToggleLocalInfo);
			WechatPlayerProfileInfo.Toggle.onValueChanged.AddListener(onToggleWechatInfo);
		}

		private void onHideBefore()
		{
			selectBtn.onClick.RemoveListener(onSelect);
			confirmBtn.onClick.RemoveListener(onConfirm);
			cancelBtn.onClick.RemoveListener(onCancel);
			closeBtn.onClick.RemoveListener(onClose);

			LocalPlayerProfileInfo.Toggle.onValueChanged.RemoveListener(onToggleLocalInfo);
			WechatPlayerProfileInfo.Toggle.onValueChanged.RemoveListener(onToggleWechatInfo);

			// The chosen ArkId does not carry over to the next opening.
			bindTargetId = string.Empty;
		}

		private void onRebindResponse(bool isSuccess)
		{
			playerSystem.OnRebindResponse -= onRebindResponse;
			// The rebind overlay is hidden before either branch; on failure, confirming the popup
			// closes the window.
			ISingletonMonoDynamic<WaitingUIHandler>.Inst.Hide(waitingIDs);

			if (isSuccess)
			{
				ISingleton<LobbyClient>.Inst.OnLogin += onLogin;
				ISingleton<LobbyClient>.Inst.ReLogin(
					LandeTo.LoginType.WeChat,
					10f
				);
				waitingIDs.Add(
					ISingletonMonoDynamic<WaitingUIHandler>.Inst.Show(
						"重新微信登入",
						ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.LoginWaitingUIDuration
					)
				);
			}
			else
			{
				ISingletonMono<PopMsgUIHandler>.Inst.Show(
					PopMsgUIHandler.PopType.ConfirmMsg,
					ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText(((int)LocalMSG.AccountBindError).ToString()),
					() => { ISingletonMono<ArkUIMgr>.Inst.Hide(UI.BindWechat); }
				);
			}
		}

		private void onLogin(bool isSuccess, LandeTo.ResultStatus status)
		{
			ISingleton<LobbyClient>.Inst.OnLogin -= onLogin;
			ISingletonMonoDynamic<WaitingUIHandler>.Inst.Hide(waitingIDs);

			// The window closes whether or not the login worked; only the popup text differs.
			ISingletonMono<ArkUIMgr>.Inst.Hide(UI.BindWechat);

			if (isSuccess)
			{
				ISingletonMonoDynamic<GameManager>.Inst.LoginType = LandeTo.LoginType.WeChat;

				ISingletonMono<PopMsgUIHandler>.Inst.Show(
					PopMsgUIHandler.PopType.ConfirmMsg,
					ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText(((int)LocalMSG.AccountBindFinish).ToString())
				);
				// Listeners run after the finish popup has been shown.
				OnBindFinished?.Invoke();
			}
			else
			{
				ISingletonMono<PopMsgUIHandler>.Inst.Show(
					PopMsgUIHandler.PopType.ConfirmMsg,
					ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText(((int)LocalMSG.AccountBindError).ToString())
				);
			}
		}

		[Serializable]
		public class SelectionInfo
		{
			/// <summary>
			/// One card's serialized parts: its info view, selection toggle and the position tween
			/// that focus and cancel play; OnFinished holds whichever tween callback was last set.
			/// </summary>
			public BindInfoUIHandler BindInfoUI;
			public Toggle Toggle;
			public ArkPositionTween Tween;
			public UnityAction OnFinished;
			public System.Object Data;
		}
	}
}
