/// <summary>
/// Pairs a buff id and on flag with a BuffDetail of Item, Vip, Team and Total factors that each
/// start at 1; the static strings name buff keys.
/// </summary>
public class Buff
{
    public static string SDCoinKey = "sd_coin";
    public static string CarExpKey = "car_exp";
    public static string PartnerExpKey = "partner_exp";
    public static string TeamExpKey = "team_exp";
    public static string N2ORestoreKey = "n2o_restore";
    public static string CarAllMaxKey = "car_all_max";


    public string Id;
    public bool IsOn;
    public BuffDetail Detail;
}

public class BuffDetail
{
    public float Item = 1f;
    public float Vip = 1f;
    public float Team = 1f;
    public float Total = 1f;
}
