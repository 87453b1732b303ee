using System;
using System.Collections.Generic;

/// <summary>
/// A queue of asynchronous steps run one after another: each step calls Next when it is done,
/// which starts the following step. A step that fails simply doesn't call Next.
/// </summary>
public class SVAsyncChain
{
	public struct ProgressInfo
	{
		public int Percent;
		public int StepsComplete;
		public int StepsTotal;
	}

	private readonly Queue<Action> steps = new Queue<Action>();
	private Action<ProgressInfo> progressCallback;
	private int started;

	/// <summary>Steps finished so far.</summary>
	public int Done { get; private set; }

	/// <summary>Steps ever queued.</summary>
	public int Total { get; private set; }

	public void Enqueue(Action step)
	{
		steps.Enqueue(step);
		Total++;
	}

	public void BeginProgressReporting(Action<ProgressInfo> callback)
	{
		progressCallback = callback;
	}

	/// <summary>Marks the running step finished (if any) and starts the next one.</summary>
	public void Next()
	{
		Done = started;
		if (progressCallback != null)
		{
			progressCallback(new ProgressInfo
			{
				Percent = Total == 0 ? 100 : Done * 100 / Total,
				StepsComplete = Done,
				StepsTotal = Total
			});
		}
		if (steps.Count == 0)
		{
			return;
		}
		started++;
		steps.Dequeue()();
	}
}
