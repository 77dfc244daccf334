/*
 * Runs the start menu: Start fills in the version label, finds named child buttons, sets their
 * visibility from the gamers-network login state, applies the stored music setting and hides the
 * cross-promo children when promoURL is empty. OnButtonPressed routes each press by the
 * GameObject's name, mostly to analytics logging, scene loads through a loading screen, or
 * gamers-network calls. Update polls every frame, so the login-dependent buttons follow
 * authentication changes made after Start, and the more-games button appears once ads are ready.
 * The "MusicEnabled" PlayerPrefs key links the music toggle, the static helpers and later visits
 * to this menu.
 */
using TordeRel;
using TordeRel.GamersNetwork;
using UnityEngine;

[AddComponentMenu("TordeRel/Bridge/GUI/StartMenuButtonHandler")]
public class StartMenuButtonHandler : ButtonHandler
{
	/// <summary>
	/// Shows applicationVersion from the object tagged BridgeConstructorApplication; checked in
	/// AwakeEx.
	/// </summary>
	public tk2dTextMesh versionLabel;
	
	/// <summary>
	/// Opened when the "BcWerbung" child is pressed; when null or empty, Start deactivates that
	/// child and two related ones.
	/// </summary>
	public string promoURL;

	/// <summary>
	/// Its toggled state means music is off; it is hidden in the GameServicesMenu submenu state.
	/// </summary>
	public SpriteButton musicButton;
	
	/// <summary>
	/// Found by child name in Start; null when the child is missing.
	/// </summary>
	SpriteButton achievementButton;
	SpriteButton leaderboardButton;
	SpriteButton moreGamesButton;
	SpriteButton gamersNetworkButton;
	SpriteButton gamersNetworkLogoutButton;
	/// <summary>
	/// Chooses between the three-state submenu handling and the common handling in Start, Update
	/// and the GamersNetworkButton press.
	/// </summary>
	bool useGooglePlusSubmenu = false;

	/// <summary>
	/// UserNotLoggedOn shows the Google Plus sprite; MainMenu switches to the Play Games sprite;
	/// GameServicesMenu shows achievements, leaderboard and sign-out and hides the music button.
	/// </summary>
	enum GooglePlusMenuState
	{
		UserNotLoggedOn,
		MainMenu,
		GameServicesMenu
	}
	GooglePlusMenuState googlePlusMenuState = GooglePlusMenuState.UserNotLoggedOn;
	
	protected override System.Collections.IEnumerable AwakeEx()
	{
		// Validates the inspector references before waiting for base initialization.
		ReferenceChecker.Check<tk2dTextMesh>(gameObject, versionLabel);
		ReferenceChecker.Check<SpriteButton>(gameObject, musicButton);

		yield return InitializationBehaviour.WaitAll(base.AwakeEx());
	}
	
	// Use this for initialization
	void Start()
	{
		BridgeConstructorApplication bridgeConstructorApplication = GameObject.FindGameObjectWithTag("BridgeConstructorApplication").GetComponent<BridgeConstructorApplication>();

		versionLabel.text = bridgeConstructorApplication.applicationVersion;
		versionLabel.Commit();
		
		// find children
		achievementButton = _GetChildButtonWithName("AchievementButton");
		leaderboardButton = _GetChildButtonWithName("LeaderboardButton");
		moreGamesButton = _GetChildButtonWithName("MoreGamesButton");
		gamersNetworkButton = _GetChildButtonWithName("GamersNetworkButton");
		gamersNetworkLogoutButton = _GetChildButtonWithName("SignoutButton");
		
		// disable more games button
		if (moreGamesButton != null)
		{
			// Hidden at first; Update turns it on once the network is reachable and the ad
			// provider has cached more-apps content.
			_EnableButton(moreGamesButton, false);
		}

		if (useGooglePlusSubmenu)
		{
			if (GamersNetwork.Instance.isPlayerAuthenticated)
			{
				_SetGooglePlusMenuState(GooglePlusMenuState.MainMenu);
			}
			else
			{
				_SetGooglePlusMenuState(GooglePlusMenuState.UserNotLoggedOn);
			}
		}
		else
		{
			// The sign-in button shows only while not authenticated; Update reapplies this each
			// frame.
			_EnableButton(gamersNetworkButton, !GamersNetwork.Instance.isPlayerAuthenticated);
			_EnableButton(gamersNetworkLogoutButton, false);
		}
		
		// enable music
		bool musicEnabled = IsMusicEnabled();
		// Sets the volume to 1 or 0 before the track is started, so a disabled setting stays
		// silent.
		_EnableMusic(musicEnabled);
		
		// Handle music
		PlayMusicIfEnabled();

		// Appearing Banner
		if (TordeRelApplication.instance.isDemoVersion && AppearingBanner.DoesInstanceExist())
		{
			// The banner is shown only in demo builds.
			AppearingBanner.Instance.ShowBanner(0.0f, 0.4f, 10.0f, 8.0f);
		}
		
		// A fullscreen ad is shown unless the full version was bought.
		if(!InAppStoreManager.Instance.upgradedToFullVersion)
			TordeRel.AdProvider.AdProvider.ShowFullscreenAd (TordeRel.AdProvider.AdLocation.menu);

		if (string.IsNullOrEmpty(promoURL))
		{
			Debug.Log ("disable cross-promo");
			// All three children are hidden together, so no cross-promo part stays visible with no
			// URL to open.
			GameObject bcWerbungChild = UnityExtensions.FindChildWithName(gameObject, "BcWerbung", true);
			GameObject bcWerbungTextChild = UnityExtensions.FindChildWithName(gameObject, "BcWerbungText", true);
			GameObject bgWerbungChild = UnityExtensions.FindChildWithName(gameObject, "BgWerbung", true);
			if (bcWerbungChild) bcWerbungChild.gameObject.SetActive(false);
			if (bcWerbungTextChild) bcWerbungTextChild.gameObject.SetActive(false);
			if (bgWerbungChild) bgWerbungChild.gameObject.SetActive(false);
		}
	}
	
	void _EnableButton(SpriteButton button, bool enable)
	{
		button.gameObject.SetActive(enable);		
	}

	/// <summary>
	/// Each state sets all five buttons, so the result does not depend on the previous state.
	/// </summary>
	void _SetGooglePlusMenuState(GooglePlusMenuState state)
	{
		Debug.Log ("Set GooglePlus Menu State: " + state);
		googlePlusMenuState = state;
		switch (state)
		{
			case GooglePlusMenuState.UserNotLoggedOn:
				_EnableButton(gamersNetworkButton, true);
				_SetButtonSpriteID(gamersNetworkButton, "button_googleplus");
				_EnableButton(achievementButton, false);
				_EnableButton(leaderboardButton, false);
				_EnableButton(gamersNetworkLogoutButton, false);
				_EnableButton(musicButton, true);
				break;
			case GooglePlusMenuState.MainMenu:
				_EnableButton(gamersNetworkButton, true);
				_SetButtonSpriteID(gamersNetworkButton, "google_play_games");
				_EnableButton(achievementButton, false);
				_EnableButton(leaderboardButton, false);
				_EnableButton(gamersNetworkLogoutButton, false);
				_EnableButton(musicButton, true);
				break;
			case GooglePlusMenuState.GameServicesMenu:
				_EnableButton(gamersNetworkButton, true);
				_SetButtonSpriteID(gamersNetworkButton, "google_play_games");
				_EnableButton(achievementButton, true);
				_EnableButton(leaderboardButton, true);
				_EnableButton(gamersNetworkLogoutButton, true);
				_EnableButton(musicButton, false);
				break;
		}
	}

	/// <summary>
	/// All four visual states get the same sprite, so hover or press does not bring back the old
	/// icon; UpdateSpriteIds applies them.
	/// </summary>
	void _SetButtonSpriteID(SpriteButton button, string id)
	{
		button.GetComponent<tk2dSprite> ().SetSpriteIdByName (id);
		button.down = id;
		button.up = id;
		button.disabled = id;
		button.over = id;
		button.UpdateSpriteIds();
	}

	/// <summary>
	/// Turns the global volume to zero as well as disabling music, then syncs the button's toggle.
	/// </summary>
	void _EnableMusic(bool musicEnabled)
	{
		AudioController.EnableMusic(musicEnabled);
		AudioController.SetGlobalVolume(musicEnabled ? 1.0f : 0.0f);			
		_UpdateMusicButton();
	}
	
	/// <summary>
	/// Logs a warning and returns null when no child has that name.
	/// </summary>
	SpriteButton _GetChildButtonWithName(string name)
	{
		GameObject gameObject = UnityExtensions.FindChildWithName(this.gameObject, name, true);
		if (gameObject)
		{
			return gameObject.GetComponent<SpriteButton>();
		}
		else
		{
			Debug.LogWarning("Child button not found: " + name);
			return null;
		}
	}
		
	// proccesses a button, if it has been clicked
	public override void OnButtonPressed(Button button)
	{
		string buttonName = button.name;
		switch (buttonName)
		{
		case "BcWerbung":
			Flurry.LogEvent ("CrossPromoButton");
			Application.OpenURL(promoURL);
			break;
		case "ExitButton":
			ScreenController.Instance.LoadSceneWithLoadingScene("MenuLoadingScreen", "ExitConfirmation");
			break;
		case "CreditsButton":
			FlurryHelper.LogButtonPressed("Credits");
			ScreenController.Instance.LoadSceneWithLoadingScene("MenuLoadingScreen", "Credits");
			break;
		case "PlayButton":
			FlurryHelper.LogButtonPressed("PlayGame");
			ScreenController.Instance.LoadSceneWithLoadingScene("MenuLoadingScreen", "Overview");
			break;
		case "RestartGameButton":
			FlurryHelper.LogButtonPressed("RestartGame");
			ScreenController.Instance.LoadSceneWithLoadingScene("MenuLoadingScreen", "RestartConfirmation");
			break;
		case "MusicButton":
			FlurryHelper.LogButtonPressed("ToggleMusic");
			// Toggles from AudioController's current state, then saves it so IsMusicEnabled and
			// the next Start agree.
			bool musicEnabled = !AudioController.IsMusicEnabled();
			_EnableMusic(musicEnabled);
			PlayerPrefs.SetInt("MusicEnabled", musicEnabled ? 1 : 0);
			PlayMusicIfEnabled();
			_UpdateMusicButton();
			break;
		case "MoreGamesButton":
			FlurryHelper.LogButtonPressed("MoreGames");
			TordeRel.AdProvider.AdProvider.ShowMoreApps();
			break;
		case "AchievementButton":
			FlurryHelper.LogButtonPressed("ShowAchievements");
			GamersNetwork.ShowAchievements();
			break;
		case "LeaderboardButton":
			FlurryHelper.LogButtonPressed("ShowLeaderboards");
			GamersNetwork.ShowLeaderboard(null);
			break;
		case "GamersNetworkButton":			
			// In submenu mode, a press while logged in only switches between MainMenu and
			// GameServicesMenu; only UserNotLoggedOn falls through to sign-in.
			if (useGooglePlusSubmenu)
			{
				if (googlePlusMenuState == GooglePlusMenuState.MainMenu)
				{
					_SetGooglePlusMenuState(GooglePlusMenuState.GameServicesMenu);
					break;
				}
				if (googlePlusMenuState == GooglePlusMenuState.GameServicesMenu)
				{
					_SetGooglePlusMenuState(GooglePlusMenuState.MainMenu);
					break;
				}
			}
			GamersNetworkInstantiation.Instance.OnGamersNetworkButtonClicked();
			
			GamersNetwork.Initialize();
			button.GetComponent<GamersNetworkButton>().OnButtonClicked();
			break;
		case "SignoutButton":
			GamersNetwork.Logout();
			_SetGooglePlusMenuState(GooglePlusMenuState.UserNotLoggedOn);
			break;
		case "UpgradeButton":
			// Stores the current scene name so the demo splash screen can return to it.
			DemoSplashScreenButtonHandler.returnToScene = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
			ScreenController.Instance.LoadSceneWithLoadingScene("LevelLoadingScreen", "DemoSplashScreen");
			break;
		default:
			Debug.LogError(name + ":ButtonHandler: Unhandled button press '" + button.name + "'");
			break;
		}
	}
	

	
	/// <summary>
	/// Default 1 means music is on for a fresh install; any positive stored value counts as on.
	/// </summary>
	public static bool IsMusicEnabled()
	{
		return PlayerPrefs.GetInt("MusicEnabled", 1) > 0;
	}
	
	public static void PlayMusicIfEnabled()
	{
		if (IsMusicEnabled())
		{
			// Skips an already playing track, so coming back to the menu does not restart the
			// music.
			if (!AudioController.IsPlaying("Menu_Music"))
			{												
				AudioController.PlayMusic("Menu_Music");
			}
		}
	}

	void Update()
	{
		if (useGooglePlusSubmenu)
		{
			_UpdateGamersNetworkButtonsGooglePlus();
		}
		else
		{
			_UpdateGamersNetworkButtonsCommon();
		}

		// This only ever shows the button; nothing here hides it again.
		if ((moreGamesButton != null)
		    && (moreGamesButton.gameObject.activeInHierarchy == false)
		    && Application.internetReachability != NetworkReachability.NotReachable
		    && TordeRel.AdProvider.AdProvider.isInitialized
		    && TordeRel.AdProvider.AdProvider.HasCachedMoreApps())
		{
			moreGamesButton.gameObject.SetActive(true);			
		}
	}
	
	void _UpdateGamersNetworkButtonsGooglePlus()
	{
		// Only moves from UserNotLoggedOn to MainMenu; going back happens through SignoutButton.
		if (GamersNetwork.Instance.isPlayerAuthenticated && googlePlusMenuState == GooglePlusMenuState.UserNotLoggedOn)
		{
			_SetGooglePlusMenuState(GooglePlusMenuState.MainMenu);
		}
	}
	
	void _UpdateGamersNetworkButtonsCommon()
	{
		bool isPlayerAuthenticated = GamersNetwork.Instance.isPlayerAuthenticated;
		bool isPlayerNotAuthenticated = !GamersNetwork.Instance.isPlayerAuthenticated;

		// On standalone platforms the sign-in button stays hidden whatever the login state.
		if (PlatformHelper.IsStandalonePlatform())
		{
			isPlayerNotAuthenticated = false;
		}

		if (gamersNetworkButton != null)
		{
			_EnableButton(gamersNetworkButton, isPlayerNotAuthenticated);
		}

		// Example: authenticated, but showLeaderbordsAndAchievements is false: achievements and
		// leaderboard are both hidden.
		if (isPlayerAuthenticated && !GamersNetwork.Instance.GetSupportedFeatures().showLeaderbordsAndAchievements)
		{
			isPlayerAuthenticated = false;
		}

		if (achievementButton)
		{
			achievementButton.gameObject.SetActive(isPlayerAuthenticated);
		}		
		
		if (leaderboardButton)
		{
			leaderboardButton.gameObject.SetActive(isPlayerAuthenticated);
		}
	}
	
	void _UpdateMusicButton()
	{		
		// Toggled on stands for music off.
		musicButton.SetToggledOn(!AudioController.IsMusicEnabled());
	}

	public override void OnButtonEntered(Button button)
	{
	}
	
	public override void OnButtonExited(Button button)
	{
	}
	
}
