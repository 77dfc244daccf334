/*
 * Simulates a gamers network with no server: Authenticate reports success before it returns, and
 * achievement progress and leaderboard bests are read back from the same PlayerPrefs keys they
 * were written to, a fixed prefix plus the ID. IDs that are not in achievementIDs are ignored when
 * reported and give null when looked up, so only listed achievements are ever stored.
 */
using System;
using System.Linq;
using UnityEngine;

namespace TordeRel.GamersNetwork
{
	/// <summary>
	/// A local network for development: the player signs in at once, the achievements listed here
	/// are known, and percents and best scores are kept in PlayerPrefs.
	/// </summary>
	public class GamersNetworkImplementation_Debug : MonoBehaviour, IGamersNetworkImplementation
	{
		public string[] achievementIDs;

		public bool isPlayerAuthenticated { get; private set; }

		public void Authenticate(Action onSuccess, Action<string> onFailure)
		{
			isPlayerAuthenticated = true;
			onSuccess();
		}

		public void Logout()
		{
			isPlayerAuthenticated = false;
		}

		public Achievement GetAchievement(string achievementID)
		{
			if (!achievementIDs.Contains(achievementID))
				return null;
			return new Achievement { percent = PlayerPrefs.GetFloat("DebugAchievement_" + achievementID) };
		}

		public void ReportAchievement(string achievementID, float percent)
		{
			if (achievementIDs.Contains(achievementID))
				PlayerPrefs.SetFloat("DebugAchievement_" + achievementID, percent);
		}

		public void ReportLeaderboardScore(string leaderboardID, long score)
		{
			string key = "DebugLeaderboard_" + leaderboardID;
			// Best scores are kept as strings and parsed back for the comparison, so only a higher
			// score replaces the stored one: with 120 stored, reporting 90 or 120 leaves it, and
			// reporting 150 stores 150.
			if (!PlayerPrefs.HasKey(key) || long.Parse(PlayerPrefs.GetString(key)) < score)
				PlayerPrefs.SetString(key, score.ToString());
		}

		public void ShowAchievements()
		{
			foreach (var id in achievementIDs)
				Debug.Log("Achievement " + id + ": " + GetAchievement(id).percent + "%");
		}

		public void ShowLeaderboard(string leaderboardID)
		{
			Debug.Log("Leaderboard " + leaderboardID + ": best " + PlayerPrefs.GetString("DebugLeaderboard_" + leaderboardID, "none"));
		}

		public GamersNetworkFeatures GetSupportedFeatures()
		{
			return new GamersNetworkFeatures { showLeaderbordsAndAchievements = true };
		}
	}
}
