/*
 * Describes one gacha machine, filled from a server JSON object by Setup. Setup reads the expiry,
 * pictures, currency, the prices for 1 and 10 draws, the total chance per rarity and every
 * winnable item grouped by rarity into four arrays. The other methods work from those fields: an
 * expiry test, a localized time-left string and sprite loading, where the current language is
 * added to the picture name.
 */
using UnityEngine;

namespace VeldaNo
{
    public struct GachaInfo
    {
        public struct ProbObj
        {
            public ItemInfo Item;
            public GachaRare Rare;
            public string Prob;

            /// <summary>
            /// The same JSON object feeds both the nested ItemInfo and the rare and chance fields,
            /// so one entry carries the item keys and these two keys side by side.
            /// </summary>
            public ProbObj(JSON json)
            {
                Item = new ItemInfo(json);
                Rare = (GachaRare) json.ToInt("rare");
                Prob = json.ToString("chance");
            }
        }

        public enum GachaLimit
        {
            None = 0,
            NeedJoinTeam = 1
        }

        public string ID;
        /// <summary>
        /// Null means the machine has no time limit; it is set only when event_limit is true.
        /// </summary>
        public System.DateTime? ExpireTime;
        public string EntryPic;
        public string BGPic;
        public CurrencyType Currency;
        public int Price_1;
        public int Price_10;
        public string[] RareTotalProb;
        public ProbObj[][] ProbTable;
        public GachaLimit Limit;
        public int GachaIdx_1;
        public int GachaIdx_10;

        public void Setup(JSON src)
        {
            ID = src.ToString("machine_id");
            if (src.ToBoolean("event_limit"))
                ExpireTime = DateTimeTools.GetDateTimeByTimestamp(src.ToInt64("expire_time"));
            else
                ExpireTime = null;
            EntryPic = src.ToString("entry_pic");
            BGPic = src.ToString("bg_pic");
            Currency = (CurrencyType) System.Enum.ToObject(typeof(CurrencyType), src.ToInt("currency_type"));
            // -1 marks a price that is absent; it stays -1 when no entry has a matching
            // draw_count.
            Price_1 = -1;
            Price_10 = -1;
            JSON[] priceList = src.ToArray<JSON>("price_list");
            // Only draw counts of 1 and 10 are kept. If a count repeats, the later entry wins. The
            // GachaIdx values record each price's position in price_list and are left unchanged
            // when no entry matches.
            for (int i = 0; i < priceList.Length; i++)
            {
                int drawCount = priceList[i].ToInt("draw_count");
                if (drawCount == 1)
                {
                    Price_1 = priceList[i].ToInt("amount");
                    GachaIdx_1 = i;
                }
                else if (drawCount == 10)
                {
                    Price_10 = priceList[i].ToInt("amount");
                    GachaIdx_10 = i;
                }
            }

            JSON[] rareList = src.ToArray<JSON>("rare_list");
            // Indexed by rarity 0 to 3. Entries outside that range are skipped, and a rarity with
            // no entry stays null.
            RareTotalProb = new string[4];
            for (int i = 0; i < rareList.Length; i++)
            {
                int rare = rareList[i].ToInt("rare");
                if (rare >= 0 && rare < 4)
                    RareTotalProb[rareList[i].ToInt("rare")] = rareList[i].ToString("chance");
            }

            JSON[] gachaList = src.ToArray<JSON>("all_win_list");
            // Items are grouped into one list per rarity. The cast to byte is used as the index,
            // so each entry's rare must be 0 to 3.
            var separateObjs = new System.Collections.Generic.List<ProbObj>[]
            {
                new System.Collections.Generic.List<ProbObj>(),
                new System.Collections.Generic.List<ProbObj>(),
                new System.Collections.Generic.List<ProbObj>(),
                new System.Collections.Generic.List<ProbObj>()
            };
            for (int i = 0; i < gachaList.Length; i++)
            {
                ProbObj po = new ProbObj(gachaList[i]);
                separateObjs[(byte) po.Rare].Add(po);
            }

            // Turns each rarity list into a fixed array, so ProbTable[r] holds every item of
            // rarity r, possibly as an empty array.
            ProbTable = new ProbObj[4][];
            for (int i = 0; i < ProbTable.Length; i++)
            {
                ProbTable[i] = separateObjs[i].ToArray();
            }

            Limit = (GachaLimit) src.ToInt("limit");
        }

        /// <summary>
        /// A machine with no ExpireTime never expires. Otherwise it has expired once ExpireTime is
        /// earlier than the current UTC time.
        /// </summary>
        public bool IsOutOfExpire()
        {
            return ExpireTime.HasValue && (ExpireTime.Value < System.DateTime.UtcNow);
        }

        public Sprite GetEntryPic()
        {
            return GetPic(EntryPic);
        }

        public Sprite GetBGPic()
        {
            return GetPic(BGPic);
        }

        /// <summary>
        /// Returns empty for a machine without a time limit. An Error result from GetTimeLeft is
        /// shown through the timer_3 text with 0. Days are capped at 99999 before formatting.
        /// </summary>
        public string GetLeftTimeStr()
        {
            if (ExpireTime == null)
                return string.Empty;

            int timeLeft;
            DateTimeTools.TimeLeftValueType timeLeftType;
            DateTimeTools.GetTimeLeft(ExpireTime.Value, out timeLeft, out timeLeftType);
            if (timeLeftType == DateTimeTools.TimeLeftValueType.Error)
                return string.Format(
                    ValriZo.ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.GachaConfig, "timer_3"),
                    0);
            if (timeLeftType == DateTimeTools.TimeLeftValueType.Day)
            {
                return string.Format(
                    ValriZo.ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.GachaConfig, "timer_1"),
                    System.Math.Min(timeLeft, 99999));
            }
            else if (timeLeftType == DateTimeTools.TimeLeftValueType.Hour)
            {
                return string.Format(
                    ValriZo.ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.GachaConfig, "timer_2"),
                    timeLeft);
            }
            else
            {
                return string.Format(
                    ValriZo.ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.GachaConfig, "timer_3"),
                    timeLeft);
            }
        }

        /// <summary>
        /// Loads a sprite from the "Gacha" group named picture id, an underscore, then the current
        /// language, with the png extension. Each picture therefore needs one asset per language.
        /// </summary>
        static Sprite GetPic(string s)
        {
            return AssetLoader.Load<Sprite>("Gacha",
                string.Concat(s, "_", ValriZo.ISingletonMono<ValriZo.LocalizationManager>.Inst.CurrentLang),
                "." + ResType.png);
        }
    }
}
