// Stand-in for UnityEngine.Camera (Unity engine): settings are stored, nothing is rendered.
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
	public enum CameraClearFlags
	{
		Skybox = 1,
		Color = 2,
		SolidColor = 2,
		Depth = 3,
		Nothing = 4
	}

	public class Camera : Behaviour
	{
		readonly List<KeyValuePair<CameraEvent, CommandBuffer>> m_Buffers = new List<KeyValuePair<CameraEvent, CommandBuffer>>();

		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public Color backgroundColor { get; set; } = new Color(0.192f, 0.302f, 0.475f, 0f);
		public RenderTexture targetTexture { get; set; }
		public OpaqueSortMode opaqueSortMode { get; set; }

		// The first enabled camera on an active object (no tags are kept, so any camera counts as main).
		public static Camera main
		{
			get
			{
				foreach (Camera c in FindObjectsOfType<Camera>())
					if (c.isActiveAndEnabled)
						return c;
				return null;
			}
		}

		public void AddCommandBuffer(CameraEvent evt, CommandBuffer buffer) { m_Buffers.Add(new KeyValuePair<CameraEvent, CommandBuffer>(evt, buffer)); }
		public void RemoveCommandBuffer(CameraEvent evt, CommandBuffer buffer) { m_Buffers.RemoveAll(p => p.Key == evt && p.Value == buffer); }
		public void SetReplacementShader(Shader shader, string replacementTag) { }

		// No projection is modelled: the screen point is returned as is.
		public Vector3 ScreenToWorldPoint(Vector3 position) { return position; }
	}
}
