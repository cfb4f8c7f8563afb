/*
 * Draws an eight-direction outline around a UI graphic by copying its vertices eight times with
 * offsets, scaled down for best-fit text. The three properties mark the graphic's vertices dirty
 * when changed, so ModifyMesh runs again. ModifyMesh chains eight ApplyShadow passes, each turning
 * a block of vertices into offset, recoloured copies while appending the originals behind them. It
 * then replaces the helper's contents with the grown stream.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UnityEngine.UI.Extensions
{
    [AddComponentMenu("UI/Effects/Extensions/Nicer Outline")]
    public class NicerOutline : BaseMeshEffect
    {
        [SerializeField]
        private Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);

        [SerializeField]
        private Vector2 m_EffectDistance = new Vector2(1f, -1f);

        [SerializeField]
        private bool m_UseGraphicAlpha = true;

        public Color effectColor
        {
            get { return m_EffectColor; }
            set
            {
                m_EffectColor = value;
                if (graphic != null)
                    graphic.SetVerticesDirty();
            }
        }

        public Vector2 effectDistance
        {
            set
            {
                // Each axis is clamped to the range -600 to 600, so (700, -5) becomes (600, -5).
                // The equality check runs after clamping, so setting 700 while 600 is stored
                // changes nothing.
                if (value.x > 600)
                    value.x = 600;
                if (value.x < -600)
                    value.x = -600;

                if (value.y > 600)
                    value.y = 600;
                if (value.y < -600)
                    value.y = -600;

                if (m_EffectDistance == value)
                    return;

                m_EffectDistance = value;

                if (graphic != null)
                    graphic.SetVerticesDirty();
            }

            get { return m_EffectDistance; }
        }

        public bool useGraphicAlpha
        {
            get { return m_UseGraphicAlpha; }
            set
            {
                m_UseGraphicAlpha = value;
                if (graphic != null)
                    graphic.SetVerticesDirty();
            }
        }

        protected void ApplyShadowZeroAlloc(List<UIVertex> verts, Color32 color, int start, int end, float x, float y)
        {
            UIVertex vt;

            // Reserving double the current count up front lets the loop append up to Count items
            // without the list reallocating partway through.
            var neededCpacity = verts.Count * 2;
            if (verts.Capacity < neededCpacity)
                verts.Capacity = neededCpacity;

            // The bounds come from the arguments, so items appended during the loop are not
            // revisited.
            for (int i = start; i < end; ++i)
            {
                vt = verts[i];
                // The untouched vertex is appended and the one at i is rewritten as the shadow,
                // which keeps shadows ahead of the originals in draw order.
                verts.Add(vt);

                Vector3 v = vt.position;
                v.x += x;
                v.y += y;
                vt.position = v;

                var newColor = color;
                if (m_UseGraphicAlpha)
                    newColor.a = (byte)((newColor.a * verts[i].color.a) / 255);
                vt.color = newColor;

                verts[i] = vt;
            }
        }

        protected void ApplyShadow(List<UIVertex> verts, Color32 color, int start, int end, float x, float y)
        {
            var neededCpacity = verts.Count * 2;
            if (verts.Capacity < neededCpacity)
                verts.Capacity = neededCpacity;

            ApplyShadowZeroAlloc(verts, color, start, end, x, y);
        }

        public override void ModifyMesh(VertexHelper vh)
        {
            if (!IsActive())
                return;

            var verts = new List<UIVertex>();
            vh.GetUIVertexStream(verts);

            var text = GetComponent<Text>();

            float fontScale = 1f;
            // Example: best-fit chose size 30 with a maximum of 41, so the scale is 30 / 40 = 0.75
            // and a distance of (1, -1) becomes (0.75, -0.75).
            if (text && text.resizeTextForBestFit)
            {
                fontScale = (float)text.cachedTextGenerator.fontSizeUsedForBestFit / (text.resizeTextMaxSize - 1);
            }

            var effectDistanceX = effectDistance.x * fontScale;
            var effectDistanceY = effectDistance.y * fontScale;

            // Before each pass, start takes the previous end and end is read before the list
            // grows, so each pass covers exactly the originals the previous pass appended. With N
            // vertices the stream ends at 9N, with the unshifted text last.
            int start = 0;
            int end = verts.Count;
            ApplyShadow(verts, effectColor, start, verts.Count, effectDistanceX, effectDistanceY);

            start = end;
            end = verts.Count;
            ApplyShadow(verts, effectColor, start, verts.Count, effectDistanceX, -effectDistanceY);

            start = end;
            end = verts.Count;
            ApplyShadow(verts, effectColor, start, verts.Count, -effectDistanceX, effectDistanceY);

            start = end;
            end = verts.Count;
            ApplyShadow(verts, effectColor, start, verts.Count, -effectDistanceX, -effectDistanceY);

            start = end;
            end = verts.Count;
            // These last four passes add the axis-aligned offsets between the four diagonal ones.
            ApplyShadow(verts, effectColor, start, verts.Count, effectDistanceX, 0);

            start = end;
            end = verts.Count;
            ApplyShadow(verts, effectColor, start, verts.Count, -effectDistanceX, 0);

            start = end;
            end = verts.Count;
            ApplyShadow(verts, effectColor, start, verts.Count, 0, effectDistanceY);

            start = end;
            end = verts.Count;
            ApplyShadow(verts, effectColor, start, verts.Count, 0, -effectDistanceY);

            // The helper is cleared first because AddUIVertexTriangleStream appends; without
            // clearing, the original triangles would be drawn twice.
            vh.Clear();
            vh.AddUIVertexTriangleStream(verts);
        }
    }
}
