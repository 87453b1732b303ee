using System.Collections.Generic;
using Legacy.Wellezo.Zdk.GuildsModelV2;
using Legacy.Wellezo.Zdk.GuildsV2;
using Xunit;

namespace Game.Tests
{
	public class VendorTests
	{
		// The calls AllianceInfo.Create and AllianceManager.SearchExtendedNew make to the guild
		// service: a club created by the signed-in player is found by a search for its name.
		[Fact]
		public void CreatedGuildComesBackFromSearch()
		{
			string createdId = null;
			Guild.Create(
				new GuildCreateParameters("Sunny Acres", "we farm")
				{
					Meta = { { "banner", "flag_3" }, { "levelRequirement", 5L }, { "language", "en_US" } },
					InviteStatus = GuildInviteStatus.OPEN
				},
				cba =>
				{
					Assert.Equal(Result.Success, cba.Result);
					createdId = cba.ResponseContainer.SingleItem.GuildId;
				});
			Assert.NotNull(createdId);

			var customRanges = new Dictionary<string, CustomRange> { { "memberCount", new CustomRange(1, 29) } };
			var searchParameters = new Dictionary<string, string> { { "language", "en_US" }, { "inviteStatus", "open" } };
			var sortCriteria = new List<SortCriteria> { new SortCriteria("knightsDonated", true) };
			List<GuildDataModel> found = null;
			Search.SearchByGuildName("sunny", false, null, 0, 20, searchParameters, customRanges, sortCriteria, null,
				delegate(CallbackArgs<SearchResultSet<GuildDataModel>> cba)
				{
					Assert.Equal(Result.Success, cba.Result);
					found = cba.ResponseContainer.SingleItem.ResultSet;
				});

			GuildDataModel guild = Assert.Single(found, g => g.GuildId == createdId);
			Assert.Equal("Sunny Acres", guild.Name);
			Assert.Equal(1, guild.MemberCount);
			Assert.Equal(GuildInviteStatus.OPEN, guild.InviteStatus);
		}
	}
}
