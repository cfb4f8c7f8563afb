/*
 * Holds the root object of a car part and provides material helpers that subclasses such as the
 * body renderer build on. Shader values reach a material either from a property-name-to-value map
 * or one at a time. Keywords are synced from float properties, car paint settings are copied
 * between a CarPaintData and a material's named properties in both directions, and child objects
 * under a root can be destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

public class CarBaseRenderer
{
    protected GameObject _root;

    public CarBaseRenderer(GameObject obj)
    {
        _root = obj;
    }

    /// <summary>
    /// Each map key is the shader property name passed to its value's SetValueToShader. A null map
    /// leaves the material unchanged.
    /// </summary>
    public void SetShaderValue(ref Material mat, Dictionary<string, ShaderValue> maps)
    {
        if (maps != null)
        {
            foreach (KeyValuePair<string, ShaderValue> kvp in maps)
            {
                kvp.Value.SetValueToShader(ref mat, kvp.Key);
            }
        }
        else
        {
            //color picker can be null since it never exports anything
        }
    }

    public void SetBodyShaderValue(ref Material mat, string key, ShaderValue value)
    {
        value.SetValueToShader(ref mat, key);        
    }

    /// <summary>
    /// Delegates to GraphicsUtils, which turns the property name in upper case plus _ON (e.g. _Foo
    /// gives _FOO_ON) on when that float is nonzero and off when it is zero.
    /// </summary>
    public void SetKeyword(ref Material mat, string propName)
    {
        GraphicsUtils.ToggleMaterialKeyword(mat, propName);
    }


    /// <summary>
    /// Only the colour, smoothness, metallic, fresnel and flake fields are written. Type, the coat
    /// values and Normal are not sent to the material, and GetCarBase reads back exactly this set.
    /// </summary>
    public void SetCarBase(Material material, CarPaintData data)
    {
        material.SetColor("_Color", data.Color);        
               
        material.SetColor("_FresnelColor", data.FresnelColor);

        material.SetFloat("_Glossiness", data.CarPaintSmoothness);
        material.SetFloat("_Metallic", data.CarPaintMetallic);

        material.SetFloat("_FresnelPower", data.FresnelPower);                
         
        material.SetTexture("_FlakeBumpMap", data.FlakeNormal);
        material.SetFloat("_FlakesScale", data.FlakeScale);
        material.SetFloat("_FlakesStrength", data.FlakesStrength);        
    }

    public CarPaintData GetCarBase(Material material)
    {
        CarPaintData data = new CarPaintData()
        {
            Color = material.GetColor("_Color"),
            FresnelColor = material.GetColor("_FresnelColor"),            
            
            CarPaintSmoothness = material.GetFloat("_Glossiness"),
            CarPaintMetallic = material.GetFloat("_Metallic"),

            FresnelPower = material.GetFloat("_FresnelPower"),

            FlakeNormal = (Texture2D)material.GetTexture("_FlakeBumpMap"),
            FlakeScale = material.GetFloat("_FlakesScale"),
            FlakesStrength = material.GetFloat("_FlakesStrength"),
        };

        return data;
    }

    public void RemoveAllChild(GameObject root)
    {
        // Destroy is deferred to the end of the frame, so childCount stays the same during the
        // loop and every index still points at a live child.
        for(int i = 0; i < root.transform.childCount; i++)
        {
            GameObject.Destroy(root.transform.GetChild(i).gameObject);
        }        
    }

    public void RemoveChild(int idx, GameObject root)
    {        
        GameObject.Destroy(root.transform.GetChild(idx).gameObject);        
    }    
}
