/*
 * Models a computer-run leaderboard rival whose score follows an AnimationCurve scaled to a fixed
 * target score. Setup supplies the proto data, curve and target. Restoring from blob data brings
 * back only the target score and proto data, so the curve has to be reattached through
 * Setup(curve) before any score is evaluated. CompareByFinalScore orders members by their eventual
 * target score rather than their current score.
 */
using UnityEngine;
using System.Collections.Generic;
using Legacy.Wellezo.Zdk.ZLocalization;

public class FauxLeaderboardMember : BaseLeaderboardMember
{
	const int NUM_SAMPLES_FOR_LOCAL_MAXIMA = 20;
	
	private ProtoFauxLeaderboardMember _protoData;
	private int _targetScore;
	private AnimationCurve _curveData;

	const string MEMBER_DATA_TARGETSCORE = "ts";

    public FauxLeaderboardMember()
    { }

    public FauxLeaderboardMember(ProtoFauxLeaderboardMember newProtoData, AnimationCurve curveData, int targetScore) : base(newProtoData.id)
	{
		Setup(newProtoData, curveData, targetScore);
	}
	
	public FauxLeaderboardMember(BaseLeaderboardMember member) : base(member)
	{}
	
	public ProtoFauxLeaderboardMember ProtoData
	{
		get
		{
			return _protoData;
		}
	}
	

	public void Setup(ProtoFauxLeaderboardMember newProtoData, AnimationCurve curveData, int targetScore)
	{
		_protoData = newProtoData;
		PlayerId = newProtoData.id;
		_curveData = curveData;
		_targetScore = targetScore;
	}
	
	public void Setup(AnimationCurve curveData)
	{
		_curveData = curveData;
	}

	public override string GetDisplayName()
	{
		return _protoData != null ? ZLoc.T2("Item", _protoData.nameLocKey) : null;
	}
	
	public override string GetPlayerImage()
	{
		return _protoData != null ? _protoData.portraitName : null;
	}
	
	/// <summary>
	/// Time is the fraction of the period elapsed. At the end it returns the exact target;
	/// otherwise it scales the curve's progress by the target, e.g. target 1000 and progress 0.4537
	/// give ceil(453.7) = 454.
	/// </summary>
	public int GetScoreAtTime(float time)
	{
		// Clamping lets timestamps outside the period still map to a valid point on the curve.
		time = Mathf.Clamp01(time);
		if (time == 1.0f)
		{
            return _targetScore;
		}
		float progress = _curveData.Evaluate(time);
		return GetScoreFromProgress(progress);
	}
	
	private int GetScoreFromProgress(float progress)
	{
		// Sometimes this is slightly OOB and can make the bots occasionally jump ahead past the target score by 5 or 10
		// points suddenly. Clamping it prevents that and that's all that's necessary.
		progress = Mathf.Clamp01(progress);
        return Mathf.CeilToInt(progress * _targetScore);
    }
	
	/// <summary>
	/// Samples 20 points starting at minTime in equal steps, so the last sample falls one step
	/// short of maxTime. Progress below zero never beats the starting maximum of 0.
	/// </summary>
	public int GetLocalMaxForRange(float minTime, float maxTime)
	{
		float newTPerSample = (maxTime - minTime) / NUM_SAMPLES_FOR_LOCAL_MAXIMA;
		float maxP = 0;
		float currentSampleTime = minTime;
		
		for (int i = 0; i < NUM_SAMPLES_FOR_LOCAL_MAXIMA; i++)
		{
			float progress = _curveData.Evaluate(currentSampleTime);
			if (progress > maxP)
			{
				maxP = progress;
			}
			
			currentSampleTime += newTPerSample;
		}
		
		return GetScoreFromProgress(maxP);
	}

	public override BlobSaveDictionary GetBlobDataToSave()
	{
		BlobSaveDictionary blobData = base.GetBlobDataToSave();
		blobData.Add(MEMBER_DATA_TARGETSCORE, _targetScore);
		return blobData;
	}
	
	public override void RestoreFromBlobData(Dictionary<string, object> ht)
	{
		base.RestoreFromBlobData(ht);
		// A value of -1 marks a missing target score.
		_targetScore = ht.GetOrDefault(MEMBER_DATA_TARGETSCORE, -1);
		_protoData = SVProtoDatabase.GetDataByTypeAndId<ProtoFauxLeaderboardMember>(PlayerId);
	}
	
	// Match the existing comparison code that's on the LeaderboardMembers so we can accomplish this by not sorting.
	public static int CompareByFinalScore(BaseLeaderboardMember a, BaseLeaderboardMember b)
	{
		// Null members sort after all others.
		if (a == null)
		{
			return 1;
		}
		if (b == null)
		{
			return -1;
		}
		
		int aScore = a.Score;
		FauxLeaderboardMember faux = a as FauxLeaderboardMember;
		if (faux != null)
		{
			aScore = faux._targetScore;
		}
		
		int bScore = b.Score;
		faux = b as FauxLeaderboardMember;
		if (faux != null)
		{
			bScore = faux._targetScore;
		}

        // Sorts in descending order: a target of 500 against b's 700 gives 200, which places b
        // first. Equal scores put the player ahead.
        int difference = bScore - aScore;
		if (difference == 0)
		{
			// High ranks need to get shifted higher.
			if (a is PlayerLeaderboardMember == b is PlayerLeaderboardMember)
			{
				// Both are the same, so order doesn't matter.
				return 0;
			}
			
			if (a is PlayerLeaderboardMember)
			{
				// a wins.
				return -1;
			}
			
			// b wins.
			return 1;
		}
		
		return difference;
	}
}
