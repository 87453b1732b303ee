// Stands in for the crash-report plugin (Crittercism for Android): breadcrumbs are kept in a short
// trail, as the plugin keeps them for a crash report; no report is ever sent.
using System.Collections.Generic;

public static class CrittercismAndroid
{
	const int MaxBreadcrumbs = 100;
	static readonly Queue<string> breadcrumbs = new Queue<string>();

	public static void LeaveBreadcrumb(string breadcrumb)
	{
		lock (breadcrumbs)
		{
			if (breadcrumbs.Count == MaxBreadcrumbs)
			{
				breadcrumbs.Dequeue();
			}
			breadcrumbs.Enqueue(breadcrumb);
		}
	}
}
