using System;
using System.Collections.Generic;
using System.Reflection;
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

        /// <summary>
        /// Builds the page asset: the page's content sits under the WindowHandler's panel, and a
        /// reference to a component type that the page root carries points at the root's own.
        /// </summary>
        public static GameObject Build(UI page)
        {
            GameObject go = EngineAssets.BuildPrefab("ArkUI_" + page, Components(page));
            FieldInfo panelField = typeof(WindowHandler).GetField("panel", BindingFlags.Instance | BindingFlags.NonPublic);
            Transform panel = ((GameObject)panelField.GetValue(go.GetComponent<WindowHandler>())).transform;
            foreach (Component component in go.GetComponents<Component>())
            {
                for (Type t = component.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        Component own = typeof(Component).IsAssignableFrom(f.FieldType) && !PrefabContent.OnOtherObject(t, f.Name) ? go.GetComponent(f.FieldType) : null;
                        Component current = f.GetValue(component) as Component;
                        if (own != null && current != null && current.gameObject != go)
                        {
                            f.SetValue(component, own);
                            UnityEngine.Object.DestroyImmediate(current.gameObject);
                        }
                    }
                }
            }
            for (int i = go.transform.childCount - 1; i >= 0; i--)
            {
                Transform child = go.transform.GetChild(i);
                if (child != panel)
                {
                    child.SetParent(panel, false);
                    child.SetAsFirstSibling();
                }
            }
            return PrefabContent.Complete(go);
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
