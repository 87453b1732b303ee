using UnityEngine;

/// <summary>
/// The feed effect of a critter habitat: it starts where the dragged feed sprite is and moves to
/// the habitat over Duration seconds, then removes itself.
/// </summary>
public class AnimalFeedAnim : MonoBehaviour
{
	public float Duration = 0.5f;

	private Vector3 _start;
	private Vector3 _target;
	private float _elapsed;
	private bool _running;

	public void Setup(GameObject source, Vector3 targetPosition)
	{
		_start = source.transform.position;
		_target = targetPosition;
		_elapsed = 0f;
		_running = true;
		transform.position = _start;
	}

	private void Update()
	{
		if (!_running)
		{
			return;
		}
		_elapsed += Time.deltaTime;
		float t = Duration > 0f ? Mathf.Clamp01(_elapsed / Duration) : 1f;
		transform.position = Vector3.Lerp(_start, _target, t);
		if (t >= 1f)
		{
			_running = false;
			Destroy(gameObject);
		}
	}
}
