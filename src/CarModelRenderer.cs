/*
 * Assembles a car under this object and applies customization commands to it. Setup with BODY must
 * come first. It copies the body prefab, replaces any previous car, and creates the body, wing,
 * license, wheel, sticker and LED renderers from named children. Every other Setup command then
 * drives those renderers. Creation flags decide which optional parts are set up, such as the
 * reflection probe and LED lighting. Runtime calls such as Boost, Brake and SetWheelTransform pass
 * driving state on to the sub-renderers and boost nodes.
 */
using System.Collections.Generic;
using UnityEngine;

public class CarModelRenderer : MonoBehaviour
{
    /// <summary>
    /// Setup handles every value except MAX, which has no case and does nothing.
    /// </summary>
    public enum CarSetupCmdType
    {
        BODY,
        CARPAINT,
        GLASS,
        HEADLIGHT,
        HEADLIGHT_GLASS,
        TAILLIGHT,
        TAILLIGHT_GLASS,
        RIM,
        CALIPER,
        WING,
        LICENSE,
        DESIGN,
        STICKER,
        LED_PATTERN,
        LED_COLOR,
        MAX
    }

    private UnityEngine.GameObject _car;

    private CarBodyRenderer _body;
    private CarWingRenderer _wing;
    private CarWheelGroupRenderer _wheelGroup;
    private CarLicenseRenderer _license;
    private CarLightRenderer _headLight;
    private CarLightRenderer _led;
    private CarStickerRenderer _sticker;
    private UnityEngine.Transform _stickerTrans;

    private float _reflectionRefreshFrameRate = 15.0f;
    private UnityEngine.ParticleSystem _boostScreenEffect;
    private UnityEngine.ParticleSystem _aeroEffect;
    private UnityEngine.ReflectionProbe _reflection;
    private BoostNode[] _boostNodes;
    [SerializeField] private DynamicShadowProjector.DrawTargetObject _fakeShadow;

    private bool _lastBoostState = false;

    /// <summary>
    /// Characters written onto the plate by the LICENSE command.
    /// </summary>
    private string _licenseNumber = "000000";
    private CarCreationFlag _creationFlag = CarCreationFlag.Default;
    [UnityEngine.SerializeField]
    private bool _isNoPhysics = false;

    /// <summary>
    /// Wheel mesh radius at unit scale, used to rest the car on its tyres during BODY setup.
    /// </summary>
    private const float _wheelMeshRadius = 0.31651f;
    private const string _adaptiveReflectionAssetName = "AdaptiveReflectionProbe.prefab";
    private const string _spinBlurRendererAssetName = "SpinBlurRenderer.prefab";
    private const string _driverAssetName = "Drive.prefab";

    public CarBodyRenderer Body => _body;
    public CarWingRenderer Wing => _wing;
    public CarWheelGroupRenderer Wheels => _wheelGroup;

    public bool OnBoost { set { Boost(value); } }
    public CarCreationFlag CreationFlag { get { return _creationFlag; } set { _creationFlag = value; } }
    public string LicenseNumber { get { return _licenseNumber; } set { _licenseNumber = value; } }


    //MONO FUNCTIONS
    void Start()
    {
        enabled = false;
    }



    void OnDestroy()
    {
        // Stops any pending Invoke calls on this behaviour before the light renderers release
        // their materials and event registrations.
        CancelInvoke();

        if(_headLight != null)
        {
            _headLight.Clear();
        }
        if(_led != null)
        {
            _led.Clear();
        }
    }

    //PUBLIC FUNCTIONS
    public void Setup(CarSetupCmdType cmdType, UnityEngine.GameObject obj = null, System.Collections.Generic.Dictionary<string, ShaderValue> data = null, System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string, ShaderValue>> mat = null)
    {
        switch (cmdType)
        {
            case CarSetupCmdType.BODY:
                UnityEngine.GameObject car = SetBody(obj, data);
                UnityEngine.Transform transform = car.transform;
                UnityEngine.Vector3 position = transform.position;
                UnityEngine.Transform wheelTransform = _wheelGroup.FL.Root.transform;
                // Sets the car's world height to the scaled wheel radius minus the front-left
                // wheel's current world height. Example: scale 1 and a wheel centre at world y 0.1
                // give y = 0.31651 - 0.1 = 0.21651.
                position.y = _wheelMeshRadius * wheelTransform.localScale.y - wheelTransform.position.y;
                transform.position = position;

                // The shadow projector is pointed at the new car, and its texture renderer is
                // switched on.
                if (_fakeShadow)
                {
                    _fakeShadow.target = transform;
                    DynamicShadowProjector.ShadowTextureRenderer shadow = _fakeShadow.GetComponent<DynamicShadowProjector.ShadowTextureRenderer>();
                    shadow.enabled = true;
                }

                break;

            case CarSetupCmdType.CARPAINT:
                // Paint also goes to SaveConfig, so WING can reapply it through LoadConfig when a
                // later wing uses body colour.
                _body.SetBodyShaderValue(CarBodyRenderer.BodyType.EXTERIOR, data, "_CarFlakeMap", "_CarFlakeNormal");
                _body.SetBodyKeyword(CarBodyRenderer.BodyType.EXTERIOR, "_EnableDiffraction");
                _body.SaveConfig(data);

                if (_wing.UseBodyColor)
                {
                    _wing.SetShaderValue(data, true);
                }

                break;

            case CarSetupCmdType.DESIGN:
                _body.SetBodyShaderValue(CarBodyRenderer.BodyType.EXTERIOR, data);
                break;

            case CarSetupCmdType.GLASS:
                _body.SetBodyShaderValue(CarBodyRenderer.BodyType.GLASS, data);
                break;

            case CarSetupCmdType.HEADLIGHT:
                _body.SetBodyShaderValue(CarBodyRenderer.BodyType.HEADLIGHT, data);

                // The projected head lights take the body's head light colour, which SetColor
                // limits and splits into light colour and intensity.
                if(_headLight != null)
                    _headLight.SetColor("_LightColorMult", _body.CarHeadLightColor);
                break;

            case CarSetupCmdType.HEADLIGHT_GLASS:
                _body.SetBodyShaderValue(CarBodyRenderer.BodyType.HEADLIGHT_GLASS, data);
                break;

            case CarSetupCmdType.TAILLIGHT:
                _body.SetBodyShaderValue(CarBodyRenderer.BodyType.TAILIGHT, data);
                break;

            case CarSetupCmdType.TAILLIGHT_GLASS:
                _body.SetBodyShaderValue(CarBodyRenderer.BodyType.TAILIGHT_GLASS, data);
                break;

            case CarSetupCmdType.CALIPER:
                _wheelGroup.SetShaderValue(CarWheelRenderer.WheelPart.CALIPER, data);
                break;

            case CarSetupCmdType.RIM:
                // A new rim model is loaded only for a different object name. A null obj just
                // reapplies the rim shader values.
                if (obj != null && obj.name != _wheelGroup.ObjectName)
                {
                    _wheelGroup.SetRimModel(obj);
                }
                _wheelGroup.SetShaderValue(CarWheelRenderer.WheelPart.RIM, data);

                if (HasFlag(CarCreationFlag.EnableSpinBlur))
                {
                    InitSpinBlur();
                }

                break;

            case CarSetupCmdType.WING:
                _wing.SetModel(obj);
                // An empty wing name means no custom wing. The body's default wing is then shown,
                // and no reflection or wing shader values are set.
                bool hasWing = _wing.ObjectName != string.Empty;
                if (hasWing)
                {
                    SetReflection(_wing.Object);
                    _wing.SetShaderValue(data, false);
                }

                _body.ShowDefaultWing(!hasWing);
                if (_wing.UseBodyColor)
                {
                    // Reapplies the paint saved by the last CARPAINT, so the wing matches the
                    // body.
                    _wing.SetShaderValue(_body.LoadConfig(), true);
                }

                if (hasWing)
                {
                    _wing.SetKeyword("_EnableDiffraction");
                }
                break;

            case CarSetupCmdType.LICENSE:
                // The index is set first because SetShaderValue builds the plate and Build reads
                // it. Once built, a new number does not show until a BODY setup creates a fresh
                // license renderer.
                _license.SetIndex(_licenseNumber);
                _license.SetShaderValue(mat);

                break;

            case CarSetupCmdType.LED_PATTERN:
                // Setting shader values turns the LEDs on only if a _LightMap texture is set.
                // Without the EnableLED flag they are switched off again.
                if(_led != null)
                    _led.SetShaderValue(data);

                if (!HasFlag(CarCreationFlag.EnableLED) && _led != null)
                {
                    _led.SetEnabled(false);
                }
                break;

            case CarSetupCmdType.LED_COLOR:
                if (_led != null)
                    _led.SetShaderValue(data);

                if (!HasFlag(CarCreationFlag.EnableLED) && _led != null)
                {
                    _led.SetEnabled(false);
                }

                break;

            case CarSetupCmdType.STICKER:
                // Cars without a sticker child have no sticker renderer, so this command is
                // skipped for them.
                if (_sticker != null)
                {
                    _sticker.SetShaderValue(mat);
                }
                break;
        }
    }

    public void Boost(bool active)
    {
        // With no boost nodes collected there is nothing to do. Each node is started or stopped
        // only when its state differs from the request.
        if (_boostNodes == null) return;

        foreach (BoostNode boost in _boostNodes)
        {
            if (active && !boost.IsPlaying)
            {
                boost.Play();
            }
            else if (!active && boost.IsPlaying)
            {
                boost.Stop();
            }
        }
    }

    public void LoadBoost(string dataID)
    {
        if (!HasFlag(CarCreationFlag.EnableBoostEffect)) return;

        BoostConfig bc = AssetLoader.Load<BoostConfig>("Vehicle", dataID, ".asset");
        if (bc == null) return;

        if (_boostNodes == null) return;
    }

    public void GetBoost(UnityEngine.GameObject root)
    {
        _boostNodes = root.GetComponentsInChildren<BoostNode>();
    }

    public void Brake(bool active)
    {
        _body.SetTailLightEmissionVisble(active);
    }

    public void SetWheelTransform(CarWheelRenderer.WheelType type, UnityEngine.Vector3 worldPosition, UnityEngine.Quaternion steerRotation, UnityEngine.Quaternion worldRotation, float speed)
    {
        _wheelGroup.SetWheelTransform(type, worldPosition, steerRotation, worldRotation, speed);
    }

    public void PlayBackFire(float scale)
    {
        // Relies on the nodes collected by GetBoost during BODY setup.
        foreach (BoostNode boost in _boostNodes)
        {
            boost.PlayBackFire(scale);
        }
    }

    public void UpdateSpinBlur(CarWheelRenderer.WheelType type, float RPM)
    {
    }

    public void SetGhostCar()
    {
    }

    //PRIVATE FUNCTIONS
    private UnityEngine.GameObject SetBody(UnityEngine.GameObject obj, System.Collections.Generic.Dictionary<string, ShaderValue> data)
    {
        // Detaching first removes the old car from this hierarchy right away, because Destroy only
        // takes effect at the end of the frame. Otherwise the child searches below could still
        // find its components.
        if (_car)
        {
            _car.transform.parent = null;
            UnityEngine.MonoBehaviour.Destroy(_car);
        }

        UnityEngine.GameObject car = UnityEngine.MonoBehaviour.Instantiate(obj);
        UnityEngine.Transform carTransform = car.transform;
        // Keeps the prefab's name instead of the "(Clone)" suffix that Instantiate adds.
        car.name = obj.name;
        carTransform.parent = transform;
        carTransform.localPosition = UnityEngine.Vector3.zero;
        carTransform.localRotation = UnityEngine.Quaternion.identity;
        carTransform.localScale = UnityEngine.Vector3.one;

        if(_headLight != null)
        {
            _headLight.Clear();
        }
        if(_led != null)
        {
            _led.Clear();
            _led = null;
        }

        _car = car;
        // The prefab must have children named body, wing, license and tire, plus effect/boost.
        // Find returns null for a missing one, and the .gameObject access then throws.
        _body = new CarBodyRenderer(carTransform.Find("body").gameObject);
        _wing = new CarWingRenderer(carTransform.Find("wing").gameObject);
        _license = new CarLicenseRenderer(carTransform.Find("license").gameObject);
        _wheelGroup = new CarWheelGroupRenderer(carTransform.Find("tire").gameObject);

        if (_sticker != null)
        {
            _sticker.Clear();
            _sticker = null;
        }
        // A sticker child is optional. Its renderer receives the body renderers named exterior_b
        // and glass_b.
        _stickerTrans = carTransform.Find("sticker");
        if(_stickerTrans)
            _sticker = new CarStickerRenderer(_stickerTrans.gameObject, _body.GetRenderers("exterior_b", "glass_b"));

        // The LED renderer is optional and rebuilt for each car; the previous one was cleared
        // above.
        UnityEngine.Transform ledTrans = carTransform.Find("led");
        bool enableDriver = HasFlag(CarCreationFlag.EnableDriver);
        if (ledTrans)
            _led = new CarLightRenderer(ledTrans.gameObject, enableDriver ? CarLightRenderer.LED : CarLightRenderer.LED, false);

        // boost
        GetBoost(car.transform.Find("effect/boost").gameObject);

        // Texture values are collected for SetLightTextureCache, and other values go straight to
        // the exterior. The array has one slot per entry: with 5 entries of which 2 are textures,
        // slots 0 and 1 are filled and slots 2 to 4 stay null.
        UnityEngine.Texture[] defautBodyTexture = new UnityEngine.Texture[data.Count];
        int defaultBodyTexCnt = 0;
        TextureShaderValue tempTextureShaderValue = null;
        foreach (System.Collections.Generic.KeyValuePair<string, ShaderValue> customData in data)
        {
            if (customData.Value is TextureShaderValue)
            {
                tempTextureShaderValue = (TextureShaderValue)customData.Value;
                defautBodyTexture[defaultBodyTexCnt] = tempTextureShaderValue.Texture;
                defaultBodyTexCnt++;
            }
            else
            {
                _body.SetBodyShaderValue(CarBodyRenderer.BodyType.EXTERIOR, customData.Key, customData.Value);
            }
        }

        _body.SetLightTextureCache(defautBodyTexture);

        // A leftover probe under this object is destroyed immediately, before InitReflection may
        // add a fresh one under the new car.
        _reflection = base.gameObject.GetComponentInChildren<UnityEngine.ReflectionProbe>();
        if (_reflection != null)
        {
            UnityEngine.GameObject.DestroyImmediate(_reflection.gameObject);
            _reflection = null;
        }

        if (HasFlag(CarCreationFlag.EnableReflection))
        {
            InitReflection();
        }

        return car;
    }

    private void SetBody(CarBodyRenderer.BodyType type, System.Collections.Generic.Dictionary<string, ShaderValue> data)
    {
        _body.SetBodyShaderValue(type, data);
    }

    bool HasFlag(CarCreationFlag flag)
    {
        // True when any bit of flag is set, so a combined flag matches if either part is on.
        return (_creationFlag & flag) != 0;
    }

    private void InitReflection()
    {
        UnityEngine.GameObject refAsset = AssetLoader.Load<UnityEngine.GameObject>("Vehicle", _adaptiveReflectionAssetName);
        UnityEngine.Transform transform = refAsset.transform;
        // Instantiate with a parent treats the position argument as world space, so the asset's
        // local position is applied again as a local offset from the car.
        UnityEngine.GameObject reflectionObject = UnityEngine.Object.Instantiate(refAsset, transform.localPosition, UnityEngine.Quaternion.identity, _car.transform);
        reflectionObject.transform.localPosition = transform.localPosition;
        _reflection = reflectionObject.GetComponent<UnityEngine.ReflectionProbe>();

        // Points every mesh renderer under this object, car included, at the new probe.
        SetReflection(gameObject);
    }

    private void SetReflection(UnityEngine.GameObject obj)
    {
        // Without a probe this does nothing, so the WING call has no effect when reflection is
        // off.
        if (_reflection == null) return;

        //set GameObject's renderers reflectionProbe to custom
        UnityEngine.MeshRenderer[] renderers = obj.GetComponentsInChildren<UnityEngine.MeshRenderer>();
        foreach (UnityEngine.MeshRenderer renderer in renderers)
        {
            // Simple usage with an anchor makes each renderer take one probe chosen at the
            // anchor's position instead of blending several.
            renderer.reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Simple;
            renderer.probeAnchor = _reflection.transform;
        }
    }

    void InitSpinBlur()
    {
    }

    void UpdateReflection()
    {
        // A destroyed probe compares equal to null under Unity's equality. The renderers then
        // return to default probe blending, and the repeat stops.
        if (!_reflection)
        {
            RemoveReflection();
            return;
        }
        if (!_reflection.enabled) return;

        _reflection.RenderProbe();
    }

    void RemoveReflection()
    {
        _reflection = null;

        CancelInvoke("UpdateReflection");

        // Undoes SetReflection for every mesh renderer under this object.
        UnityEngine.MeshRenderer[] renderers = gameObject.GetComponentsInChildren<UnityEngine.MeshRenderer>();
        foreach (UnityEngine.MeshRenderer renderer in renderers)
        {
            renderer.reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.BlendProbes;
            renderer.probeAnchor = null;
        }
    }
}
