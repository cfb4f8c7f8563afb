// Stand-in for UnityEngine.Texture / Texture2D / RenderTexture / RenderBuffer (Unity engine): plain stored sizes and pixels, nothing is drawn.
using System;

namespace UnityEngine
{
	public enum TextureFormat
	{
		Alpha8 = 1,
		ARGB4444 = 2,
		RGB24 = 3,
		RGBA32 = 4,
		ARGB32 = 5
	}

	public enum CubemapFace
	{
		Unknown = -1,
		PositiveX = 0,
		NegativeX = 1,
		PositiveY = 2,
		NegativeY = 3,
		PositiveZ = 4,
		NegativeZ = 5
	}

	public struct RenderBuffer
	{
	}

	public class Texture : Object
	{
		protected int m_Width;
		protected int m_Height;

		public virtual int width { get { return m_Width; } set { m_Width = value; } }
		public virtual int height { get { return m_Height; } set { m_Height = value; } }
	}

	public class Texture2D : Texture
	{
		Color[] m_Pixels;
		TextureFormat m_Format;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
		{
			m_Width = width;
			m_Height = height;
			m_Format = textureFormat;
			m_Pixels = new Color[Math.Max(0, width * height)];
		}

		public TextureFormat format { get { return m_Format; } }

		public void SetPixel(int x, int y, Color color)
		{
			if (x >= 0 && y >= 0 && x < m_Width && y < m_Height)
				m_Pixels[y * m_Width + x] = color;
		}

		public Color GetPixel(int x, int y)
		{
			if (m_Width == 0 || m_Height == 0) return Color.clear;
			x = Mathf.Clamp(x, 0, m_Width - 1);
			y = Mathf.Clamp(y, 0, m_Height - 1);
			return m_Pixels[y * m_Width + x];
		}

		public Color GetPixelBilinear(float u, float v)
		{
			return GetPixel((int)(u * m_Width), (int)(v * m_Height));
		}

		public void Apply() { }

		public void ReadPixels(Rect source, int destX, int destY) { }

		// Nothing is rendered, so the encoded image is an empty byte array.
		public byte[] EncodeToPNG() { return new byte[0]; }

	}

	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth)
		{
			m_Width = width;
			m_Height = height;
		}

		public static RenderTexture active { get; set; }
		public RenderBuffer colorBuffer { get { return new RenderBuffer(); } }
		public RenderBuffer depthBuffer { get { return new RenderBuffer(); } }

	}
}
