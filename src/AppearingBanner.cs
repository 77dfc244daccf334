using System.Collections;
using TordeRel;
using UnityEngine;

/// <summary>
/// A banner that appears after a delay, fades in, stays, then fades out.
/// </summary>
public class AppearingBanner : SingletonMonoBehaviour<AppearingBanner>
{
	public bool isShowing { get; private set; }

	public void ShowBanner(float delay, float fadeInTime, float showTime, float fadeOutTime)
	{
		StartCoroutine(_ShowBanner(delay, fadeInTime, showTime, fadeOutTime));
	}

	IEnumerator _ShowBanner(float delay, float fadeInTime, float showTime, float fadeOutTime)
	{
		yield return new WaitForSecondsRealtime(delay);
		isShowing = true;
		yield return new WaitForSecondsRealtime(fadeInTime + showTime + fadeOutTime);
		isShowing = false;
	}
}
