namespace VacuumShaders.MeshMaterializer
{
	using UnityEngine;
	using System.Collections.Generic;
	using System;
	using System.Linq;

	using Object = UnityEngine.Object;


	public static partial class MMGenerator
	{
		private static Mesh CopyMeshAsFlat(ref Mesh _mesh)
		{
			Vector3[] vertices = _mesh.vertices;
			Vector3[] normals = _mesh.normals;
			Vector4[] tangents = _mesh.tangents;

			List<Vector4> uv1 = new List<Vector4>(); _mesh.GetUVs(0, uv1);
			List<Vector4> uv2 = new List<Vector4>(); _mesh.GetUVs(1, uv2);
			List<Vector4> uv3 = new List<Vector4>(); _mesh.GetUVs(2, uv3);
			List<Vector4> uv4 = new List<Vector4>(); _mesh.GetUVs(3, uv4);

			Color[] colors = _mesh.colors;
			BoneWeight[] boneWeights = _mesh.boneWeights;

			List<Vector3> vertices_F;
			List<List<int>> triangles_F;

			List<Vector4> uv1_F;
			List<Vector4> uv2_F;
			List<Vector4> uv3_F;
			List<Vector4> uv4_F;

			List<Vector3> normals_F;
			List<Vector4> tangents_F;

			List<Color> colors_F;
			List<BoneWeight> boneWeights_F;


			vertices_F = new List<Vector3>();
			triangles_F = new List<List<int>>();

			uv1_F = new List<Vector4>();
			uv2_F = new List<Vector4>();
			uv3_F = new List<Vector4>();
			uv4_F = new List<Vector4>();

			normals_F = new List<Vector3>();
			tangents_F = new List<Vector4>();

			colors_F = new List<Color>();
			boneWeights_F = new List<BoneWeight>();

			bool flag_1 = true, flag_2 = true, flag_3 = true, flag_4 = true;
			bool flag_normals = true;
			bool flag_tangents = true;
			bool flag_colors = true;
			bool flag_boneWeights = true;

			if (_mesh.uv == null || _mesh.uv.Length != _mesh.vertexCount) flag_1 = false;
			if (_mesh.uv2 == null || _mesh.uv2.Length != _mesh.vertexCount) flag_2 = false;
			if (_mesh.uv3 == null || _mesh.uv3.Length != _mesh.vertexCount) flag_3 = false;
			if (_mesh.uv4 == null || _mesh.uv4.Length != _mesh.vertexCount) flag_4 = false;

			if (_mesh.normals == null || _mesh.normals.Length != _mesh.vertexCount) flag_normals = false;
			if (_mesh.tangents == null || _mesh.tangents.Length != _mesh.vertexCount) flag_tangents = false;
			if (_mesh.colors == null || _mesh.colors.Length != _mesh.vertexCount) flag_colors = false;
			if (_mesh.boneWeights == null || _mesh.boneWeights.Length != _mesh.vertexCount) flag_boneWeights = false;

			int counter = 0;

			for (int i = 0; i < _mesh.subMeshCount; i++)
			{
				int[] triangles = _mesh.GetTriangles(i);

				triangles_F.Add(new List<int>());

				for (int j = 0; j < triangles.Length; j += 3)
				{

					int T_0 = triangles[j];
					int T_1 = triangles[j + 1];
					int T_2 = triangles[j + 2];


					triangles_F[triangles_F.Count - 1].Add(counter++);
					triangles_F[triangles_F.Count - 1].Add(counter++);
					triangles_F[triangles_F.Count - 1].Add(counter++);

					vertices_F.Add(vertices[T_0]);
					vertices_F.Add(vertices[T_1]);
					vertices_F.Add(vertices[T_2]);


					if (flag_1)
					{
						uv1_F.Add(uv1[T_0]);
						uv1_F.Add(uv1[T_1]);
						uv1_F.Add(uv1[T_2]);
					}
					if (flag_2)
					{
						uv2_F.Add(uv2[T_0]);
						uv2_F.Add(uv2[T_1]);
						uv2_F.Add(uv2[T_2]);
					}
					if (flag_3)
					{
						uv3_F.Add(uv3[T_0]);
						uv3_F.Add(uv3[T_1]);
						uv3_F.Add(uv3[T_2]);
					}
					if (flag_4)
					{
						uv4_F.Add(uv4[T_0]);
						uv4_F.Add(uv4[T_1]);
						uv4_F.Add(uv4[T_2]);
					}

					if (flag_normals)
					{
						Vector3 _normal = (normals[T_0] + normals[T_1] + normals[T_2]) / 3;

						_normal = _normal.normalized;

						normals_F.Add(_normal);
						normals_F.Add(_normal);
						normals_F.Add(_normal);
					}
					if (flag_tangents)
					{
						tangents_F.Add(tangents[T_0]);
						tangents_F.Add(tangents[T_1]);
						tangents_F.Add(tangents[T_2]);
					}
					if (flag_colors)
					{
						colors_F.Add(colors[T_0]);
						colors_F.Add(colors[T_1]);
						colors_F.Add(colors[T_2]);
					}
					if (flag_boneWeights)
					{
						boneWeights_F.Add(boneWeights[T_0]);
						boneWeights_F.Add(boneWeights[T_1]);
						boneWeights_F.Add(boneWeights[T_2]);
					}
				}
			}


			Mesh mesh_processed = new Mesh();
			mesh_processed.subMeshCount = _mesh.subMeshCount;

			mesh_processed.hideFlags = HideFlags.HideInHierarchy | HideFlags.NotEditable | HideFlags.DontSave;
			mesh_processed.vertices = vertices_F.ToArray();

			for (int i = 0; i < triangles_F.Count; i++)
				mesh_processed.SetTriangles(triangles_F[i].ToArray(), i);

			if (flag_1)
				mesh_processed.SetUVs(0, new List<Vector4>(uv1_F));

			if (flag_2)
				mesh_processed.SetUVs(1, new List<Vector4>(uv2_F));

			if (flag_3)
				mesh_processed.SetUVs(2, new List<Vector4>(uv3_F));

			if (flag_4)
				mesh_processed.SetUVs(3, new List<Vector4>(uv4_F));


			if (flag_normals)
				mesh_processed.normals = normals_F.ToArray();

			if (flag_tangents)
				mesh_processed.tangents = tangents_F.ToArray();

			if (flag_colors)
				mesh_processed.colors = colors_F.ToArray();

			if (flag_boneWeights)
			{
				mesh_processed.boneWeights = boneWeights_F.ToArray();

				mesh_processed.bindposes = _mesh.bindposes;
			}

			return mesh_processed;
		}



		private static void RemoveSubMeshes(ref Mesh _mesh)
		{
			List<int> textIndices = new List<int>();


			for (int i = 0; i < _mesh.subMeshCount; i++)
				textIndices.AddRange(_mesh.GetTriangles(i));


			_mesh.subMeshCount = 1;
			_mesh.triangles = textIndices.ToArray();
		}



		//TERRAIN-------------------------------------------------
		static void GenerateTerrainChunkGrid(ref Mesh[] terrainMeshes)
		{
			terrainMeshes = new Mesh[mmTerrainToMesh.chunkCountHorizontal * mmTerrainToMesh.chunkCountVertical];

			int counter = -1;
			TerrainData tData = terrain.terrainData;

			int tQuadCountV = mmTerrainToMesh.vertexCountVertical - 1; //chunk vertical quad count
			int tQuadCountH = mmTerrainToMesh.vertexCountHorizontal - 1; //chunk horizontal quad count

			if (tQuadCountV < 1) tQuadCountV = 1;
			if (tQuadCountH < 1) tQuadCountH = 1;



			for (int _hQuadStart = 0; _hQuadStart < mmTerrainToMesh.chunkCountHorizontal; _hQuadStart++)
			{
				for (int _vQuadStart = 0; _vQuadStart < mmTerrainToMesh.chunkCountVertical; _vQuadStart++)
				{
					float _hQuadSize = terrain.terrainData.size.x / mmTerrainToMesh.chunkCountHorizontal;
					float _hQuadStartPoz = _hQuadStart * _hQuadSize;

					float _vQuadSize = terrain.terrainData.size.z / mmTerrainToMesh.chunkCountVertical;
					float _vQuadStartPoz = _vQuadStart * _vQuadSize;




					if (callback != null) callback.Invoke("Generating chunk [" + (counter + 1) + " of " + terrainMeshes.Length + "]  ", (1f + counter) / (mmTerrainToMesh.chunkCountHorizontal * mmTerrainToMesh.chunkCountVertical));






					float _hShift = _hQuadSize / tQuadCountH;
					float _vShift = _vQuadSize / tQuadCountV;

					int tVertexCountV = tQuadCountV + 1 + 2;
					int tVertexCountH = tQuadCountH + 1 + 2;


					List<Vector3> tVertices = new List<Vector3>(tVertexCountH * tVertexCountV);
					List<int> tTriangles = new List<int>((tQuadCountV + 2) * (tQuadCountH + 2) * 2 * 3);
					Vector2[] tUVs = new Vector2[tVertexCountH * tVertexCountV];

					int vertexCounter = -1;

					for (int _v = 0; _v < tVertexCountV; _v++)
					{
						for (int _h = 0; _h < tVertexCountH; _h++)
						{
							Vector3 _skewnessPoz = new Vector3(
								_hQuadStartPoz + _h * _hShift - _hShift,
								0,
								_vQuadStartPoz + _v * _vShift - _vShift);


							_skewnessPoz.y = terrain.SampleHeight(_skewnessPoz);

							vertexCounter++;

							tVertices.Add(_skewnessPoz);

							tUVs[vertexCounter] = new Vector2(
								Mathf.Clamp01(_skewnessPoz.x / tData.size.x),
								Mathf.Clamp01(_skewnessPoz.z / tData.size.z));
						}
					}





					//triangles
					int counter_Relative = 0;
					int counter_Relative2 = 0;
					vertexCounter = -1;

					for (int i = 0; i < tQuadCountV + 2; i++)
					{
						counter_Relative = i * tVertexCountH;
						counter_Relative2 += tVertexCountH;

						for (int j = 0; j < tQuadCountH + 2; j++)
						{
							tTriangles.Add(counter_Relative + j);
							tTriangles.Add(counter_Relative2 + j);
							tTriangles.Add(counter_Relative2 + j + 1);

							tTriangles.Add(counter_Relative + j + 1);
							tTriangles.Add(counter_Relative + j);
							tTriangles.Add(counter_Relative2 + j + 1);

							vertexCounter += 6;
						}
					}




					terrainMeshes[++counter] = new Mesh();
					terrainMeshes[counter].name = CorrectName(terrain.gameObject.name) + string.Format("_x{0}_y{1}", _hQuadStart, _vQuadStart);

					terrainMeshes[counter].vertices = tVertices.ToArray();
					terrainMeshes[counter].triangles = tTriangles.ToArray();
					terrainMeshes[counter].uv = tUVs;

					terrainMeshes[counter].RecalculateBounds();
					terrainMeshes[counter].RecalculateNormals();

					if (!mmOptimize.isEnabled || (mmOptimize.isEnabled && mmOptimize.saveTangent))
					{
						Vector4[] tTangents;

						GenerateTangents(terrainMeshes[counter].vertices,
										 terrainMeshes[counter].triangles,
										 terrainMeshes[counter].normals,
										 terrainMeshes[counter].uv,
										 out tTangents);

						terrainMeshes[counter].tangents = tTangents;
					}
				}
			}
		}
	}
}
