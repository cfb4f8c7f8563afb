/*
 * Wraps a value with a change flag and a callback. Setting a different value marks the field
 * dirty, and Update then runs the callback once with the current value and clears the flag.
 * Setting an equal value leaves the flag as it is.
 */
using UnityEngine;

public class DirtyField<T> where T : System.IEquatable<T>
{
    public delegate void Task(T value);

    T _value;
    bool _isDirty;

    Task _task;

    public DirtyField(Task task)
    {
        _task = task;
    }

    public T Value
    {
        get
        {
            return _value;
        }
        set
        {
            if (!value.Equals(_value))
            {
                _value = value;
                IsDirty = true;
            }
        }
    }

    public bool IsDirty
    {
        get
        {
            return _isDirty;
        }
        set
        {
            _isDirty = value;
        }
    }

    ~DirtyField()
    {
    }

    public void Update()
    {
        if (IsDirty)
        {
            _task(_value);
            IsDirty = false;
        }
    }
}
