using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using ValriZo;

namespace Host
{
    /// <summary>
    /// What the prefab files hold beyond the fields a builder can see: the rows of the lists' pools,
    /// a component's window and
    /// its other own components sit on its own object, a window's content sits under its panel on
    /// its own canvas and starts hidden, a tween sits on the graphic it animates, and the buttons and toggles call the handlers' OnClick_/OnToggle_
    /// methods as listeners set in the Inspector would.
    /// </summary>
    public static class PrefabContent
    {
        const BindingFlags InstanceFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        /// <summary>The row each list's pool makes ("Owner.poolField" → the row's component type).</summary>
        static readonly Dictionary<string, string> rowByPool = new Dictionary<string, string>
        {
            { "SelectListUIHandler._pool_CategoryObj", "Text" },
            { "SelectListUIHandler._pool_ListObj", "SelectListUIObj" },
            { "AudioManager.audioPlayerPool", "AudioSource" },
            { "BuffUIHandler._pool", "BuffUI" },
            { "CarExchangeStoreUIHandler.carProductPool", "CarItemUI" },
            { "CarSelectUIHandler._pool", "CarSelectUI" },
            { "CarStorePaintListUI.paintPool", "CarStorePaintUI" },
            { "CarStoreUIHandler.carProductPool", "CarItemUI" },
            { "DailyRewardMsgUIHandler._itemObjPool", "DailyRewardUIObj" },
            { "GameSettingUIHandler._carPool", "CarSelectUI" },
            { "ItemUIHandler._pool", "ItemUI" },
            { "LocationUIHandler.pool", "LocationUI" },
            { "LoginUIHandler.activityPool", "ActivityUI" },
            { "MailUIHandler.pool", "MailUI" },
            { "NewsUIHandler.activityPool", "ActivityUI" },
            { "NewsUIHandler.newsPool", "NewsUI" },
            { "PartnerUIHandler._partnerUIPool", "PartnerUI" },
            { "StoreEntryUIHandler.activityPool", "ActivityUI" },
            { "TeamBuffUIHandler._buffObjPool", "TeamBuffUIObj" },
            { "TeamChallengeUIHandler._gamePool", "TeamChallengeRankUIObj" },
            { "TeamLevelUIHandler._gamePool_MemberListObj", "TeamLevelUIObj" },
            { "TeamMemberListUIHandler._gamePool_MemberListObj", "TeamMemberListUIObj" },
            { "TeamMemberListUIHandler._gamePool_PendingListObj", "TeamPendingListUIObj" },
            { "TimingGradeUIHandler._gridPool", "TimingGradeGrid" },
            { "TimingGradeUIHandler._pool", "TimingGradeUI" },
            { "TitleUIHandler._pool", "TitleUI" },
            { "FilterSelectCarUIHandler.GamePoolListObj", "FilterSelectListUIObj" },
        };

        /// <summary>Windows that the player closes with a button of their own (the handler's type).</summary>
        static readonly string[] closedByButton = { "DailyRewardMsgUIHandler" };

        public static GameObject Complete(GameObject root)
        {
            foreach (MonoBehaviour c in GameComponents(root))
                MakePoolRows(c);
            foreach (MonoBehaviour c in GameComponents(root))
                UseOwnComponents(c);
            foreach (WindowHandler window in root.GetComponentsInChildren<WindowHandler>(true))
                PutContentUnderPanel(window);
            foreach (IArkTween tween in root.GetComponentsInChildren<IArkTween>(true))
            {
                GameObject go = tween.gameObject;
                if (tween is ArkNumTween && go.GetComponent<Text>() == null)
                    go.AddComponent<Text>();
                else if (tween is ArkGradientColorTween && go.GetComponent<UnityEngine.UI.Extensions.Gradient>() == null)
                    go.AddComponent<UnityEngine.UI.Extensions.Gradient>();
                else if ((tween is ArkColorTween || tween is ArkSpriteAnimTween) && go.GetComponent<MaskableGraphic>() == null)
                    go.AddComponent<Image>();
            }
            foreach (MonoBehaviour c in GameComponents(root))
            {
                InspectorListeners.Wire(c);
                if (closedByButton.Contains(c.GetType().Name))
                    InspectorListeners.Add(Panel(c.GetComponent<WindowHandler>()), "closeBtn", c.GetComponent<WindowHandler>(), "Hide");
            }
            return root;
        }

        /// <summary>
        /// A list's pool gets its row: an inactive template beside where the builder put the bare
        /// one, carrying the row's component with its own content.
        /// </summary>
        static void MakePoolRows(MonoBehaviour c)
        {
            foreach (FieldInfo f in SerializedFields(c).Where(f => f.FieldType == typeof(GamePool)))
            {
                string rowType;
                GamePool pool = (GamePool)f.GetValue(c);
                if (pool == null || pool.Prefab == null || !rowByPool.TryGetValue(c.GetType().Name + "." + f.Name, out rowType))
                    continue;
                Type type = typeof(WindowHandler).Assembly.GetTypes().FirstOrDefault(t => t.Name == rowType)
                    ?? typeof(Text).Assembly.GetTypes().First(t => t.Name == rowType);
                GameObject row = EngineAssets.BuildPrefab(pool.Prefab.name, type);
                row.transform.SetParent(pool.Prefab.transform.parent, false);
                row.SetActive(false);
                UnityEngine.Object.DestroyImmediate(pool.Prefab);
                pool.Prefab = row;
            }
        }

        static List<MonoBehaviour> GameComponents(GameObject root)
        {
            return root.GetComponentsInChildren<MonoBehaviour>(true)
                .Where(c => c.GetType().Assembly == typeof(WindowHandler).Assembly).ToList();
        }

        /// <summary>The serialized fields of a game component (public, or marked SerializeField).</summary>
        public static IEnumerable<FieldInfo> SerializedFields(Component c)
        {
            for (Type t = c.GetType(); t != null && t.Assembly == typeof(WindowHandler).Assembly; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(InstanceFields))
                {
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)))
                        yield return f;
                }
            }
        }

        /// <summary>
        /// A reference the builder filled with a fresh child, to a component type that the object
        /// itself carries (or, for a window, should carry), points at the object's own component.
        /// </summary>
        static void UseOwnComponents(MonoBehaviour c)
        {
            foreach (FieldInfo f in SerializedFields(c))
            {
                if (!typeof(Component).IsAssignableFrom(f.FieldType))
                    continue;
                Component fresh = f.GetValue(c) as Component;
                if (fresh == null || fresh.gameObject == c.gameObject || fresh.transform.parent != c.transform)
                    continue;
                Component own = c.GetComponent(f.FieldType);
                if (own == null && fresh is WindowHandler)
                {
                    own = c.gameObject.AddComponent<WindowHandler>();
                    GameObject panel = Panel((WindowHandler)fresh);
                    panel.transform.SetParent(c.transform, false);
                    typeof(WindowHandler).GetField("panel", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(own, panel);
                }
                if (own == null)
                    continue;
                f.SetValue(c, own);
                UnityEngine.Object.DestroyImmediate(fresh.gameObject);
            }
        }

        static GameObject Panel(WindowHandler window)
        {
            return (GameObject)typeof(WindowHandler).GetField("panel", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(window);
        }

        static void PutContentUnderPanel(WindowHandler window)
        {
            if (window.GetComponent<Canvas>() == null)
                window.gameObject.AddComponent<Canvas>();
            Transform panel = Panel(window).transform;
            if (panel.parent != window.transform)
                return;
            panel.gameObject.SetActive(false);
            for (int i = window.transform.childCount - 1; i >= 0; i--)
            {
                Transform child = window.transform.GetChild(i);
                if (child != panel)
                {
                    child.SetParent(panel, false);
                    child.SetAsFirstSibling();
                }
            }
        }
    }

    /// <summary>
    /// A listener set in the Inspector: a button's click or a toggle's change calls a method of a
    /// handler by name. It is a component, so a clone of a page calls its own handler.
    /// </summary>
    public class InspectorListeners : MonoBehaviour
    {
        public MonoBehaviour Target;
        public string Method;

        void Awake()
        {
            MethodInfo method = Target.GetType().GetMethod(Method);
            Toggle toggle = GetComponent<Toggle>();
            if (toggle != null)
                toggle.onValueChanged.AddListener(isOn => method.Invoke(Target, new object[] { isOn }));
            else
                GetComponent<Button>().onClick.AddListener(() => method.Invoke(Target, method.GetParameters().Select(p => p.DefaultValue).ToArray()));
        }

        /// <summary>
        /// Each public OnClick_X() of the handler goes on the button of its field named like X
        /// ("xBtn", "_xButton", ...), each OnToggle_X(bool) on such a toggle; a method with no such
        /// field gets a button or toggle of its own named after it.
        /// </summary>
        public static void Wire(MonoBehaviour handler)
        {
            foreach (MethodInfo m in handler.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
            {
                ParameterInfo[] ps = m.GetParameters();
                bool click = m.Name.StartsWith("OnClick") && ps.Length == 0;
                bool toggle = m.Name.StartsWith("OnToggle") && ps.Length == 1 && ps[0].ParameterType == typeof(bool);
                if (!click && !toggle)
                    continue;
                string key = Normalize(m.Name.Substring(click ? "OnClick".Length : "OnToggle".Length));
                GameObject target = null;
                foreach (FieldInfo f in PrefabContent.SerializedFields(handler))
                {
                    object value = f.GetValue(handler);
                    GameObject go = value is GameObject ? (GameObject)value : value is Component ? ((Component)value).gameObject : null;
                    if (go != null && go != handler.gameObject && Normalize(f.Name) == key)
                        target = go;
                }
                if (target == null)
                    Add(handler.gameObject, m.Name, handler, m.Name, toggle);
                else
                    Bind(target, handler, m.Name, toggle);
            }
        }

        /// <summary>A new button (or toggle) under parent that calls target's method.</summary>
        public static void Add(GameObject parent, string name, MonoBehaviour target, string method, bool toggle = false)
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent.transform, false);
            Bind(go, target, method, toggle);
        }

        static void Bind(GameObject go, MonoBehaviour target, string method, bool toggle)
        {
            if (!toggle && go.GetComponent<Button>() == null)
                go.AddComponent<Button>();
            if (toggle && go.GetComponent<Toggle>() == null)
                go.AddComponent<Toggle>();
            InspectorListeners listener = go.AddComponent<InspectorListeners>();
            listener.Target = target;
            listener.Method = method;
        }

        static string Normalize(string name)
        {
            string n = name.ToLowerInvariant().Replace("_", "");
            foreach (string suffix in new[] { "button", "btn", "toggle", "tog" })
            {
                if (n.EndsWith(suffix))
                    return n.Substring(0, n.Length - suffix.Length);
            }
            return n;
        }
    }
}
