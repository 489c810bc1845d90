// Stand-in for UnityEngine's Mesh, CombineInstance and BoneWeight: vertex channels, sub-meshes, normals, bounds, combining.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Holds no bone indices or weights here; Unity's BoneWeight has four bone indices and four
	/// weights.
	/// </summary>
	public struct BoneWeight { }

	public struct CombineInstance
	{
		public Mesh mesh;
		public int subMeshIndex;
		public Matrix4x4 transform;
	}

	public sealed class Mesh : Object
	{
		Vector3[] m_Vertices, m_Normals;
		Vector4[] m_Tangents;
		Vector4[][] m_UVs = new Vector4[4][];
		Color[] m_Colors;
		BoneWeight[] m_BoneWeights;
		Matrix4x4[] m_Bindposes;
		List<int[]> m_SubMeshes;

		public Mesh()
		{
			Clear();
			isReadable = true;
		}

		/// <summary>
		/// Settable in this stub; in Unity it is read-only.
		/// </summary>
		public bool isReadable { get; set; }
		public Bounds bounds { get; set; }
		public int vertexCount { get { return m_Vertices.Length; } }

		// Getters return copies; a missing channel is an empty array; null or empty clears it.
		static T[] Copy<T>(T[] a) { return a == null ? new T[0] : (T[])a.Clone(); }

		public Vector3[] vertices { get { return Copy(m_Vertices); } set { m_Vertices = Copy(value); } }
		/// <summary>
		/// No length is checked here; Unity rejects normals, tangents, colours and UVs whose count
		/// differs from vertexCount.
		/// </summary>
		public Vector3[] normals { get { return Copy(m_Normals); } set { m_Normals = Copy(value); } }
		public Vector4[] tangents { get { return Copy(m_Tangents); } set { m_Tangents = Copy(value); } }
		public Color[] colors { get { return Copy(m_Colors); } set { m_Colors = Copy(value); } }
		public BoneWeight[] boneWeights { get { return Copy(m_BoneWeights); } set { m_BoneWeights = Copy(value); } }
		public Matrix4x4[] bindposes { get { return Copy(m_Bindposes); } set { m_Bindposes = Copy(value); } }

		public Vector2[] uv { get { return GetVector2UVs(0); } set { SetVector2UVs(0, value); } }
		public Vector2[] uv2 { get { return GetVector2UVs(1); } set { SetVector2UVs(1, value); } }
		public Vector2[] uv3 { get { return GetVector2UVs(2); } set { SetVector2UVs(2, value); } }
		public Vector2[] uv4 { get { return GetVector2UVs(3); } set { SetVector2UVs(3, value); } }

		Vector2[] GetVector2UVs(int channel)
		{
			Vector4[] src = m_UVs[channel];
			Vector2[] result = new Vector2[src.Length];
			for (int i = 0; i < src.Length; i++) result[i] = new Vector2(src[i].x, src[i].y);
			return result;
		}

		void SetVector2UVs(int channel, Vector2[] value)
		{
			Vector4[] dst = new Vector4[value == null ? 0 : value.Length];
			for (int i = 0; i < dst.Length; i++) dst[i] = new Vector4(value[i].x, value[i].y, 0, 0);
			m_UVs[channel] = dst;
		}

		public void GetUVs(int channel, List<Vector4> uvs)
		{
			uvs.Clear();
			uvs.AddRange(m_UVs[channel]);
		}

		public void SetUVs(int channel, List<Vector4> uvs)
		{
			m_UVs[channel] = uvs == null ? new Vector4[0] : uvs.ToArray();
		}

		// All sub-meshes in order; setting makes one sub-mesh.
		public int[] triangles
		{
			get
			{
				List<int> all = new List<int>();
				foreach (int[] sub in m_SubMeshes) all.AddRange(sub);
				return all.ToArray();
			}
			set
			{
				// No index is checked here; Unity rejects triangle arrays whose length is not a
				// multiple of 3 or whose indices reach past vertexCount.
				m_SubMeshes = new List<int[]> { Copy(value) };
			}
		}

		public int subMeshCount
		{
			get { return m_SubMeshes.Count; }
			set
			{
				while (m_SubMeshes.Count > value) m_SubMeshes.RemoveAt(m_SubMeshes.Count - 1);
				while (m_SubMeshes.Count < value) m_SubMeshes.Add(new int[0]);
			}
		}

		/// <summary>
		/// A submesh index out of range throws from the list here; Unity logs an error and returns
		/// an empty array.
		/// </summary>
		public int[] GetTriangles(int submesh) { return Copy(m_SubMeshes[submesh]); }

		public void SetTriangles(int[] triangles, int submesh) { m_SubMeshes[submesh] = Copy(triangles); }

		public void Clear()
		{
			m_Vertices = new Vector3[0];
			m_Normals = new Vector3[0];
			m_Tangents = new Vector4[0];
			for (int i = 0; i < 4; i++) m_UVs[i] = new Vector4[0];
			m_Colors = new Color[0];
			m_BoneWeights = new BoneWeight[0];
			m_Bindposes = new Matrix4x4[0];
			m_SubMeshes = new List<int[]> { new int[0] };
			bounds = new Bounds(Vector3.zero, Vector3.zero);
		}

		public void RecalculateBounds()
		{
			if (m_Vertices.Length == 0) { bounds = new Bounds(Vector3.zero, Vector3.zero); return; }
			Vector3 min = m_Vertices[0], max = m_Vertices[0];
			foreach (Vector3 v in m_Vertices)
			{
				min = Vector3.Min(min, v);
				max = Vector3.Max(max, v);
			}
			bounds = new Bounds((min + max) * 0.5f, max - min);
		}

		// Each vertex gets the sum of its faces' area-weighted normals, normalised; shared positions are not welded.
		public void RecalculateNormals()
		{
			Vector3[] n = new Vector3[m_Vertices.Length];
			foreach (int[] sub in m_SubMeshes)
				for (int i = 0; i + 2 < sub.Length; i += 3)
				{
					int a = sub[i], b = sub[i + 1], c = sub[i + 2];
					Vector3 face = Vector3.Cross(m_Vertices[b] - m_Vertices[a], m_Vertices[c] - m_Vertices[a]);
					n[a] += face;
					n[b] += face;
					n[c] += face;
				}
			for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
			m_Normals = n;
		}

		// Every instance adds all its mesh's vertices moved by its transform and the triangles of its subMeshIndex, all
		// into one sub-mesh (the only way it is called); channels any source has are filled with zero (colours: white)
		// for sources without them. Skin data is not combined.
		public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
		{
			// mergeSubMeshes and useMatrices are ignored in this stub; in Unity, false keeps one
			// sub-mesh per instance or leaves vertices untransformed.
			bool hasNormals = false, hasTangents = false, hasColors = false;
			bool[] hasUV = new bool[4];
			foreach (CombineInstance ci in combine)
			{
				if (ci.mesh == null) continue;
				Mesh m = ci.mesh;
				hasNormals |= m.m_Normals.Length == m.vertexCount && m.vertexCount > 0;
				hasTangents |= m.m_Tangents.Length == m.vertexCount && m.vertexCount > 0;
				hasColors |= m.m_Colors.Length == m.vertexCount && m.vertexCount > 0;
				for (int c = 0; c < 4; c++) hasUV[c] |= m.m_UVs[c].Length == m.vertexCount && m.vertexCount > 0;
			}

			List<Vector3> vertices = new List<Vector3>(), normals = new List<Vector3>();
			List<Vector4> tangents = new List<Vector4>();
			List<Color> colors = new List<Color>();
			List<Vector4>[] uvs = { new List<Vector4>(), new List<Vector4>(), new List<Vector4>(), new List<Vector4>() };
			List<int> merged = new List<int>();

			foreach (CombineInstance ci in combine)
			{
				if (ci.mesh == null) continue;
				Mesh m = ci.mesh;
				int offset = vertices.Count, count = m.vertexCount;
				Matrix4x4 normalMatrix = ci.transform.inverse.transpose;
				for (int i = 0; i < count; i++)
				{
					vertices.Add(ci.transform.MultiplyPoint3x4(m.m_Vertices[i]));
					if (hasNormals)
					{
						Vector3 n = m.m_Normals.Length == count ? m.m_Normals[i] : Vector3.zero;
						normals.Add(normalMatrix.MultiplyVector(n).normalized);
					}
					if (hasTangents)
					{
						Vector4 t = m.m_Tangents.Length == count ? m.m_Tangents[i] : Vector4.zero;
						Vector3 d = ci.transform.MultiplyVector(new Vector3(t.x, t.y, t.z)).normalized;
						tangents.Add(new Vector4(d.x, d.y, d.z, t.w));
					}
					if (hasColors) colors.Add(m.m_Colors.Length == count ? m.m_Colors[i] : Color.white);
					for (int c = 0; c < 4; c++)
						if (hasUV[c]) uvs[c].Add(m.m_UVs[c].Length == count ? m.m_UVs[c][i] : Vector4.zero);
				}
				int[] tris = m.GetTriangles(ci.subMeshIndex);
				for (int i = 0; i < tris.Length; i++) tris[i] += offset;
				merged.AddRange(tris);
			}

			Clear();
			m_Vertices = vertices.ToArray();
			m_Normals = normals.ToArray();
			m_Tangents = tangents.ToArray();
			m_Colors = colors.ToArray();
			for (int c = 0; c < 4; c++) m_UVs[c] = uvs[c].ToArray();
			m_SubMeshes = new List<int[]> { merged.ToArray() };
			RecalculateBounds();
		}
	}
}
