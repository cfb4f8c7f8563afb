using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// each instance of FSM must be a gameObject
/// CAUTION: NOT MultipleThread SAFE!!!!!
/// CAUTION: IFSM interface should not be abused
/// </summary>
public abstract class HFSMBase : MonoBehaviour
{
    protected HFSMDebugger	_hfsmDebugger;
    public HFSMDebugger HFSMDebugger
	{
        get { return _hfsmDebugger; }
        set { _hfsmDebugger = value; }
	}

	//Heirachical FSM Interface
	public delegate void EventHandler( IEvent evt );
	/// <summary>
	/// Called with the chosen destination before any state exits.
	/// </summary>
	public delegate void TransferHandler( IHFSMState destState );
	public abstract void AddTransition<T>( IHFSMState src );
	public abstract void AddTransition( IHFSMState src, Type t );
	public abstract void Listen(HFSMState state, string eventName, EventHandler handler);

	/// <summary>
	/// Priority and userData are passed through to the implementation; executeState defaults to
	/// null.
	/// executeState is the requesting state; WaitThenGoTo cancels if it leaves the active chain.
	/// </summary>
	public abstract void GoTo<T>( IHFSMState executeState = null, int priority = 0, object userData = null );
	public abstract void GoTo( string stateName, IHFSMState executeState, int priority );
	public abstract void GoTo( Type stateType, IHFSMState executeState, int priority, object userData = null );
	/// <summary>
	/// These return IEnumerators so they can run as Unity coroutines that wait before the
	/// transition.
	/// </summary>
	public abstract IEnumerator WaitThenGoTo<T>(float time, IHFSMState executeState, int priority, object userData = null );
	public abstract IEnumerator WaitThenGoTo(Type stateType, float time, IHFSMState executeState, int priority, object userData = null);
	public abstract IEnumerator DoDefaultAutoTest( int autoTestID );
}
