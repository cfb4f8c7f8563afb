/*
 * An editor-created asset holding the boost effect prefabs and animation timing values. The
 * properties read the ParticleSystem straight off the stored prefabs, while CreateInstance,
 * CreateScreenEffect and CreateAeroEffect clone prefabs under a given parent. CreateInstance
 * returns a separate BoostConfig whose start, loop and end fields point at the clones, and this is
 * how BoostNode gets per-car effects.
 */
using UnityEngine;

/// <summary>
/// 随等机的特效参数
/// </summary>
[CreateAssetMenu(fileName = "BoostType_BostLevel", menuName = "SD5/Car/BoostConfig")]
public class BoostConfig : ScriptableObject
{
    [SerializeField]
    private GameObject _screenEffect;
    public ParticleSystem ScreenEffect {
        get {
            return _screenEffect.GetComponent<ParticleSystem>();
        }
    }


    [SerializeField]
    private GameObject _startEffect;
    public ParticleSystem StartEffect {
        get {
            return _startEffect.GetComponent<ParticleSystem>();
        }
    }


    [SerializeField]
    private GameObject _loopEffect;
    public ParticleSystem LoopEffect {
        get {
            return _loopEffect.GetComponent<ParticleSystem>();
        }
    }

    [SerializeField]
    private GameObject _endEffect;
    public ParticleSystem EndEffect {
        get {
            return _endEffect.GetComponent<ParticleSystem>();
        }
    }

    [SerializeField]
    private GameObject _aeroEffect;


    [SerializeField]
    private BoostAnimParam _animParam = new BoostAnimParam();
    public BoostAnimParam AnimParam {
        get {
            return _animParam;
        }
    }


    /// <summary>
    /// Only start, loop and end are cloned. The returned object has no screen or aero prefab, and
    /// its AnimParam is a fresh default from the field initializer.
    /// </summary>
    public BoostConfig CreateInstance(Transform parent) {
        return new BoostConfig() {
            _startEffect = Instantiate(_startEffect, parent),
            _loopEffect = Instantiate(_loopEffect, parent),
            _endEffect = Instantiate(_endEffect, parent),
        };
    }

    public ParticleSystem CreateScreenEffect(Transform parent) {
        var effect = Instantiate(_screenEffect, parent).GetComponent<ParticleSystem>();
        return effect;
    }

    public ParticleSystem CreateAeroEffect(Transform parent) {
        // The aero prefab is optional, and callers get null when none is assigned.
        if (_aeroEffect != null) {
            var effect = Instantiate(_aeroEffect, parent).GetComponent<ParticleSystem>();
            return effect;
        } else {
            return null;
        }
    }

    [System.Serializable]
    public class BoostAnimParam
    {
        public float TimeToStartBoost = 0.2f;
        public float TimeToEndBoost = 0.5f;

        public float EffectZ_Follow = 2.8f;
        public float EffectZ_First = 10.0f;
    }
}
