/*
 * A singleton that keeps one cached car GameObject, which it can reparent, hide, show or destroy.
 * It also builds show and ghost cars from the Show prefab with a given profile and outfit.
 */
using UnityEngine;

public class CarMgr : MonoSingleton<CarMgr>
{
	private GameObject _cachedCar;

	/// <summary>
	/// 记录当前车
	/// </summary>
	public void CacheCar(GameObject car) {
		_cachedCar = car;
	}

	/// <summary>
	/// 车模型最后设定了父节点
	/// </summary>
	public void LateSetParent(Transform trans = null) {
		if (_cachedCar) {
			Transform t = _cachedCar.transform;
			// The bool cast uses Unity's object test, so a null or destroyed transform falls back
			// to the manager's own transform. The car keeps its world position, and only its local
			// rotation is zeroed.
			Transform parent = (bool)trans ? trans : transform;
			t.SetParent(parent, true);
			t.localRotation = Quaternion.Euler(Vector3.zero);
		}
	}

	/// <summary>
	/// 缓存车的隐藏
	/// </summary>
	public void HideCacheCar() {
		if (_cachedCar) {
			_cachedCar.SetActive(false);
		}
	}

	/// <summary>
	/// 缓存车取出并显示
	/// </summary>
	public GameObject PopCachedCar() {
		// The car is shown but stays cached, so later calls still act on it.
		if (_cachedCar) {
			_cachedCar.SetActive(true);
		}
		return _cachedCar;
	}

	/// <summary>
	/// 清空记录的车
	/// </summary>
	public void ClearCachedCar() {
		if (_cachedCar) {
			DestroyImmediate(_cachedCar);
		}
        _cachedCar = null;
    }

    public GameObject CreateShowCar(CarProfile profile, int outfitIndex = -1) {
        var clone = CarDataLoader.LoadCar(CarType.Show);
        var car = GameObject.Instantiate(clone);
        var car_script = car.GetComponent<Car>();
        car_script.CarModel.CreationFlag = CarCreationFlag.EnableLED;
        // Dressed with the given outfit, or the profile's current outfit by default.
        car_script.SetCar(profile, outfitIndex);
        return car;
    }

    public GameObject CreateGhostCar(CarProfile profile, int outfitIndex = -1) {
        var clone = CarDataLoader.LoadCar(CarType.Show);
        var car = GameObject.Instantiate(clone);
        var car_script = car.GetComponent<Car>();
        car_script.CarModel.CreationFlag = CarCreationFlag.GhostCar;
        car_script.SetCar(profile, outfitIndex);
        // The ghost look is applied after SetCar, once the model has been dressed.
        car_script.CarModelRenderer.SetGhostCar();
        return car;
    }

    public void DestoryCar(GameObject car) {
        Destroy(car);
    }
}
