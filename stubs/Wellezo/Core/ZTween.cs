// Stands in for the maker's tween library (ZTween): moves, scales, fades (of NGUI widgets), paths,
// waits and custom values over time, in sequences (one step after another) and groups (steps at the
// same time), advanced each frame by a runner object, calling each step's end callback when it ends.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class ZTween
{
	public enum Ease
	{
		Linear,
		EaseInQuad,
		EaseOutQuad,
		EaseInOutCubic,
		EaseInExpo,
		EaseOutBack,
		EaseBezierCubic
	}

	public delegate float EaseFunction(float from, float to, float ratio);
	public delegate void OnTweenEnd(object data);
	public delegate object CustomFrom(GameObject go, object to);
	public delegate void CustomApply(GameObject go, object from, object to, EaseFunction ease, float ratio);

	static float Curve(Ease ease, float t)
	{
		switch (ease)
		{
			case Ease.EaseInQuad: return t * t;
			case Ease.EaseOutQuad: return t * (2f - t);
			case Ease.EaseInOutCubic: return t < 0.5f ? 4f * t * t * t : 1f - Mathf.Pow(-2f * t + 2f, 3f) / 2f;
			case Ease.EaseInExpo: return t <= 0f ? 0f : Mathf.Pow(2f, 10f * t - 10f);
			case Ease.EaseOutBack:
				const float c1 = 1.70158f;
				return 1f + (c1 + 1f) * Mathf.Pow(t - 1f, 3f) + c1 * Mathf.Pow(t - 1f, 2f);
			case Ease.EaseBezierCubic: return t * t * (3f - 2f * t);
			default: return t;
		}
	}

	public static EaseFunction Function(Ease ease)
	{
		return (from, to, ratio) => from + (to - from) * Curve(ease, ratio);
	}

	// One step of a sequence or group; Advance is given the frame's time and says whether it has ended.
	public abstract class Step
	{
		internal abstract bool Advance(float dt);
	}

	sealed class Timed : Step
	{
		public float Delay;
		public float Duration;
		public Action Begin;
		public Action<float> Apply;
		public OnTweenEnd End;
		public object Data;
		float elapsed;
		bool begun;

		internal override bool Advance(float dt)
		{
			elapsed += dt;
			if (elapsed < Delay)
			{
				return false;
			}
			if (!begun)
			{
				begun = true;
				if (Begin != null)
				{
					Begin();
				}
			}
			float ratio = Duration <= 0f ? 1f : Mathf.Clamp01((elapsed - Delay) / Duration);
			if (Apply != null)
			{
				Apply(ratio);
			}
			if (ratio < 1f)
			{
				return false;
			}
			if (End != null)
			{
				End(Data);
			}
			return true;
		}
	}

	public interface SequenceGroupInterface
	{
		void Custom(GameObject go, object to, float duration, CustomFrom from, CustomApply apply, Ease ease, float delay = 0f, OnTweenEnd end = null, object data = null);
	}

	public abstract class Container : Step, SequenceGroupInterface
	{
		internal readonly List<Step> steps = new List<Step>();
		internal bool started;

		internal void Add(Step step)
		{
			steps.Add(step);
			if (started)
			{
				Runner.Run(this);
			}
		}

		internal void Start()
		{
			started = true;
			Runner.Run(this);
		}

		/// <summary>Drops every step not yet ended; steps added afterwards run as before.</summary>
		public void Reset()
		{
			steps.Clear();
		}

		Timed Tween(GameObject go, float duration, Ease ease, float delay, OnTweenEnd end, object data, Func<Action<float>> begin)
		{
			Timed t = new Timed { Delay = delay, Duration = duration, End = end, Data = data };
			t.Begin = () =>
			{
				Action<float> apply = begin();
				t.Apply = ratio =>
				{
					if (go != null)
					{
						apply(Curve(ease, ratio));
					}
				};
			};
			return t;
		}

		public void MoveTo(GameObject go, Vector3 position, float duration, Ease ease, float delay = 0f, OnTweenEnd end = null, object data = null)
		{
			Add(Tween(go, duration, ease, delay, end, data, () =>
			{
				Vector3 from = go != null ? go.transform.position : position;
				return k => go.transform.position = Vector3.LerpUnclamped(from, position, k);
			}));
		}

		public void LocalMoveTo(GameObject go, Vector3 position, float duration, Ease ease, float delay = 0f, OnTweenEnd end = null, object data = null)
		{
			Add(Tween(go, duration, ease, delay, end, data, () =>
			{
				Vector3 from = go != null ? go.transform.localPosition : position;
				return k => go.transform.localPosition = Vector3.LerpUnclamped(from, position, k);
			}));
		}

		public void ScaleTo(GameObject go, Vector3 scale, float duration, Ease ease, float delay = 0f, OnTweenEnd end = null, object data = null)
		{
			Add(Tween(go, duration, ease, delay, end, data, () =>
			{
				Vector3 from = go != null ? go.transform.localScale : scale;
				return k => go.transform.localScale = Vector3.LerpUnclamped(from, scale, k);
			}));
		}

		// Fades the NGUI widgets on go and below it.
		public void FadeTo(GameObject go, float alpha, float duration, Ease ease, float delay = 0f, OnTweenEnd end = null, object data = null)
		{
			Add(Tween(go, duration, ease, delay, end, data, () =>
			{
				UIWidget[] widgets = go != null ? go.GetComponentsInChildren<UIWidget>(true) : new UIWidget[0];
				float[] from = Array.ConvertAll(widgets, w => w.alpha);
				return k =>
				{
					for (int i = 0; i < widgets.Length; i++)
					{
						widgets[i].alpha = from[i] + (alpha - from[i]) * k;
					}
				};
			}));
		}

		// Moves go (world position) along the points, at an even speed over the path's length.
		public void PathTo(GameObject go, Vector3[] points, float duration, Ease ease, float delay = 0f, OnTweenEnd end = null, object data = null)
		{
			Add(Tween(go, duration, ease, delay, end, data, () =>
			{
				float[] lengths = new float[Math.Max(points.Length - 1, 0)];
				float total = 0f;
				for (int i = 0; i < lengths.Length; i++)
				{
					lengths[i] = Vector3.Distance(points[i], points[i + 1]);
					total += lengths[i];
				}
				return k =>
				{
					if (points.Length == 0)
					{
						return;
					}
					float along = total * k;
					int seg = 0;
					while (seg < lengths.Length - 1 && along > lengths[seg])
					{
						along -= lengths[seg];
						seg++;
					}
					go.transform.position = lengths.Length == 0 ? points[0]
						: Vector3.LerpUnclamped(points[seg], points[seg + 1], lengths[seg] <= 0f ? 1f : along / lengths[seg]);
				};
			}));
		}

		public void WaitFor(float seconds, OnTweenEnd end = null, object data = null)
		{
			Add(new Timed { Duration = seconds, End = end, Data = data });
		}

		void SequenceGroupInterface.Custom(GameObject go, object to, float duration, CustomFrom from, CustomApply apply, Ease ease, float delay, OnTweenEnd end, object data)
		{
			EaseFunction function = Function(ease);
			Timed t = new Timed { Delay = delay, Duration = duration, End = end, Data = data };
			t.Begin = () =>
			{
				object start = from(go, to);
				t.Apply = ratio => apply(go, start, to, function, ratio);
			};
			Add(t);
		}
	}

	public sealed class Sequence : Container
	{
		public Group AddGroup()
		{
			Group group = new Group();
			Add(group);
			return group;
		}

		internal override bool Advance(float dt)
		{
			while (steps.Count > 0)
			{
				if (!steps[0].Advance(dt))
				{
					return false;
				}
				steps.RemoveAt(0);
				dt = 0f;
			}
			return true;
		}
	}

	public sealed class Group : Container
	{
		public Sequence AddSequence()
		{
			Sequence sequence = new Sequence();
			Add(sequence);
			return sequence;
		}

		internal override bool Advance(float dt)
		{
			for (int i = steps.Count - 1; i >= 0; i--)
			{
				if (i < steps.Count && steps[i].Advance(dt))
				{
					steps.RemoveAt(i);
				}
			}
			return steps.Count == 0;
		}
	}

	public static Sequence CreateSequence(bool autoStart)
	{
		Sequence sequence = new Sequence();
		if (autoStart)
		{
			sequence.Start();
		}
		return sequence;
	}

	public static Group CreateGroup()
	{
		Group group = new Group();
		group.Start();
		return group;
	}

	public static void ScaleTo(GameObject go, Vector3 scale, float duration, Ease ease)
	{
		CreateGroup().ScaleTo(go, scale, duration, ease);
	}

	public static void LocalMoveTo(GameObject go, Vector3 position, float duration, Ease ease)
	{
		CreateGroup().LocalMoveTo(go, position, duration, ease);
	}

	// Advances the started sequences and groups once a frame.
	sealed class Runner : MonoBehaviour
	{
		static Runner instance;
		readonly List<Container> running = new List<Container>();

		public static void Run(Container root)
		{
			if (instance == null)
			{
				GameObject go = new GameObject("ZTween");
				DontDestroyOnLoad(go);
				instance = go.AddComponent<Runner>();
			}
			if (!instance.running.Contains(root))
			{
				instance.running.Add(root);
			}
		}

		void Update()
		{
			foreach (Container root in running.ToArray())
			{
				if (root.Advance(Time.deltaTime))
				{
					running.Remove(root);
				}
			}
		}
	}
}
