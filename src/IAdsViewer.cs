/// <summary>
/// Counts a quest's video-ad views left and reports per-platform rewards.
/// </summary>
public interface IAdsViewer
{
	ProtoQuest GetQuest();
	int GetViewsAvailable();
	bool HasViews();
	void IncrementViews();
	string GetW2EReward(string platform);
	int GetW2ERewardAmount(string platform);
}
