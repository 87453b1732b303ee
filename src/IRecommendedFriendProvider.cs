using System.Collections.Generic;

/// <summary>
/// A source of friend recommendations that registers with the graph manager's recommendations.
/// </summary>
public interface IRecommendedFriendProvider
{
	IEnumerable<GraphRecommendedFriend> GetRecommendedFriends();
}
