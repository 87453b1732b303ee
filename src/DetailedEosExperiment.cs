/// <summary>
/// An experiment as the service describes it: its name and all its variants.
/// </summary>
public class DetailedEosExperiment
{
	public string experimentName;
	public DetailedEosVariant[] variants;
}
