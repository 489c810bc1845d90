/*
 * After its camera renders, reads the active render texture into a mipmapped texture and keeps one
 * colour from the smallest mip level as the object's occlusion value.
 */
using UnityEngine;

namespace VacuumShaders.MeshMaterializer.Internal
{
	[ExecuteInEditMode()]
	[AddComponentMenu("")]
	public class OcclusionRenderCamera : MonoBehaviour
	{
		[HideInInspector]
		public bool isRendering;
		
		[HideInInspector]
		public Color vertexAOValue = Color.clear;
		
		void OnPostRender()
		{
			Texture2D testShot = new Texture2D(RenderTexture.active.width, RenderTexture.active.height, TextureFormat.RGB24, true);
			testShot.ReadPixels(new Rect(0,0,RenderTexture.active.width, RenderTexture.active.height),0,0, true);
			
			//sample the smallest mip level to get object AO factor
			vertexAOValue = testShot.GetPixels(testShot.mipmapCount -1)[0];
			
			DestroyImmediate(testShot);
			
			// vertexAOValue is already set when isRendering becomes false.
			isRendering = false;
		}
	}
}
