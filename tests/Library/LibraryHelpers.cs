// Builders for the library tests: textures, meshes, renderers and terrains made in code.
using System;
using UnityEngine;
using VacuumShaders.MeshMaterializer;
using Xunit;

namespace Tests.Library
{
	/// <summary>
	/// Builders that MaterializerTests imports with a using static; the mesh, texture, material and
	/// terrain builders each make new objects, so no test shares a mesh or texture with another.
	/// </summary>
	static class Lib
	{
		// Pixels rows from the bottom; a single colour fills the texture.
		public static Texture2D Tex(int width, int height, params Color[] pixels)
		{
			Texture2D texture = new Texture2D(width, height);
			Color[] px = new Color[width * height];
			// One colour fills every pixel; otherwise pixels needs at least width * height
			// entries, or pixels[i] throws.
			for (int i = 0; i < px.Length; i++) px[i] = pixels.Length == 1 ? pixels[0] : pixels[i];
			texture.SetPixels(px);
			// Apply with no arguments leaves the texture readable for the bake; tests that want an
			// unreadable texture call Apply(false, true) on it afterwards.
			texture.Apply();
			return texture;
		}

		// A unit quad facing up, uv from uvMin to uvMax; vertices (0,0) (1,0) (0,1) (1,1).
		public static Mesh Quad(float uvMin = 0, float uvMax = 1)
		{
			Mesh mesh = new Mesh { name = "Quad" };
			mesh.vertices = new Vector3[] { new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(0, 0, 1), new Vector3(1, 0, 1) };
			// Quad(0.25f, 0.75f) puts the four uvs on the texel centres of a 2x2 texture, so
			// bilinear sampling returns exact texels.
			mesh.uv = new Vector2[] { new Vector2(uvMin, uvMin), new Vector2(uvMax, uvMin), new Vector2(uvMin, uvMax), new Vector2(uvMax, uvMax) };
			// This winding gives +y normals after RecalculateNormals: for 0, 2, 1 the cross of
			// (0,0,1) and (1,0,0) is (0,1,0).
			mesh.triangles = new int[] { 0, 2, 1, 2, 3, 1 };
			mesh.RecalculateNormals();
			return mesh;
		}

		// Two quads sharing the edge x = 1, one sub-mesh each (vertices 1 and 4 are shared).
		public static Mesh Panel()
		{
			Mesh mesh = new Mesh { name = "Panel" };
			mesh.vertices = new Vector3[] { new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(2, 0, 0), new Vector3(0, 0, 1), new Vector3(1, 0, 1), new Vector3(2, 0, 1) };
			mesh.uv = new Vector2[] { new Vector2(0, 0), new Vector2(0.5f, 0), new Vector2(1, 0), new Vector2(0, 1), new Vector2(0.5f, 1), new Vector2(1, 1) };
			// subMeshCount has to be 2 before SetTriangles can fill index 1; sub-mesh 0 is the
			// quad from x 0 to 1 and sub-mesh 1 the quad from x 1 to 2.
			mesh.subMeshCount = 2;
			mesh.SetTriangles(new int[] { 0, 3, 1, 3, 4, 1 }, 0);
			mesh.SetTriangles(new int[] { 1, 4, 2, 4, 5, 2 }, 1);
			mesh.RecalculateNormals();
			return mesh;
		}

		// A floor (z from gap to 3, vertices 0-1 near the wall, 2-3 far) and a wall at z = 0 facing it (vertices 4-7); uv all 0.
		public static Mesh Corner(float gap)
		{
			Mesh mesh = new Mesh { name = "Corner" };
			mesh.vertices = new Vector3[] { new Vector3(0, 0, gap), new Vector3(2, 0, gap), new Vector3(0, 0, 3), new Vector3(2, 0, 3),
				new Vector3(0, 0, 0), new Vector3(2, 0, 0), new Vector3(0, 2, 0), new Vector3(2, 2, 0) };
			// The floor faces +y and the wall triangle 4, 5, 6 faces +z, toward the floor; with
			// gap 0 floor vertices 0 and 1 sit on wall vertices 4 and 5.
			mesh.triangles = new int[] { 0, 2, 1, 2, 3, 1, 4, 5, 6, 5, 7, 6 };
			mesh.uv = new Vector2[8];
			mesh.RecalculateNormals();
			return mesh;
		}

		public static Material Mat(Color tint, Texture2D main = null, Texture2D second = null)
		{
			// Decal has the _MainTex and _DecalTex slots, and material.color writes _Color, the
			// three names Tx reads.
			Material material = new Material(Shader.Find("Legacy Shaders/Decal")) { name = "Decal" };
			material.color = tint;
			material.SetTexture("_MainTex", main);
			material.SetTexture("_DecalTex", second);
			return material;
		}

		public static MeshRenderer Obj(Mesh mesh, params Material[] materials)
		{
			GameObject go = new GameObject("Obj");
			go.AddComponent<MeshFilter>().sharedMesh = mesh;
			MeshRenderer renderer = go.AddComponent<MeshRenderer>();
			// The materials' order follows the sub-meshes; Obj(mesh) with no materials gives an
			// empty array, which the checks tests rely on.
			renderer.sharedMaterials = materials;
			return renderer;
		}

		public static MMData_MeshTextureAndColor Tx(string second = "")
		{
			// Tint comes from _Color and the first texture from _MainTex; BakeBlend passes
			// "_DecalTex" as the second texture's name.
			return new MMData_MeshTextureAndColor { isEnabled = true, colorName = "_Color", texture_1_Name = "_MainTex", texture_2_Name = second };
		}

		public static MMData_AmbientOcclusion Ao(int layer)
		{
			// Ao(30) gives the mask 1 << 30; only scene colliders on that layer can occlude.
			return new MMData_AmbientOcclusion { isEnabled = true, layerMask = 1 << layer, range = 1.5f };
		}

		public static Mesh Bake(Renderer renderer, params MMData[] data)
		{
			Mesh mesh;
			// Bake keeps the mesh and drops the info codes; tests that assert on the codes call
			// Check instead.
			Check(renderer, out mesh, data);
			return mesh;
		}

		public static MMGenerator.CONVERTION_INFO[] Check(Renderer renderer, out Mesh mesh, params MMData[] data)
		{
			MMGenerator.CONVERTION_INFO[] info;
			string[] full;
			// The full messages are thrown away; tests that assert on them call MaterializeMesh
			// directly.
			mesh = MMGenerator.MaterializeMesh(renderer, out info, out full, data);
			return info;
		}

		// Heights rise along z from 0 to size.y; layer weights (grass 0.25, rock 0.75) are the same everywhere.
		public static Terrain Ramp()
		{
			TerrainData data = new TerrainData();
			data.heightmapResolution = 9;
			data.size = new Vector3(8, 2, 8);
			float[,] heights = new float[9, 9];
			for (int z = 0; z < 9; z++)
				for (int x = 0; x < 9; x++) heights[z, x] = z / 8f;
			data.SetHeights(0, 0, heights);
			// Both layer textures are one flat colour, so tile sizes change no colour, only the
			// scales ExtractTerrainTexturesInfo reports.
			data.splatPrototypes = new SplatPrototype[] { new SplatPrototype { texture = Tex(2, 2, new Color(0, 1, 0, 1)), tileSize = new Vector2(4, 4) },
				new SplatPrototype { texture = Tex(2, 2, Color.red), tileSize = new Vector2(2, 8) } };
			data.alphamapResolution = 8;
			// Indices are [y, x, layer] over the 8x8 alphamap.
			float[,,] weights = new float[8, 8, 2];
			for (int y = 0; y < 8; y++)
				for (int x = 0; x < 8; x++) { weights[y, x, 0] = 0.25f; weights[y, x, 1] = 0.75f; }
			data.SetAlphamaps(0, 0, weights);
			Terrain terrain = new GameObject("Ramp").AddComponent<Terrain>();
			terrain.terrainData = data;
			return terrain;
		}

		public static MMData_TerrainToMesh ToMesh(int vertices, int chunks = 1)
		{
			return new MMData_TerrainToMesh { isEnabled = true, vertexCountHorizontal = vertices, vertexCountVertical = vertices, chunkCountHorizontal = chunks, chunkCountVertical = chunks };
		}

		public static void Near(Color expected, Color actual, float tolerance = 0.02f)
		{
			// Each of the four channels must be within tolerance on its own.
			Assert.True(Math.Abs(expected.r - actual.r) <= tolerance && Math.Abs(expected.g - actual.g) <= tolerance &&
				Math.Abs(expected.b - actual.b) <= tolerance && Math.Abs(expected.a - actual.a) <= tolerance,
				"expected " + expected + " got " + actual);
		}

		public static void Near(float expected, float actual, float tolerance = 0.02f)
		{
			Assert.True(Math.Abs(expected - actual) <= tolerance, "expected " + expected + " got " + actual);
		}
	}
}
