/*
 * Keeps a lightmap index and scale-offset on a component, so they can be copied off a Renderer or
 * Terrain by ReadLightmapData and later put back on the same object by WriteLightmapData.
 */
using UnityEngine;

namespace VacuumShaders.MeshMaterializer.Internal
{
	[AddComponentMenu("")]
	public class LightmapingData : MonoBehaviour 
	{

		[HideInInspector]
		public int lightmapIndex;
		[HideInInspector]
		public Vector4 lightmapScaleOffset;

		/// <summary>
		/// A Renderer takes precedence; the Terrain is used only when there is no Renderer, and
		/// with neither the fields keep their old values.
		/// </summary>
		public void ReadLightmapData () 
		{
			Renderer meshRenderer = GetComponent<Renderer>();
			if(meshRenderer != null)
			{
				lightmapIndex = meshRenderer.lightmapIndex;
				lightmapScaleOffset = meshRenderer.lightmapScaleOffset;
			}
			else
			{
				Terrain terrain = GetComponent<Terrain>();
				if(terrain != null)
				{
					lightmapIndex = terrain.lightmapIndex;
					lightmapScaleOffset = terrain.lightmapScaleOffset;
				}
			}
		}
		
		/// <summary>
		/// Uses the same lookup order as ReadLightmapData, so the values go back to the same
		/// component they came from.
		/// </summary>
		public void WriteLightmapData () 
		{
			Renderer meshRenderer = GetComponent<Renderer>();
			if(meshRenderer != null)
			{
				meshRenderer.lightmapIndex = lightmapIndex;
				meshRenderer.lightmapScaleOffset = lightmapScaleOffset;
			}
			else
			{
				Terrain terrain = GetComponent<Terrain>();
				if(terrain != null)
				{
					terrain.lightmapIndex = lightmapIndex;
					terrain.lightmapScaleOffset = lightmapScaleOffset;
				}
			}
		}
	}
}
