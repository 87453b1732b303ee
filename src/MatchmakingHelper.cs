using System;

/// <summary>
/// Co-op matchmaking values: the player's activity put into buckets (mill actions a day, sessions
/// a week, level), the keys under which the buckets are stored with a co-op's members and meta
/// data, and the weights and limits the co-op finder is asked to recommend with.
/// </summary>
public static class MatchmakingHelper
{
	public static class Buckets
	{
		public const string getMADBucketKey = "madBucket";
		public const string getLoginsBucketKey = "loginsBucket";
		public const string getLevelBucketKey = "levelBucket";
		public const string getTimestampKey = "bucketTimestamp";
		public const string getMedianMADBucketKey = "medianMadBucket";
		public const string getMedianLoginsBucketKey = "medianLoginsBucket";
		public const string getMedianLevelBucketKey = "medianLevelBucket";

		private static readonly double[] kMADBucketLimits = { 5, 15, 40, 100 };
		private static readonly double[] kLoginsBucketLimits = { 2, 5, 10, 20 };
		private const int kLevelsPerBucket = 10;

		/// <summary>Mill actions a day: 0 below 5, then 1, 2, 3 and 4 from 100 up.</summary>
		public static int GetCurrentMADBucket()
		{
			return EngagementTracker.Instance == null ? 0 : Bucket(EngagementTracker.Instance.MillActionsPerDay.CurrentAverage, kMADBucketLimits);
		}

		/// <summary>Sessions a week: 0 below 2, then 1, 2, 3 and 4 from 20 up.</summary>
		public static int GetCurrentLoginsBucket()
		{
			return EngagementTracker.Instance == null ? 0 : Bucket(EngagementTracker.Instance.SessionsPerWeek.CurrentAverage, kLoginsBucketLimits);
		}

		/// <summary>One bucket for every ten levels.</summary>
		public static int GetCurrentLevelBucket()
		{
			return SVLevelManager.Instance == null ? 0 : SVLevelManager.Instance.Level / kLevelsPerBucket;
		}

		private static int Bucket(double value, double[] limits)
		{
			int bucket = 0;
			while (bucket < limits.Length && value >= limits[bucket])
			{
				bucket++;
			}
			return bucket;
		}
	}

	public static class Weights
	{
		public const float MADBucketWeight = 1f;
		public const float LoginsBucketWeight = 1f;
	}

	public static class Recommended
	{
		public const string guildInviteStatus = "OPEN";
		public const int minimumNumberOfMembers = 1;

		public static int maximumNumberOfMembers
		{
			get { return Math.Max(minimumNumberOfMembers, AllianceManager.MaximumMembersPerAlliance - 1); }
		}
	}
}
