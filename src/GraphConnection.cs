/// <summary>
/// GraphConnection, namely this class and sub-classes, are designed to make it easier to work with player connections
/// throughout the graph (friends, invites ,blocks, etc).
/// </summary>
public abstract class GraphConnection<T>:GraphConnection where T : Wellezo.Zdk.Services.Graph.GraphServiceDataCommon
{
	/// <summary>
	/// Friend constructor
	/// </summary>
	/// <param name="friend">Friend.</param>
	public GraphConnection(Friend friend):base(friend)
	{

	}

	/// <summary>
	/// Constructor for Pid constant requesting.
	/// </summary>
	/// <param name="pid">Pid.</param>
	protected GraphConnection(Wellezo.Zdk.Services.Common.Pid pid):base(pid)
	{

	}

	/// <summary>
	/// Constructor for string contant requesting.
	/// (Typically used for adding a person opposed to creating a GraphConnection when the server provides zGraphBondData).
	/// </summary>
	/// <param name="playerId">Player Identifier</param>
	protected GraphConnection(string playerId) : base(playerId)
	{
	}

	public T GraphData { get; set; }

	/// <summary>
	/// True only when built from server data; Friend-based and pid-only instances report false.
	/// </summary>
	public bool IsInGraph {get{return GraphData != null;}}

}

/// <summary>
/// GraphConnection, namely this class and sub-classes, are designed to make it easier to work with player connections
/// throughout the graph (friends, invites ,blocks, etc).
/// </summary>
public abstract class GraphConnection
{
	/// <summary>
	/// The player identifier of the person this graph data refers to.
	/// You should always be able to use this, and will wrap normal FriendData related methods/storage where possible.
	/// </summary>
	public readonly string PlayerId;

	/// <summary>
	///Friend Constructor.
	/// </summary>
	/// <param name="friend">Friend that the platformFriendId will be pulled from.</param>
	public GraphConnection(Friend friend)
	{
		PlayerId = friend.PlayerID;
	}

	/// <summary>
	/// Pid Constructor
	/// </summary>
	/// <param name="playerId">Pid Containing PlayerID</param>
	protected GraphConnection(Wellezo.Zdk.Services.Common.Pid playerId)
	{
		PlayerId = playerId.ToString();
	}

	/// <summary>
	/// String Constructor
	/// </summary>
	/// <param name="playerId">string Containing PlayerID</param>
	protected GraphConnection(string playerId)
	{
		PlayerId = playerId;
	}
		
	/// <summary>
	/// When this delegate is called, that means that carboncore was able to fetch new friend data.
	/// Useful for updating informtion on the fly. (This can happen at any time).
	/// The friend data class will be updated after all these are called.
	/// </summary>
	public event System.Action OnFriendDataRefreshed;

	/// <summary>
	/// Friend Data of this graph connection (if established/exists).
	/// </summary>
	/// <value>The friend data.</value>
	public Friend FriendData 
	{ 
		// The first read creates the helper and may start a platform refresh, so this getter has
		// side effects and can return null while loading.
		get 
		{ 
			if(FriendHelperInstance == null)
			{
				// SetFriendData always creates the helper, so the dereference below cannot hit a
				// null helper.
				SetFriendData(false);
			}
			return FriendHelperInstance.FriendData; 
		} 
	}

	/// <summary>
	/// If the Friend Data is invalid
	/// </summary>
	/// <value><c>true</c> if is invalid; otherwise, <c>false</c>.</value>
	public bool IsInvalid { get { return FriendHelperInstance != null ? FriendHelperInstance.IsInvalid : false; } }

	/// <summary>
	/// Gets a value indicating whether this <see cref="GraphFriend"/> is loading friend data.
	/// </summary>
	/// <value><c>true</c> if is loading friend data; otherwise, <c>false</c>.</value>
	public bool IsLoadingFriendData { get { return FriendHelperInstance != null ? FriendHelperInstance.IsLoadingFriendData : false; } }

	/// <summary>
	/// Returns the FriendHelper instance so you can tell it to clear data its stored.
	/// </summary>
	/// <value>The friend helper instance.</value>
	public FriendHelper FriendHelperInstance { get; private set; }

	/// <summary>
	/// If this person is on the same platform as our host system and is a friend on that platform.
	/// (We will not hold custom server entries for people on their current platform).
	/// </summary>
	/// <value>True/False.</value>
	public bool IsFacebookFriend { get { return FriendData != null &&  FriendData.SnId == 1.ToStringInvariant(); } }

	/// <summary>
	/// Is this a reference to the current user.
	/// </summary>
	/// <value><c>true</c> if this instance is me; otherwise, <c>false</c>.</value>
	public bool IsSelf { get { return SocialManager.IsMe(PlayerId); } }

	/// <summary>
	/// This method will force FriendData to be refreshed from a platform (if found).
	/// </summary>
	/// <param name="isAnon">If this request should be anonymous.</param>
	public void ForceRefreshFriendData(bool isAnon = false)
	{
		// Lazily creates the helper, so this can be called before FriendData was ever read.
		if(FriendHelperInstance == null)
		{
			FriendHelperInstance = new FriendHelper(PlayerId);
		}
		// Anonymous requests mark the helper non-permanent; the flag is rewritten on every call,
		// so the last caller wins.
		FriendHelperInstance.IsPermanent = !isAnon;
		FriendHelperInstance.ForceRefreshFriendData();
	}

	/// <summary>
	/// This method will set FriendData, using more aggressive update methods than ForceRefreshFriendData is inclined to do.
	/// </summary>
	/// <param name="isAnon">If this request should be anonymous.</param>
	/// <returns></returns>
	public Friend SetFriendData(bool isAnon = false)
	{
		// set up the helper if it isn't already, this will contain our FriendData and is the layer between SocialManager 							and us.
		if(FriendHelperInstance == null)
		{
			// Must exist before FriendData is read below, or that getter would call back into this
			// method.
			FriendHelperInstance = new FriendHelper(PlayerId);
		}

		// If we have no data try to reach out to the platform again.
		if(FriendData == null)
		{
			// Only refreshes when no data is cached, so repeated calls are cheap once data
			// arrives.
			ForceRefreshFriendData(isAnon);
		} //@note otherwise look ma - you've got friend data your done.

		// pass back/return this instances friend data.
		return FriendData;
	}

	/// <summary>
	/// This method will block this player, and re-request FriendData after successful call.
	/// </summary>
	/// <param name="callback">Callback.</param>
	public void Block(System.Action<bool, Wellezo.Zdk.Services.Graph.BlockPlayerResult> callback)
	{
		// Same missing-manager fallback as the other actions: false with a null result.
		if(GraphManager.Instance != null)
		{
			GraphManager.Instance.Blocks.BlockPid(PlayerId, callback);
		}
		else if (callback != null)
		{
			callback(false, null);
		}
	}
}
