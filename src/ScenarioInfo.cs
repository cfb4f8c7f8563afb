/*
 * Holds scenario choices whose ID properties substitute fixed defaults when a field is null or
 * empty; GetSecretary splits the resolved skin ID into a skin part and a color part.
 */
using System;
using UnityEngine;

public class ScenarioInfo
{
    public string   Secretary       = string.Empty;
    public string   SecretarySkin   = string.Empty;
    public string   VictoryIntro    = "1";
    public string   VictoryPerformance = string.Empty;
    public int      GarageRank = 0;

    public const string DefaultSecretary             = "SG_A";
    public const string DefaultSecretarySkin         = "SG_A00_00";
    public const string DefaultVictoryPerformance    = "extra_performance_01";

    public string SecretaryID
    {
        get { return string.IsNullOrEmpty(this.Secretary) ? DefaultSecretary : this.Secretary; }
    }

    public string SecretarySkinID
    {
        get { return string.IsNullOrEmpty(this.SecretarySkin) ? DefaultSecretarySkin : this.SecretarySkin; }
    }

    public string VictoryPerformanceID
    {
        get { return string.IsNullOrEmpty(this.VictoryPerformance) ? DefaultVictoryPerformance : this.VictoryPerformance; }
    }

    /// <summary>
    /// Only an argument equal to the empty string is filled, so a null or non-empty argument stays
    /// as passed. The skin ID needs at least three parts split on '_'. The default "SG_A00_00"
    /// gives skinID "SG_A00" and, because its third part is "00", an empty colorID; "SG_A00_03"
    /// would give colorID "A00_03".
    /// </summary>
    public void GetSecretary(ref string skinID, ref string colorID)
    {
        string[] IDArray = SecretarySkinID.Split('_');

        if (skinID == string.Empty)
        {
            skinID = IDArray[0] + '_' + IDArray[1];
        }
        if (colorID == string.Empty)
        {
            if (IDArray[2] != "00")
            {
                colorID = IDArray[1] + '_' + IDArray[2];
            }
            else
            {
                colorID = string.Empty;
            }
        }
    }
}
