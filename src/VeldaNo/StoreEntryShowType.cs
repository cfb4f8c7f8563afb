namespace VeldaNo
{
    /// <summary>
    /// The store entry buttons in StoreEntryUIHandler.AllBtns order; Max is their count, and
    /// button i has the key "Button" + (i + 1).
    /// </summary>
    public enum StoreEntryShowType
    {
        Car,
        Special,
        Props,
        Exchange,
        Diamond,
        Egg,
        Max
    }
}
