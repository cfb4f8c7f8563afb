/*
 * Plays a car's boost effects in three phases. LoadEffect must run first: it clones the configured
 * effects under this object and caches their particle systems, and Play and Stop do nothing until
 * it has. Play restarts the start effect, and a coroutine swaps it for the looping effect after
 * one duration. Stop cuts both and plays the end effect.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 挂载在汽车下的三个特效Prefab上.
/// 用于 
/// 1. 提供三个特效的引用
/// 2. 用于控制三个特效生命周期的协程
/// </summary>
public class BoostNode : MonoBehaviour
{
    private BoostConfig _config;
    private ParticleSystem _startEffect;
    private ParticleSystem _loopEffect;
    private ParticleSystem _endEffect;

    public bool IsPlaying {
        get; set;
    }

    public ParticleSystem StartEffect {
        get { return _startEffect; }
    }

    public ParticleSystem LoopEffect {
        get { return _loopEffect; }
    }

    public ParticleSystem EndEffect {
        get { return _endEffect; }
    }

    public void LoadEffect(BoostConfig configAsset) {
        _config = configAsset.CreateInstance(transform);

        _startEffect = _config.StartEffect;
        _loopEffect = _config.LoopEffect;
        _endEffect = _config.EndEffect;
    }

    public void ClearEffect() {
        // Stopping by name matches the StartCoroutine call that used the same string.
        StopCoroutine("Play_Coroutine");

        _config = null;

        ParticleSystem[] effects = GetComponentsInChildren<ParticleSystem>();
        foreach (var effect in effects) {
            // Destroying a parent also destroys nested particle objects already in the array, and
            // those then compare equal to null.
            if (effect != null) {
                DestroyImmediate(effect.gameObject);
            }
        }

        _startEffect = null;
        _loopEffect = null;
        _endEffect = null;
    }

    public void Play() {
        if (_config == null) {
            return;
        }

        _startEffect.Stop();
        _loopEffect.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
        _endEffect.Stop();

        IsPlaying = true;
        StartCoroutine("Play_Coroutine");
    }

    public void Stop() {
        if (_config == null) {
            return;
        }

        IsPlaying = false;
        _startEffect.Stop();
        _loopEffect.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
        _endEffect.Play();

        StopCoroutine("Play_Coroutine");
    }

    private IEnumerator Play_Coroutine() {
        _startEffect.Play();
        // The hand-off waits exactly one main duration of the start effect, so a longer start
        // effect delays the loop.
        yield return new WaitForSeconds(_startEffect.main.duration);
        _startEffect.Stop();
        _loopEffect.Play();
    }

    public void PlayBackFire(float scale) {
    }
}
