/*
 * Wraps one EasyDecal sticker placed at a named position. The constructor reads AtlasIndex and
 * ReverseX from a shader value dictionary and removes them from it. It then applies the atlas
 * region, applies the flip rotation and enables the decal. GenerateConfig goes the other way and
 * writes the same two values into a CarModelMaterialConfig keyed by position, so the saved form
 * can be read back.
 */
using UnityEngine;
using ch.sycoforge.Decal;
using System.Collections.Generic;

public class CarStickerData
{
    public string Position;
    public EasyDecal Sticker;
    public bool ReverseX;

    public CarStickerData(string position, EasyDecal sticker, Dictionary<string, ShaderValue> data)
    {
        Position = position;
        Sticker = sticker;

        int atlasIndex = 0;
        int reverseX = 0;

        if (data != null)
        {
            // GetIntValue removes each key it finds, so the caller's dictionary loses AtlasIndex
            // and ReverseX after this.
            atlasIndex = GetIntValue("AtlasIndex", data);
            reverseX = GetIntValue("ReverseX", data);
        }

        Sticker.AtlasRegionIndex = atlasIndex;
        // Only a stored value of exactly 1 counts as reversed; 0, 2 or a missing key all leave the
        // sticker unflipped.
        ReverseX = reverseX == 1;

        Flip();

        // view sticker.
        Sticker.enabled = true;
    }

    public void GenerateConfig(ref Dictionary<string, CarModelMaterialConfig> data)
    {
        GenerateConfig(ref data, Position, Sticker.AtlasRegionIndex, ReverseX); ;
    }

    public static void GenerateConfig(ref Dictionary<string, CarModelMaterialConfig> data, string position, int atlasIndex, bool reverseX)
    {
        CarModelMaterialConfig cfg = new CarModelMaterialConfig();
        cfg.shader_data.Add("AtlasIndex", new FloatShaderValue(atlasIndex));
        // ReverseX is written only when true, which matches the reader's default of 0 for a
        // missing key.
        if (reverseX) cfg.shader_data.Add("ReverseX", new FloatShaderValue(1));
        // Add throws if the position already has an entry, so each position can be written once
        // per dictionary.
        data.Add(position, cfg);
    }

    int GetIntValue(string name, Dictionary<string, ShaderValue> data)
    {
        ShaderValue dataValue;
        data.TryGetValue(name, out dataValue);
        if (dataValue == null) return 0;
        data.Remove(name);
        // The cast truncates: a stored 2.7 gives atlas index 2. A non-float value makes the cast
        // throw InvalidCastException.
        return (int)((FloatShaderValue)dataValue).Value;
    }

    public void Flip()
    {
        // A half turn about the local z axis flips the decal; the x and y angles are kept from the
        // current rotation.
        float eulerRot = ReverseX ? 180 : 0;
        Transform tr = Sticker.transform;

        Vector3 euler = tr.localRotation.eulerAngles;
        euler.z = eulerRot;

        tr.localRotation = Quaternion.Euler(euler);
    }

    public void Remove()
    {
        // Destroys the decal's whole GameObject at once, so the Sticker reference is dead
        // afterwards.
        GameObject.DestroyImmediate(Sticker.gameObject);
    }
}
