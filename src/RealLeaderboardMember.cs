using System.Collections.Generic;
using Legacy.Wellezo.Zdk;
using Legacy.Wellezo.Zdk.LeaderboardsV2Model;
using Legacy.Wellezo.Zdk.ZMiniJSON;

/// <summary>
/// Another player's row on a server leaderboard, with the name and picture that player's client
/// sent along as the score's extra data (see GetExtraDataPredicate).
/// </summary>
public class RealLeaderboardMember : BaseLeaderboardMember
{
	private const string EXTRA_DATA_FORMAT = "{{\"name\":\"{0}\",\"Level\":{1},\"Picture\":\"{2}\",\"Guild\":\"{3}\",\"BoostId\":\"{4}\"}}";
	private const string MEMBER_DATA_EXTRA = "x";

	private string _extra;
	private Dictionary<string, object> _extraData;

	public RealLeaderboardMember()
	{
	}

	public RealLeaderboardMember(LeaderboardPlayerData data) : base(data.PlayerId)
	{
		Score = (int)data.Score;
		Setup(data);
	}

	/// <summary>The extra data this client sends with its scores; null until the managers it reads exist.</summary>
	public static string GetExtraDataPredicate()
	{
		if (SocialManager.Instance == null || SVLevelManager.Instance == null || BoostManager.Instance == null)
		{
			return null;
		}
		return string.Format(EXTRA_DATA_FORMAT, SocialManager.Instance.AnonymousPlayerName, SVLevelManager.Instance.Level, WellezoMiSocial.PictureURL,
			AllianceManager.InAlliance ? AllianceManager.CurrentAlliance.Id : string.Empty,
			BoostManager.Instance.ActiveBoost == null ? string.Empty : BoostManager.Instance.ActiveBoost.id);
	}

	/// <summary>
	/// Takes the row's player and extra data from the server's data; the board decides whether the
	/// server's score replaces the one shown (scores only go up).
	/// </summary>
	public void Setup(LeaderboardPlayerData data)
	{
		PlayerId = data.PlayerId;
		SetExtra(data.Extra);
	}

	private void SetExtra(string extra)
	{
		_extra = extra;
		_extraData = string.IsNullOrEmpty(extra) ? null : Json.Deserialize(extra) as Dictionary<string, object>;
	}

	public override string GetDisplayName()
	{
		return _extraData == null ? null : _extraData.GetOrDefault<string>("name", null);
	}

	public override string GetPlayerImage()
	{
		return _extraData == null ? null : _extraData.GetOrDefault<string>("Picture", null);
	}

	public override BlobSaveDictionary GetBlobDataToSave()
	{
		BlobSaveDictionary blobData = base.GetBlobDataToSave();
		if (_extra != null)
		{
			blobData.Add(MEMBER_DATA_EXTRA, _extra);
		}
		return blobData;
	}

	public override void RestoreFromBlobData(Dictionary<string, object> blobData)
	{
		base.RestoreFromBlobData(blobData);
		SetExtra(blobData.GetOrDefault<string>(MEMBER_DATA_EXTRA, null));
	}
}
