/*
 * Requests result data per game mode and turns each reply into typed dictionaries for subscribers.
 * SendGetStageList and SendGetRaceResult send the mode as its integer value, and SendGetBuffResult
 * sends no payload. Each handler parses the reply's data object only when status is true. It then
 * raises its event with the status and a dictionary that is empty on failure, and afterwards
 * passes a failed reply to GameManager.Inst.GameCmdError. Mode keys in replies are integer strings
 * parsed back into GameMode.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

using SD5;
using ValriZo;

namespace VeldaNo
{
    public class ResultSystem : BaseHttpSystem
    {
        public event Action<bool, Dictionary<GameMode, List<string>>> OnGetStageList;
        public event Action<bool, GameMode, Dictionary<string, Dictionary<string, float>>> OnGetRaceResult;
        public event Action<bool, Dictionary<GameMode, List<Buff>>> OnGetBuffResult;

        public ResultSystem() : base("appCid_Result")
        {
        }

        protected override void init()
        {
            registerOnMsg("appCmd_GetStageList", onGetStageList);
            registerOnMsg("appCmd_GetRaceResult", onGetRaceResult);
            registerOnMsg("appCmd_GetBuffResult", onGetBuffResult);
        }

        protected override void ClearMyCallback() 
        {
            OnGetStageList = null;
            OnGetRaceResult = null;
        }

        public void SendGetStageList(GameMode mode)
        {
            JSON data = new JSON();
            data["mode"] = (int)mode;
            sendCmd("appCmd_GetStageList", data);
        }

        public void SendGetRaceResult(GameMode mode)
        {
            JSON data = new JSON();
            data["mode"] = (int)mode;
            sendCmd("appCmd_GetRaceResult", data);
        }

        public void SendGetBuffResult()
        {
            sendCmd("appCmd_GetBuffResult");
        }

        void onGetStageList(JSON json)
        {
            bool tempStatus = json.ToBoolean("status");

            Dictionary<GameMode, List<string>> resultList = new Dictionary<GameMode, List<string>>();
            if (tempStatus)
            {
                JSON js_data = json.ToJSON("data");
                // Each data key is a mode number as text, and its value is a list of stage
                // strings. A key that is not an integer makes int.Parse throw.
                foreach (KeyValuePair<string, object> js in js_data.fields)
                {
                    GameMode key = (GameMode)int.Parse(js.Key);
                    List<string> value = js_data.ToList<string>(js.Key);
                    resultList.Add(key, value);
                }
            }

            if (OnGetStageList != null)
            {
                OnGetStageList(tempStatus, resultList);
            }

            if (!tempStatus)
            {
                GameManager.Inst.GameCmdError(json);
            }
        }

        void onGetRaceResult(JSON json)
        {
            bool tempStatus = json.ToBoolean("status");

            // key ends as the mode of the last data entry read, or FreeRace when none was read,
            // and only that one mode goes to subscribers. Stage entries from every mode are merged
            // into resultList by stage name alone, so the same stage name under two modes makes
            // Add throw.
            GameMode key = GameMode.FreeRace;
            Dictionary<string, Dictionary<string, float>> resultList = new Dictionary<string, Dictionary<string, float>>();
            if (tempStatus)
            {
                JSON root = json.ToJSON("data");
                foreach (KeyValuePair<string, object> rootPair in root.fields)
                {
                    key = (GameMode)int.Parse(rootPair.Key);
                    JSON temp1 = root.ToJSON(rootPair.Key);
                    foreach (KeyValuePair<string, object> temp1Pair in temp1.fields)
                    {
                        JSON temp2 = temp1.ToJSON(temp1Pair.Key);
                        Dictionary<string, float> temp3 = new Dictionary<string, float>();
                        // FreeRace and GlobalRace values are read as ints and stored as floats, so
                        // {"rank":3} gives 3f. TimeAttack values keep their fraction, so 61.25
                        // stays 61.25. Any other mode still adds its stage, but with an empty
                        // dictionary.
                        switch (key)
                        {
                            case GameMode.FreeRace:
                            case GameMode.GlobalRace:
                                foreach (KeyValuePair<string, object> temp2Pair in temp2.fields)
                                {
                                    temp3.Add(temp2Pair.Key, temp2.ToInt(temp2Pair.Key));
                                }
                                break;
                            case GameMode.TimeAttack:
                                foreach (KeyValuePair<string, object> temp2Pair in temp2.fields)
                                {
                                    temp3.Add(temp2Pair.Key, temp2.ToFloat(temp2Pair.Key));
                                }
                                break;
                        }
                        resultList.Add(temp1Pair.Key, temp3);
                    }
                }
            }

            if (OnGetRaceResult != null)
            {
                OnGetRaceResult(tempStatus, key, resultList);
            }

            if (!tempStatus)
            {
                GameManager.Inst.GameCmdError(json);
            }
        }

        void onGetBuffResult(JSON json)
        {
            bool tempStatus = json.ToBoolean("status");

            Dictionary<GameMode, List<Buff>> buffList = new Dictionary<GameMode, List<Buff>>();
            if (tempStatus)
            {
                JSON js_data = json.ToJSON("data");
                // Walks every GameMode value and looks up its integer string in data. A mode
                // absent from the reply, or present as an empty object, gets no entry in buffList.
                foreach(GameMode mode in Enum.GetValues(typeof(GameMode)))
                {
                    // Logs each mode number as it is checked, including modes that get no entry.
                    Debug.Log(((int)mode).ToString());
                    JSON json_buff = js_data.ToJSON(((int)mode).ToString());
                    if(json_buff != null && json_buff.serialized != "{}")
                    {
                        List<Buff> temp = new List<Buff>();
                        // Each list holds six buffs in this fixed order. The last one has no
                        // detail object and is read as a plain integer flag.
                        temp.Add(BuffInfoDeserialize(json_buff, Buff.SDCoinKey));
                        temp.Add(BuffInfoDeserialize(json_buff, Buff.CarExpKey));
                        temp.Add(BuffInfoDeserialize(json_buff, Buff.PartnerExpKey));
                        temp.Add(BuffInfoDeserialize(json_buff, Buff.TeamExpKey));
                        temp.Add(BuffInfoDeserialize(json_buff, Buff.N2ORestoreKey));
                        temp.Add(BuffInfoDeserialize(json_buff, Buff.CarAllMaxKey, false));
                        buffList.Add(mode, temp);
                    }
                }
            }

            if (OnGetBuffResult != null)
            {
                OnGetBuffResult(tempStatus, buffList);
            }

            if (!tempStatus)
            {
                GameManager.Inst.GameCmdError(json);
            }
        }

        /// <summary>
        /// With detail, the buff's sub-object is deserialized into BuffDetail, and IsOn is true
        /// when Total exceeds 1, so a Total of 1 is off and 2 is on. Without detail, IsOn is true
        /// only when the integer at id is exactly 1.
        /// </summary>
        Buff BuffInfoDeserialize(JSON data, string id, bool haveDetail = true)
        {
            Buff tempBuff = new Buff();
            tempBuff.Id = id;
            if (haveDetail)
            {
                tempBuff.Detail = Serializer.Deserialize<BuffDetail>(data.ToJSON(id).serialized);
                tempBuff.IsOn = tempBuff.Detail.Total > 1 ? true : false;
            }
            else
            {
                tempBuff.IsOn = data.ToInt(id) == 1 ? true : false;
            }
            return tempBuff;
        }
    }
}
