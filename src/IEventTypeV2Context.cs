using System.Collections.Generic;

/// <summary>
/// What every timed event's context offers to the shared event states and views.
/// </summary>
public interface IEventTypeV2Context
{
	string ID { get; set; }
	EventTypeV2Manager manager { get; set; }
	ProtoEventV2 ProtoEventV2 { get; set; }
	long StartTimestamp { get; set; }
	long EndTimestamp { get; set; }
	object Machine { get; set; }
	ProtoExpression Requirements { get; set; }
	ProtoEventV2GemTab[] GemTabs { get; set; }
	EventV2BonusQuestManager BonusQuestManager { get; set; }
	string GetStatsGenus();
	BlobSaveDictionary GetBlobDataToSave();
	void RestoreFromBlobData(Dictionary<string, object> savedData);
}
