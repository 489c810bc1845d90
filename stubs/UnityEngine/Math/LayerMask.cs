// Stand-in for UnityEngine's math types: LayerMask (built-in layer names only).
namespace UnityEngine
{
	public struct LayerMask
	{
		static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null, "Terrain" };

		int m_Mask;

		public int value { get { return m_Mask; } set { m_Mask = value; } }

		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
		public static implicit operator LayerMask(int intVal) { LayerMask m = new LayerMask(); m.m_Mask = intVal; return m; }

		public static int NameToLayer(string layerName)
		{
			for (int i = 0; i < names.Length; i++) if (names[i] != null && names[i] == layerName) return i;
			return -1;
		}
		public static string LayerToName(int layer) { return layer >= 0 && layer < names.Length && names[layer] != null ? names[layer] : ""; }
		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			foreach (string n in layerNames) { int l = NameToLayer(n); if (l != -1) mask |= 1 << l; }
			return mask;
		}
	}
}
