/*
 * Makes a Dictionary storable by Unity's serializer by copying its pairs into two parallel lists
 * before saving and rebuilding the dictionary from them after loading.
 */
using System.Collections.Generic;
using UnityEngine;
using UObject = UnityEngine.Object;

/// <summary>
/// Unity默认的Dictionary不支持序列化,这样的Dictionary可以序列化
/// 需要实现ISerializationCallbackReceiver接口,在TKey,TValue上记得也加上Serializable
/// </summary>
/// <typeparam name="TKey"></typeparam>
/// <typeparam name="TValue"></typeparam>
[System.Serializable]
public class CustomSerializationDictionary<TKey, TValue>
    : Dictionary<TKey, TValue>, ISerializationCallbackReceiver
{
    [SerializeField]
    protected List<TKey> _serializedKeys = new List<TKey>();
    [SerializeField]
    protected List<TValue> _serializedValues = new List<TValue>();


    #region ISerializationCallbackReceiver

    // 存储
    public void OnBeforeSerialize()
    {
        // 清掉上次填充的KV
        _serializedKeys.Clear();
        _serializedValues.Clear();

        foreach (var kv in this)
        {
            _serializedKeys.Add(kv.Key);
            _serializedValues.Add(kv.Value);
        }
    }
    // 恢复
    public void OnAfterDeserialize()
    {
        Clear();
        // Only positions present in both lists are restored; with 3 keys and 2 values the third
        // key is dropped.
        int minSize = Mathf.Min(_serializedKeys.Count, _serializedValues.Count);
        for (int i = 0; i < minSize; ++i)
        {
            // Indexer assignment means a repeated key keeps its later value instead of throwing.
            this[_serializedKeys[i]] = _serializedValues[i];
        }
    }

    #endregion

}
