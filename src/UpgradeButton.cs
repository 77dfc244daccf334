using UnityEngine;


public class UpgradeButton : MonoBehaviour 
{
	// Use this for initialization
	void Start ()
    {
        if (!BridgeConstructorApplication.Instance.isUpgradeabeToFullVersion)
        {
			// Removed for good when no upgrade is offered, so Update never runs in that case.
			Destroy (gameObject);
        }
	}
	
	// Update is called once per frame
	void Update ()
    {
        if (!BridgeConstructorApplication.Instance.isDemoVersion)
        {
            // Hidden as soon as the app is no longer a demo, such as after an upgrade during play.
            this.gameObject.SetActive (false);
        }
	}
}
