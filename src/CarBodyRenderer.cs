/*
 * Wraps a car body model. On construction it takes the body name from the parent's name, gives
 * every renderer whose material name matches a known part a per-part material copy, and records
 * the default wing objects. Later calls look up parts by BodyType and edit that shared copy, so
 * one change reaches every renderer of that part. Light emission is switched by swapping emission
 * maps from a cached texture array, which SetLightTextureCache must fill before any light switch
 * is called.
 */
using System.Collections.Generic;
using UnityEngine;

public class CarBodyRenderer : CarBaseRenderer
{
    /// <summary>
    /// No material name maps to INTERIOR in GetMaterialType, so it never gets a material. MAX marks
    /// names that match no part.
    /// </summary>
    public enum BodyType
    {
        EXTERIOR = 0,
        GLASS = 1,
        HEADLIGHT = 2,
        HEADLIGHT_GLASS = 3,
        TAILIGHT = 4,
        TAILIGHT_GLASS = 5,
        INTERIOR = 6,
        MAX = 7
    }

    private LODGroup _lodgroup;
    private List<GameObject> _defaultWings = new List<GameObject>();
    private bool _showDefaultWing = true;
    /// <summary>
    /// One material per part: a copy made in SetupMaterial and shared by all renderers of that
    /// part.
    /// </summary>
    private Dictionary<BodyType, Material> _materials = new Dictionary<BodyType, Material>();
    private Texture[] _textures;
    private string _bodyName = string.Empty;

    Dictionary<string, ShaderValue> _config;

    private const string _defaultWingName = "DefaultWing";

    private const int _rendererPrefixLength = 4;

    public Color CarHeadLightColor
    {
        get
        {
            return _materials[BodyType.HEADLIGHT].GetColor("_EmissionColor");                
        }        
    }
    public CarBodyRenderer(GameObject obj) : base(obj)
    {
        Transform trans = obj.transform;
        _lodgroup = _root.GetComponent<LODGroup>();
        // Takes the second underscore-separated piece of the parent's name, so a parent named
        // car_EC5 gives EC5. The parent name needs at least one underscore.
        _bodyName = trans.parent.name.Split('_')[1];
        _materials.Clear();
        SetupMaterial();
    }

    /// <summary>
    /// Each listed texture property that the material has is cleared to null before the map is
    /// applied, so a map without that texture leaves it empty. A part with no cached material is
    /// ignored.
    /// </summary>
    public void SetBodyShaderValue(BodyType key, Dictionary<string, ShaderValue> data, params string[] textureToReset)
    {
        Material mat = null;
        if (_materials.TryGetValue(key, out mat))
        {
            foreach(string tex in textureToReset)
            {
                if (mat.HasProperty(tex))
                    mat.SetTexture(tex, null);
            }            
            SetShaderValue(ref mat, data);
        }
    }

    public void SetBodyKeyword(BodyType key, string propName)
    {
        Material mat = null;
        if (_materials.TryGetValue(key, out mat))
        {
            SetKeyword(ref mat, propName);
        }
    }

    public void SetBodyShaderValue(BodyType key, string id, ShaderValue value)
    {
        Material mat = null;
        if(_materials.TryGetValue(key, out mat))
        {
            SetBodyShaderValue(ref mat, id, value);
        }
    }

    /// <summary>
    /// Copies the references into a new array, so later changes to the caller's array do not reach
    /// the cache, then applies entry 0 to both lights.
    /// </summary>
    public void SetLightTextureCache(Texture[] textures)
    {
        _textures = new Texture[textures.Length];
        for (int i = 0; i < textures.Length; i++)
        {
            _textures[i] = textures[i];
        }

        //default switch off
        SwitchLightTexture(0);
    }

    /// <summary>
    /// Switch on/off emissive map
    /// </summary>
    /// <param name="index"></param>
    public void SwitchLightTexture(int index)
    {
        _materials[BodyType.TAILIGHT].SetTexture("_EmissionMap", _textures[index]);
        _materials[BodyType.HEADLIGHT].SetTexture("_EmissionMap", _textures[index]);
    }

    //differeint behaviour for headlight
    public void SetHeadLightEmissionVisble(bool isOn)
    {
        // Index 1 is the on map and index 0 the off map, so the cache needs at least two entries
        // before this or the taillight method is called.
        _materials[BodyType.HEADLIGHT].SetTexture("_EmissionMap", _textures[isOn ? 1 : 0]);
    }

    public void SetTailLightEmissionVisble(bool isOn)
    {
        _materials[BodyType.TAILIGHT].SetTexture("_EmissionMap", _textures[isOn ? 1 : 0]);
    }

    public void SetReflectionProbeCube(Texture map)
    {
        _materials[BodyType.EXTERIOR].SetTexture("_Cube", map);
    }

    public void ShowDefaultWing(bool active)
    {
        // The flag starts true, so hiding the wings is the first call that does any work. A repeat
        // call with the same value returns early.
        if (_showDefaultWing == active)
            return;

        _showDefaultWing = active;        

        foreach (GameObject wing in _defaultWings)
        {
            wing.SetActive(active);
        }                
    }

    public List<Renderer> GetRenderers(params string[] name)
    {
        List<Renderer> rendererList = new List<Renderer>();

        Renderer[] renderers = _root.GetComponentsInChildren<Renderer>(true);
        foreach (Renderer r in renderers)
        {
            // Renderer names must be at least four characters long; a renderer named abc_door is
            // matched against door. Inactive children are included in the search.
            string targetName = r.name.Substring(_rendererPrefixLength);
            for (int i = 0; i < name.Length; ++i)
            {
                if (targetName == name[i])
                {
                    rendererList.Add(r);
                    break;
                }
            }
        }

        return rendererList;        
    }

    public void SaveConfig(Dictionary<string, ShaderValue> data)
    {
        // Keeps the caller's dictionary itself, so later edits to it show up in LoadConfig.
        _config = data;        
    }

    public Dictionary<string, ShaderValue> LoadConfig()
    {
        return _config;
    }

    /// <summary>
    /// This will only obtain the materials of lod0 (should be the highest lod). Not an issue for creating a car, since the previous methods doesn't support creating it from rare to high
    /// This will become an issue when changing material of a car is being implemented. Best method: dynamically update listeners
    /// </summary>
    private void SetupMaterial()
    {        
        //init variables
        Renderer[] renderers = _root.GetComponentsInChildren<Renderer>();        
        Material mat = null;
        BodyType bodyType = BodyType.MAX;
        Transform parent = null;
                
        // Only active renderers are gathered here, unlike GetRenderers, which also searches
        // inactive ones.
        foreach (Renderer r in renderers)
        {
            mat = r.sharedMaterial;

            //_bodyName.Length + 1 removes "car_EC5_"
            bodyType = GetMaterialType(mat.name, _bodyName.Length + 1);

            //skip adding material if it's not in the list
            if(bodyType != BodyType.MAX)
            {
                //cache with enum and reference
                if (!_materials.ContainsKey(bodyType))
                {
                    // The first renderer of a part gets a copy of its shared material, leaving the
                    // original material untouched. Later renderers of that part reuse the cached
                    // copy.
                    mat = new Material(mat);
                    mat.name = mat.name;

                    _materials.Add(bodyType, mat);
                }
                else
                {
                    mat = _materials[bodyType];
                }

                //assign the reference
                r.sharedMaterial = mat;
            }           

            //store default wing
            parent = r.transform.parent;
            if (parent.name == _defaultWingName)
            {
                _defaultWings.Add(parent.gameObject);
            }
        }

        //disable headlight lighting
        //vanilla material fallback issue will store the full bright light color instead of null, make it harder to remove later
        _materials[BodyType.TAILIGHT].globalIlluminationFlags = MaterialGlobalIlluminationFlags.RealtimeEmissive;
        // Like the taillight line above, this lookup needs a headlight material to have been found
        // among the renderers, or it throws KeyNotFoundException.
        _materials[BodyType.HEADLIGHT].globalIlluminationFlags = MaterialGlobalIlluminationFlags.RealtimeEmissive;
    }

    private BodyType GetMaterialType(string objName, int startIdx)
    {
        BodyType type = BodyType.MAX;
        // Throws if the name is shorter than startIdx. Matching is exact and case-sensitive:
        // EC5_headlight_glass with start 4 gives HEADLIGHT_GLASS.
        switch (objName.Substring(startIdx))
        {
            case "exterior":
                type = BodyType.EXTERIOR;
                break;
            case "glass":
                type = BodyType.GLASS;
                break;
            case "headlight":
                type = BodyType.HEADLIGHT;
                break;
            case "headlight_glass":
                type = BodyType.HEADLIGHT_GLASS;
                break;
            case "taillight":
                type = BodyType.TAILIGHT;
                break;
            case "taillight_glass":
                type = BodyType.TAILIGHT_GLASS;
                break;
            default:
                break;
        }

        return type;
    }
}
