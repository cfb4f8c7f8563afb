/*
 * Wraps a car GameObject so callers can read and set its customization parts through one
 * component. Awake caches the CarModel on the same GameObject and the first CarModelRenderer in
 * its children. The string properties forward to that CarModel, and the transform getters read
 * parts from the renderer. SetCar stores a profile and hands the assembly work to CarAssembler,
 * while Refresh and Reset delegate to the model. Awake must run before any property or getter is
 * used, since they all dereference the cached components.
 */
using UnityEngine;

public class Car : MonoBehaviour
{
    protected CarProfile _profile;
    protected CarModel _carModel;
    protected CarModelRenderer _carModelRenderer;

    public CarProfile Profile { get { return _profile; } set { _profile = value; } }
    public CarModel CarModel { get { return _carModel; } set { _carModel = value; } }
    public CarModelRenderer CarModelRenderer { get { return _carModelRenderer; } set { _carModelRenderer = value; } }

    #region Properties
    /// <summary>
    /// Each property reads and writes the cached CarModel directly, so it throws if no CarModel was
    /// found on this GameObject.
    /// </summary>
    public string Body { get { return _carModel.Body; } set { _carModel.Body = value; } }
    public string Paint { get { return _carModel.Paint; } set { _carModel.Paint = value; } }
    public string Decal { get { return _carModel.Decal; } set { _carModel.Decal = value; } }
    public string Sticker { get { return _carModel.Sticker; } set { _carModel.Sticker = value; } }
    public string Glass { get { return _carModel.Glass; } set { _carModel.Glass = value; } }
    public string HeadLight { get { return _carModel.HeadLight; } set { _carModel.HeadLight = value; } }
    public string TailLight { get { return _carModel.TailLight; } set { _carModel.TailLight = value; } }
    public string Wheel { get { return _carModel.Wheel; } set { _carModel.Wheel = value; } }
    public string Caliper { get { return _carModel.Caliper; } set { _carModel.Caliper = value; } }
    public string Wing { get { return _carModel.Wing; } set { _carModel.Wing = value; } }
    public string LEDPattern { get { return _carModel.LEDPattern; } set { _carModel.LEDPattern = value; } }
    public string LEDColor { get { return _carModel.LEDColor; } set { _carModel.LEDColor = value; } }
    public string LicensePlate { get { return _carModel.LicensePlate; } set { _carModel.LicensePlate = value; } }
    public string LicenseNumber { get { return _carModel.LicenseNumber; } set { _carModel.LicenseNumber = value; } }
    public string Speedometer { get { return _carModel.Speedometer; } set { _carModel.Speedometer = value; } }
    public string Tachometer { get { return _carModel.Tachometer; } set { _carModel.Tachometer = value; } }
    public string Boost { get { return _carModel.Boost; } set { _carModel.Boost = value; } }
    #endregion

    public void Awake()
    {
        _carModel = GetComponent<CarModel>();
        _carModelRenderer = GetComponentInChildren<CarModelRenderer>();
    }

    /// <summary>
    /// Drops the cached references. Any property, getter, Refresh or Reset call after this throws a
    /// NullReferenceException.
    /// </summary>
    public virtual void OnDestroy()
    {
        _profile = null;
        _carModel = null;
        _carModelRenderer = null;
    }

    public virtual void Init()
    {

    }

    /// <summary>
    /// A null profile is ignored, leaving the previous profile and parts as they were. outfitIndex
    /// defaults to -1 and is passed to CarAssembler unchanged.
    /// </summary>
    public virtual void SetCar(CarProfile profile, int outfitIndex = -1)
    {
        if (profile != null)
        {
            // Profile is assigned before CarAssembler.SetCar runs, so it is already set on the Car
            // the assembler receives.
            Profile = profile;
            CarAssembler.SetCar(this, profile, outfitIndex);
        }
    }

    public void Refresh()
    {
        _carModel.Refresh();
    }

    /// <summary>
    /// The front-left wheel stands for the front wheel, and GetRearWheel likewise uses the
    /// rear-left one.
    /// </summary>
    public Transform GetFrontWheel()
    {
        return _carModelRenderer.Wheels.FL.Root.transform;
    }

    public Transform GetRearWheel()
    {
        return _carModelRenderer.Wheels.RL.Root.transform;
    }

    public Transform GetWing()
    {
        return _carModelRenderer.Wing.Transform;
    }

    /// <summary>
    /// Unity also calls a MonoBehaviour method named Reset in the editor when the component is
    /// reset, so this can run outside explicit calls.
    /// </summary>
    public void Reset()
    {
        _carModel.Reset();
    }
}
