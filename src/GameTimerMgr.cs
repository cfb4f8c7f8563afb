/*
 * Coordinates game pausing through named requests held in static lists, and owns one GameTimer per
 * GameTimerID value. Pause and UnPause track general requests that toggle IsUpdating and broadcast
 * events. PauseAll also pauses every timer and, when asked, freezes Unity's time scale, and the
 * matching UnPauseAll calls undo each part only when the last request of its kind is gone.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using System.Linq;

/// <summary>
/// 游戏时间管理器
/// </summary>
public class GameTimerMgr : MonoSingleton<GameTimerMgr>
{
    private static List<string> Requsters = new List<string>();
    private static List<string> PauseAllRequesters = new List<string>();
    private static List<string> TimeScaleRequesters = new List<string>();
    private bool PauseStep = false;
    public bool IsUpdating = true;
    public float SmoothDeltaTime { get; private set; }

    public List<GameTimer> _timers = new List<GameTimer>();

    public override void Awake()
    {
        base.Awake();
        for (int i = 0; i < System.Enum.GetValues(typeof(GameTimerID)).Length; i++)
        {
            _timers.Add(new GameTimer(Time.time));
        }
    }

    void Update()
    {
        // A time-scale freeze takes effect one frame late: PauseAll resets PauseStep, the first
        // frame here only sets it, and the next sets Time.timeScale to 0. Timers are not advanced
        // while this branch returns.
        if (!this.IsUpdating && TimeScaleRequesters.Count > 0)
        {
            if (PauseStep)
            {
                Time.timeScale = 0f;
            }
            else
            {
                PauseStep = true;
            }

            return;
        }

        // Timers still advance after a plain Pause, since that call does not pause them.
        for (int i = 0; i < _timers.Count; i++)
        {
            GameTimer timer = _timers[i];
            timer.Update(UnityEngine.Time.deltaTime);
        }

        SmoothDeltaTime = UnityEngine.Time.smoothDeltaTime;
    }

    public static GameTimer GetTimer(GameTimerID id)
    {
        // The id is used as a list index, so this holds only when GameTimerID values run from 0 up
        // to their count minus one.
        return One._timers[(int)id];
    }

    public static void Pause(string requster)
    {
        // Duplicates are kept, so a requester that pauses twice must unpause twice before the
        // pause lifts.
        Requsters.Add(requster);

        EventMgr.Broadcast("GamePause");
        One.IsUpdating = false;
    }

    public static void UnPause(string requster)
    {
        if (Requsters.Contains(requster))
        {
            Requsters.Remove(requster);

            if (Requsters.Count == 0)
            {
                EventMgr.Broadcast("GamePauseFinish");
                One.IsUpdating = true;
            }
        }
    }

    public static void PauseAll(string requster, bool pauseTime = false)
    {
        Pause(requster);

        if (pauseTime)
        {
            TimeScaleRequesters.Add(requster);
            One.PauseStep = false;
        }
        else
        {
            PauseAllRequesters.Add(requster);
        }

        for (int i = 0; i < One._timers.Count; i++)
        {
            One._timers[i].Pause();
        }
    }

    public static void UnPauseAll()
    {
        // Iterates over a copy because UnPause removes entries from Requsters.
        var arr = Requsters.ToArray();
        for (int i = 0; i < arr.Length; i++)
        {
            UnPause(arr[i]);
        }

        TimeScaleRequesters.Clear();
        PauseAllRequesters.Clear();

        UnityEngine.Time.timeScale = 1f;
        for (int i = 0; i < One._timers.Count; i++)
        {
            One._timers[i].UnPause();
        }
    }

    public static void UnPauseAll(string requester, bool unpauseTime = false)
    {
        UnPause(requester);

        if (unpauseTime)
        {
            // A requester that paused with pauseTime true leaves TimeScaleRequesters only when
            // unpauseTime is also true.
            if (TimeScaleRequesters.Contains(requester))
            {
                TimeScaleRequesters.Remove(requester);

                if (TimeScaleRequesters.Count == 0)
                {
                    Time.timeScale = 1f;
                }
            }
        }
        else
        {
            if (PauseAllRequesters.Contains(requester))
            {
                PauseAllRequesters.Remove(requester);
            }
        }

        if (TimeScaleRequesters.Count == 0 && PauseAllRequesters.Count == 0)
        {
            for (int i = 0; i < One._timers.Count; i++)
            {
                One._timers[i].UnPause();
            }
        }
    }

    public static bool IsPaused()
    {
        return !One.IsUpdating;
    }

}
