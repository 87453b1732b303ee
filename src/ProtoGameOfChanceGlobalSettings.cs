/*
 * Holds global settings for the game of chance as a ProtoData subtype: optional leaderboard search
 * ranges, a required string-keyed map of special items and a required list of credit packages.
 * Three nested protobuf contracts describe the entries: a float min and max Range, a SpecialItem
 * with a minimum amount and a leaderboard value, and a CreditPackage that pairs a string-to-int
 * price map with a credit amount.
 */
using System;
using System.Collections.Generic;

using ProtoBuf;

//// GENERATED PROTO CLASSES ////
[ProtoDerivedFromData((int) ProtoData.ProtoDataType.GAME_OF_CHANCE_GLOBAL_SETTINGS, typeof(ProtoData))]
[ProtoContract]
public class ProtoGameOfChanceGlobalSettings : ProtoData
{
	private enum Fields
	{
	  LEADERBOARD_SEARCH_RANGES = 1,
	  SPECIAL_ITEMS,
	  CREDIT_PACKAGES,
	  LAST
	}

	/// <summary>
	/// Being a const, this value is copied into calling code at build time, so changing it requires
	/// rebuilding those callers.
	/// </summary>
	public const string GLOBAL_SETTINGS_PROTO_ID = "game_of_chance_global_settings";

	[ProtoMember((int) Fields.LEADERBOARD_SEARCH_RANGES, IsRequired = false)]
	public List<Range> leaderboardSearchRanges;

	[ProtoMember((int) Fields.SPECIAL_ITEMS, IsRequired = true)]
	public Dictionary<string, SpecialItem> specialItems;

	[ProtoMember((int) Fields.CREDIT_PACKAGES, IsRequired = true)]
	public List<CreditPackage> creditPackages;

	[ProtoContract]
	public class Range
	{
		private enum Fields
		{
		  MIN = 1,
		  MAX,
		  LAST
		}

		[ProtoMember((int) Fields.MIN, IsRequired = true)]
		public float min;

		[ProtoMember((int) Fields.MAX, IsRequired = true)]
		public float max;
	}

	[ProtoContract]
	public class SpecialItem
	{
		private enum Fields
		{
		  MIN_AMOUNT_TO_BE_SPECIAL = 1,
		  LEADERBOARD_ITEM_VALUE,
		  LAST
		}

		[ProtoMember((int) Fields.MIN_AMOUNT_TO_BE_SPECIAL, IsRequired = true)]
		public int minRequiredAmount;

		[ProtoMember((int) Fields.LEADERBOARD_ITEM_VALUE, IsRequired = true)]
		public int leaderboardItemValue;
	}

	[ProtoContract]
	public class CreditPackage
	{
		private enum Fields
		{
		  PRICE = 1,
		  CREDIT_AMOUNT,
		  LAST
		}

		[ProtoMember((int) Fields.PRICE, IsRequired = true)]
		public Dictionary<string, int> price;

		[ProtoMember((int) Fields.CREDIT_AMOUNT, IsRequired = true)]
		public int creditAmount;
	}
}
