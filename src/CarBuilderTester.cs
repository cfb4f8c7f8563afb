/*
 * Builds a test car when the scene starts. Each string method assembles a config map keyed by a
 * setup command type, holding a prefab name, texture entries and shader values, and serializes it
 * to indented JSON with the SD5 serializer. BuildCar takes the body JSON, deserializes it back
 * into the same map type, attaches the scene's car object as the body model and hands each entry
 * to the CarModelRenderer in turn. The paint, wing and wheel builders follow the same shape for
 * other command types.
 */
using Newtonsoft.Json;
using SD5;
using System.Collections.Generic;
using UnityEngine;

public class CarBuilderTester : MonoBehaviour
{
    public GameObject carrender;
    public GameObject rim;
    public GameObject rimcenter;

    /// <summary>
    /// BuildCar calls Setup on this, so it has to be set before Start runs.
    /// </summary>
    public CarModelRenderer root;

    public List<Texture> imgs;

    public JSON body;

    // Start is called before the first frame update
    void Start()
    {                                  
        BuildCar();
    }

    /// <summary>
    /// Produces a BODY entry whose prefab name is the carrender object's name, with two emission
    /// texture entries and one colour value. Because it reads carrender.name, carrender must be set
    /// before this runs.
    /// </summary>
    string GenerateJSON()
    {
        var jrField = new Dictionary<string, TextureConfigShaderValue>();
        jrField.Add("Emission_01", new TextureConfigShaderValue("vip_light_e1", new Vector2(1, 1)));
        jrField.Add("Emission_02", new TextureConfigShaderValue("vip_light_e2", new Vector2(1, 1)));

        var jrFieldShader = new Dictionary<string, ShaderValue>();
        jrFieldShader.Add("_Color", new ColorShaderValue("#1E07CBFF"));



        Dictionary<CarModelRenderer.CarSetupCmdType, CarModelRendererConfig> wholeConfig = new Dictionary<CarModelRenderer.CarSetupCmdType, CarModelRendererConfig>();

        CarModelRendererConfig jbCfg = new CarModelRendererConfig()
        {
            Prefab = carrender.name,
            Textures = jrField,
            ShaderData = jrFieldShader
        };

        wholeConfig.Add(CarModelRenderer.CarSetupCmdType.BODY, jbCfg);

        // The same Settings object is passed here and to Deserialize in BuildCar, so both
        // directions use the same serializer settings.
        string jsonReadable = SD5.Serializer.Serialize(wholeConfig, SD5.Serializer.Settings, Formatting.Indented);

        return jsonReadable;
    }

    /// <summary>
    /// Same layout as the body config, but under CARPAINT and with an empty prefab name; it carries
    /// a flake texture entry and the paint shader values.
    /// </summary>
    string carPaint()
    {
        string jsonReadable = null;

        var jrField = new Dictionary<string, TextureConfigShaderValue>();
        jrField.Add("_CarFlakeMap", new TextureConfigShaderValue("GuassianNoise.png", new Vector2(5, 5)));

        var jrFieldShader = new Dictionary<string, ShaderValue>();
        jrFieldShader.Add("_Color", new ColorShaderValue("#363636FF"));
        jrFieldShader.Add("_Metallic", new FloatShaderValue(0.8f));
        jrFieldShader.Add("_Glossiness", new FloatShaderValue(0.8f));
        jrFieldShader.Add("_OcclusionStrength", new FloatShaderValue(0.798f));
        jrFieldShader.Add("_CarFlakeColor", new ColorShaderValue("#FFFFFFFF"));
        jrFieldShader.Add("_CarFlakeMapFalloff", new FloatShaderValue(3f));
        jrFieldShader.Add("_CarFlakeWeight", new FloatShaderValue(0.7f));
        jrFieldShader.Add("_CarFlakeSpread", new FloatShaderValue(0.8f));
        jrFieldShader.Add("_FresnelColor", new ColorShaderValue("#C1C1C1FF"));
        jrFieldShader.Add("_FresnelPower", new FloatShaderValue(2.5f));
        jrFieldShader.Add("_CoatSmoothness", new FloatShaderValue(0.05f));
        jrFieldShader.Add("_CoatPower", new FloatShaderValue(1.0f));

        Dictionary<CarModelRenderer.CarSetupCmdType, CarModelRendererConfig> wholeConfig = new Dictionary<CarModelRenderer.CarSetupCmdType, CarModelRendererConfig>();

        CarModelRendererConfig jbCfg = new CarModelRendererConfig()
        {
            Prefab = string.Empty,
            Textures = jrField,
            ShaderData = jrFieldShader
        };

        wholeConfig.Add(CarModelRenderer.CarSetupCmdType.CARPAINT, jbCfg);

        jsonReadable = SD5.Serializer.Serialize(wholeConfig, SD5.Serializer.Settings, Formatting.Indented);
        return jsonReadable;
    }


                
    /// <summary>
    /// Repeats the paint shader values under WING, names a wing prefab and gives the flake map a
    /// different texture file.
    /// </summary>
    string Wing()
    {        
        string jsonReadable = null;

        var jrField = new Dictionary<string, TextureConfigShaderValue>();
        jrField.Add("_CarFlakeMap", new TextureConfigShaderValue("CarbonFiber2_A.png", new Vector2(500, 400)));

        var jrFieldShader = new Dictionary<string, ShaderValue>();
        jrFieldShader.Add("_Color", new ColorShaderValue("#363636FF"));
        jrFieldShader.Add("_Metallic", new FloatShaderValue(0.8f));
        jrFieldShader.Add("_Glossiness", new FloatShaderValue(0.8f));
        jrFieldShader.Add("_OcclusionStrength", new FloatShaderValue(0.798f));
        jrFieldShader.Add("_CarFlakeColor", new ColorShaderValue("#FFFFFFFF"));
        jrFieldShader.Add("_CarFlakeMapFalloff", new FloatShaderValue(3f));
        jrFieldShader.Add("_CarFlakeWeight", new FloatShaderValue(0.7f));
        jrFieldShader.Add("_CarFlakeSpread", new FloatShaderValue(0.8f));
        jrFieldShader.Add("_FresnelColor", new ColorShaderValue("#C1C1C1FF"));
        jrFieldShader.Add("_FresnelPower", new FloatShaderValue(2.5f));
        jrFieldShader.Add("_CoatSmoothness", new FloatShaderValue(0.05f));
        jrFieldShader.Add("_CoatPower", new FloatShaderValue(1.0f));
        
        Dictionary<CarModelRenderer.CarSetupCmdType, CarModelRendererConfig> wholeConfig = new Dictionary<CarModelRenderer.CarSetupCmdType, CarModelRendererConfig>();

        CarModelRendererConfig jbCfg = new CarModelRendererConfig()
        {
            Prefab = "vip_wing_05.prefab",
            Textures = jrField,
            ShaderData = jrFieldShader
        };

        wholeConfig.Add(CarModelRenderer.CarSetupCmdType.WING, jbCfg);

        jsonReadable = SD5.Serializer.Serialize(wholeConfig, SD5.Serializer.Settings, Formatting.Indented);
        return jsonReadable;
    }

    /// <summary>
    /// Both maps are left empty, so the RIM entry carries only the prefab name.
    /// </summary>
    string Wheel()
    {
        var jrField = new Dictionary<string, TextureConfigShaderValue>();
        var jrFieldShader = new Dictionary<string, ShaderValue>();

        Dictionary<CarModelRenderer.CarSetupCmdType, CarModelRendererConfig> wholeConfig = new Dictionary<CarModelRenderer.CarSetupCmdType, CarModelRendererConfig>();

        CarModelRendererConfig jbCfg = new CarModelRendererConfig()
        {
            Prefab = "rim01_c.prefab",
            Textures = jrField,
            ShaderData = jrFieldShader
        };

        wholeConfig.Add(CarModelRenderer.CarSetupCmdType.RIM, jbCfg);

        string jsonReadable = SD5.Serializer.Serialize(wholeConfig, SD5.Serializer.Settings, Formatting.Indented);
        return jsonReadable;
    }

    public void BuildCar()
    {
        // The config goes through JSON and back, so the objects handed to Setup are the
        // deserialized ones, not the instances built in GenerateJSON.
        string jsonSource = GenerateJSON();
        Dictionary<CarModelRenderer.CarSetupCmdType, CarModelRendererConfig> wholeConfig = SD5.Serializer.Deserialize<Dictionary<CarModelRenderer.CarSetupCmdType, CarModelRendererConfig>>(jsonSource, SD5.Serializer.Settings);
        // The indexer throws if BODY is missing; GenerateJSON always adds it. Only this entry is
        // given a scene object here.
        wholeConfig[CarModelRenderer.CarSetupCmdType.BODY].Model = carrender;

        foreach(KeyValuePair<CarModelRenderer.CarSetupCmdType, CarModelRendererConfig> kvp in wholeConfig)
        {
            // ConvertToData runs on each entry before Setup is handed that entry's Model, Data and
            // Mat. Entries are set up in the dictionary's enumeration order.
            kvp.Value.ConvertToData();
            root.Setup(kvp.Key, kvp.Value.Model, kvp.Value.Data, kvp.Value.Mat);
        }
    }

    
}
