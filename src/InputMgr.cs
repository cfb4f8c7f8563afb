using System;
using UnityEngine;

/// <summary>
/// Reads the back key and the console's touch gestures: four fingers toggle the console; while
/// the touch system is on, one finger moves it and two fingers scale it.
/// </summary>
public class InputMgr : MonoSingleton<InputMgr>
{
    public event Action OnFourPointTouch;
    public event Action<Vector2> OnOffsetChange;
    public event Action<float> OnScaleChange;

    /// <summary>
    /// True only in the frame the back key (Escape) went down.
    /// </summary>
    public bool IsEscape { get; private set; }

    private bool _touchSystemOn;
    private int _lastTouchCount;

    /// <summary>
    /// The console passes its hidden flag: the move and scale gestures work only while it shows.
    /// </summary>
    public void SetTouchSystem(bool isHide)
    {
        _touchSystemOn = !isHide;
    }

    void Update()
    {
        IsEscape = Input.GetKeyDown(KeyCode.Escape);

        int touchCount = Input.touchCount;
        if (touchCount == 4 && _lastTouchCount < 4)
        {
            if (OnFourPointTouch != null) OnFourPointTouch();
        }
        else if (_touchSystemOn && touchCount == 1 && Input.GetTouch(0).phase == TouchPhase.Moved)
        {
            if (OnOffsetChange != null) OnOffsetChange(Input.GetTouch(0).deltaPosition);
        }
        else if (_touchSystemOn && touchCount == 2 && Input.GetTouch(0).phase == TouchPhase.Moved && Input.GetTouch(1).phase == TouchPhase.Moved)
        {
            Vector2 curDist = Input.GetTouch(0).position - Input.GetTouch(1).position;
            Vector2 prevDist = (Input.GetTouch(0).position - Input.GetTouch(0).deltaPosition) - (Input.GetTouch(1).position - Input.GetTouch(1).deltaPosition);
            if (OnScaleChange != null) OnScaleChange((curDist.magnitude - prevDist.magnitude) / Screen.width);
        }
        _lastTouchCount = touchCount;
    }
}
