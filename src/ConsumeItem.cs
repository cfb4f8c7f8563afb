/// <summary>
/// Holds one consumable item record as three public fields, an ID string, a Count and an AutoUse
/// flag, next to a set of static string fields whose text is spelled exactly like each field's own
/// name.
/// </summary>
public class ConsumeItem
{
    public string ID;
    public int Count;
    public bool AutoUse;
    /// <summary>
    /// These static fields are shared by every instance rather than stored per item; each value
    /// repeats its field name.
    /// </summary>
    public static string Buff_SdCoin_01 = "Buff_SdCoin_01";                         //1124 -> 96
    public static string Buff_CarExp_01 = "Buff_CarExp_01";                         // 1123 -> 97
    public static string Buff_PartnerExp_01 = "Buff_PartnerExp_01";                 // 1125 ->  98
    public static string Buff_N2O_01 = "Buff_N2O_01";                               // 1126 -> 99
    public static string Buff_CarAllMax_01 = "Buff_CarAllMax_01";                   // 1127 -> 100
    public static string Special_CarLevel_30 = "Special_CarLevel_30";               // 1128 -> 101
    public static string Special_PartnerLevel_5 = "Special_PartnerLevel_5";         // 1129 -> 102
    public static string Special_PlayerRename = "Special_PlayerRename";             // 1130	-> 103
    public static string CarTrial = "CarTrial";                                     // 试驾	包编号1177 客户端编号104
}
