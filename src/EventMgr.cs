using System.Collections.Generic;

/// <summary>
/// Event bus: listeners subscribe to an event name, and Broadcast sends a UserEvent of that name
/// to each of them.
/// </summary>
public static class EventMgr
{
    private static readonly Dictionary<string, List<IEventListener>> _listeners = new Dictionary<string, List<IEventListener>>();

    /// <summary>
    /// Subscribes; a listener already subscribed to the name is not added twice.
    /// </summary>
    public static void Get(IEventListener listener, string eventName)
    {
        List<IEventListener> list;
        if (!_listeners.TryGetValue(eventName, out list))
        {
            list = new List<IEventListener>();
            _listeners.Add(eventName, list);
        }
        if (!list.Contains(listener))
        {
            list.Add(listener);
        }
    }

    public static void DontGet(IEventListener listener, string eventName)
    {
        List<IEventListener> list;
        if (_listeners.TryGetValue(eventName, out list))
        {
            list.Remove(listener);
        }
    }

    /// <summary>
    /// Sends to a copy of the listener list, so a listener may subscribe or unsubscribe while
    /// handling the event.
    /// </summary>
    public static void Broadcast(string eventName)
    {
        List<IEventListener> list;
        if (!_listeners.TryGetValue(eventName, out list) || list.Count == 0)
        {
            return;
        }
        IEvent evt = new UserEvent(eventName);
        foreach (IEventListener listener in list.ToArray())
        {
            listener.HandleEvent(evt);
        }
    }
}
