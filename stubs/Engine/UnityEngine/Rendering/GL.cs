// Stand-in for UnityEngine.GL / Graphics / ScreenCapture (Unity engine): immediate-mode drawing calls are no-ops.
namespace UnityEngine
{
	public sealed class GL
	{
		public const int TRIANGLES = 4;
		public const int QUADS = 7;
		public const int POINTS = 0;

		public static void Begin(int mode) { }
		public static void End() { }
		public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
		public static void LoadOrtho() { }
		public static void PushMatrix() { }
		public static void PopMatrix() { }
		public static void Vertex3(float x, float y, float z) { }
		public static void TexCoord2(float x, float y) { }
		public static void TexCoord3(float x, float y, float z) { }
	}

	public class Graphics
	{
		public static void SetRenderTarget(RenderBuffer colorBuffer, RenderBuffer depthBuffer) { }
		public static void SetRenderTarget(RenderBuffer[] colorBuffers, RenderBuffer depthBuffer) { }
		/// <summary>
		/// RenderTexture.active is not changed here, while Unity's call switches rendering to rt.
		/// </summary>
		public static void SetRenderTarget(RenderTexture rt, int mipLevel, CubemapFace face) { }
	}

	public class ScreenCapture
	{
		/// <summary>
		/// No file is written here, while Unity saves a PNG of the screen under this name.
		/// </summary>
		public static void CaptureScreenshot(string filename) { }
		public static void CaptureScreenshot(string filename, int superSize) { }
	}
}
