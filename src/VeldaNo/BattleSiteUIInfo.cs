/*
 * Plain holder for a battle site's id, scene and track, with no logic.
 */
using System;

namespace VeldaNo
{
    public class BattleSiteUIInfo
    {
        public string Id;
        public String Scene;
        public string Track;
    }
}
