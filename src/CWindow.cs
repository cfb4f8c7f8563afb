/*
 * Base for console pages that draw immediate-mode GUI inside the Console window and support
 * keyboard or gamepad navigation. On each GUI pass, TopMenu resets _currCount and every Button
 * call numbers itself in draw order, so SelectedItemIndex can highlight and trigger the button
 * with the matching number. OnGUI, which the console calls before drawing the window, copies that
 * count into _numItems for the wrapping in ItemNext and ItemPrev. Update reads confirm keys and
 * the vertical axis, and _counter throttles navigation so each action needs at least _keyDelay
 * seconds since the last one.
 */
using UnityEngine;

public class CWindow
{
    protected static readonly string _devOnly = " (Dev Only)";
    public Vector2 ScrollPosition { get; set; }
    public Vector2 ScrollPosition2 { get; set; }
    public int SelectedItemIndex { get; set; }
    /// <summary>
    /// Number of Buttons drawn so far in this GUI pass, which is also the index the next Button
    /// takes; TopMenu resets it to 0.
    /// </summary>
    protected int _currCount;
    /// <summary>
    /// Button count copied from the previous pass, used as the wrap bound by ItemNext and ItemPrev.
    /// </summary>
    protected int _numItems;
    /// <summary>
    /// Pending confirm, consumed by the selected Button; Console.Update clears it through
    /// ResetInput at the start of each frame, so an unconsumed press does not carry over.
    /// </summary>
    protected bool _buttonPressed;
    protected float _counter;
    protected bool _isFocus;

    protected const float _keyDelay = 0.1f;
    protected string _lastCmd = string.Empty;
    protected Console _mainWindow;

    public CWindow(Console win)
    {
        _mainWindow = win;
    }

    public virtual void Start() { }
    public virtual void OnDestroy() {  }
    public virtual void OnEnter() {}
    public virtual void OnSizeChange()
    {
        _mainWindow.SetWindowSize(Screen.height, Screen.width);
        _mainWindow.SetShardWindowSize(Screen.height / 2, Screen.width);
    }

    public virtual void OnVisable(bool hide) { }

    public virtual void OnWindow(int id)
    {
        TopMenu();
    }

    public virtual void OnGUI()
    {
        _numItems = _currCount;

        // Pulls the selection back when the list got shorter; e.g. if the count fell to 3 while
        // index 7 was selected, the index becomes 2.
        if (SelectedItemIndex > _currCount)
        {
            SelectedItemIndex = _currCount - 1;
        }
    }
    public virtual void OnHideGUI() {}

    public virtual void OnEnable() { }
    public virtual void OnDisable() { }

    public virtual void ResetInput()
    {
        _buttonPressed = false;
    }

    public virtual void Press()
    {
        if (_counter < _keyDelay)
            return;

        _buttonPressed = true;
        _counter = 0;
    }

    public virtual void Update()
    {
        if (_counter < 10) _counter += Time.deltaTime;

        if (Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
        {
            _buttonPressed = true;
        }

        float aver = -Input.GetAxis("Vertical");

        if (Mathf.Abs(aver) > 0)
        {
            if (aver > 0)
                ItemNext();
            else
                ItemPrev();
        }
    }

    public bool IsMoveOver()
    {
        return false;
    }

    public void TopMenu()
    {
        _currCount = 0;
        _mainWindow.TopMenu();
    }

    /// <summary>
    /// Returns true on a mouse click, which also selects this item, or when a pending confirm
    /// arrives while this item is selected; the selected item is drawn with the console's hover
    /// background.
    /// </summary>
    protected bool Button(string text, GUIStyle style, params GUILayoutOption[] options)
    {
        bool result = false;
        bool highlight = SelectedItemIndex == _currCount;
        // The style is shared by all rows, so its background is put back after drawing to keep the
        // highlight on one item.
        Texture2D origin = style.normal.background;

        if (highlight)
            style.normal.background = _mainWindow.ButtonNormal.hover.background;

        if (GUILayout.Button(text, style, options))
        {
            SelectedItemIndex = _currCount;
            result = true;
        }
        else
        {
            if (_buttonPressed && SelectedItemIndex == _currCount)
            {
                result = true;
                _buttonPressed = false;
            }
        }

        if (highlight)
            style.normal.background = origin;

        _currCount++;
        return result;
    }

    public virtual void WindowNext()
    {
        if (_counter < _keyDelay)
            return;
        _mainWindow.WindowNext();
        _counter = 0;
    }
    public virtual void WindowPrev()
    {
        if (_counter < _keyDelay)
            return;
        _mainWindow.WindowPrev();
        _counter = 0;

    }

    public virtual bool PageNext()
    {
        if (_counter < _keyDelay)
            return false;
        _mainWindow.WindowNext();
        _counter = 0;
        return true;
    }

    public virtual bool PagePrev()
    {
        if (_counter < _keyDelay)
            return false;
        _mainWindow.WindowPrev();
        _counter = 0;
        return true;
    }

    public virtual void ItemNext()
    {
        if (_counter < _keyDelay)
            return;
        if (_numItems > 0)
        {
            SelectedItemIndex++;
            // Wraps around; e.g. with 5 items, index 4 goes to 0, and in ItemPrev index 0 goes to
            // 4.
            if (SelectedItemIndex >= _numItems)
                SelectedItemIndex = 0;

            _counter = 0;
        }
    }
    public virtual void ItemPrev()
    {
        if (_counter < _keyDelay)
            return;
        if (_numItems > 0)
        {
            SelectedItemIndex--;
            if (SelectedItemIndex < 0)
                SelectedItemIndex = _numItems - 1;


            _counter = 0;
        }
    }

    protected virtual bool CommandBar(int id)
    {
        GUI.SetNextControlName("CmdInput");
        _lastCmd = GUILayout.TextField(_lastCmd);

        if (!_isFocus)
        {
            _isFocus = true;
            GUI.FocusControl("CmdInput");
        }
        // A lone backtick in the field hides the console and clears the text, so the toggle key is
        // not left behind as input.
        if (_lastCmd.Length == 1 && _lastCmd[0] == '`')
        {
            _mainWindow.IsHide = true;

            _isFocus = false;
            _lastCmd = string.Empty;
        }
        else if (Event.current.type == EventType.keyDown && Event.current.character == '\n')
        {
            if (_lastCmd.Length > 0)
            {
                _lastCmd = string.Empty;
                return true;
            }
            _isFocus = false;
        }

        return false;
    }

}
