/*
 * Base for named events: subclasses fill the name, the payload array and optional target
 * listeners, and the getters return those fields as they are.
 */
using UnityEngine;

public abstract class IEvent
{
    protected string _name;

    protected object[] _data;

    protected IEventListener[] _targetlistener;

    protected IEvent()
    {
    }

    public string GetName()
    {
        return _name;
    }

    public int GetDataLength()
    {
        return _data.Length;
    }

    public object[] GetData()
    {
        return _data;
    }

    /// <summary>
    /// An index at or past the end returns default(T); a negative index or a mismatched type still
    /// throws from the array access or the cast.
    /// </summary>
    public T GetData<T>(int index)
    {
        if (index >= _data.Length)
        {
            return default(T);
        }

        return (T)_data[index];
    }

    public IEventListener[] GetTargetListener()
    {
        return _targetlistener;
    }
}
