using TordeRel;
using UnityEngine;

/// <summary>
/// Runs a level; only the achievement popup is part of these scripts.
/// </summary>
public class LevelController : SingletonMonoBehaviour<LevelController>
{
	public void ShowAchievementPopup(BridgeAchievement achievement)
	{
		Debug.Log("Achievement popup: " + achievement.achievementID);
	}
}
