/*
 * Applies a car profile's outfit to a Car. SetCar picks the outfit, and SetModel copies the model
 * name and every part onto the car. It swaps empty or null decal, sticker, wing and LED pattern
 * names for fixed empty-part names, then calls Refresh once everything is set.
 */
using UnityEngine;

/// <summary>
/// 对应一个Outfit的改装信息
/// 设置汽车模型
/// </summary>
public class CarAssembler
{
    private const string _defaultWing = "Wing_Empty";
    private const string _defaultDesign = "Design_Empty";
    private const string _defaultSticker = "Sticker_Empty";
    private const string _defaultLEDPattern = "LEDPattern_Empty";

    public static void SetCar(Car car, CarProfile profile, int outfitIndex = -1) {
        CarOutfit outfit;
        // -1 selects the profile's current outfit, and any other value is used as an index into
        // OutfitList.
        if (outfitIndex == -1) {
            outfit = profile.OutfitCurrent;
        } else {
            outfit = profile.OutfitList[outfitIndex];
        }

        SetModel(car, profile, outfit);
    }

    private static void SetModel(Car car, CarProfile profile, CarOutfit outfit) {
        // Reset runs only when the model name differs from the car's current body; re-dressing the
        // same model skips it.
        if (car.Body != profile.ModelName) {
            car.Reset();
        }

        car.Profile = profile;

        car.Body = profile.ModelName;

        car.Paint = outfit.Paint;
        if (string.IsNullOrEmpty(outfit.Decal)) {
            car.Decal = _defaultDesign;
        } else {
            car.Decal = outfit.Decal;
        }
        if (string.IsNullOrEmpty(outfit.Sticker)) {
            car.Sticker = _defaultSticker;
        } else {
            car.Sticker = outfit.Sticker;
        }
        car.Glass = outfit.Glass;
        car.HeadLight = outfit.HeadLight;
        car.TailLight = outfit.TailLight;
        car.Wheel = outfit.Wheel;
        car.Caliper = outfit.Caliper;
        if (string.IsNullOrEmpty(outfit.Wing)) {
            car.Wing = _defaultWing;
        } else {
            car.Wing = outfit.Wing;
        }
        if (string.IsNullOrEmpty(outfit.LEDPattern)) {
            car.LEDPattern = _defaultLEDPattern;
        } else {
            car.LEDPattern = outfit.LEDPattern;
        }
        car.LEDColor = outfit.LEDColor;
        car.LicensePlate = outfit.LicensePlate;
        // The licence number comes from the profile, read through car.Profile as set above, not
        // from the outfit.
        car.LicenseNumber = car.Profile.LicenseNumber;
        car.Speedometer = outfit.Speedometer;
        car.Tachometer = outfit.Tachometer;
        
        car.Boost = profile.GetBoostName();
        
        car.Refresh();
    }

    private static void SetPhysics(CarProfile profile, Car car, CarOutfit outfit) {

    }
}
