/*
 * Serializable holder that pairs a car's style category and drive mode with its gear count, all
 * set together by the constructor.
 */
using UnityEngine;

[System.Serializable]
public class CarInfo
{
    public StyleCategory Style;
    public DriveMode DriveMode;

    public int GearNum;

    public CarInfo(StyleCategory style, DriveMode driveMode, int gearNum)
    {
        Style = style;
        DriveMode = driveMode;
        GearNum = gearNum;
    }
}
