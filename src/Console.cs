/*
 * Singleton MonoBehaviour that owns the debug console's pages, switches between them and draws the
 * active one. Init builds the page map once, and Awake then disables the component so that Unity
 * skips its Update and OnGUI until it is enabled again. Tab order, WindowNext and WindowPrev all
 * walk the map by enumeration index, which is held in _currentIndex. Each frame, Update clears
 * stale input, runs OnUpdateFunc and forwards input to the visible page. OnGUI runs OnGUIFunc,
 * rescales fonts when the width changes, and draws the page window plus an optional shared window
 * showing the command list. Input manager events toggle visibility and adjust the offset and scale
 * applied to the window.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Console : MonoSingleton<Console>
{
    public static Rect WindowRect;
    public static Rect ShardWindowRect;

    public GUIStyle ButtonNormal;
    public GUIStyle ButtonLight;
    public GUIStyle LabelNormal;

    public float Ratio { get; protected set; }
    public int FontSize { get; protected set; }
    public bool ShowShardWindow { get; set; }

    /// <summary>
    /// Callbacks run every frame from Update and OnGUI whether or not the console is shown;
    /// ShowInfoObj adds and removes entries.
    /// </summary>
    public Delegate0Args OnUpdateFunc;
    public Delegate0Args OnGUIFunc;

    protected bool _rotate90;
    protected float _offsetX;
    protected float _offsetY;
    protected Vector2 _scale = Vector2.one;

    public CWindow CWindow
    {
        get { return _currentWindow; }
    }

    private CWindow _currentWindow;

    public Dictionary<string, CWindow> WinMap
    {
        get { return _winMap; }
    }

    private readonly Dictionary<string, CWindow> _winMap = new Dictionary<string, CWindow>();
    private int _currentIndex;
    private int _lastWidth;
    public GUI.WindowFunction ShardWindow { get; set; }

    [SerializeField]
    protected bool _isHide = true;
    public bool IsHide {
        get { return _isHide; }
        // The page is told before the flag changes, and then the input manager receives the new
        // hidden state.
        set
        {
            _currentWindow.OnVisable(value);
            _isHide = value;
            MonoSingleton<InputMgr>.One.SetTouchSystem(IsHide);
        }
    }

    void OnEnable()
    {
        for (var i = 0; i < _winMap.Count; i++)
            _winMap.ElementAt(i).Value.OnEnable();
    }

    void OnDisable()
    {
        for (var i = 0; i < _winMap.Count; i++)
            _winMap.ElementAt(i).Value.OnDisable();
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        for (var i = 0; i < _winMap.Count; i++)
            _winMap.ElementAt(i).Value.OnDestroy();
    }

    public override void Awake()
    {
        Init();
        enabled = false;
    }

    public virtual void Start()
    {
        MonoSingleton<InputMgr>.One.OnFourPointTouch += OnFourPointTouch;
        MonoSingleton<InputMgr>.One.OnOffsetChange += OnOffsetChange;
        MonoSingleton<InputMgr>.One.OnScaleChange += OnScaleChange;

        for (var i = 0; i < _winMap.Count; i++)
            _winMap.ElementAt(i).Value.Start();
    }

    public void SetWindowSize(float height, float width)
    {
        WindowRect.height = height;
        WindowRect.width = width;
    }

    public void SetWindowHeight(float height)
    {
        WindowRect.height = height;

    }

    public void SetWindowWidth(float width)
    {
        WindowRect.width = width;
    }

    public void SetWindowPostion(Vector2 pos)
    {
        WindowRect.position = pos;
    }


    public void SetShardWindowSize(float height, float width)
    {
        ShardWindowRect.height = height;
        ShardWindowRect.width = width;
    }

    public void SetShardWindowHeight(float height)
    {
        ShardWindowRect.height = height;

    }

    public void SetShardWindowWidth(float width)
    {
        ShardWindowRect.width = width;
    }

    public void SetShardWindowPostion(Vector2 pos)
    {
        ShardWindowRect.position = pos;
    }

    private void Init()
    {
        // Runs only while the map is empty, so repeated calls do not duplicate pages; the Log and
        // DebugKey pages get the same CommandWindow, and the shared window draws its command list.
        if (_winMap.Count == 0)
        {
            CommandWindow cmd = new CommandWindow(this);

            _winMap.Add("Log", new LogWindow(this, cmd));
            _winMap.Add("State", new StateWindow(this));
            _winMap.Add("Command", cmd);
            _winMap.Add("DebugKey", new DebugKeyWindow(this,cmd));
            _winMap.Add("Hierarchy", new HierarchyWindow(this));

            _currentWindow = _winMap.ElementAt(0).Value;
            _currentWindow.OnEnter();

            ShardWindow =  cmd.CommandList;
        }
    }

    public CWindow GetWindow(string name)
    {
        CWindow window;
        if (_winMap.TryGetValue(name, out window))
        {
            return window;
        }
        return null;
    }

    public void TopMenu()
    {
        if (Event.current.type == EventType.keyDown && Event.current.keyCode == KeyCode.Escape)
        {
            GUI.FocusControl("Log");
        }

        GUILayout.BeginHorizontal();
        for (var i = 0; i < _winMap.Count; i++)
        {
            var item = _winMap.ElementAt(i);
            // The active page's tab is a bold label drawn with the button's active background, so
            // it looks pressed but cannot be clicked; the skin changes are undone right after.
            if (_currentWindow == item.Value)
            {
                GUI.skin.button.fontStyle = FontStyle.Bold;

                Texture2D origin = GUI.skin.button.normal.background;
                GUI.skin.button.normal.background = GUI.skin.button.onActive.background;
                GUILayout.Label(item.Key, GUI.skin.button);
                GUI.skin.button.normal.background = origin;

                GUI.skin.button.fontStyle = FontStyle.Normal;
            }
            else
            {
                if (GUILayout.Button(item.Key))
                {
                    _currentWindow = item.Value;
                    _currentWindow.OnEnter();
                    _currentWindow.OnSizeChange();
                    _currentIndex = i;
                }
            }
        }
        GUILayout.EndHorizontal();
    }

    protected void LoadWindow()
    {
        _currentWindow = _winMap.ElementAt(_currentIndex).Value;
        _currentWindow.OnEnter();
        _currentWindow.OnSizeChange();
    }

    public void WindowNext()
    {
        // Wraps both ways; e.g. with five pages, next from index 4 goes to 0 and previous from
        // index 0 goes to 4.
        if (++_currentIndex >= _winMap.Count)
            _currentIndex = 0;
        LoadWindow();
    }

    public void WindowPrev()
    {
        if (--_currentIndex < 0)
            _currentIndex = _winMap.Count - 1;
        LoadWindow();
    }


    void OnGUI()
    {
        if (OnGUIFunc != null)
            OnGUIFunc();

        // A backtick key event toggles the console unless the CmdKey button went down this frame,
        // which is the button Update toggles on.
        if (Event.current.type == EventType.keyDown && !Input.GetButtonDown("CmdKey") && Event.current.character == '`')
            IsHide = !IsHide;

        if (!IsHide)
        {
            // Runs before the window is drawn, so the page sees the button count from the previous
            // pass.
            _currentWindow.OnGUI();

            if (_lastWidth != Screen.width)
            {
                // Font and padding are rescaled only when the width changes; e.g. width 1080 gives
                // Ratio 1, font size 1080 / 107 = 10, top padding 10 and side padding 5, while
                // width 2160 gives font size 20 and side padding 10.
                Ratio = Screen.width / 1080.0f;
                int tmp = (int)(Screen.width / 107);
                LabelNormal.fontSize = tmp;
                tmp = (int)(tmp);
                ButtonLight.fontSize = tmp;
                tmp = (int)(tmp);
                ButtonNormal.fontSize = tmp;
                tmp = (int)(1 * tmp);
                FontSize = tmp;

                Vector2 vec = GUI.skin.window.contentOffset;
                vec.y = -FontSize;
                GUI.skin.window.padding.bottom = 0;
                GUI.skin.window.padding.top = FontSize;
                int fontSize = (int)(5 * Ratio);
                GUI.skin.window.padding.right = GUI.skin.window.padding.left = fontSize;
                GUI.skin.window.contentOffset = vec;
                _lastWidth = Screen.width;
                _currentWindow.OnSizeChange();
            }

            // Every skin style takes FontSize while the console draws and is set back to 0
            // afterwards, which Unity GUI treats as the font's default size, so other GUI code
            // keeps its sizes.
            IEnumerator etr = GUI.skin.GetEnumerator();
            while (etr.MoveNext())
                ((GUIStyle) etr.Current).fontSize = FontSize;

            //Gui 偏移
            WindowRect.x = _offsetX;
            // The window follows the drag offset, using x directly and y negated, and is scaled
            // about the offset point.
            WindowRect.y = -_offsetY;
            GUIUtility.ScaleAroundPivot(_scale, new Vector2(-_offsetX, _offsetY));

            GUI.SetNextControlName("Console");
            WindowRect = GUILayout.Window(100, WindowRect, _currentWindow.OnWindow, "Console");

            if (ShowShardWindow && ShardWindow != null)
            {
                // The shared window uses id 50, separate from the page window's 100, and is sent
                // behind it.
                ShardWindowRect = GUILayout.Window(50, ShardWindowRect, ShardWindow, string.Empty);
                GUI.BringWindowToBack(50);
            }

            etr = GUI.skin.GetEnumerator();
            while (etr.MoveNext())
                ((GUIStyle)etr.Current).fontSize = 0;
        }
        else _currentWindow.OnHideGUI();
    }


    void Update()
    {
        // Clears an unconsumed confirm from the previous frame before this frame's input is read.
        if (!IsHide)
            _currentWindow.ResetInput();

        if (OnUpdateFunc != null)
            OnUpdateFunc();

        if (Input.GetButtonDown("CmdKey"))
            IsHide = !IsHide;
        if (!IsHide)
            _currentWindow.Update();
    }


    public void OnConsoleButton()
    {
        IsHide = !IsHide;
        _rotate90 = !IsHide;
    }

    public void OnFourPointTouch()
    {
        IsHide = !IsHide;
        _rotate90 = !IsHide;
    }

    public void OnOffsetChange(Vector2 offset)
    {
        _offsetX += offset.x;
        _offsetY += offset.y;

        // Clamps the accumulated drag; e.g. on a 1000 pixel wide screen, x stays between -2000 and
        // 0, and y stays between 0 and the screen height.
        _offsetX = Mathf.Clamp(_offsetX, -Screen.width * 2, 0);
        _offsetY = Mathf.Clamp(_offsetY, 0, Screen.height);
    }

    public void OnScaleChange(float scale)
    {
        _scale.x += scale;
        _scale.y += scale;

        // Scale grows by the same step on both axes and stays between 1 and 4.
        _scale.x = Mathf.Clamp(_scale.x, 1, 4);
        _scale.y = Mathf.Clamp(_scale.y, 1, 4);

    }
}
