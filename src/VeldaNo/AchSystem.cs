/*
 * Requests the daily login reward over the Achievement HTTP channel and reports the result through
 * OnDailyRewardResponse. SendDailyReward sends the command with no payload. init registers
 * OnDailyReward for the same command name. That handler sorts the returned items into three arrays
 * and passes on the seconds until the next reward. ClearMyCallback detaches all subscribers.
 */
using static Ark.LandeTo;
using UnityEngine;
using System.Collections.Generic;

namespace VeldaNo
{
    public class AchSystem : BaseHttpSystem
    {
        private const string _cmdName_AchievementLoginReward = "appCmd_AchievementLoginReward";

        public AchSystem() : base("appCid_Achievement", true)
        {
        }

        protected override void init()
        {
            registerOnMsg(_cmdName_AchievementLoginReward, OnDailyReward);
        }

        protected override void ClearMyCallback()
        {
            OnDailyRewardResponse = null;
        }

        /// <summary>
        /// Arguments are: the success flag, the regular rewards, the items flagged
        /// is_trial_convert_sd_coin, the items flagged is_full, and next_reward_seconds. On failure
        /// the arrays are null and the seconds are 0.
        /// </summary>
        public event System.Action<bool, ItemInfo[], ItemInfo[], ItemInfo[], int> OnDailyRewardResponse;

        public void SendDailyReward()
        {
            sendCmd(_cmdName_AchievementLoginReward, null);
        }

        private void OnDailyReward(JSON json)
        {
            bool isSuccess = json.ToBoolean("status");
            List<ItemInfo> rewardList = null;
            List<ItemInfo> trialConvertItemList = null;
            List<ItemInfo> fullItemList = null;
            int nextSeconds = 0;

            if (isSuccess)
            {
                //回jason格式
                rewardList = new List<ItemInfo>();
                trialConvertItemList = new List<ItemInfo>();
                fullItemList = new List<ItemInfo>();

                JSON data = json.ToJSON("data");
                JSON[] rewardItemList = data.ToArray<JSON>("reward_item_list");

                foreach (var item in rewardItemList)
                {
                    var itemInfo = new ItemInfo();
                    itemInfo.ID = item.ToString("item_id");
                    itemInfo.Owner = item.ToString("item_owner");
                    itemInfo.ItemCount = item.ToInt("item_count");
                    itemInfo.ItemType = (ItemType)item.ToInt("item_type");

                    // Each item goes into exactly one list. is_trial_convert_sd_coin takes
                    // precedence when both flags are set.
                    if (item.ToBoolean("is_trial_convert_sd_coin")) {
                        trialConvertItemList.Add(itemInfo);
                    }
                    else if (item.ToBoolean("is_full"))
                    {
                        fullItemList.Add(itemInfo);
                    }
                    else
                    {
                        rewardList.Add(itemInfo);
                    }
                }

                nextSeconds = data.ToInt("next_reward_seconds");                
            }

            // The event is invoked without a null check, so a subscriber must be attached before
            // any response arrives.
            if (isSuccess)
                OnDailyRewardResponse(true, rewardList.ToArray(), trialConvertItemList.ToArray(), fullItemList.ToArray(), nextSeconds);
            else
                OnDailyRewardResponse(false, null, null, null, 0);

        }
    }
}
