using UnityEngine;

/// <summary>
/// Plays one of its animations, picked at random, on an AnimationPlayer every few seconds.
/// </summary>
public class AnimationRandomizer : MonoBehaviour
{
	public string[] animationNames = new string[0];
	public float minInterval = 3f;
	public float maxInterval = 8f;

	private AnimationPlayer _player;
	private float _nextPlayTime;

	public void Setup(AnimationPlayer player)
	{
		_player = player;
		_nextPlayTime = Time.time + Random.Range(minInterval, maxInterval);
	}

	private void Update()
	{
		if (_player == null || animationNames.Length == 0 || Time.time < _nextPlayTime)
		{
			return;
		}
		_player.CrossFade(animationNames[Random.Range(0, animationNames.Length)]);
		_nextPlayTime = Time.time + Random.Range(minInterval, maxInterval);
	}
}
