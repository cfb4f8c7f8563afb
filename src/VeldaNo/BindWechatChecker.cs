/*
 * Drives a WeChat account check as a chain of asynchronous requests, each callback starting the
 * next: player profile, then WeChat data, then the WeChat bind status. From that status it does
 * one of four things: binds a new WeChat account, rebinds the guest account onto the WeChat user,
 * opens the chooser window when both profiles exist, or just logs in again with WeChat. Each
 * handler unsubscribes itself on entry, so it runs once per request, and each step's waiting
 * overlay id is kept so the matching callback can hide it. A successful WeChat login raises
 * OnLoginAfterBind.
 */
using System;
using System.Collections.Generic;
using Ark;
using ValriZo;
using UnityEngine;
using UnityEngine.Events;

namespace VeldaNo
{
	public class BindWechatChecker
	{
		/// <summary>
		/// Set true just before the WeChat data request and back to false at the end of its
		/// callback, whatever the status; being static, it is shared by every checker instance.
		/// </summary>
		public static bool IsOpenWechatActivity = false;

		/// <summary>
		/// Waiting overlay ids, one per request stage, so each response handler hides exactly the
		/// overlay its own request opened.
		/// </summary>
		private int getPlayerProfileWaitingID;
		private int getWechatDataWaitingID;
		private int getWechatBindStatusWaitingID;
		private int getWechatBindWaitingID;
		private int getWechatReBindWaitingID;
		/// <summary>
		/// Login overlays collect in a list because a failed login can be retried from its popup;
		/// onLogin hides every id in it at once.
		/// </summary>
		private List<int> waitingIDList = new List<int>();

		/// <summary>
		/// Each checker owns its PlayerSystem; the handlers below attach to and detach from its
		/// response events.
		/// </summary>
		private PlayerSystem playerSystem = new PlayerSystem();

		public event Action OnLoginAfterBind = null;

		public BindWechatChecker()
		{
		}

		/// <summary>
		/// Finalizer clears any callbacks still registered on the PlayerSystem; it runs only when
		/// the garbage collector reclaims the checker.
		/// </summary>
		~BindWechatChecker()
		{
			playerSystem.ClearAllCallback();
			playerSystem = null;
		}

		/// <summary>
		/// Starts the chain; the handler is attached before the request is sent.
		/// </summary>
		public void CheckWechatStatus()
		{
			getPlayerProfileWaitingID = ISingletonMonoDynamic<WaitingUIHandler>.Inst.Show(
				"獲取玩家資料",
				ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.SendCmdWaitingUIDuration
			);
			playerSystem.OnGetPlayerProfileResponse
				+= onGetPlayerProfileResponse;
			playerSystem.SendGetPlayerProfile();
		}

		private void onGetPlayerProfileResponse(
			bool isSuccess, bool isActivated, PlayerProfile playerProfile
		)
		{
			playerSystem.OnGetPlayerProfileResponse
				-= onGetPlayerProfileResponse;

			// On failure the chain stops with no popup, and only the profile overlay is hidden.
			if (isSuccess)
			{
				getWechatDataWaitingID = ISingletonMonoDynamic<WaitingUIHandler>.Inst.Show(
					"獲取微信資料",
					ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.SendCmdWaitingUIDuration
				);

				IsOpenWechatActivity = true;

				// The callback may run after this method returns, so the data overlay is hidden
				// inside it rather than alongside the profile overlay below.
				ISingleton<LobbyClient>.Inst.LandeTo.GetWeChatData(
					(
						string arkType,
						LandeTo.ResultStatus status,
						JSON arkData,
						string sn,
						ArkConnModule connModule,
						JSON extraLocalData
					) =>
					{
						if (status == LandeTo.ResultStatus.OK)
						{
							getWechatBindStatusWaitingID = ISingletonMonoDynamic<WaitingUIHandler>.Inst.Show(
								"獲取微信綁定狀態",
								ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.SendCmdWaitingUIDuration
							);

							playerSystem.OnGetWeChatBindStatusResponse
								+= onGetWeChatBindStatusResponse;
							// Reads the user id and access token from LobbyClient.WechatData once
							// the data request has reported OK.
							playerSystem.SendGetWeChatBindStatus(
								ISingleton<LobbyClient>.Inst.WechatData.UserId,
								ISingleton<LobbyClient>.Inst.WechatData.AccessToken
							);
						}
						else if (status == LandeTo.ResultStatus.ThirdPartyError)
						{
							ISingletonMono<PopMsgUIHandler>.Inst.Show(
								PopMsgUIHandler.PopType.NoBtnMsg,
								ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText(((int)LocalMSG.WechatToAppAccessError).ToString())
							);
						}
						else if (status == LandeTo.ResultStatus.ThirdPartyCancel)
						{
							ISingletonMono<PopMsgUIHandler>.Inst.Show(
								PopMsgUIHandler.PopType.NoBtnMsg,
								ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText(((int)LocalMSG.WechatToAppAccessCancel).ToString())
							);
						}
						else
						{
							// Any other status is formatted into the permission message, so the
							// status value itself is shown.
							ISingletonMono<PopMsgUIHandler>.Inst.Show(
								PopMsgUIHandler.PopType.NoBtnMsg,
								string.Format(ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText(((int)LocalMSG.WechatToAppPermissionError).ToString()), status)
							);
						}

						ISingletonMonoDynamic<WaitingUIHandler>.Inst.Hide(getWechatDataWaitingID);
						IsOpenWechatActivity = false;
					},
					ISingletonMonoDynamic<GameManager>.Inst.LobbyConfig.ServerURL
				);
			}

			ISingletonMonoDynamic<WaitingUIHandler>.Inst.Hide(getPlayerProfileWaitingID);
		}

		private void onGetWeChatBindStatusResponse(
			bool isSuccess,
			bool isBinded,
			PlayerProfile playerProfileOfWechat,
			Dictionary<string, Dictionary<string, int>> carsProfile
		)
		{
			playerSystem.OnGetWeChatBindStatusResponse
				-= onGetWeChatBindStatusResponse;

			if (isSuccess)
			{
				// Bound account: with a local profile and a returned WeChat profile the chooser
				// opens; with no WeChat profile returned the local ArkId is rebound; with no local
				// profile it simply relogs in with WeChat.
				if (isBinded)
				{
					if (ISingleton<DataMgr>.Inst.PlayerProfile != null)
					{
						if (playerProfileOfWechat != null)
						{
							// The chooser reads the WeChat profile and the car counts from here, the
							// latter keyed by each profile's ArkId.
							ISingleton<DataMgr>.Inst.PlayerProfileOfWechat = playerProfileOfWechat;
							ISingleton<DataMgr>.Inst.BindingCarsProfile = carsProfile;
							ISingletonMono<ArkUIMgr>.Inst.Show(
								UI.BindWechat,
								ISingletonMono<ArkUIMgr>.Inst.CurUIName
							);
						}
						else
						{
							getWechatReBindWaitingID = ISingletonMonoDynamic<WaitingUIHandler>.Inst.Show(
								"將訪客帳號的車手資料給微信",
								ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.SendCmdWaitingUIDuration
							);
							playerSystem.OnRebindResponse
								+= onRebindResponse;
							// onRebindResponse logs in again once this rebind succeeds.
							playerSystem.SendRebind(
								ISingleton<DataMgr>.Inst.PlayerProfile.ArkId,
								ISingleton<LobbyClient>.Inst.WechatData.UserId,
								"wechat",
								ISingleton<LobbyClient>.Inst.WechatData.AccessToken
							);
						}
					}
					else
					{
						ISingleton<LobbyClient>.Inst.OnLogin
							+= onLogin;
						ISingleton<LobbyClient>.Inst.ReLogin(
							LandeTo.LoginType.WeChat,
							10f
						);
					}
				}
				else
				{
					getWechatBindWaitingID = ISingletonMonoDynamic<WaitingUIHandler>.Inst.Show(
						"綁定微信",
						ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.SendCmdWaitingUIDuration
					);
					ISingleton<LobbyClient>.Inst.OnBindResponse
						+= onBindResponse;
					// Not yet bound, so LobbyClient performs the bind and onBindResponse handles
					// the result.
					ISingleton<LobbyClient>.Inst.Bind(LandeTo.BindType.WeChat);
				}
			}

			ISingletonMonoDynamic<WaitingUIHandler>.Inst.Hide(getWechatBindStatusWaitingID);
		}

		private void onBindResponse(bool isSuccess)
		{
			ISingleton<LobbyClient>.Inst.OnBindResponse
				-= onBindResponse;

			if (isSuccess)
			{
				// LoginType is set first because ReLogin reads it back on the next line.
				ISingletonMonoDynamic<GameManager>.Inst.LoginType = LandeTo.LoginType.WeChat;
				ISingleton<LobbyClient>.Inst.OnLogin
					+= onLogin;
				ISingleton<LobbyClient>.Inst.ReLogin(
					ISingletonMonoDynamic<GameManager>.Inst.LoginType,
					10f
				);
			}
			else
			{
				ISingletonMono<PopMsgUIHandler>.Inst.Show(
					PopMsgUIHandler.PopType.NoBtnMsg,
					ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText(((int)LocalMSG.AccountBindError).ToString())
				);
			}

			ISingletonMonoDynamic<WaitingUIHandler>.Inst.Hide(getWechatBindWaitingID);
		}

		private void onRebindResponse(bool isSuccess)
		{
			playerSystem.OnRebindResponse -= onRebindResponse;

			if (isSuccess)
			{
				// Added to the list rather than a field so onLogin hides it together with any
				// retry overlays.
				waitingIDList.Add(ISingletonMonoDynamic<WaitingUIHandler>.Inst.Show(
					"綁定微信後的連線登入",
					ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.LoginWaitingUIDuration
				));
				ISingleton<LobbyClient>.Inst.OnLogin += onLogin;
				ISingleton<LobbyClient>.Inst.ReLogin(
					LandeTo.LoginType.WeChat,
					10f
				);
			}
			else
			{
				ISingletonMono<PopMsgUIHandler>.Inst.Show(
					PopMsgUIHandler.PopType.NoBtnMsg,
					ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText(((int)LocalMSG.AccountBindError).ToString())
				);
			}

			ISingletonMonoDynamic<WaitingUIHandler>.Inst.Hide(getWechatReBindWaitingID);
		}

		private void onLogin(bool isSuccess, LandeTo.ResultStatus status)
		{
			ISingleton<LobbyClient>.Inst.OnLogin -= onLogin;
			ISingletonMonoDynamic<WaitingUIHandler>.Inst.Hide(waitingIDList);

			if (isSuccess)
			{
				ISingletonMonoDynamic<GameManager>.Inst.LoginType = LandeTo.LoginType.WeChat;

				OnLoginAfterBind?.Invoke();
			}
			else
			{
				ISingletonMono<PopMsgUIHandler>.Inst.Show(
					PopMsgUIHandler.PopType.ConfirmMsg,
					ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText(((int)LocalMSG.LoginServerError).ToString()),
					() =>
					{
						// The retry re-attaches onLogin, which detached itself on entry, and uses
						// Login with the configured LoginTimeout instead of ReLogin with 10
						// seconds.
						ISingleton<LobbyClient>.Inst.OnLogin += onLogin;
						ISingleton<LobbyClient>.Inst.Login(
							LandeTo.LoginType.WeChat,
							ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.LoginTimeout
						);
						waitingIDList.Add(
							ISingletonMonoDynamic<WaitingUIHandler>.Inst.Show(
								"連線登入",
								ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.LoginWaitingUIDuration
							)
						);
					}
				);
			}
		}
	}
}
