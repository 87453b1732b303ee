/*
 * Describes one item that an order task may ask for. The weight, repeat limit, quantity range and
 * reward are expressions, each checked by ProtoExpressionValidator, plus a level before which the
 * item stays hidden.
 */
using ProtoBuf;

[ProtoContract]
public class ProtoOrderItemSource
{
    [ProtoMember(1, IsRequired = false)]
    public string itemId { get; set; }

    [ProtoMember(2, IsRequired = false)]
    public OrderItemSourceType type { get; set; }

    /// <summary>
    /// This expression is the data-side weight; the runtime value lives in runtimeChooseWeight.
    /// </summary>
    [ProtoMember(4, IsRequired = false)]
    [ProtoExpressionValidator]
    public ProtoExpression chooseWeight { get; set; }

    [ProtoMember(5, IsRequired = false)]
    [ProtoExpressionValidator]
    public ProtoExpression maxGlobalRepeats { get; set; }

    [ProtoMember(6, IsRequired = false)]
    public int hideUntilLevel { get; set; }

    [ProtoMember(7, IsRequired = false)]
    [ProtoExpressionValidator]
    public ProtoExpression minQuantityExpression { get; set; }

    [ProtoMember(8, IsRequired = false)]
    [ProtoExpressionValidator]
    public ProtoExpression maxQuantityExpression { get; set; }

    [ProtoMember(9, IsRequired = false)]
    [ProtoExpressionValidator]
    public ProtoExpression rewardItemExpression { get; set; }

    [ProtoMember(10, IsRequired = false)]
    [ProtoExpressionValidator]
    public ProtoExpression rewardAmountExpression { get; set; }

    /// <summary>
    /// This has no ProtoMember tag, so it is left out of serialized data and starts at zero in each
    /// new instance.
    /// </summary>
    public int runtimeChooseWeight { get; set; }
}
