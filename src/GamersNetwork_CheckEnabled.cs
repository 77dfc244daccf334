/*
 * Only logs an error, with this component as context, on wake.
 */
using UnityEngine;
using TordeRel;
public class GamersNetwork_CheckEnabled : MonoBehaviour 
{
	void Awake () 
	{
		Debug.LogError("THis Script does nothing!", this);
	}
}
