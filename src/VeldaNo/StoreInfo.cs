/*
 * Holds store-wide state: item counts, hint markers, car selection lists and VIP time. It also
 * formats the remaining VIP time and answers whether a hint marker exists for an item type or a
 * car.
 */
using System.Collections.Generic;
using ValriZo;

namespace VeldaNo
{
    public class StoreInfo
    {
        public Dictionary<ItemType, int> TotalStoreItemCount;
        public string[] TotalSallingOutfitOwner;
        public string[] TotalSallingSecretary;
		public List<ItemType> TotalStoreHint;
        /// <summary>
        /// Starts empty, so the hint checks below return false until entries are added.
        /// </summary>
        public Dictionary<ItemType, List<string>> TotalStoreHint2 = new Dictionary<ItemType, List<string>>();
		public List<CarSelectItem> CarSelectList;
        public Dictionary<string, List<string>> StoreEntryBtnHits;
        public Dictionary<string, int> StoreEntryBtnHitsState;
        public long VipTime;
		public List<CarSelectItem> ExchangeCarList;

		/// <summary>
		/// Reads VipTime from the StoreInfo held by the DataMgr singleton, not from this instance's
		/// field. It uses the same text mapping as VIPInfo.GetLeftTimeStr: Error shows a fixed VIP
		/// text, and days are capped at 99999.
		/// </summary>
		public string GetLeftTimeStr()
        {
            int timeLeft;
			DateTimeTools.TimeLeftValueType timeLeftType;
			DateTimeTools.GetTimeLeft (DateTimeTools.GetDateTimeByTimestamp(ISingleton<DataMgr>.Inst.StoreInfo.VipTime), out timeLeft, out timeLeftType);
			if (timeLeftType == DateTimeTools.TimeLeftValueType.Error)
				return ISingleton<UIConfigMgr>.Inst.GetText (UIConfigType.VipConfig, "38");
			else if (timeLeftType == DateTimeTools.TimeLeftValueType.Day) {
				return System.String.Format (ISingleton<UIConfigMgr>.Inst.GetText (UIConfigType.MailConfig, "6"), System.Math.Min (timeLeft, 99999));
			} else if (timeLeftType == DateTimeTools.TimeLeftValueType.Hour) {
				return System.String.Format (ISingleton<UIConfigMgr>.Inst.GetText (UIConfigType.MailConfig, "7"), timeLeft);
			} else {
				return System.String.Format (ISingleton<UIConfigMgr>.Inst.GetText (UIConfigType.MailConfig, "8"), timeLeft);
			}
        }

        /// <summary>
        /// 所有创商店物品标记
        /// </summary>
        public bool GetHitDisplayIsOwnerItem(ItemType itemType, string carid)
        {
            var isDisplay = false;

            // An item type that is not listed returns false without searching.
            if (TotalStoreHint2.ContainsKey(itemType))
            {
                var productIdList = new List<string>();
                if (TotalStoreHint2.TryGetValue(itemType, out productIdList))
                {
                    for (int i = 0; i < productIdList.Count; i++)
                    {
                        if (productIdList[i].Contains(carid))
                        {
                            isDisplay = true;
                            break;
                        }
                    }
                }
            }
            return isDisplay;
        }

        /// <summary>
        /// 所有创商店物品标记是否存在
        /// </summary>
        public bool GetHitDisplayIsItem(ItemType itemType)
        {
            var isDisplay = false;
            isDisplay = TotalStoreHint2.ContainsKey(itemType);
            return isDisplay;
        }
    }
}
