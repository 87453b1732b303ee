/// <summary>
/// View model for the bonus quest reward dialog. Initialize takes a bonus quest from the first
/// model. Each reward property then looks up that quest's loot table and returns its icon, name or
/// description, or an empty string when there is no quest or loot table id.
/// </summary>
[Unbindable]
public class EventV2_BonusQuestRewarDialogViewModel : EventV2_ContextViewModel
{
    private ProtoEventV2BonusQuest _bonusQuest;

    public EventV2_BonusQuestRewarDialogViewModel() : base()
	{
    }

    public override void Initialize(ViewModelBase parent, params object[] models)
    {
        base.Initialize(parent, models);

        // A missing or wrongly typed first model leaves _bonusQuest unset, and the reward
        // properties then return empty strings.
        if (models.Length < 1 || !(models[0] is ProtoEventV2BonusQuest))
        {
            return;
        }
        _bonusQuest = models[0] as ProtoEventV2BonusQuest;
    }

    public string getRewardIcon
    {
        get
        {
            string result = string.Empty;
            // Each property repeats this lookup on every read; the loot table is not cached.
            if (_bonusQuest != null && !string.IsNullOrEmpty(_bonusQuest.lootTableId))
            {
                ProtoLootTable protoData = SVProtoDatabase.GetDataByTypeAndId<ProtoLootTable>(_bonusQuest.lootTableId);
                result = protoData.GetLootTableIcon();
            }
            return result;
        }
    }

    public string getRewardName
    {
        get
        {
            string result = string.Empty;
            if (_bonusQuest != null && !string.IsNullOrEmpty(_bonusQuest.lootTableId))
            {
                ProtoLootTable protoData = SVProtoDatabase.GetDataByTypeAndId<ProtoLootTable>(_bonusQuest.lootTableId);
                result = protoData.GetItemName();
            }
            return result;
        }
    }

    public string getRewardDescription
    {
        get
        {
            string result = string.Empty;
            if (_bonusQuest != null && !string.IsNullOrEmpty(_bonusQuest.lootTableId))
            {
                ProtoLootTable protoData = SVProtoDatabase.GetDataByTypeAndId<ProtoLootTable>(_bonusQuest.lootTableId);
                result = protoData.GetItemDescription();
            }
            return result;
        }
    }
}
