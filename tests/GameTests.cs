/*
 * Covers achievements, leaderboards, sign-in, the store menu and bridge files by building their
 * components on fresh objects after Host.Reset. The network and the store are built on inactive
 * objects so their JSON flags are set before Awake runs. Results are read from log lines captured
 * by LogCapture, from PlayerPrefs and from the returned objects.
 */
using System.IO;
using System.Linq;
using ProtoBuf;
using TordeRel;
using TordeRel.CheatGui;
using TordeRel.GamersNetwork;
using TordeRel.InAppStore;
using UnityEngine;
using Xunit;

public class GameTests
{
	/// <summary>
	/// This PlayerPrefs key holds a CallGamersNetworkInitialisationOnStartup value, stored as an
	/// int.
	/// </summary>
	const string startupKey = "CallGamersNetworkInitialisationOnStartup";

	static BridgeConstructorApplication StartApplication(bool demo)
	{
		// The demo flag is written into isDemoVersion through JSON, which decides which
		// achievement and leaderboard IDs apply.
		return Inspector.Add<BridgeConstructorApplication>(new GameObject("Application"), "{\"isDemoVersion\": " + (demo ? "true" : "false") + "}");
	}

	/// <summary>
	/// The network object as a scene holds it: the network with both implementations.
	/// </summary>
	static GameObject StartNetwork(string flags)
	{
		var go = new GameObject("GamersNetwork");
		go.SetActive(false);
		JsonUtility.FromJsonOverwrite(flags, go.AddComponent<BridgeConstructorGamersNetwork>());
		// The debug implementation only knows the IDs listed here, so reports for other IDs reach
		// no achievement.
		JsonUtility.FromJsonOverwrite("{\"achievementIDs\": [\"BCP_CloseCall\"]}", go.AddComponent<GamersNetworkImplementation_Debug>());
		go.AddComponent<GamersNetworkImplementation_GOG>();
		go.SetActive(true);
		return go;
	}

	[Fact]
	public void AnAchievementReachesTheNetworkOncePerIncrease()
	{
		Host.Reset();
		StartNetwork("{\"useDebugImplementation\": true}");
		var achievement = new BridgeAchievement { achievementID = "BCP_CloseCall" };

		using (var log = new LogCapture())
		{
			// The popup line appears only for the report made after a LevelController exists, and
			// the repeated 100 adds no line.
			achievement.Report(50);
			new GameObject("Level").AddComponent<LevelController>();
			achievement.Report(100);
			achievement.Report(100);
			// The unknown ID adds no line that contains "Achievement", so the expected list stays
			// at three entries.
			new BridgeAchievement { achievementID = "Unknown" }.Report();

			Assert.Equal(new[] { "Log: Achievement: BCP_CloseCall 50%", "Log: Achievement popup: BCP_CloseCall", "Log: Achievement: BCP_CloseCall 100%" },
				log.messages.Where(m => m.Contains("Achievement")));
		}
		// The stored percent is the highest one reported.
		Assert.Equal(100, GamersNetwork.GetAchievement("BCP_CloseCall").percent);
	}

	[Fact]
	public void LandAchievementsAndRegionBoardsFollowTheDemoOrFullVersion()
	{
		Host.Reset();
		var application = StartApplication(true);
		var achievements = Inspector.Add<Achievements>(new GameObject("Achievements"));
		var leaderboards = Inspector.Add<Leaderboards>(new GameObject("Leaderboards"));

		// In the demo, index 0 gives the car demo achievement, while truck index 1 and region 2
		// have nothing.
		Assert.Same(achievements.BCP_LandTutoriaDoneWithCar_Demo, achievements.GetCarLandAchievement(0));
		Assert.Null(achievements.GetTruckLandAchievement(1));
		Assert.Null(leaderboards.GetRegionLevelLeaderboard(2));
		Assert.Equal("BCP_Region1Total_Demo", leaderboards.GetRegionLevelLeaderboard(1).leaderboardID);
		Assert.Equal("BCP_OverallHighscore_Demo", leaderboards.GetOverallLeadeboard().leaderboardID);

		// The flag is changed on the live application and nothing is rebuilt, so the lookups read
		// it each time they are called.
		application.isDemoVersion = false;
		Assert.Same(achievements.BCP_LandMahootiDoneWithTruck, achievements.GetTruckLandAchievement(3));
		Assert.Null(achievements.GetCarLandAchievement(4));
		Assert.Equal("BCP_Region2Total", leaderboards.GetRegionLevelLeaderboard(2).leaderboardID);
		// The full version lists 8 leaderboards.
		Assert.Equal(8, leaderboards.GetLeaderboardList().Count);
	}

	[Fact]
	public void LeaderboardsReportUnderTheFieldName()
	{
		Host.Reset();
		StartApplication(false);
		StartNetwork("{\"useDebugImplementation\": true}");
		var leaderboards = Inspector.Add<Leaderboards>(new GameObject("Leaderboards"));

		leaderboards.GetOverallLeadeboard().Report(1234);
		// The lower score reported later leaves 1234 stored under the key built from the
		// leaderboard ID.
		leaderboards.GetOverallLeadeboard().Report(1000);

		Assert.Equal("1234", PlayerPrefs.GetString("DebugLeaderboard_BCP_OverallHighscore"));
	}

	[Fact]
	public void SignInStateIsKeptAndTheImplementationFollowsItsFlags()
	{
		Host.Reset();
		var network = StartNetwork("{\"useDebugImplementation\": true}");
		network.AddComponent<GamersNetworkInstantiation>();
		// Adding GamersNetworkInstantiation signs the player in through the debug implementation.
		Assert.True(GamersNetwork.Instance.isPlayerAuthenticated);

		GamersNetwork.Logout();
		// Logging out stores Deactivated, so the next Initialize does not sign in.
		Assert.Equal((int) CallGamersNetworkInitialisationOnStartup.Deactivated, PlayerPrefs.GetInt(startupKey));
		GamersNetwork.Initialize();
		Assert.False(GamersNetwork.Instance.isPlayerAuthenticated);
		// The button signs in again and stores Activated.
		network.AddComponent<GamersNetworkButton>().OnButtonClicked();
		Assert.True(GamersNetwork.Instance.isPlayerAuthenticated);
		Assert.Equal((int) CallGamersNetworkInitialisationOnStartup.Activated, PlayerPrefs.GetInt(startupKey));

		Host.Reset();
		// With disableDebugImplementation also set, authentication fails and the key ends at
		// Deactivated.
		network = StartNetwork("{\"useDebugImplementation\": true, \"disableDebugImplementation\": true}");
		network.AddComponent<GamersNetworkInstantiation>();
		GamersNetwork.Instance.Authenticate();
		Assert.False(GamersNetwork.Instance.isPlayerAuthenticated);
		Assert.Equal((int) CallGamersNetworkInitialisationOnStartup.Deactivated, PlayerPrefs.GetInt(startupKey));
	}

	[Fact]
	public void TheStoreMenuBuysAndListsWhileTheCheatPanelIsOpen()
	{
		Host.Reset();
		var store = new GameObject("InAppStore");
		store.SetActive(false);
		// The store object is inactive while both products and the debug flag are set from JSON.
		JsonUtility.FromJsonOverwrite("{\"useDebugImplementation\": true, \"products\": [{\"productID\": \"LevelPack\"}, {\"productID\": \"TestProduct\"}]}", store.AddComponent<BridgeConstructorInAppStore>());
		store.AddComponent<DebugInAppStoreImplementation>();
		store.SetActive(true);
		Inspector.Add<Cheat>(new GameObject("Cheat"), "{\"allowGui\": true}");
		var cheatGui = Inspector.Add<CheatGui>(new GameObject("CheatGui"));
		new GameObject("StoreMenu").AddComponent<InAppStoreDebugMenu>();

		Host.Frame();
		// The store menu draws nothing until the cheat GUI is enabled.
		Assert.DoesNotContain(Host.controls, c => c.text == "Buy LevelPack");
		cheatGui.enabled = true;
		Host.Frame();
		Assert.Contains(Host.controls, c => c.text == "Buy TestProduct");
		using (var log = new LogCapture())
		{
			Assert.True(Host.Click("Buy LevelPack"));
			// The debug store leaves the purchase unpaid, so both products still read NOT
			// PURCHASED.
			Assert.Contains("Log: InAppStore: purchase of LevelPack not paid", log.messages);
		}
		Assert.Equal(new[] { "LevelPack: NOT PURCHASED", "TestProduct: NOT PURCHASED" },
			Host.controls.Where(c => c.text.Contains("PURCHASED")).Select(c => c.text));

		Host.Reset();
		// A disabled store reports not accessible, and a purchase only logs a warning.
		var disabled = Inspector.Add<BridgeConstructorInAppStore>(new GameObject("InAppStore"), "{\"disabled\": true}");
		InAppStore.Initialize();
		Assert.False(disabled.IsAccessible());
		using (var log = new LogCapture())
		{
			InAppStore.Purchase("LevelPack");
			Assert.Contains("Warning: InAppStore: not accessible, cannot purchase LevelPack", log.messages);
		}
	}

	[Fact]
	public void BridgeFilesLoadBackAndRefuseABadHeaderOrAMissingFile()
	{
		Host.Reset();
		string file = Path.Combine(Application.persistentDataPath, "bridge.bin");
		var bridge = new BridgeSaveData();
		bridge.joints.Add(new BridgeJointData { x = 1, y = 2 });
		bridge.joints.Add(new BridgeJointData { x = 3, y = 2 });
		bridge.links.Add(new BridgeLinkData { jointA = 0, jointB = 1, type = BridgeLinkType.Steel });

		Assert.True(BridgeSerializer.SerializeBridge(file, bridge));
		Assert.True(BridgeSerializer.DeSerializeBridge(file, out BridgeSaveData loaded));
		Assert.Equal(new[] { 1f, 2f, 3f, 2f }, loaded.joints.SelectMany(j => new[] { j.x, j.y }));
		Assert.Equal(BridgeLinkType.Steel, loaded.links.Single().type);
		Assert.Equal(1, loaded.links.Single().jointB);

		using (var stream = File.Open(file, FileMode.Create))
		{
			var serializer = new BridgeConstructorSerializer();
			// A default header written ahead of valid bridge data is refused, and loaded is set to
			// null.
			serializer.SerializeWithLengthPrefix(stream, new BridgeSaveDataHeader(), typeof(BridgeSaveDataHeader), PrefixStyle.Fixed32, 0);
			serializer.SerializeWithLengthPrefix(stream, bridge, typeof(BridgeSaveData), PrefixStyle.Fixed32, 0);
		}
		Assert.False(BridgeSerializer.DeSerializeBridge(file, out loaded));
		Assert.Null(loaded);
		// A missing file also returns false with a null result.
		Assert.False(BridgeSerializer.DeSerializeBridge(file + ".missing", out loaded));
		Assert.Null(loaded);

		// A new BridgeLinkCounter holds zero for every link type.
		Assert.All(System.Enum.GetValues(typeof(BridgeLinkType)).Cast<BridgeLinkType>(), t => Assert.Equal(0, new BridgeLinkCounter()[t]));
	}
}
