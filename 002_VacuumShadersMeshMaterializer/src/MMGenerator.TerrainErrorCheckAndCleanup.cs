/*
 * Checks a terrain-to-mesh conversion before it runs and prepares the textures it needs, then
 * releases that shared static state afterwards. CheckForTerrainErrors starts new buildInfo and
 * buildInfoFull lists and records each problem in both: a CONVERTION_INFO code in one and a
 * readable message in the other. It stops with an error code only when the converter is off, the
 * terrain is missing or the flat vertex limit is exceeded. For other problems it turns features
 * off or switches solvers, and fills the splatmap and lightmap fields, optionally reduced to a mip
 * level and blurred. Cleanup reads the same settings objects to decide which textures to destroy,
 * then sets everything to null, so it must run after the results and lists have been read.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace VacuumShaders.MeshMaterializer
{
    public static partial class MMGenerator
    {
        #region CheckForTerrainErrors
        private static CONVERTION_INFO CheckForTerrainErrors()
        {
            // Both lists are created anew on each call, so codes and messages from an earlier run
            // are dropped before any check adds to them.
            buildInfo = new List<CONVERTION_INFO>();
            buildInfoFull = new List<string>();

            // These two checks return before anything reads terrain or the settings, so later code
            // can rely on terrain being non-null.
            if (mmTerrainToMesh == null || mmTerrainToMesh.isEnabled == false)
            {
                buildInfo.Add(CONVERTION_INFO.TerrainToMesh_Is_Not_Active);
                buildInfoFull.Add("Terrain To Mesh converter is not active");

                return CONVERTION_INFO.TerrainToMesh_Is_Not_Active;
            }
            else if (terrain == null)
            {
                buildInfo.Add(CONVERTION_INFO.Terrain_Is_Not_Valid);
                buildInfoFull.Add("Terrain is null");

                return CONVERTION_INFO.Terrain_Is_Not_Valid;
            }
            
            if (mmSurfaceInfo.surfaceType == MMData_SurfaceInfo.SURFACE_TYPE.Flat)
            {
                // Only the Flat surface type is limited here; other surface types go ahead
                // whatever their vertex count.
                int expectedVertexCount = mmTerrainToMesh.GetVertexCountPerChunk(mmSurfaceInfo.surfaceType);

                // Going over maxVertexCount ends the check with an error, which the caller
                // receives as the return value.
                if (expectedVertexCount > maxVertexCount)
                {
                    buildInfo.Add(CONVERTION_INFO.Vertex_Count_Limit_21666_Exceeded);
                    buildInfoFull.Add("(" + terrain.name + ") mesh can not be flattened bacause generated mesh vertex count will be more than 65,000");

                    return CONVERTION_INFO.Vertex_Count_Limit_21666_Exceeded;
                }
            }

            // A terrain with no splat prototypes turns texture baking off, so the loops below
            // never run on an empty array.
            if (mmTerrainTexture.isEnabled && (terrain.terrainData.splatPrototypes.Length == 0))
            {
                buildInfo.Add(CONVERTION_INFO.Terrain_Has_No_Textures);
                buildInfoFull.Add("(" + terrain.name + ") has no splat textures. Terrain texture will not be baked.");

                mmTerrainTexture.isEnabled = false;
            }

            if (mmTerrainTexture.isEnabled)
            {
                // The loop stops at the first prototype that fails, so only one texture problem is
                // recorded even if several textures are bad.
                for (int i = 0; i < terrain.terrainData.splatPrototypes.Length; i++)
                {
                    if (terrain.terrainData.splatPrototypes[i].texture == null)
                    {
                        buildInfo.Add(CONVERTION_INFO.Terrain_Splatmap_Is_Null);
                        buildInfoFull.Add("(" + terrain.name + ") splat texture [" + i + "] is null. Terrain texture will not be baked.");

                        mmTerrainTexture.isEnabled = false;

                        break;
                    }
                    else if (IsTextureReadable(terrain.terrainData.splatPrototypes[i].texture) == false)
                    {
                        buildInfo.Add(CONVERTION_INFO.Terrain_Splatmap_Is_Not_Readable);
                        buildInfoFull.Add("(" + terrain.name + ") splat texture (" + terrain.terrainData.splatPrototypes[i].texture.name + ") is not readable. Terrain texture will not be baked.\nThe texture must have the Read/Write Enabled flag set in the import settings.");

                        mmTerrainTexture.isEnabled = false;

                        break;
                    }

                    // This GetPixel probe runs after IsTextureReadable has passed; a texture that
                    // passes that test but still throws on reading also turns baking off.
                    try
                    {
                        terrain.terrainData.splatPrototypes[i].texture.GetPixel(0, 0);
                    }
                    catch
                    {
                        buildInfo.Add(CONVERTION_INFO.Terrain_Splatmap_Is_Not_Readable);
                        buildInfoFull.Add("(" + terrain.name + ") splat texture (" + terrain.terrainData.splatPrototypes[i].texture.name + ") is not readalbe. Terrain texture will not be baked.");

                        mmTerrainTexture.isEnabled = false;

                        break;
                    }
                }
            }

            if (mmTerrainTexture.isEnabled)
            {
                // The three arrays are parallel and indexed by splat prototype, so entry i of each
                // holds the texture, tile size and tile offset of prototype i.
                splatmaps = new Texture2D[terrain.terrainData.splatPrototypes.Length];
                splatmapSize = new Vector2[terrain.terrainData.splatPrototypes.Length];
                splatmapOffset = new Vector2[terrain.terrainData.splatPrototypes.Length];
                
                for (int i = 0; i < splatmaps.Length; i++)
                {
                    splatmaps[i] = terrain.terrainData.splatPrototypes[i].texture;
                    splatmaps[i].wrapMode = TextureWrapMode.Repeat; //Make sure that initially WrapMode is always repeat for sliced textures

                    splatmapSize[i] = terrain.terrainData.splatPrototypes[i].tileSize;
                    splatmapOffset[i] = terrain.terrainData.splatPrototypes[i].tileOffset;
                }

                //Get pixels for the mipmaps
                int mipLevel = 0;
                for (int i = 0; i < splatmaps.Length; i++)
                {
                    if (mmTerrainTexture.useMipmap)
                    {
                        // A texture with a single mip level gets an info entry and a plain copy;
                        // the conversion continues.
                        if (splatmaps[i].mipmapCount == 1)
                        {
                            buildInfo.Add(CONVERTION_INFO.Terrain_Splatmap_Has_No_Mipmaps);
                            buildInfoFull.Add("(" + terrain.name + ") splat texture (" + terrain.terrainData.splatPrototypes[i].texture.name + ") has no mipmaps. Terrain texture will be baked without mipmaps.");
                            splatmaps[i] = GetTextureCopy(splatmaps[i]);
                        }
                        else
                        {
                            // Mathf.Lerp clamps the bias to 0..1 and the cast truncates. With 10
                            // mip levels and a bias of 0.5, Lerp(1, 9, 0.5) = 5, so level 5 is
                            // used. With 4 levels and a bias of 0.3, 1 + 2 × 0.3 = 1.6 truncates
                            // to level 1. A bias of 0 always picks level 1, never the full-size
                            // level 0.
                            mipLevel = (int)Mathf.Lerp(1, splatmaps[i].mipmapCount - 1, mmTerrainTexture.mipmapBias);

                            splatmaps[i] = GetTextureByMipmap(splatmaps[i], mipLevel);
                        }
                    }

                    if (mmTerrainTexture.useBlur)
                    {
                        // Blur support is checked inside the per-splatmap loop. After the first
                        // failure useBlur is false, so later splatmaps skip both the check and the
                        // message.
                        if (SystemInfo.supportsRenderTextures == false)
                        {
                            buildInfo.Add(CONVERTION_INFO.Target_Device_Has_No_Support_Of_RenderTextures);
                            buildInfoFull.Add("Target device does not support RenderTextures. Blur will be disabled");

                            mmTerrainTexture.useBlur = false;
                        }
                        else if (Shader.Find("Hidden/VacuumShaders/Mesh Materializer/Blur") == null)
                        {
                            buildInfo.Add(CONVERTION_INFO.Missing_Blur_Shader);
                            buildInfoFull.Add("Shader " + "'Hidden/VacuumShaders/Mesh Materializer/Blur'" + " is missing. Blur will be disabled");

                            mmTerrainTexture.useBlur = false;
                        }
                    }

                    if (mmTerrainTexture.useBlur)
                    {
                        Texture2D blurredSplatmap = null;
                        // BlurTexture fills blurredSplatmap through the ref parameter. That
                        // temporary texture is copied below and then destroyed.
                        BlurTexture(splatmaps[i], mmTerrainTexture.blurAmount, mmTerrainTexture.blurDownSample, ref blurredSplatmap);

                        // Without mipmaps, splatmaps[i] is still the terrain's own texture, so a
                        // new Texture2D receives the blurred pixels and the source asset keeps its
                        // size. With mipmaps, the entry is already a texture returned by
                        // GetTextureByMipmap or GetTextureCopy, and it is resized in place.
                        if (mmTerrainTexture.useMipmap == false)
                        {
                            splatmaps[i] = new Texture2D(blurredSplatmap.width, blurredSplatmap.height);
                        }
                        else
                        {
                            splatmaps[i].Resize(blurredSplatmap.width, blurredSplatmap.height);
                        }

                        // The pixels go into mip level 0 only, and Apply uploads them before the
                        // texture is used.
                        splatmaps[i].SetPixels(blurredSplatmap.GetPixels(), 0);
                        splatmaps[i].Apply();

                        splatmaps[i].wrapMode = TextureWrapMode.Clamp;

                        UnityEngine.Object.DestroyImmediate(blurredSplatmap);
                    }
                }
            }

            if (mmIndirectLighting.isEnabled)
            {
                // The SceneSkybox solver without RenderTexture support turns indirect lighting off
                // entirely, unlike the cube map problems below.
                if (mmIndirectLighting.solver == MMData_IndirectLighting.SOLVER.SceneSkybox && SystemInfo.supportsRenderTextures == false)
                {
                    buildInfo.Add(CONVERTION_INFO.Target_Device_Has_No_Support_Of_RenderTextures);
                    buildInfoFull.Add("Indirect Lighting solver " + "'SceneSkybox'" + " requires RenderTexture support." + "\nIndirect Lighting will not be calculated.");

                    mmIndirectLighting.isEnabled = false;
                }
                else if (mmIndirectLighting.solver == MMData_IndirectLighting.SOLVER.CubeMap)
                {
                    // A missing cube map switches the solver to SolidColor, so indirect lighting
                    // is still computed, only without the cube map.
                    if (mmIndirectLighting.cubeMap == null)
                    {
                        buildInfo.Add(CONVERTION_INFO.Invalid_Cubemap);
                        buildInfoFull.Add("IBL cube map is null. IBL will not be baked.");

                        mmIndirectLighting.solver = MMData_IndirectLighting.SOLVER.SolidColor;
                    }
                    else if (IsTextureReadable(mmIndirectLighting.cubeMap))
                    {
                        try
                        {
                            // Reading one face probes whether pixels can be read. A failure here
                            // turns indirect lighting off instead of falling back to SolidColor.
                            mmIndirectLighting.cubeMap.GetPixels(CubemapFace.NegativeX);
                        }
                        catch
                        {
                            buildInfo.Add(CONVERTION_INFO.Cubemap_Is_Not_Readable);
                            buildInfoFull.Add("IBL cube map (" + mmIndirectLighting.cubeMap.name + ") texture is not readable. IBL will not be baked.");

                            mmIndirectLighting.isEnabled = false;
                        }
                    }
                    else
                    {
                        buildInfo.Add(CONVERTION_INFO.Cubemap_Is_Not_Readable);
                        buildInfoFull.Add("IBL cube map (" + mmIndirectLighting.cubeMap.name + ") texture is not readable. IBL will not be baked.\nThe texture must have the Read/Write Enabled flag set in the import settings.");

                        // An unreadable cube map falls back to the SolidColor solver, the same as
                        // a missing one.
                        mmIndirectLighting.solver = MMData_IndirectLighting.SOLVER.SolidColor;
                    }
                }
            }

            if (mmAmbientOcclusion.isEnabled)
            {
                // When the OcclusionRender solver cannot run, the Raycast solver is used instead,
                // and rayCount and range are set to 64 and 1, replacing any values already set.
                if (mmAmbientOcclusion.solver == MMData_AmbientOcclusion.SOLVER.OcclusionRender)
                {
                    if (SystemInfo.supportsRenderTextures == false)
                    {
                        buildInfo.Add(CONVERTION_INFO.Target_Device_Has_No_Support_Of_RenderTextures);
                        buildInfoFull.Add("Ambient Occlusion solver " + "'Occlusion Render'" + " requires RenderTexture support." + "\nAmbient Occlusion will be calculated using " + "'Raycast'" + " solver.");

                        mmAmbientOcclusion.solver = MMData_AmbientOcclusion.SOLVER.Raycast;
                        mmAmbientOcclusion.rayCount = 64;
                        mmAmbientOcclusion.range = 1;
                    }
                    else if (Shader.Find("Hidden/VacuumShaders/Per-Vertex Ambient Occlusion") == null)
                    {
                        buildInfo.Add(CONVERTION_INFO.Missing_Ambient_Occlusion_Shader);
                        buildInfoFull.Add("Ambient Occlusion solver " + "'Occlusion Render'" + " requires 'Hidden/VacuumShaders/Per-Vertex Ambient Occlusion'" + " shader." + "\nAmbient Occlusion will be calculated using " + "'Raycast'" + " solver.");

                        mmAmbientOcclusion.solver = MMData_AmbientOcclusion.SOLVER.Raycast;
                        mmAmbientOcclusion.rayCount = 64;
                        mmAmbientOcclusion.range = 1;
                    }
                }

                // aoDirtTextureCanBeBaked starts from the setting. Each check below runs only
                // while it is still true, so the null test protects the name and pixel reads that
                // follow.
                aoDirtTextureCanBeBaked = mmAmbientOcclusion.useDirtTexture;
                if (aoDirtTextureCanBeBaked && mmAmbientOcclusion.dirtTexture == null)
                {
                    buildInfo.Add(CONVERTION_INFO.Dirt_Texture_Is_Null);
                    buildInfoFull.Add("AO DirtTexture is null. AO DirtTexture will not be baked.");

                    aoDirtTextureCanBeBaked = false;
                }
                if (aoDirtTextureCanBeBaked && IsTextureReadable(mmAmbientOcclusion.dirtTexture) == false)
                {
                    buildInfo.Add(CONVERTION_INFO.Dirt_Texture_Is_Not_Readable);
                    buildInfoFull.Add("AO DirtTexture (" + mmAmbientOcclusion.dirtTexture.name + ") is not readable. AO DirtTexture will not be baked.\nThe texture must have the Read/Write Enabled flag set in the import settings.");

                    aoDirtTextureCanBeBaked = false;
                }
                if (aoDirtTextureCanBeBaked)
                {
                    try
                    {
                        mmAmbientOcclusion.dirtTexture.GetPixelBilinear(0, 0);
                    }
                    catch
                    {
                        buildInfo.Add(CONVERTION_INFO.Dirt_Texture_Is_Not_Readable);
                        buildInfoFull.Add("AO DirtTexture (" + mmAmbientOcclusion.dirtTexture.name + ") is not readable. AO DirtTexture will not be baked.");

                        aoDirtTextureCanBeBaked = false;
                    }
                }
                // This warning is added to buildInfoFull only, with no matching code in buildInfo,
                // so the two lists can differ in length.
                if (aoDirtTextureCanBeBaked && (mmAmbientOcclusion.dirtTextureUVScale != 1) && (mmAmbientOcclusion.dirtTexture.wrapMode == TextureWrapMode.Clamp))
                {
                    buildInfoFull.Add("AO DirtTexture (" + mmAmbientOcclusion.dirtTexture.name + ") WrapMode == Clamp, uv scale will have wrong effect.");
                }

                // Blur support is checked here only when AO results are exported with blur.
                if (mmAmbientOcclusion.exportResults && mmAmbientOcclusion.useBlur)
                {
                    if (SystemInfo.supportsRenderTextures == false)
                    {
                        buildInfo.Add(CONVERTION_INFO.Target_Device_Has_No_Support_Of_RenderTextures);
                        buildInfoFull.Add("Target device does not support RenderTextures. Blur will be disabled");

                        mmAmbientOcclusion.useBlur = false;
                    }
                    else if (Shader.Find("Hidden/VacuumShaders/Mesh Materializer/Blur") == null)
                    {
                        buildInfo.Add(CONVERTION_INFO.Missing_Blur_Shader);
                        buildInfoFull.Add("Shader " + "'Hidden/VacuumShaders/Mesh Materializer/Blur'" + " is missing. Blur will be disabled");

                        mmAmbientOcclusion.useBlur = false;
                    }
                }
            }

            if (mmLightmap.isEnabled)
            {
                //Get Lightmap offset
                lightMapTextureOffset = terrain.lightmapScaleOffset;

                LightmapData ld = null;
                try
                {
                    // An index outside LightmapSettings.lightmaps throws. The catch records the
                    // terrain as not lightmapped and leaves ld null.
                    ld = LightmapSettings.lightmaps[terrain.lightmapIndex];
                }
                catch
                {
                    buildInfo.Add(CONVERTION_INFO.Terrain_Invalid_Lightmap_Index);
                    buildInfoFull.Add("(" + terrain.name + ") is not lightmapped. Lightmap will not be baked.");

                    mmLightmap.isEnabled = false;
                }

                // Short-circuit evaluation matters here: ld is null only when the catch above has
                // already turned isEnabled off, so ld.lightmapFar is never read on null.
                if (mmLightmap.isEnabled && ld.lightmapFar == null)
                {
                    buildInfo.Add(CONVERTION_INFO.Lightmap_Texture_Is_Null);
                    buildInfoFull.Add("(" + terrain.name + ") lightmap texture is null. Lightmap will not be baked.");

                    mmLightmap.isEnabled = false;
                }
                //Is texture readable
                if (mmLightmap.isEnabled)
                {
                    // A readable lightmap is still probed with GetPixel, and either failure turns
                    // lightmap baking off.
                    if (IsTextureReadable(ld.lightmapFar))
                    {
                        try
                        {
                            ld.lightmapFar.GetPixel(0, 0);
                        }
                        catch
                        {
                            buildInfo.Add(CONVERTION_INFO.Terrain_Lightmap_Is_Not_Readable);
                            buildInfoFull.Add("(" + terrain.name + ") lightmap texture is not readable. Lightmap will not be baked.");

                            mmLightmap.isEnabled = false;
                        }
                    }
                    else
                    {
                        buildInfo.Add(CONVERTION_INFO.Terrain_Lightmap_Is_Not_Readable);
                        buildInfoFull.Add("(" + terrain.name + ") lightmap texture is not readable. Lightmap will not be baked.\nThe texture must have the Read/Write Enabled flag set in the import settings.");

                        mmLightmap.isEnabled = false;
                    }
                }

                // Only a readable, non-null far lightmap reaches this branch; any other case ends
                // with lightmap baking turned off.
                if (mmLightmap.isEnabled && ld != null && ld.lightmapFar != null)
                {
                    //LightMap Texture
                    lightMapTexture = ld.lightmapFar;
                    
                    //Get pixels for the mipmaps
                    if (mmLightmap.useMipmap)
                    {
                        if (lightMapTexture.mipmapCount == 1)
                        {
                            buildInfo.Add(CONVERTION_INFO.Lightmap_Has_No_Mipmaps);
                            buildInfoFull.Add("(" + terrain.name + ") lightmap texture has no mipmaps. Lightmap will be baked without mipmaps.");
                            lightMapTexture = GetTextureCopy(lightMapTexture);
                        }
                        else
                        {
                            // This uses the same mip selection as the splatmaps: Lerp(1,
                            // mipmapCount - 1, bias) truncated. For example, 8 levels with a bias
                            // of 1 gives level 7.
                            int mipLevel = (int)Mathf.Lerp(1, lightMapTexture.mipmapCount - 1, mmLightmap.mipmapBias);

                            lightMapTexture = GetTextureByMipmap(lightMapTexture, mipLevel);
                            lightMapTexture.wrapMode = TextureWrapMode.Clamp;
                        }
                    }

                    if (mmLightmap.useBlur)
                    {
                        if (SystemInfo.supportsRenderTextures == false)
                        {
                            buildInfo.Add(CONVERTION_INFO.Target_Device_Has_No_Support_Of_RenderTextures);
                            buildInfoFull.Add("Target device does not support RenderTextures. Blur will be disabled");

                            mmLightmap.useBlur = false;
                        }
                        else if (Shader.Find("Hidden/VacuumShaders/Mesh Materializer/Blur") == null)
                        {
                            buildInfo.Add(CONVERTION_INFO.Missing_Blur_Shader);
                            buildInfoFull.Add("Shader " + "'Hidden/VacuumShaders/Mesh Materializer/Blur'" + " is missing. Blur will be disabled");

                            mmLightmap.useBlur = false;
                        }
                    }

                    if (mmLightmap.useBlur)
                    {
                        Texture2D blurredLightMap = null;
                        BlurTexture(lightMapTexture, mmLightmap.blurAmount, mmLightmap.blurDownSample, ref blurredLightMap);

                        // As with the splatmaps, without mipmaps lightMapTexture still refers to
                        // the scene's lightmap, so the blurred pixels go into a new texture
                        // instead of resizing that one.
                        if (mmLightmap.useMipmap == false)
                        {
                            lightMapTexture = new Texture2D(blurredLightMap.width, blurredLightMap.height);
                        }
                        else
                        {
                            lightMapTexture.Resize(blurredLightMap.width, blurredLightMap.height);
                        }

                        lightMapTexture.SetPixels(blurredLightMap.GetPixels(), 0);
                        lightMapTexture.Apply();

                        lightMapTexture.wrapMode = TextureWrapMode.Clamp;

                        // The temporary blur result is destroyed once its pixels have been copied,
                        // so only lightMapTexture holds the blurred image.
                        UnityEngine.Object.DestroyImmediate(blurredLightMap);
                    }
                }
                else
                {
                    mmLightmap.isEnabled = false;
                }
            }

            // Ok is added only when no code was recorded. A run with only warnings returns Ok
            // without Ok in the list, and a run with only the dirt wrap warning gets Ok in
            // buildInfo but no success message.
            if (buildInfo.Count == 0)
            {
                buildInfo.Add(CONVERTION_INFO.Ok);
            }
            if (buildInfoFull.Count == 0)
            {
                buildInfoFull.Add("(" + terrain.name + ") successful conversation");
            }

            // Every path that reaches this point returns Ok, warnings included; only the early
            // returns above report an error to the caller.
            return CONVERTION_INFO.Ok;
        }
        #endregion

        #region Cleanup
        private static void Cleanup()
        {
            // These references are only dropped; the objects they point to are not destroyed here.
            callback = null;

            renderer = null;
            terrain = null;
            origMesh = null;

            if (mainTextures != null)
            {
                // Whether an entry is destroyed depends on the settings objects, so Cleanup must
                // run before they are set to null at its end.
                for (int i = mainTextures.Length - 1; i >= 0; i--)
                {
                    if (mmMeshMainTexture != null && mmMeshMainTexture.isEnabled && (mmMeshMainTexture.texture_1_useMipmap || mmMeshMainTexture.texture_1_useBlur))
                    {
                        // The true argument lets Unity destroy asset objects as well. This branch
                        // therefore relies on the mipmap or blur settings matching the cases where
                        // the entry was replaced by a generated texture.
                        UnityEngine.Object.DestroyImmediate(mainTextures[i], true);
                    }
                    else
                    {
                        mainTextures[i] = null;
                    }
                }
            }

            if (secondTextures != null)
            {
                for (int i = secondTextures.Length - 1; i >= 0; i--)
                {
                    // Second textures are judged by a non-empty texture_2_Name rather than an
                    // isEnabled flag, together with their own mipmap and blur settings.
                    if (mmMeshMainTexture != null && string.IsNullOrEmpty(mmMeshMainTexture.texture_2_Name) == false && (mmMeshMainTexture.texture_2_useMipmap || mmMeshMainTexture.texture_2_useBlur))
                    {
                        UnityEngine.Object.DestroyImmediate(secondTextures[i], true);
                    }
                    else
                    {
                        secondTextures[i] = null;
                    }
                }
            }

            if (displaceTextures != null)
            {
                for (int i = displaceTextures.Length - 1; i >= 0; i--)
                {
                    if (mmMeshDisplace != null && mmMeshDisplace.isEnabled && (mmMeshDisplace.useMipmap || mmMeshDisplace.useBlur))
                    {
                        UnityEngine.Object.DestroyImmediate(displaceTextures[i], true);
                    }
                    else
                    {
                        displaceTextures[i] = null;
                    }
                }
            }

            tintColors = null;

            if (lightMapTexture != null)
            {
                // This condition reads mmLightmap.isEnabled after the check may have turned it
                // off. Lightmaps prepared under mipmap or blur are destroyed; otherwise only the
                // reference to the scene lightmap is dropped.
                if (mmLightmap != null && mmLightmap.isEnabled && (mmLightmap.useMipmap || mmLightmap.useBlur))
                {
                    UnityEngine.Object.DestroyImmediate(lightMapTexture, true);
                }
                else
                {
                    lightMapTexture = null;
                }
            }

            perSubMeshData = null;

            if (splatmaps != null)
            {
                for (int i = splatmaps.Length - 1; i >= 0; i--)
                {
                    if (mmTerrainTexture != null && mmTerrainTexture.isEnabled && (mmTerrainTexture.useMipmap || mmTerrainTexture.useBlur))
                    {
                        // Splatmaps are destroyed under the same condition that made the check
                        // replace them with generated textures, without the flag that allows
                        // destroying assets.
                        UnityEngine.Object.DestroyImmediate(splatmaps[i]);
                    }
                    else
                    {
                        splatmaps[i] = null;
                    }
                }
            }
            
            splatmapSize = null;
            splatmapOffset = null;

            if (proceduralTextures != null && proceduralTextures.Count > 0)
            {
                // Every procedural texture is destroyed, then the list itself is dropped.
                for (int i = proceduralTextures.Count - 1; i >= 0; i--)
                {
                    UnityEngine.Object.DestroyImmediate(proceduralTextures[i]);
                }

                proceduralTextures = null;
            }

            if (indirectLightingMipmapCube != null)
            {
                UnityEngine.Object.DestroyImmediate(indirectLightingMipmapCube);
            }

            if (terrainAmbientOcclussionTexture != null)
            {
                // The terrain AO texture is kept only when AO is enabled and its results are
                // exported, so an exported result is not destroyed here.
                if (mmAmbientOcclusion == null || mmAmbientOcclusion.isEnabled == false || mmAmbientOcclusion.exportResults == false)
                {
                    UnityEngine.Object.DestroyImmediate(terrainAmbientOcclussionTexture);
                    terrainAmbientOcclussionTexture = null;
                }
            }

            if (terrainOriginalTransform != null)
            {
                // The whole GameObject holding terrainOriginalTransform is destroyed, not just the
                // transform component.
                UnityEngine.Object.DestroyImmediate(terrainOriginalTransform.gameObject);
            }

            if (occlusionGO != null)
            {
                UnityEngine.Object.DestroyImmediate(occlusionGO);
            }

            // Callers must read buildInfo and buildInfoFull before Cleanup, since both are set to
            // null here.
            buildInfo = null;
            buildInfoFull = null;

            // The settings objects are cleared last because every destroy decision above reads
            // them.
            mmSurfaceInfo = null;
            mmTerrainToMesh = null;
            mmMeshMainTexture = null;
            mmTerrainTexture = null;
            mmIndirectLighting = null;
            mmLightmap = null;
            mmAmbientOcclusion = null;
            mmMeshDisplace = null;
            mmOptimize = null;
        }
        #endregion
    }
}
