// Stand-in for UnityEngine.Physics (placeholder until the physics part lands).
namespace UnityEngine
{
	public static partial class Physics
	{
		internal static void Step(float dt) { }
	}
}
