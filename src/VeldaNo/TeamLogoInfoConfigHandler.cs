/*
 * Loads team logo sprites from the TeamLogo asset category on first request and caches them by id
 * for later calls.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VeldaNo
{
    public class TeamLogoInfoConfigHandler
    {
        /// <summary>
        /// 圖標
        /// </summary>
        protected Dictionary<string, Sprite> IconDic = new Dictionary<string, Sprite>();

        public TeamLogoInfoConfigHandler()
        {
            IconDic.Clear();
        }

        public Sprite GetIcon(string id)
        {
            Sprite icon = null;
            if (IconDic.TryGetValue(id, out icon))
            {
                return icon;
            }

            icon = AssetLoader.Load<Sprite>(ResCategory.TeamLogo.ToString(), id, "." + ResType.png);
            // A failed load is not cached, so each later request for a missing id calls
            // AssetLoader again and returns null again.
            if (icon != null)
            {
                IconDic.Add(id, icon);
            }

            return icon;
        }
    }
}
