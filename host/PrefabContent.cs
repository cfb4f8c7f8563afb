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
    /// What the prefab files hold beyond the fields a builder can see: a component's window and
    /// its other own components sit on its own object, a window's content sits under its panel on
    /// its own canvas and starts hidden, a tween sits on the graphic it animates, an input field shows its text
    /// through a child Text, and the buttons and toggles call the handlers' OnClick_/OnToggle_
    /// methods as listeners set in the Inspector would.
    /// </summary>
    public static class PrefabContent
    {
        const BindingFlags InstanceFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        public static GameObject Complete(GameObject root)
        {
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
            foreach (InputField input in root.GetComponentsInChildren<InputField>(true))
            {
                if (input.textComponent == null)
                {
                    var text = new GameObject("Text", typeof(RectTransform), typeof(Text));
                    text.transform.SetParent(input.transform, false);
                    input.textComponent = text.GetComponent<Text>();
                }
            }
            foreach (MonoBehaviour c in GameComponents(root))
                InspectorListeners.Wire(c);
            return root;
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
                GetComponent<Button>().onClick.AddListener(() => method.Invoke(Target, null));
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
                {
                    target = new GameObject(m.Name, typeof(RectTransform));
                    target.transform.SetParent(handler.transform, false);
                }
                if (click && target.GetComponent<Button>() == null)
                    target.AddComponent<Button>();
                if (toggle && target.GetComponent<Toggle>() == null)
                    target.AddComponent<Toggle>();
                InspectorListeners listener = target.AddComponent<InspectorListeners>();
                listener.Target = handler;
                listener.Method = m.Name;
            }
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
