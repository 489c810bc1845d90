// Stand-in for UnityEngine.Camera: view settings, Camera.main and ScreenPointToRay; it renders nothing.
using System;

namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, SolidColor = 2 }

	[Flags]
	public enum DepthTextureMode { None = 0, Depth = 1 }

	public sealed class Camera : Behaviour
	{
		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public int cullingMask { get; set; } = -1;
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
		public RenderTexture targetTexture { get; set; }
		public DepthTextureMode depthTextureMode { get; set; }

		// The first enabled camera tagged "MainCamera" on an active object.
		public static Camera main
		{
			get
			{
				foreach (Camera c in Engine.Live<Camera>())
					if (c.enabled && c.CompareTag("MainCamera")) return c;
				return null;
			}
		}

		// A ray from the near plane through the screen pixel, by the vertical field of view and Screen's aspect.
		public Ray ScreenPointToRay(Vector3 position)
		{
			float w = targetTexture != null ? targetTexture.width : Screen.width;
			float h = targetTexture != null ? targetTexture.height : Screen.height;
			float tan = (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			var local = new Vector3((2f * position.x / w - 1f) * tan * w / h, (2f * position.y / h - 1f) * tan, 1f);
			Quaternion rot = transform.rotation;
			return new Ray(transform.position + rot * (local * nearClipPlane), rot * local);
		}

		public void RenderWithShader(Shader shader, string replacementTag) { }

		public bool RenderToCubemap(Cubemap cubemap) { return false; }
	}
}
