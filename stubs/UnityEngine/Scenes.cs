// Stand-in for the engine's scene manager: a load destroys the scene's objects that are not kept
// with DontDestroyOnLoad, runs the builder the host registered for the new scene, then raises
// sceneLoaded. Not the engine itself.
using System;
using System.Linq;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		public Scene(string name) { this.name = name; }

		public string name { get; }
	}

	public static class SceneManager
	{
		internal static Scene activeScene;

		public static event Action<Scene, LoadSceneMode> sceneLoaded;

		public static Scene GetActiveScene() { return activeScene; }

		/// <summary>
		/// Loads at the end of the frame, as the engine does.
		/// </summary>
		public static void LoadScene(string sceneName)
		{
			Host.LoadSceneAtEndOfFrame(sceneName);
		}

		internal static void Load(string sceneName)
		{
			foreach (GameObject go in GameObject.all.ToArray())
				if (go.transform.parent == null && !go.dontDestroyOnLoad && !go.destroyed)
					Object.Destroy(go);
			activeScene = new Scene(sceneName);
			Debug.Log("Loaded scene '" + sceneName + "'");
			Host.BuildScene(sceneName);
			sceneLoaded?.Invoke(activeScene, LoadSceneMode.Single);
		}
	}
}
