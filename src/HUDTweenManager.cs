using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public sealed class HUDTweenManager : MonoBehaviour
{
	/// <summary>
	/// Subscribers filter by type themselves; every action is sent to every listener.
	/// </summary>
	public delegate void HudTweenHander(HUDTweenType type, float duration, Vector2? vector);
	public static event HudTweenHander Tween;
	public static event HudTweenHander Reset;

	public static HUDTweenManager Instance = null;

	private class TweenAction
	{
		public HUDTweenAction a;
		public HUDTweenType t;
		public float duration;
		public Vector2? vector;

		public TweenAction(HUDTweenAction a, HUDTweenType t, float duration, Vector2? vector)
		{
			this.a = a;
			this.t = t;
			this.duration = duration;
			this.vector = vector;
		}
	}

	List<TweenAction> _actions = new List<TweenAction>(0);
	IEnumerator _cycleTween;

	/// <summary>
	/// Instance is set in the constructor, before Awake; the type check keeps derived types from
	/// claiming it. Awake sets it again for the live instance, and OnDestroy clears it only if it
	/// still points to the destroyed instance.
	/// </summary>
	public HUDTweenManager()
	{
		if (GetType() == typeof(HUDTweenManager))
		{
			Instance = this;
		}
	}

	void Awake()
	{
		Instance = this;
	}

	void OnDestroy()
	{
		if (ReferenceEquals(Instance, this))
		{
			Instance = null;
		}
	}

	public void RaiseTween(HUDTweenType t, float duration, Vector2? vector = null)
	{
		AddAction(HUDTweenAction.Tween, t, duration, vector);
	}

	public void RaiseReset(HUDTweenType t, float duration, Vector2? vector = null)
	{
		AddAction(HUDTweenAction.Reset, t, duration, vector);
	}

	public void AddAction(HUDTweenAction a, HUDTweenType t, float duration, Vector2? vector = null)
	{
		_actions.Add(new TweenAction(a, t, duration, vector));
		// A coroutine starts only when the list goes from empty to one; later actions are picked
		// up by the running loop.
		if (_actions.Count == 1)
		{
			StartCoroutine(_cycleTween = CycleTween());
		}
	}

	public void ClearActions()
	{
		// Clearing ends the running loop at once; the action it was waiting on is dropped with
		// the rest. Only that loop stops: HUDTween's callbacks run on this object too.
		_actions.Clear();
		if (_cycleTween != null)
		{
			StopCoroutine(_cycleTween);
		}
	}

	IEnumerator CycleTween()
	{
		while (_actions.Count > 0)
		{
			TweenAction action = _actions[0];
			if (action.a == HUDTweenAction.Tween)
			{
				if (Tween != null)
				{
					Tween(action.t, action.duration, action.vector);
				}
			}
			else
			{
				if (Reset != null)
				{
					Reset(action.t, action.duration, action.vector);
				}
			}
			// Actions run one at a time, each held for its own duration; an action is removed only
			// after its wait, so Count stays above 0 and no second loop starts.
			yield return new WaitForSeconds(action.duration);
			_actions.Remove(action);
		}
		yield break;
	}
}
