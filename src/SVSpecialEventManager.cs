/*
 * Holds queued callbacks and runs at most one per pump. The next callback is picked by priority,
 * rank and order of addition, within a per-priority limit read from settings, and each id runs at
 * most once. Timed pumps start when the game-loaded notification fires and repeat on a settings
 * interval. Ending a UI freeze adds one extra pump on the next frame. A pump does nothing while
 * frozen or disabled, or if a gesture has arrived since the last timed pump.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Legacy.Wellezo.Zdk;
using UnityEngine;

public sealed class SVSpecialEventManager : MonoBehaviour, IGestureListener
{
	/// <summary>
	/// HandleGesture sets this and each timed pump clears it, so a gesture makes the next timed
	/// pump do nothing. The extra pump after unfreezing does not clear it.
	/// </summary>
	private bool _touched = false; // set to true whenever touched
	private bool _frozen = false; // set to true when we want to block the queue
	private List<SVSpecialEvent> _events = new List<SVSpecialEvent>();
	/// <summary>
	/// Holds the ids whose callbacks have run. Queued events with a seen id are dropped until
	/// ClearSeen or Restart removes the id.
	/// </summary>
	private HashSet<string> _seen = new HashSet<string>();
	private bool _enabled = true;

	public static SVSpecialEventManager Instance = null;
	private static int _uniqueId = 0;

	public SVSpecialEventManager()
	{
		if(GetType() == typeof(SVSpecialEventManager))
		{
			Instance = this;
		}
	}

	private void Start()
	{
		ResetCounts();
		SVEngineNotifications.UIFrozen += UIFrozenCallback;
		SVEngineNotifications.GameDidLoad += OnGameDidLoad;
	}

	private void OnDestroy()
	{
		SVEngineNotifications.UIFrozen -= UIFrozenCallback;
		SVEngineNotifications.GameDidLoad -= OnGameDidLoad;
		Instance = null;
	}

	private void OnGameDidLoad()
	{
		StartCoroutine("ProcessEventQueue");
	}

	/// <summary>
	/// Counts the callbacks run for each priority, indexed by (int)priority. The array is sized by
	/// the number of enum values, so those values must run from 0 to count-1.
	/// </summary>
	private int[] _count;

	private void ResetCounts()
	{
	    _count = new int[Enum.GetValues(typeof(SVSpecialEventPriority)).Length];
		for (int i = 0; i < _count.Length; i++)
		{
			_count[i] = 0;
		}
	}

	public void Add(string id, SVSpecialEventPriority priority, Action callback)
	{
		Add(id, priority, 0, null, callback);
	}

	public void Add(string id, SVSpecialEventPriority priority, int rank, DoubleCheck doublecheck, Action callback)
	{
		if (callback == null)
		{
			return;
		}
		SVSpecialEvent e = new SVSpecialEvent();
		e.id = id;
		e.priority = priority;
		e.rank = rank;
		// This static counter gives each event a rising number, so ties in sorting go to the
		// earlier Add.
		e.number = ++_uniqueId;
		e.callback = callback;
		e.doublecheck = doublecheck;
		this._events.Add(e);
	}

	public void ClearSeen(string id, SVSpecialEventPriority priority)
	{
		if (_seen.Contains(id))
		{
			_seen.Remove(id);
			if (_count[(int)priority] > 0)
			{
				_count[(int)priority]--;
			}
		}
	}

	public void Clear()
	{
		_events = new List<SVSpecialEvent>(0);
	}

	public void ResetPriority(SVSpecialEventPriority p)
	{
		this._count[(int) p] = 0;
	}

	public void Restart()
	{
		Clear();
		_seen = new HashSet<string>();
		ResetCounts();
	}

	/// <summary>
	/// Sets the count to the configured limit, which holds this priority back until ResetPriority,
	/// ClearSeen or Restart lowers it. A negative limit means no cap, so this call then blocks
	/// nothing.
	/// </summary>
	public void StopPriority(SVSpecialEventPriority p)
	{
		this._count[(int) p] = (int)SVProtoDatabase.GetSetting("SpecialEvent_" + WellezoConvert.ToStringInvariant(p) + "_Limit");
	}

	public void PumpQueueNow()
	{
		PumpQueue();
	}

	private IEnumerator ProcessEventQueue()
	{
		yield return new WaitForSeconds((float)SVProtoDatabase.GetSetting("SpecialEventInitialWaitSeconds"));

		while (true)
		{
			PumpQueue();
			this._touched = false;
			yield return new WaitForSeconds((float)SVProtoDatabase.GetSetting("SpecialEventBetweenWaitSeconds"));
		}
	}

	private IEnumerator ProcessEventQueueOnce()
	{
		yield return null;
		PumpQueue();
	}

	private void PumpQueue()
	{
		if (!_enabled)
		{
			return;
		}
		if (this._frozen)
		{
			return; // we're frozen, so skip 'til later
		}
		if (this._touched)
		{
			return; // we've been touched, so we're going to skip the first chance we get.
		}
		if (this._events.Count <= 0)
		{
			return; // nothing to do!
		}
		// sort the event queue by priority, then rank, then order of addition
		this._events.Sort(delegate(SVSpecialEvent x, SVSpecialEvent y)
		{
			// Sorts by lower priority value first, then higher rank, then lower number. With equal
			// priority, ranks 5 and 2 put rank 5 first; with equal ranks, numbers 3 and 7 put 3
			// first.
			return x.priority != y.priority ? (int)x.priority - (int)y.priority
			: x.rank != y.rank ? y.rank - x.rank
			: x.number - y.number;
		});

		// n is taken before anything is added back, so events re-added during this pass wait for
		// the next pump.
		int n = _events.Count;
		while(n > 0)
		{
			SVSpecialEvent e = _events[0];
			_events.RemoveAt(0);
			n--;

			if (_seen.Contains(e.id))
			{
				continue;
			}
			// check the queue
			int actual = _count[(int)e.priority];
			// A negative limit turns the cap off. With a limit of 2 and two callbacks already run
			// for this priority, the event goes to the back of the list.
			int expected = (int)SVProtoDatabase.GetSetting("SpecialEvent_" + WellezoConvert.ToStringInvariant(e.priority) + "_Limit");
			// DROP, RESCHEDULE, PROCESS
			if (expected >= 0 && actual >= expected)
			{
				// reschedule for the next round! (just add it back onto our list)
				_events.Add(e);
				continue;
			}

			// double checkify it
			if (e.doublecheck != null)
			{
				// INVALID_DROP and any result not listed discard the event for good.
				SVSpecialEventDoubleCheckResult result;
				e.doublecheck(out result);
				switch (result)
				{
					case SVSpecialEventDoubleCheckResult.INVALID_DROP:
					default:
						continue;
					case SVSpecialEventDoubleCheckResult.INVALID_RETRY:
						_events.Add(e);
						continue;
					case SVSpecialEventDoubleCheckResult.VALID:
						break;
				}
			}

			// perform an update on the counter and execute
			this._count[(int)e.priority] = actual + 1;
			_seen.Add(e.id);
			e.callback();
			break;
		}
	}

	private void OnPlayState(bool enabled)
	{
		_enabled = enabled;
	}

    private void UIFrozenCallback(bool frozen)
    {
        this._frozen = frozen;
        if (!frozen)
        {
            StartCoroutine("ProcessEventQueueOnce");
        }
    }

	private void Wait()
	{
		this._touched = true;
	}

	public bool HandleGesture(SVGestureEvent gesture)
	{
		Wait();
		return false;
	}

	public delegate void DoubleCheck(out SVSpecialEventDoubleCheckResult result);
}

class SVSpecialEvent
{
	public string                  id;
	public SVSpecialEventPriority priority;
	public int                     rank;
	public int                     number;
	public Action                  callback;
	public SVSpecialEventManager.DoubleCheck doublecheck;
}
