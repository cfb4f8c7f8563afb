/*
 * Profile template whose SelectPaints lists the paints that CarSelector turns into one outfit
 * each.
 */
using UnityEngine;

public class CarProfileOrigin : CarProfile
{
    public string[] SelectPaints;
}
