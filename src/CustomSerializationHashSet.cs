/*
 * Stands in for a serializable set by keeping keys in a Dictionary whose values are all true,
 * saving only the key list and re-adding each key after load.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Unity默认的HashSet不支持序列化
/// 可以替换成这个可序列化的
/// 
/// 实际分析：
/// HashSet无非是通过查询速度快的特性，用来做判定 　　
/// 从而将结果添加到List,而这个需求完全可以Dictionary<TValue, bool>来代替
/// </summary>
/// <typeparam name="TKey"></typeparam>
[System.Serializable]
public class CustomSerializationHashSet<TKey>
    : Dictionary<TKey, bool>, ISerializationCallbackReceiver
{
    // 存
    [SerializeField]
    protected List<TKey> _serialized = new List<TKey>();


    #region ISerializationCallbackReceiver

    public void OnBeforeSerialize()
    {
        _serialized.Clear();

        if (Count == 0) return;
        foreach (var kv in this) _serialized.Add(kv.Key);   // key+true
    }

    public void OnAfterDeserialize()
    {
        Clear();
        // Each key goes through Add(key, true), so a key listed twice makes Dictionary.Add throw.
        for (int i = 0, cnt = _serialized.Count; i < cnt; ++i)
            Add(_serialized[i]);
    }

    #endregion


    #region methods

    public virtual void Add(TKey element)
    {
        Add(element, true);
    }

    #endregion
}
