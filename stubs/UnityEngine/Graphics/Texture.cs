// Stand-in for UnityEngine's textures: Texture, Texture2D and Cubemap (CPU pixel arrays), RenderTexture and Graphics.Blit (nothing rendered), their enums.
using System;

namespace UnityEngine
{
	public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGBAFloat = 20 }

	public enum TextureWrapMode { Repeat = 0, Clamp = 1 }

	// Thrown by pixel reads and writes on a texture that is not readable.
	public class UnityException : Exception
	{
		public UnityException(string message) : base(message) { }
	}

	public enum CubemapFace { PositiveX = 0, NegativeX = 1, PositiveY = 2, NegativeY = 3, PositiveZ = 4, NegativeZ = 5 }

	public class Texture : Object
	{
		internal int m_Width, m_Height;
		internal bool m_Readable = true;

		public int width { get { return m_Width; } }
		public int height { get { return m_Height; } }
		public TextureWrapMode wrapMode { get; set; }

		internal void CheckReadable()
		{
			if (!m_Readable)
				throw new UnityException("Texture '" + name + "' is not readable, the texture memory can not be accessed from scripts. You can make the texture readable in the Texture Import Settings.");
		}

		internal static int LevelCount(int w, int h)
		{
			int count = 1;
			for (int m = Math.Max(w, h); m > 1; m >>= 1) count++;
			return count;
		}

		internal static int Wrap(int i, int n, TextureWrapMode mode)
		{
			if (mode == TextureWrapMode.Repeat) return ((i % n) + n) % n;
			return i < 0 ? 0 : (i >= n ? n - 1 : i);
		}

		// Texel centres at (i + 0.5) / size, as the GPU samples.
		internal static Color Bilinear(Color[] px, int w, int h, float u, float v, TextureWrapMode mode)
		{
			float fx = u * w - 0.5f, fy = v * h - 0.5f;
			int x0 = (int)Math.Floor(fx), y0 = (int)Math.Floor(fy);
			float tx = fx - x0, ty = fy - y0;
			int xa = Wrap(x0, w, mode), xb = Wrap(x0 + 1, w, mode);
			int ya = Wrap(y0, h, mode), yb = Wrap(y0 + 1, h, mode);
			Color bottom = px[ya * w + xa] * (1 - tx) + px[ya * w + xb] * tx;
			Color top = px[yb * w + xa] * (1 - tx) + px[yb * w + xb] * tx;
			return bottom * (1 - ty) + top * ty;
		}

		// 8-bit formats keep 256 steps per channel; RGB24 has no alpha.
		internal static Color Store(Color c, TextureFormat format)
		{
			if (format == TextureFormat.RGBAFloat) return c;
			c = new Color(Q8(c.r), Q8(c.g), Q8(c.b), Q8(c.a));
			if (format == TextureFormat.RGB24) c.a = 1;
			return c;
		}

		static float Q8(float v)
		{
			return (float)Math.Round(Mathf.Clamp01(v) * 255f, MidpointRounding.AwayFromZero) / 255f;
		}

		// Next mip level by 2x2 box filter (edges clamp for odd or 1-pixel sizes).
		internal static Color[] Downsample(Color[] src, int sw, int sh, TextureFormat format)
		{
			int dw = Math.Max(1, sw >> 1), dh = Math.Max(1, sh >> 1);
			Color[] dst = new Color[dw * dh];
			for (int y = 0; y < dh; y++)
				for (int x = 0; x < dw; x++)
				{
					int x0 = Math.Min(2 * x, sw - 1), x1 = Math.Min(2 * x + 1, sw - 1);
					int y0 = Math.Min(2 * y, sh - 1), y1 = Math.Min(2 * y + 1, sh - 1);
					Color c = (src[y0 * sw + x0] + src[y0 * sw + x1] + src[y1 * sw + x0] + src[y1 * sw + x1]) * 0.25f;
					dst[y * dw + x] = Store(c, format);
				}
			return dst;
		}
	}

	public sealed class Texture2D : Texture
	{
		Color[][] m_Levels;
		TextureFormat m_Format;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
		{
			Allocate(width, height, textureFormat, mipChain);
		}

		void Allocate(int w, int h, TextureFormat format, bool mipChain)
		{
			m_Width = w;
			m_Height = h;
			m_Format = format;
			m_Levels = new Color[mipChain ? LevelCount(w, h) : 1][];
			for (int i = 0; i < m_Levels.Length; i++)
				m_Levels[i] = new Color[LevelWidth(i) * LevelHeight(i)];
		}

		int LevelWidth(int mip) { return Math.Max(1, m_Width >> mip); }
		int LevelHeight(int mip) { return Math.Max(1, m_Height >> mip); }

		public TextureFormat format { get { return m_Format; } }
		public int mipmapCount { get { return m_Levels.Length; } }


		public Color GetPixel(int x, int y)
		{
			CheckReadable();
			return m_Levels[0][Wrap(y, m_Height, wrapMode) * m_Width + Wrap(x, m_Width, wrapMode)];
		}

		public Color GetPixelBilinear(float u, float v)
		{
			CheckReadable();
			return Bilinear(m_Levels[0], m_Width, m_Height, u, v, wrapMode);
		}

		public Color[] GetPixels() { return GetPixels(0); }

		public Color[] GetPixels(int miplevel)
		{
			CheckReadable();
			return (Color[])m_Levels[miplevel].Clone();
		}

		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
		{
			CheckReadable();
			CheckBlock(x, y, blockWidth, blockHeight);
			Color[] result = new Color[blockWidth * blockHeight];
			for (int j = 0; j < blockHeight; j++)
				Array.Copy(m_Levels[0], (y + j) * m_Width + x, result, j * blockWidth, blockWidth);
			return result;
		}

		public void SetPixels(Color[] colors) { SetPixels(colors, 0); }

		public void SetPixels(Color[] colors, int miplevel)
		{
			CheckReadable();
			Color[] level = m_Levels[miplevel];
			if (colors.Length != level.Length)
				throw new ArgumentException("Texture2D.SetPixels: " + colors.Length + " colors given for " + level.Length + " pixels of mip level " + miplevel);
			for (int i = 0; i < level.Length; i++) level[i] = Store(colors[i], m_Format);
		}

		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
		{
			CheckReadable();
			CheckBlock(x, y, blockWidth, blockHeight);
			if (colors.Length != blockWidth * blockHeight)
				throw new ArgumentException("Texture2D.SetPixels: " + colors.Length + " colors given for a " + blockWidth + "x" + blockHeight + " block");
			for (int j = 0; j < blockHeight; j++)
				for (int i = 0; i < blockWidth; i++)
					m_Levels[0][(y + j) * m_Width + x + i] = Store(colors[j * blockWidth + i], m_Format);
		}

		public void SetPixels32(Color32[] colors)
		{
			Color[] c = new Color[colors.Length];
			for (int i = 0; i < c.Length; i++) c[i] = new Color(colors[i].r / 255f, colors[i].g / 255f, colors[i].b / 255f, colors[i].a / 255f);
			SetPixels(c, 0);
		}

		void CheckBlock(int x, int y, int w, int h)
		{
			if (x < 0 || y < 0 || w < 0 || h < 0 || x + w > m_Width || y + h > m_Height)
				throw new ArgumentException("Texture2D: block " + x + "," + y + " " + w + "x" + h + " lies outside the " + m_Width + "x" + m_Height + " texture");
		}

		public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false)
		{
			CheckReadable();
			if (updateMipmaps) BuildMips();
			if (makeNoLongerReadable) m_Readable = false;
		}

		void BuildMips()
		{
			for (int i = 1; i < m_Levels.Length; i++)
				m_Levels[i] = Downsample(m_Levels[i - 1], LevelWidth(i - 1), LevelHeight(i - 1), m_Format);
		}

		public bool Resize(int width, int height)
		{
			return Resize(width, height, m_Format, m_Levels.Length > 1);
		}

		public bool Resize(int width, int height, TextureFormat format, bool hasMipMap)
		{
			CheckReadable();
			Allocate(width, height, format, hasMipMap);
			return true;
		}

		// Nothing is rendered, so there is nothing to read.
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true) { }
	}

	public sealed class Cubemap : Texture
	{
		Color[][][] m_Faces; // [face][mip], rows from the top of each face
		TextureFormat m_Format;

		public Cubemap(int width, TextureFormat format, bool mipmap)
		{
			m_Width = m_Height = width;
			m_Format = format;
			wrapMode = TextureWrapMode.Clamp;
			int levels = mipmap ? LevelCount(width, width) : 1;
			m_Faces = new Color[6][][];
			for (int f = 0; f < 6; f++)
			{
				m_Faces[f] = new Color[levels][];
				for (int i = 0; i < levels; i++) m_Faces[f][i] = new Color[LevelSize(i) * LevelSize(i)];
			}
		}

		int LevelSize(int mip) { return Math.Max(1, m_Width >> mip); }

		public int mipmapCount { get { return m_Faces[0].Length; } }

		public Color GetPixel(CubemapFace face, int x, int y)
		{
			CheckReadable();
			return m_Faces[(int)face][0][Wrap(y, m_Width, TextureWrapMode.Clamp) * m_Width + Wrap(x, m_Width, TextureWrapMode.Clamp)];
		}

		public Color[] GetPixels(CubemapFace face, int miplevel = 0)
		{
			CheckReadable();
			return (Color[])m_Faces[(int)face][miplevel].Clone();
		}

		public void SetPixels(Color[] colors, CubemapFace face, int miplevel = 0)
		{
			CheckReadable();
			Color[] level = m_Faces[(int)face][miplevel];
			if (colors.Length != level.Length)
				throw new ArgumentException("Cubemap.SetPixels: " + colors.Length + " colors given for " + level.Length + " pixels of mip level " + miplevel);
			for (int i = 0; i < level.Length; i++) level[i] = Store(colors[i], m_Format);
		}

		public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false)
		{
			CheckReadable();
			if (updateMipmaps)
				for (int f = 0; f < 6; f++)
					for (int i = 1; i < m_Faces[f].Length; i++)
						m_Faces[f][i] = Downsample(m_Faces[f][i - 1], LevelSize(i - 1), LevelSize(i - 1), m_Format);
			if (makeNoLongerReadable) m_Readable = false;
		}
	}

	public class RenderTexture : Texture
	{
		/// <summary>
		/// The depth argument is neither kept nor used, unlike Unity, where it sets the bits of the
		/// texture's depth buffer.
		/// </summary>
		public RenderTexture(int width, int height, int depth)
		{
			m_Width = width;
			m_Height = height;
			m_Readable = false;
		}

		public static RenderTexture active { get; set; }

		/// <summary>
		/// Every call makes a new texture in this stub, while Unity may hand back a released
		/// texture of the same description from its pool.
		/// </summary>
		public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0)
		{
			return new RenderTexture(width, height, depthBuffer);
		}

		/// <summary>
		/// Releasing does nothing in this stub, while Unity returns the texture to its pool for
		/// reuse.
		/// </summary>
		public static void ReleaseTemporary(RenderTexture temp) { }

		public void DiscardContents() { }
	}

	public static class Graphics
	{
		/// <summary>
		/// Nothing is copied and dest keeps its contents, unlike Unity, which copies source into
		/// dest.
		/// </summary>
		public static void Blit(Texture source, RenderTexture dest) { }

		// Nothing is rendered: the material pass is not run and dest is left as it is.
		public static void Blit(Texture source, RenderTexture dest, Material mat, int pass = -1) { }
	}
}
