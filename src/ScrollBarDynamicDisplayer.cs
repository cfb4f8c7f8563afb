/*
 * Shows a scroll bar while its ScrollRect moves and hides it after _stayTime idle seconds.
 * OnValueChanged fades the colour tween in and sets the _timer deadline. Update fades it back out
 * once that deadline passes. ForceReset restores the hidden From colour on wake, enable and
 * disable.
 */
using UnityEngine;
using UnityEngine.UI;
using ValriZo;

public class ScrollBarDynamicDisplayer : MonoBehaviour
{
    [SerializeField]
    private ScrollRect _scrollRect = null;

    [SerializeField]
    private ArkColorTween _tween_Fade = null;

    [SerializeField]
    private float _stayTime = 1f;

    void Awake()
    {
        ForceReset();
    }

    void Start()
    {
        _scrollRect.onValueChanged.AddListener(OnValueChanged);
    }

    void OnEnable()
    {
        ForceReset();
    }

    void Update()
    {
        if (_timer > 0 && Time.realtimeSinceStartup >= _timer)
        {
            _timer = -1;
            _tween_Fade.PlayReverse(false);
        }
    }

    void OnDisable()
    {
        ForceReset();
    }

    void OnDestroy()
    {
        if (_scrollRect != null)
        {
            _scrollRect.onValueChanged.RemoveListener(OnValueChanged);
            _scrollRect = null;
        }

        _tween_Fade = null;
    }

    public void ForceReset()
    {
        _tween_Fade.IsPlayForward = false;
        _tween_Fade.ResetViewToFrom();

        _timer = -1;
    }

    /// <summary>
    /// Deadline on the unscaled realtimeSinceStartup clock, so Time.timeScale does not affect it;
    /// -1 means no fade-out is pending.
    /// </summary>
    private float _timer = -1;
    private Vector2 _lastPos = new Vector2(0, 1);

    private void OnValueChanged(Vector2 v)
    {
        if (Mathf.Approximately(_lastPos.x, v.x) && Mathf.Approximately(_lastPos.y, v.y))
        {
            return;
        }

        _lastPos = v;

        if (!enabled)
        {
            return;
        }

        if (!_tween_Fade.IsPlayForward)
        {
            // Passing reset false lets a fade-out that is still running turn around from where it
            // is, rather than jump back to From.
            _tween_Fade.PlayForward(false);
        }

        _timer = Time.realtimeSinceStartup + _stayTime;
    }
}
