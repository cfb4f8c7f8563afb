/// <summary>
/// A scaled clock: Update advances Time by deltaTime times TimeScale, so at scale 0.5 Update(0.1)
/// adds 0.05. SetTimeScale clamps to 0..1. Pause saves the scale, zeroes it and raises OnPause only
/// if not already paused; UnPause restores the saved scale and raises OnUnPause on every call.
/// </summary>
public class GameTimer
{
    public GameTimer(float startTime)
    {
        Time = startTime;
        TimeScale = 1;
    }

    public float Time { get; private set; }
    public float TimeScale { get; private set; }

    public bool IsUpdating => TimeScale != 0;

    // 时间暂停事件
    public delegate void OnPauseHandler();
    public event OnPauseHandler OnPause;
    public event OnPauseHandler OnUnPause;

    private float prevTimeScale = 1f;

    public void Update(float deltaTime)
    {
        Time += deltaTime * TimeScale;
    }

    public void SetTimeScale(float timeScale)
    {
        TimeScale = UnityEngine.Mathf.Clamp01(timeScale);
    }

    public void Pause()
    {
        if (TimeScale == 0) return;

        prevTimeScale = TimeScale;
        TimeScale = 0;

        if (OnPause != null)
            OnPause();
    }

    public void UnPause()
    {
        TimeScale = prevTimeScale;

        if (OnUnPause != null)
            OnUnPause();
    }
}
