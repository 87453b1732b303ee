/*
 * Holds one guild's state read from a JSON-style dictionary. LoadJson overwrites the fields,
 * parsing the currencies to long values and inviteStatus to the enum. GetBlobSaveDictionary writes
 * them into a BlobSaveDictionary, filling defaults for missing values. Three properties compare
 * LastUpdated, the createdAt entry in Meta and LastFeatured with the current time, measured in
 * whole days, against thresholds from SVProtoDatabase settings.
 */
using System;
using Legacy.Wellezo.Zdk.GuildsModelV2;
using System.Collections.Generic;


namespace Legacy.Wellezo.Zdk.GuildsModelV2
{
	public class GuildDataModel : ILoadJson
	{
		public Dictionary<string, long> Currencies;
		public long? LastFeatured;
		public long? LastUpdated;
		public string GuildId;
		public Dictionary<string, object> Meta;
		public int? MemberCount;
		public int? Level;
		public string Description;
		public int? AdditionalMaxMembers;
		public string Name;
		public bool? Active;
		public Dictionary<string, object> Attributes;
		public GuildInviteStatus? InviteStatus;
	
	  public bool LoadJson(object obj)
	  {
	    var dict = obj as Dictionary<string, object>;
	
	    if (dict == null)
	    {
	      return false;
	    }

		Currencies = DataModelHelpers.ConvertDictionaryValuesToLong(WellezoUtil.GetDictionary(dict, "currencies"));
		LastUpdated = WellezoUtil.GetNullableInt64(dict, "lastUpdated", null);
		LastFeatured = WellezoUtil.GetNullableInt64(dict, "lastFeatured", null);
		GuildId = WellezoUtil.GetOrDefault(dict, "guildId", GuildId);
		Meta = WellezoUtil.GetDictionary(dict, "meta");
		MemberCount = WellezoUtil.GetNullableInt32(dict, "memberCount", null);
		Level = WellezoUtil.GetNullableInt32(dict, "level", null);
		Description = WellezoUtil.GetOrDefault(dict, "description", Description);
		AdditionalMaxMembers = WellezoUtil.GetNullableInt32(dict, "additionalMaxMembers", null);
		Name = WellezoUtil.GetOrDefault(dict, "name", Name);
		Active = WellezoUtil.GetNullableBoolean(dict, "active", null);
		Attributes = WellezoUtil.GetDictionary(dict, "attributes");

		// An unparseable inviteStatus string is ignored, and InviteStatus keeps its earlier value.
		var inviteStatusString = WellezoUtil.GetOrDefault(dict, "inviteStatus",(string)null);
		try
		{
			if (inviteStatusString != null)
				InviteStatus = (GuildInviteStatus)Enum.Parse(typeof(GuildInviteStatus), inviteStatusString);
		}
		catch
		{
		}

		return true;
	   }

	   /// <summary>
	   /// Every scalar key is always written, so only currencies, meta and attributes can be
	   /// missing from a saved guild.
	   /// </summary>
	   public BlobSaveDictionary GetBlobSaveDictionary()
	   {
	   	 BlobSaveDictionary blobSaveDictionary = new BlobSaveDictionary();

		 // Currencies and Meta are null-checked here, like Attributes, and skipped when absent.
		 if(Currencies != null)
		 	blobSaveDictionary.Add("currencies", new BlobSaveDictionary(Currencies.GetEnumerator(), true));

		 // Missing numbers are saved as 0, missing strings as empty and Active as false. A saved
		 // blob therefore can't tell an absent value from a zero one.
		 blobSaveDictionary.Add("lastFeatured", LastFeatured != null ? LastFeatured.Value : 0L);
		 blobSaveDictionary.Add("lastUpdated", LastUpdated != null ? LastUpdated.Value : 0L);
		 blobSaveDictionary.Add("guildId", GuildId != null ? GuildId : string.Empty);
		 if(Meta != null)
		 	blobSaveDictionary.Add("meta", new BlobSaveDictionary(Meta.GetEnumerator(), true));

		 blobSaveDictionary.Add("memberCount", MemberCount != null ? MemberCount.Value : 0 );
		 blobSaveDictionary.Add("level", Level != null ? Level.Value : 0 );

		 blobSaveDictionary.Add("description", Description != null ? Description : string.Empty);
		 blobSaveDictionary.Add("additionalMaxMembers", AdditionalMaxMembers != null ? AdditionalMaxMembers.Value : 0);
		 blobSaveDictionary.Add("name", Name != null ? Name : string.Empty);
		 blobSaveDictionary.Add("active", Active != null ? Active.Value : false);

		 // The enum is stored by name through ToString, and a null InviteStatus is saved as OPEN.
		 blobSaveDictionary.Add("inviteStatus", InviteStatus != null ? InviteStatus.ToString() : GuildInviteStatus.OPEN.ToString());
		 
		 if(Attributes != null)
		 	blobSaveDictionary.Add("attributes", new BlobSaveDictionary(Attributes.GetEnumerator(), true));

	   	return blobSaveDictionary;
	   }

		public bool isLapsed
		{
			get {
				bool isLapsed = false;
				// LastUpdated is divided by 1000 before it goes to SVTime.ToLocalDateTime, so a
				// value of 1500000 is passed as 1500.
				DateTime dateFromUnixTimestamp = SVTime.ToLocalDateTime( ((LastUpdated != null ? LastUpdated.Value : 0L) / 1000L) );
				
				long daysFromNow = SVDateTime.Now.Ticks - dateFromUnixTimestamp.Ticks;
				// TimeSpan.Days truncates toward zero, so 2 days and 23 hours counts as 2.
				int daysFromNowInt = (new TimeSpan(daysFromNow)).Days; 
				
				// True when the last update is the threshold or more days old; a null LastUpdated
				// maps to epoch and gives true.
				if( daysFromNowInt >= (int)SVProtoDatabase.GetSetting("LapsedClubTreshDays") )
				{
					isLapsed = true;
				}
				return isLapsed;
			}
		}

		public bool isNew
		{
			get {
				bool isNew = false;
				DateTime dateCreatedAt = SVTime.ToLocalDateTime( WellezoUtil.GetOrDefault(Meta, "createdAt", 0) );
				long daysFromNow = SVDateTime.Now.Ticks - dateCreatedAt.Ticks;
				int daysFromNowInt = (new TimeSpan(daysFromNow)).Days; 

				// The comparison here is strict, unlike the >= in isLapsed and featuringExpired. A
				// guild whose age equals NewClubTreshDays in whole days is not new.
				if( daysFromNowInt < (int)SVProtoDatabase.GetSetting("NewClubTreshDays") )
				{
					isNew = true;
				}
				return isNew;
			}
		}

		public bool featuringExpired
		{
			get {
				bool featuringExpired = false;
				DateTime dateFromUnixTimestamp = SVTime.ToLocalDateTime( ((LastFeatured != null ? LastFeatured.Value : 0L) / 1000L) );
				// The current time here comes from SVTime.CurrentUnix converted to local time, not
				// from SVDateTime.Now as in the other two properties.
				DateTime dateToday = SVTime.ToLocalDateTime(SVTime.CurrentUnix()) ;
				
				long daysFromNow =  dateToday.Ticks - dateFromUnixTimestamp.Ticks;
				int daysFromNowInt = (new TimeSpan(daysFromNow)).Days; 
				
				// A null LastFeatured becomes 0. Featuring then counts as expired unless the
				// threshold exceeds the days elapsed since that point.
				if( daysFromNowInt >= (int)SVProtoDatabase.GetSetting("ClubFeaturedMaxDays") )
				{
					featuringExpired = true;
				}
				return featuringExpired;
			}
		}

	}
}
