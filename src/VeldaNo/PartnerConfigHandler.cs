/*
 * Adds a how-to-obtain message and an ability list per id on top of the icon, resource and name
 * tables. Each entry's Ability string is stripped of quotes, line breaks, literal "\n" pairs and
 * all spaces, then split on commas, so "Speed up, Boost" becomes ["Speedup", "Boost"].
 */
using System.Collections.Generic;
using UnityEngine;

namespace VeldaNo
{
    public class PartnerConfigHandler : BaseUIConfigHandler
    {
        protected Dictionary<string, string> getWayData = new Dictionary<string, string>();
        protected Dictionary<string, List<string>> abilityData = new Dictionary<string, List<string>>();

        public PartnerConfigHandler(UIConfigType type, bool byLanguage, string resAbCategory) : base(type, byLanguage, resAbCategory)
        {
        }

        public string GetGetWayMsg(string id)
        {
            string getWayMsg = null;
            if (!getWayData.TryGetValue(id, out getWayMsg))
            {
                getWayMsg = string.Empty;
            }

            return getWayMsg;
        }

        public string GetAbility(string id, int level)
        {
            // level is 1-based: level 1 reads index 0, level 0 or below gives an empty string, and
            // a level above the list's count throws ArgumentOutOfRangeException.
            string ability = string.Empty;
            List<string> abilities = null;
            if (abilityData.TryGetValue(id, out abilities) && level > 0)
            {
                ability = abilities[level - 1];
            }

            return ability;
        }

        public List<string> GetAllAblilities(string id)
        {
            List<string> abilities = null;
            abilityData.TryGetValue(id, out abilities);

            return abilities;
        }

        protected override void ClearData()
        {
            base.ClearData();
            getWayData.Clear();
            abilityData.Clear();
        }

        protected override void decodeEachElement(string key, JSON json)
        {
            base.decodeEachElement(key, json);
            List<string> abilities = new List<string>();
            string tmpAbilities = json.ToString("Ability").Replace("\"", string.Empty);
            tmpAbilities = tmpAbilities.Replace("\n", string.Empty).Replace("\\n", string.Empty).Replace(" ", string.Empty);
            // An empty Ability string still yields one empty entry, since splitting "" returns a
            // single element.
            foreach (string ability in tmpAbilities.Split(','))
            {
                abilities.Add(ability);
            }

            getWayData.Add(key, json.ToString("GetWay"));
            abilityData.Add(key, abilities);
        }
    }
}
