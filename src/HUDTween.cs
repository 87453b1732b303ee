/*
 * Moves, scales and shows or hides one HUD object when HUDTweenManager broadcasts a tween or reset
 * matching its type. The static Raise methods add requests to the manager's queue; the callback
 * overloads also start a timer on the manager that invokes the callback after the duration. Each
 * instance listens from Start to OnDestroy; a tween heads for the deploy settings and a reset for
 * the default ones.
 */
using System;
using System.Collections;
using UnityEngine;

public class HUDTween : MonoBehaviour
{
	public HUDTweenType type;	// Will be activated by tweens raised with the same type
	public bool isPositionLocal;	// should tween stuff use world space or local space
	public bool performPositionTransition = true;
	public bool useOverrideVectorIfSupplied = true;
	public bool performScaleTransition;
	public bool performActivationToggle;

	public Transform defaultPosition;	// where to return object after tweening
	public Transform deployPosition;	// where this object should go when tweening
	public Vector3 defaultScale = Vector3.one;	// where to return object after tweening
	public Vector3 deployScale = Vector3.one;	// where this object goes when tweening
	public bool defaultActivation = true;           // the default activation 

	const float deployDuration = 0.5f;
	public const float retractDuration = 0.5f;

	public EaseType deployEase = EaseType.EaseOutBack;
	public EaseType retractEase = EaseType.EaseOutBack;

	/// <summary>
	/// Static, so once any instance sees the application quit, every Raise method returns at once.
	/// </summary>
	private static bool isQuitting = false;

	// Use this for initialization
	void Start()
	{
		// Subscribing in Start means an instance that has never been active receives no
		// broadcasts.
		HUDTweenManager.Tween += OnTween;
		HUDTweenManager.Reset += OnReset;
	}

	void OnDestroy()
	{
		HUDTweenManager.Tween -= OnTween;
		HUDTweenManager.Reset -= OnReset;
	}

	void OnApplicationQuit()
	{
		isQuitting = true;
	}

	public static void RaiseTweenWithCallback(HUDTweenType t, Action callback,
							Vector2? vector = null,
							float duration = deployDuration)
	{
		if (isQuitting) return;

		RaiseTween(t, vector, duration);

		// The callback delay counts from this call, not from when the queued tween starts, and it
		// is scheduled even when nothing was queued.
		HUDTweenManager.Instance.StartCoroutine(TweenCallback(duration, callback));
	}


	public static void RaiseResetWithCallback(HUDTweenType t, Action callback,
							Vector2? vector = null,
							float duration = retractDuration)
	{
		if (isQuitting) return;

		RaiseReset(t, vector, duration);

		HUDTweenManager.Instance.StartCoroutine(TweenCallback(duration, callback));
	}

	public static void RaiseTween(HUDTweenType t, Action callback, Vector2? vector = null)
	{
		if (isQuitting) return;

		RaiseTween(t, vector, deployDuration);

		HUDTweenManager.Instance.StartCoroutine(TweenCallback(deployDuration, callback));
	}


	public static void RaiseReset(HUDTweenType t, Action callback, Vector2? vector = null)
	{
		if (isQuitting) return;

		RaiseReset(t, vector, retractDuration);

		HUDTweenManager.Instance.StartCoroutine(TweenCallback(retractDuration, callback));
	}



	public static IEnumerator TweenCallback(float delay, Action callback)
	{
		yield return new WaitForSeconds(delay);
		if (callback != null) callback();
	}

	/// <summary>
	/// While true, RaiseTween and RaiseReset queue nothing, though the callback overloads still run
	/// their callbacks.
	/// </summary>
	public static bool MomentarilyPreventOtherTweens = false;

	public static void RaiseTween(HUDTweenType t, Vector2? vector = null,
							float duration = deployDuration)
	{
		if (isQuitting) return;

		HUDTweenManager man = HUDTweenManager.Instance;
		if (man != null && !MomentarilyPreventOtherTweens)
			man.RaiseTween(t, duration, vector);
	}


	public static void RaiseReset(HUDTweenType t, Vector2? vector = null,
							float duration = retractDuration)
	{
		if (isQuitting) return;

		HUDTweenManager man = HUDTweenManager.Instance;
		if (man != null && !MomentarilyPreventOtherTweens)
			man.RaiseReset(t, duration, vector);
	}

	// Listener for Manager's Tween Event
	void OnTween(HUDTweenType t, float duration, Vector2? vector)
	{
		if (t == type)
		{
			ZTween.Group group = ZTween.CreateGroup();
			ZTween.Ease easeType = deployEase.Convert();
			if (performPositionTransition)
			{
				Vector3 currentWorldPosition = new Vector3();
				// An override vector slides from the current local position, e.g. localPosition
				// (10, 20, 0) with vector (0, -50) targets (10, -30, 0); deployPosition is
				// ignored.
				if (vector != null && useOverrideVectorIfSupplied)
				{
					var toSlideVector = (Vector2)vector;
					currentWorldPosition = transform.localPosition;
					currentWorldPosition.x += (float)toSlideVector.x;
					currentWorldPosition.y += (float)toSlideVector.y;
					group.LocalMoveTo(gameObject, currentWorldPosition, duration, easeType);
				}
				else if (isPositionLocal)
				{
					// isPositionLocal selects deployPosition's local coordinates with LocalMoveTo;
					// otherwise its world position is the target.
					group.LocalMoveTo(gameObject, deployPosition.localPosition, duration, easeType);
				}
				else
				{
					group.MoveTo(gameObject, deployPosition.position, duration, easeType);
				}
			}

			if (performScaleTransition)
			{
				group.ScaleTo(gameObject, deployScale, duration, easeType);
			}

			if (performActivationToggle)
			{
				// Tweening shows the widgets when defaultActivation is false and hides them when
				// true; reset restores defaultActivation.
				UIHelper.SetWidgetsVisible(gameObject, !defaultActivation);
			}
		}
	}

	// Listener for Manager's Reset Event
	void OnReset(HUDTweenType t, float duration, Vector2? vector)
	{
		if (t == type)
		{
			ZTween.Group group = ZTween.CreateGroup();
			ZTween.Ease easeType = retractEase.Convert();
			if (performPositionTransition)
			{
				Vector3 currentWorldPosition = new Vector3();
				if (vector != null && useOverrideVectorIfSupplied)
				{
					// Reset also adds the vector to the current position, so sliding back needs
					// the opposite vector.
					var toSlideVector = (Vector2)vector;
					currentWorldPosition = transform.localPosition;
					currentWorldPosition.x += (float)toSlideVector.x;
					currentWorldPosition.y += (float)toSlideVector.y;
					group.LocalMoveTo(gameObject, currentWorldPosition, duration, easeType);
				}
				else if (isPositionLocal)
				{
					group.LocalMoveTo(gameObject, defaultPosition.localPosition, duration, easeType);
				}
				else
				{
					group.MoveTo(gameObject, defaultPosition.position, duration, easeType);
				}
			}

			if (performScaleTransition)
			{
				group.ScaleTo(gameObject, defaultScale, duration, easeType);
			}

			if (performActivationToggle)
			{
				UIHelper.SetWidgetsVisible(gameObject, defaultActivation);
			}
		}
	}
}
