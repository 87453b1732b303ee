// Stands in for the maker's SDK task helpers (Wellezo.Core.Tasks): callbacks run with a task once it
// has completed (their own results, or tasks, passed on), a time limit on a task, logging a task's
// error, and a cancellable delay.
using System;
using System.Threading;
using System.Threading.Tasks;
using Wellezo.Core.ZLogger;

namespace Wellezo.Core.Tasks
{
	// Where the SDK runs its continuations; here they run on the thread that completes the task.
	public class ThreadDispatcher
	{
	}

	public static class TaskExtensions
	{
		public static Task Callback(this Task task, Action<Task> callback)
		{
			return task.ContinueWith(callback, TaskContinuationOptions.ExecuteSynchronously);
		}

		public static Task Callback<T>(this Task<T> task, Action<Task<T>> callback)
		{
			return task.ContinueWith(callback, TaskContinuationOptions.ExecuteSynchronously);
		}

		public static Task<TResult> Callback<T, TResult>(this Task<T> task, Func<Task<T>, TResult> callback)
		{
			return task.ContinueWith(callback, TaskContinuationOptions.ExecuteSynchronously);
		}

		public static Task<TResult> Callback<T, TResult>(this Task<T> task, Func<Task<T>, Task<TResult>> callback)
		{
			return task.ContinueWith(callback, TaskContinuationOptions.ExecuteSynchronously).Unwrap();
		}

		public static Task Callback<T>(this Task<T> task, Func<Task<T>, Task> callback)
		{
			return task.ContinueWith(callback, TaskContinuationOptions.ExecuteSynchronously).Unwrap();
		}

		// Runs callback once task has succeeded; a failed or cancelled task is logged and passed on.
		public static Task<TResult> CallbackOrLogErrors<T, TResult>(this Task<T> task, Logger logger, string what, Func<Task<T>, TResult> callback)
		{
			return task.ContinueWith(t =>
			{
				if (t.IsFaulted || t.IsCanceled)
				{
					logger.Error(t.Exception, "{0} did not complete", what);
					t.GetAwaiter().GetResult();
				}
				return callback(t);
			}, TaskContinuationOptions.ExecuteSynchronously);
		}

		public static Task LogIfAnyErrors(this Task task, Logger logger, string what)
		{
			return task.ContinueWith(t =>
			{
				if (t.IsFaulted)
				{
					logger.Error(t.Exception, "{0} failed", what);
				}
			}, TaskContinuationOptions.ExecuteSynchronously);
		}

		// Observes the task's error so that it is not reported as unobserved.
		public static void IgnoreErrors(this Task task)
		{
			task.ContinueWith(t => { var ignored = t.Exception; }, TaskContinuationOptions.OnlyOnFaulted | TaskContinuationOptions.ExecuteSynchronously);
		}

		// The task itself once it completes within timeout; a TimeoutException after that.
		public static Task<Task<T>> Timeout<T>(this Task<T> task, TimeSpan timeout, ThreadDispatcher dispatcher)
		{
			return Task.WhenAny(task, Task.Delay(timeout)).ContinueWith(first =>
			{
				if (first.Result != task)
				{
					throw new TimeoutException("The task did not complete within " + timeout);
				}
				return task;
			}, TaskContinuationOptions.ExecuteSynchronously);
		}
	}

	public static class TaskUtil
	{
		public static Task Delay(TimeSpan delay, CancellationToken cancellationToken, ThreadDispatcher dispatcher)
		{
			return Task.Delay(delay, cancellationToken);
		}
	}

	// Runs an operation again, after a delay growing by multiplier (at most maxDelay), until it
	// succeeds or has been tried maxRetries more times; ForceRetryNow cuts a wait short.
	public class RetryHelper<T> where T : Wellezo.Core.Net.Result
	{
		readonly Func<Task<T>> operation;
		readonly int maxRetries;
		readonly TimeSpan initialDelay;
		readonly double multiplier;
		readonly TimeSpan maxDelay;
		readonly Logger logger;
		CancellationTokenSource wait = new CancellationTokenSource();

		public RetryHelper(Func<Task<T>> operation, int maxRetries, TimeSpan initialDelay, double multiplier, TimeSpan maxDelay,
			Logger logger, ThreadDispatcher dispatcher)
		{
			this.operation = operation;
			this.maxRetries = maxRetries;
			this.initialDelay = initialDelay;
			this.multiplier = multiplier;
			this.maxDelay = maxDelay;
			this.logger = logger;
		}

		public Task<T> RunTask()
		{
			return Attempt(0, initialDelay);
		}

		public void ForceRetryNow()
		{
			wait.Cancel();
		}

		Task<T> Attempt(int retry, TimeSpan delay)
		{
			return operation().ContinueWith(t =>
			{
				if (!t.IsFaulted && !t.IsCanceled && t.Result.IsSuccessful || retry >= maxRetries)
				{
					return t;
				}
				logger.Log(LogLevel.Debug, "Retrying after {0}", delay);
				wait = new CancellationTokenSource();
				TimeSpan next = TimeSpan.FromTicks(Math.Min(maxDelay.Ticks, (long)(delay.Ticks * multiplier)));
				return Task.Delay(delay, wait.Token).ContinueWith(d => Attempt(retry + 1, next)).Unwrap();
			}, TaskContinuationOptions.ExecuteSynchronously).Unwrap();
		}
	}
}
