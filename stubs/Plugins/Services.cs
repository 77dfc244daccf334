// Stand-ins for outside services that these machines cannot reach: the analytics service (Flurry)
// prints its events, the push service (Pushwoosh) keeps its settings, the ad service (AdProvider)
// is never initialized and shows nothing, the gesture recognizer's gesture type
// (PointCloudGesture) is a plain class, and the iCloud plug-in's container (iCloudContainer) is a
// folder on this machine.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class Flurry
{
	public static void LogEvent(string eventName, Dictionary<string, string> parameters = null, bool isTimed = false)
	{
		string text = parameters == null ? "" : " {" + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value)) + "}";
		System.Console.WriteLine("Flurry: " + eventName + text);
	}
}

public static class Pushwoosh
{
	public static bool disabled;
	public static string APP_CODE;
	public static string GCM_PROJECT_NUMBER;
}

/// <summary>
/// A recognized gesture, which a recognizer hands to OnCustomGesture with SendMessage.
/// </summary>
public class PointCloudGesture
{
}

namespace TordeRel.AdProvider
{
	public enum AdLocation { menu }

	public static class AdProvider
	{
		public static bool isInitialized { get { return false; } }

		public static bool HasCachedMoreApps() { return false; }

		public static void ShowFullscreenAd(AdLocation location)
		{
			Debug.Log("AdProvider: not initialized, no fullscreen ad at " + location);
		}

		public static void ShowMoreApps()
		{
			Debug.Log("AdProvider: not initialized, no more apps");
		}
	}
}

/// <summary>
/// Hands over the cloud container: the folder named by the ICLOUD_CONTAINER setting (an
/// environment variable, or set here by the host). No setting, no cloud.
/// </summary>
public static class iCloudContainer
{
	public static string path = System.Environment.GetEnvironmentVariable("ICLOUD_CONTAINER");

	public static bool IsAvailable()
	{
		return !string.IsNullOrEmpty(path) && System.IO.Directory.Exists(path);
	}
}
