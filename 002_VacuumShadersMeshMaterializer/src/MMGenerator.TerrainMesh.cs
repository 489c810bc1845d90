/*
 * Turns a terrain into a mesh by sampling its heightfield on a regular grid, then can bake splat
 * textures, a lightmap, indirect lighting and ambient occlusion into vertex colors.
 * GenerateTerrain builds vertices row by row (z outer, x inner), two triangles per grid cell, and
 * UVs as fractions of the terrain size. Normals and tangents come next. Every per-vertex color
 * array uses that same vertex order, until the flat-surface path expands each array to one entry
 * per triangle corner and copies the mesh as flat. The ambient occlusion helpers fill the shared
 * terrainAmbientOcclussionTexture, which GenerateTerrain then samples per vertex. Everything reads
 * static state of the partial class: terrain, the mm* settings, the splatmap arrays and the
 * lightmap fields.
 */
using System.Collections.Generic;
using UnityEngine;
namespace VacuumShaders.MeshMaterializer
{
	public static partial class MMGenerator
	{
		//////////////////////////////////////////////// GENERATE TERRAIN MESH
		static Mesh GenerateTerrain()
		{
			TerrainData terrainData = terrain.terrainData;
			
			// The settings give vertices per side, so there is one fewer quad than vertices. For
			// example, 33 vertices across a 500-wide terrain gives 32 quads of width 15.625.
			int quadCountVer = mmTerrainToMesh.vertexCountVertical - 1;
			int quadCountHor = mmTerrainToMesh.vertexCountHorizontal - 1;
			
			float width = terrainData.size.x / quadCountHor;
			float length = terrainData.size.z / quadCountVer;
			
			int vertexCountVer = quadCountVer + 1;
			int vertexCountHor = quadCountHor + 1;
			
			//Optimize
			bool generateUV = true;
			// A flag is false only when optimizing is on and that channel is not saved. The UV,
			// UV2 and normal channels are still built and are only cleared at the end, after
			// tangents and colors have used them.
			if (mmOptimize.isEnabled && !mmOptimize.saveUV)
				generateUV = false;
			
			bool generateUV2 = true;
			if (mmOptimize.isEnabled && !mmOptimize.saveUV2)
				generateUV2 = false;
			
			bool generateNormal = true;
			if (mmOptimize.isEnabled && !mmOptimize.saveNormal)
				generateNormal = false;
			
			bool generateTangent = true;
			if (mmOptimize.isEnabled && !mmOptimize.saveTangent)
				generateTangent = false;
			
			bool generateColor = true;
			if (mmOptimize.isEnabled && !mmOptimize.saveColor)
				generateColor = false;
			
	
			
			
			
			// There is one vertex per grid point and six indices per quad. For example, a 3x3 grid
			// gives 9 vertices and 4 quads, so 24 indices.
			Vector3[] _vertex = new Vector3[vertexCountHor * vertexCountVer];
			int[] _triangle = new int[quadCountVer * quadCountHor * 2 * 3];
			Vector2[] _uv = new Vector2[vertexCountHor * vertexCountVer];
			
			// Writes use pre-increment, so the counter starts at -1 and the first write goes to
			// index 0.
			int counter = -1;
			
			for (int z = 0; z < vertexCountVer; z++)
				for (int x = 0; x < vertexCountHor; x++)
				{
					Vector3 pos = new Vector3(x * width, 0, z * length);
					// Only the height is sampled. x and z stay on the grid, starting at 0 and
					// stepping by the quad width and length.
					pos.y = terrain.SampleHeight(pos);
					
					_vertex[++counter] = pos;
					// Each UV is the vertex position over the terrain size, so the last vertex in
					// a row gets u = 1. Clamp01 keeps float rounding inside 0..1.
					_uv[counter] = new Vector2(Mathf.Clamp01(pos.x / terrainData.size.x), Mathf.Clamp01(pos.z / terrainData.size.z));
				}
			
			int cur = 0;
			// down is advanced before use, so in row z it equals (z+1)*vertexCountHor, the start
			// of the next row. cur is the start of row z. With 3 vertices per row and z = 0, cur
			// is 0 and down is 3.
			int down = 0;
			counter = -1;
			
			for (int z = 0; z < quadCountVer; z++)
			{
				cur = z*vertexCountHor;
				down += vertexCountHor;
				
				for (int x = 0; x < quadCountHor; x++)
				{
					
					// Each quad gets two triangles with the same winding: (cur+x, down+x,
					// down+x+1) and (cur+x+1, cur+x, down+x+1). In the cell at x = 0 above, these
					// are 0,3,4 and 1,0,4.
					_triangle[++counter] = cur + x;
					_triangle[++counter] = down + x;
					_triangle[++counter] = down + x+1;
					
					_triangle[++counter] = cur + x + 1;
					_triangle[++counter] = cur + x;
					_triangle[++counter] = down + x+1;
				}
			}
			
			
			//Setting Mesh
			Mesh mesh = new Mesh();
			mesh.name = CorrectName(terrain.gameObject.name);
			// HideAndDontSave keeps the mesh out of the hierarchy and out of saved scenes, so
			// whoever receives it has to destroy it.
			mesh.hideFlags = HideFlags.HideAndDontSave;
			
			
			mesh.vertices = _vertex;
			mesh.triangles = _triangle;
			
			mesh.uv = _uv;
			// The second UV set gets the same normalized grid UVs as the first.
			mesh.uv2 = _uv;
			
	
			mesh.RecalculateBounds();
			// Normals are computed from the triangles here because tangent generation and indirect
			// lighting below both read mesh.normals.
			mesh.RecalculateNormals();
			
			if (generateTangent)
			{
				Vector4[] tangents;
				GenerateTangents(mesh.vertices, mesh.triangles, mesh.normals, mesh.uv, out tangents);
				mesh.tangents = tangents;
			}
			
			////////////////////// VERTEX COLOR
			
			if (generateColor)
			{
				// colors holds one entry per vertex. colorsLightmap has length zero when the
				// lightmap is off and is never indexed in that case.
				Color[] colors =  new Color[vertexCountHor * vertexCountVer];
				
				Color[] colorsLightmap = new Color[mmLightmap.isEnabled ? vertexCountHor * vertexCountVer : 0];
				Color[] colorsIndirectLight = null;
				
				Color[] colorsAO = null;
				
				
				//Check if indirect light is available
				if (mmIndirectLighting.isEnabled)
				{
					if (mesh.normals == null || mesh.normals.Length != mesh.vertexCount)
					{
						// This writes to the shared settings object, so every later isEnabled
						// check in this call, and in GetShaderColor, treats indirect lighting as
						// off.
						mmIndirectLighting.isEnabled = false;
					}
					else
					{
						colorsIndirectLight = GenerateIndirectLighting(mesh.vertices, mesh.normals, terrain.transform, mmIndirectLighting);
					}
				}
				
				//Generate AO if enabled
				if (mmAmbientOcclusion.isEnabled)
				{
					// This must run before the loop below, which samples the texture it fills from
					// this mesh.
					GenerateTerrainAmbientOcclusionTexture_ForSingleMesh(mesh);
					
					// Each vertex samples the AO texture at its grid UV, and power reshapes the
					// value. For example, 0.5 with power 2 gives 0.25.
					colorsAO = new Color[mesh.vertexCount];
					
					for (int i = 0; i < colorsAO.Length; i++)
					{
						//Sample AO texture
						float aoVal = Mathf.Pow(terrainAmbientOcclussionTexture.GetPixel((int)(_uv[i].x * terrainAmbientOcclussionTexture.width), (int)(_uv[i].y * terrainAmbientOcclussionTexture.height)).r, mmAmbientOcclusion.power);
						
						//Sample dirt texture
						Color dirtTex = aoDirtTextureCanBeBaked ? mmAmbientOcclusion.dirtTexture.GetPixelBilinear(_uv[i].x * mmAmbientOcclusion.dirtTextureUVScale, _uv[i].y * mmAmbientOcclusion.dirtTextureUVScale) : Color.white;
						
						//Alpha mask
						if (aoDirtTextureCanBeBaked && mmAmbientOcclusion.dirtTextureMaskWithAlpha)
							aoVal = 1 - (1 -aoVal) * dirtTex.a;
						
						// RGB mode blends from a shadow tint scaled by (1 - ao) to white by ao.
						// With a black shadow color and ao = 0.25, the result is a gray of 0.25.
						if (mmAmbientOcclusion.saveChannel == MMData_AmbientOcclusion.SAVE_CHANNEL.RGB)
						{
							if (aoDirtTextureCanBeBaked)
								colorsAO[i] = Color.Lerp(mmAmbientOcclusion.shadowColor * dirtTex * (1-aoVal), Color.white, aoVal);
							else
								colorsAO[i] = Color.Lerp(mmAmbientOcclusion.shadowColor * (1-aoVal), Color.white, aoVal);
							
							// The lerp also blends alpha, so alpha is forced back to 1 in RGB
							// mode.
							colorsAO[i].a = 1;
						}
						else
						{
							// Alpha mode leaves RGB white and stores the occlusion only in alpha.
							if (aoDirtTextureCanBeBaked)
								colorsAO[i] = new Color(1,1,1, Color.Lerp(dirtTex * mmAmbientOcclusion.shadowColor, Color.white, aoVal).grayscale);
							else
								colorsAO[i] = new Color(1,1,1, aoVal);
						}
					}
				}
				
				
				//Generate Terrain Texture
				if (mmTerrainTexture.isEnabled)
				{
					// This walks in the same z, x order as the vertex loop, so counter equals the
					// vertex index.
					counter = -1;
					
					for (int z = 0; z < vertexCountVer; z++)
						for (int x = 0; x < vertexCountHor; x++)
						{
							// Scaling by 0.999 keeps the UV just below 1 on the far edges.
							Vector2 uv = _uv[++counter] * 0.999f;
							
							// The alphamap texel comes from rounding and clamping. For example, u
							// = 0.5 with alphamapWidth 512 gives texel 256.
							int alphaWidthIndex = Mathf.Clamp(Mathf.RoundToInt(uv.x * terrainData.alphamapWidth) , 0, terrainData.alphamapWidth - 1);
							int alphaHeightIndex = Mathf.Clamp(Mathf.RoundToInt(uv.y * terrainData.alphamapHeight) , 0, terrainData.alphamapHeight - 1);
							// Reads one texel, giving an array of [1,1,layers]. It must have at
							// least splatmaps.Length layers, because layer i is read for each
							// splatmap i.
							float[,,] alphaMaps = terrainData.GetAlphamaps(alphaWidthIndex, alphaHeightIndex, 1, 1 );
							
							Color c = Color.clear;
							
							for (int i = 0; i < splatmaps.Length; i++)
							{
								float a = alphaMaps[0, 0, i];
								
								Vector2 splatUV = new Vector2(uv.x, uv.y);
								
								// Tiling is terrain size over tile size, plus offset over tile
								// size. For example, u = 0.5 on a 500 terrain with tile 15 and
								// offset 0 gives 16.67.
								splatUV.x = (splatUV.x * terrainData.size.x) / splatmapSize[i].x;
								splatUV.y = (splatUV.y * terrainData.size.z) / splatmapSize[i].y;
								
								splatUV.x += splatmapOffset[i].x / splatmapSize[i].x;
								splatUV.y += splatmapOffset[i].y / splatmapSize[i].y;
								
								// Layer colors are summed and weighted by their alphamap weights,
								// starting from clear.
								c += splatmaps[i].GetPixelBilinear(splatUV.x, splatUV.y) * a;
							}
							
							// Any alpha mode other than these three keeps the weighted texture
							// alpha.
							if (mmTerrainTexture.alpha == MMData_TerrainTexture.ALPHA.TextureAlphaInvert)
								c.a = 1-c.a;
							else if (mmTerrainTexture.alpha == MMData_TerrainTexture.ALPHA.One)
								c.a = 1;
							else if (mmTerrainTexture.alpha == MMData_TerrainTexture.ALPHA.Zero)
								c.a = 0;
							
							colors[counter] = c;
						}
				}
				
				
				//Generate Lightmap Texture
				if (mmLightmap.isEnabled)
				{
					for (int i = 0; i < _vertex.Length; i++)
					{
						// lightMapTextureOffset holds the scale in xy and the offset in zw, and is
						// applied to the grid UV before sampling.
						Color c = lightMapTexture.GetPixelBilinear(lightMapTextureOffset.x * _uv[i].x + lightMapTextureOffset.z, lightMapTextureOffset.y * _uv[i].y + lightMapTextureOffset.w);
						colorsLightmap[i] = DecodeLightmap(c);
					}
				}
				
				//This code will check what surface type. If the mesh is using Flat sampling type, we have to duplicate the vertices so they wont share the same one. 
				if (mmSurfaceInfo.surfaceType == MMData_SurfaceInfo.SURFACE_TYPE.Flat)
				{
					//Change mesh to flat shading.
					int[] meshTriangles = mesh.triangles;
					// The triangle indices and UVs are read once into local arrays and used by
					// every flat-expansion block below.
					Vector2[] meshUV = mesh.uv;
					
					//Sample colors of splatmaps if flag is set to flat
					if (mmTerrainTexture.isEnabled)
					{
						Color[] splatmapColor = null;
						
						if (mmTerrainTexture.samplingType == MMData_TerrainTexture.SAMPLING_TYPE.FlatHard ||
							mmTerrainTexture.samplingType == MMData_TerrainTexture.SAMPLING_TYPE.FlatSmoother)
						{
							// One color per triangle is built only for FlatHard and FlatSmoother.
							// For other sampling types this stays null and is never read.
							splatmapColor = new Color[mesh.triangles.Length / 3];
							
							counter = -1;
							
							for (int i = 0; i < meshTriangles.Length; i += 3)
							{
								int v1 = meshTriangles[i];
								int v2 = meshTriangles[i+1];
								int v3 = meshTriangles[i+2];
								
								// The sample point is the triangle's UV centroid. The corners are
								// scaled by 0.999 as in the per-vertex pass.
								Vector2 uv = (meshUV[v1]*0.999f + meshUV[v2]*0.999f + meshUV[v3]*0.999f);
								
								uv /= 3;
								
								int alphaWidthIndex = Mathf.Clamp(Mathf.RoundToInt(uv.x * (terrainData.alphamapWidth)) , 0, terrainData.alphamapWidth - 1);
								int alphaHeightIndex = Mathf.Clamp(Mathf.RoundToInt(uv.y * (terrainData.alphamapHeight)) , 0, terrainData.alphamapHeight - 1);
								float[,,] alphaMaps = terrainData.GetAlphamaps(alphaWidthIndex, alphaHeightIndex, 1, 1 );
								
								Color c = Color.clear;
								
								for (int s = 0; s < splatmaps.Length; s++)
								{
									float a = alphaMaps[0, 0, s];
					
									Vector2 splatUV = new Vector2(uv.x, uv.y);
									
									splatUV.x = (splatUV.x * terrainData.size.x) / splatmapSize[s].x;
									splatUV.y = (splatUV.y * terrainData.size.z) / splatmapSize[s].y;
									
									splatUV.x += splatmapOffset[s].x / splatmapSize[s].x;
									splatUV.y += splatmapOffset[s].y / splatmapSize[s].y;
									
									c += splatmaps[s].GetPixelBilinear(splatUV.x, splatUV.y) * a;
								}
								
								if (mmTerrainTexture.alpha == MMData_TerrainTexture.ALPHA.TextureAlphaInvert)
									c.a = 1-c.a;
								else if (mmTerrainTexture.alpha == MMData_TerrainTexture.ALPHA.One)
									c.a = 1;
								else if (mmTerrainTexture.alpha == MMData_TerrainTexture.ALPHA.Zero)
									c.a = 0;
								
								
								// splatmapColor is indexed by triangle number, which is i/3 in the
								// loop below.
								splatmapColor[++counter] = c;
							}
						}
						
						
						// One entry per triangle corner, in index order. The combine loop reads
						// this by the vertex index of the flat mesh, so that mesh must have one
						// vertex per corner in this same order.
						Color[] _colors = new Color[mesh.triangles.Length];
						
						counter = -1;
						
						for (int i = 0; i < meshTriangles.Length; i += 3)
						{
							int v1 = meshTriangles[i];
							int v2 = meshTriangles[i+1];
							int v3 = meshTriangles[i+2];
							
							Color c1 = Color.white;
							Color c2 = Color.white;
							Color c3 = Color.white;
							
							// Smooth keeps the corner colors. FlatHard uses the centroid sample.
							// FlatSmooth averages the three corners. FlatSmoother averages the
							// three corners and the centroid, so corners 0.2, 0.4 and 0.6 with
							// centroid 0.8 give 0.5. Any other value leaves white.
							switch (mmTerrainTexture.samplingType)
							{
							case MMData_TerrainTexture.SAMPLING_TYPE.Smooth:
								{
									c1 = colors[v1];
									c2 = colors[v2];
									c3 = colors[v3];
								}break;
							case MMData_TerrainTexture.SAMPLING_TYPE.FlatHard:
								{
									Color c = splatmapColor[i/3];
									
									c3 = c;
									c2 = c;
									c1 = c;
								}break;
							case MMData_TerrainTexture.SAMPLING_TYPE.FlatSmooth:
								{
									Color c = (colors[v1] + colors[v2] + colors[v3])/3;
									
									c3 = c;
									c2 = c;
									c1 = c;
								}break;
							case MMData_TerrainTexture.SAMPLING_TYPE.FlatSmoother:
								{
									Color c = (colors[v1] + colors[v2] + colors[v3] + splatmapColor[i/3]) / 4;
									
									c3 = c;
									c2 = c;
									c1 = c;
								}break;
							}
							
							_colors[++counter] = c1;
							_colors[++counter] = c2;
							_colors[++counter] = c3;
						}
						
						// From here on, colors follows the corner layout instead of the grid
						// layout.
						colors = _colors;
					}
					
					//Sample colors of lightmap if flag is set to flat
					if (mmLightmap.isEnabled)
					{
						Color[] lightmapColor = null;
						
						
						if (mmLightmap.samplingType == MMData_Lightmap.SAMPLING_TYPE.FlatHard ||
							mmLightmap.samplingType == MMData_Lightmap.SAMPLING_TYPE.FlatSmoother)
						{
							lightmapColor = new Color[mesh.triangles.Length / 3];
							
							counter = -1;
							
							for (int i = 0; i < meshTriangles.Length; i += 3)
							{
								int v1 = meshTriangles[i];
								int v2 = meshTriangles[i+1];
								int v3 = meshTriangles[i+2];
								
								// Each corner UV is scaled and offset into the lightmap, and the
								// single sample is taken at the average of the three.
								Vector2 uv1 = new Vector2(lightMapTextureOffset.x * meshUV[v1].x + lightMapTextureOffset.z, lightMapTextureOffset.y * meshUV[v1].y + lightMapTextureOffset.w);
								Vector2 uv2 = new Vector2(lightMapTextureOffset.x * meshUV[v2].x + lightMapTextureOffset.z, lightMapTextureOffset.y * meshUV[v2].y + lightMapTextureOffset.w);
								Vector2 uv3 = new Vector2(lightMapTextureOffset.x * meshUV[v3].x + lightMapTextureOffset.z, lightMapTextureOffset.y * meshUV[v3].y + lightMapTextureOffset.w);
								
								Color c = lightMapTexture.GetPixelBilinear((uv1.x + uv2.x + uv3.x) / 3.0f, (uv1.y + uv2.y + uv3.y) / 3.0f);
								lightmapColor[++counter] = DecodeLightmap(c);
							}
						}
						
						
						
						Color[] _colors = new Color[mesh.triangles.Length];
						
						counter = -1;
						
						for (int i = 0; i < meshTriangles.Length; i += 3)
						{
							int v1 = meshTriangles[i];
							int v2 = meshTriangles[i+1];
							int v3 = meshTriangles[i+2];
							
							Color c1 = Color.white;
							Color c2 = Color.white;
							Color c3 = Color.white;
							
							// The lightmap uses the same four modes as the terrain texture, with
							// lightmapColor in place of the centroid splat color.
							switch (mmLightmap.samplingType)
							{
							case MMData_Lightmap.SAMPLING_TYPE.Smooth:
								{
									c1 = colorsLightmap[v1];
									c2 = colorsLightmap[v2];
									c3 = colorsLightmap[v3];
								}break;
							case MMData_Lightmap.SAMPLING_TYPE.FlatHard:
								{
									Color c = lightmapColor[i/3];
									
									c3 = c;
									c2 = c;
									c1 = c;
								}break;
							case MMData_Lightmap.SAMPLING_TYPE.FlatSmooth:
								{
									Color c = (colorsLightmap[v1] + colorsLightmap[v2] + colorsLightmap[v3])/3;
									
									c3 = c;
									c2 = c;
									c1 = c;
								}break;
							case MMData_Lightmap.SAMPLING_TYPE.FlatSmoother:
								{
									Color c = (colorsLightmap[v1] + colorsLightmap[v2] + colorsLightmap[v3] + lightmapColor[i/3]) / 4;
									
									c3 = c;
									c2 = c;
									c1 = c;
								}break;
							}
							
							_colors[++counter] = c1;
							_colors[++counter] = c2;
							_colors[++counter] = c3;
						}
						
						colorsLightmap = _colors;
					}
					
					
					//Sample colors of IndirectLighting if flag is set to flat
					if (mmIndirectLighting.isEnabled)
					{
						Color[] _colors = new Color[mesh.triangles.Length];
						counter = -1;
						
						for (int i = 0; i < meshTriangles.Length; i += 3)
						{
							int v1 = meshTriangles[i];
							int v2 = meshTriangles[i+1];
							int v3 = meshTriangles[i+2];
							
							Color c1 = Color.white;
							Color c2 = Color.white;
							Color c3 = Color.white;
							
							// Indirect lighting has only two modes: per-corner values, or their
							// average over the triangle.
							switch (mmIndirectLighting.samplingType)
							{
							case MMData_IndirectLighting.SAMPLING_TYPE.Smooth:
								{
									c1 = colorsIndirectLight[v1];
									c2 = colorsIndirectLight[v2];
									c3 = colorsIndirectLight[v3];
								}break;
							case MMData_IndirectLighting.SAMPLING_TYPE.Flat:
								{
									Color c = (colorsIndirectLight[v1] + colorsIndirectLight[v2] + colorsIndirectLight[v3])/3;
									
									c3 = c;
									c2 = c;
									c1 = c;
								}break;
							}
							
							_colors[++counter] = c1;
							_colors[++counter] = c2;
							_colors[++counter] = c3;
						}
						
						colorsIndirectLight = _colors;
					}
					
					
					//Sample colors of AmbientOcclusion if flag is set to flat
					if (mmAmbientOcclusion.isEnabled)
					{
						Color[] _colors = new Color[mesh.triangles.Length];
						counter = -1;
						
						for (int i = 0; i < meshTriangles.Length; i += 3)
						{
							int v1 = meshTriangles[i];
							int v2 = meshTriangles[i+1];
							int v3 = meshTriangles[i+2];
							
							Color c1 = Color.white;
							Color c2 = Color.white;
							Color c3 = Color.white;
							
							// Ambient occlusion uses the same two modes as indirect lighting.
							switch (mmAmbientOcclusion.samplingType)
							{
							case MMData_AmbientOcclusion.SAMPLING_TYPE.Smooth:
								{
									c1 = colorsAO[v1];
									c2 = colorsAO[v2];
									c3 = colorsAO[v3];
								}break;
							case MMData_AmbientOcclusion.SAMPLING_TYPE.Flat:
								{
									Color c = (colorsAO[v1] + colorsAO[v2] + colorsAO[v3])/3;
									
									c3 = c;
									c2 = c;
									c1 = c;
								}break;
							}
							
							_colors[++counter] = c1;
							_colors[++counter] = c2;
							_colors[++counter] = c3;
						}
						
						colorsAO = _colors;
					}
					
					string meshName = mesh.name;
					// The flat copy replaces the mesh, and its name is read before the copy and
					// set again afterwards.
					mesh = CopyMeshAsFlat(ref mesh);
					mesh.name = CorrectName(meshName);
				}
				
				
				
				
				Color[] colorsCombined = new Color[mesh.vertexCount];
				
				
				// With no color source enabled, every vertex gets the default surface color.
				if (!(mmTerrainTexture.isEnabled || mmAmbientOcclusion.isEnabled || mmIndirectLighting.isEnabled || mmLightmap.isEnabled))
				{
					for (int i = 0; i < mesh.vertexCount; i++)
					{
						colorsCombined[i] = mmSurfaceInfo.defaultColor;
					}
				}
				else
				{
					for (int i = 0; i < mesh.vertexCount; i++)
					{
						
						// A disabled source contributes white, which leaves the product in
						// GetShaderColor unchanged.
						Color tex = mmTerrainTexture.isEnabled ? colors[i] : Color.white;
						Color ao = mmAmbientOcclusion.isEnabled ? colorsAO[i] : Color.white;
						Color il = mmIndirectLighting.isEnabled ? colorsIndirectLight[i] : Color.white;
						Color lightmap = mmLightmap.isEnabled ? colorsLightmap[i] : Color.white;
						
						colorsCombined[i] = GetShaderColor(ref tex, ref lightmap, ref il, ref ao);
					}
				}
				
				// In linear color space the baked colors are converted from gamma to linear before
				// they are stored.
				if (QualitySettings.activeColorSpace == ColorSpace.Linear)
				{
					for (int i = 0; i < colorsCombined.Length; i++)
					{
						colorsCombined[i] = colorsCombined[i].linear;
					}
				}
				
				mesh.colors = colorsCombined;
			}
			
			
			//Non-optimized ones
			if (!generateUV)
				mesh.uv = new Vector2[0];
			
			if (!generateUV2)
				mesh.uv2 = new Vector2[0];
			
			if (!generateNormal)
				mesh.normals = new Vector3[0];
			
			if (!generateTangent)
				mesh.tangents = new Vector4[0];
			
			if (!generateColor)
				mesh.colors = new Color[0];
			
			return mesh;
		}
		
		//////////////////////////////////////////////// GENERATE TERRAIN AMBIENT OCCLUSION TEXTURE
		static void GenerateTerrainAmbientOcclusionTexture_ForSingleMesh(Mesh _mesh)
		{
			// One AO color per vertex. SetPixels fills rows bottom to top, left to right, which
			// matches the z-row, x-column vertex order. The array length must equal
			// vertexCountHorizontal times vertexCountVertical.
			Color[] colors = GenerateMeshAmbientOcclusion(_mesh, terrainOriginalTransform, mmAmbientOcclusion);
			
			// An existing texture is resized and reused instead of being allocated again.
			if (terrainAmbientOcclussionTexture != null)
				terrainAmbientOcclussionTexture.Resize(mmTerrainToMesh.vertexCountHorizontal, mmTerrainToMesh.vertexCountVertical, TextureFormat.ARGB32, false);
			else
				terrainAmbientOcclussionTexture = new Texture2D(mmTerrainToMesh.vertexCountHorizontal, mmTerrainToMesh.vertexCountVertical, TextureFormat.ARGB32, false);
			
			terrainAmbientOcclussionTexture.wrapMode = TextureWrapMode.Clamp;
			
			terrainAmbientOcclussionTexture.SetPixels(colors);
			terrainAmbientOcclussionTexture.Apply();
			
			
			//Perform blur if it's enabled
			if (mmAmbientOcclusion.useBlur)
			{
				// If blur cannot run, useBlur is switched off on the shared settings and the
				// unblurred texture stays in place.
				if (!SystemInfo.supportsRenderTextures)
				{
					mmAmbientOcclusion.useBlur = false;
					return;
				}

				if (Shader.Find("Hidden/VacuumShaders/Mesh Materializer/Blur") == null)
				{
					mmAmbientOcclusion.useBlur = false;
					return;
				}

				// The blurred result has the downsampled size. Sampling in GenerateTerrain reads
				// the texture's current width and height, so it follows the new size.
				BlurTexture(terrainAmbientOcclussionTexture, mmAmbientOcclusion.blurAmount, mmAmbientOcclusion.blurDownSample, ref terrainAmbientOcclussionTexture);
				terrainAmbientOcclussionTexture.wrapMode = TextureWrapMode.Clamp;
			}
		}
		
		
		
		
		//For chunk grid
		static void GenerateTerrainAmbientOcclusionTexture_ForChunkGrid(Mesh[] _meshes)
		{
			//Temporarily detach the callback and report progress directly
			ProgressFunction savedCallback = callback;
			// This method has no early return, so the callback is always restored at the end
			// unless something throws.
			callback = null;
			
			
			//Create texture
			if (terrainAmbientOcclussionTexture != null)
				terrainAmbientOcclussionTexture.Resize(mmTerrainToMesh.vertexCountHorizontal * mmTerrainToMesh.chunkCountHorizontal, mmTerrainToMesh.vertexCountVertical * mmTerrainToMesh.chunkCountVertical, TextureFormat.ARGB32, false);
			else
				terrainAmbientOcclussionTexture = new Texture2D(mmTerrainToMesh.vertexCountHorizontal * mmTerrainToMesh.chunkCountHorizontal, mmTerrainToMesh.vertexCountVertical * mmTerrainToMesh.chunkCountVertical, TextureFormat.ARGB32, false);
			
			terrainAmbientOcclussionTexture.wrapMode = TextureWrapMode.Clamp;
			
			//Generating
			List<Color[]> totalColors = new List<Color[]>();
			for (int i = 0; i < _meshes.Length; i++)
			{
				// Progress is the chunk index over the chunk count. For example, chunk 2 of 4
				// reports 0.5.
				if (savedCallback != null) savedCallback(string.Concat("Generating Ambient Occlusion [chunk ", i, " of ", _meshes.Length, "] "), (float)i / _meshes.Length);
				totalColors.Add(GenerateMeshAmbientOcclusion(_meshes[i], terrainOriginalTransform, mmAmbientOcclusion));
			}
			
			//Fill the texture
			int counter = -1;
			
			// Chunks are consumed with w outer and h inner, so chunk index = w*chunkCountVertical
			// + h. In a 2x2 grid, index 1 is w 0, h 1.
			for (int w = 0; w < mmTerrainToMesh.chunkCountHorizontal; w++)
				for (int h = 0; h < mmTerrainToMesh.chunkCountVertical; h++)
				{
					// Each chunk's AO array holds a one-vertex border on every side, so it must
					// have (vertexCountHorizontal+2)*(vertexCountVertical+2) entries to fill this
					// texture.
					Texture2D tex = new Texture2D(mmTerrainToMesh.vertexCountHorizontal + 2, mmTerrainToMesh.vertexCountVertical + 2, TextureFormat.ARGB32, false);
					
					tex.SetPixels(totalColors[++counter]);
					tex.Apply();
					
					// Only the inner block, starting at (1,1), is copied, and it goes to the
					// chunk's cell at (vertexCountHorizontal*w, vertexCountVertical*h).
					terrainAmbientOcclussionTexture.SetPixels(mmTerrainToMesh.vertexCountHorizontal * w,   mmTerrainToMesh.vertexCountVertical * h, mmTerrainToMesh.vertexCountHorizontal, mmTerrainToMesh.vertexCountVertical,  tex.GetPixels(1, 1, mmTerrainToMesh.vertexCountHorizontal, mmTerrainToMesh.vertexCountVertical));
					
					// The temporary texture is destroyed on every pass.
					Object.DestroyImmediate(tex);
				}
			
			terrainAmbientOcclussionTexture.Apply();
			
			
			
			//Perform blur if it's enabled
			if (mmAmbientOcclusion.useBlur)
			{
				// These are the same blur fallbacks as the single-mesh version, but without
				// returning, so the callback restore below still runs.
				if (!SystemInfo.supportsRenderTextures)
				{
					mmAmbientOcclusion.useBlur = false;
				}
				else if (Shader.Find("Hidden/VacuumShaders/Mesh Materializer/Blur") == null)
				{
					mmAmbientOcclusion.useBlur = false;
				}
				else
				{
					BlurTexture(terrainAmbientOcclussionTexture, mmAmbientOcclusion.blurAmount, mmAmbientOcclusion.blurDownSample, ref terrainAmbientOcclussionTexture);
					terrainAmbientOcclussionTexture.wrapMode = TextureWrapMode.Clamp;
				}
			}
			
			
			//Put callback back
			callback = savedCallback;
		}
		
		
		/// <summary>
		/// Gives three corner colors from a texture for a terrain-texture sampling mode passed as
		/// an int. FlatHard takes one sample at the UV centroid. FlatSmooth averages the three
		/// corner samples. FlatSmoother averages the centroid sample with the three corner samples.
		/// Smooth and any unknown value sample each corner on its own.
		/// </summary>
		static void GetSampledTexture(int _samplingType, Texture2D _texture, Vector2 _uv1, Vector2 _uv2, Vector2 _uv3, out Color _color1, out Color _color2, out Color _color3)
		{
			switch (_samplingType)
			{
			case (int)MMData_TerrainTexture.SAMPLING_TYPE.FlatHard:
				{
					Vector2 uv = (_uv1 + _uv2 + _uv3) / 3.0f;
					_color1 = _texture.GetPixelBilinear(uv.x, uv.y);
					_color2 = _color1;
					_color3 = _color1;
				}break;
			case (int)MMData_TerrainTexture.SAMPLING_TYPE.FlatSmooth:
				{
					Color c = _texture.GetPixelBilinear(_uv1.x, _uv1.y);
					c += _texture.GetPixelBilinear(_uv2.x, _uv2.y);
					c += _texture.GetPixelBilinear(_uv3.x, _uv3.y);
					c /= 3;
					
					_color1 = c;
					_color2 = c;
					_color3 = c;
				}break;	
			case (int)MMData_TerrainTexture.SAMPLING_TYPE.FlatSmoother:
				{
					Vector2 uv = (_uv1 + _uv2 + _uv3) / 3.0f;
					Color c = _texture.GetPixelBilinear(uv.x, uv.y);
					
					c += _texture.GetPixelBilinear(_uv1.x, _uv1.y);
					c += _texture.GetPixelBilinear(_uv2.x, _uv2.y);
					c += _texture.GetPixelBilinear(_uv3.x, _uv3.y);
					c /= 4;
					
					_color1 = c;
					_color2 = c;
					_color3 = c;
				}break;	
			case (int)MMData_TerrainTexture.SAMPLING_TYPE.Smooth:
			default:
				{
					_color1 = _texture.GetPixelBilinear(_uv1.x, _uv1.y);
					_color2 = _texture.GetPixelBilinear(_uv2.x, _uv2.y);
					_color3 = _texture.GetPixelBilinear(_uv3.x, _uv3.y);
				}break;
			}
		}
		
		/// <summary>
		/// FlatHard gives every corner the average of the three colors, so 0.3, 0.6 and 0.9 become
		/// 0.6 each. Every other mode passes the colors through unchanged.
		/// </summary>
		static void GetSampledColor(int _samplingType, Color _c1, Color _c2, Color _c3, out Color _color1, out Color _color2, out Color _color3)
		{
			switch (_samplingType)
			{
			case (int)MMData_TerrainTexture.SAMPLING_TYPE.FlatHard:
				{
					_color1 = (_c1 + _c2 + _c3) / 3.0f;
					_color2 = _color1;
					_color3 = _color1;
				}break;	
			case (int)MMData_TerrainTexture.SAMPLING_TYPE.Smooth:
			default:
				{
					_color1 = _c1;
					_color2 = _c2;
					_color3 = _c3;
				}break;
			}
		}
		
		
		//Some helpers
		static void TryProceduralMaterial(Material _mat, string _textureProperty, ref Texture2D _texture)
		{
			// The output is cleared first, so every early return reports no texture.
			_texture = null;
			
			// This needs procedural material support, a material, a non-empty property name, and
			// that property present on the material.
			if (!(ProceduralMaterial.isSupported && _mat != null && !string.IsNullOrEmpty(_textureProperty) && _mat.HasProperty(_textureProperty)))
				return;
			
			//Try get procedural texture
			ProceduralTexture proceduralTexture = null;
			
			ProceduralMaterial proceduralMat = _mat as ProceduralMaterial;
			
			if (proceduralMat == null)
				return;
			
			// The material is made readable and its textures are rebuilt, so the generated texture
			// can be read back below.
			proceduralMat.isReadable = true;
			proceduralMat.RebuildTexturesImmediately();
			
			// The generated texture is looked up by the name of the texture assigned to the
			// property. Any exception leaves it null, and the output then stays null.
			try { proceduralTexture = proceduralMat.GetGeneratedTexture(_mat.GetTexture(_textureProperty).name); } catch {}
			
			if (proceduralTexture != null)
			{
				_texture = new Texture2D(proceduralTexture.width, proceduralTexture.height);
				// The pixels are copied into an ordinary Texture2D of the same size.
				_texture.SetPixels32(proceduralTexture.GetPixels32(0, 0, proceduralTexture.width, proceduralTexture.height));
				_texture.Apply();
				
				// Each copy is added to the shared proceduralTextures list, which is created on
				// first use.
				if (proceduralTextures == null)
					proceduralTextures = new List<Texture2D>();
				
				proceduralTextures.Add(_texture);
			}
		}
	}
}
