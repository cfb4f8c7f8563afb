// Stand-in for UnityEngine.Renderer / MeshRenderer / MeshFilter / Mesh / Light / ReflectionProbe / LODGroup (Unity engine): stored values only.
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled { get; set; } = true;
		public Material sharedMaterial { get; set; }
		public ReflectionProbeUsage reflectionProbeUsage { get; set; } = ReflectionProbeUsage.BlendProbes;
		public LightProbeUsage lightProbeUsage { get; set; } = LightProbeUsage.BlendProbes;
		public Transform probeAnchor { get; set; }
		public bool receiveShadows { get; set; } = true;
		public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
	}

	public class MeshRenderer : Renderer
	{
	}

	public class Mesh : Object
	{
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public int[] triangles { get; set; } = new int[0];
		public Color[] colors { get; set; } = new Color[0];

		public void Clear() { vertices = new Vector3[0]; triangles = new int[0]; colors = new Color[0]; }

		/// <summary>
		/// Source colors and subMeshIndex are ignored, so colors keep their old value; Unity
		/// combines vertex colors too.
		/// </summary>
		public void CombineMeshes(CombineInstance[] combine)
		{
			List<Vector3> v = new List<Vector3>();
			List<int> t = new List<int>();
			foreach (CombineInstance c in combine)
			{
				if (c.mesh == null) continue;
				int offset = v.Count;
				foreach (Vector3 p in c.mesh.vertices) v.Add(c.transform.MultiplyPoint3x4(p));
				foreach (int i in c.mesh.triangles) t.Add(i + offset);
			}
			vertices = v.ToArray();
			triangles = t.ToArray();
		}
	}

	public struct CombineInstance
	{
		public Mesh mesh { get; set; }
		public Matrix4x4 transform { get; set; }
		public int subMeshIndex { get; set; }
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }
	}

	public class Light : Behaviour
	{
		public Color color { get; set; } = Color.white;
		public float intensity { get; set; } = 1f;
	}

	public class ReflectionProbe : Behaviour
	{
		static int s_NextId;
		/// <summary>
		/// Nothing is rendered; only the next value of a counter shared by every probe is returned.
		/// </summary>
		public int RenderProbe() { return ++s_NextId; }
	}

	public class LODGroup : Component
	{
	}
}
