/*
 * Turns a Unity renderer, every renderer under a parent transform, or a terrain into newly
 * generated meshes, steered by option objects passed as MMData. Each entry point resets the static
 * option fields to defaults, replaces them with the matching passed data, runs an error check,
 * copies the collected build info to its out parameters and then either stops with Cleanup or goes
 * on to generation. MaterializeMeshGroup drives MaterializeMesh once per child renderer, combines
 * the results, then applies ambient occlusion and channel stripping to the combined mesh. All
 * working state lives in static fields, so one conversion has to finish before the next starts.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

namespace VacuumShaders.MeshMaterializer
{
    public static partial class MMGenerator
    {
        /// <summary>
        /// Progress reporter called with a label and a fraction. MaterializeMeshGroup clears it
        /// during each per-renderer call so only group-level progress is reported.
        /// </summary>
        public static ProgressFunction callback;

        static Renderer renderer;
        static Terrain terrain;

        static GameObject occlusionGO;

        static Mesh origMesh;

        static Color[] tintColors;
        static Texture2D[] mainTextures;
        static Vector2[] mainTextures_Scale;
        static Vector2[] mainTextures_Offset;
        static int[] mainTexturesIDs;

        static Texture2D[] secondTextures;
        static Vector2[] secondTextures_Scale;
        static Vector2[] secondTextures_Offset;
        static int[] secondTexturesIDs;

        static Texture2D[] displaceTextures;
        static Vector2[] displaceTextures_Scale;
        static Vector2[] displaceTextures_Offset;
        static int[] displaceTexturesIDs;

        static Texture2D lightMapTexture;
        static Vector4 lightMapTextureOffset;
        static Cubemap indirectLightingMipmapCube;

        static PerSubMeshData[] perSubMeshData;

        static bool aoDirtTextureCanBeBaked;

        public static Texture2D terrainAmbientOcclussionTexture;

        static Transform terrainOriginalTransform;

        static List<Texture2D> proceduralTextures;
        static Texture2D[] splatmaps;
        static Vector2[] splatmapSize;
        static Vector2[] splatmapOffset;

        /// <summary>
        /// Option blocks for the current conversion. Each entry point resets them to defaults, so
        /// settings never carry over from a previous call unless passed again.
        /// </summary>
        static MMData_SurfaceInfo mmSurfaceInfo;
        static MMData_TerrainToMesh mmTerrainToMesh;
        static MMData_TerrainTexture mmTerrainTexture;
        static MMData_MeshTextureAndColor mmMeshMainTexture;
        static MMData_MeshDisplace mmMeshDisplace;
        static MMData_AmbientOcclusion mmAmbientOcclusion;
        static MMData_IndirectLighting mmIndirectLighting;
        static MMData_Lightmap mmLightmap;
        static MMData_Optimize mmOptimize;

        /// <summary>
        /// Filled before the error check returns, since both entry points call ToArray on them
        /// right after it.
        /// </summary>
        static List<string> buildInfoFull;
        static List<CONVERTION_INFO> buildInfo;
        static int maxVertexCount = 65000;
        static Vector2 halfVector = new Vector2(0.5f, 0.5f);

        /// <summary>
        /// Checks run in order and the first failure is returned, so a hierarchy with both skinned
        /// meshes and null meshes reports only the skinned case. Inactive children are included in
        /// both searches.
        /// </summary>
        public static COMBINE_INFO CanBeCombined(Transform _parent)
        {
            if (_parent == null) return COMBINE_INFO.ParentIsNull;

            if (_parent.GetComponentsInChildren<SkinnedMeshRenderer>(true).Length != 0) return COMBINE_INFO.SkinnedMeshesCannotCombine;

            MeshFilter[] mfs = _parent.GetComponentsInChildren<MeshFilter>(true);

            if (mfs == null || mfs.Length == 0) return COMBINE_INFO.NoMeshData;

            for (int i = 0; i < mfs.Length; i++)
            {
                // Any null shared mesh aborts here, before the summing loop below, which therefore
                // never dereferences a null mesh.
                if (mfs[i].sharedMesh == null) return COMBINE_INFO.SomeMeshesAreNull;
            }

            int vertexCount = 0;
            for (int i = 0; i < mfs.Length; i++)
            {
                vertexCount += mfs[i].sharedMesh.vertexCount;
            }

            // The comparison is strict, so exactly 65000 vertices still passes. For example,
            // meshes of 40000 and 30000 vertices sum to 70000 and return VertexCountLimitExceeded.
            if (vertexCount > maxVertexCount)
            {
                return COMBINE_INFO.VertexCountLimitExceeded;
            }

            return COMBINE_INFO.OK;
        }

        #region GENERATE MESH

        public static Mesh MaterializeMesh(Renderer _renderer, out CONVERTION_INFO[] _buildInfo, out string[] _buildInfoFull, params MMData[] _data)
        {
            renderer = _renderer;

            mmSurfaceInfo = new MMData_SurfaceInfo();
            mmMeshMainTexture = new MMData_MeshTextureAndColor();
            mmIndirectLighting = new MMData_IndirectLighting();
            mmLightmap = new MMData_Lightmap();
            mmAmbientOcclusion = new MMData_AmbientOcclusion();
            mmMeshDisplace = new MMData_MeshDisplace();
            mmOptimize = new MMData_Optimize();

            // When two entries share a type, the later one wins. Terrain-only data types match no
            // branch and are ignored here.
            for (int i = 0; i < _data.Length; i++)
            {
                if (_data[i] is MMData_SurfaceInfo) mmSurfaceInfo = new MMData_SurfaceInfo((MMData_SurfaceInfo)_data[i]);
                else if (_data[i] is MMData_MeshTextureAndColor) mmMeshMainTexture = new MMData_MeshTextureAndColor((MMData_MeshTextureAndColor)_data[i]);
                else if (_data[i] is MMData_IndirectLighting) mmIndirectLighting = new MMData_IndirectLighting((MMData_IndirectLighting)_data[i]);
                else if (_data[i] is MMData_Lightmap) mmLightmap = new MMData_Lightmap((MMData_Lightmap)_data[i]);
                else if (_data[i] is MMData_AmbientOcclusion) mmAmbientOcclusion = new MMData_AmbientOcclusion((MMData_AmbientOcclusion)_data[i]);
                else if (_data[i] is MMData_MeshDisplace) mmMeshDisplace = new MMData_MeshDisplace((MMData_MeshDisplace)_data[i]);
                else if (_data[i] is MMData_Optimize) mmOptimize = new MMData_Optimize((MMData_Optimize)_data[i]);
            }

            CONVERTION_INFO buildStatus = CheckForMeshErrors();

            //Return info still returns data even if the model could not be created, be carefull with using it.
            _buildInfo = buildInfo.ToArray();
            _buildInfoFull = buildInfoFull.ToArray();

            // Only these four statuses stop the build. Any other status is still reported through
            // the out arrays, but generation goes ahead.
            if (buildStatus == CONVERTION_INFO.Renderer_Is_Not_Valid ||
                buildStatus == CONVERTION_INFO.Mesh_Is_Null ||
                buildStatus == CONVERTION_INFO.Vertex_Count_Limit_21666_Exceeded ||
                buildStatus == CONVERTION_INFO.Mesh_Is_Not_Readable)
            {
                Cleanup();
                return null;
            }

            // A surface type other than Original or Flat falls through and returns null.
            switch (mmSurfaceInfo.surfaceType)
            {
                case MMData_SurfaceInfo.SURFACE_TYPE.Original:
                    return GenerateOriginal(ref origMesh);
                case MMData_SurfaceInfo.SURFACE_TYPE.Flat:
                    return GenerateFlat(ref origMesh);
            }

            return null;
        }

        public static Mesh MaterializeMeshGroup(Transform _parent, out CONVERTION_INFO[] _buildInfo, out string[] _buildInfoFull, params MMData[] _data)
        {
            _buildInfo = null;
            _buildInfoFull = null;

            // The parent is moved to the origin with identity rotation and unit scale, so each
            // child's localToWorldMatrix used in the combine step is relative to the parent. The
            // stored values are written back near the end.
            Vector3 storePos = _parent.transform.position;
            Quaternion storeRot = _parent.transform.rotation;
            Vector3 storeScale = _parent.transform.localScale;

            _parent.transform.position = Vector3.zero;
            _parent.transform.rotation = Quaternion.identity;
            _parent.transform.localScale = Vector3.one;

            //Get all meshes
            Renderer[] renderers = _parent.GetComponentsInChildren<Renderer>();

            //Convert all meshes to MMmeshes
            Mesh[] meshes = new Mesh[renderers.Length];

            MMData_AmbientOcclusion groupAmbientOcclusion = null;
            MMData_Optimize groupOptimize = null;

            // Only ambient occlusion and optimize settings are kept for the group-level pass. The
            // full data list still goes to every per-renderer call.
            for (int i = 0; i < _data.Length; i++)
            {
                if (_data[i] is MMData_AmbientOcclusion) groupAmbientOcclusion = new MMData_AmbientOcclusion((MMData_AmbientOcclusion)_data[i]);
                if (_data[i] is MMData_Optimize) groupOptimize = new MMData_Optimize((MMData_Optimize)_data[i]);
            }

            List<CONVERTION_INFO> groupBuildInfo = new List<CONVERTION_INFO>();
            List<string> groupBuildInfoFull = new List<string>();
            string groupMeshName = string.Empty;
            for (int i = 0; i < renderers.Length; i++)
            {
                if (callback != null && renderers[i] != null)
                {
                    // The fraction is the number of renderers done so far, divided by the total.
                    // With three renderers the reports are 0, 0.333 and 0.667.
                    callback(renderers[i].name + " ", i / (float)renderers.Length);
                }

                // The callback is restored on both the failure path and the success path, so an
                // early continue cannot leave it null.
                var callbackStore = callback;
                callback = null;
                meshes[i] = MaterializeMesh(renderers[i], out _buildInfo, out _buildInfoFull, _data);
                // A failed renderer leaves a null slot, and its build info is not added to the
                // group lists.
                if (meshes[i] == null) { callback = callbackStore; continue; }

                meshes[i].hideFlags = HideFlags.HideAndDontSave;

                // The first successful mesh supplies the group name. If none succeeds, the
                // parent's name is used instead.
                if (string.IsNullOrEmpty(groupMeshName))
                {
                    groupMeshName = meshes[i].name;
                }

                RemoveSubMeshes(ref meshes[i]);
                callback = callbackStore;

                groupBuildInfo.AddRange(_buildInfo);
                groupBuildInfoFull.AddRange(_buildInfoFull);
            }

            //Combine it to new Mesh
            Mesh groupMesh = new Mesh();
            groupMesh.name = string.IsNullOrEmpty(groupMeshName) ? CorrectName(_parent.name) : CorrectName(groupMeshName);
            CombineInstance[] comb = new CombineInstance[meshes.Length];
            for (int i = 0; i < comb.Length; i++)
            {
                comb[i].mesh = meshes[i];
                comb[i].transform = renderers[i].transform.localToWorldMatrix;
            }

            // With mergeSubMeshes and useMatrices both true, every part ends up in one submesh,
            // transformed by its renderer's matrix.
            groupMesh.CombineMeshes(comb, true, true);

            //Apply AO
            mmAmbientOcclusion = new MMData_AmbientOcclusion(groupAmbientOcclusion);
            if (mmAmbientOcclusion.isEnabled)
            {
                // The first renderer's transform is the reference passed to the ambient occlusion
                // pass for the whole combined mesh.
                renderer = renderers[0];
                Color[] aoColors = GenerateMeshAmbientOcclusion(groupMesh, renderer.transform, mmAmbientOcclusion);
                Color[] meshColors = groupMesh.colors;
                // Colour multiplication in Unity is per channel, alpha included. For example, (1,
                // 0.8, 0.6, 1) times (0.5, 0.5, 0.5, 1) gives (0.5, 0.4, 0.3, 1). If the mesh has
                // no colours, the array is empty and nothing changes.
                for (int i = 0; i < meshColors.Length; i++)
                {
                    meshColors[i] *= aoColors[i];
                }
                groupMesh.colors = meshColors;
            }

            //Apply Optimize changes
            mmOptimize = new MMData_Optimize(groupOptimize);
            if (mmOptimize.isEnabled)
            {
                // Each channel the options do not keep is removed from the combined mesh. Bind
                // poses and bone weights go together.
                if (!mmOptimize.saveUV) groupMesh.uv = null;
                if (!mmOptimize.saveUV2) groupMesh.uv2 = null;
                if (!mmOptimize.saveNormal) groupMesh.normals = null;
                if (!mmOptimize.saveTangent) groupMesh.tangents = null;
                if (!mmOptimize.saveColor) groupMesh.colors = null;
                if (!mmOptimize.saveSkin) { groupMesh.bindposes = null; groupMesh.boneWeights = null; }
            }

            //Clear temporary Meshes
            _parent.transform.position = storePos;
            _parent.transform.rotation = storeRot;
            _parent.transform.localScale = storeScale;

            // The per-renderer meshes are temporary. Once CombineMeshes has run, the group mesh
            // holds its own geometry, so these can be destroyed.
            for (int i = 0; i < meshes.Length; i++)
            {
                if (meshes[i] != null) { meshes[i].Clear(); UnityEngine.Object.DestroyImmediate(meshes[i]); meshes[i] = null; }
            }

            // Replaces the out values left by the last per-renderer call with the info gathered
            // from every successful renderer.
            _buildInfo = groupBuildInfo.ToArray();
            _buildInfoFull = groupBuildInfoFull.ToArray();
            return groupMesh;
        }

        #endregion 

        #region TERRAIN

        public static Mesh[] MaterializeTerrain(Terrain _terrain, out CONVERTION_INFO[] _buildInfo, out string[] _buildInfoFull, params MMData[] _data)
        {
            // A transform cannot exist without a GameObject, so a helper object is created to hold
            // the terrain's position, rotation and scale while the terrain sits at the origin.
            terrainOriginalTransform = new GameObject("terrainOriginalTransform").transform;
            terrainOriginalTransform.position = _terrain.transform.position;
            terrainOriginalTransform.rotation = _terrain.transform.rotation;
            terrainOriginalTransform.localScale = _terrain.transform.localScale;

            terrain = _terrain;
            terrain.transform.position = Vector3.zero;
            terrain.transform.rotation = Quaternion.identity;
            terrain.transform.localScale = Vector3.one;

            mmSurfaceInfo = new MMData_SurfaceInfo();
            mmTerrainToMesh = new MMData_TerrainToMesh();
            mmTerrainTexture = new MMData_TerrainTexture();
            mmAmbientOcclusion = new MMData_AmbientOcclusion();
            mmIndirectLighting = new MMData_IndirectLighting();
            mmLightmap = new MMData_Lightmap();
            mmOptimize = new MMData_Optimize();

            int i;
            // As with meshes, later entries of the same type win. Mesh texture and displace data
            // are ignored for terrains.
            for (i = 0; i < _data.Length; i++)
            {
                if (_data[i] is MMData_SurfaceInfo) mmSurfaceInfo = new MMData_SurfaceInfo((MMData_SurfaceInfo)_data[i]);
                else if (_data[i] is MMData_TerrainToMesh) mmTerrainToMesh = new MMData_TerrainToMesh((MMData_TerrainToMesh)_data[i]);
                else if (_data[i] is MMData_TerrainTexture) mmTerrainTexture = new MMData_TerrainTexture((MMData_TerrainTexture)_data[i]);
                else if (_data[i] is MMData_AmbientOcclusion) mmAmbientOcclusion = new MMData_AmbientOcclusion((MMData_AmbientOcclusion)_data[i]);
                else if (_data[i] is MMData_IndirectLighting) mmIndirectLighting = new MMData_IndirectLighting((MMData_IndirectLighting)_data[i]);
                else if (_data[i] is MMData_Lightmap) mmLightmap = new MMData_Lightmap((MMData_Lightmap)_data[i]);
                else if (_data[i] is MMData_Optimize) mmOptimize = new MMData_Optimize((MMData_Optimize)_data[i]);
            }

            CONVERTION_INFO buildStatus = CheckForTerrainErrors();

            //Return info still returns data even if the model could not be created, be carefull with using it.
            _buildInfo = buildInfo.ToArray();
            _buildInfoFull = buildInfoFull.ToArray();

            // Adds TerrainToMesh_Is_Not_Active to the fatal statuses. The terrain transform is
            // restored before returning, because it was already reset above.
            if (buildStatus == CONVERTION_INFO.Renderer_Is_Not_Valid ||
                buildStatus == CONVERTION_INFO.Mesh_Is_Null ||
                buildStatus == CONVERTION_INFO.Vertex_Count_Limit_21666_Exceeded ||
                buildStatus == CONVERTION_INFO.Mesh_Is_Not_Readable ||
                buildStatus == CONVERTION_INFO.TerrainToMesh_Is_Not_Active)
            {
                terrain.transform.position = terrainOriginalTransform.position;
                terrain.transform.rotation = terrainOriginalTransform.rotation;
                terrain.transform.localScale = terrainOriginalTransform.localScale;

                Cleanup();
                return null;
            }

            Mesh[] meshes = null;
            // On an exception, _buildInfoFull is replaced with the message and meshes may be null
            // or only partly filled. The transform restore and Cleanup below still run.
            try
            {
                if (mmTerrainToMesh.GetChunkCount() == 1)
                {
                    meshes = new Mesh[] { GenerateTerrain() };
                }
                else
                {
                    // Ambient occlusion for a grid is computed over all chunks together, before
                    // any chunk is finalised.
                    GenerateTerrainChunkGrid(ref meshes);

                    //Generate ambient occlusion for terrain chunk grid
                    if (mmAmbientOcclusion.isEnabled)
                    {
                        GenerateTerrainAmbientOcclusionTexture_ForChunkGrid(meshes);
                    }

                    int n = -1;
                    // Columns form the outer loop, so the chunk index is x times
                    // chunkCountVertical plus y. With 3 horizontal and 2 vertical chunks, chunk
                    // (1, 0) gets index 2.
                    for (int x = 0; x < mmTerrainToMesh.chunkCountHorizontal; x++)
                    {
                        for (int y = 0; y < mmTerrainToMesh.chunkCountVertical; y++)
                        {
                            // Terrain size z maps to the vertical chunk count. For example, a
                            // width of 1000 split into 4 gives sizeX 250, so column 2 starts at
                            // posX 500.
                            float sizeX = terrain.terrainData.size.x / mmTerrainToMesh.chunkCountHorizontal;
                            float posX = x * sizeX;

                            float sizeY = terrain.terrainData.size.z / mmTerrainToMesh.chunkCountVertical;
                            float posY = y * sizeY;

                            if (callback != null)
                            {
                                // Reported before n is incremented, so the first chunk shows "0 of
                                // N" with fraction 0, and the last shows N-1.
                                callback("Generating chunk [" + (n + 1) + " of " + meshes.Length + "]  ", (1 + n) / (float)(mmTerrainToMesh.chunkCountHorizontal * mmTerrainToMesh.chunkCountVertical));
                            }

                            n++;

                            GenerateTerrainFinalChunks(ref meshes[n], n, sizeX, posX, sizeY, posY);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _buildInfoFull = new string[] { "MaterializeTerrain: " + ex.Message };
            }

            // Restored on both the success path and the exception path, so the terrain always
            // returns to its original placement.
            terrain.transform.position = terrainOriginalTransform.position;
            terrain.transform.rotation = terrainOriginalTransform.rotation;
            terrain.transform.localScale = terrainOriginalTransform.localScale;

            Cleanup();

            return meshes;
        }

        #endregion
    }
}
