// Stand-in for UnityEngine.ImageConversion (Unity engine): PNG encoding and decoding of a Texture2D (BigGustave underneath).
using System;
using BigGustave;

namespace UnityEngine
{
	public static class ImageConversion
	{
		public static byte[] EncodeToPNG(this Texture2D tex)
		{
			int w = tex.width, h = tex.height;
			byte[] p = tex.Pixels;
			PngBuilder builder = PngBuilder.Create(w, h, true);
			for (int y = 0; y < h; y++)
				for (int x = 0; x < w; x++)
				{
					int i = ((h - 1 - y) * w + x) * 4;
					builder.SetPixel(new Pixel(p[i], p[i + 1], p[i + 2], p[i + 3], false), x, y);
				}
			return builder.Save();
		}

		/// <summary>Reads a PNG into the texture, which takes the image's size; false (texture unchanged) if the data is not a PNG.</summary>
		public static bool LoadImage(this Texture2D tex, byte[] data)
		{
			if (data == null || data.Length == 0) return false;
			Png png;
			try { png = Png.Open(data); }
			catch (Exception) { return false; }
			int w = png.Width, h = png.Height;
			var p = new byte[w * h * 4];
			for (int y = 0; y < h; y++)
				for (int x = 0; x < w; x++)
				{
					Pixel c = png.GetPixel(x, y);
					int i = ((h - 1 - y) * w + x) * 4;
					p[i] = c.R; p[i + 1] = c.G; p[i + 2] = c.B; p[i + 3] = c.A;
				}
			tex.SetSize(w, h, p);
			return true;
		}
	}
}
