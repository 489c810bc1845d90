// Stand-in for UnityEngine's Terrain, TerrainData and SplatPrototype: heightmap sampling, alphamaps and their textures.
using System;

namespace UnityEngine
{
	public sealed class SplatPrototype
	{
		public Texture2D texture { get; set; }
		public Texture2D normalMap { get; set; }
		public Vector2 tileSize { get; set; } = new Vector2(15, 15);
		public Vector2 tileOffset { get; set; } = new Vector2(0, 0);
	}

	public sealed class Terrain : Behaviour
	{
		public TerrainData terrainData { get; set; }
		public int lightmapIndex { get; set; } = -1;
		public Vector4 lightmapScaleOffset { get; set; } = new Vector4(1, 1, 0, 0);

		// Height above the terrain's position: bilinear between heightmap samples, clamped at the edges.
		public float SampleHeight(Vector3 worldPosition)
		{
			TerrainData d = terrainData;
			if (d == null) return 0;
			Vector3 local = worldPosition - transform.position;
			int res = d.heightmapResolution;
			float fx = Mathf.Clamp01(local.x / d.size.x) * (res - 1);
			float fz = Mathf.Clamp01(local.z / d.size.z) * (res - 1);
			int x0 = (int)fx, z0 = (int)fz;
			int x1 = Math.Min(x0 + 1, res - 1), z1 = Math.Min(z0 + 1, res - 1);
			float tx = fx - x0, tz = fz - z0;
			float[,] h = d.heights;
			float near = h[z0, x0] * (1 - tx) + h[z0, x1] * tx;
			float far = h[z1, x0] * (1 - tx) + h[z1, x1] * tx;
			return (near * (1 - tz) + far * tz) * d.size.y;
		}

	}

	public sealed class TerrainData : Object
	{
		internal float[,] heights;        // [y, x], 0..1 of size.y
		float[,,] m_Alphamaps;            // [y, x, layer]
		int m_HeightmapResolution, m_AlphamapResolution;
		SplatPrototype[] m_SplatPrototypes = new SplatPrototype[0];

		public TerrainData()
		{
			size = new Vector3(32, 600, 32);
			heightmapResolution = 33;
			alphamapResolution = 16;
		}

		public Vector3 size { get; set; }

		// Setting the resolution clears the heights.
		public int heightmapResolution
		{
			get { return m_HeightmapResolution; }
			// Any value is stored exactly as given here, while Unity adjusts the heightmap
			// resolution to a power of two plus one.
			set { m_HeightmapResolution = value; heights = new float[value, value]; }
		}

		public void SetHeights(int xBase, int yBase, float[,] heights)
		{
			for (int y = 0; y < heights.GetLength(0); y++)
				for (int x = 0; x < heights.GetLength(1); x++)
				{
					this.heights[yBase + y, xBase + x] = Mathf.Clamp01(heights[y, x]);
				}
		}

		// Setting the prototypes keeps the weights of the layers that remain; a first layer starts at weight 1.
		public SplatPrototype[] splatPrototypes
		{
			get { return (SplatPrototype[])m_SplatPrototypes.Clone(); }
			set
			{
				m_SplatPrototypes = value == null ? new SplatPrototype[0] : (SplatPrototype[])value.Clone();
				ResizeAlphamaps(m_AlphamapResolution, m_Alphamaps);
			}
		}

		// Setting the resolution resets the weights (first layer 1).
		public int alphamapResolution
		{
			get { return m_AlphamapResolution; }
			set { m_AlphamapResolution = value; ResizeAlphamaps(value, null); }
		}

		public int alphamapWidth { get { return m_AlphamapResolution; } }
		public int alphamapHeight { get { return m_AlphamapResolution; } }
		public int alphamapLayers { get { return m_SplatPrototypes.Length; } }

		void ResizeAlphamaps(int res, float[,,] old)
		{
			int layers = m_SplatPrototypes.Length;
			int oldLayers = old == null ? 0 : old.GetLength(2);
			m_Alphamaps = new float[res, res, layers];
			for (int y = 0; y < res; y++)
				for (int x = 0; x < res; x++)
					for (int l = 0; l < layers; l++)
						m_Alphamaps[y, x, l] = l < oldLayers ? old[y, x, l] : (l == 0 ? 1 : 0);
		}

		public float[,,] GetAlphamaps(int x, int y, int width, int height)
		{
			int layers = alphamapLayers;
			float[,,] result = new float[height, width, layers];
			for (int j = 0; j < height; j++)
				for (int i = 0; i < width; i++)
					for (int l = 0; l < layers; l++) result[j, i, l] = m_Alphamaps[y + j, x + i, l];
			return result;
		}

		public void SetAlphamaps(int x, int y, float[,,] map)
		{
			if (map.GetLength(2) != alphamapLayers)
				throw new ArgumentException("TerrainData.SetAlphamaps: map has " + map.GetLength(2) + " layers, the terrain " + alphamapLayers);
			for (int j = 0; j < map.GetLength(0); j++)
				for (int i = 0; i < map.GetLength(1); i++)
					for (int l = 0; l < map.GetLength(2); l++) m_Alphamaps[y + j, x + i, l] = map[j, i, l];
		}

		// One RGBA texture per four layers: layer l is channel l % 4 of texture l / 4.
		public Texture2D[] alphamapTextures
		{
			// Each read builds new textures from the current weights, so writing to them and
			// calling Apply leaves the terrain unchanged. Unity instead hands back the terrain's
			// own splat textures.
			get
			{
				int res = m_AlphamapResolution, layers = alphamapLayers;
				Texture2D[] result = new Texture2D[(layers + 3) / 4];
				for (int t = 0; t < result.Length; t++)
				{
					Color[] px = new Color[res * res];
					for (int y = 0; y < res; y++)
						for (int x = 0; x < res; x++)
						{
							float[] c = new float[4];
							for (int k = 0; k < 4 && 4 * t + k < layers; k++) c[k] = m_Alphamaps[y, x, 4 * t + k];
							px[y * res + x] = new Color(c[0], c[1], c[2], c[3]);
						}
					result[t] = new Texture2D(res, res, TextureFormat.RGBA32, false);
					result[t].name = "SplatAlpha " + t;
					result[t].SetPixels(px);
					result[t].Apply();
				}
				return result;
			}
		}
	}
}
