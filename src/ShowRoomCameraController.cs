/*
 * Switches the showroom between per-item virtual cameras behind a fade and slides the car so that
 * the viewed part lines up. SetCamera stores the target and starts a fade out. Update waits until
 * the fade ends, enables only the target camera, fades back in, aligns the car and swaps which
 * TransformByCurve is active. ShowCar loads a car through the owned CarSelector, parents it under
 * the car transform and caches its Car for alignment.
 */
using UnityEngine;
using System.Collections.Generic;
using Cinemachine;

public class ShowRoomCameraController : MonoBehaviour
{
    public enum AlignmentType
    {
        FrontWheel,
        RearWheel,
        Wing,
    }

    [System.Serializable]
    public struct CarItemCamera
    {
        public ItemType Type;
        public CinemachineVirtualCamera Camera;
        public AlignmentType Alignment;
        public TransformByCurve TransformCar;
    }

    [SerializeField]
    List<CarItemCamera> _carItemCameras;

    /// <summary>
    /// Built in Start from the serialized list; a later entry with the same item type replaces an
    /// earlier one.
    /// </summary>
    Dictionary<ItemType, CarItemCamera> _carItemCamerasDict = new Dictionary<ItemType, CarItemCamera>();
    [SerializeField]
    float _fadeSpeed = 0.2f;
    CarSelector _carSelector;
    [SerializeField]
    FadeCamera _fadeCamera;
    [SerializeField]
    private Transform _carTransform;
    [SerializeField]
    private Transform _platformTransform;

    GameObject _carObject;
    CarItemCamera _lastTargetCamera;
    CarItemCamera _targetCamera;

    Car _car;

    public CarSelector CarSelector
    {
        get
        {
            return _carSelector;
        }
    }

    public Transform CarTransform
    {
        get
        {
            return _carTransform;
        }
    }

    void Start()
    {
        _carSelector = new CarSelector();
        foreach (var item in _carItemCameras)
        {
            _carItemCamerasDict[item.Type] = item;
        }
    }

    void Update()
    {
        // A non-null target camera marks a pending switch, and setting it to null below consumes
        // the request. The stored copy keeps its TransformCar, so the next SetCamera can still
        // disable it through _lastTargetCamera.
        if(_targetCamera.Camera != null)
        {
            if (!_fadeCamera.IsFading)
            {
                foreach (var item in _carItemCamerasDict)
                {
                    item.Value.Camera.enabled = false;
                }
                _targetCamera.Camera.enabled = true;
                _targetCamera.Camera = null;
                _fadeCamera.FadeIn(_fadeSpeed);

                AlignCar(_targetCamera.Alignment);

                if (_lastTargetCamera.TransformCar != null)
                {
                    _lastTargetCamera.TransformCar.enabled = false;
                }

                if (_targetCamera.TransformCar != null)
                {
                    _targetCamera.TransformCar.enabled = true;
                }
            }
        }
    }

    /// <summary>
    /// Sets the car transform's z so that the base value equals the part's local z plus the offset.
    /// For example, a front wheel at z 1.3 gives zDelta -0.3. The rear wheel and the wing share the
    /// base -1.775. Nothing moves until ShowCar has cached a Car.
    /// </summary>
    void AlignCar(AlignmentType alignType)
    {
        Vector3 carPos = _carTransform.localPosition;
        if (_car == null)
        {
            return;
        }

        float zDelta = 0;
        switch(alignType)
        {
            case AlignmentType.FrontWheel:
                float FRONT_WHEEL_BASE_Z = 1f;
                Vector3 FrontWheelPos = _car.GetFrontWheel().localPosition;
                zDelta = FRONT_WHEEL_BASE_Z - FrontWheelPos.z;
                break;
            case AlignmentType.RearWheel:
                float REAR_WHEEL_BASE_Z = -1.775f;
                Vector3 rearWheelPos = _car.GetRearWheel().localPosition;
                zDelta = REAR_WHEEL_BASE_Z - rearWheelPos.z;
                break;
            case AlignmentType.Wing:
                float WING_BASE_Z = -1.775f;
                Vector3 rearWingPos = _car.GetWing().localPosition;
                zDelta = WING_BASE_Z - rearWingPos.z;
                break;
            default:
                zDelta = 1f - _car.GetFrontWheel().localPosition.z;
                break;

        }

        _carTransform.localPosition = new Vector3(carPos.x, carPos.y, zDelta);
    }

    public void SetCameraBlack()
    {
        _fadeCamera.TurnBalck();
    }

    /// <summary>
    /// Item types without a camera are ignored; the switch itself finishes in Update once the fade
    /// out ends.
    /// </summary>
    public void SetCamera(ItemType itemType)
    {
        if (!_carItemCamerasDict.ContainsKey(itemType))
            return;

        _lastTargetCamera = _targetCamera;
        _targetCamera = _carItemCamerasDict[itemType];
        _fadeCamera.FadeOut(_fadeSpeed);
    }

    /// <summary>
    /// An unknown model name falls back to the first profile.
    /// </summary>
    public GameObject ShowCar(string carId, int outfitIndex = -1)
    {
        int carIndex = _carSelector.GetCarIndex(carId);
        if (carIndex == -1)
        {
            return ShowCar(0, outfitIndex);
        }
        else
        {
            return ShowCar(carIndex, outfitIndex);
        }
    }

    /// <summary>
    /// AlignCar does nothing until this method has cached _car.
    /// </summary>
    public GameObject ShowCar(int carIndex, int outfitIndex = -1)
    {
        _carObject = _carSelector.ShowCar(carIndex, outfitIndex);
        _carObject.transform.SetParent(_carTransform, false);
        _car = _carObject.GetComponent<Car>();

        return _carObject;
    }
}
