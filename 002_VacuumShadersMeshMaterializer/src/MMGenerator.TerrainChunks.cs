/*
 * Finishes one terrain chunk built by GenerateTerrainChunkGrid. First, when colours are saved, it
 * bakes up to four per-vertex colour layers: splat texture, lightmap, indirect lighting and
 * ambient occlusion. These are combined through GetShaderColor into vertex colours. For the flat
 * surface type, each layer is first reduced to one value per triangle corner, and the mesh is
 * unwelded by CopyMeshAsFlat so the colours line up with the new vertices. Then it strips the
 * one-quad border ring: it drops the ring's triangles, shifts the remaining indices down, removes
 * the ring's vertices from every kept channel, and rebuilds the mesh.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace VacuumShaders.MeshMaterializer
{
    public static partial class MMGenerator
    {
        #region Terrain

        /// <summary>
        /// _orgMesh is replaced in place, and the caller's reference points at a new mesh after
        /// flat conversion. _meshIndex is used only in the progress message. The mesh must still
        /// hold the full ring grid from GenerateTerrainChunkGrid, with vertices row by row and
        /// width vertexCountHorizontal + 2.
        /// </summary>
        static private void GenerateTerrainFinalChunks(ref Mesh _orgMesh, int _meshIndex, float _chunkH_Width, float _chunkH_StartOffset, float _chunkV_Length, float _chunkV_StartOffset)
        {
            TerrainData terrainData = terrain.terrainData;

            // These match the grid size of each chunk, ring included. They are used to walk meshUV
            // row by row when sampling the splat maps.
            int verticesCountVertical = mmTerrainToMesh.vertexCountVertical + 2;
            int verticesCountHorizontal = mmTerrainToMesh.vertexCountHorizontal + 2;

            ///////////////////////////////////////////////////////////////
            //Optimization - space types
            bool saveUV = true;
            // When optimisation is off, every channel is kept. When it is on, each channel follows
            // its own save flag.
            if (mmOptimize.isEnabled && !mmOptimize.saveUV) saveUV = false;

            bool saveUV2 = true;
            if (mmOptimize.isEnabled && !mmOptimize.saveUV2) saveUV2 = false;

            bool saveNormals = true;
            if (mmOptimize.isEnabled && !mmOptimize.saveNormal) saveNormals = false;

            bool saveTangents = true;
            if (mmOptimize.isEnabled && !mmOptimize.saveTangent) saveTangents = false;

            bool saveColor = true;
            if (mmOptimize.isEnabled && !mmOptimize.saveColor) saveColor = false;

            ///////////////////////////////////////////////////////////////

            //Vertex colors
            if (saveColor)
            {
                // These UVs are whole-terrain coordinates in 0..1, so they address the
                // terrain-wide AO, alpha and lightmap textures directly.
                Vector2[] meshUV = _orgMesh.uv;

                Color[] terrainColors = new Color[verticesCountHorizontal * verticesCountVertical];
                // A zero-length array keeps the reference non-null when the lightmap is off;
                // nothing reads it in that case.
                Color[] lightmapColors = new Color[mmLightmap.isEnabled ? verticesCountHorizontal * verticesCountVertical : 0];
                Color[] indirectColors = null;
                Color[] aoColors = null;

                //Indirect lighting
                if (mmIndirectLighting.isEnabled)
                {
                    // The global callback is cleared while GenerateIndirectLighting runs, so only
                    // the single per-chunk message below is reported. It is restored afterwards.
                    ProgressFunction savedCallback = callback;
                    callback = null;

                    int chunksCount = mmTerrainToMesh.chunkCountHorizontal * mmTerrainToMesh.chunkCountVertical;
                    if (savedCallback != null) savedCallback("Generating Indirect Lighting [chunk " + _meshIndex + " of " + chunksCount + "] ", (float)_meshIndex / chunksCount);

                    indirectColors = GenerateIndirectLighting(_orgMesh.vertices, _orgMesh.normals, terrain.transform, mmIndirectLighting);

                    callback = savedCallback;
                }

                //Ambient occlusion
                if (mmAmbientOcclusion.isEnabled)
                {
                    aoColors = new Color[_orgMesh.vertexCount];
                    for (int i = 0; i < aoColors.Length; i++)
                    {
                        float ao = 0;
                        // With blur the texture is sampled bilinearly. Without blur the nearest
                        // texel is read by truncating UV × size. In both cases the red channel is
                        // raised to the configured power.
                        if (mmAmbientOcclusion.useBlur)
                            ao = Mathf.Pow(terrainAmbientOcclussionTexture.GetPixelBilinear(meshUV[i].x, meshUV[i].y).r, mmAmbientOcclusion.power);
                        else
                            ao = Mathf.Pow(terrainAmbientOcclussionTexture.GetPixel((int)(meshUV[i].x * terrainAmbientOcclussionTexture.width), (int)(meshUV[i].y * terrainAmbientOcclussionTexture.height)).r, mmAmbientOcclusion.power);

                        // Without a bakeable dirt texture, dirtColor is white, so it leaves the
                        // colour unchanged.
                        Color dirtColor = aoDirtTextureCanBeBaked ? mmAmbientOcclusion.dirtTexture.GetPixelBilinear(meshUV[i].x * mmAmbientOcclusion.dirtTextureUVScale, meshUV[i].y * mmAmbientOcclusion.dirtTextureUVScale) : Color.white;

                        // Dirt alpha scales the occlusion amount. For example, ao 0.4 and alpha
                        // 0.5 give 1 − 0.6 × 0.5 = 0.7.
                        if (aoDirtTextureCanBeBaked && mmAmbientOcclusion.dirtTextureMaskWithAlpha)
                            ao = 1 - (1 - ao) * dirtColor.a;

                        // RGB mode writes the tinted occlusion into colour with alpha 1. The alpha
                        // modes leave RGB white and store either the greyscale of the dirt-tinted
                        // blend or the raw ao value in alpha.
                        if (mmAmbientOcclusion.saveChannel == MMData_AmbientOcclusion.SAVE_CHANNEL.RGB)
                        {
                            aoColors[i] = Color.Lerp(mmAmbientOcclusion.shadowColor * dirtColor * (1 - ao), Color.white, ao);
                            aoColors[i].a = 1;
                        }
                        else if (aoDirtTextureCanBeBaked)
                        {
                            aoColors[i] = new Color(1, 1, 1, Color.Lerp(dirtColor * mmAmbientOcclusion.shadowColor, Color.white, ao).grayscale);
                        }
                        else
                        {
                            aoColors[i] = new Color(1, 1, 1, ao);
                        }
                    }
                }

                int index = -1;

                //Terrain texture
                if (mmTerrainTexture.isEnabled)
                {
                    index = -1;
                    for (int i = 0; i < verticesCountVertical; i++)
                    {
                        for (int j = 0; j < verticesCountHorizontal; j++)
                        {
                            // The grid index runs row by row, matching the vertex order built by
                            // GenerateTerrainChunkGrid. Scaling by 0.999 keeps uv 1 inside the
                            // alphamap. For example, width 512 gives round(511.488) = 511, and the
                            // clamp covers the rest.
                            Vector2 vertexUV = meshUV[++index] * 0.999f;

                            int alphamapX = Mathf.Clamp(Mathf.RoundToInt(vertexUV.x * terrainData.alphamapWidth), 0, terrainData.alphamapWidth - 1);
                            int alphamapY = Mathf.Clamp(Mathf.RoundToInt(vertexUV.y * terrainData.alphamapHeight), 0, terrainData.alphamapHeight - 1);
                            // Reads the layer weights of a single alphamap texel. Each layer's
                            // texture is weighted by them below.
                            float[,,] alphamaps = terrainData.GetAlphamaps(alphamapX, alphamapY, 1, 1);

                            Color splatColor = Color.clear;
                            for (int s = 0; s < splatmaps.Length; s++)
                            {
                                float weight = alphamaps[0, 0, s];

                                Vector2 splatUV = new Vector2(vertexUV.x, vertexUV.y);
                                // Converts terrain UV into the layer's tiling space. For example,
                                // a 1000-unit terrain with a 10-unit tile at uv 0.5 gives 50, plus
                                // the offset divided by the tile size.
                                splatUV.x = splatUV.x * terrainData.size.x / splatmapSize[s].x;
                                splatUV.y = splatUV.y * terrainData.size.z / splatmapSize[s].y;
                                splatUV.x += splatmapOffset[s].x / splatmapSize[s].x;
                                splatUV.y += splatmapOffset[s].y / splatmapSize[s].y;

                                splatColor += splatmaps[s].GetPixelBilinear(splatUV.x, splatUV.y) * weight;
                            }

                            // The splat alpha is inverted, forced to 1 or forced to 0 by mode. Any
                            // other mode keeps the weighted alpha.
                            if (mmTerrainTexture.alpha == MMData_TerrainTexture.ALPHA.TextureAlphaInvert)
                                splatColor.a = 1 - splatColor.a;
                            else if (mmTerrainTexture.alpha == MMData_TerrainTexture.ALPHA.One)
                                splatColor.a = 1;
                            else if (mmTerrainTexture.alpha == MMData_TerrainTexture.ALPHA.Zero)
                                splatColor.a = 0;

                            terrainColors[index] = splatColor;
                        }
                    }
                }

                //Lightmap
                if (mmLightmap.isEnabled)
                {
                    for (int i = 0; i < _orgMesh.vertexCount; i++)
                    {
                        // lightMapTextureOffset acts as scale (x, y) and offset (z, w) from
                        // terrain UV into the lightmap.
                        Color lightmapPixel = lightMapTexture.GetPixelBilinear(lightMapTextureOffset.x * meshUV[i].x + lightMapTextureOffset.z, lightMapTextureOffset.y * meshUV[i].y + lightMapTextureOffset.w);
                        lightmapColors[i] = DecodeLightmap(lightmapPixel);
                    }
                }

                //Flat surface
                if (mmSurfaceInfo.surfaceType == MMData_SurfaceInfo.SURFACE_TYPE.Flat)
                {
                    // In the flat case every layer is rewritten to one colour per index in the
                    // triangle list, in triangle order. Entry k then matches vertex k of the mesh
                    // that CopyMeshAsFlat produces at the end of this block.
                    int[] meshTriangles = _orgMesh.triangles;
                    Vector2[] flatUV = _orgMesh.uv;

                    if (mmTerrainTexture.isEnabled)
                    {
                        Color[] faceColors = null;
                        // Face-centre samples are taken only for the two modes that read
                        // faceColors.
                        if (mmTerrainTexture.samplingType == MMData_TerrainTexture.SAMPLING_TYPE.FlatHard || mmTerrainTexture.samplingType == MMData_TerrainTexture.SAMPLING_TYPE.FlatSmoother)
                        {
                            faceColors = new Color[_orgMesh.triangles.Length / 3];
                            index = -1;
                            for (int i = 0; i < meshTriangles.Length; i += 3)
                            {
                                int t1 = meshTriangles[i];
                                int t2 = meshTriangles[i + 1];
                                int t3 = meshTriangles[i + 2];

                                // The face UV is the mean of the three corner UVs, with the same
                                // 0.999 scaling as the per-vertex path.
                                Vector2 faceUV = flatUV[t1] * 0.999f + flatUV[t2] * 0.999f + flatUV[t3] * 0.999f;
                                faceUV /= 3f;

                                int alphamapX = Mathf.Clamp(Mathf.RoundToInt(faceUV.x * terrainData.alphamapWidth), 0, terrainData.alphamapWidth - 1);
                                int alphamapY = Mathf.Clamp(Mathf.RoundToInt(faceUV.y * terrainData.alphamapHeight), 0, terrainData.alphamapHeight - 1);
                                float[,,] alphamaps = terrainData.GetAlphamaps(alphamapX, alphamapY, 1, 1);

                                Color splatColor = Color.clear;
                                for (int s = 0; s < splatmaps.Length; s++)
                                {
                                    float weight = alphamaps[0, 0, s];

                                    Vector2 splatUV = new Vector2(faceUV.x, faceUV.y);
                                    splatUV.x = splatUV.x * terrainData.size.x / splatmapSize[s].x;
                                    splatUV.y = splatUV.y * terrainData.size.z / splatmapSize[s].y;
                                    splatUV.x += splatmapOffset[s].x / splatmapSize[s].x;
                                    splatUV.y += splatmapOffset[s].y / splatmapSize[s].y;

                                    splatColor += splatmaps[s].GetPixelBilinear(splatUV.x, splatUV.y) * weight;
                                }

                                if (mmTerrainTexture.alpha == MMData_TerrainTexture.ALPHA.TextureAlphaInvert)
                                    splatColor.a = 1 - splatColor.a;
                                else if (mmTerrainTexture.alpha == MMData_TerrainTexture.ALPHA.One)
                                    splatColor.a = 1;
                                else if (mmTerrainTexture.alpha == MMData_TerrainTexture.ALPHA.Zero)
                                    splatColor.a = 0;

                                faceColors[++index] = splatColor;
                            }
                        }

                        Color[] flatColors = new Color[_orgMesh.triangles.Length];
                        index = -1;
                        for (int i = 0; i < meshTriangles.Length; i += 3)
                        {
                            int t1 = meshTriangles[i];
                            int t2 = meshTriangles[i + 1];
                            int t3 = meshTriangles[i + 2];

                            Color c1 = Color.white;
                            Color c2 = Color.white;
                            Color c3 = Color.white;

                            // Smooth keeps each corner's own colour. FlatHard uses the face-centre
                            // sample. FlatSmooth averages the three corners. FlatSmoother averages
                            // the three corners and the face sample, dividing by 4. Any other
                            // value leaves white.
                            switch (mmTerrainTexture.samplingType)
                            {
                                case MMData_TerrainTexture.SAMPLING_TYPE.Smooth:
                                    c1 = terrainColors[t1];
                                    c2 = terrainColors[t2];
                                    c3 = terrainColors[t3];
                                    break;

                                case MMData_TerrainTexture.SAMPLING_TYPE.FlatHard:
                                    c1 = c2 = c3 = faceColors[i / 3];
                                    break;

                                case MMData_TerrainTexture.SAMPLING_TYPE.FlatSmooth:
                                    c1 = c2 = c3 = (terrainColors[t1] + terrainColors[t2] + terrainColors[t3]) / 3f;
                                    break;

                                case MMData_TerrainTexture.SAMPLING_TYPE.FlatSmoother:
                                    c1 = c2 = c3 = (terrainColors[t1] + terrainColors[t2] + terrainColors[t3] + faceColors[i / 3]) / 4f;
                                    break;
                            }

                            flatColors[++index] = c1;
                            flatColors[++index] = c2;
                            flatColors[++index] = c3;
                        }

                        terrainColors = flatColors;
                    }

                    if (mmLightmap.isEnabled)
                    {
                        Color[] faceColors = null;
                        if (mmLightmap.samplingType == MMData_Lightmap.SAMPLING_TYPE.FlatHard || mmLightmap.samplingType == MMData_Lightmap.SAMPLING_TYPE.FlatSmoother)
                        {
                            faceColors = new Color[_orgMesh.triangles.Length / 3];
                            index = -1;
                            for (int i = 0; i < meshTriangles.Length; i += 3)
                            {
                                int t1 = meshTriangles[i];
                                int t2 = meshTriangles[i + 1];
                                int t3 = meshTriangles[i + 2];

                                // The lightmap face sample uses the mean of the corner UVs, mapped
                                // through the same scale and offset. It has no 0.999 scaling.
                                Color lightmapPixel = lightMapTexture.GetPixelBilinear(lightMapTextureOffset.x * (flatUV[t1].x + flatUV[t2].x + flatUV[t3].x) / 3f + lightMapTextureOffset.z, lightMapTextureOffset.y * (flatUV[t1].y + flatUV[t2].y + flatUV[t3].y) / 3f + lightMapTextureOffset.w);
                                faceColors[++index] = DecodeLightmap(lightmapPixel);
                            }
                        }

                        Color[] flatColors = new Color[_orgMesh.triangles.Length];
                        index = -1;
                        for (int i = 0; i < meshTriangles.Length; i += 3)
                        {
                            int t1 = meshTriangles[i];
                            int t2 = meshTriangles[i + 1];
                            int t3 = meshTriangles[i + 2];

                            Color c1 = Color.white;
                            Color c2 = Color.white;
                            Color c3 = Color.white;

                            switch (mmLightmap.samplingType)
                            {
                                case MMData_Lightmap.SAMPLING_TYPE.Smooth:
                                    c1 = lightmapColors[t1];
                                    c2 = lightmapColors[t2];
                                    c3 = lightmapColors[t3];
                                    break;

                                case MMData_Lightmap.SAMPLING_TYPE.FlatHard:
                                    c1 = c2 = c3 = faceColors[i / 3];
                                    break;

                                case MMData_Lightmap.SAMPLING_TYPE.FlatSmooth:
                                    c1 = c2 = c3 = (lightmapColors[t1] + lightmapColors[t2] + lightmapColors[t3]) / 3f;
                                    break;

                                case MMData_Lightmap.SAMPLING_TYPE.FlatSmoother:
                                    c1 = c2 = c3 = (lightmapColors[t1] + lightmapColors[t2] + lightmapColors[t3] + faceColors[i / 3]) / 4f;
                                    break;
                            }

                            flatColors[++index] = c1;
                            flatColors[++index] = c2;
                            flatColors[++index] = c3;
                        }

                        lightmapColors = flatColors;
                    }

                    if (mmIndirectLighting.isEnabled)
                    {
                        Color[] flatColors = new Color[_orgMesh.triangles.Length];
                        index = -1;
                        for (int i = 0; i < meshTriangles.Length; i += 3)
                        {
                            int t1 = meshTriangles[i];
                            int t2 = meshTriangles[i + 1];
                            int t3 = meshTriangles[i + 2];

                            Color c1 = Color.white;
                            Color c2 = Color.white;
                            Color c3 = Color.white;

                            // Indirect lighting and AO have only two modes: Smooth keeps the
                            // per-corner values, and Flat averages the three corners.
                            switch (mmIndirectLighting.samplingType)
                            {
                                case MMData_IndirectLighting.SAMPLING_TYPE.Smooth:
                                    c1 = indirectColors[t1];
                                    c2 = indirectColors[t2];
                                    c3 = indirectColors[t3];
                                    break;

                                case MMData_IndirectLighting.SAMPLING_TYPE.Flat:
                                    c1 = c2 = c3 = (indirectColors[t1] + indirectColors[t2] + indirectColors[t3]) / 3f;
                                    break;
                            }

                            flatColors[++index] = c1;
                            flatColors[++index] = c2;
                            flatColors[++index] = c3;
                        }

                        indirectColors = flatColors;
                    }

                    if (mmAmbientOcclusion.isEnabled)
                    {
                        Color[] flatColors = new Color[_orgMesh.triangles.Length];
                        index = -1;
                        for (int i = 0; i < meshTriangles.Length; i += 3)
                        {
                            int t1 = meshTriangles[i];
                            int t2 = meshTriangles[i + 1];
                            int t3 = meshTriangles[i + 2];

                            Color c1 = Color.white;
                            Color c2 = Color.white;
                            Color c3 = Color.white;

                            switch (mmAmbientOcclusion.samplingType)
                            {
                                case MMData_AmbientOcclusion.SAMPLING_TYPE.Smooth:
                                    c1 = aoColors[t1];
                                    c2 = aoColors[t2];
                                    c3 = aoColors[t3];
                                    break;

                                case MMData_AmbientOcclusion.SAMPLING_TYPE.Flat:
                                    c1 = c2 = c3 = (aoColors[t1] + aoColors[t2] + aoColors[t3]) / 3f;
                                    break;
                            }

                            flatColors[++index] = c1;
                            flatColors[++index] = c2;
                            flatColors[++index] = c3;
                        }

                        aoColors = flatColors;
                    }

                    // The name is saved first because CopyMeshAsFlat returns a fresh mesh. The
                    // name is restored through CorrectName.
                    string meshName = _orgMesh.name;
                    _orgMesh = CopyMeshAsFlat(ref _orgMesh);
                    _orgMesh.name = CorrectName(meshName);
                }

                //Final colors
                Color[] finalColors = new Color[_orgMesh.vertexCount];
                // With no layer enabled, every vertex gets the default surface colour. Otherwise
                // each disabled layer passes white to GetShaderColor.
                if (!mmTerrainTexture.isEnabled && !mmAmbientOcclusion.isEnabled && !mmIndirectLighting.isEnabled && !mmLightmap.isEnabled)
                {
                    for (int i = 0; i < _orgMesh.vertexCount; i++)
                    {
                        finalColors[i] = mmSurfaceInfo.defaultColor;
                    }
                }
                else
                {
                    for (int i = 0; i < _orgMesh.vertexCount; i++)
                    {
                        Color textureColor = mmTerrainTexture.isEnabled ? terrainColors[i] : Color.white;
                        Color aoColor = mmAmbientOcclusion.isEnabled ? aoColors[i] : Color.white;
                        Color indirectColor = mmIndirectLighting.isEnabled ? indirectColors[i] : Color.white;
                        Color lightmapColor = mmLightmap.isEnabled ? lightmapColors[i] : Color.white;

                        finalColors[i] = GetShaderColor(ref textureColor, ref lightmapColor, ref indirectColor, ref aoColor);
                    }
                }

                // The stored colours are converted from gamma to linear when the project renders
                // in linear colour space.
                if (QualitySettings.activeColorSpace == ColorSpace.Linear)
                {
                    for (int i = 0; i < finalColors.Length; i++)
                    {
                        finalColors[i] = finalColors[i].linear;
                    }
                }

                _orgMesh.colors = finalColors;
            }

            // Working copies are used so that triangles and vertices can be removed by index
            // before the mesh is rebuilt.
            List<int> triangleIndexes = new List<int>(_orgMesh.triangles);

            List<Vector3> vertices = new List<Vector3>(_orgMesh.vertices);

            int[] verticesToRemove = null;
            int[] trianglesToRemove = null;

            if (mmSurfaceInfo.surfaceType == MMData_SurfaceInfo.SURFACE_TYPE.Original)
            {
                // For the indexed grid, with h = vertexCountHorizontal and v =
                // vertexCountVertical, the ring holds 2h + 2v + 4 vertices: the whole first row,
                // the first and last vertex of each of the v inner rows, and the whole last row.
                // For example, h = v = 2 gives a width of 4 and removes 0–4, 7, 8 and 11–15,
                // keeping 5, 6, 9 and 10.
                verticesToRemove = new int[2 * mmTerrainToMesh.vertexCountHorizontal + 2 * mmTerrainToMesh.vertexCountVertical + 4];
                int count = 0;
                for (int i = 0; i < mmTerrainToMesh.vertexCountHorizontal + 2; i++)
                {
                    verticesToRemove[count++] = (i);
                }

                // stepV starts one before row 1. Each pass first advances to the row's first
                // vertex, then adds h + 1 to reach its last vertex. The next increment lands on
                // the following row's start.
                int stepV = mmTerrainToMesh.vertexCountHorizontal + 1;
                for (int i = 0; i < mmTerrainToMesh.vertexCountVertical; i++)
                {
                    stepV++;

                    verticesToRemove[count++] = (stepV);
                    stepV += mmTerrainToMesh.vertexCountHorizontal + 1;
                    verticesToRemove[count++] = (stepV);
                }

                // After the inner rows, stepV is the last vertex of row v. Adding 1 to h + 2
                // covers the entire final row. The list stays ascending.
                for (int i = 1; i < mmTerrainToMesh.vertexCountHorizontal + 3; i++)
                {
                    verticesToRemove[count++] = (stepV + i);
                }

                // The grid has v + 1 rows of h + 1 quads, with 2 triangles per quad. The ring
                // triangles are both full edge rows, plus the first and last quad (4 triangles) of
                // each inner row. That totals 4(h + 1) + 4(v − 1), the same as this length.
                trianglesToRemove = new int[4 * (mmTerrainToMesh.vertexCountHorizontal - 1) + 4 * (mmTerrainToMesh.vertexCountVertical - 1) + 8];
                count = 0;
                stepV = 0;
                for (int i = 0; i < mmTerrainToMesh.vertexCountHorizontal + 1; i++)
                {
                    trianglesToRemove[count++] = (stepV++);
                    trianglesToRemove[count++] = (stepV++);
                }

                // The inner triangles of the row, (h − 1) × 2 of them, are skipped. Only the two
                // edge quads of each inner row are listed.
                for (int i = 0; i < mmTerrainToMesh.vertexCountVertical - 1; i++)
                {
                    trianglesToRemove[count++] = (stepV++);
                    trianglesToRemove[count++] = (stepV++);
                    stepV += (mmTerrainToMesh.vertexCountHorizontal - 1) * 2;
                    trianglesToRemove[count++] = (stepV++);
                    trianglesToRemove[count++] = (stepV++);
                }

                for (int i = 0; i < mmTerrainToMesh.vertexCountHorizontal + 1; i++)
                {
                    trianglesToRemove[count++] = (stepV++);
                    trianglesToRemove[count++] = (stepV++);
                }
            }
            else
            {
                // After CopyMeshAsFlat, vertex k is simply index k, so the ring vertices are three
                // per ring triangle: 12h + 12v of them. offsetRemove is the index count of one
                // full quad row, 6(h + 1).
                verticesToRemove = new int[12 * (mmTerrainToMesh.vertexCountHorizontal - 1) + 12 * (mmTerrainToMesh.vertexCountVertical - 1) + 24];
                int offsetRemove = 3 * 2 * (mmTerrainToMesh.vertexCountHorizontal + 1);
                int count = 0;
                // This reads triangleIndexes by position, so it has to run before the triangle
                // removal below changes the list.
                for (int i = 0; i < offsetRemove; i++)
                {
                    verticesToRemove[count++] = (triangleIndexes[i]);
                }

                int indexV = offsetRemove-1;

                for (int i = 0; i < mmTerrainToMesh.vertexCountVertical - 1; i++)
                {
                    for (int j = 0; j < 3 * 2; j++)
                    {
                        indexV++;
                        verticesToRemove[count++] = (triangleIndexes[indexV]);
                    }
                    // Skips the inner quads of the row, 6(h − 1) indices, which equals
                    // offsetRemove − 12. The next 6 indices belong to the row's last quad.
                    indexV += offsetRemove - 2 * 3 * 2;

                    for (int j = 0; j < 3 * 2; j++)
                    {
                        indexV++;
                        verticesToRemove[count++] = (triangleIndexes[indexV]);
                    }
                }

                for (int i = 1; i < offsetRemove + 1; i++)
                {
                    verticesToRemove[count++] = (triangleIndexes[indexV + i]);
                }

                trianglesToRemove = new int[4 * (mmTerrainToMesh.vertexCountHorizontal - 1) + 4 * (mmTerrainToMesh.vertexCountVertical - 1) + 8];
                count = 0;
                indexV = 0;
                for (int i = 0; i < mmTerrainToMesh.vertexCountHorizontal + 1; i++)
                {
                    trianglesToRemove[count++] = (indexV++);
                    trianglesToRemove[count++] = (indexV++);
                }

                for (int i = 0; i < mmTerrainToMesh.vertexCountVertical - 1; i++)
                {
                    trianglesToRemove[count++] = (indexV++);
                    trianglesToRemove[count++] = (indexV++);

                    indexV += (mmTerrainToMesh.vertexCountHorizontal - 1) * 2;

                    trianglesToRemove[count++] = (indexV++);
                    trianglesToRemove[count++] = (indexV++);
                }

                for (int i = 0; i < mmTerrainToMesh.vertexCountHorizontal + 1; i++)
                {
                    trianglesToRemove[count++] = (indexV++);
                    trianglesToRemove[count++] = (indexV++);
                }
            }

            // Triangle numbers are ascending, so walking them backwards, and removing each triple
            // highest index first, never shifts a triangle that is still to be removed.
            for (int i = trianglesToRemove.Length - 1; i >= 0; i--)
            {
                int triangleI = trianglesToRemove[i];

                triangleIndexes.RemoveAt(triangleI * 3 + 2);
                triangleIndexes.RemoveAt(triangleI * 3 + 1);
                triangleIndexes.RemoveAt(triangleI * 3);
            }

            if (mmSurfaceInfo.surfaceType == MMData_SurfaceInfo.SURFACE_TYPE.Original)
            {
                // The kept vertices form an h-wide grid. An inner quad's old top-left index (i +
                // 1)(h + 2) + j + 1 becomes i·h + j, so the shift is h + 3 + 2i. For example, h =
                // v = 2: old 5 becomes 0, giving triangles (0,2,3) and (1,0,3).
                int correction = mmTerrainToMesh.vertexCountHorizontal + 3;
                int indexV = -1;
                for (int i = 0; i < mmTerrainToMesh.vertexCountVertical - 1; i++)
                {
                    for (int j = 0; j < mmTerrainToMesh.vertexCountHorizontal - 1; j++)
                    {
                        triangleIndexes[++indexV] -= correction;
                        int iT = triangleIndexes[indexV];
                        // Only the first index is shifted. The other five are rebuilt from it with
                        // the new row width h, reproducing the winding of
                        // GenerateTerrainChunkGrid.
                        triangleIndexes[++indexV] = iT + mmTerrainToMesh.vertexCountHorizontal;
                        triangleIndexes[++indexV] = iT + mmTerrainToMesh.vertexCountHorizontal + 1;
                        triangleIndexes[++indexV] = iT + 1;
                        triangleIndexes[++indexV] = iT;

                        triangleIndexes[++indexV] = iT + mmTerrainToMesh.vertexCountHorizontal + 1;
                    }
                    correction += 2;
                }
            }
            else
            {
                // In the flat layout each kept index just moves down by the number of removed
                // vertices before it. That is the first row, 6(h + 1), plus the first quad of the
                // row, 6, plus 12 more for each earlier row.
                int correction = (mmTerrainToMesh.vertexCountHorizontal+1)*2*3 + 2 * 3;
                int indexV = -1;
                for (int i = 0; i < mmTerrainToMesh.vertexCountVertical - 1; i++)
                {
                    for (int j = 0; j < mmTerrainToMesh.vertexCountHorizontal - 1; j++)
                    {
                        triangleIndexes[++indexV] -= correction;
                        triangleIndexes[++indexV] -= correction;
                        triangleIndexes[++indexV] -= correction;

                        triangleIndexes[++indexV] -= correction;
                        triangleIndexes[++indexV] -= correction;
                        triangleIndexes[++indexV] -= correction;
                    }
                    correction += 2 * 2 * 3;
                }
            }


            // The index list is ascending, so removing from the end keeps the remaining indices
            // valid.
            for (int i = verticesToRemove.Length - 1; i >= 0; i--)
            {
                vertices.RemoveAt(verticesToRemove[i]);
            }

            // A single UV list serves both uv and uv2, so uv2 receives a copy of channel 0. Each
            // unsaved channel starts empty and is skipped by the trims below.
            List<Vector2> uv = new List<Vector2>((saveUV || saveUV2) ? _orgMesh.uv : new Vector2[0]);
            List<Vector3> normals = new List<Vector3>(saveNormals ? _orgMesh.normals : new Vector3[0]);
            List<Vector4> tangents = new List<Vector4>(saveTangents ? _orgMesh.tangents : new Vector4[0]);
            List<Color> colors = new List<Color>(saveColor ? _orgMesh.colors : new Color[0]);

            if ((saveUV || saveUV2))
                for (int i = verticesToRemove.Length - 1; i >= 0; i--)
                {
                    uv.RemoveAt(verticesToRemove[i]);
                }
            if (saveNormals)
                for (int i = verticesToRemove.Length - 1; i >= 0; i--)
                {
                    normals.RemoveAt(verticesToRemove[i]);
                }
            if (saveTangents)
                for (int i = verticesToRemove.Length - 1; i >= 0; i--)
                {
                    tangents.RemoveAt(verticesToRemove[i]);
                }
            if (saveColor)
                for (int i = verticesToRemove.Length - 1; i >= 0; i--)
                {
                    colors.RemoveAt(verticesToRemove[i]);
                }

            // Clearing first drops the old index data, so the smaller vertex array can be assigned
            // without conflicting with out-of-range indices.
            _orgMesh.Clear();
            _orgMesh.vertices = vertices.ToArray();
            _orgMesh.triangles = triangleIndexes.ToArray();

            if (saveUV)
                _orgMesh.uv = uv.ToArray();
            else
                _orgMesh.uv = new Vector2[0];

            if (saveUV2)
                _orgMesh.uv2 = uv.ToArray();
            else
                _orgMesh.uv2 = new Vector2[0];

            // The unsaved channels were built from empty arrays, so they are written back empty.
            _orgMesh.normals = normals.ToArray();
            _orgMesh.tangents = tangents.ToArray();
            _orgMesh.colors = colors.ToArray();
        }

        #endregion
    }
}
