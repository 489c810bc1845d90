// Stand-in for UnityEngine's math types: LayerMask (built-in layer names only).
namespace UnityEngine
{
	public struct LayerMask
	{
		static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null, "Terrain" };

		int m_Mask;

		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
		public static implicit operator LayerMask(int intVal) { LayerMask m = new LayerMask(); m.m_Mask = intVal; return m; }

		/// <summary>
		/// Unity also resolves project layers; here other names give -1.
		/// </summary>
		public static int NameToLayer(string layerName)
		{
			for (int i = 0; i < names.Length; i++) if (names[i] != null && names[i] == layerName) return i;
			return -1;
		}
	}
}
