/*
 * Holds material property values that serialize with Newtonsoft, where JsonRequired marks private
 * fields. Each value writes itself into a Material under a given property key through
 * SetValueToShader. Float values are stored directly and HTML colors as strings. HDR colors are
 * vector strings. A texture is paired with a TextureConfigShaderValue that holds its name and
 * tiling scale.
 */
using Newtonsoft.Json;
using UnityEngine;

public class ShaderValue
{
    public ShaderValue() { }
    /// <summary>
    /// The base does nothing, so a plain ShaderValue leaves the material unchanged.
    /// </summary>
    public virtual void SetValueToShader(ref Material mat, string key) { }
}

public class FloatShaderValue : ShaderValue
{
    [JsonRequired]
    private float _value;

    public FloatShaderValue(float value)
    {
        _value = value;
    }

    public float Value
    {
        get
        {
            return _value;
        }
    }

    public override void SetValueToShader(ref Material mat, string key)
    {
        mat.SetFloat(key, _value);
    }
}

public class ColorShaderValue : ShaderValue
{
    [JsonRequired]
    private string _value;

    public ColorShaderValue(string value)
    {
        _value = value;
    }

    public Color Value
    {
        get
        {
            Color color;
            // The string is parsed in HTML form, such as "#RRGGBB" or a color name, on every read.
            ColorUtility.TryParseHtmlString(_value, out color);
            return color;
        }
    }

    ~ColorShaderValue()
    {

    }

    public override void SetValueToShader(ref Material mat, string key)
    {
        Color color;
        if (ColorUtility.TryParseHtmlString(_value, out color))
        {
        }
        mat.SetColor(key, color);
    }
}

public class HDRColorShaderValue : ShaderValue
{
    [JsonRequired]
    private string _value;

    public HDRColorShaderValue(string value)
    {
        _value = value;
    }

    public Color Value
    {
        get
        {
            Vector4 vector4 = VectorUtils.ParseVector4(_value);
            // Vector4 converts to Color component for component (x,y,z,w to r,g,b,a), so HDR
            // values above 1 are kept.
            return vector4;
        }
    }

    ~HDRColorShaderValue()
    {

    }

    public override void SetValueToShader(ref Material mat, string key)
    {
        Vector4 vector4 = VectorUtils.ParseVector4(_value);
        mat.SetColor(key, vector4);
    }
}

public class TextureShaderValue : ShaderValue
{
    private Texture _value;

    private TextureConfigShaderValue _config;

    public TextureShaderValue(Texture value, Vector2 scale)
    {
        _value = value;
        // With a null texture the config stores an empty name.
        string texName = _value ? _value.name : string.Empty;
        _config = new TextureConfigShaderValue(texName, scale);
    }

    public override void SetValueToShader(ref Material mat, string key)
    {
        mat.SetTexture(key, _value);
        // Tiling comes from the config, so the scale given at construction is applied along with
        // the texture.
        mat.SetTextureScale(key, _config.Scale);
    }

    public TextureConfigShaderValue Config { get { return _config; } }

    public Texture Texture { get { return _value; } }
}

public class TextureConfigShaderValue : ShaderValue
{
    [JsonRequired]
    private string _value;

    [JsonRequired]
    private Vector2 _scale;

    public TextureConfigShaderValue(string value, Vector2 scale)
    {
        _value = value;
        _scale = scale;
    }

    public string TextureName
    {
        get
        {
            return _value;
        }
    }

    public Vector2 Scale
    {
        get
        {
            return _scale;
        }
    }
}
