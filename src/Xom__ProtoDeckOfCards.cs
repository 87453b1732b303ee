using ProtoBuf;

/// <summary>
/// Represents an item that should be picked using the defined chance value and amount
/// </summary>
[ProtoContract()]
public class ProtoRandomCard
{
    [ProtoMember(1, IsRequired = false)]
    public string item;

    [ProtoMember(2, IsRequired = false)]
    public float chance;

    [ProtoMember(3, IsRequired = false)]
    public int amount;

    [ProtoMember(4, IsRequired = false)]
    public ProtoExpression filterExpression;

    [ProtoMember(5, IsRequired = false)]
    public string chanceGroup;
}

/// <summary>
/// A data point defining a deck of cards. Deck of cards have a name, and an build in object node representing
/// the loot table and an optional prefab.
/// </summary>
[ProtoContract()]
[ProtoDerivedFromData(230, typeof(ProtoData))]
public class ProtoDeckOfCards : ProtoData, IProtoLootTable
{
    [ProtoMember(2, IsRequired = false)]
    public ProtoRandomCard[] cards;

    [IconReferenceValidator]
    [ProtoMember(4, IsRequired = false)]
    public string icon { get; set; }

    [ProtoMember(5, IsRequired = false)]
    [ResourcePathValidator]
    public string prefab { get; set; }

    [ProtoMember(3, IsRequired = false)]
    public int deckSize;

    [ProtoMember(6, IsRequired = false)]
    public bool isDeterministic { get; set; }

    [ProtoMember(7, IsRequired = false)]
    public ProtoExpression shufflePruneExpression { get; set; }

    [ProtoMember(8, IsRequired = false)]
    public int customRoll;

    /// <summary>
    /// cards starts empty so a deck with no card data never holds a null array.
    /// </summary>
    public ProtoDeckOfCards()
        : base()
    {
        cards = new ProtoRandomCard[0];
    } 
}
