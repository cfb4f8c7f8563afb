/*
 * Runs an enumerator as a Unity coroutine while recording what it yields, so a caller can wait on
 * coroutine and then read result as the last yielded value. The generic form casts each value to T
 * with as, so a value of another type leaves result null.
 */
using System.Collections;
using UnityEngine;

public class CoroutineWithData
{
    public object result;
    private IEnumerator target;

    public CoroutineWithData(MonoBehaviour owner, IEnumerator target)
    {
        this.target = target;
        this.coroutine = owner.StartCoroutine(Run());
    }

    public CoroutineWithData(IEnumerator target)
    {
        this.target = target;
        // Starts on the shared host object from Coroutiner instead of a caller-owned
        // MonoBehaviour, so that host must already exist.
        this.coroutine = Coroutiner.GetInst().StartCoroutine(Run());
    }

    public Coroutine coroutine { get; private set; }

    private IEnumerator Run()
    {
        while (target.MoveNext())
        {
            this.result = target.Current;
            // Each value is passed on unchanged so Unity still honours yield instructions such as
            // WaitForSeconds.
            yield return result;
        }
    }
}

/// <summary>
/// 带返回值的协程
/// </summary>
public class CoroutineWithData<T> where T : class
{
    public T result;
    private IEnumerator target;


    public CoroutineWithData(MonoBehaviour owner, IEnumerator target)
    {
        this.target = target;
        this.coroutine = owner.StartCoroutine(Run());
    }

    public CoroutineWithData(IEnumerator target)
    {
        this.target = target;
        this.coroutine = Coroutiner.GetInst().StartCoroutine(Run());
    }

    public Coroutine coroutine { get; private set; }

    private IEnumerator Run()
    {
        while (target.MoveNext())
        {
            this.result = target.Current as T;
            yield return target.Current;
        }
    }
}
