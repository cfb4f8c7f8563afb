/*
 * Typed wrapper over System.WeakReference whose implicit conversions let a T be stored into and
 * read from a WeakReference<T> variable directly, which is how both singleton classes hold their
 * instance.
 */
using System;
using System.Runtime.Serialization;

/// <summary>
/// Strong typed version of WeakReference cf. https://msdn.microsoft.com/ja-jp/library/gg712737.aspx
/// </summary>
[Serializable]
public class WeakReference<T> : WeakReference where T : class
{
    public WeakReference(T target) : base(target) { }

    public WeakReference(T target, bool trackResurrection): base(target, trackResurrection){}

    protected WeakReference(SerializationInfo info, StreamingContext context) : base(info, context) { }

    public T Target
    {
        get { return (T)base.Target; }
        set { base.Target = value; }
    }

    /// <summary>
    /// Each conversion from T creates a new weak reference.
    /// </summary>
    public static implicit operator WeakReference<T>(T target)
    {
        return new WeakReference<T>(target);
    }

    /// <summary>
    /// Gives null for a null reference as well as for a collected target.
    /// </summary>
    public static implicit operator T(WeakReference<T> reference)
    {
        return reference != null ? reference.Target : null;
    }
}
