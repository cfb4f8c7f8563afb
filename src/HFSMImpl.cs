/*
 * Runs a hierarchical state machine in which states are registered once per type, linked by Parent
 * and DefaultChild, and kept active as a chain from root to deepest state. GoTo only queues a
 * prioritised request. The next Update resolves the queue in StateTransfer, which exits states up
 * to the deepest shared ancestor, enters down to the target and then follows default children.
 * Update then executes the chain root first and stops when a state requests a change. HandleEvent
 * dispatches events registered per state type to the active chain, and transition bookkeeping goes
 * to a debugger only when IsTransitionControlled is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class HFSMImpl<HFSMStateList> : HFSMBase, IEventListener where HFSMStateList : IHFSMStateList, new()
{
    protected HFSMImpl()
    { }

    public bool IsUpdating { get; set; }
    public bool IsAutoTesting { get; set; }
    public int AutoTestID { get; set; }
    public int StateCount { get { return _states.Count; } }

    protected abstract void RegisterStates();

    /// <summary>
    /// Active states ordered root first and deepest last; SetStartState rebuilds it, and each
    /// transfer swaps it with _destStates.
    /// </summary>
    protected List<IHFSMState> _curStates = new List<IHFSMState>(3);
    /// <summary>
    /// Scratch list for the destination chain; after a transfer it holds the old active chain until
    /// the next Clear.
    /// </summary>
    protected List<IHFSMState> _destStates = new List<IHFSMState>(3);

    /// <summary>
    /// Pending GoTo requests for the next Update; only the highest-priority one is applied and the
    /// rest are dropped.
    /// </summary>
    protected List<Transition> _gotoStates = new List<Transition>();

    protected HFSMStateList _states = new HFSMStateList();
    protected EventListenerMapImpl _eventListeners = new EventListenerMapImpl();

    protected bool _isStateLocked;

    /// <summary>
    /// Deepest active state, kept equal to the last entry of _curStates after a start or a
    /// transfer.
    /// </summary>
    protected IHFSMState _curState
    {
        get
        {
            return _currentStateBase;
        }
        set
        {
            _currentStateBase = value;
        }
    }

    protected IHFSMState _currentStateBase;

    protected System.Type _curStateID;
    protected IHFSMState _destState;
    /// <summary>
    /// The deepest active state at the moment the first GoTo since the last transfer was queued;
    /// HandleEvent stops dispatching after it.
    /// </summary>
    protected IHFSMState _changeFrom;
    /// <summary>
    /// Set by any GoTo and cleared after the transfer; Update stops executing the chain once it is
    /// set.
    /// </summary>
    [HideInInspector]
    protected bool _stateChange;

    /// <summary>
    /// Invoked with the chosen destination before any state is exited.
    /// </summary>
    public TransferHandler OnTransfer;

    /// <summary>
    /// Serialized, so it is set in the inspector; when false no debugger is created, and
    /// AddTransition and stack-trace recording are skipped.
    /// </summary>
    [SerializeField]
    protected bool IsTransitionControlled = false;

    /// <summary>
    /// Maps event name to state type to that type's combined handlers, so each state type has one
    /// handler chain per event.
    /// </summary>
    public class EventListenerMapImpl : Dictionary<string, Dictionary<Type, EventHandler>>
    {
        public void Listen(HFSMState state, string eventName, EventHandler handler)
        {
            Dictionary<Type, EventHandler> states = null;
            if (!TryGetValue(eventName, out states))
            {
                states = new Dictionary<Type, EventHandler>();
                Add(eventName, states);
            }

            EventHandler handlers = null;
            // Keyed by the state's runtime type, so the handlers belong to the type rather than to
            // one instance.
            if (!states.TryGetValue(state.GetType(), out handlers))
            {
                handlers += handler;
                states.Add(state.GetType(), handlers);
            }
            else
            {
                // avoiding duplicated handler registry
                handlers -= handler;
                handlers += handler;
                states[state.GetType()] = handlers;
            }
        }
    }

    /// <summary>
    /// One queued GoTo request: the target state, the priority used to choose among requests queued
    /// before the next Update, and data handed to the target.
    /// </summary>
    protected class Transition
    {
        public IHFSMState Destination;
        public int Priority;
        public object UserData;

        public Transition(IHFSMState state, int priority, object userData = null)
        {
            Destination = state;
            Priority = priority;
            UserData = userData;
        }
    }

    /// <summary>
    /// Clears all registrations and creates the debugger only when IsTransitionControlled is set;
    /// the debugger-based methods below depend on that flag.
    /// </summary>
    protected void BeginRegisterStates()
    {
        _states.Clear();
        _states.BeginInitialize(GetType());
        if (IsTransitionControlled)
        {
            _hfsmDebugger = new HFSMDebugger(this);
        }
    }

    protected void EndRegisterStates()
    {
        _states.EndInitialize(GetType());
    }

    /// <summary>
    /// Creates one T and registers the instance from GetInstance under every type GetID yields,
    /// returning the first as id. The parent is looked up at this point, so P must already be
    /// registered. ListenEvents runs after SetFSM because Listen goes through the FSM.
    /// </summary>
    protected virtual HFSMState DoRegister<T>(bool hasParent, bool isDefaultChild, System.Type parentID, out System.Type id) where T : HFSMState, IHFSMState, new()
    {
        var state = new T();
        var inst = state.GetInstance();
        var firstID = true;
        id = null;

        foreach (var newId in state.GetID())
        {
            if (firstID)
            {
                id = newId;
                firstID = false;
            }
            _states.Add(newId, inst);
            OnRegisterState(newId, inst);
        }

        inst.SetFSM(this);
        if (hasParent)
        {
            inst.Parent = GetState(parentID);
            if (isDefaultChild)
            {
                // A parent holds one DefaultChild, so a later default registration for the same
                // parent replaces the earlier one.
                inst.Parent.DefaultChild = inst;
            }
        }

        inst.ListenEvents();
        return inst;
    }

    protected virtual void OnRegisterState(System.Type type, HFSMState s)
    { 
    }

    public HFSMState Register<T>() where T : HFSMState, new()
    {
        Type t;
        return DoRegister<T>(false, false, null, out t);
    }

    public HFSMState Register<T, P>() where T : HFSMState, new() where P : HFSMState, new()
    {
        Type t;
        return DoRegister<T>(true, false, typeof(P), out t);
    }

    public HFSMState Register<T, P>(bool isDefaultChild) where T : HFSMState, new() where P : HFSMState, new()
    {
        Type t;
        return DoRegister<T>(true, isDefaultChild, typeof(P), out t);
    }
    public virtual T GetState<T>() where T : HFSMState, new()
    {
        HFSMState s = null;
        _states.TryGetValue(typeof(T), out s);
        return s as T;
    }

    public virtual IHFSMState GetState(System.Type t)
    {
        HFSMState s = null;
        _states.TryGetValue(t, out s);
        return s;
    }

    public IHFSMState GetState(int index)
    {
        return _states[index];
    }

    public List<HFSMState> GetStates()
    {
        return _states.GetStates();
    }

    public bool HasState(System.Type t)
    {
        return _states.ContainsKey(t);
    }

    public IHFSMState GetCurrentState()
    {
        return _curState;
    }

    public int GetCurrentStateIndex()
    {
        return _states.GetStateIndex(_curState.GetType());
    }

    public int GetStateIndex<T>() where T : HFSMState, new()
    {
        return _states.GetStateIndex(typeof(T));
    }

    public int GetStateIndex(System.Type t)
    {
        return _states.GetStateIndex(t);
    }

    /// <summary>
    /// Looks up the transition from srcState, then from each ancestor in turn, until one is found
    /// or the root is reached; the root's result is returned even if it is negative. Example: leaf
    /// L under P, where only P declares the transition, yields P's index.
    /// </summary>
    public int GetTransitionIndex(IHFSMState srcState, IHFSMState destState)
    {
        int transitionId = -1;

        do
        {
            transitionId = _hfsmDebugger.GetTransitionIndex(srcState, destState);
            if (srcState.Parent != null)
            {
                srcState = srcState.Parent;
            }
            else
                return transitionId;
        }
        while (transitionId < 0);

        return transitionId;
    }

    /// <summary>
    /// Every state must be registered before RegisterTransit runs, because each Transition call
    /// looks its target up by type. Each state first gets an entry with no target, and the tree is
    /// built once all transitions are known.
    /// </summary>
    public virtual void RegisterAllStates()
    {
        BeginRegisterStates();
        RegisterStates();
        EndRegisterStates();

        if (IsTransitionControlled)
        {
            for (int i = 0; i < _states.Count; i++)
            {
                var state = _states[i];
                _hfsmDebugger.AddTransition(state, null);
                state.RegisterTransit();
            }

            _hfsmDebugger.BuildStateTree();
        }
    }

    /// <summary>
    /// Example: if T is Drive with parent Race, the chain becomes [Race, Drive]; Race enters before
    /// Drive, then Drive's default children are entered.
    /// </summary>
    protected void SetStartState<T>() where T : HFSMState, new()
    {
        IsUpdating = true;

        _curStates.Clear();

        var e = _eventListeners.GetEnumerator();
        while(e.MoveNext())
        {
            // Called for every event name registered so far; OnDestroy makes the matching DontGet
            // calls.
            EventMgr.Get(this, e.Current.Key);
        }

        if (IsTransitionControlled)
        {
            _hfsmDebugger.AddStackTrace(typeof(T), StackTraceUtility.ExtractStackTrace());
        }
        _curState = GetState<T>();
        // Walking parents gives leaf-first order, hence the Reverse so that entry runs root first.
        for (var s = _curState; s != null; s = s.Parent) 
            _curStates.Add(s);
        _curStates.Reverse();
        for (int i = 0; i < _curStates.Count; i++)
        {
            IHFSMState state = _curStates[i];
            state.TriggerEnter();
        }

        TransitToChildState();
    }

    private void StateTransfer()
    {
        // The strict comparison keeps the earliest of equal priorities: the queue [A:0, B:2, C:2]
        // picks B.
        Transition trans = _gotoStates[0];
        for (int i = 0; i < _gotoStates.Count; ++i)
        {
            Transition t = _gotoStates[i];
            if (t.Priority > trans.Priority)
                trans = t;
        }
        
        _destStates.Clear();
        _destState = trans.Destination;
        _destState.UserData = trans.UserData;

        if (OnTransfer != null)
            OnTransfer(_destState);

        for (var d = _destState; d != null; d = d.Parent)
        _destStates.Add(d);
        _destStates.Reverse();
        
        _gotoStates.Clear();

        int cc = _curStates.Count;
        int dc = _destStates.Count;
        IHFSMState common = null;
        int ci = -1;
        
        // Finds the deepest shared prefix of both chains. Example: current [Root, A, A1] and
        // destination [Root, B] give common Root at ci 0.
        for (int i = 0; i < Mathf.Min(cc, dc); ++i)
        {
            if (_curStates[i] == _destStates[i])
            {
                common = _curStates[i];
                ci = i;
            }
            else
            {
                break;
            }
        }
        
        // Exits from the deepest state upward and stops before the common ancestor, which stays
        // active; in the example A1 and then A exit.
        while (_curState != common)
        {
            _curState.TriggerExit();
            _curState = _curState.Parent;
        }
        
        // The target is the shared ancestor itself, as in a self or ancestor transition, so it is
        // exited and entered again. Example: current [Root, A, A1] to A exits A1, then re-enters
        // A, and A's default child enters again afterwards.
        if (_destState == common)
        {
            _destState.TriggerExit();

            _destState.OnTransited(trans.UserData);

            var tmp = _curStates;
            _curStates = _destStates;
            _destStates = tmp;
            
            _destState.TriggerEnter();
            _curState = _destState;
        }
        else
        {
            // Entry starts below the common ancestor; with no common ancestor ci is -1, so the
            // whole chain is entered from the root. In the earlier example only B enters.
            var tmp = _curStates;
            _curStates = _destStates;
            _destStates = tmp;

            // The target receives the transition data before any newly entered state's Enter runs.
            _destState.OnTransited(trans.UserData);

            for (int i = ci + 1; i < _curStates.Count; ++i)
            {
                _curState = _curStates[i];
                _curStates[i].TriggerEnter();
            }
        }
        
        TransitToChildState();
    }
    
    /// <summary>
    /// Descends DefaultChild links from the current state, entering and appending each one, so the
    /// active chain ends where no DefaultChild is set.
    /// </summary>
    private void TransitToChildState()
    {
        while (true)
        {
            var state = _curState.DefaultChild;
            if (state != null)
            {
                _curState = state;
                _curStates.Add(_curState);
                _curState.TriggerEnter();
            }
            else
                break;
        }
    }

    public override void GoTo<T>(IHFSMState executeState = null, int priority = 0, object userData = null)
    {
        GoTo(typeof(T), executeState, priority, userData);
    }

    public bool HasTransition(IHFSMState src, IHFSMState dest)
    { 
        var ret = _hfsmDebugger.ContainTransition(src, dest);

        return src.Parent == null ? ret : (ret || HasTransition(src.Parent, dest));
    }

    /// <summary>
    /// Only queues the request, and nothing exits until the next Update. The current state's
    /// PreExit runs on every call, including requests that are later outranked.
    /// </summary>
    public override void GoTo(System.Type stateType, IHFSMState executeState, int priority, object userData = null)
    {
        // Requests made while locked are ignored, not deferred.
        if (_isStateLocked)
            return;

        if (executeState == null)
            executeState = _curState;
        var to = GetState(stateType);
        if (_curState != null) _curState.PreExit();
        var transition = new Transition(to, priority, userData);
        if (IsTransitionControlled)
        {
            _hfsmDebugger.AddStackTrace(transition.Destination.GetType(), StackTraceUtility.ExtractStackTrace());
        }
        _gotoStates.Add(transition);

        // Only the first request since the last transfer records the source state.
        if (_changeFrom == null)
            _changeFrom = _curState;
        _stateChange = true;
    }

    public override void GoTo(string stateName, IHFSMState executeState, int priority)
    {
        // Reflection names nested types with '+', so "Outer.Inner" becomes "Outer+Inner"; no user
        // data is passed on.
        string replaceName = stateName.Replace('.', '+');
        GoTo(Type.GetType(replaceName), executeState, priority);
    }

    public override IEnumerator WaitThenGoTo<T>(float time, IHFSMState executeState, int priority, object userData = null)
    {
        return WaitThenGoTo(typeof(T), time, executeState, priority, userData);
    }

    /// <summary>
    /// Runs as a coroutine and ends quietly if executeState leaves the active chain. Because of the
    /// &amp;&amp; order, timer.Update is not called while IsUpdating is false. The GoTo is queued
    /// once, when timer.Update returns true.
    /// </summary>
    public override IEnumerator WaitThenGoTo(System.Type stateType, float time, IHFSMState executeState, int priority, object userData = null)
    {
        Timer timer = new Timer(time);
        while (true)
        {
            // if state changed, break out 
            if (!_curStates.Contains(executeState))
                break;

            if (IsUpdating && timer.Update())
            {
                GoTo(stateType, executeState, priority, userData);
                break;
            }
            yield return null;
        }
    }

    /// <summary>
    /// The parameter is not read; pausing only stops Update, so queued requests wait.
    /// </summary>
    public virtual void Pause(bool hasBeenPaused)
    {
        IsUpdating = false;
    }

    public virtual void UnPause(bool resume)
    {
        IsUpdating = true;
    }
                 
    /// <summary>
    /// Drops pending requests and blocks further GoTo calls until UnlockState.
    /// </summary>
    protected virtual void LockState()
    {
        _gotoStates.Clear();
        _stateChange = false;
        _changeFrom = null;
        _isStateLocked = true;
    }
    
    protected virtual void UnlockState()
    {
        _isStateLocked = false;
    }

    /// <summary>
    /// Records a declared transition for the debugger only; without IsTransitionControlled this
    /// does nothing.
    /// </summary>
    public override void AddTransition<T>(IHFSMState src)
    {
        if (IsTransitionControlled)
        {
            _hfsmDebugger.AddTransition(src, GetState(typeof(T)));
        }
    }

    public override void AddTransition(IHFSMState src, System.Type t)
    {
        if (IsTransitionControlled)
        {
            _hfsmDebugger.AddTransition(src, GetState(t));
        }
    }

    public override IEnumerator DoDefaultAutoTest(int autoTestID)
    {
        yield break;
    }

    public override void Listen(HFSMState state, string eventName, EventHandler handler)
    {
        _eventListeners.Listen(state, eventName, handler);
    }

    /// <summary>
    /// Dispatches to active states root first and stops after _changeFrom when a change is pending;
    /// returns true whether or not any handler ran.
    /// </summary>
    public virtual bool HandleEvent(IEvent evt)
    {
        Dictionary<Type, EventHandler> states = null;
        _eventListeners.TryGetValue(evt.GetName(), out states);
        if (states == null)
            return true;

        for (int i = 0; i < _curStates.Count; i++)
        {
            IHFSMState state = _curStates[i];
            EventHandler handlers = null;
            var t = state.GetType();
            if (states.TryGetValue(t, out handlers) && handlers != null)
            {
                handlers(evt);
            }
            if (state == _changeFrom)
                break;
        }
        return true;
    }
    
    /// <summary>
    /// The transfer runs before execution, so a GoTo made during one Update takes effect at the
    /// start of the next.
    /// </summary>
    protected virtual void Update()
    {
        if (!IsUpdating) return;
        
        if (_gotoStates.Count > 0)
        {
            StateTransfer();
            _stateChange = false;
            _changeFrom = null;
        }
        
        for (int i = 0; i < _curStates.Count; i++)
        {
            IHFSMState state = _curStates[i];
            state.TriggerExecute();
            if (IsAutoTesting)
                StartCoroutine(state.AutoTest(AutoTestID));

            // A GoTo from any executed state sets _stateChange, so the states below it skip
            // Execute for this update.
            if (_changeFrom == state || _stateChange)
                break;
        }
    }

    /// <summary>
    /// Unsubscribes every event name before the map is cleared, because the names are read from the
    /// map.
    /// </summary>
    protected virtual void OnDestroy()
    {
        var e = _eventListeners.GetEnumerator();
        while (e.MoveNext())
        {
            EventMgr.DontGet(this, e.Current.Key);
        }

        _curState = null;
        _curStates.Clear();
        
        _states.Clear();
        
        OnTransfer = null;
        if (_eventListeners != null)
        {
            _eventListeners.Clear();
        }
    }
}
