/*
 * Drives the four wheels of a car from one root object. Each child of the root becomes a
 * CarWheelRenderer, keyed by a type taken from the child's name. Caliper and disc materials are
 * taken as shared materials from one wheel, and a rim material copy is made in SetRimModel and
 * given to every wheel. Because of this, SetShaderValue on a part changes all wheels at once.
 * SetWheelTransform places one wheel per call, and its steering rotation is eased more at higher
 * speed. The spin blur methods have empty bodies.
 */
using System.Collections.Generic;

using UnityEngine;

public class CarWheelGroupRenderer : CarBaseRenderer
{
    // Four wheel type
    Dictionary<CarWheelRenderer.WheelType, CarWheelRenderer> _wheels;

    // Name of the rim object
    string _objName = string.Empty; 

    public string ObjectName { get { return _objName; } }

    Dictionary<CarWheelRenderer.WheelPart, Material> _materials = new Dictionary<CarWheelRenderer.WheelPart, Material>(); // マテリアル


    /// <summary>
    /// Each accessor throws KeyNotFoundException if no child of the root mapped to that wheel type.
    /// </summary>
    public CarWheelRenderer FL { get { return _wheels[CarWheelRenderer.WheelType.FL]; } }
    public CarWheelRenderer RL { get { return _wheels[CarWheelRenderer.WheelType.RL]; } }
    public CarWheelRenderer FR { get { return _wheels[CarWheelRenderer.WheelType.FR]; } }
    public CarWheelRenderer RR { get { return _wheels[CarWheelRenderer.WheelType.RR]; } }
    // spin blur template
    GameObject _spinBlurTemplate = null;

    public CarWheelGroupRenderer(GameObject root) : base(root)
    {  

        // Create wheel list
        _wheels = new Dictionary<CarWheelRenderer.WheelType, CarWheelRenderer>();
        GameObject wheelObj = null;
        CarWheelRenderer.WheelType type = CarWheelRenderer.WheelType.FL;

        // Make wheels
        int chCnt = _root.transform.childCount; // ホイールの数
        // A child with an unrecognized name maps to FL, so it collides with a real WheelFL child
        // and Add throws on the duplicate key.
        for (int i = 0; i < chCnt; ++i)
        {
            //ホイール　FR RR FL RL
            wheelObj = _root.transform.GetChild(i).gameObject;

            //ホイールの種類
            type = GetType(wheelObj.name);

            //両方保存
            _wheels.Add(type, new CarWheelRenderer(wheelObj, type));
        }

        //マテリアル
        _materials.Clear();
        // Uses the wheel from the last loop pass. Its child 1 and child 2 each hold the Renderer
        // on their first child. The root needs at least one child, or wheelObj is null here.
        _materials.Add(CarWheelRenderer.WheelPart.CALIPER, wheelObj.transform.GetChild(1).GetChild(0).GetComponent<Renderer>().sharedMaterial);
        _materials.Add(CarWheelRenderer.WheelPart.DISC, wheelObj.transform.GetChild(2).GetChild(0).GetComponent<Renderer>().sharedMaterial);
    }

    // リム交換
    public void SetRimModel(GameObject obj)
    {

        // True when a rim was set before, telling each wheel to remove its old rim before adding
        // the new one.
        bool b = ObjectName != string.Empty;

        //リムの名前を保存
        _objName = obj.name;

        // マテリアル保存
        RemoveRimMaterial();
        // The copy keeps colour changes from altering the prefab's own material, and the single
        // copy is shared by all four wheels.
        Material rimMat = new Material(obj.transform.GetComponent<Renderer>().sharedMaterial);
        _materials.Add(CarWheelRenderer.WheelPart.RIM, rimMat);

        foreach (KeyValuePair<CarWheelRenderer.WheelType, CarWheelRenderer> kvp in _wheels)
        { 
            Transform rim = kvp.Value.SetRimModel(obj, b);
            kvp.Value.SetRimMaterial(ref rimMat);
        }
    }

    // シェーダー（ホイールの色）変更
    public void SetShaderValue(CarWheelRenderer.WheelPart key, Dictionary<string, ShaderValue> data)
    {

        // ホイール部位取得
        Material mat = null;
        if (_materials.TryGetValue(key, out mat))
        {
            SetShaderValue(ref mat, data);
        }
        else
        {
            // Lod1では_material[WheelPart.RIM]が存在しないため、これが実行されるが問題はない。
        }
    }

    // DISCバーン
    public void SetDiscBurnVisible(bool isOn)
    {
        // Writes 1 or 0 to the disc's shared material; DISC is always present because the
        // constructor adds it.
        _materials[CarWheelRenderer.WheelPart.DISC].SetFloat("EmissionColor", (isOn ? 1 : 0));
    }

    public void SetWheelTransform(CarWheelRenderer.WheelType type, Vector3 worldPosition, Quaternion steerRotation, Quaternion worldRotation, float speed)
    {

        // The rate falls as speed rises: at speed 0 it is 1, at 100 it is 1 - 0.25 = 0.75, and
        // from 200 up it is clamped to 0.5. A negative speed gives 1.
        float speedRate = 1 - Mathf.Clamp((float)speed * 0.0025f, 0, 0.5f);

        CarWheelRenderer wheel = _wheels[type];
        wheel.Root.transform.position = worldPosition;
        // Each call moves the current rotation part way toward the steering target, so at high
        // speed only half the gap closes per call and steering looks smoother.
        wheel.Root.transform.rotation = Quaternion.Lerp(wheel.Root.transform.rotation, steerRotation, speedRate);
        // The value is assigned as Rotate's local rotation, so it is relative to the wheel root's
        // steered rotation.
        wheel.Rotate.transform.localRotation = worldRotation;
    }

    public void InitSpinBlur(GameObject prefab)
    {
    }

    public void UpdateSpinBlur(CarWheelRenderer.WheelType type, float RPM)
    {
    }

    public void ShowSpinBlur(bool enabled)
    {
    }

    private CarWheelRenderer.WheelType GetType(string name)
    {

        CarWheelRenderer.WheelType ret = CarWheelRenderer.WheelType.FL;

        // Names must match exactly; any other name falls through to the FL default.
        switch (name)
        {
            case "WheelRR":
                ret = CarWheelRenderer.WheelType.RR;
                break;

            case "WheelFR":
                ret = CarWheelRenderer.WheelType.FR;
                break;

            case "WheelFL":
                ret = CarWheelRenderer.WheelType.FL;
                break;

            case "WheelRL":
                ret = CarWheelRenderer.WheelType.RL;
                break;

            default:

                break;
        }

        return ret;
    }

    // Lod1では_material[WheelPart.RIM]が存在しない。
    private void RemoveRimMaterial()
    {
        // Remove on a missing key returns false without throwing, so this is harmless before the
        // first rim is set.
        _materials.Remove(CarWheelRenderer.WheelPart.RIM);
    }
}
