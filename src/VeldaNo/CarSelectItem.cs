/*
 * Holds one car entry, filled field by field from store info replies.
 */
namespace VeldaNo
{
    public class CarSelectItem
    {
        public int Own;
        public string CarName;
        public string Type;
        public int Counts;
        public int Time;
    }
}
