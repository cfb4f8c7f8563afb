// Stand-in for the Unity UI package's mesh pipeline (UnityEngine.UIVertex, UI.VertexHelper, BaseMeshEffect, Shadow, Outline):
// the vertex lists are kept as plain data so the game's own effects (UI Extensions outlines) run; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	/// <summary>
	/// Carries only position and color; Unity's UIVertex also holds normal, tangent and UV
	/// channels, which effects run here can neither read nor keep.
	/// </summary>
	public struct UIVertex
	{
		public Vector3 position;
		public Color32 color;
	}
}

namespace UnityEngine.UI
{
	public class VertexHelper : IDisposable
	{
		readonly List<UIVertex> m_Verts = new List<UIVertex>();
		readonly List<int> m_Indices = new List<int>();

		public VertexHelper() { }

		public VertexHelper(Mesh m)
		{
			Vector3[] positions = m.vertices;
			Color[] colors = m.colors;
			for (int i = 0; i < positions.Length; i++)
				m_Verts.Add(new UIVertex { position = positions[i], color = i < colors.Length ? colors[i] : Color.white });
			m_Indices.AddRange(m.triangles);
		}

		public void Clear() { m_Verts.Clear(); m_Indices.Clear(); }
		public void Dispose() { Clear(); }

		public void AddUIVertexTriangleStream(List<UIVertex> verts)
		{
			if (verts == null)
				return;
			int start = m_Verts.Count;
			m_Verts.AddRange(verts);
			for (int i = 0; i < verts.Count; i++)
				m_Indices.Add(start + i);
		}

		public void GetUIVertexStream(List<UIVertex> stream)
		{
			if (stream == null)
				return;
			stream.Clear();
			foreach (int i in m_Indices)
				stream.Add(m_Verts[i]);
		}

		public void FillMesh(Mesh mesh)
		{
			// Unity throws an ArgumentException when the helper holds 65000 or more vertices; this
			// stub fills a mesh of any size.
			mesh.Clear();
			Vector3[] positions = new Vector3[m_Verts.Count];
			Color[] colors = new Color[m_Verts.Count];
			for (int i = 0; i < m_Verts.Count; i++)
			{
				positions[i] = m_Verts[i].position;
				colors[i] = m_Verts[i].color;
			}
			mesh.vertices = positions;
			mesh.colors = colors;
			mesh.triangles = m_Indices.ToArray();
		}
	}

	[ExecuteInEditMode]
	public abstract class BaseMeshEffect : UIBehaviour
	{
		[NonSerialized] Graphic m_Graphic;

		protected Graphic graphic
		{
			get
			{
				if (m_Graphic == null)
					m_Graphic = GetComponent<Graphic>();
				return m_Graphic;
			}
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			if (graphic != null)
				graphic.SetVerticesDirty();
		}

		protected override void OnDisable()
		{
			if (graphic != null)
				graphic.SetVerticesDirty();
			base.OnDisable();
		}

		public virtual void ModifyMesh(Mesh mesh)
		{
			using (VertexHelper vh = new VertexHelper(mesh))
			{
				ModifyMesh(vh);
				vh.FillMesh(mesh);
			}
		}

		public abstract void ModifyMesh(VertexHelper vh);
	}

	public class Shadow : BaseMeshEffect
	{
		Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);
		Vector2 m_EffectDistance = new Vector2(1f, -1f);
		bool m_UseGraphicAlpha = true;

		const float kMaxEffectDistance = 600f;

		public Color effectColor
		{
			get { return m_EffectColor; }
			set { m_EffectColor = value; if (graphic != null) graphic.SetVerticesDirty(); }
		}

		public Vector2 effectDistance
		{
			get { return m_EffectDistance; }
			set
			{
				value.x = Mathf.Clamp(value.x, -kMaxEffectDistance, kMaxEffectDistance);
				value.y = Mathf.Clamp(value.y, -kMaxEffectDistance, kMaxEffectDistance);
				if (m_EffectDistance == value)
					return;
				m_EffectDistance = value;
				if (graphic != null)
					graphic.SetVerticesDirty();
			}
		}

		public bool useGraphicAlpha
		{
			get { return m_UseGraphicAlpha; }
			set { m_UseGraphicAlpha = value; if (graphic != null) graphic.SetVerticesDirty(); }
		}

		protected void ApplyShadowZeroAlloc(List<UIVertex> verts, Color32 color, int start, int end, float x, float y)
		{
			int neededCapacity = verts.Count + end - start;
			if (verts.Capacity < neededCapacity)
				verts.Capacity = neededCapacity;
			for (int i = start; i < end; ++i)
			{
				UIVertex vt = verts[i];
				verts.Add(vt);
				Vector3 v = vt.position;
				v.x += x;
				v.y += y;
				vt.position = v;
				Color32 newColor = color;
				if (m_UseGraphicAlpha)
					newColor.a = (byte)((newColor.a * verts[i].color.a) / 255);
				vt.color = newColor;
				verts[i] = vt;
			}
		}

		protected void ApplyShadow(List<UIVertex> verts, Color32 color, int start, int end, float x, float y)
		{
			ApplyShadowZeroAlloc(verts, color, start, end, x, y);
		}

		public override void ModifyMesh(VertexHelper vh)
		{
			if (!IsActive())
				return;
			List<UIVertex> output = new List<UIVertex>();
			vh.GetUIVertexStream(output);
			ApplyShadow(output, effectColor, 0, output.Count, effectDistance.x, effectDistance.y);
			vh.Clear();
			vh.AddUIVertexTriangleStream(output);
		}
	}

	public class Outline : Shadow
	{
		public override void ModifyMesh(VertexHelper vh)
		{
			if (!IsActive())
				return;
			List<UIVertex> verts = new List<UIVertex>();
			vh.GetUIVertexStream(verts);
			int start = 0;
			int end = verts.Count;
			ApplyShadowZeroAlloc(verts, effectColor, start, verts.Count, effectDistance.x, effectDistance.y);
			start = end;
			end = verts.Count;
			ApplyShadowZeroAlloc(verts, effectColor, start, verts.Count, effectDistance.x, -effectDistance.y);
			start = end;
			end = verts.Count;
			ApplyShadowZeroAlloc(verts, effectColor, start, verts.Count, -effectDistance.x, effectDistance.y);
			start = end;
			end = verts.Count;
			ApplyShadowZeroAlloc(verts, effectColor, start, verts.Count, -effectDistance.x, -effectDistance.y);
			vh.Clear();
			vh.AddUIVertexTriangleStream(verts);
		}
	}
}
