/*
 * Runs the game from its entry scene into the start menu and checks the menu's buttons, links,
 * cheat access and scene effects. StartMenu registers a builder for the first scene, builds the
 * entry scene and runs frames until that scene is active. It then runs one more frame before the
 * tests look up menu objects by name. Log lines are checked through LogCapture.
 */
using System.Collections.Generic;
using System.Linq;
using TordeRel;
using TordeRel.CheatGui;
using TordeRel.InAppStore;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests
{
	static string ActiveScene { get { return SceneManager.GetActiveScene().name; } }

	/// <summary>
	/// Starts from the entry scene, as the example does, and runs into the start menu.
	/// </summary>
	static GameObject StartMenu()
	{
		Host.Reset();
		Host.RegisterScene(Scenes.firstScene, Scenes.BuildStartMenu);
		Scenes.BuildEntry();
		// One more frame after the switch lets the menu objects finish starting before they are
		// looked up.
		Assert.True(Host.RunUntil(() => ActiveScene == Scenes.firstScene));
		Host.Frame();
		return GameObject.Find("StartMenu");
	}

	static bool Shown(string name) { return GameObject.Find(name) != null; }

	[Fact]
	public void TheEntrySceneHoldsForTheStoreThenLoadsTheFirstScene()
	{
		Host.Reset();
		// Screen state is static, so the test restores 60 at its end for the tests that follow.
		Screen.currentResolution.refreshRate = 144;
		Host.RegisterScene(Scenes.firstScene, () => { });
		Scenes.BuildEntry(withStoreMenu: false);

		// After 30 frames the active scene is still empty, because the entry scene waits until the
		// store has been initialized.
		Host.Frames(30);
		Assert.Equal("", ActiveScene);
		// With a 144 refresh rate, the target frame rate is set to 100.
		Assert.Equal(100, Application.targetFrameRate);

		InAppStore.Initialize();
		Assert.True(Host.RunUntil(() => ActiveScene == Scenes.firstScene));
		// The Application object survives into the first scene, while EntryScene does not.
		Assert.NotNull(GameObject.Find("Application"));
		Assert.Null(GameObject.Find("EntryScene"));
		Screen.currentResolution.refreshRate = 60;
	}

	[Fact]
	public void TheStartMenuShowsItsButtonsAndRoutesThem()
	{
		using (var log = new LogCapture())
		{
			var menu = StartMenu();
			Assert.Equal("1.0.3", GameObject.Find("VersionLabel").GetComponent<tk2dTextMesh>().shownText);
			Assert.True(Shown("AchievementButton") && Shown("LeaderboardButton") && Shown("PlayButton"));
			Assert.False(Shown("GamersNetworkButton") || Shown("SignoutButton") || Shown("MoreGamesButton"));
			Assert.False(Shown("BcWerbung") || Shown("BcWerbungText") || Shown("BgWerbung"));
			Assert.Contains("Log: AdProvider: not initialized, no fullscreen ad at menu", log.messages);

			new GameObject("Mystery").AddComponent<SpriteButton>().transform.parent = menu.transform;
			// A button the menu does not know about logs an error naming it.
			Program.Press("Mystery");
			Assert.Contains("Error: StartMenu:ButtonHandler: Unhandled button press 'Mystery'", log.messages);
		}

		// Pressing once turns music off, stores 0 and shows the down sprite; pressing again turns
		// it back on and stores 1.
		Program.Press("MusicButton");
		Assert.False(AudioController.IsMusicEnabled());
		Assert.Equal(0, PlayerPrefs.GetInt("MusicEnabled"));
		Assert.Equal("MusicButton_down", GameObject.Find("MusicButton").GetComponent<tk2dSprite>().spriteName);
		Program.Press("MusicButton");
		Assert.True(AudioController.IsMusicEnabled() && AudioController.IsPlaying("Menu_Music"));
		Assert.Equal(1, PlayerPrefs.GetInt("MusicEnabled"));

		var loaded = new List<string>();
		System.Action<Scene, LoadSceneMode> record = (scene, mode) => loaded.Add(scene.name);
		// The handler is removed again after the press so it does not keep recording in later
		// tests.
		SceneManager.sceneLoaded += record;
		Program.Press("PlayButton");
		Host.RunUntil(() => ActiveScene == "Overview", 10);
		SceneManager.sceneLoaded -= record;
		// The play button passes through the loading screen before Overview.
		Assert.Equal(new[] { "MenuLoadingScreen", "Overview" }, loaded);
	}

	[Fact]
	public void TheWebLinkHidesWithoutAURLAndTheUpgradeButtonFollowsTheVersion()
	{
		StartMenu();
		var urlLabel = GameObject.Find("URLLabel");
		// With no URL, the label and web button are hidden and the button is disabled.
		Assert.False(urlLabel.GetComponent<Renderer>().enabled);
		Assert.False(GameObject.Find("WebButton").GetComponent<Renderer>().enabled);
		Assert.False(GameObject.Find("WebButton").GetComponent<SpriteButton>().enabled);
		Assert.Equal("", URLLabel.GetURL());
		BridgeConstructorApplication.Instance.webURL = "example.org";
		Assert.Equal("http://example.org", URLLabel.GetURL());
		Assert.Equal("shop.example.org/full", URLLabel.GetShopURL_FullVersion());

		BridgeConstructorApplication.Instance.isDemoVersion = false;
		Host.Frame();
		Assert.False(Shown("UpgradeButton"));

		BridgeConstructorApplication.Instance.isUpgradeabeToFullVersion = false;
		var offer = new GameObject("Offer");
		offer.AddComponent<UpgradeButton>();
		Host.Frame();
		// With upgrading off, a new UpgradeButton removes its object within one frame, and Unity's
		// == reports destroyed objects as null.
		Assert.True(offer == null);
	}

	[Fact]
	public void ALongPressOrGestureOpensThePanelOnlyWhereAllowed()
	{
		StartMenu();
		var cheats = GameObject.Find("Cheats");
		Cheat.Instance.allowGui = false;
		// With allowGui off, a long press leaves the GUI hidden; with it on, a custom gesture
		// enables CheatGui.
		cheats.SendMessage("OnLongPress");
		Assert.False(Cheat.Instance.isGuiVisible);

		Cheat.Instance.allowGui = true;
		cheats.SendMessage("OnCustomGesture", new PointCloudGesture());
		Assert.True(CheatGui.Instance.enabled);
		Cheat.Instance.allowGui = false;
		cheats.SendMessage("OnLongPress");
		Assert.False(Cheat.Instance.isGuiVisible);
	}

	[Fact]
	public void EffectsEndAndGhostlinesFollowTheirEnds()
	{
		StartMenu();
		var effect = GameObject.Find("Effect");
		effect.GetComponent<InstantiateEffect>().InstatiateNow();
		// Two children are spawned; after 45 frames only the smoke remains, and after 30 more none
		// do.
		Assert.Equal(2, effect.transform.Cast<Transform>().Count());
		Host.Frames(45);
		Assert.Equal(new[] { "SmokePrefab(Clone)" }, effect.transform.Cast<Transform>().Select(t => t.name));
		Host.Frames(30);
		Assert.Empty(effect.transform);

		var ghostline = GameObject.Find("Ghostline");
		var line = ghostline.GetComponent<LineRenderer>();
		Assert.Equal(3f, line.material.mainTextureScale.x);
		// A positive texture offset shows the line's texture has already moved since start.
		Assert.True(line.material.mainTextureOffset.x > 0);
		ghostline.transform.Find("End").position = new Vector3(2, 5, 0);
		Host.Frame();
		// Moving End updates point 1 after one frame, while point 0 stays at (0, 1, 0).
		Assert.Equal(new Vector3(2, 5, 0), line.GetPosition(1));
		Assert.Equal(new Vector3(0, 1, 0), line.GetPosition(0));

		using (var log = new LogCapture())
		{
			new GameObject("Check").AddComponent<GamersNetwork_CheckEnabled>();
			Assert.Contains("Error: THis Script does nothing!", log.messages);
		}
	}
}
