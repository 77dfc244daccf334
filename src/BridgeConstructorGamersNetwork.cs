/*
 * Gives the gamers network one implementation, taken from a component on the same game object. The
 * debug implementation is used in the editor or when useDebugImplementation is set, unless
 * disableDebugImplementation is set; otherwise the GOG implementation is used. It returns NoError
 * when that component is found, and logs an error and returns GenericError when it is not.
 */
using UnityEngine;
using TordeRel.GamersNetwork;


public class BridgeConstructorGamersNetwork : GamersNetwork
{
	public enum AndroidGamersNetworkImplementation
	{
		GooglePlayGameServices = 0,
		AmazonGameCircle = 1,
	}


	public AndroidGamersNetworkImplementation androidImplementation;

	protected override GamersNetworkError _AddImplementations ()
	{
		IGamersNetworkImplementation implementation = null;

		if((useDebugImplementation || Application.isEditor) && !disableDebugImplementation)
		{
			implementation = GetComponent<GamersNetworkImplementation_Debug> ();
		}
		else
		{
			implementation = GetComponent<GamersNetworkImplementation_GOG> ();
		}
		
		if (implementation != null)
		{
			AddImplementation(implementation);

			return GamersNetworkError.NoError;
		}
		else
		{
			Debug.LogError("Implementation not found on game object!");
		}

		return GamersNetworkError.GenericError;
	}
}
