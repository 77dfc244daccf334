/*
 * Initializes the gamers network during Awake. It then tracks authentication events while enabled
 * and stores the outcome in the PlayerPrefs key "CallGamersNetworkInitialisationOnStartup". A
 * successful authentication stores Activated. A logout, a failed authentication or a call to
 * OnGamersNetworkButtonClicked stores Deactivated.
 */
using UnityEngine;

using TordeRel;
using TordeRel.GamersNetwork;

public class GamersNetworkInstantiation :  SingletonMonoBehaviour<GamersNetworkInstantiation>
{
	public bool initAtFirstStart = false;
	
	override protected void Awake()
	{
		base.Awake();

		GamersNetwork.Initialize();
	}

	
	/// <summary>
	/// Unity calls OnEnable after Awake on the same object, so Initialize has already run by the
	/// time the instance check here is made.
	/// </summary>
	public void OnEnable()
	{
		if(GamersNetwork.DoesInstanceExist())
		{
			GamersNetwork.Instance.OnPlayerAuthenticated += _OnPlayerLoggedIn;
			GamersNetwork.Instance.OnPlayerLoggedOut += _OnPlayerLoggedOut;
			GamersNetwork.Instance.OnPlayerAuthenticationFailed += _OnAuthenticationFailed;
		}
	}
	
	/// <summary>
	/// The handlers are removed only when the instance still exists, which mirrors the check in
	/// OnEnable.
	/// </summary>
	public void OnDisable()
	{
		if(GamersNetwork.DoesInstanceExist())
		{
			GamersNetwork.Instance.OnPlayerAuthenticated -= _OnPlayerLoggedIn;
			GamersNetwork.Instance.OnPlayerLoggedOut -= _OnPlayerLoggedOut;
			GamersNetwork.Instance.OnPlayerAuthenticationFailed -= _OnAuthenticationFailed;
		}
	}

	
	
	void _OnPlayerLoggedOut()
	{
		PlayerPrefs.SetInt("CallGamersNetworkInitialisationOnStartup", (int)CallGamersNetworkInitialisationOnStartup.Deactivated);
	}
	
	void _OnPlayerLoggedIn()
	{
		PlayerPrefs.SetInt("CallGamersNetworkInitialisationOnStartup", (int)CallGamersNetworkInitialisationOnStartup.Activated);
	}
	
	void _OnAuthenticationFailed(string error)
	{		
		PlayerPrefs.SetInt("CallGamersNetworkInitialisationOnStartup", (int)CallGamersNetworkInitialisationOnStartup.Deactivated);
	}
	
	/// <summary>
	/// Stores the same Deactivated value as a logout.
	/// </summary>
	public void OnGamersNetworkButtonClicked()
	{
		PlayerPrefs.SetInt("CallGamersNetworkInitialisationOnStartup", (int)CallGamersNetworkInitialisationOnStartup.Deactivated);
	}
}
