using System.Collections;
using UnityEngine;

/// <summary>
/// Plays the first-time intro when SVBootstrap starts it and reports its end, so that the bootstrap
/// goes on; introDuration holds how long it ran (seconds), so the load time that StatManager
/// tracks leaves it out. It is 0 when no intro played. The intro's animation is art that is not
/// shipped, so it ends on the next frame.
/// </summary>
public class FirstTimeIntroSequence : MonoBehaviour
{
	public static float introDuration;

	private float _startTime = -1f;

	private void Awake()
	{
		SVEngineNotifications.FirstTimeIntroViewed += OnFirstTimeIntroViewed;
	}

	private void OnDestroy()
	{
		SVEngineNotifications.FirstTimeIntroViewed -= OnFirstTimeIntroViewed;
	}

	private void OnFirstTimeIntroViewed(bool isStart)
	{
		if (isStart)
		{
			_startTime = Time.time;
			StartCoroutine(PlayIntro());
		}
		else if (_startTime >= 0f)
		{
			introDuration = Time.time - _startTime;
			_startTime = -1f;
		}
	}

	private IEnumerator PlayIntro()
	{
		yield return null;
		SVEngineNotifications.RaiseFirstTimeIntro(false);
	}
}
