/*
 * Translates an ItemType into a fixed car-part name whose text equals the enum member's name, and
 * returns an empty string for any type not listed in the switch.
 */
using UnityEngine;

public class Item
{
    public Item() 
    {
    }
    
    /// <summary>
    /// Each case is written out explicitly; a member missing from the switch falls through to
    /// string.Empty instead of its enum name.
    /// </summary>
    public static string ItemToCarPartName(ItemType itemType)
    {
        switch (itemType)
        {
            case ItemType.Paint:       return "Paint";
            case ItemType.Decal:       return "Decal";
            case ItemType.Glass:       return "Glass";
            case ItemType.Sticker:     return "Sticker";
            case ItemType.HeadLight:   return "HeadLight";
            case ItemType.TailLight:   return "TailLight";
            case ItemType.Wheel:       return "Wheel";
            case ItemType.Caliper:     return "Caliper";
            case ItemType.Wing:        return "Wing";
            case ItemType.LEDPattern:  return "LEDPattern";
            case ItemType.LEDColor:    return "LEDColor";
            case ItemType.LicensePlate:return "LicensePlate";
            case ItemType.Speedometer: return "Speedometer";
            case ItemType.Tachometer:  return "Tachometer";
            case ItemType.TachometerStyle:  return "TachometerStyle";
        }
        return string.Empty;
    }
}
