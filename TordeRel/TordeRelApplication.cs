using System.Collections;
using UnityEngine;

namespace TordeRel
{
	/// <summary>
	/// The application singleton: it lives across scene loads and saves the player's preferences
	/// when the application quits or pauses, between the Pre and Post hooks.
	/// </summary>
	public abstract class TordeRelApplication : SingletonInitializationBehaviour<TordeRelApplication>
	{
		public bool isDemoVersion;
		public string applicationVersion;
		public bool isDebugLoggingStatus;

		public bool isGenuineApp
		{
			get { return Application.genuine; }
		}

		public static TordeRelApplication Instance
		{
			get { return instance; }
		}

		protected override IEnumerable AwakeEx()
		{
			DontDestroyOnLoad(gameObject);
			yield return base.AwakeEx();
		}

		protected void OnApplicationQuit()
		{
			PreOnApplicationQuit();
			PlayerPrefs.Save();
			PostOnApplicationQuit();
		}

		protected void OnApplicationPause(bool pauseStatus)
		{
			PreOnApplicationPause();
			if (pauseStatus)
				PlayerPrefs.Save();
			PostOnApplicationPause();
		}

		protected abstract void PreOnApplicationQuit();

		protected abstract void PostOnApplicationQuit();

		protected abstract void PreOnApplicationPause();

		protected abstract void PostOnApplicationPause();
	}
}
