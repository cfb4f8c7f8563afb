/*
 * Console log viewer and command entry bar. Messages live in _logMsg; _filterLogMsg is either that
 * same list (All selected) or a copy filtered by the CLogType flag mask, and every paging control
 * derives its last page from the filtered list at 22 entries per page. OnWindow draws type
 * toggles, clear buttons, page controls and the current page. CommandBar edits the command text,
 * drives suggestion selection in the CommandWindow and runs the command once '!' is typed. Update
 * and the Item/Page methods navigate by input, throttled by _counter and _keyDelay.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LogWindow : CWindow {
    public static readonly string Parse = "!@#";
    public static readonly char[] _Parse = new char[3] { '!', '@', '#' };
    /// <summary>
    /// Entries per page; page p shows filtered entries p*22 through p*22+21.
    /// </summary>
    public static readonly int Lines = 22;
    public static readonly long LogMax = 31457280;
    private CLogType _logType = CLogType.All;
    /// <summary>
    /// Each delegate reads its counter field when called, so toggle labels show the current count
    /// rather than a value captured at construction.
    /// </summary>
    private Dictionary<CLogType, GetLogCount> _logTypeCount;

    private const float _wordHeight = 26;
    private List<LogMsg> _logMsg = new List<LogMsg>();
    /// <summary>
    /// Either the same instance as _logMsg (All filter) or a separate filtered copy; code that
    /// clears or replaces _logMsg must account for both cases.
    /// </summary>
    private List<LogMsg> _filterLogMsg = new List<LogMsg>();
    private int _pageIndex;
    private bool _needNextPage;
    /// <summary>
    /// Set while drawing the page if any stack trace is expanded; CommandBar uses it to choose
    /// where the suggestion window sits.
    /// </summary>
    private bool _hasOpenAnyLog;

    private CommandWindow _cmdWindow;
    private List<CommandWindow.CMDData> _tempMap = new List<CommandWindow.CMDData>();
    public static readonly Dictionary<CLogType, LogData> LogTypeData;
    public static readonly Dictionary<LogType, CLogType> LogToCLog;
    private int _assertCount;
    private int _errorCount;
    private int _exceptionCount;
    private int _logCount;
    private int _warningCount;
    private float _buttonWidth = 200;
    private float _paramsLabelWidth = 300;
    private delegate int GetLogCount();

    /// <summary>
    /// Name of the suggestion last chosen with the arrow keys; once the text field no longer equals
    /// it, the user has edited the text and the selection is dropped.
    /// </summary>
    private string _lastSelectCMDName = string.Empty;
    private int _lastSelectIndex = -1;

    public LogWindow(Console win, CommandWindow cmd) : base(win) {
        _cmdWindow = cmd;
        _logTypeCount = new Dictionary<CLogType, LogWindow.GetLogCount>
        {
            {CLogType.Error, () => { return _errorCount; }},
            {CLogType.Assert, () => { return _assertCount; }},
            {CLogType.Warning, () => { return _warningCount; }},
            {CLogType.Log, () => { return _logCount; }},
            {CLogType.Exception, () => { return _exceptionCount; }}
        };
    }

    public int CharCount {
        get;
        set;
    }

    public List<LogMsg> LogMsg {
        get { return _logMsg; }
    }
    public List<LogMsg> FilterLogMsg {
        get { return _filterLogMsg; }
    }

    public override void OnEnter() {
        ScrollPosition = Vector2.zero;
        SelectedItemIndex = 0;
        _isFocus = false;
        _cmdWindow.SelectedItemIndex = -1;
    }

    public override void OnEnable() {
    }

    public override void OnVisable(bool hide) {
        if (false == hide) {
            _isFocus = false;
        }
    }

    public override void OnDisable() {
    }

    /// <summary>
    /// Rebuilds the filtered view from _logMsg and clamps the page index to the new last page.
    /// </summary>
    void UpdateFilterList() {
        if (CLogType.All == _logType) {
            _filterLogMsg = _logMsg;
        } else {
            // When the filtered list is aliased to _logMsg, clearing it would empty the full log,
            // so only a separate copy is cleared before being replaced.
            if (_filterLogMsg != _logMsg) {
                _filterLogMsg.Clear();
            }
            // Keeps entries whose Type shares at least one flag bit with _logType.
            _filterLogMsg = _logMsg.Where(log => (log.Type & _logType) != 0).ToList();
        }

        // Integer division: 45 entries give last page index 2, holding entry 44; exactly 44
        // entries also give 2.
        int lastPageIndex = _filterLogMsg.Count / Lines;
        if (_pageIndex > lastPageIndex) {
            _pageIndex = lastPageIndex;
        }
    }

    void HandleLog(string logString, string stackTrace, LogType type) {
        Debug.developerConsoleVisible = false;
    }

    /// <summary>
    /// Narrows _tempMap to commands whose name contains the first word of the typed text, ignoring
    /// case, e.g. "lo x" matches "Load" and "ReLoad"; then clears _isFocus so the input regains
    /// focus.
    /// </summary>
    void CheckCMDString() {
        //refresh cmd
        if (!string.IsNullOrEmpty(_lastCmd)) {
            string s = _lastCmd.Split(' ')[0].ToLower();
            _tempMap = new List<CommandWindow.CMDData>();
            foreach (CommandWindow.CMDData cmd in _cmdWindow.CmdMap) {
                if (cmd.CmdName.ToLower().Contains(s)) {
                    _tempMap.Add(cmd);
                }
            }
            _isFocus = false;
        }
    }

    public override void OnHideGUI() {
        // Drawn while the console is hidden: shows the exception count in red at the lower right,
        // restores the saved font size and alignment, and sets text color back to white.
        if (_exceptionCount > 0) {
            int Size = GUI.skin.label.fontSize;
            TextAnchor alignment = GUI.skin.label.alignment;
            GUI.skin.label.fontSize = 20;
            GUI.skin.label.normal.textColor = Color.red;
            GUI.skin.label.alignment = TextAnchor.LowerRight;

            GUILayout.Label(_exceptionCount.ToString()
                 , GUILayout.Width(Screen.width - 10)
                 , GUILayout.Height(20));
            GUI.skin.label.fontSize = Size;
            GUI.skin.label.normal.textColor = Color.white;
            GUI.skin.label.alignment = alignment;

        }
    }

    public override void OnGUI() {
        base.OnGUI();
    }

    public void CommandList(int id) {
        _buttonWidth = _keyDelay * Screen.width;
        _paramsLabelWidth = 0.3f * Screen.width;
        GUILayout.BeginScrollView(ScrollPosition);
        _tempMap = _cmdWindow.CmdMap;

        CheckCMDString();
        for (int i = 0; i < _tempMap.Count; i++) {
            GUILayout.BeginHorizontal();
            CommandWindow.CMDData cmd = _tempMap.ElementAt(i);
            if (Button(cmd.CmdName, _mainWindow.ButtonNormal, GUILayout.Width(_buttonWidth))) {
                cmd.Cmd(new string[] { cmd.CmdName });
            }
            GUILayout.Label(cmd.Paramester, GUILayout.Width(_paramsLabelWidth));
            GUILayout.Label(cmd.Description);
            GUILayout.EndHorizontal();
        }
        GUILayout.EndScrollView();
    }

    protected override bool CommandBar(int id) {
        TextEditor inputText = null;
        // Arrow keys only act while the suggestion window is showing; SelectedItemIndex cycles
        // through -1 (no selection) and 0..Count-1.
        if (_mainWindow.ShowShardWindow == true) {
            if (Event.current.type == EventType.KeyDown) {
                if (Event.current.keyCode == KeyCode.DownArrow) {
                    _cmdWindow.SelectedItemIndex++;
                    // Wraps past the end to -1; e.g. with 3 suggestions, Down from 2 gives 3,
                    // which resets to -1.
                    if (_cmdWindow.SelectedItemIndex > (_cmdWindow.TempMap.Count - 1)) {
                        _cmdWindow.SelectedItemIndex = -1;
                    }
                    if (_cmdWindow.SelectedItemIndex > -1) {
                        _lastCmd = _lastSelectCMDName = _cmdWindow.TempMap[_cmdWindow.SelectedItemIndex].CmdName;
                    }
                } else if (Event.current.keyCode == KeyCode.UpArrow) {
                    _cmdWindow.SelectedItemIndex--;
                    // Up from -1 gives -2, which wraps to the last suggestion (2 when there are
                    // 3).
                    if (_cmdWindow.SelectedItemIndex < -1) {
                        _cmdWindow.SelectedItemIndex = _cmdWindow.TempMap.Count - 1;
                    }
                    if (_cmdWindow.SelectedItemIndex > -1) {
                        _lastCmd = _lastSelectCMDName = _cmdWindow.TempMap[_cmdWindow.SelectedItemIndex].CmdName;
                    }
                }

                // With nothing selected, the field shows the text the user actually typed, kept in
                // the CommandWindow's Command.
                if (_cmdWindow.SelectedItemIndex == -1) {
                    _lastCmd = _cmdWindow.Command;
                }
            } else if (Event.current.keyCode == KeyCode.Tab) {
                _cmdWindow.Command = _lastCmd;
                _cmdWindow.SelectedItemIndex = _cmdWindow.TempMap.Count > 0 ? 0 : -1;
                _isFocus = false;
            }
        }

        GUI.SetNextControlName("CmdInput");
        _lastCmd = GUILayout.TextField(_lastCmd);
        inputText = (TextEditor)GUIUtility.GetStateObject(typeof(TextEditor), GUIUtility.keyboardControl);

        // A false _isFocus requests refocus: the input takes focus once and the cursor moves to
        // the end of the text.
        if (false == _isFocus) {
            _isFocus = true;
            GUI.FocusControl("CmdInput");
            inputText.cursorIndex = inputText.selectIndex = _lastCmd.Length;
        }

        // Typing '!' executes: the text is split on spaces and '!', so "load lvl!" gives {"load",
        // "lvl", ""}, then the field is emptied and refocused.
        if (_lastCmd.Contains('!')) {
            string[] cmds = _lastCmd.Split(' ', '!');
            _cmdWindow.ExecuteCmd(cmds);
            _lastCmd = string.Empty;
            _isFocus = false;
        }

        if (_mainWindow.ShowShardWindow == true) {
            // The text no longer equals the chosen suggestion, so the user edited it; drop the
            // selection and treat the edited text as typed input.
            if (_cmdWindow.SelectedItemIndex > -1 && _lastCmd != _lastSelectCMDName) {
                _cmdWindow.SelectedItemIndex = -1;
                _cmdWindow.Command = _lastCmd;
            }
        }

        // On a selection change, places the cursor after the typed prefix and selects to the end,
        // so the completed tail of the suggestion is highlighted.
        if (_lastSelectIndex != _cmdWindow.SelectedItemIndex && inputText.text != _cmdWindow.Command) {
            inputText.cursorIndex = _cmdWindow.Command.Length;
            inputText.selectIndex = inputText.text.Length;
        }

        // With no selection, Command follows the field; when the selection has just returned to -1
        // and the text already matches, only the cursor moves to the end.
        if (_cmdWindow.SelectedItemIndex == -1) {
            if (_lastSelectIndex != _cmdWindow.SelectedItemIndex && _cmdWindow.Command == _lastCmd) {
                inputText.cursorIndex = inputText.selectIndex = _lastCmd.Length;

            } else {
                _cmdWindow.Command = _lastCmd;
            }
        }

        // Hides suggestions when nothing is typed or nothing matches; otherwise shows them,
        // resetting the selection when the window first appears.
        if (_lastCmd.Length == 0 || _cmdWindow.TempMap.Count == 0) {
            _mainWindow.ShowShardWindow = false;
        } else {
            if (_lastCmd.Length > 0) {
                if (_mainWindow.ShowShardWindow == false) {
                    _cmdWindow.SelectedItemIndex = -1;
                    _mainWindow.ShowShardWindow = true;
                }
                int itemHeight = (int)(17 * (_mainWindow.Ratio));
                float ShardWindowHeight = 0;
                // Starts at -1, so the height covers Count+1 rows; e.g. 3 matches at Ratio 1 give
                // 4*17 = 68.
                for (int i = -1; i < _cmdWindow.TempMap.Count; i++) {
                    ShardWindowHeight += itemHeight;
                }

                _mainWindow.SetShardWindowHeight(ShardWindowHeight);

                float postionHeight;

                // With a stack trace expanded, the position also subtracts the shard window's
                // height and a ratio-scaled margin, and this window is sent to the back; otherwise
                // only the font size is subtracted.
                if (_hasOpenAnyLog == true) {
                    postionHeight = Console.WindowRect.height - Console.ShardWindowRect.height - 18 * _mainWindow.Ratio - 8;
                    GUI.BringWindowToBack(id);
                } else {
                    postionHeight = Console.WindowRect.height - _mainWindow.FontSize;
                }
                _mainWindow.SetShardWindowPostion(new Vector2(-3 * _mainWindow.Ratio, postionHeight));
            }

        }
        _lastSelectIndex = _cmdWindow.SelectedItemIndex;
        return false;
    }

    public void MovePage(int value) {
        if (value == 0) {
            return;
        }
        int lastPageIndex = _filterLogMsg.Count / Lines;
        _pageIndex += value;
        if (_pageIndex > lastPageIndex) {
            _pageIndex = lastPageIndex;
        } else if (_pageIndex < 0) {
            _pageIndex = 0;
        }

    }

    public override void Update() {
        base.Update();

        if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter)) {
            _isFocus = false;
        }
        float horizontal = Input.GetAxis("Horizontal");
        if (Mathf.Abs(horizontal) > 0) {
            // _counter must exceed _keyDelay before another jump and is reset after it, throttling
            // repeats while the axis is held.
            if (_counter > _keyDelay) {
                int lastPageIndex = _filterLogMsg.Count / Lines;

                // Step grows with the square of the axis value: 0.5 gives (int)25 + 1 = 26 pages;
                // a full deflection of 1 or -1 jumps straight to the last or first page.
                int value = (int)(horizontal * horizontal * 100) + 1;

                if (horizontal > 0) {
                    if (horizontal == 1f) {

                        _pageIndex = lastPageIndex;
                    } else if (_pageIndex + value >= lastPageIndex) {
                        _pageIndex = lastPageIndex;

                    } else if (_pageIndex < lastPageIndex) {

                        _pageIndex += value;

                    }
                } else {
                    if (horizontal == -1f) {

                        _pageIndex = 0;
                    } else if (_pageIndex - value <= 0) {
                        _pageIndex = 0;
                    } else if (_pageIndex > 0) {

                        _pageIndex -= value;

                    }
                }
                _counter = 0;
            }

        }
        // Negated so that the downward direction of the Vertical axis, which is negative, selects
        // the next item.
        float vertical = -Input.GetAxis("Vertical");
        if (Mathf.Abs(vertical) > 0) {
            if (vertical > 0) {
                ItemNext();
            } else {
                ItemPrev();
            }
        }

        if (Input.GetButtonDown("PageNext")) {
            PageNext();
        }

        if (Input.GetButtonDown("PagePrev")) {
            PagePrev();
        }
    }

    /// <summary>
    /// Returns true only if the page actually changed; ItemNext relies on this to decide whether to
    /// move the selection to the new page's first item.
    /// </summary>
    public override bool PageNext() {
        if (_counter < _keyDelay) {
            return false;
        }

        int lastPageIndex = _filterLogMsg.Count / Lines;

        if (_pageIndex < lastPageIndex) {
            _pageIndex++;
            _counter = 0;
            return true;
        }
        return false;
    }

    public override bool PagePrev() {
        if (_counter < _keyDelay) {
            return false;
        }

        int lastPageIndex = _filterLogMsg.Count / Lines;
        if (_pageIndex > 0) {
            _pageIndex--;
            _counter = 0;
            return true;
        }
        return false;
    }

    /// <summary>
    /// PageNext passes its own delay check here because _counter is only reset after it returns; if
    /// there is no next page, the selection stays on the last item.
    /// </summary>
    public override void ItemNext() {
        if (_counter < _keyDelay) {
            return;
        }

        if (_numItems > 0) {
            SelectedItemIndex++;
            if (SelectedItemIndex >= _numItems) {
                if (PageNext()) {
                    SelectedItemIndex = 0;
                } else {
                    SelectedItemIndex = _numItems - 1;
                }
            }
            _counter = 0;
        }
    }

    public override void ItemPrev() {
        if (_counter < _keyDelay) {
            return;
        }

        if (_numItems > 0) {
            SelectedItemIndex--;
            if (SelectedItemIndex < 0) {
                if (PagePrev()) {
                    SelectedItemIndex = _numItems - 1;
                } else {
                    SelectedItemIndex = 0;
                }
            }
            _counter = 0;
        }
    }

    /// <summary>
    /// Empties both lists (one list when aliased), re-aliases the filtered view to the full log,
    /// and zeroes the page, size and every counter.
    /// </summary>
    private void Clear() {
        _logMsg.Clear();
        _filterLogMsg.Clear();
        _filterLogMsg = _logMsg;
        _pageIndex = 0;
        CharCount = 0;
        _assertCount = _errorCount = _warningCount = _logCount = _exceptionCount = 0;
    }

    /// <summary>
    /// Drops the oldest entries until more than a quarter of CharCount has been removed, including
    /// the entry that crosses the threshold, then recomputes CharCount from what remains.
    /// </summary>
    private void Clear25Percent() {

        // e.g. CharCount 1000 gives threshold 250; with 300-character entries the first reaches
        // 300 > 250, so i becomes 1 and one entry is removed. If no entry crosses, i ends at Count
        // and every entry is removed.
        long Clear25PercentIndex = (long)(0.25f * CharCount);
        long count = 0;
        int i = 0;
        LogMsg log;
        for (; i < _logMsg.Count; i++) {
            log = _logMsg[i];

            count += log.LogString.Length + log.StackTrace.Length;
            if (count > Clear25PercentIndex) {
                i++;
                break;
            }
        }
        while (i-- > 0) {
            _logMsg.RemoveAt(0);
        }

        CharCount = 0;

        i = 0;
        for (; i < _logMsg.Count; i++) {
            log = _logMsg[i];
            CharCount += log.LogString.Length + log.StackTrace.Length;
        }
    }

    private void ClearOrdinary() {

        _logMsg = _logMsg.Where(log => (log.Type & CLogType.Red) != 0).ToList();

        CharCount = 0;
        {
            LogMsg log;
            for (int i = 0; i < _logMsg.Count; i++) {
                log = _logMsg[i];
                CharCount += log.LogString.Length + log.StackTrace.Length;
            }
        }

        // Where built a new _logMsg, so a filtered view aliased to the old list must be rebuilt
        // here.
        UpdateFilterList();
    }

    public override void OnWindow(int id) {
        base.OnWindow(id);

        GUILayout.BeginHorizontal();
        // The filter and clear handlers in this row change state and return at once, so the rest
        // of the window is not drawn in that call.
        if (GUILayout.Button("All") || IsMoveOver()) {
            _logType = CLogType.All;
            foreach (var item in LogTypeData.Values) {
                item.Enable = true;
            }

            UpdateFilterList();
            return;
        }
        if (GUILayout.Button("Exception") || IsMoveOver()) {
            _logType = CLogType.Exception;
            // Exception alone: only its LogData stays enabled, so the toggles below match the
            // single-flag mask.
            foreach (var item in LogTypeData) {
                item.Value.Enable = item.Key == _logType ? true : false;
            }
            UpdateFilterList();
            return;
        }

        CLogType key;
        LogData value;

        foreach (var item in LogTypeData) {
            key = item.Key;
            value = item.Value;

            GUI.skin.toggle.onNormal.textColor = GUI.skin.toggle.normal.textColor = LogTypeData[key].Color;

            // A toggle that differs from Enable was clicked; flip it and add or remove that flag
            // from the mask, e.g. unticking Warning applies _logType & ~Warning.
            if (GUILayout.Toggle(value.Enable, key.ToString() + " (" + _logTypeCount[key]() + ")") != value.Enable || IsMoveOver()) {
                value.Enable = !value.Enable;
                if (value.Enable) {
                    _logType |= key;
                } else {
                    _logType = _logType & ~key;
                }
                UpdateFilterList();
                return;
            }
        }
        GUI.skin.toggle.onNormal.textColor = GUI.skin.toggle.normal.textColor = Color.white;
        if (GUILayout.Button("Clear All") || IsMoveOver()) {
            Clear();
            return;
        }
        if (GUILayout.Button("Clear Ordinary") || IsMoveOver()) {
            ClearOrdinary();
            return;
        }
        if (GUILayout.Button("Clear 25%") || IsMoveOver()) {
            Clear25Percent();
            return;
        }
        GUILayout.Label("LogSize: " + CharCount);
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        int lastPageIndex = _filterLogMsg.Count / Lines;
        GUILayout.Space(Screen.width * 0.3f);
        if (GUILayout.Button("|<", _mainWindow.ButtonNormal) || IsMoveOver()) {
            _pageIndex = 0;
        }
        if (GUILayout.Button("<", _mainWindow.ButtonNormal) || IsMoveOver()) {
            if (_pageIndex > 0) {
                _pageIndex--;
            }
        }
        if (GUILayout.Button("<10", _mainWindow.ButtonNormal) || IsMoveOver()) {
            if (_pageIndex - 10 > 0) {
                _pageIndex -= 10;
            } else {
                _pageIndex = 0;
            }
        }
        if (GUILayout.Button("<100", _mainWindow.ButtonNormal) || IsMoveOver()) {
            if (_pageIndex - 100 > 0) {
                _pageIndex -= 100;
            } else {
                _pageIndex = 0;
            }
        }
        GUILayout.Space(Screen.width * 0.025f);
        int page = _pageIndex + 1;
        string index = GUILayout.TextField(page.ToString(), GUILayout.Width(40));
        GUILayout.Label(" / " + (lastPageIndex + 1).ToString());
        // The field shows the 1-based page; only numbers from 1 to lastPageIndex are applied, and
        // text that int.Parse rejects is ignored by the catch.
        try {
            page = int.Parse(index);
            if (page > 0 && page < lastPageIndex + 1) {
                _pageIndex = page - 1;
            }
        } catch {
        }
        if (GUILayout.Button("100>", _mainWindow.ButtonNormal) || IsMoveOver()) {
            if (_pageIndex + 100 < lastPageIndex) {
                _pageIndex += 100;
            } else {
                _pageIndex = lastPageIndex;
            }
        }
        if (GUILayout.Button("10>", _mainWindow.ButtonNormal) || IsMoveOver()) {
            if (_pageIndex + 10 < lastPageIndex) {
                _pageIndex += 10;
            } else {
                _pageIndex = lastPageIndex;
            }
        }
        if (GUILayout.Button(">", _mainWindow.ButtonNormal) || IsMoveOver()) {
            if (_pageIndex < lastPageIndex) {
                _pageIndex++;
            }
        }
        if (GUILayout.Button(">|", _mainWindow.ButtonNormal) || IsMoveOver()) {
            _pageIndex = lastPageIndex;
        }
        GUILayout.Space(Screen.width * 0.3f);
        GUILayout.EndHorizontal();
        Rect pageRect = GUILayoutUtility.GetLastRect();

        ScrollPosition = GUILayout.BeginScrollView(ScrollPosition);

        GUI.depth = 1;
        if (_pageIndex > _filterLogMsg.Count) {
            _pageIndex = _filterLogMsg.Count - 1;
        }
		_hasOpenAnyLog = false;
        TextAnchor originAlignment = GUI.skin.label.alignment;
        GUI.skin.label.alignment = TextAnchor.MiddleLeft;
        // Draws the current page's slice of the filtered list; e.g. page index 2 covers entries
        // 44..65, skipping indexes at or beyond Count.
        for (int i = _pageIndex * Lines; i < (_pageIndex + 1) * Lines; i++) {
            if (i < _filterLogMsg.Count) {
                LogMsg item = _filterLogMsg[i];
                GUILayout.BeginHorizontal();
                // Looked up by the entry's Type, so each drawn entry's Type must be one of the
                // five single keys in LogTypeData.
                _mainWindow.ButtonNormal.normal.textColor = LogTypeData[item.Type].Color;

                // Clicking the message toggles its stack trace; any visible trace sets
                // _hasOpenAnyLog for CommandBar's positioning.
                if (Button(item.LogString, _mainWindow.ButtonNormal)) {
                    item.IsHide = !item.IsHide;
                }
                GUILayout.Label(item.FrameCount.ToString(),  _mainWindow.LabelNormal ,GUILayout.Width(50*_mainWindow.Ratio));
                GUILayout.EndHorizontal();

                if (!item.IsHide && item.StackTrace != string.Empty) {
                    GUILayout.Label(item.StackTrace);
					_hasOpenAnyLog = true;
                }
            }
        }

        GUI.skin.label.alignment = originAlignment;

        _mainWindow.ButtonNormal.normal.textColor = Color.white;
        GUILayout.EndScrollView();
    }

    public class LogData {
        public LogData(Color c, LogType t) {
            Color = c;
            Type = t;
            Enable = true;
        }

        public Color Color {
            get;
            set;
        }

        public bool Enable {
            get;
            set;
        }

        public LogType Type {
            get;
            set;
        }

    }

    static LogWindow() {
        LogTypeData = new Dictionary<CLogType, LogData>
        {
           {CLogType.Error,new LogData(new Color(1,0.5f,0.5f),LogType.Error)},
           {CLogType.Assert,new LogData(Color.green,LogType.Assert)},
           {CLogType.Warning,new LogData(new Color(0.7f,0.7f,0.25f),LogType.Warning)},
           {CLogType.Log,new LogData(Color.white,LogType.Log)},
           {CLogType.Exception,new LogData(Color.red,LogType.Exception)}
        };

        LogToCLog = new Dictionary<LogType, CLogType>
        {
            {LogType.Error, CLogType.Error},
            {LogType.Assert, CLogType.Assert},
            {LogType.Warning, CLogType.Warning},
            {LogType.Log, CLogType.Log},
            {LogType.Exception, CLogType.Exception}
        };
    }
}
