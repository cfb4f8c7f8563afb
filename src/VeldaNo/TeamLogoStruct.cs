/*
 * Shared data types for team logo editing: bundle names for each logo part and for colors, a
 * two-color struct with a single or gradient state, and holders describing one selectable shape or
 * color entry. GetIconName builds the sprite name for a part and a numeric key.
 */
using UnityEngine;
using UnityEngine.UI;

namespace VeldaNo
{
    public class TeamLogoStruct
    {
        public static readonly string BundleNameFrame = "bundle_frame";
        public static readonly string BundleNamePattern = "bundle_pattern";
        public static readonly string BundleNameTrimming = "bundle_trimming";
        public static readonly string BundleNameSpecial = "bundle_special";
        public static readonly string BundleNameColor = "UIConfig";

        public class ColorStruct
        {
            public Color32 color0;
            public Color32 color1;
            public ColorStruct(Color32 _color0, Color32 _color1)
            {
                color0 = _color0;
                color1 = _color1;
            }
        }
        /// <summary>
        /// Normal is an alias of Single, and Max comes after the real states, so its value is 2.
        /// </summary>
        public enum ColorState
        {
            Single = 0,
            Gradient = 1,

            Max,
            Normal = Single,
        }

        /// <summary>
        /// Pads the key to at least four digits, e.g. Frame with key 7 gives Frame_0007 and key
        /// 12345 gives Frame_12345; a part not handled by the switch returns an empty string.
        /// </summary>
        public static string GetIconName(TeamLogoPart teamLogoPart, int key)
        {
            string itemIconName = string.Empty;
            switch (teamLogoPart)
            {
                case TeamLogoPart.Frame:
                    itemIconName = "Frame_" + string.Format("{0:0000}", key);
                    break;

                case TeamLogoPart.Pattern:
                    itemIconName = "Pattern_" + string.Format("{0:0000}", key);
                    break;

                case TeamLogoPart.Trimming:
                    itemIconName = "Trimming_" + string.Format("{0:0000}", key);
                    break;

                case TeamLogoPart.Special:
                    itemIconName = "Special_" + string.Format("{0:0000}", key);
                    break;
            }
            return itemIconName;
        }
    }

    public class ElementDataInfo
    {
        public int Index;
        public int Part;
        public int Key;
        public string Name;
        public Sprite Img;
        /// <summary>
        /// The constructor does not set the loading and result flags, so they start false.
        /// </summary>
        public bool IsLoading;
        public bool IsOk;
        public bool IsLock;

        public ElementDataInfo(int part, int index, int key, string name, Sprite img, bool isLock)
        {
            Index = index;
            Part = part;
            Key = key;
            Name = name;
            Img = img;
            IsLock = isLock;
        }
    }

    /// <summary>
    /// Describes one color choice for a logo part: a color pair together with whether it is drawn
    /// as a single color or as a gradient.
    /// </summary>
    public class ColorDataInfo
    {
        public int Index;
        public int Part;
        public int Key;
        public TeamLogoStruct.ColorStruct ColorStruct;
        public TeamLogoStruct.ColorState ColorState;

        public ColorDataInfo(int part, int index, int key, TeamLogoStruct.ColorStruct colorStruct, TeamLogoStruct.ColorState colorState)
        {
            Part = part;
            Index = index;
            Key = key;
            ColorStruct = colorStruct;
            ColorState = colorState;
        }
    }
}
