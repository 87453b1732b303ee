using System;
using UnityEngine;

/// <summary>
/// The local time, read once per frame so that everything in a frame sees the same moment.
/// UpdateNow reads the clock again within a frame.
/// </summary>
public static class SVDateTime
{
	private static DateTime now = DateTime.Now;
	private static int frame = -1;

	public static DateTime Now
	{
		get
		{
			if (frame != Time.frameCount)
			{
				UpdateNow();
			}
			return now;
		}
	}

	public static void UpdateNow()
	{
		now = DateTime.Now;
		frame = Time.frameCount;
	}
}
