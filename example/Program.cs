/*
 * Runs the game without an engine by pumping Host frames. It registers the start-menu builder for
 * the first scene, builds the entry scene and waits for the scene switch, then drives the start
 * menu with button presses and long presses, printing the state after each step. A failed scene
 * switch exits with code 1; otherwise the run ends at Host.Quit and returns 0.
 */
using System;
using TordeRel;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Plays the engine's part: builds the entry scene, runs the player loop into the start menu,
/// presses some of its buttons as the engine's mouse messages would, then quits.
/// </summary>
public static class Program
{
	/// <summary>
	/// Sends enter, click and exit in the order a real click produces them, then runs one frame
	/// before the caller reads any state. A name with no active object makes Find return null, and
	/// the first send then throws.
	/// </summary>
	public static void Press(string buttonName)
	{
		Console.WriteLine("== press " + buttonName);
		var button = GameObject.Find(buttonName);
		button.SendMessage("OnMouseEnter");
		button.SendMessage("OnMouseUpAsButton");
		button.SendMessage("OnMouseExit");
		Host.Frame();
	}

	public static int Main()
	{
		Application.productName = "BridgeGame";
		Application.companyName = "TordeRel";
		// Rebuilds the data path from the names just set, because Application.persistentDataPath
		// was computed from the default names when Application was first touched above.
		Host.Reset(System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "unity3d", Application.companyName, Application.productName));
		Host.RegisterScene(Scenes.firstScene, Scenes.BuildStartMenu);

		Console.WriteLine("== entry scene");
		Scenes.BuildEntry();
		if (!Host.RunUntil(() => SceneManager.GetActiveScene().name == Scenes.firstScene))
		{
			Console.WriteLine("The first scene was not loaded.");
			return 1;
		}
		Host.Frames(5);
		Console.WriteLine("== start menu shows version " + GameObject.Find("VersionLabel").GetComponent<tk2dTextMesh>().shownText);

		Press("MusicButton");
		Console.WriteLine("== music enabled: " + AudioController.IsMusicEnabled());
		Press("MusicButton");
		Console.WriteLine("== music enabled: " + AudioController.IsMusicEnabled());

		Console.WriteLine("== long press");
		GameObject.Find("Cheats").SendMessage("OnLongPress");
		Host.Frame();
		Console.WriteLine("== cheat panel open: " + Cheat.Instance.isGuiVisible);
		GameObject.Find("Cheats").SendMessage("OnLongPress");
		Host.Frame();
		Console.WriteLine("== cheat panel open: " + Cheat.Instance.isGuiVisible);

		GameObject.Find("Effect").GetComponent<InstantiateEffect>().InstatiateNow();
		Host.Frames(90);

		Press("PlayButton");
		Host.RunUntil(() => SceneManager.GetActiveScene().name == "Overview", 10);

		Console.WriteLine("== quit");
		Host.Quit();
		return 0;
	}
}
