/// <summary>
/// The kind of ruin: one explored on an adventure or one that holds a prized animal.
/// </summary>
public enum RuinType
{
	Adventure,
	PrizedAnimal
}
