/*
 * Sends player commands and turns their replies into typed values and events. Each public Send
 * method packs its arguments into a JSON object and passes it to sendCmd with a command string.
 * init registers a handler under the same string. Each handler reads the reply's "status" flag,
 * parses any payload and raises a matching event whose first argument is that flag. Some handlers
 * also write results into shared state on GameManager.Inst or DataMgr.Inst, and most pass a failed
 * reply to GameManager.Inst.GameCmdError after subscribers have run. ClearMyCallback drops all
 * subscribers at once.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

using SD5;
using ValriZo;

namespace VeldaNo
{
    /// <summary>
    /// Builds on BaseHttpSystem, which supplies registerOnMsg and sendCmd; the init override is
    /// where every reply handler is bound.
    /// </summary>
    public class PlayerSystem : BaseHttpSystem
    { 
        /// <summary>
        /// Raised with (status, activated, profile). When status is false, activated is false and
        /// profile is null. Profile is also null when the reply holds no player_profile.
        /// </summary>
        public event Action<bool, bool, PlayerProfile> OnGetPlayerProfileResponse;
        /// <summary>
        /// Raised with (status, bind, profile, car info). The car info dictionary is empty, not
        /// null, when status is false.
        /// </summary>
        public event Action<bool, bool, PlayerProfile, Dictionary<string, Dictionary<string, int>>> OnGetWeChatBindStatusResponse;
        public event Action<bool> OnRebindResponse;
        public event Action<bool, List<string>> OnGetRaceListResponse;
        public event Action<bool> OnSetRaceListResponse;
        public event Action<bool> OnSetShortCutResponse;
        /// <summary>
        /// The int array is null when status is false; on success the same array is also stored in
        /// DataMgr.Inst.LocationData.
        /// </summary>
        public event Action<bool, int[]> OnGetLocationListResponse;
        public event Action<bool> OnSetLocationResponse;
        public event Action<bool, int[]> OnGetTitleListResponse;
        public event Action<bool> OnSetTitleResponse;
        public event Action<bool, string> OnGetAppPlayerIDResponse;
        public event Action<bool> OnSetScenarioInfoResponse;
        public event Action<bool> OnChangePlayerNameResponse;
        public event Action<bool, List<string>> OnGetPartnerListResponse;
        public event Action<bool> OnGetVIPInfoResponse;
        public event Action<bool> OnUpdateAppInfo;
        /// <summary>
        /// Carries the raw "data" object of the debug profile reply, passed whether status is true
        /// or false.
        /// </summary>
        public event Action<bool, JSON> DebugOnGetProfileRes;
        public event Action<bool> DebugOnSetProfileRes;
        public event Action<bool> DebugOnAddNewTitleRes;
        public event Action<bool> DebugOnAddSomethingRes;

        public PlayerSystem() : base("appCid_Player")
        {
        }

        protected override void init()
        {
            // Each handler is registered under the same command string that its Send method passes
            // to sendCmd, so renaming one side means renaming the other.
            registerOnMsg("appCmd_GetPlayerProfile", onGetPlayerProfile);
            registerOnMsg("appCmd_GetWeChatBindStatus", onGetWeChatBindStatus);
            registerOnMsg("appCmd_Rebind", onRebind);
            registerOnMsg("appCmd_SetRaceList", onSetRaceList);
            registerOnMsg("appCmd_SetShortcut", onSetShortCut);
            registerOnMsg("appCmd_GetLocationList", onGetLocationList);
            registerOnMsg("appCmd_SetLocation", onSetLocation);
            registerOnMsg("appCmd_GetTitleList", onGetTitleList);
            registerOnMsg("appCmd_SetTitle", onSetTitle);
            registerOnMsg("appCmd_GetAppPlayerID", onGetAppPlayerID);
            registerOnMsg("appCmd_SetScenarioInfo", onSetScenarioInfo);
            registerOnMsg("appCmd_UpdateAppInfo", onUpdateAppInfo);
            registerOnMsg("appCmd_ChangePlayerName", onChangePlayerName);
            registerOnMsg("appCmd_GetPartnerList", onGetPartnerList);
            // This handler is the one method here whose name starts with a capital On; it is a
            // different member from the OnGetVIPInfoResponse event it raises.
            registerOnMsg("appCmd_GetVIPInfo", OnGetVIPInfo);

            // Debug command names do not follow their handler names: debugCmd_SetPlayerProfile
            // answers SendDebugGetProfile, and debugCmd_SavePlayerProfile answers
            // SendDebugSetProfile.
            registerOnMsg("debugCmd_SetPlayerProfile", onDebugOnGetProfileRes);
            registerOnMsg("debugCmd_SavePlayerProfile", onDebugOnSetProfileRes);
            registerOnMsg("debugCmd_AddNewTitle", onDebugNewTitle);
            registerOnMsg("debugCmd_AddSomething", onDebugAddSomething);
        }

        /// <summary>
        /// Drops every subscriber so listeners from an earlier screen are not invoked.
        /// OnChangePlayerNameResponse, OnGetPartnerListResponse, OnGetVIPInfoResponse and
        /// OnUpdateAppInfo are reset here as well.
        /// </summary>
        protected override void ClearMyCallback() 
        {
            OnGetPlayerProfileResponse = null;
            OnGetWeChatBindStatusResponse = null;
            OnRebindResponse = null;
            OnGetRaceListResponse = null;
            OnSetRaceListResponse = null;
            OnSetShortCutResponse = null;
            OnGetLocationListResponse = null;
            OnSetLocationResponse = null;
            OnGetTitleListResponse = null;
            OnSetTitleResponse = null;
            OnGetAppPlayerIDResponse = null;
            OnSetScenarioInfoResponse = null;
            OnChangePlayerNameResponse = null;
            OnGetPartnerListResponse = null;
            OnGetVIPInfoResponse = null;
            OnUpdateAppInfo = null;

            DebugOnGetProfileRes = null;
            DebugOnSetProfileRes = null;
            DebugOnAddNewTitleRes = null;
            DebugOnAddSomethingRes = null;
        }

        public void SendGetPlayerProfile()
        {
            sendCmd("appCmd_GetPlayerProfile");
        }

        /// <summary>
        /// Sends the external id and access token as strings; the reply arrives in
        /// onGetWeChatBindStatus with the bind state, a profile and per-car data.
        /// </summary>
        public void SendGetWeChatBindStatus(string from_id, string access_token)
        {
            JSON data = new JSON();
            data["from_id"] = from_id;
            data["access_token"] = access_token;
            sendCmd("appCmd_GetWeChatBindStatus", data);
        }

        /// <summary>
        /// All four values go out as strings under their parameter names; the reply, handled by
        /// onRebind, reports only status.
        /// </summary>
        public void SendRebind(string target_id, string from_id, string from_type, string access_token)
        {
            JSON data = new JSON();
            data["target_id"] = target_id;
            data["from_id"] = from_id;
            data["from_type"] = from_type;
            data["access_token"] = access_token;
            sendCmd("appCmd_Rebind", data);
        }

        public void SendSetRaceList(List<string> car_list)
        {
            JSON data = new JSON();
            // The list goes into the payload as given under car_list; OnSetRaceListResponse
            // reports only whether the server accepted it.
            data["car_list"] = car_list;
            sendCmd("appCmd_SetRaceList", data);
        }

        /// <summary>
        /// Copies every ShortCutInfo setting into the payload. GameMode, GearType and Camera are
        /// sent as their integer enum values, so reordering those enums changes what the server
        /// receives.
        /// </summary>
        public void SendSetShortCut(ShortCutInfo shortcut)
        {
            JSON data = new JSON();
            data["enable"] = shortcut.Enable;
            data["tuning"] = shortcut.Tuning;
            data["mode"] = (int)shortcut.GameMode;
            data["car_select"] = shortcut.CarSelect;
            data["default_car"] = shortcut.DefaultCar;
            data["gear_type"] = (int)shortcut.GearType;
            data["camera"] = (int)shortcut.Camera;
            data["graphics"] = shortcut.Graphics;
            data["drive_assist"] = shortcut.DriveAssist;
            data["use_gear_type"] = shortcut.UseGearType;
            data["first_person_hud_style_idx"] = shortcut.FirstPersonHudStyleIdx;
            data["take_photo"] = shortcut.TakePhoto;
            data["show_player_photo_front"] = shortcut.ShowPlayerPhotoFront;
            data["show_player_photo_back"] = shortcut.ShowPlayerPhotoBack;
            sendCmd("appCmd_SetShortcut", data);
        }

        public void SendGetLocationList()
        {
            sendCmd("appCmd_GetLocationList");
        }

        /// <summary>
        /// Sends a single location id under "location"; onSetLocation returns only status.
        /// </summary>
        public void SendSetLoaction(int id)
        {
            JSON data = new JSON();
            data["location"] = id;
            sendCmd("appCmd_SetLocation", data);
        }

        public void SendGetTitleList()
        {
            sendCmd("appCmd_GetTitleList");
        }

        public void SendSetTitle(int id)
        {
            JSON data = new JSON();
            data["title"] = id;
            sendCmd("appCmd_SetTitle", data);
        }

        public void SendGetAppPlayerID()
        {
            sendCmd("appCmd_GetAppPlayerID");
        }

        public void SendSetScenarioInfo(ScenarioInfo scenario)
        {
            JSON data = new JSON();
            data["Secretary"] = scenario.Secretary;
            data["SecretarySkin"] = scenario.SecretarySkin;
            data["GarageRank"] = scenario.GarageRank;
            data["VictoryIntro"] = scenario.VictoryPerformance;
            data["VictoryPerformance"] = scenario.BonusPerformance;
            sendCmd("appCmd_SetScenarioInfo", data);
        }

        /// <summary>
        /// Reports the local build to the server: Version from LocalConfig, Channel as its integer
        /// enum value, and under BundleVersion the string returned by GetAssetBundleUrl.
        /// </summary>
        public void SendUpdateAppInfo()
        {
            JSON data = new JSON();
            data["Version"] = GameManager.Inst.LocalConfig.Version;
            data["Channel"] = (int)GameManager.Inst.LocalConfig.Channel;
            data["BundleVersion"] = GameManager.Inst.GetAssetBundleUrl();
            sendCmd("appCmd_UpdateAppInfo", data);
        }

        public void SendChangePlayerName(string name)
        {
            JSON data = new JSON();
            data["name"] = name;
            sendCmd("appCmd_ChangePlayerName", data);
        }

        public void SendGetPartnerList()
        {
            sendCmd("appCmd_GetPartnerList");
        }

        public void SendGetVIPInfo()
        {
            sendCmd("appCmd_GetVIPInfo");
        }

        /// <summary>
        /// Sends the id list under "title"; DebugOnAddNewTitleRes receives only status.
        /// </summary>
        public void SendDebugNewTitles(List<int> data)
        {
            JSON json = new JSON();
            json["title"] = data;
            sendCmd("debugCmd_AddNewTitle", json);
        }

        public void SendDebugGetProfile(String carId)
        {
            JSON data = new JSON();
            data["carprofile_id"] = carId;
            sendCmd("debugCmd_SetPlayerProfile", data);
        }

        /// <summary>
        /// The profile object is serialized to an indented JSON string and sent as the text value
        /// of "profile", not as a nested object.
        /// </summary>
        public void SendDebugSetProfile(JSON data)
        {
            JSON json = new JSON();
            json["profile"] = Serializer.Serialize(data, formatting: Formatting.Indented);
            sendCmd("debugCmd_SavePlayerProfile", json);
        }

        /// <summary>
        /// Each field has a matching key of the same name that SendDebugAddSomething writes into
        /// its payload.
        /// </summary>
        public class DebugPlayrerProfileData
        {
            public List<int> title;
            public int rankingEXP;
            public int milage;
            public int sDCoin;
            public int diamond;
            public int dd_coin;
            public int trophyGold;
            public int trophySilver;
            public int trophyCopper;
            public int defeatLocalRace;        
            public int defeatGlobalRace;
            public int buffExp;             
            public int buffSDCoin;
        }

        public void SendDebugAddSomething(DebugPlayrerProfileData data)
        {
            JSON json = new JSON();

            // Title is left out when no list is given. Every numeric field below is always sent,
            // even when it is zero, so an unset field goes out as 0.
            if (data.title != null)
            {
                json["title"] = data.title;
            }
            json["rankingEXP"] = data.rankingEXP;
            json["milage"] = data.milage;
            json["sDCoin"] = data.sDCoin;
            json["diamond"] = data.diamond;
            json["dd_coin"] = data.dd_coin;
            json["trophyGold"] = data.trophyGold;
            json["trophySilver"] = data.trophySilver;
            json["trophyCopper"] = data.trophyCopper;
            json["defeatLocalRace"] = data.defeatLocalRace;
            json["defeatGlobalRace"] = data.defeatGlobalRace;
            json["buffExp"] = data.buffExp;
            json["buffSDCoin"] = data.buffSDCoin;

            sendCmd("debugCmd_AddSomething", json);
        }

        /// <summary>
        /// Deserializes the player_profile object and publishes it. When status is false, activated
        /// stays false and profile stays null before the event is raised.
        /// </summary>
        void onGetPlayerProfile(JSON json)
        {
            bool status = json.ToBoolean("status");

            bool isActivated = false;
            PlayerProfile playerProfile = null;
            if (status)
            {
                JSON json_data = json.ToJSON("data");
                isActivated = json_data.ToBoolean("activated");
                // IsActiveAcc is set only when ToJSON yields a profile object, so a reply without
                // one leaves the previous value in GameManager.
                if (json_data.ToJSON("player_profile") != null)
                {
                    JSON profileJson = json_data.ToJSON("player_profile");
                    // profileJson.serialized is the object's text form; Serializer.Deserialize
                    // maps it onto PlayerProfile in one step.
                    playerProfile = Serializer.Deserialize<PlayerProfile>(profileJson.serialized);
                    GameManager.Inst.IsActiveAcc = isActivated;
                    // An unactivated account's profile still reaches subscribers through the
                    // event, but it is not stored, so DataMgr keeps whatever profile it held
                    // before.
                    if(isActivated)
                    {
                        DataMgr.Inst.PlayerProfile = playerProfile;
                    }                   
                }
            }

            // Subscribers run before GameCmdError, so they see a failure before the shared error
            // handling does.
            if(OnGetPlayerProfileResponse != null)
            {
                OnGetPlayerProfileResponse(status, isActivated, playerProfile);
            }
            
            if(!status)
            {
                GameManager.Inst.GameCmdError(json);
            }
        }

        /// <summary>
        /// Unlike onGetPlayerProfile, this handler fills the profile field by field and stores
        /// nothing in DataMgr; results reach callers only through the event.
        /// </summary>
        void onGetWeChatBindStatus(JSON json)
        {
            bool tempStatus = json.ToBoolean("status");

            bool tempIsBind = false;
            PlayerProfile playerProfile = null;
            Dictionary<string, Dictionary<string, int>> tempCarInfo = new Dictionary<string, Dictionary<string, int>>();
            if (tempStatus)
            {
                JSON json_data = json.ToJSON("data");
                bool tempIsActivated = json_data.ToBoolean("activated");
                tempIsBind = json_data.ToBoolean("bind");
                // bind_ark_id is read here but applied only after the car data is parsed, and only
                // when a profile was built.
                string tempStrBindId = json_data.ToString("bind_ark_id");

                if (json_data.ToJSON("player_profile") != null)
                {
                    // Each profile field has its own ToX call with a fixed key, so a new
                    // PlayerProfile field needs a matching line here before it is filled.
                    playerProfile = new PlayerProfile();

                    JSON profileJson = json_data.ToJSON("player_profile");

                    playerProfile.ArkId = profileJson.ToString("ark_id");
                    playerProfile.Name = profileJson.ToString("name");
                    playerProfile.raw_name = profileJson.ToString("raw_name");
                    playerProfile.DD_coin = profileJson.ToInt("dd_coin");
                    playerProfile.Ranking = (PlayerRank)profileJson.ToInt("ranking");
                    playerProfile.RankingExp = profileJson.ToInt("rankingEXP");
                    playerProfile.SDCoin = profileJson.ToInt("sDCoin");
                    playerProfile.Diamond = profileJson.ToInt("diamond");
                    playerProfile.Diamond_Consume = profileJson.ToInt("diamond_consume");
                    // diamond_accu is read as a 64-bit value, milage as a float, and ranking is
                    // cast from int to PlayerRank; the other fields are ints, strings, a list or
                    // an array.
                    playerProfile.Diamond_accu = profileJson.ToInt64("diamond_accu");
                    playerProfile.Milage = profileJson.ToFloat("milage");
                    playerProfile.TeamId = profileJson.ToString("teamID");
                    playerProfile.TitleCurrent = profileJson.ToString("titleCurrent");
                    playerProfile.WinLocal = profileJson.ToInt("winLocal");
                    playerProfile.WinSingle = profileJson.ToInt("winSingle");
                    playerProfile.WinDouble = profileJson.ToInt("winDouble");
                    playerProfile.WinFour = profileJson.ToInt("winFour");
                    playerProfile.TrophyGold = profileJson.ToInt("trophyGold");
                    playerProfile.TrophySilver = profileJson.ToInt("trophySilver");
                    playerProfile.TrophyCopper = profileJson.ToInt("trophyCopper");
                    playerProfile.RaceListCar = profileJson.ToList<string>("raceListCar");
                    playerProfile.DefeatLocalRace = profileJson.ToInt("defeatLocalRace");
                    playerProfile.DefeatGlobalRace = profileJson.ToInt("defeatGlobalRace");
                    playerProfile.SD4DefeatLocal = profileJson.ToInt("sd4DefeatLocal");
                    playerProfile.SD4DefeatGlobal = profileJson.ToInt("sd4DefeatGlobal");
                    playerProfile.TitleCurrent = profileJson.ToString("titleCurrent");
                    playerProfile.Titles = profileJson.ToArray<string>("titles");
                    playerProfile.Location = profileJson.ToString("location");
                    // Avatar is filled by Avatar.Setup from the nested "avatar" object.
                    Avatar avatarInfo = new Avatar();
                    avatarInfo.Setup(profileJson.ToJSON("avatar"));
                    playerProfile.Avatar = avatarInfo;
                }

                // car_info maps each key to an array of objects, and the fields of all objects in
                // one array are merged into one dictionary. For example, {"a":[{"x":1},{"y":2}]}
                // gives tempCarInfo["a"] = {x:1, y:2}. A field name repeated across objects of the
                // same array makes Dictionary.Add throw.
                JSON json_cardata = json_data.ToJSON("car_info");
                foreach(string key in json_cardata.fields.Keys)
                {
                    JSON[] tempJson = json_cardata.ToArray<JSON>(key);
                    Dictionary<string, int> tempDic = new Dictionary<string, int>();
                    for(int i = 0; i < tempJson.Length; i++)
                    {
                        foreach(string key1 in tempJson[i].fields.Keys)
                        {
                            tempDic.Add(key1, tempJson[i].ToInt(key1));
                        }                        
                    }
                    tempCarInfo.Add(key, tempDic);
                }
                
                
                // A non-empty bind_ark_id replaces the ark_id read from the profile, so
                // subscribers see the bound account's id.
                if( playerProfile != null && !string.IsNullOrEmpty(tempStrBindId))
                {
                    playerProfile.ArkId = tempStrBindId;
                }
            }

            if (OnGetWeChatBindStatusResponse != null)
            {
                OnGetWeChatBindStatusResponse(tempStatus, tempIsBind, playerProfile, tempCarInfo);
            }

            if (!tempStatus)
            {
                GameManager.Inst.GameCmdError(json);
            }
        }

        /// <summary>
        /// Raises its event with the status alone, then passes a failed reply to GameCmdError. The
        /// status-only handlers below follow the same order.
        /// </summary>
        void onRebind(JSON json)
        {
            bool tempStatus = json.ToBoolean("status");            

            if (OnRebindResponse != null)
            {
                OnRebindResponse(tempStatus);
            }

            if (!tempStatus)
            {
                GameManager.Inst.GameCmdError(json);
            }
        }

        void onSetRaceList(JSON json)
        {
            bool tempStatus = json.ToBoolean("status");

            if (OnSetRaceListResponse != null)
            {
                OnSetRaceListResponse(tempStatus);
            }
            if (!tempStatus)
            {
                GameManager.Inst.GameCmdError(json);
            }
        }

        void onSetShortCut(JSON json)
        {
            bool tempStatus = json.ToBoolean("status");

            if (OnSetShortCutResponse != null)
            {
                OnSetShortCutResponse(tempStatus);
            }
            if (!tempStatus)
            {
                GameManager.Inst.GameCmdError(json);
            }
        }

        /// <summary>
        /// Location ids are stored in DataMgr.Inst.LocationData only on success. On failure the
        /// event gets null and DataMgr keeps its old array.
        /// </summary>
        void onGetLocationList(JSON json)
        {
            bool tempStatus = json.ToBoolean("status");

            int[] tempLocations = null;
            if (tempStatus)
            {
                tempLocations = json.ToArray<int>("data");
                DataMgr.Inst.LocationData = tempLocations;
            }
            if (OnGetLocationListResponse != null)
            {
                OnGetLocationListResponse(tempStatus, tempLocations);
            }
            if (!tempStatus)
            {
                GameManager.Inst.GameCmdError(json);
            }
        }

        void onSetLocation(JSON json)
        {
            bool tempStatus = json.ToBoolean("status");

            if (OnSetLocationResponse != null)
            {
                OnSetLocationResponse(tempStatus);
            }
            if (!tempStatus)
            {
                GameManager.Inst.GameCmdError(json);
            }
        }

        /// <summary>
        /// Title ids go only to subscribers, and nothing is cached. The array is null on failure.
        /// </summary>
        void onGetTitleList(JSON json)
        {
            bool tempStatus = json.ToBoolean("status");

            int[] tempTitles = null;
            if (tempStatus)
            {
                tempTitles = json.ToArray<int>("data");
            }
            if (OnGetTitleListResponse != null)
            {
                OnGetTitleListResponse(tempStatus, tempTitles);
            }
            if (!tempStatus)
            {
                GameManager.Inst.GameCmdError(json);
            }
        }

        void onSetTitle(JSON json)
        {
            bool tempStatus = json.ToBoolean("status");

            if (OnSetTitleResponse != null)
            {
                OnSetTitleResponse(tempStatus);
            }
            if (!tempStatus)
            {
                GameManager.Inst.GameCmdError(json);
            }
        }

        /// <summary>
        /// On success the id string is cached in GameManager.Inst.AppPlayerID. On failure the event
        /// gets an empty string and the cached id is left as it was.
        /// </summary>
        void onGetAppPlayerID(JSON json)
        {
            bool tempStatus = json.ToBoolean("status");

            string appPlayerID = string.Empty;
            if (tempStatus)
            {
                appPlayerID = json.ToString("data");
                GameManager.Inst.AppPlayerID = appPlayerID;
            }
            if (OnGetAppPlayerIDResponse != null)
            {
                OnGetAppPlayerIDResponse(tempStatus, appPlayerID);
            }
            if (!tempStatus)
            {
                GameManager.Inst.GameCmdError(json);
            }
        }

        void onSetScenarioInfo(JSON json)
        {
            bool tempStatus = json.ToBoolean("status");

            if (OnSetScenarioInfoResponse != null)
            {
                OnSetScenarioInfoResponse(tempStatus);
            }
            if (!tempStatus)
            {
                GameManager.Inst.GameCmdError(json);
            }
        }

                    
        void onChangePlayerName(JSON json)
        {
            bool tempStatus = json.ToBoolean("status");

            if (OnChangePlayerNameResponse != null)
            {
                OnChangePlayerNameResponse(tempStatus);
            }
            if (!tempStatus)
            {
                GameManager.Inst.GameCmdError(json);
            }
        }

        /// <summary>
        /// idList stays null on failure, so subscribers must check status before reading it.
        /// </summary>
        void onGetPartnerList(JSON json)
        {
            bool status = json.ToBoolean("status");

            List<string> idList = null;
            if (status)
            {
                idList = json.ToList<string>("data");
            }
            if (OnGetPartnerListResponse != null)
            {
                OnGetPartnerListResponse(status, idList);
            }
            if (!status)
            {
                GameManager.Inst.GameCmdError(json);
            }
        }

        /// <summary>
        /// Answers SendUpdateAppInfo and reports only status.
        /// </summary>
        void onUpdateAppInfo(JSON json)
        {
            bool status = json.ToBoolean("status");

            if (OnUpdateAppInfo != null)
            {
                OnUpdateAppInfo(status);
            }
            if (!status)
            {
                GameManager.Inst.GameCmdError(json);
            }
        }

        /// <summary>
        /// Builds a VIPInfo from the data object and stores it in DataMgr.Inst.VIPInfoData before
        /// the event fires, because the event itself carries only status. On failure GameCmdError
        /// runs before subscribers, the reverse of most handlers here.
        /// </summary>
        void OnGetVIPInfo(JSON json)
        {
            bool status = json.ToBoolean("status");

            JSON js_data = null;
            int[] diamond_consume_tab = null;
            int[] sd_item_discount = null;
            int[] diamond_item_discount = null;
            string[] level_gift = null;
            if (status)
            {
                js_data = json.ToJSON("data");

                VIPInfo vipInfo = new VIPInfo();
                vipInfo.Lv = js_data.ToInt("level");
                // vip_time is read as a double and truncated to long, so 1700.9 becomes 1700.
                vipInfo.VipTime = (long)js_data.ToDouble("vip_time");
                diamond_consume_tab = js_data.ToArray<int>("diamond_consume_tab");
                sd_item_discount = js_data.ToArray<int>("sd_item_discount");
                diamond_item_discount = js_data.ToArray<int>("diamond_item_discount");
                level_gift = js_data.ToArray<string>("level_gift");

                // Each array is copied into its list only when present; a null array leaves that
                // VIPInfo list as the new object had it. Consume values are widened from int to
                // long as they are copied.
                if (diamond_consume_tab != null)
                {
                    vipInfo.ConsumeTabList = new List<long>();
                    for(int i = 0; i < diamond_consume_tab.Length; ++i)
                    {
                        vipInfo.ConsumeTabList.Add(diamond_consume_tab[i]);
                    }
                }
                if(sd_item_discount!=null)
                {
                    vipInfo.SdDiscountList = new List<int>();
                    for (int i = 0; i < sd_item_discount.Length; ++i)
                    {
                        vipInfo.SdDiscountList.Add(sd_item_discount[i]);
                    }
                }
                if(diamond_item_discount!=null)
                {
                    vipInfo.DiamondDiscountList = new List<int>();
                    for (int i = 0; i < diamond_item_discount.Length; ++i)
                    {
                        vipInfo.DiamondDiscountList.Add(diamond_item_discount[i]);
                    }
                }
                if(level_gift!=null)
                {
                    vipInfo.LevelGift = new List<string>();
                    for (int i = 0; i < level_gift.Length; ++i)
                    {
                        vipInfo.LevelGift.Add(level_gift[i]);
                    }
                }           
                // The stored object is replaced only on success, so a failed reply keeps the
                // previous VIP data in DataMgr.
                DataMgr.Inst.VIPInfoData = vipInfo;             
            }
            else
            {
                GameManager.Inst.GameCmdError(json);
            }

            if (OnGetVIPInfoResponse != null)
            {
                OnGetVIPInfoResponse(status);
            }            
        }

        /// <summary>
        /// Forwards the data object even when status is false; subscribers must check status before
        /// using it.
        /// </summary>
        void onDebugOnGetProfileRes(JSON json)
        {
            bool status = json.ToBoolean("status");

            JSON data = json.ToJSON("data");
            if (DebugOnGetProfileRes != null)
            {
                DebugOnGetProfileRes(status, data);
            }
            if (!status)
            {
                GameManager.Inst.GameCmdError(json);
            }
        }

        /// <summary>
        /// This handler and the two below only forward status; a failed debug reply is never passed
        /// to GameCmdError.
        /// </summary>
        void onDebugOnSetProfileRes(JSON json)
        {
            if (DebugOnSetProfileRes != null)
            {
                DebugOnSetProfileRes(json.ToBoolean("status"));
            }
        }

        void onDebugNewTitle(JSON json)
        {
            if (DebugOnAddNewTitleRes != null)
            {
                DebugOnAddNewTitleRes(json.ToBoolean("status"));
            }
        }

        void onDebugAddSomething(JSON json)
        {
            if (DebugOnAddSomethingRes != null)
            {
                DebugOnAddSomethingRes(json.ToBoolean("status"));
            }
        }
    }
}
