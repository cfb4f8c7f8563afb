/*
 * Collects analytics records for a Unity game and queues them for upload. The nested API singleton
 * holds player and distribution values set by the game. It builds JSON records for installs, app
 * starts, sessions, stages, custom events, coin and item changes and purchases, and passes each
 * one to ArkLog.Inst.pushLog. pushLog stores every record in a local storage file under a unique
 * key and keeps an ordered queue of those keys; the index of keys is rewritten on each change and
 * flushed on pause or quit. Once StartSendSchduler is given a LandeTo connection, a repeating
 * coroutine sends the oldest record, and each acknowledged send removes it and sends the next.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

namespace Ark
{
	/// <summary>
	/// Owns the stored record queue and the sender. It is reached through the lazily created Inst
	/// below, which also starts the mapping load and the lifecycle monitor.
	/// </summary>
	public class ArkLog
	{
		public class API
		{
			#region singleton
			/// <summary>
			/// Created on first read of Inst and kept for the process; the nested classes read
			/// player and distribution state through this one instance.
			/// </summary>
			private static API inst = null;
			public static API Inst
			{
				get
				{
					if(inst == null)
					{
						inst = new API();
					}
					return inst;
				}
			}
			#endregion singleton

			#region EventKey

			/// <summary>
			/// Pool of open custom events keyed by an integer event key. The indexer creates an
			/// event on first use and End removes it, so a key names at most one open event at a
			/// time.
			/// </summary>
			public class ClassCustomEvent
			{
				public class CustomEvent
				{
					public float StatValue = 0;
					public string DiffValue = "";
					public int EventKey = 0;

					/// <summary>
					/// Timestamps in 100-nanosecond units since the Unix epoch, taken from a clock
					/// shifted eight hours ahead of UTC; zero means Start has not run yet.
					/// </summary>
					private double startTime = 0;
					private double endTime = 0;
					private DateTime startDateTime;

					/// <summary>
					/// Stores only the key and the initial values; timing begins with Start, or
					/// with End if Start was never called.
					/// </summary>
					public CustomEvent(int eventKey, float stat = float.NaN, string diff = null, bool start = true)
					{
						this.EventKey = eventKey;
						SetValue(stat, diff);
					}

					public void Start(float stat = float.NaN, string diff = null)
					{
						// Milliseconds since the epoch of the shifted clock, times 10000, give
						// 100-nanosecond ticks: 1.5 seconds past the epoch is 1500 ms and becomes
						// 15000000.
						startTime = DateTime.UtcNow.AddHours(8).Subtract(new DateTime(1970, 1, 1)).TotalMilliseconds * 10000;
						// Kept separately so the record's EventDate is formatted from the same
						// shifted clock as startTime.
						startDateTime = DateTime.UtcNow.AddHours(8);

						SetValue(stat, diff);
					}

					/// <summary>
					/// Closes the event: fills in the start if it is missing, stamps the end,
					/// applies the final values, queues a send_custom_event record and drops the
					/// event from the pool. A later indexer access with the same key then yields a
					/// fresh event with StatValue 0 and an empty DiffValue.
					/// </summary>
					public void End(float stat = float.NaN, string diff = null)
					{
						// 確保有呼叫過 Start()
						if(startTime == 0)
						{
							// Start and end then fall within the same call, so the recorded
							// duration is near zero.
							Start(stat, diff);
						}

						endTime = DateTime.UtcNow.AddHours(8).Subtract(new DateTime(1970, 1, 1)).TotalMilliseconds * 10000;

						SetValue(stat, diff);
						// Queued before Remove, so the record carries the values held at this
						// moment.
						ArkLog.Inst.pushLog("log", "send_custom_event", getCustomEventData());
						Remove();
					}

					// End 的別名
					public void Log(float stat = float.NaN, string diff = null)
					{
						End(stat, diff);
					}

					// 只更新數值
					public void SetValue(float stat = float.NaN, string diff = null)
					{
						// NaN and null mean "leave unchanged": SetValue(5) updates only StatValue,
						// and SetValue(float.NaN, "x") updates only DiffValue.
						if(!float.IsNaN(stat))
							StatValue = stat;
						if(diff != null)
							DiffValue = diff;
					}


					/// <summary>
					/// Returns false when the key is no longer in the pool, for instance after End
					/// has already removed it.
					/// </summary>
					public bool Remove()
					{
						return Ark.ArkLog.API.Inst.CustomEvent.eventPool.Remove(EventKey);
					}

					public override string ToString()
					{
						return "CustomEvent[" + EventKey.ToString() + "]: {" + startTime.ToString() + " ~ " + endTime.ToString() + "} <" + StatValue.ToString() + ", " + DiffValue + ">";
					}
					/// <summary>
					/// Combines the event's own fields with distribution values read from the API
					/// singleton at send time, not at Start.
					/// </summary>
					private JSON getCustomEventData()
					{
						JSON data = new JSON();
						// EventDate is the start time written as an eight-digit year-month-day
						// number and converted to long.
						data["EventDate"] = Convert.ToInt64(string.Format("{0:yyyyMMdd}", startDateTime));
						data["EventKey"] = EventKey;
						data["UserID"] = API.Inst.userId;
						data["StartTime"] = startTime;
						data["EndTime"] = endTime;
						data["Country"] = API.Inst.country;
						data["Region"] = API.Inst.region;
						data["Channel"] = API.Inst.channel;
						data["Distributor"] = API.Inst.distributor;
						data["PublishVer"] = API.Inst.publishVer;
						data["StatValue"] = StatValue;
						data["DiffValue"] = DiffValue;

						return data;
					}

				}
				/// <summary>
				/// Entries are added only by the indexer and removed only by Remove.
				/// </summary>
				private Dictionary<int, CustomEvent> eventPool = new Dictionary<int, CustomEvent>();

				public ClassCustomEvent()
				{
				}

				/// <summary>
				/// Get-or-create: the first access for a key adds a new event, and later accesses
				/// return that same object until it is removed.
				/// </summary>
				public CustomEvent this[int eventKey]
				{
					get
					{
						if(!eventPool.ContainsKey(eventKey))
						{
							eventPool.Add(eventKey, new CustomEvent(eventKey));
						}
						return eventPool[eventKey];
					}
				}



			}

			#endregion  

			#region variables
			/// <summary>
			/// Reported until SetUserId is called; FirstStart also uses the same literal when
			/// fromId is empty.
			/// </summary>
			string userId = "999999";  
			int distributor = (int)Distributor.Unknown;

			string channel = "";
			string publishVer = "";

			string country = "";
			string region = "";

			int roleId = 0;
			int level = 0;
			int vipLevel = 0;

			/// <summary>
			/// Interval bucket computed by AppStart and reported by Session.End; it stays 0
			/// (Unknown) if AppStart has not run.
			/// </summary>
			int appStartInterval = 0;

			/// <summary>
			/// Written into each purchase record as ExchangeRate.
			/// </summary>
			double exchangeRate = 1;
			string currencyName = "";

			// classes
			public ClassCustomEvent CustomEvent = new ClassCustomEvent();
			/// <summary>
			/// Session and Stage are shared by all records; Stage.StageCode appears in item,
			/// upgrade, purchase, session and app start records.
			/// </summary>
			public ClassSession Session = new ClassSession();
			public ClassStage Stage = new ClassStage();
			#endregion

			#region public APIs


			public API()
			{
			}

			/// <summary>
			/// 初始化使用者ID
			/// </summary>
			/// <param name="userId">
			/// A <see cref="System.String"/>
			/// </param>
			public void SetUserId(string userId)
			{
				// Passed through ArkUtility.StringToUTF8 before storing; no length limit is
				// applied here, unlike the other string setters.
				userId = ArkUtility.StringToUTF8(userId);
				this.userId = userId;
			}

			/// <summary>
			/// 由Ark服務端提供
			/// </summary>
			/// <param name="channel">
			/// A <see cref="System.String"/>
			/// </param>
			public void SetChannel(string channel)
			{
				// Longer values are cut to their first 20 characters with a warning before the
				// UTF-8 conversion; a null channel throws NullReferenceException when Length is
				// read.
				if(channel.Length > 20)
				{
					channel = channel.Substring(0, 20);
					ArkDebug.LogWarning("channel length must be less than or equal to 20");
				}
				channel = ArkUtility.StringToUTF8(channel);

				this.channel = channel;
			}

			/// <summary>
			/// 初始化使用者發行版本號， 內部遊戲發行版本
			/// </summary>
			/// <param name="publishVer">
			/// A <see cref="System.String"/>
			/// </param>
			public void SetPublishVer(string publishVer)
			{
				// Same rule as the channel: values over 20 characters are cut to 20, then
				// converted.
				if(publishVer.Length > 20)
				{
					publishVer = publishVer.Substring(0, 20);
					ArkDebug.LogWarning("publishVer length me be less than or equal to 20");
				}
				publishVer = ArkUtility.StringToUTF8(publishVer);

				this.publishVer = publishVer;
			}

			private void SetCountry(string country)
			{
				// Cut to two characters, so "ABC" is stored as "AB".
				if(country.Length > 2)
				{
					country = country.Substring(0, 2);
					ArkDebug.LogWarning("country length me be less than or equal to 2");
				}
				country = ArkUtility.StringToUTF8(country);

				this.country = country;
			}

			private void SetRegion(string region)
			{
				// Same 20-character rule as the channel and publish version.
				if(region.Length > 20)
				{
					region = region.Substring(0, 20);
					ArkDebug.LogWarning("region length me be less than or equal to 20");
				}
				region = ArkUtility.StringToUTF8(region);

				this.region = region;
			}

			public void SetDistributor(Distributor distributor)
			{
				// Stored as the enum's integer value, which is what every record writes.
				this.distributor = (int)distributor;
			}

			public void SetRoleId(int roleId)
			{
				this.roleId = roleId;
			}

			public void SetLevel(int level)
			{
				this.level = level;
			}

			public void SetVipLevel(int vipLevel)
			{
				this.vipLevel = vipLevel;
			}
				
			private void SetExchangeRate(double exchangeRate)
			{
				this.exchangeRate = exchangeRate;
			}

			public void SetCurrencyName(string currencyName)
			{
				currencyName = ArkUtility.StringToUTF8(currencyName);
				this.currencyName = currencyName;
			}


			/// <summary>
			/// Uses LandeTo.LoginType to identify open Type; LandeTo.LoginType is different from LandeTo.Network
			/// </summary>
			/// <param name="openType"> 0: device, 1: guest, 2: facebook, 3 :tencent_qzone, 4: tencent_wechat</param>
			/// <param name="fromId"> The account id in other platform</param>
			/// <param name="nickName"> User's nickname in the game, truncated to 50 characters</param>
			/// <param name="openNickName"> User's nickname in other platform, truncated to 50 characters</param>
			/// <param name="gender"> Open gender must follow policy: 1 = female, 2 = male, when fromType != device</param>
			/// <param name="birthdate"> Open birthdate must follow policy, when fromType != device</param>
			/// <param name="extraData"> Any extra data you wat to log. Keep this data small. Pass in "null" if you don't have any custom data</param>
			public JSON GetAccountCreateData(LandeTo.LoginType openType,  string fromId, string nickName = "", string openNickName = "", Gender gender = Gender.Unknown, int birthdate = 19000101, JSON extraData = null)
			{
				// Builds the account creation record but does not queue it; FirstStart is the
				// caller in this file that queues it.
				JSON data = new JSON();

				// Date & Time
				DateTime utcNow = DateTime.UtcNow.AddHours(8);

				// Nicknames longer than 50 characters are cut to 50 with a warning; a null
				// nickname throws when Length is read.
				if(nickName.Length > 50)
				{
					ArkDebug.LogWarning("GetAccountCreateData NickName.Length must <= 50");
					nickName = nickName.Substring(0, 50);
				}
				if(openNickName.Length > 50)
				{
					ArkDebug.LogWarning("GetAccountCreateData openNickName.Length must <= 50");
					openNickName = openNickName.Substring(0, 50);
				}

				// Date and time come from the same eight-hour-shifted clock, so both describe the
				// same moment.
				data["CreateDate"] = Convert.ToInt64(string.Format("{0:yyyyMMdd}", utcNow));
				data["CreateTime"] = (utcNow.Subtract(new DateTime(1970, 1, 1))).TotalMilliseconds * 10000;

				// User Identification
				data["UserID"] = ArkUtility.StringToUTF8(userId);
				// The device identifier is cut to 15 characters by ArkUtility.
				data["IMEI"] = ArkUtility.GetTruncatedDeviceId(15);

				// Distribution info
				data["SysType"] = ArkLog.GetSysType();
				data["Country"] = ArkUtility.StringToUTF8(country);
				data["Region"] = ArkUtility.StringToUTF8(region);
				data["Channel"] = ArkUtility.StringToUTF8(channel);
				data["Distributor"] = distributor;
				data["PublishVer"] = ArkUtility.StringToUTF8(publishVer);

				// Device info at time
				data["DEV"] = ArkUtility.StringToUTF8(ArkUtility.DeviceModel);

				string os = SystemInfo.operatingSystem;
				// Keeps at most 20 characters; the conditional keeps Substring in range for
				// shorter strings.
				os = os.Substring(0,os.Length > 20? 20:os.Length);
				data["SysVer"] = ArkUtility.StringToUTF8(os);

				data["Resolution"] = ArkUtility.StringToUTF8(ArkLog.GetResolution());
				data["Network"] = ArkLog.GetNetwork();

				data["MAC"] = ArkUtility.StringToUTF8(ArkUtility.MacIDFV);

				data["Languages"] = ArkUtility.StringToUTF8(ArkUtility.Language);

				data["Nickname"] = ArkUtility.StringToUTF8(nickName);

				// OpenID
				data["OpenID"] = ArkUtility.StringToUTF8(fromId);
				data["OpenNickname"] = ArkUtility.StringToUTF8(openNickName);
				data["OpneType"] = (int)openType;
				data["Gender"] = (int)gender;
				data["Birthdate"] = birthdate;

				// A null extraData is stored as given.
				data["extra_data"] = extraData;

				return data;
			}

			/// <summary>
			/// Log first app start for each installation
			/// </summary>
			/// <param name="openType"> 0: device, 1: guest, 2: facebook, 3: tencent_qzone, 4: tencent_wechat</param>
			/// <param name="fromId"> The account id in other platform, uses "999999" when fromId is empty</param>
			/// <param name="nickName"> User's nickname in the game</param>
			/// <param name="openNickName"> User's nickname in other platform</param>
			/// <param name="gender"> Open gender must follow policy: 1 = female, 2 = male, when fromType != device</param>
			/// <param name="birthdate"> Open birthdate must follow policy, when fromType != device</param>
			/// <param name="extraData"> Any extra data you wat to log. Keep this data small. Pass in "null" if you don't have any custom data</param>
			public void FirstStart(LandeTo.LoginType openType = LandeTo.LoginType.Unknown, string fromId = null, string nickName = "", string openNickName = "", Gender gender = Gender.Unknown, int birthdate = 19000101, JSON extraData = null)
			{
				// PlayerPrefs.GetInt returns 0 when the key is absent, so only a stored 1 counts
				// as already started.
				int firstStarted = PlayerPrefs.GetInt("Ark_FirstStarted");
				if(firstStarted == 1)
				{
					return;
				}
				if(string.IsNullOrEmpty(fromId))
				{
					fromId = "999999";
				}
				JSON data = this.GetAccountCreateData(openType, fromId, nickName, openNickName, gender, birthdate, extraData);
				ArkLog.Inst.pushLog("log", "send_account_create", data);
				// Set only after the record is queued. The flag lives in PlayerPrefs, so it
				// survives restarts and FirstStart logs once per installation until preferences
				// are cleared.
				PlayerPrefs.SetInt("Ark_FirstStarted", 1);
			}

			/// <summary>
			/// Snapshot of a coin total; a negative total is logged as an error and sent as 0.
			/// </summary>
			public void CoinBalance(int coinBackendId, double num)
			{
				if(num < 0)
				{
					ArkDebug.LogError("ArkLog.API.Inst.CoinBalance error: num must >= 0, set to 0");
					num = 0;
				}
				DateTime utcNow = DateTime.UtcNow.AddHours(8);

				JSON data = new JSON();
				data["UpdateDate"] = Convert.ToInt64(string.Format("{0:yyyyMMdd}", utcNow));
				data["UpdateTime"] = (utcNow.Subtract(new DateTime(1970, 1, 1))).TotalMilliseconds * 10000;

				data["UserID"] = ArkUtility.StringToUTF8(Inst.userId);
				data["PublishVer"] = ArkUtility.StringToUTF8(publishVer);

				data["CoinCode"] = coinBackendId;
				data["Num"] = num;

				ArkLog.Inst.pushLog("log", "send_coin_balance", data);
			}

			/// <summary>
			/// Same shape as CoinBalance, but for an item code and sent as send_item_balance.
			/// </summary>
			public void ItemBalance(int itemBackendId, double num)
			{
				if(num < 0)
				{
					ArkDebug.LogError("ArkLog.API.Inst.ItemBalance error: num must >= 0, set to 0");
					num = 0;
				}
				DateTime utcNow = DateTime.UtcNow.AddHours(8);

				JSON data = new JSON();
				data["UpdateDate"] = Convert.ToInt64(string.Format("{0:yyyyMMdd}", utcNow));
				data["UpdateTime"] = (utcNow.Subtract(new DateTime(1970, 1, 1))).TotalMilliseconds * 10000;

				data["UserID"] = ArkUtility.StringToUTF8(Inst.userId);
				data["PublishVer"] = ArkUtility.StringToUTF8(publishVer);

				data["ItemCode"] = itemBackendId;
				data["Num"] = num;

				ArkLog.Inst.pushLog("log", "send_item_balance", data);
			}


			// 遊戲幣使用日誌
			public void CoinChange(int coinBackendId, double changeNum, double resultBalance = 0.0, int reason = 0)
			{
				// SetType comes from the sign of changeNum and Num is its absolute value: -5 gives
				// Consume with Num 5, 3 gives Get with Num 3, and 0 is replaced by 0.001 and sent
				// as Get.
				CoinChangeType coinChangType = CoinChangeType.Get;
				if(changeNum == 0)
				{
					ArkDebug.LogError("ArkLog.API.Inst.CoinChange invalid changeNum: " + changeNum.ToString() + ", changeNum is set to 0.001");
					changeNum = 0.001;
					coinChangType = CoinChangeType.Get;
				} else if(changeNum > 0)
				{
					coinChangType = CoinChangeType.Get;
				} else
				{
					coinChangType = CoinChangeType.Consume;
				}

				// A negative balance is sent as 0 with a warning.
				if(resultBalance < 0)
				{
					ArkDebug.LogWarning("ArkLog.API.Inst.CoinChange error: resultBalance must >=0, set to 0.0");
					resultBalance = 0;
				}
				DateTime utcNow = DateTime.UtcNow.AddHours(8);

				JSON data = new JSON();
				data["UpdateDate"] = Convert.ToInt64(string.Format("{0:yyyyMMdd}", utcNow));
				data["UpdateTime"] = (utcNow.Subtract(new DateTime(1970, 1, 1))).TotalMilliseconds * 10000;


				data["UserID"] = ArkUtility.StringToUTF8(Inst.userId);
				data["CoinCode"] = coinBackendId;
				data["PublishVer"] = ArkUtility.StringToUTF8(publishVer);

				data["SetType"] = (int)coinChangType;
				data["Num"] = Math.Abs(changeNum);
				data["Balance"] = resultBalance;
				data["Reason"] = reason;

				ArkLog.Inst.pushLog("log", "send_coin_log", data);
			}

			// 道具使用日誌
			public void ItemChange(int itemBackendId, ItemChangeType changeType, double changeNum, double resultBalance = 0.0, int reason = 0, int consumeCoinCode = 0, double consumeCoinNum = 0.0, int extendId = 0, string userMemo = "")
			{
				// As in CoinChange, the sign of changeNum sets changeType and replaces the value
				// passed in: zero or positive gives Get, negative gives Consume, and Redeem is not
				// produced here.
				if(changeNum == 0)
				{
					ArkDebug.LogError("ArkLog.API.Inst.ItemChange invalid changeNum: " + changeNum.ToString() + ", changeNum is set to 0.001");
					changeNum = 0.001;
					changeType = ItemChangeType.Get;
				} else if(changeNum > 0)
				{
					changeType = ItemChangeType.Get;
				} else
				{
					changeType = ItemChangeType.Consume;
				}
				if(resultBalance < 0)
				{
					ArkDebug.LogWarning("ArkLog.API.Inst.ItemChange error: resultBalance must >=0, set to 0.0");
					resultBalance = 0;
				}
				if(consumeCoinNum < 0)
				{
					ArkDebug.LogWarning("ArkLog.API.Inst.ItemChange error: consumeCoinNum must >=0, set to 0.0");
					consumeCoinNum = 0;
				}
				// Memos over 100 characters keep their first 100.
				if(userMemo.Length > 100)
				{
					ArkDebug.LogWarning("ArkLog.API.Inst.ItemChange error: userMemo length too long, truncated");
					userMemo = userMemo.Substring(0, 100);
				}
				DateTime utcNow = DateTime.UtcNow.AddHours(8);

				JSON data = new JSON();
				data["UpdateDate"] = Convert.ToInt64(string.Format("{0:yyyyMMdd}", utcNow));
				data["UpdateTime"] = (utcNow.Subtract(new DateTime(1970, 1, 1))).TotalMilliseconds * 10000;


				data["UserID"] = ArkUtility.StringToUTF8(Inst.userId);
				data["ItemCode"] = itemBackendId;
				data["PublishVer"] = ArkUtility.StringToUTF8(publishVer);

				data["SetType"] = (int)changeType;
				data["Num"] = Math.Abs(changeNum);
				data["Balance"] = resultBalance;
				data["Reason"] = reason;

				// The context fields come from the current stage and player values at the moment
				// of the call.
				data["Stage"] = Inst.Stage.StageCode;
				data["LV"] = Inst.level;
				data["VipLV"] = Inst.vipLevel;
				data["RoleID"] = Inst.roleId;
				data["CoinCode"] = consumeCoinCode;
				data["CoinNum"] = consumeCoinNum;
				data["ExtendID"] = extendId;
				data["UserMemo"] = userMemo;

				ArkLog.Inst.pushLog("log", "send_item_log", data);
			}

			/// <summary>
			/// Checks and truncates the order fields, then constructs ClassGameConsume, whose
			/// constructor queues the send_game_consume record at once. The returned object is then
			/// used to log what the purchase granted. Non-positive buy numbers only produce
			/// warnings and are passed on unchanged.
			/// </summary>
			public ClassGameConsume GameConsume(string orderId, string venderOrderId, int chargePoint, string saleCode, double buyNumber, double buyNumberActual, string userMemo, JSON extraData = null)
			{
				if(orderId.Length > 10)
				{
					ArkDebug.LogWarning("ArkLog.API.Inst.GameConsume.orderId must be less than 10 characters");
					// A 12-character orderId keeps its first 10 characters.
					orderId = orderId.Substring(0, 10);
				}
				if(venderOrderId.Length > 50)
				{
					ArkDebug.LogWarning("ArkLog.API.Inst.GameConsume.venderOrderId must be less than 50 characters");
					venderOrderId = venderOrderId.Substring(0, 50);
				}
				if(buyNumber <= 0)
				{
					ArkDebug.LogWarning("ArkLog.API.Inst.GameConsume.buyNumber must be greater than 0.0");
				}
				if(buyNumberActual <= 0)
				{
					ArkDebug.LogWarning("ArkLog.API.Inst.GameConsume.buyNumberActual must be greater than 0.0");
				}
				if(saleCode.Length > 50)
				{
					ArkDebug.LogWarning("ArkLog.API.Inst.GameConsume.saleCode length must be less than 50");
					saleCode = saleCode.Substring(0, 50);
				}
				if(userMemo.Length > 100)
				{
					ArkDebug.LogWarning("ArkLog.API.Inst.GameConsume.userMemo length must be less than 100");
					userMemo = userMemo.Substring(0, 100);
				}

				ClassGameConsume gameConsumer = new ClassGameConsume(orderId, venderOrderId, chargePoint, saleCode, buyNumber, buyNumberActual, userMemo, extraData);
				return gameConsumer;
			}

			/// <summary>
			/// Queues nothing here. The caller takes the prepared record from GetLog and sets the
			/// order fields with SetOrderParam before calling GetItem or GetCoin.
			/// </summary>
			public ClassServerGameConsume ServerGameConsume(int chargePoint, string saleCode, double buyNumberActual, string userMemo, JSON extraData = null)
			{
				ClassServerGameConsume gameConsumer = new ClassServerGameConsume(chargePoint, saleCode, buyNumberActual, userMemo, extraData);
				return gameConsumer;
			}
				

			/// <summary>
			/// Shared builder for the purchase records of both consume classes. Besides returning
			/// the JSON, it adds buyNumberActual to the current stage's AccumulativeSpend, so each
			/// call counts toward that stage's ConsumeAmount.
			/// </summary>
			private JSON getGameConsumeData(int chargePoint, string saleCode, double buyNumberActual, string userMemo, JSON extraData = null)
			{
				ArkDebug.Log("ArkLog.GetGameConsumeData: autoId=" + Inst.userId + " chargePoint=" + chargePoint.ToString() + " exchangeRate=" + exchangeRate.ToString()
					+ " country=" + country + " regsion=" + region + " channel=" + channel + " distributor=" + distributor.ToString() + " publishVer=" + publishVer + " stage=" + Inst.Stage.StageCode.ToString()
					+ " vipLv=" + Inst.vipLevel.ToString()+ " roleId=" + roleId.ToString() + " saleCode=" + saleCode + " buyNumberActual=" + buyNumberActual.ToString()
					+ " currencyName=" + currencyName + " userMemo=" + userMemo
				);
				if(buyNumberActual <= 0)
				{
					ArkDebug.LogWarning("ArkLog.API.Inst.GetGameConsumeData.buyNumberActual must be greater than 0.0");
				}
				if(saleCode.Length > 50)
				{
					ArkDebug.LogWarning("ArkLog.API.Inst.GetGameConsumeData.saleCode length must be less than 50");
					saleCode = saleCode.Substring(0, 50);
				}
				if(userMemo.Length > 100)
				{
					ArkDebug.LogWarning("ArkLog.API.Inst.GetGameConsumeData.userMemo length must be less than 100");
					userMemo = userMemo.Substring(0, 100);
				}

				// Limited to 20 characters, as in the account creation record.
				string os = SystemInfo.operatingSystem;
				os = os.Substring(0,os.Length > 20? 20:os.Length);

				JSON data = new JSON();
				data["ExchangeRate"] = exchangeRate;
				data["UserID"] = ArkUtility.StringToUTF8(userId);
				data["SysType"] = ArkLog.GetSysType();
				data["Country"] = ArkUtility.StringToUTF8(country);
				data["Region"] = ArkUtility.StringToUTF8(region);
				data["Channel"] = ArkUtility.StringToUTF8(channel);
				data["Distributor"] = distributor;
				data["PublishVer"] = ArkUtility.StringToUTF8(publishVer);

				// Device info at time
				data["DEV"] = ArkUtility.StringToUTF8(ArkUtility.DeviceModel);

				data["SysVer"] = ArkUtility.StringToUTF8(os);

				data["Resolution"] = ArkUtility.StringToUTF8(ArkLog.GetResolution());
				data["Network"] = ArkLog.GetNetwork();

				data["ChargePoint"] = chargePoint;
				data["Stage"] = Inst.Stage.StageCode;
				data["LV"] = Inst.level;
				data["VipLV"] = Inst.vipLevel;
				data["RoleID"] = Inst.roleId;
				data["SaleCode"] = ArkUtility.StringToUTF8(saleCode);
				data["BuyNumber"] = buyNumberActual;
				data["BuyNumberActual"] = buyNumberActual;
				data["CurrencyName"] = ArkUtility.StringToUTF8(currencyName);
				data["UserMemo"] = ArkUtility.StringToUTF8(userMemo);

				data["extra_data"] = extraData;


				// Example: after Stage.Start, purchases of 30 and 20 leave AccumulativeSpend at
				// 50, which Stage.End reports and the next Stage.Start resets. Building a
				// ClassServerGameConsume counts here too, whether or not its log is later sent.
				Inst.Stage.AccumulativeSpend += buyNumberActual;

				return data;
			}

			public class ClassServerGameConsume
			{
				/// <summary>
				/// createTime and orderId stay 0 and empty until SetOrderParam; GetItem and GetCoin
				/// copy whatever values are present when they are called.
				/// </summary>
				double createTime = 0.0;
				int chargePoint = 0;
				string orderId = "";
				JSON logData;

				public ClassServerGameConsume(int chargePoint, string saleCode, double buyNumberActual, string userMemo, JSON extraData = null)
				{
					// The record is built once here, so later changes to player values do not
					// appear in GetLog.
					logData = makeLog(chargePoint, saleCode, buyNumberActual, userMemo, extraData);
				}

				public JSON GetLog()
				{
					return this.logData;
				}


				private JSON makeLog(int chargePoint, string saleCode, double buyNumberActual, string userMemo, JSON extraData = null)
				{
					JSON logData = Ark.ArkLog.API.Inst.getGameConsumeData(chargePoint, saleCode, buyNumberActual, userMemo, extraData);
					this.chargePoint = chargePoint;

					return logData;
				}

				/// <summary>
				/// createTime is stored as given, with no unit conversion.
				/// </summary>
				public void SetOrderParam(double createTime, string orderId)
				{
					this.createTime = createTime;
					this.orderId = orderId;
				}

				/// <summary>
				/// Queues one store record per granted item, tagged with the order id and charge
				/// point so it can be matched to the purchase.
				/// </summary>
				public void GetItem(int itemBackendId, double gainValue, double resultBalance, double giftValue = 0, JSON extraData = null)
				{

					JSON data = new JSON();
					data["CreateTime"] = createTime;
					data["UserID"] = ArkUtility.StringToUTF8(Inst.userId);
					data["ItemCode"] = itemBackendId;
					data["Num"] = gainValue;
					data["GiftNum"] = giftValue;
					data["Balance"] = resultBalance;
					data["OrderID"] = ArkUtility.StringToUTF8(orderId);
					data["distributor"] = Inst.distributor;
					data["backend_id"] = chargePoint;
					data["extra_data"] = extraData; 

					ArkLog.Inst.pushLog("store", "send_game_consume_get_item", data);
				}

				/// <summary>
				/// Same as GetItem, but for a coin code and sent as send_game_consume_get_coin.
				/// </summary>
				public void GetCoin(int coinBackendId,  double gainValue, double resultBalance, double giftValue = 0, JSON extraData = null)
				{
					JSON data = new JSON();
					data["CreateTime"] = createTime;
					data["UserID"] = ArkUtility.StringToUTF8(Inst.userId);
					data["CoinCode"] = coinBackendId;
					data["Num"] = gainValue;
					data["GiftNum"] = giftValue;
					data["Balance"] = resultBalance;
					data["OrderID"] = ArkUtility.StringToUTF8(orderId);
					data["distributor"] = Inst.distributor;
					data["backend_id"] = chargePoint;
					data["extra_data"] = extraData; 

					ArkLog.Inst.pushLog("store", "send_game_consume_get_coin", data);
				}
			}

			public class ClassGameConsume
			{
				double createTime = 0.0;
				int chargePoint = 0;

				string orderId = "";

				/// <summary>
				/// Construction itself queues the purchase record, so creating the object is the
				/// logging step; GetItem and GetCoin then reuse its createTime and orderId.
				/// </summary>
				public ClassGameConsume(string orderId, string venderOrderId, int chargePoint, string saleCode, double buyNumber, double buyNumberActual, string userMemo, JSON extraData = null)
				{
					DateTime utcNow = DateTime.UtcNow;
					// Same 100-nanosecond tick unit as the other timestamps: milliseconds since
					// the epoch times 10000.
					createTime = utcNow.Subtract(new DateTime(1970, 1, 1)).TotalMilliseconds * 10000;

					this.orderId = orderId;
					this.chargePoint = chargePoint;
					
					JSON data = Ark.ArkLog.API.Inst.getGameConsumeData(chargePoint, saleCode, buyNumberActual, userMemo, extraData);
					data["OrderID"] = ArkUtility.StringToUTF8(orderId);
					data["VenderOrderID"] = ArkUtility.StringToUTF8(venderOrderId);
					data["CreateDate"] = Convert.ToInt64(string.Format("{0:yyyyMMdd}", utcNow));
					data["CreateTime"] = createTime;


					ArkLog.Inst.pushLog("store", "send_game_consume", data);
				}

				/// <summary>
				/// Queues one store record for an item granted by this purchase, carrying the
				/// purchase's createTime and orderId.
				/// </summary>
				public void GetItem(int itemBackendId,  double gainValue, double resultBalance, JSON extraData = null)
				{

					JSON data = new JSON();
					data["CreateTime"] = createTime;
					data["UserID"] = ArkUtility.StringToUTF8(Inst.userId);
					data["ItemCode"] = itemBackendId;
					data["Num"] = gainValue;
					data["Balance"] = resultBalance;
					data["OrderID"] = ArkUtility.StringToUTF8(orderId);
					data["distributor"] = Inst.distributor;
					data["backend_id"] = chargePoint;
					data["extra_data"] = extraData; 

					ArkLog.Inst.pushLog("store", "send_game_consume_get_item", data);
					
				}

				public void GetCoin(int coinBackendId,  double gainValue, double resultBalance, JSON extraData = null)
				{
					JSON data = new JSON();
					data["CreateTime"] = createTime;
					data["UserID"] = ArkUtility.StringToUTF8(Inst.userId);
					data["CoinCode"] = coinBackendId;
					data["Num"] = gainValue;
					data["Balance"] = resultBalance;
					data["OrderID"] = ArkUtility.StringToUTF8(orderId);
					data["distributor"] = Inst.distributor;
					data["backend_id"] = chargePoint;
					data["extra_data"] = extraData; 

					ArkLog.Inst.pushLog("store", "send_game_consume_get_coin", data);
				}
			}

			/// <summary>
			/// Wraps any document with its collection name and queues it under the game_log target;
			/// the document is neither checked nor truncated.
			/// </summary>
			public void GameLog(string coll, JSON doc)
			{
				JSON data = new JSON();
				data["coll"] = coll;
				data["doc"] = doc;

				ArkLog.Inst.pushLog("game_log", "send_log", data);
			}

			/// <summary>
			/// Tracks one play session: Start takes a snapshot of stage and player values, and End
			/// reports that snapshot next to the current values and clears the started flag.
			/// </summary>
			public class ClassSession
			{
				DateTime startTime;
				int startStage = 0;
				int startLevel = 0;
				int startVipLevel = 0;
				int startRoleId = 0;
				bool started = false;

				public ClassSession()
				{
				}

				public void Start()
				{
					ArkDebug.Log("Session.Start");

					startTime = DateTime.UtcNow.AddHours(8);
					// Snapshot taken now, so changes made during the session show up only in the
					// End fields.
					startStage = Inst.Stage.StageCode;
					startLevel = Inst.level;
					startVipLevel = Inst.vipLevel;
					startRoleId = Inst.roleId;
					started = true;
				}

				/// <summary>
				/// If Start was not called, End calls it first, so the record has a length of about
				/// 0 seconds.
				/// </summary>
				public void End(JSON extraData = null)
				{
					if(!started)
					{
						// Session not found, use current time as start time
						Start();
					}
					ArkDebug.Log("Session.End");

					JSON data = new JSON();

					DateTime endTime = DateTime.UtcNow.AddHours(8);
					// Whole seconds; Convert.ToInt64 rounds to the nearest value with halves to
					// even, so 90.6 seconds gives 91.
					long sessionLength = Convert.ToInt64(endTime.Subtract(startTime).TotalSeconds);

					// Dated by the session's start, not its end.
					data["PlayDate"] = Convert.ToInt64(string.Format("{0:yyyyMMdd}", startTime));

					// User Identification
					data["UserID"] = ArkUtility.StringToUTF8(Inst.userId);

					data["StartTime"] = (startTime.Subtract(new DateTime(1970, 1, 1))).TotalMilliseconds * 10000;
					data["EndTime"] = (endTime.Subtract(new DateTime(1970, 1, 1))).TotalMilliseconds * 10000;
					data["TimeLength"] = sessionLength;
					data["Intervals"] = Inst.appStartInterval;

					// Distribution info
					data["SysType"] = ArkLog.GetSysType();
					data["Country"] = ArkUtility.StringToUTF8(Inst.country);
					data["Region"] = ArkUtility.StringToUTF8(Inst.region);
					data["Channel"] = ArkUtility.StringToUTF8(Inst.channel);
					data["Distributor"] = Inst.distributor;
					data["PublishVer"] = ArkUtility.StringToUTF8(Inst.publishVer);

					// Player info
					data["Stage"] = startStage;
					data["LV"] = startLevel;
					data["VipLV"] = startVipLevel;
					data["RoleID"] = startRoleId;

					data["EndStage"] = Inst.Stage.StageCode;
					data["EndLV"] = Inst.level;
					data["EndVipLV"] = Inst.vipLevel;
					data["EndRoleID"] = Inst.roleId;

					data["extra_data"] = extraData;

					ArkLog.Inst.pushLog("player", "send_session_length", data);

					// Cleared so that a second End without a new Start begins a fresh zero-length
					// session.
					started = false;
				}
			}

			/// <summary>
			/// Tracks the current stage: StageCode is read by other records, and AccumulativeSpend
			/// collects purchase amounts between Start and End.
			/// </summary>
			public class ClassStage
			{
				public int StageCode = 0; 
				public enum ContinueType
				{
					Unknown = 0,
					NotContinuing = 1,
					ConsumeItem = 2,
					Pay = 3,
				}
				public enum Result
				{
					Unknown = 0,
					Success = 1,
					Fail = 2,
					Abort = 3,
				}


				DateTime startTime;
				int startLevel = 0;
				int startVipLevel = 0;
				int startRoleId = 0;
				/// <summary>
				/// Increased by getGameConsumeData and reset by Start.
				/// </summary>
				public double AccumulativeSpend = 0;
				public ContinueType StageContinueType = ContinueType.Unknown;


				bool started = false;

				public ClassStage()
				{
				}

				/// <summary>
				/// Sets the code read by other records and resets the spend to 0; calling it again
				/// without End discards the earlier stage's start values.
				/// </summary>
				public void Start(int stageCode, ContinueType stageContinueType = ContinueType.Unknown)
				{
					ArkDebug.Log("ArkLog.API.Stage Start");

					StageCode = stageCode;
					StageContinueType = stageContinueType;
					startTime = DateTime.UtcNow.AddHours(8);
					startLevel = Inst.level;
					startVipLevel = Inst.vipLevel;
					startRoleId = Inst.roleId;
					AccumulativeSpend = 0;

					started = true;
				}

				public void End(Result result = Result.Unknown, double grades = 0, JSON extraData = null)
				{
					if(!started)
					{
						ArkDebug.LogWarning("ArkLog.API.Inst.Stage.End Stage ends without starting, StageCode is set as 0");
						// Start(0) also resets AccumulativeSpend, so purchases made before an End
						// without a Start are not reported.
						Start(0);
					}
					ArkDebug.Log("ArkLog.API.Stage End");

					// Grades outside 0 to 99999999.99, such as -1 or 123456789, are replaced by 0.
					if(grades < 0 || grades > 99999999.99)
					{
						ArkDebug.LogWarning("ArkLog.API.Inst.Stage.End invalid grades: " + grades.ToString() + ", set to 0.0");
						grades = 0;
					}
					if(AccumulativeSpend < 0 || AccumulativeSpend > 99999999.99)
					{
						ArkDebug.LogWarning("ArkLog.API.Inst.Stage.End invalid AccumulativeSpend: " + AccumulativeSpend.ToString() + ", set to 0.0");
						AccumulativeSpend = 0;
					}

					DateTime endTime = DateTime.UtcNow.AddHours(8);

					JSON data = new JSON();
					// Dated by the stage's end time, unlike Session, which uses its start.
					data["PlayDate"] = Convert.ToInt64(string.Format("{0:yyyyMMdd}", endTime));

					// User Identification
					data["UserID"] = ArkUtility.StringToUTF8(Inst.userId);

					data["StartTime"] = (startTime.Subtract(new DateTime(1970, 1, 1))).TotalMilliseconds * 10000;
					data["EndTime"] = (endTime.Subtract(new DateTime(1970, 1, 1))).TotalMilliseconds * 10000;

					// Stage Info
					data["StageCode"] = StageCode;

					// Distribution info
					data["Country"] = ArkUtility.StringToUTF8(Inst.country);
					data["Region"] = ArkUtility.StringToUTF8(Inst.region);
					data["Channel"] = ArkUtility.StringToUTF8(Inst.channel);
					data["Distributor"] = Inst.distributor;
					data["PublishVer"] = ArkUtility.StringToUTF8(Inst.publishVer);

					// player info
					data["Result"] = (int)result;
					data["Grades"] = grades;
					data["ConsumeAmount"] = AccumulativeSpend;
					data["ContinueType"] = (int)StageContinueType;

					data["LV"] = startLevel;
					data["VipLV"] = startVipLevel;
					data["RoleID"] = startRoleId;

					data["EndLV"] = Inst.level;
					data["EndVipLV"] = Inst.vipLevel;
					data["EndRoleID"] = Inst.roleId;

					data["extra_data"] = extraData;

					// Cleared before the record is queued, so the next End without a Start runs
					// the fallback above.
					started = false;

					ArkLog.Inst.pushLog("log", "send_stage", data);
				}

			}

			/// <summary>
			/// A negative serial number or level rejects the call with an error and nothing is
			/// queued; 0 is accepted.
			/// </summary>
			public void ItemUpgrade(int itemBackendId, int itemSn, int itemLv)
			{
				if(itemSn < 0)
				{
					ArkDebug.LogError("ArkLog.API.Inst error: itemSn must > 0");
					return;
				}
				if(itemLv < 0)
				{
					ArkDebug.LogError("ArkLog.API.Inst error: itemLv must > 0");
					return;
				}
				DateTime utcNow = DateTime.UtcNow.AddHours(8);

				JSON data = new JSON();

				data["UpdateDate"] = Convert.ToInt64(string.Format("{0:yyyyMMdd}", utcNow));
				data["UpdateTime"] = (utcNow.Subtract(new DateTime(1970, 1, 1))).TotalMilliseconds * 10000;

				data["UserID"] = ArkUtility.StringToUTF8(Inst.userId);
				data["ItemCode"] = itemBackendId;
				data["PublishVer"] = ArkUtility.StringToUTF8(publishVer);
				data["ItemSN"] = itemSn;
				data["ItemLV"] = itemLv;
				data["Stage"] = Inst.Stage.StageCode;
				data["LV"] = Inst.level;
				data["VipLV"] = Inst.vipLevel;
				data["RoleID"] = Inst.roleId;

				ArkLog.Inst.pushLog("log", "send_item_upgrade_log", data);
			}
				

			/// <summary>
			/// Call this function to log each app start.
			/// </summary>
			/// <param name="extraData"> Any extra data you wat to log. Keep this data small. Pass in "null" if you don't have any custom data
			/// </param>
			public void AppStart(JSON extraData = null)
			{
				// Measures how long the app was away since the previous AppStart, keeps the bucket
				// for Session.End, stores the current time and queues a send_session_active
				// record.
				ArkDebug.Log("ArkLog.API.AppStart");
				double interval = -1;

				string lastSessionActitveTime = PlayerPrefs.GetString("Ark_LastSessionActiveTime");
				// A missing value parses as -1, which skips the interval, so the bucket is
				// Unknown.
				double lastTime = Convert.ToDouble(string.IsNullOrEmpty(lastSessionActitveTime) ? "-1" : lastSessionActitveTime);
				// Stored in plain UTC milliseconds, without the eight-hour shift used by record
				// timestamps; only the difference between two such values is used.
				double activeTime = DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalMilliseconds;
				// Example: a gap of 5400000 ms becomes 5400 seconds, which GetIntervals places in
				// i1To2Hours (2).
				if(lastTime > 0)
				{
					// ms to sec
					interval = (activeTime - lastTime) * 0.001;
				}
				appStartInterval = GetIntervals((long)interval);
				// Saved before the record is built, so the next AppStart measures from this call.
				PlayerPrefs.SetString("Ark_LastSessionActiveTime", activeTime.ToString());

				JSON data = new JSON();
				{
					DateTime utcNow = DateTime.UtcNow.AddHours(8);
					data["LoginDate"] = Convert.ToInt64(string.Format("{0:yyyyMMdd}", utcNow));
					data["LoginTime"] = (utcNow.Subtract(new DateTime(1970, 1, 1))).TotalMilliseconds * 10000;

					data["UserID"] = userId;
					data["IMEI"] = ArkUtility.GetTruncatedDeviceId(15);

					data["SysType"] = ArkLog.GetSysType();
					data["Country"] = country;
					data["Region"] = region;
					data["Channel"] = channel;
					data["Distributor"] = distributor;
					data["PublishVer"] = publishVer;

					string os = SystemInfo.operatingSystem;
					os = os.Substring(0,os.Length > 20? 20:os.Length);

					data["DEV"] = ArkUtility.DeviceModel;
					data["SysVer"] = os;
					data["Resolution"] = ArkLog.GetResolution();
					data["Network"] = ArkLog.GetNetwork();

					data["Stage"] = Stage.StageCode;
					data["LV"] = level;
					data["VipLV"] = vipLevel;
					data["RoleID"] = roleId;

					data["extra_data"] = extraData;
				}
				ArkLog.Inst.pushLog("player", "send_session_active", data);
			}

			#endregion public APIs

			/// <summary>
			/// Written as SetType in coin records: 1 for Get, 2 for Consume.
			/// </summary>
			private enum CoinChangeType
			{
				Get = 1,
				Consume = 2,
			}

			public enum ItemChangeType
			{
				Get = 1,
				Consume = 2,
				Redeem = 3,
			}
		}

		/// <summary>
		/// Unity component created through ArkSingletonBehavior when ArkLog.Inst is first built. It
		/// saves the key index and flushes local storage when the app goes to the background or
		/// quits.
		/// </summary>
		private class LogMonitor : ArkSingletonBehavior<LogMonitor>
		{
			public LogMonitor()
			{
			}

			// Application is in background
			void OnApplicationPause(bool isPause)
			{
				// Only the transition into pause saves; resuming does nothing.
				if(isPause)
				{
					ArkLog.Inst.SaveLog();
				}
			}

			// Application is about to quit
			void OnApplicationQuit()
			{
				ArkLog.Inst.SaveLog();
			}
		}

		// Backend items Mapping
		public class BackendItem
		{
			/// <summary>
			/// One entry of the item mapping file, filled from ItemCode, ItemType and ItemName.
			/// </summary>
			public int id = 0;
			public string name = "";
			public int type = 0;

			public BackendItem(int id = 0, int type = 0, string name = "")
			{
				this.id = id;
				this.type = type;
				this.name = name;
			}

			public override string ToString()
			{
				string str = "id=" + id.ToString() + " type=" + type.ToString() + " name=" + name;
				return str;
			}
		}


		/// <summary>
		/// Filled by a coroutine after Inst is created, so it may still be empty or partly filled
		/// when first read.
		/// </summary>
		public Dictionary<int, BackendItem> BackendMappings = new Dictionary<int, BackendItem>();
		
		// Maximum log quantity
		public int MaxLog = 10000;
		/// <summary>
		/// Local storage file holding the key index and each record under its own key.
		/// </summary>
		private Lib.LocalStorage m_logLS;


		#region member data
		private static ArkLog inst = null;
		/// <summary>
		/// First access builds the instance, starts the mapping load and makes sure LogMonitor
		/// exists; every record goes through pushLog here, so the first record logged triggers this
		/// setup.
		/// </summary>
		public static ArkLog Inst
		{
			get
			{
				if(inst == null)
				{
					inst = new ArkLog();
					inst.LoadBackendCodeMappingTable();
					ArkSingletonBehavior<LogMonitor>.EnsureExist();
				}
				return inst;
			}
		}

		public ArkLog()
		{
			m_logLS = new Lib.LocalStorage("ArkLog.data");
		}

		#endregion 

		/// <summary>
		/// Map BackendCode values by the item list file
		/// </summary>
		public void LoadBackendCodeMappingTable(string fileName = "ItemList.cfg")
		{
			// Returns at once; the file is read in a coroutine, and BackendMappings is refilled
			// when it finishes.
			ArkUtility.StartAsync(startLoadingBackendCodeMapping(fileName));
		}

		System.Collections.IEnumerator startLoadingBackendCodeMapping(string fileName)
		{
			string filePath = System.IO.Path.Combine(
				Application.streamingAssetsPath,
				fileName);
			
			string data = string.Empty;
			
			ArkDebug.Log("Backend mapping file: " + filePath);
			// A path with a scheme, as streamingAssetsPath is on some platforms, cannot be read
			// with File.ReadAllText, so it is fetched through ArkConnModule instead.
			if(filePath.Contains("://")){
				ArkConnModule connModule = new ArkConnModule(filePath);
				yield return connModule;
				data = connModule.text;
			}
			else{
				data = System.IO.File.ReadAllText(filePath);
			}
			
			
			try
			{
				// Cleared first, so a failure partway leaves only the entries added before it.
				BackendMappings.Clear();

				JSON jso = new JSON();
				// The file content is decrypted, then parsed as JSON holding an ItemList array.
				jso.serialized = Lib.XXTEA.Decrypt(data, "");

				JSON[] itemList = jso.ToArray<JSON>("ItemList");
				JSON item = null;
				int id = 0;
				int type = 0;
				string name = string.Empty;
				for(int i=0; i<itemList.Length; i++)
				{
					item = itemList[i];
					id = item.ToInt("ItemCode");
					type = item.ToInt("ItemType");
					name = item.ToString("ItemName");

					// Dictionary.Add throws on a repeated ItemCode; the catch below logs the error
					// and loading stops at that entry.
					BackendMappings.Add(id, new BackendItem(id, type, name));
					ArkDebug.Log("Backend mapping loaded: " + BackendMappings[id].ToString());
				}
			}
			catch(Exception ex)
			{
				ArkDebug.LogError("loadBackendCodeMapping failed: " + ex.ToString());
			}
		}



		/// <summary>
		/// In-memory queue of record keys, oldest first; it stays null until first use, when
		/// LoadLog rebuilds it from the stored index.
		/// </summary>
		private Queue<string> _data = null;
		private Queue<string> data
		{
			get
			{
				if(_data == null)
				{
					LoadLog();
				}
				return _data;
			}
		}

		// push log to pool
		private void pushLog(string gameId, string cmdType, JSON log)
		{
			// Envelope: gameId and cmdType become the target and command passed to
			// LandeTo.SendCmd, and logData holds the record itself.
			JSON data = new JSON();
			data["gameId"] = gameId;
			data["cmdType"] = cmdType;
			data["logData"] = log;

			// A new GUID per record keeps keys unique, so records never overwrite each other in
			// storage.
			string index = logFieldPrefix + System.Guid.NewGuid().ToString();

			// The key is queued and the record stored before trimming, so when the queue exceeds
			// MaxLog the oldest record is dropped, not the new one.
			this.data.Enqueue(index);
			m_logLS.SetString(index, data.serialized);
			ensureLogLength();
			// The index is rewritten in storage on every push; SaveLog is what calls Flush.
			makeIndexList();
		}

		// remove one item from beginning
		// if pool size == 0, return null
		private JSON popLog()
		{
			// Removes the oldest record from the queue and from storage and returns it. It returns
			// null when the queue is empty or the stored text is missing, and swallows the
			// exception in both cases.
			string index = string.Empty;
			string dataJsonStr =  string.Empty;
			JSON data = null;
			bool callMi = true;

			try
			{
				index = this.data.Dequeue();
				dataJsonStr = m_logLS.GetString(index);
				m_logLS.DeleteKey(index);
				if(string.IsNullOrEmpty(dataJsonStr))
				{
					// Thrown only to reach the catch; the key has already been dequeued and
					// deleted, so the entry is dropped.
					throw new ArkException("no log data correspond to the index: " + index);
				}

				data = new JSON();
				data.serialized = dataJsonStr;
			}
			catch
			{
				// On failure the index is not rewritten here, so the stored index still lists the
				// dropped key until the next push or save rewrites it.
				callMi = false;
			}

			if(callMi)
			{
				makeIndexList();
			}
			return data;
		}

		/// <summary>
		/// Access the data in the first element of the log list without removing it.
		/// </summary>
		/// <returns>The log.</returns>
		private JSON peekLog()
		{
			// Reads the oldest record without removing it; sendLog uses this so a record stays
			// queued until the server accepts it.
			JSON data = null;

			try
			{
				string index = this.data.Peek();
				JSON peeked = new JSON();

				string dataJsonStr = m_logLS.GetString(index);

				if(string.IsNullOrEmpty(dataJsonStr))
				{
					throw new ArkException("no log data correspond to the index: " + index);
				}
				peeked.serialized = dataJsonStr;
				data = peeked;
			}
			catch
			{

			}

			return data;
		}
		private const string logVer = "v0";
		private string indexFieldName = "ArkLog_index_v0";
		/// <summary>
		/// Storage key names; records saved under other names would not be found by LoadLog.
		/// </summary>
		private string logFieldPrefix = "ArkLog_log_v0_";
		// make up list of index keys
		private void makeIndexList()
		{
			// Trims before writing, so the stored index never lists more than MaxLog keys.
			ensureLogLength();
			JSON indexData = new JSON();
			indexData["data"] = data.ToArray();
			m_logLS.SetString(indexFieldName, indexData.serialized);
		}

		/// <summary>
		/// Rewrites the index and flushes storage; LogMonitor calls this on pause and on quit.
		/// </summary>
		public void SaveLog()
		{
			makeIndexList();
			m_logLS.Flush();
			ArkDebug.Log("ArkLog.SaveLog");
		}

		public void LoadLog()
		{
			// Replaces the in-memory queue with the keys from the stored index; a missing index is
			// treated as an empty JSON object.
			_data = new Queue<string>();

			JSON indexData = new JSON();
			string indexDataJsonStr = m_logLS.GetString(indexFieldName);
			if(string.IsNullOrEmpty(indexDataJsonStr))
			{
				indexDataJsonStr = new JSON().serialized;
			}
			indexData.serialized = indexDataJsonStr;

			string[] indexes = indexData.ToArray<string>("data");
			for(int i=0; i<indexes.Length;i++)
			{
				// Stops once the queue holds more than MaxLog keys; ensureLogLength trims any
				// extra on the next push or index write.
				if(_data.Count > MaxLog)
				{
					break;
				}
				_data.Enqueue(indexes[i]);
			}
		}

		public int Count()
		{
			// Reading data loads the stored index if the queue has not been built yet.
			return data.Count;
		}

		private bool ensureLogLength()
		{
			bool changed = false;
			// Example with MaxLog 10000: a push that brings the queue to 10001 keys dequeues and
			// deletes the oldest one, leaving 10000.
			while(data.Count > MaxLog)
			{
				string index = data.Dequeue();
				m_logLS.DeleteKey(index);
				changed = true;
			}
			return changed;
		}
		/// <summary>
		/// These defaults are replaced by StartSendSchduler's arguments, whose own interval default
		/// is 300 seconds.
		/// </summary>
		float sendInterval = 60f;
		float sendTimeout = 5f;
		bool overwriteSendingAutoId = true;
		/// <summary>
		/// Each call starts another scheduler coroutine. All running loops share schedulerEnable,
		/// so StopSendSchduler ends each of them on its next tick.
		/// </summary>
		public void StartSendSchduler(LandeTo landeToToUse, float interval = 300f, float timeout = 5f, bool overwriteAutoId = true)
		{
			landeTo = landeToToUse;
			sendInterval = interval;
			sendTimeout = timeout;
			schedulerEnable = true;

			overwriteSendingAutoId = overwriteAutoId;

			ArkUtility.StartAsync(sendLogScheduler());
		}

		public void StopSendSchduler()
		{
			// Takes effect when a loop next wakes; a send chain that is already running finishes
			// first.
			schedulerEnable = false;
		}

		/// <summary>
		/// One tick: send if no chain is running, wait sendInterval seconds, then start a fresh
		/// coroutine for the next tick instead of looping inside this one.
		/// </summary>
		private System.Collections.IEnumerator sendLogScheduler()
		{
			if(!schedulerEnable)
			{
				yield break;
			}

			ArkDebug.Log("sendLog");

			// sending stays true from the first send until its chain ends, so a tick during a
			// chain does not start a second one.
			if(!sending)
			{
				// Network type taken at each tick and used in sendLog for records that logged
				// Network as 0.
				networkType = GetNetwork();
				sendLog();
			}

			yield return new WaitForSeconds(sendInterval);
			ArkUtility.StartAsync(sendLogScheduler());
		}

		private LandeTo landeTo;
		bool schedulerEnable = false;
		bool sending = false;
		int networkType;
		/// <summary>
		/// Sends the oldest record without removing it; sendLogCallback removes it once the server
		/// accepts it. The early returns leave sending false, so the next tick retries.
		/// </summary>
		private void sendLog()
		{
			JSON data = peekLog();
			if(data == null) // no more
			{
				ArkDebug.LogWarning("ArkLog.sendLog: no more log to send");
				return;
			}
			ArkDebug.Log("ArkLog.sendLog: " + data.serialized);

			// no landeTo assigned
			if(landeTo == null)
			{
				ArkDebug.LogWarning("ArkLog.sendLog: landeTo is null");
				return;
			}

			if(landeTo.NetworkStatus != LandeTo.NetStatus.NoError)
			{
				ArkDebug.LogWarning("ArkLog.sendLog: landeTo not ready");
				return;
			}

			sending = true;

			JSON logData = data.ToJSON("logData");

			if(overwriteSendingAutoId)
			{
				// The record's UserID is replaced with the connection's AutoId as an int, or with
				// 999999 when the conversion fails.
				int autoId = 999999;
				try
				{
					autoId = System.Convert.ToInt32(landeTo.AutoId);
				}
				catch
				{
					// e.g. autoId == ""
					autoId = 999999;
					ArkDebug.LogWarning("ArkLog.sendLog.autoId convert to int error");
				}

				logData["UserID"] = autoId;
			}

			// A record built while the network was Unknown (0) gets the type seen at this tick.
			if(logData.fields.ContainsKey("Network") && logData.ToInt("Network") == 0)
			{
				logData["Network"]=networkType;
			}

			// gameId and cmdType from the envelope choose the target, and the reply arrives in
			// sendLogCallback.
			landeTo.SendCmd(data.ToString("gameId"), data.ToString("cmdType"), logData, sendLogCallback, timeout:sendTimeout);
		}

		/// <summary>
		/// A failed send or a nonzero log_status leaves the record queued and ends the chain. On
		/// success the record is popped, and if more remain the next one is sent at once, so a
		/// single tick can empty the whole queue.
		/// </summary>
		private void sendLogCallback(string arkType, LandeTo.ResultStatus status, JSON cmdData, string sn, ArkConnModule connModule, JSON extraLocalData)
		{
			ArkDebug.Log("ArkLog.sendLogCallback : arkType=" + arkType + " arkStatus=" + status.ToString() + " cmdData=" + cmdData.serialized + " sn=" + sn);

			if(status != LandeTo.ResultStatus.Success)
			{
				sending = false;
				return;
			}

			if(cmdData.ToInt("log_status") != 0)
			{
				ArkDebug.LogWarning("ArkLog.sendLogCallback.log_status !=0 : ");
				sending = false;
				return;
			}

			// log sent, pop it from our pool
			popLog();

			JSON data = peekLog();
			if(data == null) // no more
			{
				sending = false;
				ArkDebug.LogWarning("ArkLog.sendLogCallback: no more log to send");
				return;
			}

			sendLog();
		}
			

		#region ArkLog User Public APIs
		public enum Channel
		{
			Unknown = 0,
			AppStore = 1,
			GooglePlay = 2,
			Facebook = 3,
			Amazon = 4,
			Web = 5,
			// ...其他通路
			Apk = 6,
			Ham = 7,
			PsnJapan = 8,
		}

		/// <summary>
		/// Written as integers by SetDistributor; existing numbers must stay as they are for
		/// records to keep their meaning.
		/// </summary>
		public enum Distributor
		{
			Unknown = 0,
			GooglePlay = 1,
			AppStore = 2,
			Facebook = 3,
			// ...其他經銷商
			TwPay = 243,
		}

		public enum Gender
		{
			Unknown = 0,
			Female =1,
			Male = 2

		}

		public enum SysType
		{
			Unknown = 0,
			Android = 1,
			iOS = 2,
			Facebook = 3,	// not in used
			PlayStation = 4,
			Windows = 5,
			Linux = 6,
		}

		public enum Network
		{
			Unknown = 0,
			Lan = 1,
			Wifi = 2,
			G2 = 3,
			G3 = 4,
			G4 = 5,
		}

		#endregion 

		#region public static methods
		/// <summary>
		/// Returns the Android value (1) on every platform; records write it as SysType.
		/// </summary>
		public static int GetSysType()
		{
			ArkLog.SysType theSysType = ArkLog.SysType.Unknown; 
			theSysType = SysType.Android;

			return (int)theSysType;
		}
		/// <summary>
		/// Maps ArkUtility.Network's text, such as "4G", to the Network enum; any other text gives
		/// Unknown (0).
		/// </summary>
		public static int GetNetwork()
		{
			ArkLog.Network theNetwork = Network.Unknown;

			switch(ArkUtility.Network)
			{
			case "Unknown":
				theNetwork = Network.Unknown;
				break;
			case "Lan":
				theNetwork = Network.Lan;
				break;
			case "Wifi":
				theNetwork = Network.Wifi;
				break;
			case "2G":
				theNetwork = Network.G2;
				break;
			case "3G":
				theNetwork = Network.G3;
				break;
			case "4G":
				theNetwork = Network.G4;
				break;
			default:
				theNetwork = Network.Unknown;
				break;
			}
			return (int)theNetwork;
		}


		public static string GetResolution()
		{
			// Pixel size as width x height, for example 1920x1080.
			return Screen.width + "x" + Screen.height;
		}

		/// <summary>
		/// Values after iLessThen60Mins count up from 1, so i1To2Hours is 2 and iMoreThan30Days is
		/// 14.
		/// </summary>
		public enum Intervals
		{
			Unknown = 0,
			iLessThen60Mins = 1,
			i1To2Hours,
			i2To3Hours,
			i3To4Hours,
			i4To5Hours,
			i5To8Hours,
			i8To12Hours,
			i12To24Hours,
			i1To2Days,
			i2To3Days,
			i3To7Days,
			i7To14Days,
			i14To30Days,
			iMoreThan30Days,
		}
		/// <summary>
		/// Checks run from the largest bound down and each test is strict, so a value on a bound
		/// lands in the lower bucket: 3600 seconds gives iLessThen60Mins and 3601 gives i1To2Hours.
		/// Zero or a negative value, including AppStart's -1, gives Unknown.
		/// </summary>
		public static int GetIntervals(long totalSeconds)
		{
			ArkLog.Intervals theIntervals = Intervals.Unknown; 

			// The top bound is 28 days in seconds, 2419200.
			if(totalSeconds > 28* 24 * 60 * 60)
			{
				theIntervals = Intervals.iMoreThan30Days;
			}
			else if(totalSeconds > 14* 24 * 60 * 60)
			{
				theIntervals = Intervals.i14To30Days;
			}
			else if(totalSeconds > 7* 24 * 60 * 60)
			{
				theIntervals = Intervals.i7To14Days;
			}
			else if(totalSeconds > 3* 24 * 60 * 60)
			{
				theIntervals = Intervals.i3To7Days;
			}
			else if(totalSeconds > 2* 24 * 60 * 60)
			{
				theIntervals = Intervals.i2To3Days;
			}
			else if(totalSeconds > 1* 24 * 60 * 60)
			{
				theIntervals = Intervals.i1To2Days;
			}
			else if(totalSeconds > 12* 60 * 60)
			{
				theIntervals = Intervals.i12To24Hours;
			}
			else if(totalSeconds > 8* 60 * 60)
			{
				theIntervals = Intervals.i8To12Hours;
			}
			else if(totalSeconds > 5* 60 * 60)
			{
				theIntervals = Intervals.i5To8Hours;
			}
			else if(totalSeconds > 4* 60 * 60)
			{
				theIntervals = Intervals.i4To5Hours;
			}
			else if(totalSeconds > 3* 60 * 60)
			{
				theIntervals = Intervals.i3To4Hours;
			}
			else if(totalSeconds > 2* 60 * 60)
			{
				theIntervals = Intervals.i2To3Hours;
			}
			else if(totalSeconds > 1* 60 * 60)
			{
				theIntervals = Intervals.i1To2Hours;
			}
			else if(totalSeconds > 0)
			{
				theIntervals = Intervals.iLessThen60Mins;
			}

			return (int)theIntervals;
		}

		/// <summary>
		/// Converts a from-type string into an LandeTo.LoginType constant.
		/// </summary>
		/// <param name="fromType">
		/// From type. Available values are: guest, android, ios, win, windows, linux, facebook, twitter, tencent
		/// </param>
		public static LandeTo.LoginType GetOpenType(string fromType)
		{
			// Any text with the tencent_ prefix maps to Tencent before the exact-match switch;
			// unlisted text throws ArkException, and a null value throws on StartsWith.
			LandeTo.LoginType loginType = LandeTo.LoginType.Unknown;
			if(fromType.StartsWith("tencent_"))	// e.g. tencent_qzone or tencent_wechat
			{
				loginType = LandeTo.LoginType.Tencent;
				return loginType;
			}
			switch(fromType)
			{
			case "guest":
				loginType = LandeTo.LoginType.Guest;
				break;
			case "android":
			case "ios":
			case "win":
			case "windows":
			case "linux":
				loginType = LandeTo.LoginType.Device;
				break;
			case "facebook":
				loginType = LandeTo.LoginType.Facebook;
				break;
			case "twitter":
				loginType = LandeTo.LoginType.Twitter;
				break;
			case "dalverex":
				loginType = LandeTo.LoginType.DALVEREX;
				break;
			case "tencent":
				loginType = LandeTo.LoginType.Tencent;
				break;
			default:
				throw new ArkException("Unknown fromType: " + fromType);
			}
			return loginType;
		}
		#endregion 

	}
}
