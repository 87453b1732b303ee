using ProtoBuf;

/// <summary>
/// One task of a quest: what the player must do (type, subtype, param) and how many times.
/// </summary>
[ProtoContract]
public class ProtoQuestTask
{
	public ProtoQuestTask(string id, string quest)
	{
		this.id = id;
		this.quest = quest;
	}

	[ProtoMember(1, IsRequired = false)]
	public string id;

	[ProtoMember(2, IsRequired = false)]
	public string quest;

	[ProtoMember(3, IsRequired = false)]
	public QuestTaskType type;

	[ProtoMember(4, IsRequired = false)]
	public string subtype;

	[ProtoMember(5, IsRequired = false)]
	public string param;

	[ProtoMember(6, IsRequired = false)]
	public int amount;

	[ProtoMember(7, IsRequired = false)]
	public bool history;

	[ProtoMember(10, IsRequired = false)]
	public string icon;

	[ProtoMember(13, IsRequired = false)]
	public int hardCash;

	[ProtoMember(14, IsRequired = false)]
	public string param2;

	[ProtoMember(16, IsRequired = false)]
	public int softCash;

	/// <summary>
	/// Progress made so far; kept by SVQuestManager, not read from data.
	/// </summary>
	public int runtimeProgress;

	public int getAmount()
	{
		return amount;
	}
}
