/// <summary>
/// The categories a boost can have: transient or weather.
/// </summary>
public enum BoostCategory
{
	Transient,
	Weather,
}
