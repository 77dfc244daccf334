using System.Collections.Generic;
using UnityEngine;

namespace TordeRel
{
	public static class UnityExtensions
	{
		/// <summary>
		/// The first child of that name, searched depth first, active or not; null when absent.
		/// </summary>
		public static GameObject FindChildWithName(GameObject parent, string name, bool recursive)
		{
			foreach (Transform child in parent.transform)
			{
				if (child.name == name)
					return child.gameObject;
				if (recursive)
				{
					var found = FindChildWithName(child.gameObject, name, true);
					if (found != null)
						return found;
				}
			}
			return null;
		}
	}

	public static class ReferenceChecker
	{
		/// <summary>
		/// Logs an error naming the owner when the inspector reference is missing.
		/// </summary>
		public static bool Check<T>(GameObject owner, T reference) where T : Object
		{
			if (reference != null)
				return true;
			Debug.LogError(owner.name + ": reference of type " + typeof(T).Name + " is missing", owner);
			return false;
		}
	}

	public static class PlatformHelper
	{
		public static bool IsStandalonePlatform()
		{
#if UNITY_STANDALONE
			return true;
#else
			return false;
#endif
		}
	}

	public static class FlurryHelper
	{
		public static void LogButtonPressed(string buttonName)
		{
			Flurry.LogEvent("ButtonPressed", new Dictionary<string, string> { { "button", buttonName } });
		}
	}
}
