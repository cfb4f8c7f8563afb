/*
 * Draws four copies of the mesh, offset diagonally, as a Shadow-based outline, scaling the offset
 * by the font size best-fit sizing chose. It works on the Mesh overload of ModifyMesh: it reads
 * the vertices, appends the shadow copies and writes the result back into the same mesh.
 */
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.UI.Extensions
{

    [AddComponentMenu("UI/Effects/Extensions/BestFit Outline")]
    public class BestFitOutline : Shadow
    {
        protected BestFitOutline(){}
        public override void ModifyMesh(Mesh mesh) {
            if (!this.IsActive())
                return;
            var verts = new List<UIVertex>();
            using (VertexHelper vh = new VertexHelper(mesh))
                vh.GetUIVertexStream(verts);
            var text = GetComponent<Text>();
            float angle = 1f;
            // text may be null
            if (text && text.resizeTextForBestFit)
            {
                // Example: best-fit size 19 with a maximum of 21 gives 19 / 20 = 0.95, shrinking
                // the outline offset by that factor.
                angle = (float)text.cachedTextGenerator.fontSizeUsedForBestFit/(text.resizeTextMaxSize-1);
            }
            int start = 0;
            int end = verts.Count;
            // Each pass turns the vertices from start onward into shifted shadow copies and
            // appends fresh originals after them. The next pass then works on those appended
            // vertices, so the unshifted text ends up last and is drawn on top.
            ApplyShadowZeroAlloc(verts, base.effectColor, start, verts.Count, base.effectDistance.x*angle, base.effectDistance.y*angle);
            start = end;
            end = verts.Count;
            ApplyShadowZeroAlloc(verts, base.effectColor, start, verts.Count, base.effectDistance.x*angle, -base.effectDistance.y*angle);
            start = end;
            end = verts.Count;
            ApplyShadowZeroAlloc(verts, base.effectColor, start, verts.Count, -base.effectDistance.x*angle, base.effectDistance.y*angle);
            start = end;
            end = verts.Count;
            ApplyShadowZeroAlloc(verts, base.effectColor, start, verts.Count, -base.effectDistance.x*angle, -base.effectDistance.y*angle);
            // A fresh VertexHelper rebuilds the triangles from the grown stream, and FillMesh
            // overwrites the mesh that was passed in.
            using (VertexHelper vh2 = new VertexHelper())
            {
                vh2.AddUIVertexTriangleStream(verts);
                vh2.FillMesh(mesh);
            }
        }
    }
}
