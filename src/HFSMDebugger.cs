/*
 * Records a hierarchical state machine's structure and its state changes for inspection.
 * AddTransition registers one wrapper per concrete state type in States, each listing the target
 * state instances. BuildStateTree then links those wrappers under Root or under their parent's
 * wrapper, using each state's Parent. SetCurrentState appends a LogData entry with a stack trace
 * and frame count to BufferedStates. A trace preset by AddStackTrace is used once before falling
 * back to a live capture, and the HFSM passed in is only stored.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class HFSMDebugger
{
    /// <summary>
    /// One entry per non-null state passed to SetCurrentState: the state, the trace chosen by
    /// AddStackTraceLog and Unity's frame count at that moment.
    /// </summary>
    public class LogData
    {
        public LogData(IHFSMState state, string stack, int frame)
        {
            this.State = state;
            this.StackTrace = stack;
            this.FrameCount = frame;
        }
        public IHFSMState State { get; set; }
        public string StackTrace { get; set; }
        public int FrameCount { get; set; }
    }

    /// <summary>
    /// Keyed by the state's runtime type, so all instances of one state class share a single
    /// wrapper: the one made for the first instance registered.
    /// </summary>
    public class HFSMStateList : Dictionary<Type, HFSMStateWrapper>
    {

    }


    public class HFSMStateWrapper
    {
        public HFSMStateWrapper(IHFSMState state)
        {
            Transitions = new List<IHFSMState>();
            State = state;
            Children = new List<HFSMStateWrapper>();
            System.Diagnostics.StackTrace ss = new System.Diagnostics.StackTrace(true);
            var frames = ss.GetFrames();
            // Keeps the outermost frame of the current call stack, with file info, as the place
            // where this wrapper was created.
            StackSaver = new StackFrameSaver(ss.GetFrame(ss.FrameCount - 1));
        }
        public List<IHFSMState> Transitions { get; set; }
        public IHFSMState State { get; set; }
        public string StackTrace { get; set; }
        public StackFrameSaver StackSaver { get; set; }
        public HFSMStateWrapper Parent { get; set; }
        public List<HFSMStateWrapper> Children { get; set; }

        public void AddTransition(IHFSMState destState)
        {
            // A target already listed is skipped, so each instance appears once and the order is
            // first-registration order, which GetTransitionIndex reports.
            if (!Transitions.Contains(destState))
                Transitions.Add(destState);
        }

        public bool RemoveTransition(IHFSMState destState)
        {
            return Transitions.Remove(destState);
        }

        public bool ContainTransition(IHFSMState destState)
        {
            return Transitions.Contains(destState);
        }

        public int GetTransitionIndex(IHFSMState destState)
        {
            return Transitions.IndexOf(destState);
        }
    }



    /// <summary>
    /// Last state passed to SetCurrentState, null included.
    /// </summary>
    protected IHFSMState _curState;

    protected List<LogData> _bufferedStates = new List<LogData>();

    public HFSMDebugger(HFSMBase hfsm)
    {
        // Root holds no state; it only gathers the wrappers of top-level states when
        // BuildStateTree runs.
        Root = new HFSMStateWrapper(null);
        this.HFSM = hfsm;
        States = new HFSMStateList();
        StackTrace = new Dictionary<Type, string>();
    }

    public HFSMStateList States { get; set; }
    public HFSMBase HFSM { get; set; }
    public List<LogData> BufferedStates { get { return _bufferedStates; } }
    public Dictionary<Type, string> StackTrace { get; set; }
    public HFSMStateWrapper Root { get; private set; }

    public void SetCurrentState(IHFSMState state)
    {
        // A null state clears the current state without adding a log entry.
        if (state != null)
        {
            AddStackTraceLog(state);
        }
        _curState = state;
    }

    /// <summary>
    /// Run after transitions are registered, since only wrappers already in States are linked.
    /// Children lists are appended to rather than rebuilt, so each call adds the wrappers again. A
    /// state whose parent type has no wrapper lands in neither Root nor any parent.
    /// </summary>
    public void BuildStateTree()
    {
        foreach (var kv in States.Values)
        {
            if (kv.State.Parent == null)
            {
                Root.Children.Add(kv);
            }
            else
            {
                HFSMStateWrapper parent;
                if (States.TryGetValue(kv.State.Parent.GetType(), out parent))
                {
                    parent.Children.Add(kv);
                    kv.Parent = parent;
                }
            }
        }
    }

    /// <summary>
    /// Registers src's wrapper even when tar is null, so a state with no outgoing edges still
    /// appears. With a target, tar is added to src's list and also gets its own wrapper, so
    /// BuildStateTree can place it.
    /// </summary>
    public void AddTransition(IHFSMState src, IHFSMState tar)
    {
        Type type = src.GetType();
        HFSMStateWrapper list;
        if (!States.TryGetValue(type, out list))
        {
            list = new HFSMStateWrapper(src);
            States[type] = list;
        }

        if (tar != null)
        {
            list.AddTransition(tar);
            type = tar.GetType();
            if (!States.TryGetValue(type, out list))
            {
                list = new HFSMStateWrapper(tar);
                States[type] = list;
            }
        }
    }

    public HFSMStateWrapper GetHFSMStateWrapper(IHFSMState src)
    {
        HFSMStateWrapper list;
        if (src != null && States.TryGetValue(src.GetType(), out list))
            return list;
        else
            return null;
    }

    public bool ContainTransition(IHFSMState src, IHFSMState tar)
    {
        HFSMStateWrapper list;
        return States.TryGetValue(src.GetType(), out list)
               && list.ContainTransition(tar);
    }

    /// <summary>
    /// Returns -1 both when src's type is unregistered and when tar is not among its targets.
    /// </summary>
    public int GetTransitionIndex(IHFSMState src, IHFSMState tar)
    {
        Type type = src.GetType();
        HFSMStateWrapper list;
        if (States.TryGetValue(type, out list))
        {
            return list.GetTransitionIndex(tar);
        }
        else
        {
            return -1;
        }
    }

    /// <summary>
    /// Drops src's whole wrapper together with all its outgoing transitions; other wrappers that
    /// list src as a target keep it.
    /// </summary>
    public bool RemoveTransition(IHFSMState src)
    {
        return States.Remove(src.GetType());
    }

    /// <summary>
    /// A trace preset with AddStackTrace serves one log only and is then reset to empty, so the
    /// next log of that type captures the live Unity trace. Example: after AddStackTrace(typeof(S),
    /// "t"), two SetCurrentState calls with an S log "t" and then a fresh trace.
    /// </summary>
    public void AddStackTraceLog(IHFSMState state)
    {
        Type type = state.GetType();
        string atrace = GetStackTrace(type);
        if (atrace.Length > 0)
        {
            AddStackTrace(type, string.Empty);
        }
        else
        {
            atrace = UnityEngine.StackTraceUtility.ExtractStackTrace();
        }
        LogData sss = new LogData(state,
                                atrace,
                                UnityEngine.Time.frameCount);
        _bufferedStates.Add(sss);
    }

    public void AddStackTrace(Type type, string stack)
    {
        StackTrace[type] = stack;
    }

    /// <summary>
    /// Unknown types yield an empty string, which AddStackTraceLog reads as no preset trace.
    /// </summary>
    public string GetStackTrace(Type type)
    {
        string _stackTrace;
        if (!StackTrace.TryGetValue(type, out _stackTrace))
        {
            _stackTrace = string.Empty;
        }
        return _stackTrace;
    }


}

public class StackFrameSaver
{
    public StackFrameSaver()
    {

    }
    public StackFrameSaver(System.Diagnostics.StackFrame stack)
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();

        var method = stack.GetMethod();
        // Produces "type : method," followed by the file name with (line,column) and then the full
        // path; line and column are 0 when the frame carries no file info.
        sb.AppendFormat("{0} : {1},       {2}({3},{4})  {5}",
                method.ReflectedType.ToString(), method.Name,
                System.IO.Path.GetFileName(stack.GetFileName()),
                stack.GetFileLineNumber(),
                stack.GetFileColumnNumber(),
                stack.GetFileName()
                );
        StackInfo = sb.ToString();
        FileName = stack.GetFileName();
        FileLineNo = stack.GetFileLineNumber();
    }
    public string StackInfo { get; set; }
    public string FileName { get; set; }
    public int FileLineNo { get; set; }
}
