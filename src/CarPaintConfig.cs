/*
 * Holds one car paint setup as a ScriptableObject asset that can be created from the editor's
 * asset menu. It stores base colour, smoothness, metallic, flake map with scale and strength,
 * fresnel colour and power, and clear-coat colour and smoothness. Serialized private fields keep
 * the values in the asset. Matching properties read and write them, and the asset itself has no
 * behaviour.
 */
using static CarPaintData;
using System;
using UnityEngine;

[CreateAssetMenu(fileName = "CarPaintConfig", menuName = "SD5/Renderer/CarPaintConfig", order = 2)]
public class CarPaintConfig : ScriptableObject
{
    /// <summary>
    /// PaintType comes from CarPaintData through the static using above.
    /// </summary>
    [SerializeField]
    PaintType _type;

    [SerializeField]
    Color _paintColor;

    [SerializeField]
    float _paintSmoothness;

    [SerializeField]
    float _metallic;

    [SerializeField]
    Texture2D _flakeMap;

    [SerializeField]
    float _flakeScale;

    [SerializeField]
    float _flakesStrength;

    [SerializeField]
    Color _fresnelColor;

    [SerializeField]
    float _fresnelPower;

    [SerializeField]
    Color _coatColor;

    [SerializeField]
    float _coatSmoothness;

    public PaintType Type { get => _type; set => _type = value; }
    public Color PaintColor { get => _paintColor; set => _paintColor = value; }
    public float PaintSmoothness { get => _paintSmoothness; set => _paintSmoothness = value; }

    /// <summary>
    /// PaintMetallic reads and writes the field _metallic; the property and field names differ.
    /// </summary>
    public float PaintMetallic { get => _metallic; set => _metallic = value; }
    public Texture2D FlakesMap { get => _flakeMap; set => _flakeMap = value; }

    public float FlakesStrength { get => _flakesStrength; set => _flakesStrength = value; }
    /// <summary>
    /// FlakesScale and FlakesStrength map to _flakeScale and _flakesStrength, so a rename must keep
    /// these pairs in step.
    /// </summary>
    public float FlakesScale { get => _flakeScale; set => _flakeScale = value; }
    public Color FresnelColor { get => _fresnelColor; set => _fresnelColor = value;}
    public float FresnelPower { get => _fresnelPower; set => _fresnelPower = value;}
    public Color CoatColor { get => _coatColor; set => _coatColor = value;}
    public float CoatSmoothness { get => _coatSmoothness; set => _coatSmoothness = value;}
}
