using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace TordeRel
{
	/// <summary>
	/// Loads scenes through a loading scene; it lives across the loads.
	/// </summary>
	public class ScreenController : SingletonMonoBehaviour<ScreenController>
	{
		protected override void Awake()
		{
			base.Awake();
			DontDestroyOnLoad(gameObject);
		}

		public void LoadSceneWithLoadingScene(string loadingScene, string targetScene)
		{
			StartCoroutine(_LoadSceneWithLoadingScene(loadingScene, targetScene));
		}

		private IEnumerator _LoadSceneWithLoadingScene(string loadingScene, string targetScene)
		{
			SceneManager.LoadScene(loadingScene);
			// The loading scene is shown for a frame before the target loads.
			yield return null;
			yield return null;
			SceneManager.LoadScene(targetScene);
		}
	}
}
