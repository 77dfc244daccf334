// Stand-in for the audio plug-in: it holds the state a sound device would hold and plays no
// sound.
using UnityEngine;

public static class AudioController
{
	static bool musicEnabled = true;
	static string playingMusic;

	public static void EnableMusic(bool enable)
	{
		musicEnabled = enable;
		if (!enable)
			playingMusic = null;
	}

	public static bool IsMusicEnabled() { return musicEnabled; }

	public static void SetGlobalVolume(float volume) { }

	public static void PlayMusic(string audioID)
	{
		if (musicEnabled)
			playingMusic = audioID;
	}

	public static bool IsPlaying(string audioID) { return playingMusic == audioID; }
}
