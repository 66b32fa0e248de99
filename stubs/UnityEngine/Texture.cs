// Stand-in for UnityEngine.Texture, Texture2D, TextureFormat and FilterMode (Unity engine): an image in memory,
// RGBA pixels stored bottom row first as Unity does.
using System;

namespace UnityEngine
{
	/// <summary>
	/// Pixels stay RGBA bytes whichever value is set, whereas Unity's ARGB32 stores alpha first.
	/// </summary>
	public enum TextureFormat { RGBA32 = 4, ARGB32 = 5 }

	public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }

	public class Texture : Object
	{
		internal int m_width;
		internal int m_height;

		public virtual int width { get => m_width; set => throw new NotSupportedException("Texture.width cannot be set"); }
		public virtual int height { get => m_height; set => throw new NotSupportedException("Texture.height cannot be set"); }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
	}

	public class Texture2D : Texture
	{
		byte[] m_pixels;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
		{
			if (width <= 0 || height <= 0) throw new ArgumentException("Texture dimensions must be positive");
			m_width = width;
			m_height = height;
			format = textureFormat;
			name = "";
		}

		public TextureFormat format { get; private set; }

		/// <summary>RGBA bytes, 4 a pixel, rows bottom to top; allocated (transparent black) at first use.</summary>
		internal byte[] Pixels => m_pixels ??= new byte[m_width * m_height * 4];

		internal void SetSize(int width, int height, byte[] pixels)
		{
			m_width = width;
			m_height = height;
			m_pixels = pixels;
		}

		/// <summary>
		/// Coordinates are always clamped here, whereas Unity clamps or repeats them according to
		/// the texture's wrapMode.
		/// </summary>
		public Color GetPixel(int x, int y)
		{
			x = Mathf.Clamp(x, 0, m_width - 1);
			y = Mathf.Clamp(y, 0, m_height - 1);
			int i = (y * m_width + x) * 4;
			byte[] p = Pixels;
			return new Color(p[i] / 255f, p[i + 1] / 255f, p[i + 2] / 255f, p[i + 3] / 255f);
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x < 0 || y < 0 || x >= m_width || y >= m_height) return;
			int i = (y * m_width + x) * 4;
			byte[] p = Pixels;
			p[i] = ToByte(color.r); p[i + 1] = ToByte(color.g); p[i + 2] = ToByte(color.b); p[i + 3] = ToByte(color.a);
		}

		static byte ToByte(float f) => (byte)Math.Round(Mathf.Clamp01(f) * 255f);
	}
}
