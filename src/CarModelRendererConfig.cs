/*
 * Describes a car model loaded from JSON: a prefab name, top-level textures and shader values, and
 * an optional set of named material configs. ConvertToData turns this into runtime objects. It
 * loads the prefab through CarDataLoader and merges the top-level textures and values into Data.
 * It then builds one merged dictionary per Material key into Mat. Textures are resolved only while
 * the application is playing, so in edit mode the results hold shader values only. Call
 * ConvertToData once per instance, because a second call adds the same keys to Data again and Add
 * throws.
 */
using System.Collections.Generic;
using static CarPaintData;
using System;
using UnityEngine;
using Newtonsoft.Json;

public class CarModelRendererConfig
{

    [JsonRequired]
    string prefab;

    /// <summary>
    /// Not deserialized: Newtonsoft skips private fields without an attribute, so this stays null
    /// until ConvertToData loads the prefab.
    /// </summary>
    GameObject _model;

    /// <summary>
    /// May stay null when the JSON has no material section, which is why ConvertToData checks
    /// Material before looping.
    /// </summary>
    [JsonProperty]
    Dictionary<string, CarModelMaterialConfig> _material;

    [JsonRequired]
    Dictionary<string, TextureConfigShaderValue> textures = new Dictionary<string, TextureConfigShaderValue>();

    [JsonRequired]
    Dictionary<string, ShaderValue> shader_data = new Dictionary<string, ShaderValue>();

    /// <summary>
    /// Runtime result keyed like Material, with one merged value dictionary per key, filled only by
    /// ConvertToData.
    /// </summary>
    Dictionary<string, Dictionary<string, ShaderValue>> _mat = new Dictionary<string, Dictionary<string, ShaderValue>>();

    Dictionary<string, ShaderValue> _data = new Dictionary<string, ShaderValue>();

    public CarModelRendererConfig() { }

    public GameObject Model
    {
        get { return _model; }
        set { _model = value; }
    }

    public Dictionary<string, ShaderValue> Data
    {
        get { return _data; }
    }

    public Dictionary<string, CarModelMaterialConfig> Material
    {
        get { return _material; }
        set { _material = value; }
    }

    public Dictionary<string, Dictionary<string, ShaderValue>> Mat
    {
        get { return _mat; }
        set { _mat = value; }
    }

    public string Prefab
    {
        get { return prefab; }
        set { prefab = value; }
    }

    public Dictionary<string, TextureConfigShaderValue> Textures
    {
        get { return textures; }
        set { textures = value; }
    }

    public Dictionary<string, ShaderValue> ShaderData
    {
        get { return shader_data; }
        set { shader_data = value; }
    }

    public void ConvertToData()
    {
        // load data.
        _model = CarDataLoader.LoadCachedData<GameObject>(prefab);
        // Top-level textures and shader values go into the shared Data dictionary; per-material
        // entries get fresh dictionaries below.
        LoadMaterialData(_data, textures, shader_data);

        if (Material != null)
        {
            foreach (KeyValuePair<string, CarModelMaterialConfig> kvp in Material)
            {
                CarModelMaterialConfig config = kvp.Value;
                Dictionary<string, ShaderValue> data = new Dictionary<string, ShaderValue>();
                LoadMaterialData(data, config.textures, config.shader_data);
                // Indexer assignment replaces any earlier entry for the key instead of throwing.
                _mat[kvp.Key] = data;
            }
        }

    }

    private void LoadMaterialData(Dictionary<string, ShaderValue> data, Dictionary<string, TextureConfigShaderValue> texDict, Dictionary<string, ShaderValue> shaderValueDict)
    {
        // Outside play mode no texture is loaded, so texture keys are missing from the result
        // rather than holding null.
        if (Application.isPlaying)
        {
            foreach (KeyValuePair<string, TextureConfigShaderValue> kvp in texDict)
            {
                Texture tex = CarDataLoader.LoadCachedData<Texture>(kvp.Value.TextureName);
                // Shader values are added after textures into the same dictionary, so a key
                // present in both inputs makes Add throw an ArgumentException.
                data.Add(kvp.Key, new TextureShaderValue(tex, kvp.Value.Scale));
            }
        }

        foreach (KeyValuePair<string, ShaderValue> kvp in shaderValueDict)
        {
            Type t = kvp.GetType();
            data.Add(kvp.Key, kvp.Value);
        }
    }
}
