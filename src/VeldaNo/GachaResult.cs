/*
 * Holds one draw result parsed from JSON: the item won, whether it is new, its rarity and the
 * currency and amount given in its place.
 */
namespace VeldaNo
{
    public struct GachaResult
    {
        public ItemInfo Item;
        public bool IsNew;
        public GachaRare Rare;
        public CurrencyType ReplaceCurrency;
        public int ReplaceCount;

        public void Setup(JSON src)
        {
            // The item fields are read from the same JSON object as the result flags, not from a
            // nested one.
            Item = new ItemInfo(src);
            IsNew = src.ToBoolean("is_new");
            Rare = (GachaRare) src.ToInt("rare");
            ReplaceCurrency = (CurrencyType) src.ToInt("replace_currency");
            ReplaceCount = src.ToInt("replace_amount");
        }
    }
}
