/*
 * Wraps another enumerator and forwards Current, MoveNext and Reset to it unchanged, giving a
 * separate IEnumerator object to yield or start in place of the inner one. Reset on an iterator
 * written with yield throws NotSupportedException.
 */
using System.Collections;

/// <summary>
/// 嵌套协程
/// 
/// 使用Start相关的协程不能嵌套使用
/// 会出现协程无响应的问题
/// 解决方案是在外层再套一层协程
/// 
/// 参考网站：
/// https://blogs.unity3d.com/cn/2016/09/15/unity-coroutines-demystified-2/#:~:text=Unity%E4%B8%AD%E7%9A%84%E5%8D%8F%E7%A8%8B%E4%B9%9F%E5%8F%AF%E4%BB%A5%E5%B5%8C%E5%A5%97%EF%BC%8C%E4%BD%86%E5%AE%83%E4%BB%AC%E6%97%A0%E6%B3%95%E4%BB%A5IEnumerator,%E9%83%A8%E5%88%86%E4%B8%AD%EF%BC%8C%E4%BB%A5%E4%B8%8B%E8%BF%99%E6%AE%B5%E5%86%85%E5%AE%B9%E6%B6%89%E5%8F%8A%E4%BA%86%E6%8A%80%E6%9C%AF%E7%BB%86%E8%8A%82%EF%BC%8C%E5%8F%AF%E4%BB%A5%E4%B8%8D%E7%94%A8%E8%AF%A6%E7%BB%86%E7%9C%8B%E3%80%82
/// </summary>
public class NestedCoroutine : IEnumerator
{
    private IEnumerator _target;

    public NestedCoroutine(IEnumerator target)
    {
        this._target = target;
    }

    public object Current
    {
        get { return _target.Current; }
    }

    public bool MoveNext()
    {
        return _target.MoveNext();
    }

    public void Reset()
    {
        _target.Reset();
    }
}
