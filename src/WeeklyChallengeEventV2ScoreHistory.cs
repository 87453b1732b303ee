using System;
using System.Collections.Generic;

/// <summary>
/// The player's record over all weekly challenge rounds: points scored in total and at best, how
/// often each reward tier was the highest reached, and the tournament podium places won.
/// </summary>
public class WeeklyChallengeEventV2ScoreHistory
{
	private const string kTotalScore = "ts";
	private const string kMaxScore = "ms";
	private const string kBronze = "t0";
	private const string kSilver = "t1";
	private const string kGold = "t2";
	private const string kFirst = "p1";
	private const string kSecond = "p2";
	private const string kThird = "p3";

	public int TotalScore { get; private set; }
	public int MaxScore { get; private set; }
	public int BronzeTier { get; private set; }
	public int SilverTier { get; private set; }
	public int GoldTier { get; private set; }
	public int FirstPlaceCount { get; private set; }
	public int SecondPlaceCount { get; private set; }
	public int ThirdPlaceCount { get; private set; }

	public WeeklyChallengeEventV2ScoreHistory()
	{
	}

	public WeeklyChallengeEventV2ScoreHistory(Dictionary<string, object> data)
	{
		if (data == null)
		{
			return;
		}
		TotalScore = data.GetOrDefault(kTotalScore, 0);
		MaxScore = data.GetOrDefault(kMaxScore, 0);
		BronzeTier = data.GetOrDefault(kBronze, 0);
		SilverTier = data.GetOrDefault(kSilver, 0);
		GoldTier = data.GetOrDefault(kGold, 0);
		FirstPlaceCount = data.GetOrDefault(kFirst, 0);
		SecondPlaceCount = data.GetOrDefault(kSecond, 0);
		ThirdPlaceCount = data.GetOrDefault(kThird, 0);
	}

	/// <summary>
	/// Adds a finished round: its points, and a win for the highest tier reached (0 bronze,
	/// 1 silver, 2 gold; -1 when none was reached).
	/// </summary>
	public void UpdateHistory(int score, int tierIndex)
	{
		TotalScore += score;
		MaxScore = Math.Max(MaxScore, score);
		switch (tierIndex)
		{
		case 0:
			BronzeTier++;
			break;
		case 1:
			SilverTier++;
			break;
		case 2:
			GoldTier++;
			break;
		}
	}

	/// <summary>
	/// Adds a finished tournament: rank 0, 1 and 2 are the first, second and third places.
	/// </summary>
	public void AddTournamentHistory(int rank, string leagueId)
	{
		switch (rank)
		{
		case 0:
			FirstPlaceCount++;
			break;
		case 1:
			SecondPlaceCount++;
			break;
		case 2:
			ThirdPlaceCount++;
			break;
		}
	}

	public BlobSaveDictionary GetBlobDataToSave()
	{
		return new BlobSaveDictionary()
		{
			{ kTotalScore, TotalScore },
			{ kMaxScore, MaxScore },
			{ kBronze, BronzeTier },
			{ kSilver, SilverTier },
			{ kGold, GoldTier },
			{ kFirst, FirstPlaceCount },
			{ kSecond, SecondPlaceCount },
			{ kThird, ThirdPlaceCount },
		};
	}
}
