/*
 * Shows at most one arrow at a time, held in the static _current. Create removes any existing
 * arrow before it builds a new object parented to the target. The attach methods then place it and
 * record that spot as its rest position. Update waits out the delay, then moves the arrow away
 * from its rest position along the line it points.
 */
using UnityEngine;

/// <summary>
/// The tutorial arrow that bounces beside a button or object to show where to tap. One arrow is
/// shown at a time; attaching it elsewhere moves it.
/// </summary>
public class BouncyArrow : MonoBehaviour
{
	public enum ArrowDirection
	{
		Up,
		Down,
		Left,
		Right,
	}

	public enum ArrowStyle
	{
		Tap,
		TapXL,
	}

	public enum ArrowFlipping
	{
		None,
		Horizontal,
		Vertical,
	}

	private const string ARROW_NAME = "BouncyArrow";
	private const float BOUNCE_HEIGHT = 0.1f;
	private const float BOUNCE_SPEED = 6f;

	private static BouncyArrow _current;

	public ArrowDirection direction;
	public ArrowStyle style;
	public ArrowFlipping flipping;
	public bool particlesPlaying;

	private Vector3 _restPosition;
	private float _startTime;

	public static void AttachArrow(GameObject target, ArrowDirection direction, float offsetX = 0f, float offsetY = 0f,
		ArrowStyle style = ArrowStyle.Tap, float delay = 0f, ArrowFlipping flipping = ArrowFlipping.None)
	{
		if (target == null)
		{
			return;
		}
		BouncyArrow arrow = Create(target, direction, style, flipping, delay);
		arrow.transform.localPosition = new Vector3(offsetX, offsetY, 0f);
		arrow._restPosition = arrow.transform.localPosition;
	}

	public static void AttachArrowToWorld(GameObject target, Vector3 worldPosition, ArrowDirection direction,
		float offsetX = 0f, float offsetY = 0f, ArrowStyle style = ArrowStyle.Tap)
	{
		if (target == null)
		{
			return;
		}
		BouncyArrow arrow = Create(target, direction, style, ArrowFlipping.None, 0f);
		arrow.transform.position = worldPosition + new Vector3(offsetX, offsetY, 0f);
		// The arrow is placed in world space, then its local position is read back, because Update
		// bounces it around its rest position in the parent's space.
		arrow._restPosition = arrow.transform.localPosition;
	}

	/// <summary>
	/// Takes the arrow off the target, if the arrow is on it.
	/// </summary>
	public static void DetachArrow(GameObject target)
	{
		// Only the target that the arrow is parented to can detach it, so a stale call from
		// another target leaves the current arrow in place.
		if (_current != null && target != null && _current.transform.parent == target.transform)
		{
			RemoveArrow();
		}
	}

	public static void RemoveArrow()
	{
		if (_current != null)
		{
			Destroy(_current.gameObject);
			// Unity destroys the object at the end of the frame, so _current is cleared right away
			// to stop later calls in the same frame from using the dying arrow.
			_current = null;
		}
	}

	public static void PlayParticles(GameObject target)
	{
		if (_current != null && target != null && _current.transform.parent == target.transform)
		{
			_current.particlesPlaying = true;
		}
	}

	private static BouncyArrow Create(GameObject target, ArrowDirection direction, ArrowStyle style, ArrowFlipping flipping, float delay)
	{
		// Removing the old arrow first is what keeps at most one arrow on screen.
		RemoveArrow();
		GameObject arrowObject = new GameObject(ARROW_NAME);
		// Passing false keeps the new object's local values as they are, so the offsets the attach
		// methods set later are relative to the target.
		arrowObject.transform.SetParent(target.transform, false);
		_current = arrowObject.AddComponent<BouncyArrow>();
		_current.direction = direction;
		_current.style = style;
		_current.flipping = flipping;
		// A delay moves the start time forward; until then Update leaves the arrow still at its
		// rest position.
		_current._startTime = Time.time + delay;
		return _current;
	}

	private void Update()
	{
		if (Time.time < _startTime)
		{
			return;
		}
		// This is |sin(elapsed × 6)| × 0.1, which rises from 0 to 0.1 and back every π/6 seconds
		// (about 0.52 s). The peak comes about 0.26 s after the start.
		float bounce = Mathf.Abs((float)System.Math.Sin((Time.time - _startTime) * BOUNCE_SPEED)) * BOUNCE_HEIGHT;
		// Each direction moves the arrow opposite to where it points. For example, an Up arrow
		// dips along negative y, and a Right arrow shifts along negative x.
		Vector3 away;
		switch (direction)
		{
			case ArrowDirection.Up:
				away = new Vector3(0f, -bounce, 0f);
				break;
			case ArrowDirection.Left:
				away = new Vector3(bounce, 0f, 0f);
				break;
			case ArrowDirection.Right:
				away = new Vector3(-bounce, 0f, 0f);
				break;
			// Down, and any value not listed, moves the arrow along positive y.
			default:
				away = new Vector3(0f, bounce, 0f);
				break;
		}
		transform.localPosition = _restPosition + away;
	}
}
