/// <summary>
/// Two launch states; the default value, zero, is Hidden.
/// </summary>
public enum AllianceLaunchStatus
{
	Hidden,
	FeatureComplete,
}
