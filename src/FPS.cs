/*
 * Measures frame rate: Update counts frames into buckets of _interval seconds kept in a rolling
 * buffer of at most _bufferSize, and OnGUI shows the latest bucket's rate and the frame total over
 * about the last second.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// FPS折线图
/// </summary>
class FPS : MonoBehaviour
{
    // 帧数
    int _frameCount;
    // 计算 fps 用的时间
    float _accumTime;
    // fps
    float _fps;

    // buffer 由立刻值转为平滑值时使用的帧数长度
    [SerializeField]
    private int _bufferSize = 200;
    // gui 更新间隔
    [SerializeField]
    private float _interval = 0.05f;

    // 显示 fps 用的 buffer
    private List<int> _fpsFrame = new List<int>();
    // 用于设置 label 文字
    private StringBuilder _stringBuilder = new StringBuilder();

    // GUI 上显示 fps 曲线使用的线条
    [SerializeField]
    private Vector2 _scale = new Vector2(4, 25);

    void Update()
    {
        _accumTime += Time.deltaTime;
        _frameCount++;
        // A loop, not an if, so a long frame fills several buckets: with 0.05 s buckets a 0.12 s
        // frame stores its frame count, then 0, and carries about 0.02 s over.
        while (_accumTime > _interval)
        {
            _fpsFrame.Add(_frameCount);
            if (_fpsFrame.Count > _bufferSize)
            {
                _fpsFrame.RemoveAt(0);
            }
            _fps = _frameCount / _accumTime;
            _frameCount = 0;
            _accumTime -= _interval;
        }

        // 图线归一化处理，除以屏幕宽高
        Vector3 start = Vector3.zero;
        Vector3 end = Vector3.zero;
        // Each later sample sets end and then copies it into start, so start holds the previous
        // point; points are divided by screen size and scaled by _scale.
        for (int i = 0; i < _fpsFrame.Count; ++i)
        {
            if (i == 0)
            {
                start.Set((float)i / Screen.width * _scale.x, (float)_fpsFrame[i] /
                Screen.height * _scale.y, 0);
            }
            else
            {
                end.Set((float)i / Screen.width * _scale.x, (float)_fpsFrame[i] /
                Screen.height * _scale.y, 0);
                start.Set(end.x, end.y, end.z);
            }
        }
    }

    void OnGUI()
    {
        // 立刻值
        GUILayout.Label(_fps.ToString());

        // 平滑值
        int sum = 0;
        float time = 0;
        // Walks back from the newest bucket until just over a second is covered, about 20 buckets
        // at 0.05 s, so sum approximates frames per second.
        for (int i = _fpsFrame.Count - 1; i > -1; --i)
        {
            sum += _fpsFrame[i];
            time += _interval;
            if (time > 1)
            {
                break;
            }
        }
        GUILayout.Label(sum.ToString());
    }

}
