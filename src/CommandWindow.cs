/*
 * Registers named console commands, filters them by the typed text and runs them from a list or
 * from the command bar. AddCmd stores CMDData entries in CmdMap. CheckCMDString fills TempMap with
 * the entries whose names contain the first typed word, and CommandList draws TempMap as rows
 * whose name buttons invoke the command. ExecuteCmd runs the first entry whose name matches
 * case-insensitively and passes it an array with the name at index 0, followed by the arguments.
 * ShowInfoObj pairs an update callback and a GUI callback, which it attaches to or detaches from
 * the console's OnUpdateFunc and OnGUIFunc; the FPS pair samples frame rates and draws a stats
 * overlay.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;


public class CommandWindow : CWindow
{
    #region Window

    protected TextAnchor tempAlignment;
    protected float buttonWidth = 200;
    protected float paramsLabelWidth = 300;

    #endregion

    #region InfoObj

    /// <summary>
    /// Command handler; index 0 of its argument holds the command name, both when run from a list
    /// button and when run through ExecuteCmd.
    /// </summary>
    public delegate void CMD(string[] param);

    private enum ShowInfoType { FPS, GraphicsMonitor, Max, }

    private LogDumper _logDumper;

    /// <summary>
    /// _fpsAccumTime sums per-frame rates over the current interval, _fpsFrameNum counts those
    /// frames and _fpsCountdownTime holds the time left before the next sample.
    /// </summary>
    private float _fpsAccumTime;
    private int _fpsFrameNum;
    private float _fpsCountdownTime;
    private const float _wordHeight = 26;

    private float _averageFPS;
    private float _sumFPS;
    private int _fpsCount;
    private float _maxFPS;
    private List<CMDData> _cmdMap = new List<CMDData>();
    private List<CMDData> _tempMap = new List<CMDData>();

    /// <summary>
    /// One display slot for each ShowInfoType entry before Max, so the array has two slots: FPS at
    /// 0 and GraphicsMonitor at 1.
    /// </summary>
    private ShowInfoObj[] _showInfoObjList = new ShowInfoObj[(int)ShowInfoType.Max];

    private float _fpsUpdateInterval = 0.5f;
    private string _fpsString = "00.00 FPS";
    private float _lastFPS = -1;
    private float _minFPS = 1000;
    /// <summary>
    /// Every interval sample taken since the overlay was last turned off; the average is computed
    /// over all of them.
    /// </summary>
    private List<float> _fpsRecord = new List<float>();

    public CommandWindow(Console win) : base(win)
    {
        _logDumper = new LogDumper(win);
    }

    public string Command
    {
        get { return _lastCmd; }
        set
        {
            _lastCmd = value;
            CheckCMDString();
        }
    }

    public List<CMDData> CmdMap
    {
        get { return _cmdMap; }
        set { _cmdMap = value; }
    }

    public List<CMDData> TempMap
    {
        get { return _tempMap; }
        set { _tempMap = value; }
    }

    public event Delegate0Args ShowInfoObj_Update;

    public event Delegate0Args ShowInfoObj_OnGUI;

    public class CMDData
    {
        public CMDData(string cmdName, CMD cmd, string param, string desc, bool devOnly)
        {
            Paramester = param;
            Cmd = cmd;
            CmdName = cmdName;
            Description = desc;
            DevOnly = devOnly;

            if (DevOnly)
            {
                Paramester = Paramester + _devOnly;
                Description = Description + _devOnly;
            }
        }

        public string CmdName { get; }

        public string Paramester { get; }

        public string Description { get; }

        public bool DevOnly { get; }

        public CMD Cmd { get; }
    }

    private void SetShowInfoObjList()
    {
        //fps
        _showInfoObjList[0] = new ShowInfoObj(_mainWindow, () => 
        {
            _fpsCountdownTime -= Time.deltaTime;
            // Adds this frame's rate scaled by the time scale. E.g. at 60 frames per second with a
            // time scale of 1, each frame adds about 60, and about 30 frames over a 0.5 second
            // interval give 1800 / 30 = 60.
            _fpsAccumTime += Time.timeScale / Time.deltaTime;
            ++_fpsFrameNum;

            // When the interval runs out, the mean becomes one sample, the counters restart, and
            // min, max and the running average over all samples are refreshed.
            if (_fpsCountdownTime <= 0)
            {
                float fps = _fpsAccumTime / _fpsFrameNum;
                _fpsCountdownTime = _fpsUpdateInterval;
                _fpsAccumTime = 0.0F;
                _fpsFrameNum = 0;
                _maxFPS = Mathf.Max(_maxFPS, fps);
                _minFPS = Mathf.Min(_minFPS, fps);
                _fpsRecord.Add(fps);

                _sumFPS = 0;
                foreach (var item in _fpsRecord)
                {
                    _sumFPS += item;
                }
                _averageFPS = _sumFPS / _fpsRecord.Count();

                Camera camera = Camera.main;
                string sceneName = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;

                _fpsString = string.Format("{0:F2} FPS\nAVG: {1:F2}\nMin: {2:F2}\nMax: {3:F2}\nScene: {4}",
                    fps,
                    _averageFPS, _minFPS, _maxFPS, sceneName);

                _lastFPS = fps;
            }
        },
        () =>
        {
            int width = Screen.width;
            int height = Screen.height;

            GUIStyle style = new GUIStyle();
            style.alignment = TextAnchor.UpperLeft;
            // The font size is 4 percent of the screen height; e.g. a height of 1080 gives 1080 *
            // 2 / 50 = 43 with integer division.
            style.fontSize = height * 2 / 50;
            style.normal.textColor = Color.red;

            GUI.Label(new Rect(0, 0, width, height * 2 / 100), _fpsString, style);
        });

        //gm
        _showInfoObjList[1] = new ShowInfoObj(_mainWindow, () =>
        {
            
        },
        () =>
        {
            int width = Screen.width;
            int height = Screen.height;

            GUIStyle style = new GUIStyle();
            style.alignment = TextAnchor.UpperLeft;
            style.fontSize = height * 2 / 80;
            style.normal.textColor = Color.red;

            GUI.Label(new Rect(0, 0, width, height * 2 / 100), _fpsString, style);
        });
    }

    private class ShowInfoObj
    {
        public ShowInfoObj(Console console, Delegate0Args content_GUI)
        {
            _console = console;
            _GUIContent = content_GUI;
        }

        public ShowInfoObj(Console console, Delegate0Args content_Update, Delegate0Args content_GUI)
        {
            _console = console;
            _updateContent = content_Update;
            _GUIContent = content_GUI;
        }

        private Console _console;

        private bool _enable;
        public bool IsEnable
        {
            get { return _enable; }
        }

        private Delegate0Args _updateContent;
        private Delegate0Args _GUIContent;
        public void Toggle()
        {
            Enable(!_enable);
        }

        /// <summary>
        /// Both callbacks are subscribed only on a change from off to on and unsubscribed only on a
        /// change from on to off, so repeated calls never add a second subscription.
        /// </summary>
        public void Enable(bool enable)
        {
            if (enable)
            {
                if (!_enable)
                {
                    //Updata 链接
                    if (_updateContent != null)
                    {
                        _console.OnUpdateFunc += _updateContent;
                    }
                    //GUI 链接
                    if (_GUIContent != null)
                    {
                        _console.OnGUIFunc += _GUIContent;
                    }
                    _enable = enable;
                }
            }
            else
            {
                if (_enable)
                {
                    //Updata 断连
                    if (_updateContent != null)
                    {
                        _console.OnUpdateFunc -= _updateContent;
                    }
                    //GUI 断连
                    if (_GUIContent != null)
                    {
                        _console.OnGUIFunc -= _GUIContent;
                    }
                    _enable = enable;
                }
            }
        }
    }

    public void Screenshot(int size = 0)
    {
        string timestamp = System.DateTime.Now.ToString("yyyyMMdd_HHmmss");
        string filename = "Screenshot_" + timestamp + ".png";
        // A positive size is passed as the capture's resolution multiplier; zero or less captures
        // at screen resolution.
        if (size > 0)
        {
            ScreenCapture.CaptureScreenshot(filename, size);
        }
        else
        {
            ScreenCapture.CaptureScreenshot(filename);
        }
    }

    public void ToggleFPS()
    {
        // Turning the overlay off resets min, max, average and the sample list, so the stats start
        // fresh the next time it is shown.
        ShowInfoObj obj = _showInfoObjList[(int) ShowInfoType.FPS];
        if (obj.IsEnable)
        {
            _lastFPS = -1;
            _averageFPS = 0;
            _sumFPS = 0;
            _fpsCount = 0;
            _maxFPS = 0;
            _minFPS = 1000;

            _fpsRecord.Clear();
        }
        obj.Toggle();
    }

    #endregion

    public override void OnEnter()
    {
        ScrollPosition = Vector2.zero;
        SelectedItemIndex = 0;
    }

    protected void CheckCMDString()
    {
        // Restarts button numbering so the first listed command takes index 0.
        _currCount = 0;

        if (!string.IsNullOrEmpty(_lastCmd))
        {
            // Only the first word is matched, in lowercase, and an entry is kept when its
            // lowercased name contains that word; e.g. "fp 30" keeps a command named "FPS". Empty
            // text leaves TempMap unchanged.
            string cmd = _lastCmd.Split(' ')[0].ToLower();

            TempMap = new List<CMDData>();
            foreach (CMDData data in CmdMap)
            {
                if (data.CmdName.ToLower().Contains(cmd))
                {
                    TempMap.Add(data);
                }
            }
            // Clearing the focus flag makes the next CommandBar pass refocus the field and put the
            // cursor at the end.
            _isFocus = false;
        }
    }

    public void CommandList(int id)
    {
        buttonWidth = 0.15f * Screen.width;
        paramsLabelWidth = 0.45f * Screen.width;
        ScrollPosition = GUILayout.BeginScrollView(ScrollPosition);

        //Check Match
        TempMap = CmdMap;
        CheckCMDString();

        tempAlignment = _mainWindow.LabelNormal.alignment;
        _mainWindow.LabelNormal.alignment = TextAnchor.UpperLeft;
        _mainWindow.ButtonNormal.fontStyle = FontStyle.Bold;

        for (int i = 0; i < TempMap.Count; i++)
        {
            GUILayout.BeginHorizontal();
            CMDData data = TempMap.ElementAt(i);

            // Dev-only entries are drawn as gray labels instead of Buttons, so they cannot be run
            // from the list and take no selection index.
            if (data.DevOnly)
            {
                _mainWindow.ButtonNormal.normal.textColor = Color.gray;
                _mainWindow.LabelNormal.normal.textColor = Color.gray;

                GUILayout.Label(data.CmdName, _mainWindow.ButtonNormal, GUILayout.Width(buttonWidth));
            }
            else if (Button(data.CmdName, _mainWindow.ButtonNormal, GUILayout.Width(buttonWidth)))
            {
                // A list click passes only the name, so handlers run with no extra arguments.
                string[] param = new string[] { data.CmdName };
                data.Cmd(param);
            }
            GUILayout.Label(data.Description, _mainWindow.LabelNormal, GUILayout.Width(paramsLabelWidth));
            GUILayout.Label(data.Paramester, _mainWindow.LabelNormal);

            // Colors are reset after every row because a dev-only row changes the shared styles.
            _mainWindow.ButtonNormal.normal.textColor = Color.white;
            _mainWindow.LabelNormal.normal.textColor = Color.white;

            GUILayout.EndHorizontal();
        }

        _mainWindow.LabelNormal.alignment = tempAlignment;
        _mainWindow.ButtonNormal.fontStyle = FontStyle.Normal;

        GUILayout.EndScrollView();
    }

    public override void OnWindow(int id)
    {
        base.OnWindow(id);
        CommandList(id);
    }

    public void AddCmd(string cmdName, CMD cmdContent, string cmdDescription, string paramsDescription, bool devOnly = false)
    {
        CmdMap.Add(new CMDData(cmdName, cmdContent, paramsDescription, cmdDescription, devOnly));
    }

    public void ExecuteCmd(string cmd, params string[] parameters)
    {
        // Copies the arguments one slot to the right and puts the name at index 0; e.g. ("scale",
        // "2", "3") becomes ["scale", "2", "3"].
        string[] combineParam = new string[parameters.Length + 1];
        Array.Copy(parameters, 0, combineParam, 1, parameters.Length);
        combineParam[0] = cmd;
        ExecuteCmd(combineParam);
    }

    public void ExecuteCmd(string[] parameters)
    {
        // Requires at least one element. The name matches case-insensitively, only the first
        // matching entry runs, and an unknown name does nothing.
        string cmdName = parameters[0].ToLower();

        for ( int i = 0; i < CmdMap.Count; ++i)
        {
            CMDData data = CmdMap[i];
            if ( data.CmdName.ToLower() == cmdName)
            {
                data.Cmd(parameters);
                break;
            }
        }
    }

    protected override bool CommandBar(int id)
    {
        GUI.SetNextControlName("CmdInput");
        _lastCmd = GUILayout.TextField(_lastCmd);

        TextEditor textEditor = (TextEditor)GUIUtility.GetStateObject(typeof(TextEditor), GUIUtility.keyboardControl);

        if (!_isFocus)
        {
            _isFocus = true;
            GUI.FocusControl("CmdInput");
            // The cursor and selection both move to the end, so typing appends instead of
            // replacing selected text.
            textEditor.selectIndex = textEditor.cursorIndex = _lastCmd.Length;
        }

        // A '!' submits the command: the text is split on spaces and '!', e.g. "fps 30!" gives
        // ["fps", "30", ""], then run through ExecuteCmd and cleared.
        if (_lastCmd.Contains('!'))
        {
            string[] split = _lastCmd.Split(new[] { ' ', '!' });
            ExecuteCmd(split);
            _lastCmd = string.Empty;
            _isFocus = false;
        }

        return false;
    }
}
