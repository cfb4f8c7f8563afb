/*
 * Loads one wing model under the renderer's root object and lets shader values and keywords be
 * applied to it. SetModel instantiates the prefab and parents it to the root with a zeroed local
 * transform. It also gives the model its own material copy, which SetShaderValue, SetKeyword and
 * AdjustTextureScale then edit. Reset tears all of that down, so SetModel must run before the
 * other calls.
 */
using UnityEngine;

public class CarWingRenderer : CarBaseRenderer
{
    private Material _material;

    private GameObject _object;

    private const float _flakeScale = 0.277f;

    public CarWingRenderer(GameObject obj) : base(obj) { }
    public GameObject Object { get { return _object; } }
    public string ObjectName { get { return _object == null ? string.Empty : _object.name; } }

    public bool UseBodyColor { get; private set; }

    public Transform Transform
    {
        get
        {
            return _object.transform;
        }
    }

    public void SetModel(GameObject prefab)
    {
        string objName = prefab ? prefab.name : string.Empty;
        // A null prefab maps to an empty name, so calling with null when nothing is loaded, or
        // reloading the same prefab, does nothing.
        if (objName == ObjectName)
            return;

        if (ObjectName != string.Empty)
            Reset();

        if (prefab == null)
            return;

        _object = GameObject.Instantiate(prefab);
        // Unity appends "(Clone)" (7 characters) to instantiated names; stripping it lets the
        // check against ObjectName match the prefab name.
        _object.name = _object.name.Substring(0, _object.name.Length - 7);

        _object.transform.parent = _root.transform;
        _object.transform.localPosition = Vector3.zero;
        _object.transform.localRotation = Quaternion.identity;
        _object.transform.localScale = Vector3.one;
        _object.layer = _root.layer;

        // Copying the shared material keeps later property edits off the prefab's material asset.
        _material = new Material(_object.GetComponent<Renderer>().sharedMaterial);
        _object.GetComponent<Renderer>().sharedMaterial = _material;
    }

    public void SetShaderValue(System.Collections.Generic.Dictionary<string, ShaderValue> data, bool isCopy)
    {
        SetShaderValue(ref _material, data);
        if (!isCopy)
        {
            // A non-copy set with no "_Color" entry marks the wing as following the body color.
            UseBodyColor = !data.ContainsKey("_Color");
        }
        else
        {
            // For copied data the flake map tiling is scaled down, e.g. (1,1) becomes
            // (0.277,0.277), and each repeated call scales it again.
            AdjustTextureScale("_CarFlakeMap", _flakeScale);
        }
    }

    public void SetKeyword(string propName)
    {
        SetKeyword(ref _material, propName);
    }

    public void Reset()
    {
        RemoveAllChild(_root);
        _object = null;
        // Destroys the material copy created in SetModel.
        if (_material)
            UnityEngine.Object.Destroy(_material);
        _material = null;
        UseBodyColor = false;
    }

    protected void AdjustTextureScale(string propName, float multi)
    {
        Vector2 scale = _material.GetTextureScale(propName);
        scale *= multi;
        _material.SetTextureScale(propName, scale);
    }
}
