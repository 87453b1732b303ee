using UnityEngine;

/// <summary>
/// Times the first-time intro: introDuration holds how long it ran (seconds), so the load time
/// that StatManager tracks leaves it out. It is 0 when no intro played.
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
		}
		else if (_startTime >= 0f)
		{
			introDuration = Time.time - _startTime;
			_startTime = -1f;
		}
	}
}
