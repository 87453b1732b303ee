using System;
using System.Collections.Generic;
using Legacy.Wellezo.Zdk.ZLocalization;

/// <summary>
/// What the game knows of another player: identity on the social network and in the game, and
/// the summary figures shown on profiles and buddy lists.
/// </summary>
public class Friend
{
	private const int DEFAULT_PICTURE_ICON_COUNT = 4;

	/// <summary>
	/// Raised whenever summary data changes a friend.
	/// </summary>
	public static event Action<Friend> FriendUpdate;

	private readonly List<int> _appsPlayed = new List<int>();

	public string PlayerID { get; set; }
	public string Name { get; set; }
	public bool HasName { get; set; }
	public string FarmName { get; set; }
	public string Picture { get; set; }
	public int Level { get; set; }
	public string SnId { get; set; }
	public string UserId { get; set; }
	public string ZID { get; set; }
	public string SNZID { get; set; }
	public string GuildId { get; set; }
	public string GuildBanner { get; set; }
	public string InviteCode { get; set; }
	public string LanguageLocale { get; set; }
	public bool isAppUser { get; set; }
	public bool isFriend { get; set; }
	public bool Invitesv2ExperimentIsOn { get; set; }
	public bool ShowSpecialPurchaseIcon { get; set; }
	public int NumLikes { get; set; }
	public long LastSeenTimestamp { get; set; }
	public long lastPlayTimeStamp { get; set; }
	public float installLiklihood { get; set; }
	public float churnLiklihood { get; set; }
	public int AchievementsEarned { get; set; }
	public int DQStreak { get; set; }
	public int GuestsSent { get; set; }
	public int HelpsSent { get; set; }
	public float CoinsPerDay { get; set; }
	public float CraftsPerDay { get; set; }
	public float XPPerDay { get; set; }
	public string WCLeagueId { get; set; }
	public string WCMaxLeagueId { get; set; }
	public int WCCurrent { get; set; }
	public int WCMax { get; set; }
	public int WCAverage { get; set; }
	public int WCFirst { get; set; }
	public int WCSecond { get; set; }
	public int WCThird { get; set; }
	public int WCTier1 { get; set; }
	public int WCTier2 { get; set; }
	public int WCTier3 { get; set; }
	public int WCWeeksDiamond { get; set; }

	public Friend()
	{
		FarmName = string.Empty;
	}

	/// <summary>
	/// Builds a friend from the short summary other players' records carry ("playerId", "name",
	/// "pic", "farmName", "level", "guildId").
	/// </summary>
	public Friend(Dictionary<string, string> summary) : this()
	{
		if (summary == null)
		{
			return;
		}
		string value;
		if (summary.TryGetValue("playerId", out value)) PlayerID = value;
		if (summary.TryGetValue("name", out value))
		{
			Name = value;
			HasName = !string.IsNullOrEmpty(value);
		}
		if (summary.TryGetValue("pic", out value)) Picture = value;
		if (summary.TryGetValue("farmName", out value)) FarmName = value;
		if (summary.TryGetValue("guildId", out value)) GuildId = value;
		int level;
		if (summary.TryGetValue("level", out value) && int.TryParse(value, out level)) Level = level;
	}

	/// <summary>
	/// The name to show: the player's own name where known, else the farm name.
	/// </summary>
	public string ContextSensitiveName
	{
		get { return HasName ? Name : FarmName; }
	}

	public string AnonymousName
	{
		get { return HasName ? Name : GetAnonymousName(); }
	}

	public string DecoratedUserId
	{
		get { return SnId + ":" + UserId; }
	}

	public static string GetAnonymousName()
	{
		return ZLoc.T("Dialogs", "UnknownPlayer");
	}

	/// <summary>
	/// Default picture for a player without one, the same for the same player every time.
	/// </summary>
	public static string GetMappedDefaultPictureIcon(string playerId)
	{
		int hash = 0;
		if (playerId != null)
		{
			foreach (char c in playerId)
			{
				hash = (hash * 31 + c) & 0x7fffffff;
			}
		}
		return "avatar_default_" + (hash % DEFAULT_PICTURE_ICON_COUNT + 1);
	}

	public string GetMappedDefaultPictureIcon()
	{
		return GetMappedDefaultPictureIcon(PlayerID);
	}

	public bool IsUsingCustomAvatar()
	{
		return !string.IsNullOrEmpty(Picture) && Picture.StartsWith("Avatar_") && Picture != AvatarManager.DEFAULT_AVATAR_ID;
	}

	public bool PlaysApp(WellezoApps.AppCode app)
	{
		return _appsPlayed.Contains((int)app);
	}

	/// <summary>
	/// The first other app of ours the friend plays, or Unknown.
	/// </summary>
	public int GetPlaysAppToShow()
	{
		return _appsPlayed.Count > 0 ? _appsPlayed[0] : (int)WellezoApps.AppCode.Unknown;
	}

	/// <summary>
	/// Reads the profile figures a player's summary data holds and tells listeners of the change.
	/// </summary>
	public void UpdateFromSummaryData(Dictionary<string, object> data)
	{
		if (data == null)
		{
			return;
		}
		FarmName = data.GetOrDefault("farmName", FarmName);
		Picture = data.GetOrDefault("pic", Picture);
		Level = data.GetOrDefault("level", Level);
		GuildId = data.GetOrDefault("guildId", GuildId);
		GuildBanner = data.GetOrDefault("guildBanner", GuildBanner);
		LanguageLocale = data.GetOrDefault("locale", LanguageLocale);
		NumLikes = data.GetOrDefault("likes", NumLikes);
		LastSeenTimestamp = data.GetOrDefault("lastSeen", LastSeenTimestamp);
		AchievementsEarned = data.GetOrDefault("achievements", AchievementsEarned);
		DQStreak = data.GetOrDefault("dqStreak", DQStreak);
		GuestsSent = data.GetOrDefault("guestsSent", GuestsSent);
		HelpsSent = data.GetOrDefault("helpsSent", HelpsSent);
		CoinsPerDay = data.GetOrDefault("coinsPerDay", CoinsPerDay);
		CraftsPerDay = data.GetOrDefault("craftsPerDay", CraftsPerDay);
		XPPerDay = data.GetOrDefault("xpPerDay", XPPerDay);
		WCLeagueId = data.GetOrDefault("wcLeague", WCLeagueId);
		WCMaxLeagueId = data.GetOrDefault("wcMaxLeague", WCMaxLeagueId);
		WCCurrent = data.GetOrDefault("wcCurrent", WCCurrent);
		WCMax = data.GetOrDefault("wcMax", WCMax);
		WCAverage = data.GetOrDefault("wcAverage", WCAverage);
		WCFirst = data.GetOrDefault("wcFirst", WCFirst);
		WCSecond = data.GetOrDefault("wcSecond", WCSecond);
		WCThird = data.GetOrDefault("wcThird", WCThird);
		WCTier1 = data.GetOrDefault("wcTier1", WCTier1);
		WCTier2 = data.GetOrDefault("wcTier2", WCTier2);
		WCTier3 = data.GetOrDefault("wcTier3", WCTier3);
		WCWeeksDiamond = data.GetOrDefault("wcWeeksDiamond", WCWeeksDiamond);
		List<object> apps = data.GetOrDefault<List<object>>("apps", null);
		if (apps != null)
		{
			_appsPlayed.Clear();
			foreach (object app in apps)
			{
				_appsPlayed.Add(Convert.ToInt32(app));
			}
		}
		isAppUser = true;
		if (FriendUpdate != null)
		{
			FriendUpdate(this);
		}
	}
}
