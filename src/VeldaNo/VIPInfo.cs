/*
 * Holds VIP level data and formats the time left before a given VIP timestamp.
 */
using System.Collections.Generic;
using ValriZo;

namespace VeldaNo
{
    public class VIPInfo
    {
        public int Lv;
        public long VipTime;
        public List<long> ConsumeTabList;
        public List<int> SdDiscountList;
        public List<int> DiamondDiscountList;
        public List<string> LevelGift;

        /// <summary>
        /// Converts the timestamp to a date and chooses the text by the unit GetTimeLeft returns.
        /// Error shows a fixed VIP text, Day is capped at 99999, and Hour and every other unit use
        /// their own mail texts.
        /// </summary>
        public string GetLeftTimeStr(long time)
        {
            int timeLeft;
            DateTimeTools.TimeLeftValueType timeLeftType;
            DateTimeTools.GetTimeLeft(DateTimeTools.GetDateTimeByTimestamp(time), out timeLeft, out timeLeftType);
            if (timeLeftType == DateTimeTools.TimeLeftValueType.Error)
                return ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.VipConfig, "38");
            if (timeLeftType == DateTimeTools.TimeLeftValueType.Day)
                return string.Format(ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.MailConfig, "6"), System.Math.Min(timeLeft, 99999));
            if (timeLeftType == DateTimeTools.TimeLeftValueType.Hour)
                return string.Format(ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.MailConfig, "7"), timeLeft);
            return string.Format(ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.MailConfig, "8"), timeLeft);
        }
    }
}
