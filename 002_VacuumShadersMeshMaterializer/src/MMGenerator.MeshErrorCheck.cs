/*
 * Validates the mesh, materials and textures behind the shared renderer before a conversion, and
 * prepares the texture data that later baking reads. Hard failures return their status at once: no
 * renderer, no mesh component or mesh, no MeshRenderer beside a MeshFilter, an unreadable mesh, or
 * a flat surface over the vertex limit. Every other problem is logged and handled by switching off
 * or downgrading the affected feature on the shared mm* settings objects, and checking then
 * continues. Results land in shared static fields such as origMesh, perSubMeshData, tintColors,
 * the per-submesh texture, scale, offset and ID arrays, and the lightmap texture, while buildInfo
 * collects status codes and buildInfoFull collects readable messages. Main texture, second texture
 * and vertex color are checked first, then indirect lighting, ambient occlusion, lightmap and
 * displacement, and settings edited along the way stay edited after the method returns.
 */
using UnityEngine;
using System.Collections.Generic;

namespace VacuumShaders.MeshMaterializer
{
    public static partial class MMGenerator
    {
        /// <summary>
        /// Checks renderer, mesh, materials and textures before conversion
        /// </summary>
        /// <returns>CONVERTION_INFO status about generation</returns>
        private static CONVERTION_INFO CheckForMeshErrors()
        {
            //Start with clean build info
            buildInfo = new List<CONVERTION_INFO>();
            // Both logs are rebuilt on every call. They are not paired one to one: some messages,
            // such as the material count notes, are added without a status code, and one renderer
            // can collect several codes.
            buildInfoFull = new List<string>();


            //Check if renderer exits
            if (renderer == null)
            {
                // Nothing else can be checked without a renderer, so this and the other hard
                // failures record their code and message and return at once, before any of the
                // later outputs are written.
                buildInfo.Add(CONVERTION_INFO.Renderer_Is_Not_Valid);
                buildInfoFull.Add("Renderer is null.");
                return CONVERTION_INFO.Renderer_Is_Not_Valid;
            }

            // Components are looked up on the renderer's own GameObject, so the renderer may
            // itself be the MeshRenderer or SkinnedMeshRenderer found here.
            MeshFilter meshFilter = renderer.GetComponent<MeshFilter>();
            MeshRenderer meshRenderer = renderer.GetComponent<MeshRenderer>();
            SkinnedMeshRenderer skinnedMeshRenderer = renderer.GetComponent<SkinnedMeshRenderer>();

            //Check if GameObject (renderer) has mesh filter or skinned mesh renderer
            if (meshFilter == null && skinnedMeshRenderer == null)
            {
                // A renderer alone is not enough: the mesh must come from either a MeshFilter or a
                // SkinnedMeshRenderer.
                buildInfo.Add(CONVERTION_INFO.Renderer_Is_Not_Valid);
                buildInfoFull.Add("(" + renderer.name + ") has no component for mesh rendering.");
                return CONVERTION_INFO.Renderer_Is_Not_Valid;
            }

            //Try to get mesh
            if (meshFilter != null)
            {
                // When both a MeshFilter and a SkinnedMeshRenderer are present, the MeshFilter
                // wins and the skinned renderer's mesh is ignored. sharedMesh gives the mesh asset
                // itself rather than a per-instance copy, and this method only reads from it.
                origMesh = meshFilter.sharedMesh;

                //Check if mesh filter has mesh
                if (origMesh == null)
                {
                    buildInfo.Add(CONVERTION_INFO.Mesh_Is_Null);
                    buildInfoFull.Add("(" + renderer.name + ") has no mesh.");
                    return CONVERTION_INFO.Mesh_Is_Null;
                }

                //Check if there is MeshRenderer if this renderer has a mesh filter
                if (meshRenderer == null)
                {
                    // A MeshFilter needs a MeshRenderer beside it; the material lookup below
                    // relies on meshRenderer being non-null on this path.
                    buildInfo.Add(CONVERTION_INFO.Renderer_Is_Not_Valid);
                    buildInfoFull.Add("(" + renderer.name + ") has no MeshRenderer component");
                    return CONVERTION_INFO.Renderer_Is_Not_Valid;
                }
            }
            else if (skinnedMeshRenderer != null)
            {
                // Reached only when there is no MeshFilter, so the skinned renderer supplies both
                // the mesh here and the materials below.
                origMesh = skinnedMeshRenderer.sharedMesh;

                //Check if skinned mesh renderer has mesh
                if (origMesh == null)
                {
                    buildInfo.Add(CONVERTION_INFO.Mesh_Is_Null);
                    buildInfoFull.Add("(" + renderer.name + ") has no mesh");
                    return CONVERTION_INFO.Mesh_Is_Null;
                }
            }

            //Check if mesh is not readable
            if (!origMesh.isReadable)
            {
                // The checks below read mesh arrays such as triangles, uv, uv2, normals and
                // colors, so a mesh without read access is rejected before any of them run.
                buildInfo.Add(CONVERTION_INFO.Mesh_Is_Not_Readable);
                buildInfoFull.Add("(" + renderer.name + ") mesh is not readable.");
                return CONVERTION_INFO.Mesh_Is_Not_Readable;
            }


            // Only the Flat surface type gets a vertex limit check; other surface types keep the
            // mesh's own vertex count.
            if (mmSurfaceInfo.surfaceType == MMData_SurfaceInfo.SURFACE_TYPE.Flat)
            {
                // triangles holds three indices per triangle, and flattening gives every index a
                // vertex of its own, so its length is the vertex count the flat mesh would have.
                // For example, 8,000 triangles give 24,000 indices and so 24,000 vertices, which
                // are then compared with maxVertexCount.
                if (origMesh.triangles.Length > maxVertexCount)
                {
                    buildInfo.Add(CONVERTION_INFO.Vertex_Count_Limit_21666_Exceeded);
                    buildInfoFull.Add("(" + renderer.name + ") mesh can not be flattened bacause its vertex count will be more than 65,000");

                    return CONVERTION_INFO.Vertex_Count_Limit_21666_Exceeded;
                }
            }


            //Get all materials
            Material[] mats = null;

            // Materials come from the same component family as the mesh: MeshRenderer first,
            // otherwise the skinned renderer. sharedMaterials can hold null slots; those are
            // reported per feature further down.
            if (meshRenderer != null) { mats = meshRenderer.sharedMaterials; }
            else if (skinnedMeshRenderer != null) { mats = skinnedMeshRenderer.sharedMaterials; }


            //Check if mesh renderer has materials
            if (mats == null || mats.Length == 0)
            {
                // Missing materials are not fatal; the main texture, ambient occlusion,
                // displacement, indirect lighting and lightmap features are switched off instead.
                // perSubMeshData is not allocated on this path and mats stays null or empty, so
                // later code that indexes mats runs only under features disabled here.
                buildInfo.Add(CONVERTION_INFO.Material_Is_Null);
                buildInfoFull.Add("(" + renderer.name + ") has no materials");



                mmMeshMainTexture.isEnabled = false;

                mmAmbientOcclusion.isEnabled = false;

                mmMeshDisplace.isEnabled = false;

                mmIndirectLighting.isEnabled = false;

                mmLightmap.isEnabled = false;
            }
            else
            {
                //If some mesh subsets do not have material asigned, assigne last material to them
                if (mats.Length > origMesh.subMeshCount)
                {
                    // Extra materials beyond the submesh count are dropped from the end. For
                    // example, 3 materials on a 2-submesh mesh become [m0, m1]. The note is logged
                    // without a status code.
                    buildInfoFull.Add("(" + renderer.name + ") has more materials (" + mats.Length + ") than subsets (" + origMesh.subMeshCount + "). Shrinked material array will be used.");

                    Material[] shrink = new Material[origMesh.subMeshCount];
                    for (int i = 0; i < origMesh.subMeshCount; i++) { shrink[i] = mats[i]; }

                    mats = shrink;
                }
                else if (origMesh.subMeshCount > mats.Length)
                {
                    // Missing materials are filled by repeating the last one: 2 materials on a
                    // 4-submesh mesh become [m0, m1, m1, m1]. mats is non-empty in this branch, so
                    // mats.Length - 1 is a valid index.
                    buildInfoFull.Add("(" + renderer.name + ") has more submeshes (" + origMesh.subMeshCount + ") than shared materials (" + mats.Length + ").");

                    Material[] longer = new Material[origMesh.subMeshCount];
                    // The existing materials keep their slots at the front; only the tail is
                    // filled in the loop that follows.
                    mats.CopyTo(longer, 0);
                    for (int i = mats.Length; i < origMesh.subMeshCount; i++) longer[i] = mats[mats.Length - 1];

                    mats = longer;
                }


                //Set data for each material
                perSubMeshData = new PerSubMeshData[mats.Length];
                // From here mats.Length equals origMesh.subMeshCount, so perSubMeshData, the
                // texture lists and the ID arrays sized by subMeshCount all share one index per
                // submesh.
                for (int i = 0; i < mats.Length; i++)
                {
                    // Each entry is reset through DisableAll before the checks below set its
                    // per-feature flags.
                    perSubMeshData[i] = new PerSubMeshData();
                    perSubMeshData[i].DisableAll();
                }
            }

            // With optimization on and color saving off, the color-producing features are switched
            // off before their checks run, while displacement is left as configured.
            if (mmOptimize.isEnabled == true && mmOptimize.saveColor == false)
            {
                mmMeshMainTexture.isEnabled = mmIndirectLighting.isEnabled = mmLightmap.isEnabled = mmAmbientOcclusion.isEnabled = false;
            }


            //Main Texture
            if (mmMeshMainTexture.isEnabled == true)
            {
                //Get tint color
                if (string.IsNullOrEmpty(mmMeshMainTexture.colorName) == false)
                {
                    // One tint slot per submesh. Slots for null materials or for materials lacking
                    // the property keep the default Color, which is zero in every channel.
                    tintColors = new Color[mats.Length];
                    for (int i = 0; i < tintColors.Length; i++)
                    {
                        if (mats[i] == null)
                        {
                            // A null material only logs a warning; its tintColor flag is left as
                            // DisableAll set it.
                            buildInfo.Add(CONVERTION_INFO.Material_Is_Null);
                            buildInfoFull.Add("(" + renderer.name + ") materials[" + i + "] is null. Tint color will not be baked.");
                        }
                        else if (mats[i].HasProperty(mmMeshMainTexture.colorName) == true)
                        {
                            perSubMeshData[i].tintColor = true;
                            // The color is read by the configured property name, so any shader
                            // exposing that name supplies a tint.
                            tintColors[i] = mats[i].GetColor(mmMeshMainTexture.colorName);
                        }
                        else
                        {
                            perSubMeshData[i].tintColor = false;
                            buildInfo.Add(CONVERTION_INFO.Material_Has_No_Variable_Color);
                            buildInfoFull.Add("(" + renderer.name + ") material (" + mats[i].name + ") has no color parameter with name \"" + mmMeshMainTexture.colorName + "\". Tint color will not be baked");
                        }
                    }
                }


                //Check if mesh has UV mapping
                if (string.IsNullOrEmpty(mmMeshMainTexture.texture_1_Name) == false)
                {
                    // UV data counts only when there is exactly one UV per vertex; a missing or
                    // partial uv array disables the main texture.
                    if (origMesh.uv == null || origMesh.uv.Length != origMesh.vertexCount)
                    {
                        buildInfo.Add(CONVERTION_INFO.Mesh_Has_No_UV);
                        buildInfoFull.Add("(" + renderer.name + ") mesh (" + origMesh.name + ") has no UV. Main texture will not be baked.");

                        // Clearing the name skips the main texture collection below and, through
                        // the second texture check further down, the second texture as well. The
                        // change is written to the settings object, so it persists after this
                        // call.
                        mmMeshMainTexture.texture_1_Name = string.Empty;
                    }
                }


                //Check MainTexture
                if (string.IsNullOrEmpty(mmMeshMainTexture.texture_1_Name) == false)
                {
                    // The three lists grow in step, one entry per material, so list index i
                    // belongs to material i. Every skip path below adds a null texture with zero
                    // scale and offset to keep that alignment.
                    List<Texture2D> tempMainTextures = new List<Texture2D>();
                    List<Vector2> tempMainTextures_Scale = new List<Vector2>();
                    List<Vector2> tempMainTextures_Offset = new List<Vector2>();

                    // IDs map each submesh to the list slot that holds its texture. Submeshes that
                    // are skipped keep the default ID 0.
                    mainTexturesIDs = new int[origMesh.subMeshCount];
                    for (int i = 0; i < mats.Length; i++)
                    {
                        if (mats[i] == null)
                        {
                            buildInfo.Add(CONVERTION_INFO.Material_Is_Null);
                            // A null material only logs and adds placeholders; its mainTexture
                            // flag is left as DisableAll set it.
                            buildInfoFull.Add("(" + renderer.name + ") materials[" + i + "] is null. Main texture will not be baked.");

                            tempMainTextures.Add(null);
                            tempMainTextures_Scale.Add(Vector2.zero);
                            tempMainTextures_Offset.Add(Vector2.zero);
                            continue;
                        }

                        if (mats[i].HasProperty(mmMeshMainTexture.texture_1_Name) == false)
                        {
                            // A material whose shader lacks the property loses the main texture
                            // for its own submesh only; the other submeshes are still processed.
                            perSubMeshData[i].mainTexture = false;

                            buildInfo.Add(CONVERTION_INFO.Material_Has_No_Variable_Texture);
                            buildInfoFull.Add("(" + renderer.name + ") material (" + mats[i].name + ") has no texture parameter with name \"" + mmMeshMainTexture.texture_1_Name + "\". Main texture will not be baked.");

                            tempMainTextures.Add(null);
                            tempMainTextures_Scale.Add(Vector2.zero);
                            tempMainTextures_Offset.Add(Vector2.zero);
                            continue;
                        }


                        Texture2D outputTex = null;
                        // GetTexture returns a Texture; the cast throws when the assigned texture
                        // is not a Texture2D, and the empty catch turns that into null so it
                        // follows the same path as an empty slot.
                        try { outputTex = (Texture2D)mats[i].GetTexture(mmMeshMainTexture.texture_1_Name); }
                        catch { }

                        if (outputTex == null)
                        {
                            // When no Texture2D was found, TryProceduralMaterial gets a chance to
                            // supply one through the ref argument; if outputTex is still null
                            // afterwards the submesh is skipped.
                            TryProceduralMaterial(mats[i], mmMeshMainTexture.texture_1_Name, ref outputTex);
                        }


                        if (outputTex == null)
                        {
                            perSubMeshData[i].mainTexture = false;

                            buildInfo.Add(CONVERTION_INFO.Mesh_Texture_1_Is_Null);
                            buildInfoFull.Add("(" + renderer.name + ") materials[" + i + "] texture parameter (" + mmMeshMainTexture.texture_1_Name + ") is empty. Main texture will not be baked.");

                            tempMainTextures.Add(null);
                            tempMainTextures_Scale.Add(Vector2.zero);
                            tempMainTextures_Offset.Add(Vector2.zero);
                            continue;
                        }
                        else if (IsTextureReadable(outputTex) == false)
                        {
                            perSubMeshData[i].mainTexture = false;

                            // Rejected by IsTextureReadable up front, so this message carries the
                            // import setting hint.
                            buildInfo.Add(CONVERTION_INFO.Mesh_Texture_1_Is_Not_Readable);
                            buildInfoFull.Add("(" + renderer.name + ") materials[" + i + "] texture parameter (" + mmMeshMainTexture.texture_1_Name + ") is not readable. Main texture will not be baked.\nThe texture must have the Read/Write Enabled flag set in the import settings.");

                            tempMainTextures.Add(null);
                            tempMainTextures_Scale.Add(Vector2.zero);
                            tempMainTextures_Offset.Add(Vector2.zero);
                            continue;
                        }


                        // Reading one pixel is a second probe: GetPixel throws for a texture whose
                        // pixels cannot be read from script, and the catch turns that into a
                        // per-submesh warning instead of an exception leaving this method.
                        try { outputTex.GetPixel(0, 0); }
                        catch
                        {
                            perSubMeshData[i].mainTexture = false;

                            buildInfo.Add(CONVERTION_INFO.Mesh_Texture_1_Is_Not_Readable);
                            buildInfoFull.Add("(" + renderer.name + ") materials[" + i + "] texture parameter (" + mmMeshMainTexture.texture_1_Name + ") is not readable. Main texture will not be baked.");

                            tempMainTextures.Add(null);
                            tempMainTextures_Scale.Add(Vector2.zero);
                            tempMainTextures_Offset.Add(Vector2.zero);
                            continue;
                        }


                        // The flag is set before deduplication, so every submesh that shares a
                        // texture with another is marked as having one.
                        perSubMeshData[i].mainTexture = true;

                        // Each distinct texture is stored once, at the slot of the first material
                        // using it, with that material's scale and offset. A later material using
                        // the same texture gets an ID pointing at that slot and a null
                        // placeholder, so its own tiling is not stored. Example: materials A, B, C
                        // using T1, T2, T1 give textures [T1, T2, null] and IDs [0, 1, 0].
                        if (tempMainTextures.Contains(outputTex) == false)
                        {
                            tempMainTextures.Add(outputTex);

                            tempMainTextures_Scale.Add(mats[i].GetTextureScale(mmMeshMainTexture.texture_1_Name));
                            tempMainTextures_Offset.Add(mats[i].GetTextureOffset(mmMeshMainTexture.texture_1_Name));

                            // The list had exactly i entries before the Add above, so the new
                            // texture sits at slot i.
                            mainTexturesIDs[i] = i;
                        }
                        else
                        {
                            // IndexOf returns the first match, which is the slot where this
                            // texture was stored; null placeholders never match a real texture.
                            mainTexturesIDs[i] = tempMainTextures.IndexOf(outputTex);

                            tempMainTextures.Add(null);
                            tempMainTextures_Scale.Add(Vector2.zero);
                            tempMainTextures_Offset.Add(Vector2.zero);
                        }
                    }


                    // Second pass over the distinct textures: optional mip level extraction, then
                    // optional blur, each of which may replace the list entry with a new texture.
                    int mipMap = 0;
                    for (int i = 0; i < tempMainTextures.Count; i++)
                    {
                        // Placeholders and skipped submeshes are null here and need no processing.
                        if (tempMainTextures[i] == null) { continue; }

                        if (mmMeshMainTexture.texture_1_useMipmap == true)
                        {
                            // A texture with a single mip level cannot be reduced, so the entry is
                            // replaced by the result of GetTextureCopy and the missing mipmaps are
                            // only logged.
                            if (tempMainTextures[i].mipmapCount == 1)
                            {
                                buildInfo.Add(CONVERTION_INFO.Mesh_Texture_1_Has_No_Mipmaps);
                                buildInfoFull.Add("(" + renderer.name + ") materials[" + i + "] texture parameter (" + mmMeshMainTexture.texture_1_Name + ") has no mipmaps. Main texture will be baked without mipmaps.");
                                tempMainTextures[i] = GetTextureCopy(tempMainTextures[i]);
                            }
                            else
                            {
                                // The level is interpolated between 1 and the last level by the
                                // bias. Mathf.Lerp clamps the bias to 0..1 and the cast truncates:
                                // with 10 levels and a bias of 0.3 the result is 1 + 8 × 0.3 =
                                // 3.4, so level 3; a bias of 0 gives level 1 and a bias of 1 gives
                                // level 9.
                                mipMap = (int)Mathf.Lerp(1, tempMainTextures[i].mipmapCount - 1, mmMeshMainTexture.texture_1_mipmapBias);
                                tempMainTextures[i] = GetTextureByMipmap(tempMainTextures[i], mipMap);
                            }
                        }

                        if (mmMeshMainTexture.texture_1_useBlur == true)
                        {
                            // Blur needs render textures and the hidden blur shader. If either is
                            // missing, blur is switched off on the settings object, so later
                            // textures in this loop skip both the check and the blur.
                            if (SystemInfo.supportsRenderTextures == false)
                            {
                                buildInfo.Add(CONVERTION_INFO.Target_Device_Has_No_Support_Of_RenderTextures);
                                buildInfoFull.Add("Target device does not support RenderTextures. Blur will be disabled");

                                mmMeshMainTexture.texture_1_useBlur = false;
                            }
                            else if (Shader.Find("Hidden/VacuumShaders/Mesh Materializer/Blur") == null)
                            {
                                buildInfo.Add(CONVERTION_INFO.Missing_Blur_Shader);
                                buildInfoFull.Add("Shader 'Hidden/VacuumShaders/Mesh Materializer/Blur' is missing. Blur will be disabled");

                                mmMeshMainTexture.texture_1_useBlur = false;
                            }
                        }


                        if (mmMeshMainTexture.texture_1_useBlur == true)
                        {
                            Texture2D output = null;
                            // BlurTexture writes its result into output through ref; output is a
                            // temporary texture that is destroyed once its pixels are copied.
                            BlurTexture(tempMainTextures[i], mmMeshMainTexture.texture_1_blurAmount, mmMeshMainTexture.texture_1_blurDownSample, ref output);

                            if (mmMeshMainTexture.texture_1_useMipmap == false)
                            {
                                // Without mipmap processing the entry is still the material's own
                                // texture, so a new Texture2D of the blurred size is created
                                // instead of resizing it.
                                tempMainTextures[i] = new Texture2D(output.width, output.height);
                            }
                            else
                            {
                                // With mipmaps the entry is the texture returned by GetTextureCopy
                                // or GetTextureByMipmap, and it is resized in place to the blurred
                                // size.
                                tempMainTextures[i].Resize(output.width, output.height);
                            }

                            // Both textures now have the blurred size, so the pixel arrays match
                            // in length; Apply uploads the new pixels.
                            tempMainTextures[i].SetPixels(output.GetPixels());
                            tempMainTextures[i].Apply();

                            // Clamp keeps sampling near the edges from wrapping to the opposite
                            // side of the blurred texture.
                            tempMainTextures[i].wrapMode = TextureWrapMode.Clamp;

                            // DestroyImmediate releases the temporary texture now rather than
                            // later, which also works in the editor outside play mode.
                            MonoBehaviour.DestroyImmediate(output);
                        }
                    }

                    // Each output array has one entry per submesh in material order, and the IDs
                    // built above index into them.
                    mainTextures = tempMainTextures.ToArray();
                    mainTextures_Scale = tempMainTextures_Scale.ToArray();
                    mainTextures_Offset = tempMainTextures_Offset.ToArray();
                }



                //If main texture name is not valid then Second texture not valid
                if (string.IsNullOrEmpty(mmMeshMainTexture.texture_1_Name) == true)
                {
                    if (string.IsNullOrEmpty(mmMeshMainTexture.texture_2_Name) == false)
                    {
                        // The second texture is blended over the main texture, so it is dropped
                        // when the main texture name was cleared or never set. This note has no
                        // status code.
                        buildInfoFull.Add("(" + renderer.name + ") mesh (" + origMesh.name + ") Main texture is not valid, Second texture will not be baked.");

                        mmMeshMainTexture.texture_2_Name = string.Empty;
                    }
                }


                if (mmMeshMainTexture.isEnabled == false || string.IsNullOrEmpty(mmMeshMainTexture.texture_1_Name) == true)
                {
                    // Clears the name again without a message, so from here texture_2_Name is
                    // empty whenever texture_1_Name is.
                    mmMeshMainTexture.texture_2_Name = string.Empty;
                }


                //Check Blended Main Texture
                if (string.IsNullOrEmpty(mmMeshMainTexture.texture_2_Name) == false)
                {
                    // Second texture collection mirrors the main texture pass, with the same
                    // one-entry-per-material alignment and first-use deduplication, but fills the
                    // second texture arrays and the secondTexture flags.
                    List<Texture2D> tempSecondTextures = new List<Texture2D>();
                    List<Vector2> tempSecondTextures_Scale = new List<Vector2>();
                    List<Vector2> tempSecondTextures_Offset = new List<Vector2>();

                    secondTexturesIDs = new int[origMesh.subMeshCount];
                    for (int i = 0; i < mats.Length; i++)
                    {
                        // A submesh whose main texture failed gets no second texture, whatever its
                        // material holds, but still adds placeholders to keep list index equal to
                        // material index.
                        if (perSubMeshData[i].mainTexture == false)
                        {
                            perSubMeshData[i].secondTexture = false;

                            tempSecondTextures.Add(null);
                            tempSecondTextures_Scale.Add(Vector2.zero);
                            tempSecondTextures_Offset.Add(Vector2.zero);
                            continue;
                        }


                        if (mats[i] == null)
                        {
                            buildInfo.Add(CONVERTION_INFO.Material_Is_Null);
                            buildInfoFull.Add("(" + renderer.name + ") materials[" + i + "] is null. Second texture will not be baked.");

                            tempSecondTextures.Add(null);
                            tempSecondTextures_Scale.Add(Vector2.zero);
                            tempSecondTextures_Offset.Add(Vector2.zero);
                            continue;
                        }

                        if (mats[i].HasProperty(mmMeshMainTexture.texture_2_Name) == false)
                        {
                            perSubMeshData[i].secondTexture = false;

                            buildInfo.Add(CONVERTION_INFO.Material_Has_No_Variable_Texture);
                            buildInfoFull.Add("(" + renderer.name + ") material (" + mats[i].name + ") has no texture parameter with name \"" + mmMeshMainTexture.texture_2_Name + "\". Second texture will not be baked.");

                            tempSecondTextures.Add(null);
                            tempSecondTextures_Scale.Add(Vector2.zero);
                            tempSecondTextures_Offset.Add(Vector2.zero);
                            continue;
                        }



                        Texture2D outputTex = null;
                        // Same cast guard as for the main texture: a non-Texture2D value becomes
                        // null.
                        try { outputTex = (Texture2D)mats[i].GetTexture(mmMeshMainTexture.texture_2_Name); }
                        catch { }

                        if (outputTex == null)
                        {
                            // Same fallback through TryProceduralMaterial as for the main texture.
                            TryProceduralMaterial(mats[i], mmMeshMainTexture.texture_2_Name, ref outputTex);
                        }


                        if (outputTex == null)
                        {
                            perSubMeshData[i].secondTexture = false;

                            buildInfo.Add(CONVERTION_INFO.Mesh_Texture_2_Is_Null);
                            buildInfoFull.Add("(" + renderer.name + ") materials[" + i + "] texture parameter (" + mmMeshMainTexture.texture_2_Name + ") is empty. Second texture will not be baked.");

                            tempSecondTextures.Add(null);
                            tempSecondTextures_Scale.Add(Vector2.zero);
                            tempSecondTextures_Offset.Add(Vector2.zero);
                            continue;
                        }
                        else if (IsTextureReadable(outputTex) == false)
                        {
                            perSubMeshData[i].secondTexture = false;

                            buildInfo.Add(CONVERTION_INFO.Mesh_Texture_2_Is_Not_Readable);
                            buildInfoFull.Add("(" + renderer.name + ") materials[" + i + "] texture parameter (" + mmMeshMainTexture.texture_2_Name + ") is not readable. Second texture will not be baked.\nThe texture must have the Read/Write Enabled flag set in the import settings.");
                            tempSecondTextures.Add(null);
                            tempSecondTextures_Scale.Add(Vector2.zero);
                            tempSecondTextures_Offset.Add(Vector2.zero);
                            continue;
                        }


                        try { outputTex.GetPixel(0, 0); }
                        catch
                        {
                            perSubMeshData[i].secondTexture = false;

                            buildInfo.Add(CONVERTION_INFO.Mesh_Texture_2_Is_Not_Readable);
                            buildInfoFull.Add("(" + renderer.name + ") materials[" + i + "] texture parameter (" + mmMeshMainTexture.texture_2_Name + ") is not readable. Second texture will not be baked.");

                            tempSecondTextures.Add(null);
                            tempSecondTextures_Scale.Add(Vector2.zero);
                            tempSecondTextures_Offset.Add(Vector2.zero);
                            continue;
                        }


                        // As with the main texture, the flag is set for every submesh whose
                        // texture passed, including those sharing a texture with an earlier
                        // material.
                        perSubMeshData[i].secondTexture = true;

                        if (tempSecondTextures.Contains(outputTex) == false)
                        {
                            tempSecondTextures.Add(outputTex);

                            tempSecondTextures_Scale.Add(mats[i].GetTextureScale(mmMeshMainTexture.texture_2_Name));
                            tempSecondTextures_Offset.Add(mats[i].GetTextureOffset(mmMeshMainTexture.texture_2_Name));

                            secondTexturesIDs[i] = i;
                        }
                        else
                        {
                            secondTexturesIDs[i] = tempSecondTextures.IndexOf(outputTex);

                            tempSecondTextures.Add(null);
                            tempSecondTextures_Scale.Add(Vector2.zero);
                            tempSecondTextures_Offset.Add(Vector2.zero);
                        }
                    }


                    // Mip extraction and blur use the texture_2 settings; the bias arithmetic is
                    // the same as in the main texture pass.
                    int mipMap = 0;
                    for (int i = 0; i < tempSecondTextures.Count; i++)
                    {
                        if (tempSecondTextures[i] == null) { continue; }

                        if (mmMeshMainTexture.texture_2_useMipmap == true)
                        {
                            if (tempSecondTextures[i].mipmapCount == 1)
                            {
                                buildInfo.Add(CONVERTION_INFO.Mesh_Texture_2_Has_No_Mipmaps);
                                buildInfoFull.Add("(" + renderer.name + ") materials[" + i + "] texture parameter (" + mmMeshMainTexture.texture_2_Name + ") has no mipmaps. Second texture will be baked without mipmaps.");
                                tempSecondTextures[i] = GetTextureCopy(tempSecondTextures[i]);
                            }
                            else
                            {
                                // For example, 6 levels and a bias of 0.5 give 1 + 4 × 0.5 = 3, so
                                // level 3.
                                mipMap = (int)Mathf.Lerp(1, tempSecondTextures[i].mipmapCount - 1, mmMeshMainTexture.texture_2_mipmapBias);
                                tempSecondTextures[i] = GetTextureByMipmap(tempSecondTextures[i], mipMap);
                            }
                        }

                        if (mmMeshMainTexture.texture_2_useBlur == true)
                        {
                            if (SystemInfo.supportsRenderTextures == false)
                            {
                                buildInfo.Add(CONVERTION_INFO.Target_Device_Has_No_Support_Of_RenderTextures);
                                buildInfoFull.Add("Target device does not support RenderTextures. Blur will be disabled");

                                mmMeshMainTexture.texture_2_useBlur = false;
                            }
                            else if (Shader.Find("Hidden/VacuumShaders/Mesh Materializer/Blur") == null)
                            {
                                buildInfo.Add(CONVERTION_INFO.Missing_Blur_Shader);
                                buildInfoFull.Add("Shader 'Hidden/VacuumShaders/Mesh Materializer/Blur' is missing. Blur will be disabled");

                                mmMeshMainTexture.texture_2_useBlur = false;
                            }
                        }


                        if (mmMeshMainTexture.texture_2_useBlur == true)
                        {
                            Texture2D output = null;
                            BlurTexture(tempSecondTextures[i], mmMeshMainTexture.texture_2_blurAmount, mmMeshMainTexture.texture_2_blurDownSample, ref output);

                            if (mmMeshMainTexture.texture_2_useMipmap == false)
                            {
                                tempSecondTextures[i] = new Texture2D(output.width, output.height);
                            }
                            else
                            {
                                tempSecondTextures[i].Resize(output.width, output.height);
                            }

                            tempSecondTextures[i].SetPixels(output.GetPixels());
                            tempSecondTextures[i].Apply();

                            tempSecondTextures[i].wrapMode = TextureWrapMode.Clamp;

                            MonoBehaviour.DestroyImmediate(output);
                        }
                    }

                    // Arrays are aligned with secondTexturesIDs exactly as the main texture arrays
                    // are with mainTexturesIDs.
                    secondTextures = tempSecondTextures.ToArray();
                    secondTextures_Scale = tempSecondTextures_Scale.ToArray();
                    secondTextures_Offset = tempSecondTextures_Offset.ToArray();
                }


                //Check Vertex Color
                if (mmMeshMainTexture.includeVertexColor == true)
                {
                    // Vertex colors count only when there is exactly one color per vertex.
                    if (origMesh.colors == null || origMesh.colors.Length != origMesh.vertexCount)
                    {
                        buildInfo.Add(CONVERTION_INFO.Invalid_Vertex_Color);
                        buildInfoFull.Add("(" + renderer.name + ") mesh (" + origMesh.name + ") has no vertex color. Vertex color will not be baked.");

                        // Turning off vertex color also remaps the alpha modes that read vertex
                        // alpha, since that data is not there to read.
                        mmMeshMainTexture.includeVertexColor = false;

                        if (mmMeshMainTexture.alpha == MMData_MeshTextureAndColor.ALPHA.VertexAlpha)
                        {
                            // VertexAlpha becomes a constant One and VertexAlphaInvert a constant
                            // Zero: the values a vertex alpha of 1 and its inverse would give.
                            mmMeshMainTexture.alpha = MMData_MeshTextureAndColor.ALPHA.One;
                        }
                        else if (mmMeshMainTexture.alpha == MMData_MeshTextureAndColor.ALPHA.VertexAlphaInvert)
                        {
                            mmMeshMainTexture.alpha = MMData_MeshTextureAndColor.ALPHA.Zero;
                        }
                    }
                }
            }





            //Indirect Lighting
            if (mmIndirectLighting.isEnabled == true)
            {
                // The SceneSkybox solver needs render textures; without them indirect lighting is
                // switched off entirely rather than moved to another solver.
                if (mmIndirectLighting.solver == MMData_IndirectLighting.SOLVER.SceneSkybox && SystemInfo.supportsRenderTextures == false)
                {
                    buildInfo.Add(CONVERTION_INFO.Target_Device_Has_No_Support_Of_RenderTextures);
                    buildInfoFull.Add("Indirect Lighting solver 'SceneSkybox' requires RenderTexture support.\nIndirect Lighting will not be calculated.");

                    mmIndirectLighting.isEnabled = false;
                }



                // Tested again because the check above may have just switched the feature off.
                if (mmIndirectLighting.isEnabled == true)
                {
                    //Check if indirect lighting has mesh normal
                    if (origMesh.normals == null || origMesh.normals.Length != origMesh.vertexCount)
                    {
                        // Missing normals are only logged; the message states that normals will be
                        // recalculated for the bake.
                        buildInfo.Add(CONVERTION_INFO.Mesh_Has_No_Normals);
                        buildInfoFull.Add("(" + renderer.name + ") mesh (" + origMesh.name + ") has no normals. MeshMaterializer will try to recalculate normals for IBL backing.");
                    }


                    //Check CubeMap
                    if (mmIndirectLighting.solver == MMData_IndirectLighting.SOLVER.CubeMap)
                    {
                        if (mmIndirectLighting.cubeMap == null)
                        {
                            // A missing cube map does not disable indirect lighting; the solver
                            // falls back to SolidColor instead.
                            buildInfo.Add(CONVERTION_INFO.Invalid_Cubemap);
                            buildInfoFull.Add("IBL cube map is null. IBL will not be baked.");

                            mmIndirectLighting.solver = MMData_IndirectLighting.SOLVER.SolidColor;
                        }
                        else if (IsTextureReadable(mmIndirectLighting.cubeMap) == true)
                        {
                            //Cubemap not readable
                            try { mmIndirectLighting.cubeMap.GetPixels(CubemapFace.NegativeX); }
                            catch
                            {
                                // Reading the NegativeX face is the probe for pixel access; if it
                                // throws, indirect lighting is switched off.
                                buildInfo.Add(CONVERTION_INFO.Cubemap_Is_Not_Readable);
                                buildInfoFull.Add("IBL cube map (" + mmIndirectLighting.cubeMap.name + ") texture is not readable. IBL will not be baked.");
                                mmIndirectLighting.isEnabled = false;
                            }




                            //Cubemap mipmaps
                            if (mmIndirectLighting.useMipMps == true)
                            {
                                // Same bias arithmetic as the 2D textures: the level runs from 1
                                // up to mipmapCount - 1, truncated after interpolation.
                                int mipLevel = (int)Mathf.Lerp(1, mmIndirectLighting.cubeMap.mipmapCount - 1, mmIndirectLighting.mipmapBias);
                                indirectLightingMipmapCube = GetTextureByMipmap(mmIndirectLighting.cubeMap, mipLevel);

                                // The reduced cube map replaces the one on the settings object,
                                // and indirectLightingMipmapCube keeps its own reference to it.
                                mmIndirectLighting.cubeMap = indirectLightingMipmapCube;
                            }
                        }
                        else
                        {
                            //Cubemap not readable
                            buildInfo.Add(CONVERTION_INFO.Cubemap_Is_Not_Readable);
                            // A cube map rejected by IsTextureReadable falls back to SolidColor,
                            // like a null one.
                            buildInfoFull.Add("IBL cube map (" + mmIndirectLighting.cubeMap.name + ") texture is not readable. IBL will not be baked.\nThe texture must have the Read/Write Enabled flag set in the import settings.");
                            mmIndirectLighting.solver = MMData_IndirectLighting.SOLVER.SolidColor;
                        }
                    }
                }
            }




            //Ambient Occlusion
            if (mmAmbientOcclusion.isEnabled == true)
            {
                // The OcclusionRender solver needs render textures and its own hidden shader. When
                // either is missing the solver becomes Raycast with rayCount 64 and range 1,
                // overwriting whatever values those two fields held.
                if (mmAmbientOcclusion.solver == MMData_AmbientOcclusion.SOLVER.OcclusionRender)
                {
                    if (SystemInfo.supportsRenderTextures == false)
                    {
                        buildInfo.Add(CONVERTION_INFO.Target_Device_Has_No_Support_Of_RenderTextures);
                        buildInfoFull.Add("Ambient Occlusion solver 'Occlusion Render' requires RenderTexture support.\nAmbient Occlusion will be calculated using 'Raycast' solver.");

                        mmAmbientOcclusion.solver = MMData_AmbientOcclusion.SOLVER.Raycast;
                        mmAmbientOcclusion.rayCount = 64;
                        mmAmbientOcclusion.range = 1;
                    }
                    else if (Shader.Find("Hidden/VacuumShaders/Per-Vertex Ambient Occlusion") == null)
                    {
                        buildInfo.Add(CONVERTION_INFO.Missing_Ambient_Occlusion_Shader);
                        buildInfoFull.Add("Ambient Occlusion solver 'Occlusion Render' requires 'Hidden/VacuumShaders/Per-Vertex Ambient Occlusion' shader.\nAmbient Occlusion will be calculated using 'Raycast' solver.");

                        mmAmbientOcclusion.solver = MMData_AmbientOcclusion.SOLVER.Raycast;
                        mmAmbientOcclusion.rayCount = 64;
                        mmAmbientOcclusion.range = 1;
                    }
                }


                //Check if AO has mesh normal
                if (origMesh.normals == null || origMesh.normals.Length != origMesh.vertexCount)
                {
                    // As with indirect lighting, missing normals only produce a warning.
                    buildInfo.Add(CONVERTION_INFO.Mesh_Has_No_Normals);
                    buildInfoFull.Add("(" + renderer.name + ") mesh (" + origMesh.name + ") has no normals. MeshMaterializer will try to recalculate normals for AO backing.");
                }


                //Check Dirt Texture
                aoDirtTextureCanBeBaked = mmAmbientOcclusion.useDirtTexture;
                // aoDirtTextureCanBeBaked starts from the user setting and each check below tests
                // it first, so once one check fails the later ones are skipped and only that first
                // failure is reported. The dirt texture needs one UV per vertex.
                if (aoDirtTextureCanBeBaked == true && origMesh.uv == null | origMesh.uv.Length != origMesh.vertexCount)
                {
                    buildInfo.Add(CONVERTION_INFO.Mesh_Has_No_UV);
                    buildInfoFull.Add("(" + renderer.name + ") mesh (" + origMesh.name + ") has no UV. AO DirtTexture will not be baked.");

                    aoDirtTextureCanBeBaked = false;
                }
                if (aoDirtTextureCanBeBaked == true && mmAmbientOcclusion.dirtTexture == null)
                {
                    // A null dirt texture disables only the dirt part; ambient occlusion itself
                    // stays enabled.
                    buildInfo.Add(CONVERTION_INFO.Dirt_Texture_Is_Null);
                    buildInfoFull.Add("AO DirtTexture is null. AO DirtTexture will not be baked.");

                    aoDirtTextureCanBeBaked = false;
                }
                if (aoDirtTextureCanBeBaked == true && IsTextureReadable(mmAmbientOcclusion.dirtTexture) == false)
                {
                    // Unlike the material textures, the dirt texture gets no extra pixel-read
                    // probe.
                    buildInfo.Add(CONVERTION_INFO.Dirt_Texture_Is_Not_Readable);
                    buildInfoFull.Add("AO DirtTexture (" + mmAmbientOcclusion.dirtTexture.name + ") is not readable. DirtTexture will not be baked.\nThe texture must have the Read/Write Enabled flag set in the import settings.");

                    aoDirtTextureCanBeBaked = false;
                }

                if (aoDirtTextureCanBeBaked == true && mmAmbientOcclusion.dirtTextureUVScale != 1 && mmAmbientOcclusion.dirtTexture.wrapMode == TextureWrapMode.Clamp)
                {
                    // Only a warning: a UV scale other than 1 tiles the dirt texture, and with
                    // Clamp wrap the area outside 0..1 repeats edge pixels; the texture still
                    // bakes.
                    buildInfoFull.Add("AO DirtTexture (" + mmAmbientOcclusion.dirtTexture.name + ") WrapMode == Clamp, uv scale will have wrong effect.");
                }
            }




            //Lightmap
            if (mmLightmap.isEnabled == true)
            {
                //Check if mesh has lightmap UV mapping
                if (origMesh.uv2 == null || origMesh.uv2.Length != origMesh.vertexCount)
                {
                    // Without a full uv2 channel, the lightmap can still be read through the first
                    // UV channel when readLightmapUsingUV1 is set, provided uv has one entry per
                    // vertex.
                    if (mmLightmap.readLightmapUsingUV1 == true)
                    {
                        //Check UV1
                        if (origMesh.uv == null || origMesh.uv.Length != origMesh.vertexCount)
                        {
                            buildInfo.Add(CONVERTION_INFO.Mesh_uv2_Has_Problems);
                            buildInfoFull.Add("(" + renderer.name + ") mesh (" + origMesh.name + ") has no UV1/UV2. Lightmap will not be baked.");

                            mmLightmap.isEnabled = false;
                        }
                    }
                    else
                    {
                        // Without that option, a missing or partial uv2 channel disables the
                        // lightmap.
                        buildInfo.Add(CONVERTION_INFO.Mesh_uv2_Has_Problems);
                        buildInfoFull.Add("(" + renderer.name + ") mesh (" + origMesh.name + ") has no UV2. Lightmap will not be baked.");

                        mmLightmap.isEnabled = false;
                    }
                        
                }
            }

            // Separate block so that a lightmap switched off by the UV checks skips every step
            // below.
            if (mmLightmap.isEnabled == true)
            {
                //Get Lightmap and check if a lightmap exists
                LightmapData ld = null;
                // A lightmapIndex outside the lightmaps array, including the -1 Unity uses for an
                // object that is not lightmapped, makes the indexer throw; the catch turns that
                // into a disabled lightmap with ld left null.
                try { ld = LightmapSettings.lightmaps[renderer.lightmapIndex]; }
                catch
                {
                    buildInfo.Add(CONVERTION_INFO.Invalid_Lightmap_Index);
                    buildInfoFull.Add("(" + renderer.name + ") is not lightmapped. Lightmap will not be baked.");

                    mmLightmap.isEnabled = false;
                }


                //Check if lightmap texture exists
                if (mmLightmap.isEnabled == true && ld.lightmapFar == null)
                {
                    // isEnabled is already false whenever the lookup failed, so the && keeps ld
                    // from being dereferenced while null.
                    buildInfo.Add(CONVERTION_INFO.Lightmap_Texture_Is_Null);
                    buildInfoFull.Add("(" + renderer.name + ") lightmap texture is null. Lightmap will not be baked.");

                    mmLightmap.isEnabled = false;
                }


                if (mmLightmap.isEnabled == true)
                {
                    //Check if lightmap texture is readable
                    if (IsTextureReadable(ld.lightmapFar) == true)
                    {
                        // Accepted by IsTextureReadable, then probed with one pixel read as for
                        // the material textures.
                        try { ld.lightmapFar.GetPixel(0, 0); }
                        catch
                        {
                            buildInfo.Add(CONVERTION_INFO.Lightmap_Is_Not_Readable);
                            buildInfoFull.Add("(" + renderer.name + ") lightmap texture is not readable. Lightmap will not be baked.");

                            mmLightmap.isEnabled = false;
                        }
                    }
                    else
                    {
                        buildInfo.Add(CONVERTION_INFO.Lightmap_Is_Not_Readable);
                        buildInfoFull.Add("(" + renderer.name + ") lightmap texture is not readable. Lightmap will not be baked.\nThe texture must have the Read/Write Enabled flag set in the import settings.");

                        mmLightmap.isEnabled = false;
                    }
                }


                //Set texture for bake if exists
                if (mmLightmap.isEnabled == true && ld != null && ld.lightmapFar != null)
                {
                    // lightmapScaleOffset holds the scale in x and y and the offset in z and w
                    // that map this renderer's lightmap UVs into its region of the shared
                    // lightmap.
                    lightMapTexture = ld.lightmapFar;
                    lightMapTextureOffset = renderer.lightmapScaleOffset;


                    //Create mipmap for the lightmap
                    if (mmLightmap.useMipmap == true)
                    {
                        // Same single-mip and bias handling as the material textures.
                        if (lightMapTexture.mipmapCount == 1)
                        {
                            buildInfo.Add(CONVERTION_INFO.Lightmap_Has_No_Mipmaps);
                            buildInfoFull.Add("(" + renderer.name + ") lightmap texture has no mipmaps. Lightmap will be baked without mipmaps.");
                            lightMapTexture = GetTextureCopy(lightMapTexture);
                        }
                        else
                        {
                            int mipLevel = (int)Mathf.Lerp(1, lightMapTexture.mipmapCount - 1, mmLightmap.mipmapBias);
                            // Only this mip path sets Clamp wrap on the lightmap before blurring.
                            lightMapTexture = GetTextureByMipmap(lightMapTexture, mipLevel);

                            lightMapTexture.wrapMode = TextureWrapMode.Clamp;
                        }
                    }

                    // Blur follows the same checks and create-or-resize rule as the material
                    // textures, writing the result back into lightMapTexture.
                    if (mmLightmap.useBlur == true)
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
                            buildInfoFull.Add("Shader 'Hidden/VacuumShaders/Mesh Materializer/Blur' is missing. Blur will be disabled");

                            mmLightmap.useBlur = false;
                        }
                    }

                    if (mmLightmap.useBlur == true)
                    {
                        Texture2D output = null;
                        BlurTexture(lightMapTexture, mmLightmap.blurAmount, mmLightmap.blurDownSample, ref output);

                        if (mmLightmap.useMipmap == false)
                        {
                            // Without mipmap processing lightMapTexture still refers to the
                            // scene's lightmap, so a new texture is created instead of resizing
                            // it.
                            lightMapTexture = new Texture2D(output.width, output.height);
                        }
                        else
                        {
                            lightMapTexture.Resize(output.width, output.height);
                        }

                        lightMapTexture.SetPixels(output.GetPixels());
                        lightMapTexture.Apply();

                        lightMapTexture.wrapMode = TextureWrapMode.Clamp;

                        MonoBehaviour.DestroyImmediate(output);
                    }
                }
                else
                {
                    // Reached when the lightmap was disabled above or ld or its texture is null;
                    // isEnabled is forced false so no later step treats the lightmap as available.
                    mmLightmap.isEnabled = false;
                }
            }





            //Check Mesh Displace
            if (mmMeshDisplace.isEnabled == true)
            {
                //Check if mesh has uv mapping
                if (origMesh.uv == null || origMesh.uv.Length != origMesh.vertexCount)
                {
                    // Displacement textures are read through uv, so, like the main texture, they
                    // need one UV per vertex.
                    buildInfo.Add(CONVERTION_INFO.Mesh_Has_No_UV);
                    buildInfoFull.Add("(" + renderer.name + ") mesh (" + origMesh.name + ") has no UV. Displace will not be baked.");

                    mmMeshDisplace.isEnabled = false;
                }
            }

            // Separate block so a displacement switched off by the UV check skips the normal and
            // texture checks.
            if (mmMeshDisplace.isEnabled == true)
            {
                //Check if mesh has normals when vertices should be changed
                if ((mmMeshDisplace.saveType == MMData_MeshDisplace.SAVE_TYPE.DisplaceVertex) || (mmMeshDisplace.saveType == MMData_MeshDisplace.SAVE_TYPE.DisplaceVertexAndSaveToColor))
                {
                    // Normals matter only for the save types that move vertices, and even then
                    // their absence is only logged.
                    if (origMesh.normals == null || origMesh.normals.Length != origMesh.vertexCount)
                    {
                        buildInfo.Add(CONVERTION_INFO.Mesh_Has_No_Normals);
                        buildInfoFull.Add("(" + renderer.name + ") mesh (" + origMesh.name + ") has no normals. MeshMaterializer will try to recalculate normals for displace backing.");
                    }
                }
            }

            if (mmMeshDisplace.isEnabled == true)
            {
                //Check Displace Textures
                List<Texture2D> tempDisplaceTextures = new List<Texture2D>();
                // Displace texture collection follows the main texture pattern: one list entry per
                // material, first-use deduplication and IDs sized by subMeshCount, with
                // perSubMeshData[i].displace as the per-submesh flag.
                List<Vector2> tempDisplaceTextures_Scale = new List<Vector2>();
                List<Vector2> tempDisplaceTextures_Offset = new List<Vector2>();

                // As with the other ID arrays, skipped submeshes keep the default ID 0.
                displaceTexturesIDs = new int[origMesh.subMeshCount];
                for (int i = 0; i < mats.Length; i++)
                {
                    if (mats[i] == null)
                    {
                        // A null material leaves the displace flag as DisableAll set it and adds
                        // placeholders.
                        buildInfo.Add(CONVERTION_INFO.Material_Is_Null);
                        buildInfoFull.Add("(" + renderer.name + ") materials[" + i + "] is null. Vertex displace will not be baked.");

                        tempDisplaceTextures.Add(null);
                        tempDisplaceTextures_Scale.Add(Vector2.zero);
                        tempDisplaceTextures_Offset.Add(Vector2.zero);
                        continue;
                    }

                    if (mats[i].HasProperty(mmMeshDisplace.textureName) == false)
                    {
                        perSubMeshData[i].displace = false;

                        buildInfo.Add(CONVERTION_INFO.Material_Has_No_Variable_Texture);
                        buildInfoFull.Add("(" + renderer.name + ") material (" + mats[i].name + ") has no texture parameter with name \"" + mmMeshDisplace.textureName + "\". Vertex displace will not be baked.");

                        tempDisplaceTextures.Add(null);
                        tempDisplaceTextures_Scale.Add(Vector2.zero);
                        tempDisplaceTextures_Offset.Add(Vector2.zero);
                        continue;
                    }



                    Texture2D outputTex = null;
                    // Same cast guard as the material textures: a non-Texture2D value becomes
                    // null.
                    try { outputTex = (Texture2D)mats[i].GetTexture(mmMeshDisplace.textureName); }
                    catch { }

                    if (outputTex == null)
                    {
                        // Same fallback through TryProceduralMaterial as for the main and second
                        // textures.
                        TryProceduralMaterial(mats[i], mmMeshDisplace.textureName, ref outputTex);
                    }



                    if (outputTex == null)
                    {
                        perSubMeshData[i].displace = false;

                        buildInfo.Add(CONVERTION_INFO.Displace_Texture_Is_Null);
                        buildInfoFull.Add("(" + renderer.name + ") materials[" + i + "] texture parameter (" + mmMeshDisplace.textureName + ") is empty. Vertex displace will not be baked.");

                        tempDisplaceTextures.Add(null);
                        tempDisplaceTextures_Scale.Add(Vector2.zero);
                        tempDisplaceTextures_Offset.Add(Vector2.zero);
                        continue;
                    }
                    else if (IsTextureReadable(outputTex) == false)
                    {
                        perSubMeshData[i].displace = false;

                        buildInfo.Add(CONVERTION_INFO.Displace_Texture_Is_Not_Readable);
                        buildInfoFull.Add("(" + renderer.name + ") materials[" + i + "] texture parameter (" + mmMeshDisplace.textureName + ") is not readable. Vertex displace texture will not be baked.\nThe texture must have the Read/Write Enabled flag set in the import settings.");
                        tempDisplaceTextures.Add(null);
                        tempDisplaceTextures_Scale.Add(Vector2.zero);
                        tempDisplaceTextures_Offset.Add(Vector2.zero);
                        continue;
                    }


                    // One-pixel read probe, as for the main and second textures.
                    try { outputTex.GetPixel(0, 0); }
                    catch
                    {
                        perSubMeshData[i].displace = false;

                        buildInfo.Add(CONVERTION_INFO.Displace_Texture_Is_Not_Readable);
                        buildInfoFull.Add("(" + renderer.name + ") materials[" + i + "] texture parameter (" + mmMeshDisplace.textureName + ") is not readable. Vertex displace will not be baked.");

                        tempDisplaceTextures.Add(null);
                        tempDisplaceTextures_Scale.Add(Vector2.zero);
                        tempDisplaceTextures_Offset.Add(Vector2.zero);
                        continue;
                    }


                    // Set before deduplication, so every submesh whose texture passed is flagged,
                    // shared or not.
                    perSubMeshData[i].displace = true;

                    if (tempDisplaceTextures.Contains(outputTex) == false)
                    {
                        tempDisplaceTextures.Add(outputTex);

                        tempDisplaceTextures_Scale.Add(mats[i].GetTextureScale(mmMeshDisplace.textureName));
                        tempDisplaceTextures_Offset.Add(mats[i].GetTextureOffset(mmMeshDisplace.textureName));

                        // The list had exactly i entries before the Add above, so this texture
                        // sits at slot i.
                        displaceTexturesIDs[i] = i;
                    }
                    else
                    {
                        // Points at the slot of the first material that used this texture; the
                        // placeholder added below keeps the alignment.
                        displaceTexturesIDs[i] = tempDisplaceTextures.IndexOf(outputTex);

                        tempDisplaceTextures.Add(null);
                        tempDisplaceTextures_Scale.Add(Vector2.zero);
                        tempDisplaceTextures_Offset.Add(Vector2.zero);
                    }
                }


                int mipMap = 0;
                for (int i = 0; i < tempDisplaceTextures.Count; i++)
                {
                    if (tempDisplaceTextures[i] == null) { continue; }

                    // Mip and blur settings come from mmMeshDisplace; the bias arithmetic is the
                    // same as for the main texture.
                    if (mmMeshDisplace.useMipmap == true)
                    {
                        if (tempDisplaceTextures[i].mipmapCount == 1)
                        {
                            buildInfo.Add(CONVERTION_INFO.Displace_Texture_Has_No_Mipmaps);
                            buildInfoFull.Add("(" + renderer.name + ") materials[" + i + "] texture parameter (" + mmMeshDisplace.textureName + ") has no mipmaps. Vertex displace will be baked without mipmaps.");
                            // A single-level texture is replaced by the GetTextureCopy result and
                            // the missing mipmaps are only logged.
                            tempDisplaceTextures[i] = GetTextureCopy(tempDisplaceTextures[i]);
                        }
                        else
                        {
                            mipMap = (int)Mathf.Lerp(1, tempDisplaceTextures[i].mipmapCount - 1, mmMeshDisplace.mipmapBias);
                            tempDisplaceTextures[i] = GetTextureByMipmap(tempDisplaceTextures[i], mipMap);
                        }
                    }

                    // Blur needs render textures and the hidden blur shader; if either is missing,
                    // useBlur is switched off on the settings object for the rest of the loop.
                    if (mmMeshDisplace.useBlur == true)
                    {
                        if (SystemInfo.supportsRenderTextures == false)
                        {
                            buildInfo.Add(CONVERTION_INFO.Target_Device_Has_No_Support_Of_RenderTextures);
                            buildInfoFull.Add("Target device does not support RenderTextures. Blur will be disabled");

                            mmMeshDisplace.useBlur = false;
                        }
                        else if (Shader.Find("Hidden/VacuumShaders/Mesh Materializer/Blur") == null)
                        {
                            buildInfo.Add(CONVERTION_INFO.Missing_Blur_Shader);
                            buildInfoFull.Add("Shader 'Hidden/VacuumShaders/Mesh Materializer/Blur' is missing. Blur will be disabled");

                            mmMeshDisplace.useBlur = false;
                        }
                    }



                    if (mmMeshDisplace.useBlur == true)
                    {
                        if (SystemInfo.supportsRenderTextures == false)
                        {
                            buildInfo.Add(CONVERTION_INFO.Target_Device_Has_No_Support_Of_RenderTextures);
                            buildInfoFull.Add("Target device does not support RenderTextures. Blur will be disabled");

                            mmMeshDisplace.useBlur = false;
                        }
                        else if (Shader.Find("Hidden/VacuumShaders/Mesh Materializer/Blur") == null)
                        {
                            buildInfo.Add(CONVERTION_INFO.Missing_Blur_Shader);
                            buildInfoFull.Add("Shader 'Hidden/VacuumShaders/Mesh Materializer/Blur' is missing. Blur will be disabled");

                            mmMeshDisplace.useBlur = false;
                        }
                    }


                    // The blurred result replaces the entry: created anew without mipmap
                    // processing, resized in place with it, as for the main texture.
                    if (mmMeshDisplace.useBlur == true)
                    {
                        Texture2D output = null;
                        BlurTexture(tempDisplaceTextures[i], mmMeshDisplace.blurAmount, mmMeshDisplace.blurDownSample, ref output);

                        if (mmMeshDisplace.useMipmap == false)
                        {
                            tempDisplaceTextures[i] = new Texture2D(output.width, output.height);
                        }
                        else
                        {
                            tempDisplaceTextures[i].Resize(output.width, output.height);
                        }

                        tempDisplaceTextures[i].SetPixels(output.GetPixels());
                        tempDisplaceTextures[i].Apply();

                        tempDisplaceTextures[i].wrapMode = TextureWrapMode.Clamp;

                        // The temporary blur output is released once its pixels have been copied.
                        MonoBehaviour.DestroyImmediate(output);
                    }
                }


                // Arrays are one entry per submesh in material order, indexed through
                // displaceTexturesIDs.
                displaceTextures = tempDisplaceTextures.ToArray();
                displaceTextures_Scale = tempDisplaceTextures_Scale.ToArray();
                displaceTextures_Offset = tempDisplaceTextures_Offset.ToArray();
            }
        


            // Ok is added to the codes only when no check recorded one, and the default message
            // only when none was added, so a renderer with warnings keeps just its warnings.
            if (buildInfo.Count == 0) { buildInfo.Add(CONVERTION_INFO.Ok); }
            if (buildInfoFull.Count == 0) { buildInfoFull.Add("(" + renderer.name + ") successful conversation"); }

            // Reaching the end returns Ok even when features were switched off or warnings logged;
            // those show up only in buildInfo, buildInfoFull and the edited settings.
            return CONVERTION_INFO.Ok;
        }
    }
}
