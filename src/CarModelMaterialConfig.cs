/*
 * JSON-read car material setup holding named texture entries and shader values; Newtonsoft
 * requires both properties.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

public class CarModelMaterialConfig
{
    [JsonRequired] public Dictionary<string, TextureConfigShaderValue> textures = new Dictionary<string, TextureConfigShaderValue>();
    [JsonRequired] public Dictionary<string, ShaderValue> shader_data = new Dictionary<string, ShaderValue>();
}
