using UnityEngine;

/// <summary>
/// Marks the entry scene, the one the game starts from.
/// </summary>
public class EntryScene : MonoBehaviour
{
	public static bool IsRunningFromEntryScene()
	{
		return FindObjectOfType(typeof(EntryScene)) != null;
	}
}
