/*
 * Base for per-system HTTP command senders built on an Ark.LandeTo client. A subclass registers a
 * handler per command name in init, then calls sendCmd or sendDrtCmd. Each send gets a key made
 * from the command name plus a static counter, and its payload and retry count stay stored under
 * that key until a callback reaches a final outcome. The callbacks pass successful data to the
 * registered handler, resend through a coroutine while the retry budget lasts, and otherwise raise
 * OnError. Only the sendCmd path reports sends and outcomes to CmdHandler.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ValriZo
{
	public abstract class IBaseHttpSystem
	{
		public string CmdId { get; private set; }

		private Ark.LandeTo arkHttpClient;
		/// <summary>
		/// Rebuilt on every send and retry; each send hands its own new instance to the client, and
		/// the callbacks read their parameter of the same name, not this field.
		/// </summary>
		private JSON extraLocalData;
		private int retryTime;
		private float timeout;

		//定義發送時的預設參數,如果有指定的話會以指定參數為主
		protected abstract void init ();

		//指令資料包容器
		private JSON defaultCmdData = new JSON ();
		//指令回調容器
		private Dictionary<string, System.Action<JSON>> packetCallBackDic = new Dictionary<string, System.Action<JSON>> ();

		//紀錄透過一般流程發送指令的次數(這邊儲存的KEY為CmdName+packetSn所組成的)
		//處理過Drt則Remove,目的是為了讓送出去的每個封包都有自己專屬的次數
		private Dictionary<string, Dictionary<string, int>> packetRetryTimesDic = new Dictionary<string, Dictionary<string, int>> ();
		//紀錄透過一般流程發送指令的JSON資料(這邊儲存的KEY是指令的編號packetSn)
		//處理過Drt則Remove
		private Dictionary<string, JSON> sentPacketJsonDic = new Dictionary<string, JSON> ();
		//紀錄透過Drt流程發送指令的次數(這邊儲存的KEY為CmdName+packetSn所組成的)
		//處理過Drt則Remove,目的是為了讓送出去的每個封包都有自己專屬的次數
		private Dictionary<string, Dictionary<string, int>> drtPacketRetryTimesDic = new Dictionary<string, Dictionary<string, int>> ();
		//紀錄透過Drt流程發送指令的JSON資料(這邊儲存的KEY是指令的編號packetSn)
		//處理過Drt則Remove
		private Dictionary<string, JSON> drtSentPacketJsonDic = new Dictionary<string, JSON> ();

		//紀錄是否關閉重送
		private bool isCanSendRetry = true; //確定開啟遊戲場時允許重送
		//定義錯誤訊息回傳
		public event System.Action<Ark.LandeTo.ResultStatus, string, string> OnError;

		/// <summary>
		/// init is called from the base constructor, so a subclass's init runs before that
		/// subclass's own constructor body and must not rely on values the body assigns.
		/// </summary>
		public IBaseHttpSystem (Ark.LandeTo client, string cmdId, int retryTime, float timeout)
		{
			//記錄傳進來的實體
			arkHttpClient = client;
			//紀錄CmdId
			CmdId = cmdId;
			//紀錄封包自動重送次數
			this.retryTime = retryTime;
			//紀錄各系統的發送逾時時間
			this.timeout = timeout;
			//開啟重送
			isCanSendRetry = true;
			//調用各系統HTTP的初始化
			init ();
		}

		/// <summary>
		/// Clears the flag only when the object is finalized; the callbacks start a retry only
		/// while it is true.
		/// </summary>
		~IBaseHttpSystem ()
		{
			//關閉重送
			isCanSendRetry = false;
		}

		/// <summary>
		/// 確認是否正在等候回應紀錄
		/// </summary>
		/// <returns><c>true</c>, if wait for response was ised, <c>false</c> otherwise.</returns>
		public bool IsWaitForResponse ()
		{
			// True while any packet from either path is still stored, that is, it has neither
			// succeeded nor given up.
			if (sentPacketJsonDic.Count > 0 || drtSentPacketJsonDic.Count > 0)
				return true;
			return false;
		}

		/// <summary>
		/// 註冊對封包做回應
		/// </summary>
		/// <param name="cmdName">Command name.</param>
		/// <param name="callBack">Call back.</param>
		protected void registerOnMsg (string cmdName, System.Action<JSON> callBack)
		{
			//不管有沒有註冊過一律妥善處理
			packetCallBackDic [cmdName] = callBack;
			// Re-registering a name replaces both counter maps with empty ones, discarding the
			// counts of that name's packets still in flight; the send methods need these entries
			// to exist before they add a counter.
			packetRetryTimesDic [cmdName] = new Dictionary<string, int> ();
			drtPacketRetryTimesDic [cmdName] = new Dictionary<string, int> ();
		}

		/// <summary>
		/// Normal send: stamps a request id, stores the payload and a zero retry count under a
		/// fresh key, sends, then tells CmdHandler the key is pending.
		/// </summary>
		protected void sendCmd (string cmdName, JSON cmdData = null)
		{
			//如果網路沒開就不讓送
			if (Application.internetReachability == NetworkReachability.NotReachable) {
				Debug.Log ("沒有網路");
				//定義錯誤訊息回傳
				if (OnError != null)
					OnError (Ark.LandeTo.ResultStatus.NetworkError, CmdId, cmdName);	
				return;
			}
        
			//如果沒有訂義預設帶入值
			if (cmdData == null)
				cmdData = new JSON ();
			// A missing payload becomes a new JSON on each call, unlike sendDrtCmd, which falls
			// back to one shared default object.
			cmdData ["request_id"] = ISingleton<VeldaNo.LobbyClient>.Inst.GetRequestID (cmdName);
			//設定內部校正資料
			extraLocalData = new JSON ();
			extraLocalData.fields ["cmdId"] = CmdId;
			extraLocalData.fields ["cmdName"] = cmdName;
			//塞進retryDic
			string flowIndex = cmdName + (flowCount++);
			// Key example: cmdName "bet" with flowCount 7 gives "bet7" and leaves flowCount at 8.
			packetRetryTimesDic [cmdName].Add (flowIndex, 0);
			//塞進SentPacket
			sentPacketJsonDic [flowIndex] = cmdData;

			//發送
			arkHttpClient.SendCmd (CmdId, cmdName, cmdData, cmdCallback, flowIndex, timeout, extraLocalData);

			Debug.Log ("[Http][Send][" + CmdId + "][" + cmdName + "]: " + cmdData.serialized);

			ISingleton<CmdHandler>.Inst.SendCmd(flowIndex);
		}

		/// <summary>
		/// Same flow as sendCmd but through SendDrtCmd and the Drt maps, with no request id and no
		/// CmdHandler notice; without a payload, every Drt send of this instance passes the same
		/// defaultCmdData object.
		/// </summary>
		protected void sendDrtCmd (string cmdName, JSON cmdData = null)
		{
			//如果網路沒開就不讓送
			if (Application.internetReachability == NetworkReachability.NotReachable) {
				//定義錯誤訊息回傳
				if (OnError != null)
					OnError (Ark.LandeTo.ResultStatus.NetworkError, CmdId, cmdName);	
				return;
			}
        
			//如果沒有訂義預設帶入值
			if (cmdData == null)
				cmdData = defaultCmdData;
			//設定內部校正資料
			extraLocalData = new JSON ();
			extraLocalData.fields ["cmdId"] = CmdId;
			extraLocalData.fields ["cmdName"] = cmdName;
			//塞進retryDic
			string flowIndex = cmdName + (flowCount++);
			drtPacketRetryTimesDic [cmdName].Add (flowIndex, 0);
			//塞進SentPacket
			drtSentPacketJsonDic [flowIndex] = cmdData;

			//發送
			arkHttpClient.SendDrtCmd (CmdId, cmdName, cmdData, drtCmdCallback, flowIndex, timeout, extraLocalData);

			Debug.Log ("[Http][SendDrt][" + CmdId + "][" + cmdName + "]: " + cmdData.serialized);
		}

		//=========================================================  以下為回調  =========================================================
		//普通指令回調
		private void cmdCallback (string arkType, Ark.LandeTo.ResultStatus status, JSON arkData, string sn, Ark.ArkConnModule connModule, JSON extraLocalData)
		{
			// The command name comes from the data attached at send time, not from the response.
			string extraCmdName = extraLocalData.ToString ("cmdName");

			//有收到訊息則繼續判定回應狀態
			if (status == Ark.LandeTo.ResultStatus.Ok)
			{
				JSON errorJson = arkData.ToJSON("error");
				// Only an Ok response is inspected for an error object; other statuses fall
				// through to the retry branches below.
				if (errorJson != null)
				{
					string code = errorJson.ToString("code");

					// An error code whose last two characters are '9' and '2', e.g. "1092",
					// triggers a delayed resend under the same key; the records stay in place, the
					// handler is not called and CmdHandler is not told.
					if (!string.IsNullOrEmpty(code) && code.Length >= 2 && code[code.Length - 2] == '9' && code[code.Length - 1] == '2')
					{
						//當封包遺失時，稍後重新送出該封包。
						QueryServerResendCmd(extraCmdName, sn);
						// Returning here keeps the packet counted by IsWaitForResponse until the
						// callback for the resend settles it.
						return;
					}
				}

				//確認封包仍在等候回應中才移除紀錄。
				if (packetRetryTimesDic[extraCmdName].ContainsKey(sn)) { 
					//處理完回拿取消送包監測
					packetRetryTimesDic[extraCmdName].Remove(sn);
					//解訂重送機制
					sentPacketJsonDic.Remove(sn);
				}

				// Records are removed before the handler runs, so a handler that sends the same
				// command again starts a fresh entry.
				Debug.Log ("[Http][OnMsg][" + CmdId + "][" + extraCmdName + "]: " + arkData.serialized);

				//指令回傳
				if (packetCallBackDic.ContainsKey (extraCmdName))
					packetCallBackDic [extraCmdName] (arkData);
				else
					Debug.LogWarning ("尚未註冊該CmdName的解析CallBack，故該數據不處理");

                //對EventSystem註記有回應，重置超時機制。
                ISingleton<CmdHandler>.Inst.OnCmdCallback(true, sn);
			}
			//網路是通暢的但會先判斷解密有沒有問題
			else if (status == Ark.LandeTo.ResultStatus.InvalidToken || packetRetryTimesDic [extraCmdName] [sn] >= retryTime)
			{
				//處理完回拿取消送包監測
				packetRetryTimesDic [extraCmdName].Remove (sn);
				//解訂重送機制
				sentPacketJsonDic.Remove (sn);

				// Reached on InvalidToken or once the packet has used all retryTime resends; e.g.
				// with retryTime 3, counts go 0, 1, 2, 3 over three resends, and the fourth failed
				// response ends here.
				Debug.LogWarning ("[Http][OnMsg][" + CmdId + "][" + extraCmdName + "]: 封包回應錯誤,Token過期或已超過Retry次數" + status + "("+connModule.error+")");

				//定義錯誤訊息回傳
				if (OnError != null)
					OnError (status, CmdId, extraCmdName);	

                //對EventSystem註記沒有回應，解鎖。
                ISingleton<CmdHandler>.Inst.OnCmdCallback(false, sn);
            }
			else if (isCanSendRetry)
			{
				//取得第幾個retry
				int packetRetryTime = packetRetryTimesDic [extraCmdName] [sn] + 1;
				// The counter is raised before the coroutine starts, so the next failure of this
				// key compares the new value against retryTime.
				Debug.LogWarningFormat ("[Http][OnMsg][{0}][{1}]: 封包回應錯誤,嘗試重送第[{2}]次",
					CmdId,
					extraCmdName, packetRetryTime);

				//開啟重新傳送機制(註冊回retry)
				packetRetryTimesDic [extraCmdName] [sn] = packetRetryTime;
				//將次數(packetRetryTime)傳遞給retry方法。
				Ark.ArkUtility.StartAsync (reTrySendCmd (extraCmdName, sn, packetRetryTime));
            }
			else
			{
				//關閉重送狀態下直接釋放資訊
				if (packetRetryTimesDic [extraCmdName].ContainsKey (sn))
				{
					//處理完回拿取消送包監測
					packetRetryTimesDic [extraCmdName].Remove (sn);
					//解訂重送機制
					sentPacketJsonDic.Remove (sn);
                }
                //對EventSystem註記沒有回應，解鎖。
                ISingleton<CmdHandler>.Inst.OnCmdCallback(false, sn);

                // With retries off, the record is dropped without OnError and CmdHandler is told
                // there was no response.
                Debug.LogWarningFormat ("[Http][OnMsg][{0}][{1}]: 封包回應錯誤,已關閉重送機制",
					CmdId,
					extraCmdName);
			}
		}

		//重送指令(普通)
		private IEnumerator reTrySendCmd (string cmdName, string sn, int curRetryTimes)
		{
			//如果網路沒開就不讓送
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				//處理完回拿取消送包監測
				packetRetryTimesDic [cmdName].Remove (sn);
				//解訂重送機制
				sentPacketJsonDic.Remove (sn);
				//對EventSystem註記沒有回應，解鎖。
				ISingleton<CmdHandler>.Inst.OnCmdCallback(false, sn);
				//定義錯誤訊息回傳
				if (OnError != null)
					OnError (Ark.LandeTo.ResultStatus.NetworkError, CmdId, cmdName);	
				// Being offline at retry time ends the packet as a final failure does: records
				// dropped, CmdHandler unlocked, OnError raised with NetworkError.
				yield break;
			}

			//設定內部校正資料
			extraLocalData = new JSON();
			// The stored payload is resent under the same key sn, so the callback finds the same
			// counter and record.
			extraLocalData.fields["cmdId"] = CmdId;
			extraLocalData.fields["cmdName"] = cmdName;
			//找出卡住的指令
			JSON stuckPacket = sentPacketJsonDic [sn];

			//發送指令
			arkHttpClient.SendCmd (CmdId, cmdName, stuckPacket, cmdCallback, sn, timeout, extraLocalData);

			Debug.Log ("[Http][RetrySend][" + CmdId + "][" + cmdName + "]: " + stuckPacket.serialized);
		}

		//特殊指令回調
		private void drtCmdCallback (string arkType, Ark.LandeTo.ResultStatus status, JSON arkData, string sn, Ark.ArkConnModule connModule, JSON extraLocalData)
		{
			// Unlike cmdCallback, success here also needs non-null data and no error code is
			// checked; Ok with null data goes to the retry branches.
			string extraCmdName = extraLocalData.ToString ("cmdName");

			//有收到訊息則繼續判定回應狀態
			if (status == Ark.LandeTo.ResultStatus.Ok && arkData != null)
			{
				//處理完回拿取消送包監測
				drtPacketRetryTimesDic [extraCmdName].Remove (sn);
				//解訂重送機制
				drtSentPacketJsonDic.Remove (sn);

				Debug.Log ("[Http][OnDrtMsg][" + CmdId + "][" + extraCmdName + "]: " + arkData.serialized);

				//指令回傳
				if (packetCallBackDic.ContainsKey (extraCmdName))
					packetCallBackDic [extraCmdName] (arkData);
				else
					Debug.LogWarning ("尚未註冊該CmdName的解析CallBack，故該數據不處理");
			}
			//網路是通暢的但會先判斷解密有沒有問題
			else if (status == Ark.LandeTo.ResultStatus.InvalidToken || drtPacketRetryTimesDic [extraCmdName] [sn] >= retryTime)
			{
				//處理完回拿取消送包監測
				drtPacketRetryTimesDic [extraCmdName].Remove (sn);
				//解訂重送機制
				drtSentPacketJsonDic.Remove (sn);

				// Same give-up rule as the normal path, but CmdHandler is not notified.
				Debug.LogWarning ("[Http][OnDrtMsg][" + CmdId + "][" + extraCmdName + "]: 封包回應錯誤,Token過期或已超過Retry次數" + status + "("+connModule.error+")");

				//定義錯誤訊息回傳
				if (OnError != null)
					OnError (status, CmdId, extraCmdName);
			}
			else if (isCanSendRetry)
			{
				//取得第幾個retry
				int packetRetryTime = drtPacketRetryTimesDic [extraCmdName] [sn] + 1;
				Debug.LogWarningFormat ("[Http][OnDrtMsg][{0}][{1}]: 封包回應錯誤,嘗試重送第[{2}]次",
					CmdId,
					extraCmdName, packetRetryTime);
				
				//開啟重新傳送機制(註冊回retry)
				drtPacketRetryTimesDic [extraCmdName] [sn] = packetRetryTime;
				Ark.ArkUtility.StartAsync (drtReTrySendCmd (extraCmdName, sn, packetRetryTime));
			}
			else
			{
				//關閉重送狀態下直接釋放資訊
				if (drtPacketRetryTimesDic [extraCmdName].ContainsKey (sn))
				{
					//處理完回拿取消送包監測
					drtPacketRetryTimesDic [extraCmdName].Remove (sn);
					//解訂重送機制
					drtSentPacketJsonDic.Remove (sn);
				}

				Debug.LogWarningFormat ("[Http][OnMsg][{0}][{1}]: 封包回應錯誤,已關閉重送機制",
					CmdId,
					extraCmdName);
			}
		}

		//重送指令(特殊)
		private IEnumerator drtReTrySendCmd (string cmdName, string sn, int curRetryTimes)
		{
			//如果網路沒開就不讓送
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				//處理完回拿取消送包監測
				drtPacketRetryTimesDic [cmdName].Remove (sn);
				//解訂重送機制
				drtSentPacketJsonDic.Remove (sn);
				//定義錯誤訊息回傳
				if (OnError != null)
					OnError (Ark.LandeTo.ResultStatus.NetworkError, CmdId, cmdName);	
				yield break;
			}

			//設定內部校正資料
			extraLocalData = new JSON ();
			extraLocalData.fields ["cmdId"] = CmdId;
			extraLocalData.fields ["cmdName"] = cmdName;
			//找出卡住的指令
			JSON stuckPacket = drtSentPacketJsonDic [sn];
			//發送指令
			arkHttpClient.SendDrtCmd (CmdId, cmdName, stuckPacket, drtCmdCallback, sn, timeout, extraLocalData);

			Debug.Log ("[Http][RetrySendDrt][" + CmdId + "][" + cmdName + "]: " + stuckPacket.serialized);
		}

		/// <summary>
		/// Static, so one counter numbers the keys of every instance and of both send paths.
		/// </summary>
		private static int flowCount = 0;

		/// <summary>
		/// 當封包遺失時，稍候重新送出該封包。
		/// 重送時傳入的次數為0。
		/// </summary>
		/// <param name="cmdName">Command name.</param>
		/// <param name="sn">Sn.</param>
		public void QueryServerResendCmd(string cmdName, string sn)
		{
			// Schedules the delayed resend without touching the retry counter, so these resends do
			// not use up the retryTime budget.
			Ark.ArkUtility.StartAsync(QueryServerResendCmdProcess(cmdName, sn));
		}

		/// <summary>
		/// 等待兩秒後重新送出該封包。
		/// </summary>
		/// <returns>The server resend cmd process.</returns>
		/// <param name="cmdName">Command name.</param>
		/// <param name="sn">Sn.</param>
		IEnumerator QueryServerResendCmdProcess(string cmdName, string sn)
		{
			// After two seconds the normal resend runs under the same key; it finds the stored
			// payload because cmdCallback returned before removing it.
			yield return new WaitForSeconds(2);

			Ark.ArkUtility.StartAsync(reTrySendCmd(cmdName, sn, 0));
		}
	}
}
