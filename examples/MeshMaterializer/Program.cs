// The library's example: builds meshes, a group of renderers and a small terrain in code, bakes them with
// MMGenerator's public calls and prints the build info and a few vertex colours.
using System;
using System.Globalization;
using UnityEngine;
using VacuumShaders.MeshMaterializer;

/// <summary>
/// Every object, texture and material is built in code; each section hands them to one MMGenerator
/// call and passes the result to Report.
/// </summary>
static class Program
{
	static void Main()
	{
		// These are reused as out arguments by every call below, so each print sees only the most
		// recent call's info.
		MMGenerator.CONVERTION_INFO[] info;
		string[] infoFull;

		// A panel of two quads, one sub-mesh and one material each: tint, main texture and a decal texture.
		Texture2D checker = Fill(4, 4, (x, y) => (x + y) % 2 == 0 ? Color.white : new Color(0.5f, 0.5f, 0.5f, 1));
		// Fill's row y = 0 is the texture's bottom row, so the opaque yellow rows 0 and 1 cover v
		// from 0 to 0.5 and the upper half is fully transparent; with Panel's UVs, that is the
		// half of each quad nearer z = 0.
		Texture2D decal = Fill(4, 4, (x, y) => y < 2 ? new Color(1, 1, 0, 1) : new Color(0, 0, 0, 0));
		Material left = Decal("Left", new Color(1, 0.6f, 0.6f, 1), checker, decal);
		Material right = Decal("Right", new Color(0.6f, 0.6f, 1, 1), checker, decal);
		// Materials go in sub-mesh order, so left tints sub-mesh 0 and right tints sub-mesh 1.
		Renderer panel = Create("Panel", Panel(), Vector3.zero, null, left, right);

		// An occluder hanging over the left quad.
		GameObject occluder = new GameObject("Occluder");
		// It is centred above the left quad's middle (x 0.5, z 0.5); with the size set next, the
		// box spans x and z from 0.2 to 0.8 and y from 0.35 to 0.45.
		occluder.transform.position = new Vector3(0.5f, 0.4f, 0.5f);
		// Only a collider is added, with no MeshFilter or renderer; the same object is later
		// passed to CanBeCombined.
		occluder.AddComponent<BoxCollider>().size = new Vector3(0.6f, 0.1f, 0.6f);

		// The names match what Decal sets: _Color is the property Material.color writes, and
		// _MainTex and _DecalTex are the two textures.
		MMData_MeshTextureAndColor texture = new MMData_MeshTextureAndColor { isEnabled = true, colorName = "_Color", texture_1_Name = "_MainTex",
			texture_2_Name = "_DecalTex", texture_2_blendType = MMData_MeshTextureAndColor.BLEND_TYPE.Decal, alpha = MMData_MeshTextureAndColor.ALPHA.One };
		// The same ao instance also goes to the group bake and the one-mesh terrain bake; il goes
		// to the first panel bake and the chunked terrain bake.
		MMData_AmbientOcclusion ao = new MMData_AmbientOcclusion { isEnabled = true, rayCount = 64, range = 2, shadowColor = new Color(0.1f, 0.05f, 0.2f, 1) };
		MMData_IndirectLighting il = new MMData_IndirectLighting { isEnabled = true, skyColor = new Color(0.9f, 0.95f, 1, 1) };

		// This runs before samplingType is changed below, so this bake uses that field's default.
		Report("MaterializeMesh (Original)", MMGenerator.MaterializeMesh(panel, out info, out infoFull, texture, ao, il), info, infoFull);

		MMData_SurfaceInfo flat = new MMData_SurfaceInfo { surfaceType = MMData_SurfaceInfo.SURFACE_TYPE.Flat, forceOneSubMaterial = false };
		// This mutates the shared texture settings; the group bake below builds its own settings
		// rather than reusing them.
		texture.samplingType = MMData_MeshTextureAndColor.SAMPLING_TYPE.FlatHard;
		Report("MaterializeMesh (Flat, FlatHard)", MMGenerator.MaterializeMesh(panel, out info, out infoFull, flat, texture), info, infoFull);

		// A group of renderers: three steps under one parent.
		GameObject steps = new GameObject("Steps");
		// Step i sits at (5, 0.3·i, 0.5·i): Create sets the world position before SetParent, which
		// keeps world position by default, so the parent's x of 5 is not added a second time.
		steps.transform.position = new Vector3(5, 0, 0);
		for (int i = 0; i < 3; i++)
		{
			Material tint = new Material(Shader.Find("Standard")) { name = "Step" + i };
			// Lerp by i/2 gives white for step 0, (0.7, 0.9, 0.7) for step 1 and (0.4, 0.8, 0.4)
			// for step 2.
			tint.color = Color.Lerp(Color.white, new Color(0.4f, 0.8f, 0.4f, 1), i / 2f);
			Create("Step" + i, Panel(), new Vector3(5, 0.3f * i, 0.5f * i), steps.transform, tint, tint);
		}
		Console.WriteLine("CanBeCombined(Steps): " + MMGenerator.CanBeCombined(steps.transform));
		Console.WriteLine("CanBeCombined(Occluder): " + MMGenerator.CanBeCombined(occluder.transform));
		MMData_Optimize optimize = new MMData_Optimize { isEnabled = true, saveUV2 = false, saveTangent = false };
		// This is a fresh colour-only setting: the step materials carry a tint but no textures,
		// and the panel's settings now hold FlatHard.
		Report("MaterializeMeshGroup", MMGenerator.MaterializeMeshGroup(steps.transform, out info, out infoFull,
			new MMData_MeshTextureAndColor { isEnabled = true, colorName = "_Color" }, ao, optimize), info, infoFull);

		// A small terrain: a hill, grass on the left and rock on the right.
		Terrain terrain = Hill();
		MMData_TerrainToMesh toMesh = new MMData_TerrainToMesh { isEnabled = true, vertexCountHorizontal = 8, vertexCountVertical = 8 };
		MMData_TerrainTexture splat = new MMData_TerrainTexture { isEnabled = true };

		Mesh[] single = MMGenerator.MaterializeTerrain(terrain, out info, out infoFull, toMesh, splat, ao);
		// Indexing [0] relies on the returned array holding at least one mesh.
		Report("MaterializeTerrain (one mesh)", single[0], info, infoFull);

		// The chained assignment sets both counts to 2; the code below reads chunks[3], so it
		// relies on at least four meshes coming back.
		toMesh.chunkCountHorizontal = toMesh.chunkCountVertical = 2;
		Mesh[] chunks = MMGenerator.MaterializeTerrain(terrain, out info, out infoFull, toMesh, splat, il);
		Console.WriteLine("MaterializeTerrain (2x2 chunks): " + chunks.Length + " meshes of " + chunks[0].vertexCount + " vertices");
		Report("  chunk " + chunks[3].name, chunks[3], info, infoFull);

		// No MMData_TerrainToMesh is passed; the next line prints whether null came back and reads
		// info[0] and infoFull[0], so it relies on both arrays holding an entry.
		Mesh[] refused = MMGenerator.MaterializeTerrain(terrain, out info, out infoFull, splat);
		Console.WriteLine("MaterializeTerrain without TerrainToMesh: " + (refused == null ? "null" : "meshes") + ", " + info[0] + ": " + infoFull[0]);

		// What the terrain holds.
		Texture2D[] splatmaps = MMGenerator.ExtractTerrainSplatmaps(terrain);
		// Hill's weights are about half grass and half rock at the centre column: x 7 gives 7/15 ≈
		// 0.47 rock, and x 8 gives 0.53.
		Console.WriteLine("ExtractTerrainSplatmaps: " + splatmaps.Length + " texture(s), centre " + Format(splatmaps[0].GetPixelBilinear(0.5f, 0.5f)));

		Texture2D[] diffuse, normal;
		Vector2[] uvScale, uvOffset;
		int layers = MMGenerator.ExtractTerrainTexturesInfo(terrain, out diffuse, out normal, out uvScale, out uvOffset);
		// Indexing [1] relies on the two splat layers Hill sets up.
		Console.WriteLine("ExtractTerrainTexturesInfo: " + layers + " layers, " + diffuse[0].name + " x" + uvScale[0].x + ", " + diffuse[1].name + " x" + uvScale[1].x + ", normal maps " + (normal == null ? "none" : "some"));

		Texture2D diffuseMap, normalMap;
		// The last two arguments ask for 64 by 64 maps; the next line reports a null for either
		// out map.
		MMGenerator.ExtractTerrainBasemap(terrain, out diffuseMap, out normalMap, 64, 64);
		Console.WriteLine("ExtractTerrainBasemap: diffuse " + (diffuseMap == null ? "null" : "made") + ", normal " + (normalMap == null ? "null" : "made"));
	}

	/// <summary>
	/// A null mesh still prints its build info, then returns before the colour dump.
	/// </summary>
	static void Report(string title, Mesh mesh, MMGenerator.CONVERTION_INFO[] info, string[] infoFull)
	{
		Console.WriteLine(title + ": " + (mesh == null ? "no mesh" : "'" + mesh.name + "', " + mesh.vertexCount + " vertices, " + mesh.subMeshCount + " sub-mesh(es)"));
		// string.Join formats each CONVERTION_INFO value by its enum name.
		Console.WriteLine("  build info: " + string.Join(", ", info));
		// Newlines inside an entry become spaces, so each entry stays on one indented line.
		foreach (string line in infoFull) Console.WriteLine("    " + line.Replace("\n", " "));
		if (mesh == null) return;

		Color[] colors = mesh.colors;
		// At most four colours print; a mesh without colours gives an empty array, so nothing
		// prints.
		for (int i = 0; i < colors.Length && i < 4; i++) Console.WriteLine("  colour[" + i + "] " + Format(colors[i]));
	}

	static string Format(Color c)
	{
		// Invariant culture keeps '.' as the decimal mark whatever the locale, with two decimals
		// per channel, e.g. (0.70, 0.90, 0.70, 1.00).
		return string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2}, {3:F2})", c.r, c.g, c.b, c.a);
	}

	static Texture2D Fill(int width, int height, Func<int, int, Color> pixel)
	{
		Texture2D texture = new Texture2D(width, height);
		// The array is row-major with y as the row, matching SetPixels, which fills from the
		// bottom row up; it must hold exactly width × height colours.
		Color[] pixels = new Color[width * height];
		for (int y = 0; y < height; y++)
			for (int x = 0; x < width; x++) pixels[y * width + x] = pixel(x, y);
		texture.SetPixels(pixels);
		texture.Apply();
		return texture;
	}

	static Material Decal(string name, Color tint, Texture2D main, Texture2D decal)
	{
		// The legacy Decal shader exposes _MainTex and _DecalTex, the two names set below.
		Material material = new Material(Shader.Find("Legacy Shaders/Decal")) { name = name };
		material.color = tint;
		material.SetTexture("_MainTex", main);
		material.SetTexture("_DecalTex", decal);
		return material;
	}

	// Two unit quads facing up (x 0..2, z 0..1) sharing their middle edge; sub-mesh 0 is the left one.
	static Mesh Panel()
	{
		Mesh mesh = new Mesh { name = "Panel" };
		// Indices 0 to 2 run along z = 0 and 3 to 5 along z = 1; vertices 1 and 4 form the middle
		// edge that both sub-meshes use.
		mesh.vertices = new Vector3[] { new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(2, 0, 0), new Vector3(0, 0, 1), new Vector3(1, 0, 1), new Vector3(2, 0, 1) };
		// Here u is x / 2 and v is z, so the left quad samples u from 0 to 0.5 and the right from
		// 0.5 to 1, which is two columns each of the 4-wide checker.
		mesh.uv = new Vector2[] { new Vector2(0, 0), new Vector2(0.5f, 0), new Vector2(1, 0), new Vector2(0, 1), new Vector2(0.5f, 1), new Vector2(1, 1) };
		// This must come before SetTriangles addresses sub-mesh 1.
		mesh.subMeshCount = 2;
		mesh.SetTriangles(new int[] { 0, 3, 1, 3, 4, 1 }, 0);
		mesh.SetTriangles(new int[] { 1, 4, 2, 4, 5, 2 }, 1);
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();
		return mesh;
	}

	static Renderer Create(string name, Mesh mesh, Vector3 position, Transform parent, params Material[] materials)
	{
		GameObject go = new GameObject(name);
		go.transform.position = position;
		if (parent != null) go.transform.SetParent(parent);
		go.AddComponent<MeshFilter>().sharedMesh = mesh;
		MeshRenderer renderer = go.AddComponent<MeshRenderer>();
		// Array order is sub-mesh order: element i draws sub-mesh i.
		renderer.sharedMaterials = materials;
		return renderer;
	}

	static Terrain Hill()
	{
		TerrainData data = new TerrainData();
		// Seventeen samples a side give 16 cells over the 16-unit width set next.
		data.heightmapResolution = 17;
		data.size = new Vector3(16, 4, 16);
		float[,] heights = new float[17, 17];
		for (int y = 0; y < 17; y++)
			for (int x = 0; x < 17; x++) heights[y, x] = Mathf.Clamp01(1 - Mathf.Sqrt((x - 8) * (x - 8) + (y - 8) * (y - 8)) / 8);
		data.SetHeights(0, 0, heights);

		Texture2D grass = Fill(2, 2, (x, y) => new Color(0.2f, 0.6f + 0.1f * x, 0.1f, 1));
		grass.name = "Grass";
		Texture2D rock = Fill(2, 2, (x, y) => new Color(0.5f, 0.5f, 0.5f + 0.05f * y, 1));
		rock.name = "Rock";
		data.splatPrototypes = new SplatPrototype[] { new SplatPrototype { texture = grass, tileSize = new Vector2(4, 4) }, new SplatPrototype { texture = rock, tileSize = new Vector2(8, 8) } };
		data.alphamapResolution = 16;
		float[,,] weights = new float[16, 16, 2];
		for (int y = 0; y < 16; y++)
			for (int x = 0; x < 16; x++)
			{
				// Rock rises with x and grass falls, so each texel's two weights sum to 1: x = 0
				// is all grass, x = 15 all rock, and x = 5 one third rock.
				weights[y, x, 1] = x / 15f;
				weights[y, x, 0] = 1 - x / 15f;
			}
		data.SetAlphamaps(0, 0, weights);

		Terrain terrain = new GameObject("Hill").AddComponent<Terrain>();
		terrain.terrainData = data;
		// Its 16 by 16 area spans z from 5 to 21, clear of the panel's z range of 0 to 1.
		terrain.transform.position = new Vector3(0, 0, 5);
		return terrain;
	}
}
