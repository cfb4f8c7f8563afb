/*
 * Base state for the hierarchical machine: it holds its Parent, its DefaultChild and
 * per-transition UserData, and reaches the machine through a stored reference. Its helpers only
 * forward to that machine, so Transition, Listen, GoTo and WaitThenGoTo all need SetFSM to have
 * run, and registration does that before ListenEvents. The explicit IHFSMState triggers call the
 * virtual Enter, Execute and Exit that subclasses override.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class HFSMState : IHFSMState
{
	public object UserData { get; set; }
    public IHFSMState Parent { get; set; }
    public IHFSMState DefaultChild { get; set; }
    protected WeakReference<HFSMBase> _fsmRef;

    protected HFSMBase _fsm
    {
        get { return (HFSMBase)_fsmRef; }
        set { _fsmRef = value; }
    }

    public HFSMState()
    { }
	public virtual void RegisterTransit()
    { }

    public void Transition<T>()
    {
        _fsm.AddTransition<T>(this);
    }

    public void Transition(System.Type t)
    {
        _fsm.AddTransition(this, t);
    }
    public void Listen(string eventName, HFSMBase.EventHandler handler)
    {
        _fsm.Listen(this, eventName, handler);
    }

    //-------- IHFSMState -----------
    public override string ToString()
    {
        string strClassName = GetType().Name;

        return strClassName;
    }

    /// <summary>
    /// Yields only the state's own type, so by default each state is registered under a single key.
    /// </summary>
    IEnumerable<Type> IHFSMState.GetID()
    {
        yield return GetType();
    }

    public virtual HFSMState GetInstance()
    { 
        return this;
    }

    public virtual void SetFSM(HFSMBase fsm)
    {
        _fsm = fsm;
    }

    public M GetFSM<M>() where M : HFSMBase
    { 
        return (M)_fsm;
    }

    public M GetFSM<M>(M dummy) where M : HFSMBase
    { 
        return (M)_fsm;
    }

    /// <summary>
    /// Empty, so the base state ignores the transition data; the FSM sets UserData separately
    /// before calling this.
    /// </summary>
    void IHFSMState.OnTransited(object transitionUserData)
    {
    }

    void IHFSMState.TriggerEnter()
    { 
        Enter(); 
    }

    void IHFSMState.TriggerExecute()
    {
        Execute();
    }

    void IHFSMState.TriggerExit()
    {
        Exit();
    }

    public void GoTo<T>(int priority = 0, object userData = null)
    {
        _fsm.GoTo<T>(this, priority, userData);
    }

    public void GoTo(System.Type state, int priority = 0, object userData = null)
    {
        _fsm.GoTo(state, this, priority, userData);
    }

    /// <summary>
    /// Negative times are clamped to zero. The wait runs as a coroutine on the FSM with priority 0
    /// and ends without a transition once this state leaves the active chain.
    /// </summary>
    public void WaitThenGoTo<T>(float time)
    {
        if (time < 0.0f) 
            time = 0.0f;
        _fsm.StartCoroutine(_fsm.WaitThenGoTo<T>(time, this, 0));
    }

    public void WaitThenGoTo<T>(float time, int priority, object userData = null)
    {
        if (time < 0.0f) 
            time = 0.0f;
        _fsm.StartCoroutine(_fsm.WaitThenGoTo<T>(time, this, priority, userData));
    }

    public virtual void Enter()
    { }

    public virtual void Execute()
    { }

    public virtual void Exit()
    { }

    public virtual void FixedUpdate()
    { }
    
    public virtual void LateUpdate()
    { }

    public virtual void ListenEvents()
    { }

    public virtual void PreExit()
    { }

    public virtual IEnumerator AutoTest(int autoTestID)
    {
        return _fsm.DoDefaultAutoTest(autoTestID);
    }
}
