// Stand-in for UnityEngine's Material, Shader (a registry of built-in shaders and their properties) and ProceduralMaterial.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Shader : Object
	{
		// Property name -> default value (Color for colours, float for floats, null for textures).
		internal readonly Dictionary<string, object> properties = new Dictionary<string, object>();

		Shader(string shaderName, params object[] nameDefaultPairs)
		{
			name = shaderName;
			for (int i = 0; i < nameDefaultPairs.Length; i += 2) properties[(string)nameDefaultPairs[i]] = nameDefaultPairs[i + 1];
		}

		// Built-in shaders only; the library's own hidden shaders are not there, so Find returns null for them.
		static readonly Dictionary<string, Shader> s_BuiltIn = Register(
			new Shader("Standard", "_Color", Color.white, "_MainTex", null),
			new Shader("Legacy Shaders/Decal", "_Color", Color.white, "_MainTex", null, "_DecalTex", null));

		static Dictionary<string, Shader> Register(params Shader[] shaders)
		{
			Dictionary<string, Shader> d = new Dictionary<string, Shader>();
			foreach (Shader s in shaders) d[s.name] = s;
			return d;
		}

		public static Shader Find(string name)
		{
			Shader s;
			return name != null && s_BuiltIn.TryGetValue(name, out s) ? s : null;
		}
	}

	public class Material : Object
	{
		Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
		Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
		Dictionary<string, float> m_Floats = new Dictionary<string, float>();
		Dictionary<string, Vector4> m_Vectors = new Dictionary<string, Vector4>();

		public Material(Shader shader)
		{
			this.shader = shader;
		}

		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			m_Colors = new Dictionary<string, Color>(source.m_Colors);
			m_Textures = new Dictionary<string, Texture>(source.m_Textures);
			m_Floats = new Dictionary<string, float>(source.m_Floats);
			m_Vectors = new Dictionary<string, Vector4>(source.m_Vectors);
		}

		public Shader shader { get; set; }

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

		// True for any property the shader declares, even when its texture is null.
		public bool HasProperty(string name)
		{
			return shader != null && name != null && shader.properties.ContainsKey(name);
		}

		public Color GetColor(string name)
		{
			Color c;
			if (m_Colors.TryGetValue(name, out c)) return c;
			object d;
			return shader != null && shader.properties.TryGetValue(name, out d) && d is Color ? (Color)d : new Color(0, 0, 0, 0);
		}

		public void SetColor(string name, Color value) { m_Colors[name] = value; }

		public Texture GetTexture(string name)
		{
			Texture t;
			return m_Textures.TryGetValue(name, out t) ? t : null;
		}

		public void SetTexture(string name, Texture value) { m_Textures[name] = value; }

		// Nothing sets a texture's scale or offset, so they are the defaults.
		public Vector2 GetTextureScale(string name) { return new Vector2(1, 1); }

		public Vector2 GetTextureOffset(string name) { return new Vector2(0, 0); }

		public void SetFloat(string name, float value) { m_Floats[name] = value; }

		public void SetVector(string name, Vector4 value) { m_Vectors[name] = value; }
	}

	// Substance materials: not supported on this platform.
	public sealed class ProceduralMaterial : Material
	{
		ProceduralMaterial() : base((Shader)null) { }

		public static bool isSupported { get { return false; } }
		public bool isReadable { get; set; }
		public void RebuildTexturesImmediately() { }
		public ProceduralTexture GetGeneratedTexture(string textureName) { return null; }
	}

	public sealed class ProceduralTexture : Texture
	{
		ProceduralTexture() { }

		public Color32[] GetPixels32(int x, int y, int blockWidth, int blockHeight) { return new Color32[blockWidth * blockHeight]; }
	}
}
