/// <summary>
/// The wire tags under which record kinds are nested in a ProtoData (see the ProtoInclude list and
/// SVProtoSerializer2.ReadProtoData); ProtoDerivedFromData names them.
/// </summary>
public partial class ProtoData
{
	public enum ProtoDataType
	{
		HEROINE_TREASURE_HUNT = 245,
		PRIZE_BOX = 248,
		GAME_OF_CHANCE = 249,
		WEIGHTED_LIST_OF_PROTO_IDS = 250,
		GAME_OF_CHANCE_GLOBAL_SETTINGS = 251,
		EVENT_BOARD_EVENT = 252,
		HIRABLE_FORAGER = 255,
		DYNAMIC_QUEST_SERIES = 256,
		EVENT_BOARD_EVENT_POOL = 286
	}

	public static class ProtoDataTypes
	{
		public const int PROTO_CROP = 133;
		public const int PROTO_BOOST = 242;
	}
}
