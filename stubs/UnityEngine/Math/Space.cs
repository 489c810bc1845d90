// Stand-in for UnityEngine's math types: Space (for Transform.Rotate/Translate).
namespace UnityEngine
{
	public enum Space { World = 0, Self = 1 }
}
