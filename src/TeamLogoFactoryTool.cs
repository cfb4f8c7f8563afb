/*
 * Static helpers that read a render texture into a readable texture and resample a texture to a
 * smaller size.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VeldaNo;
using ch.sycoforge.Decal;
using UnityEngine.UI;

public class TeamLogoFactoryTool : MonoBehaviour
{
    public static IEnumerator CaptureByRenderTexture(RenderTexture RenderTextureImg, Action<Texture2D> callBack)
    {
        // Waiting for the end of the frame lets the camera finish rendering before the pixels are
        // read; the previously active render texture is restored afterwards.
        yield return new WaitForEndOfFrame();

        RenderTexture currentActiveRT = RenderTexture.active;
        RenderTexture.active = RenderTextureImg;
        Texture2D tex = new Texture2D(RenderTextureImg.width, RenderTextureImg.height, TextureFormat.ARGB32, false);
        tex.ReadPixels(new Rect(0, 0, RenderTextureImg.width, RenderTextureImg.height), 0, 0);
        tex.Apply();

        RenderTexture.active = currentActiveRT;

        if (callBack != null)
            callBack(tex);
    }

    public static Texture2D ScaleTexture(Texture2D source, float targetWidth, float targetHeight)
    {
        Texture2D texScaleDown = new Texture2D((int)targetWidth, (int)targetHeight, source.format, false);
        float incX = (1.0f / targetWidth);
        float incY = (1.0f / targetHeight);
        for (int i = 0; i < texScaleDown.height; ++i)
        {
            for (int j = 0; j < texScaleDown.width; ++j)
            {
                // Samples bilinearly at the normalised position of each target pixel, e.g. in a
                // 72-pixel-wide target, column 36 reads at u = 0.5.
                Color newColor = source.GetPixelBilinear((float)j / (float)texScaleDown.width, (float)i / (float)texScaleDown.height);
                texScaleDown.SetPixel(j, i, newColor);
            }
        }
        texScaleDown.Apply();
        return texScaleDown;
    }
}
