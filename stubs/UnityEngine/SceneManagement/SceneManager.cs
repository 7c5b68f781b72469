// Stand-in for UnityEngine.SceneManagement.SceneManager (Unity engine): scene loads clear the scene and ask the host to build the next one.
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		static Scene s_Active = new Scene("", 0);
		static readonly List<string> s_Names = new List<string>();

		public static event Action<Scene, LoadSceneMode> sceneLoaded;


		public static Scene GetActiveScene() { return s_Active; }

		static int IndexOf(string name)
		{
			int i = s_Names.IndexOf(name);
			if (i < 0)
			{
				s_Names.Add(name);
				i = s_Names.Count - 1;
			}
			return i;
		}

		public static void LoadScene(int sceneBuildIndex) { LoadScene(sceneBuildIndex, LoadSceneMode.Single); }
		public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode)
		{
			if (sceneBuildIndex < 0 || sceneBuildIndex >= s_Names.Count)
			{
				Debug.LogError("Scene with build index " + sceneBuildIndex + " couldn't be loaded: no scene of that index was loaded before.");
				return;
			}
			LoadScene(s_Names[sceneBuildIndex], mode);
		}

		public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
		public static void LoadScene(string sceneName, LoadSceneMode mode)
		{
			Scene old = s_Active;
			if (mode == LoadSceneMode.Single)
			{
				Engine.DestroyScene(false);
				Host.ResetBlanks();
				s_Active = new Scene(sceneName, IndexOf(sceneName));
			}
			Action<string> builder = Host.SceneBuilder;
			if (builder != null) builder(sceneName);
			else Debug.LogWarning("SceneManager.LoadScene(\"" + sceneName + "\"): no Host.SceneBuilder is set; the scene is empty.");
			if (sceneLoaded != null) sceneLoaded(mode == LoadSceneMode.Single ? s_Active : new Scene(sceneName, IndexOf(sceneName)), mode);
		}

		public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			LoadScene(sceneName, mode);
			return new AsyncOperation(true);
		}
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return LoadSceneAsync(sceneBuildIndex, LoadSceneMode.Single); }
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode)
		{
			LoadScene(sceneBuildIndex, mode);
			return new AsyncOperation(true);
		}


		internal static void Reset()
		{
			s_Active = new Scene("", 0);
		}
	}
}
