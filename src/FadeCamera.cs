/*
 * Fades the camera image toward a color by blitting a full-screen material through a command
 * buffer attached after all rendering. opacity 1 means the effect is off; Update attaches the
 * buffer whenever opacity differs from 1, steps any fade started by FadeIn or FadeOut, and pushes
 * color and opacity into the material each frame, while TurnBalck sets opacity to 0 at once.
 */
using UnityEngine;
using UnityEngine.Rendering;

/// <summary>
/// 淡入淡出效果
/// </summary>
[ExecuteInEditMode]
public class FadeCamera : MonoBehaviour
{
    [Range(0, 1)]
    public float opacity = 1f; // 不透明度

    public Color color = Color.black;

    Material _material; // 用于进行淡入淡出的材质

    float _startTime;
    float _duration;

    float _startOpacity = 1f;
    int _endOpacity = 1;

    bool _isFading;
    public bool IsFading
    {
        get { return _isFading; }
    }

    CommandBuffer _fadeScreen;
    Camera _cam;
    bool _enableCommandBuffer;

    /// <summary>
    /// 直接变黑
    /// </summary>
    public void TurnBalck()
    {
        // The fade target is zeroed too, so a fade already running ends at 0 rather than pulling
        // opacity back up.
        _startOpacity = 0;
        _endOpacity = 0;
        opacity = 0f;

        _material.color = color;
        _material.SetFloat("_opacity", opacity);
    }

    /// <summary>
    /// 淡入
    /// </summary>
    /// <param name="duration">过渡时长</param>
    public void FadeIn(float duration = 1f)
    {
        this._duration = duration;
        _startTime = Time.time;
        _startOpacity = opacity;
        _endOpacity = 1;
        _isFading = true;
    }

    /// <summary>
    /// 淡出
    /// </summary>
    /// <param name="duration">过渡时长</param>
    public void FadeOut(float duration = 1)
    {
        this._duration = duration;
        _startTime = Time.time;
        _startOpacity = opacity;
        _endOpacity = 0;
        _isFading = true;
    }

    void Awake()
    {
        _material = new Material(Shader.Find("Hidden/FadeCameraShader"));

        _fadeScreen = new CommandBuffer();
        _fadeScreen.name = "Fade Screen";
        // Records a single blit onto the currently active target through the material; Fade later
        // attaches this buffer to the camera or detaches it.
        _fadeScreen.Blit(null, BuiltinRenderTextureType.CurrentActive, _material);

        _cam = GetComponent<Camera>();
    }

    void OnDestroy()
    {
        DestroyImmediate(_material);
        _material = null;

        // Detaches the buffer from the camera before it is released.
        Fade(false);
        if (null != _fadeScreen)
        {
            _fadeScreen.Release();
        }
        _fadeScreen = null;
    }


    void Update()
    {
        Fade(opacity != 1);

        if (_isFading && _duration > 0)
        {
            // Mathf.Lerp clamps its factor, so once the duration has passed opacity lands exactly
            // on the target and fading stops; from 0 to 1 over 2 s, 1 s in gives 0.5. With a
            // duration of 0 or less this step is skipped and IsFading stays true.
            opacity = Mathf.Lerp(_startOpacity, _endOpacity, (Time.time - _startTime) / _duration);
            _isFading = opacity != _endOpacity;
        }

        _material.color = color;
        _material.SetFloat("_opacity", opacity);
    }

    // 效果开关
    void Fade(bool enabled)
    {
        if (!_cam) return;
        // Tracking the attached state means the buffer is added or removed only on a change, never
        // twice; without a Camera on the object nothing happens.
        if (_enableCommandBuffer == enabled)
        {
            return;
        }
        _enableCommandBuffer = enabled;
        if (enabled)
        {
            _cam.AddCommandBuffer(CameraEvent.AfterEverything, _fadeScreen);
        }
        else
        {
            _cam.RemoveCommandBuffer(CameraEvent.AfterEverything, _fadeScreen);
        }
    }
}
