/// <summary>
/// The answer of FarmStorageManager.CheckForOverflow: whether the items fit, and where they don't,
/// which building (barn or silo) would overflow.
/// </summary>
public struct StorageCheckResult
{
	public bool success;
	public FarmStorageType storageType;
}
