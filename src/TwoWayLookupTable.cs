/*
 * Gives each distinct item a dense index in insertion order and answers lookups both ways, keeping
 * a list for index to item and a dictionary for item to index in step. TwoWayEqualityComparer
 * compares by reference first, treats null as unequal to non-null, and otherwise defers to the
 * items' own Equals and GetHashCode.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Two-way lookup table.
/// </summary>
/// <typeparam name="T">The element type.</typeparam>
public class TwoWayLookupTable<T> where T:class
{
    private List<T> _indexToT;
    private Dictionary<T, int> _tToIndex;

    /// <summary>
    /// Copies both containers, so the two tables change independently, but the items themselves are
    /// shared.
    /// </summary>
    public TwoWayLookupTable(TwoWayLookupTable<T> t)
    {
        _indexToT = new List<T>(t._indexToT);
        _tToIndex = new Dictionary<T, int>(t._tToIndex);
    }

    public TwoWayLookupTable()
    {
        _indexToT = new List<T>();
        _tToIndex = new Dictionary<T, int>();
    }

    /// <summary>
    /// An item already present keeps its index, so adding it twice changes nothing; a null item
    /// throws from the dictionary.
    /// </summary>
    public void Add(T t)
    {
        int index;
        if (!_tToIndex.TryGetValue(t, out index))
        {
            index = _indexToT.Count;
            _indexToT.Add(t);
            _tToIndex.Add(t, index);
        }
    }

    public int IndexOf(T t)
    {
        int index = -1;
        if (_tToIndex.TryGetValue(t, out index))
            return index;
        else
        {
            return -1;
        }
    }

    public bool Has(T t)
    {
        return _tToIndex.ContainsKey(t);
    }

    public T this[int index]
    {
        get
        {
            return _indexToT[index];
        }
    }

    public void Clear()
    {
        _indexToT.Clear();
        _tToIndex.Clear();
    }

    /// <summary>
    /// Later items shift down one, so their indices are rewritten: with A, B and C at 0, 1 and 2,
    /// removing A leaves B at 0 and C at 1. Indices of later items held elsewhere go stale.
    /// </summary>
    public void Remove(T key)
    {
        int index;
        if (_tToIndex.TryGetValue(key, out index))
        {
            _indexToT.RemoveAt(index);
            _tToIndex.Remove(key);
            for (int i = index; i < _indexToT.Count; i++)
            {
                _tToIndex[_indexToT[i]] = i;
            }
        }
    }
}

public class TwoWayEqualityComparer<T> : IEqualityComparer<T>
    where T : class
{
    public bool Equals(T x, T y)
    {
        if (x == y) return true;
        if (x == null || y == null) return false;
        if (!(x is T))
            throw new ArgumentException("Argument is not compatible", "x");
        if (!(y is T))
            throw new ArgumentException("Argument is not compatible", "y");
        return x.Equals(y);
    }

    public int GetHashCode(T obj)
    {
        if (obj == null) return 0;
        if (!(obj is T))
            throw new ArgumentException("Argument is not compatible", "obj");
        return obj.GetHashCode();
    }
}
