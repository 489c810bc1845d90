// The library's features through MMGenerator's public calls, then the rules they rest on.
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using VacuumShaders.MeshMaterializer;
using VacuumShaders.MeshMaterializer.Internal;
using Xunit;
using static Tests.Library.Lib;
using Info = VacuumShaders.MeshMaterializer.MMGenerator.CONVERTION_INFO;
using Blend = VacuumShaders.MeshMaterializer.MMData_MeshTextureAndColor.BLEND_TYPE;
using Alpha = VacuumShaders.MeshMaterializer.MMData_MeshTextureAndColor.ALPHA;
using Sampling = VacuumShaders.MeshMaterializer.MMData_MeshTextureAndColor.SAMPLING_TYPE;

namespace Tests.Library
{
	public class MaterializerTests
	{
		/// <summary>
		/// xUnit builds a new instance for every test, so this runs before each one: it clears the
		/// host, the static callback, the colour space and the scene's lightmaps that other tests
		/// set.
		/// </summary>
		public MaterializerTests()
		{
			Host.Reset();
			MMGenerator.callback = null;
			QualitySettings.activeColorSpace = ColorSpace.Gamma;
			LightmapSettings.lightmaps = new LightmapData[0];
		}

		// ---------------------------------------------------------------- MaterializeMesh, Original

		[Fact]
		public void Original_BakesTintTimesTheTexelsUnderTheUVs()
		{
			Mesh source = Quad(0.25f, 0.75f);
			// Rows from the bottom: white at uv (0.25, 0.25), blue at (0.75, 0.25), green at
			// (0.25, 0.75), grey 0.6 at (0.75, 0.75).
			Texture2D texture = Tex(2, 2, Color.white, new Color(0, 0, 1, 1), new Color(0, 1, 0, 1), new Color(0.6f, 0.6f, 0.6f, 1));
			Mesh mesh = Bake(Obj(source, Mat(new Color(1, 0.4f, 1, 1), texture)), Tx());

			// The bake returns a new mesh and leaves the source without colours.
			Assert.NotSame(source, mesh);
			Assert.Empty(source.colors);
			Assert.Equal(4, mesh.vertexCount);
			Color[] c = mesh.colors;
			Near(new Color(1, 0.4f, 1, 1), c[0]);
			Near(new Color(0, 0, 1, 1), c[1]);
			Near(new Color(0, 0.4f, 0, 1), c[2]);
			// Vertex 3 reads grey 0.6, times the tint (1, 0.4, 1) gives (0.6, 0.24, 0.6).
			Near(new Color(0.6f, 0.24f, 0.6f, 1), c[3]);
		}

		[Fact]
		public void NothingToBake_GivesDefaultColour_LinearInLinearSpace()
		{
			Color colour = new Color(0.2f, 0.6f, 0.9f, 0.5f);
			MMData_SurfaceInfo surface = new MMData_SurfaceInfo { defaultColor = colour };
			// With no feature enabled every vertex takes defaultColor, even though the material is
			// red.
			Assert.All(Bake(Obj(Quad(), Mat(Color.red)), surface).colors, c => Near(colour, c));

			QualitySettings.activeColorSpace = ColorSpace.Linear;
			// In linear space the same default comes out as colour.linear, converted from gamma.
			Assert.All(Bake(Obj(Quad(), Mat(Color.red)), surface).colors, c => Near(colour.linear, c));
		}

		// Main m = (0.6, 0.4, 0.2, 0.6), second s = (0.2, 0.4, 1, 0.2), vertex colour alpha 0.25.
		static Color BakeBlend(Blend blend, Alpha alpha)
		{
			Mesh quad = Quad();
			quad.colors = Enumerable.Repeat(new Color(1, 1, 1, 0.25f), 4).ToArray();
			MMData_MeshTextureAndColor data = Tx("_DecalTex");
			data.texture_2_blendType = blend;
			data.alpha = alpha;
			// The white tint leaves the texels as they are; the vertex colours' rgb is not used
			// because includeVertexColor stays off, only their alpha 0.25 feeds the vertex modes.
			return Bake(Obj(quad, Mat(Color.white, Tex(1, 1, new Color(0.6f, 0.4f, 0.2f, 0.6f)), Tex(1, 1, new Color(0.2f, 0.4f, 1, 0.2f)))), data).colors[0];
		}

		/// <summary>
		/// Expected rgb traced with m and s: Add sums and keeps 1.2 unclamped, Multiply multiplies,
		/// Detail doubles the product, and the alpha modes give m + (s - m) * w, e.g. Decal with w
		/// = s.a 0.2 gives r = 0.6 + (0.2 - 0.6) * 0.2 = 0.52, and VertexColorAlphaInvert with w =
		/// 0.75 gives r = 0.6 - 0.4 * 0.75 = 0.3.
		/// </summary>
		[Theory]
		[InlineData(Blend.Add, 0.8f, 0.8f, 1.2f)]
		[InlineData(Blend.Multiply, 0.12f, 0.16f, 0.2f)]
		[InlineData(Blend.Decal, 0.52f, 0.4f, 0.36f)]
		[InlineData(Blend.Detail, 0.24f, 0.32f, 0.4f)]
		[InlineData(Blend.MainTextureAlpha, 0.36f, 0.4f, 0.68f)]
		[InlineData(Blend.MainTextureAlphaInvert, 0.44f, 0.4f, 0.52f)]
		[InlineData(Blend.SecondTextureAlpha, 0.52f, 0.4f, 0.36f)]
		[InlineData(Blend.SecondTextureAlphaInvert, 0.28f, 0.4f, 0.84f)]
		[InlineData(Blend.VertexColorAlpha, 0.5f, 0.4f, 0.4f)]
		[InlineData(Blend.VertexColorAlphaInvert, 0.3f, 0.4f, 0.8f)]
		public void SecondTexture_BlendModes(Blend blend, float r, float g, float b)
		{
			Near(new Color(r, g, b, 1), BakeBlend(blend, Alpha.One));
		}

		/// <summary>
		/// Expected alphas: m.a 0.6 and 0.4 inverted, s.a 0.2 and 0.8, Add 0.6 + 0.2, Multiply 0.6
		/// * 0.2, Decal 0.6 + (0.2 - 0.6) * 0.2 = 0.52, vertex 0.25 and 0.75.
		/// </summary>
		[Theory]
		[InlineData(Alpha.MainTextureAlpha, 0.6f)]
		[InlineData(Alpha.MainTextureAlphaInvert, 0.4f)]
		[InlineData(Alpha.One, 1f)]
		[InlineData(Alpha.Zero, 0f)]
		[InlineData(Alpha.SeconTextureAlpha, 0.2f)]
		[InlineData(Alpha.SeconTextureAlphaInvert, 0.8f)]
		[InlineData(Alpha.BlendAdd, 0.8f)]
		[InlineData(Alpha.BlendMultiply, 0.12f)]
		[InlineData(Alpha.BlendDecal, 0.52f)]
		[InlineData(Alpha.VertexAlpha, 0.25f)]
		[InlineData(Alpha.VertexAlphaInvert, 0.75f)]
		public void SecondTexture_AlphaModes(Alpha alpha, float a)
		{
			Near(a, BakeBlend(Blend.Multiply, alpha).a);
		}

		// ---------------------------------------------------------------- MaterializeMesh, Flat

		[Fact]
		public void Flat_SplitsVerticesPerFace_OneColourPerSubMesh()
		{
			// forceOneSubMaterial false keeps the Panel's two sub-meshes apart so each face keeps
			// its own material.
			MMData_SurfaceInfo flat = new MMData_SurfaceInfo { surfaceType = MMData_SurfaceInfo.SURFACE_TYPE.Flat, forceOneSubMaterial = false };
			Mesh mesh = Bake(Obj(Panel(), Mat(Color.red), Mat(new Color(0, 0, 1, 1))), flat, Tx());

			// Flat gives every triangle three vertices of its own: 4 triangles make 12 vertices,
			// and sub-mesh 0's indices are renumbered 0 to 5.
			Assert.Equal(12, mesh.vertexCount);
			Assert.Equal(2, mesh.subMeshCount);
			Assert.Equal(new[] { 0, 1, 2, 3, 4, 5 }, mesh.GetTriangles(0));
			Color[] c = mesh.colors;
			for (int i = 0; i < 12; i++) Near(i < 6 ? Color.red : new Color(0, 0, 1, 1), c[i]);
			Assert.All(mesh.normals, n => Near(1, n.y, 1e-4f));

			// Vertex colours are one colour per face under every flat sampling type.
			Mesh coloured = Quad();
			coloured.colors = new[] { Color.red, new Color(0, 1, 0, 1), new Color(0, 0, 1, 1), Color.white };
			MMData_MeshTextureAndColor data = Tx();
			data.includeVertexColor = true;
			data.samplingType = Sampling.FlatSmooth;
			Color[] face = Bake(Obj(coloured, Mat(Color.white)), flat, data).colors;
			// The first face is corners 0, 2, 1: red, blue and green averaged under FlatSmooth
			// gives one third in each channel.
			for (int i = 0; i < 3; i++) Near(new Color(1 / 3f, 1 / 3f, 1 / 3f, 1), face[i]);
		}

		[Theory]
		[InlineData(Sampling.Smooth)]
		[InlineData(Sampling.FlatHard)]
		[InlineData(Sampling.FlatSmooth)]
		[InlineData(Sampling.FlatSmoother)]
		public void Flat_SamplingTypes(Sampling sampling)
		{
			Texture2D texture = Tex(2, 2, Color.black, Color.red, new Color(0, 1, 0, 1), Color.white);
			MMData_MeshTextureAndColor data = Tx();
			data.samplingType = sampling;
			Mesh mesh = Bake(Obj(Quad(), Mat(Color.white, texture)), new MMData_SurfaceInfo { surfaceType = MMData_SurfaceInfo.SURFACE_TYPE.Flat }, data);

			// First face: corners 0, 2, 1 of the quad, uv (0,0) (0,1) (1,0).
			Color[] corner = { texture.GetPixelBilinear(0, 0), texture.GetPixelBilinear(0, 1), texture.GetPixelBilinear(1, 0) };
			Color centre = texture.GetPixelBilinear(1 / 3f, 1 / 3f);
			Color mean = (corner[0] + corner[1] + corner[2]) / 3f;
			for (int i = 0; i < 3; i++)
			{
				// Smooth keeps each corner's sample, FlatHard samples the centroid (1/3, 1/3),
				// FlatSmooth averages the three corners, and FlatSmoother averages the corners and
				// the centroid.
				Color expected = sampling == Sampling.Smooth ? corner[i] : sampling == Sampling.FlatHard ? centre
					: sampling == Sampling.FlatSmooth ? mean : (corner[0] + corner[1] + corner[2] + centre) / 4f;
				Near(expected, mesh.colors[i]);
			}
		}

		// ---------------------------------------------------------------- Ambient occlusion

		static Color[] BakeCorner(float gap, MMData_AmbientOcclusion ao)
		{
			// The white material leaves only the occlusion term in the colours.
			return Bake(Obj(Corner(gap), Mat(Color.white)), ao).colors;
		}

		[Fact]
		public void AmbientOcclusion_CornerVertexDarkerThanOpenOne()
		{
			// No collider is added here, so the darkening comes from the baked mesh's own wall.
			Color[] c = BakeCorner(0.25f, Ao(30));

			// Vertex 0 stands 0.25 from the wall, inside range 1.5.
			Assert.True(c[0].r < 0.9f, "corner " + c[0].r);
			// Vertex 2 at z 3 and vertex 6 on top of the wall are more than 1.5 from any other
			// surface, so nothing occludes them.
			Near(Color.white, c[2], 1e-4f);
			Near(Color.white, c[6], 1e-4f);
		}

		// Power 2, intensity 0.5, shadow colour red; the dirt texture (0.2, 1, 1, 0.6) masks with its alpha.
		[Theory]
		[InlineData(MMData_AmbientOcclusion.SAVE_CHANNEL.Alpha, false)]
		[InlineData(MMData_AmbientOcclusion.SAVE_CHANNEL.RGB, true)]
		[InlineData(MMData_AmbientOcclusion.SAVE_CHANNEL.Alpha, true)]
		public void AmbientOcclusion_PowerIntensityShadowColourDirt(MMData_AmbientOcclusion.SAVE_CHANNEL channel, bool dirt)
		{
			float raw = BakeCorner(0.25f, Ao(30))[0].r;
			MMData_AmbientOcclusion data = Ao(30);
			data.saveChannel = channel;
			data.power = 2;
			data.intensity = 0.5f;
			data.shadowColor = Color.red;
			data.useDirtTexture = data.dirtTextureMaskWithAlpha = dirt;
			data.dirtTexture = Tex(1, 1, new Color(0.2f, 1, 1, 0.6f));

			// Intensity halves the occlusion and power squares it: a raw 0.6 becomes 1 - 0.4 * 0.5
			// = 0.8, then 0.64.
			float ao = Mathf.Pow(1 - (1 - raw) * 0.5f, 2);
			// The dirt texture's alpha 0.6 scales what occlusion remains: 0.64 becomes 1 - 0.36 *
			// 0.6 = 0.784.
			if (dirt) ao = 1 - (1 - ao) * 0.6f;
			float shadowRed = dirt ? 0.2f : 1;
			// RGB mixes the shadow colour, whose red is multiplied by the dirt's 0.2 when dirt is
			// on, into the occluded part; green and blue have no shadow colour and stay ao.
			Color rgb = new Color(shadowRed * (1 - ao) * (1 - ao) + ao, ao, ao, 1);
			float alpha = dirt ? new Color(shadowRed * (1 - ao) + ao, ao, ao).grayscale : ao;
			// With the Alpha channel the rgb stays white and only the alpha carries ao, or, with
			// dirt, the grey level of the shadow-tinted colour.
			Near(channel == MMData_AmbientOcclusion.SAVE_CHANNEL.RGB ? rgb : new Color(1, 1, 1, alpha), BakeCorner(0.25f, data)[0], 1e-3f);
		}

		[Fact]
		public void AmbientOcclusion_SmoothWeldsSeamsAndAveragesWithinRadius()
		{
			MMData_AmbientOcclusion data = Ao(30);
			data.range = 4;
			// Gap 0 puts floor vertices 0 and 1 on wall vertices 4 and 5, so smoothing has
			// coincident pairs to weld.
			Color[] raw = BakeCorner(0, data);
			data.useSmooth = true;
			Color[] welded = BakeCorner(0, data);
			// Each welded pair takes the mean of its two raw values; vertex 2 has no neighbour
			// within the default radius and keeps its raw value.
			Near((raw[0] + raw[4]) / 2, welded[0], 1e-4f);
			Near(welded[0], welded[4], 1e-4f);
			Near(welded[1], welded[5], 1e-4f);
			Near(raw[2], welded[2], 1e-4f);

			// A radius of 10 covers all eight vertices, so each one becomes the mean of all eight
			// raw values.
			data.smoothRadius = 10;
			float mean = raw.Average(c => c.r);
			// The mean must stay below 0.95, so the average is not trivially white.
			Assert.True(mean < 0.95f, "mean " + mean);
			Assert.All(BakeCorner(0, data), c => Near(mean, c.r, 1e-4f));

			// Away from the origin each vertex still counts once (cells whose hashes could collide).
			Renderer far = Obj(Corner(0), Mat(Color.white));
			// Moved and tilted, the vertices land on world positions far from the origin; the
			// smoothed values must still equal the unsmoothed mean at that same placement.
			far.transform.position = new Vector3(-395, -0.5f, -0.5f);
			far.transform.rotation = Quaternion.Euler(45, 0, 0);
			data.useSmooth = false;
			float farMean = Bake(far, data).colors.Average(c => c.r);
			data.useSmooth = true;
			Assert.All(Bake(far, data).colors, c => Near(farMean, c.r, 1e-4f));
		}

		[Fact]
		public void AmbientOcclusion_SceneCollidersOnlyInLayerMask()
		{
			GameObject roof = new GameObject("Roof");
			roof.layer = 9;
			roof.transform.position = new Vector3(0.5f, 0.3f, 0.5f);
			// The 2 x 2 box 0.3 above the quad covers it and sits on layer 9.
			roof.AddComponent<BoxCollider>().size = new Vector3(2, 0.1f, 2);

			// Ao(9) includes the roof and darkens every vertex; Ao(10) leaves it out and the quad
			// stays white.
			Assert.All(Bake(Obj(Quad(), Mat(Color.white)), Ao(9)).colors, c => Assert.True(c.r < 0.5f));
			Assert.All(Bake(Obj(Quad(), Mat(Color.white)), Ao(10)).colors, c => Near(Color.white, c, 1e-4f));
		}

		// ---------------------------------------------------------------- Indirect lighting and lightmap

		static Cubemap Cube()
		{
			Cubemap cube = new Cubemap(4, TextureFormat.RGBA32, false);
			// Face f gets (0.2f, 0.2, 1 - 0.2f), in the CubemapFace order +X, -X, +Y, -Y, +Z, -Z,
			// so +Y is (0.4, 0.2, 0.6) and -Y is (0.6, 0.2, 0.4).
			for (int f = 0; f < 6; f++) cube.SetPixels(Enumerable.Repeat(new Color(0.2f * f, 0.2f, 1 - 0.2f * f, 1), 16).ToArray(), (CubemapFace)f);
			cube.Apply();
			return cube;
		}

		/// <summary>
		/// SolidColor gives skyColor, CubeMap the +Y face under the quad's up normal, and
		/// SceneSkybox RenderSettings.ambientLight.
		/// </summary>
		[Theory]
		[InlineData(MMData_IndirectLighting.SOLVER.SolidColor, 0.2f, 0.4f, 0.6f)]
		[InlineData(MMData_IndirectLighting.SOLVER.CubeMap, 0.4f, 0.2f, 0.6f)]
		[InlineData(MMData_IndirectLighting.SOLVER.SceneSkybox, 0.3f, 0.3f, 0.1f)]
		public void IndirectLighting_Solvers(MMData_IndirectLighting.SOLVER solver, float r, float g, float b)
		{
			RenderSettings.ambientLight = new Color(0.3f, 0.3f, 0.1f, 1);
			MMData_IndirectLighting il = new MMData_IndirectLighting { isEnabled = true, solver = solver, skyColor = new Color(0.2f, 0.4f, 0.6f, 1), cubeMap = Cube() };
			Assert.All(Bake(Obj(Quad(), Mat(Color.white)), il).colors, c => Near(new Color(r, g, b, 1), c));
		}

		[Fact]
		public void IndirectLighting_CubeMapFollowsWorldNormals()
		{
			Renderer renderer = Obj(Quad(), Mat(Color.white));
			// Turned 180 degrees about x the normal points down, so the -Y face colour is
			// expected.
			renderer.transform.rotation = Quaternion.Euler(180, 0, 0);
			MMData_IndirectLighting il = new MMData_IndirectLighting { isEnabled = true, solver = MMData_IndirectLighting.SOLVER.CubeMap, cubeMap = Cube() };
			Near(new Color(0.6f, 0.2f, 0.4f, 1), Bake(renderer, il).colors[0]);
		}

		[Fact]
		public void IndirectLighting_ContrastIntensityThenLightStrength()
		{
			MMData_IndirectLighting il = new MMData_IndirectLighting { isEnabled = true, skyColor = new Color(0.75f, 0.5f, 0.25f, 1), contrast = 2, intensity = 0.5f, lightStrength = 0.2f };
			Color c = Bake(Obj(Quad(), Mat(Color.white)), il).colors[0];
			// Contrast 2 about 0.5 turns (0.75, 0.5, 0.25) into (1, 0.5, 0), intensity 0.5 halves
			// it to (0.5, 0.25, 0), and lightStrength 0.2 adds to give (0.7, 0.45, 0.2).
			Near(new Color(0.7f, 0.45f, 0.2f, c.a), c);
		}

		[Fact]
		public void Lightmap_DecodedThroughLightmapScaleOffset()
		{
			Texture2D lightmap = Tex(2, 1, Color.clear, new Color(0.5f, 0.25f, 0.125f, 0.5f));
			lightmap.wrapMode = TextureWrapMode.Clamp;
			LightmapSettings.lightmaps = new[] { new LightmapData { lightmapFar = lightmap } };
			MeshRenderer renderer = Obj(Quad(), Mat(Color.white));
			renderer.lightmapIndex = 0;
			// Scale 0.25 and offset 0.75 map the quad's u from 0..1 onto 0.75..1, which with
			// clamping and two texels only reads texel 1.
			renderer.lightmapScaleOffset = new Vector4(0.25f, 1, 0.75f, 0);

			MMData_Lightmap data = new MMData_Lightmap { isEnabled = true, lightmapHDR = 4 };
			// The texel decodes as rgb * alpha * lightmapHDR: 0.5 * 0.5 * 4 = 1, then 0.5 and
			// 0.25.
			Assert.All(Bake(renderer, data).colors, c => Near(new Color(1, 0.5f, 0.25f, 1), c, 0.03f));
		}

		// ---------------------------------------------------------------- Displace

		[Theory]
		[InlineData(MMData_MeshDisplace.SAVE_TYPE.DisplaceVertex, 0, 1f, 1f, 1f, 1f)]
		[InlineData(MMData_MeshDisplace.SAVE_TYPE.SaveToColor, 0, 1f, 0f, 0.5f, 1f)]
		[InlineData(MMData_MeshDisplace.SAVE_TYPE.DisplaceVertexAndSaveToColor, 1, 2f, 0.5f, 1f, 0.25f)]
		public void Displace_MovesVerticesOrSavesToColour(MMData_MeshDisplace.SAVE_TYPE saveType, int channel, float power, float y, float rgb, float a)
		{
			MMData_MeshDisplace data = new MMData_MeshDisplace { isEnabled = true, textureName = "_MainTex", readFrom = MMData_MeshDisplace.READ_FROM.R,
				strength = 2, power = power, saveType = saveType, saveChannel = (MMData_MeshDisplace.SAVE_CHANNEL)channel };
			// The texel's r is 0.5; the saved value is r to the power (0.5 or 0.25), and the
			// displacement is that times strength 2 (1 or 0.5).
			Mesh mesh = Bake(Obj(Quad(), Mat(Color.white, Tex(1, 1, new Color(0.5f, 0.25f, 1, 1)))), data);

			// SaveToColor leaves y at 0; channel 0 writes the value to rgb and channel 1 to alpha,
			// leaving rgb white.
			Assert.All(mesh.vertices, v => Near(y, v.y));
			Assert.All(mesh.colors, c => Near(new Color(rgb, rgb, rgb, a), c));
		}

		[Fact]
		public void Displace_RecalculatesNormalsAndTangents()
		{
			Texture2D ramp = Tex(2, 1, Color.black, Color.white);
			ramp.wrapMode = TextureWrapMode.Clamp;
			Mesh source = Quad();
			MMData_MeshDisplace data = new MMData_MeshDisplace { isEnabled = true, textureName = "_MainTex", readFrom = MMData_MeshDisplace.READ_FROM.R };
			Mesh mesh = Bake(Obj(source, Mat(Color.white, ramp)), data);

			// With clamping the ramp reads 0 at u 0 and 1 at u 1, so the quad becomes a slope y =
			// x while the source keeps y 0.
			Near(1, mesh.vertices[1].y);
			Near(0, source.vertices[1].y);
			float h = Mathf.Sqrt(0.5f);
			// A slope rising along x has normal (-h, h, 0) and tangent (h, h, 0) with h =
			// sqrt(0.5).
			Assert.All(mesh.normals, n => Near(new Color(-h, h, 0, 0), new Color(n.x, n.y, n.z, 0), 0.01f));
			Assert.All(mesh.tangents, t => Near(new Color(h, h, 0, -1), new Color(t.x, t.y, t.z, t.w), 0.01f));
		}

		// ---------------------------------------------------------------- Optimize and sub-materials

		[Theory]
		[InlineData("uv")]
		[InlineData("uv2")]
		[InlineData("uv3")]
		[InlineData("uv4")]
		[InlineData("normals")]
		[InlineData("tangents")]
		[InlineData("colors")]
		[InlineData("skin")]
		public void Optimize_DropsOnlyTheChannelItIsTold(string channel)
		{
			Mesh source = Quad();
			// The source carries all eight channels with four entries each, so a count of 4 shows
			// a channel was kept and 0 that it was dropped.
			source.uv2 = source.uv3 = source.uv4 = source.uv;
			source.tangents = new Vector4[4];
			source.boneWeights = new BoneWeight[4];
			source.bindposes = new[] { Matrix4x4.identity };
			MMData_Optimize optimize = new MMData_Optimize { isEnabled = true, saveUV = channel != "uv", saveUV2 = channel != "uv2", saveUV3 = channel != "uv3",
				saveUV4 = channel != "uv4", saveNormal = channel != "normals", saveTangent = channel != "tangents", saveColor = channel != "colors", saveSkin = channel != "skin" };
			Mesh mesh = Bake(Obj(source, Mat(Color.red)), Tx(), optimize);

			int[] counts = { mesh.uv.Length, mesh.uv2.Length, mesh.uv3.Length, mesh.uv4.Length, mesh.normals.Length, mesh.tangents.Length, mesh.colors.Length, mesh.boneWeights.Length };
			int dropped = System.Array.IndexOf(new[] { "uv", "uv2", "uv3", "uv4", "normals", "tangents", "colors", "skin" }, channel);
			for (int i = 0; i < counts.Length; i++) Assert.Equal(i == dropped ? 0 : 4, counts[i]);
		}

		[Fact]
		public void ForceOneSubMaterial_MergesSubMeshes_SharedVertexTakesTheFirstMaterial()
		{
			// With no MMData_SurfaceInfo passed, the Panel's two sub-meshes are merged into one
			// holding all four triangles.
			Mesh merged = Bake(Obj(Panel(), Mat(Color.red), Mat(new Color(0, 0, 1, 1))), Tx());
			Assert.Equal(1, merged.subMeshCount);
			Assert.Equal(12, merged.triangles.Length);
			Color[] c = merged.colors;
			// Vertices 1 and 4 belong to both sub-meshes and take the first material's red; vertex
			// 2 is only in the second and is blue.
			Near(Color.red, c[1]);
			Near(Color.red, c[4]);
			Near(new Color(0, 0, 1, 1), c[2]);

			// forceOneSubMaterial false keeps the two sub-meshes.
			Mesh kept = Bake(Obj(Panel(), Mat(Color.red), Mat(new Color(0, 0, 1, 1))), new MMData_SurfaceInfo { forceOneSubMaterial = false }, Tx());
			Assert.Equal(2, kept.subMeshCount);
		}

		// ---------------------------------------------------------------- Groups

		[Fact]
		public void MaterializeMeshGroup_CombinesChildrenInParentSpace()
		{
			GameObject parent = new GameObject("Group");
			parent.transform.position = new Vector3(10, 0, 0);
			parent.transform.rotation = Quaternion.Euler(0, 90, 0);
			Obj(Quad(), Mat(Color.red)).transform.SetParent(parent.transform, false);
			Renderer second = Obj(Quad(), Mat(new Color(0, 0, 1, 1)));
			second.transform.SetParent(parent.transform, false);
			second.transform.localPosition = new Vector3(3, 0, 0);

			MMGenerator.CONVERTION_INFO[] info;
			string[] full;
			Mesh mesh = MMGenerator.MaterializeMeshGroup(parent.transform, out info, out full,
				new MMData_MeshTextureAndColor { isEnabled = true, colorName = "_Color" }, new MMData_Optimize { isEnabled = true, saveUV = false });

			Assert.Equal(8, mesh.vertexCount);
			// Vertices are in the parent's space: the second child's first vertex sits at its
			// local x 3, whatever the parent's position and rotation.
			Near(3, mesh.vertices[4].x, 1e-4f);
			Color[] c = mesh.colors;
			for (int i = 0; i < 8; i++) Near(i < 4 ? Color.red : new Color(0, 0, 1, 1), c[i]);
			Assert.Empty(mesh.uv);
			// One Ok per child renderer, and afterwards the parent is back at x 10.
			Assert.Equal(new[] { Info.Ok, Info.Ok }, info);
			Near(10, parent.transform.position.x, 1e-4f);
		}

		[Fact]
		public void CanBeCombined_ReportsEachRefusal()
		{
			// Each call hits a different refusal: no parent, no mesh at all, a MeshFilter without
			// a mesh, a skinned child, and 65001 vertices.
			Assert.Equal(MMGenerator.COMBINE_INFO.ParentIsNull, MMGenerator.CanBeCombined(null));
			Assert.Equal(MMGenerator.COMBINE_INFO.NoMeshData, MMGenerator.CanBeCombined(new GameObject("Empty").transform));

			GameObject nullMesh = new GameObject("NullMesh");
			nullMesh.AddComponent<MeshFilter>();
			Assert.Equal(MMGenerator.COMBINE_INFO.SomeMeshesAreNull, MMGenerator.CanBeCombined(nullMesh.transform));

			GameObject skinned = new GameObject("Skinned");
			new GameObject("Child").AddComponent<SkinnedMeshRenderer>().transform.SetParent(skinned.transform, false);
			Assert.Equal(MMGenerator.COMBINE_INFO.SkinnedMeshesCannotCombine, MMGenerator.CanBeCombined(skinned.transform));

			Mesh big = new Mesh { vertices = new Vector3[65001] };
			Assert.Equal(MMGenerator.COMBINE_INFO.VertexCountLimitExceeded, MMGenerator.CanBeCombined(Obj(big).transform));
			Assert.Equal(MMGenerator.COMBINE_INFO.OK, MMGenerator.CanBeCombined(Obj(Quad()).transform));
		}

		// ---------------------------------------------------------------- Terrain

		[Fact]
		public void MaterializeTerrain_8x8VerticesWithHeightsAndSplatColours()
		{
			Terrain terrain = Ramp();
			terrain.transform.position = new Vector3(5, 0, 5);
			MMGenerator.CONVERTION_INFO[] info;
			string[] full;
			// ToMesh(8) samples the terrain on an 8 x 8 grid: 64 vertices and 7 x 7 cells of two
			// triangles, 294 indices.
			Mesh[] meshes = MMGenerator.MaterializeTerrain(terrain, out info, out full, ToMesh(8), new MMData_TerrainTexture { isEnabled = true });

			Mesh mesh = Assert.Single(meshes);
			Assert.Equal(64, mesh.vertexCount);
			Assert.Equal(7 * 7 * 6, mesh.triangles.Length);
			// Vertices stay in terrain space, so height y = z / 4 holds even with the terrain
			// moved to (5, 0, 5).
			Assert.All(mesh.vertices, v => Near(v.z / 4, v.y, 1e-3f));
			// Weights 0.25 green and 0.75 red give (0.75, 0.25, 0) everywhere.
			Assert.All(mesh.colors, c => Near(new Color(0.75f, 0.25f, 0, 1), c));
			Assert.All(mesh.tangents, t => Near(new Color(1, 0, 0, -1), new Color(t.x, t.y, t.z, t.w), 1e-3f));
			Near(5, terrain.transform.position.x, 1e-4f);
			// A splat texture without mipmaps, when mipmaps are asked for, is baked from a copy and stays the terrain's.
			SplatPrototype[] layers = terrain.terrainData.splatPrototypes;
			layers[1].texture = new Texture2D(2, 2, TextureFormat.RGBA32, false);
			terrain.terrainData.splatPrototypes = layers;
			MMGenerator.MaterializeTerrain(terrain, out info, out full, ToMesh(8), new MMData_TerrainTexture { isEnabled = true, useMipmap = true });
			// The no-mipmap splat texture is reported, and the truthiness check shows the
			// terrain's texture object is still alive after the bake.
			Assert.Contains(Info.Terrain_Splatmap_Has_No_Mipmaps, info);
			Assert.True(layers[1].texture);
		}

		[Fact]
		public void MaterializeTerrain_WithoutTerrainToMeshIsRefused()
		{
			MMGenerator.CONVERTION_INFO[] info;
			string[] full;
			Terrain terrain = Ramp();
			terrain.transform.position = new Vector3(5, 0, 5);
			// Without TerrainToMesh nothing is baked, one code and its message come back, and the
			// terrain keeps its position.
			Assert.Null(MMGenerator.MaterializeTerrain(terrain, out info, out full, new MMData_TerrainTexture { isEnabled = true }));
			Assert.Equal(new[] { Info.TerrainToMesh_Is_Not_Active }, info);
			Assert.Equal(new[] { "Terrain To Mesh converter is not active" }, full);
			Assert.Equal(new Vector3(5, 0, 5), terrain.transform.position);
		}

		[Fact]
		public void Terrain_ChunksShareTheirSeams_OptimizeKeepsColoursWithoutUV()
		{
			MMGenerator.CONVERTION_INFO[] info;
			string[] full;
			Mesh[] meshes = MMGenerator.MaterializeTerrain(Ramp(), out info, out full, ToMesh(5, 2), new MMData_TerrainTexture { isEnabled = true },
				new MMData_Optimize { isEnabled = true, saveUV = false });

			// ToMesh(5, 2) cuts the 8-unit terrain into 2 x 2 chunks of 4 units, each with 5 x 5
			// vertices.
			Assert.Equal(4, meshes.Length);
			Assert.All(meshes, m => Assert.Equal(25, m.vertexCount));
			// Index 2 is chunk x1 y0, so chunks are listed column by column.
			Assert.EndsWith("_x1_y0", meshes[2].name);
			Assert.Empty(meshes[0].uv);
			Color[] colors0 = meshes[0].colors, colors2 = meshes[2].colors;
			Vector3[] left = meshes[0].vertices, right = meshes[2].vertices;
			// Both chunks keep terrain-space vertices, so the shared edge lies at x 4 in each.
			int[] edge0 = Enumerable.Range(0, 25).Where(i => Mathf.Abs(left[i].x - 4) < 1e-4f).ToArray();
			int[] edge2 = Enumerable.Range(0, 25).Where(i => Mathf.Abs(right[i].x - 4) < 1e-4f).ToArray();
			Assert.Equal(5, edge0.Length);
			// The edge points must match in z and height, and in colour below, so the seam is
			// closed even though UV was dropped.
			Assert.Equal(edge0.Select(i => left[i].z + " " + left[i].y), edge2.Select(i => right[i].z + " " + right[i].y));
			for (int i = 0; i < 5; i++) Near(colors0[edge0[i]], colors2[edge2[i]], 1e-4f);
		}

		[Fact]
		public void Terrain_ChunksReadTheLightmapThroughLightmapScaleOffsetLikeOneMesh()
		{
			Texture2D lightmap = Tex(4, 4, Enumerable.Range(0, 16).Select(i => new Color(i / 16f, 0.5f, 1 - i / 16f, 0.5f)).ToArray());
			lightmap.wrapMode = TextureWrapMode.Clamp;
			LightmapSettings.lightmaps = new[] { new LightmapData { lightmapFar = lightmap } };
			Terrain terrain = Ramp();
			terrain.lightmapIndex = 0;
			terrain.lightmapScaleOffset = new Vector4(0.5f, 0.5f, 0.5f, 0);
			MMGenerator.CONVERTION_INFO[] info;
			string[] full;
			// Nine vertices along each side of a single mesh and five per chunk both give spacing
			// 1, so (6, 6) is a vertex in the whole mesh and in chunk 3, which covers x and z from
			// 4 to 8.
			Mesh one = MMGenerator.MaterializeTerrain(terrain, out info, out full, ToMesh(9), new MMData_Lightmap { isEnabled = true })[0];
			Mesh chunk = MMGenerator.MaterializeTerrain(terrain, out info, out full, ToMesh(5, 2), new MMData_Lightmap { isEnabled = true })[3];

			// The spot (6, 6) lies in the last chunk.
			System.Func<Mesh, Color> at = m => m.colors[System.Array.FindIndex(m.vertices, v => Mathf.Abs(v.x - 6) < 1e-3f && Mathf.Abs(v.z - 6) < 1e-3f)];
			// Chunk 3 must read the lightmap where the whole mesh does, so its uvs are taken over
			// the whole terrain before scale and offset.
			Near(at(one), at(chunk), 1e-3f);
		}

		[Theory]
		[InlineData(1)]
		[InlineData(2)]
		public void Terrain_FlatSplitsEveryTriangle(int chunks)
		{
			MMGenerator.CONVERTION_INFO[] info;
			string[] full;
			Mesh[] meshes = MMGenerator.MaterializeTerrain(Ramp(), out info, out full, ToMesh(5, chunks),
				new MMData_SurfaceInfo { surfaceType = MMData_SurfaceInfo.SURFACE_TYPE.Flat }, new MMData_TerrainTexture { isEnabled = true });

			Assert.Equal(chunks * chunks, meshes.Length);
			// Five vertices a side give 4 x 4 cells, two triangles each, three vertices per
			// triangle: 96 per mesh.
			Assert.All(meshes, m => Assert.Equal(4 * 4 * 6, m.vertexCount));
			Assert.All(meshes, m => Assert.All(m.colors, c => Near(new Color(0.75f, 0.25f, 0, 1), c)));
		}

		[Theory]
		[InlineData(1)]
		[InlineData(2)]
		public void Terrain_AoAndIndirectLightingWithoutCallback_AoTextureIsHorizontalByVertical(int chunks)
		{
			Terrain flat = Ramp();
			// Zero heights leave an open plane, so AO stays 1 and every colour is the indirect sky
			// 0.5.
			flat.terrainData.SetHeights(0, 0, new float[9, 9]);
			MMData_TerrainToMesh toMesh = new MMData_TerrainToMesh { isEnabled = true, vertexCountHorizontal = 6, vertexCountVertical = 4, chunkCountHorizontal = chunks, chunkCountVertical = chunks };
			MMData_AmbientOcclusion ao = Ao(30);
			ao.exportResults = true;
			MMData_IndirectLighting il = new MMData_IndirectLighting { isEnabled = true, skyColor = new Color(0.5f, 0.5f, 0.5f, 1) };
			MMGenerator.CONVERTION_INFO[] info;
			string[] full;
			Mesh[] meshes = MMGenerator.MaterializeTerrain(flat, out info, out full, toMesh, ao, il);

			// With callback cleared in the constructor, no message starting with
			// "MaterializeTerrain:" may appear.
			Assert.DoesNotContain(full, line => line.StartsWith("MaterializeTerrain:"));
			// The exported AO texture has one texel per vertex: 6 x chunks wide and 4 x chunks
			// high.
			Assert.Equal(6 * chunks, MMGenerator.terrainAmbientOcclussionTexture.width);
			Assert.Equal(4 * chunks, MMGenerator.terrainAmbientOcclussionTexture.height);
			Assert.All(meshes, m => Assert.All(m.colors, c => Near(new Color(0.5f, 0.5f, 0.5f, 1), c)));
		}

		// ---------------------------------------------------------------- Terrain extraction

		[Fact]
		public void ExtractTerrain_SplatmapsTexturesInfoAndNoBasemapWithoutItsShader()
		{
			Terrain terrain = Ramp();
			Texture2D splatmap = Assert.Single(MMGenerator.ExtractTerrainSplatmaps(terrain));
			// Red and green hold layer weights 0.25 and 0.75; with only two layers blue and alpha
			// are 0.
			Near(new Color(0.25f, 0.75f, 0, 0), splatmap.GetPixel(3, 3));

			Texture2D[] diffuse, normal;
			Vector2[] scale, offset;
			Assert.Equal(2, MMGenerator.ExtractTerrainTexturesInfo(terrain, out diffuse, out normal, out scale, out offset));
			Assert.Same(terrain.terrainData.splatPrototypes[1].texture, diffuse[1]);
			Assert.Null(normal);
			// Scale is terrain size over tile size: 8 / 4 = 2 and 8 / 4 = 2 for layer 0, 8 / 2 = 4
			// and 8 / 8 = 1 for layer 1.
			Assert.Equal(new[] { new Vector2(2, 2), new Vector2(4, 1) }, scale);

			Texture2D diffuseMap, normalMap;
			MMGenerator.ExtractTerrainBasemap(terrain, out diffuseMap, out normalMap, 64, 64);
			// Without the basemap shader both outputs are null.
			Assert.Null(diffuseMap);
			Assert.Null(normalMap);
			// A null terrain gives null splatmaps and a count of 0.
			Assert.Null(MMGenerator.ExtractTerrainSplatmaps(null));
			Assert.Equal(0, MMGenerator.ExtractTerrainTexturesInfo(null, out diffuse, out normal, out scale, out offset));
		}

		// ---------------------------------------------------------------- Checks

		[Fact]
		public void Checks_RefuseWhatCannotBeBaked()
		{
			Mesh mesh;
			MMGenerator.CONVERTION_INFO[] info;
			string[] full;
			Assert.Null(MMGenerator.MaterializeMesh(null, out info, out full));
			Assert.Equal("Renderer is null.", Assert.Single(full));

			GameObject bare = new GameObject("Bare");
			// A renderer on a bare object has no MeshFilter, so it is refused as invalid rather
			// than as a null mesh.
			Assert.Equal(new[] { Info.Renderer_Is_Not_Valid }, Check(bare.AddComponent<MeshRenderer>(), out mesh));
			Assert.Equal(new[] { Info.Mesh_Is_Null }, Check(Obj(null, Mat(Color.white)), out mesh));

			Mesh locked = Quad();
			locked.isReadable = false;
			Assert.Equal(new[] { Info.Mesh_Is_Not_Readable }, Check(Obj(locked, Mat(Color.white)), out mesh));

			// Flat gives each index its own vertex, so 65004 indices are too many; the bake is
			// refused and mesh stays null.
			Mesh big = new Mesh { vertices = new Vector3[3], triangles = new int[65004] };
			Assert.Equal(new[] { Info.Vertex_Count_Limit_21666_Exceeded }, Check(Obj(big, Mat(Color.white)), out mesh,
				new MMData_SurfaceInfo { surfaceType = MMData_SurfaceInfo.SURFACE_TYPE.Flat }));
			Assert.Null(mesh);
		}

		[Fact]
		public void Checks_TurnOffWhatCannotBeBakedAndSayWhy()
		{
			Mesh mesh;
			// These problems only turn one step off: the code is listed and the bake still returns
			// a mesh.
			Assert.Contains(Info.Material_Is_Null, Check(Obj(Quad(), new Material[] { null }), out mesh, Tx()));
			// A null material falls back to white.
			Near(Color.white, mesh.colors[0]);
			Assert.Contains(Info.Material_Is_Null, Check(Obj(Quad()), out mesh, Tx()));

			Mesh noUV = Quad();
			noUV.uv = null;
			Assert.Contains(Info.Mesh_Has_No_UV, Check(Obj(noUV, Mat(Color.red, Tex(1, 1, Color.black))), out mesh, Tx()));
			// Without uvs the texture is skipped and only the tint red remains; the same holds for
			// an unreadable texture.
			Near(Color.red, mesh.colors[0]);

			Texture2D locked = Tex(1, 1, Color.black);
			locked.Apply(false, true);
			Assert.Contains(Info.Mesh_Texture_1_Is_Not_Readable, Check(Obj(Quad(), Mat(Color.red, locked)), out mesh, Tx()));
			Near(Color.red, mesh.colors[0]);

			MMData_MeshTextureAndColor mipAndBlur = Tx();
			mipAndBlur.texture_1_useMipmap = mipAndBlur.texture_1_useBlur = true;
			Texture2D noMips = new Texture2D(2, 2, TextureFormat.RGBA32, false);
			Info[] info = Check(Obj(Quad(), Mat(Color.white, noMips)), out mesh, mipAndBlur);
			Assert.Contains(Info.Mesh_Texture_1_Has_No_Mipmaps, info);
			Assert.Contains(Info.Missing_Blur_Shader, info);
			// Both problems are listed, and the caller's texture object is still alive afterwards.
			Assert.True(noMips);

			mipAndBlur.texture_1_useBlur = false;
			mipAndBlur.texture_1_mipmapBias = 1;
			// With bias 1 the 2 x 2 checker is read from its 1 x 1 mip, the mean 0.5 grey.
			Check(Obj(Quad(), Mat(Color.white, Tex(2, 2, Color.black, Color.white, Color.black, Color.white))), out mesh, mipAndBlur);
			Assert.All(mesh.colors, c => Near(new Color(0.5f, 0.5f, 0.5f, 1), c));

			MMData_MeshTextureAndColor vertexAlpha = Tx();
			vertexAlpha.includeVertexColor = true;
			vertexAlpha.alpha = Alpha.VertexAlphaInvert;
			Assert.Contains(Info.Invalid_Vertex_Color, Check(Obj(Quad(), Mat(Color.white)), out mesh, vertexAlpha));
			// The quad has no vertex colours; the code is listed and the inverted alpha comes out
			// 0.
			Near(0, mesh.colors[0].a);

			MMData_AmbientOcclusion render = Ao(30);
			render.solver = MMData_AmbientOcclusion.SOLVER.OcclusionRender;
			Assert.Contains(Info.Missing_Ambient_Occlusion_Shader, Check(Obj(Corner(0.25f), Mat(Color.white)), out mesh, render));
			// The missing shader is listed, yet the corner still comes out darker than 0.9.
			Assert.True(mesh.colors[0].r < 0.9f);

			MMData_IndirectLighting il = new MMData_IndirectLighting { isEnabled = true, solver = MMData_IndirectLighting.SOLVER.CubeMap, skyColor = new Color(0, 1, 0, 1) };
			MMData_Lightmap lightmap = new MMData_Lightmap { isEnabled = true };
			info = Check(Obj(Quad(), Mat(Color.white)), out mesh, il, lightmap);
			Assert.Contains(Info.Invalid_Cubemap, info);
			Assert.Contains(Info.Invalid_Lightmap_Index, info);
			// With no cubemap and no valid lightmap index both are listed, and the colour falls
			// back to skyColor green.
			Near(new Color(0, 1, 0, 1), mesh.colors[0]);
		}

		[Fact]
		public void CorrectNameAndIsTextureReadable()
		{
			// Dots, question marks and slashes are removed; letters, underscores, hyphens, spaces
			// and parentheses stay.
			Assert.Equal("ab_c-d (1)", MMGenerator.CorrectName("a.b_c-d? (1)/"));
			Assert.True(MMGenerator.IsTextureReadable(Tex(1, 1, Color.red)));
			Texture2D locked = Tex(1, 1, Color.red);
			locked.Apply(false, true);
			Assert.False(MMGenerator.IsTextureReadable(locked));
			Assert.False(MMGenerator.IsTextureReadable((Texture2D)null));
			// A cubemap counts as readable too.
			Assert.True(MMGenerator.IsTextureReadable(Cube()));
		}

		[Fact]
		public void LightmapingData_ReadsAndWritesRendererAndTerrain()
		{
			MeshRenderer renderer = Obj(Quad());
			renderer.lightmapIndex = 2;
			renderer.lightmapScaleOffset = new Vector4(0.5f, 0.5f, 0.25f, 0);
			LightmapingData data = renderer.gameObject.AddComponent<LightmapingData>();
			// ReadLightmapData copies index and scale-offset from the renderer into the
			// component's fields.
			data.ReadLightmapData();
			Assert.Equal(2, data.lightmapIndex);
			Assert.Equal(new Vector4(0.5f, 0.5f, 0.25f, 0), data.lightmapScaleOffset);

			renderer.lightmapIndex = -1;
			data.WriteLightmapData();
			// WriteLightmapData puts the stored index 2 back after the renderer was set to -1.
			Assert.Equal(2, renderer.lightmapIndex);

			Terrain terrain = Ramp();
			LightmapingData terrainData = terrain.gameObject.AddComponent<LightmapingData>();
			terrainData.lightmapIndex = 3;
			terrainData.WriteLightmapData();
			// On a terrain the write goes to Terrain.lightmapIndex.
			Assert.Equal(3, terrain.lightmapIndex);
		}
	}
}
