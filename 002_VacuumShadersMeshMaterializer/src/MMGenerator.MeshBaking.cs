/*
 * Bakes a material's look into a copy of a mesh as vertex colors, with optional displacement,
 * tangent rebuilding and channel stripping, all driven by static settings of the partial
 * MMGenerator class such as mmMeshMainTexture, mmLightmap, mmIndirectLighting, mmAmbientOcclusion,
 * mmMeshDisplace, mmOptimize and the per-sub-mesh texture arrays. GenerateOriginal and
 * GenerateFlat both start from CopyMeshForMaterializing, build per-feature color arrays, merge
 * them in GetMaterializedColor, convert to the active color space and end in
 * FinishMaterializedMesh. Ambient occlusion is measured against a hidden collider copy of the
 * mesh, by raycasts or by rendering from each vertex, and indirect light comes from a cubemap, a
 * captured sky or a solid color. Both entry points read static state that has to be set before
 * they are called, and both call Cleanup in a finally block.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

namespace VacuumShaders.MeshMaterializer
{
    public static partial class MMGenerator
    {
        #region GENERATE ORIGINAL AND FLAT

        //Bakes per vertex, keeps the mesh topology
        static Mesh GenerateOriginal(ref Mesh _mesh)
        {
            // The finally below runs Cleanup whether the bake returns or throws, so the shared
            // generator state is handled the same way on both paths.
            try
            {
                Transform rendererTransform = renderer.transform;

                float[] displaceValues;
                // The source mesh is only read; all later writes go to this copy, and
                // displaceValues comes back non-null only when a displace value should end up in
                // the colors.
                Mesh mesh = CopyMeshForMaterializing(_mesh, out displaceValues);

                // With Optimize on and saveColor off no colors would survive
                // FinishMaterializedMesh, so the whole color pass is skipped.
                if (IsColorSaved())
                {
                    int vertexCount = mesh.vertexCount;
                    Color[] colors = new Color[vertexCount];

                    // When no feature contributes color, every vertex gets the default surface
                    // color instead of running the feature code.
                    if (HasColorFeature(displaceValues) == false)
                    {
                        for (int i = 0; i < vertexCount; i++) colors[i] = mmSurfaceInfo.defaultColor;
                    }
                    else
                    {
                        Vector2[] uv = mesh.uv;
                        Color[] meshColors = mesh.colors;
                        // Each vertex is tied to one sub-mesh so its tint, textures and texture
                        // slot can be looked up; see GetVertexSubMeshes for shared and unused
                        // vertices.
                        int[] vertexSubMesh = GetVertexSubMeshes(mesh);

                        // Each feature array is built once for the whole mesh; a null array stands
                        // for a disabled feature and is read as white below, which leaves the
                        // product unchanged.
                        Color[] lightmapColors = mmLightmap.isEnabled ? GetLightmapColors(GetLightmapUV(mesh)) : null;
                        Color[] indirectColors = mmIndirectLighting.isEnabled ? GenerateIndirectLighting(mesh.vertices, mesh.normals, rendererTransform, mmIndirectLighting) : null;
                        Color[] aoColors = mmAmbientOcclusion.isEnabled ? GetAmbientOcclusionColors(mesh, rendererTransform) : null;

                        for (int i = 0; i < vertexCount; i++)
                        {
                            Color albedo = Color.white;
                            if (mmMeshMainTexture.isEnabled)
                            {
                                int s = vertexSubMesh[i];
                                // Mesh colors count only when there is exactly one per vertex;
                                // otherwise white is used so the vertex color has no effect.
                                Color vertexColor = meshColors.Length == vertexCount ? meshColors[i] : Color.white;

                                // The tint multiplies the main texture sample, so a sub-mesh
                                // without a main texture still gets its tint color as albedo.
                                Color main = GetTintColor(s);
                                if (perSubMeshData[s].mainTexture)
                                    main *= GetTexturePixel(mainTextures, mainTexturesIDs, mainTextures_Scale, mainTextures_Offset, s, uv[i]);

                                Color second = Color.white;
                                if (perSubMeshData[s].secondTexture)
                                    second = GetTexturePixel(secondTextures, secondTexturesIDs, secondTextures_Scale, secondTextures_Offset, s, uv[i]);

                                albedo = GetAlbedoColor(main, second, perSubMeshData[s].secondTexture, vertexColor);
                            }

                            // NaN tells GetMaterializedColor that this vertex carries no displace
                            // value, so the combined color is left as it is.
                            colors[i] = GetMaterializedColor(albedo,
                                                             lightmapColors != null ? lightmapColors[i] : Color.white,
                                                             indirectColors != null ? indirectColors[i] : Color.white,
                                                             aoColors != null ? aoColors[i] : Color.white,
                                                             displaceValues != null ? displaceValues[i] : float.NaN);
                        }
                    }

                    // ToActiveColorSpace converts the array in place when the project uses linear
                    // color, before it is assigned to the mesh.
                    mesh.colors = ToActiveColorSpace(colors);
                }

                FinishMaterializedMesh(ref mesh);

                // A progress value of 1 reports that this mesh is done.
                if (callback != null) callback(mesh.name + " ", 1f);

                return mesh;
            }
            finally
            {
                Cleanup();
            }
        }

        //Bakes per triangle corner, then splits vertices per face
        static Mesh GenerateFlat(ref Mesh _mesh)
        {
            try
            {
                Transform rendererTransform = renderer.transform;

                float[] displaceValues;
                // Same working copy as in GenerateOriginal; the per-face split happens only after
                // all colors have been computed on the shared vertices.
                Mesh mesh = CopyMeshForMaterializing(_mesh, out displaceValues);

                Color[] flatColors = null;
                if (IsColorSaved())
                {
                    // One color per triangle corner across all sub-meshes, since the flat mesh
                    // gets a separate vertex for every corner; for example 2 triangles give 6
                    // entries.
                    flatColors = new Color[mesh.triangles.Length];

                    if (HasColorFeature(displaceValues) == false)
                    {
                        for (int i = 0; i < flatColors.Length; i++) flatColors[i] = mmSurfaceInfo.defaultColor;
                    }
                    else
                    {
                        int vertexCount = mesh.vertexCount;
                        Vector2[] uv = mesh.uv;
                        Color[] meshColors = mesh.colors;

                        // The lightmap UVs are kept here because the FlatHard and FlatSmoother
                        // modes below sample the lightmap again at each triangle's center.
                        Vector2[] lightmapUV = mmLightmap.isEnabled ? GetLightmapUV(mesh) : null;
                        Color[] lightmapColors = mmLightmap.isEnabled ? GetLightmapColors(lightmapUV) : null;
                        Color[] indirectColors = mmIndirectLighting.isEnabled ? GenerateIndirectLighting(mesh.vertices, mesh.normals, rendererTransform, mmIndirectLighting) : null;
                        Color[] aoColors = mmAmbientOcclusion.isEnabled ? GetAmbientOcclusionColors(mesh, rendererTransform) : null;

                        // Three-slot scratch arrays for the corners of the current triangle,
                        // reused on every iteration instead of allocating per face.
                        Color[] albedo = new Color[3];
                        Color[] lightmap = new Color[3];
                        Color[] indirect = new Color[3];
                        Color[] ao = new Color[3];

                        // Starts at -1 because every write pre-increments, so the first corner
                        // goes to index 0 and entries follow sub-mesh order, then triangle order,
                        // then corner order.
                        int counter = -1;
                        for (int s = 0; s < mesh.subMeshCount; s++)
                        {
                            int[] triangles = mesh.GetTriangles(s);
                            for (int j = 0; j < triangles.Length; j += 3)
                            {
                                int t1 = triangles[j];
                                int t2 = triangles[j + 1];
                                int t3 = triangles[j + 2];

                                //Albedo
                                albedo[0] = albedo[1] = albedo[2] = Color.white;
                                if (mmMeshMainTexture.isEnabled)
                                {
                                    // The same sampling mode is used for the main texture, the
                                    // second texture and, in reduced form, the vertex colors of
                                    // this triangle.
                                    int samplingType = (int)mmMeshMainTexture.samplingType;
                                    Color tint = GetTintColor(s);

                                    Color m1 = Color.white, m2 = Color.white, m3 = Color.white;
                                    if (perSubMeshData[s].mainTexture)
                                        GetSampledTexture(samplingType, mainTextures, mainTexturesIDs, mainTextures_Scale, mainTextures_Offset, s, uv[t1], uv[t2], uv[t3], out m1, out m2, out m3);

                                    Color s1 = Color.white, s2 = Color.white, s3 = Color.white;
                                    if (perSubMeshData[s].secondTexture)
                                        GetSampledTexture(samplingType, secondTextures, secondTexturesIDs, secondTextures_Scale, secondTextures_Offset, s, uv[t1], uv[t2], uv[t3], out s1, out s2, out s3);

                                    Color vc1 = Color.white, vc2 = Color.white, vc3 = Color.white;
                                    // Vertex colors only support Smooth or FlatHard here: Smooth
                                    // is passed through and every other mode is sent as FlatHard.
                                    if (meshColors.Length == vertexCount)
                                        GetSampledColor(samplingType == (int)MMData_MeshTextureAndColor.SAMPLING_TYPE.Smooth ? samplingType : (int)MMData_MeshTextureAndColor.SAMPLING_TYPE.FlatHard, meshColors[t1], meshColors[t2], meshColors[t3], out vc1, out vc2, out vc3);

                                    // Unlike GenerateOriginal, the tint is applied after sampling,
                                    // so with no main texture the corner albedo starts from the
                                    // tint alone.
                                    albedo[0] = GetAlbedoColor(tint * m1, s1, perSubMeshData[s].secondTexture, vc1);
                                    albedo[1] = GetAlbedoColor(tint * m2, s2, perSubMeshData[s].secondTexture, vc2);
                                    albedo[2] = GetAlbedoColor(tint * m3, s3, perSubMeshData[s].secondTexture, vc3);
                                }

                                //Lightmap
                                lightmap[0] = lightmap[1] = lightmap[2] = Color.white;
                                if (mmLightmap.isEnabled)
                                {
                                    Color face = Color.white;
                                    // The face center sample is taken only for the two modes that
                                    // use it; the center is the mean of the three lightmap UVs.
                                    if (mmLightmap.samplingType == MMData_Lightmap.SAMPLING_TYPE.FlatHard || mmLightmap.samplingType == MMData_Lightmap.SAMPLING_TYPE.FlatSmoother)
                                    {
                                        Vector2 center = (lightmapUV[t1] + lightmapUV[t2] + lightmapUV[t3]) / 3f;
                                        face = DecodeLightmap(lightMapTexture.GetPixelBilinear(center.x, center.y));
                                    }

                                    // Smooth keeps each corner's own lightmap color, FlatHard uses
                                    // the center sample, FlatSmooth the corner average, and
                                    // FlatSmoother the average of the three corners and the
                                    // center, for example (0.2 + 0.4 + 0.6 + 0.8) / 4 = 0.5 per
                                    // channel.
                                    switch (mmLightmap.samplingType)
                                    {
                                        case MMData_Lightmap.SAMPLING_TYPE.Smooth:
                                            lightmap[0] = lightmapColors[t1];
                                            lightmap[1] = lightmapColors[t2];
                                            lightmap[2] = lightmapColors[t3];
                                            break;
                                        case MMData_Lightmap.SAMPLING_TYPE.FlatHard:
                                            lightmap[0] = lightmap[1] = lightmap[2] = face;
                                            break;
                                        case MMData_Lightmap.SAMPLING_TYPE.FlatSmooth:
                                            lightmap[0] = lightmap[1] = lightmap[2] = (lightmapColors[t1] + lightmapColors[t2] + lightmapColors[t3]) / 3f;
                                            break;
                                        case MMData_Lightmap.SAMPLING_TYPE.FlatSmoother:
                                            lightmap[0] = lightmap[1] = lightmap[2] = (lightmapColors[t1] + lightmapColors[t2] + lightmapColors[t3] + face) / 4f;
                                            break;
                                    }
                                }

                                //Indirect lighting and ambient occlusion
                                indirect[0] = indirect[1] = indirect[2] = Color.white;
                                // Indirect light and occlusion were computed per vertex earlier;
                                // GetSampledColor spreads the three corner values over the face
                                // according to each feature's own sampling type.
                                if (indirectColors != null)
                                    GetSampledColor((int)mmIndirectLighting.samplingType, indirectColors[t1], indirectColors[t2], indirectColors[t3], out indirect[0], out indirect[1], out indirect[2]);

                                ao[0] = ao[1] = ao[2] = Color.white;
                                if (aoColors != null)
                                    GetSampledColor((int)mmAmbientOcclusion.samplingType, aoColors[t1], aoColors[t2], aoColors[t3], out ao[0], out ao[1], out ao[2]);

                                // The displace value still comes from the original vertex index of
                                // each corner, so displacement stays per vertex even in flat mode.
                                flatColors[++counter] = GetMaterializedColor(albedo[0], lightmap[0], indirect[0], ao[0], displaceValues != null ? displaceValues[t1] : float.NaN);
                                flatColors[++counter] = GetMaterializedColor(albedo[1], lightmap[1], indirect[1], ao[1], displaceValues != null ? displaceValues[t2] : float.NaN);
                                flatColors[++counter] = GetMaterializedColor(albedo[2], lightmap[2], indirect[2], ao[2], displaceValues != null ? displaceValues[t3] : float.NaN);
                            }
                        }
                    }

                    flatColors = ToActiveColorSpace(flatColors);
                }

                string meshName = mesh.name;
                // The working mesh is destroyed right after the flat copy is made, so its name is
                // read before and passed through CorrectName for the new mesh.
                Mesh flatMesh = CopyMeshAsFlat(ref mesh);
                flatMesh.name = CorrectName(meshName);
                UnityEngine.Object.DestroyImmediate(mesh);

                // Assigning needs flatMesh to have one vertex per entry in flatColors; when colors
                // were not saved the array stays null and nothing is assigned.
                if (flatColors != null) flatMesh.colors = flatColors;

                // Sub-mesh merging and channel stripping run on the flat mesh, after the split, so
                // the corner layout is already fixed.
                FinishMaterializedMesh(ref flatMesh);

                if (callback != null) callback(flatMesh.name + " ", 1f);

                return flatMesh;
            }
            finally
            {
                Cleanup();
            }
        }

        //Working copy of the source mesh (the asset is never changed), with normals and displace applied
        static Mesh CopyMeshForMaterializing(Mesh _mesh, out float[] _displaceValues)
        {
            // Left null unless displace is enabled and its values are meant to be written into the
            // colors.
            _displaceValues = null;
            int vertexCount = _mesh.vertexCount;

            Mesh mesh = new Mesh();
            mesh.name = CorrectName(_mesh.name);
            // Vertices go first because the triangles, UVs and other channels set below are
            // checked against the vertex count.
            mesh.vertices = _mesh.vertices;

            mesh.subMeshCount = _mesh.subMeshCount;
            for (int i = 0; i < _mesh.subMeshCount; i++) mesh.SetTriangles(_mesh.GetTriangles(i), i);

            // All four UV channels are read as Vector4 lists so no components are lost; a channel
            // whose count does not match the vertex count is dropped.
            for (int i = 0; i < 4; i++)
            {
                List<Vector4> uvs = new List<Vector4>();
                _mesh.GetUVs(i, uvs);
                if (uvs.Count == vertexCount) mesh.SetUVs(i, uvs);
            }

            Vector3[] normals = _mesh.normals;
            // Each optional channel is copied only when it holds exactly one entry per vertex, so
            // a partial or empty channel is left out of the copy.
            if (normals != null && normals.Length == vertexCount) mesh.normals = normals;

            Vector4[] tangents = _mesh.tangents;
            if (tangents != null && tangents.Length == vertexCount) mesh.tangents = tangents;

            Color[] colors = _mesh.colors;
            if (colors != null && colors.Length == vertexCount) mesh.colors = colors;

            // Bind poses are copied only together with matching bone weights, keeping skinning
            // data complete or absent.
            BoneWeight[] boneWeights = _mesh.boneWeights;
            if (boneWeights != null && boneWeights.Length == vertexCount)
            {
                mesh.boneWeights = boneWeights;
                mesh.bindposes = _mesh.bindposes;
            }


            //Normals are recalculated when missing (as the checks promise)
            bool displaceVertex = mmMeshDisplace.isEnabled && mmMeshDisplace.saveType != MMData_MeshDisplace.SAVE_TYPE.SaveToColor;
            // Indirect lighting, ambient occlusion and vertex displacement all read normals, so
            // they are rebuilt when the copy ended up without a full set.
            if ((mmIndirectLighting.isEnabled || mmAmbientOcclusion.isEnabled || displaceVertex) && mesh.normals.Length != vertexCount)
            {
                mesh.RecalculateNormals();
            }


            //Displace
            if (mmMeshDisplace.isEnabled)
            {
                Vector3[] vertices = mesh.vertices;
                normals = mesh.normals;
                Vector2[] uv = mesh.uv;
                // The displace texture and its settings are chosen per sub-mesh through the
                // vertex's sub-mesh.
                int[] vertexSubMesh = GetVertexSubMeshes(mesh);

                float[] values = new float[vertexCount];
                bool moved = false;
                for (int i = 0; i < vertexCount; i++)
                {
                    int s = vertexSubMesh[i];
                    // Vertices in sub-meshes without displace get NaN, which GetMaterializedColor
                    // later treats as no value.
                    if (perSubMeshData[s].displace == false)
                    {
                        values[i] = float.NaN;
                        continue;
                    }

                    Color c = GetTexturePixel(displaceTextures, displaceTexturesIDs, displaceTextures_Scale, displaceTextures_Offset, s, uv[i]);
                    // Either the texel's grayscale or one channel picked by the enum's number
                    // through Color's indexer (0 to 3 for r, g, b, a).
                    float h = mmMeshDisplace.readFrom == MMData_MeshDisplace.READ_FROM.Grayscale ? c.grayscale : c[(int)mmMeshDisplace.readFrom];
                    // The power reshapes the height curve: with h = 0.5 and power 2 the value
                    // becomes 0.25, and with strength 0.4 the vertex then moves 0.1 along its
                    // normal.
                    h = Mathf.Pow(h, mmMeshDisplace.power);

                    // SaveToColor only records the value; every other save type moves the vertex
                    // along its normal.
                    if (displaceVertex)
                    {
                        vertices[i] += normals[i] * (h * mmMeshDisplace.strength);
                        moved = true;
                    }

                    values[i] = h;
                }

                // Normals and tangents are only rebuilt when some vertex really moved, so a mesh
                // whose sub-meshes all skip displace keeps its imported ones.
                if (moved)
                {
                    mesh.vertices = vertices;

                    if (mmMeshDisplace.recalculateNormals) mesh.RecalculateNormals();

                    // Tangents are built from the combined triangle list of all sub-meshes with
                    // the possibly recalculated normals.
                    if (mmMeshDisplace.recalculateTangents)
                    {
                        Vector4[] newTangents;
                        GenerateTangents(mesh.vertices, mesh.triangles, mesh.normals, mesh.uv, out newTangents);
                        mesh.tangents = newTangents;
                    }
                }

                // DisplaceVertex only moves the mesh; every other save type also hands the heights
                // back for writing into the colors.
                if (mmMeshDisplace.saveType != MMData_MeshDisplace.SAVE_TYPE.DisplaceVertex) _displaceValues = values;
            }

            // Bounds are recomputed since displacement may have moved vertices outside the source
            // bounds.
            mesh.RecalculateBounds();

            return mesh;
        }

        //forceOneSubMaterial and Optimize
        static void FinishMaterializedMesh(ref Mesh _mesh)
        {
            if (mmSurfaceInfo.forceOneSubMaterial) RemoveSubMeshes(ref _mesh);

            if (mmOptimize.isEnabled)
            {
                // Each channel whose save flag is off is set to null on the finished mesh;
                // Optimize off leaves every channel in place.
                if (!mmOptimize.saveUV) _mesh.uv = null;
                if (!mmOptimize.saveUV2) _mesh.uv2 = null;
                if (!mmOptimize.saveUV3) _mesh.uv3 = null;
                if (!mmOptimize.saveUV4) _mesh.uv4 = null;
                if (!mmOptimize.saveNormal) _mesh.normals = null;
                if (!mmOptimize.saveTangent) _mesh.tangents = null;
                if (!mmOptimize.saveColor) _mesh.colors = null;
                if (!mmOptimize.saveSkin) { _mesh.bindposes = null; _mesh.boneWeights = null; }
            }

            // Recomputed after the sub-mesh and channel changes so the returned mesh's bounds
            // match its final vertices.
            _mesh.RecalculateBounds();
        }

        static bool IsColorSaved()
        {
            // True unless Optimize is enabled with saveColor off; in that case both bakes skip all
            // color work.
            return !(mmOptimize.isEnabled && !mmOptimize.saveColor);
        }

        static bool HasColorFeature(float[] _displaceValues)
        {
            // A non-null displace array counts as a feature, since its values have to be written
            // into the colors even with every other feature off.
            return mmMeshMainTexture.isEnabled || mmIndirectLighting.isEnabled || mmLightmap.isEnabled || mmAmbientOcclusion.isEnabled || _displaceValues != null;
        }

        //A vertex shared by two sub-meshes takes the first one
        static int[] GetVertexSubMeshes(Mesh _mesh)
        {
            int[] vertexSubMesh = new int[_mesh.vertexCount];
            // -1 marks a vertex not yet claimed by any sub-mesh; the first sub-mesh that
            // references it wins, so a vertex used by sub-meshes 1 and 2 maps to 1.
            for (int i = 0; i < vertexSubMesh.Length; i++) vertexSubMesh[i] = -1;

            for (int s = 0; s < _mesh.subMeshCount; s++)
            {
                int[] triangles = _mesh.GetTriangles(s);
                for (int j = 0; j < triangles.Length; j++)
                {
                    if (vertexSubMesh[triangles[j]] == -1) vertexSubMesh[triangles[j]] = s;
                }
            }

            for (int i = 0; i < vertexSubMesh.Length; i++)
            {
                // Vertices no triangle uses fall back to sub-mesh 0 so the per-sub-mesh lookups
                // never get -1.
                if (vertexSubMesh[i] == -1) vertexSubMesh[i] = 0;
            }

            return vertexSubMesh;
        }

        static Color GetTintColor(int _subMesh)
        {
            // White when the sub-mesh has tinting switched off, which leaves the product with the
            // texture unchanged.
            return perSubMeshData[_subMesh].tintColor ? tintColors[_subMesh] : Color.white;
        }

        static Vector2 GetTextureUV(Vector2 _uv, Vector2 _scale, Vector2 _offset)
        {
            // Scale first, then offset: uv (0.5, 0.25) with scale (2, 2) and offset (0.1, 0) gives
            // (1.1, 0.5).
            return new Vector2(_uv.x * _scale.x + _offset.x, _uv.y * _scale.y + _offset.y);
        }

        static Color GetTexturePixel(Texture2D[] _textures, int[] _ids, Vector2[] _scale, Vector2[] _offset, int _subMesh, Vector2 _uv)
        {
            // The sub-mesh picks a texture slot through _ids, and scale and offset are indexed by
            // that slot rather than by the sub-mesh.
            int id = _ids[_subMesh];
            Vector2 uv = GetTextureUV(_uv, _scale[id], _offset[id]);

            return _textures[id].GetPixelBilinear(uv.x, uv.y);
        }

        static void GetSampledTexture(int _samplingType, Texture2D[] _textures, int[] _ids, Vector2[] _scale, Vector2[] _offset, int _subMesh, Vector2 _uv1, Vector2 _uv2, Vector2 _uv3, out Color _c1, out Color _c2, out Color _c3)
        {
            // Resolves the slot and transformed corner UVs here, then hands the single texture to
            // the GetSampledTexture overload that does the sampling.
            int id = _ids[_subMesh];
            GetSampledTexture(_samplingType, _textures[id], GetTextureUV(_uv1, _scale[id], _offset[id]), GetTextureUV(_uv2, _scale[id], _offset[id]), GetTextureUV(_uv3, _scale[id], _offset[id]), out _c1, out _c2, out _c3);
        }

        //Second texture blend and alpha mode
        static Color GetAlbedoColor(Color _main, Color _second, bool _useSecond, Color _vertexColor)
        {
            // Starts as the main color, so with no second texture or an unmatched blend type the
            // main color passes through.
            Color color = _main;

            if (_useSecond)
            {
                switch (mmMeshMainTexture.texture_2_blendType)
                {
                    case MMData_MeshTextureAndColor.BLEND_TYPE.Add: color = _main + _second; break;
                    case MMData_MeshTextureAndColor.BLEND_TYPE.Multiply: color = _main * _second; break;
                    case MMData_MeshTextureAndColor.BLEND_TYPE.Decal: color = Color.Lerp(_main, _second, _second.a); break;
                    // Doubling makes a mid-gray detail neutral: a second color of 0.5 gives main *
                    // 0.5 * 2 = main.
                    case MMData_MeshTextureAndColor.BLEND_TYPE.Detail: color = _main * _second * 2; break;
                    case MMData_MeshTextureAndColor.BLEND_TYPE.MainTextureAlpha: color = Color.Lerp(_main, _second, _main.a); break;
                    case MMData_MeshTextureAndColor.BLEND_TYPE.MainTextureAlphaInvert: color = Color.Lerp(_main, _second, 1 - _main.a); break;
                    case MMData_MeshTextureAndColor.BLEND_TYPE.SecondTextureAlpha: color = Color.Lerp(_main, _second, _second.a); break;
                    case MMData_MeshTextureAndColor.BLEND_TYPE.SecondTextureAlphaInvert: color = Color.Lerp(_main, _second, 1 - _second.a); break;
                    case MMData_MeshTextureAndColor.BLEND_TYPE.VertexColorAlpha: color = Color.Lerp(_main, _second, _vertexColor.a); break;
                    case MMData_MeshTextureAndColor.BLEND_TYPE.VertexColorAlphaInvert: color = Color.Lerp(_main, _second, 1 - _vertexColor.a); break;
                }
            }

            // Vertex color scales only red, green and blue; alpha is chosen separately below.
            if (mmMeshMainTexture.includeVertexColor)
            {
                color.r *= _vertexColor.r;
                color.g *= _vertexColor.g;
                color.b *= _vertexColor.b;
            }

            // The alpha switch runs after the blend and overwrites the blended alpha; BlendDecal,
            // for example, with main alpha 0.2 and second alpha 0.5 gives Lerp(0.2, 0.5, 0.5) =
            // 0.35.
            switch (mmMeshMainTexture.alpha)
            {
                case MMData_MeshTextureAndColor.ALPHA.MainTextureAlpha: color.a = _main.a; break;
                case MMData_MeshTextureAndColor.ALPHA.MainTextureAlphaInvert: color.a = 1 - _main.a; break;
                case MMData_MeshTextureAndColor.ALPHA.One: color.a = 1; break;
                case MMData_MeshTextureAndColor.ALPHA.Zero: color.a = 0; break;
                case MMData_MeshTextureAndColor.ALPHA.SeconTextureAlpha: color.a = _second.a; break;
                case MMData_MeshTextureAndColor.ALPHA.SeconTextureAlphaInvert: color.a = 1 - _second.a; break;
                case MMData_MeshTextureAndColor.ALPHA.BlendAdd: color.a = Mathf.Clamp01(_main.a + _second.a); break;
                case MMData_MeshTextureAndColor.ALPHA.BlendMultiply: color.a = _main.a * _second.a; break;
                case MMData_MeshTextureAndColor.ALPHA.BlendDecal: color.a = Mathf.Lerp(_main.a, _second.a, _second.a); break;
                case MMData_MeshTextureAndColor.ALPHA.VertexAlpha: color.a = _vertexColor.a; break;
                case MMData_MeshTextureAndColor.ALPHA.VertexAlphaInvert: color.a = 1 - _vertexColor.a; break;
            }

            return color;
        }

        //Lightmap uv: uv2, or uv when the mesh has no uv2
        static Vector2[] GetLightmapUV(Mesh _mesh)
        {
            Vector2[] uv = _mesh.uv2;
            // A second UV set is used only when it has one entry per vertex; otherwise the first
            // UV set is used.
            if (uv == null || uv.Length != _mesh.vertexCount) uv = _mesh.uv;

            Vector2[] lightmapUV = new Vector2[uv.Length];
            for (int i = 0; i < uv.Length; i++)
            {
                // lightMapTextureOffset holds the scale in x and y and the offset in z and w, so
                // uv (0.5, 0.5) with (0.5, 0.5, 0.25, 0) becomes (0.5, 0.25).
                lightmapUV[i] = new Vector2(lightMapTextureOffset.x * uv[i].x + lightMapTextureOffset.z, lightMapTextureOffset.y * uv[i].y + lightMapTextureOffset.w);
            }

            return lightmapUV;
        }

        static Color[] GetLightmapColors(Vector2[] _lightmapUV)
        {
            // Bilinear sample of lightMapTexture at each vertex's lightmap UV, passed through
            // DecodeLightmap.
            Color[] colors = new Color[_lightmapUV.Length];
            for (int i = 0; i < colors.Length; i++)
            {
                colors[i] = DecodeLightmap(lightMapTexture.GetPixelBilinear(_lightmapUV[i].x, _lightmapUV[i].y));
            }

            return colors;
        }

        //Raw visibility with power, dirt texture, shadow color and save channel
        static Color[] GetAmbientOcclusionColors(Mesh _mesh, Transform _transform)
        {
            // The raw result carries visibility in its red channel, 1 for open and 0 for fully
            // blocked.
            Color[] colors = GenerateMeshAmbientOcclusion(_mesh, _transform, mmAmbientOcclusion);
            Vector2[] uv = _mesh.uv;

            for (int i = 0; i < colors.Length; i++)
            {
                // With power 2 a visibility of 0.8 drops to 0.64, darkening partly occluded
                // vertices more.
                float ao = Mathf.Pow(colors[i].r, mmAmbientOcclusion.power);

                Color dirtColor = Color.white;
                if (aoDirtTextureCanBeBaked)
                    dirtColor = mmAmbientOcclusion.dirtTexture.GetPixelBilinear(uv[i].x * mmAmbientOcclusion.dirtTextureUVScale, uv[i].y * mmAmbientOcclusion.dirtTextureUVScale);

                // With alpha masking the dirt alpha scales how much occlusion remains: ao 0.4 and
                // alpha 0.5 give 1 - 0.6 * 0.5 = 0.7.
                if (aoDirtTextureCanBeBaked && mmAmbientOcclusion.dirtTextureMaskWithAlpha)
                    ao = 1 - (1 - ao) * dirtColor.a;

                // RGB fades from the shadow color, tinted by the dirt, to white as visibility
                // rises, with alpha set to 1; the other channel option keeps rgb white and stores
                // the result in alpha.
                if (mmAmbientOcclusion.saveChannel == MMData_AmbientOcclusion.SAVE_CHANNEL.RGB)
                {
                    colors[i] = Color.Lerp(mmAmbientOcclusion.shadowColor * dirtColor * (1 - ao), Color.white, ao);
                    colors[i].a = 1;
                }
                else if (aoDirtTextureCanBeBaked)
                {
                    // With a dirt texture the alpha is the grayscale of the dirt-tinted shadow
                    // color blended toward white by visibility.
                    colors[i] = new Color(1, 1, 1, Color.Lerp(dirtColor * mmAmbientOcclusion.shadowColor, Color.white, ao).grayscale);
                }
                else
                {
                    colors[i] = new Color(1, 1, 1, ao);
                }
            }

            return colors;
        }

        //Combines the features, then writes the displace value (if saved to color)
        static Color GetMaterializedColor(Color _albedo, Color _lightmap, Color _indirect, Color _ao, float _displace)
        {
            // GetShaderColor combines albedo, lightmap, indirect light and occlusion into one
            // color.
            Color color = GetShaderColor(ref _albedo, ref _lightmap, ref _indirect, ref _ao);

            // A saved displace value replaces rgb or alpha of the combined color, depending on the
            // chosen channel, so it wins over the lighting in that channel.
            if (float.IsNaN(_displace) == false)
            {
                if (mmMeshDisplace.saveChannel == MMData_MeshDisplace.SAVE_CHANNEL.RGB)
                    color.r = color.g = color.b = _displace;
                else
                    color.a = _displace;
            }

            return color;
        }

        static Color[] ToActiveColorSpace(Color[] _colors)
        {
            // In a linear project each color is turned into its linear value; in gamma space the
            // array is returned as it is.
            if (QualitySettings.activeColorSpace == ColorSpace.Linear)
            {
                for (int i = 0; i < _colors.Length; i++)
                {
                    _colors[i] = _colors[i].linear;
                }
            }

            return _colors;
        }

        #endregion

        #region AMBIENT OCCLUSION

        //Raw visibility per vertex: 1 = open, stored as (v, v, v, 1)
        static Color[] GenerateMeshAmbientOcclusion(Mesh _mesh, Transform _transform, MMData_AmbientOcclusion _data)
        {
            // The collider uses the mesh itself, while the vertex normals are taken from the
            // arrays; missing normals are rebuilt on a throwaway mesh so the passed mesh is not
            // changed.
            Vector3[] vertices = _mesh.vertices;
            Vector3[] normals = _mesh.normals;
            if (normals == null || normals.Length != vertices.Length)
            {
                Mesh temp = new Mesh();
                temp.vertices = vertices;
                temp.triangles = _mesh.triangles;
                temp.RecalculateNormals();
                normals = temp.normals;
                UnityEngine.Object.DestroyImmediate(temp);
            }

            //World space positions and normals
            Matrix4x4 localToWorld = _transform.localToWorldMatrix;
            // The inverse transpose keeps normals perpendicular to the surface under non-uniform
            // scale.
            Matrix4x4 normalMatrix = localToWorld.inverse.transpose;

            Vector3[] positions = new Vector3[vertices.Length];
            Vector3[] directions = new Vector3[vertices.Length];
            // Bounds start at the first world position instead of the origin so they span only the
            // mesh; an empty mesh gives zero-size bounds.
            Bounds bounds = new Bounds(vertices.Length > 0 ? localToWorld.MultiplyPoint3x4(vertices[0]) : Vector3.zero, Vector3.zero);
            for (int i = 0; i < vertices.Length; i++)
            {
                positions[i] = localToWorld.MultiplyPoint3x4(vertices[i]);
                directions[i] = normalMatrix.MultiplyVector(normals[i]).normalized;
                // A zero normal stays zero after normalizing, so it is replaced with up to give
                // the rays or camera a valid direction.
                if (directions[i].sqrMagnitude < 0.5f) directions[i] = Vector3.up;

                bounds.Encapsulate(positions[i]);
            }
            // Offset scales with the mesh size but never goes below 0.0001: a bounds diagonal of
            // 50 gives 0.005, and 0.2 gives 0.0001.
            float epsilon = 0.0001f * Mathf.Max(1, bounds.size.magnitude);

            //The mesh occludes itself through a collider at the transform's pose
            int layerMask = _data.layerMask;
            // The occluder goes on the lowest layer set in the mask, so the rays or camera using
            // the same mask can see it; a mask with bits 3 and 8 set gives layer 3.
            int layer = 0;
            for (int i = 0; i < 32; i++)
            {
                if ((layerMask & (1 << i)) != 0) { layer = i; break; }
            }

            // occlusionGO is hidden and not saved with the scene, and it is made on demand because
            // the finally block below destroys it and clears the field.
            if (occlusionGO == null)
            {
                occlusionGO = new GameObject("MeshMaterializer Occlusion");
                occlusionGO.hideFlags = HideFlags.HideAndDontSave;
            }
            occlusionGO.layer = layer;
            occlusionGO.transform.position = _transform.position;
            occlusionGO.transform.rotation = _transform.rotation;
            // The collider copies the renderer's world pose, including lossy scale, so it lines up
            // with the world positions computed above.
            occlusionGO.transform.localScale = _transform.lossyScale;

            MeshCollider meshCollider = occlusionGO.GetComponent<MeshCollider>();
            if (meshCollider == null) meshCollider = occlusionGO.AddComponent<MeshCollider>();
            meshCollider.sharedMesh = _mesh;

            float[] visibility = new float[vertices.Length];
            try
            {
                //Occlusion Render needs its shader and RenderTextures, else Raycast is used
                Shader aoShader = null;
                // Without render texture support, or when Shader.Find does not find the shader,
                // the raycast solver is used instead.
                if (_data.solver == MMData_AmbientOcclusion.SOLVER.OcclusionRender && SystemInfo.supportsRenderTextures)
                {
                    aoShader = Shader.Find("Hidden/VacuumShaders/Per-Vertex Ambient Occlusion");
                }

                float[] occluded = aoShader != null ? GetOcclusionByRender(positions, directions, epsilon, layerMask, aoShader, _mesh, _data)
                                                    : GetOcclusionByRaycast(positions, directions, epsilon, layerMask, _data);

                for (int i = 0; i < visibility.Length; i++)
                {
                    // Intensity scales the occluded fraction before clamping: 25% occluded with
                    // intensity 2 gives visibility 0.5, and anything above 50% gives 0.
                    visibility[i] = Mathf.Clamp01(1 - occluded[i] * _data.intensity);
                }
            }
            finally
            {
                // Destroyed even when a solver throws, so no hidden collider stays in the scene.
                UnityEngine.Object.DestroyImmediate(occlusionGO);
                occlusionGO = null;
            }

            // Smoothing works on world positions, so vertices that share a position get the same
            // value; see SmoothByDistance.
            if (_data.useSmooth)
            {
                visibility = SmoothByDistance(visibility, positions, _data.smoothRadius);
            }

            Color[] colors = new Color[vertices.Length];
            for (int i = 0; i < colors.Length; i++)
            {
                colors[i] = new Color(visibility[i], visibility[i], visibility[i], 1);
            }

            return colors;
        }

        static float[] GetOcclusionByRaycast(Vector3[] _positions, Vector3[] _normals, float _epsilon, int _layerMask, MMData_AmbientOcclusion _data)
        {
            // At least one ray, so a ray count of 0 or less still gives a defined result and no
            // division by zero.
            int rayCount = Mathf.Max(1, _data.rayCount);

            //Cosine weighted Fibonacci set on the hemisphere around +Y
            Vector3[] hemisphere = new Vector3[rayCount];
            // The golden angle, about 2.4 radians, spreads successive samples evenly around the
            // axis.
            double goldenAngle = Math.PI * (3 - Math.Sqrt(5));
            for (int k = 0; k < rayCount; k++)
            {
                // The radius is a square root of evenly spaced areas and the height is the rest of
                // the unit length; for 4 rays, k = 0 gives r ≈ 0.354 and height ≈ 0.935.
                float r = Mathf.Sqrt((k + 0.5f) / rayCount);
                double phi = k * goldenAngle;
                hemisphere[k] = new Vector3(r * (float)Math.Cos(phi), Mathf.Sqrt(1 - r * r), r * (float)Math.Sin(phi));
            }

            float[] occluded = new float[_positions.Length];
            for (int i = 0; i < _positions.Length; i++)
            {
                if (callback != null && i % 256 == 0)
                {
                    callback("Generating Ambient Occlusion [vertex " + i + " of " + _positions.Length + "] ", i / (float)_positions.Length);
                }

                Vector3 n = _normals[i];
                // Builds a tangent frame around the normal, switching the helper axis when the
                // normal is almost vertical so the cross product does not vanish.
                Vector3 t = Vector3.Cross(n, Mathf.Abs(n.y) < 0.99f ? Vector3.up : Vector3.right).normalized;
                Vector3 b = Vector3.Cross(n, t);
                // Rays start just above the surface so they do not hit the triangle the vertex
                // sits on.
                Vector3 origin = _positions[i] + n * _epsilon;

                int hits = 0;
                for (int k = 0; k < rayCount; k++)
                {
                    // The hemisphere's y axis maps onto the normal, so the sample directions
                    // cluster around it.
                    Vector3 direction = t * hemisphere[k].x + n * hemisphere[k].y + b * hemisphere[k].z;
                    if (Physics.Raycast(origin, direction, _data.range, _layerMask)) hits++;
                }

                // Any hit within range counts as blocked: 4 hits out of 16 rays gives 0.25.
                occluded[i] = hits / (float)rayCount;
            }

            return occluded;
        }

        static float[] GetOcclusionByRender(Vector3[] _positions, Vector3[] _normals, float _epsilon, int _layerMask, Shader _shader, Mesh _mesh, MMData_AmbientOcclusion _data)
        {
            //The mesh is rendered by the replacement shader
            occlusionGO.AddComponent<MeshFilter>().sharedMesh = _mesh;
            // Renderer components are added to the occluder so the camera can draw it; they go
            // away when occlusionGO is destroyed.
            occlusionGO.AddComponent<MeshRenderer>();

            GameObject cameraGO = new GameObject("MeshMaterializer Occlusion Camera");
            cameraGO.hideFlags = HideFlags.HideAndDontSave;

            Camera camera = cameraGO.AddComponent<Camera>();
            // A disabled camera draws only when RenderWithShader is called for each vertex below.
            camera.enabled = false;
            Internal.OcclusionRenderCamera renderCamera = cameraGO.AddComponent<Internal.OcclusionRenderCamera>();

            // A small temporary target, released in the finally block; the white background means
            // an unblocked view reads as fully open.
            RenderTexture target = RenderTexture.GetTemporary(32, 32, 24);
            camera.targetTexture = target;
            // A 160 degree view with the near plane at the surface offset and the far plane at
            // occlusionDistance limits what counts as occluding.
            camera.fieldOfView = 160;
            camera.nearClipPlane = _epsilon;
            camera.farClipPlane = _data.occlusionDistance;
            camera.cullingMask = _layerMask;
            camera.clearFlags = CameraClearFlags.SolidColor;
            camera.backgroundColor = Color.white;

            float[] occluded = new float[_positions.Length];
            try
            {
                for (int i = 0; i < _positions.Length; i++)
                {
                    if (callback != null && i % 256 == 0)
                    {
                        callback("Generating Ambient Occlusion [vertex " + i + " of " + _positions.Length + "] ", i / (float)_positions.Length);
                    }

                    cameraGO.transform.position = _positions[i] + _normals[i] * _epsilon;
                    cameraGO.transform.rotation = Quaternion.LookRotation(_normals[i]);

                    // isRendering is set before each render and vertexAOValue read after it; both
                    // belong to Internal.OcclusionRenderCamera.
                    renderCamera.isRendering = true;
                    camera.RenderWithShader(_shader, string.Empty);

                    // The grayscale read from the camera component is treated as openness, so a
                    // white view gives 0 occlusion.
                    occluded[i] = 1 - renderCamera.vertexAOValue.grayscale;
                }
            }
            finally
            {
                // The target is detached before release, and the camera object is destroyed even
                // when rendering throws.
                camera.targetTexture = null;
                RenderTexture.ReleaseTemporary(target);
                UnityEngine.Object.DestroyImmediate(cameraGO);
            }

            return occluded;
        }

        //Mean over the vertices within _radius (0 = the same position, which welds seams)
        static float[] SmoothByDistance(float[] _values, Vector3[] _positions, float _radius)
        {
            // Cells as wide as the radius mean every neighbor within range lies in the 27 cells
            // around the vertex's own; a radius of 0 or less uses a tiny cell so only matching
            // positions meet.
            float cell = Mathf.Max(_radius, 0.00001f);
            Dictionary<string, List<int>> grid = new Dictionary<string, List<int>>();
            for (int i = 0; i < _positions.Length; i++)
            {
                // For a radius of 0.5, position (1.2, 0, -0.3) lands in cell 2 0 -1, since the
                // floors of 2.4, 0 and -0.6 are 2, 0 and -1.
                string key = GetCellKey(_positions[i], cell, 0, 0, 0);
                List<int> list;
                if (grid.TryGetValue(key, out list) == false) { list = new List<int>(); grid.Add(key, list); }
                list.Add(i);
            }

            float[] smooth = new float[_values.Length];
            for (int i = 0; i < _positions.Length; i++)
            {
                float sum = 0;
                int count = 0;
                // Checks the vertex's own cell and its 26 neighbors; cells that hold no vertices
                // are skipped.
                for (int x = -1; x <= 1; x++)
                    for (int y = -1; y <= 1; y++)
                        for (int z = -1; z <= 1; z++)
                        {
                            List<int> list;
                            if (grid.TryGetValue(GetCellKey(_positions[i], cell, x, y, z), out list) == false) continue;

                            for (int j = 0; j < list.Count; j++)
                            {
                                Vector3 d = _positions[list[j]] - _positions[i];
                                // A radius of 0 or less matches only identical positions, and a
                                // positive radius matches everything within that distance, the
                                // vertex itself included.
                                if ((_radius <= 0 && d.sqrMagnitude == 0) || (_radius > 0 && d.sqrMagnitude <= _radius * _radius))
                                {
                                    sum += _values[list[j]];
                                    count++;
                                }
                            }
                        }

                // The vertex always meets itself, so count is at least 1; the fallback only guards
                // the division.
                smooth[i] = count > 0 ? sum / count : _values[i];
            }

            return smooth;
        }

        //The cell's coordinates are the key, so no two cells share a list
        static string GetCellKey(Vector3 _position, float _cell, int _x, int _y, int _z)
        {
            // Floor rather than a cast to long, so negative coordinates round down into the
            // correct cell.
            return string.Format("{0} {1} {2}", (long)Math.Floor(_position.x / _cell) + _x, (long)Math.Floor(_position.y / _cell) + _y, (long)Math.Floor(_position.z / _cell) + _z);
        }

        #endregion

        #region INDIRECT LIGHTING

        //One color per vertex, alpha 1; lightStrength is applied by GetShaderColor
        static Color[] GenerateIndirectLighting(Vector3[] _vertices, Vector3[] _normals, Transform _transform, MMData_IndirectLighting _data)
        {
            // solidColor is used where there is no cubemap, and also as SampleCubemap's fallback.
            Color[] colors = new Color[_vertices.Length];

            Color solidColor = _data.skyColor;
            Cubemap cube = null;
            bool destroyCube = false;

            if (_data.solver == MMData_IndirectLighting.SOLVER.CubeMap)
            {
                cube = _data.cubeMap;
            }
            else if (_data.solver == MMData_IndirectLighting.SOLVER.SceneSkybox)
            {
                //Capture the sky, or use the ambient light color where the sky can not be rendered
                GameObject cameraGO = new GameObject("MeshMaterializer Sky Camera");
                cameraGO.hideFlags = HideFlags.HideAndDontSave;
                Camera camera = cameraGO.AddComponent<Camera>();
                camera.enabled = false;
                // With a culling mask of 0 no scene objects are drawn, so the cubemap holds only
                // what the camera renders as its background.
                camera.cullingMask = 0;

                cube = new Cubemap(64, TextureFormat.ARGB32, false);
                destroyCube = true;

                bool rendered = false;
                // A failed or throwing capture is treated the same way, falling back to the
                // ambient light color.
                try { rendered = camera.RenderToCubemap(cube); }
                catch { rendered = false; }

                // The failed cube is destroyed here and destroyCube cleared, so the later
                // DestroyImmediate runs only on a cube this method made and kept.
                if (rendered == false)
                {
                    UnityEngine.Object.DestroyImmediate(cube);
                    cube = null;
                    destroyCube = false;

                    solidColor = RenderSettings.ambientLight;
                }

                UnityEngine.Object.DestroyImmediate(cameraGO);
            }

            Color[][] faces = null;
            if (cube != null)
            {
                // Face pixels are read once into arrays in CubemapFace order, which is the order
                // SampleCubemap's face numbers expect.
                faces = new Color[][] { cube.GetPixels(CubemapFace.PositiveX), cube.GetPixels(CubemapFace.NegativeX),
                                        cube.GetPixels(CubemapFace.PositiveY), cube.GetPixels(CubemapFace.NegativeY),
                                        cube.GetPixels(CubemapFace.PositiveZ), cube.GetPixels(CubemapFace.NegativeZ) };
            }

            // Normals are moved to world space for sampling; with no transform they are used as
            // they are.
            Matrix4x4 normalMatrix = _transform != null ? _transform.localToWorldMatrix.inverse.transpose : Matrix4x4.identity;

            for (int i = 0; i < colors.Length; i++)
            {
                if (callback != null && i % 1024 == 0)
                {
                    callback("Generating Indirect Lighting [vertex " + i + " of " + colors.Length + "] ", i / (float)colors.Length);
                }

                Color c = solidColor;
                if (faces != null)
                {
                    // A cubemap supplied by the settings is read with its own width as face size.
                    c = SampleCubemap(faces, cube.width, normalMatrix.MultiplyVector(_normals[i]).normalized, solidColor);
                }

                // Contrast stretches around 0.5, then intensity scales, with negatives clamped:
                // 0.7 with contrast 2 and intensity 1.5 gives 1.35, and 0.2 with contrast 2 gives
                // 0.
                c.r = Mathf.Max(0, (c.r - 0.5f) * _data.contrast + 0.5f) * _data.intensity;
                c.g = Mathf.Max(0, (c.g - 0.5f) * _data.contrast + 0.5f) * _data.intensity;
                c.b = Mathf.Max(0, (c.b - 0.5f) * _data.contrast + 0.5f) * _data.intensity;
                c.a = 1;

                colors[i] = c;
            }

            // Only the captured sky cube is destroyed; a cubemap taken from the settings is left
            // alone.
            if (destroyCube) UnityEngine.Object.DestroyImmediate(cube);

            return colors;
        }

        //Faces in CubemapFace order, rows from the top
        static Color SampleCubemap(Color[][] _faces, int _size, Vector3 _direction, Color _fallback)
        {
            // The largest absolute component picks the face, and the other two, divided by it,
            // give the position on that face.
            float x = _direction.x, y = _direction.y, z = _direction.z;
            float ax = Mathf.Abs(x), ay = Mathf.Abs(y), az = Mathf.Abs(z);

            int face;
            float sc, tc, ma;
            // Ties go to x before y and y before z, so a direction on an edge still picks exactly
            // one face.
            if (ax >= ay && ax >= az)
            {
                ma = ax;
                if (x > 0) { face = 0; sc = -z; tc = -y; }
                else { face = 1; sc = z; tc = -y; }
            }
            else if (ay >= az)
            {
                ma = ay;
                if (y > 0) { face = 2; sc = x; tc = z; }
                else { face = 3; sc = x; tc = -z; }
            }
            else
            {
                ma = az;
                if (z > 0) { face = 4; sc = x; tc = -y; }
                else { face = 5; sc = -x; tc = -y; }
            }

            // A zero direction, a missing face or a face with fewer than size * size pixels
            // returns the fallback color.
            if (ma <= 0 || _faces[face] == null || _faces[face].Length < _size * _size) return _fallback;

            // Maps face coordinates from -1..1 to 0..1; straight up (0, 1, 0) picks face 2 with u
            // = v = 0.5.
            float u = (sc / ma + 1) * 0.5f;
            float v = (tc / ma + 1) * 0.5f;

            // Clamped so u or v of exactly 1 stays on the last texel; with size 64 the up
            // direction reads column 32, row 32, index 2080.
            int column = Mathf.Clamp((int)(u * _size), 0, _size - 1);
            int row = Mathf.Clamp((int)(v * _size), 0, _size - 1);

            return _faces[face][row * _size + column];
        }

        #endregion

        #region TANGENTS

        /// <summary>
        /// Per-vertex tangents from positions, UVs and normals; the w component gives the side the
        /// bitangent lies on.
        /// </summary>
        static void GenerateTangents(Vector3[] _vertices, int[] _triangles, Vector3[] _normals, Vector2[] _uv, out Vector4[] _tangents)
        {
            int vertexCount = _vertices.Length;
            Vector3[] tan1 = new Vector3[vertexCount];
            Vector3[] tan2 = new Vector3[vertexCount];

            // The i + 2 check ignores a trailing incomplete triangle in the index list.
            for (int i = 0; i + 2 < _triangles.Length; i += 3)
            {
                int i1 = _triangles[i];
                int i2 = _triangles[i + 1];
                int i3 = _triangles[i + 2];

                Vector3 e1 = _vertices[i2] - _vertices[i1];
                Vector3 e2 = _vertices[i3] - _vertices[i1];

                float s1 = _uv[i2].x - _uv[i1].x;
                float s2 = _uv[i3].x - _uv[i1].x;
                float t1 = _uv[i2].y - _uv[i1].y;
                float t2 = _uv[i3].y - _uv[i1].y;

                // The UV determinant of the two edges; near zero means the UVs of the triangle do
                // not span an area.
                float det = s1 * t2 - s2 * t1;
                // Triangles with collapsed UVs are skipped rather than adding huge or undefined
                // directions.
                if (Mathf.Abs(det) < 1e-12f) continue;

                float r = 1f / det;
                // Solves for the directions in which u and v grow across the triangle, expressed
                // in model space.
                Vector3 sdir = (e1 * t2 - e2 * t1) * r;
                Vector3 tdir = (e2 * s1 - e1 * s2) * r;

                // Shared vertices sum the directions of all their triangles, so the result is an
                // average weighted by those triangles.
                tan1[i1] += sdir; tan1[i2] += sdir; tan1[i3] += sdir;
                tan2[i1] += tdir; tan2[i2] += tdir; tan2[i3] += tdir;
            }

            _tangents = new Vector4[vertexCount];
            for (int i = 0; i < vertexCount; i++)
            {
                Vector3 n = i < _normals.Length ? _normals[i] : Vector3.up;

                // Removes the part along the normal so the tangent lies in the surface plane.
                Vector3 tangent = tan1[i] - n * Vector3.Dot(n, tan1[i]);
                // Vertices with no usable UV direction get any vector perpendicular to the normal,
                // and right as a last resort.
                if (tangent.sqrMagnitude < 1e-12f)
                {
                    tangent = Vector3.Cross(n, Mathf.Abs(n.x) < 0.9f ? Vector3.right : Vector3.up);
                    if (tangent.sqrMagnitude < 1e-12f) tangent = Vector3.right;
                }
                tangent = tangent.normalized;

                // w is -1 when the summed v direction points against cross(n, tangent), which
                // flags mirrored UVs, and 1 otherwise.
                float w = Vector3.Dot(Vector3.Cross(n, tangent), tan2[i]) < 0 ? -1f : 1f;

                _tangents[i] = new Vector4(tangent.x, tangent.y, tangent.z, w);
            }
        }

        #endregion
    }
}
