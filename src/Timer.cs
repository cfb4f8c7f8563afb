/*
 * Countdown that callers tick once per frame or per physics step; each tick reports whether time
 * has run out.
 */
using UnityEngine;

public class Timer
{
    public float TimeLeft;

    public Timer()
    {

    }

    public Timer(float timeLimit)
    {
        TimeLeft = timeLimit;
    }

    /// <summary>
    /// Update du/dt = -1
    /// </summary>
    /// <returns> 1 - Time Out, 0 - Not Yet</returns>
    public bool Update()
    {
        // Clamps at zero, so once expired every further call returns true: 0.01 left minus a 0.016
        // step gives -0.006, which is stored as 0.
        TimeLeft -= Time.deltaTime;
        if (TimeLeft <= 0f)
        {
            TimeLeft = 0f;
            return true;
        }
        return false;
    }
    public bool FixedUpdate()
    {
        TimeLeft -= Time.fixedDeltaTime;
        if (TimeLeft <= 0f)
        {
            TimeLeft = 0f;
            return true;
        }
        return false;
    }

    public void Reset(float timeLimit)
    {
        TimeLeft = timeLimit;
    }

}
