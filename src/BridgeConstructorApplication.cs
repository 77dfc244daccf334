/*
 * Runs the application's startup as an overridden startup sequence. After the base step it sets
 * frame pacing, logs a Flurry event for a non-genuine app, copies the Pushwoosh settings across,
 * and hooks both in-app store product-info events before loading the first scene. The first scene
 * loads only when started from the entry scene. Before loading it waits for shader loading and,
 * for upgradeable demo or trial builds with an active store, polls a flag that either store event
 * sets.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.SceneManagement;

using TordeRel;

using TordeRel.InAppStore;

public class BridgeConstructorApplication : TordeRelApplication
{
	public bool	 			showRateMeDialog = true;
	public bool 			showCheatButtons = true;
	public bool 			giveIngameCreditsForTesting = true;
	public string			firstScene;
	public bool 			combineStaticMeshesAtRuntime = true;
	public bool				useSteam = true;
	
	public string shopURL;
	public string shopURLFullVersion;
	public string shopURL_Android;
	public string shopURLFullVersion_Android;
	public string shopURL_PcMac;
	public string shopURLFullVersion_PcMac;
	public string shopURL_WP8;
	public string shopURLFullVersion_WP8;
	public string shopURL_Metro;
	public string shopURLFullVersion_Metro;
	
	public string webURL;
	public string privacyPolicyURL;
	
	public bool	isStressButtonAvailable;
	public bool pushwooshEnabled;
	public string			pushwooshAppCode = "";
	public string			pushwooshGcmProjectNumber = "";


	// For debugging only
	public bool simulateTrialVersionInEditor;
	
	private bool _isTrial;
	private bool _isPlaygroundMode = true;
	
	
	public bool IsPlaygroundMode()
	{
		return _isPlaygroundMode;
	}
	
	public bool 							isTrialVersion										{ get { return _isTrial; } }
	public bool 							isDemoOrTrialVersion								{ get { return isDemoVersion || isTrialVersion; } }
	
	public bool								isUpgradeabeToFullVersion;
	
	/// <summary>
	/// Both current-OS getters return the PcMac entries on every platform.
	/// </summary>
	public string							shopURL_currentOS									{ get { return shopURL_PcMac; } }
	public string							shopURLFullVersion_currentOS						{ get { return shopURLFullVersion_PcMac; } }
	
	
	/// <summary>
	/// Explicit cast of the shared base instance; it throws InvalidCastException if that instance
	/// is a different TordeRelApplication subclass.
	/// </summary>
	public new static BridgeConstructorApplication	Instance													{ get { return (BridgeConstructorApplication) TordeRelApplication.instance; } }
	
	protected override IEnumerable AwakeEx()
	{
		Debug.Log("[BridgeConstructorApplication] Starting Application " + Application.productName + " " + applicationVersion);

		yield return base.AwakeEx();



		_UpdateTrialLicenseInformation();


		QualitySettings.maxQueuedFrames		= 0;
		// Matches the display refresh rate, kept within 50 to 100: 144 Hz gives 100, 60 Hz gives
		// 60, 30 Hz gives 50.
		Application.targetFrameRate			= Mathf.Clamp(Screen.currentResolution.refreshRate, 50, 100);
		
		
		if (!isGenuineApp)
		{
			Flurry.LogEvent("AppNotGenuine");
		}
		
		
		Pushwoosh.disabled		= !pushwooshEnabled;
		Pushwoosh.APP_CODE 		= pushwooshAppCode;
		Pushwoosh.GCM_PROJECT_NUMBER 		= pushwooshGcmProjectNumber;

		// Failure and success both set the same flag, so WaitForDependencies stops waiting
		// whichever way product info ends.
		InAppStore.OnProductInfoObtain_Failure += x => OnInAppStoreInitialized(false);
		InAppStore.OnProductInfoObtain_Success += () => OnInAppStoreInitialized(true);
		
		yield return LoadFirstScene();
	}

	/// <summary>
	/// Set by either store event and polled by WaitForDependencies; nothing resets it.
	/// </summary>
	private bool inAppStoreFinishedInitialisation;

	private void OnInAppStoreInitialized(bool success)
	{
		inAppStoreFinishedInitialisation = true;
	}

	private void OnPrivacyPolicyClicked()
	{
		// A null or empty URL opens nothing.
		if (!String.IsNullOrEmpty(privacyPolicyURL))
		{
			Application.OpenURL(privacyPolicyURL);
		}
	}


	void Start()
	{
		_LogApplicationInfoToFlurry();
	}



	
	
	protected override void OnDestroyEx()
	{
		base.OnDestroyEx();
	}
	
	
	private void _UpdateTrialLicenseInformation()
	{
	}

	
	private void _LogApplicationInfoToFlurry()
	{
		Debug.Log("Device: " + SystemInfo.deviceModel + "\nOS:     " + SystemInfo.operatingSystem);
		Debug.Log("BC Playground Application Version: " + applicationVersion + 
			(isDemoVersion ? " FREE" : " FULL"));
		
		// Console logging happens everywhere, but editor sessions send no AppInfo event.
		if (!Application.isEditor)
		{
			var flurryDict = new Dictionary<string, string>();
			flurryDict.Add("version",			applicationVersion);
			flurryDict.Add("language", 			Localizer.Instance.currentLanguage);
			flurryDict.Add("systemLanguage", 	Application.systemLanguage.ToString());
			Flurry.LogEvent ("AppInfo", flurryDict);
		}
	}

	
	protected IEnumerable LoadFirstScene()
	{
		// Outside the entry scene the sequence ends without loading firstScene.
		if (EntryScene.IsRunningFromEntryScene())
		{
			if (isDebugLoggingStatus)
			{
				Debug.Log("Loading first scene '" + firstScene + "'");
			}

			yield return StartCoroutine(WaitForDependencies());
		}
	}


	IEnumerable WaitForDependencies()
	{
		// Expects a ShaderReferences object in the scene; if there is none, refs is null and the
		// next line throws.
		var refs = FindObjectOfType(typeof(ShaderReferences)) as ShaderReferences;

		yield return refs.LoadShaders();

		// Only upgradeable demo or trial builds with an existing, enabled store singleton wait
		// here; all others load at once.
		if (isDemoOrTrialVersion && isUpgradeabeToFullVersion && SingletonInitializationBehaviour<InAppStore>.DoesSingletonInstanceExist() && !InAppStore.instance.disabled)
		{
			// Polls every 0.1 s of real time, so a zero timeScale does not stall it; there is no
			// timeout.
			while (!inAppStoreFinishedInitialisation)
			{
				yield return new WaitForSecondsRealtime(0.1f);
			}
		}
		
		// firstScene must name a scene included in the build settings.
		SceneManager.LoadScene(firstScene);
	}


	protected override void PreOnApplicationQuit()
	{
	}
	
	protected override void PostOnApplicationQuit()
	{
	}
	
	protected override void PreOnApplicationPause()
	{
	}
	
	protected override void PostOnApplicationPause()
	{
	}
}
