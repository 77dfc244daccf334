using TordeRel;
using UnityEngine;

[AddComponentMenu("TordeRel/Bridge/GUI/Screens/URLLabel")]
public class URLLabel : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{		
		tk2dTextMesh tm = GetComponent<tk2dTextMesh>();
		string url = GetURLWithoutProtocol();
		// With no URL the label, its parent's renderer and the button are disabled; the parent
		// must carry a Renderer and a SpriteButton.
		if (url == null || url.Length == 0)
		{
			GetComponent<Renderer>().enabled = false;
			Transform buttonRoot = transform.parent;
			buttonRoot.GetComponent<Renderer>().enabled = false;
			buttonRoot.GetComponent<SpriteButton>().enabled = false;
		}
		else
		{
			tm.text = url;
			tm.Commit();
		}
	}
	
	public static string GetURLWithoutProtocol()
	{
		return BridgeConstructorApplication.Instance.webURL;
	}

	public static string GetURL()
	{
		string url = GetURLWithoutProtocol();
		if (string.IsNullOrEmpty(url))
		{
			return url;
		}
		
		// Adds the scheme only to non-empty values; null or empty comes back unchanged.
		return "http://" + url;
	}

	public static string GetShopURL_FullVersion()
	{
		return BridgeConstructorApplication.Instance.shopURLFullVersion_currentOS;
	}
}
