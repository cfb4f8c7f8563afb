/*
 * Builds and draws an IMGUI inspector row for one field or property of a live object, read and
 * written through reflection. AddMembers turns an object's properties and fields into PropertyUI
 * and FieldUI rows; each row decides in Init whether it is a flat editable value or an expandable
 * node, and expanding it fills its own member list from its current value by calling AddMembers
 * again, giving a tree built on demand. OnDraw lays out the row and calls OnDrawObject, which
 * picks a typed editor from TypeMap by the value's runtime type. Editors write back through Value
 * only when the edited value differs from the current one.
 */
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using UnityEngine;

public class ObjectUI
{
    /// <summary>
    /// Child rows for this member's value, filled by _initChild on first expansion or first Members
    /// read and then kept as they are.
    /// </summary>
    protected List<ObjectUI> _members = new List<ObjectUI>();

    /// <summary>
    /// Optional hooks run after the value editor and after the name label respectively, each
    /// receiving this row; when null nothing extra is drawn.
    /// </summary>
    public ObjectFunc OnDrawingObject;
    public ObjectFunc OnDrawingLabel;
    protected GUIStyle _buttonLight;
    protected bool _isExpanded;
    /// <summary>
    /// The field or property this row stands for; _parentObject is the instance it is read from and
    /// written to, not the member's value.
    /// </summary>
    protected MemberInfo _memberInfo;
    protected object _parentObject;
    /// <summary>
    /// Set by Init from the member's declared type: true when that type has any property or field
    /// under PropertyFlag or FieldFlag.
    /// </summary>
    protected bool _hasChildren;
    protected bool _isPrimitive;

    protected bool _isArray;
    protected bool _isField;
    protected string _name;

    //////////////////////////////////////////////////////////

    public ObjectUI(MemberInfo info, object obj)
    {
        this._memberInfo = info;
        // The display name goes through ParseName; the overload below uses the given name as it
        // is.
        this._name = ParseName(info.Name);
        this._parentObject = obj;
        // Init runs last because it reads _memberInfo, which must already be set.
        Init();
    }

    public ObjectUI(MemberInfo info, object obj, string name)
    {
        this._memberInfo = info;
        // A caller-supplied label bypasses ParseName entirely.
        this._name = name;
        this._parentObject = obj;
        Init();
    }


    //////////////////////////////////////////////////////////
    public object Value
    {
        // Any reflection failure, such as a throwing property getter, is swallowed and reads as
        // null, so null means either no value or an unreadable one.
        get
        {
            try
            {
                return _isField ? ((FieldInfo)this._memberInfo).GetValue(this._parentObject) :
                    ((PropertyInfo)this._memberInfo).GetValue(this._parentObject, null);
            }
            catch (System.Exception)
            {
            }

            return null;
        }
        set
        {
            // Writes are best effort: a failing write, such as a value of the wrong type or a
            // throwing setter, is dropped silently.
            try
            {
                if (_isField)
                {
                    ((FieldInfo)this._memberInfo).SetValue(this._parentObject, value);
                }
                else
                {
                    // Read-only properties are skipped, so assigning Value on them does nothing.
                    if (((PropertyInfo)this._memberInfo).CanWrite)
                        ((PropertyInfo)this._memberInfo).SetValue(this._parentObject, value, null);
                }
            }
            catch (System.Exception)
            {

            }

        }
    }

    //////////////////////////////////////////////////////////
    public bool IsExpanded
    {
        get
        {
            return this._isExpanded;
        }
        set
        {
            // Toggle runs only on a real change, so assigning the current state neither flips it
            // nor loads members.
            if (value != this._isExpanded)
            {
                Toggle();
            }
        }
    }

    //////////////////////////////////////////////////////////
    public MemberInfo MemberInfo
    {
        get
        {
            return _memberInfo;
        }
    }

    //////////////////////////////////////////////////////////
    public List<ObjectUI> Members
    {
        get
        {
            // Reading Members builds the child rows even while collapsed, the same way Toggle
            // does. If the build adds nothing, for example because the value is null, the next
            // read tries again.
            if (this._hasChildren || this._isArray)
            {
                if (this._members.Count == 0)
                {
                    this._initChild();
                }
            }
            return _members;
        }
    }

    //////////////////////////////////////////////////////////

    public string Name
    {
        get
        {
            return this._name;
        }
    }

    private void Init()
    {
        // The Console singleton must exist, since its ButtonLight style is copied for the +/-
        // button.
        this._buttonLight = MonoSingleton<Console>.One.ButtonLight;

        Type memberType = this.GetMemberType();
        // Uses the declared type, while OnDrawObject picks an editor by the runtime type; a member
        // declared as object holding an int is not primitive here but still gets the int editor.
        this._isPrimitive = memberType.IsPrimitive || ObjectUI.TypeMap.ContainsKey(memberType);
        this._isField = _memberInfo.MemberType == MemberTypes.Field;

        this._isArray = memberType.IsArray;

        var properties = memberType.GetProperties(PropertyFlag);
        var fields = memberType.GetFields(FieldFlag);

        // A Vector3 member has fields x, y and z, so _hasChildren is true, but its TypeMap entry
        // makes _isPrimitive true and OnDraw shows it as a flat row with the vector editor; string
        // behaves the same way through its Length property.
        this._hasChildren = (properties.Length > 0 || fields.Length > 0);
    }

    //////////////////////////////////////////////////////////
    //////////////////////////////////////////////////////////

    protected virtual string ParseName(string name)
    {
        // Each underscore becomes the '\0' character rather than being dropped, so the name keeps
        // its original length.
        return name.Replace('_', '\0');
    }

    public Type GetMemberType()
    {
        // Only fields and properties are handled; any other member kind yields null.
        switch (_memberInfo.MemberType)
        {
            case MemberTypes.Field:
                return ((FieldInfo)this._memberInfo).FieldType;
            case MemberTypes.Property:
                return ((PropertyInfo)this._memberInfo).PropertyType;
            default:
                return null;
        }
    }

    protected virtual void _initChild()
    {
        // Array elements do not get rows of their own: the members of every non-null element go
        // into one flat list, so two elements with three members each give six rows.
        if (_isArray)
        {
            // The array is read once, at build time; elements added or replaced later are not
            // picked up because the list is kept.
            Array arr = (Array)this.Value;
            if (arr == null)
                return;

            foreach (var obj in arr)
            {
                if (obj == null)
                    continue;
                AddMembers(_members, obj);
            }

            return;
        }
        else
        {
            // A null value leaves the list empty, which lets Members or Toggle retry later.
            object val = this.Value;
            if (val != null)
            {
                AddMembers(_members, val);
            }
        }

    }


    //////////////////////////////////////////////////////////
    //////////////////////////////////////////////////////////
    //////////////////////////////////////////////////////////

    public virtual void Toggle()
    {
        // Collapsing only flips the flag; built members are kept, so re-expanding shows them again
        // with their own expansion state.
        this._isExpanded = !_isExpanded;
        if (this._isExpanded)
        {
            // Members are built only for arrays or composite types and only while the list is
            // still empty, so repeated toggles never duplicate rows.
            if (_hasChildren || _isArray)
            {
                if (this._members.Count == 0)
                {
                    this._initChild();
                }
            }
        }
    }

    public virtual void OnDrawObject()
    {
        // Three outcomes: a null parent instance shows "null", a null value draws nothing, and
        // otherwise the value gets either an editor or a read-only label.
        if (_parentObject != null)
        {
            var value = this.Value;

            if (value != null)
            {
                // The property cast is reached only for non-fields because || short-circuits.
                // Writable members look up an editor by the value's exact runtime type; an
                // unlisted type such as double or long finds no entry and draws nothing.
                if (this._memberInfo.MemberType == MemberTypes.Field || ((PropertyInfo)this._memberInfo).CanWrite)
                {
                    ObjectFunc func;
                    if (TypeMap.TryGetValue(value.GetType(), out func))
                    {
                        func(this);
                    }
                }
                else
                {
                    // Read-only properties are shown through ToString() and are never written.
                    GUILayout.Label(value.ToString());
                }
            }

        }
        else
        {
            GUILayout.Label("null");
        }
    }

    public virtual void OnDraw()
    {

        // The expandable layout is used for arrays and for composite types without a TypeMap
        // editor; everything else, including Vector3 and string, uses the flat layout below.
        if (this._isArray || (this._hasChildren && !this._isPrimitive))
        {
            GUILayout.BeginHorizontal();
            {
                GUILayout.BeginVertical(GUILayout.Width(10));
                // The button is 10 px wide; the flat branch draws a blank label of the same width
                // so names line up in both layouts.
                if (GUILayout.Button((_isExpanded ? "-" : "+"), _buttonLight, GUILayout.Width(10)))
                {
                    Toggle();
                }
                GUILayout.EndVertical();

                //name
                GUILayout.BeginVertical();

                {
                    GUILayout.BeginHorizontal();
                    {
                        GUILayout.BeginHorizontal();
                        GUILayout.Label(_name);
                        if (OnDrawingLabel != null)
                            OnDrawingLabel(this);

                        GUILayout.EndHorizontal();
                        GUILayout.BeginVertical();
                        {
                            GUILayout.BeginHorizontal();
                            // The value editor still draws for expandable rows, but composite
                            // types usually have no TypeMap entry, so often only the name appears.
                            OnDrawObject();
                            GUILayout.EndHorizontal();
                            if (OnDrawingObject != null)
                                OnDrawingObject(this);
                        }
                        GUILayout.EndVertical();
                    }
                    GUILayout.EndHorizontal();

                    // Children are drawn inside this vertical group, which sits right of the
                    // button column, so they appear indented under their parent.
                    if (this._isExpanded)
                        this.OnDrawExpanded();
                }
                GUILayout.EndVertical();

            }
            GUILayout.EndHorizontal();
        }
        else
        {
            GUILayout.BeginHorizontal();
            {
                GUILayout.BeginVertical(GUILayout.Width(10));
                {
                    // A blank label in the button style keeps flat rows aligned with rows that
                    // have a +/- button.
                    GUILayout.Label(" ", _buttonLight, GUILayout.Width(10));
                }
                GUILayout.EndVertical();

                // The name column is fixed at 15% of the console window width so values line up
                // across rows.
                GUILayout.BeginHorizontal(GUILayout.Width(Console.WindowRect.width * 0.15f));
                {
                    GUILayout.Label(_name);
                    if (OnDrawingLabel != null)
                        OnDrawingLabel(this);
                }
                GUILayout.EndHorizontal();

                GUILayout.BeginVertical();
                {
                    GUILayout.BeginHorizontal();

                    OnDrawObject();

                    GUILayout.EndHorizontal();

                    if (OnDrawingObject != null)
                        OnDrawingObject(this);
                }
                GUILayout.EndVertical();
            }
            GUILayout.EndHorizontal();
        }

    }

    public virtual void OnDrawExpanded()
    {
        // Draws only rows already built; it does not trigger _initChild itself.
        foreach (var member in _members)
        {
            member.OnDraw();
        }
    }

    /////////////////////////////////////
    public static void AddMembers(List<ObjectUI> members, object obj)
    {
        // Null adds nothing. Properties come first, then fields; an exception part way through
        // stops the scan but keeps the rows already added.
        if (obj == null)
            return;
        try
        {
            // PropertyFlag limits this to public instance properties declared on the object's own
            // runtime type, so inherited properties are not listed.
            var properties = obj.GetType().GetProperties(PropertyFlag);

            foreach (var prop in properties)
            {
                members.Add(new PropertyUI(prop, obj));
            }

            //Fields
            var fields = obj.GetType().GetFields(FieldFlag);

            foreach (var field in fields)
            {
                // Non-public fields are listed only when ShowAllNonPublic is set or the field
                // carries Unity's SerializeField attribute.
                if (!ShowAllNonPublic && !field.IsPublic)
                {
                    var attrs = field.GetCustomAttributes(typeof(SerializeField), true);

                    if (attrs == null || attrs.Length == 0)
                        continue;
                }

                members.Add(new FieldUI(field, obj));
            }
        }
        catch (System.Exception)
        {

        }

    }

    /// <summary>
    /// Looks up one member by name and adds its row, labelled uiName when given. A name matching
    /// both a property and a field adds two rows and returns the field's. Unlike AddMembers it does
    /// not read ShowAllNonPublic and does not check obj for null.
    /// </summary>
    public static ObjectUI AddMember(string name, List<ObjectUI> members, object obj, string uiName = null)
    {
        ObjectUI member = null;
        var property = obj.GetType().GetProperty(name, PropertyFlag);

        if (property != null)
        {
            if (uiName != null)
                member = new PropertyUI(property, obj, uiName);
            else
                member = new PropertyUI(property, obj);
            members.Add(member);
        }

        var field = obj.GetType().GetField(name, FieldFlag);

        if (field != null)
        {
            if (!field.IsPublic)
            {
                var attrs = field.GetCustomAttributes(typeof(SerializeField), true);

                // Returns null here even if a property with the same name was already added to
                // members.
                if (attrs == null || attrs.Length == 0)
                    return null;
            }

            if (uiName != null)
                member = new FieldUI(field, obj, uiName);
            else
                member = new FieldUI(field, obj);
            members.Add(member);
        }
        return member;
    }



    /// <summary>
    /// The initName button resets the vector to initValue. If any component's text fails to parse
    /// (empty, "-", "1e"), the whole vector is returned as src unchanged and the controls after
    /// that field are not drawn this frame.
    /// </summary>
    public static Vector2 DrawVector2(string initName, Vector2 initValue, Vector2 src)
    {
        Vector2 v;
        if (GUILayout.Button(initName, GUILayout.Width(20)))
        {
            return initValue;
        }

        try
        {
            GUILayout.Label("X", GUILayout.Width(12));
            v.x = float.Parse(GUILayout.TextField(src.x.ToString()));
            GUILayout.Label("Y", GUILayout.Width(12));
            v.y = float.Parse(GUILayout.TextField(src.y.ToString()));
        }
        catch
        {
            return src;
        }

        return v;
    }

    /// <summary>
    /// Same scheme as DrawVector2 with a Z field; for example, a failed parse of Y returns src and
    /// skips the Z controls.
    /// </summary>
    public static Vector3 DrawVector3(string initName, Vector3 initValue, Vector3 src)
    {
        Vector3 v;
        if (GUILayout.Button(initName, GUILayout.Width(20)))
        {
            return initValue;
        }

        try
        {
            GUILayout.Label("X", GUILayout.Width(12));
            v.x = float.Parse(GUILayout.TextField(src.x.ToString()));

            GUILayout.Label("Y", GUILayout.Width(12));
            v.y = float.Parse(GUILayout.TextField(src.y.ToString()));

            GUILayout.Label("Z", GUILayout.Width(12));
            v.z = float.Parse(GUILayout.TextField(src.z.ToString()));
        }
        catch
        {
            return src;
        }

        return v;
    }

    /// <summary>
    /// Same scheme again with X, Y, Z and W fields, each parsed in turn.
    /// </summary>
    public static Vector4 DrawVector4(string initName, Vector4 initValue, Vector4 src)
    {
        Vector4 v;

        if (GUILayout.Button(initName, GUILayout.Width(20)))
        {
            return initValue;
        }

        try
        {
            GUILayout.Label("X", GUILayout.Width(12));
            v.x = float.Parse(GUILayout.TextField(src.x.ToString()));
            GUILayout.Label("Y", GUILayout.Width(12));
            v.y = float.Parse(GUILayout.TextField(src.y.ToString()));
            GUILayout.Label("Z", GUILayout.Width(12));
            v.z = float.Parse(GUILayout.TextField(src.z.ToString()));
            GUILayout.Label("W", GUILayout.Width(12));
            v.w = float.Parse(GUILayout.TextField(src.w.ToString()));
        }
        catch
        {
            return src;
        }

        return v;
    }

    /// <summary>
    /// Pairs a text field with a slider over leftValue to rightValue; typed text sets the value the
    /// slider starts from, and dragging the slider overrides it.
    /// </summary>
    public static float ValueSlider(string name, float value, float leftValue, float rightValue)
    {
        // Stays 0 when the text does not parse, so clearing the field returns 0 unless the slider
        // is dragged.
        float newValue = 0;
        GUILayout.BeginVertical();
        {
            GUILayout.BeginHorizontal();
            {
                GUILayout.Label(name, GUILayout.Width(12));
                try
                {
                    newValue = float.Parse(GUILayout.TextField(value.ToString(),
                                                               GUILayout.Width(Console.WindowRect.width * 0.15f)));
                }
                catch
                {
                }
            }
            GUILayout.EndHorizontal();

            newValue = GUILayout.HorizontalSlider(newValue, leftValue, rightValue);
        }
        GUILayout.EndVertical();

        return newValue;
    }

    /// <summary>
    /// The reset button is tinted with src as a colour swatch; GUI.color is restored on both paths
    /// so later controls are not tinted.
    /// </summary>
    public static Color DrawColor(string initName, Color initValue, Color src, bool showAlpha = false)
    {
        Color v;
        var orgColor = GUI.color;
        GUI.color = src;
        {
            if (GUILayout.Button(initName, GUILayout.Width(20)))
            {
                GUI.color = orgColor;
                return initValue;
            }
        }
        GUI.color = orgColor;

        v.r = ValueSlider("R", src.r, 0, 1);
        v.g = ValueSlider("G", src.g, 0, 1);
        v.b = ValueSlider("B", src.b, 0, 1);

        // Without showAlpha the result's alpha is always 1, whatever src.a was.
        if (showAlpha)
            v.a = ValueSlider("A", src.a, 0, 1);
        else
            v.a = 1;

        return v;
    }

    ////////////////////////////////////////////////////////////
    public static Dictionary<System.Type, ObjectFunc> TypeMap = new Dictionary<System.Type, ObjectFunc>()
    {
        {typeof(bool),    OM_bool},
        {typeof(byte),    OM_byte},
        {typeof(byte[]),  OM_byte_array},
        {typeof(uint),    OM_uint},
        {typeof(int),     OM_int},
        {typeof(ushort),  OM_ushort},
        {typeof(short),   OM_short},
        {typeof(float),   OM_float},
        {typeof(string),  OM_string},
        {typeof(Vector2), OM_Vector2},
        {typeof(Vector3), OM_Vector3},
        {typeof(Vector4), OM_Vector4},
        {typeof(Quaternion), OM_Quaternion},
        {typeof(Color),   OM_Color},
        {typeof(Rect),    OM_Rect},
    };

    /// <summary>
    /// Each OM_ editor draws a control from the current value and assigns Value only when the
    /// result differs, so frames without edits do not write.
    /// </summary>
    static void OM_bool(ObjectUI o)
    {
        var value = o.Value;
        if (value != null)
        {
            // An empty label leaves only the checkbox, since the row name is already drawn by
            // OnDraw.
            bool newValue = GUILayout.Toggle((bool)value, string.Empty);
            if (!value.Equals(newValue))
                o.Value = newValue;
        }
    }

    static void OM_byte(ObjectUI o)
    {
        var value = o.Value;
        if (value != null)
        {
            byte newValue;
            try
            {
                // The slider result is truncated to a byte and shown in the text field; text above
                // 255 or not a number throws in byte.Parse and nothing is written, for example
                // when 300 is typed.
                newValue = (byte)GUILayout.HorizontalSlider((byte)value, 0, 255);
                newValue = byte.Parse(GUILayout.TextField(newValue.ToString()));
            }
            catch
            {
                return;
            }

            if (!value.Equals(newValue))
                o.Value = newValue;
        }
    }

    static void OM_byte_array(ObjectUI o)
    {
        var value = o.Value;
        if (value != null)
        {
            try
            {
                // Shows the bytes as space-separated decimals in a text area 80% of the window
                // wide; the returned text is not used, so the array cannot be edited here.
                GUILayout.TextArea(ByteArrayToString((byte[])value), GUILayout.Width(Console.WindowRect.width * 0.8f));
            }
            catch
            {
            }
        }
    }

    static void OM_uint(ObjectUI o)
    {
        var value = o.Value;
        if (value != null)
        {
            uint newValue;
            try
            {
                // Unparsable or out-of-range text, for example "-1" for a uint, throws and returns
                // without writing.
                newValue = uint.Parse(GUILayout.TextField(value.ToString()));
            }
            catch
            {
                return;
            }

            // value is a boxed uint and newValue is boxed as uint too, so Equals compares the
            // numbers; the other integer editors follow the same pattern.
            if (!value.Equals(newValue))
                o.Value = newValue;
        }
    }

    static void OM_int(ObjectUI o)
    {
        var value = o.Value;
        if (value != null)
        {
            int newValue;
            try
            {
                newValue = int.Parse(GUILayout.TextField(value.ToString()));
            }
            catch
            {
                return;
            }

            if (!value.Equals(newValue))
                o.Value = newValue;
        }
    }

    static void OM_ushort(ObjectUI o)
    {
        var value = o.Value;
        if (value != null)
        {
            ushort newValue;
            try
            {
                newValue = ushort.Parse(GUILayout.TextField(value.ToString()));
            }
            catch
            {
                return;
            }

            if (!value.Equals(newValue))
                o.Value = newValue;
        }
    }

    static void OM_short(ObjectUI o)
    {
        var value = o.Value;
        if (value != null)
        {
            short newValue;
            try
            {
                newValue = short.Parse(GUILayout.TextField(value.ToString()));
            }
            catch
            {
                return;
            }

            if (!value.Equals(newValue))
                o.Value = newValue;
        }
    }

    static void OM_float(ObjectUI o)
    {
        var value = o.Value;
        if (value != null)
        {
            float newValue;
            try
            {
                // float.Parse uses the current culture, matching value.ToString(); partial text
                // such as "." fails and leaves the value unchanged.
                newValue = float.Parse(GUILayout.TextField(value.ToString()));
            }
            catch
            {
                return;
            }

            if (!value.Equals(newValue))
                o.Value = newValue;
        }
    }

    static void OM_string(ObjectUI o)
    {
        var value = o.Value;
        if (value != null)
        {
            // Every change to the text is written in the same frame it is typed.
            string newValue = GUILayout.TextField(value.ToString());
            if (!value.Equals(newValue))
                o.Value = newValue;
        }
    }

    static void OM_Vector2(ObjectUI o)
    {
        // When called from OnDrawObject the value is non-null, so the unboxing cast has a struct
        // to unbox.
        Vector2 value = (Vector2)o.Value;
        // The unlabeled 20 px button resets the vector to zero.
        Vector2 newValue = DrawVector2(string.Empty, Vector2.zero, value);
        if (!value.Equals(newValue))
            o.Value = newValue;
    }

    static void OM_Vector3(ObjectUI o)
    {
        Vector3 value = (Vector3)o.Value;
        Vector3 newValue = DrawVector3(string.Empty, Vector3.zero, value);
        if (!value.Equals(newValue))
            o.Value = newValue;
    }

    static void OM_Vector4(ObjectUI o)
    {
        Vector4 value = (Vector4)o.Value;
        Vector4 newValue = DrawVector4(string.Empty, Vector4.zero, value);
        if (!value.Equals(newValue))
            o.Value = newValue;
    }

    static void OM_Quaternion(ObjectUI o)
    {
        // The rotation is edited as Euler angles in degrees and rebuilt with Quaternion.Euler; the
        // reset button gives zero angles, which is the identity rotation.
        Vector3 value = ((Quaternion)o.Value).eulerAngles;
        Vector3 newValue = DrawVector3(string.Empty, Vector3.zero, value);
        if (!value.Equals(newValue))
            o.Value = Quaternion.Euler(newValue);
    }

    static void OM_Color(ObjectUI o)
    {
        Color value = (Color)o.Value;
        Color newValue = DrawColor(string.Empty, Color.white, value, false);
        // The reset button sets white, and alpha is not editable here.
        if (!value.Equals(newValue))
            o.Value = newValue;
    }

    static void OM_Rect(ObjectUI o)
    {
        Rect value = (Rect)o.Value;
        // Starts as a copy so the comparison below still sees the original; any parse failure
        // returns before writing.
        Rect newValue = new Rect(value);
        try
        {
            GUILayout.Label("X", GUILayout.Width(12));
            newValue.x = float.Parse(GUILayout.TextField(value.x.ToString()));
            GUILayout.Label("Y", GUILayout.Width(12));
            newValue.y = float.Parse(GUILayout.TextField(value.y.ToString()));
            GUILayout.Label("W", GUILayout.Width(12));
            newValue.width = float.Parse(GUILayout.TextField(value.width.ToString()));
            GUILayout.Label("H", GUILayout.Width(12));
            newValue.height = float.Parse(GUILayout.TextField(value.height.ToString()));
        }
        catch
        {
            return;
        }

        if (!value.Equals(newValue))
            o.Value = newValue;
    }

    /// <summary>
    /// Signature shared by the TypeMap editors and the OnDrawing hooks: each receives the row and
    /// reads or writes through its Value.
    /// </summary>
    public delegate void ObjectFunc(ObjectUI o);

    /// <summary>
    /// One builder is shared by all calls and cleared first; for example, {1, 20} yields "1 20 "
    /// with a trailing space.
    /// </summary>
    static StringBuilder _stringBuilder = new StringBuilder();
    public static string ByteArrayToString(byte[] ba)
    {
        _stringBuilder.Remove(0, _stringBuilder.Length);
        foreach (byte val in ba)
        {
            _stringBuilder.AppendFormat("{0} ", val);
        }

        return _stringBuilder.ToString();
    }

    ///////////////////////////////////////////////////////////
    public static BindingFlags PropertyFlag = BindingFlags.Public | BindingFlags.Instance |
                                                BindingFlags.DeclaredOnly;

    /// <summary>
    /// Includes non-public fields, which AddMembers then filters by ShowAllNonPublic and
    /// SerializeField; Init uses both flag sets only to decide _hasChildren.
    /// </summary>
    public static BindingFlags FieldFlag = BindingFlags.Public | BindingFlags.NonPublic |
                                                BindingFlags.Instance;

    /// <summary>
    /// When true, AddMembers lists every non-public field; AddMember does not read this flag.
    /// </summary>
    public static bool ShowAllNonPublic = false;

    private void DoColorSpaceGUI()
    {
    }
}
