/*
 * Animates a target transform from the pose saved in OnEnable. Each physics step sets its world
 * position to the saved position plus three per-axis curve values, and sets its rotation to the
 * saved rotation turned by a curve angle in degrees. OnDisable puts the saved pose back.
 */
using UnityEngine;

public class TransformByCurve : MonoBehaviour
{
    /// <summary>
    /// Elapsed time fed to the curves; OnEnable does not reset it, so a re-enabled component
    /// resumes the curves where they stopped.
    /// </summary>
    float _intervalTime = 0f;
    [SerializeField]
    AnimationCurve[] _pos;
    Vector3 _ogPos;

    [SerializeField]
    AnimationCurve _rot;
    Quaternion _ogRot;
    float _lastDegree;
    [SerializeField]
    Vector3 _axis;
    [SerializeField]
    bool _rotateAroundLocal;

    [SerializeField]
    Vector3 _axisPos;

    [SerializeField]
    Transform _target;

    void FixedUpdate()
    {
        _intervalTime += Time.deltaTime;

        Vector3 pos = new Vector3();

        // Position is written only when exactly three curves are set: a saved x of 1 plus a curve
        // value of 0.5 gives x 1.5.
        if (_pos.Length == 3)
        {
            for (int i = 0; i < 3; i++)
            {
                pos[i] += _ogPos[i] + _pos[i].Evaluate(_intervalTime);
            }
            _target.position = pos;
        }

        if (_rot != null)
        {
            // Restoring the saved rotation first makes each curve value an absolute angle rather
            // than a running sum.
            _target.rotation = _ogRot;
            float current = _rot.Evaluate(_intervalTime);
            if (_rotateAroundLocal)
            {
                _target.Rotate(_axis, current);
            }
            else
            {
                _target.RotateAround(_axisPos, _axis, current);
            }
        }

    }

    void OnEnable()
    {
        if (_target == null)
        {
            _target = transform;
        }

        // save og pos & rotate
        _ogPos = _target.position;
        _ogRot = _target.rotation;
    }

    void OnDisable()
    {
        if (_target != null)
        {
            _target.position = _ogPos;
            _target.rotation = _ogRot;
        }
    }
}
