/*
 * Manages a player's cars on the server. It fetches every car with its outfits, upgrades, partners
 * and story records, and it changes transmission, outfits, component levels and race partner
 * lists. Each Send method builds a small JSON payload and sends one command, and init pairs each
 * command name with a reply handler. Handlers read the status flag, parse data where there is any
 * and raise their event; most then pass failures to GameManager.GameCmdError. Only the full car
 * fetch writes to DataMgr, where it replaces PlayerCarProfileList on success.
 */
using System.Collections.Generic;
using UnityEngine;
using ValriZo;
using Ark;
using SD5;

namespace VeldaNo
{
    public class CarSystem : BaseHttpSystem
    {
        public event System.Action<bool, List<CarProfile>> OnGetPlayerAllCarResponse;

        public event System.Action<bool> OnSetTransmissionResponse;

        public event System.Action<bool> OnSetCurrentOutfitResponse;

        public event System.Action<bool> OnSetCustomOutfitResponse;

        public event System.Action<bool> OnUseCustomOutfitResponse;

        public event System.Action<bool, int, int, CarProfile> OnUpgradeComponentLevelResponse;

        public event System.Action<bool> OnSetRacePartnerListResponse;

        public event System.Action<bool, List<string>> OnGetRacePartnerListResponse;

        public event System.Action<bool, List<string>> OnGetPartnerListResponse;

        public event System.Action<bool> OnRemoveOutfitResponse;

        public event System.Action<bool> DebugOnAddPartnerRes;

        /// <summary>
        /// True keeps the base class's default restart popup, and init registers no per-command
        /// error handler, so transport errors of these commands take that route.
        /// </summary>
        public CarSystem() : base("appCid_Car", true)
        {

        }

        /// <summary>
        /// 可以被繼承的.
        /// </summary>
        protected override void init()
        {
            // 註冊Http Callback.
            registerOnMsg("appCmd_GetPlayerAllCar", onGetPlayerAllCar);
            registerOnMsg("appCmd_SetTransmission", onSetTransmission);
            registerOnMsg("appCmd_SetCurrentOutfit", onSetCurrentOutfit);
            registerOnMsg("appCmd_SetCustomOutfit", onSetCustomOutfit);
            registerOnMsg("appCmd_UseCustomOutfit", onUseCustomOutfit);
            registerOnMsg("appCmd_UpgradeComponentLevel", onUpgradeComponentLevel);
            registerOnMsg("appCmd_SetRaceList", onSetRacePartnerList);
            registerOnMsg("appCmd_GetRaceList", onGetRacePartnerList);
            registerOnMsg("appCmd_GetPartnerList", onGetPartnerList);
            registerOnMsg("appCmd_RemoveOutfit", onRemoveOutfit);
            // A debug command whose reply only reports its status to DebugOnAddPartnerRes.
            registerOnMsg("debugCmd_AddSomething", onDebugAddPartner);
        }

        /// <summary>
        /// BaseHttpSystem.ClearAllCallback calls this. Every event of this class is dropped, so
        /// replies that arrive afterwards still run their handlers but reach no listener.
        /// </summary>
        protected override void ClearMyCallback()
        {
            OnGetPlayerAllCarResponse = null;
            OnSetTransmissionResponse = null;
            OnSetCurrentOutfitResponse = null;
            OnSetCustomOutfitResponse = null;
            OnUseCustomOutfitResponse = null;
            OnUpgradeComponentLevelResponse = null;
            OnSetRacePartnerListResponse = null;
            OnGetRacePartnerListResponse = null;
            OnGetPartnerListResponse = null;
            OnRemoveOutfitResponse = null;
            DebugOnAddPartnerRes = null;
        }

        /// <summary>
        /// 取得玩家所有車輛資料
        /// </summary>
        public void SendGetPlayerAllCar()
        {
            // Carries no payload; the reply holds an array of car objects, which onGetPlayerAllCar
            // parses.
            sendCmd("appCmd_GetPlayerAllCar");
        }

        /// <summary>
        /// The transmission is sent as an int together with the model it applies to.
        /// </summary>
        public void SendSetTransmission(string model_name, int transmission)
        {
            JSON data = new JSON();
            data["model_name"] = model_name;
            data["transmission"] = transmission;
            sendCmd("appCmd_SetTransmission", data);
        }

        /// <summary>
        /// Sends the model and its list of outfit item ids.
        /// </summary>
        public void SendSetCurrentOutfit(string model_name, List<string> outfit_list)
        {
            JSON data = new JSON();
            data["model_name"] = model_name;
            data["outfit_list"] = outfit_list;
            sendCmd("appCmd_SetCurrentOutfit", data);
        }

        /// <summary>
        /// Sends the same fields as SendSetCurrentOutfit plus outfit_id.
        /// </summary>
        public void SendSetCustomOutfit(int outfit_id, string model_name, List<string> outfit_list)
        {
            JSON data = new JSON();
            data["outfit_id"] = outfit_id;
            data["model_name"] = model_name;
            data["outfit_list"] = outfit_list;
            sendCmd("appCmd_SetCustomOutfit", data);
        }

        /// <summary>
        /// Sends only the outfit id and the model, with no item list.
        /// </summary>
        public void SendUseCustomOutfit(int outfit_id, string model_name)
        {
            JSON data = new JSON();
            data["outfit_id"] = outfit_id;
            data["model_name"] = model_name;
            sendCmd("appCmd_UseCustomOutfit", data);
        }

        /// <summary>
        /// The reply to this command carries coin and diamond amounts plus upgrade data, all parsed
        /// in onUpgradeComponentLevel.
        /// </summary>
        public void SendUpgradeComponentLevel(string model_name, string component_name)
        {
            JSON data = new JSON();
            data["model_name"] = model_name;
            data["component_name"] = component_name;
            sendCmd("appCmd_UpgradeComponentLevel", data);
        }

        public void SendSetRacePartnerList(string carId, List<string> partners)
        {
            JSON data = new JSON();
            // The car id goes under the model_name key, the same key the other car commands use
            // for the model.
            data["model_name"] = carId;
            data["partner_list"] = partners;
            sendCmd("appCmd_SetRaceList", data);
        }

        /// <summary>
        /// The reply's data is a plain string list of partner ids for this car.
        /// </summary>
        public void SendGetRacePartnerList(string carId)
        {
            JSON data = new JSON();
            data["model_name"] = carId;
            sendCmd("appCmd_GetRaceList", data);
        }

        /// <summary>
        /// Carries no payload; the reply is a plain string list under data.
        /// </summary>
        public void SendGetPartnerList()
        {
            sendCmd("appCmd_GetPartnerList");
        }

        public void SendRemoveCurrentOutfit(string carId, List<int> typeList, int outfit = -1)
        {
            JSON data = new JSON();

            data["model_name"] = carId;

            data["type_list"] = typeList;

            // -1 is the default and means no custom id is sent; any other value, such as 3, adds
            // custom_id 3 to the payload.
            if (outfit != -1)
            {
                data["custom_id"] = outfit;
            }
            sendCmd("appCmd_RemoveOutfit", data);
        }

        public void SendDebugAddPartner(string carId, string partnerId)
        {
            JSON data = new JSON();
            data["model_name"] = carId;
            data["partner"] = partnerId;
            sendCmd("debugCmd_AddSomething", data);
        }

        // 回應者.
        private void onGetPlayerAllCar(JSON json)
        {
            bool isSuccess = json.ToBoolean("status");

            // Starts empty; on failure listeners get it empty and DataMgr is not touched.
            List<CarProfile> carList = new List<CarProfile>();

            if (isSuccess)
            {
                JSON[] jsonData = json.ToArray<JSON>("data");

                for (int i = 0; i < jsonData.Length; i++)
                {
                    // Null entries are skipped, so the result can hold fewer cars than the array;
                    // for example, [car, null, car] yields two profiles.
                    if (jsonData[i] != null)
                    {
                        JSON carJsonData = jsonData[i];
                        CarProfile carProfile = new CarProfile();
                        // Model name, car type (cast from an int), level and license number come
                        // straight from the car's top-level fields.
                        carProfile.ModelName = carJsonData.ToString("ModelName");
                        carProfile.CarType = (CarType)carJsonData.ToInt("CarType");
                        carProfile.Level = carJsonData.ToInt("Level");
                        carProfile.LicenseNumber = carJsonData.ToString("LicenseNumber");

                        // OutfitCurrent is copied field by field into fifteen named parts, each
                        // kept as a string id.
                        CarOutfitIDProfile defaultOutfitIDProfile = new CarOutfitIDProfile();

                        JSON outfitCurrentJSON = carJsonData.ToJSON("OutfitCurrent");
                        defaultOutfitIDProfile.Wheel = outfitCurrentJSON.ToString("Wheel");
                        defaultOutfitIDProfile.Tachometer = outfitCurrentJSON.ToString("Tachometer");
                        defaultOutfitIDProfile.TachometerStyle = outfitCurrentJSON.ToString("TachometerStyle");
                        defaultOutfitIDProfile.LicensePlate = outfitCurrentJSON.ToString("LicensePlate");
                        defaultOutfitIDProfile.Glass = outfitCurrentJSON.ToString("Glass");
                        defaultOutfitIDProfile.HeadLight = outfitCurrentJSON.ToString("HeadLight");
                        defaultOutfitIDProfile.Sticker = outfitCurrentJSON.ToString("Sticker");
                        defaultOutfitIDProfile.Caliper = outfitCurrentJSON.ToString("Caliper");
                        defaultOutfitIDProfile.LEDColor = outfitCurrentJSON.ToString("LEDColor");
                        defaultOutfitIDProfile.Paint = outfitCurrentJSON.ToString("Paint");
                        defaultOutfitIDProfile.Decal = outfitCurrentJSON.ToString("Decal");
                        defaultOutfitIDProfile.LEDPattern = outfitCurrentJSON.ToString("LEDPattern");
                        defaultOutfitIDProfile.TailLight = outfitCurrentJSON.ToString("TailLight");
                        defaultOutfitIDProfile.Speedometer = outfitCurrentJSON.ToString("Speedometer");
                        defaultOutfitIDProfile.Wing = outfitCurrentJSON.ToString("Wing");

                        carProfile.DefaultOutfitIDProfile = defaultOutfitIDProfile;

                        // Each OutfitList entry is copied with the same fifteen fields into a
                        // fresh list, in server order.
                        JSON[] outfitList = carJsonData.ToArray<JSON>("OutfitList");
                        carProfile.OutfitIDProfileList = new List<CarOutfitIDProfile>();
                        for (int j = 0; j < outfitList.Length; j++)
                        {
                            JSON outfitListJSON = outfitList[j];
                            CarOutfitIDProfile outfitIDProfile = new CarOutfitIDProfile();
                            outfitIDProfile.Wheel = outfitListJSON.ToString("Wheel");
                            outfitIDProfile.Tachometer = outfitListJSON.ToString("Tachometer");
                            outfitIDProfile.TachometerStyle = outfitListJSON.ToString("TachometerStyle");
                            outfitIDProfile.LicensePlate = outfitListJSON.ToString("LicensePlate");
                            outfitIDProfile.Glass = outfitListJSON.ToString("Glass");
                            outfitIDProfile.HeadLight = outfitListJSON.ToString("HeadLight");
                            outfitIDProfile.Sticker = outfitListJSON.ToString("Sticker");
                            outfitIDProfile.Caliper = outfitListJSON.ToString("Caliper");
                            outfitIDProfile.LEDColor = outfitListJSON.ToString("LEDColor");
                            outfitIDProfile.Paint = outfitListJSON.ToString("Paint");
                            outfitIDProfile.Decal = outfitListJSON.ToString("Decal");
                            outfitIDProfile.LEDPattern = outfitListJSON.ToString("LEDPattern");
                            outfitIDProfile.TailLight = outfitListJSON.ToString("TailLight");
                            outfitIDProfile.Speedometer = outfitListJSON.ToString("Speedometer");
                            outfitIDProfile.Wing = outfitListJSON.ToString("Wing");
                            carProfile.OutfitIDProfileList.Add(outfitIDProfile);
                        }

                        // Upgrades, and further down the story records, are rebuilt by passing the
                        // sub-object's serialized text to Serializer.Deserialize instead of
                        // reading fields one by one.
                        carProfile.Upgrades = Serializer.Deserialize<CarUpgrade>(carJsonData.ToJSON("Upgrades").serialized);
                        carProfile.RaceListPartner = carJsonData.ToList<string>("RaceListPartner");

                        carProfile.Partners = new Dictionary<string, PartnerProfile>();
                        // partners is an object keyed by partner id. Each key becomes both the
                        // dictionary key and PartnerProfile.Id, and level and exp are read from
                        // its value.
                        JSON jsonPartners = carJsonData.ToJSON("partners");
                        foreach (var item in jsonPartners.fields)
                        {
                            PartnerProfile partnerProfile = new PartnerProfile();
                            JSON partnerJson = jsonPartners.ToJSON(item.Key);
                            partnerProfile.Id = item.Key;
                            partnerProfile.Level = partnerJson.ToInt("level");
                            partnerProfile.Exp = partnerJson.ToInt("exp");
                            carProfile.Partners.Add(item.Key, partnerProfile);
                        }
                        // StoryRound is a plain int, while RecStoryMode is deserialized into
                        // CarRecord entries keyed by string.
                        carProfile.StoryRound = carJsonData.ToInt("StoryRound");
                        carProfile.Stories = Serializer.Deserialize<Dictionary<string, CarRecord>>(carJsonData.ToJSON("RecStoryMode").serialized);

                        carList.Add(carProfile);
                    }
                }
                //update news to data
                ISingleton<DataMgr>.Inst.PlayerCarProfileList = carList;
            }

            // Listeners run after DataMgr already holds the new list, and before GameCmdError
            // handles a failure.
            if (OnGetPlayerAllCarResponse != null)
            {
                OnGetPlayerAllCarResponse(isSuccess, carList);
            }

            if (!isSuccess)
            {
                ISingletonMonoDynamic<GameManager>.Inst.GameCmdError(json, true);
            }
        }

        private void onSetTransmission(JSON json)
        {
            // Only the status flag is reported; there is no data to parse.
            bool isSuccess = json.ToBoolean("status");

            if (OnSetTransmissionResponse != null)
            {
                OnSetTransmissionResponse(isSuccess);
            }

            if (!isSuccess)
            {
                ISingletonMonoDynamic<GameManager>.Inst.GameCmdError(json, true);
            }
        }

        private void onSetCurrentOutfit(JSON json)
        {
            // Unlike the other setters, a failed reply here is not passed to GameCmdError, so only
            // listeners learn of it.
            bool isSuccess = json.ToBoolean("status");

            if (OnSetCurrentOutfitResponse != null)
            {
                OnSetCurrentOutfitResponse(isSuccess);
            }
        }

        private void onSetCustomOutfit(JSON json)
        {
            bool isSuccess = json.ToBoolean("status");

            if (OnSetCustomOutfitResponse != null)
            {
                OnSetCustomOutfitResponse(isSuccess);
            }

            if (!isSuccess)
            {
                ISingletonMonoDynamic<GameManager>.Inst.GameCmdError(json, true);
            }
        }

        private void onUseCustomOutfit(JSON json)
        {
            bool isSuccess = json.ToBoolean("status");

            if (OnUseCustomOutfitResponse != null)
            {
                OnUseCustomOutfitResponse(isSuccess);
            }

            if (!isSuccess)
            {
                ISingletonMonoDynamic<GameManager>.Inst.GameCmdError(json, true);
            }
        }

        private void onUpgradeComponentLevel(JSON json)
        {
            bool isSuccess = json.ToBoolean("status");

            // Data.
            int sDCoin = 0;
            // These defaults reach listeners on failure: 0, 0 and a null profile.
            int diamond = 0;
            CarProfile carProfile = null;

            if (isSuccess)
            {
                JSON msgData = json.ToJSON("data");
                sDCoin = msgData.ToInt("sDCoin");
                diamond = msgData.ToInt("diamond");
                JSON upgrades = msgData.ToJSON("upgrades");
                // The upgrades object is turned into a CarProfile from its serialized text, and
                // that profile goes to listeners without being stored in DataMgr.
                carProfile = Serializer.Deserialize<CarProfile>(upgrades.serialized);
            }

            if (OnUpgradeComponentLevelResponse != null)
            {
                OnUpgradeComponentLevelResponse(isSuccess, sDCoin, diamond, carProfile);
            }

            if (!isSuccess)
            {
                ISingletonMonoDynamic<GameManager>.Inst.GameCmdError(json, true);
            }
        }
        private void onSetRacePartnerList(JSON json)
        {
            bool isSuccess = json.ToBoolean("status");
            if (OnSetRacePartnerListResponse != null)
            {
                OnSetRacePartnerListResponse(isSuccess);
            }
            if (!isSuccess)
            {
                ISingletonMonoDynamic<GameManager>.Inst.GameCmdError(json, true);
            }
        }
        private void onGetRacePartnerList(JSON json)
        {
            bool isSuccess = json.ToBoolean("status");

            // Left null on failure, so listeners must check the flag before using the list.
            List<string> racePartnerList = null;

            if (isSuccess)
            {
                racePartnerList = json.ToList<string>("data");
            }

            if (OnGetRacePartnerListResponse != null)
            {
                OnGetRacePartnerListResponse(isSuccess, racePartnerList);
            }
            if (!isSuccess)
            {
                ISingletonMonoDynamic<GameManager>.Inst.GameCmdError(json, true);
            }
        }

        private void onGetPartnerList(JSON json)
        {
            bool isSuccess = json.ToBoolean("status");
            // Null on failure, as in onGetRacePartnerList; on success data is read as a string
            // list.
            List<string> partnerList = null;

            if (isSuccess)
            {
                partnerList = json.ToList<string>("data");
            }

            if (OnGetPartnerListResponse != null)
            {
                OnGetPartnerListResponse(isSuccess, partnerList);
            }
            if (!isSuccess)
            {
                ISingletonMonoDynamic<GameManager>.Inst.GameCmdError(json, true);
            }
        }

        private void onRemoveOutfit(JSON json)
        {
            // A status-only reply; listeners get the flag, and GameCmdError then runs on failure.
            bool isSuccess = json.ToBoolean("status");
            if (OnRemoveOutfitResponse != null)
            {
                OnRemoveOutfitResponse(isSuccess);
            }
            if (!isSuccess)
            {
                ISingletonMonoDynamic<GameManager>.Inst.GameCmdError(json, true);
            }

        }

        /// <summary>
        /// Reads the status inline and calls no error handling, so a failed debug command only
        /// reaches DebugOnAddPartnerRes.
        /// </summary>
        private void onDebugAddPartner(JSON json)
        {
            if (DebugOnAddPartnerRes != null)
            {
                DebugOnAddPartnerRes(json.ToBoolean("status"));
            }
        }
    }
}
