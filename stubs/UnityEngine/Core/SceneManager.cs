// Stand-in for UnityEngine.SceneManagement: scenes are builders the host registers by name.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		internal static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();

		// Progress rises to 1 over a few frames, then the scene replaces the current one.
		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			var op = new AsyncOperation();
			var host = new GameObject("SceneLoader");
			host.hideFlags = HideFlags.HideAndDontSave;
			host.AddComponent<Loader>().Begin(op, sceneName);
			return op;
		}

		internal static void Load(string sceneName)
		{
			Action build;
			if (!builders.TryGetValue(sceneName, out build))
				throw new ArgumentException("Scene '" + sceneName + "' is not registered");
			Engine.Clear();
			Engine.BuildScene(build);
		}

		sealed class Loader : MonoBehaviour
		{
			const int Frames = 5;
			AsyncOperation m_Op;
			string m_Scene;
			int m_Frame;

			internal void Begin(AsyncOperation op, string scene) { m_Op = op; m_Scene = scene; }

			void Update()
			{
				m_Frame++;
				m_Op.progress = Mathf.Min(1f, m_Frame / (float)Frames);
				if (m_Frame < Frames + 1) return;
				m_Op.isDone = true;
				Load(m_Scene);
			}
		}
	}
}
