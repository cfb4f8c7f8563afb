/*
 * Holds one set of car paint parameters: a paint type, base colour, smoothness, metallic, fresnel,
 * clear coat and flake values, plus two textures. It can be filled from a CarPaintConfig or built
 * empty and set through its properties. CarBaseRenderer copies part of it to and from a material.
 */
using UnityEngine;

public class CarPaintData
{
    public enum PaintType
    {
        NORMAL = 0,
        METAL = 1,
        PEARL = 2,
        DISCOLORATION = 3,
        EXCINTION = 4,
        PLATING = 5,
        MAX = 6
    }

    /// <summary>
    /// Each backing field is marked for Unity's serializer. The public properties are plain get and
    /// set with no checks or clamping.
    /// </summary>
    [SerializeField]
    private PaintType _type;
    [SerializeField]
    private Color _color;
    [SerializeField]
    private float _carPaintSmoothness;
    [SerializeField]
    private float _carPaintMetallic;
    [SerializeField]
    private Color _fresnelColor;
    [SerializeField]
    private float _fresnelPower;
    [SerializeField]
    private Color _coatSpecularColor;
    [SerializeField]
    private float _coatSmoothness;
    [SerializeField]
    private Texture2D _normal;
    [SerializeField]
    private Texture2D _flakeNormal;
    [SerializeField]
    private float _flakeScale;
    [SerializeField]
    private float _flakesStrength;

    /// <summary>
    /// Renames fields on the way in: PaintColor becomes Color, CoatColor becomes CoatSpecularColor
    /// and FlakesMap becomes FlakeNormal. Normal is not taken from the config and stays null.
    /// </summary>
    public CarPaintData(CarPaintConfig data)
    {
        _type = data.Type;
        _color = data.PaintColor;
        _carPaintSmoothness = data.PaintSmoothness;
        _carPaintMetallic = data.PaintMetallic;
        _fresnelColor = data.FresnelColor;
        _fresnelPower = data.FresnelPower;
        _coatSpecularColor = data.CoatColor;
        _coatSmoothness = data.CoatSmoothness;
        _flakeNormal = data.FlakesMap;
        _flakeScale = data.FlakesScale;
        _flakesStrength = data.FlakesStrength;
    }

    /// <summary>
    /// Leaves every field at its default: all-zero colours, zero floats, null textures and the
    /// NORMAL type. GetCarBase uses this constructor with an object initializer.
    /// </summary>
    public CarPaintData()
    {
    }

    public PaintType Type
    {
        get { return _type; }
        set { _type = value; }
    }

    public Color Color
    {
        get { return _color; }
        set { _color = value; }
    }

    public float CarPaintSmoothness
    {
        get { return _carPaintSmoothness; }
        set { _carPaintSmoothness = value; }
    }

    public float CarPaintMetallic
    {
        get { return _carPaintMetallic; }
        set { _carPaintMetallic = value; }
    }

    public Color FresnelColor
    {
        get { return _fresnelColor; }
        set { _fresnelColor = value; }
    }

    public float FresnelPower
    {
        get { return _fresnelPower; }
        set { _fresnelPower = value; }
    }

    public Color CoatSpecularColor
    {
        get { return _coatSpecularColor; }
        set { _coatSpecularColor = value; }
    }

    public float CoatSmoothness
    {
        get { return _coatSmoothness; }
        set { _coatSmoothness = value; }
    }

    public Texture2D Normal
    {
        get { return _normal; }
        set { _normal = value; }
    }

    public Texture2D FlakeNormal
    {
        get { return _flakeNormal; }
        set { _flakeNormal = value; }
    }

    public float FlakeScale
    {
        get { return _flakeScale; }
        set { _flakeScale = value; }
    }

    public float FlakesStrength
    {
        get { return _flakesStrength; }
        set { _flakesStrength = value; }
    }
}
