/*
 * Serializable record whose field initializers give defaults for place, distance, car, three times
 * and reward.
 */
using System;
using UnityEngine;

[Serializable]
public class TeamInfo
{
    public string Place         = "t0101";
    public int Distance         = 1688;
    public string RacingCar     = "mag";
    public float TimeLeft       = 100f;
    public float TargetTime     = 6300f;
    public float PersonalBest   = 1800f;
    public int Reward           = 65535;
}
