/*
 * Generic base component whose first live instance of T registers itself in Awake as the instance
 * exposed by One. A later, different instance logs an error and has its game object destroyed at
 * once.
 */
using UnityEngine;

public class MonoSingleton<T> : MonoBehaviour where T: MonoBehaviour, new()
{

	protected static WeakReference<T> _singleton;
	/// <summary>
	/// Goes through WeakReference&lt;T&gt;'s implicit operators: reading yields null when nothing
	/// is registered, and setting wraps the value in a new weak reference.
	/// </summary>
	public static T One
	{
		get
		{
			return _singleton;
		}
        protected set
		{
			_singleton = value;
		}
	}

	/// <summary>
	/// Overrides must call base.Awake, or the instance never registers.
	/// </summary>
	public virtual void Awake()
	{
        if(_singleton==null || _singleton.Target == null)
        {
            _singleton = new WeakReference<T>(this as T);
        }
        else
        {
            T compare = this as T;
            if(_singleton.Target!= compare)
            {
                Debug.LogErrorFormat("Duplicated MonoSingleton<{0}> !!! Destroying {1} by {2}",
                                     typeof(T).Name,
                                     _singleton.Target.name,
                                     gameObject.name);
                DestroyImmediate(gameObject);
            }
        }
	}

    /// <summary>
    /// Only the current singleton instance clears the reference when it is destroyed; a rejected
    /// duplicate leaves it intact.
    /// </summary>
    public virtual void OnDestroy()
    {
        if (_singleton != null && _singleton.Target == this as T)
        {
            _singleton = null;
        }
    }

}
