// Stand-in for UnityEngine's lightmap, quality and render settings: LightmapSettings, LightmapData, QualitySettings, RenderSettings.
namespace UnityEngine
{
	public enum ColorSpace { Gamma = 0, Linear = 1 }

	public sealed class LightmapData
	{
		public Texture2D lightmapFar { get; set; }
	}

	public static class LightmapSettings
	{
		static LightmapData[] s_Lightmaps = new LightmapData[0];

		// Indexed by Renderer/Terrain.lightmapIndex; -1 (not lightmapped) throws as any array would.
		public static LightmapData[] lightmaps
		{
			get { return s_Lightmaps; }
			set { s_Lightmaps = value ?? new LightmapData[0]; }
		}
	}

	public static class QualitySettings
	{
		public static ColorSpace activeColorSpace { get; set; } = ColorSpace.Gamma;
	}

	public static class RenderSettings
	{
		public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1);
	}
}
