/*
 * Keeps a car's part selections as change-tracked strings and pushes only the changed ones to the
 * CarModelRenderer on the same GameObject. Setting a property only records the value. Nothing
 * reaches the renderer until Refresh runs the task of each field that changed since the last
 * Refresh. Most parts load a renderer config through CarDataLoader and apply each entry with
 * Setup, while the license number and boost go straight to renderer members. Init runs in Awake,
 * so the properties and Refresh work only after Awake.
 */
using UnityEngine;
using System.Collections.Generic;

public class CarModel : MonoBehaviour
{
    /// <summary>
    /// Each field starts with a null value and no pending change, and its task runs on the next
    /// Refresh after the value changes.
    /// </summary>
    DirtyField<string> _body;
    DirtyField<string> _paint;
    DirtyField<string> _decal;
    DirtyField<string> _sticker;
    DirtyField<string> _glass;
    DirtyField<string> _headLight;
    DirtyField<string> _tailLight;
    DirtyField<string> _wheel;
    DirtyField<string> _caliper;
    DirtyField<string> _wing;
    DirtyField<string> _ledPattern;
    DirtyField<string> _ledColor;
    DirtyField<string> _licensePlate;
    DirtyField<string> _licenseNumber;
    DirtyField<string> _speedometer;
    DirtyField<string> _tachometer;
    DirtyField<string> _boost;

    /// <summary>
    /// Fetched in Init from the same GameObject; every task and CreationFlag go through it.
    /// </summary>
    CarModelRenderer _renderer;

    /// <summary>
    /// Like every part property below, the setter marks the field dirty only when the new string
    /// differs from the stored one; the renderer is updated later by Refresh.
    /// </summary>
    public string Body
    {
        set
        {
            _body.Value = value;
        }

        get
        {
            return _body.Value;
        }
    }

    public string Paint
    {
        set
        {
            _paint.Value = value;
        }

        get
        {
            return _paint.Value;
        }
    }

    public string Decal
    {
        set
        {
            _decal.Value = value;
        }

        get
        {
            return _decal.Value;
        }
    }

    public string Sticker
    {
        set
        {
            _sticker.Value = value;
        }

        get
        {
            return _sticker.Value;
        }
    }

    public string Glass
    {
        set
        {
            _glass.Value = value;
        }

        get
        {
            return _glass.Value;
        }
    }

    public string HeadLight
    {
        set
        {
            _headLight.Value = value;
        }

        get
        {
            return _headLight.Value;
        }
    }

    public string TailLight
    {
        set
        {
            _tailLight.Value = value;
        }

        get
        {
            return _tailLight.Value;
        }
    }

    public string Wheel
    {
        set
        {
            _wheel.Value = value;
        }

        get
        {
            return _wheel.Value;
        }
    }

    public string Caliper
    {
        set
        {
            _caliper.Value = value;
        }

        get
        {
            return _caliper.Value;
        }
    }

    public string Wing
    {
        set
        {
            _wing.Value = value;
        }

        get
        {
            return _wing.Value;
        }
    }

    public string LEDPattern
    {
        set
        {
            _ledPattern.Value = value;
        }

        get
        {
            return _ledPattern.Value;
        }
    }

    public string LEDColor
    {
        set
        {
            _ledColor.Value = value;
        }

        get
        {
            return _ledColor.Value;
        }
    }

    public string LicensePlate
    {
        set
        {
            _licensePlate.Value = value;
        }

        get
        {
            return _licensePlate.Value;
        }
    }

    public string LicenseNumber
    {
        set
        {
            _licenseNumber.Value = value;
        }

        get
        {
            return _licenseNumber.Value;
        }
    }

    public string Speedometer
    {
        set
        {
            _speedometer.Value = value;
        }

        get
        {
            return _speedometer.Value;
        }
    }

    public string Tachometer
    {
        set
        {
            _tachometer.Value = value;
        }

        get
        {
            return _tachometer.Value;
        }
    }

    public string Boost
    {
        set
        {
            _boost.Value = value;
        }

        get
        {
            return _boost.Value;
        }
    }

    /// <summary>
    /// Unlike the part properties, this is passed to the renderer at once rather than held until
    /// Refresh.
    /// </summary>
    public CarCreationFlag CreationFlag
    {
        set
        {
            _renderer.CreationFlag = value;
        }
        get
        {
            return _renderer.CreationFlag;
        }
    }

    /// <summary>
    /// Binds each field to the task that applies it. Paint alone uses the config load that passes
    /// false, LicenseNumber sets the renderer's number directly, Boost goes to the renderer's
    /// LoadBoost, and every other part uses the config load that passes true.
    /// </summary>
    void Init()
    {
        _renderer = gameObject.GetComponent<CarModelRenderer>();

        DirtyField<string>.Task updateRenderer = new DirtyField<string>.Task(UpdateRenderer);
        DirtyField<string>.Task updateRendererAndUnload = new DirtyField<string>.Task(UpdateRendererAndUnload);
        DirtyField<string>.Task loadBoost = new DirtyField<string>.Task(LoadBoost);
        DirtyField<string>.Task updateLicensePlateRenderer = new DirtyField<string>.Task(UpdateLicensePlateRenderer);

        _body = new DirtyField<string>(updateRendererAndUnload);
        _paint = new DirtyField<string>(updateRenderer);
        _decal = new DirtyField<string>(updateRendererAndUnload);
        _sticker = new DirtyField<string>(updateRendererAndUnload);
        _glass = new DirtyField<string>(updateRendererAndUnload);
        _headLight = new DirtyField<string>(updateRendererAndUnload);
        _tailLight = new DirtyField<string>(updateRendererAndUnload);
        _wheel = new DirtyField<string>(updateRendererAndUnload);
        _caliper = new DirtyField<string>(updateRendererAndUnload);
        _wing = new DirtyField<string>(updateRendererAndUnload);
        _ledPattern = new DirtyField<string>(updateRendererAndUnload);
        _ledColor = new DirtyField<string>(updateRendererAndUnload);
        _licenseNumber = new DirtyField<string>(updateLicensePlateRenderer);
        _licensePlate = new DirtyField<string>(updateRendererAndUnload);
        _speedometer = new DirtyField<string>(updateRendererAndUnload);
        _tachometer = new DirtyField<string>(updateRendererAndUnload);
        _boost = new DirtyField<string>(loadBoost);
    }

    void Awake()
    {
        Init();
    }

    void OnDestroy()
    {
        _body = null;
        _paint = null;
        _decal = null;
        _glass = null;
        _headLight = null;
        _tailLight = null;
        _wheel = null;
        _caliper = null;
        _wing = null;
        _ledPattern = null;
        _ledColor = null;
        _licensePlate = null;
        _licenseNumber = null;
        _speedometer = null;
        _tachometer = null;
        _boost = null;
        _renderer = null;
    }

    /// <summary>
    /// Runs the task of each changed field, in this fixed order, with the field's current value,
    /// then clears its dirty flag. Unchanged fields are skipped, so two calls in a row do the work
    /// once.
    /// </summary>
    public void Refresh()
    {
        _body.Update();
        _paint.Update();
        _decal.Update();
        _sticker.Update();
        _glass.Update();
        _headLight.Update();
        _tailLight.Update();
        _wheel.Update();
        _caliper.Update();
        _wing.Update();
        _ledPattern.Update();
        _ledColor.Update();
        _licenseNumber.Update();
        _licensePlate.Update();
        _speedometer.Update();
        _tachometer.Update();
        _boost.Update();
    }

    /// <summary>
    /// Sets every part to an empty string. Right after Awake the stored values are null, so each
    /// field becomes dirty. On the next Refresh the config-based tasks skip the empty ID, while
    /// LoadBoost and the license number still hand the empty string to the renderer.
    /// </summary>
    public void Reset()
    {
        string str = string.Empty;
        Boost = str;
        Tachometer = str;
        Speedometer = str;
        LicensePlate = str;
        LicenseNumber = str;
        LEDColor = str;
        LEDPattern = str;
        Wing = str;
        Caliper = str;
        Wheel = str;
        TailLight = str;
        HeadLight = str;
        Glass = str;
        Sticker = str;
        Decal = str;
        Paint = str;
        Body = str;
    }

    /// <summary>
    /// Loads the config map for the ID with false as the second argument and applies each entry to
    /// the renderer by its setup command type; an empty ID or a null map does nothing.
    /// </summary>
    void UpdateRenderer(string dataID)
    {
        if (!string.IsNullOrEmpty(dataID))
        {
            Dictionary<CarModelRenderer.CarSetupCmdType, CarModelRendererConfig> configs = CarDataLoader.LoadConfig(dataID, false);
            if (configs != null)
            {
                foreach (KeyValuePair<CarModelRenderer.CarSetupCmdType, CarModelRendererConfig> kv in configs)
                {
                    _renderer.Setup(kv.Key, kv.Value.Model, kv.Value.Data, kv.Value.Mat);
                }
            }
        }
    }

    /// <summary>
    /// Same as UpdateRenderer, except the config is loaded with true as the second argument.
    /// </summary>
    void UpdateRendererAndUnload(string dataID)
    {
        if (!string.IsNullOrEmpty(dataID))
        {
            Dictionary<CarModelRenderer.CarSetupCmdType, CarModelRendererConfig> configs = CarDataLoader.LoadConfig(dataID, true);
            if (configs != null)
            {
                foreach (KeyValuePair<CarModelRenderer.CarSetupCmdType, CarModelRendererConfig> kv in configs)
                {
                    _renderer.Setup(kv.Key, kv.Value.Model,
                                    kv.Value.Data, kv.Value.Mat);
                }
            }
        }
    }

    /// <summary>
    /// Passes the ID to the renderer unchanged, even when it is empty.
    /// </summary>
    void LoadBoost(string dataID)
    {
        _renderer.LoadBoost(dataID);
    }

    /// <summary>
    /// Sets the number text on the renderer directly; no config is loaded.
    /// </summary>
    void UpdateLicensePlateRenderer(string dataID)
    {
        _renderer.LicenseNumber = dataID;
    }
}
