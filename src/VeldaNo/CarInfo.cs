/*
 * Serializable car setup record holding drive layout, gear count and style, with a helper that
 * copies one record into another.
 */
using System;

namespace VeldaNo
{

    [Serializable]
    public class CarInfo
    {
        public enum DriveType
        {
            AWD,
            FWD,
            RWD,
        }

        public enum StyleType
        {
            /// <summary>
            /// None is -1, so Style1 takes the value 0 and the later styles count up from there.
            /// </summary>
            None = -1,
            Style1,
            Style2,
            Style3,
            Style4
        }

        public string Id;
        public int GearNum;
        public DriveType DriveMode;
        public StyleType Style;
        /// <summary>
        /// Copies all four fields from the argument into this instance, overwriting them; the
        /// argument must not be null.
        /// </summary>
        public void Clone(CarInfo carInfo)
        {
            Id = carInfo.Id;
            GearNum = carInfo.GearNum;
            DriveMode = carInfo.DriveMode;
            Style = carInfo.Style;
        }
    }
}
