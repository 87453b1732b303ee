// Stands in for the maker's SDK task helpers (Wellezo.Core.Tasks): a callback run with the task
// once it has completed.
using System;
using System.Threading.Tasks;

namespace Wellezo.Core.Tasks
{
	public static class TaskExtensions
	{
		public static Task Callback<T>(this Task<T> task, Action<Task<T>> callback)
		{
			return task.ContinueWith(callback, TaskContinuationOptions.ExecuteSynchronously);
		}
	}
}
