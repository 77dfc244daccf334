using System;
using System.Collections.Generic;
using UnityEngine;

namespace TordeRel.GamersNetwork
{
	public enum GamersNetworkError
	{
		NoError,
		GenericError
	}

	/// <summary>
	/// Whether the player signs in at start-up, kept in the PlayerPrefs key of the same name; a
	/// missing key reads as Activated.
	/// </summary>
	public enum CallGamersNetworkInitialisationOnStartup
	{
		Activated,
		Deactivated
	}

	public class Achievement
	{
		public float percent;
	}

	public class GamersNetworkFeatures
	{
		public bool showLeaderbordsAndAchievements;
	}

	public interface IMemberName
	{
		string MemberName { get; set; }
	}

	/// <summary>
	/// A sign-in service with achievements and leaderboards.
	/// </summary>
	public interface IGamersNetworkImplementation
	{
		bool isPlayerAuthenticated { get; }

		/// <summary>
		/// Signs the player in, then calls one of the two callbacks.
		/// </summary>
		void Authenticate(Action onSuccess, Action<string> onFailure);

		void Logout();

		Achievement GetAchievement(string achievementID);

		void ReportAchievement(string achievementID, float percent);

		void ReportLeaderboardScore(string leaderboardID, long score);

		void ShowAchievements();

		void ShowLeaderboard(string leaderboardID);

		GamersNetworkFeatures GetSupportedFeatures();
	}

	/// <summary>
	/// The game's gate to its sign-in services, which a subclass adds in _AddImplementations.
	/// </summary>
	public abstract class GamersNetwork : SingletonMonoBehaviour<GamersNetwork>
	{
		public const string startupKey = "CallGamersNetworkInitialisationOnStartup";

		public bool useDebugImplementation;
		public bool disableDebugImplementation;

		public event Action OnPlayerAuthenticated;
		public event Action OnPlayerLoggedOut;
		public event Action<string> OnPlayerAuthenticationFailed;

		private readonly List<IGamersNetworkImplementation> _implementations = new List<IGamersNetworkImplementation>();

		public bool isPlayerAuthenticated
		{
			get { return _implementations.Exists(x => x.isPlayerAuthenticated); }
		}

		protected override void Awake()
		{
			base.Awake();
			_AddImplementations();
		}

		protected abstract GamersNetworkError _AddImplementations();

		protected void AddImplementation(IGamersNetworkImplementation implementation)
		{
			_implementations.Add(implementation);
		}

		public GamersNetworkFeatures GetSupportedFeatures()
		{
			var features = new GamersNetworkFeatures();
			foreach (var implementation in _implementations)
				features.showLeaderbordsAndAchievements |= implementation.GetSupportedFeatures().showLeaderbordsAndAchievements;
			return features;
		}

		/// <summary>
		/// Signs in at start-up unless the player turned it off.
		/// </summary>
		public static void Initialize()
		{
			if (DoesInstanceExist() && (CallGamersNetworkInitialisationOnStartup) PlayerPrefs.GetInt(startupKey) == CallGamersNetworkInitialisationOnStartup.Activated)
				Instance.Authenticate();
		}

		/// <summary>
		/// Signs in whatever the start-up setting says.
		/// </summary>
		public void Authenticate()
		{
			foreach (var implementation in _implementations)
				if (!implementation.isPlayerAuthenticated)
					implementation.Authenticate(_OnAuthenticated, _OnAuthenticationFailed);
		}

		private void _OnAuthenticated()
		{
			Debug.Log("GamersNetwork: player signed in");
			if (OnPlayerAuthenticated != null)
				OnPlayerAuthenticated();
		}

		private void _OnAuthenticationFailed(string error)
		{
			Debug.Log("GamersNetwork: sign-in failed: " + error);
			if (OnPlayerAuthenticationFailed != null)
				OnPlayerAuthenticationFailed(error);
		}

		public static void Logout()
		{
			if (!DoesInstanceExist())
				return;
			_ForEachImplementation(x => x.Logout());
			if (Instance.OnPlayerLoggedOut != null)
				Instance.OnPlayerLoggedOut();
		}

		/// <summary>
		/// Null for an ID that no service knows.
		/// </summary>
		public static Achievement GetAchievement(string achievementID)
		{
			if (!DoesInstanceExist())
				return null;
			foreach (var implementation in Instance._implementations)
			{
				var achievement = implementation.GetAchievement(achievementID);
				if (achievement != null)
					return achievement;
			}
			return null;
		}

		public static void ReportAchievement(string achievementID, float percent)
		{
			_ForEachImplementation(x => x.ReportAchievement(achievementID, percent));
		}

		public static void ReportLeaderboardScore(string leaderboardID, long score)
		{
			_ForEachImplementation(x => x.ReportLeaderboardScore(leaderboardID, score));
		}

		public static void ShowAchievements()
		{
			_ForEachImplementation(x => x.ShowAchievements());
		}

		public static void ShowLeaderboard(string leaderboardID)
		{
			_ForEachImplementation(x => x.ShowLeaderboard(leaderboardID));
		}

		private static void _ForEachImplementation(Action<IGamersNetworkImplementation> action)
		{
			if (DoesInstanceExist())
				Instance._implementations.ForEach(action);
		}
	}

	/// <summary>
	/// Signs in whatever the start-up setting says.
	/// </summary>
	public class GamersNetworkButton : MonoBehaviour
	{
		public void OnButtonClicked()
		{
			if (GamersNetwork.DoesInstanceExist())
				GamersNetwork.Instance.Authenticate();
		}
	}
}
