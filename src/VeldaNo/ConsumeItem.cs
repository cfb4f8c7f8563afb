/*
 * Holds one consumable item's ID, count and auto-use flag from replies.
 */
namespace VeldaNo
{
    public class ConsumeItem
    {
        public string ID;
        public int Count;
        public bool AutoUse;
    }
}
