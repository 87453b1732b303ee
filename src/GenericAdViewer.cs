/*
 * Counts the ads watched today against the W2EGBViews setting. A count whose last view was stamped
 * at or before SVTime.DayStartSeconds counts as zero. IncrementViews records a view, and the count
 * and its stamp are saved to and restored from blob data.
 */
using System.Collections.Generic;

/// <summary>
/// The ads viewer used while the reward wheel is off: a daily count of watched ads against the
/// game board view limit, paying the default loot reward for each view.
/// </summary>
public class GenericAdViewer : IAdsViewer
{
	private const string QUEST_ID = "QST_WATCH_TO_EARN";

	private int _numViews;
	private long _lastViewTimeStamp;
	private ProtoQuest _quest;

	private int MaxViews
	{
		get { return (int)SVProtoDatabase.GetSetting("W2EGBViews"); }
	}

	public ProtoQuest GetQuest()
	{
		// A null lookup is not cached, so the quest is looked up again on the next call.
		if (_quest == null)
		{
			_quest = SVQuestManager.Instance.GetQuest(QUEST_ID);
		}
		return _quest;
	}

	public int GetViewsAvailable()
	{
		// Example: with a limit of 5 and two views stamped today, this gives 3; the same views
		// stamped yesterday give 5, and the count itself is left as it is.
		int views = _lastViewTimeStamp <= SVTime.DayStartSeconds() ? 0 : _numViews;
		return MaxViews - views;
	}

	public bool HasViews()
	{
		if (_lastViewTimeStamp <= SVTime.DayStartSeconds())
		{
			_numViews = 0;
		}
		return _numViews < MaxViews;
	}

	public void IncrementViews()
	{
		// Called for its side effect: it zeroes a count left from an earlier day before this view
		// is added.
		HasViews();
		_numViews++;
		_lastViewTimeStamp = SVTime.CurrentUnix();
		AdsPlatformManager.Instance.RaiseUpdateViews();
	}

	public string GetW2EReward(string platform)
	{
		return RewardWheelModel.DEFAULT_LOOT_REWARD;
	}

	public int GetW2ERewardAmount(string platform)
	{
		return RewardWheelModel.DEFAULT_LOOT_REWARD_AMOUNT;
	}

	public BlobSaveDictionary GetBlobDataToSave()
	{
		BlobSaveDictionary data = new BlobSaveDictionary();
		data.Add("numViews", _numViews);
		data.Add("lvts", _lastViewTimeStamp);
		return data;
	}

	public void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
	{
		// The values are read from the nested "g" entry; a missing key keeps the current value.
		Dictionary<string, object> data = WellezoUtil.GetDictionary(membersAndValues, "g");
		if (data != null)
		{
			_numViews = data.GetOrDefault<int>("numViews", _numViews);
			_lastViewTimeStamp = data.GetOrDefault<long>("lvts", _lastViewTimeStamp);
		}
	}
}
