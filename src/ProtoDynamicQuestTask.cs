/// <summary>
/// ProtoData subtype describing a quest task template. It holds categories, a type and subtype, an
/// icon, parameter choice settings with candidate params, text keys, and ProtoExpression values for
/// amount, prices, reward multiplier, time and filtering. Every field is optional. The attributes
/// add validation rules and exclude the three string arrays from spreadsheet column mapping.
/// </summary>
[ProtoDerivedFromData(257, typeof(ProtoData))]
[ProtoDynamicTaskValidator]
[global::ProtoBuf.ProtoContract]
public class ProtoDynamicQuestTask : ProtoData
{
	[SkipSpreadsheetColumnMapping]
	[global::ProtoBuf.ProtoMember(2, IsRequired = false)]
	public string[] categories { get; set; }

	[global::ProtoBuf.ProtoMember(3, IsRequired = false)]
	public QuestTaskType type { get; set; }

	[global::ProtoBuf.ProtoMember(4, IsRequired = false)]
	public string subType { get; set; }

	[IconReferenceValidator]
	[global::ProtoBuf.ProtoMember(5, IsRequired = false)]
	public string genericIcon { get; set; }

	[global::ProtoBuf.ProtoMember(6, IsRequired = false)]
	public ParamChoiceTarget paramChoiceTarget { get; set; }

	[global::ProtoBuf.ProtoMember(7, IsRequired = false)]
	public ParamChoiceType paramChoiceType { get; set; }

	[global::ProtoBuf.ProtoMember(8, IsRequired = false)]
	public string param { get; set; }

	[global::ProtoBuf.ProtoMember(9, IsRequired = false)]
	public string param2 { get; set; }

	/// <summary>
	/// Candidate params, each with its own filter and weight expressions.
	/// </summary>
	[global::ProtoBuf.ProtoMember(10, IsRequired = false)]
	public ProtoDynamicQuestTaskParam[] possibleParams { get; set; }

	/// <summary>
	/// Checked by StringReferenceValidator against "Quest".
	/// </summary>
	[StringReferenceValidator("Quest", 0, false)]
	[global::ProtoBuf.ProtoMember(11, IsRequired = false)]
	public string locKey { get; set; }

	[global::ProtoBuf.ProtoMember(12, IsRequired = false)]
	public ParamLocClass paramLocClass { get; set; }

	[global::ProtoBuf.ProtoMember(13, IsRequired = false)]
	public ParamLocClass param2LocClass { get; set; }

	/// <summary>
	/// This integer expression, like the two skip prices and timePerUnitExpression, declares the
	/// range 0 to 2147483647 (int.MaxValue).
	/// </summary>
	[ExpressionIntRangeValidator(0, 2147483647, 0)]
	[global::ProtoBuf.ProtoMember(14, IsRequired = false)]
	public ProtoExpression amountBaseExpression { get; set; }

	[ExpressionIntRangeValidator(0, 2147483647, 0)]
	[global::ProtoBuf.ProtoMember(15, IsRequired = false)]
	public ProtoExpression hardSkipPrice { get; set; }

	[global::ProtoBuf.ProtoMember(16, IsRequired = false)]
	[ExpressionIntRangeValidator(0, 2147483647, 0)]
	public ProtoExpression softSkipPrice { get; set; }

	/// <summary>
	/// Float expressions declare the range 0 to float.MaxValue.
	/// </summary>
	[global::ProtoBuf.ProtoMember(17, IsRequired = false)]
	[ExpressionFloatRangeValidator(0f, 3.40282347E+38f, 0f)]
	public ProtoExpression rewardValueMultiplier { get; set; }

	[global::ProtoBuf.ProtoMember(18, IsRequired = false)]
	[ExpressionIntRangeValidator(0, 2147483647, 0)]
	public ProtoExpression timePerUnitExpression { get; set; }

	[global::ProtoBuf.ProtoMember(19, IsRequired = false)]
	[ExpressionFloatRangeValidator(0f, 3.40282347E+38f, 0f)]
	public ProtoExpression amountMultiplierExpression { get; set; }

	/// <summary>
	/// Unlike its neighbours, the cap expression declares no range.
	/// </summary>
	[global::ProtoBuf.ProtoMember(20, IsRequired = false)]
	public ProtoExpression amountCapExpression { get; set; }

	/// <summary>
	/// xorCategories and xorTaskIds, like categories, are skipped by spreadsheet column mapping.
	/// </summary>
	[SkipSpreadsheetColumnMapping]
	[global::ProtoBuf.ProtoMember(21, IsRequired = false)]
	public string[] xorCategories { get; set; }

	[SkipSpreadsheetColumnMapping]
	[global::ProtoBuf.ProtoMember(22, IsRequired = false)]
	public string[] xorTaskIds { get; set; }

	/// <summary>
	/// filterExpression also appears per param in ProtoDynamicQuestTaskParam.
	/// </summary>
	[global::ProtoBuf.ProtoMember(23, IsRequired = false)]
	public ProtoExpression filterExpression { get; set; }
}
