/*
 * Counts enable requests so that Perform runs only when the state actually flips: on the first
 * enable while off, and when disables bring the count back to zero.
 */
using UnityEngine;

public abstract class RefCountObject
{
    protected int _count;
    /// <summary>
    /// Set only after Perform has run, so it reflects the last state applied.
    /// </summary>
    protected bool _isEnabled;

    public enum RequestResult
    {
        Activated = 0,
        NotChanged = 1,
        Deactivated = 2
    }

    protected abstract void Perform(bool enable);

    public RefCountObject()
    {
        _count = 0;
    }

    public bool IsEnabled
    {
        get
        {
            return _isEnabled;
        }
    }

    /// <summary>
    /// Two enables give Activated, then NotChanged, with count 2. Two disables then give NotChanged
    /// at count 1 and Deactivated at count 0. A disable while off changes nothing and leaves the
    /// count as it is.
    /// </summary>
    public RequestResult Request(bool enable)
    {
        if (_isEnabled)
        {
            if (enable)
            {
                _count++;
            }
            else
            {
                _count--;
                _count = Mathf.Max(0, _count);
                return CheckCountAndPerform(enable);
            }
        }
        else
        {
            if (enable)
            {
                _count++;
                return CheckCountAndPerform(enable);
            }
        }

        return RequestResult.NotChanged;
    }

    private RequestResult CheckCountAndPerform(bool enable)
    {
        if (enable && _count > 0)
        {
            Perform(true);
            _isEnabled = true;
            return RequestResult.Activated;
        }
        else if (!enable && _count <= 0)
        {
            Perform(false);
            _isEnabled = false;
            return RequestResult.Deactivated;
        }

        return RequestResult.NotChanged;
    }
}
