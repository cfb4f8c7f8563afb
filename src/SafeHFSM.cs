/*
 * Overrides the state machine's GoTo to request a transition only when one is registered from the
 * executing state to the target. A locked machine or a missing transition returns without any
 * effect. An accepted request calls PreExit on the current state and queues a Transition. It then
 * flags a state change and leaves the switch to whatever reads _gotoStates and _stateChange.
 */
using System;

public abstract class SafeHFSM : HFSM
{
    protected SafeHFSM() : base()
    {
    }

    public override void GoTo(Type stateType, IHFSMState executeState, int priority, object userData = null)
    {
        if (_isStateLocked)
        {
            return;
        }

        if (executeState == null)
        {
            // With no executing state given, the lookup uses the current state.
            executeState = _curState;
        }

        Type fromStateType = executeState.GetType();
        var fromIndex = GetStateIndex(fromStateType);
        var toState = GetState(stateType);
        IHFSMState fromState = null;

        var transitionIdx = GetTransitionIndex(executeState, toState);
        if (transitionIdx < 0)
        {
            return;
        }

        // The queued Transition carries the target state.
        fromState = toState;

        if (_curState != null)
        {
            _curState.PreExit();
        }

        var transition = new Transition(fromState, priority, userData);
        _gotoStates.Add(transition);
        // Only the first pending request records the origin, so several GoTo calls before
        // processing still keep the state being left.
        if (_changeFrom == null)
        {
            _changeFrom = _curState;
        }
        _stateChange = true;
    }
}
