// Stand-in for UnityEngine.Light and TextMesh: settings that hold their values.
namespace UnityEngine
{
	public sealed class Light : Behaviour
	{
		public float intensity { get; set; } = 1f;
	}

	public sealed class TextMesh : Component
	{
		public string text { get; set; } = "";
		public Color color { get; set; } = Color.white;
		public int fontSize { get; set; }
	}
}
