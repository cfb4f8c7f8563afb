/*
 * A one-shot countdown that adds up the frame deltas passed to DoUpdate, reports progress through
 * an optional per-tick callback, and fires its finish callback once the elapsed time passes the
 * delay. An AutoTimerHandler gives it the handler and its key through Register, and the timer uses
 * them to queue its own removal after it fires.
 */
using UnityEngine;
using UnityEngine.UI;

public class AutoTimer
{
    string _mKey = string.Empty;
	float _delay;
	float _intervalTime = 0;
    Delegate1Args<Transform> _delegateFunction;
    Delegate2Args<float, float> _updateDelegateFunction;
    AutoTimerHandler _script;

    public AutoTimer(float delay, Delegate1Args<Transform> func, Delegate2Args<float, float> _updateFunction = null)
	{
		_delay = delay;
        _delegateFunction = func;
        _updateDelegateFunction = _updateFunction;
    }

    /// <summary>
    /// 取得進度百分比 0:0%  1:100%
    /// </summary>
    public float Getpercent()
    {
        if(_intervalTime != 0)
        {
            return _intervalTime / _delay;
        }
        return 0;
    }

    public float GetInterval()
    {
        return _intervalTime;
    }

    public void DoUpdate(float dt)
    {
        _intervalTime += dt;
        // The test is strictly greater. With delay 1 and steps of 0.5, the ticks at 0.5 and 1.0
        // report progress, and the third tick at 1.5 fires.
        if (_intervalTime > _delay)
        {
            if (_delegateFunction != null)
            {
                _delegateFunction(null);
            }
            DeleteKey();
        }
        else
        {
            if(_updateDelegateFunction!=null)
            {
                _updateDelegateFunction(_intervalTime, _delay);
            }
        }
    }


    public void Destroy()
    {
        _delegateFunction = null;
        _updateDelegateFunction = null;
        _delay = 0f;
        _intervalTime = 0f;
    }

    void DeleteKey()
    {
        _script.DeleteTimerKey(_mKey);
    }

    public void Register(AutoTimerHandler parent , string key)
    {
        _script = parent;
        _mKey = key;
    }
}
