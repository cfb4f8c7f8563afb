/*
 * Lazily creates one shared T under a lock and holds it only weakly, so a new instance is created
 * once the previous one has been collected.
 */
using UnityEngine;

public class UseSingleton<T> where T : class, new()
{
    static private readonly object _lock = new object();
    static private WeakReference<T> _singleton= new WeakReference<T>(null);
    public static T One
    {
        get
        {
            lock (_lock)
            {
                if(_singleton.Target==null)
                {
                    _singleton.Target = new T();
                }
                return _singleton;
            }
        }
    }
}
