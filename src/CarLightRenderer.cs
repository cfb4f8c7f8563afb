/*
 * Projects a car's light pattern from a loaded prefab, creating projector and light instances
 * under the given object or under each of its children. Every instance draws with one material
 * copy owned by this renderer. SetShaderValue and SetColor change that material and the lights,
 * and SetEnabled switches every tracked projector and light together. The renderer also listens
 * for the named control events, whose first bool turns it on or off. Clear stops listening and
 * frees the material.
 */
using System.Collections.Generic;
using UnityEngine;

public class CarLightRenderer : CarBaseRenderer, IEventListener
{
    public const string LEDForEdit = "CarLED.prefab";
    public const string HeadLightForEdit = "CarHeadLight.prefab";

    public const string LED = "CarLED.prefab";
    public const string HeadLight = "CarHeadLight.prefab";

    private UnityEngine.Material _material;
    /// <summary>
    /// The projectors and lights that SetEnabled switches. In fast mode the per-child projectors
    /// are left out, so only the single averaged projector is switched.
    /// </summary>
    private List<IProjector> _projectors;
    private List<UnityEngine.Light> _lights;

    private UnityEngine.Vector4 _luminanceFactor = new UnityEngine.Vector4(0.2126f, 0.7152f, 0.0722f, 0.0f);

    private const string _prop_LightTexture = "_LightMap";
    /// <summary>
    /// Upper bound for the brightest colour channel written by SetColor.
    /// </summary>
    private const float _constLuminance = 2.0f;

    private string[] _controlEvent;
    /// <summary>
    /// Starts true to match freshly created instances, so a first SetEnabled(true) does nothing.
    /// </summary>
    private bool _enabled = true;

    public CarLightRenderer(UnityEngine.GameObject obj, string lightType, bool fastMode, params string[] controlEvent)
      : base(obj)
    {
        //convert Prefab to localSpace object
        _projectors = new List<IProjector>();
        _lights = new List<UnityEngine.Light>();
        UnityEngine.GameObject prefab = AssetLoader.Load<UnityEngine.GameObject>("Vehicle", lightType);
        // The prefab's material is swapped for this renderer's copy while instances are made, so
        // each copy draws with _material. It is restored at the end so the shared prefab asset
        // never keeps this car's material.
        IProjector iprojector = prefab.GetComponent<IProjector>();
        UnityEngine.Material defaultMaterial = iprojector.Material;
        _material = new UnityEngine.Material(defaultMaterial);
        iprojector.Material = _material;

        UnityEngine.Transform fakeTrans = obj.transform;
        UnityEngine.GameObject instance = null;
        UnityEngine.Light light = null;
        int childCount = fakeTrans.childCount;
        // Three layouts are possible. With no children, one instance sits on obj itself. Fast mode
        // builds one averaged projector for all children. Otherwise each child gets its own
        // instance.
        if(childCount == 0)
        {
            instance = CreateLightInstance(prefab, fakeTrans);
            _projectors.Add(instance.GetComponent<IProjector>());

            light = instance.GetComponent<UnityEngine.Light>();
            if (light != null)
            {
                _lights.Add(light);
            }
        }
        else
        if (fastMode)
        {
            CreateFastProjector(prefab, fakeTrans);
            // One projector stands in for all children, so exposure is multiplied by their count:
            // with 3 children, an exposure of 1.5 becomes 4.5.
            _material.SetFloat("_ExposureCoef", _material.GetFloat("_ExposureCoef") * childCount);
        }
        else
        {
            for (int a = 0; a < childCount; a++)
            {
                instance = CreateLightInstance(prefab, fakeTrans.GetChild(a));
                _projectors.Add(instance.GetComponent<IProjector>());

                light = instance.GetComponent<UnityEngine.Light>();
                if (light != null)
                {
                    _lights.Add(light);
                }
            }
        }

        iprojector.Material = defaultMaterial;

        _controlEvent = controlEvent;
        AddEvent();
    }

    /// <summary>
    /// Reads the first event value as the on/off state and always reports the event as handled.
    /// </summary>
    public bool HandleEvent(IEvent evt)
    {
        SetEnabled(evt.GetData<bool>(0));
        return true;
    }

    public void SetShaderValue(System.Collections.Generic.Dictionary<string, ShaderValue> data)
    {
        SetShaderValue(ref _material, data);
        // Lights show only when the material has a _LightMap texture after the update. Without one
        // they are turned off.
        SetEnabled(_material.GetTexture(_prop_LightTexture) != null);
    }

    public void SetEnabled(bool enabled)
    {
        // Skips both loops when the state is unchanged.
        if (enabled == _enabled) return;
        _enabled = enabled;

        foreach (IProjector projector in _projectors)
        {
            projector.enabled = enabled;
        }

        foreach (UnityEngine.Light light in _lights)
        {
            light.enabled = enabled;
        }
    }

    public void SetLightColor(UnityEngine.Light light, UnityEngine.Color color, float intensity)
    {
        light.color = color;
        light.intensity = intensity;
    }

    public void SetColor(string key, UnityEngine.Color color)
    {
        // Scales the colour so its brightest channel is at most 2, keeping the hue. Example: (4,
        // 2, 1) becomes (2, 1, 0.5) in the material, and the lights get that divided by its max of
        // 2, which is (1, 0.5, 0.25) at intensity 2. (0.5, 0.2, 0.1) passes unchanged at intensity
        // 1. Black gives 2/0 = infinity, so the multiplier stays 1.
        float maxValue = UnityEngine.Mathf.Max(color.r, color.g, color.b);
        color *= UnityEngine.Mathf.Min(1.0f, _constLuminance / maxValue);

        _material.SetColor(key, color);

        maxValue = UnityEngine.Mathf.Max(color.r, color.g, color.b);

        float intensity = 1f;
        if(maxValue > 1f)
        {
            color /= maxValue;
            intensity = maxValue;
        }

        foreach (UnityEngine.Light light in _lights)
        {
            SetLightColor(light, color, intensity);
        }
    }


    public void Clear()
    {
        ClearEvent();

        if (_material)
        {
            // Only the material copy is destroyed here. The projector and light objects stay in
            // the scene.
            UnityEngine.MonoBehaviour.Destroy(_material);
        }
        _material = null;
    }

    public static UnityEngine.GameObject CreateLightInstance(UnityEngine.GameObject asset, UnityEngine.Transform parent)
    {
        // Assigning parent keeps the world pose, so the local pose is then reset to put the
        // instance exactly on the parent's pivot at unit scale.
        UnityEngine.GameObject instance = UnityEngine.MonoBehaviour.Instantiate<UnityEngine.GameObject>(asset);
        UnityEngine.Transform trans = instance.transform;
        trans.parent = parent;
        trans.localPosition = UnityEngine.Vector3.zero;
        trans.localRotation = UnityEngine.Quaternion.identity;
        trans.localScale = UnityEngine.Vector3.one;
        return instance;
    }


    private void AddEvent()
    {
        if (_controlEvent != null)
        {
            foreach (string controlEventName in _controlEvent)
            {
                // Passes this listener and each control event name to EventMgr.Get. ClearEvent
                // passes the same pairs to EventMgr.DontGet, so both use the names given at
                // construction.
                EventMgr.Get(this, controlEventName);
            }
        }
    }

    private void ClearEvent()
    {
        if (_controlEvent != null)
        {
            foreach (string controlEventName in _controlEvent)
            {
                EventMgr.DontGet(this, controlEventName);
            }
        }
    }

    private void CreateFastProjector(UnityEngine.GameObject prefab, UnityEngine.Transform trans)
    {
        int childCount = trans.childCount;
        UnityEngine.Vector3 leftOffset = UnityEngine.Vector3.zero;
        UnityEngine.Vector3 leftRotation = UnityEngine.Vector3.zero;
        {
            UnityEngine.Transform child;
            UnityEngine.GameObject inst = null;
            UnityEngine.Light light;
            // Each child still gets a tracked light, but its projector is switched off and left
            // untracked. Child positions and Euler angles are summed for the average.
            for (int a = 0; a < childCount; a++)
            {
                child = trans.GetChild(a);
                inst = CreateLightInstance(prefab, child);
                inst.GetComponent<IProjector>().enabled = false;
                light = inst.GetComponent<UnityEngine.Light>();
                if (light != null)
                {
                    _lights.Add(light);
                }
                leftOffset += child.localPosition;
                leftRotation += child.localRotation.eulerAngles;
            }
        }

        // The constructor calls this only when trans has children, so the count is never zero.
        // Example: two children at local x -0.5 and 0.5 give one Fast projector at x 0.
        leftOffset /= childCount;
        leftRotation /= childCount;

        UnityEngine.GameObject fastLeft = new UnityEngine.GameObject("Fast");
        UnityEngine.Transform fastTrans = fastLeft.transform;
        fastTrans.parent = trans;
        fastTrans.localPosition = leftOffset;
        fastTrans.localRotation = UnityEngine.Quaternion.Euler(leftRotation);

        UnityEngine.GameObject instance = CreateLightInstance(prefab, fastTrans);
        IProjector fastProjector = instance.GetComponent<IProjector>();
        _projectors.Add(fastProjector);

        // Turns off every MonoBehaviour on the fast instance and then turns the projector back on,
        // so its other scripts stay idle.
        UnityEngine.MonoBehaviour[] behaviours = instance.GetComponents<UnityEngine.MonoBehaviour>();
        foreach (UnityEngine.MonoBehaviour b in behaviours)
        {
            b.enabled = false;
        }

        fastProjector.enabled = true;
    }
}
