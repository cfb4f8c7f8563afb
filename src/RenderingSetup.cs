/*
 * Lazily loads the car shader variant collection, caching the link in a static field so later
 * calls skip loading, and warms it up only if not already warmed; a null load is retried next
 * call.
 */
using UnityEngine;

public class RenderingSetup {

    public static bool EnableInstancing = false;
    private static BundleLinked<ShaderVariantCollection> _carShaderLink;

    public static void WarmUpCarShader()
    {
        if ( _carShaderLink == null )
        {
            _carShaderLink = AssetLoader.LoadInstantiatable<ShaderVariantCollection>("Shader", "CarShaderVariant.shadervariants");
        }
        
        if ( _carShaderLink == null )
        {
            return;
        }

        ShaderVariantCollection carShaderVariant = _carShaderLink.Asset; 
        if ( carShaderVariant != null && false == carShaderVariant.isWarmedUp )
            carShaderVariant.WarmUp();
    }
}
