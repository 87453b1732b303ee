using System;
using System.Collections.Generic;
using System.Diagnostics;

/// <summary>
/// Records named milestones with the milliseconds since the app started, so that startup phases
/// can be timed and reported.
/// </summary>
public static class SVTimers
{
	private struct Milestone
	{
		public string Name;
		public string Group;
		public string Extra;
		public int Milliseconds;
	}

	private static readonly Stopwatch clock = Stopwatch.StartNew();
	private static readonly List<Milestone> milestones = new List<Milestone>();

	/// <summary>name, group, extra, milliseconds since start.</summary>
	public static event Action<string, string, string, int> OnTimerMilestone;

	public static void SetMilestone(string name, string group)
	{
		SetMilestone(name, group, string.Empty);
	}

	public static void SetMilestone(string name, string group, string extra)
	{
		Milestone milestone = new Milestone { Name = name, Group = group, Extra = extra, Milliseconds = (int)clock.ElapsedMilliseconds };
		milestones.Add(milestone);
		if (OnTimerMilestone != null)
		{
			OnTimerMilestone(milestone.Name, milestone.Group, milestone.Extra, milestone.Milliseconds);
		}
	}

	/// <summary>Replays every milestone reached so far as (name, milliseconds since start).</summary>
	public static void ForAllMilestones(Action<string, int> callback)
	{
		foreach (Milestone milestone in milestones.ToArray())
		{
			callback(milestone.Name, milestone.Milliseconds);
		}
	}
}
