using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;

/// <summary>
/// Whether the device is online, with events when that changes, and the server's clock. No game
/// server reports its clock here, so the server's time is the local clock.
/// </summary>
public static class NetStatus
{
	/// <summary>Seconds that local and server time may differ by before a time check is trusted no more.</summary>
	public const long ServerTimeThreshold = 60;

	/// <summary>Raised with the new state when the device goes online or offline.</summary>
	public static event Action<bool> ConnectionEvent;
	/// <summary>Raised after each change of the online state.</summary>
	public static event Action ConnectionUpdated;

	private static readonly List<Action> whenOnline = new List<Action>();
	private static bool online;

	static NetStatus()
	{
		// The game's servers answer in this process (the in-memory stand-ins), so they are reached whether or
		// not this machine has a network; the system's reports of a change still apply.
		online = true;
		// The system reports changes on its own thread; they are handled on the main thread.
		NetworkChange.NetworkAvailabilityChanged += (sender, args) =>
		{
			bool available = args.IsAvailable;
			SVUnityThreadDispatcher.Invoke(() => SetOnline(available));
		};
	}

	public static bool IsOnline()
	{
		return online;
	}

	/// <summary>The server's current unix time.</summary>
	public static long ServerTime
	{
		get { return SVTime.CurrentUnix(); }
	}

	/// <summary>The server's time on the feature's clock (see SVTime's feature offsets).</summary>
	public static long GetServerAuthoritativeTime(string feature)
	{
		return SVTime.CurrentUnixWithFeatureOffset(feature);
	}

	/// <summary>Runs the action now when online, else once the device is next online.</summary>
	public static void RunWhenOnline(Action action)
	{
		if (online)
		{
			action();
		}
		else
		{
			whenOnline.Add(action);
		}
	}

	private static void SetOnline(bool available)
	{
		if (available == online)
		{
			return;
		}
		online = available;
		if (ConnectionEvent != null)
		{
			ConnectionEvent(online);
		}
		if (ConnectionUpdated != null)
		{
			ConnectionUpdated();
		}
		if (online)
		{
			Action[] pending = whenOnline.ToArray();
			whenOnline.Clear();
			foreach (Action action in pending)
			{
				action();
			}
		}
	}
}
