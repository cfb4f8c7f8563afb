/*
 * Keeps keyed AutoTimers and advances all of them each time DoTimer is called with a time step.
 * Additions, overrides and deletions are only queued in side collections and are applied inside
 * DoTimer. Overrides and additions go in before the update loop and deletions after it, so timer
 * callbacks that add or remove keys never change the dictionary being enumerated.
 */
using System.Collections.Generic;
using UnityEngine;

public class AutoTimerHandler : MonoBehaviour
{
    int _length;
    Dictionary<string, AutoTimer> _timerDict = new Dictionary<string, AutoTimer>();
    List<string> _lateDeleteKeyList = new List<string>();
    Dictionary<string, AutoTimer> _lastAddKeyDic = new Dictionary<string, AutoTimer>();
    Dictionary<string, AutoTimer> _overrideKeyDic = new Dictionary<string, AutoTimer>();

    public void RegisterKey(string key, AutoTimer timer) {
        _lastAddKeyDic[key] = timer;
    }

    public void OverrideKey(string key, AutoTimer timer) {
        _overrideKeyDic[key] = timer;
    }

    /// <summary>
    /// Looks only at the pending-add queue, so it is true between RegisterKey and the next DoTimer,
    /// not for timers already running.
    /// </summary>
    protected bool HasTimerKey(string key) {
        return _lastAddKeyDic.ContainsKey(key);
    }

    public void DeleteTimerKey(string key)
    {
        _lateDeleteKeyList.Add(key);
    }

    public void DeleteAllKey()
    {
        foreach (string key in _timerDict.Keys)
        {
            _lateDeleteKeyList.Add(key);
        }
    }


    public void DoTimer(float time)
    {
        // An override first blanks the slot and then is copied into the add queue, so the next
        // block replaces any running timer under the same key.
        if (_overrideKeyDic.Count != 0)
        {
            foreach (var pair in _overrideKeyDic)
            {
                _timerDict[pair.Key] = null;
                _lastAddKeyDic[pair.Key] = pair.Value;
            }
            _overrideKeyDic.Clear();
        }
        if (_lastAddKeyDic.Count !=0)
        {
            foreach (var pair in _lastAddKeyDic)
            {
                var timer = pair.Value;
                var key = pair.Key;
                _timerDict[key] = timer;
                // Register gives the timer this handler and key, which its DeleteKey needs when it
                // fires.
                timer.Register(this, key);
            }
            _lastAddKeyDic.Clear();
        }

        if (_timerDict.Count == 0)
        {
            _lateDeleteKeyList.Clear();
            return;
        }

        foreach (var timer in _timerDict.Values)
        {
            timer.DoUpdate(time);
        }

        if (_lateDeleteKeyList.Count == 0)
        {
            return;
        }

        // Keys queued twice or already removed are skipped by the ContainsKey check.
        _length = _lateDeleteKeyList.Count;
        for (int i = 0; i < _length; i++)
        {
            if (_timerDict.ContainsKey(_lateDeleteKeyList[i]))
            {
                _timerDict.Remove(_lateDeleteKeyList[i]);
            }
        }

        _lateDeleteKeyList.Clear();
    }

    public void GetTimerInterval(string key, out float value)
    {
        AutoTimer timer;
        if (!_timerDict.TryGetValue(key, out timer))
        {
            // -1 marks a key with no active timer, including one still waiting in the add queue.
            value = -1;
        }
        else
        {
            value = timer.GetInterval();
        }
    }

    public void GetTimerPercent(string key, out float value)
    {
        AutoTimer timer;
        if (!_timerDict.TryGetValue(key, out timer))
        {
            value = -1;
        }
        else
        {
            value = timer.Getpercent();
        }
    }

    //離開場景時強制清理
    public virtual void OnDestroy()
    {
        if (_timerDict != null)
        {
            foreach (var val in _timerDict.Values)
            {
                if (val != null)
                {
                    val.Destroy();
                }
            }
        }
    }
}
