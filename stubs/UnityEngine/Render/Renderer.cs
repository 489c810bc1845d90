// Stand-in for UnityEngine's Renderer, MeshRenderer, SkinnedMeshRenderer, MeshFilter and TrailRenderer.
namespace UnityEngine
{
	public class Renderer : Component
	{
		Material[] m_Materials = new Material[0];
		bool m_Instanced;

		public bool enabled { get; set; } = true;
		public int lightmapIndex { get; set; } = -1;
		public Vector4 lightmapScaleOffset { get; set; } = new Vector4(1f, 1f, 0f, 0f);

		public Material sharedMaterial
		{
			get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
			set { SetFirst(value); m_Instanced = false; }
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])m_Materials.Clone(); }
			set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); m_Instanced = false; }
		}

		// The renderer's own copies of its shared materials, made on first use.
		public Material material
		{
			get { Instance(); return sharedMaterial; }
			set { SetFirst(value); m_Instanced = true; }
		}

		void SetFirst(Material value)
		{
			if (m_Materials.Length == 0) m_Materials = new Material[1];
			m_Materials[0] = value;
		}

		void Instance()
		{
			if (m_Instanced) return;
			m_Instanced = true;
			for (int i = 0; i < m_Materials.Length; i++)
				if (m_Materials[i] != null) m_Materials[i] = new Material(m_Materials[i]);
		}
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh { get; set; }
	}

	public class TrailRenderer : Renderer
	{
		public float time { get; set; } = 5f;
	}

	public sealed class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }
		// One mesh per filter here: mesh and sharedMesh are the same object.
		public Mesh mesh { get { return sharedMesh; } }
	}
}
