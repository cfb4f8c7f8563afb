/// <summary>
/// Value-type set of part names for one car outfit, one string per part. CarProfile sets these
/// fields by name through reflection, so the field names act as part keys. Clone copies every
/// field, and ParseTachometerStyle takes a style from the last three characters of a name.
/// </summary>
public struct CarOutfit
{
    public string Paint;
    public string Decal;
    public string Sticker;
    public string Glass;
    public string HeadLight;
    public string TailLight;
    public string Wheel;
    public string Caliper;
    public string Wing;
    public string LEDPattern;
    public string LEDColor;
    public string LicensePlate;
    public string Speedometer;
    public string Tachometer;
    public string TachometerStyle;

    public CarOutfit Clone()
    {
        var newOutfit = new CarOutfit();

        newOutfit.Paint = Paint;
        newOutfit.Decal = Decal;
        newOutfit.Sticker = Sticker;
        newOutfit.Glass = Glass;
        newOutfit.HeadLight = HeadLight;
        newOutfit.TailLight = TailLight;
        newOutfit.Wheel = Wheel;
        newOutfit.Caliper = Caliper;
        newOutfit.Wing = Wing;
        newOutfit.LEDPattern = LEDPattern;
        newOutfit.LEDColor = LEDColor;
        newOutfit.LicensePlate = LicensePlate;
        newOutfit.Speedometer = Speedometer;
        newOutfit.Tachometer = Tachometer;
        newOutfit.TachometerStyle = TachometerStyle;

        return newOutfit;
    }

    public static string ParseTachometerStyle(string data)
    {
        // Returns "gtr" for null or empty input, else the last three characters, e.g. "tacho_abc"
        // gives "abc"; non-empty input shorter than three characters makes Substring throw.
        return string.IsNullOrEmpty(data) ? "gtr" : data.Substring(data.Length - 3, 3);
    }
}
