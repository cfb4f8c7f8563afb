/// <summary>
/// Concrete event built from a name and payload. The single-listener constructor wraps the listener
/// in a one-element array, and the constructor without targets leaves them null.
/// </summary>
public class UserEvent : IEvent
{
    public UserEvent(string name, params object[] ob)
    {
        _name = name;
        _data = ob;
    }

    public UserEvent(string name, IEventListener targetlistener, params object[] ob)
    {
        _name = name;
        _targetlistener = new IEventListener[1] { targetlistener };
        _data = ob;
    }

    public UserEvent(string name, IEventListener[] targetlistener, params object[] ob)
    {
        _name = name;
        _targetlistener = targetlistener;
        _data = ob;
    }
}
