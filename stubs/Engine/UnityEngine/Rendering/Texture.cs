// Stand-in for UnityEngine.Texture / Texture2D / RenderTexture / RenderBuffer (Unity engine): plain stored sizes and pixels, nothing is drawn; a texture encodes its stored pixels as PNG.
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
			// No blending: the pixel at the truncated coordinate is returned, clamped to the edge,
			// while Unity interpolates between the four nearest pixels.
			return GetPixel((int)(u * m_Width), (int)(v * m_Height));
		}

		public void Apply() { }

		/// <summary>
		/// The pixels are left unchanged, while Unity copies the given rectangle of the active
		/// render target into this texture.
		/// </summary>
		public void ReadPixels(Rect source, int destX, int destY) { }

		/// <summary>The stored pixels as a PNG file (8-bit RGBA, the top row first).</summary>
		public byte[] EncodeToPNG()
		{
			var raw = new System.IO.MemoryStream();
			using (var z = new System.IO.Compression.ZLibStream(raw, System.IO.Compression.CompressionLevel.Optimal, true))
			{
				for (int y = m_Height - 1; y >= 0; y--)
				{
					z.WriteByte(0);
					for (int x = 0; x < m_Width; x++)
					{
						Color32 c = m_Pixels[y * m_Width + x];
						z.Write(new[] { c.r, c.g, c.b, c.a }, 0, 4);
					}
				}
			}
			var header = new byte[13];
			System.Buffers.Binary.BinaryPrimitives.WriteInt32BigEndian(header, m_Width);
			System.Buffers.Binary.BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), m_Height);
			header[8] = 8;
			header[9] = 6;
			var png = new System.IO.MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			PngChunk(png, "IHDR", header);
			PngChunk(png, "IDAT", raw.ToArray());
			PngChunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void PngChunk(System.IO.Stream png, string type, byte[] data)
		{
			byte[] chunk = new byte[data.Length + 4];
			System.Text.Encoding.ASCII.GetBytes(type, 0, 4, chunk, 0);
			data.CopyTo(chunk, 4);
			uint crc = 0xFFFFFFFF;
			foreach (byte b in chunk)
			{
				crc ^= b;
				for (int k = 0; k < 8; k++)
					crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			var number = new byte[4];
			System.Buffers.Binary.BinaryPrimitives.WriteInt32BigEndian(number, data.Length);
			png.Write(number, 0, 4);
			png.Write(chunk, 0, chunk.Length);
			System.Buffers.Binary.BinaryPrimitives.WriteUInt32BigEndian(number, ~crc);
			png.Write(number, 0, 4);
		}

	}

	public class RenderTexture : Texture
	{
		/// <summary>
		/// The depth argument is not stored, while Unity keeps it as the depth buffer's bit count.
		/// </summary>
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
