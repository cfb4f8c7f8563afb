/*
 * Console window that, on each draw, invokes registered parameterless callbacks in registration
 * order; the most recently constructed instance is published in the static One and cleared, with
 * its listeners, on destroy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class StateWindow : CWindow {
    public static StateWindow One;

    public class Listener {
        public Action Action;
        public string Name;
        public bool Enable = true;
    }

    private List<Listener> _listeners = new List<Listener>();

    public StateWindow(Console win) : base(win) {
        One = this;
    }

    public override void OnDestroy() {
        RemoveAllListener();
        One = null;
    }

    public override void OnWindow(int id) {
        base.OnWindow(id);
        // Enable is not consulted; each listener with a non-null Action runs.
        foreach (Listener listener in _listeners) {
            if( listener.Action != null)
                listener.Action();
        }
        
    }

    /// <summary>
    /// An empty name falls back to the name of the type declaring the callback's method.
    /// </summary>
    public void AddListener(Action action, string name = "", bool defaultEnable = false) {
        _listeners.Add(new Listener() { Action = action, Name = name.Length > 0 ? name : action.Method.DeclaringType.Name, Enable = defaultEnable });
    }

    public void RemoveListener(Action action) {
        foreach (Listener listener in _listeners) {
            if (listener.Action == action) {
                _listeners.Remove(listener);
                return;
            }
        }
    }

    public void RemoveAllListener() {
        _listeners.Clear();
    }
}
