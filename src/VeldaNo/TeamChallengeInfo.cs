/*
 * Models a team challenge and its ranking. TeamChallengeInfo is built either from a server JSON
 * object or from cached fields, and formats its time left, goal time and reward rank with
 * TeamConfig texts from UIConfigMgr, using ProfileUIHandler.NoneString when a value is absent.
 * TeamChallengeRank keeps the current and previous ranking, each a RankData holding one
 * RankObjData per ranked player.
 */
using System;

namespace VeldaNo
{
    /// <summary>
    /// 車隊挑戰資訊
    /// </summary>
    public class TeamChallengeInfo
    {
        public string ID;
        public string Car;
        public string Stage;
        public int DurationDays;
        public DateTime ExpireTime;

        /// <summary>
        /// 目標秒數，小於0表示沒有目標秒數
        /// </summary>
        public int GoalTime = -1;
        /// <summary>
        /// 獎勵名次，小於0表示無獎勵，0表示所有人，大於0表示前幾名
        /// </summary>
        public int RewardRank = -1;
        /// <summary>
        /// 獎勵
        /// </summary>
        public int Reward;

        /// <summary>
        /// 從伺服器的json建構
        /// </summary>
        public TeamChallengeInfo(JSON json)
        {
            this.ID = json.ToString("challenge_id");
            this.Car = json.ToString("car");
            this.Stage = json.ToString("stage");
            this.DurationDays = json.ToInt("days");

            // rank_time, bonus_rank and bonus are optional; when a key is missing or null the
            // field keeps its initializer value of -1, -1 or 0.
            if (json.fields.ContainsKey("rank_time") && json.fields["rank_time"] != null)
            {
                GoalTime = json.ToInt("rank_time");
            }

            if (json.fields.ContainsKey("bonus_rank") && json.fields["bonus_rank"] != null)
            {
                RewardRank = json.ToInt("bonus_rank");
            }

            if (json.fields.ContainsKey("bonus") && json.fields["bonus"] != null)
            {
                Reward = json.ToInt("bonus");
            }

            // end_time is read unconditionally as a 64-bit timestamp and converted by
            // DateTimeTools.
            this.ExpireTime = DateTimeTools.GetDateTimeByTimestamp(json.ToInt64("end_time"));
        }

        /// <summary>
        /// 從本機緩存建構
        /// </summary>
        public TeamChallengeInfo(string challengeID, string carID, string stageID, int day) : this(challengeID, carID, stageID, day, -1, -1, 0)
        {
        }

        public TeamChallengeInfo(string challengeID, string carID, string stageID, int day, int goalTime, int rewardRank, int reward)
        {
            this.ID = challengeID;
            this.Car = carID;
            this.Stage = stageID;
            this.DurationDays = day;

            this.GoalTime = goalTime;
            this.RewardRank = rewardRank;
            this.Reward = reward;

            // Expiry counts from the moment of construction in UTC, so an object rebuilt from
            // cache with day 3 expires three days after it was rebuilt.
            this.ExpireTime = System.DateTime.UtcNow.AddDays(this.DurationDays);
        }

        /// <summary>
        /// 取得距離结束剩餘時間的文字
        /// </summary>
        public string GetLeftTimeStr()
        {
            int num;
            DateTimeTools.TimeLeftValueType type;
            DateTimeTools.GetTimeLeft(this.ExpireTime, out num, out type);
            // None maps to the empty marker; Day and Hour pick challenge_13 and challenge_12, and
            // every other unit falls through to challenge_11, each formatted with num.
            if (type == DateTimeTools.TimeLeftValueType.None)
            {
                return ProfileUIHandler.NoneString;
            }
            else if (type == DateTimeTools.TimeLeftValueType.Day)
            {
                return string.Format(ValriZo.ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.TeamConfig, "challenge_13"), num);
            }
            else if (type == DateTimeTools.TimeLeftValueType.Hour)
            {
                return string.Format(ValriZo.ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.TeamConfig, "challenge_12"), num);
            }
            else
            {
                return string.Format(ValriZo.ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.TeamConfig, "challenge_11"), num);
            }
        }

        /// <summary>
        /// 目標時間(文字)
        /// </summary>
        public string GetGoalTimeStr()
        {
            return GetGoalTimeStr(this.GoalTime);
        }

        /// <summary>
        /// 目標時間(文字)
        /// </summary>
        public static string GetGoalTimeStr(int goalTime)
        {
            if (goalTime < 0)
            {
                return ProfileUIHandler.NoneString;
            }

            // Seconds become minutes and zero-padded seconds without wrapping into hours: 125
            // gives "2:05", 59 gives "0:59" and 3600 gives "60:00".
            return string.Concat(goalTime / 60, ":", (goalTime % 60).ToString("00"));
        }

        /// <summary>
        /// 獎勵名次(文字)
        /// </summary>
        public string GetRewardRankStr()
        {
            return GetRewardRankStr(this.RewardRank);
        }

        /// <summary>
        /// 獎勵名次(文字)
        /// </summary>
        public static string GetRewardRankStr(int rewardRank)
        {
            // Below 0 means no reward, 0 shows challenge_28, and a positive rank fills
            // challenge_29, e.g. 3 for the top three.
            if (rewardRank < 0)
            {
                return ProfileUIHandler.NoneString;
            }
            else if (rewardRank == 0)
            {
                return ValriZo.ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.TeamConfig, "challenge_28");
            }

            return string.Format(ValriZo.ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.TeamConfig, "challenge_29"), rewardRank);
        }
    }

    /// <summary>
    /// 車隊挑戰排名
    /// </summary>
    public class TeamChallengeRank
    {
        public class RankData
        {
            public string CarID;
            public string StageID;
            public RankObjData[] Data;

            /// <summary>
            /// 默认建构
            /// </summary>
            public RankData(string carID, string stageID, JSON[] json)
            {
                this.CarID = carID;
                this.StageID = stageID;

                // A null or empty array leaves Data null rather than empty, so readers of Data
                // must check for null; the two-argument constructor always takes this path.
                if (json == null || json.Length == 0)
                {
                    this.Data = null;
                    return;
                }

                this.Data = new RankObjData[json.Length];
                for (int i = 0; i < json.Length; i++)
                {
                    this.Data[i] = new RankObjData(json[i]);
                }
            }

            /// <summary>
            /// 建構
            /// </summary>
            public RankData(string carID, string stageID) : this(carID, stageID, null)
            {
            }

            /// <summary>
            /// 清除所有獎勵狀態
            /// </summary>
            public void ClearAllReward()
            {
                if (this.Data == null)
                {
                    return;
                }

                for (int x = 0; x < this.Data.Length; x++)
                {
                    // Sets each entry back to the null state, the same value RankObjData gets when
                    // bonus is absent.
                    this.Data[x].Reward = null;
                }
            }
        }

        public class RankObjData
        {
            public string PlayerName;
            public float Time;
            public bool IsMe;
            public int? Reward;
            public bool? isPass;

            /// <summary>
            /// 建構
            /// </summary>
            public RankObjData(JSON json)
            {
                this.PlayerName = json.ToString("name");
                this.Time = json.ToFloat("score");
                // IsMe is true only when is_me is present and equals 1; absent or any other value
                // gives false.
                this.IsMe = json.fields.ContainsKey("is_me") && json.ToInt("is_me") == 1;
                // Reward and isPass are nullable so a missing or null server value stays distinct
                // from 0 or false.
                if (json.fields.ContainsKey("bonus") && json.fields["bonus"] != null)
                {
                    this.Reward = json.ToInt("bonus");
                }
                else
                {
                    this.Reward = null;
                }

                if (json.fields.ContainsKey("in_rank_time") && json.fields["in_rank_time"] != null)
                {
                    // isPass is true only for in_rank_time 1; any other present value gives false.
                    this.isPass = (json.ToInt("in_rank_time") == 1);
                }
                else
                {
                    this.isPass = null;
                }
            }
        }

        /// <summary>
        /// 目前的排名
        /// </summary>
        public RankData CurrentRank;
        /// <summary>
        /// 上一次的排名
        /// </summary>
        public RankData LastRank;
    }
}
