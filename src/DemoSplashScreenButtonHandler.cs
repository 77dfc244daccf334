using TordeRel;
using UnityEngine.SceneManagement;

/// <summary>
/// The demo's upgrade screen; any of its buttons goes back to the scene it was opened from.
/// </summary>
public class DemoSplashScreenButtonHandler : ButtonHandler
{
	public static string returnToScene;

	public override void OnButtonPressed(Button button)
	{
		SceneManager.LoadScene(returnToScene);
	}
}
