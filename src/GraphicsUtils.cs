/*
 * Static rendering and scene helpers built on Unity's immediate-mode GL calls. The blit methods
 * bind a render target, set the material's _MainTex and pass, then draw a quad, a point list or
 * one oversized triangle. BlitToCubemap repeats a quad for each selected cube face, using
 * direction texture coordinates worked out by SetCubemapTexCoord. The remaining helpers pack
 * floats into Vector4 lists, sync shader keywords with float properties, and strip renderers out
 * of a hierarchy while removing a parent left empty.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GraphicsUtils
{
    public static void MRTBlit(
        RenderTexture src, 
        Material mat, 
        int pass, 
        bool clearColor, 
        params RenderTexture[] target)
    {
        // All targets take their colour buffers at once but share the first target's depth buffer,
        // so target needs at least one entry.
        RenderBuffer[] renderBuffers = new RenderBuffer[target.Length]; 

        for(int i = 0; i < renderBuffers.Length; i++)
        {
            renderBuffers[i] = target[i].colorBuffer;
        }
            

        Graphics.SetRenderTarget(renderBuffers, target[0].depthBuffer);

        // Depth is never cleared, and colour is cleared to transparent only when clearColor is
        // true. LoadOrtho maps the quad's 0 to 1 corners onto the whole target.
        GL.Clear(false, clearColor, Color.clear);
        GL.PushMatrix();
        GL.LoadOrtho();

        mat.SetTexture("_MainTex", src);
        mat.SetPass(pass);

        GL.Begin(GL.QUADS);
        GL.TexCoord2(0.0f, 0.0f); GL.Vertex3(0.0f, 0.0f, 0.1f);
        GL.TexCoord2(1.0f, 0.0f); GL.Vertex3(1.0f, 0.0f, 0.1f);
        GL.TexCoord2(1.0f, 1.0f); GL.Vertex3(1.0f, 1.0f, 0.1f);
        GL.TexCoord2(0.0f, 1.0f); GL.Vertex3(0.0f, 1.0f, 0.1f);
        GL.End();
        GL.PopMatrix();
    }

    public static void BlitGeometryShading(
        RenderTexture src, 
        Material mat, 
        int pass, 
        bool clearColor,
        int threadCount,
        RenderTexture target)
    {
        Graphics.SetRenderTarget(target.colorBuffer, target.depthBuffer);

        GL.Clear(false, clearColor, Color.clear);
        GL.PushMatrix();
        GL.LoadOrtho();

        mat.SetTexture("_MainTex", src);
        mat.SetPass(pass);

        int count = 0;
        int completeLine = threadCount / 4;
        int remainder = (threadCount % 4) == 0 ? 0 : 1;
        int lineCount = completeLine + remainder;

        GL.Begin(GL.POINTS);

        // Emits one point per thread, each carrying its index and the total as texture
        // coordinates, all at the same position. For example, threadCount 10 gives u from 0 to 9,
        // each with v 10.
        for (int i = 0; i < threadCount; i++)
        {
            GL.TexCoord2((float)count++, (float)threadCount);
            GL.Vertex3(0, 0, 0.1f);
        }

        // One more point, with index 0, follows the loop, so threadCount plus one points are drawn
        // in total.
        GL.TexCoord2(0.0f, threadCount); GL.Vertex3(0.0f, 0.0f, 0.1f);
        GL.End();
        GL.PopMatrix();
    }

    public static void BlitFullScreenTriangle(
        RenderTexture src,
        RenderTexture target,
        Material mat, 
        int pass,
        bool clearColor)
    {
        Graphics.SetRenderTarget(target.colorBuffer, target.depthBuffer);
        if (clearColor)
        {
            GL.Clear(false, clearColor, Color.clear);            
        }
        GL.PushMatrix();

        mat.SetTexture("_MainTex", src);
        mat.SetPass(pass);

        // No LoadOrtho here, so the positions go through the current matrices. The triangle spans
        // -1 to 3 on both axes, so it contains the whole -1 to 1 square, whose corner at 1,1 lies
        // on its long edge.
        GL.Begin(GL.TRIANGLES);
                
        GL.Vertex3(-1.0f,-1.0f, 0.0f);
        GL.Vertex3(-1.0f, 3.0f, 0.0f);
        GL.Vertex3( 3.0f,-1.0f, 0.0f);
        GL.End();
        GL.PopMatrix();
    }
    
    public static void SetPass(Material mat, int pass)
    {
        mat.SetPass(pass);
    }
    

    /// <summary>
    /// Always prefer GPU version than CPU version. CPU version isn't supported on a lot of devices
    /// </summary>
    /// <param name="srcCubemap"></param>
    /// <param name="dstCubemap"></param>
    /// <param name="mipLevel"></param>
    /// <param name="faceMask"></param>
    /// <param name="mat"></param>
    /// <param name="pass"></param>
    public static void BlitToCubemap(
        RenderTexture srcCubemap,
        RenderTexture dstCubemap,
        int mipLevel,
        int faceMask,
        Material mat,
        int pass)
    {
        mat.SetTexture("_MainTex", srcCubemap);
        mat.SetPass(pass);
        // Bit i of faceMask selects CubemapFace i: a mask of 3 renders only PositiveX and
        // NegativeX, and 0 renders nothing. The pass set before the loop is used for every face.
        for (int i = 0; i < 6; ++i)
        {
            if (((1 << i) & faceMask) == 0)
                continue;

            var face = (CubemapFace)i;
            Graphics.SetRenderTarget(dstCubemap, mipLevel, face);
            GL.PushMatrix();
            GL.LoadOrtho();

            GL.Begin(GL.QUADS);
            GLCubemapVertex(face, 0.0f, 0.0f, 0.1f);
            GLCubemapVertex(face, 1.0f, 0.0f, 0.1f);
            GLCubemapVertex(face, 1.0f, 1.0f, 0.1f);
            GLCubemapVertex(face, 0.0f, 1.0f, 0.1f);

            GL.End();
            GL.PopMatrix();
        }
    }

    static void GLCubemapVertex(CubemapFace face, float x, float y, float z)
    {
        SetCubemapTexCoord(face, x, y);
        GL.Vertex3(x, y, z);
    }

    static Vector3 _cubemapDir;
    static void SetCubemapTexCoord(CubemapFace face, float x, float y)
    {
        // Maps the quad corner from the 0 to 1 range into -1 to 1, then builds the direction
        // through that point of the face. The centre of PositiveX gives 1,0,0, and its corner 0,0
        // gives 1,1,1, normalized to about 0.577 each.
        x = 2.0f * x - 1.0f;
        y = 2.0f * y - 1.0f;

        switch (face)
        {
            case CubemapFace.PositiveX:
                _cubemapDir.Set(1.0f, -y, -x);
                break;
            case CubemapFace.NegativeX:
                _cubemapDir.Set(-1.0f, -y, x);
                break;
            case CubemapFace.PositiveY:
                _cubemapDir.Set(x, 1.0f, y);
                break;
            case CubemapFace.NegativeY:
                _cubemapDir.Set(x, -1.0f, -y);
                break;
            case CubemapFace.PositiveZ:
                _cubemapDir.Set(x, -y, 1.0f);
                break;
            case CubemapFace.NegativeZ:
                _cubemapDir.Set(-x, -y, -1.0f);
                break;
        }

        _cubemapDir.Normalize();
        GL.TexCoord3(_cubemapDir.x, _cubemapDir.y, _cubemapDir.z);
    }


    /// <summary>
    /// You would need to recreate the cached list every time. Can't just reinitialize the object reference cause it would be removed on restart
    /// </summary>
    /// <param name="list"></param>
    /// <param name="values"></param>
    /// <param name="vectorType"></param>
    public static void SetVectorArray(ref List<Vector4> list, float[] values, int vectorType)
    {
        if (list == null)
            list = new List<Vector4>();

        Vector4 temp = Vector4.zero;

        // Appends to the list without clearing it. Each group of vectorType values fills a vector
        // from x onward, and the remaining components stay zero; six values with vectorType 3 add
        // two vectors with w 0. The length must be a multiple of vectorType, and vectorType must
        // be between 1 and 4.
        for (int i =0; i < values.Length; i += vectorType)
        {
            for(int j =0; j < vectorType; ++j)
            {
                temp[j] = values[i + j];
            }
            list.Add(temp);
        }
    }

    public static void ToggleMaterialKeyword(Material mat, string propName, string keyword)
    {
        // A material without the property is left unchanged. Otherwise any nonzero float enables
        // the keyword and 0 disables it.
        if (!mat.HasProperty(propName))
            return;

        float value = mat.GetFloat(propName);
        if (value != 0)
            mat.EnableKeyword(keyword);
        else
            mat.DisableKeyword(keyword);
    }

    public static void ToggleMaterialKeyword(Material mat, string propName)
    {
        ToggleMaterialKeyword(mat, propName, propName.ToUpper() + "_ON");
    }
    
    public static void RemoveRenderers(ICollection<MeshRenderer> renderers)
    {
        foreach(MeshRenderer mr in renderers)
        {
            RemoveRenderer(mr);
        }
    }

    public static void RemoveRenderer(MeshRenderer renderer)
    {
        // The parent is read before anything is destroyed, since the renderer's transform may be
        // gone afterwards.
        Transform parent = renderer.transform.parent;
        if (renderer.transform.childCount == 0)
        {
            //no child
            GameObject.DestroyImmediate(renderer.gameObject);
        }
        else
        {
            //has child
            //remove components other than transform
            Component[] components = renderer.GetComponents<Component>();
            // When children are present, every component except the Transform is destroyed, so the
            // children keep their place in the hierarchy.
            foreach (Component comp in components)
            {
                if (comp is Transform)
                    continue;

                GameObject.DestroyImmediate(comp);                
            }
        }

        if (parent == null)
            return;

        RemoveRedundantObject(parent);        
    }

    /// <summary>
    /// If no child & only one component (transform), destroy the object
    /// </summary>
    /// <param name="trans"></param>
    public static void RemoveRedundantObject(Transform trans)
    {
        // Only this one level is checked; a grandparent that is left empty in turn is not removed.
        if (trans.childCount == 0 && trans.GetComponents<Component>().Length == 1)
        {
            GameObject.DestroyImmediate(trans.gameObject);
        }
    }
}
