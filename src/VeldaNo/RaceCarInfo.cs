/*
 * Plain holder for a race car's point values and current N2O, with no logic.
 */
namespace VeldaNo
{
    public class RaceCarInfo
    {
        public int limitspeedpiont;
        public int controlpiont;
        public int powerpiont;
        public int n2ocurrent;
    }
}
