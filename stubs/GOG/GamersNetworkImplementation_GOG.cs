// Stand-in for the GOG sign-in service, which these machines cannot reach: the player never signs
// in, no achievement is known and nothing is shown.
using System;
using UnityEngine;

namespace TordeRel.GamersNetwork
{
	public class GamersNetworkImplementation_GOG : MonoBehaviour, IGamersNetworkImplementation
	{
		public bool isPlayerAuthenticated { get { return false; } }

		public void Authenticate(Action onSuccess, Action<string> onFailure)
		{
			onFailure("GOG: the sign-in service cannot be reached");
		}

		public void Logout() { }

		public Achievement GetAchievement(string achievementID) { return null; }

		public void ReportAchievement(string achievementID, float percent) { }

		public void ReportLeaderboardScore(string leaderboardID, long score) { }

		public void ShowAchievements() { }

		public void ShowLeaderboard(string leaderboardID) { }

		public GamersNetworkFeatures GetSupportedFeatures() { return new GamersNetworkFeatures(); }
	}
}
