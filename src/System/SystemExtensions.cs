/*
 * Declares five- and six-argument Action delegates and three tuple-related interfaces in the
 * System namespaces, so callers reach them without extra using directives.
 */
namespace System
{
    public delegate void Action<T1, T2, T3, T4, T5>(T1 arg1, T2 arg2, T3 arg3, T4 arg4, T5 arg5);
    public delegate void Action<T1, T2, T3, T4, T5, T6>(T1 arg1, T2 arg2, T3 arg3, T4 arg4, T5 arg5, T6 arg6);

    /// <summary>
    /// Marked internal, so these interfaces are visible only inside this assembly.
    /// </summary>
    internal interface ITuple
    {
        int Size { get; }
        string ToString();
    }
}

namespace System.Collections.Generic
{
    internal interface IStructuralComparable
    {
        int CompareTo(object that, System.Collections.IComparer comparer);
    }

    internal interface IStructuralEquatable
    {
        bool Equals(object that, System.Collections.IEqualityComparer comparer);
        int GetHashCode(System.Collections.IEqualityComparer comparer);
    }
}
