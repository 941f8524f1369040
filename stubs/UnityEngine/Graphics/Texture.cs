// Stand-in for UnityEngine.Texture / Texture2D / RenderTexture / TextureFormat: images as plain objects with a size and, once asked for, their pixels; nothing is drawn.
using System;

namespace UnityEngine
{
	public enum TextureFormat
	{
		Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, BGRA32 = 14,
		ETC_RGB4 = 34, ETC2_RGBA8 = 47, ASTC_RGB_4x4 = 48,
	}

	public class Texture : Object
	{
		protected int m_Width;
		protected int m_Height;

		public int width { get { return m_Width; } }
		public int height { get { return m_Height; } }
	}

	public class Texture2D : Texture
	{
		Color[] m_Pixels;		// made when first asked for
		int m_UpdateCount;		// times the pixels were applied

		static Texture2D s_White;

		// A placeholder for missing art: a blank texture with no pixels.
		public Texture2D() { }

		public Texture2D(int width, int height)
		{
			m_Width = width;
			m_Height = height;
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }

		public static Texture2D whiteTexture
		{
			get
			{
				if (s_White == null)
				{
					s_White = new Texture2D(4, 4);
					s_White.name = "UnityWhite";
					Color[] pixels = s_White.GetPixels();
					for (int i = 0; i < pixels.Length; i++) pixels[i] = Color.white;
					s_White.SetPixels(pixels);
				}
				return s_White;
			}
		}

		// Takes a PNG or JPEG file: the texture gets the image's size. Other data fails and leaves an 8x8 texture, as Unity does.
		public bool LoadImage(byte[] data)
		{
			int w, h;
			bool ok = ImageSize.Read(data, out w, out h);
			if (!ok) { w = 8; h = 8; }
			m_Width = w;
			m_Height = h;
			m_Pixels = null;
			return ok;
		}

		public Color[] GetPixels()
		{
			if (m_Pixels == null) m_Pixels = new Color[m_Width * m_Height];
			return (Color[])m_Pixels.Clone();
		}

		public void SetPixels(Color[] colors)
		{
			if (colors.Length != m_Width * m_Height) throw new ArgumentException("Array size must be at least width*height");
			m_Pixels = (Color[])colors.Clone();
		}

		public void Apply()
		{
			m_UpdateCount++;
		}
	}

	public class RenderTexture : Texture
	{
		// A placeholder render target, as the scene holds one.
		public RenderTexture() { }
	}

	// Reads the size of an image from the header of a PNG or JPEG file.
	static class ImageSize
	{
		public static bool Read(byte[] d, out int width, out int height)
		{
			width = height = 0;
			if (d == null) return false;
			// PNG: signature, then the IHDR chunk with width and height as big-endian ints
			if (d.Length >= 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
			{
				width = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
				height = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
				return width > 0 && height > 0;
			}
			// JPEG: walk the segments to a start-of-frame marker (C0..CF except C4, C8, CC)
			if (d.Length >= 4 && d[0] == 0xFF && d[1] == 0xD8)
			{
				int i = 2;
				while (i + 9 < d.Length)
				{
					if (d[i] != 0xFF) { i++; continue; }
					byte marker = d[i + 1];
					if (marker == 0xFF) { i++; continue; }
					int len = (d[i + 2] << 8) | d[i + 3];
					if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
					{
						height = (d[i + 5] << 8) | d[i + 6];
						width = (d[i + 7] << 8) | d[i + 8];
						return width > 0 && height > 0;
					}
					i += 2 + len;
				}
			}
			return false;
		}
	}
}
