// Stand-in for UnityEngine's math types: Color32 (bytes).
namespace UnityEngine
{
	public struct Color32
	{
		public byte r, g, b, a;
	}
}
