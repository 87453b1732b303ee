/// <summary>
/// Barn or Silo names one building; All means both, or that an overflow check found none full.
/// </summary>
public enum FarmStorageType
{
	Barn,
	Silo,
	All,
}
