using System;
using System.Collections.Generic;
using UnityEngine;
using ValriZo;
using VeldaNo;

namespace Host
{
    /// <summary>
    /// What the page prefabs (ArkUI_&lt;UI&gt;.prefab) would hold: each page is a GameObject with a
    /// WindowHandler and the page's handler class. A page named X is handled by VeldaNo.XUIHandler
    /// (or a global XUIHandler) unless this table says otherwise; legacy pages with no handler carry only the WindowHandler.
    /// </summary>
    public static class PageTable
    {
        static readonly Dictionary<UI, string> handlerByPage = new Dictionary<UI, string>
        {
            { UI.LoginMenu, "LoginUIHandler" },
            { UI.CarOutwardStoreNew, "CarOutfitStoreUIHandler" },
            { UI.CarOutfitStoreNew, "CarOutfitStoreUIHandler" },
            { UI.CarTailLightStore, "CarTailLightUIHandler" },
            { UI.CarDashboard, "DashboardUIHandler" },
            { UI.DiamondStoreNew, "DiamondStoreUIHandler" },
            { UI.VipStore, "VIPStoreUIHandler" },
            { UI.StoreNew, "StoreUIHandler" },
            { UI.CarStoreNew, "CarStoreUIHandler" },
            { UI.ConsumeDiamondGiveCar, "DiamondConsumeUIHandler" },
            { UI.SelectCar, "CarSelectUIHandler" },
        };

        /// <summary>The component types of a page asset: WindowHandler, the page's Canvas, the handler.</summary>
        public static Type[] Components(UI page)
        {
            string handler;
            if (!handlerByPage.TryGetValue(page, out handler))
                handler = page + "UIHandler";
            Type type = typeof(UIRoot).Assembly.GetType("VeldaNo." + handler) ?? typeof(UIRoot).Assembly.GetType(handler);
            return type == null ? new[] { typeof(WindowHandler), typeof(Canvas) } : new[] { typeof(WindowHandler), typeof(Canvas), type };
        }

        /// <summary>Builds the page asset, with what its prefab would hold (PrefabContent).</summary>
        public static GameObject Build(UI page)
        {
            PrefabContent.Building = page.ToString();
            return PrefabContent.Complete(EngineAssets.BuildPrefab("ArkUI_" + page, Components(page)));
        }

        /// <summary>Parses an asset or page name such as "ArkUI_LoginMenu(Clone)"; false for other names.</summary>
        public static bool TryParse(string assetName, out UI page)
        {
            page = UI.None;
            const string prefix = "ArkUI_";
            return assetName != null && assetName.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)
                && Enum.TryParse(assetName.Substring(prefix.Length).Replace("(Clone)", ""), true, out page);
        }
    }
}
