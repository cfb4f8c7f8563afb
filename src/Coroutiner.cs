/*
 * Keeps one hidden GameObject that survives scene loads and hosts coroutines for code that is not
 * a MonoBehaviour, reached through static start, stop and lookup calls. Init must run before those
 * calls. Run stores an enumerator in a static slot and returns the single shared instance, whose
 * GetEnumerator hands that stored enumerator back, so foreach can walk it.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// 协程器
/// </summary>
public class Coroutiner : IEnumerable
{
    private static Coroutiner _enumerableInst;
    private static IEnumerator _curIEnum;

    private static WeakReference<CoroutinerInstance> _instRef;

    private static CoroutinerInstance _inst
    {
        get { return _instRef; }
        set { _instRef = value; }
    }

    public static void Init()
    {
        // The null check means repeated Init calls create no second host.
        if (_enumerableInst == null)
        {
            _enumerableInst = new Coroutiner();
            var obj = new GameObject(nameof(Coroutiner));
            UnityEngine.Object.DontDestroyOnLoad(obj);
            _inst = obj.AddComponent<CoroutinerInstance>();
        }
    }

    public static Coroutine StartCoroutine(IEnumerator iterationResult)
    {
        return _inst.StartCoroutine(iterationResult);
    }

    public static void StopCoroutine(Coroutine routine)
    {
        _inst.StopCoroutine(routine);
    }

    public static CoroutinerInstance GetInst()
    {
        return _inst;
    }

    //IEnumerable
    public static Coroutiner Run(IEnumerator enumerator)
    {
        _curIEnum = enumerator;
        return _enumerableInst;
    }

    public IEnumerator GetEnumerator()
    {
        return _curIEnum;
    }
}

public class CoroutinerInstance : MonoBehaviour
{
}
