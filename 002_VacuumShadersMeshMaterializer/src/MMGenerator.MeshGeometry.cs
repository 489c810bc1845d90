/*
 * Builds and reshapes Unity meshes for the MMGenerator pipeline. CopyMeshAsFlat unwelds a mesh so
 * that every triangle corner gets its own vertex and the three corners share one normal.
 * RemoveSubMeshes merges every submesh's index list into a single submesh.
 * GenerateTerrainChunkGrid cuts the terrain into a grid of chunk meshes. Each chunk carries an
 * extra one-quad ring of border geometry around it, so that normals and tangents at the chunk
 * edges are computed from the neighbouring surface. GenerateTerrainFinalChunks in the other
 * partial file later removes that ring.
 */
namespace VacuumShaders.MeshMaterializer
{
	using UnityEngine;
	using System.Collections.Generic;
	using System;
	using System.Linq;

	using Object = UnityEngine.Object;


	public static partial class MMGenerator
	{
		/// <summary>
		/// Returns a new mesh in which each triangle has three vertices of its own. New vertex k is
		/// corner k mod 3 of the (k/3)-th triangle, counted submesh by submesh, and the new index
		/// lists are simply 0,1,2,… The input mesh is left unchanged.
		/// </summary>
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

			bool hasUV1 = true, hasUV2 = true, hasUV3 = true, hasUV4 = true;
			bool hasNormals = true;
			bool hasTangents = true;
			bool hasColors = true;
			bool hasBoneWeights = true;

			// A channel is copied only when it has exactly one entry per vertex. An absent or
			// mismatched channel is skipped rather than indexed out of range. An empty mesh passes
			// every check, and the loops then add nothing.
			if (_mesh.uv == null || _mesh.uv.Length != _mesh.vertexCount) hasUV1 = false;
			if (_mesh.uv2 == null || _mesh.uv2.Length != _mesh.vertexCount) hasUV2 = false;
			if (_mesh.uv3 == null || _mesh.uv3.Length != _mesh.vertexCount) hasUV3 = false;
			if (_mesh.uv4 == null || _mesh.uv4.Length != _mesh.vertexCount) hasUV4 = false;

			if (_mesh.normals == null || _mesh.normals.Length != _mesh.vertexCount) hasNormals = false;
			if (_mesh.tangents == null || _mesh.tangents.Length != _mesh.vertexCount) hasTangents = false;
			if (_mesh.colors == null || _mesh.colors.Length != _mesh.vertexCount) hasColors = false;
			if (_mesh.boneWeights == null || _mesh.boneWeights.Length != _mesh.vertexCount) hasBoneWeights = false;

			// This counter is shared across all submeshes, so later submeshes keep numbering after
			// earlier ones. Every new vertex index stays unique in the combined vertex list.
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


					if (hasUV1)
					{
						uv1_F.Add(uv1[T_0]);
						uv1_F.Add(uv1[T_1]);
						uv1_F.Add(uv1[T_2]);
					}
					if (hasUV2)
					{
						uv2_F.Add(uv2[T_0]);
						uv2_F.Add(uv2[T_1]);
						uv2_F.Add(uv2[T_2]);
					}
					if (hasUV3)
					{
						uv3_F.Add(uv3[T_0]);
						uv3_F.Add(uv3[T_1]);
						uv3_F.Add(uv3[T_2]);
					}
					if (hasUV4)
					{
						uv4_F.Add(uv4[T_0]);
						uv4_F.Add(uv4[T_1]);
						uv4_F.Add(uv4[T_2]);
					}

					if (hasNormals)
					{
						// The flat normal is the renormalised mean of the three original vertex
						// normals, not a normal computed from the triangle's positions. For
						// example, corner normals (0,1,0), (0,1,0) and (1,0,0) give (0.33,0.67,0),
						// which normalises to about (0.45,0.89,0).
						Vector3 _normal = (normals[T_0] + normals[T_1] + normals[T_2]) / 3;

						_normal = _normal.normalized;

						normals_F.Add(_normal);
						normals_F.Add(_normal);
						normals_F.Add(_normal);
					}
					if (hasTangents)
					{
						tangents_F.Add(tangents[T_0]);
						tangents_F.Add(tangents[T_1]);
						tangents_F.Add(tangents[T_2]);
					}
					if (hasColors)
					{
						colors_F.Add(colors[T_0]);
						colors_F.Add(colors[T_1]);
						colors_F.Add(colors[T_2]);
					}
					if (hasBoneWeights)
					{
						boneWeights_F.Add(boneWeights[T_0]);
						boneWeights_F.Add(boneWeights[T_1]);
						boneWeights_F.Add(boneWeights[T_2]);
					}
				}
			}


			Mesh mesh_processed = new Mesh();
			mesh_processed.subMeshCount = _mesh.subMeshCount;

			// The result is hidden in the hierarchy, not editable and not saved with the scene.
			mesh_processed.hideFlags = HideFlags.HideInHierarchy | HideFlags.NotEditable | HideFlags.DontSave;
			mesh_processed.vertices = vertices_F.ToArray();

			// Vertices must be assigned before the triangles, because SetTriangles rejects indices
			// past the current vertex count.
			for (int i = 0; i < triangles_F.Count; i++)
				mesh_processed.SetTriangles(triangles_F[i].ToArray(), i);

			if (hasUV1)
				mesh_processed.SetUVs(0, new List<Vector4>(uv1_F));

			if (hasUV2)
				mesh_processed.SetUVs(1, new List<Vector4>(uv2_F));

			if (hasUV3)
				mesh_processed.SetUVs(2, new List<Vector4>(uv3_F));

			if (hasUV4)
				mesh_processed.SetUVs(3, new List<Vector4>(uv4_F));


			if (hasNormals)
				mesh_processed.normals = normals_F.ToArray();

			if (hasTangents)
				mesh_processed.tangents = tangents_F.ToArray();

			if (hasColors)
				mesh_processed.colors = colors_F.ToArray();

			if (hasBoneWeights)
			{
				mesh_processed.boneWeights = boneWeights_F.ToArray();

				// Bind poses are copied alongside the bone weights so the weights still refer to
				// matching bone matrices.
				mesh_processed.bindposes = _mesh.bindposes;
			}

			return mesh_processed;
		}



		/// <summary>
		/// Concatenates the index lists of all submeshes in submesh order into one list. It then
		/// collapses the mesh to a single submesh that uses every triangle. Vertices are not
		/// touched.
		/// </summary>
		private static void RemoveSubMeshes(ref Mesh _mesh)
		{
			List<int> triangleIndices = new List<int>();


			for (int i = 0; i < _mesh.subMeshCount; i++)
				triangleIndices.AddRange(_mesh.GetTriangles(i));


			_mesh.subMeshCount = 1;
			_mesh.triangles = triangleIndices.ToArray();
		}



		//TERRAIN-------------------------------------------------
		static void GenerateTerrainChunkGrid(ref Mesh[] terrainMeshes)
		{
			// Replaces terrainMeshes with chunkCountHorizontal × chunkCountVertical new meshes.
			// Each mesh is a regular height-sampled grid covering one chunk plus one extra quad on
			// every side. The array is filled X-major, so chunk (x, y) lands at x *
			// chunkCountVertical + y.
			terrainMeshes = new Mesh[mmTerrainToMesh.chunkCountHorizontal * mmTerrainToMesh.chunkCountVertical];

			int counter = -1;
			TerrainData tData = terrain.terrainData;

			int tQuadCountV = mmTerrainToMesh.vertexCountVertical - 1; //chunk vertical quad count
			int tQuadCountH = mmTerrainToMesh.vertexCountHorizontal - 1; //chunk horizontal quad count

			// A vertex count below 2 still yields one quad per side, so the step sizes below never
			// divide by zero.
			if (tQuadCountV < 1) tQuadCountV = 1;
			if (tQuadCountH < 1) tQuadCountH = 1;



			for (int chunkX = 0; chunkX < mmTerrainToMesh.chunkCountHorizontal; chunkX++)
			{
				for (int chunkY = 0; chunkY < mmTerrainToMesh.chunkCountVertical; chunkY++)
				{
					float chunkSizeX = terrain.terrainData.size.x / mmTerrainToMesh.chunkCountHorizontal;
					float chunkPosX = chunkX * chunkSizeX;

					float chunkSizeY = terrain.terrainData.size.z / mmTerrainToMesh.chunkCountVertical;
					float chunkPosY = chunkY * chunkSizeY;




					// Runs before counter is incremented. The first chunk therefore reports "0 of
					// N" with progress 0, and the last chunk reports N−1 of N.
					if (callback != null) callback.Invoke("Generating chunk [" + (counter + 1) + " of " + terrainMeshes.Length + "]  ", (1f + counter) / (mmTerrainToMesh.chunkCountHorizontal * mmTerrainToMesh.chunkCountVertical));






					float _hShift = chunkSizeX / tQuadCountH;
					float _vShift = chunkSizeY / tQuadCountV;

					// Two extra vertices per axis form the border ring. For example,
					// vertexCountHorizontal 4 gives 3 quads and 6 vertices per row. With a
					// 1000-unit terrain and 2 chunks, _hShift is about 166.7. The first column
					// then sits at chunkPosX − 166.7, outside the chunk.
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
							Vector3 vertexPos = new Vector3(
								chunkPosX + _h * _hShift - _hShift,
								0,
								chunkPosY + _v * _vShift - _vShift);


							vertexPos.y = terrain.SampleHeight(vertexPos);

							vertexCounter++;

							tVertices.Add(vertexPos);

							// UVs are normalised over the whole terrain, not the chunk.
							// Border-ring vertices beyond the terrain edge are clamped into 0..1.
							tUVs[vertexCounter] = new Vector2(
								Mathf.Clamp01(vertexPos.x / tData.size.x),
								Mathf.Clamp01(vertexPos.z / tData.size.z));
						}
					}





					//triangles
					int rowStart = 0;
					int nextRowStart = 0;
					vertexCounter = -1;

					for (int i = 0; i < tQuadCountV + 2; i++)
					{
						rowStart = i * tVertexCountH;
						// nextRowStart is advanced before it is used, so it always equals (i + 1)
						// * tVertexCountH. That value is the first vertex of the row above
						// rowStart.
						nextRowStart += tVertexCountH;

						for (int j = 0; j < tQuadCountH + 2; j++)
						{
							// Each quad is split into two triangles along the same diagonal.
							// GenerateTerrainFinalChunks rebuilds exactly this winding after it
							// trims the ring.
							tTriangles.Add(rowStart + j);
							tTriangles.Add(nextRowStart + j);
							tTriangles.Add(nextRowStart + j + 1);

							tTriangles.Add(rowStart + j + 1);
							tTriangles.Add(rowStart + j);
							tTriangles.Add(nextRowStart + j + 1);

							vertexCounter += 6;
						}
					}




					terrainMeshes[++counter] = new Mesh();
					terrainMeshes[counter].name = CorrectName(terrain.gameObject.name) + string.Format("_x{0}_y{1}", chunkX, chunkY);

					terrainMeshes[counter].vertices = tVertices.ToArray();
					terrainMeshes[counter].triangles = tTriangles.ToArray();
					terrainMeshes[counter].uv = tUVs;

					terrainMeshes[counter].RecalculateBounds();
					// The border ring is still present at this point, so the recalculated normals
					// at the chunk's real edge vertices include the triangles just outside the
					// chunk.
					terrainMeshes[counter].RecalculateNormals();

					// Tangents are skipped only when optimisation is on and tangent saving is off.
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
