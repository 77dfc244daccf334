using RentaTix;
using TordeRel;
using TordeRel.CheatGui;
using TordeRel.GamersNetwork;
using UnityEngine;

/// <summary>
/// The game's scenes, built from the project's own components with their inspector values set
/// the engine's way: each object is filled while inactive, then activated.
/// </summary>
public static class Scenes
{
	public const string firstScene = "StartMenu";

	/// <summary>
	/// A root object starts inactive and is activated once filled; a child wakes with its root.
	/// </summary>
	static GameObject Make(string name, Transform parent = null)
	{
		var go = new GameObject(name);
		if (parent == null)
			go.SetActive(false);
		go.transform.parent = parent;
		return go;
	}

	static T Add<T>(GameObject go, string json = "{}") where T : Component
	{
		var component = go.AddComponent<T>();
		JsonUtility.FromJsonOverwrite(json, component);
		return component;
	}

	/// <summary>
	/// The entry scene: the application and the services it starts, kept across scene loads.
	/// Without the store's debug menu nothing initializes the store.
	/// </summary>
	public static void BuildEntry(bool withStoreMenu = true)
	{
		Add<EntryScene>(Make("EntryScene")).gameObject.SetActive(true);
		var services = Make("Services");
		Object.DontDestroyOnLoad(services);

		var application = Make("Application", services.transform);
		application.tag = "BridgeConstructorApplication";
		Add<BridgeConstructorApplication>(application, "{\"applicationVersion\": \"1.0.3\", \"firstScene\": \"" + firstScene
			+ "\", \"isDemoVersion\": true, \"isUpgradeabeToFullVersion\": true, \"isDebugLoggingStatus\": true, \"webURL\": \"\", \"shopURLFullVersion_PcMac\": \"shop.example.org/full\"}");
		Add<ShaderReferences>(application, "{\"shaderNames\": [\"Bridge/Road\", \"Bridge/Steel\"]}");
		Add<Localizer>(application);
		Add<ScreenController>(application);
		Add<InAppStoreManager>(application);

		var store = Make("InAppStore", services.transform);
		Add<BridgeConstructorInAppStore>(store, "{\"useDebugImplementation\": true, \"products\": [{\"productID\": \"LevelPack\"}, {\"productID\": \"TestProduct\"}, {\"productID\": \"FullVersion\"}]}");
		Add<TordeRel.InAppStore.DebugInAppStoreImplementation>(store);
		if (withStoreMenu)
			Add<InAppStoreDebugMenu>(store);

		var network = Make("GamersNetwork", services.transform);
		Add<BridgeConstructorGamersNetwork>(network, "{\"useDebugImplementation\": true}");
		Add<GamersNetworkImplementation_Debug>(network, "{\"achievementIDs\": [\"BCP_CloseCall\", \"BCP_BigSpender\"]}");
		Add<GamersNetworkImplementation_GOG>(network);
		Add<GamersNetworkInstantiation>(network);
		Add<Achievements>(network, "{\"BCP_CloseCall\": {\"achievementID\": \"BCP_CloseCall\"}, \"BCP_BigSpender\": {\"achievementID\": \"BCP_BigSpender\"}}");
		Add<Leaderboards>(network);

		var cheats = Make("Cheats", services.transform);
		Add<Cheat>(cheats, "{\"allowGui\": true}");
		var cheatGui = Add<CheatGui>(cheats, "{\"cheatableGameObjectTags\": [\"Cheatable\"]}");
		Add<BridgeConstructorOnLongPressOrGestureToggler>(cheats).cheatGui = cheatGui;

		Add<FileSystem>(Make("FileSystem", services.transform), "{\"initializeOnAwake\": true}");

		services.SetActive(true);
	}

	/// <summary>
	/// The start menu: its handler with the version label, the music button and the child
	/// buttons it looks up by name, the web link, a ghost line and an effect.
	/// </summary>
	public static void BuildStartMenu()
	{
		var menu = Make("StartMenu");
		var versionLabel = Add<tk2dTextMesh>(Make("VersionLabel", menu.transform));
		foreach (var name in new[] { "MusicButton", "PlayButton", "CreditsButton", "ExitButton", "AchievementButton", "LeaderboardButton", "MoreGamesButton", "GamersNetworkButton", "SignoutButton", "UpgradeButton", "BcWerbung" })
		{
			var button = Make(name, menu.transform);
			Add<tk2dSprite>(button);
			Add<SpriteButton>(button, "{\"up\": \"" + name + "_up\", \"down\": \"" + name + "_down\", \"over\": \"" + name + "_over\", \"disabled\": \"" + name + "_disabled\"}");
		}
		menu.transform.Find("GamersNetworkButton").gameObject.AddComponent<GamersNetworkButton>();
		menu.transform.Find("UpgradeButton").gameObject.AddComponent<UpgradeButton>();
		Make("BcWerbungText", menu.transform);
		Make("BgWerbung", menu.transform);

		var webButton = Make("WebButton", menu.transform);
		Add<Renderer>(webButton);
		Add<SpriteButton>(webButton);
		var urlLabel = Make("URLLabel", webButton.transform);
		Add<Renderer>(urlLabel);
		Add<tk2dTextMesh>(urlLabel);
		Add<URLLabel>(urlLabel);

		var handler = Add<StartMenuButtonHandler>(menu, "{\"promoURL\": \"\"}");
		handler.versionLabel = versionLabel;
		handler.musicButton = menu.transform.Find("MusicButton").GetComponent<SpriteButton>();

		var ghostline = Make("Ghostline");
		Add<LineRenderer>(ghostline);
		Add<GhostlinePosition>(ghostline);
		Add<GhostlineUV>(ghostline);
		ghostline.transform.position = new Vector3(0, 1, 0);
		var end = Make("End", ghostline.transform);
		end.transform.position = new Vector3(6, 1, 0);

		var spark = Make("SparkPrefab");
		Add<ParticleSystem>(spark, "{\"duration\": 0.5}");
		var smoke = Make("SmokePrefab");
		Add<ParticleSystem>(smoke, "{\"duration\": 1}");
		var effect = Add<InstantiateEffect>(Make("Effect"));
		effect.ParticlePrefab = spark;
		effect.ParticlePrefab2 = smoke;

		menu.SetActive(true);
		ghostline.SetActive(true);
		effect.gameObject.SetActive(true);
	}
}
