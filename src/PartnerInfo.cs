/*
 * Holds a level and an experience count as serializable fields.
 */
using System;
using UnityEngine;

[Serializable]
public class PartnerInfo
{
    public int      level;
    public int      exp;
}
