/*
 * Serialized description of one fixed loot grant. It holds the item and amount, UI and doober
 * display settings, and optional expressions for filtering and for computing the amount. Every
 * member takes its tag from Fields.
 */
using ProtoBuf;

[ProtoContract]
public class ProtoFixedLootInfo
{
	protected enum Fields
	{
		ITEM = 1,
		AMOUNT = 2,
		SHOW_IN_UI = 3,
		DOOBER_AMOUNT = 4,
		MAX_DOOBER = 5,
		FILTER_EXPRESSION = 6,
		AMOUNT_EXPRESSION = 7,
		BYPASS_LEVEL_CHECK = 8,
		ALLOW_MAX_OVERFLOW = 9,
		IS_SPECIAL_ITEM = 10,
		/// <summary>
		/// LAST is 11 here, and ProtoBaseRandomLootInfo starts its own tags at that value, so
		/// inherited and new tags never overlap; keep that in step if a tag is added.
		/// </summary>
		LAST
	}
	
	/// <summary>
	/// The reference validator checks that it names a ProtoData entry.
	/// </summary>
	[ProtoMember((int)Fields.ITEM, IsRequired=false), ProtoIdReferenceValidator(typeof(ProtoData), true)]
	public string item;
	
	/// <summary>
	/// When absent from the data, amount keeps the int default 0.
	/// </summary>
	[ProtoMember((int)Fields.AMOUNT, IsRequired=false)]
	public int amount;

	private bool		_showInUI;
	[ProtoMember((int)Fields.SHOW_IN_UI, IsRequired = false)]
	public bool showInUI
	{
		get { return _showInUI; }
		set { _showInUI = value; }
	}
	
	[ProtoMember((int)Fields.DOOBER_AMOUNT, IsRequired = false)]
	public int dooberAmount;
	
	[ProtoMember((int)Fields.MAX_DOOBER, IsRequired = false)]
	public int maxDoober;
	
	private ProtoExpression _filterExpression;
	[ProtoMember((int)Fields.FILTER_EXPRESSION, IsRequired=false)]
	public ProtoExpression filterExpression
	{
		get { return _filterExpression; }
		set { _filterExpression = value;	}
	}
	
	private ProtoExpression _amountExpression;
	[ProtoMember((int)Fields.AMOUNT_EXPRESSION, IsRequired=false)]
	public ProtoExpression amountExpression
	{
		get { return _amountExpression; }
		set { _amountExpression = value;	}
	}
	
	private bool _bypassLevelCheck;
	[ProtoMember((int)Fields.BYPASS_LEVEL_CHECK, IsRequired=false)]
	public bool bypassLevelCheck
	{
		get { return _bypassLevelCheck; }
		set { _bypassLevelCheck = value;	}
	}
	
	private bool _allowMaxOverflow;
	[ProtoMember((int)Fields.ALLOW_MAX_OVERFLOW, IsRequired=false)]
	public bool allowMaxOverflow
	{
		get { return _allowMaxOverflow; }
		set { _allowMaxOverflow = value;	}
	}
	
	private bool _isSpecialItem;
	[ProtoMember((int)Fields.IS_SPECIAL_ITEM, IsRequired=false)]
	public bool isSpecialItem
	{
		get { return _isSpecialItem; }
		set { _isSpecialItem = value;	}
	}
	
}
